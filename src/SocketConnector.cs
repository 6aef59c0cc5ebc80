/*
 * Sends one UTF-8 JSON request at a time over a TCP socket and hands the reply string to a
 * callback. Each asynchronous socket step is polled from Unity coroutines rather than finished in
 * completion callbacks. Send goes through Connect, which reuses a still-connected socket or starts
 * a new connect, and PrepareMessage frames the text with a 4-byte length header. The send, the
 * header read and the body reads then chain to the next handler once WaitAsyncResult sees each one
 * complete. _requestStarted, _callback and the receive buffers are shared by this chain, and a
 * finished reply leaves the socket open for the next Send.
 */
using System.Collections;
using System.Text;
using System.Net.Sockets;
using System;
using UnityEngine;

public class SocketConnector : MonoBehaviour {

	// const
	private const float TIMEOUT = 15f;
	/// <summary>
	/// Seconds of scaled frame time (summed Time.deltaTime) that a connect or any single send or
	/// receive step may stay pending before it counts as failed.
	/// </summary>
	public const string TIMEOUT_RESULT = "timeout";
	public const string NO_CONNECTION_RESULT = "no connection";
	public const string ANOTHER_REQUEST = "anoter request";

	public const string TEST_IP = "203.0.113.10";
	public const string REAL_IP = "203.0.113.11";

	// variables
	private Socket _socket;
	private string _ipAddress;
	/// <summary>
	/// Read once when the component is created; if GAME_SERVER_PORT is set to something that is not
	/// an integer, int.Parse throws there.
	/// </summary>
	private int _port = int.Parse(Environment.GetEnvironmentVariable("GAME_SERVER_PORT") ?? "10000");
	/// <summary>
	/// Callback of the request in flight; it is set only after a connection succeeds and is invoked
	/// through FireCallback.
	/// </summary>
	private Action<string> _callback;

	// connection
	private float _timer;
	private bool _isInitialized = false;
	private bool _newPacket = true;
	/// <summary>
	/// Body length taken from the reply header; _buffer keeps growing until its length reaches this
	/// value.
	/// </summary>
	private uint _packetLength;
	private byte[] _buffer;
	/// <summary>
	/// True from SendAsync until a reply or failure is reported; while it is set, Send turns new
	/// requests away with ANOTHER_REQUEST.
	/// </summary>
	private bool _requestStarted = false;
	private IAsyncResult _connectResult;
	private IAsyncResult _sendResult;
	/// <summary>
	/// Holds the 4 header bytes, and _lengthRead counts how many of them have arrived across
	/// partial reads.
	/// </summary>
	private byte[] _lengthBuffer;
	private int _lengthRead;
	private byte[] _packetPartBuffer;

	/// <summary>
	/// Static copy of the host resolved by Init; every instance that initializes overwrites it.
	/// </summary>
	public static string CurrentIp;

	/// <summary>
	/// Only the first call has any effect; it takes the host from GAME_SERVER_HOST or a local
	/// default. Send relies on this having set _ipAddress.
	/// </summary>
	public void Init() {
		if (!_isInitialized) { 
			_isInitialized = true;
			_newPacket = true;
			CurrentIp = Environment.GetEnvironmentVariable("GAME_SERVER_HOST") ?? "127.0.0.1";
			_ipAddress = CurrentIp;
		}
	}

	/// <summary>
	/// A call made while a reply is still pending gets ANOTHER_REQUEST at once and leaves the
	/// running request alone. Otherwise the callback later receives either the reply text or
	/// NO_CONNECTION_RESULT.
	/// </summary>
	public void Send(string jsonMessage, Action<string> callback) {
		if (_requestStarted) {
			callback(ANOTHER_REQUEST);
		} else {
			Connect((connected) => {
				if (connected) {
					byte[] message = PrepareMessage(jsonMessage);
					// Stored before SendAsync so the handlers further down the chain can reach it
					// through FireCallback.
					_callback = callback;
					try {
						SendAsync(message);
					} catch (Exception) {
						CloseConnection();
						callback(NO_CONNECTION_RESULT);
					}
				} else {
					callback(NO_CONNECTION_RESULT);
				}
			});
		}
	}

	/// <summary>
	/// A socket that is still connected reports true at once, so consecutive requests share one
	/// connection. Otherwise a fresh IPv4 TCP socket is opened and WaitConnect reports the outcome
	/// on a later frame; a synchronous throw closes the socket and reports false.
	/// </summary>
	private void Connect(Action<bool> callback) {
		if (_socket != null && _socket.Connected) {
			callback(true);
			return;
		}
		try {
			_socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
			_connectResult = _socket.BeginConnect(_ipAddress, _port, null, null);
			StartCoroutine(WaitConnect(callback));
		} catch {
			CloseConnection();
			callback(false);
		}
	}

	/// <summary>
	/// Checks completion before its first yield, so a connect that has already finished is reported
	/// in the same frame. A completed but refused attempt leaves Connected false and goes to the
	/// close-and-false branch.
	/// </summary>
	private IEnumerator WaitConnect(Action<bool> callback) {
		float timer = 0f;
		while (true) {
			if (_connectResult.IsCompleted) {
				if (_socket.Connected) {
					_socket.EndConnect(_connectResult);
				}
				if (_socket.Connected) {
					callback(true);
				} else {
					CloseConnection();
					callback(false);
				}
				yield break;
			} else {
				if (timer < TIMEOUT) {
					timer += Time.deltaTime;
				} else {
					// Once TIMEOUT of pending time has passed, closing the socket abandons the
					// connect attempt.
					if (_socket.Connected) {
						_socket.EndConnect(_connectResult);
					}
					CloseConnection();
					callback(false);
					yield break;
				}
			}
			yield return null;
		}
	}

	/// <summary>
	/// Keeps the reference after closing; Connect then sees Connected as false and creates a new
	/// socket. Exceptions from Close are logged and not thrown.
	/// </summary>
	public void CloseConnection() {
		Debug.Log("closing socket");
		try {
			if (_socket != null) {
				_socket.Close();
			}

		} catch (Exception e) {
			Debug.LogException(e);
		}
	}

	private void SendAsync(byte[] msg) {
		// Clears body state left from an earlier reply, because AppendToBuffer only appends to
		// _buffer.
		_buffer = new byte[0];
		_packetLength = 0;
		_requestStarted = true;

		IAsyncResult result = _socket.BeginSend(msg, 0, msg.Length, 0, null, null);
		StartWaitAsyncResult(result, OnSendAsyncFinished);
	}

	private void OnSendAsyncFinished(bool success, IAsyncResult result) {
		if (success) {
			try {
				_socket.EndSend(result);
				// The header is read into a fresh 4-byte buffer only after the whole send has
				// completed.
				_lengthBuffer = new byte[4];
				_lengthRead = 0;
				IAsyncResult receiveResult = _socket.BeginReceive(_lengthBuffer, 0, _lengthBuffer.Length, 0, null, null);
				StartWaitAsyncResult(receiveResult, OnPacketLengthRecieveFinished);
			} catch (Exception) {
				CloseConnection();
				FireCallback(NO_CONNECTION_RESULT);
			}
		} else {
			CloseConnection();
			FireCallback(NO_CONNECTION_RESULT);
		}
	}

	private void OnPacketLengthRecieveFinished(bool success, IAsyncResult result) {
		if (success && _socket != null) {
			int read = _socket.EndReceive(result);
			_lengthRead += read;
			// No bytes means the server closed the connection; a header that came in part reads on.
			if (read == 0) {
				CloseConnection();
				FireCallback(NO_CONNECTION_RESULT);
				return;
			}
			// If fewer than 4 header bytes have arrived, only the missing ones are read into the
			// same buffer at offset _lengthRead; for example, after 1 byte it asks for 3 more at
			// offset 1.
			if (_lengthRead < _lengthBuffer.Length) {
				IAsyncResult rest = _socket.BeginReceive(_lengthBuffer, _lengthRead, _lengthBuffer.Length - _lengthRead, 0, null, null);
				StartWaitAsyncResult(rest, OnPacketLengthRecieveFinished);
				return;
			}

			// The header arrives most-significant byte first, so reversing it lets BitConverter
			// read it on a little-endian host; 00 00 01 2C becomes 300.
			SwapBytes(_lengthBuffer);
			_packetLength = BitConverter.ToUInt32(_lengthBuffer, 0);
			Debug.Log("packet length: " + _packetLength);
			// Sized to the whole body. Further rounds read the rest until the buffer reaches
			// _packetLength.
			_packetPartBuffer = new byte[_packetLength];
			IAsyncResult receiveResult = _socket.BeginReceive(_packetPartBuffer, 0, _packetPartBuffer.Length, 0, null, null);
			StartWaitAsyncResult(receiveResult, OnPacketPartRecieveFinished);

		} else {
			_packetLength = 0;
			CloseConnection();
			FireCallback(NO_CONNECTION_RESULT);
		}
	}

	private void OnPacketPartRecieveFinished(bool success, IAsyncResult result) {
		if (success && _socket != null) {
			int read = _socket.EndReceive(result);
			// No bytes for a non-empty read means the server closed the connection mid-reply.
			if (read == 0 && _packetPartBuffer.Length > 0) {
				CloseConnection();
				FireCallback(NO_CONNECTION_RESULT);
				return;
			}
			// Trims the part to the bytes actually received before appending it. Example: with a
			// header of 10 and a first read of 6, _buffer holds 6 and the next read asks for 4. A
			// zero-length body passes the check above and gives an empty string.
			Array.Resize(ref _packetPartBuffer, read);
			AppendToBuffer(_packetPartBuffer);
			if (_buffer.Length < _packetLength) {
				_packetPartBuffer = new byte[_packetLength - _buffer.Length];
				IAsyncResult receiveResult = _socket.BeginReceive(_packetPartBuffer, 0, _packetPartBuffer.Length, 0, null, null);
				StartWaitAsyncResult(receiveResult, OnPacketPartRecieveFinished);
			} else {
				string resultString = Encoding.UTF8.GetString(_buffer);
				_requestStarted = false;
				FireCallback(resultString);
			}
		} else {
			CloseConnection();
			FireCallback(NO_CONNECTION_RESULT);
		}
	}

	private void AppendToBuffer(byte[] bytes) {
		// Builds a fresh array holding the old bytes followed by the new part, so _buffer always
		// has exactly the body bytes received so far.
		byte[] newBuff = new byte[_buffer.Length + bytes.Length];
		Buffer.BlockCopy(_buffer, 0, newBuff, 0, _buffer.Length);
		Buffer.BlockCopy(bytes, 0, newBuff, _buffer.Length, bytes.Length);
		_buffer = newBuff;
	}

	/// <summary>
	/// Prefixes the UTF-8 bytes with their byte count (not the character count) as a 4-byte header
	/// in the same order the reply header uses; "hi" becomes 00 00 00 02 followed by its two bytes.
	/// </summary>
	private byte[] PrepareMessage(string message) {
		byte[] stringBytes = Encoding.UTF8.GetBytes(message);
		byte[] prepared = new byte[stringBytes.Length + 4];
		byte[] uint32Bytes = BitConverter.GetBytes((uint) stringBytes.Length);
		SwapBytes(uint32Bytes);
		for (int i = 0; i < uint32Bytes.Length; i++) {
			prepared[i] = uint32Bytes[i];
		}
		for (int i = uint32Bytes.Length; i < prepared.Length; i++) {
			prepared[i] = stringBytes[i - uint32Bytes.Length];
		}
		return prepared;
	}

	/// <summary>
	/// Reverses a 4-byte array in place by swapping 0 with 3 and 1 with 2; the same call converts
	/// the header in both directions.
	/// </summary>
	private void SwapBytes(byte[] bytes) {
		byte temp = bytes[0];
		bytes[0] = bytes[3];
		bytes[3] = temp;

		temp = bytes[1];
		bytes[1] = bytes[2];
		bytes[2] = temp;
	}

	/// <summary>
	/// Clears _requestStarted so the next Send is accepted, then reports to the stored callback if
	/// there is one.
	/// </summary>
	private void FireCallback(string result) {
		_requestStarted = false;
		if (_callback != null) {
			_callback(result);
		}
	}

	private void StartWaitAsyncResult(IAsyncResult asyncResult, Action<bool, IAsyncResult> callback) {
		StartCoroutine(WaitAsyncResult(asyncResult, callback));
	}

	/// <summary>
	/// Yields before the first check, so a handler never runs in the frame that started the
	/// operation. Completion calls back with true, and TIMEOUT of pending frame time calls back
	/// with false, which every handler treats as a failure.
	/// </summary>
	private IEnumerator WaitAsyncResult(IAsyncResult asyncResult, Action<bool, IAsyncResult> callback) {
		float timer = 0f;
		while (true) {
			yield return null;
			if (asyncResult.IsCompleted) {
				callback(true, asyncResult);
				yield break;
			} else {
				if (timer < TIMEOUT) {
					timer += Time.deltaTime;
				} else {
					callback(false, asyncResult);
					yield break;
				}
			}
		}
	}
}
