/*
 * Shows the stored light settings in the dialog's controls, lets the user change them, and writes
 * them back only when Save is pressed. The constructor copies each setting into a control, and the
 * five colour buttons keep their colour in BackColor while the dialog is open. SaveButton_Click
 * reads the controls back into Properties.Settings.Default, saves and closes. Cancel closes
 * without writing, so any edits made in the dialog are dropped.
 */
using System;
using System.Drawing;
using System.IO.Ports;
using System.Windows.Forms;

namespace RubyPresenceLight
{
    /*
     * SettingsForm
     * 
     * Light, presence service, brightness, away minutes and colours.
     * A black colour means the built-in one.
     */
    public partial class SettingsForm : Form
    {
        public SettingsForm()
        {
            InitializeComponent();

            Properties.Settings settings = Properties.Settings.Default;
            // The port box is not a drop-down list, so a stored port that is not present now still
            // shows as typed text.
            portComboBox.Items.AddRange(SerialPort.GetPortNames());
            portComboBox.Text = settings.serial_port;
            // SelectedItem only takes effect for one of the three service names the designer adds
            // to the list.
            serviceComboBox.SelectedItem = settings.status_service;
            // The stored value must lie within the control's range, which is 0 to 100 by default
            // here; the sleep box allows values up to 1440.
            brightnessNumericUpDown.Value = settings.brightness;
            sleepNumericUpDown.Value = settings.sleep_before_off;
            // Each colour is rebuilt from three stored channel values, and each value must be 0 to
            // 255; alpha is always full.
            availableButton.BackColor = Color.FromArgb(settings.avail_r, settings.avail_g, settings.avail_b);
            busyButton.BackColor = Color.FromArgb(settings.busy_r, settings.busy_g, settings.busy_b);
            awayButton.BackColor = Color.FromArgb(settings.away_r, settings.away_g, settings.away_b);
            beRightBackButton.BackColor = Color.FromArgb(settings.brb_r, settings.brb_g, settings.brb_b);
            doNotDisturbButton.BackColor = Color.FromArgb(settings.dnd_r, settings.dnd_g, settings.dnd_b);
        }

        private void ColorButton_Click(object sender, EventArgs e)
        {
            // All five colour buttons share this handler, so the sender tells which colour is
            // being edited.
            Button button = (Button)sender;
            // Seeding the picker with the button's colour means a cancelled pick leaves that
            // colour as it was. Until Save, the button is the only place the choice is kept.
            colorDialog.Color = button.BackColor;
            if (colorDialog.ShowDialog(this) == DialogResult.OK)
            {
                button.BackColor = colorDialog.Color;
            }
        }

        private void SaveButton_Click(object sender, EventArgs e)
        {
            Properties.Settings settings = Properties.Settings.Default;
            settings.serial_port = portComboBox.Text;
            settings.status_service = serviceComboBox.Text;
            settings.brightness = (int)brightnessNumericUpDown.Value;
            settings.sleep_before_off = (int)sleepNumericUpDown.Value;
            // Only R, G and B are stored, so the alpha channel is dropped.
            settings.avail_r = availableButton.BackColor.R;
            settings.avail_g = availableButton.BackColor.G;
            settings.avail_b = availableButton.BackColor.B;
            settings.busy_r = busyButton.BackColor.R;
            settings.busy_g = busyButton.BackColor.G;
            settings.busy_b = busyButton.BackColor.B;
            settings.away_r = awayButton.BackColor.R;
            settings.away_g = awayButton.BackColor.G;
            settings.away_b = awayButton.BackColor.B;
            settings.brb_r = beRightBackButton.BackColor.R;
            settings.brb_g = beRightBackButton.BackColor.G;
            settings.brb_b = beRightBackButton.BackColor.B;
            settings.dnd_r = doNotDisturbButton.BackColor.R;
            settings.dnd_g = doNotDisturbButton.BackColor.G;
            settings.dnd_b = doNotDisturbButton.BackColor.B;
            settings.Save();
            Close();
        }

        private void CancelButton_Click(object sender, EventArgs e)
        {
            Close();
        }
    }
}
