using System;
using UnityEngine;

/// <summary>
/// Sends an authentication (sync) message to the game server through the SocketConnector on the
/// same object and hands back the server's player data, or null when the answer is no JSON object
/// (no connection, another request running, connection closed) or holds no player.
/// </summary>
public class SocketWorker : MonoBehaviour
{
    private SocketConnector _connector;

    public void Sync(AuthenticationMessage message, Action<ServerDataModel.SocialPlayerData> callback)
    {
        if (_connector == null)
        {
            _connector = gameObject.AddComponent<SocketConnector>();
            _connector.Init();
        }
        _connector.Send(message.ToJsonString(), (string result) =>
        {
            ServerDataModel.SocialPlayerData data = null;
            if (result.StartsWith("{"))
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
