/*
 * Wraps the single error code that results from a write operation.
 */
namespace DeviceApp.Model.BLE.CycleComputer.Data
{
    public class GenericWriteResultData
    {
        public ERROR_CODE GenericErrorCode { get;  }

        public GenericWriteResultData(ERROR_CODE errorCode)
        {
            GenericErrorCode = errorCode;
        }
    }
}
