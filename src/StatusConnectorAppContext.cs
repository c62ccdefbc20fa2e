/*
 * Drives a serial-attached status LED from the user's presence and shows it in a Windows tray
 * menu. The constructor subscribes to power and session events, builds the menu, reads colour and
 * brightness settings, opens the serial port, then picks a presence source from the status_service
 * setting: Lync client events for Skype for Business, a Graph presence poll every five seconds for
 * Microsoft Teams, or manual control for "None". Every LED write from the UI, timer and countdown
 * threads passes through ChangeColors, which locks on the shared StatusLight and also sets the
 * menu checkmarks. Away-type states start a countdown thread that turns the LED off after
 * sleep_before_off minutes unless StopSleepBeforeOff ends it first. Reset, resume from sleep and
 * closing Settings rebuild the port, colours and presence client in that order.
 */
using Microsoft.Graph;
using Microsoft.Lync.Model;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Application = System.Windows.Forms.Application;
using Process = System.Diagnostics.Process;

namespace RubyPresenceLight
{
    /// <summary>
    /// An ApplicationContext with no main form: the tray icon and its context menu are the only
    /// standing UI, and the settings dialog is opened from the menu on demand.
    /// </summary>
    class StatusConnectorAppContext : ApplicationContext
    {
        private NotifyIcon trayIcon;
        private ContextMenuStrip trayIconContextMenu;
        /// <summary>
        /// Set by CheckForNewVersion. The same balloon tip carries both error messages and the
        /// update notice, so this flag is what tells the click handler which one was clicked.
        /// </summary>
        private bool updateAvailable;
        /// <summary>
        /// The single LED connection, shared by every thread that changes colour; ChangeColors also
        /// uses it as its lock object.
        /// </summary>
        private readonly StatusLight statusLight = new StatusLight();
        /// <summary>
        /// This value and _tenant identify the app registration and tenant handed to the
        /// interactive browser credential in TeamsLogin.
        /// </summary>
        private readonly string _clientID = "YOUR_CLIENT_ID";
        private readonly string _tenant = "YOUR_TENANT_ID";
        /// <summary>
        /// Null until TeamsLogin builds it; DisposeClients sets it back to null, and
        /// GetPresenceFromTeams checks for null before each request.
        /// </summary>
        private GraphServiceClient _graphClient;
        /// <summary>
        /// Last Teams log status handled by UpdateStatusFromTeams. DisposeClients resets it to
        /// empty so the next status read is always applied, even if it matches the one shown
        /// before.
        /// </summary>
        private string previousStatus = "";
        /// <summary>
        /// Holds only the most recent polling timer; DisposeClients and SettingsMenuItem_Click
        /// disable whatever timer this field refers to.
        /// </summary>
        private System.Timers.Timer teamsTimer;
        /// <summary>
        /// Kept after a Skype sign-out so SkypeClient_StateChanged can attach the availability
        /// handler again on the next sign-in.
        /// </summary>
        private LyncClient skypeClient;
        /// <summary>
        /// Read by the countdown thread on every one-second pass; clearing it ends the countdown
        /// without touching the LED.
        /// </summary>
        private bool awayActive;
        /// <summary>
        /// The newest countdown thread. Older countdown threads compare themselves with this field
        /// and exit once it points elsewhere.
        /// </summary>
        private Thread awayThread;
        /// <summary>
        /// Countdown length in milliseconds, sleep_before_off minutes times 60000; for example 15
        /// minutes gives 900000, which TimerElapsed covers in 900 one-second sleeps.
        /// </summary>
        private int awayTimerInterval;
        /// <summary>
        /// Delegated Graph permission requested when the Graph client is built in TeamsLogin.
        /// </summary>
        private readonly List<string> graphScopes = new List<string> { "Presence.Read" };
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// 0–255 value derived from the brightness percentage in InitializeUserColors and written
        /// as the fourth byte of each status colour.
        /// </summary>
        private byte ledBrightness = 255;
        /// <summary>
        /// Each colour array holds three colour bytes followed by a brightness byte, the layout
        /// InitializeUserColors builds from the r, g and b settings. These initial values apply
        /// only until that method runs, which replaces the Available, Busy, Away, BeRightBack and
        /// DoNotDisturb arrays.
        /// </summary>
        private byte[] ledsAvailable = new byte[] { 0, 0xFF, 0, 255 };
        private byte[] ledsBusy = new byte[] { 0xFF, 0, 0, 255 };
        private byte[] ledsAway = new byte[] { 0xFF, 0xFF, 0, 255 };
        private byte[] ledsBeRightBack = new byte[] { 0xFF, 0x80, 0, 255 };
        private byte[] ledsDoNotDisturb = new byte[] { 0x99, 0, 0, 255 };
        /// <summary>
        /// Used for Skype sign-in in progress and for unrecognised Skype or Graph availability.
        /// InitializeUserColors never rebuilds it, so its brightness byte stays at 255 whatever the
        /// brightness setting.
        /// </summary>
        private byte[] ledsDefault = new byte[] { 102, 0, 204, 255 };
        /// <summary>
        /// Also never rebuilt, so "off" is the same four bytes in every call.
        /// </summary>
        private byte[] ledsOff = new byte[] { 0, 0, 0, 255 };

        /// <summary>
        /// Tells ChangeColors which menu entry to check. It is passed separately from the colour
        /// array, so the two can differ, as when sign-in shows ledsDefault while reporting Away.
        /// </summary>
        private enum StatusLightOptions
        {
            Available,
            Busy,
            Away,
            BeRightBack,
            DoNotDisturb,
            Off
        };

        /// <summary>
        /// Its numeric values index directly into the context menu's Items, so the order here must
        /// match the first six items added in InitializeTrayIcon; inserting a menu entry above
        /// "Off" would shift every checkmark.
        /// </summary>
        private enum MenuItemOptions
        {
            Available,
            Busy,
            Away,
            BeRightBack,
            DoNotDisturb,
            Off
        };

        /*
         * Constructor
         * 
         * Do some initialization, set up the tray icon and menu
         * Setup various system event handlers. 
         * Setup the clients
         * 
         */
        public StatusConnectorAppContext()
        {
            // SystemEvents are static events, so from here on power and session changes call back
            // into this instance from outside the menu.
            Application.ApplicationExit += new EventHandler(OnApplicationExit);
            SystemEvents.PowerModeChanged += new PowerModeChangedEventHandler(OnPowerChange);
            SystemEvents.SessionSwitch += new SessionSwitchEventHandler(OnSessionSwitch);
            SystemEvents.SessionEnded += new SessionEndedEventHandler(OnSessionEnding);

            // Get Version 
            string appVersion = System.Reflection.Assembly.GetEntryAssembly().GetName().Version.ToString();
            // Startup banner in the log; the version here comes from the entry assembly, while
            // CheckForNewVersion reads the file version of the executing assembly.
            log.Info("############################################");
            log.Info("#                                          #");
            log.Info("#      Starting Ruby Presence Light        #");
            log.Info("#           Version : " + appVersion + "              #");
            log.Info("#                                          #");
            log.Info("############################################");

            // Must run before InitializeSerialPort and InitializePresenceClient, because their
            // failure paths show balloon tips on trayIcon and ChangeColors clears checkmarks in
            // the context menu.
            InitializeTrayIcon();
            InitializeUserColors();
            trayIcon.Visible = true;
            // BalloonTipClicked fires for every balloon, including errors; the handler opens the
            // download page only when updateAvailable is set.
            trayIcon.BalloonTipClicked += new EventHandler(TrayIcon_BalloonTipClicked);

            // Opened before the presence client starts so the first presence colour can reach the
            // LED.
            InitializeSerialPort();

            //Away timer
            awayTimerInterval = RubyPresenceLight.Properties.Settings.Default.sleep_before_off * 1000 * 60;
            // awayTimerInterval is already set from the settings on the line above, so a countdown
            // started during presence setup, such as a Skype user already idle, gets the
            // configured length.
            InitializePresenceClient();
            // Runs synchronously on the constructor's thread, so startup waits for the network
            // request; any failure ends in a warning balloon rather than an exception out of the
            // constructor.
            CheckForNewVersion();
        }

        private void TrayIcon_BalloonTipClicked(object sender, EventArgs e)
        {
            // Error and setup balloons leave this false, so clicking them does nothing.
            if (updateAvailable)
            {
                Process.Start("https://presencelight.example");
            }
        }

        /*
         * InitializeTrayIcon
         * 
         * It's a taskbar app
         */
        private void InitializeTrayIcon()
        {
            // Builds the icon and the fixed menu; the menu is the only way to reach Settings,
            // Reset and Exit.
            log.Info("Setting up Tray Icon");
            trayIcon = new NotifyIcon
            {
                Icon = RubyPresenceLight.Properties.Resources.taskbar_icon,
                Text = "Ruby Presence Light"
            };

            // SuspendLayout and ResumeLayout(false) bracket the bulk AddRange so layout is
            // calculated once rather than after every item.
            trayIconContextMenu = new ContextMenuStrip();
            trayIconContextMenu.SuspendLayout();

            trayIconContextMenu.Name = "TrayIconContextMenu";
            // Items 0–5 must stay in MenuItemOptions order. Separators are ToolStripSeparator
            // objects, which CheckTrayIcon skips when clearing checkmarks because they cannot be
            // cast to ToolStripMenuItem.
            trayIconContextMenu.Items.AddRange(new ToolStripItem[] {
                new ToolStripMenuItem("Available", null, new System.EventHandler(AvailableMenuItem_Click)),
                new ToolStripMenuItem("Busy", null, new System.EventHandler(BusyMenuItem_Click)),
                new ToolStripMenuItem("Away", null, new System.EventHandler(AwayMenuItem_Click)),
                new ToolStripMenuItem("Be Right Back", null, new System.EventHandler(BeRightBackMenuItem_Click)),
                new ToolStripMenuItem("Do Not Disturb", null, new System.EventHandler(DoNotDisturbMenuItem_Click)),
                new ToolStripMenuItem("Off", null, new System.EventHandler(OffMenuItem_Click)),
                new ToolStripSeparator(),
                new ToolStripMenuItem("Reset", null, new System.EventHandler(ResetMenuItem_Click)),
                new ToolStripSeparator(),
                new ToolStripMenuItem("Settings", null, new System.EventHandler(SettingsMenuItem_Click)),
                new ToolStripSeparator(),
                new ToolStripMenuItem("Exit", null, new System.EventHandler(ExitMenuItem_Click))
            });
            trayIconContextMenu.ResumeLayout(false);

            // Attaching the strip to the NotifyIcon makes it open on right-click of the tray icon.
            trayIcon.ContextMenuStrip = trayIconContextMenu;
        }

        /*
         *  Setup LED customizations
         */
        private void InitializeUserColors()
        {
            // Recomputes brightness and the five configurable status colours from saved settings;
            // it is rerun after Reset, resume and Settings so edits take effect without a restart.
            log.Info("Setting up User specified colors/brightness");
            // Get brightness as percentage
            double percent = RubyPresenceLight.Properties.Settings.Default.brightness / 100.0;
            // Truncate to get correct color value
            double ledbright = Math.Truncate(255 * percent);
            // Brightness 50 gives 0.5 × 255 = 127.5, truncated to 127; 100 gives 255 and 0 gives
            // 0. Truncation avoids rounding up past the intended level.
            ledBrightness = (byte)ledbright;

            // If not set, use the defaults.
            if (RubyPresenceLight.Properties.Settings.Default.avail_r == 0 &&
                RubyPresenceLight.Properties.Settings.Default.avail_g == 0 &&
                RubyPresenceLight.Properties.Settings.Default.avail_b == 0)
            {
                // A status whose three settings are all zero falls back to the built-in colour, so
                // zero in every channel means "not set" rather than "black".
                ledsAvailable = new byte[] { 0, 0xFF, 0, ledBrightness };
            }
            else
            {
                // Each channel setting is cast straight to a byte; the brightness byte is shared
                // by all statuses.
                ledsAvailable = new byte[] { (byte)RubyPresenceLight.Properties.Settings.Default.avail_r,
                    (byte)RubyPresenceLight.Properties.Settings.Default.avail_g,
                    (byte)RubyPresenceLight.Properties.Settings.Default.avail_b,
                    ledBrightness };
            }
            // Away, Be Right Back, Busy and Do Not Disturb below follow the same rule: all three
            // channels zero selects the default colour, anything else uses the settings as given.
            if (RubyPresenceLight.Properties.Settings.Default.away_r == 0 &&
                RubyPresenceLight.Properties.Settings.Default.away_g == 0 &&
                RubyPresenceLight.Properties.Settings.Default.away_b == 0)
            {
                ledsAway = new byte[] { 0xFF, 0xFF, 0, ledBrightness };
            }
            else
            {
                ledsAway = new byte[] { (byte)RubyPresenceLight.Properties.Settings.Default.away_r,
                    (byte)RubyPresenceLight.Properties.Settings.Default.away_g,
                    (byte)RubyPresenceLight.Properties.Settings.Default.away_b,
                    ledBrightness };
            }
            if (RubyPresenceLight.Properties.Settings.Default.brb_r == 0 &&
                RubyPresenceLight.Properties.Settings.Default.brb_g == 0 &&
                RubyPresenceLight.Properties.Settings.Default.brb_b == 0)
            {
                ledsBeRightBack = new byte[] { 0xFF, 0x80, 0, ledBrightness };
            }
            else
            {
                ledsBeRightBack = new byte[] { (byte)RubyPresenceLight.Properties.Settings.Default.brb_r,
                    (byte)RubyPresenceLight.Properties.Settings.Default.brb_g,
                    (byte)RubyPresenceLight.Properties.Settings.Default.brb_b,
                    ledBrightness };
            }
            if (RubyPresenceLight.Properties.Settings.Default.busy_r == 0 &&
                RubyPresenceLight.Properties.Settings.Default.busy_g == 0 &&
                RubyPresenceLight.Properties.Settings.Default.busy_b == 0)
            {
                ledsBusy = new byte[] { 0xFF, 0, 0, ledBrightness };
            }
            else
            {
                ledsBusy = new byte[] { (byte)RubyPresenceLight.Properties.Settings.Default.busy_r,
                    (byte)RubyPresenceLight.Properties.Settings.Default.busy_g,
                    (byte)RubyPresenceLight.Properties.Settings.Default.busy_b,
                    ledBrightness };
            }
            if (RubyPresenceLight.Properties.Settings.Default.dnd_r == 0 &&
                RubyPresenceLight.Properties.Settings.Default.dnd_g == 0 &&
                RubyPresenceLight.Properties.Settings.Default.dnd_b == 0)
            {
                ledsDoNotDisturb = new byte[] { 0x99, 0, 0, ledBrightness };
            }
            else
            {
                ledsDoNotDisturb = new byte[] { (byte)RubyPresenceLight.Properties.Settings.Default.dnd_r,
                    (byte)RubyPresenceLight.Properties.Settings.Default.dnd_g,
                    (byte)RubyPresenceLight.Properties.Settings.Default.dnd_b,
                    ledBrightness };
            }
        }

        /*
         *  Setup the LED
         */
        private void InitializeSerialPort()
        {
            // Called at startup, on resume, on Reset and after Settings closes, so it must cope
            // with a port that is already open.
            log.Info("Setting up Serial port");
            try
            {
                // An empty name or the literal "XXX" is treated as "no port chosen" and goes to
                // the manual-mode prompt instead of trying to open anything.
                if (RubyPresenceLight.Properties.Settings.Default.serial_port == "" ||
                            RubyPresenceLight.Properties.Settings.Default.serial_port == "XXX")
                {
                    log.Error("No serial port selected.");
                    // Points the user at Settings, where the port is chosen.
                    trayIcon.ShowBalloonTip(1000, "Error", "Use the taskbar icon to open settings and select " +
                                            "the LED light to control.", ToolTipIcon.Error);
                    // Leaves the menu showing Off as a manual choice, so the user can see that
                    // nothing is driving the light.
                    ChangeColors(ledsAvailable, StatusLightOptions.Off, true);
                }
                else
                {
                    // A port left open by an earlier run is blanked and released first, so it can
                    // be reopened under a name the user may have just changed.
                    if (statusLight.Port.IsOpen)
                    {
                        statusLight.SetLEDs(ledsOff);
                        statusLight.Dispose();
                    }

                    // OpenPort reports failure by returning false rather than throwing; both
                    // outcomes end in the same manual Off state.
                    if (!statusLight.OpenPort(RubyPresenceLight.Properties.Settings.Default.serial_port))
                    {
                        log.Error("Could not initialize serial port " + RubyPresenceLight.Properties.Settings.Default.serial_port +
                            ". Maybe light is not on this port?");
                        trayIcon.ShowBalloonTip(1000, "Error", "Could not connect to the LED light. Is it connected?", ToolTipIcon.Error);
                        ChangeColors(ledsAvailable, StatusLightOptions.Off, true);
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception during port setup is logged and shown as the same "select the LED"
                // prompt as a missing port name.
                log.Error("Exception : ", e);
                trayIcon.ShowBalloonTip(1000, "Error", "Use the taskbar icon to open settings and select the LED light to control.",
                    ToolTipIcon.Error);
                ChangeColors(ledsAvailable, StatusLightOptions.Off, true);
            }
        }

        /// <summary>
        /// Chooses and starts the presence source named by the status_service setting, after
        /// dropping whatever source was active.
        /// </summary>
        private void InitializePresenceClient()
        {
            try
            {
                // Stops the old poll timer and clears previousStatus before a new source starts,
                // so two sources never drive the light together.
                DisposeClients();

                // The setting is compared as exact strings; any other value falls to the last
                // branch.
                if (RubyPresenceLight.Properties.Settings.Default.status_service == "None")
                {
                    log.Info("No monitoring. Manual operation.");
                    ChangeColors(ledsAvailable, StatusLightOptions.Off, true);
                }
                else if (RubyPresenceLight.Properties.Settings.Default.status_service == "Skype for Business")
                {
                    log.Info("Monitoring Skype for status light changes.");
                    // Skype reports changes through events on the Lync client, so no timer is
                    // created for it.
                    GetSkypeClient();
                }
                else if (RubyPresenceLight.Properties.Settings.Default.status_service == "Microsoft Teams")
                {
                    log.Info("Monitoring Microsoft Teams for status light changes.");
                    // TeamsLogin is async void and is not awaited: it returns at its first await,
                    // and the Graph poll starts later, only once sign-in succeeds.
                    TeamsLogin();
                }
                else
                {
                    // The unrecognised value is overwritten with "None" on the in-memory settings
                    // object; nothing here saves it.
                    RubyPresenceLight.Properties.Settings.Default.status_service = "None";
                    log.Error("Presence service has not been selected.");
                    ChangeColors(ledsAvailable, StatusLightOptions.Off, true);
                    trayIcon.ShowBalloonTip(1000, "Setup", "Your presence service has not been selected. Setting to " +
                                                            "manual operation. Use the taskbar icon to open settings and select " +
                                                            "the program to monitor.", ToolTipIcon.Warning);
                }
            }
            catch (Exception e)
            {
                // Any failure while starting a source leaves the light in manual Off with a
                // warning.
                ChangeColors(ledsAvailable, StatusLightOptions.Off, true);
                trayIcon.ShowBalloonTip(1000, "Error", "There was a problem activating your presence service. Setting to " +
                                                            "manual operation. Use the taskbar icon to open settings and select " +
                                                            "the program to monitor.", ToolTipIcon.Warning);
                log.Error("Exception : ", e);
            }
        }

        /*
         * OnPowerChange
         * 
         * Event handler for power events such as sleep/resume
         * 
         */
        private void OnPowerChange(object s, PowerModeChangedEventArgs e)
        {
            // Only Resume and Suspend are handled; other power modes are ignored.
            switch (e.Mode)
            {
                // After sleep the port, colours and presence client are rebuilt in the same order
                // as Reset, then any countdown still flagged active is stopped.
                case PowerModes.Resume:
                    log.Info("Back from sleep.");
                    InitializeSerialPort();
                    InitializeUserColors();
                    InitializePresenceClient();
                    StopSleepBeforeOff();
                    break;
                // The LED is blanked before the machine sleeps and Off is checked as a manual
                // choice, so the menu matches the dark light.
                case PowerModes.Suspend:
                    log.Info("Going to sleep.");
                    ChangeColors(ledsOff, StatusLightOptions.Off, true);
                    StopSleepBeforeOff();
                    break;
            }
        }

        /*
         * OnSessionSwitch
         * 
         * Track when user locks/unlocks their PC
         * 
         */
        private void OnSessionSwitch(object s, SessionSwitchEventArgs e)
        {
            // Other session switch reasons, such as remote connect or disconnect, fall through
            // with no change.
            switch (e.Reason)
            {
                // Locking forces the Away colour whatever the presence source says, and starts the
                // countdown that later turns the LED off.
                case SessionSwitchReason.SessionLock:
                    log.Debug("User locked session.");
                    ChangeColors(ledsAway, StatusLightOptions.Away, false);
                    StartSleepBeforeOff();
                    break;
                // Unlocking starts a new five-second Graph presence poll and stores it in
                // teamsTimer, then stops the lock countdown.
                case SessionSwitchReason.SessionUnlock:
                    log.Debug("User has returned.");
                    getUpdatedTeamsStatus();
                    StopSleepBeforeOff();
                    break;
            }
        }

        /// <summary>
        /// Runs on logoff or shutdown; it blanks the LED and then ends the message loop.
        /// </summary>
        private void OnSessionEnding(object s, SessionEndedEventArgs e)
        {
            log.Info("User is logging off or shutting down.");
            // manual is false, so every checkmark is cleared.
            ChangeColors(ledsOff, StatusLightOptions.Off, false);
            // Application.Exit raises ApplicationExit, which runs OnApplicationExit to release the
            // port.
            Application.Exit();
        }

        /*
         * GetSkypeClient
         * 
         * Skype client registers for changes in Lync Status
         * 
         */
        private void GetSkypeClient()
        {
            //  Register Status change event
            try
            {
                //Get the actual Skype client
                skypeClient = LyncClient.GetClient(false);
                // Subscribed before checking the state, so a client that is not yet signed in
                // still reports its later sign-in through this handler.
                skypeClient.StateChanged += SkypeClient_StateChanged;

                // Availability can only be read from a signed-in client; otherwise the light goes
                // to manual Off until the state handler sees a sign-in.
                if (skypeClient.State == ClientState.SignedIn)
                {
                    //Register Skype events
                    skypeClient.Self.Contact.ContactInformationChanged += ContactInformationChanged;
                    // Reads the current availability at once instead of waiting for the first
                    // change event.
                    SetPresenceFromSkype();
                }
                else
                {
                    //Skype not available.  Manual mode.
                    log.Error("Could not determine Skype status. Running in manual mode.");
                    // Off is checked as a manual selection so the user sees that monitoring is not
                    // active.
                    ChangeColors(ledsOff, StatusLightOptions.Off, true);
                    trayIcon.ShowBalloonTip(1000, "Error", "Could not determine Skype For Business status. Switching to manual mode. Try resetting the connection.", ToolTipIcon.Error);
                }
            }
            catch (ClientNotFoundException)
            {
                //Skype not available.  Stay in manual mode.
                log.Error("Skype client not installed or not started. Running in manual mode.");
                // No running client: the service is also switched to "None" in memory, so the next
                // Reset starts in manual mode instead of retrying Skype.
                ChangeColors(ledsOff, StatusLightOptions.Off, true);
                RubyPresenceLight.Properties.Settings.Default.status_service = "None";
                trayIcon.ShowBalloonTip(1000, "Error", "Skype For Business is not installed or not running. Switching to manual mode. " +
                                                        "Use the taskbar icon to manually change your LED color.", ToolTipIcon.Error);
            }
            catch (Exception e)
            {
                // Other exceptions keep status_service as it is, so Reset tries Skype again.
                log.Debug("Error getting Skype status : ", e);
                ChangeColors(ledsOff, StatusLightOptions.Off, true);
                trayIcon.ShowBalloonTip(1000, "Error", "Could not determine Skype for Business status. Switching to manual mode. " +
                                                        "Use the taskbar icon to manually change your LED color.", ToolTipIcon.Error);
            }
        }

        /*
         * SkypeClient_StateChanged
         * 
         * Sign in/out to Skype event handler
         * 
         */
        private void SkypeClient_StateChanged(object sender, ClientStateChangedEventArgs e)
        {
            // These events come from the Lync client; the handler only sets colours and attaches
            // handlers.
            log.Debug("SkypeClient State Changed : " + e.NewState.ToString());
            switch (e.NewState)
            {
                // ShuttingDown, SignedOut and SigningOut all blank the LED and check Off as a
                // manual choice.
                case ClientState.ShuttingDown:
                    ChangeColors(ledsOff, StatusLightOptions.Off, true);
                    break;
                case ClientState.SignedIn:
                    // Availability events are attached on each sign-in. The client is kept
                    // when signed out, so a later sign-in comes back here.
                    skypeClient.Self.Contact.ContactInformationChanged += ContactInformationChanged;
                    // Reads availability right after sign-in, since no ContactInformationChanged
                    // event may arrive until the status next changes.
                    SetPresenceFromSkype();
                    break;
                // The client reference is kept, so a later SignedIn state returns to automatic
                // updates through this same handler.
                case ClientState.SignedOut:
                    trayIcon.ShowBalloonTip(1000, "", "You have signed out of Skype For Business. Switching to manual mode. " +
                                                        "Use the taskbar icon to manually change your LED color.", ToolTipIcon.Info);
                    log.Info("User has signed out of Skype. Switching to manual mode.");
                    ChangeColors(ledsOff, StatusLightOptions.Off, true);
                    break;
                case ClientState.SigningIn:
                    // During sign-in ledsDefault is shown; manual is false, so no menu item is
                    // checked.
                    ChangeColors(ledsDefault, StatusLightOptions.Away, false);
                    break;
                case ClientState.SigningOut:
                    ChangeColors(ledsOff, StatusLightOptions.Off, true);
                    break;
            }
        }

        /*
         * ContactInformationChanged
         * 
         * ContactInformation change event
         * 
         */
        private void ContactInformationChanged(object sender, ContactInformationChangedEventArgs e)
        {
            // Raised for many kinds of contact information, such as notes or location.
            log.Debug("Contact Informtaion Changed");
            // Only changes that include Availability lead to an LED update.
            if (e.ChangedContactInformation.Contains(ContactInformationType.Availability))
            {
                SetPresenceFromSkype();
            }
        }

        /*
         * SetPresenceFromSkype
         * 
         * Set status based on Skype.
         * 
         */
        private void SetPresenceFromSkype()
        {
            // Shared by the sign-in path and the change event.
            try
            {
                // Guards against events that arrive after the client has left the signed-in state.
                if (skypeClient.State == ClientState.SignedIn)
                {
                    // Any running countdown is stopped first; only the idle, away and
                    // do-not-disturb cases below start a new one, so each such change restarts the
                    // countdown from zero.
                    StopSleepBeforeOff();
                    // GetContactInformation returns an object, which is cast to the availability
                    // enum.
                    ContactAvailability availability = (ContactAvailability)skypeClient.Self.Contact.GetContactInformation(ContactInformationType.Availability);
                    log.Debug("Availability : " + availability.ToString());

                    switch (availability)
                    {
                        case ContactAvailability.Free:
                            // Free is the only active state with no countdown besides Busy and
                            // Offline.
                            ChangeColors(ledsAvailable, StatusLightOptions.Available, false);
                            break;
                        // FreeIdle gets the Away colour and checkmark, and starts the countdown
                        // like Away.
                        case ContactAvailability.FreeIdle:
                            ChangeColors(ledsAway, StatusLightOptions.Away, false);
                            StartSleepBeforeOff();
                            break;
                        case ContactAvailability.Away:
                            ChangeColors(ledsAway, StatusLightOptions.Away, false);
                            StartSleepBeforeOff();
                            break;
                        case ContactAvailability.TemporarilyAway:
                            // TemporarilyAway maps to Be Right Back.
                            ChangeColors(ledsBeRightBack, StatusLightOptions.BeRightBack, false);
                            StartSleepBeforeOff();
                            break;
                        case ContactAvailability.Busy:
                            ChangeColors(ledsBusy, StatusLightOptions.Busy, false);
                            break;
                        case ContactAvailability.BusyIdle:
                            // BusyIdle keeps the Busy colour but also starts the countdown.
                            ChangeColors(ledsBusy, StatusLightOptions.Busy, false);
                            StartSleepBeforeOff();
                            break;
                        case ContactAvailability.DoNotDisturb:
                            ChangeColors(ledsDoNotDisturb, StatusLightOptions.DoNotDisturb, false);
                            StartSleepBeforeOff();
                            break;
                        case ContactAvailability.Offline:
                            // Offline blanks the LED without a checkmark.
                            ChangeColors(ledsOff, StatusLightOptions.Off, false);
                            break;
                        default:
                            // Any other availability value shows ledsDefault with Away status.
                            ChangeColors(ledsDefault, StatusLightOptions.Away, false);
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                // Exceptions are logged and swallowed here because this runs inside event
                // handlers.
                log.Error("Exception : ", e);
            }
        }

        /*
         *  MonitorTeamsLog
         * 
         *  Microsoft Teams does not have documented API for presence status.
         *  The only way is to check the log file - %APPDATA%\Teams\logs.txt
         *  Look for the current status though can be in say in a meeting and the status doesn't update
         *  
         */
        private void MonitorTeamsLog()
        {
            // Reads Teams status from the client's log file under APPDATA instead of from Graph.
            string appdata = Environment.GetEnvironmentVariable("APPDATA");
            // Built by string concatenation; if APPDATA is unset the path begins with a backslash.
            string teams_log_file = appdata + "\\Microsoft\\Teams\\logs.txt";

            // Check for Teams status first
            GetTeamsLastStatus(teams_log_file);

            // The log file should be created as soon as teams is started.
            // Teams does not insert a notification when you first switch to manual mode (offline)
            // So it is necessary to Poll the trigger check

            // Start monitoring it
            teamsTimer = new System.Timers.Timer();
            // Polls every five seconds because the log alone does not signal every change.
            teamsTimer.Interval = 5 * 1000;        // 5 seconds
            // ReadTeamsLog scans only the last megabyte of the file on each tick.
            teamsTimer.Elapsed += new System.Timers.ElapsedEventHandler(ReadTeamsLog);
            // AutoReset true makes the timer fire repeatedly until disabled.
            teamsTimer.AutoReset = true;
            // Setting Enabled starts the timer; the log has already been read once above, so the
            // light is set before the first tick.
            teamsTimer.Enabled = true;
        }

        /// <summary>
        /// Starts the Graph presence poll; each call creates a new timer and stores it in
        /// teamsTimer.
        /// </summary>
        private void getUpdatedTeamsStatus()
        {
            // Poll for updated Teams status
            teamsTimer = new System.Timers.Timer();
            // Five-second interval between Graph presence requests.
            teamsTimer.Interval = 5 * 1000;        // 5 seconds
            // Elapsed is raised on a thread-pool thread, so GetPresenceFromTeams and the
            // ChangeColors calls it makes run off the UI thread.
            teamsTimer.Elapsed += new System.Timers.ElapsedEventHandler(GetPresenceFromTeams);
            teamsTimer.AutoReset = true;
            teamsTimer.Enabled = true;
        }

        /*
         *  GetTeamsLastStatus
         * 
         *  Go through the log file and read the last status change.
         * 
         *  Examples : 
         *  <date time> <some code> Setting the taskbar overlay icon - New activity
         *  <date time> <some code> Setting the taskbar overlay icon - Available
         * 
         */
        private void GetTeamsLastStatus(string teams_log_file)
        {
            // Stays empty if no matching line is found, and UpdateStatusFromTeams then logs it as
            // unknown and shows Away.
            string teams_status = "";
            // Lines containing this phrase carry the status text after the dash.
            List<String> statusToCheck = new List<String> { "Setting the taskbar overlay icon -" };
            // FileShare.ReadWrite lets the file be read while the Teams client still has it open
            // for writing; FileMode.Open throws if the file is missing.
            using (StreamReader sr = new StreamReader(new FileStream(teams_log_file, FileMode.Open,
                FileAccess.Read, FileShare.ReadWrite)))
            {
                // Get all the entries that show the setting the taskbar overlay icon
                // which is the most recent status setting
                string line = "";
                // Reads the whole file from the start; the last matching line wins because each
                // match overwrites teams_status.
                while (!sr.EndOfStream)
                {
                    line = sr.ReadLine();
                    if (line != null)
                    {
                        // FirstOrDefault returns null when the line contains none of the phrases,
                        // which skips the line.
                        String foundWords = statusToCheck.FirstOrDefault(stringToCheck => line.Contains(stringToCheck));
                        if (foundWords != null)
                        {
                            int index = line.IndexOf("Setting the taskbar overlay icon - ");
                            // For "… Setting the taskbar overlay icon - Available" this yields
                            // "Available"; Trim removes trailing spaces or carriage returns.
                            string status = line.Substring(index).Replace("Setting the taskbar overlay icon - ", "").Trim();
                            // "New activity" marks a notification badge rather than presence, so
                            // it never replaces the last real status here.
                            if (status != "New activity")
                            {
                                teams_status = status;
                            }
                        }
                    }
                }
            }
            log.Debug("Last status : " + teams_status);
            // previousStatus decides whether this value changes the LED.
            UpdateStatusFromTeams(teams_status);
        }

        /*
         *  ReadTeamsLog
         *  
         *  Teams Event Timer Handler
         *  
         */
        private void ReadTeamsLog(Object sender, System.Timers.ElapsedEventArgs e)
        {
            // New Status
            string teams_status = "";

            // Reads the log again on every tick and hands the newest status to
            // UpdateStatusFromTeams.
            string appdata = Environment.GetEnvironmentVariable("APPDATA");
            string teams_log_file = appdata + "\\Microsoft\\Teams\\logs.txt";
            List<String> statusToCheck = new List<String> { "Setting the taskbar overlay icon -" };
            FileInfo logFile = new FileInfo(teams_log_file);
            // Reads at most the last 1 MiB; a 3,000,000-byte log starts at 3,000,000 − 1,048,576 =
            // 1,951,424.
            long readingPosition = logFile.Length - (1024 * 1024); // Bytes
            if (readingPosition < 0)
            {
                // A log smaller than 1 MiB is read from the beginning.
                readingPosition = 0;
            }

            // Always get the most recent status.
            FileStream file = new FileStream(teams_log_file, FileMode.Open,
                FileAccess.Read, FileShare.ReadWrite);
            // Seeking by bytes can land mid-line; the partial first line matters only if it
            // happens to contain the phrase.
            file.Seek(readingPosition, SeekOrigin.Begin);
            // Disposing the reader also closes the FileStream opened above.
            using (StreamReader sr = new StreamReader(file))
            {
                // Look for the last taskbar overlay entry
                string line = "";
                // As in GetTeamsLastStatus, the last matching line wins, but "New activity" is not
                // filtered here.
                while (!sr.EndOfStream)
                {
                    line = sr.ReadLine();
                    if (line != null)
                    {
                        String foundWords = statusToCheck.FirstOrDefault(stringToCheck => line.Contains(stringToCheck));
                        if (foundWords != null)
                        {
                            int index = line.IndexOf("Setting the taskbar overlay icon - ");
                            teams_status = line.Substring(index);
                            // The "New activity" text passes through to UpdateStatusFromTeams,
                            // which leaves the LED as it is but records it as previousStatus; a
                            // later "Available" then differs and is applied again.
                            teams_status = teams_status.Replace("Setting the taskbar overlay icon - ", "").Trim();
                        }
                    }
                }
            }
            // An empty status, when no line in the window matches, is handled as unknown.
            UpdateStatusFromTeams(teams_status);
        }

        /*
         *  UpdateStatusFromTeams
         *  
         *  Update status checking for changes.
         *  
         *  There is a weird behavior that the taskbar overlay also indicates
         *  a status that is shown on the screen.  This is different from the real
         *  status which can be seen in Teams.
         *  
         *  "Presenting"    Sharing a screen 
         *  "Focusing"      Do not disturb?
         *  "In a meeting"  Busy?
         *  "In a call"     Busy
         *  
         */
        private void UpdateStatusFromTeams(string teams_status)
        {
            // Only a status different from the last one changes the LED, so the five-second poll
            // does not rewrite the same colour each time.
            if (!previousStatus.Equals(teams_status))
            {
                log.Debug("New Teams Status : " + teams_status);
                // Strings must match the log text exactly, including case.
                switch (teams_status)
                {
                    case "Available":
                        ChangeColors(ledsAvailable, StatusLightOptions.Available, false);
                        break;
                    // Every call, meeting or screen-sharing state shares the Busy colour.
                    case "Busy":
                    case "On the phone":
                    case "Presenting":
                    case "Focusing":
                    case "In a meeting":
                    case "In a call":
                        ChangeColors(ledsBusy, StatusLightOptions.Busy, false);
                        break;
                    case "Away":
                    // "Be right back" is shown with the Away colour, not ledsBeRightBack.
                    case "Be right back":
                        ChangeColors(ledsAway, StatusLightOptions.Away, false);
                        break;
                    case "Do not disturb":
                        ChangeColors(ledsDoNotDisturb, StatusLightOptions.DoNotDisturb, false);
                        break;
                    case "Offline":
                        ChangeColors(ledsOff, StatusLightOptions.Off, false);
                        break;
                    // Leaves the LED unchanged, though the value is still stored as previousStatus
                    // below.
                    case "New activity":
                        break;
                    default:
                        // The status is logged between bars so leading or trailing spaces are
                        // visible.
                        log.Info("Unknown Teams Status : " + "|" + teams_status + "|");
                        ChangeColors(ledsAway, StatusLightOptions.Away, false);
                        break;
                }
                // Recorded after the switch so the next call compares against what was just
                // handled.
                previousStatus = teams_status;
            }
        }

        /*
         * TeamsLogin
         * 
         * Microsoft Teams authentication
         */
        public async void TeamsLogin()
        {
            // async void: nothing can await this method, so every failure has to be caught inside
            // it.
            try
            {
                // Interactive browser sign-in on the public cloud authority, with localhost as the
                // redirect target for the sign-in response.
                var interactiveCredentialOptions = new Azure.Identity.InteractiveBrowserCredentialOptions
                {
                    TenantId = _tenant,
                    ClientId = _clientID,
                    AuthorityHost = Azure.Identity.AzureAuthorityHosts.AzurePublicCloud,
                    RedirectUri = new Uri("http://localhost")
                };
                var interactiveCredential = new Azure.Identity.InteractiveBrowserCredential(interactiveCredentialOptions);
                // _graphClient is assigned before the first await, so a caller that does not await
                // this method still sees it set when the call returns.
                _graphClient = new GraphServiceClient(interactiveCredential, graphScopes);

                // Get information about the status for MS Teams
                await _graphClient.Me.GetAsync();
                // Reached only when the first Graph request succeeds, which is what first makes
                // the credential fetch a token and open the browser sign-in.
                getUpdatedTeamsStatus();
            }
            catch (Exception e)
            {
                // A failed or cancelled sign-in switches to manual mode in memory and blanks the
                // LED.
                log.Error("Could not log into Teams. ", e);
                trayIcon.ShowBalloonTip(1000, "Microsoft Teams Setup", "Could not login to Microsoft Teams. Switching to manual mode. Try signing in again.", ToolTipIcon.Warning);
                RubyPresenceLight.Properties.Settings.Default.status_service = "None";
                ChangeColors(ledsOff, StatusLightOptions.Off, true);
            }
        }

        /*
         * GetPresenceFromTeams
         * 
         * Call Graph service to get service
         * 
         * availability options RESTful here
         * https://learn.microsoft.com/en-us/graph/api/presence-get?view=graph-rest-1.0
         * 
         * Not sure how accurate this is other than can get to Present or
         * in a call vs. free
         */
        public async void GetPresenceFromTeams(Object sender, System.Timers.ElapsedEventArgs ee)
        {
            // Runs on a thread-pool thread every five seconds; errors are logged and the next tick
            // tries again.
            try
            {
                // TeamsLogin is not awaited; it sets _graphClient before its own first await, so
                // the request below has a client to use.
                if (_graphClient == null)
                {
                    TeamsLogin();
                }
                // Requests the signed-in user's presence; Availability is a string such as
                // "Available" or "BusyIdle".
                var presence = await _graphClient.Me.Presence.GetAsync();
                log.Debug("Graph Presence : " + presence.Availability);

                switch (presence.Availability)
                {
                    // Idle variants share the colour of their active state, and no countdown is
                    // started on this path.
                    case "Available":
                    case "AvailableIdle":
                        ChangeColors(ledsAvailable, StatusLightOptions.Available, false);
                        break;
                    case "Away":
                        ChangeColors(ledsAway, StatusLightOptions.Away, false);
                        break;
                    // Unlike the log reader, Graph distinguishes BeRightBack and gets
                    // ledsBeRightBack.
                    case "BeRightBack":
                        ChangeColors(ledsBeRightBack, StatusLightOptions.BeRightBack, false);
                        break;
                    case "Busy":
                    case "BusyIdle":
                        ChangeColors(ledsBusy, StatusLightOptions.Busy, false);
                        break;
                    case "DoNotDisturb":
                        ChangeColors(ledsDoNotDisturb, StatusLightOptions.DoNotDisturb, false);
                        break;
                    case "Offline":
                        ChangeColors(ledsOff, StatusLightOptions.Off, false);
                        break;
                    // Any other availability string shows ledsDefault with Away status.
                    default:
                        ChangeColors(ledsDefault, StatusLightOptions.Away, false);
                        break;
                }
            }
            catch (Exception e)
            {
                log.Error("Error get Teams status : ", e);
            }
        }

        /*
         *  DisposeClients
         *  
         *  Dispose client connectors
         * 
         */
        private void DisposeClients()
        {
            // Stops automatic updates; used before every manual choice and before a new presence
            // source starts.
            log.Debug("Disposing Clients.");
            // Only the references are dropped; the Skype client's own lifetime is left to the Lync
            // library.
            skypeClient = null;
            _graphClient = null;
            if (teamsTimer != null)
            {
                // Disabling stops further ticks; a System.Timers.Timer tick already queued on the
                // thread pool can still run once.
                teamsTimer.Enabled = false;
            }
            teamsTimer = null;
            // Cleared so the next Teams status is always applied, even if unchanged.
            previousStatus = "";
        }

        /*
         *  CheckTrayIcon
         *  
         *  Put a checkmark on the selected item
         *  with manual selection
         *  
         */
        private void CheckTrayIcon(StatusLightOptions lightStatus, bool manual)
        {
            // Clear checkmarks
            for (int i = 0; i < trayIconContextMenu.Items.Count; i++)
            {
                // Separators cannot be cast to ToolStripMenuItem, so they are skipped; Reset,
                // Settings and Exit are cleared along with the status items.
                if (trayIconContextMenu.Items[i].GetType() != typeof(ToolStripSeparator))
                {
                    ((ToolStripMenuItem)trayIconContextMenu.Items[i]).Checked = false;
                }
            }

            // Manually selected
            if (manual)
            {
                // Only manual selections get a checkmark; statuses set by a presence source leave
                // the menu unchecked.
                switch (lightStatus)
                {
                    case StatusLightOptions.Available:
                        ((ToolStripMenuItem)trayIconContextMenu.Items[(int)MenuItemOptions.Available]).Checked = true;
                        break;
                    case StatusLightOptions.Busy:
                        ((ToolStripMenuItem)trayIconContextMenu.Items[(int)MenuItemOptions.Busy]).Checked = true;
                        break;
                    case StatusLightOptions.Away:
                        ((ToolStripMenuItem)trayIconContextMenu.Items[(int)MenuItemOptions.Away]).Checked = true;
                        break;
                    case StatusLightOptions.BeRightBack:
                        ((ToolStripMenuItem)trayIconContextMenu.Items[(int)MenuItemOptions.BeRightBack]).Checked = true;
                        break;
                    case StatusLightOptions.DoNotDisturb:
                        ((ToolStripMenuItem)trayIconContextMenu.Items[(int)MenuItemOptions.DoNotDisturb]).Checked = true;
                        break;
                    default:
                        ((ToolStripMenuItem)trayIconContextMenu.Items[(int)MenuItemOptions.Off]).Checked = true;
                        break;
                }
            }
        }

        /// <summary>
        /// Each status item drops the presence clients first, so the chosen colour stays until
        /// Reset, resume or closing Settings restarts monitoring.
        /// </summary>
        private void AvailableMenuItem_Click(object sender, EventArgs e)
        {
            // Without this, the next poll or Skype event would overwrite the manual colour.
            DisposeClients();
            ChangeColors(ledsAvailable, StatusLightOptions.Available, true);
        }

        private void BusyMenuItem_Click(object sender, EventArgs e)
        {
            DisposeClients();
            ChangeColors(ledsBusy, StatusLightOptions.Busy, true);
        }

        private void AwayMenuItem_Click(object sender, EventArgs e)
        {
            DisposeClients();
            ChangeColors(ledsAway, StatusLightOptions.Away, true);
        }

        private void BeRightBackMenuItem_Click(object sender, EventArgs e)
        {
            DisposeClients();
            ChangeColors(ledsBeRightBack, StatusLightOptions.BeRightBack, true);
        }

        private void DoNotDisturbMenuItem_Click(object sender, EventArgs e)
        {
            DisposeClients();
            ChangeColors(ledsDoNotDisturb, StatusLightOptions.DoNotDisturb, true);
        }

        private void OffMenuItem_Click(object sender, EventArgs e)
        {
            DisposeClients();
            // Manual Off blanks the LED and checks Off.
            ChangeColors(ledsOff, StatusLightOptions.Off, true);
        }
        /// <summary>
        /// Reset keeps status_service as it is and rebuilds everything from the saved settings.
        /// </summary>
        private void ResetMenuItem_Click(object sender, EventArgs e)
        {
            // Blank first, with manual false so all checkmarks clear, before the port is closed
            // and reopened.
            ChangeColors(ledsOff, StatusLightOptions.Off, false);
            InitializeSerialPort();
            InitializeUserColors();
            InitializePresenceClient();
        }

        /*
         * SettingsMenuItem_Click
         * 
         * Settings Dialog
         * 
         */
        private void SettingsMenuItem_Click(object sender, EventArgs e)
        {
            // Take the light offline so that the connection is free for serial changes
            if (teamsTimer != null)
            {
                // Polling is paused so no tick writes to the light while the port is released.
                teamsTimer.Enabled = false;
            }
            SettingsForm newform = new SettingsForm();
            // Subscribed before ShowDialog, which blocks until the form closes, so the rebuild
            // runs as soon as the dialog is gone.
            newform.FormClosed += new FormClosedEventHandler(SettingsFormClosed);
            // Blanks the light and releases the serial port so the settings dialog can use the
            // port for its own changes.
            statusLight.SetLEDs(ledsOff);
            statusLight.Dispose();
            // Modal: the menu and this thread wait here until the user closes Settings.
            newform.ShowDialog();
        }

        /*
         * ExitMenuItem_Click
         * 
         * Exit event handler
         * 
         */
        private void ExitMenuItem_Click(object sender, EventArgs e)
        {
            // Blanks the LED before Exit; OnApplicationExit then releases the port.
            ChangeColors(ledsOff, StatusLightOptions.Off, false);
            Application.Exit();
        }

        /*
         * ChangeColors
         * 
         * Change the color of the status light LEDs
         * 
         */
        private void ChangeColors(byte[] rgbColor, StatusLightOptions lightStatus, bool manual)
        {
            // The countdown, presence and UI threads all come here, one at a time.
            lock (statusLight)
            {
                // The colour write and the menu update share one lock, so two threads cannot pair
                // one thread's colour with another's checkmark.
                statusLight.SetLEDs(rgbColor);
                CheckTrayIcon(lightStatus, manual);
            }
        }

        /*
         * SettingsFormClose
         * 
         * Restablish connection to timer if login is required
         * 
         */
        private void SettingsFormClosed(object sender, EventArgs e)
        {
            // Reopens the port with possibly new settings, then reloads colours and restarts the
            // chosen presence source in the same order as Reset.
            InitializeSerialPort();
            InitializeUserColors();
            InitializePresenceClient();
            // Any countdown flagged active is stopped; the interval is then reloaded from
            // settings.
            StopSleepBeforeOff();

            //Away timer
            awayTimerInterval = RubyPresenceLight.Properties.Settings.Default.sleep_before_off * 1000 * 60;
        }

        /*
         * OnApplicationExit
         * 
         * Stop LED application, disconnect client instances
         * 
         */
        private void OnApplicationExit(object sender, EventArgs e)
        {
            // Turn off LED status

            log.Info("Ruby Presence Light closing.");
            // Blank log lines separate runs in the log file.
            log.Info("");
            log.Info("");
            // Hiding the icon removes it from the tray at once.
            trayIcon.Visible = false;
            // Stops polling before the port is released so no tick writes afterwards.
            DisposeClients();
            // Flags any countdown thread to stop at its next one-second check.
            StopSleepBeforeOff();
            // Release COM port
            if (statusLight.Port.IsOpen)
            {
                // Only an open port is blanked and released.
                statusLight.SetLEDs(ledsOff);
                statusLight.Dispose();
            }
        }

        /*
         * StartSleepBeforeOff
         * 
         * In Away mode start a countdown to Off mode
         * 
         */
        private void StartSleepBeforeOff()
        {
            // Starts the countdown that turns an away or idle light off after awayTimerInterval.
            log.Debug("Starting Sleep Timer.");
            // Each call starts a fresh thread. A countdown runs only while it is awayThread, so an
            // earlier one ends at its next check, and one StopSleepBeforeOff call ends any of them.
            awayThread = new Thread(() => { TimerElapsed(); });
            // Set after the thread object exists and before it starts, so the new thread sees true
            // on its first check.
            awayActive = true;
            // The countdown runs on its own thread so the one-second sleeps block neither the UI
            // nor the presence handlers.
            awayThread.Start();
        }

        private void TimerElapsed()
        {
            // Elapsed time counted in whole seconds of sleep, not wall-clock time.
            int countDown = 0;
            // Ends when StopSleepBeforeOff clears awayActive or when a newer StartSleepBeforeOff
            // has replaced awayThread.
            while (awayActive && awayThread == Thread.CurrentThread)
            {
                // An interval of 300000 (5 minutes) takes 300 passes; an interval of 0 turns the
                // light off on the first pass.
                if (countDown < awayTimerInterval)
                {
                    Thread.Sleep(1000);
                    countDown += 1000;
                }
                else
                {
                    log.Debug("Timer has expired.");
                    // Cleared before the write so the loop ends right after the LED is blanked.
                    awayActive = false;
                    // manual is false, so the menu shows no checkmark after the timeout.
                    ChangeColors(ledsOff, StatusLightOptions.Off, false);
                }
            }
        }

        /*
         * StopSleepBeforeOff
         * 
         * Turn off Timer
         * 
         */
        private void StopSleepBeforeOff()
        {
            log.Debug("Stopping timer becase of status change.");
            // Does not wait for the thread; the countdown notices within about one second and
            // exits without changing the LED.
            awayActive = false;
        }

        /*
         *  CheckForNewVersion
         *  
         *  Query the website for the current version
         *  
         */
        private void CheckForNewVersion()
        {
            // Cleared first so a failed check never leaves an earlier "update" result.
            updateAvailable = false;
            log.Info("Checking for newer version");
            try
            {
                XmlDocument doc = new XmlDocument();

                // XmlDocument.Load with a URL fetches the document over the network synchronously.
                doc.Load("https://presencelight.example/ruby.xml");

                int websiteMajor;
                // A node that parses badly leaves the number at 0; a missing node gives a null
                // InnerText access, caught below as a failed check.
                int.TryParse(doc.SelectSingleNode("//CurrentVersion/major").InnerText, out websiteMajor);
                int websiteMinor;
                int.TryParse(doc.SelectSingleNode("//CurrentVersion/minor").InnerText, out websiteMinor);
                int websiteBuild;
                int.TryParse(doc.SelectSingleNode("//CurrentVersion/build").InnerText, out websiteBuild);

                log.Info("Website Version : " + websiteMajor.ToString() + "." + websiteMinor.ToString() + "." + websiteBuild.ToString());

                // Compares against the file version of the running assembly.
                FileVersionInfo ver_info = FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetExecutingAssembly().Location);
                int major = ver_info.FileMajorPart;
                int minor = ver_info.FileMinorPart;
                int build = ver_info.FileBuildPart;

                log.Info("Current Version : " + major.ToString() + "." + minor.ToString() + "." + build.ToString());
                // Versions match?
                if (major < websiteMajor)
                {
                    // Compared field by field: local 1.4.9 against 1.5.0 on the website sets the
                    // flag at the minor step; local 2.0.0 against 1.9.9 matches no branch.
                    updateAvailable = true;
                }
                else if (major == websiteMajor &&
                         minor < websiteMinor)
                {
                    updateAvailable = true;
                }
                else if (major == websiteMajor &&
                    minor == websiteMinor &&
                    build < websiteBuild)
                {
                    // Build is compared only when major and minor are equal, so 1.5.3 against
                    // 1.5.4 is an update but 1.6.0 against 1.5.9 is not.
                    updateAvailable = true;
                }

                // The balloon is shown only for a newer version; clicking it goes to
                // TrayIcon_BalloonTipClicked.
                if (updateAvailable)
                {
                    // Show notification that an update is available.
                    trayIcon.ShowBalloonTip(1000, "Update", "There is a new version of the Ruby Presence Light Settings. " +
                                                            "It can be downloaded from https://presencelight.example", ToolTipIcon.Info);
                }
            }
            catch (Exception e)
            {
                // Network, XML and version-read failures all end here with a warning, leaving
                // updateAvailable false.
                trayIcon.ShowBalloonTip(1000, "Error", "There was a problem checking for a new version. ", ToolTipIcon.Warning);
                log.Error("Exception : ", e);
            }
        }
    }
}
