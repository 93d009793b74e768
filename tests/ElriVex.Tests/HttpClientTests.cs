/*
 * Tests an HTTP client against a loopback TCP server that hands back prepared byte replies in
 * order and records each raw request, so a test can check both what the client parsed and what it
 * sent. Reply builds those replies, Run steps the client's Execute coroutine the way the engine
 * would, and SentCookies pulls the Cookie header out of a recorded request. Together they cover
 * cookie storage and echoing across calls, form fields and headers going out, the code, headers
 * and body coming back, and a refused connection reported as a network error.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Service;
using UnityEngine;
using Xunit;

namespace ElriVex.Tests
{
	public class HttpClientTests
	{
		/// <summary>Loopback server: answers each connection with the next reply and keeps the raw requests.</summary>
		private sealed class Server : IDisposable
		{
			/// <summary>
			/// Port 0 lets the operating system choose a free port; the constructor reads the
			/// chosen one back from LocalEndpoint once Start has run.
			/// </summary>
			private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);
			/// <summary>
			/// The background serving task writes this list and the test thread reads it, so every
			/// access locks on the list itself.
			/// </summary>
			private readonly List<string> _requests = new List<string>();
			public readonly string Url;

			public Server(params byte[][] replies)
			{
				// Start must come before LocalEndpoint is read and before the client connects; a
				// connection made before the accept loop reaches it waits in the listen backlog.
				_listener.Start();
				Url = "http://127.0.0.1:" + ((IPEndPoint) _listener.LocalEndpoint).Port + "/serviceCall";
				// A single background task serves the replies strictly in order, one connection
				// each, and then ends, so any request beyond the last reply is never answered.
				Task.Run(() =>
				{
					foreach (var reply in replies)
						Serve(reply);
				});
			}

			/// <summary>
			/// Index is the order in which connections were accepted; an index not yet recorded
			/// throws ArgumentOutOfRangeException.
			/// </summary>
			public string Request(int index)
			{
				lock (_requests)
					return _requests[index];
			}

			private void Serve(byte[] reply)
			{
				using (var client = _listener.AcceptTcpClient())
				{
					var stream = client.GetStream();
					var buffer = new byte[4096];
					var text = "";
					while (true)
					{
						// Reading stops when the peer closes or the headers plus the declared body
						// have arrived: with the blank line at index 100 and Content-Length 10, it
						// stops once the text holds 114 characters; without Content-Length the
						// body is taken as empty.
						var read = stream.Read(buffer, 0, buffer.Length);
						// Latin1 turns each byte into exactly one character, so text length counts
						// bytes and the Content-Length comparison holds even for a binary body.
						text += Encoding.Latin1.GetString(buffer, 0, read);
						var headerEnd = text.IndexOf("\r\n\r\n");
						var length = Regex.Match(text, @"Content-Length: (\d+)", RegexOptions.IgnoreCase);
						if (read == 0 || headerEnd >= 0 && text.Length >= headerEnd + 4 + (length.Success ? int.Parse(length.Groups[1].Value) : 0))
							break;
					}
					// The request is recorded before the reply is written, so once the client has
					// its response, Request finds that request.
					lock (_requests)
						_requests.Add(text);
					stream.Write(reply, 0, reply.Length);
				}
			}

			public void Dispose()
			{
				_listener.Stop();
			}
		}

		/// <summary>
		/// Content-Length and Connection: close are always appended, so every entry in headers must
		/// already end in CRLF; with no body, Content-Length is 0.
		/// </summary>
		private static byte[] Reply(string status, string headers, byte[] body = null)
		{
			body = body ?? new byte[0];
			var head = "HTTP/1.1 " + status + "\r\n" + headers + "Content-Length: " + body.Length + "\r\nConnection: close\r\n\r\n";
			return Encoding.ASCII.GetBytes(head).Concat(body).ToArray();
		}

		/// <summary>Drives Execute as the engine would: waits on each AsyncOperation it yields until done.</summary>
		private static HttpResponse Run(HttpClient client, PostRequest request)
		{
			// Each MoveNext resumes the coroutine; a yielded AsyncOperation is polled until done,
			// while any other yielded value moves straight on, and the response must stay null
			// until the coroutine has finished. The 10-second deadline covers the whole run.
			IEnumerator routine = client.Execute(request);
			var deadline = DateTime.UtcNow.AddSeconds(10);
			while (routine.MoveNext())
			{
				Assert.Null(request.GetResponse());
				var operation = routine.Current as AsyncOperation;
				while (operation != null && !operation.isDone)
				{
					Assert.True(DateTime.UtcNow < deadline, "no response in time");
					Thread.Sleep(5);
				}
			}
			return request.GetResponse();
		}

		/// <summary>
		/// Entries are split on ';' and not trimmed, so the exact-element Contains checks below
		/// only pass if the client joins cookies with ';' and no space; with no Cookie header, the
		/// result is empty.
		/// </summary>
		private static string[] SentCookies(string rawRequest)
		{
			var header = Regex.Match(rawRequest, "\r\nCookie: ([^\r]*)\r\n");
			return header.Success ? header.Groups[1].Value.Split(';') : new string[0];
		}

		[Fact]
		public void KeepsCookiesAcrossRequestsAndSendsThemBack()
		{
			// Three replies for three requests: the first sets two cookies with attributes, the
			// second sets two cookies in one header, the third sets none.
			using (var server = new Server(
				Reply("200 OK", "Set-Cookie: JSESSIONID=abc; Path=/; HttpOnly\r\nSet-Cookie: lang=en; expires=Wed, 21 Oct 2037 07:28:00 GMT; Path=/\r\n"),
				Reply("200 OK", "Set-Cookie: JSESSIONID=def, token=a=b\r\n"),
				Reply("200 OK", "")))
			{
				var client = new HttpClient();
				Run(client, new PostRequest(server.Url));
				Assert.Equal("abc", client.GetCookie("JSESSIONID"));
				Assert.Equal("en", client.GetCookie("lang"));
				// The date's comma does not split it: expires is taken out whole.
				Assert.Equal("Wed, 21 Oct 2037 07:28:00 GMT", client.GetCookie("expires"));
				// A bare attribute without '=' is not stored as a cookie.
				Assert.Null(client.GetCookie("HttpOnly"));

				Run(client, new PostRequest(server.Url));
				// Two cookies in one header; a later one overwrites, a value holding '=' is dropped.
				Assert.Equal("def", client.GetCookie("JSESSIONID"));
				Assert.Null(client.GetCookie("token"));

				Run(client, new PostRequest(server.Url));
				// The first request goes out before any cookie has been stored.
				Assert.Empty(SentCookies(server.Request(0)));
				Assert.Contains("JSESSIONID=abc", SentCookies(server.Request(1)));
				Assert.Contains("lang=en", SentCookies(server.Request(1)));
				Assert.DoesNotContain(SentCookies(server.Request(1)), c => c.Contains("HttpOnly"));
				Assert.Contains("JSESSIONID=def", SentCookies(server.Request(2)));
				Assert.Contains("lang=en", SentCookies(server.Request(2)));
			}
		}

		[Fact]
		public void SendsFormAndHeadersAndHandsOnCodeHeadersAndBody()
		{
			// A 409 reply checks that a non-success status is still a normal response carrying its
			// headers and body.
			using (var server = new Server(Reply("409 Conflict", "Protocol-Version: 7\r\n", new byte[] { 1, 2, 3 })))
			{
				var request = new PostRequest(server.Url);
				request.AddField("service", "AuthService");
				request.AddBinaryData("args", Encoding.ASCII.GetBytes("ARGS-BYTES"));
				request.AddHeader("Protocol-Version", "5");
				var response = Run(new HttpClient(), request);

				Assert.False(response.IsNetworkError());
				Assert.Equal(409, response.GetResponseCode());
				Assert.Equal("7", response.GetHeader("Protocol-Version"));
				Assert.Null(response.GetHeader("dcportal"));
				Assert.Equal(new byte[] { 1, 2, 3 }, response.GetData());
				Assert.StartsWith("409", response.GetError());

				var sent = server.Request(0);
				// The same header name is sent with 5 and answered with 7, which shows that
				// request headers and response headers are kept apart.
				Assert.Contains("\r\nProtocol-Version: 5\r\n", sent);
				Assert.Contains("name=\"service\"\r\n\r\nAuthService\r\n", sent);
				Assert.Contains("ARGS-BYTES", sent);
			}
		}

		[Fact]
		public void ReportsUnreachableServerAsNetworkError()
		{
			// Binding and then stopping a listener yields a port with nothing listening on it, so
			// the connection is refused.
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			var port = ((IPEndPoint) listener.LocalEndpoint).Port;
			listener.Stop();

			var response = Run(new HttpClient(), new PostRequest("http://127.0.0.1:" + port + "/serviceCall"));

			Assert.True(response.IsNetworkError());
			Assert.Equal(0, response.GetResponseCode());
			Assert.False(string.IsNullOrEmpty(response.GetError()));
			Assert.Null(response.GetHeader("Protocol-Version"));
		}
	}
}
