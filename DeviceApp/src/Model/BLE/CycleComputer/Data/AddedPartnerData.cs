/*
 * Holds a result as an error code and a name, both set once in the constructor and never changed.
 */
namespace DeviceApp.Model.BLE.CycleComputer.Data
{
    public class AddedPartnerData
    {
        public ERROR_CODE ErrorCode { get; }
        public string Name { get; }

        public AddedPartnerData(ERROR_CODE errorCode, string name)
        {
            ErrorCode = errorCode;
            Name = name;
        }
    }
}
