// Stand-in for the Rg.Plugins.Popup package, which NuGet does not serve here: only the members this app calls.
// IPopupAnimation is implemented by the app (ErrorPopupAnimation); ScaleAnimation is set from
// XAML (DebugPopup, EditorPopup, G006Popup) with every property below.
using Rg.Plugins.Popup.Enums;
using Rg.Plugins.Popup.Interfaces.Animations;
using Rg.Plugins.Popup.Pages;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Interfaces.Animations
{
    /// <summary>
    /// PopupNavigation calls Preparing then Appearing when a popup is pushed with animation,
    /// Disappearing when it is removed with animation, and Disposing after every removal.
    /// </summary>
    public interface IPopupAnimation
    {
        void Preparing(View content, PopupPage page);
        void Disposing(View content, PopupPage page);
        Task Appearing(View content, PopupPage page);
        Task Disappearing(View content, PopupPage page);
    }
}

namespace Rg.Plugins.Popup.Enums
{
    /// <summary>Where the popup's content moves in from and out to; the app uses only Center (no move).</summary>
    public enum MoveAnimationOptions
    {
        Center,
    }
}

namespace Rg.Plugins.Popup.Animations
{
    /// <summary>
    /// The content grows or shrinks from ScaleIn to 1 while fading in, and from 1 to ScaleOut
    /// while fading out; with HasBackgroundAnimation the whole page (its dimmed background)
    /// fades too. Center positions mean the content does not move.
    /// </summary>
    public class ScaleAnimation : IPopupAnimation
    {
        public MoveAnimationOptions PositionIn { get; set; } = MoveAnimationOptions.Center;
        public MoveAnimationOptions PositionOut { get; set; } = MoveAnimationOptions.Center;
        public double ScaleIn { get; set; } = 1;
        public double ScaleOut { get; set; } = 1;
        public uint DurationIn { get; set; } = 200;
        public uint DurationOut { get; set; } = 200;
        public Easing EasingIn { get; set; } = Easing.Linear;
        public Easing EasingOut { get; set; } = Easing.Linear;
        public bool HasBackgroundAnimation { get; set; } = true;

        public void Preparing(View content, PopupPage page)
        {
            if (HasBackgroundAnimation)
                page.Opacity = 0;
            if (content != null)
            {
                content.Scale = ScaleIn;
                content.Opacity = 0;
            }
        }

        public Task Appearing(View content, PopupPage page)
        {
            var runs = new Task[]
            {
                HasBackgroundAnimation ? page.FadeTo(1, DurationIn, EasingIn) : Task.CompletedTask,
                content != null ? content.ScaleTo(1, DurationIn, EasingIn) : Task.CompletedTask,
                content != null ? content.FadeTo(1, DurationIn, EasingIn) : Task.CompletedTask,
            };
            return Task.WhenAll(runs);
        }

        public Task Disappearing(View content, PopupPage page)
        {
            var runs = new Task[]
            {
                HasBackgroundAnimation ? page.FadeTo(0, DurationOut, EasingOut) : Task.CompletedTask,
                content != null ? content.ScaleTo(ScaleOut, DurationOut, EasingOut) : Task.CompletedTask,
                content != null ? content.FadeTo(0, DurationOut, EasingOut) : Task.CompletedTask,
            };
            return Task.WhenAll(runs);
        }

        /// <summary>Puts the page back as it was before Preparing, so it can be pushed again.</summary>
        public void Disposing(View content, PopupPage page)
        {
            page.Opacity = 1;
            if (content != null)
            {
                content.Scale = 1;
                content.Opacity = 1;
            }
        }
    }
}
