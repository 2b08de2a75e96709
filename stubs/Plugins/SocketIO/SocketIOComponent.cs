// Stand-in for the Unity SocketIO asset: SocketIOComponent and SocketIOEvent (namespace SocketIO). The protocol
// (Engine.IO 4 over WebSocket) is handed to the NuGet package SocketIOClient; what arrives on its threads is
// queued and dispatched as SocketIOEvents in Update, on the main thread.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Text.Json;
using System.Threading.Tasks;
using UnityEngine;

namespace SocketIO
{
	public class SocketIOEvent
	{
		public string name { get; set; }
		public SocketJSONObject data { get; set; }

		public SocketIOEvent(string name, SocketJSONObject data = null)
		{
			this.name = name;
			this.data = data;
		}

		public override string ToString() { return "SocketIOEvent " + name + " " + data; }
	}

	public class SocketIOComponent : MonoBehaviour
	{
		/// <summary>The address a new component takes as its url (the game never sets url; in the real
		/// asset it came from the inspector). The player sets this from its settings before the first scene.</summary>
		public static string DefaultUrl = "ws://127.0.0.1:8880/socket.io/?EIO=4&transport=websocket";

		public string url = DefaultUrl;
		public bool autoConnect = true;
		/// <summary>Seconds between tries while the server cannot be reached or after the connection was lost.</summary>
		public float reconnectDelay = 1f;
		/// <summary>Longest wait (real seconds) of the next frame for the server's ack of an Emit.</summary>
		public float replyTimeout = 10f;

		readonly Dictionary<string, List<Action<SocketIOEvent>>> handlers = new Dictionary<string, List<Action<SocketIOEvent>>>();
		readonly ConcurrentQueue<SocketIOEvent> received = new ConcurrentQueue<SocketIOEvent>();
		readonly object sendLock = new object();
		Task sending = Task.CompletedTask;
		volatile SocketIOClient.SocketIO client;
		volatile bool connected;
		volatile bool closed = true;
		TaskCompletionSource<bool> lost;

		public bool IsConnected { get { return connected; } }

		void Start()
		{
			if (autoConnect) { Connect(); }
		}

		void Update()
		{
			SocketIOEvent ev;
			while (received.TryDequeue(out ev))
			{
				List<Action<SocketIOEvent>> list;
				if (!handlers.TryGetValue(ev.name, out list)) { continue; }
				foreach (Action<SocketIOEvent> handler in list.ToArray()) { handler(ev); }
			}
		}

		void OnDestroy()
		{
			Close();
		}

		public void On(string ev, Action<SocketIOEvent> callback)
		{
			List<Action<SocketIOEvent>> list;
			if (!handlers.TryGetValue(ev, out list)) { list = new List<Action<SocketIOEvent>>(); handlers[ev] = list; }
			list.Add(callback);
		}

		public void Off(string ev, Action<SocketIOEvent> callback)
		{
			List<Action<SocketIOEvent>> list;
			if (handlers.TryGetValue(ev, out list)) { list.Remove(callback); }
		}

		/// <summary>Starts connecting to url in the background; "open" and "connect" follow once connected,
		/// "error" after each failed try, and the component keeps trying every reconnectDelay seconds.</summary>
		public void Connect()
		{
			if (!closed) { return; }
			closed = false;
			string address = string.IsNullOrEmpty(url) ? DefaultUrl : url;
			TaskCompletionSource<bool> firstTry = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
			Task.Run(() => ConnectLoop(address, firstTry));
			// The next frame waits for the first try, so "connect" (or "error") comes on it, every run.
			Engine.Track(firstTry.Task);
		}

		/// <summary>Disconnects (in the background) and stops trying to connect.</summary>
		public void Close()
		{
			closed = true;
			TaskCompletionSource<bool> l = lost;
			if (l != null) { l.TrySetResult(true); }
		}

		public void Emit(string ev)
		{
			Send(ev, null);
		}

		public void Emit(string ev, SocketJSONObject data)
		{
			Send(ev, data);
		}

		void Send(string ev, SocketJSONObject data)
		{
			SocketIOClient.SocketIO c = client;
			if (c == null || !connected) { return; }
			object[] args = data == null ? new object[0] : new object[] { JsonDocument.Parse(data.ToString()).RootElement };
			// Sent with a socket.io ack, which the stand-in server gives after its reply: the next frame
			// waits for it (Engine.Track), so a reply is dispatched on the frame after its request, every run.
			TaskCompletionSource<bool> done = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
			lock (sendLock)
			{
				// Chained so that packets leave in the order the game emitted them.
				sending = sending.ContinueWith(_ => c.EmitAsync(ev, args, ack => { done.TrySetResult(true); return Task.CompletedTask; })).Unwrap().ContinueWith(t =>
				{
					if (t.IsFaulted) { received.Enqueue(new SocketIOEvent("error", Message(t.Exception.GetBaseException()))); done.TrySetResult(false); }
				});
			}
			Engine.Track(Task.WhenAny(done.Task, Task.Delay(TimeSpan.FromSeconds(replyTimeout))));
		}

		async Task ConnectLoop(string address, TaskCompletionSource<bool> firstTry)
		{
			// The asset is given the full Engine.IO address (ws://host:port/socket.io/?EIO=4&transport=websocket);
			// SocketIOClient wants the server root and builds the path and query itself.
			Uri uri = new Uri(address);
			Uri root = new Uri(uri.Scheme.Replace("ws", "http") + "://" + uri.Authority);
			// Also stops once this component is destroyed (Engine.Reset drops objects without OnDestroy).
			while (!closed && this)
			{
				SocketIOClient.SocketIO c = new SocketIOClient.SocketIO(root, new SocketIOClient.SocketIOOptions
				{
					Transport = SocketIOClient.Common.TransportProtocol.WebSocket,
					AutoUpgrade = false,
					Reconnection = false,
					ConnectionTimeout = TimeSpan.FromSeconds(10),
				});
				TaskCompletionSource<bool> l = new TaskCompletionSource<bool>();
				c.OnAny((name, ctx) =>
				{
					SocketJSONObject packet = new SocketJSONObject(ctx.RawText);
					received.Enqueue(new SocketIOEvent(name, packet.Count > 1 ? packet[1] : null));
					return Task.CompletedTask;
				});
				c.OnDisconnected += (s, reason) => l.TrySetResult(true);
				try
				{
					await c.ConnectAsync();
				}
				catch (Exception ex)
				{
					c.Dispose();
					received.Enqueue(new SocketIOEvent("error", Message(ex)));
					firstTry.TrySetResult(false);
					await Task.Delay(TimeSpan.FromSeconds(reconnectDelay));
					continue;
				}
				client = c;
				lost = l;
				connected = true;
				received.Enqueue(new SocketIOEvent("open"));
				received.Enqueue(new SocketIOEvent("connect"));
				firstTry.TrySetResult(true);
				if (closed) { l.TrySetResult(true); }
				await l.Task;
				connected = false;
				client = null;
				lost = null;
				Task pending;
				lock (sendLock) { pending = sending; }
				await pending; // what the game emitted before Close still goes out
				try { await c.DisconnectAsync(); } catch (Exception) { }
				c.Dispose();
				received.Enqueue(new SocketIOEvent("disconnect"));
				received.Enqueue(new SocketIOEvent("close"));
				if (!closed && this) { await Task.Delay(TimeSpan.FromSeconds(reconnectDelay)); }
			}
		}

		static SocketJSONObject Message(Exception ex)
		{
			SocketJSONObject o = new SocketJSONObject(SocketJSONObject.Type.OBJECT);
			o.AddField("message", ex.Message);
			return o;
		}
	}
}
