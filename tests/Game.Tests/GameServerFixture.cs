/*
 * Starts the game server once per test process on a loopback port and hands out its base URL,
 * while FreePort also gives tests an address where nothing listens.
 */
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Game.Tests
{
    /// <summary>
    /// The game server stand-in, run in this process on a free loopback port.
    /// </summary>
    static class GameServerFixture
    {
        static string url_;

        public static string Url
        {
            get
            {
                // The first read starts the server on a background thread, so it won't keep the
                // process alive; later reads return the cached URL.
                if (url_ == null)
                {
                    var port = FreePort();
                    new Thread(() => GameServer.Program.Main(new[] { "--port", port.ToString() })) { IsBackground = true }.Start();
                    url_ = "http://127.0.0.1:" + port;
                    // The 300 ms pause gives the server thread time to begin listening before the
                    // URL is first used.
                    Thread.Sleep(300);
                }
                return url_;
            }
        }

        public static int FreePort()
        {
            // Port 0 lets the system choose an unused port, which is read back and released.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
