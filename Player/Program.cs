/*
 * Starts the game headless against a server and drives it with text commands read from standard
 * input. Main sets the data directory, log level and boot scene, then starts a background thread
 * that copies each input line into a blocking queue. When input ends, that thread adds "quit", so
 * closing stdin stops the game. Engine.RunRealtime calls NextCommands between frames on the engine
 * thread; it runs queued commands until a "wait" pushes their resume time into the future, and the
 * frames keep going meanwhile. Any error in a command is printed, and the next one still runs.
 */
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.IO;
using System.Threading;
using Facebook.Unity;
using UnityEngine;

namespace Player
{
    /// <summary>
    /// Starts the game against a server (argument: its URL) and runs it paced to the clock, taking commands on
    /// stdin, one a line (see README).
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// The reader thread adds lines and only NextCommands takes them, so the queue is the one
        /// handoff point between the two threads.
        /// </summary>
        private static readonly BlockingCollection<string> commands = new BlockingCollection<string>();
        /// <summary>
        /// Realtime seconds before which queued commands stay queued; at 0 they run at once.
        /// Example: "wait 2.5" at t=10 sets it to 12.5.
        /// </summary>
        private static float _resumeAt;

        public static int Main(string[] args)
        {
            // The second argument names the data directory, defaulting to ".data" under the
            // working directory; it is always made an absolute path.
            Engine.DataPath = Path.GetFullPath(args.Length > 1 ? args[1] : ".data");
            // The console level is LogType.Log only when PLAYER_LOG is exactly "1"; when it is
            // unset or has any other value, the level is Warning.
            Debug.ConsoleLevel = Environment.GetEnvironmentVariable("PLAYER_LOG") == "1" ? LogType.Log : LogType.Warning;
            BootScene.Build(args.Length > 0 ? args[0] : "http://127.0.0.1:8080");
            // As a background thread it does not keep the process alive once Main returns, even if
            // it is still blocked in ReadLine.
            new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null) commands.Add(line);
                // This only runs once ReadLine returns null at end of input; a quit from the input
                // itself arrives before it.
                commands.Add("quit");
            }) { IsBackground = true }.Start();
            // This blocks for as long as the game runs and returns once NextCommands returns true.
            Engine.RunRealtime(NextCommands);
            return 0;
        }

        /// <summary>Runs the commands that are due before the next frame; true once asked to quit.</summary>
        private static bool NextCommands()
        {
            string line;
            // The time check comes before TryTake, so while waiting no line is taken out of the
            // queue and lost; it stays there for a later frame.
            while (Time.realtimeSinceStartup >= _resumeAt && commands.TryTake(out line))
            {
                try
                {
                    // On quit the method returns at once, and lines queued after it are never run.
                    if (Run(line.Trim())) return true;
                }
                catch (Exception e)
                {
                    // A bad number, a missing argument or an unknown key name ends only that
                    // command, with its message printed.
                    Console.WriteLine("error: " + e.Message);
                }
            }
            return false;
        }

        private static bool Run(string line)
        {
            // The first space splits the command from the rest. The rest is split again into a,
            // with repeated spaces ignored; for example, "swipe 10 20  30 40" gives a = [10, 20,
            // 30, 40].
            var words = line.Split(new[] { ' ' }, 2);
            var rest = words.Length > 1 ? words[1] : "";
            var a = rest.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            switch (words[0])
            {
                // A blank or all-space line trims down to "" and does nothing.
                case "": return false;
                case "quit": return true;
                case "print": Console.WriteLine(Host.Print()); break;
                case "tap": Console.WriteLine(Host.Tap(rest) ? "tapped " + rest : "cannot tap " + rest); break;
                case "type":
                    // The first word of the rest is the path, and everything after its space is
                    // the text, spaces included. For example, "type Form/Name hello world" types
                    // "hello world" into Form/Name; with no space, the text is "".
                    var sep = rest.IndexOf(' ');
                    var path = sep < 0 ? rest : rest.Substring(0, sep);
                    Console.WriteLine(Host.Type(path, sep < 0 ? "" : rest.Substring(sep + 1)) ? "typed into " + path : "cannot type into " + path);
                    break;
                // Enum.Parse is case-sensitive here, so the key name has to match a KeyCode name
                // exactly.
                case "key": Host.KeyPress((KeyCode)Enum.Parse(typeof(KeyCode), rest)); break;
                // The swipe takes four floats for the two points, plus an optional fifth integer
                // that defaults to 10.
                case "swipe": Host.Swipe(new Vector2(F(a[0]), F(a[1])), new Vector2(F(a[2]), F(a[3])), a.Length > 4 ? int.Parse(a[4]) : 10); break;
                case "gps":
                    // "gps" on its own or "gps off" drops the fix. Otherwise it takes latitude and
                    // longitude, an optional float that defaults to 5 and an optional integer that
                    // defaults to 0.
                    if (a.Length == 0 || a[0] == "off") Device.LoseFix();
                    else Device.SetFix(double.Parse(a[0], CultureInfo.InvariantCulture), double.Parse(a[1], CultureInfo.InvariantCulture), a.Length > 2 ? F(a[2]) : 5f, a.Length > 3 ? int.Parse(a[3]) : 0);
                    break;
                // The first three numbers are Euler angles, stored raw and also passed on as a
                // quaternion. An optional second triple is passed on as a vector, which defaults
                // to (0, -1, 0).
                case "gyro": Device.rotationAngles = new[] { F(a[0]), F(a[1]), F(a[2]) }; Host.SetGyro(Quaternion.Euler(F(a[0]), F(a[1]), F(a[2])), a.Length > 5 ? new Vector3(F(a[3]), F(a[4]), F(a[5])) : new Vector3(0f, -1f, 0f)); break;
                // "none" or no argument clears the identity; otherwise the token is "fb-" followed
                // by the given id.
                case "facebook": FB.HostIdentity = a.Length == 0 || a[0] == "none" ? null : new FacebookIdentity { userId = a[0], token = "fb-" + a[0] }; break;
                case "google":
                    Device.googleId = a.Length == 0 || a[0] == "none" ? null : a[0];
                    // The token follows the id: both are cleared together, or the token becomes
                    // "gl-" followed by the id.
                    Device.googleToken = Device.googleId == null ? null : "gl-" + a[0];
                    break;
                // The wait is measured from now and replaces any earlier resume time rather than
                // adding to it.
                case "wait": _resumeAt = Time.realtimeSinceStartup + F(rest); break;
                default: Console.WriteLine("unknown command: " + words[0]); break;
            }
            return false;
        }

        /// <summary>
        /// InvariantCulture makes "1.5" parse the same way under any system locale.
        /// </summary>
        private static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }
    }
}
