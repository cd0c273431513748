// Stand-in for Fleck's WebSocketServer: serves "/" through WebSocketSharp's server.
using System;
using WebSocketSharp;
using WssServer = WebSocketSharp.Server.WebSocketServer;

namespace Fleck
{
    public class WebSocketServer : IDisposable
    {
        private readonly WssServer server;

        public WebSocketServer(string location, bool supportDualStack)
        {
            var uri = new Uri(location);
            Port = uri.Port;
            server = new WssServer(uri.Scheme + "://" + uri.Host + ":" + uri.Port);
            server.Log.Level = LogLevel.Fatal;
            server.Log.Output = (data, file) => { };
        }

        public int Port { get; private set; }

        /// <summary>
        /// Setting this has no effect in this stub; in Fleck, true makes the server restart
        /// listening after a listen error.
        /// </summary>
        public bool RestartAfterListenError { get; set; }

        public void Start(Action<IWebSocketConnection> config)
        {
            server.AddWebSocketService<ConnectionBehavior>("/", behavior => behavior.Config = config);
            server.Start();
        }

        public void Dispose()
        {
            if (server.IsListening)
                server.Stop();
        }
    }
}
