/*
 * Reads vehicle records back from the autos table and updates their upload and self-test state.
 * The query methods open a connection through Config.getConnection, fill a DataTable, close the
 * connection and turn rows into objects through parse. updateUploadTime instead works on a
 * connection the caller supplies. checkExistsVin and clearExistsVin find and delete rows that hold
 * a VIN under a different IMEI, the case the unique vin index rejects on insert. Errors are logged
 * and reported as null, false or an empty result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SQLite;
using System.Data;

namespace ZalveNix
{
    public class uploadInfo
    {
        public string imei;
        public string iccid;
        public string vin;
        public string car_type;
        public string car_body;
        public string car_mark;
        public string car_model;
        public string car_color;
        public string car_energy;
        public DateTime time;
        /// <summary>
        /// Returns null if any of the core columns is missing from the row. A create_time that
        /// cannot be converted leaves time at its default DateTime value, and a missing
        /// selftest_res column leaves selfTestResult empty; neither fails the record. A NULL
        /// selftest_res becomes an empty string.
        /// </summary>
        public static uploadInfo parse(DataRow row)
        {
            try
            {
                uploadInfo ui = new uploadInfo();
                ui.imei = row["imei"].ToString();
                ui.vin = row["vin"].ToString();
                ui.iccid = row["iccid"].ToString();
                ui.car_type = row["car_type"].ToString();
                ui.car_energy = row["car_energy"].ToString();
                ui.car_body = row["car_body"].ToString();
                // The name is normalised on read only; the stored row is not changed.
                ui.car_mark = row["car_mark"].ToString().Replace("Mercedes Benz", "Mercedes-Benz");
                ui.car_model = row["car_model"].ToString();
                ui.car_color = row["car_color"].ToString();
                try
                {
                    ui.time = Convert.ToDateTime(row["create_time"]);
                }
                catch
                {
                }
                try
                {
                    ui.selfTestResult = row["selftest_res"].ToString();
                }
                catch { }
                return ui;
            }
            catch (Exception e)
            {
                MainForm.wrtiteToLogFile(String.Format("[{0}] Ошибка разбора информации из БД! {1}", DateTime.Now.ToString("HH:mm:ss"), e.ToString()));
                return null;
            }
        }
        public static DataTable getTableByFilter(DateTime from, DateTime to, bool onlyNotUploaded)
        {
            try
            {
                // num counts every row in the table, not only the filtered ones, whose create_time
                // is at or before this row's, which gives a running position: times 10:00, 10:05,
                // 10:05 give 1, 3, 3. between includes both ends. The comparisons work on text,
                // which orders correctly because datetime_format puts larger units first. from and
                // to are formatted without time-zone conversion, while stored times come from
                // UtcNow.
                string strQuery = String.Format("select (SELECT COUNT(*) FROM autos AS t2 WHERE t2.create_time <= auto.create_time) AS num, auto.* from autos as auto where create_time between '{0}' and '{1}'", from.ToString(carInfo.datetime_format), to.ToString(carInfo.datetime_format));
                // Appended to the where clause, so it narrows the date range to rows still holding
                // the 0 that saveUpdateInfo writes.
                if (onlyNotUploaded) strQuery+= " and was_upload=0";
                SQLiteConnection conn = Config.getConnection();
                if (conn == null) return null;
                SQLiteDataAdapter adapter = new SQLiteDataAdapter(strQuery,conn);
                DataTable dt = new DataTable();
                // The finally closes the connection even when Fill throws; the exception then
                // reaches the outer catch and null is returned.
                try { adapter.Fill(dt); }
                finally { conn.Close(); }
                return dt;
            }
            catch (Exception e)
            {
                MainForm.wrtiteToLogFile(String.Format("[{0}] Ошибка запроса данных по фильтру! ({1} - {2} {3}). {4}", DateTime.Now.ToString("HH:mm:ss"), from,to,onlyNotUploaded,e.ToString()));
            }
            return null;
        }
        /// <summary>
        /// Null means the query failed or no connection opened. Rows that fail to parse are
        /// skipped, so the list can be shorter than the table.
        /// </summary>
        public static List<uploadInfo> getByFilter(DateTime from, DateTime to, bool onlyNotUploaded)
        {
            try
            {
                DataTable dt = getTableByFilter(from, to, onlyNotUploaded);
                if (dt == null) { return null; }
                List<uploadInfo> lst = new List<uploadInfo>();
                foreach (DataRow dr in dt.Rows)
                {
                    uploadInfo ui = parse(dr);
                    if (ui != null) lst.Add(ui);
                }
                return lst;
            }
            catch (Exception e)
            {
                MainForm.wrtiteToLogFile(String.Format("[{0}] Ошибка запроса данных по фильтру! ({1} - {2} {3}). {4}", DateTime.Now.ToString("HH:mm:ss"), from, to, onlyNotUploaded, e.ToString()));
            }
            return null;
        }
        public static uploadInfo GetByIMEI(string imei)
        {
            uploadInfo ui = null;
            try
            {
                string strQuery = "select * FROM autos where imei=@imei";
                SQLiteConnection conn = Config.getConnection();
                if (conn == null) return null;
                SQLiteDataAdapter adapter = new SQLiteDataAdapter(strQuery,conn);
                adapter.SelectCommand.Parameters.AddWithValue("@imei", imei ?? "");
                DataTable dt = new DataTable();
                try { adapter.Fill(dt); }
                finally { conn.Close(); }
                if (dt == null) return null;
                if (dt.Rows.Count == 0) return null;
                // Only the first matching row is used; null means no match, no connection or an
                // error.
                ui = parse(dt.Rows[0]);
            }
            catch (Exception e)
            {
                MainForm.wrtiteToLogFile(String.Format("[{0}] Ошибка запроса данных по IMEI: {1}. {2}", DateTime.Now.ToString("HH:mm:ss"), imei, e.ToString()));
            }
            return ui;
        }
        public static List<uploadInfo> GetWithoutICCID()
        {
            List<uploadInfo> lst = new List<uploadInfo>();
            try
            {
                // length(iccid)<2 selects the empty ICCID that saveUpdateInfo inserts, as well as
                // any one-character value.
                string strQuery = String.Format("select * FROM autos where length(iccid)<2");
                SQLiteConnection conn = Config.getConnection();
                // With no connection the result is null, while a failed query yields the empty
                // list.
                if (conn == null) return null;
                SQLiteDataAdapter adapter = new SQLiteDataAdapter(strQuery,conn);
                DataTable dt = new DataTable();
                try { adapter.Fill(dt); }
                finally { conn.Close(); }
                if (dt == null) return lst;
                if (dt.Rows.Count == 0) return lst;
                foreach (DataRow dr in dt.Rows)
                {
                    uploadInfo ui = parse(dr);
                    if (ui != null) lst.Add(ui);
                }
            }
            catch (Exception e)
            {
                MainForm.wrtiteToLogFile(String.Format("[{0}] Ошибка запроса данных по пустым ICCID: {1}", DateTime.Now.ToString("HH:mm:ss"), e.ToString()));
            }
            return lst;
        }
        /// <summary>
        /// Runs on the caller's open connection and leaves it open. Updates every row with this
        /// IMEI, and still returns true when none matches.
        /// </summary>
        public bool updateUploadTime(SQLiteConnection conn, DateTime time)
        {
            if (conn == null) return false;
            try
            {
                using (SQLiteCommand cmd = new SQLiteCommand(conn))
                {
                    // The text '1' is stored as the integer 1 because of the column's INTEGER
                    // affinity, so the was_upload=0 filter excludes the row afterwards.
                    cmd.CommandText = String.Format("update autos set was_upload='1', was_upload_time='{0}' where imei=@imei;", time.ToString(carInfo.datetime_format));
                    cmd.Parameters.AddWithValue("@imei", imei ?? "");
                    cmd.CommandType = System.Data.CommandType.Text;
                    cmd.ExecuteNonQuery();
                }
                return true;
            }
            catch (Exception e)
            {
                MainForm.wrtiteToLogFile(String.Format("[{0}] Ошибка обновления флага выгрузки в БД! (IMEI: {2}). {1}", DateTime.Now.ToString("HH:mm:ss"), e.ToString(), imei));
                return false;
            }
        }

        /// <summary>
        /// Returns true, with old_imei listing the other IMEIs joined as "a, b", when rows with
        /// this VIN belong to them; vin_idx allows at most one such row. An error also returns
        /// false, so it reads the same as no duplicate.
        /// </summary>
        public static bool checkExistsVin(string vin, string imei, out string old_imei)
        {
            SQLiteConnection conn = Config.getConnection();
            old_imei = "";
            if (conn == null) return false;
            try
            {
                string strCmd = "select * from autos where vin=@vin and imei<>@imei";
                SQLiteDataAdapter adapter = new SQLiteDataAdapter(strCmd, conn);
                adapter.SelectCommand.Parameters.AddWithValue("@vin", vin ?? "");
                adapter.SelectCommand.Parameters.AddWithValue("@imei", imei ?? "");
                DataTable dtAutos = new DataTable();
                adapter.Fill(dtAutos);
                if (dtAutos.Rows.Count > 0)
                {
                    foreach (DataRow dr in dtAutos.Rows) if (old_imei == "") old_imei = dr["imei"].ToString(); else old_imei = old_imei + ", " + dr["imei"].ToString();
                    return true;
                }
                else
                    return false;
            }
            catch (Exception e)
            {
                MainForm.wrtiteToLogFile(String.Format("[{0}] Ошибка проверки наличия VIN! vin: {1}, imei: {2}, error: {3}", DateTime.Now.ToString("HH:mm:ss"), vin, imei, e.ToString()));
                return false;
            }
            finally
            {
                // conn is not null here, because the null case returned before the try.
                conn.Close();
            }
        }

        /// <summary>
        /// Deleting these rows frees the VIN, so a following carInfo.saveUpdateInfo for this IMEI
        /// passes the unique vin_idx. Failures are only logged.
        /// </summary>
        public static void clearExistsVin(string vin, string imei)
        {
            SQLiteConnection conn = Config.getConnection();
            if (conn == null) return;
            try
            {
                string cmd = "delete from autos where vin=@vin and imei<>@imei";
                using (SQLiteCommand _cmd = new SQLiteCommand(conn))
                {
                    _cmd.CommandText = cmd;
                    _cmd.Parameters.AddWithValue("@vin", vin ?? "");
                    _cmd.Parameters.AddWithValue("@imei", imei ?? "");
                    _cmd.CommandType = System.Data.CommandType.Text;
                    _cmd.ExecuteNonQuery();
                }
            }
            catch (Exception e)
            {
                MainForm.wrtiteToLogFile(String.Format("[{0}] Ошибка удаления дубля VIN! vin: {1}, imei: {2}, error: {3}", DateTime.Now.ToString("HH:mm:ss"), vin, imei, e.ToString()));
            }
            finally
            {
                conn.Close();
            }
        }
        /// <summary>
        /// Also resets create_time to the current UTC time, which moves the row within the date
        /// filter of getTableByFilter and changes its num position. When no row has this IMEI,
        /// nothing changes and nothing is reported.
        /// </summary>
        public static void UpdateSelfTestResult(string imei, string result)
        {
            SQLiteConnection conn = Config.getConnection();
            if (conn == null) return;
            try
            {
                string cmd = String.Format("update autos set selftest_res=@result, create_time='{0}' where imei=@imei;",
                    DateTime.UtcNow.ToString(carInfo.datetime_format));
                using (SQLiteCommand _cmd = new SQLiteCommand(conn))
                {
                    _cmd.CommandText = cmd;
                    _cmd.Parameters.AddWithValue("@result", result ?? "");
                    _cmd.Parameters.AddWithValue("@imei", imei ?? "");
                    _cmd.CommandType = System.Data.CommandType.Text;
                    _cmd.ExecuteNonQuery();
                }
            }
            catch (Exception e)
            {
                MainForm.wrtiteToLogFile(String.Format("[{0}] Ошибка обновления результатов самодиагностики! imei: {1}, results: {2}, error: {3}", DateTime.Now.ToString("HH:mm:ss"), imei,result, e.ToString()));
            }
            finally
            {
                conn.Close();
            }
        }
        /// <summary>
        /// Empty unless parse fills it from selftest_res.
        /// </summary>
        public string selfTestResult = "";
    }
}
