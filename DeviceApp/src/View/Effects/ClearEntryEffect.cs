/*
 * Routing effect that resolves the platform effect registered under "Effects.ClearEntryEffect".
 */
using Xamarin.Forms;

namespace DeviceApp.View.Effects
{
    public class ClearEntryEffect: RoutingEffect
    {
        public ClearEntryEffect() : base("Effects.ClearEntryEffect")
        {
        }

    }
}
