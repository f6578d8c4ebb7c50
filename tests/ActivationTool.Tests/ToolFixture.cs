using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;

namespace ActivationTool.Tests
{
    /// <summary>
    /// Starts the activation service's stand-in on a free port and installs the built tool in a
    /// folder of its own, with the shipped App.config pointed at the stand-in. Runs the tool under
    /// mono as a child process; windows need the display that xvfb-run gives the test run.
    /// </summary>
    public sealed class ToolFixture : IDisposable
    {
        readonly Process m_stub;
        readonly StringBuilder m_requests = new StringBuilder();

        internal string Root { get; }
        internal string Work { get; }
        internal string Exe { get; }

        public ToolFixture()
        {
            Root = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(Root, "stubs", "activation_service.py")))
            {
                Root = Path.GetDirectoryName(Root);
            }
            Work = Path.Combine(Path.GetTempPath(), "activationtool-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Work);

            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();

            m_stub = Start("python3", Quote(Path.Combine(Root, "stubs", "activation_service.py")) + " " + port);
            m_stub.ErrorDataReceived += (s, e) => { lock (m_requests) m_requests.AppendLine(e.Data); };
            m_stub.BeginErrorReadLine();
            for (int i = 0; ; ++i)
            {
                try
                {
                    new TcpClient("127.0.0.1", port).Close();
                    break;
                }
                catch (SocketException) when (i < 100)
                {
                    Thread.Sleep(100);
                }
            }
            Exe = Install("http://localhost:" + port + "/ActivationService.svc", "4");
        }

        /// <summary>
        /// A copy of the tool whose config names the given endpoint and default features mask.
        /// </summary>
        internal string Install(string endpoint, string defaultFeaturesMask)
        {
            string dir = NewFolder();
            string exe = Path.Combine(dir, "ActivationTool.exe");
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ActivationTool.exe"), exe);
            string config = File.ReadAllText(Path.Combine(Root, "src", "App.config"))
                .Replace("http://localhost:8733/ActivationService.svc", endpoint)
                .Replace("key=\"DefaultFeaturesMask\" value=\"0\"", "key=\"DefaultFeaturesMask\" value=\"" + defaultFeaturesMask + "\"");
            File.WriteAllText(exe + ".config", config);
            return exe;
        }

        internal string NewFolder()
        {
            string dir = Path.Combine(Work, Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>
        /// What the stand-in has printed so far: each request line, SOAPAction and body.
        /// </summary>
        internal string Requests
        {
            get
            {
                lock (m_requests) return m_requests.ToString();
            }
        }

        /// <summary>
        /// The requests the stand-in received while the action ran.
        /// </summary>
        internal string RequestsDuring(Action action)
        {
            int start = Requests.Length;
            action();
            Thread.Sleep(200);
            return Requests.Substring(start);
        }

        internal Process StartTool(string exe, params string[] args)
        {
            StringBuilder line = new StringBuilder(Quote(exe));
            foreach (string arg in args)
            {
                line.Append(' ').Append(Quote(arg));
            }
            return Start("mono", line.ToString());
        }

        /// <summary>
        /// Runs the tool to its end; gives its exit code and standard output.
        /// </summary>
        internal int Run(out string output, string exe, params string[] args)
        {
            Process tool = StartTool(exe, args);
            output = tool.StandardOutput.ReadToEnd();
            return Exit(tool);
        }

        internal int Run(params string[] args)
        {
            return Run(out _, Exe, args);
        }

        /// <summary>
        /// Waits for the top-level window with this title; gives its X window id.
        /// </summary>
        internal string WaitForWindow(string title)
        {
            string found = "";
            for (int i = 0; i < 300 && found.Length == 0; ++i)
            {
                Thread.Sleep(100);
                found = Visible(title).Trim();
            }
            Assert.True(found.Length > 0, "no window " + title);
            return found.Split('\n')[0].Trim();
        }

        /// <summary>
        /// Focuses the window and types the keys, as a person at the keyboard would.
        /// </summary>
        internal void Keys(string window, string keys)
        {
            Thread.Sleep(300);
            Start("xdotool", "windowfocus --sync " + window + " sleep 0.3 key --delay 50 " + keys).WaitForExit();
        }

        /// <summary>
        /// Answers the message box with this title from the keyboard and waits until it is gone,
        /// so that a box with the same title after it is not taken for it.
        /// </summary>
        internal void Answer(string title, string keys)
        {
            string box = WaitForWindow(title);
            Keys(box, keys);
            for (int i = 0; i < 100 && Visible(title).Contains(box); ++i)
            {
                Thread.Sleep(100);
            }
        }

        static string Visible(string title)
        {
            Process search = Start("xdotool", "search --onlyvisible --name " + Quote("^" + title + "$"));
            string found = search.StandardOutput.ReadToEnd();
            search.WaitForExit();
            return found;
        }

        /// <summary>
        /// Clicks into the activation form's key field, which gives the form the keyboard back
        /// after a message box has closed.
        /// </summary>
        internal void ClickKeyField(string form)
        {
            Thread.Sleep(300);
            Start("xdotool", "mousemove --window " + form + " 300 25 click 1").WaitForExit();
        }

        internal void Type(string window, string text)
        {
            Start("xdotool", "windowfocus --sync " + window + " sleep 0.3 type --delay 20 " + Quote(text)).WaitForExit();
        }

        internal int WindowHeight(string window)
        {
            Process geometry = Start("xdotool", "getwindowgeometry --shell " + window);
            string output = geometry.StandardOutput.ReadToEnd();
            geometry.WaitForExit();
            int at = output.IndexOf("HEIGHT=") + "HEIGHT=".Length;
            return int.Parse(output.Substring(at, output.IndexOf('\n', at) - at));
        }

        /// <summary>
        /// The tool's exit code; a shell sees only its low byte, so -2 arrives as 254.
        /// </summary>
        internal static int Exit(Process tool)
        {
            if (!tool.WaitForExit(60000))
            {
                tool.Kill();
                Assert.Fail("the tool did not end");
            }
            return unchecked((sbyte)tool.ExitCode);
        }

        static Process Start(string file, string arguments)
        {
            ProcessStartInfo info = new ProcessStartInfo(file, arguments);
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            info.RedirectStandardError = true;
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            return Process.Start(info);
        }

        static string Quote(string arg)
        {
            return "\"" + arg.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
        }

        public void Dispose()
        {
            if (!m_stub.HasExited)
            {
                m_stub.Kill();
            }
            m_stub.WaitForExit();
            Directory.Delete(Work, true);
        }
    }

    [CollectionDefinition("Tool")]
    public class ToolCollection : ICollectionFixture<ToolFixture>
    {
    }
}
