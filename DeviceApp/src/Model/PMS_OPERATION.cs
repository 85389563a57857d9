/*
 * Five int-backed values, from 0 for PMS_OPE_PRE_START to 4 for PMS_OPE_STOP.
 */
namespace DeviceApp.Model
{
    public enum PMS_OPERATION : int
    {
        PMS_OPE_PRE_START = 0,
        PMS_OPE_START,
        PMS_OPE_NOTIFY,
        PMS_OPE_PRE_STOP,
        PMS_OPE_STOP
    }
}
