namespace DeviceApp.Model.BLE.PMS
{
    /// <summary>
    /// Holds the state and error codes reported by the sensor. Zero in both is the value after the
    /// default constructor and after Clear.
    /// </summary>
    public class PMSError
    {
        public int State { get; set; } = 0;

        public int Error { get; set; } = 0;

        public PMSError() { }

        public PMSError(int state, int error)
        {
            this.State = state;
            this.Error = error;
        }

        /// <summary>
        /// Copies the two values, so a later Set or Clear on either object leaves the other
        /// unchanged. A null argument throws.
        /// </summary>
        public PMSError(PMSError error)
        {
            this.State = error.State;
            this.Error = error.Error;
        }

        public void Set(int state, int error)
        {
            this.State = state;
            this.Error = error;
        }

        /// <summary>
        /// Sets the state byte of a response that carries no detail error.
        /// </summary>
        public void Set(int state)
        {
            Set(state, 0);
        }

        public void Clear()
        {
            this.State = 0;
            this.Error = 0;
        }
    }

    /// <summary>
    /// State values of PMSError; 0x01 is the sensor's success state.
    /// </summary>
    public static class PMSErrorState
    {
        public const int Valid = 0x01;
    }
}
