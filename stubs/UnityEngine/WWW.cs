// Stand-in for Unity's WWW and WWWForm: not Unity's code. A real HTTP GET, or a POST of a form's
// fields (HttpClient), that a coroutine can wait on; text and error as Unity gives them (error is
// null on success).
using System;
using System.Collections.Generic;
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
			task = Fetch(url, null);
		}

		public WWW(string url, WWWForm form)
		{
			Interlocked.Increment(ref EngineHost.networkBusy);
			task = Fetch(url, new FormUrlEncodedContent(form.fields));
		}

		async Task Fetch(string url, HttpContent form)
		{
			try
			{
				using (HttpResponseMessage response = await (form == null ? client.GetAsync(url) : client.PostAsync(url, form)))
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

	public sealed class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
	}
}
