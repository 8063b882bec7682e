// Stand-in for the Plugin.Connectivity package: the device network state (connected unless set
// otherwise, so the app can be run offline) and a real TCP reachability check.
using System;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Plugin.Connectivity.Abstractions;

namespace Plugin.Connectivity.Abstractions
{
    public interface IConnectivity
    {
        bool IsConnected { get; set; }
        Task<bool> IsRemoteReachable(string host, int port = 80, int msTimeout = 5000);
    }
}

namespace Plugin.Connectivity
{
    public static class CrossConnectivity
    {
        public static IConnectivity Current { get; } = new TcpConnectivity();
    }

    internal class TcpConnectivity : IConnectivity
    {
        public bool IsConnected { get; set; } = true;

        public async Task<bool> IsRemoteReachable(string host, int port = 80, int msTimeout = 5000)
        {
            if (!IsConnected)
            {
                return false;
            }
            try
            {
                using (var client = new TcpClient())
                using (var timeout = new CancellationTokenSource(msTimeout))
                {
                    await client.ConnectAsync(host, port, timeout.Token);
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
