/*
 * Starts NasaBus.exe under mono on a loopback port that was free when checked, points the Port
 * setting in Projects/Settings.xml at it, then creates and shows MainForm on one shared STA thread
 * and waits for units 10.00.00 and 20.00.01 to be registered. OnUi runs calls on that thread
 * through a hidden form created on first use, and WaitUntil polls a condition every 100 ms. Unit
 * reads ServiceManager's device registry and must run on that thread; WaitForEntity wraps it in
 * OnUi. The Program collection shares one fixture across the test classes, and Dispose closes the
 * window and the communication service and then kills the bus.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using TalbeNia.Service;
using TalbeNia.Shared;
using TalbeNia.Shared.NASA;
using Xunit;

// One program at a time: ServiceManager is static.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TalbeNia.Tests
{
    /// <summary>
    /// The program as its user starts it: the bus stand-in on a free loopback port, the settings
    /// pointed at it, and the main window on the test run's one UI thread.
    /// </summary>
    public class ProgramFixture : IDisposable
    {
        /// <summary>
        /// Static so every fixture and test share one UI thread; the form is never shown and only
        /// gives Invoke a window handle owned by that thread.
        /// </summary>
        private static Form _uiThreadForm;
        private Process _bus;

        public MainForm MainForm { get; private set; }

        /// <summary>
        /// Starts the bus with no extra options; a derived fixture passes its own through the
        /// protected constructor.
        /// </summary>
        public ProgramFixture() : this("")
        {
        }

        protected ProgramFixture(string busOptions)
        {
            // The port is only known to be free at the moment of the check, because the listener
            // releases it before the bus binds it.
            int port = FreePort();
            _bus = Process.Start(new ProcessStartInfo("mono", "NasaBus.exe " + port + " " + busOptions)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                WorkingDirectory = Application.StartupPath
            });
            // The empty handler plus BeginOutputReadLine keep draining the redirected output, so a
            // full pipe cannot stall the child process.
            _bus.OutputDataReceived += (sender, e) => { };
            _bus.BeginOutputReadLine();
            Assert.True(WaitUntil(() => CanConnect(port), 10000), "bus stand-in did not start");

            string settings = Path.Combine(Application.StartupPath, "Projects", "Settings.xml");
            // Rewrites the file in place before MainForm exists, so the program reads the new
            // address when it starts; each run overwrites the previous port.
            File.WriteAllText(settings, System.Text.RegularExpressions.Regex.Replace(File.ReadAllText(settings),
                "<Port>.*</Port>", "<Port>127.0.0.1:" + port + "</Port>"));

            MainForm = OnUi(() =>
            {
                MainForm form = new MainForm();
                form.Show();
                return form;
            });
            // The window must be created through OnUi so its handle and message pump belong to the
            // UI thread; registering these two units shows that discovery got far enough for tests
            // to begin.
            Assert.True(WaitUntil(() => OnUi(() => Unit("10.00.00") != null && Unit("20.00.01") != null), 30000), "units not found");
        }

        /// <summary>Runs the call on the UI thread and returns its result.</summary>
        public static T OnUi<T>(Func<T> call)
        {
            // Locking on the type makes the UI thread get created only once, even when several
            // threads reach OnUi at the same moment.
            lock (typeof(ProgramFixture))
            {
                if (_uiThreadForm == null)
                {
                    ManualResetEvent ready = new ManualResetEvent(false);
                    Thread thread = new Thread(() =>
                    {
                        _uiThreadForm = new Form();
                        // Reading Handle forces the window handle to exist before ready is set;
                        // Invoke on a form without a handle would throw.
                        IntPtr handle = _uiThreadForm.Handle;
                        ready.Set();
                        // Application.Run with no form pumps messages until the process ends;
                        // IsBackground keeps this thread from holding the process open.
                        Application.Run();
                    });
                    thread.SetApartmentState(ApartmentState.STA);
                    thread.IsBackground = true;
                    thread.Start();
                    ready.WaitOne();
                }
            }
            // Invoke blocks until the call has run and rethrows its exception here; from the UI
            // thread itself the call runs inline, so nested OnUi calls do not deadlock.
            return (T)_uiThreadForm.Invoke(call);
        }

        public static void OnUi(Action call)
        {
            // The dummy result 0 lets void calls reuse the generic version.
            OnUi(() => { call(); return 0; });
        }

        public static bool WaitUntil(Func<bool> condition, int milliseconds)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (watch.ElapsedMilliseconds < milliseconds)
            {
                if (condition())
                    return true;
                Thread.Sleep(100);
            }
            // One last check after the deadline catches a condition that came true during the
            // final sleep; with 0 ms the condition is still checked once.
            return condition();
        }

        /// <summary>The registered unit at this address, or null; call on the UI thread.</summary>
        public static DeviceUnit Unit(string address)
        {
            NAddress addr = NAddress.Parse(address);
            // HasDevice is checked first so that an unregistered address yields null.
            return ServiceManager.DeviceUnitService.HasDevice(addr) ? ServiceManager.DeviceUnitService.GetDeviceUnit(addr) : null;
        }

        /// <summary>Waits until the unit holds the entity and the condition on it is true.</summary>
        public static bool WaitForEntity(string address, string id, Func<DataEntity, bool> condition, int milliseconds)
        {
            return WaitUntil(() => OnUi(() =>
            {
                DeviceUnit unit = Unit(address);
                // The key is checked before the condition runs, so conditions can read the entity
                // without a null check.
                return unit != null && unit.DataEntities.ContainsKey(id) && condition(unit.DataEntities[id]);
            }), milliseconds);
        }

        public void Dispose()
        {
            OnUi(() =>
            {
                MainForm.Close();
                ServiceManager.CommunicationService.Close();
            });
            // Kill is skipped when the bus has already exited.
            if (!_bus.HasExited)
                _bus.Kill();
        }

        private static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private static bool CanConnect(int port)
        {
            try
            {
                using (TcpClient client = new TcpClient("127.0.0.1", port))
                    return true;
            }
            catch (SocketException)
            {
                return false;
            }
        }
    }

    /// <summary>
    /// Classes marked Collection("Program") share one ProgramFixture, created before their first
    /// test and disposed after the last.
    /// </summary>
    [CollectionDefinition("Program")]
    public class ProgramCollection : ICollectionFixture<ProgramFixture>
    {
    }
}
