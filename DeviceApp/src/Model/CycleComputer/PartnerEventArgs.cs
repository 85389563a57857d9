using DeviceApp.Model.CycleComputer.Config.Partner;
using System;

namespace DeviceApp.Model.CycleComputer
{
    /// <seealso cref="System.EventArgs" />
    public class PartnerEventArgs : EventArgs
    {
        /// <summary>
        /// Both are set only in the constructor, so every handler of one event sees the same pair.
        /// </summary>
        public LivePartner Partner { get; }
        public ERROR Error { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="PartnerEventArgs"/> class.
        /// </summary>
        /// <param name="partner">The partner.</param>
        /// <param name="error">The error.</param>
        public PartnerEventArgs(LivePartner partner, ERROR error)
        {
            Partner = partner;
            // The error arrives together with the partner, so handlers need to check Error before
            // using Partner.
            Error = error;
        }
    }
}
