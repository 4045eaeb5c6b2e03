/*
 * Talks to the ICCID server and keeps the related local files. Every server call goes through
 * GetPreparedRequest, which builds a POST to MainForm.cfg.testServerUrl plus a method name.
 * GetLastVersion and IsLastVersion compare the program version with the server's.
 * LoadICCIDsFromServer fetches ICCIDs for a list of IMEIs and stores them in the local database
 * through Config.getConnection and carInfo.setICCID. The server credentials live in inf.cfg:
 * saveLoginPass writes them, getLoginPass reads them back, and the password is protected for the
 * current Windows user. Failures inside the try blocks are logged through MainForm.wrtiteToLogFile
 * and turned into a false, zero or "Error" result.
 */
using System;
using System.IO;
using System.Net;
using System.Web;
using System.Text;
using System.Data;
using System.Linq;
using System.Threading;
using System.Globalization;
using System.Security.Cryptography;
using System.Data.SQLite;
using System.Data.Common;
using System.Windows.Forms;
using System.Web.Script.Serialization;
using System.Collections.Generic;

namespace ZalveNix
{
    public class ICCIDHelper
    {
        /// <summary>
        /// One serializer is shared for all server replies. MaxJsonLength is raised to int.MaxValue
        /// so a large reply is not rejected by the default length limit.
        /// </summary>
        private static JavaScriptSerializer jsonSerializer = new JavaScriptSerializer() { MaxJsonLength = int.MaxValue };
        /// <summary>
        /// inf.cfg and the FAW folder are resolved next to the executable, so they move with the
        /// install folder.
        /// </summary>
        private static string PasswordFile = Path.Combine(Application.StartupPath, "inf.cfg");
        private static string FAWDirectory = Path.Combine(Application.StartupPath, "FAW");
        /// <summary>
        /// A fixed en-US culture keeps the dot as the decimal separator, whatever the machine's
        /// regional settings.
        /// </summary>
        private static CultureInfo doubleCulture = new CultureInfo("en-US");

        public static double StringToDouble(string val)
        {
            try
            {
                // Commas become dots before parsing, so "1,5" and "1.5" both give 1.5. A string
                // that still fails, such as "abc" or null, is logged and gives 0, which
                // IsLastVersion treats as an unknown version.
                return double.Parse(val.Replace(',', '.'), doubleCulture.NumberFormat);
            }
            catch (Exception exc)
            {
                MainForm.wrtiteToLogFile(string.Format("[{0}] Ошибка преобразования строки в число: {2}. {1}", DateTime.Now.ToString("HH:mm:ss"),
                    exc.ToString(), val));
            }
            return 0;
        }

        /// <summary>
        /// Загружает из файла логин и пароль на сервер ICCID
        /// </summary>
        public static bool getLoginPass(out string login, out string pass)
        {
            bool res = false;
            login = "";
            pass = "";
            // Both outputs stay empty and the result stays false when the file is missing or does
            // not hold exactly two lines (login, then protected password). The login is filled
            // only after the password decrypts.
            if (!File.Exists(PasswordFile)) return res;
            string[] lines = File.ReadAllLines(PasswordFile);
            if (lines.Length != 2) return res;
            try
            {
                // The password is kept protected for the current user, in base64.
                pass = Encoding.UTF8.GetString(ProtectedData.Unprotect(Convert.FromBase64String(lines[1]), null, DataProtectionScope.CurrentUser));
            }
            catch (Exception)
            {
                // A password saved unprotected, or by another user, counts as no saved credentials.
                return res;
            }
            login = lines[0];
            res = true;
            return res;
        }

        /// <summary>
        /// Сохраняет в файл логин и пароль к серверу ICCID
        /// </summary>
        public static void saveLoginPass(string login, string pass)
        {
            try
            {
                // Overwrites inf.cfg with the login on the first line and the password, protected
                // for the current user (base64), on the second, the layout getLoginPass expects.
                File.WriteAllLines(PasswordFile, new string[] { login, Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(pass), null, DataProtectionScope.CurrentUser)) });
            }
            catch (Exception ex)
            {
                MainForm.wrtiteToLogFile("Ошибка при сохранении логина/пароля: " + ex.ToString());
            }
        }

        /// <summary>
        /// Packs each record as eight '='-separated fields: imei, vin, car type, energy, color,
        /// body, time in ticks, and self-test result. Records are joined with ';', and an empty
        /// list gives "".
        /// </summary>
        public static string GetStringForUpload(List<uploadInfo> upl)
        {
            string res = "";
            foreach (uploadInfo i in upl)
            {
                string s = string.Format("{0}={1}={2}={3}={4}={5}={6}={7}",
                    i.imei, i.vin,
                    i.car_type, i.car_energy, i.car_color, i.car_body,
                    i.time.Ticks, i.selfTestResult);
                if (res == "") res = s;
                else res += ";" + s;
            }
            return res;
        }


        static HttpWebRequest GetPreparedRequest(string methodName, string requestType = "GET")
        {
            // Sets the process-wide certificate check used by every HttpWebRequest, accepting a
            // server certificate only when there are no SSL policy errors.
            System.Net.ServicePointManager.ServerCertificateValidationCallback = ((sender, certificate, chain, sslPolicyErrors) => sslPolicyErrors == System.Net.Security.SslPolicyErrors.None);

            // The method name is appended directly to testServerUrl, so the configured URL has to
            // end where the method name begins, for example with '/'.
            HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(MainForm.cfg.testServerUrl + methodName);
            httpWebRequest.KeepAlive = true;
            // Stops the client from sending Expect: 100-continue and waiting for the server's
            // go-ahead before sending the POST body.
            httpWebRequest.ServicePoint.Expect100Continue = false;
            httpWebRequest.Method = requestType;
            // 1000 * 60 * 5 ms = 300000 ms, a five-minute limit for the request.
            httpWebRequest.Timeout = 1000 * 60 * 5;
            httpWebRequest.ContentType = "text/json";

            return httpWebRequest;
        }

        /// <summary>
        /// Posts login, password and current version as a hand-built JSON object to
        /// GetLastVinLoaderVersion and deserializes the reply into FTAutosVinLoaderHistory.
        /// </summary>
        static FTAutosVinLoaderHistory GetLastVersion(string login, string pass, string currentVersion)
        {
            FTAutosVinLoaderHistory res = new FTAutosVinLoaderHistory()
            {
                result = " Error"
            };
            try
            {
                HttpWebRequest httpWebRequest = GetPreparedRequest("GetLastVinLoaderVersion", "POST");

                //Http Request
                string requestBody = "{" + string.Format("\"login\": \"{0}\", \"password\": \"{1}\", \"current\": \"{2}\"", login, pass, currentVersion) + "}";
                var data = Encoding.UTF8.GetBytes(requestBody);
                // ContentLength is set from the UTF-8 byte count before the request stream is
                // opened; for non-ASCII text the character count would differ from the byte count.
                httpWebRequest.ContentLength = data.Length;
                using (var stream = httpWebRequest.GetRequestStream())
                    stream.Write(data, 0, data.Length);
                
                string responseText;
                using (var httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse())
                using (var streamResponse = httpWebResponse.GetResponseStream())
                using (var streamReader = new StreamReader(streamResponse))
                    responseText = streamReader.ReadToEnd();
                res = jsonSerializer.Deserialize<FTAutosVinLoaderHistory>(responseText);
            }
            catch (Exception ex)
            {
                MainForm.wrtiteToLogFile(string.Format("[{0}] Ошибка запроса последней версии с сервера. {1}", DateTime.Now.ToString("HH:mm:ss"), ex.ToString()));
                // Deserialization is the last step of the try, so here res is still the object
                // built above, with only result set.
                res.result = "Error";
            }
            return res;
        }

        /// <summary>
        /// Возвращает true, если нет новой версии на сервере
        /// </summary>
        public static bool IsLastVersion(string currentVersion, string login, string pass, out FTAutosVinLoaderHistory history)
        {
            FTAutosVinLoaderHistory hist = GetLastVersion(login, pass, currentVersion);
            history = hist;
            // An empty server version means the request failed. This counts as up to date, so no
            // update is offered.
            if (string.IsNullOrEmpty(hist.currentVersion)) return true;//ошибка запроса с сервера
            double old = StringToDouble(currentVersion);
            double last = StringToDouble(hist.currentVersion);
            // An update is reported only when both versions parse to positive numbers and the
            // server's is greater. For example, current "1,5" and server "1.6" give 1.5 < 1.6 and
            // return false; a current value that fails to parse gives 0 and returns true.
            if (old > 0)
            {
                if (last > 0)
                {
                    if (last > old) return false;
                }
            }
            return true;
        }

        /// <summary>
        /// запрашивает ICCID по списку IMEI, сохраняет ICCID в БД
        /// </summary>
        /// <param name="login">логин на сервере</param>
        /// <param name="pass">пароль на сервере</param>
        /// <param name="idents">список imei через запятую</param>
        /// <param name="notconnect">не получилось подключиться к серверу ICCID</param>
        /// <returns>true- ICCID получены и сохранены в локальную БД</returns>
        public static bool LoadICCIDsFromServer(string login, string pass, string idents, out bool notconnect, MainForm _main, bool showMessageBoxes)
        {
            // notconnect stays false for replies the server did send (error text, NoAuth) and for
            // a local database failure; only an exception sets it.
            notconnect = false;
            try
            {
                HttpWebRequest httpWebRequest = GetPreparedRequest("geticcid", "POST");

                //Http Request
                string requestBody = "{" + string.Format("\"login\": \"{0}\", \"password\": \"{1}\", \"idents\": \"{2}\"", login, pass, idents) + "}";
                var data = Encoding.UTF8.GetBytes(requestBody);
                httpWebRequest.ContentLength = data.Length;
                using (var stream = httpWebRequest.GetRequestStream())
                    stream.Write(data, 0, data.Length);

                string responseText;
                using (var httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse())
                using (var streamResponse = httpWebResponse.GetResponseStream())
                using (var streamReader = new StreamReader(streamResponse))
                    responseText = streamReader.ReadToEnd();
                // "Error" is checked before "NoAuth", both as substrings of the whole reply, so a
                // reply containing both words is reported as a request error.
                if (responseText.Contains("Error"))
                {
                    if (showMessageBoxes) MessageBox.Show(_main.getResourceText("errorRequestICCID"));
                    MainForm.wrtiteToLogFile(_main.getResourceText("errorRequestICCID") + ":\r\n" + responseText);
                    return false;
                }
                if (responseText.Contains("NoAuth"))
                {
                    if (showMessageBoxes) MessageBox.Show(_main.getResourceText("errorLoginPass"));
                    MainForm.wrtiteToLogFile(_main.getResourceText("errorLoginPass") + ":\r\n" + responseText);
                    return false;
                }
                // Stripping every quote and backslash turns the JSON string reply into plain text
                // such as 123=8970;456=8971, which splits into two imei=iccid records.
                responseText = responseText.Replace("\"", "").Replace("\\", "");
                string[] resp = responseText.Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries);
                List<string> errorImeis = new List<string>();
                var cnn = Config.getConnection();
                if (cnn == null)
                {
                    if (showMessageBoxes) MessageBox.Show(_main.getResourceText("errorDBConnect"));
                    MainForm.wrtiteToLogFile(_main.getResourceText("errorDBConnect"));
                    return false;
                }
                foreach (string tmp in resp)
                {
                    string[] sub = tmp.Split(new string[] { "=" }, StringSplitOptions.None);
                    // sub[0] is the IMEI and sub[1] is the ICCID, and setICCID takes the ICCID
                    // first. IMEIs it rejects are collected, and the loop carries on.
                    bool ok = carInfo.setICCID(cnn, sub[1], sub[0]);
                    if (!ok) errorImeis.Add(sub[0]);
                }
                cnn.Close();
                if (errorImeis.Count > 0)
                {
                    // Failed IMEIs go to errors_imeis.txt, one per line, and the method still
                    // returns true. With no failures, the file from an earlier run is deleted;
                    // File.Delete does nothing if the file is absent.
                    File.WriteAllText(Application.StartupPath + "\\errors_imeis.txt", string.Join("\r\n", errorImeis.ToArray()), Encoding.UTF8);
                    MainForm.wrtiteToLogFile(_main.getResourceText("errorWriteToDB"));
                    MainForm.wrtiteToLogFile(string.Join("\r\n", errorImeis.ToArray()));
                    if (showMessageBoxes) MessageBox.Show(_main.getResourceText("errorWriteToDB"));
                }
                else File.Delete(Application.StartupPath + "\\errors_imeis.txt");
                return true;
            }
            catch (Exception ex)
            {
                MainForm.wrtiteToLogFile(string.Format("[{0}] Ошибка запроса данных с сервера. {1}", DateTime.Now.ToString("HH:mm:ss"), ex.ToString()));
                notconnect = true;
            }
            return false;
        }

        /// <summary>
        /// Writes FAW\&lt;year&gt;\&lt;month&gt;\&lt;vin&gt;.csv with the single line "vin;iccid",
        /// overwriting any earlier file for the same VIN in that month. The month is not
        /// zero-padded, so the fifth month gives folder 5. If any step throws, the error is logged
        /// and the method returns false.
        /// </summary>
        public static bool SaveFAWICCID(uploadInfo inf)
        {
            try
            {
                if (!Directory.Exists(FAWDirectory)) Directory.CreateDirectory(FAWDirectory);
                string newName = Path.Combine(FAWDirectory, DateTime.Now.Year.ToString());
                newName = Path.Combine(newName, DateTime.Now.Month.ToString());
                if (!Directory.Exists(newName)) Directory.CreateDirectory(newName);
                newName = Path.Combine(newName, inf.vin + ".csv");
                File.WriteAllLines(newName, new string[] { string.Format("{0};{1}", inf.vin, inf.iccid) });
                MainForm.wrtiteToLogFile(string.Format("Успешное сохранение ICCID в файл FAW: VIN={0},ICCID={1},imei={2}", inf.vin, inf.iccid, inf.imei));
            }
            catch (Exception ex)
            {
                MainForm.wrtiteToLogFile("Ошибка записи в файл FAW. VIN=" + inf.vin + " : " + ex.ToString());
                return false;
            }
            return true;
        }
    }
}
