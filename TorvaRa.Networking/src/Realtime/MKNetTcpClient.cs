using TorvaRa.Networking.UserIdentification;
using FenriDor.RealtimeMessages;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.IO;
using UnityEngine;
using System.Text;

namespace TorvaRa.Networking.Realtime
{
	/// <summary>
	/// Line-based JSON client over TCP: every message in either direction ends with "\r\n", and
	/// nothing but the handshake is dispatched until Ready is set.
	/// </summary>
	public class MKNetTcpClient : IDisposable
	{
		public delegate void RawMessageDelegate(string message);
		public delegate void RealtimeMessageDelegate(RealtimeMessage message);

		public event RawMessageDelegate onRawMessageRecieved;
		public event Action onConnectionReady;

		private const int BUFFER_SIZE = 1024;

		public bool Connected => tcpClient != null && tcpClient.Connected;
		public bool Ready { get; private set; }

		private readonly Dictionary<Type, RealtimeMessageDelegate> messageHandlers;
		/// <summary>
		/// Outgoing JSON carries "$type" so the server can tell message subclasses apart.
		/// </summary>
		private readonly JsonSerializerSettings jsonSettings = new JsonSerializerSettings {TypeNameHandling = TypeNameHandling.All};
		/// <summary>
		/// Incoming JSON is read with TypeNameHandling.None; the "$type" field is resolved by hand
		/// in DeserializeMessage and must name a RealtimeMessage subclass.
		/// </summary>
		private readonly JsonSerializerSettings incomingJsonSettings = new JsonSerializerSettings {TypeNameHandling = TypeNameHandling.None};

		private TcpClient tcpClient;
		private byte[] buffer;
		/// <summary>
		/// Keeps the bytes of a character that a read cut in two until the next read completes it.
		/// </summary>
		private Decoder decoder;
		private IRateLimiter rateLimiter;
		private Queue<string> messageQueue;

		private readonly object padlock = new object();

		private NetworkStream networkStream;
		private StreamWriter streamWriter;

		private string host;
		private int port;

		private bool closed;
		/// <summary>
		/// Bytes from the socket pile up here until TryParseMessages cuts them at "\r\n"; a partial
		/// message stays until its terminator arrives.
		/// </summary>
		private string incomingMessages = string.Empty;

		public MKNetTcpClient(string host, int port, IRateLimiter rateLimiter = null)
		{
			this.host = host;
			this.port = port;

			this.rateLimiter = rateLimiter ?? new UnlimitedRate();

			messageQueue = new Queue<string>();

			messageHandlers = new Dictionary<Type, RealtimeMessageDelegate>
			{
				{ typeof(RealtimeMessageCommand), HandleServerCommands }
			};

			// Connecting begins at once; Ready becomes true only after the server echoes the
			// current user's id.
			Reconnect();
		}
		
		protected void Reconnect()
		{
			// if we are not connected, try new connection
			if (!Connected)
			{
				try
				{
					Ready = false;
					tcpClient = new TcpClient();
					// The callback runs on a socket thread, so stream setup happens under padlock
					// to keep TryParseMessages and Close from seeing half-built streams.
					tcpClient.BeginConnect(host, port, (IAsyncResult result) =>
					{
						lock (padlock)
						{
							if (tcpClient.Connected)
							{
								networkStream = tcpClient.GetStream();
								streamWriter = new StreamWriter(tcpClient.GetStream());

								buffer = new byte[BUFFER_SIZE];
								decoder = Encoding.UTF8.GetDecoder();
								// The read loop starts before the greeting is sent, so the
								// server's reply is not missed.
								networkStream.BeginRead(buffer, 0, BUFFER_SIZE, ReadAsyncCallback, null);

								closed = false;

								// clientId is set in SendMessage, so this is just to force the server to recognize us
								SendMessage(new RealtimeMessage());
							}
						}
					}, null);
				}
				catch (SocketException e)
				{
					Debug.LogException(e);
				}
			}
		}
		
		public void JoinRoom(string room, string type)
		{
			if(!string.IsNullOrEmpty(room))
				SendMessage(new RealtimeMessageCommand { command = "JOIN", data = string.Format("{0} {1}", room.Replace(' ', '_'), type.Replace(' ', '_'))});
		}

		public void LeaveRoom()
		{
			SendMessage(new RealtimeMessageCommand { command = "LEAVE" });
		}

		public virtual void Close()
		{
			lock(padlock)
			{
				if(!Connected)
					return;

				// don't allow spamming of close
				if(closed)
					return;

				// tell the remote host you are closing
				SendMessage(new RealtimeMessageCommand { command = "DISCONNECT" });

				if(streamWriter != null)
				{
					streamWriter.Flush();
					streamWriter.Close();
				}
				if(networkStream != null)
				{
					networkStream.Close();
				}
				if(tcpClient != null)
				{
					tcpClient.Close();
				}
				closed = true;
			}
		}

		public virtual void Update()
		{
			if(!Connected)
				return;

			// Messages held back by the rate limiter go out first, one token each, while tokens
			// remain.
			while(messageQueue.Count > 0 && rateLimiter.HasTokens())
				SendRawMessage(messageQueue.Dequeue());

			TryParseMessages();
		}

		/// <returns>True if message is sent or message is queued. False if client is not connected.</returns>
		public bool SendRawMessage(string message, bool flushOnSend=true)
		{
			if(!Connected)
				return false;

			if(rateLimiter.HasTokens())
			{
				// if message doesn't end with separator, add it
				if(!message.EndsWith("\r\n")) message += "\r\n";

				// send the message and decrease tokens
				rateLimiter.ConsumeTokens(1);
				streamWriter.Write(message);
				if(flushOnSend)
					streamWriter.Flush();

				return true;
			}
			else
			{
				// A held-back message waits here and is sent by Update once tokens return; false
				// is returned even though it is kept.
				messageQueue.Enqueue(message);
				return false;
			}
		}

		public void SendRawMessage(string[] messages)
		{
			if(!Connected)
				return;

			bool didSend = false;
			// Each message is written unflushed and there is one flush at the end, so a batch goes
			// out as a single write.
			for(int i = 0; i < messages.Length; i++)
			{
				if(SendRawMessage(messages[i], false))
					didSend = true;
			}

			if(didSend)
				streamWriter.Flush();
		}

		public void SendMessage(RealtimeMessage message)
		{
			if (message != null)
			{
				// The current user's id is stamped on every outgoing message; the server echoes it
				// to confirm the connection.
				message.userId = MKUserID.CurrentUser == null ? null : MKUserID.CurrentUser.userId;
				SendRawMessage(JsonConvert.SerializeObject(message, jsonSettings));
			}
		}

		public void Dispose()
		{
			if(Connected)
			{
				Debug.Log("Forcing close from IDispose");
				Close();
			}
		}

		private void ReadAsyncCallback(IAsyncResult result)
		{
			// Reads that finish after Close or after a drop must not call EndRead on a closed
			// stream.
			if(closed || !Connected)
				return;

			lock(padlock)
			{
				try
				{
					int numBytes = networkStream.EndRead(result);
					// Zero bytes means the peer has shut down, so the client closes; the loop reads
					// again only while still Connected.
					if (numBytes > 0)
					{
						char[] chars = new char[Encoding.UTF8.GetMaxCharCount(numBytes)];
						int charCount = decoder.GetChars(buffer, 0, numBytes, chars, 0);
						incomingMessages += new string(chars, 0, charCount);
					}
					else
						Close();
					if(Connected)
						networkStream.BeginRead(buffer, 0, BUFFER_SIZE, ReadAsyncCallback, null);
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					// Any read failure closes the client instead of leaving the read loop dead
					// while it still looks connected.
					Close();
				}
			}
		}

		private void TryParseMessages()
		{
			lock(padlock)
			{
				if(string.IsNullOrEmpty(incomingMessages))
					return;

				int nextTerminatorPos = incomingMessages.IndexOf("\r\n");
				while(nextTerminatorPos != -1)
				{
					string message = incomingMessages.Substring(0, nextTerminatorPos);
					
					try
					{
						// get incoming clientId
						if(!Ready)
						{
							var idMessage = DeserializeMessage(message);
							// check several times because our id might not be set when the connection is first established
							if(idMessage != null && MKUserID.CurrentUser != null)
							{
								// An empty id or someone else's id keeps Ready false, and the next
								// line is checked the same way.
								Ready = !string.IsNullOrEmpty(idMessage.userId) && idMessage.userId == MKUserID.CurrentUser.userId;
								if(Ready && onConnectionReady != null)
									onConnectionReady();
							}
						}
						else
						{
							if(onRawMessageRecieved != null)
								onRawMessageRecieved(message);

							RealtimeMessage deserializedMessage = DeserializeMessage(message);
							if(deserializedMessage != null)
							{
								Type msgType = deserializedMessage.GetType();
								if(messageHandlers.ContainsKey(msgType))
									messageHandlers[msgType](deserializedMessage);
								else
									Debug.LogError(string.Format("Unhandled message type {0}: {1}", msgType.Name, message));
							}
						}
					}
					catch
					{
						Debug.LogError("Recieved non-realtime message through channel: " + message);
					}

					// truncate string and look for another terminator
					incomingMessages = incomingMessages.Substring(nextTerminatorPos + "\r\n".Length);
					nextTerminatorPos = incomingMessages.IndexOf("\r\n");
				}
			}
		}

		private RealtimeMessage DeserializeMessage(string message)
		{
			JObject root = JsonConvert.DeserializeObject<JObject>(message, incomingJsonSettings);
			if(root == null)
				return null;

			string typeName = (string)root["$type"];
			if(string.IsNullOrEmpty(typeName))
				return (RealtimeMessage)JsonConvert.DeserializeObject(message, typeof(RealtimeMessage), incomingJsonSettings);

			Type type = Type.GetType(typeName, false);
			// Only types that derive from RealtimeMessage are accepted; any other name throws and
			// the line is dropped.
			if(type == null || !typeof(RealtimeMessage).IsAssignableFrom(type))
				throw new JsonSerializationException("Unexpected message type: " + typeName);

			return (RealtimeMessage)JsonConvert.DeserializeObject(message, type, incomingJsonSettings);
		}

		/// <summary>
		/// Subscribe a message handling callback when a message of type type is recieved.
		/// Real-time commands are already handled by default, and trying to specify a custom handler for commands
		/// you will get an error.
		/// </summary>
		public void SetMessageHandler(Type type, RealtimeMessageDelegate handler)
		{
			if(type == typeof(RealtimeMessageCommand))
			{
				Debug.LogError("Not allowed to specify handler for command type.");
				return;
			}

			if(messageHandlers.ContainsKey(type))
				messageHandlers[type] = handler;
			else
				messageHandlers.Add(type, handler);
		}

		#region Base Message Handlers
		private void HandleServerCommands(RealtimeMessage message)
		{
			var serverCommand = message as RealtimeMessageCommand;
			// The server sends PING, and replying with PONG keeps the connection alive.
			if(serverCommand.command == "PING")
				SendMessage(new RealtimeMessageCommand { command = "PONG" });
		}
		#endregion
	}
}
