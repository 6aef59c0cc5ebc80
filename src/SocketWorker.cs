using System;
using UnityEngine;

/// <summary>
/// Sends an authentication (sync) message to the game server through the SocketConnector on the
/// same object and hands back the server's player data, or null when the server could not be
/// reached, another request was running, or the answer held no player.
/// </summary>
public class SocketWorker : MonoBehaviour
{
    private SocketConnector _connector;

    public void Sync(AuthenticationMessage message, Action<ServerDataModel.SocialPlayerData> callback)
    {
        if (_connector == null)
        {
            _connector = GetComponent<SocketConnector>();
            if (_connector == null)
            {
                _connector = gameObject.AddComponent<SocketConnector>();
            }
            _connector.Init();
        }
        _connector.Send(message.ToJsonString(), (string result) =>
        {
            ServerDataModel.SocialPlayerData data = null;
            if (result != SocketConnector.NO_CONNECTION_RESULT && result != SocketConnector.TIMEOUT_RESULT
                && result != SocketConnector.ANOTHER_REQUEST)
            {
                data = new ServerDataModel.SocialPlayerData();
                data.ReadFromJson(result);
                if (data.data == null || data.data.player == null)
                {
                    data = null;
                }
            }
            callback(data);
        });
    }
}
