/*
 * Drives the Skype for Business presence path end to end. Each test writes a client line such as
 * "SignedIn Busy" to a temporary file named by LYNC_CLIENT_FILE, starts a Tray on a test light,
 * and checks the colours the light receives. The file is polled about every half second, so
 * rewriting it reaches the light without any call into the tray. Expected strings list red, green,
 * blue and brightness.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using Xunit;

namespace RubyPresenceLight.Tests
{
    /// <summary>Skype for Business presence, through the client stand-in driven by its file.</summary>
    public class SkypeTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own temporary file.
        /// </summary>
        readonly string clientFile = Path.GetTempFileName();

        public SkypeTests()
        {
            Tray.Settings.Reset();
            Tray.Settings["status_service"] = "Skype for Business";
            // This must be set before any Tray is created, because the client reads the variable
            // when it is first fetched.
            Environment.SetEnvironmentVariable("LYNC_CLIENT_FILE", clientFile);
        }

        public void Dispose() => File.Delete(clientFile);

        [Fact]
        public void LightFollowsTheAvailability()
        {
            // The line is written before the tray starts, so the first colour already reflects
            // Busy.
            File.WriteAllText(clientFile, "SignedIn Busy");
            using (Light light = new Light())
            {
                Tray.Settings["serial_port"] = light.Path;
                using (Tray tray = new Tray())
                {
                    Assert.Equal("255 0 0 255", light.Next());
                    File.WriteAllText(clientFile, "SignedIn Free");
                    Assert.Equal("0 255 0 255", light.Next());
                }
            }
        }

        [Fact]
        public void ClientNotRunningSwitchesToManual()
        {
            // Without the file, fetching the client throws. The tray is then expected to send
            // black, check Off and store None as the service.
            File.Delete(clientFile);
            using (Light light = new Light())
            {
                Tray.Settings["serial_port"] = light.Path;
                using (Tray tray = new Tray())
                {
                    Assert.Equal("0 0 0 255", light.Next());
                    Assert.Equal("Off", tray.Checked);
                    Assert.Equal("None", Tray.Settings["status_service"]);
                }
            }
        }

        [Fact]
        public void AwayAtStartWaitsTheMinutesBeforeOff()
        {
            File.WriteAllText(clientFile, "SignedIn Away");
            using (Light light = new Light())
            {
                Tray.Settings["serial_port"] = light.Path;
                // With a one-minute wait, the light must stay quiet for the three seconds checked
                // below after it shows the away colour.
                Tray.Settings["sleep_before_off"] = 1;
                using (Tray tray = new Tray())
                {
                    Assert.Equal("255 255 0 255", light.Next());
                    Assert.True(light.Quiet(3000));
                }
            }
        }

        [Fact]
        public void AwayAgainCountsTheWholeIntervalAfresh()
        {
            File.WriteAllText(clientFile, "SignedIn Free");
            using (Light light = new Light())
            {
                Tray.Settings["serial_port"] = light.Path;
                using (Tray tray = new Tray())
                {
                    Assert.Equal("0 255 0 255", light.Next());
                    // Reflection shortens the private away countdown to 4000 ms. This has to
                    // happen before the client reports Away, so that the countdown uses the new
                    // value.
                    tray.Context.GetType().GetField("awayTimerInterval", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(tray.Context, 4000);
                    File.WriteAllText(clientFile, "SignedIn Away");
                    Assert.Equal("255 255 0 255", light.Next());
                    Thread.Sleep(2000);
                    // Worked timing: Away starts the countdown at 0 s, and BusyIdle at about 2 s
                    // restarts it, so off is due near 6 s. A countdown that kept running from Away
                    // would fire near 4 s, inside the 3000 ms quiet check below.
                    File.WriteAllText(clientFile, "SignedIn BusyIdle");
                    Assert.Equal("255 0 0 255", light.Next());
                    Assert.True(light.Quiet(3000));
                    Assert.Equal("0 0 0 255", light.Next());
                }
            }
        }

        [Fact]
        public void SigningInAgainFollowsTheClientOnceMore()
        {
            File.WriteAllText(clientFile, "SignedIn Free");
            using (Light light = new Light())
            {
                Tray.Settings["serial_port"] = light.Path;
                using (Tray tray = new Tray())
                {
                    Assert.Equal("0 255 0 255", light.Next());
                    File.WriteAllText(clientFile, "SignedOut Free");
                    Assert.Equal("0 0 0 255", light.Next());
                    // Off must be checked before the client signs in again, so that the later Busy
                    // is seen as a fresh sign-in.
                    Assert.True(Tray.PumpUntil(() => tray.Checked == "Off"));
                    File.WriteAllText(clientFile, "SignedIn Busy");
                    Assert.Equal("255 0 0 255", light.Next());
                }
            }
        }
    }
}
