/*
 * A Unity test component that exercises several unrelated features from on-screen buttons and the
 * keyboard. OnGUI starts the asset bundle loader against local or remote storage, and logs whether
 * a bundle version is cached. Update fires a four-way burst of line particles when Space is
 * pressed. Socket helpers create one TCP socket and connect to it without blocking, polling the
 * result once per frame. Other helpers compute a progress bar value, parse and log saved player
 * data, and send a sync message through the socket worker.
 */
using UnityEngine;
using System.Net.Sockets;
using System.Collections;
using System.Text;
using JsonObject;
using System.Collections.Generic;
using System;
using System.IO;

public class TestScript : MonoBehaviour
{
    private const string FILE = "/filesauth.data";
    private const string FILE_IOS = "/auth.data";

    /// <summary>
    /// Score that RefreshProgressBar maps onto the progress bar.
    /// </summary>
    private float _points = 0;

    public MiniTopController championMiniTop;

    public ParticleSystem LineEffect;
	public ParticleSystem DotEffect;

    [SerializeField]
    private SocketConnector _socketConntector;

    [SerializeField]
    private SocketWorker _socketWorker;

    public tk2dSprite TST;

    private Socket _socket;
    private IAsyncResult _connectionResult;

    /// <summary>
    /// Origin for the particles emitted from Update.
    /// </summary>
    private Vector3 pos = Vector3.zero;
    void Start()
    {

        
    }

    void OnGUI()
    {
        // Each button is a sixth of the screen wide and an eighth tall, and index n is offset by n
        // eighths, so the four buttons stack down the left edge.
        if (GUI.Button(new Rect(0, 0, Screen.width / 6, Screen.height / 8), "Load from local stroage"))
        {
            StartCoroutine(LoadAssetBundle(Application.streamingAssetsPath));
        }
        if (GUI.Button(new Rect(0, Screen.height / 8, Screen.width / 6, Screen.height / 8), "Load from remote"))
        {
            StartCoroutine(LoadAssetBundle("http://remote-bundles.example"));
        }
        if (GUI.Button(new Rect(0, Screen.height / 8 * 2, Screen.width / 6, Screen.height / 8), "is local caches"))
        {
            // Checks the cache for version 2 of the bundle at this URL.
            Debug.Log("is local cahches: " + Caching.IsVersionCached(Application.streamingAssetsPath + "/map_levels/map_levels_1.unity3d", 2));
        }
        if (GUI.Button(new Rect(0, Screen.height / 8 * 3, Screen.width / 6, Screen.height / 8), "is remote cahces"))
        {
            Debug.Log("is remote cahches: " + Caching.IsVersionCached("http://bundle-cache.example/map_levels/map_levels_1.unity3d", 2));
        }
    }

    /// <summary>
    /// Loads MapBackground30 from the bundle at host, cached as version 5. It gives the sprite
    /// collection's first material the tk2d vertex-colour shader, instantiates the asset and points
    /// TST at sprite 0 of that collection. Errors and missing bundles or assets are skipped without
    /// a log.
    /// </summary>
    IEnumerator LoadAssetBundle(string host)
    {
        string path = host + "/bgs/MapBackground30.unity3d";
		Debug.Log (path);
        using (WWW www = WWW.LoadFromCacheOrDownload(path, 5))
        {
            // Suspends the coroutine until the cache lookup or download finishes.
            yield return www;
            if (String.IsNullOrEmpty(www.error))
            {
                var bundle = www.assetBundle;
                if (bundle != null)
                {
                    var asset = bundle.LoadAsset("MapBackground30");
                    if (asset != null)
                    {
                        var spritedata = (asset as GameObject).GetComponent<tk2dSpriteCollectionData>();
                        spritedata.materials[0].shader = Shader.Find("tk2d/BlendVertexColor");
                        Instantiate(asset);
                        TST.SetSprite(spritedata, 0);
                    }
                }
                // Unload(false) frees the bundle but keeps objects already loaded from it, so the
                // instantiated copy and the sprite data stay valid.
                if (bundle != null)
                    bundle.Unload(false);
            }
        }
    }

    /// <summary>
    /// Waits one second, then builds a player/sync message with one season holding one level (score
    /// 10, one star). It logs the message as JSON and hands it to the socket worker, whose reply is
    /// logged.
    /// </summary>
    IEnumerator OnAuthFinished()
    {
        yield return new WaitForSeconds(1f);
        AuthenticationMessage message = new AuthenticationMessage();
        message.method = "player/sync";
        message.@params.type = "fb_mobile";
        message.@params.ppid = "100000000000000";
        message.@params.seasons = new ServerDataModel.LevelsComplete[1];
        message.@params.seasons[0] = new ServerDataModel.LevelsComplete();
        message.@params.seasons[0].levels = new ServerDataModel.Level[1];
        message.@params.seasons[0].levels[0] = new ServerDataModel.Level();
        message.@params.seasons[0].levels[0].score = 10;
        message.@params.seasons[0].levels[0].stars = 1;
        Debug.Log(message.ToJsonString());
        _socketWorker.Sync(message, (r) =>
        {
            Debug.Log(r);
        });
    }

    private void Send(string message, Action<int, string> callback)
    {
        Init();
    }

    /// <summary>
    /// Lazily creates a single IPv4 TCP socket, which is reused on later calls.
    /// </summary>
    private void Init()
    {
        if (_socket == null)
        {
            _socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
        }
    }

    /// <summary>
    /// Needs Init to have run first, since _socket is dereferenced here. When the socket is already
    /// connected, nothing happens and callback is never invoked.
    /// </summary>
    private void Connect(Action<bool> callback)
    {
        if (!_socket.Connected)
        {
            _connectionResult = _socket.BeginConnect("127.0.0.1", 10000, null, null);
            StartCoroutine(WaitConnect(callback));
        }
    }

    /// <summary>
    /// Checks the connection once per frame. The timer grows by each frame's deltaTime, so after
    /// roughly 3 seconds (about 180 frames at 60 fps) it stops waiting and reports the socket's
    /// current Connected state, usually false.
    /// </summary>
    IEnumerator WaitConnect(Action<bool> callback)
    {
        var timer = 0f;
        while (true)
        {
            yield return null;
            if (_connectionResult.IsCompleted)
            {
                // EndConnect rethrows a failed connection; the callback then reports false.
                try
                {
                    _socket.EndConnect(_connectionResult);
                }
                catch (SocketException)
                {
                }
                callback(_socket.Connected);
                break;
            }
            else
            {
                if (timer < 3)
                {
                    timer += Time.deltaTime;
                }
                else
                {
                    callback(_socket.Connected);
                    break;
                }
            }
        }
    }

	/// <summary>
	/// Maps _points piecewise-linearly onto the bar. Each segment runs between consecutive quest
	/// thresholds and their bar positions, and the first segment starts at 0. Example: 150 points
	/// falls in segment 1, giving (150-100)/(200-100) × (0.75-0.65) + 0.65 = 0.70. 50 points gives
	/// 50/100 × 0.65 = 0.325. 300 or more gives 1.
	/// </summary>
	private void RefreshProgressBar()
	{
		float val = 0;
		float[] pointView = { 0.65f, 0.75f, 1 };// positions on progress bar
		float[] pointsTask = { 100, 200, 300 }; // points on quests

		if (_points < pointsTask[pointsTask.Length - 1])
		{
			for (int c = 0; c < pointView.Length; c++)
			{
				// The first threshold at or above _points picks the segment. Requiring a positive
				// threshold keeps the division by zero out of the first segment.
				if (_points <= pointsTask[c] && pointsTask[c] > 0)
				{
					if (c > 0)
					{
						float firstPoint = pointsTask[c - 1];
						float firstVal = pointView[c - 1];

						val = ((_points - firstPoint) / (pointsTask[c] - firstPoint));
						val *= (pointView[c] - firstVal);
						val += firstVal;
					}
					else
					{
						val = _points / pointsTask[c] * pointView[c];
					}
					break;
				}
			}
		}
		else val = 1; // 100%

        // Logs every threshold with the computed points and value for checking.
        StringBuilder builder = new StringBuilder();
        for (int i = 0; i < pointsTask.Length; i++)
        {
            builder.AppendFormat("point task {0} : {1} - ", i, pointsTask[i]);
        }
        builder.AppendFormat("points: {0}, value: {1} \n", _points, val);
        Debug.Log(builder.ToString());
	}

    /// <summary>
    /// Fills an OldDataModel.RootObject from the JSON text and logs selected player fields. The
    /// input must hold at least one levels_complete entry with at least one level, or indexing
    /// throws.
    /// </summary>
    private void TestParsing(string input)
    {
        Debug.Log(input);
        OldDataModel.RootObject root = new OldDataModel.RootObject();
        root.ReadFromJson(new JSON(input));

        StringBuilder builder = new StringBuilder();
        builder.AppendFormat("coins: {0}\n", root.player.coins);
        builder.AppendFormat("lives: {0}\n", root.player.lives);
        int sid = 14;
        int lid = 16;
        builder.AppendFormat("progess ({0}, {1}): {2})\n", sid, lid, root.player.levels_complete[0].levels[0].score);
        builder.AppendFormat("ppid: {0}\n", root.player.ppid);
        builder.AppendFormat("quest: {0}\n", root.player.quest_complete);
        builder.AppendFormat("lang: {0}\n", root.player.language);
        builder.AppendFormat("tornado: {0}\n", root.player.boosters.tornado);
        builder.AppendFormat("live time: {0}\n", root.player.lives_last_use);
        // The last-use time is only converted when it is positive.
        if (root.player.lives_last_use > 0)
            builder.AppendFormat("time test: {0}\n", OldDataModel.RootObject.ConvertFromUnixTimestamp(root.player.lives_last_use).ToString());
        Debug.Log(builder.ToString());
    }

    /// <summary>
    /// The file holds base64 text. Its bytes are read as UTF-8, base64-decoded, then decoded again
    /// as UTF-8 to get the stored text. An empty path logs and returns an empty string, and
    /// malformed base64 makes Convert.FromBase64String throw FormatException.
    /// </summary>
    private string TestOldData()
    {
        string path = OldDataPath.GetAuthDataPath();
        Debug.Log(path);
        if (!string.IsNullOrEmpty(path))
        {
            using (FileStream file = File.OpenRead(path))
            {
                var bytes = new byte[file.Length];
                file.Read(bytes, 0, bytes.Length);
                string base64 = Encoding.UTF8.GetString(bytes);
                var fileBytes = Convert.FromBase64String(base64);
                return Encoding.UTF8.GetString(fileBytes);
            }
        }
        else
        {
            Debug.Log("path is empty");
            return string.Empty;
        }
    }

    /// <summary>
    /// Logs whether the file at path exists and, if so, its whole content as UTF-8.
    /// </summary>
    private void TestPath(string path)
    {
        string message = string.Format("------->testing path: {0}\n", path);
        if (File.Exists(path))
        {
            message += string.Format("file exisit\n");
            using (FileStream file = File.OpenRead(path))
            {
                var bytes = new byte[file.Length];
                file.Read(bytes, 0, bytes.Length);
                string content = Encoding.UTF8.GetString(bytes);
                message += string.Format("file: {0}\n", content);
			}
        }
        else message += string.Format("file not exist");
        Debug.Log(message);
    }

    /// <summary>
    /// Space emits one particle in each of the four directions from pos. Each particle's rotation
    /// matches its direction of travel.
    /// </summary>
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Space))
        {
            EmmitLineEffect(PrepareLineParticle(0, pos, Vector3.right));
            EmmitLineEffect(PrepareLineParticle(180, pos, Vector3.left));
            EmmitLineEffect(PrepareLineParticle(90, pos, Vector3.down));
            EmmitLineEffect(PrepareLineParticle(270, pos, Vector3.up));
        }
    }

    /// <summary>
    /// Copies LineEffect's start settings so a hand-made particle looks like one the system
    /// emitted. Setting lifetime equal to startLifetime starts it with its full life left, and
    /// velocity is the direction scaled by startSpeed.
    /// </summary>
    private ParticleSystem.Particle PrepareLineParticle(int rotation, Vector3 pos, Vector3 vel)
    {
        ParticleSystem.Particle particle = new ParticleSystem.Particle();
        particle.position = pos;
        particle.rotation = rotation;
        particle.size = LineEffect.startSize;
        particle.color = LineEffect.startColor;
        particle.startLifetime = LineEffect.startLifetime;
        particle.lifetime = LineEffect.startLifetime;
        particle.velocity = vel * LineEffect.startSpeed;
        return particle;
    }

    /// <summary>
    /// Emits the prepared particle through LineEffect, and the loop runs exactly once.
    /// </summary>
    private void EmmitLineEffect(ParticleSystem.Particle particle)
    {
        for (int c = 0; c < 1; c++)
        {
            LineEffect.Emit(particle);
        }
    }
}
