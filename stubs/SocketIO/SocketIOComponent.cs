// Stand-in for the socket.io plug-in (SocketIO.SocketIOComponent, SocketIOEvent): not its code.
// It hands on to the SocketIOClient package: it connects to the host and port of PlayerPrefs
// "server" when added, keeps emits until connected, and delivers what arrives on the frame loop
// (never from a network thread), with "open", "close" and "error" for the connection itself.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace SocketIO
{
	public class SocketIOEvent
	{
		public SocketIOEvent(string name, JSONObject data) { this.name = name; this.data = data; }
		public string name { get; set; }
		public JSONObject data { get; set; }
		public override string ToString() { return name + " " + data; }
	}

	public class SocketIOComponent : MonoBehaviour
	{
		readonly Dictionary<string, List<Action<SocketIOEvent>>> handlers = new Dictionary<string, List<Action<SocketIOEvent>>>();
		readonly List<KeyValuePair<string, string>> outbox = new List<KeyValuePair<string, string>>();
		SocketIOClient.SocketIO client;
		bool connected;
		int waiting, generation;

		internal override void EngineAwake()
		{
			Uri server = new Uri(PlayerPrefs.GetString("server"));
			client = new SocketIOClient.SocketIO(new Uri(server.Scheme + "://" + server.Host + ":" + server.Port + "/"));
			client.OnConnected += (s, e) => EngineHost.Post(() => { if (destroyed) return; connected = true; Dispatch("open", null); Flush(); });
			client.OnDisconnected += (s, reason) => EngineHost.Post(() => { connected = false; Release(); Dispatch("close", null); });
			client.OnError += (s, error) => EngineHost.Post(() => Dispatch("error", JsonSerializer.Serialize(error)));
			client.OnAny((name, context) =>
			{
				string json = null;
				try { json = context.GetValue<JsonElement>(0).GetRawText(); } catch (Exception) { }
				EngineHost.Post(() => Dispatch(name, json));
				return Task.CompletedTask;
			});
			client.ConnectAsync().ContinueWith(t =>
			{
				if (t.IsFaulted) EngineHost.Post(() => Dispatch("error", JsonSerializer.Serialize(t.Exception.GetBaseException().Message)));
			});
		}

		internal override void EngineDestroy() { Close(); }

		public void On(string ev, Action<SocketIOEvent> callback)
		{
			if (!handlers.TryGetValue(ev, out List<Action<SocketIOEvent>> list)) handlers[ev] = list = new List<Action<SocketIOEvent>>();
			list.Add(callback);
		}

		public void Off(string ev, Action<SocketIOEvent> callback)
		{
			if (handlers.TryGetValue(ev, out List<Action<SocketIOEvent>> list)) list.Remove(callback);
		}

		/// <summary>Sends an event; until the connection is open it waits in the outbox.</summary>
		public void Emit(string ev, JSONObject data)
		{
			outbox.Add(new KeyValuePair<string, string>(ev, data.ToString()));
			if (connected) Flush();
		}

		public void Close()
		{
			connected = false;
			outbox.Clear();
			Release();
			client?.DisconnectAsync();
		}

		/// <summary>Stops waiting for the acknowledgements of what was sent (the connection is gone).</summary>
		void Release()
		{
			lock (outbox)
			{
				generation++;
				EngineHost.NetworkDone(waiting);
				waiting = 0;
			}
		}

		void Flush()
		{
			foreach (KeyValuePair<string, string> message in outbox.ToList())
			{
				outbox.Remove(message);
				// The server answers each event with an acknowledgement after its reply, so the
				// engine knows when nothing is on its way.
				int sent;
				lock (outbox) { waiting++; sent = generation; }
				EngineHost.NetworkDone(-1);
				object payload = JsonDocument.Parse(message.Value).RootElement;
				client.EmitAsync(message.Key, new[] { payload }, ack => { Acknowledged(sent); return Task.CompletedTask; })
					.ContinueWith(t => { if (t.IsFaulted) Acknowledged(sent); });
			}
		}

		void Acknowledged(int sent)
		{
			lock (outbox)
			{
				if (sent != generation) return;
				waiting--;
				EngineHost.NetworkDone(1);
			}
		}

		void Dispatch(string name, string json)
		{
			if (destroyed || !handlers.TryGetValue(name, out List<Action<SocketIOEvent>> list)) return;
			SocketIOEvent e = new SocketIOEvent(name, json == null ? null : JsonData(json));
			foreach (Action<SocketIOEvent> callback in list.ToList())
			{
				try { callback(e); }
				catch (Exception ex) { Debug.LogException(ex); }
			}
		}

		static JSONObject JsonData(string json)
		{
			return json.StartsWith("{") || json.StartsWith("[") ? new JSONObject(json) : new JSONObject("{\"message\":" + json + "}");
		}
	}
}
