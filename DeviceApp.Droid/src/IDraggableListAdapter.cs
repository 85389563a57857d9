/*
 * Contract for adapters that track one cell position and swap two items by index.
 */
namespace DeviceApp.Droid
{
    internal interface IDraggableListAdapter
    {
        int mMobileCellPosition { get; set; }

        void SwapItems(int from, int to);
    }
}
