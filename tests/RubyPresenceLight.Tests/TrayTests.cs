/*
 * Exercises the tray application in manual mode and along its failure paths. Each test resets the
 * settings, points serial_port at a test light or leaves it unset, builds a Tray, and checks the
 * colours sent, the checked menu item and the last balloon. Tray.Call and reflection reach private
 * members such as InitializeSerialPort, OnSessionSwitch and TeamsLogin. Balloon strings read as
 * title, text and icon joined by bars.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace RubyPresenceLight.Tests
{
    public class TrayTests
    {
        public TrayTests()
        {
            // Tray.Settings is shared by every test, so each test starts again from the defaults.
            Tray.Settings.Reset();
        }

        [Fact]
        public void StartWithoutLightRunsByHandAndWarnsThatTheUpdateCheckFailed()
        {
            // With the default settings the tray starts with Off checked, the port closed and a
            // warning about the update check.
            using (Tray tray = new Tray())
            {
                Assert.Equal("Off", tray.Checked);
                Assert.False(tray.Port.IsOpen);
                Assert.Equal("Error|There was a problem checking for a new version. |Warning", Tray.Balloon());

                // Running the port setup again with no light chosen gives the hint to pick one,
                // not a connection error.
                tray.Call("InitializeSerialPort");
                Assert.StartsWith("Error|Use the taskbar icon to open settings and select the LED light", Tray.Balloon());
            }
        }

        [Fact]
        public void LightThatCannotBeOpenedRunsByHand()
        {
            // Opening this port fails, so the port stays closed and the tray reports it in an
            // error balloon.
            Tray.Settings["serial_port"] = "/nonexistent/light";
            using (Tray tray = new Tray())
            {
                Assert.Equal("Off", tray.Checked);
                tray.Call("InitializeSerialPort");
                Assert.False(tray.Port.IsOpen);
                Assert.Equal("Error|Could not connect to the LED light. Is it connected?|Error", Tray.Balloon());
            }
        }

        [Fact]
        public void MenuSetsTheLightAndChecksOnlyThatItem()
        {
            using (Light light = new Light())
            {
                Tray.Settings["serial_port"] = light.Path;
                // With no presence service, the light starts on Available green at full
                // brightness.
                Tray.Settings["status_service"] = "None";
                using (Tray tray = new Tray())
                {
                    Assert.Equal("0 255 0 255", light.Next());
                    tray.Click("Busy");
                    Assert.Equal("255 0 0 255", light.Next());
                    Assert.Equal("Busy", tray.Checked);
                    tray.Click("Off");
                    Assert.Equal("0 0 0 255", light.Next());
                }
            }
        }

        [Fact]
        public void ResetRereadsBrightnessAndColours()
        {
            using (Light light = new Light())
            {
                Tray.Settings["serial_port"] = light.Path;
                Tray.Settings["status_service"] = "None";
                using (Tray tray = new Tray())
                {
                    Assert.Equal("0 255 0 255", light.Next());
                    // These settings change behind the tray's back; only Reset makes the tray read
                    // them again.
                    Tray.Settings["brightness"] = 40;
                    Tray.Settings["avail_r"] = 10;
                    Tray.Settings["avail_g"] = 20;
                    Tray.Settings["avail_b"] = 30;
                    tray.Click("Reset");
                    // Reset sends off twice, then sends the new Available colour. Its brightness
                    // of 102 is 40% of 255, since 40 × 255 / 100 = 102.
                    Assert.Equal("0 0 0 255", light.Next());
                    Assert.Equal("0 0 0 255", light.Next());
                    Assert.Equal("10 20 30 102", light.Next());
                    tray.Click("Available");
                    Assert.Equal("10 20 30 102", light.Next());
                }
            }
        }

        [Fact]
        public void SettingsAreSavedAndAppliedWhenTheDialogCloses()
        {
            using (Light light = new Light())
            using (Tray tray = new Tray())
            using (Timer timer = new Timer { Interval = 100 })
            {
                // The Settings item opens the dialog modally. This Timer ticks on the UI thread
                // inside the dialog's message loop, and it fills in the dialog and presses Save.
                timer.Tick += (s, e) =>
                {
                    Form form = Application.OpenForms.OfType<Form>().FirstOrDefault(f => f.Name == "SettingsForm");
                    if (form != null)
                    {
                        timer.Stop();
                        // Controls are found by the Name the designer gives them.
                        form.Controls["portComboBox"].Text = light.Path;
                        ((ComboBox)form.Controls["serviceComboBox"]).SelectedItem = "None";
                        form.Controls["busyButton"].BackColor = Color.FromArgb(128, 0, 64);
                        ((Button)form.Controls["saveButton"]).PerformClick();
                    }
                };
                timer.Start();
                tray.Click("Settings");

                // These checks run only after the dialog has closed, so the saved settings and the
                // newly opened port are already in place.
                Assert.Equal(light.Path, Tray.Settings["serial_port"]);
                Assert.Equal("None", Tray.Settings["status_service"]);
                Assert.Equal(new[] { 128, 0, 64 }, new[] { "busy_r", "busy_g", "busy_b" }.Select(n => (int)Tray.Settings[n]));
                Assert.True(tray.Port.IsOpen);
                Assert.Equal("0 255 0 255", light.Next());
                tray.Click("Busy");
                // The busy colour picked in the dialog is now the one sent, at full brightness.
                Assert.Equal("128 0 64 255", light.Next());
            }
        }

        [Fact]
        public void ExitSwitchesTheLightOffAndReleasesThePort()
        {
            using (Light light = new Light())
            {
                Tray.Settings["serial_port"] = light.Path;
                Tray.Settings["status_service"] = "None";
                // The tray is not in a using block, because Dispose is itself what is under test.
                Tray tray = new Tray();
                Assert.Equal("0 255 0 255", light.Next());
                tray.Dispose();
                // Disposing sends off twice, closes the port and hides the tray icon.
                Assert.Equal("0 0 0 255", light.Next());
                Assert.Equal("0 0 0 255", light.Next());
                Assert.False(tray.Port.IsOpen);
                Assert.False(tray.Icon.Visible);
            }
        }

        [Fact]
        public void TeamsSignInThatFailsFallsBackToManual()
        {
            // When the tray starts with Teams selected, the service ends up stored as None and Off
            // is checked. Calling TeamsLogin again then raises the warning balloon.
            Tray.Settings["status_service"] = "Microsoft Teams";
            using (Tray tray = new Tray())
            {
                Assert.Equal("None", Tray.Settings["status_service"]);
                Assert.Equal("Off", tray.Checked);

                tray.Context.GetType().GetMethod("TeamsLogin").Invoke(tray.Context, null);
                Assert.Equal("Microsoft Teams Setup|Could not login to Microsoft Teams. Switching to manual mode. Try signing in again.|Warning", Tray.Balloon());
            }
        }

        [Fact]
        public void SessionLockShowsAwayThenSwitchesOffAfterTheMinutes()
        {
            using (Light light = new Light())
            {
                Tray.Settings["serial_port"] = light.Path;
                Tray.Settings["status_service"] = "None";
                // A wait of zero minutes makes off follow the away colour straight away.
                Tray.Settings["sleep_before_off"] = 0;
                using (Tray tray = new Tray())
                {
                    Assert.Equal("0 255 0 255", light.Next());
                    // The handler is called directly with a null sender and a SessionLock event,
                    // as if the session had been locked.
                    tray.Call("OnSessionSwitch", null, new SessionSwitchEventArgs(SessionSwitchReason.SessionLock));
                    Assert.Equal("255 255 0 255", light.Next());
                    Assert.Equal("0 0 0 255", light.Next());
                }
            }
        }
    }
}
