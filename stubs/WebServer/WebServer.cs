// Stand-in for the web servers the game talks to, on 127.0.0.1 (its port a setting):
// - the file server the voice-over is fetched from (VoiceController.webURL): a GET is answered with the file of that
//   path under the served folder, or 404;
// - the stats server (WebLogger.url, ".../utils/store.php") and the FogBugz Scout bug page (AutoReport.url,
//   ".../fogbugz/scoutSubmit.asp"): every other request is kept, one line each (method, path, then its query and form
//   fields, URL-encoded), in the store file and in Received.
// dotnet run --project stubs/WebServer -- [--port 8090] [--files stubs/WebServer/www] [--store web-received.txt]
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

namespace WebServer {
	public class Server {
		readonly HttpListener listener = new HttpListener();
		readonly string folder, store;
		public readonly List<string> Received = new List<string>();
		public string Url { get; private set; }

		public Server(int port, string folder, string store) {
			this.folder = Path.GetFullPath(folder);
			this.store = store;
			Url = "http://127.0.0.1:" + port;
			listener.Prefixes.Add(Url + "/");
		}

		public void Start() {
			listener.Start();
			listener.BeginGetContext(Answer, null);
		}

		public void Stop() { listener.Close(); }

		void Answer(IAsyncResult result) {
			HttpListenerContext context;
			try { context = listener.EndGetContext(result); listener.BeginGetContext(Answer, null); } catch (Exception) { return; }
			HttpListenerRequest request = context.Request;
			string path = Uri.UnescapeDataString(request.Url.AbsolutePath), file = Path.GetFullPath(Path.Combine(folder, path.TrimStart('/')));
			byte[] answer;
			if (request.HttpMethod == "GET" && request.Url.Query.Length == 0) {
				if (!file.StartsWith(folder + Path.DirectorySeparatorChar) || !File.Exists(file)) {
					context.Response.StatusCode = 404;
					answer = Encoding.UTF8.GetBytes("Not found: " + path);
				} else answer = File.ReadAllBytes(file);
			} else {
				string fields = request.Url.Query.TrimStart('?');
				using (StreamReader reader = new StreamReader(request.InputStream)) {
					string form = reader.ReadToEnd();
					if (form.Length > 0) fields += (fields.Length > 0 ? "&" : string.Empty) + form;
				}
				string line = request.HttpMethod + " " + path + " " + fields;
				lock (Received) {
					Received.Add(line);
					File.AppendAllText(store, line + "\n");
				}
				answer = Encoding.UTF8.GetBytes(path.EndsWith(".asp") ? "<Success>Bug " + Received.FindAll(l => l.Contains(".asp ")).Count + " stored</Success>" : "stored");
			}
			context.Response.OutputStream.Write(answer, 0, answer.Length);
			context.Response.Close();
		}

		public static void Main(string[] args) {
			int port = 8090;
			string files = "stubs/WebServer/www", store = "web-received.txt";
			for (int i = 0; i + 1 < args.Length; i += 2) {
				if (args[i] == "--port") port = int.Parse(args[i + 1]);
				else if (args[i] == "--files") files = args[i + 1];
				else if (args[i] == "--store") store = args[i + 1];
			}
			Server server = new Server(port, files, store);
			server.Start();
			Console.WriteLine("Serving " + server.folder + " and keeping what is sent in " + store + " at " + server.Url);
			System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
		}
	}
}
