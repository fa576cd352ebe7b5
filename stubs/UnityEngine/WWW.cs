// Stand-in for Unity's WWW and WWWForm: real HTTP through .NET. isDone is false in the frame the request is made and
// from the next frame on waits (up to the timeout) for the answer, so that runs repeat frame for frame.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine {
	public class WWWForm {
		internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		public void AddField(string name, string value) { fields.Add(new KeyValuePair<string, string>(name, value ?? string.Empty)); }
		public void AddField(string name, int value) { AddField(name, value.ToString()); }
	}

	public class WWW : IDisposable {
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
		readonly Task<HttpResponseMessage> request;
		byte[] body;
		string failure;
		bool finished;
		readonly int startFrame = Time.frameCount;
		AudioClip clip;

		public string url { get; private set; }
		public WWW(string url) {
			this.url = url;
			request = Start(() => client.GetAsync(url));
		}
		public WWW(string url, WWWForm form) {
			this.url = url;
			request = Start(() => client.PostAsync(url, new FormUrlEncodedContent(form.fields)));
		}
		Task<HttpResponseMessage> Start(Func<Task<HttpResponseMessage>> send) {
			try { return send(); } catch (Exception e) { failure = e.Message; return null; }
		}

		public bool isDone {
			get {
				if (finished) return true;
				if (Time.frameCount == startFrame) return false;
				try {
					if (request != null) {
						HttpResponseMessage r = request.GetAwaiter().GetResult();
						body = r.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
						if (!r.IsSuccessStatusCode) failure = (int)r.StatusCode + " " + r.ReasonPhrase;
					}
				} catch (Exception e) {
					failure = e.InnerException != null ? e.InnerException.Message : e.Message;
				}
				finished = true;
				return true;
			}
		}
		/// <summary>
		/// Only 0 or 1; Unity reports fractions while the download runs.
		/// </summary>
		public float progress { get { return isDone ? 1 : 0; } }
		public string error { get { return isDone ? failure : null; } }
		public byte[] bytes { get { return isDone && body != null ? body : new byte[0]; } }
		public string text { get { return System.Text.Encoding.UTF8.GetString(bytes); } }
		/// <summary>The answer as a clip named after the URL, ready once the answer is in and destroyed when the request
		/// failed (its sound is not decoded: nothing is played).</summary>
		public AudioClip audioClip { get { return clip ?? (clip = new AudioClip { name = url, download = this }); } }
		/// <summary>
		/// Does nothing; Unity's Dispose aborts a request still running.
		/// </summary>
		public void Dispose() { }
	}
}
