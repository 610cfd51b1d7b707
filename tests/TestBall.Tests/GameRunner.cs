/*
 * Starts the built game as its own dotnet process in a fresh temporary directory that holds copies
 * of the shipped maps. It then waits until xdotool finds the game's window and a first frame has
 * been drawn. Tests drive the game with xdotool pointer and key commands and read its state from
 * ImageMagick import captures, which are parsed into Frame pixels. WaitFor polls captures until a
 * predicate holds, and fails the test if the game exits or time runs out. Dispose kills a
 * still-running game and deletes the directory. The assembly attribute makes tests, and the games
 * they start, run one after another.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace TestBall.Tests
{
    /// <summary>
    /// Runs the built game as a player does: its own process on the X display (DISPLAY), with a
    /// working directory of its own that holds a copy of the maps the game ships, driven with xdotool and
    /// seen through captures of its window.
    /// </summary>
    sealed class GameRunner : IDisposable
    {
        /// <summary>
        /// Computed once, when the type is first used, from where the test assembly runs.
        /// </summary>
        public static readonly string GameDir = FindGameDir();

        public readonly string WorkDir;
        readonly Process process;
        /// <summary>
        /// xdotool's decimal window id. CloseWindow parses it back into an X window handle.
        /// </summary>
        readonly string window;

        public GameRunner(Action<string> prepare = null, params string[] args)
        {
            // A new uniquely named directory on each run, so one game's saved maps never reach
            // another.
            WorkDir = Directory.CreateTempSubdirectory("testball").FullName;
            Directory.CreateDirectory(Path.Combine(WorkDir, "maps"));
            // GameDir is src/testBallGame1/bin/<configuration>/net10.0, so three ".." steps lead
            // to src/testBallGame1, and its maps folder is the source of the copies.
            foreach (string map in Directory.GetFiles(Path.Combine(GameDir, "..", "..", "..", "maps"), "*.map"))
                File.Copy(map, Path.Combine(WorkDir, "maps", Path.GetFileName(map)));
            // Runs after the copy and before the game starts, so it can overwrite any map the game
            // reads at start.
            prepare?.Invoke(WorkDir);

            var start = new ProcessStartInfo("dotnet") { WorkingDirectory = WorkDir, RedirectStandardOutput = true, RedirectStandardError = true };
            start.ArgumentList.Add(Path.Combine(GameDir, "testBallGame1.dll"));
            foreach (string arg in args)
                start.ArgumentList.Add(arg);
            // Selects OpenAL Soft's null backend, so the game's sound needs no audio device.
            start.Environment["ALSOFT_DRIVERS"] = "null";
            process = Process.Start(start);
            // Reading both streams asynchronously keeps the pipes drained, so a chatty game never
            // blocks on a full pipe buffer.
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();

            var watch = Stopwatch.StartNew();
            // xdotool prints nothing until a window titled exactly TestBall exists for this
            // process. If several match, only the first id is kept.
            while (window == null || window.Length == 0)
            {
                Assert.False(process.HasExited, "the game ended before its window opened");
                Assert.True(watch.Elapsed.TotalSeconds < 60, "no TestBall window");
                Thread.Sleep(200);
                window = Run("xdotool", "search", "--pid", process.Id.ToString(), "--name", "^TestBall$").Trim().Split('\n')[0];
            }
            // Key commands without a window target go to the focused window, so the game must hold
            // focus.
            Run("xdotool", "windowfocus", window);
            // The game is taken as drawing once the capture is 1024x720 and the pixel near the
            // bottom centre is no longer black.
            WaitFor(frame => frame.Width == 1024 && frame.Height == 720 && frame[512, 700] != new Rgb(0, 0, 0), "first frame");
        }

        public bool HasExited => process.HasExited;

        public int ExitCode => process.ExitCode;

        public string MapPath(string name) => Path.Combine(WorkDir, "maps", name);

        public void Move(int x, int y)
        {
            Run("xdotool", "mousemove", "--window", window, x.ToString(), y.ToString());
            // Gives the game at least one frame to see the new pointer position before anything
            // else happens.
            Thread.Sleep(150);
        }

        /// <summary>Holds the left button a tenth of a second, as the game reads it once a frame.</summary>
        public void Click(int x, int y)
        {
            Move(x, y);
            Run("xdotool", "mousedown", "1");
            Thread.Sleep(100);
            Run("xdotool", "mouseup", "1");
            // Lets the game act on the release before the next command arrives.
            Thread.Sleep(250);
        }

        public void KeyDown(string key) => Run("xdotool", "keydown", key);

        public void KeyUp(string key) => Run("xdotool", "keyup", key);

        public void Key(string key)
        {
            KeyDown(key);
            Thread.Sleep(150);
            KeyUp(key);
            Thread.Sleep(250);
        }

        public Frame Capture()
        {
            // Writes the window's contents to standard output as an 8-bit PPM, which matches the
            // three bytes per pixel that Frame reads.
            var start = new ProcessStartInfo("import", "-window " + window + " -depth 8 ppm:-") { RedirectStandardOutput = true, RedirectStandardError = true };
            using var import = Process.Start(start);
            var data = new MemoryStream();
            import.StandardOutput.BaseStream.CopyTo(data);
            import.WaitForExit();
            // A failed capture returns null. WaitFor treats null as not yet, instead of failing.
            return import.ExitCode == 0 ? new Frame(data.ToArray()) : null;
        }

        /// <summary>Captures the window until the frame shows what is asked for.</summary>
        public Frame WaitFor(Func<Frame, bool> shows, string what, double seconds = 20)
        {
            // Each round first checks that the game is alive, then tests a capture, then checks
            // the time limit. A matching frame captured at the deadline is still returned.
            var watch = Stopwatch.StartNew();
            while (true)
            {
                Assert.False(process.HasExited, "the game ended while waiting for " + what);
                Frame frame = Capture();
                if (frame != null && shows(frame))
                    return frame;
                Assert.True(watch.Elapsed.TotalSeconds < seconds, "the game never showed " + what);
                Thread.Sleep(100);
            }
        }

        public Frame WaitFor(int x, int y, Rgb colour, string what, double seconds = 20)
        {
            // Matches when every channel is within 8 of the expected colour.
            return WaitFor(frame => frame[x, y].Near(colour), what, seconds);
        }

        /// <summary>Asks the window to close, as a window manager does when the player closes it.</summary>
        public void CloseWindow()
        {
            // Builds an X ClientMessage by hand in a 192-byte buffer, the size of an XEvent.
            // Offsets 0, 32, 40, 48 and 56 are the type, window, message type, format and first
            // data word in the 64-bit Xlib layout.
            IntPtr display = XOpenDisplay(null);
            IntPtr message = Marshal.AllocHGlobal(192);
            // Zeroing the whole buffer leaves serial, send_event, display and the other data words
            // at zero.
            for (int i = 0; i < 192; i += 8)
                Marshal.WriteInt64(message, i, 0);
            IntPtr target = new IntPtr(long.Parse(window));
            Marshal.WriteInt32(message, 0, 33);                                   // ClientMessage
            Marshal.WriteIntPtr(message, 32, target);
            Marshal.WriteIntPtr(message, 40, XInternAtom(display, "WM_PROTOCOLS", false));
            Marshal.WriteInt32(message, 48, 32);                                  // format
            Marshal.WriteIntPtr(message, 56, XInternAtom(display, "WM_DELETE_WINDOW", false));
            // With an empty event mask, X delivers the event to the client that created the target
            // window, which is the game.
            XSendEvent(display, target, false, IntPtr.Zero, message);
            // Pushes the queued request to the server before the connection closes.
            XFlush(display);
            XCloseDisplay(display);
            Marshal.FreeHGlobal(message);
        }

        public bool WaitForExit(int seconds) => process.WaitForExit(seconds * 1000);

        /// <summary>
        /// Kill(true) ends the whole process tree. The wait makes sure the game has exited before
        /// its working directory is deleted.
        /// </summary>
        public void Dispose()
        {
            if (!process.HasExited)
            {
                process.Kill(true);
                process.WaitForExit();
            }
            Directory.Delete(WorkDir, true);
        }

        /// <summary>
        /// Passes each argument separately, with no shell to split or expand it, and returns
        /// standard output once the tool has exited.
        /// </summary>
        static string Run(string file, params string[] args)
        {
            var start = new ProcessStartInfo(file) { RedirectStandardOutput = true, RedirectStandardError = true };
            foreach (string arg in args)
                start.ArgumentList.Add(arg);
            using var p = Process.Start(start);
            string output = p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            return output;
        }

        /// <summary>
        /// Example: tests run from tests/TestBall.Tests/bin/Debug/net10.0, so configuration is
        /// "Debug". The walk climbs to the folder that holds src/testBallGame1/testBallGame1.csproj
        /// and returns src/testBallGame1/bin/Debug/net10.0.
        /// </summary>
        static string FindGameDir()
        {
            var baseDir = new DirectoryInfo(Path.TrimEndingDirectorySeparator(AppContext.BaseDirectory));
            string configuration = baseDir.Parent.Name;
            var dir = baseDir;
            while (!File.Exists(Path.Combine(dir.FullName, "src", "testBallGame1", "testBallGame1.csproj")))
                dir = dir.Parent;
            return Path.Combine(dir.FullName, "src", "testBallGame1", "bin", configuration, "net10.0");
        }

        [DllImport("libX11.so.6")] static extern IntPtr XOpenDisplay(string name);
        [DllImport("libX11.so.6")] static extern IntPtr XInternAtom(IntPtr display, string name, bool onlyIfExists);
        [DllImport("libX11.so.6")] static extern int XSendEvent(IntPtr display, IntPtr window, bool propagate, IntPtr mask, IntPtr message);
        [DllImport("libX11.so.6")] static extern int XFlush(IntPtr display);
        [DllImport("libX11.so.6")] static extern int XCloseDisplay(IntPtr display);
    }

    readonly record struct Rgb(int R, int G, int B)
    {
        /// <summary>
        /// (180,140,60) is near (186,134,60) but not near (190,140,60), because each channel may
        /// differ by at most 8.
        /// </summary>
        public bool Near(Rgb other) => Math.Abs(R - other.R) <= 8 && Math.Abs(G - other.G) <= 8 && Math.Abs(B - other.B) <= 8;
    }

    /// <summary>A capture of the window (PPM), read by window coordinates.</summary>
    sealed class Frame
    {
        readonly byte[] data;
        readonly int start;
        public readonly int Width;
        public readonly int Height;

        /// <summary>
        /// A binary PPM header has four whitespace-separated fields: magic, width, height and
        /// maximum value. For "P6\n1024 720\n255\n" the scan stops on the newline after 255, and
        /// pixels start one byte later.
        /// </summary>
        public Frame(byte[] ppm)
        {
            data = ppm;
            var fields = new List<string>();
            int i = 0;
            while (fields.Count < 4)
            {
                while (char.IsWhiteSpace((char)ppm[i])) i++;
                int from = i;
                while (!char.IsWhiteSpace((char)ppm[i])) i++;
                fields.Add(System.Text.Encoding.ASCII.GetString(ppm, from, i - from));
            }
            Width = int.Parse(fields[1]);
            Height = int.Parse(fields[2]);
            start = i + 1;
        }

        public Rgb this[int x, int y]
        {
            get
            {
                // Rows are stored top to bottom, three bytes per pixel. For (512,700) at width
                // 1024, the pixel starts (700*1024+512)*3 = 2151936 bytes after the header.
                int at = start + (y * Width + x) * 3;
                return new Rgb(data[at], data[at + 1], data[at + 2]);
            }
        }
    }
}
