// Stand-in for the game's TCP server, listening on 127.0.0.1 in the process that starts it. Each
// message, both ways, is a 4-byte big-endian length and UTF-8 JSON. Every request is answered as a
// sync: the params' levels_complete, unlocked_levels and opened_bags are merged into the player's
// progress kept in memory under params type + ppid (numbers keep the higher value, flags once set
// stay set), and the reply is {"requestId", "data": {"player": that progress}}.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class GameServer : IDisposable
{
    private static readonly string[] PROGRESS_KEYS = { "levels_complete", "unlocked_levels", "opened_bags" };

    private readonly TcpListener _listener;
    private readonly Dictionary<string, JObject> _players = new Dictionary<string, JObject>();
    private readonly List<TcpClient> _clients = new List<TcpClient>();

    /// <summary>
    /// Port 0 takes a free port; Port tells which.
    /// </summary>
    public GameServer(int port)
    {
        _listener = new TcpListener(IPAddress.Loopback, port);
        _listener.Start();
        new Thread(AcceptLoop) { IsBackground = true }.Start();
    }

    public int Port
    {
        get { return ((IPEndPoint)_listener.LocalEndpoint).Port; }
    }

    public void Dispose()
    {
        _listener.Stop();
        lock (_clients)
        {
            _clients.ForEach(client => client.Close());
        }
    }

    private void AcceptLoop()
    {
        try
        {
            while (true)
            {
                TcpClient client = _listener.AcceptTcpClient();
                lock (_clients)
                {
                    _clients.Add(client);
                }
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }
        catch (SocketException)
        {
        }
        catch (ObjectDisposedException)
        {
        }
        catch (InvalidOperationException)
        {
            // Stopped before the loop first waited.
        }
    }

    private void Serve(TcpClient client)
    {
        using (client)
        {
            try
            {
                NetworkStream stream = client.GetStream();
                byte[] header = new byte[4];
                while (true)
                {
                    stream.ReadExactly(header);
                    byte[] body = new byte[(header[0] << 24) | (header[1] << 16) | (header[2] << 8) | header[3]];
                    stream.ReadExactly(body);
                    byte[] reply = Encoding.UTF8.GetBytes(Answer(Encoding.UTF8.GetString(body)));
                    byte[] packet = new byte[reply.Length + 4];
                    for (int i = 0; i < 4; i++)
                    {
                        packet[i] = (byte)(reply.Length >> (24 - 8 * i));
                    }
                    reply.CopyTo(packet, 4);
                    stream.Write(packet, 0, packet.Length);
                }
            }
            catch (EndOfStreamException)
            {
            }
            catch (IOException)
            {
            }
        }
    }

    private string Answer(string request)
    {
        JObject json = JObject.Parse(request);
        JObject parameters = json["params"] as JObject ?? new JObject();
        string key = parameters.Value<string>("type") + ":" + parameters.Value<string>("ppid");
        JObject player;
        lock (_players)
        {
            if (!_players.TryGetValue(key, out player))
            {
                player = new JObject();
                foreach (string part in PROGRESS_KEYS)
                {
                    player[part] = new JObject();
                }
                _players[key] = player;
            }
            foreach (string part in PROGRESS_KEYS)
            {
                if (parameters[part] is JObject sent)
                {
                    Merge((JObject)player[part], sent);
                }
            }
            player = (JObject)player.DeepClone();
        }
        JObject answer = new JObject { ["requestId"] = json["requestId"], ["data"] = new JObject { ["player"] = player } };
        return answer.ToString(Formatting.None);
    }

    private static void Merge(JObject target, JObject source)
    {
        foreach (KeyValuePair<string, JToken> pair in source)
        {
            JToken old = target[pair.Key];
            if (pair.Value is JObject inner)
            {
                if (!(old is JObject))
                {
                    old = target[pair.Key] = new JObject();
                }
                Merge((JObject)old, inner);
            }
            else if (old != null && old.Type == JTokenType.Integer && pair.Value.Type == JTokenType.Integer)
            {
                target[pair.Key] = Math.Max((long)old, (long)pair.Value);
            }
            else if (old != null && old.Type == JTokenType.Boolean && pair.Value.Type == JTokenType.Boolean)
            {
                target[pair.Key] = (bool)old || (bool)pair.Value;
            }
            else
            {
                target[pair.Key] = pair.Value.DeepClone();
            }
        }
    }
}
