/*
 * Finds a USB-attached terminal, reads and writes a few of its vehicle parameters, and shows its
 * live state and self-test results. Searching, presence checks, reply timeouts and state polling
 * run on System.Threading timers. Every reply or log line from the device is marshalled onto the
 * form's thread before it touches controls or currentState. Reads and writes are chained one
 * parameter at a time: each reply handler stores the next command in currentState.lastCommand,
 * sends it and arms a 1.5 s timeout that resends it. A finished write is saved to the local
 * database and, when startup arguments enable them, to an integration report and an ICCID file.
 */
using System;
using System.IO.Ports;
using System.Threading;
using System.IO;
using System.Collections.Generic;
using System.Reflection;
using System.Globalization;
using System.Resources;
using System.Drawing;
using System.Windows.Forms;


namespace ZalveNix
{
    public partial class MainForm : System.Windows.Forms.Form
    {
        #region vars

        /// <summary>
        /// Password progress for the write sequence, kept per connection inside deviceState. pwd
        /// holds the last password tried. pwdWasRequested marks that one was already written, so a
        /// second FAIL reply asks the operator again instead of reusing it.
        /// </summary>
        private class PasswordInfo
        {
            public bool isNeedPwd = false;
            public bool pwdWasRequested = false;
            public string pwd = string.Empty;
        }

        /// <summary>
        /// Per-connection state, recreated in configureDevice. lastCommand is what the timeout
        /// handler resends, null while no command waits for its reply.
        /// </summary>
        private class deviceState
        {
            /// <summary>
            /// IMEI from the last IMEI reply; it is the key for looking up and saving the
            /// terminal's stored password, and saveXML writes it.
            /// </summary>
            public string imei;
            public int vehicleType;
            public int vehiclePropulsionType;
            /// <summary>
            /// Set by zenrerexWriteParamResult when the matching write is confirmed; saveXML
            /// reports each of these flags as Passed or Failed.
            /// </summary>
            public bool VinWrited = false;
            public bool vehicleTypeWrited = false;
            public bool vehiclePropulsionTypeWrited = false;
            public command lastCommand = null;
            public bool readVINFromZenrerexNow = false;
            /// <summary>
            /// True only until the first IMEI reply of a connection. That reply ends the automatic
            /// read there; reads started later with the read button go on to VIN, vehicle type and
            /// propulsion type.
            /// </summary>
            public bool isAutoReadParam = true;

            /// <summary>
            /// Only NotRequested lets parsePacket start a self-test on its own, so the automatic
            /// request happens at most once per connection; the manual button can still ask again.
            /// </summary>
            public SelfTestStatus selfTest = SelfTestStatus.NotRequested;
            /// <summary>
            /// Holds the raw self-test line at first, then the colon-joined list of failed checks
            /// or ALL_OK; saveTestResult stores it for the IMEI.
            /// </summary>
            public string lastSelfTestResult = "";
            public string cbuild = "";

            public PasswordInfo passwordState = new PasswordInfo();
        }
        /// <summary>
        /// One pending device request, kept in currentState.lastCommand so the timeout handler can
        /// resend it. isWrite selects SetButtonClick with cmdVal and valType; otherwise
        /// GetButtonClick is sent with cmdId only.
        /// </summary>
        private class command
        {
            public int cmdId;
            public string cmdVal;
            public bool isWrite = false;
            public string valType = "s";
            /// <summary>
            /// Counts resends; resendLastCommand gives up on a write after the fifth resend but
            /// resends a read without limit.
            /// </summary>
            public int tryCount = 0;

            public command()
            {

            }
            public command(bool is_write, int cmd, string val, string vl_type)
            {
                isWrite = is_write;
                cmdId = cmd;
                cmdVal = val;
                valType = vl_type;
            }
        }

        /// <summary>
        /// Parameter ids sent to the device with GetButtonClick or SetButtonClick. Replies carry
        /// the same id back, and UserDataReadParamResult and zenrerexWriteParamResult switch on it
        /// to pick the next step.
        /// </summary>
        public enum commandIDs
        {
            IMEI = 184,
            VIN = 113,
            VEHICLE_TYPE = 114,
            VEHICLE_PROPULSION_STORAGE_TYPE = 115,
            ECALL_TEST_NUMBER = 127,
            POST_TEST_REGISTRATION_TIME = 140,
            READ_STATE = 267,
            AUTH_E = 288
        }
        
        /// <summary>
        /// Static, so other forms reach the same settings; loaded once in the constructor, before
        /// the UI culture is chosen.
        /// </summary>
        public static Config cfg = new Config();

        /// <summary>
        /// One-shot timer that looks for the device every second until one connects;
        /// findZenrerexEGTimer_Tick re-arms it or stops it.
        /// </summary>
        System.Threading.Timer FindEG_Timer;
        System.Threading.TimerCallback FindEG_TimerDelegate;

        /// <summary>
        /// One-shot presence check, re-armed every 500 ms while a device with the same name is
        /// still found.
        /// </summary>
        System.Threading.Timer CheckEG_Timer;
        System.Threading.TimerCallback CheckEG_TimerDelegate;

        /// <summary>
        /// Reply timeout for currentState.lastCommand: armed for 1500 ms after each send and
        /// disarmed when the reply arrives. configureDevice creates a new one for each connection.
        /// </summary>
        System.Threading.Timer TimeoutCommand_Timer;
        System.Threading.TimerCallback TimeoutCommand_TimerDelegate;

        System.Threading.Timer ecall_Timer;
        System.Threading.TimerCallback ecall_TimerDelegate;

        /// <summary>
        /// State poll that fires 5 s after it is armed. It is re-armed from the reply handling
        /// rather than on a fixed period, so a new poll follows the previous answer.
        /// </summary>
        System.Threading.Timer getState_Timer;
        System.Threading.TimerCallback getState_TimerDelegate;

        
        /// <summary>
        /// The connected device, or null while searching. Most handlers test it for null because
        /// timers and replies can still run after a disconnect.
        /// </summary>
        EGFirmwareLoader.usbZenrerexDevice zenrerexEG = null;

        /// <summary>
        /// Replaced on each connection by configureDevice, so write flags, password state and
        /// self-test status do not carry over to the next device.
        /// </summary>
        deviceState currentState = null;
        /// <summary>
        /// Characters a VIN may contain. The letters I, O and Q are left out, and both checkVIN and
        /// the VIN key filter use this list.
        /// </summary>
        static public List<char> allowed_vin_chars = new List<char> { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F', 'G', 'H', 'J', 'K', 'L'/* 'I'*/, 'M', 'N', 'P'/*'O'*/, 'R'/*'Q'*/, 'S', 'T', 'U', 'V', 'W', 'X', 'Y', 'Z' };
        /// <summary>
        /// Body-number characters: the ten digits and all 26 upper-case letters.
        /// </summary>
        List<char> allowed_kuzov_chars = new List<char> { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F', 'G', 'H', 'I', 'J', 'K', 'L', 'M', 'N', 'O', 'P', 'Q', 'R', 'S', 'T', 'U', 'V', 'W', 'X', 'Y', 'Z' };

        /// <summary>
        /// Value written in place of one specific test number read from the device; see the
        /// ECALL_TEST_NUMBER case of UserDataReadParamResult.
        /// </summary>
        string needEcall_number = "+79418100029";

        /// <summary>
        /// Vehicle-class captions whose positions are the values sent to the device. SelectedIndex
        /// is written as the vehicle type, and a type read back is used as an index, so this list
        /// and vehicleTypesEng must keep the same order and count.
        /// </summary>
        List<string> vehicleTypesRus = new List<string>() { 
                        "Пассажирский (Class M1)", //0
                        "Автобус (Class M2)", //1
                        "Автобус (Class M3)", //2
                        "Легкая грузовая машина (Class N1)", //3
                        "Тяжелая грузовая машина (Class N2)", //4
                        "Тяжелая грузовая машина (Class N3)", //5
                        "Мотоцикл (Class L1e)", //6
                        "Мотоцикл (Class L2e)", //7
                        "Мотоцикл (Class L3e)", //8
                        "Мотоцикл (Class L4e)", //9
                        "Мотоцикл (Class L5e)", //10
                        "Мотоцикл (Class L6e)", //11
                        "Мотоцикл (Class L7e)" //12
                    };
        List<string> vehicleTypesEng = new List<string>() { 
                        "Class M1", //0
                        "Class M2", //1
                        "Class M3", //2
                        "Class N1", //3
                        "Class N2", //4
                        "Class N3", //5
                        "Class L1e", //6
                        "Class L2e", //7
                        "Class L3e", //8
                        "Class L4e", //9
                        "Class L5e", //10
                        "Class L6e", //11
                        "Class L7e" //12
                    };
        /// <summary>
        /// First field of each colors.txt line, in file order, so getColor can map a combo index
        /// back to it whatever language the combo shows.
        /// </summary>
        List<string> colorsRus = new List<string>();

        /// <summary>
        /// Lines of brands.txt and models.txt; each list fills its combo box when it has any lines.
        /// </summary>
        List<string> brands = new List<string>();
        List<string> models = new List<string>();

        /// <summary>
        /// Fallback resource lookup, created in MainForm_Load; getResourceText needs both it and
        /// Localize set before its first real lookup.
        /// </summary>
        System.Resources.ResourceManager LocRM = null;
        LocalizationHelper Localize;

        #endregion

        /// <summary>
        /// Settings are loaded and the thread's UI culture is set before InitializeComponent, so
        /// ApplyResources picks the localized texts; an unknown culture name falls back to ru-RU.
        /// Startup arguments are read last because checkStartupParams hides and disables controls
        /// that must already exist.
        /// </summary>
        public MainForm(string[] prms)
        {
            cfg.load();

            try
            {
                System.Threading.Thread.CurrentThread.CurrentUICulture = new CultureInfo(cfg.localization);
            }
            catch
            {
                System.Threading.Thread.CurrentThread.CurrentUICulture = new CultureInfo("ru-RU");
            }

            InitializeComponent();
            checkStartupParams(prms);
        }

        /// <summary>
        /// Non-null only when a startup argument names a params file or a working folder. It is set
        /// back to null if its initialization fails, which turns off every later integration step.
        /// </summary>
        SolmeTor.Integration integrationBraritiaTools = null;

        /// <summary>
        /// Decoder for state packets: Razbor fills tp, which parsePacket then reads.
        /// </summary>
        FM_Scrutiny.FM_Scrutiny Parser = new FM_Scrutiny.FM_Scrutiny();
        FM_Scrutiny.Terminal_Paket tp = null;

        #region Форма

        delegate void SetVehiclePropusionDeleg(int value);
        delegate void clearInfoFromFormsDeleg();

        #endregion

        #region logic

        /// <summary>
        /// Set by the syriro startup argument; SaveICCIDToSYRIROFile does nothing unless it is
        /// true.
        /// </summary>
        bool IsSYRIRO = false;

        /// <summary>
        /// Task "SetStatusLabelText"
        /// </summary>
        /// <param name="text"></param>
        /// <param name="labelColor"></param>
        private void SetStatusLabelText(string text, Color labelColor)
        {
            // Calls from timer or device threads re-enter through Invoke on the form's thread.
            // Exceptions, such as those from a form that is already closing, are swallowed so a
            // status update does not break its caller.
            try
            {
                if (InvokeRequired)
                {
                    MethodInvoker action = delegate
                    {
                        SetStatusLabelText(text, labelColor);
                    };

                    this.Invoke(action);
                    return;
                }
                statusLabel.Text = text;
                statusLabel.ForeColor = labelColor;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Task "setFocusOnVIN"
        /// </summary>
        private void setFocusOnVIN()
        {
            try
            {
                if (InvokeRequired)
                {
                    MethodInvoker action = delegate
                    {
                        setFocusOnVIN();
                    };
                    this.Invoke(action);
                    return;
                }
                
                // With no configured VIN prefix the whole text is selected, so typing replaces it.
                // With one, the caret goes to the end, so the operator types after the prefix.
                if (String.IsNullOrEmpty(cfg.startVIN))
                    VINtextBox.SelectAll();
                else
                {
                    VINtextBox.SelectionStart = VINtextBox.Text.Length;
                    VINtextBox.SelectionLength = 0;
                }
            }
            catch
            {
            }
            // The early return inside the try skips this on the calling thread; the invoked copy
            // of the call sets the focus on the form's thread.
            VINtextBox.Focus();
        }

        /// <summary>
        /// Проверка существования копии в системе
        /// </summary>
        /// <returns>true - запущена копия системы</returns>
        private bool itIsCopy()
        {
            // Counts processes with this process's name and the same executable path. The current
            // process is one of them, so a count above 1 means another copy runs. Reading
            // MainModule of another process can throw; such processes are skipped rather than
            // counted.
            bool v_result = false;
            try
            {
                int numberOfCopies = 0;
                System.Diagnostics.Process[] procs = System.Diagnostics.Process.GetProcesses();
                System.Diagnostics.Process current = System.Diagnostics.Process.GetCurrentProcess();

                foreach (System.Diagnostics.Process proc in procs)
                {
                    if (proc.ProcessName != current.ProcessName)
                    {
                        continue;
                    }
                    try
                    {
                        if (proc.MainModule.FileName == current.MainModule.FileName)
                            numberOfCopies++;
                    }
                    catch
                    {
                    }
                }
                if (numberOfCopies > 1)
                {
                    v_result = true;
                }
            }
            catch
            {
            }
            return v_result;
        }

        public static void wrtiteToLogFile(string msg)
        {
            try
            {
                // One file per day under Logs, named yyyy_MM_dd.log. Line breaks inside msg are
                // removed and one is appended, so each message takes a single line. If Logs is
                // missing, the append throws and the message is dropped.
                string path = String.Format("{0}\\Logs\\{1}.log", Application.StartupPath, DateTime.Now.ToString("yyyy_MM_dd"));
                System.IO.File.AppendAllText(path, msg.Replace("\r\n", "") + "\r\n", System.Text.Encoding.UTF8);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Добавление сообщения в лог
        /// </summary>
        /// <param name="msg"></param>
        public void addToLog(string msg)
        {
            // Always writes on the form's thread; other threads block in Invoke until the line is
            // written. Each line gets an HH:mm:ss prefix and goes both to the log box and to the
            // daily file.
            if (this.InvokeRequired)
            {
                EGFirmwareLoader.addToLogInDir del = new EGFirmwareLoader.addToLogInDir(addToLog);
                this.Invoke(del, new object[] { msg });
            }
            else
            {
                try
                {
                    msg = String.Format("[{0}] {1}\r\n", DateTime.Now.ToString("HH:mm:ss"), msg);
                    logRichTextBox.AppendText(msg);

                    wrtiteToLogFile(msg);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Each colors.txt line is split at ':'. The first part goes to colorsRus; the combo shows
        /// the second part when localization is exactly en and a second part exists, otherwise the
        /// first. For a line A:B the English UI shows B, but getColor still returns A. A missing
        /// file leaves the combo empty.
        /// </summary>
        private void loadColors()
        {
            try
            {
                if (!File.Exists(Application.StartupPath + "\\colors.txt"))
                    return;
                string[] colors = File.ReadAllLines(Application.StartupPath + "\\colors.txt");
                foreach (string color in colors)
                {
                    string[] clrs = color.Split(new string[]{":"}, StringSplitOptions.None);
                    string v = clrs[0];

                    colorsRus.Add(clrs[0]);
                    if (cfg.localization == "en")
                        if (clrs.Length > 1)
                            v = clrs[1];

                    colorsComboBox.Items.Add(v);
                }
            }
            catch
            { 
            }
        }
        /// <summary>
        /// Hides the brand combo when brands.txt is missing or has no lines; otherwise every line,
        /// blank ones included, becomes an item. loadModels below follows the same rules with
        /// models.txt.
        /// </summary>
        private void loadBrands()
        {
            try
            {
                if (!File.Exists(Application.StartupPath + "\\brands.txt")) 
                {
                    brandsComboBox.Visible = false;
                    return;
                }
                string[] allBrands = File.ReadAllLines(Application.StartupPath + "\\brands.txt");
                foreach (string brand in allBrands)
                {
                    brands.Add(brand);
                }
                if (brands.Count == 0)
                {
                    brandsComboBox.Visible = false;
                    return;
                }
                brandsComboBox.Items.AddRange(brands.ToArray());
            }
            catch
            {
            }
        }
        private void loadModels()
        {
            try
            {
                if (!File.Exists(Application.StartupPath + "\\models.txt")) 
                {
                    modelsComboBox.Visible = false;
                    return;
                }
                string[] allModels = File.ReadAllLines(Application.StartupPath + "\\models.txt");
                foreach (string model in allModels)
                {
                    models.Add(model);
                }
                if (models.Count == 0)
                {
                    modelsComboBox.Visible = false;
                    return;
                }
                modelsComboBox.Items.AddRange(models.ToArray());
            }
            catch
            {
            }
        }

        /// <summary>
        /// Sets the calling thread's UI culture first, since timer threads also call this and would
        /// otherwise look texts up in their default culture. Localize is tried first, and the
        /// resource manager only when Localize gives an empty text. Any exception, including
        /// Localize or LocRM still being null, returns the key itself.
        /// </summary>
        public string getResourceText(string param_name)
        {
            try
            {
                try
                {
                    System.Threading.Thread.CurrentThread.CurrentUICulture = new CultureInfo(cfg.localization);
                }
                catch
                {
                    System.Threading.Thread.CurrentThread.CurrentUICulture = new CultureInfo("ru-RU");
                }
                
                string locText = Localize.GetTranslate(param_name);
                if (!String.IsNullOrEmpty(locText))
                    return locText;

                return LocRM.GetString(param_name);
            }
            catch (Exception)
            {
            }
            return param_name;
        }

        /// <summary>
        /// Установка текста и картинки на кнопе для смены языка (указывается КУДА нажав перейдем)
        /// </summary>
        /// <param name="lang"></param>
        public void setButtonLanguage(string lang, bool needMessage)
        {
            // The button shows the current language. Both branches refill the vehicle-class combo,
            // which clears its selection; since both lists share one order, a later selection
            // gives the same index. With needMessage the app restarts so the new culture applies
            // to all resources.
            string langText = "";
            if (lang == "en")
            {
                langButton.Image = global::ZalveNix.Properties.Resources.united_kingdom_flag_2140; ;
                langText = "En";
                vehicleTypeComboBox.Items.Clear();
                vehicleTypeComboBox.Items.AddRange(vehicleTypesEng.ToArray());
            }
            else
            {
                langButton.Image = global::ZalveNix.Properties.Resources.russianfederation;
                langText = "Ru";
                vehicleTypeComboBox.Items.Clear();
                vehicleTypeComboBox.Items.AddRange(vehicleTypesRus.ToArray());
            }
            langButton.Text = langText;
            if (needMessage)
            {
                MessageBox.Show(getResourceText("restartApp"));
                Application.Restart();
            }
        }

        private void setDefaultLabelsInfo()
        {
            ignLabel.Text = "";
            satLabel.Text = "";
            pwrLabel.Text = "";
            butLabel.Text = "";
            timeLabel.Text = "";
        }

        public string GetCurrentVersion()
        {
            return this.ProductVersion.ToString().Split('.')[0] + "." + this.ProductVersion.ToString().Split('.')[1];
        }

        private string getCaptionWithVersion()
        {
            return this.Text + " v." + GetCurrentVersion();
        }

        /// <summary>
        /// Order matters here. LocRM and Localize must exist before the first getResourceText call,
        /// the copy check comes before any device work, and Logs is created before addToLog first
        /// writes to the file.
        /// </summary>
        private void MainForm_Load(object sender, EventArgs e)
        {
            try
            {
                this.Text = getCaptionWithVersion();
            }
            catch (Exception)
            {
            }
            LocRM = new System.Resources.ResourceManager("ZalveNix.MainForm", typeof(MainForm).Assembly);
            
            setButtonLanguage(cfg.localization, false);

            Localize = new LocalizationHelper(cfg.localization);
            
            if (itIsCopy())
            {
                MessageBox.Show(getResourceText("alreadyStarted"));
                this.Close();
                return;
            }
            if (!Directory.Exists(Application.StartupPath + "\\Logs"))
                Directory.CreateDirectory(Application.StartupPath + "\\Logs");
            // Resets every field and loads the configured VIN; zenrerexEG is still null here, so
            // the write button stays disabled.
            clearInfoFromForms();

            // Enlarges the window so the status and self-test areas show; the same setting also
            // gates state polling in startStateTimer.
            if (cfg.showSelfTestResultsAndDeviceInfo)
            {
                this.Width = 782;
                statusGroupBox.Height = 85;
                this.Height = 670;
            }

            if (!cfg.needKuzov) 
            {
                label4.Visible = false;
                kuzovTextBox.Visible = false;
            }

            loadColors();
            loadBrands();
            loadModels();
            // Starts the one-second device search and the short UI timer that later fills the VIN
            // from the integration file.
            startSearchZenrerexEg();
            
            addToLog("Запуск: " + this.Text);

            // Update check with the saved login of the ICCID server: the history of the newer versions.
            string login, pass;
            FTAutosVinLoaderHistory history;
            if (ICCIDHelper.getLoginPass(out login, out pass) && !ICCIDHelper.IsLastVersion(GetCurrentVersion(), login, pass, out history))
            {
                // Each record gives its version and priority on one line, its note in the UI
                // language below it, and a blank line after.
                string text = "";
                foreach (FTVersionRecord r in history.history)
                    text += String.Format("{0} ({1})\r\n{2}\r\n\r\n", r.version, r.GetPriorityText(this), cfg.localization == "en" ? r.textEng : r.textRus);
                MessageBox.Show(text.TrimEnd(), this.Text);
            }
        }

        /// <summary>
        /// Only the first argument is read. If it contains syriro, the settings, upload and
        /// language buttons are hidden, the vehicle fields are locked and IsSYRIRO is set, with no
        /// integration object. Otherwise the argument is a params file path, or with workingFolder:
        /// a folder: -workingFolder:"dir" loses its leading dash, its quotes and the prefix and
        /// becomes dir.
        /// </summary>
        private void checkStartupParams(string[] args)
        {
            try
            {
                if ((args == null) || (args.Length == 0))
                    return;

                string s = args[0];
                if (s.Contains("syriro"))
                {
                    // disable interface
                    button1.Visible = false;
                    uploadButton.Visible = false;
                    langButton.Visible = false;
                    vehicleTypeComboBox.Enabled = false;
                    kuzovTextBox.Enabled = false;
                    markaTextBox.Enabled = false;
                    modelsComboBox.Enabled = false;
                    brandsComboBox.Enabled = false;
                    modelTextBox.Enabled = false;
                    colorsComboBox.Enabled = false;
                    groupBox4.Enabled = false; // type of energy
                    IsSYRIRO = true;
                    return;
                }

                bool isParamsFile = true;
                
                if (s.Contains("workingFolder:"))
                {
                    if (s.StartsWith ("-"))
                        s = s.Substring(1);
                    s = s.Replace("\"", "").Replace("workingFolder:", "");
                    isParamsFile = false;
                }

                integrationBraritiaTools = new SolmeTor.Integration(s, isParamsFile, getCaptionWithVersion());
            }
            catch (Exception ex)
            {
                addToLog("checkStartupParams: " + ex.ToString());
            }
        }

        /// <summary>
        /// Called when the short startup timer fires and again after the first IMEI of a
        /// connection. A failed InitializeApplication is reported once to the status line, a dialog
        /// and the log. The integration object is then dropped, so later calls, saves and the
        /// report file are skipped.
        /// </summary>
        private void fillBraritiaVINFromXML()
        {
            try
            {
                if (integrationBraritiaTools == null)
                    return;

                string extMsg;
                if (!integrationBraritiaTools.InitializeApplication(out extMsg))
                {
                    SetStatusLabelText("Error on initialize BraritiaTools: " + extMsg, Color.LightCoral);
                    MessageBox.Show("Error on initialize BraritiaTools: " + extMsg);
                    addToLog("Error on initialize BraritiaTools: " + extMsg);
                    integrationBraritiaTools = null;
                    return;
                }
                
                setTextBoxText("vin", integrationBraritiaTools.Vin);
                addToLog("VIN from file: " + integrationBraritiaTools.Vin);
            }
            catch (Exception ex)
            {
                addToLog("fillBraritiaVINFromXML: " + ex.ToString());
                MessageBox.Show("Error on initialize BraritiaTools: "+ex.Message);
            }
        }
        /// <summary>
        /// Snapshot of the last write outcome and vehicle fields; it is sent in the report when the
        /// form closes.
        /// </summary>
        private lastStateProcess lastBraritiaState = new lastStateProcess();

        /// <summary>
        /// Records the error code together with the current form values. The vehicle type loses its
        /// Class prefix, so Class N1 is saved as N1. The propulsion text comes from
        /// getVehiclePropusionText, which names only single-bit values, so a mask of 3 is saved as
        /// Unknown.
        /// </summary>
        private void saveBraritiaLastState(string errorCode)
        {
            try
            {
                if (integrationBraritiaTools == null)
                    return;

                lastBraritiaState.errorCode = errorCode;
                lastBraritiaState.imeiCode = IMEItextBox.Text;
                lastBraritiaState.Model = modelTextBox.Text;
                lastBraritiaState.TypeOfEnergy = getVehiclePropusionText(Convert.ToInt32(GetValueVehiclePropusion115()));
                lastBraritiaState.VehicleBrand = markaTextBox.Text;
                lastBraritiaState.vehicleColor = colorsComboBox.Text;
                lastBraritiaState.VehicleType = vehicleTypeComboBox.Text.Replace("Class ", "");
            }
            catch (Exception ex)
            {
                addToLog("saveBraritiaLastState: " + ex.ToString());
            }
        }
        /// <summary>
        /// Passes success when the stored code is OK, and a separate flag when it is still
        /// ParametersNotWrited, the value configureDevice sets for each new device.
        /// </summary>
        private void writeBraritiaReportFile()
        {
            try
            {
                if (integrationBraritiaTools == null)
                    return;

                string extMsg;
                if (!integrationBraritiaTools.ExitApplication(lastBraritiaState.errorCode == ErrorCodes.OK,
                    lastBraritiaState.errorCode, lastBraritiaState.errorCode == ErrorCodes.ParametersNotWrited,
                    lastBraritiaState.imeiCode, lastBraritiaState.VehicleType, lastBraritiaState.VehicleBrand, lastBraritiaState.Model,
                    lastBraritiaState.vehicleColor, lastBraritiaState.TypeOfEnergy, out extMsg))
                {
                    addToLog("Error on write report file: " + extMsg);
                }
            }
            catch (Exception ex)
            {
                addToLog("writeBraritiaReportFile: " + ex.ToString());
            }
        }

        /// <summary>
        /// Each call creates a new one-shot search timer due in 1 s and starts startTimer again.
        /// </summary>
        private void startSearchZenrerexEg()
        {
            FindEG_TimerDelegate = new System.Threading.TimerCallback(findZenrerexEGTimer_Tick);
            FindEG_Timer = new System.Threading.Timer(FindEG_TimerDelegate, this, 1000, -1);
            startTimer.Start();
        }

        /// <summary>
        /// Does nothing unless showSelfTestResultsAndDeviceInfo is set, and getState_Timer stays
        /// null in that case. Otherwise the first state request follows 5 s after connecting.
        /// </summary>
        private void startStateTimer()
        {
            if (!cfg.showSelfTestResultsAndDeviceInfo)
                return;

            addToLog("Старт опроса текущего состояния");
            getState_TimerDelegate = new System.Threading.TimerCallback(RequestState);
            getState_Timer = new System.Threading.Timer(getState_TimerDelegate, this, 5000, -1);
        }

        /// <summary>
        /// One-shot, 1500 ms; each new send re-arms it and so restarts the wait.
        /// </summary>
        private void startCommandTimeoutTimer()
        {
            TimeoutCommand_Timer.Change(1500, -1);
        }
        /// <summary>
        /// Clearing lastCommand here is what lets RequestState start a poll. Every reply handler
        /// calls this before it decides the next step.
        /// </summary>
        private void cancelCommandTimeoutTimer()
        {
            TimeoutCommand_Timer.Change(-1, -1);
            currentState.lastCommand = null;
        }

        /// <summary>
        /// Runs on a pool thread when no reply came in time; a null lastCommand makes the resend do
        /// nothing.
        /// </summary>
        private void TimeoutCommandTimer_Tick(object stateInfo)
        {
            addToLog("Истек таймаут посылки команды. Повторная посылка");
            resendLastCommand(currentState.lastCommand);
        }

        /// <summary>
        /// The timeout is re-armed before sending, so a read is resent every 1.5 s until it is
        /// answered. A write goes out again on the first five timeouts; on the sixth, result 0 is
        /// reported. Since 0 never equals a command id, the VIN, type and propulsion branches of
        /// zenrerexWriteParamResult treat it as a failed write.
        /// </summary>
        private void resendLastCommand(command cmd)
        {
            if (cmd == null)
                return;
            if (zenrerexEG == null)
                return;
            cmd.tryCount++;
            startCommandTimeoutTimer();
            if (cmd.isWrite)
            {
                if (cmd.tryCount > 5) // 5 tryes for send write param command
                {
                    zenrerexWriteParamResult(cmd.cmdId, 0);
                }
                else zenrerexEG.SetButtonClick(cmd.cmdId, cmd.cmdVal, cmd.valType);
            }
            else
            {
                zenrerexEG.GetButtonClick(cmd.cmdId);
            }
        }

        /// <summary>
        /// TASK Поиск EG
        /// </summary>
        /// <param name="stateInfo"></param>
        private void findZenrerexEGTimer_Tick(object stateInfo)
        {
            // If a device is already held, the loop stops. configureDevice runs before connect, so
            // the event handlers and a fresh currentState exist before the first reply can arrive.
            // Any failure, including a false from connect, disconnects, clears zenrerexEG and
            // retries in 1 s.
            try
            {
                if (zenrerexEG != null)
                {
                    FindEG_Timer.Change(-1, -1);
                    return;
                }

                SetStatusLabelText(getResourceText("Searching"), Color.Black);
                zenrerexEG = EGFirmwareLoader.usbUtils.getZenrerexDevice();
                if (zenrerexEG == null)
                {
                    FindEG_Timer.Change(1000, -1);
                    return;
                }

                configureDevice();
                if (!zenrerexEG.connect())
                    throw new Exception(EGFirmwareLoader.usbUtils.lastError);

                addToLog("Найден ZENREREX-112EG");

                // After a successful connect, the IMEI read starts, presence checks begin every
                // 500 ms, and state polling starts if enabled.
                readParamsFromZenrerex();

                CheckEG_TimerDelegate = new System.Threading.TimerCallback(CheckEGTimer_Tick);
                CheckEG_Timer = new System.Threading.Timer(CheckEG_TimerDelegate, this, 500, -1);

                startStateTimer();
            }
            catch (Exception ex)
            {
                addToLog("Ошибка поиска ZENREREX-112EG: " + ex.ToString());
                // The device is dropped and the search goes on.
                if (zenrerexEG != null)
                    zenrerexEG.disconnect();
                zenrerexEG = null;
                FindEG_Timer.Change(1000, -1);
            }
        }

        /// <summary>
        /// Очистка данных на формах
        /// </summary>
        private void clearInfoFromForms()
        {
            // Returns the form to its no-device state: fields and self-test labels are reset,
            // colors made neutral, and the device disconnected and dropped. Setting control values
            // fires their change handlers; with zenrerexEG null these keep the write button
            // disabled. The configured startVIN is put back last, with the caret at its end.
            if (this.InvokeRequired)
            {
                this.Invoke(new clearInfoFromFormsDeleg(clearInfoFromForms));
                return;
            }

            IMEItextBox.Text = "";
            VINtextBox.Text = "";
            vehicleTypeComboBox.SelectedIndex = -1;
            cbVehiclePropusion1.Checked = false;
            cbVehiclePropusion2.Checked = false;
            cbVehiclePropusion4.Checked = false;
            cbVehiclePropusion8.Checked = false;
            cbVehiclePropusion16.Checked = false;
            cbVehiclePropusion32.Checked = false;
            writeParamsbutton.Enabled = false;
            //----
            kuzovTextBox.Text = "";
            markaTextBox.Text = "";
            modelTextBox.Text = "";
            colorsComboBox.SelectedIndex = -1;

            if (zenrerexEG != null)
                zenrerexEG.disconnect();
            zenrerexEG = null;

            setDefaultLabelsInfo();

            ClearAllSelfTestResults();

            SetBackColor(VINtextBox, 0);
            SetBackColor(vehicleTypeComboBox, 0);
            SetBackColor(kuzovTextBox, 0);
            SetBackColor(markaTextBox, 0);
            SetBackColor(modelTextBox, 0);
            SetBackColor(colorsComboBox, 0);
            // Code 3 gives label13 the plain control color rather than the window color used for
            // input fields.
            SetBackColor(label13, 3);

            try
            {
                if (cfg.startVIN.Length > 0)
                {
                    VINtextBox.Text = cfg.startVIN;
                    VINtextBox.SelectionStart = VINtextBox.Text.Length;
                    VINtextBox.SelectionLength = 0;
                }
                setFocusOnVIN();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Task "CheckEGTimer_Tick"
        /// </summary>
        /// <param name="stateInfo"></param>
        private void CheckEGTimer_Tick(object stateInfo)
        {
            // Looks up the attached device by name. The same name re-arms the check. A missing or
            // different device clears the form when one was held and starts a new search; that
            // search creates a new presence timer once a device connects.
            EGFirmwareLoader.usbZenrerexDevice zenrerex = EGFirmwareLoader.usbUtils.getZenrerexDevice();
            if (zenrerex != null)
            {
                if ((zenrerexEG != null) && (zenrerex.name == zenrerexEG.name))
                    CheckEG_Timer.Change(500, -1);
                else
                {
                    // New connection of ZENREREX-EG
                    if (zenrerexEG != null) // discovered another zenrerex-112eg
                    {
                        addToLog("Потеряно соединение с ZENREREX-112EG");
                        clearInfoFromForms();
                    }
                    startSearchZenrerexEg(); // find new ZENREREX-EG
                }
            }
            else
            {
                if (zenrerexEG != null)
                {
                    // Connection lost
                    addToLog("Потеряно соединение с ZENREREX-112EG");
                    clearInfoFromForms();
                }
                startSearchZenrerexEg(); // find new ZENREREX-EG
            }
        }

        /// <summary>
        /// Добавление событий для EG
        /// </summary>
        private void configureDevice()
        {
            // Wires the device callbacks to this form, starts a fresh deviceState and a disabled
            // timeout timer, and marks the report as parameters-not-written until a write
            // succeeds.
            zenrerexEG.toLog_event = addToLog;
            zenrerexEG.WriteParamResult_event = zenrerexWriteParamResult;
            zenrerexEG.DebugLineAdd_event = DebugLineAdd;
            zenrerexEG.UserDataReadParamResult_event = UserDataReadParamResult;

            currentState = new deviceState();

            TimeoutCommand_TimerDelegate = new System.Threading.TimerCallback(TimeoutCommandTimer_Tick);
            TimeoutCommand_Timer = new System.Threading.Timer(TimeoutCommand_TimerDelegate, this, -1, -1);

            lastBraritiaState.errorCode = ErrorCodes.ParametersNotWrited;
        }

        delegate void setTextBoxTextDelegate(string param, object val);

        /// <summary>
        /// Установка значений  в текстовые поля
        /// </summary>
        /// <param name="param"></param>
        /// <param name="val"></param>
        private void setTextBoxText(string param, object val)
        {
            // Keys are matched case-insensitively. vehicle expects a boxed int and sets the combo
            // index, which fires its change handler. Unknown keys do nothing.
            if (this.InvokeRequired)
            {
                this.Invoke(new setTextBoxTextDelegate(setTextBoxText), new object[] { param, val });
                return;
            }
            switch (param.ToLower())
            {
                case "imei":
                    IMEItextBox.Text = val.ToString();
                    break;
                case "vin":
                    VINtextBox.Text = val.ToString();
                    break;
                case "vehicle":
                    vehicleTypeComboBox.SelectedIndex = (int)val;
                    break;
                default:
                    break;
            }
        }
        
        /// <summary>
        /// Обработка события "результат чтения параметра user_data (au+gurn)"
        /// </summary>
        /// <param name="id"></param>
        /// <param name="str"></param>
        private void UserDataReadParamResult(int id, string str)
        {
            // The answers come on the USB reader's thread; they are handled on the form's, so that
            // a dialog they open runs the form's own message loop.
            if (this.InvokeRequired)
            {
                this.Invoke(new EGFirmwareLoader.UserDataReadParamResultDelegate(UserDataReadParamResult), new object[] { id, str });
                return;
            }
            try
            {
                // Each read reply cancels the pending timeout, shows its value and issues the next
                // read of the chain IMEI, VIN, vehicle type, propulsion type. The write sequence
                // enters this switch through AUTH_E.
                switch (id)
                {
                    case (int)commandIDs.IMEI:
                        cancelCommandTimeoutTimer();
                        addToLog("IMEI: " + str);
                        currentState.imei = str;
                        setTextBoxText("imei", str);

                        // The first IMEI of a connection stops the chain here. The form is marked
                        // ready, the integration VIN is loaded, and the build time is requested
                        // with cbuild, whose answer arrives through DebugLineAdd. Only a read
                        // started with the read button continues to VIN.
                        if (currentState.isAutoReadParam)
                        {
                            currentState.isAutoReadParam = false;
                            SetStatusLabelText(getResourceText("readyForWrite"), Color.Green);
                            fillBraritiaVINFromXML();
                            lastBraritiaState.imeiCode = currentState.imei;
                            if (zenrerexEG != null)
                                zenrerexEG.send_at_cmd("cbuild");
                            return;
                        }

                        SetStatusLabelText(getResourceText("requestVIN"), Color.Black);
                        currentState.lastCommand = new command(false, (int)commandIDs.VIN, "", "");
                        if (zenrerexEG != null)
                            zenrerexEG.GetButtonClick((int)commandIDs.VIN);

                        
                        startCommandTimeoutTimer();
                        break;
                    case (int)commandIDs.VIN:
                        cancelCommandTimeoutTimer();
                        // A VIN equal to the fixed default value is not shown and ends the chain,
                        // so the operator's VIN stays in place. Any other VIN replaces the text
                        // box, and the chain goes on to the vehicle type.
                        addToLog("VIN: " + str);

                        // check for VIN default for all terminals
                        if (str != "XTA21110000000001")
                        {
                            currentState.readVINFromZenrerexNow = true;
                            setTextBoxText("vin", str);
                            currentState.readVINFromZenrerexNow = false;
                        }
                        else
                        {
                            SetStatusLabelText(getResourceText("readyForWrite"), Color.Green);
                            addToLog("Чтение параметров закончено - наден Vin-код по умолчанию");
                            setFocusOnVIN();
                            return;
                        }

                        SetStatusLabelText(getResourceText("requestVehicleType"), Color.Black);
                        currentState.lastCommand = new command(false, (int)commandIDs.VEHICLE_TYPE, "", "");
                        if (zenrerexEG != null) zenrerexEG.GetButtonClick((int)commandIDs.VEHICLE_TYPE);

                        
                        startCommandTimeoutTimer();
                        break;
                    case (int)commandIDs.VEHICLE_TYPE:
                        cancelCommandTimeoutTimer();

                        
                        // The reply is the class index. A value outside 0 to 12 throws at the
                        // Items lookup; the catch below logs it, and the chain ends.
                        currentState.vehicleType = Convert.ToInt32(str);
                        addToLog("Тип ТС: " + str + " (" + vehicleTypeComboBox.Items[currentState.vehicleType].ToString() + ")");
                        setTextBoxText("vehicle", currentState.vehicleType);

                        SetStatusLabelText(getResourceText("requestEnergySource"), Color.Black);
                        currentState.lastCommand = new command(false, (int)commandIDs.VEHICLE_PROPULSION_STORAGE_TYPE, "", "");
                        if (zenrerexEG != null) zenrerexEG.GetButtonClick((int)commandIDs.VEHICLE_PROPULSION_STORAGE_TYPE);

                        
                        startCommandTimeoutTimer();
                        break;
                    case (int)commandIDs.VEHICLE_PROPULSION_STORAGE_TYPE:
                        cancelCommandTimeoutTimer();
                        
                        // The reply is a bit mask. SetVehiclePropusion115 ticks one box per set
                        // bit, and the log text is then built back from the ticked boxes.
                        currentState.vehiclePropulsionType = Convert.ToInt32(str);
                        SetVehiclePropusion115(currentState.vehiclePropulsionType);

                        string propulsionText = getTextVehiclePropusion115();

                        addToLog("Тип энергоносителя: " + str + " (" + propulsionText + ")");
                        SetStatusLabelText(getResourceText("readyForWrite"), Color.Green);
                        addToLog("Чтение параметров закончено");

                        setFocusOnVIN();

                        break;
                    case (int)commandIDs.ECALL_TEST_NUMBER:
                        // Reached from a write sequence that asked for this number. When it holds
                        // one fixed value, it is overwritten with needEcall_number and the write
                        // result finishes the sequence; any other value finishes it here.
                        addToLog("ECALL_TEST_NUMBER: " + str);

                        if (str == "+79418100025")
                        {
                            addToLog("Замена на +79418100029");
                            zenrerexEG.SetButtonClick((int)commandIDs.ECALL_TEST_NUMBER, needEcall_number, "s");
                        }
                        else
                        {
                            addToLog("Параметры записаны успешно");
                            SetStatusLabelText(getResourceText("writeSuccessfull"), Color.Green);

                            saveTestResult("vin stand");

                            setFocusOnVIN();
                        }
                        break;
                    case (int)commandIDs.POST_TEST_REGISTRATION_TIME:
                        // A reply of 10800 is overwritten with 120 as a w-typed value; any other
                        // value is reported as already matching. No timeout is armed for this
                        // read.
                        addToLog("POST_TEST_REGISTRATION_TIME: " + str);

                        if (str == "10800")
                        {
                            addToLog("Замена на 120");
                            zenrerexEG.SetButtonClick((int)commandIDs.POST_TEST_REGISTRATION_TIME, "120", "w");
                        }
                        else
                        {
                            addToLog("POST_TEST_REGISTRATION_TIME совпадает с требуемым");
                            SetStatusLabelText("POST_TEST_REGISTRATION_TIME совпадает с требуемым", Color.Green);
                        }
                        break;
                    case (int)commandIDs.READ_STATE:
                        cancelCommandTimeoutTimer();
                        addToLog("READ_STATE: " + str);
                        
                        // The state reply is a hex string, decoded into bytes and parsed into tp;
                        // parsePacket then shows it and re-arms the state poll.
                        byte[] packet = getBytesFromSource(str);
                        Parser.Razbor(packet, out tp);
                        
                        parsePacket(tp);
                        break;
                    case (int)commandIDs.AUTH_E:
                        cancelCommandTimeoutTimer();
                        addToLog("AUTH_E: " + str);
                        // FAIL means the device wants a password. The password is taken from the
                        // one already tried this connection, then from one stored for this IMEI,
                        // then from a dialog. If one password has already been written and FAIL
                        // comes again, the dialog opens in its retry form. Cancelling the dialog
                        // ends the write sequence with no timeout armed.
                        if (str.ToUpper() == "FAIL")
                        {
                            string pwd = currentState.passwordState.pwd;
                            if (string.IsNullOrEmpty(pwd))
                                pwd = CryptUtils.GetPasswordForTerminal(currentState.imei);
                            if (string.IsNullOrEmpty(pwd) || currentState.passwordState.pwdWasRequested)
                            {
                                PasswordForm pf = new PasswordForm(this, currentState.passwordState.pwdWasRequested);
                                if (pf.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                                    return;
                                pwd = pf.Password;
                            }
                            // The password is written. Its write result calls
                            // checkPasswordForWriteParameters, which reads AUTH_E again to see
                            // whether it was accepted.
                            currentState.passwordState.pwd = pwd;
                            addToLog("Запись пароля");
                            currentState.lastCommand = new command(true, (int)commandIDs.AUTH_E, pwd, "s");
                            zenrerexEG.SetButtonClick(currentState.lastCommand.cmdId, currentState.lastCommand.cmdVal, "s");

                            startCommandTimeoutTimer();
                            currentState.passwordState.pwdWasRequested = true;
                            return;
                        }
                        else if ((str.ToUpper() == "OK") || (str == "")) // empty responce  - not support AUTH_E command
                        {
                            // OK, or an empty reply from a device without this command, starts the
                            // real writes with the VIN. An accepted password may be stored for the
                            // IMEI first.
                            if (cfg.savePasswordForTerminals && !string.IsNullOrEmpty(currentState.passwordState.pwd))
                                CryptUtils.SavePasswordForTerminal(currentState.imei, currentState.passwordState.pwd);
                            
                            SetStatusLabelText(getResourceText("savingVIN"), Color.Black);
                            addToLog("Запись параметров");
                            currentState.lastCommand = new command(true, (int)commandIDs.VIN, VINtextBox.Text, "s");
                            zenrerexEG.SetButtonClick((int)commandIDs.VIN, VINtextBox.Text, "s");

                            
                            startCommandTimeoutTimer();
                            return;
                        }
                        else
                        {
                            addToLog("Unknown result for AUTH_E: " + str);
                        }
                        break;
                    default:
                        addToLog("Unknown UserDataReadParamResult: " + id + ":" + str);
                        break;
                }
            }
            catch (Exception ex)
            {
                // Any exception in a reply handler lands here, including a reply that is not a
                // number. The chain stops, since its next command was never sent.
                addToLog("Ошибка при чтении параметра: " + ex.ToString());
                // A state reply that could not be decoded never reached parsePacket, which re-arms
                // the poll.
                if (id == (int)commandIDs.READ_STATE)
                    getState_Timer.Change(5000, -1);
            }
        }

        /// <summary>
        /// Reads two hex digits per byte: 0A1F gives 0x0A, 0x1F. An odd trailing digit is ignored,
        /// and a pair that is not hex throws to the caller.
        /// </summary>
        private byte[] getBytesFromSource(string source)
        {
            byte[] result = new byte[source.Length / 2];
            for (int i = 0; i < result.Length; i++)
                result[i] = Convert.ToByte(source.Substring(i*2, 2), 16);
            return result;
        }

        delegate void parsePacketDeleg(FM_Scrutiny.Terminal_Paket pack);

        /// <summary>
        /// Runs on the form's thread. Shows the packet time in local time, satellites as tracked /
        /// visible, external and internal supply, and ignition from digital input 3. The finally
        /// block re-arms the 5 s state poll even for a null or bad packet, which keeps polling
        /// going.
        /// </summary>
        private void parsePacket(FM_Scrutiny.Terminal_Paket pack)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new parsePacketDeleg(parsePacket), new object[] { pack });
                return;
            }
            
            try
            {
                if (pack == null)
                    return;

                timeLabel.Text = pack.Time.ToLocalTime().ToString();
                
                if (tp.GPSData != null)
                {
                    double nSat = pack.GPSData.VisibleSatellites;
                    double rSat = pack.GPSData.TrackedSatellites;
                    satLabel.Text = string.Format("{0} / {1}", rSat, nSat);
                }
                else satLabel.Text = string.Format("{0} / {1}", "--", "--");

                // External supply at or below 6 V and internal supply at or below 2.7 V show in
                // coral; a value such as 12.4 shows in green as 12.4 followed by the localized
                // volt unit.
                double pwr = pack.TerminalInfo.ExtPower;
                setInfoText(pwrLabel, pwr, 6, getResourceText("V"));
                // int pwr
                double butPwr = pack.TerminalInfo.IntPower;
                setInfoText(butLabel, butPwr, 2.7, getResourceText("V"));
                double ign = tp.IOData.getDigitInputValue(3) ? 1 : 0;
                setInfoText(ignLabel, ign, 0, "");

                // With ignition on and no self-test requested yet on this connection, one is
                // requested; with ignition off, the manual start button is disabled.
                if ((ign > 0) && (zenrerexEG != null))
                {
                    if (currentState.selfTest == SelfTestStatus.NotRequested)
                    {
                        RequestSelfTest();
                    }
                }
                else
                    EnableDisableStartSelfTestButton(false);
            }
            catch(Exception ex)
            {
                
            }
            finally
            {
                getState_Timer.Change(5000, -1);
            }
        }

        /// <summary>
        /// Запрос параметров из EG
        /// </summary>
        private void readParamsFromZenrerex()
        {
            // Starts the read chain at IMEI, first dropping any pending command so its timeout
            // cannot resend it.
            if (zenrerexEG == null)
                addToLog("Чтение параметров невозможно. Нет подключенного ZENREREX-112EG");
            else
            {
                addToLog("Чтение параметров");
                cancelCommandTimeoutTimer();
                currentState.lastCommand = new command(false, (int)commandIDs.IMEI, "", "");
                zenrerexEG.GetButtonClick((int)commandIDs.IMEI);
                startCommandTimeoutTimer();
                SetStatusLabelText(getResourceText("requestIMEI"), Color.Black);
            }
        }

        /// <summary>
        /// Обработка события "результат записи параметра"
        /// </summary>
        /// <param name="id"></param>
        /// <param name="result"></param>
        private void zenrerexWriteParamResult(int id, int result)
        {
            // Handled on the form's thread, as UserDataReadParamResult.
            if (this.InvokeRequired)
            {
                this.Invoke(new EGFirmwareLoader.ZenrerexWriteParamResult(zenrerexWriteParamResult), new object[] { id, result });
                return;
            }
            // A write is confirmed when result equals the id that was written: a VIN write (113)
            // succeeds only on result 113. A confirmed write sends the next one: VIN, then the
            // vehicle type as the combo index, then the propulsion mask, both as w values. A
            // failure stops the chain, shows the error and records its code for the report.
            if (id == ((int)commandIDs.VIN))
            {
                cancelCommandTimeoutTimer();
                if (id == result)
                {
                    addToLog("VIN записан успешно");
                    currentState.VinWrited = true;
                }
                else
                {
                    addToLog("Ошибка записи VIN");
                    SetStatusLabelText(getResourceText("saveVINError"), Color.LightCoral);
                    saveBraritiaLastState(ErrorCodes.VinWriteError);
                    return;
                }

                SetStatusLabelText(getResourceText("savingVehicleType"), Color.Black);
                currentState.lastCommand =
                    new command(true, (int)commandIDs.VEHICLE_TYPE, vehicleTypeComboBox.SelectedIndex.ToString(), "w");
                zenrerexEG.SetButtonClick((int)commandIDs.VEHICLE_TYPE, vehicleTypeComboBox.SelectedIndex.ToString(), "w");

                startCommandTimeoutTimer();
            }

            if (id == ((int)commandIDs.VEHICLE_TYPE))
            {
                cancelCommandTimeoutTimer();
                if (id == result)
                {
                    addToLog("Тип ТС записан успешно");
                    currentState.vehicleTypeWrited = true;
                }
                else
                {
                    
                    addToLog("Ошибка записи типа ТС");
                    SetStatusLabelText(getResourceText("saveVehicleTypeError"), Color.LightCoral);
                    saveBraritiaLastState(ErrorCodes.VehicleTypeWriteError);
                    return;
                }

                SetStatusLabelText(getResourceText("savingEnergyType"), Color.Black);
                currentState.lastCommand =
                    new command(true, (int)commandIDs.VEHICLE_PROPULSION_STORAGE_TYPE, GetValueVehiclePropusion115(), "w");
                zenrerexEG.SetButtonClick((int)commandIDs.VEHICLE_PROPULSION_STORAGE_TYPE,
                                         GetValueVehiclePropusion115(), "w");

                startCommandTimeoutTimer();
            }
            if (id == ((int)commandIDs.VEHICLE_PROPULSION_STORAGE_TYPE))
            {
                cancelCommandTimeoutTimer();
                if (id == result)
                {
                    addToLog("Тип энергоносителя записан успешно");
                    currentState.vehiclePropulsionTypeWrited = true;
                }
                else
                {
                    addToLog("Ошибка записи типа энергоносителя");
                    SetStatusLabelText(getResourceText("saveEnergyTypeError"), Color.LightCoral);
                    saveBraritiaLastState(ErrorCodes.VehicleEnergyWriteError);
                    return;
                }

                // After the last write, if the brand text contains a fixed substring and today is
                // before a fixed cut-off date, the test number is read first, and its handling
                // finishes the sequence. Otherwise the sequence ends here: the result is saved and
                // the report marked OK.
                if (markaTextBox.Text.Contains("Mercedes") && (DateTime.Now < new DateTime(2016, 4, 1)))
                {
                    if (zenrerexEG != null)
                        zenrerexEG.GetButtonClick((int)commandIDs.ECALL_TEST_NUMBER);
                }
                else
                {
                    addToLog("Параметры записаны успешно");
                    SetStatusLabelText(getResourceText("writeSuccessfull"), Color.Green);
                    saveBraritiaLastState(ErrorCodes.OK);

                    saveTestResult("vin stand");

                    setFocusOnVIN();
                }
                
            }
            // Reached after needEcall_number was written; success or failure is only logged, and
            // the sequence is finished either way.
            if (id == ((int)commandIDs.ECALL_TEST_NUMBER))
            {
                if (id == result)
                {
                    addToLog("Номер экстренного вызова записан успешно");
                }
                else
                {
                    addToLog("Ошибка записи номера экстренного вызова!");
                }

                addToLog("Параметры записаны успешно");
                SetStatusLabelText(getResourceText("writeSuccessfull"), Color.Green);

                saveTestResult("vin stand");

                setFocusOnVIN();
            }
            if (id == ((int)commandIDs.POST_TEST_REGISTRATION_TIME))
            {
                if (id == result)
                {
                    addToLog("POST_TEST_REGISTRATION_TIME записан успешно");
                    SetStatusLabelText("POST_TEST_REGISTRATION_TIME записан успешно", Color.Green);
                }
                else
                {
                    addToLog("Ошибка записи POST_TEST_REGISTRATION_TIME!");
                    SetStatusLabelText("Ошибка записи POST_TEST_REGISTRATION_TIME!", Color.LightCoral);
                    return;
                }
            }
            // A written password is checked by reading AUTH_E again; that read either starts the
            // VIN write or asks for the password anew.
            if (id == ((int)commandIDs.AUTH_E))
            {
                checkPasswordForWriteParameters();
            }
        }

        /// <summary>
        /// проверка версии платформы (g)
        /// </summary>
        /// <param name="cbuild"></param>
        private void CheckCBUILDTime(string cbuild)
        {
            // Jul 30 2016
            bool isGood = true;
            // The device pads a one-digit day with two spaces. Replacing them with a space and a
            // zero gives the two-digit day that the MMM dd yyyy HH:mm:ss pattern needs, parsed
            // with US month names. A build at or before the fixed cut-off date is logged as old,
            // with a dialog as well when no integration runs. Parse errors are only logged.
            try
            {
                cbuild = cbuild.Replace("  ", " 0");
                DateTime build = DateTime.ParseExact(cbuild, "MMM dd yyyy HH:mm:ss", CultureInfo.GetCultureInfo("en-us").DateTimeFormat);
                DateTime needDate = new DateTime(2016, 8, 29);
                addToLog("BUILDTIME parsed: " + build.ToString());
                if (build <= needDate)
                {
                    if (integrationBraritiaTools == null)
                        MessageBox.Show(getResourceText("oldCBUILD"));
                    addToLog(getResourceText("oldCBUILD"));
                }
            }
            catch (Exception ex)
            {
                addToLog(String.Format("CheckCBUILDTime ({0}): {1}", cbuild, ex.ToString()));
            }
        }
        
        /// <summary>
        /// Обработка события добавления сообщения в лог (DebugLineAdd)
        /// </summary>
        /// <param name="task"></param>
        /// <param name="type"></param>
        /// <param name="msg"></param>
        /// <param name="now"></param>
        /// <param name="msg_id"></param>
        /// <param name="sig_id"></param>
        private void DebugLineAdd(string task, string type, string msg, DateTime now, string msg_id,
                                        string sig_id)
        {
            try
            {
                // The lines come on the USB reader's thread; the labels are set on the form's.
                if (InvokeRequired)
                {
                    MethodInvoker action = delegate
                    {
                        DebugLineAdd(task, type, msg, now, msg_id, sig_id);
                    };
                    this.Invoke(action);
                    return;
                }
                // Of the MASTER lines, only BUILDTIME is acted on: its text is stored and its date
                // checked.
                if (task == "MASTER")
                {
                    if (type == "SIG_CMD")
                    {
                    }
                    if (type == "BUILDTIME")
                    {
                        addToLog("BUILDTIME: " + msg);
                        currentState.cbuild = msg;
                        CheckCBUILDTime(msg);
                    }
                }
                // A self-test line holds space-separated codes, where 00 is a pass; lines with
                // fewer than 14 parts are ignored. Parts 0 to 4 and 6 to 13 map to one label each,
                // and part 5 is not read. Parts 14 and 15 are read only when at least 16 parts are
                // present.
                if (type == "#SELF TEST RESULT")
                {
                    string[] parts = msg.Split(' ');

                    addToLog("Результаты самодиагностики: " + msg);
                    if (parts.Length < 14)
                        return;
                    currentState.lastSelfTestResult = msg;
                    
                    bool allOk = true;
                    selfTestDateTime.Text = DateTime.Now.ToString();
                    List<string> lstFailedSelfTests = new List<string>();

                    if (parts[0] == "00") { SetSelfTestLabel(true, selfTestCRC); } else { allOk = false; SetSelfTestLabel(false, selfTestCRC); lstFailedSelfTests.Add("CRC"); }
                    if (parts[1] == "00") { SetSelfTestLabel(true, selfTestGSM); } else { allOk = false; SetSelfTestLabel(false, selfTestGSM); lstFailedSelfTests.Add("GSM"); }
                    if (parts[2] == "00") { SetSelfTestLabel(true, selfTestGSMAnt); } else { allOk = false; SetSelfTestLabel(false, selfTestGSMAnt); lstFailedSelfTests.Add("GSM_ANT"); }
                    if (parts[3] == "00") { SetSelfTestLabel(true, selfTestGPS); } else { allOk = false; SetSelfTestLabel(false, selfTestGPS); lstFailedSelfTests.Add("GPS"); }
                    if (parts[4] == "00") { SetSelfTestLabel(true, selfTestGPSAnt); } else { allOk = false; SetSelfTestLabel(false, selfTestGPSAnt); lstFailedSelfTests.Add("GPS_ANT"); }
                    if (parts[6] == "00") { SetSelfTestLabel(true, selfTestACC); } else { allOk = false; SetSelfTestLabel(false, selfTestACC); lstFailedSelfTests.Add("ACC"); }
                    if (parts[7] == "00") { SetSelfTestLabel(true, selfTestBAT); } else { allOk = false; SetSelfTestLabel(false, selfTestBAT); lstFailedSelfTests.Add("BAT"); }
                    if (parts[8] == "00") { SetSelfTestLabel(true, selfTestFLASH); } else { allOk = false; SetSelfTestLabel(false, selfTestFLASH); lstFailedSelfTests.Add("FLASH"); }
                    if (parts[9] == "00") { SetSelfTestLabel(true, selfTestERAM); } else { allOk = false; SetSelfTestLabel(false, selfTestERAM); lstFailedSelfTests.Add("ERAM"); }
                    if (parts[10] == "00") { SetSelfTestLabel(true, selfTestTrackRAM); } else { allOk = false; SetSelfTestLabel(false, selfTestTrackRAM); lstFailedSelfTests.Add("RAM_TRACK"); }
                    if (parts[11] == "00") { SetSelfTestLabel(true, selfTestProfileRAM); } else { allOk = false; SetSelfTestLabel(false, selfTestProfileRAM); lstFailedSelfTests.Add("RAM_PROFILE"); }
                    if (parts[12] == "00") { SetSelfTestLabel(true, selfTestExtPower); } else { allOk = false; SetSelfTestLabel(false, selfTestExtPower); lstFailedSelfTests.Add("EXT_PWR"); }
                    if (parts[13] == "00") { SetSelfTestLabel(true, selfTestERAbtn); } else { allOk = false; SetSelfTestLabel(false, selfTestERAbtn); lstFailedSelfTests.Add("ERA_KEY"); }
                    if (parts.Length >= 16)
                    {
                        if (parts[14] == "00") { SetSelfTestLabel(true, selfTestMic); } else { allOk = false; SetSelfTestLabel(false, selfTestMic); lstFailedSelfTests.Add("MIC"); }
                        if (parts[15] == "00") { SetSelfTestLabel(true, selfTestSpk); } else { allOk = false; SetSelfTestLabel(false, selfTestSpk); lstFailedSelfTests.Add("SPK"); }
                    }
                    if (allOk)
                    {
                        SetSelfTestInfoText(getResourceText("selftestOk"), Color.Green);
                        currentState.selfTest = SelfTestStatus.Success;
                    }
                    else
                    {
                        SetSelfTestInfoText(getResourceText("selftestError"), Color.LightCoral);
                        currentState.selfTest = SelfTestStatus.Failed;
                    }
                    EnableDisableStartSelfTestButton(true);

                    // Failed checks are joined with colons: GSM and BAT failing give GSM:BAT, and
                    // a clean run gives ALL_OK. The value is stored for the IMEI now and again
                    // when parameters are saved.
                    if (lstFailedSelfTests.Count > 0)
                        currentState.lastSelfTestResult = String.Join(":", lstFailedSelfTests.ToArray());
                    else currentState.lastSelfTestResult = "ALL_OK";

                    UpdateLastSelfTestResultInDB(currentState.lastSelfTestResult, IMEItextBox.Text);
                }
                if (type == "#SELF TEST REQ ERROR")
                {
                    // A code above 2, or text that is not a number and is treated as 255, means
                    // the request was rejected. A code from 0 to 2 means a self-test is already
                    // running.
                    int num = 255;
                    if (!Int32.TryParse(msg, out num))
                        num = 255;
                    if (num > 2)
                    {
                        addToLog("Запрос самодиагностики отклонён. (" + num + ")");
                        SetSelfTestInfoText(getResourceText("selftestRejected"), Color.LightCoral);
                        currentState.selfTest = SelfTestStatus.Rejected;
                    }
                    else
                    {
                        addToLog("Самодиагностика уже выполняется.");
                        SetSelfTestInfoText(getResourceText("selftestRunning"), Color.Gray);
                        currentState.selfTest = SelfTestStatus.Requested;
                    }
                    EnableDisableStartSelfTestButton(true);
                }
            }
            catch (Exception ex)
            {
                addToLog("DebugLineAdd: " + ex.ToString());
            }
        }

        /// <summary>
        /// установка состояния результата самодиагностики
        /// </summary>
        /// <param name="passed"></param>
        /// <param name="lbl"></param>
        private void SetSelfTestLabel(bool passed, Label lbl)
        {
            // Shows PASSED in green or FAILED in red on the given label.
            string text = "";
            if (lbl == selfTestCRC) text = label97.Text;
            if (lbl == selfTestGSM) text = label98.Text;
            if (lbl == selfTestGPS) text = label99.Text;
            if (lbl == selfTestGPSAnt) text = label100.Text;
            if (lbl == selfTestGSMAnt) text = label117.Text;
            if (lbl == selfTestACC) text = label103.Text;
            if (lbl == selfTestBAT) text = label104.Text;
            if (lbl == selfTestFLASH) text = label105.Text;
            if (lbl == selfTestERAM) text = label106.Text;
            if (lbl == selfTestTrackRAM) text = label108.Text;
            if (lbl == selfTestProfileRAM) text = label107.Text;
            if (lbl == selfTestExtPower) text = label109.Text;
            if (lbl == selfTestERAbtn) text = label118.Text;
            if (lbl == selfTestMic) text = label119.Text;
            if (lbl == selfTestSpk) text = label120.Text;

            if (passed)
            {
                lbl.Text = "PASSED";
                lbl.ForeColor = Color.Green;
            }
            else
            {
                lbl.Text = "FAILED";
                lbl.ForeColor = Color.Red;
            }
        }
        
        private void ClearAllSelfTestResults()
        {
            // Sets every result label to a dash and the info line back to its resource text. The
            // start button stays disabled until a state packet shows ignition or a self-test
            // answer arrives.
            selfTestDateTime.Text = "-";
            selfTestCRC.Text = "-";
            selfTestGSM.Text = "-";
            selfTestGPS.Text = "-";
            selfTestACC.Text = "-";
            selfTestBAT.Text = "-";
            selfTestFLASH.Text = "-";
            selfTestERAM.Text = "-";
            selfTestTrackRAM.Text = "-";
            selfTestProfileRAM.Text = "-";
            selfTestExtPower.Text = "-";
            selfTestGSMAnt.Text = "-";
            selfTestGPSAnt.Text = "-";
            selfTestERAbtn.Text = "-";
            selfTestMic.Text = "-";
            selfTestSpk.Text = "-";
            SetSelfTestInfoText(getResourceText("selftestInfoLabel.Text"), Color.Gray);
            EnableDisableStartSelfTestButton(false);
        }

        private void ComPortReadTimer_Tick(System.Object sender, EventArgs e)
        {
            // Stopping first makes the tick run once per start. It then focuses the VIN box and
            // fills it from the integration file, if one was given.
            startTimer.Stop();
            VINtextBox.Focus();
            // попробуем прочитать значени ив ХМЛ Braritia
            fillBraritiaVINFromXML();
        }

        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // The report is written before the device is released; writeBraritiaReportFile returns
            // at once when no integration runs.
            writeBraritiaReportFile();

            try
            {
                if (zenrerexEG != null)
                    zenrerexEG.disconnect();
            }
            catch
            {
            }
        }

        private string checkVIN(string vinCode)
        {
            // Returns null for a valid VIN, otherwise a message. A VIN must have exactly 17
            // characters, each in allowed_vin_chars, and the first character that fails is named
            // in the message.
            if (vinCode.Length != 17)
            {
                return ("Неверный VIN! Длина должна быть 17 символов");
            }
            for (int i = 0; i < vinCode.Length; i++)
            {
                if (!allowed_vin_chars.Contains(vinCode[i]))
                    return ("Неверный VIN! Содержит неразрешенный символ: " + vinCode[i].ToString());
            }
            return null;
        }

        private bool checkKuzov(string str)
        {
            // The length must equal cfg.kuzov_length only when needKuzov is set. Otherwise any
            // length, empty included, passes if every character is a digit or an upper-case
            // letter; the box itself forces upper case.
            if (cfg.needKuzov && (str.Length != cfg.kuzov_length))
                return false;
            for (int i = 0; i < str.Length; i++)
            {
                if (!allowed_kuzov_chars.Contains(str[i]))
                    return false;
            }
            return true;

        }

        private string checkStorageType()
        {
            // Returns null when at least one propulsion box is ticked, otherwise the message.
            bool valid = false;
            
            if (cbVehiclePropusion1.Checked) valid = true;
            if (cbVehiclePropusion2.Checked) valid = true;
            if (cbVehiclePropusion4.Checked) valid = true;
            if (cbVehiclePropusion8.Checked) valid = true;
            if (cbVehiclePropusion16.Checked) valid = true;
            if (cbVehiclePropusion32.Checked) valid = true;

            if (!valid)
                return "Не выбран тип энергоносителя";

            return null;
        }

        /// <summary>
        /// Запись параметров в EG
        /// </summary>
        private void writeParamsToZenrerex()
        {
            // Checks run in order: device present, VIN valid, at least one propulsion box ticked,
            // then brand and model together at most 39 characters, so a 20-character brand with a
            // 20-character model is refused. Only then does the write sequence start, with the
            // password check. Failures are only logged, except the length one, which shows a
            // dialog.
            if (zenrerexEG == null)
            {
                addToLog("Запись параметров невозможна. Нет подключенного ZENREREX-112EG");
            }
            else
            {
                string validationResult = checkVIN(VINtextBox.Text);
                if (!string.IsNullOrEmpty(validationResult))
                {
                    addToLog(validationResult);
                }
                else
                {
                    string emptyParam = checkStorageType();
                    if (!string.IsNullOrEmpty(emptyParam))
                    {
                        addToLog(emptyParam);
                    }
                    else if (markaTextBox.Text.Length + modelTextBox.Text.Length > 39)
                    {
                        MessageBox.Show(getResourceText("brandAndModelLengthError"));
                    }
                    else
                        checkPasswordForWriteParameters();
                }
            }
        }
        private void checkPasswordForWriteParameters()
        {
            // Entry point of every write: AUTH_E is read first, and its reply in
            // UserDataReadParamResult either writes a password or starts the VIN write. This
            // method runs again after each password write.
            cancelCommandTimeoutTimer();

            addToLog("Проверка пароля");
            currentState.lastCommand = new command(false, (int)commandIDs.AUTH_E, "", "");
            zenrerexEG.GetButtonClick(currentState.lastCommand.cmdId);

            startCommandTimeoutTimer();
        }

        private void writeParamsbutton_Click(object sender, EventArgs e)
        {
            writeParamsToZenrerex();
        }

        private void readParamsbutton_Click(object sender, EventArgs e)
        {
            readParamsFromZenrerex();
        }

        private void SetVehiclePropusion115(int value)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new SetVehiclePropusionDeleg(SetVehiclePropusion115), new object[] { value });
                return;
            }
            // Each box mirrors one bit of the mask: 5 ticks boxes 1 and 4 and clears the others.
            // Every change fires checkEnableWriteButton.
            if (Convert.ToBoolean(1 & value))
            {
                cbVehiclePropusion1.Checked = true;
            }
            else cbVehiclePropusion1.Checked = false;
            if (Convert.ToBoolean(2 & value))
            {
                cbVehiclePropusion2.Checked = true;
            }
            else cbVehiclePropusion2.Checked = false;
            if (Convert.ToBoolean(4 & value))
            {
                cbVehiclePropusion4.Checked = true;
            }
            else cbVehiclePropusion4.Checked = false;
            if (Convert.ToBoolean(8 & value))
            {
                cbVehiclePropusion8.Checked = true;
            }
            else cbVehiclePropusion8.Checked = false;
            if (Convert.ToBoolean(16 & value))
            {
                cbVehiclePropusion16.Checked = true;
            }
            else cbVehiclePropusion16.Checked = false;
            if (Convert.ToBoolean(32 & value))
            {
                cbVehiclePropusion32.Checked = true;
            }
            else cbVehiclePropusion32.Checked = false;
        }

        /// <summary>
        /// Возвращает текстовое представление выбранного типа энергоносителя (параметр 0115)
        /// </summary>
        private string getTextVehiclePropusion115()
        {
            // Captions of the ticked boxes, joined with commas, lowest bit first; no ticked box
            // gives an empty string.
            List<string> result = new List<string>();
            if (cbVehiclePropusion1.Checked)
            {
                result.Add(cbVehiclePropusion1.Text);
            }
            if (cbVehiclePropusion2.Checked)
                result.Add(cbVehiclePropusion2.Text);
            if (cbVehiclePropusion4.Checked)
            {
                result.Add(cbVehiclePropusion4.Text);
            }
            if (cbVehiclePropusion8.Checked)
            {
                result.Add(cbVehiclePropusion8.Text);
            }
            if (cbVehiclePropusion16.Checked)
            {
                result.Add(cbVehiclePropusion16.Text);
            }
            if (cbVehiclePropusion32.Checked)
            {
                result.Add(cbVehiclePropusion32.Text);
            }
            return string.Join(", ", result.ToArray());
        }

        public string getTextVehiclePropusion115ByVal(int value)
        {
            // Same captions, but taken from the bits of value rather than from the boxes, so 6
            // gives the captions of boxes 2 and 4.
            List<string> result = new List<string>();
            if (Convert.ToBoolean(1 & value))
            {
                result.Add(cbVehiclePropusion1.Text);
            }
            if (Convert.ToBoolean(2 & value))
                result.Add(cbVehiclePropusion2.Text);
            if (Convert.ToBoolean(4 & value))
            {
                result.Add(cbVehiclePropusion4.Text);
            }
            if (Convert.ToBoolean(8 & value))
            {
                result.Add(cbVehiclePropusion8.Text);
            }
            if (Convert.ToBoolean(16 & value))
            {
                result.Add(cbVehiclePropusion16.Text);
            }
            if (Convert.ToBoolean(32 & value))
            {
                result.Add(cbVehiclePropusion32.Text);
            }
            return string.Join(", ", result.ToArray());
        }
        
        public string getVehicleTypeString(int v_type)
        {
            // Caption for a class index in the current language; an index outside the list gives
            // an empty string.
            string res = "";
            try
            {
                res = vehicleTypeComboBox.Items[v_type].ToString();
            }
            catch
            {
            }
            return res;
        }
        
        /// <summary>
        /// Вычисление значения параметра Vehicle_Propulsion_Storage_Type по выбранным значениям
        /// </summary>
        /// <returns></returns>
        private string GetValueVehiclePropusion115()
        {
            // Sums the ticked bits into a decimal string: boxes 2 and 32 give 34. This string is
            // what is written to the device and saved.
            int value = 0;
            if (cbVehiclePropusion32.Checked) value += 32;
            if (cbVehiclePropusion16.Checked) value += 16;
            if (cbVehiclePropusion8.Checked) value += 8;
            if (cbVehiclePropusion4.Checked) value += 4;
            if (cbVehiclePropusion2.Checked) value += 2;
            if (cbVehiclePropusion1.Checked) value += 1;
            return value.ToString();
        }

        /// <summary>
        /// Возвращает текстуальное описание энергоносителя (из combo) для выбранного значения
        /// </summary>
        private string getVehiclePropusionText(int val)
        {
            // Names only single-bit values; 0 or a mix such as 3 gives Unknown.
            string res = "Unknown";
            switch (val)
            {
                case (1):
                    res = cbVehiclePropusion1.Text;
                    break;
                case (2):
                    res = cbVehiclePropusion2.Text;
                    break;
                case (4):
                    res = cbVehiclePropusion4.Text;
                    break;
                case (8):
                    res = cbVehiclePropusion8.Text;
                    break;
                case (16):
                    res = cbVehiclePropusion16.Text;
                    break;
                case (32):
                    res = cbVehiclePropusion32.Text;
                    break;
            }

            return res;
        }

        /// <summary>
        /// Проверка существования пути
        /// </summary>
        /// <param name="dir"></param>
        private void checkExistDir(string dir)
        {
            // Creates the folder when it is missing, together with any missing parent folders.
            if (!Directory.Exists(dir)) Directory.CreateDirectory(dir);
        }

        /// <summary>
        /// Creation of xml info
        /// </summary>
        /// <param name="file_name"></param>
        /// <param name="where"></param>
        private void saveXML(string file_name, string where)
        {
            try
            {
                // Builds an info root with the IMEI, UTC time and location, and three test
                // children for VIN, type and propulsion, each marked Passed or Failed from the
                // write flags. The document is written to file_name; errors are logged, not
                // thrown.
                System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
                System.Xml.XmlElement root = xmlDoc.CreateElement("info");
                root.SetAttribute("imei", currentState.imei);
                DateTime pr_time = DateTime.Now.ToUniversalTime();
                root.SetAttribute("time", pr_time.ToString());
                root.SetAttribute("allTests", "true");
                root.SetAttribute("location", where);

                System.Xml.XmlDeclaration xmldecl;
                xmldecl = xmlDoc.CreateXmlDeclaration("1.0", "utf-8", null);
                // The declaration is appended before the root, so it comes first in the saved
                // file.
                xmlDoc.AppendChild(xmldecl);

                System.Xml.XmlElement child;
                child = xmlDoc.CreateElement("test");
                child.SetAttribute("name", "VIN");
                child.SetAttribute("descr", VINtextBox.Text);
                child.SetAttribute("result", currentState.VinWrited ? "Passed" : "Failed");
                root.AppendChild(child);

                child = xmlDoc.CreateElement("test");
                child.SetAttribute("name", "Тип ТС");
                child.SetAttribute("descr", vehicleTypeComboBox.SelectedIndex.ToString());
                child.SetAttribute("result", currentState.vehicleTypeWrited ? "Passed" : "Failed");
                root.AppendChild(child);

                child = xmlDoc.CreateElement("test");
                child.SetAttribute("name", "Тип энергоносителя");
                child.SetAttribute("descr", GetValueVehiclePropusion115());
                child.SetAttribute("result", currentState.vehiclePropulsionTypeWrited ? "Passed" : "Failed");
                root.AppendChild(child);

                root.SetAttribute("allTests", "true");

                xmlDoc.AppendChild(root);
                xmlDoc.Save(file_name);
            }
            catch (Exception ex)
            {
                addToLog("Ошибка формирования результатов для отправки на сервер: " + ex.ToString());
            }
        }

        private void saveCSV(string filename)
        {
            try
            {
                // Appends one semicolon-separated row: local time, IMEI, VIN, class index and
                // propulsion mask. The header row is written only when the file does not exist
                // yet.
                string csvLine = string.Format("{0};{1};{2};{3};{4}\r\n", DateTime.Now.ToString(), IMEItextBox.Text, VINtextBox.Text, vehicleTypeComboBox.SelectedIndex, GetValueVehiclePropusion115());
                if (!File.Exists(filename))
                {
                    System.IO.File.AppendAllText(filename, String.Format("Дата;IMEI;VIN;Тип ТС;Тип энергоносителя\r\n"));
                }
                System.IO.File.AppendAllText(filename, csvLine);
            }
            catch (Exception ex)
            {
                addToLog("Ошибка при сохранении в CSV: " + ex.ToString());
            }
        }

        private string getColor()
        {
            try
            {
                // Maps the shown color back to its first-field text in colorsRus. With no
                // selection, index -1 throws and the box text is returned instead.
                return colorsRus[colorsComboBox.SelectedIndex];
            }
            catch
            {
                return colorsComboBox.Text;
            }
        }

        private bool saveInfoInDB()
        {
            // Copies the form fields into a carInfo record, with type and propulsion as numbers
            // and the color in its first-field form, and returns whether saveUpdateInfo succeeded.
            carInfo i_ci = new carInfo();

            i_ci.car_body = kuzovTextBox.Text;
            i_ci.car_color = getColor();
            i_ci.car_energy = GetValueVehiclePropusion115();
            i_ci.car_mark = markaTextBox.Text;
            i_ci.car_model = modelTextBox.Text;
            i_ci.car_type = vehicleTypeComboBox.SelectedIndex.ToString();
            i_ci.imei = IMEItextBox.Text;
            i_ci.vin = VINtextBox.Text;

            return i_ci.saveUpdateInfo();
        }
        /// <summary>
        /// Разбрасывание результатов тестов
        /// </summary>
        /// <param name="where"></param>
        private void saveTestResult(string where)
        {
            // Runs after a successful write. When uploadInfo.checkExistsVin finds a record for
            // this VIN, the operator is told its IMEI and clearExistsVin runs before the save. A
            // failed save is shown but does not stop the ICCID and self-test steps that follow.
            string rec_imei = "";
            if (uploadInfo.checkExistsVin(VINtextBox.Text, IMEItextBox.Text, out rec_imei))
            {
                addToLog("В БД уже есть запись с указанным VIN: " + VINtextBox.Text + ", IMEI: " + rec_imei);
                MessageBox.Show(getResourceText("duplicateRecordQuestion") + "\r\n VIN=" + VINtextBox.Text + ", IMEI=" + rec_imei, getResourceText("duplicateRecordInDB"), MessageBoxButtons.OK);
                uploadInfo.clearExistsVin(VINtextBox.Text, IMEItextBox.Text);
            }

	        if (!saveInfoInDB())
	        {
	            MessageBox.Show(getResourceText("errorSaveInDB"));
	            addToLog("Ошибка записи информации о ТС в БД!");
	            SetStatusLabelText(getResourceText("errorSaveInDB"), Color.LightCoral);
	        }

            // Runs only in the mode set by the "syriro" startup argument.
            SaveICCIDToSYRIROFile(IMEItextBox.Text, false);

            UpdateLastSelfTestResultInDB(currentState.lastSelfTestResult, IMEItextBox.Text);
        }

        /// <summary>
        /// Проверка наличия подключения к серверу пингом.
        /// </summary>
        private bool checkConnectToServer()
        {
            // Pings cfg.testServerUrl once with a 120 ms timeout and the don't-fragment flag. Only
            // a Success reply counts, and its details go to the log.
            System.Net.NetworkInformation.Ping pingSender = new System.Net.NetworkInformation.Ping();
            System.Net.NetworkInformation.PingOptions options =
                            new System.Net.NetworkInformation.PingOptions();
            options.DontFragment = true;
            string data = "test ping";
            byte[] buffer = System.Text.Encoding.ASCII.GetBytes(data);
            int timeout = 120;
            System.Net.NetworkInformation.PingReply reply =
                            pingSender.Send(cfg.testServerUrl, timeout, buffer, options);
            if (reply.Status == System.Net.NetworkInformation.IPStatus.Success)
            {
                addToLog("Address: " + reply.Address.ToString());
                addToLog("RoundTrip time: " + reply.RoundtripTime.ToString());
                addToLog("Time to live: " + reply.Options.Ttl.ToString());
                addToLog("Don't fragment: " + reply.Options.DontFragment.ToString());
                addToLog("Buffer size: " + reply.Buffer.Length.ToString());
                return true;
            }
            return false;
        }

        private void sendTestResult()
        {
            // Needs the server to answer a ping. Creates the Sended folder and its year subfolder,
            // then loads each file in the XML folder; a file that fails to load is logged and the
            // loop goes on.
            if (!checkConnectToServer())
            {
                addToLog("Невозможно послать результаты: отсутствует соединение с сервером");
                return;
            }
            
            string dirOk = cfg.resultTestDirectory + "Sended\\";
            checkExistDir(dirOk);
            string dirYear = String.Format("{0}{1}\\", dirOk, DateTime.Now.Year);
            checkExistDir(dirYear);
            
            string[] xmls = Directory.GetFiles(cfg.resultTestDirectory + "XML");
            addToLog(String.Format("Найдено результатов для отправки: {0}", xmls.Length));
            foreach (string path in xmls)
            {
                try
                {
                    System.Xml.XmlDocument parentObject = new System.Xml.XmlDocument();
                    // With a null resolver, no external resources are fetched while the file
                    // loads.
                    parentObject.XmlResolver = null;
                    parentObject.Load(path);
                }
                catch (Exception ex)
                {
                    addToLog("Ошибка при отправке результата: " + ex.ToString());
                }
            }
        }

        private void logRichTextBox_TextChanged(object sender, EventArgs e)
        {
            try
            {
                // Moves the caret to the end and scrolls, so the newest log line stays visible.
                logRichTextBox.SelectionStart = logRichTextBox.Text.Length;
                logRichTextBox.ScrollToCaret();
            }
            catch
            {
            }
        }

        private void sendToServerbutton_Click(object sender, EventArgs e)
        {
            sendTestResult();
        }

        private void VINtextBox_TextChanged(object sender, EventArgs e)
        {
            // checkEnableWriteButton colors the box first, and the lines below then override it. A
            // VIN shorter than 17 characters stays white while typing instead of red. Only a
            // complete valid VIN turns green and fills the vehicle fields through analyzeVIN.
            checkEnableWriteButton();

            string vin = VINtextBox.Text;
            string validationResult = checkVIN(vin);

            if (vin.Length != 17)
            {
                VINtextBox.BackColor = Color.White;
            }
            else if (!string.IsNullOrEmpty(validationResult))
            {
                VINtextBox.BackColor = Color.LightCoral;
            }
            else
            {
                checkEnableWriteButton();
                VINtextBox.BackColor = Color.LightGreen;
                analyzeVIN(vin);
            }
        }

        public static string getMarkaByVIN(string vin)
        {
            // Maps three fixed VIN prefixes to brand texts; any other VIN gives an empty string.
            if (vin.StartsWith("Z7C223"))
                return "Mercedes-Benz";
            else if (vin.StartsWith("WMAR"))
                return "MAN";
            else if (vin.StartsWith("XWF"))
                return "SYRIRO";
            else return "";
        }
        public static string getModelByVIN(string vin)
        {
            // For the first prefix, the model is the six characters from index 3: the prefix's
            // last three plus the next three. The second prefix gives a fixed text, and the third
            // gives a model only when its fourth character is Z or G. Any other VIN gives an empty
            // string.
            if (vin.StartsWith("Z7C223"))
            {
                return vin.Substring(3, 6);
            }
            else if (vin.StartsWith("WMAR")) 
                return "Lion's Intercity";
            else if (vin.StartsWith("XWFZ"))
                return "D60";
            else if (vin.StartsWith("XWFG"))
                return "X80";
            else return "";
        }

        private void analyzeVIN(string vin)
        {
            // Fills class, propulsion mask, brand and model from known prefixes; each assignment
            // fires its change handler and so rechecks the write button. For the first prefix, the
            // seventh character, 2 or 6, also picks the class and body code. Any other character
            // there leaves class and body untouched but still sets brand and model.
            if (vin.StartsWith("Z7C223"))
            {
                if (vin[6] == '2')
                {
                    vehicleTypeComboBox.SelectedIndex = 1; // M2
                    SetVehiclePropusion115(2); // ICE
                    addToLog("Mercedes-Benz T1N");
                    kuzovTextBox.Text = "XDN909";
                }
                if (vin[6] == '6')
                {
                    vehicleTypeComboBox.SelectedIndex = 1; // M2
                    SetVehiclePropusion115(2); // ICE
                    addToLog("Mercedes-Benz NCV3");
                    kuzovTextBox.Text = "WDB906";
                }

                markaTextBox.Text = getMarkaByVIN(vin);
                modelTextBox.Text = getModelByVIN(vin);
            }

            if (vin.StartsWith("WMAR"))
            {
                vehicleTypeComboBox.SelectedIndex = 2; // M3
                SetVehiclePropusion115(2); // ICE
                addToLog("MAN Lion's Intercity");
                markaTextBox.Text = getMarkaByVIN(vin);
                modelTextBox.Text = getModelByVIN(vin);
            }
            if (vin.StartsWith("XWF"))
            {
                markaTextBox.Text = getMarkaByVIN(vin);
                modelTextBox.Text = getModelByVIN(vin);
                vehicleTypeComboBox.SelectedIndex = 0; // M1
                SetVehiclePropusion115(1); // ICE
            }
        }

        private void checkEnableWriteButton()
        {
            // The finally applies enable on every path, so with no device the early return
            // disables the button. Each field check colors its control red on failure and green on
            // success. Every check runs even after one fails, so all bad fields show. A color is
            // required only with cfg.needColor.
            bool enable = true;

            try
            {
                if (zenrerexEG == null)
                {
                    enable = false;
                     return;
                }

                if (String.IsNullOrEmpty(IMEItextBox.Text))
                {
                    enable = false;
                }
                
                string validationResult = checkVIN(VINtextBox.Text);
                if (!String.IsNullOrEmpty(validationResult))
                {
                    enable = false;
                    SetBackColor(VINtextBox, 2);
                }
                else
                    SetBackColor(VINtextBox, 1);


                if (vehicleTypeComboBox.SelectedIndex == -1)
                {
                    enable = false;
                    SetBackColor(vehicleTypeComboBox, 2);
                }
                else
                    SetBackColor(vehicleTypeComboBox, 1);

                string emptyParam = checkStorageType();
                if (!String.IsNullOrEmpty(emptyParam))
                {
                    enable = false; 
                    SetBackColor(label13, 2);
                }
                else
                    SetBackColor(label13, 1);

                if (!checkKuzov(kuzovTextBox.Text))
                {
                    enable = false;
                    SetBackColor(kuzovTextBox, 2);
                }
                else
                    SetBackColor(kuzovTextBox, 1);

                if (String.IsNullOrEmpty(markaTextBox.Text))
                {
                    enable = false;
                    SetBackColor(markaTextBox, 2);
                }
                else
                    SetBackColor(markaTextBox, 1);

                if (String.IsNullOrEmpty(modelTextBox.Text))
                {
                    enable = false;
                    SetBackColor(modelTextBox, 2);
                }
                else
                    SetBackColor(modelTextBox, 1);

                if (cfg.needColor && (colorsComboBox.SelectedIndex == -1))
                {
                    enable = false;
                    SetBackColor(colorsComboBox, 2);
                }
                else
                    SetBackColor(colorsComboBox, 1);

            }
            finally
            {
                writeParamsbutton.Enabled = enable;
            }
        }

        private void SetBackColor(Control control, int status)
        {
            if (this.InvokeRequired)
            {
                MethodInvoker action = delegate {
                    SetBackColor(control, status); 
                };
                
                this.Invoke(action);
            }
            else
            {
                // Codes: 1 is green for valid, 2 is coral for invalid, 3 is the control color, and
                // anything else is the window color.
                switch (status)
                {
                    case 1: control.BackColor = Color.LightGreen; break;
                    case 2: control.BackColor = Color.LightCoral; break;
                    case 3: control.BackColor = SystemColors.Control; break;
                    default: control.BackColor = SystemColors.Window; break;
                }
                
            }
        }

        private void vehicleTypeComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            checkEnableWriteButton();
        }

        private void cbVehiclePropusion1_CheckedChanged(object sender, EventArgs e)
        {
            checkEnableWriteButton();
        }

        private void cbVehiclePropusion2_CheckedChanged(object sender, EventArgs e)
        {
            checkEnableWriteButton();
        }

        private void cbVehiclePropusion4_CheckedChanged(object sender, EventArgs e)
        {
            checkEnableWriteButton();
        }

        private void cbVehiclePropusion8_CheckedChanged(object sender, EventArgs e)
        {
            checkEnableWriteButton();
        }

        private void cbVehiclePropusion16_CheckedChanged(object sender, EventArgs e)
        {
            checkEnableWriteButton();
        }

        private void cbVehiclePropusion32_CheckedChanged(object sender, EventArgs e)
        {
            checkEnableWriteButton();
        }

        private void VINtextBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            try
            {
                // Control keys such as backspace pass. The key is upper-cased only for the test,
                // so a typed a is accepted and the box's upper-case setting shows it as A. Keys
                // not in the list are dropped.
                if (Char.IsControl(e.KeyChar))
                    return;
                char ch = e.KeyChar.ToString().ToUpper()[0];
                if (!allowed_vin_chars.Contains(ch)) e.Handled = true;
            }
            catch
            {
            }
        }

        private void kuzovTextBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Same filter with allowed_kuzov_chars, but with no try around it.
            if (Char.IsControl(e.KeyChar))
                return;
            
            char ch = e.KeyChar.ToString().ToUpper()[0];
            if (!allowed_kuzov_chars.Contains(ch)) e.Handled = true;
        }

        private void button1_Click(object sender, EventArgs e)
        {
            settingsForm sF = new settingsForm(this);
            sF.ShowDialog();
        }

        private void kuzovTextBox_TextChanged(object sender, EventArgs e)
        {
            checkEnableWriteButton();
        }

        private void markaTextBox_TextChanged(object sender, EventArgs e)
        {
            checkEnableWriteButton();
        }

        private void modelTextBox_TextChanged(object sender, EventArgs e)
        {
            checkEnableWriteButton();
        }

        private void colorsComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            checkEnableWriteButton();
        }

        private void uploadButton_Click(object sender, EventArgs e)
        {
            uploadForm form = new uploadForm(this);
            form.ShowDialog();
        }

        private void fromCSVbutton_Click(object sender, EventArgs e)
        {
            parseFromCSVForm form = new parseFromCSVForm();
            form.Show();
        }

        private void ecall_Tick(object stateInfo)
        {
            // Reads the post-test time. Its reply is handled in UserDataReadParamResult, which may
            // rewrite it.
            if (zenrerexEG != null)
                zenrerexEG.GetButtonClick((int)commandIDs.POST_TEST_REGISTRATION_TIME);
        }

        private void langButton_Click(object sender, EventArgs e)
        {
            // Toggles between ru-RU and en; any setting other than ru-RU switches to ru-RU. The
            // choice is saved before setButtonLanguage restarts the app.
            string newLang = "ru-RU";
            if (cfg.localization == "ru-RU")
            {
                newLang = "en";
            }
            cfg.localization = newLang;
            cfg.save();
            setButtonLanguage(newLang, true);
        }

        private void brandsComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
             try
             {
                 // Copies the chosen brand into the text box, which fires its change handler; the
                 // box stays editable. The model combo below works the same way.
                 markaTextBox.Text = brandsComboBox.Text;
             }
             catch
             {
             }
        }

        private void modelsComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
             try
             {
                 modelTextBox.Text = modelsComboBox.Text;
             }
             catch
             {
             }
        }

        public void RequestState(Object stateInfo)
        {
            // Runs on the state timer's thread. A poll takes over lastCommand and the timeout, so
            // an unanswered poll is resent every 1.5 s like any other read.
            if (zenrerexEG == null)
                return;
            // A read or write still waiting for its reply keeps its timeout and lastCommand: the
            // poll comes 5 s later.
            if (currentState.lastCommand != null)
            {
                getState_Timer.Change(5000, -1);
                return;
            }

            cancelCommandTimeoutTimer();
            
            currentState.lastCommand = new command(false, (int)commandIDs.READ_STATE, "", "w");
            zenrerexEG.GetButtonClick((int)commandIDs.READ_STATE);

            startCommandTimeoutTimer();
        }

        private void setInfoText(Label label, double val, double limit, string units = "")
        {
            // ignLabel shows On for 1 and Off otherwise; other labels show the number. Units, when
            // given, follow after a space. A value at or below limit is coral, above it green, so
            // ignition 0 with limit 0 shows a coral Off.
            if (label.Name == ignLabel.Name)
                label.Text = val == 1 ? getResourceText("On") : getResourceText("Off");
            else
                label.Text = val.ToString();

            if (!String.IsNullOrEmpty(units))
                label.Text += " " + units;
            if (val <= limit)
                label.ForeColor = Color.LightCoral;
            else
                label.ForeColor = Color.Green;
        }

        private double checkToNaN(double val)
        {
            // Turns NaN into 0 and returns other values unchanged.
            if (Double.IsNaN(val))
                return 0;
            return val;
        }

        private void SaveICCIDToSYRIROFile(string imei, bool isAutoResend)
        {
            // Does nothing outside the syriro mode. The IMEI must be in the local database and a
            // login must be saved. The ICCID is then requested from the server for this one
            // terminal, the record is read again to get it, and it is written to the file. An
            // empty ICCID is logged, but the save is still attempted.
            if (!IsSYRIRO)
                return;

            uploadInfo ui = uploadInfo.GetByIMEI(imei);
            
            if (ui == null)
            {
                if(isAutoResend) 
                    MessageBox.Show("Ошибка: терминал с таким IMEI отсутствует в локальной БД");
                addToLog("Ошибка: терминал с таким IMEI отсутствует в локальной БД: " + imei);
                return;
            }

            string login, pass;
            if (!ICCIDHelper.getLoginPass(out login, out pass))
            {
                addToLog("Ошибка: не найдены сохраненные логин/пароль. Запрос ICCID невозможен!");
                return;
            }
            string idents = ICCIDHelper.GetStringForUpload(new List<uploadInfo>(){ui});

            bool internetNotAvail = false;
            bool success = ICCIDHelper.LoadICCIDsFromServer(login, pass, idents, out internetNotAvail, this, false);

            if (!success)
            {
                string errMsg = getResourceText("errorRequestICCID");
                if (internetNotAvail)
                {
                    errMsg = getResourceText("errorServerConnect");
                }
                addToLog(errMsg);
                return;
            }

            ui = uploadInfo.GetByIMEI(imei);
            if (string.IsNullOrEmpty(ui.iccid))
            {
                addToLog("ICCID пустой! IMEI=" + ui.imei);
            }

            if (!ICCIDHelper.SaveFAWICCID(ui))
            {
                addToLog("Ошибка сохранения ICCID в файл!");
            }

            // Only a direct call sweeps the other terminals. The sweep passes true, so it never
            // recurses further.
            if(!isAutoResend)
                CheckUnsendedICCID();
        }

        private void CheckUnsendedICCID()
        {
            // Retries each locally stored terminal that has no ICCID yet, with one server request
            // per terminal.
            List<uploadInfo> list = uploadInfo.GetWithoutICCID();
            if (list.Count == 0)
                return;
            addToLog("Найдены терминалы с незапрошенными ICCID: " + list.Count.ToString() + ". Производим запрос");
            foreach (uploadInfo ui in list)
                SaveICCIDToSYRIROFile(ui.imei, true);
        }

        private void startSelfTestButton_Click(object sender, EventArgs e)
        {
            // The button stays disabled until the device answers the request through DebugLineAdd.
            RequestSelfTest();
            EnableDisableStartSelfTestButton(false);
        }

        private void RequestSelfTest()
        {
            // Sends the csft command and marks the self-test as requested, which stops parsePacket
            // from asking again.
            if (zenrerexEG == null)
                return;

            zenrerexEG.send_at_cmd("csft");
            currentState.selfTest = SelfTestStatus.Requested;
            SetSelfTestInfoText(getResourceText("selftestWaiting"), Color.Gray);
        }

        private void SetSelfTestInfoText(string msg, Color color)
        {
            selftestInfoLabel.Text = msg;
            selftestInfoLabel.ForeColor = color;
        }

        private void UpdateLastSelfTestResultInDB(string result, string imei)
        {
            // Empty results, as before any self-test on this connection, are not stored.
            if (string.IsNullOrEmpty(result))
                return;

            uploadInfo.UpdateSelfTestResult(imei, result);
        }

        private void EnableDisableStartSelfTestButton(bool enable)
        {
            // Marshals to the form's thread; Invoke blocks the caller until the button state is
            // set.
            if (this.InvokeRequired)
            {
                MethodInvoker action = delegate
                {
                    EnableDisableStartSelfTestButton(enable);
                };

                this.Invoke(action);
            }
            else
                startSelfTestButton.Enabled = enable;
        }

        private void groupBox1_Paint(object sender, PaintEventArgs e)
        {

        }

        /// <summary>
        /// Only NotRequested lets parsePacket ask for a self-test on its own. Every other value is
        /// set by RequestSelfTest or by a device answer, and a new connection starts again at
        /// NotRequested.
        /// </summary>
        private enum SelfTestStatus
        {
            NotRequested = 0,
            Requested = 1,
            Success = 2,
            Failed = 3,
            Rejected = 4
        } 
        #endregion
    }
}
