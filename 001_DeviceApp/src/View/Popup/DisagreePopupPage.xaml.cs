using DeviceApp.Resource;

namespace DeviceApp.View.Popup
{
    /// <summary>
    /// Tells the user that the app can't be used without agreeing to the terms; OK closes it and
    /// the terms screen stays open.
    /// </summary>
    public class DisagreePopupPage : ConfirmPopup
    {
        public DisagreePopupPage() : base(AppResources.DisagreePopup)
        {
        }
    }
}
