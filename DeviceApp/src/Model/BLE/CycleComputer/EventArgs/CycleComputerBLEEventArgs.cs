/*
 * Carries a cycle computer's ID and name together with the ERROR result of the operation being
 * reported.
 */
namespace DeviceApp.Model.BLE.CycleComputer.EventArgs
{
    public class CycleComputerBLEEventArgs : System.EventArgs
    {

        public string Id { get; }

        public string Name { get; }

        public ERROR Error { get; }

        public CycleComputerBLEEventArgs(string id, string name, ERROR error)
        {
            Id = id;
            Name = name;
            Error = error;
        }

    }
}
