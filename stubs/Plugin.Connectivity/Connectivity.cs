// Stand-in for the Plugin.Connectivity package, which NuGet does not serve here: only the members this app calls.
// It reports this machine's real network state (System.Net.NetworkInformation), and
// IsRemoteReachable really tries a TCP connection.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading.Tasks;
using Plugin.Connectivity.Abstractions;

namespace Plugin.Connectivity.Abstractions
{
    public enum ConnectionType
    {
        Cellular,
        WiFi,
        Desktop,
        Other,
    }

    public class ConnectivityChangedEventArgs : EventArgs
    {
        public bool IsConnected { get; set; }
    }

    public class ConnectivityTypeChangedEventArgs : EventArgs
    {
        public bool IsConnected { get; set; }
        public IEnumerable<ConnectionType> ConnectionTypes { get; set; }
    }

    public delegate void ConnectivityChangedEventHandler(object sender, ConnectivityChangedEventArgs e);
    public delegate void ConnectivityTypeChangedEventHandler(object sender, ConnectivityTypeChangedEventArgs e);

    public interface IConnectivity
    {
        bool IsConnected { get; }
        IEnumerable<ConnectionType> ConnectionTypes { get; }
        Task<bool> IsRemoteReachable(string host, int port = 80, int msTimeout = 5000);
        event ConnectivityChangedEventHandler ConnectivityChanged;
        event ConnectivityTypeChangedEventHandler ConnectivityTypeChanged;
    }
}

namespace Plugin.Connectivity
{
    public static class CrossConnectivity
    {
        public static IConnectivity Current { get; } = new MachineConnectivity();
    }

    /// <summary>The network state of the machine the app runs on.</summary>
    public class MachineConnectivity : IConnectivity
    {
        public MachineConnectivity()
        {
            // In this stub only machine-wide availability changes reach the two events, so
            // ConnectivityTypeChanged fires only when the machine goes on or off line. The library
            // also raises it when the link kind changes while the device stays connected.
            try { NetworkChange.NetworkAvailabilityChanged += (s, e) => RaiseChanged(e.IsAvailable); }
            catch (Exception e) when (e is PlatformNotSupportedException || e is NetworkInformationException) { }
        }

        public event ConnectivityChangedEventHandler ConnectivityChanged;
        public event ConnectivityTypeChangedEventHandler ConnectivityTypeChanged;

        public bool IsConnected => NetworkInterface.GetIsNetworkAvailable();

        /// <summary>The kinds of the interfaces that are up, loopback and tunnels left out.</summary>
        public IEnumerable<ConnectionType> ConnectionTypes =>
            NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => n.OperationalStatus == OperationalStatus.Up
                    && n.NetworkInterfaceType != NetworkInterfaceType.Loopback
                    && n.NetworkInterfaceType != NetworkInterfaceType.Tunnel)
                .Select(n => TypeOf(n.NetworkInterfaceType))
                .Distinct()
                .ToList();

        /// <summary>
        /// Here the machine's network interfaces are sorted, not a phone's radios, so a desktop
        /// running the app mostly reports Desktop or WiFi and seldom Cellular.
        /// </summary>
        static ConnectionType TypeOf(NetworkInterfaceType type)
        {
            switch (type)
            {
                case NetworkInterfaceType.Wireless80211:
                    return ConnectionType.WiFi;
                case NetworkInterfaceType.Ppp:
                case NetworkInterfaceType.Wwanpp:
                case NetworkInterfaceType.Wwanpp2:
                    return ConnectionType.Cellular;
                case NetworkInterfaceType.Ethernet:
                case NetworkInterfaceType.Ethernet3Megabit:
                case NetworkInterfaceType.FastEthernetFx:
                case NetworkInterfaceType.FastEthernetT:
                case NetworkInterfaceType.GigabitEthernet:
                    return ConnectionType.Desktop;
                default:
                    return ConnectionType.Other;
            }
        }

        /// <summary>True if a TCP connection to host:port opens within msTimeout ms.</summary>
        public async Task<bool> IsRemoteReachable(string host, int port = 80, int msTimeout = 5000)
        {
            if (string.IsNullOrWhiteSpace(host)) throw new ArgumentNullException(nameof(host));
            using (var client = new TcpClient())
            {
                var connect = client.ConnectAsync(host, port);
                if (await Task.WhenAny(connect, Task.Delay(msTimeout)).ConfigureAwait(false) != connect)
                {
                    _ = connect.ContinueWith(t => t.Exception, TaskContinuationOptions.OnlyOnFaulted);
                    return false;
                }
                try
                {
                    await connect.ConfigureAwait(false);
                    return client.Connected;
                }
                catch (SocketException) { return false; }
            }
        }

        void RaiseChanged(bool isConnected)
        {
            ConnectivityChanged?.Invoke(this, new ConnectivityChangedEventArgs { IsConnected = isConnected });
            ConnectivityTypeChanged?.Invoke(this, new ConnectivityTypeChangedEventArgs { IsConnected = isConnected, ConnectionTypes = ConnectionTypes });
        }
    }
}
