// Stand-in for Unity's WWW: not Unity's code. A real HTTP GET (HttpClient) that a coroutine can
// wait on; text and error as Unity gives them (error is null on success).
using System;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public sealed class WWW
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(20) };
		readonly Task task;
		byte[] body;
		string failure;

		public WWW(string url)
		{
			Interlocked.Increment(ref EngineHost.networkBusy);
			task = Fetch(url);
		}

		async Task Fetch(string url)
		{
			try
			{
				using (HttpResponseMessage response = await client.GetAsync(url))
				{
					body = await response.Content.ReadAsByteArrayAsync();
					if (!response.IsSuccessStatusCode) failure = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			}
			catch (Exception e) { failure = e.Message; }
			finally { Interlocked.Decrement(ref EngineHost.networkBusy); }
		}

		public bool isDone { get { return task.IsCompleted; } }
		public string error { get { return isDone ? failure : null; } }
		public byte[] bytes { get { return body ?? new byte[0]; } }
		public string text { get { return System.Text.Encoding.UTF8.GetString(bytes); } }
		public Texture2D texture { get { return new Texture2D { bytes = bytes }; } }

		/// <summary>Escapes a query value as a URL needs it (spaces become '+').</summary>
		public static string EscapeURL(string s) { return WebUtility.UrlEncode(s); }
	}
}
