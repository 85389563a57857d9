/*
 * Maps a detailed ERROR_CODE onto the coarser ERROR enum. Four codes have direct counterparts; for
 * example, NO_ERROR becomes SUCCESS. Every other code falls through to UNKNOWN_ERROR.
 */
using System;

namespace DeviceApp.Model.BLE.CycleComputer
{
    public static class EnumExtend
    {
        public static ERROR Convert(this ERROR_CODE param)
        {
            switch( param )
            {
                case ERROR_CODE.SERVICE_NOT_FOUND:
                    return ERROR.SERVICE_NOT_FOUND;
                case ERROR_CODE.NO_ERROR:
                    return ERROR.SUCCESS;
                case ERROR_CODE.TIME_OUT:
                    return ERROR.TIMEOUT_ERROR;
                case ERROR_CODE.NETWORK_NOT_CONNECTED:
                    return ERROR.NETWORK_ERROR;
                default:
                    return ERROR.UNKNOWN_ERROR;
            }
        }
    }
}
