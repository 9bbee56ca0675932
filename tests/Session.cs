using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using SOLNOTO.BioPlugIn;
using SOLNOTO.BioPlugIn.Example;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SOLNOTO.BioPlugIn.Tests
{
    /// <summary>
    /// One test's run: the engine stand-in started afresh, and one BioPlugInControl on a Form,
    /// hosted as the example hosts it. Mono's registry is a folder of the test run, where the
    /// client stand-in is installed. A message box is answered by closing it, and counted.
    /// </summary>
    public class Session : IDisposable
    {
        public static readonly string Stubs = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs/"));
        const string RunningMapping = "/dev/shm/{532405FD-4DCB-499f-A4BA-3176781344C1}";

        public readonly List<string> Events = new List<string>();
        public readonly List<string> Requests = new List<string>();
        public readonly Form Form = new Form();
        public readonly BioPlugInControl Control;
        public int MessageBoxes;
        readonly System.Windows.Forms.Timer closer = new System.Windows.Forms.Timer();

        static bool installed;

        /// <summary>Points Mono's registry at a folder of the test run and installs the client stand-in there.</summary>
        public static void InstallClient()
        {
            if (installed)
                return;
            installed = true;
            string registry = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "registry");
            if (Directory.Exists(registry))
                Directory.Delete(registry, true);
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", registry);
            Process.Start("sh", Stubs + "install-client.sh").WaitForExit();
        }

        public Session()
        {
            InstallClient();
            StartEngine();
            closer.Interval = 100;
            closer.Tick += delegate
            {
                foreach (Form open in new ArrayList(Application.OpenForms))
                {
                    if (open != Form)
                    {
                        MessageBoxes++;
                        open.Close();
                    }
                }
            };
            closer.Start();
            Control = new BioPlugInControl();
            Form.Controls.Add(Control);
            Program.Subscribe(Control, Events.Add);
            Form.Show();
            Pump(() => Events.Contains("OnConfiguration: FP"));
            Events.Clear();
        }

        public void StartEngine()
        {
            Process engine = new Process();
            engine.StartInfo = new ProcessStartInfo(Stubs + "SolnotoPlugIn.exe") { UseShellExecute = false, RedirectStandardError = true };
            engine.ErrorDataReceived += (sender, line) => { lock (Requests) if (line.Data != null) Requests.Add(line.Data); };
            engine.Start();
            engine.BeginErrorReadLine();
            Pump(() => File.Exists(RunningMapping));
        }

        [DllImport("libc")]
        static extern int kill(int pid, int signal);

        public void StopEngine()
        {
            foreach (Process engine in Process.GetProcessesByName("SolnotoPlugIn"))
                kill(engine.Id, 15);
            Pump(() => !File.Exists(RunningMapping));
        }

        public void Dispose()
        {
            closer.Stop();
            Form.Dispose();
            StopEngine();
        }

        /// <summary>Handles the form's messages until done, for ten seconds at the most.</summary>
        public void Pump(Func<bool> done)
        {
            DateTime end = DateTime.Now.AddSeconds(10);
            while (!done() && DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        public string Call(string call)
        {
            return Program.Call(Control, call);
        }

        /// <summary>Makes the call and asserts the events that it ends in, with no message box.</summary>
        public void Expect(string call, params string[] events)
        {
            Events.Clear();
            Call(call);
            Pump(() => Events.Count >= events.Length);
            Assert.Equal(events, Events);
            Assert.Equal(0, MessageBoxes);
        }

        /// <summary>Enrols 1001, the ID that the tests act on.</summary>
        public void Enrol()
        {
            Expect("RegisterPrint 1001", "OnScan: E|1001", "OnRegistration: OK|1001");
        }

        /// <summary>Makes a call that has no reply and asserts that the engine got its request.</summary>
        public void Sends(string call, string request)
        {
            Call(call);
            Pump(() => Requests.Contains(request));
            Assert.Contains(request, Requests);
        }

        /// <summary>Makes the call and asserts that it shows a message box and sends nothing.</summary>
        public void Refused(string call)
        {
            int requests = Requests.Count;
            Call(call);
            Pump(() => MessageBoxes > 0);
            Call("GetScannerStatus");
            Pump(() => Requests.Count > requests);
            Assert.Equal(1, MessageBoxes);
            Assert.Equal(new[] { "SS 0" }, Requests.GetRange(requests, Requests.Count - requests));
        }

        public object Field(string name)
        {
            return typeof(BioPlugInControl).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Control);
        }
    }
}
