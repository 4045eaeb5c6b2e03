/*
 * Fills the dialog from the shared MainForm.cfg when it is built and, on OK, copies every control
 * back into cfg before calling cfg.save. Cancel closes the dialog through the designer's
 * CancelButton and leaves cfg untouched.
 */
using System;
using System.Windows.Forms;

namespace ZalveNix
{
    /// <summary>
    /// Edits the settings that Config.save writes (the locale stays with the language button) and
    /// saves them to settings.cfg on OK.
    /// </summary>
    public partial class settingsForm : Form
    {
        MainForm main;

        public settingsForm(MainForm main)
        {
            this.main = main;
            InitializeComponent();

            needKuzovCheckBox.Checked = MainForm.cfg.needKuzov;
            // NumericUpDown throws when Value falls outside Minimum..Maximum (1..50), so the
            // stored length is clamped first: a saved 0 shows as 1 and a saved 80 shows as 50.
            kuzovLengthNumericUpDown.Value = Math.Max(kuzovLengthNumericUpDown.Minimum, Math.Min(kuzovLengthNumericUpDown.Maximum, MainForm.cfg.kuzov_length));
            startVinTextBox.Text = MainForm.cfg.startVIN;
            needColorCheckBox.Checked = MainForm.cfg.needColor;
            showSelfTestsCheckBox.Checked = MainForm.cfg.showSelfTestResultsAndDeviceInfo;
            savePassCheckBox.Checked = MainForm.cfg.savePasswordForTerminals;
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            MainForm.cfg.needKuzov = needKuzovCheckBox.Checked;
            MainForm.cfg.kuzov_length = (int)kuzovLengthNumericUpDown.Value;
            MainForm.cfg.startVIN = startVinTextBox.Text;
            MainForm.cfg.needColor = needColorCheckBox.Checked;
            MainForm.cfg.showSelfTestResultsAndDeviceInfo = showSelfTestsCheckBox.Checked;
            MainForm.cfg.savePasswordForTerminals = savePassCheckBox.Checked;
            // The cfg fields are already overwritten at this point, so when save fails they keep
            // the new values in memory. The form then stays open with DialogResult unset.
            if (!MainForm.cfg.save())
            {
                MessageBox.Show(main.getResourceText("Error"));
                return;
            }
            this.DialogResult = DialogResult.OK;
            this.Close();
        }
    }
}
