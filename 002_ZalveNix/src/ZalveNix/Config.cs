/*
 * Holds the application's settings and owns the local SQLite database beside the executable. load
 * first makes sure base.db3 exists with the autos table and its indexes. It then lets
 * checkDBStruct add newer columns, and only after that reads key=value lines from settings.cfg
 * into the public fields. save writes the fields back under the same keys. carInfo and uploadInfo
 * open their connections through getConnection, which hands back an open connection or null and
 * leaves closing it to the caller.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Data.SQLite;

namespace ZalveNix
{
    public class Config
    {
        /// <summary>
        /// Returns the connection already open, and the caller must close it. On any failure it
        /// shows a message box, logs the exception and returns null, so every caller checks for
        /// null before use.
        /// </summary>
        public static SQLiteConnection getConnection(string db_full_path)
        {
            try
            {
                SQLiteConnection sqlite_conn;
                sqlite_conn = new SQLiteConnection();

                sqlite_conn.ConnectionString = @"Data Source = " + db_full_path;

                sqlite_conn.Open();

                return sqlite_conn;
            }
            catch (Exception e)
            {
                MessageBox.Show("Ошибка открытия файла БД!");
                MainForm.wrtiteToLogFile(String.Format("[{0}] Ошибка открытия файла БД! {1}", DateTime.Now.ToString("HH:mm:ss"), e.ToString()));
            }
            return null;
        }
        public static SQLiteConnection getConnection()
        {
            return getConnection(baseName);
        }

        /// <summary>
        /// Creates base.db3 and its schema only when the file is absent, then always runs
        /// checkDBStruct so that older files gain newer columns.
        /// </summary>
        void checkBaseFile()
        {
            bool needCreate = false;
            if (!File.Exists(baseName))
            {
                SQLiteConnection.CreateFile(baseName);
                needCreate = true;
            }
            if (needCreate)
            {
                SQLiteConnection conn = getConnection();
                if (conn == null) return;
                try
                {
                    using (SQLiteCommand cmd = new SQLiteCommand(conn))
                    {
                        // Every column except selftest_res is NOT NULL, which is why the writers
                        // substitute empty strings for missing values.
                        cmd.CommandText = "CREATE TABLE autos (imei TEXT NOT NULL, vin TEXT NOT NULL, iccid TEXT NOT NULL, car_type TEXT NOT NULL,car_body TEXT NOT NULL,car_mark TEXT NOT NULL,car_model TEXT NOT NULL,car_color TEXT NOT NULL,car_energy TEXT NOT NULL, create_time DATETIME NOT NULL, last_update DATETIME NOT NULL, was_upload INTEGER NOT NULL,was_upload_time DATETIME NOT NULL,selftest_res TEXT NULL);";
                        cmd.CommandType = System.Data.CommandType.Text;
                        cmd.ExecuteNonQuery();
                        cmd.CommandText = "CREATE INDEX imei_idx on autos(imei);";
                        cmd.CommandType = System.Data.CommandType.Text;
                        cmd.ExecuteNonQuery();
                        cmd.CommandText = "CREATE INDEX upload_time_idx on autos(was_upload,last_update);";
                        cmd.CommandType = System.Data.CommandType.Text;
                        cmd.ExecuteNonQuery();
                        // Unique on vin: inserting a row whose VIN another IMEI already holds
                        // fails, so uploadInfo.clearExistsVin deletes such rows first.
                        cmd.CommandText = "CREATE UNIQUE INDEX vin_idx on autos(vin);";
                        cmd.CommandType = System.Data.CommandType.Text;
                        cmd.ExecuteNonQuery();
                    }
                }
                catch (Exception e)
                {
                    MainForm.wrtiteToLogFile(String.Format("[{0}] Ошибка создания файла БД! {1}", DateTime.Now.ToString("HH:mm:ss"), e.ToString()));
                }

                // Reached after a logged schema error too, so the connection is closed either way
                // and checkDBStruct still runs.
                conn.Close();
            }
            checkDBStruct();
        }

        /// <summary>
        /// Adds selftest_res to files created before that column existed. On a file that already
        /// has it, SQLite rejects the ALTER with a "duplicate column name" error, which is the
        /// expected outcome and is not logged; any other error is logged.
        /// </summary>
        void checkDBStruct()
        {
            SQLiteConnection conn = getConnection();
            if (conn == null) return;
            try
            {
                using (SQLiteCommand cmd = new SQLiteCommand(conn))
                {
                    cmd.CommandText = "alter table autos add column selftest_res TEXT NULL";
                    cmd.CommandType = System.Data.CommandType.Text;
                    cmd.ExecuteNonQuery();
                }
            }
            catch(Exception e)
            {
                if(!e.ToString().Contains("duplicate column name"))
                MainForm.wrtiteToLogFile(String.Format("[{0}] Ошибка проверки файла БД! {1}", DateTime.Now.ToString("HH:mm:ss"), e.ToString()));
            }
            conn.Close();
        }

        static string fileName = Application.StartupPath + "\\settings.cfg";
        static string baseName = Application.StartupPath + "\\base.db3";

        public bool needKuzov = false;
        public int kuzov_length = 9;
        public string startVIN = "";
        public bool needColor = true;
        /// <summary>
        /// Not part of settings.cfg: load and save neither read nor write it.
        /// </summary>
        public string resultTestDirectory = Application.StartupPath + @"\Results\";
        public string testServerUrl = "https://iccid.vendor.example/api/Api.svc/";
        private String default_vin = "";
        public String localization = "ru-RU";
        public bool showSelfTestResultsAndDeviceInfo = false;
        public bool savePasswordForTerminals = true;

        public Config()
        {

        }

        /// <summary>
        /// Returns false only when settings.cfg does not exist, and the defaults then stay in
        /// place. A read or parse error is logged and still returns true, keeping fields set by
        /// earlier lines and leaving later lines unread.
        /// </summary>
        public bool load()
        {
            try
            {
                // Runs before the settings check, so the database is prepared even on a first
                // start without settings.cfg.
                checkBaseFile();
                if (!File.Exists(fileName)) return false;
                string[] lines = File.ReadAllLines(fileName);
                foreach(string line in lines)
                {
                    // Splitting on every '=' and dropping empty parts means a value that contains
                    // '=' gives three or more parts, and a key with an empty value gives one; both
                    // lines are skipped. Example: "start_vin=" yields one part and leaves startVIN
                    // unchanged.
                    string[] keyValue = line.Split(new string[] { "=" }, System.StringSplitOptions.RemoveEmptyEntries);
                    if (keyValue.Length != 2)
                    {
                        continue;
                    }
                    switch(keyValue[0])
                    {
                        case "car_body":
                            // Convert.ToBoolean accepts the True/False text that save writes,
                            // ignoring case. Anything else throws and ends the loop through the
                            // outer catch.
                            needKuzov = Convert.ToBoolean(keyValue[1]);
                            break;
                        case "car_body_length":
                            kuzov_length = Convert.ToInt32(keyValue[1]);
                            break;
                        case "start_vin":
                            startVIN = keyValue[1];
                            break;
                        case "locale":
                            localization = keyValue[1];
                            break;
                        // show_info and show_selftests set the same flag, so whichever comes later
                        // in the file wins; save writes only show_selftests.
                        case "show_info":
                            showSelfTestResultsAndDeviceInfo = Convert.ToBoolean(keyValue[1]);
                            break;
                        case "show_selftests":
                            showSelfTestResultsAndDeviceInfo = Convert.ToBoolean(keyValue[1]);
                            break;
                        case "need_color":
                            needColor = Convert.ToBoolean(keyValue[1]);
                            break;
                        case "save_pass":
                            savePasswordForTerminals = Convert.ToBoolean(keyValue[1]);
                            break;
                        case "server_url":
                            testServerUrl = keyValue[1];
                            break;
                    }
                }
                // When a file named test.cfg exists beside the executable, this fixed address
                // replaces the server URL after the loop and overrides any server_url line.
                if(File.Exists(Path.Combine(Application.StartupPath,"test.cfg"))) testServerUrl = "https://192.168.0.201:50080/api/Api.svc/";
            }
            catch (System.Exception ex)
            {
                MainForm.wrtiteToLogFile(String.Format("[{0}] Ошибка чтения файла настроек! {1}", DateTime.Now.ToString("HH:mm:ss"), ex.ToString()));
            }
            return true;
        }

        /// <summary>
        /// Rebuilds settings.cfg from the fields, one AppendAllText per line, using the keys load
        /// recognises. Any IO error returns false and may leave a partly written file.
        /// </summary>
        public bool save()
        {
            try
            {
                if (File.Exists(fileName))
                    File.Delete(fileName);
                // The delete is what makes the appends produce a fresh file instead of extending
                // the old one.
                File.AppendAllText(fileName, String.Format("car_body={0}\r\n", needKuzov));
                File.AppendAllText(fileName, String.Format("car_body_length={0}\r\n", kuzov_length));
                File.AppendAllText(fileName, String.Format("start_vin={0}\r\n", startVIN));
                File.AppendAllText(fileName, String.Format("locale={0}\r\n", localization));
                File.AppendAllText(fileName, String.Format("need_color={0}\r\n", needColor));
                File.AppendAllText(fileName, String.Format("show_selftests={0}\r\n", showSelfTestResultsAndDeviceInfo));
                File.AppendAllText(fileName, String.Format("save_pass={0}\r\n", this.savePasswordForTerminals));
                File.AppendAllText(fileName, String.Format("server_url={0}\r\n", testServerUrl));
                return true;
            }
            catch { return false; }
        }
    }
}
