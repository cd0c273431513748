using System.Collections.Generic;
using System.Linq;
using Fleck;

/// <summary>
/// Keeps one connection per open socket; every message handler finds its connection here.
/// </summary>
public static class SessionManager
{
    private static readonly Dictionary<IWebSocketConnection, ClientConnection> connections = new Dictionary<IWebSocketConnection, ClientConnection>();
    private static readonly object syncRoot = new object();

    public static void AddConnection(IWebSocketConnection socket)
    {
        lock (syncRoot)
        {
            connections[socket] = new ClientConnection();
        }
    }

    public static void RemoveConnection(IWebSocketConnection socket)
    {
        lock (syncRoot)
        {
            connections.Remove(socket);
        }
    }

    /// <summary>
    /// Forgets every connection and closes its socket.
    /// </summary>
    public static void RemoveAllConnections()
    {
        List<IWebSocketConnection> sockets;
        lock (syncRoot)
        {
            sockets = connections.Keys.ToList();
            connections.Clear();
        }
        foreach (var socket in sockets)
        {
            socket.Close();
        }
    }

    public static int CountConnections()
    {
        lock (syncRoot)
        {
            return connections.Count;
        }
    }

    public static ClientConnection GetConnection(IWebSocketConnection socket)
    {
        lock (syncRoot)
        {
            return connections[socket];
        }
    }
}

/// <summary>
/// One page's connection, with the TWAIN instance that serves it.
/// </summary>
public sealed class ClientConnection
{
    private readonly TwainInstance twainInstance = new TwainInstance();

    public TwainInstance GetTwainInstance()
    {
        return twainInstance;
    }
}
