/*
 * Numerical settings row fixed to the Separator item kind.
 */
namespace DeviceApp.ViewModel.Types
{
    public class SeparatorNumericalItemData : DataFieldSettingsNumericalItemData
    {
        public SeparatorNumericalItemData()
        {
            this.ItemType = ItemType.Separator;
        }
    }
}
