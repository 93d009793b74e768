// Stand-in for the game's server: the HTTP side (listener, multipart form, session cookie, answers).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using ElriVex.Command;
using ElriVex.Serializer;

[assembly: InternalsVisibleTo("ElriVex.Tests")]

namespace GameServer
{
	/// <summary>
	/// Serves POST /serviceCall (form fields service, method and args in the project's serializer),
	/// /revision and a 404 for everything else (asset bundles included), one request at a time.
	/// </summary>
	public class Server
	{
		public const string Revision = "GameServer 1";
		internal readonly Game game = new Game();
		private readonly Dictionary<string, Handlers> _handlers = new Dictionary<string, Handlers>();
		private HttpListener _listener;
		private Thread _thread;

		public Server()
		{
			foreach (var type in typeof(Server).Assembly.GetTypes())
			{
				if (type.IsSubclassOf(typeof(Handlers)))
				{
					var handlers = (Handlers) Activator.CreateInstance(type, true);
					handlers.game = game;
					_handlers[type.Name] = handlers;
				}
			}
		}

		public void Start(int port)
		{
			_listener = new HttpListener();
			_listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			_listener.Start();
			_thread = new Thread(Loop) { IsBackground = true, Name = "GameServer" };
			_thread.Start();
		}

		public void Stop()
		{
			_listener.Close();
			_thread.Join();
		}

		private void Loop()
		{
			while (true)
			{
				HttpListenerContext context;
				try
				{
					context = _listener.GetContext();
				}
				catch (Exception)
				{
					return;
				}
				try
				{
					Serve(context);
				}
				catch (Exception e)
				{
					Console.Error.WriteLine(e);
					context.Response.Abort();
				}
			}
		}

		private void Serve(HttpListenerContext context)
		{
			var request = context.Request;
			string path = request.Url.AbsolutePath;
			if (path == "/serviceCall" && request.HttpMethod == "POST")
			{
				ServiceCall(request, context.Response);
			}
			else if (path == "/revision")
			{
				Reply(context.Response, 200, Encoding.UTF8.GetBytes(Revision));
			}
			else
			{
				Reply(context.Response, 404, null);
			}
		}

		private void ServiceCall(HttpListenerRequest request, HttpListenerResponse response)
		{
			var form = ParseForm(ReadAll(request.InputStream), request.ContentType);
			string service = Encoding.UTF8.GetString(form["service"]), method = Encoding.UTF8.GetString(form["method"]);
			var args = (object[]) SerializerContext.PORTAL.Deserialize(form["args"]);
			string version = SerializerContext.PORTAL.protocolVersion.ToString();
			response.AddHeader("Protocol-Version", version);
			bool auth = service == "AuthService";
			int status = 200;
			object result = null;
			lock (game)
			{
				Session session;
				game.sessions.TryGetValue(Cookie(request, "JSESSIONID") ?? "", out session);
				if (auth && session == null)
				{
					session = game.NewSession();
				}
				if (auth)
				{
					response.AppendHeader("Set-Cookie", "JSESSIONID=" + session.id);
				}
				try
				{
					if (game.faults.Count > 0)
					{
						throw game.faults.Dequeue();
					}
					if (request.Headers["Protocol-Version"] != version)
					{
						throw new ServiceError(409, "PROTOCOL_MISMATCH");
					}
					if (!auth && (session == null || session.account == null))
					{
						throw new ServiceError(401, null);
					}
					result = Dispatch(session, service, method, args);
				}
				catch (ServiceError e)
				{
					status = e.status;
					result = e.cause == null ? null : new FServiceError(e.cause) { args = e.args };
				}
			}
			if (status != 200)
			{
				Console.Error.WriteLine(service + "." + method + ": " + status + " " + (result == null ? "" : ((FServiceError) result).cause));
			}
			Reply(response, status, result == null ? null : Encode(result));
		}

		private object Dispatch(Session session, string service, string method, object[] args)
		{
			Handlers handlers;
			MethodInfo handler = _handlers.TryGetValue(service, out handlers) ? handlers.GetType().GetMethod(method, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly) : null;
			if (handler == null || handler.GetParameters().Length != args.Length)
			{
				throw new ServiceError("UNKNOWN_METHOD", service + "." + method);
			}
			if (session.account != null && session.account.session != session && service != "AuthService")
			{
				throw new ServiceError("SESSION_GONE");
			}
			if (session.account != null && session.account.banned)
			{
				throw new ServiceError("USER_BANNED", "CHEATING");
			}
			handlers.session = session;
			try
			{
				return handler.Invoke(handlers, args);
			}
			catch (TargetInvocationException e) when (e.InnerException is ServiceError)
			{
				throw e.InnerException;
			}
		}

		private static byte[] Encode(object value)
		{
			var stream = new FOutputStream();
			stream.WriteDynamicObject(value);
			return stream.ToArray();
		}

		private static void Reply(HttpListenerResponse response, int status, byte[] body)
		{
			response.StatusCode = status;
			body = body ?? new byte[0];
			response.ContentLength64 = body.Length;
			response.OutputStream.Write(body, 0, body.Length);
			response.Close();
		}

		private static string Cookie(HttpListenerRequest request, string name)
		{
			foreach (string part in (request.Headers["Cookie"] ?? "").Split(';'))
			{
				int eq = part.IndexOf('=');
				if (eq > 0 && part.Substring(0, eq).Trim() == name)
				{
					return part.Substring(eq + 1).Trim();
				}
			}
			return null;
		}

		private static byte[] ReadAll(Stream stream)
		{
			var bytes = new MemoryStream();
			stream.CopyTo(bytes);
			return bytes.ToArray();
		}

		/// <summary>The parts of a multipart/form-data body by field name.</summary>
		private static Dictionary<string, byte[]> ParseForm(byte[] body, string contentType)
		{
			var parts = new Dictionary<string, byte[]>();
			var boundary = Encoding.ASCII.GetBytes("--" + Regex.Match(contentType ?? "", "boundary=\"?([^\";]+)").Groups[1].Value);
			int pos = IndexOf(body, boundary, 0);
			while (pos >= 0)
			{
				int start = pos + boundary.Length;
				if (start + 2 > body.Length || body[start] == '-')
				{
					break;
				}
				int headersEnd = IndexOf(body, Encoding.ASCII.GetBytes("\r\n\r\n"), start);
				int next = IndexOf(body, boundary, headersEnd + 4);
				if (headersEnd < 0 || next < 0)
				{
					break;
				}
				string headers = Encoding.UTF8.GetString(body, start, headersEnd - start);
				var data = new byte[next - 2 - (headersEnd + 4)];
				Array.Copy(body, headersEnd + 4, data, 0, data.Length);
				parts[Regex.Match(headers, "name=\"([^\"]*)\"", RegexOptions.IgnoreCase).Groups[1].Value] = data;
				pos = next;
			}
			return parts;
		}

		private static int IndexOf(byte[] data, byte[] pattern, int from)
		{
			for (int i = Math.Max(0, from); i <= data.Length - pattern.Length; i++)
			{
				int j = 0;
				while (j < pattern.Length && data[i + j] == pattern[j])
				{
					j++;
				}
				if (j == pattern.Length)
				{
					return i;
				}
			}
			return -1;
		}
	}

	/// <summary>
	/// The handlers of one service: a class named as the service, one public method per service
	/// method with the client's parameters, answering the result object (null for an empty body).
	/// </summary>
	internal abstract class Handlers
	{
		internal Game game;
		internal Session session;

		protected Account Me
		{
			get { return session.account; }
		}

		protected long Now
		{
			get { return game.Now; }
		}

		protected static FUpdate Update(params FBaseItemUpdate[] items)
		{
			return new FUpdate { items = new List<FBaseItemUpdate>(items) };
		}
	}
}
