// Stand-in for Fleck's IWebSocketConnection and its connection: wraps one WebSocketSharp session.
using System;
using WebSocketSharp;
using WebSocketSharp.Server;

namespace Fleck
{
    public interface IWebSocketConnectionInfo
    {
        /// <summary>
        /// Fleck's connection info also has ClientIpAddress, Path, Origin and more; this stub keeps
        /// only ClientPort.
        /// </summary>
        int ClientPort { get; }
    }

    public interface IWebSocketConnection
    {
        Action OnOpen { get; set; }
        Action OnClose { get; set; }
        Action<Exception> OnError { get; set; }
        Action<string> OnMessage { get; set; }
        IWebSocketConnectionInfo ConnectionInfo { get; }
        /// <summary>
        /// Send returns nothing in this stub, while Fleck's Send returns a Task.
        /// </summary>
        void Send(string message);
        void Close();
    }

    internal class WebSocketConnectionInfo : IWebSocketConnectionInfo
    {
        public int ClientPort { get; set; }
    }

    internal class WebSocketConnection : IWebSocketConnection
    {
        private readonly ConnectionBehavior behavior;

        public WebSocketConnection(ConnectionBehavior behavior, int clientPort)
        {
            this.behavior = behavior;
            ConnectionInfo = new WebSocketConnectionInfo { ClientPort = clientPort };
        }

        public Action OnOpen { get; set; }
        public Action OnClose { get; set; }
        public Action<Exception> OnError { get; set; }
        public Action<string> OnMessage { get; set; }
        public IWebSocketConnectionInfo ConnectionInfo { get; private set; }

        public void Send(string message)
        {
            behavior.SendText(message);
        }

        public void Close()
        {
            behavior.CloseSocket();
        }

        internal void Raise(Action handler)
        {
            try
            {
                handler?.Invoke();
            }
            catch (Exception e)
            {
                RaiseError(e);
            }
        }

        internal void RaiseError(Exception e)
        {
            try
            {
                OnError?.Invoke(e);
            }
            catch
            {
            }
        }
    }

    internal class ConnectionBehavior : WebSocketBehavior
    {
        private WebSocketConnection connection;

        internal Action<IWebSocketConnection> Config { get; set; }

        internal void SendText(string message)
        {
            Send(message);
        }

        internal void CloseSocket()
        {
            Context.WebSocket.Close();
        }

        protected override void OnOpen()
        {
            connection = new WebSocketConnection(this, Context.UserEndPoint.Port);
            connection.Raise(() => Config(connection));
            connection.Raise(connection.OnOpen);
        }

        protected override void OnMessage(MessageEventArgs e)
        {
            // Binary frames are dropped here; Fleck passes them to OnBinary, which this interface
            // lacks.
            if (e.IsText)
                connection.Raise(() => connection.OnMessage?.Invoke(e.Data));
        }

        protected override void OnClose(CloseEventArgs e)
        {
            connection?.Raise(connection.OnClose);
        }

        protected override void OnError(ErrorEventArgs e)
        {
            connection?.RaiseError(e.Exception ?? new Exception(e.Message));
        }
    }
}
