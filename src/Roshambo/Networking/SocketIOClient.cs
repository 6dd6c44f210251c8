using System;
using BestHTTP.SocketIO;
using Roshambo.Networking;
using UnityEngine;

/// <summary>
/// Holds the socket connection to the game server for the whole session.
/// </summary>
public class SocketIOClient : MonoBehaviour
{
    SocketManager manager;

    void Awake()
    {
        Static.socketClient = this;
    }

    /// <summary>
    /// Opens a new socket to Static.serverUrl, closing any earlier one, and hands it to the
    /// ServerManager.
    /// </summary>
    public void SetUpSocket()
    {
        if (manager != null)
        {
            manager.Close();
        }
        manager = new SocketManager(new Uri(Static.serverUrl + "/socket.io/"));
        ServerManager.socket = manager.Socket;
    }

    void OnDestroy()
    {
        if (manager != null)
        {
            manager.Close();
        }
    }
}
