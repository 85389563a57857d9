using System;

namespace DeviceApp.Model.SyvoTor
{
    /// <seealso cref="System.Exception" />
    public class NetworkUnavailableException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="NetworkUnavailableException" /> class.
        /// </summary>
        public NetworkUnavailableException() : base() { }
    }
}
