/*
 * List row kinds with fixed values 0 to 2, so stored integers map back unchanged.
 */
namespace DeviceApp.ViewModel.Types
{
    /// <summary>
    /// リストの行タイプを定義します
    /// </summary>
    public enum ItemType
    {
        Parent = 0,
        Child = 1,
        Separator = 2,
    }
}
