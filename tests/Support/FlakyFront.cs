using System;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace Tests.Support
{
    /// <summary>
    /// A loopback port in front of the server stand-in whose first connection drops before any answer, as a
    /// transient network failure does; later connections pass through to the server.
    /// </summary>
    public sealed class FlakyFront : IDisposable
    {
        readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);

        public string Url { get; }
        public int Connections { get; private set; }

        public FlakyFront(string serverUrl)
        {
            listener.Start();
            Url = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port;
            var server = new Uri(serverUrl);
            _ = Task.Run(async () =>
            {
                while (true)
                {
                    var client = await listener.AcceptTcpClientAsync();
                    if (++Connections == 1) { client.Client.LingerState = new LingerOption(true, 0); client.Close(); continue; }
                    var back = new TcpClient();
                    await back.ConnectAsync(server.Host, server.Port);
                    _ = client.GetStream().CopyToAsync(back.GetStream());
                    _ = back.GetStream().CopyToAsync(client.GetStream());
                }
            });
        }

        public void Dispose() => listener.Stop();
    }
}
