// Stand-in for the game's servers: the server side of socket.io over one WebSocket (Engine.IO 4, the direct
// "EIO=4&transport=websocket" connection): open packet, namespace connect "40", events "42[name,data]"
// (acked with "43<id>[]" after the reply when the client asks), ping "2"/pong "3". Each "fromclient" packet is decoded and answered through the Replies table.
using System;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;

namespace GameServer
{
	public sealed class SocketSession
	{
		static int lastSid;

		public readonly string Sid = "s" + Interlocked.Increment(ref lastSid);
		/// <summary>The account logged in on this connection (set at userlogin), or null.</summary>
		public Account Account;
		public readonly GameState State;

		readonly WebSocket ws;
		readonly SemaphoreSlim sendLock = new SemaphoreSlim(1, 1);

		public SocketSession(WebSocket ws, GameState state)
		{
			this.ws = ws;
			State = state;
		}

		public async Task RunAsync(CancellationToken ct)
		{
			lock (State) { State.Sessions.Add(this); }
			CancellationTokenSource stop = CancellationTokenSource.CreateLinkedTokenSource(ct);
			try
			{
				await SendAsync("0{\"sid\":\"" + Sid + "\",\"upgrades\":[],\"pingInterval\":25000,\"pingTimeout\":20000,\"maxPayload\":1000000}");
				_ = PingLoop(stop.Token);
				string text;
				while ((text = await ReceiveAsync(stop.Token)) != null)
				{
					if (text == "2") { await SendAsync("3"); }
					else if (text.StartsWith("40")) { await SendAsync("40{\"sid\":\"" + Sid + "\"}"); }
					else if (text == "1" || text.StartsWith("41")) { break; }
					else if (text.StartsWith("42"))
					{
						// "42<ack id>[name,data]": the ack goes out after the reply, so the client knows its
						// request was answered (the SocketIO stand-in makes the next frame wait for it).
						int open = text.IndexOf('[');
						await OnEventAsync(JsonNode.Parse(text.Substring(open)).AsArray());
						if (open > 2) { await SendAsync("43" + text.Substring(2, open - 2) + "[]"); }
					}
				}
			}
			catch (Exception ex) when (ex is WebSocketException || ex is OperationCanceledException) { }
			finally
			{
				stop.Cancel();
				lock (State) { State.Sessions.Remove(this); }
				if (ws.State == WebSocketState.Open)
				{
					try { await ws.CloseAsync(WebSocketCloseStatus.NormalClosure, string.Empty, CancellationToken.None); } catch (Exception) { }
				}
			}
		}

		/// <summary>Sends event ev with data to this client ("42[ev,data]").</summary>
		public Task EmitAsync(string ev, JsonNode data)
		{
			GameServerHost.Write("-> " + ev + " " + (data == null ? string.Empty : data.ToJsonString()));
			return SendAsync("42" + new JsonArray(JsonValue.Create(ev), data).ToJsonString());
		}

		async Task OnEventAsync(JsonArray packet)
		{
			string ev = (string)packet[0];
			JsonNode data = packet.Count > 1 ? packet[1] : null;
			if (ev != "fromclient")
			{
				// "appquit" (WebManager.SendAppQuit) needs no answer; nor does anything else sent outside fromclient.
				GameServerHost.Write("<- " + ev);
				return;
			}
			// WebManager.Emit: { a: Base64(random 0..2), b: passEncrypt1(passKey1), c: Base64(UTF-8 JSON {pN, arg}) }
			JsonObject body = JsonNode.Parse(Encoding.UTF8.GetString(Convert.FromBase64String((string)data["c"]))).AsObject();
			Request request = new Request((string)body["pN"], body["arg"] as JsonArray ?? new JsonArray(), this);
			GameServerHost.Write("<- " + request.pN + " " + request.arg.ToJsonString());
			Func<Request, Account, JsonObject> build;
			if (!Replies.Table.TryGetValue(request.pN, out build))
			{
				GameServerHost.Write("   (no reply for " + request.pN + ")");
				return;
			}
			JsonObject reply;
			lock (State) { reply = build(request, Account); }
			if (reply != null) { await EmitAsync(request.pN, reply); }
		}

		async Task PingLoop(CancellationToken ct)
		{
			try
			{
				while (true)
				{
					await Task.Delay(25000, ct);
					await SendAsync("2");
				}
			}
			catch (Exception) { }
		}

		async Task SendAsync(string text)
		{
			await sendLock.WaitAsync();
			try { await ws.SendAsync(Encoding.UTF8.GetBytes(text), WebSocketMessageType.Text, true, CancellationToken.None); }
			finally { sendLock.Release(); }
		}

		async Task<string> ReceiveAsync(CancellationToken ct)
		{
			byte[] buffer = new byte[8192];
			System.IO.MemoryStream message = new System.IO.MemoryStream();
			while (true)
			{
				WebSocketReceiveResult r = await ws.ReceiveAsync(buffer, ct);
				if (r.MessageType == WebSocketMessageType.Close) { return null; }
				message.Write(buffer, 0, r.Count);
				if (r.EndOfMessage) { return Encoding.UTF8.GetString(message.ToArray()); }
			}
		}
	}
}
