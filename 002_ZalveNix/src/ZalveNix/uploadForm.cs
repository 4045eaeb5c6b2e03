/*
 * runButton_Click drives the whole upload. It checks the range and credentials, reads the filtered
 * records from uploadInfo, and sends them to ICCIDHelper.LoadICCIDsFromServer. It then reads them
 * again after the server's ICCIDs are stored in the base, writes the files, and stamps the upload
 * time. The grid goes through showRecords, which runs its own DataTable query on the same filter,
 * so the grid and the record list are two separate reads. Records are marked uploaded only after
 * the files are written.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Windows.Forms;

namespace ZalveNix
{
    /// <summary>
    /// Upload of the stored records: the records of a date range (optionally only those not yet
    /// uploaded) are shown, their ICCIDs asked from the server, the records with ICCID saved to a
    /// file the user chooses (the IMEIs still without one to a second file) and marked uploaded.
    /// </summary>
    public partial class uploadForm : Form
    {
        MainForm main;
        /// <summary>
        /// A separate resource manager over the form's resx, used only for the localized
        /// "fileHeader" line that opens the CSV.
        /// </summary>
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(uploadForm));

        public uploadForm(MainForm main)
        {
            this.main = main;
            InitializeComponent();

            // Both pickers start at today, so the default range is the whole current day.
            fromDateTimePicker.Value = DateTime.Today;
            toDateTimePicker.Value = DateTime.Today;
            string login, pass;
            // The boxes are prefilled only when ICCIDHelper reports that stored credentials exist.
            if (ICCIDHelper.getLoginPass(out login, out pass))
            {
                loginTextBox.Text = login;
                passwordTextBox.Text = pass;
            }
        }

        /// <summary>
        /// Shows the records of the filter in the grid, vehicle and energy type as text. Returns
        /// false when the query failed.
        /// </summary>
        private bool showRecords(DateTime from, DateTime to, bool onlyNotUploaded)
        {
            // A null table means the query failed. The message is shown here, so callers need not
            // show another.
            DataTable dt = uploadInfo.getTableByFilter(from, to, onlyNotUploaded);
            if (dt == null)
            {
                MessageBox.Show(main.getResourceText("errorGetFilteredData"));
                return false;
            }
            // Rewrites the numeric car_type and car_energy codes as text in place. A value that
            // does not parse as an integer is left unchanged.
            foreach (DataRow row in dt.Rows)
            {
                int val;
                if (Int32.TryParse(row["car_type"].ToString(), out val))
                    row["car_type"] = main.getVehicleTypeString(val);
                if (Int32.TryParse(row["car_energy"].ToString(), out val))
                    row["car_energy"] = main.getTextVehiclePropusion115ByVal(val);
            }
            dataGridView.DataSource = dt;
            // These lookups require the query to return columns named create_time and last_update.
            dataGridView.Columns["create_time"].HeaderText = main.getResourceText("createDate");
            dataGridView.Columns["last_update"].HeaderText = main.getResourceText("lastUpdate");
            return true;
        }

        private void setStatus(string text)
        {
            statusLabel.Text = text;
            // Refresh repaints at once, because the click handler holds the UI thread during the
            // server call and the file writing.
            statusLabel.Refresh();
        }

        private void runButton_Click(object sender, EventArgs e)
        {
            // The days are picked in local time; the base keeps UTC times.
            DateTime from = fromDateTimePicker.Value.Date.ToUniversalTime();
            // The end is the last second of the chosen day. For example, picking 5 March in a
            // UTC+3 zone gives from = 4 March 21:00:00 UTC and to = 5 March 20:59:59 UTC.
            DateTime to = toDateTimePicker.Value.Date.AddDays(1).AddSeconds(-1).ToUniversalTime();
            bool onlyNotUploaded = notUploadedCheckBox.Checked;
            string login = loginTextBox.Text;
            string pass = passwordTextBox.Text;

            if (from > to)
            {
                MessageBox.Show(main.getResourceText("errorTimeRange"));
                return;
            }
            if (String.IsNullOrEmpty(login))
            {
                MessageBox.Show(main.getResourceText("loginEmpty"));
                return;
            }
            if (String.IsNullOrEmpty(pass))
            {
                MessageBox.Show(main.getResourceText("passwordEmpty"));
                return;
            }
            // The credentials are stored before any query, so they persist even when a later step
            // fails.
            ICCIDHelper.saveLoginPass(login, pass);

            setStatus("");
            List<uploadInfo> records = uploadInfo.getByFilter(from, to, onlyNotUploaded);
            // The || short-circuits, so showRecords is skipped when the list query failed. Only
            // that case needs a message here, since showRecords reports its own failure.
            if ((records == null) || !showRecords(from, to, onlyNotUploaded))
            {
                if (records == null)
                    MessageBox.Show(main.getResourceText("errorGetFilteredData"));
                return;
            }
            if (records.Count == 0)
            {
                setStatus(main.getResourceText("notFoundRecords"));
                MessageBox.Show(main.getResourceText("notFoundRecords"));
                return;
            }

            setStatus(String.Format(main.getResourceText("findedDataByFilter"), records.Count));
            bool notconnect;
            Cursor = Cursors.WaitCursor;
            // notconnect separates a connection failure, which gets a message, from other
            // failures, which only set the status text.
            bool ok = ICCIDHelper.LoadICCIDsFromServer(login, pass, ICCIDHelper.GetStringForUpload(records), out notconnect, main, true);
            Cursor = Cursors.Default;
            if (!ok)
            {
                setStatus(main.getResourceText("Error"));
                if (notconnect)
                    MessageBox.Show(main.getResourceText("errorServerConnect"));
                return;
            }
            setStatus(main.getResourceText("recievedICCID"));

            // The ICCIDs received are in the base now.
            records = uploadInfo.getByFilter(from, to, onlyNotUploaded);
            if ((records == null) || !showRecords(from, to, onlyNotUploaded))
                return;

            // Cancelling the file dialog leaves every record unmarked, so the same filter can be
            // run again.
            if (saveFileDialog.ShowDialog() != DialogResult.OK)
                return;
            string fileName = saveFileDialog.FileName;
            List<string> lines = new List<string>() { resources.GetString("fileHeader") };
            List<uploadInfo> uploaded = new List<uploadInfo>();
            List<string> withoutICCID = new List<string>();
            foreach (uploadInfo ui in records)
            {
                // As in uploadInfo.GetWithoutICCID, an ICCID shorter than 2 characters is none.
                if ((ui.iccid ?? "").Length < 2)
                {
                    withoutICCID.Add(ui.imei);
                    continue;
                }
                // Each CSV line holds these ten fields joined by ';' in this fixed order, with the
                // time formatted through carInfo.datetime_format.
                lines.Add(String.Join(";", new string[] { ui.time.ToString(carInfo.datetime_format), ui.imei, ui.vin, ui.iccid,
                    ui.car_type, ui.car_energy, ui.car_mark, ui.car_model, ui.car_color, ui.car_body }));
                uploaded.Add(ui);
            }
            string msg;
            try
            {
                File.WriteAllLines(fileName, lines.ToArray());
                msg = main.getResourceText("uploadToFileSuccessfull");
                if (withoutICCID.Count > 0)
                {
                    // The second file sits beside the CSV. For example, C:\out\data.csv gives
                    // C:\out\data_without_iccid.txt.
                    string errFile = Path.Combine(Path.GetDirectoryName(fileName), Path.GetFileNameWithoutExtension(fileName) + "_without_iccid.txt");
                    File.WriteAllLines(errFile, withoutICCID.ToArray());
                    // The format gets an empty string as {0}, the count of IMEIs without an ICCID
                    // as {1} and that file's path as {2}.
                    msg += String.Format(main.getResourceText("uploadToFileError"), "", withoutICCID.Count, errFile);
                }
            }
            catch (Exception ex)
            {
                MainForm.wrtiteToLogFile("Ошибка выгрузки в файл: " + ex.ToString());
                MessageBox.Show(main.getResourceText("Error") + ": " + ex.Message);
                return;
            }

            // A null connection skips the marking, but the grid reload and the success message
            // below still run.
            SQLiteConnection conn = Config.getConnection();
            if (conn != null)
            {
                // One UTC timestamp is shared by all records of this upload.
                DateTime now = DateTime.UtcNow;
                foreach (uploadInfo ui in uploaded)
                    ui.updateUploadTime(conn, now);
                conn.Close();
            }
            // The grid is reloaded so it reflects the new upload times.
            showRecords(from, to, onlyNotUploaded);
            setStatus(main.getResourceText("uploadToFileSuccessfull"));
            MessageBox.Show(msg);
        }
    }
}
