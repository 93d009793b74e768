// Stand-in for the game's server: the program start.sh runs ("GameServer <port>", 8080 by default).
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

namespace GameServer
{
	internal static class Program
	{
		/// <summary>Serves until SIGTERM or Ctrl-C, or until stdin ends (unless stdin is /dev/null, as for a background job).</summary>
		private static void Main(string[] args)
		{
			int port = args.Length > 0 ? int.Parse(args[0]) : 8080;
			var server = new Server();
			server.Start(port);
			Console.WriteLine("GameServer listening on http://127.0.0.1:" + port);
			var stop = new ManualResetEventSlim();
			using (PosixSignalRegistration.Create(PosixSignal.SIGTERM, context => { context.Cancel = true; stop.Set(); }))
			using (PosixSignalRegistration.Create(PosixSignal.SIGINT, context => { context.Cancel = true; stop.Set(); }))
			{
				if (new FileInfo("/proc/self/fd/0").LinkTarget != "/dev/null")
				{
					new Thread(() =>
					{
						while (Console.In.ReadLine() != null)
						{
						}
						stop.Set();
					}) { IsBackground = true }.Start();
				}
				stop.Wait();
			}
			server.Stop();
		}
	}
}
