/*
 * Test helpers that drive the tray application's context by reflection and run a Python light
 * script whose printed lines are collected. Tray creates the context, reads its private fields,
 * clicks its menu items and pumps the UI thread. Light starts the script, waits for its file and
 * hands out output lines. Tests run one at a time because parallelization is switched off.
 */
using System;
using System.Collections.Concurrent;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RubyPresenceLight.Tests
{
    /// <summary>
    /// The program's own StatusConnectorAppContext, as Program starts it, reached by reflection.
    /// </summary>
    sealed class Tray : IDisposable
    {
        const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;
        static readonly Assembly App = Assembly.Load("RubyPresenceLight");
        /// <summary>
        /// Default is static, so it is read with a null target.
        /// </summary>
        public static readonly ApplicationSettingsBase Settings =
            (ApplicationSettingsBase)App.GetType("RubyPresenceLight.Properties.Settings").GetProperty("Default").GetValue(null);

        /// <summary>
        /// Built with its parameterless constructor, the same way Program builds it.
        /// </summary>
        public readonly object Context = Activator.CreateInstance(App.GetType("RubyPresenceLight.StatusConnectorAppContext"));

        /// <summary>
        /// Only non-public instance fields are found; an unknown name gives null and then a
        /// NullReferenceException.
        /// </summary>
        public object Field(string name) => Context.GetType().GetField(name, Private).GetValue(Context);

        public void Call(string method, params object[] args) => Context.GetType().GetMethod(method, Private).Invoke(Context, args);

        public NotifyIcon Icon => (NotifyIcon)Field("trayIcon");

        /// <summary>
        /// The serial port is reached through the public Port property of the private statusLight
        /// field.
        /// </summary>
        public SerialPort Port => (SerialPort)Field("statusLight").GetType().GetProperty("Port").GetValue(Field("statusLight"));

        /// <summary>
        /// Single throws unless exactly one menu item has this text.
        /// </summary>
        public void Click(string item) => Icon.ContextMenuStrip.Items.OfType<ToolStripMenuItem>().Single(i => i.Text == item).PerformClick();

        /// <summary>
        /// Lists the texts of the checked items in menu order, joined by commas, or gives an empty
        /// string when none is checked.
        /// </summary>
        public string Checked => string.Join(",", Icon.ContextMenuStrip.Items.OfType<ToolStripMenuItem>().Where(i => i.Checked).Select(i => i.Text));

        /// <summary>Title, text and icon of the balloon on screen (Mono's balloon window).</summary>
        public static string Balloon()
        {
            // Last takes the balloon opened most recently, and it throws when no balloon is open.
            Form balloon = Application.OpenForms.OfType<Form>().Last(f => f.GetType().Name == "BalloonWindow");
            return string.Join("|", new[] { "title", "text", "icon" }.Select(f => balloon.GetType().GetField(f, Private).GetValue(balloon)));
        }

        /// <summary>Pumps the UI thread until the condition holds or 60 s have passed.</summary>
        public static bool PumpUntil(Func<bool> condition)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition() && watch.Elapsed.TotalSeconds < 60)
            {
                Application.DoEvents();
                Thread.Sleep(50);
            }
            // The condition is checked once more, so a timeout is reported only if it still fails
            // after the final pass.
            return condition();
        }

        /// <summary>Clicks Exit in the message loop that Program runs, so the exit handlers run.</summary>
        public void Dispose()
        {
            using (System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 1 })
            {
                // The timer stops itself, so Exit is clicked only once, after the loop has
                // started.
                timer.Tick += (s, e) => { timer.Stop(); Click("Exit"); };
                timer.Start();
                // Run blocks until the context ends its loop, and the Tick is handled inside that
                // loop.
                Application.Run((ApplicationContext)Context);
            }
        }
    }

    /// <summary>The light stand-in stubs/light/light.py on a fresh path, and the frames it prints.</summary>
    sealed class Light : IDisposable
    {
        public readonly string Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Lines arrive on the process's reader thread, and the test thread takes them with a
        /// timeout.
        /// </summary>
        readonly BlockingCollection<string> frames = new BlockingCollection<string>();
        readonly Process process;

        public Light()
        {
            // Climbs five directories from the test assembly to reach the script.
            string script = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(typeof(Light).Assembly.Location), "../../../../../stubs/light/light.py");
            process = Process.Start(new ProcessStartInfo("python3", script + " " + Path) { UseShellExecute = false, RedirectStandardOutput = true });
            // A null Data marks the end of the output and is not stored.
            process.OutputDataReceived += (s, e) => { if (e.Data != null) frames.Add(e.Data); };
            process.BeginOutputReadLine();
            // Waits up to 60 s for the script to create the file at Path.
            Assert.True(Tray.PumpUntil(() => File.Exists(Path)));
        }

        /// <summary>The next frame, "red green blue brightness".</summary>
        public string Next() => frames.TryTake(out string frame, 10000) ? frame : "none";

        /// <summary>True when no frame arrives within the time.</summary>
        public bool Quiet(int milliseconds) => !frames.TryTake(out _, milliseconds);

        public void Dispose() => process.Kill();
    }
}
