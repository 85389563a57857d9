using System;

namespace DeviceApp.Model.SyvoTor
{
    /// <seealso cref="System.Exception" />
    class ServerMaintenanceException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ServerMaintenanceException"/> class.
        /// </summary>
        public ServerMaintenanceException() : base() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="ServerMaintenanceException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        public ServerMaintenanceException(string message) : base(message) { }
    }
}
