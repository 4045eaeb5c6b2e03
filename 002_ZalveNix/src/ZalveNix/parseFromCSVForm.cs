using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace ZalveNix
{
    /// <summary>
    /// Stores the records of a CSV file as MainForm.saveCSV writes it ("date;IMEI;VIN;vehicle
    /// type;energy type" under a header row) in base.db3, brand and model taken from the VIN.
    /// Lines whose VIN is not 17 allowed characters are refused; the result shows how many lines
    /// were stored and which were refused and why.
    /// </summary>
    public partial class parseFromCSVForm : Form
    {
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(parseFromCSVForm));

        public parseFromCSVForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Returns null when the VIN is valid, otherwise why it is not.
        /// </summary>
        private string checkVIN(string vin)
        {
            if (vin.Length != 17)
                return resources.GetString("badVinLength");
            foreach (char ch in vin)
                if (!MainForm.allowed_vin_chars.Contains(ch))
                    return String.Format(resources.GetString("badVinChar"), ch);
            return null;
        }

        private void chooseButton_Click(object sender, EventArgs e)
        {
            if (openFileDialog.ShowDialog() != DialogResult.OK)
                return;

            string[] lines;
            try
            {
                lines = File.ReadAllLines(openFileDialog.FileName);
            }
            catch (Exception ex)
            {
                resultTextBox.Text = String.Format(resources.GetString("readError"), ex.Message);
                return;
            }

            int stored = 0;
            List<string> refused = new List<string>();
            for (int i = 0; i < lines.Length; i++)
            {
                if (lines[i].Trim().Length == 0)
                    continue;
                string[] fields = lines[i].Split(';');
                // The header row that saveCSV writes first.
                if ((i == 0) && (fields.Length > 1) && (fields[1] == "IMEI"))
                    continue;

                string reason = null;
                if (fields.Length < 5)
                    reason = resources.GetString("badFormat");
                else
                    reason = checkVIN(fields[2].Trim());
                if (reason == null)
                {
                    carInfo ci = new carInfo();
                    ci.imei = fields[1].Trim();
                    ci.vin = fields[2].Trim();
                    ci.car_type = fields[3].Trim();
                    ci.car_energy = fields[4].Trim();
                    ci.car_mark = MainForm.getMarkaByVIN(ci.vin);
                    ci.car_model = MainForm.getModelByVIN(ci.vin);
                    ci.car_body = "";
                    ci.car_color = "";
                    if (ci.saveUpdateInfo())
                        stored++;
                    else
                        reason = resources.GetString("dbError");
                }
                if (reason != null)
                    refused.Add(String.Format(resources.GetString("lineRefused"), i + 1, reason));
            }

            List<string> result = new List<string>();
            result.Add(String.Format(resources.GetString("storedLines"), stored));
            result.Add(String.Format(resources.GetString("refusedLines"), refused.Count));
            result.AddRange(refused);
            resultTextBox.Text = String.Join("\r\n", result.ToArray());
        }
    }
}
