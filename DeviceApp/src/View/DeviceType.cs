/*
 * Device kinds; None is value 0, so an unset DeviceType field holds None.
 */
namespace DeviceApp.View
{
    /// <summary>
    /// 端末タイプを定義します
    /// </summary>
    public enum DeviceType
    {
        None,
        CycleComputer,
        PMS,
        PMS_L,
        PMS_R,
        PMS_LR,
    }
}
