/*
 * Declares the contract for showing a progress message and later dismissing it.
 */
namespace DeviceApp
{
    public interface IProgressDialogService
    {
        void Show(string message);
        void Dismiss();
    }
}
