/*
 * Holds the result of a ready step: an error code, the number of split data parts and a file name,
 * all fixed in the constructor.
 */
namespace DeviceApp.Model.BLE.CycleComputer.Data
{
    public class ReadyData
    {
        public ERROR_CODE ErrorCode { get; }
        public int SplitedDataCount { get; }
        public string SetFileName { get; }

        public ReadyData(ERROR_CODE error, int splitDataCount, string fileName)
        {
            ErrorCode = error;
            SplitedDataCount = splitDataCount;
            SetFileName = fileName;
        }
    }
}
