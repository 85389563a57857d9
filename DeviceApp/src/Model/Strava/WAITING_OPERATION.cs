/*
 * Lists the pending operations; NONE is zero, so an unassigned or default value means nothing is
 * waiting.
 */
using Newtonsoft.Json;

namespace DeviceApp.Model.Strava
{
    #region message from StrAPIServer
    public enum WAITING_OPERATION
    {
        NONE = 0,
        DOWNLOAD_LIVESEGMENT_AND_TRANSMIT_TO_CA600,
        DOWNLOAD_LIVESEGMENT
    }
    #endregion
}
