/*
 * Holds the details of one vehicle entered for a terminal and writes them to the autos table.
 * saveUpdateInfo replaces the whole row for the IMEI, while setICCID changes only the ICCID of an
 * existing row. Both stamp UTC times using datetime_format, which uploadInfo reuses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SQLite;
using System.Data;

namespace ZalveNix
{
    public class carInfo
    {
        /// <summary>
        /// Layout of every stored timestamp. Its fixed width with larger units first lets SQL
        /// compare times as plain strings, as the date filter in uploadInfo does.
        /// </summary>
        public static string datetime_format = "yyyy-MM-dd HH:mm:ss";
        public string imei;
        public string vin;
        public string car_type;
        public string car_body;
        public string car_mark;
        public string car_model;
        public string car_color;
        public string car_energy;
        /// <summary>
        /// Works on a connection the caller opened and does not close it. When no row has this IMEI
        /// it logs and returns false instead of inserting one.
        /// </summary>
        public static bool setICCID(SQLiteConnection conn,string iccid, string imei)
        {
            if (conn == null) return false;
            try
            {
                SQLiteDataAdapter adapter = new SQLiteDataAdapter("select * from autos where imei=@imei", conn);
                adapter.SelectCommand.Parameters.AddWithValue("@imei", imei ?? "");
                DataTable dtAutos = new DataTable();
                adapter.Fill(dtAutos);
                DateTime timeNow = DateTime.UtcNow;
                if (dtAutos == null || dtAutos.Rows.Count == 0)
                {
                    MainForm.wrtiteToLogFile(String.Format("[{0}] Не найдено оборудование в БД! (ICCID: {1}, IMEI: {2})", DateTime.Now.ToString("HH:mm:ss"), iccid, imei));
                    return false;
                }
                using (SQLiteCommand cmd = new SQLiteCommand(conn))
                {
                    cmd.CommandText = String.Format("update autos set iccid=@iccid,last_update='{0}' where imei=@imei;", timeNow.ToString(datetime_format));
                    cmd.Parameters.AddWithValue("@iccid", iccid ?? "");
                    cmd.Parameters.AddWithValue("@imei", imei ?? "");
                    cmd.CommandType = CommandType.Text;
                    cmd.ExecuteNonQuery();
                }
                return true;
            }
            catch (Exception e)
            {
                MainForm.wrtiteToLogFile(String.Format("[{0}] Ошибка сохранения ICCID в БД! (ICCID: {2}, IMEI: {3}). {1}", DateTime.Now.ToString("HH:mm:ss"), e.ToString(), iccid, imei));
                return false;
            }
        }
        /// <summary>
        /// Opens and closes its own connection. If none could be opened, the inner call returns
        /// false and the failed Close is swallowed.
        /// </summary>
        public static bool setICCID(string iccid, string imei)
        {
            SQLiteConnection conn = Config.getConnection();
            bool saved = setICCID(conn, iccid, imei);
            try
            {
                conn.Close();
            }
            catch
            {
            }
            return saved;
        }

        /// <summary>
        /// Deletes any row for this IMEI and inserts a fresh one. An update therefore resets
        /// create_time, last_update and was_upload_time to now, was_upload to 0, iccid to empty and
        /// selftest_res to NULL.
        /// </summary>
        public bool saveUpdateInfo()
        {
            SQLiteConnection conn = Config.getConnection();
            if (conn == null) return false;
            try
            {
                DateTime timeNow = DateTime.UtcNow;
                // car_body is NOT NULL in the schema.
                if (car_body == null) car_body = "";
                using (SQLiteCommand cmd = new SQLiteCommand(conn))
                {
                    cmd.CommandText = "delete from autos where imei=@imei;";
                    cmd.Parameters.AddWithValue("@imei", imei ?? "");
                    cmd.CommandType = System.Data.CommandType.Text;
                    cmd.ExecuteNonQuery();
                    MainForm.wrtiteToLogFile(String.Format("[{0}] {1}", DateTime.Now.ToString("HH:mm:ss"), cmd.CommandText));
                    // Only placeholders 8 to 10 occur in the format: {8} is the UTC timestamp for
                    // the three time columns, {9} the upload flag 0 and {10} the empty ICCID,
                    // while the other values are bound as parameters. @imei is not added again,
                    // because the parameter added for the delete is still on the command.
                    cmd.CommandText = String.Format("insert into autos(imei,vin,car_type,car_body,car_mark,car_model,car_color,car_energy,create_time,last_update,was_upload,was_upload_time,iccid) values(@imei,@vin,@car_type,@car_body,@car_mark,@car_model,@car_color,@car_energy,'{8}','{8}','{9}','{8}','{10}');",
                        imei, vin, car_type, car_body, car_mark, car_model, car_color, car_energy, timeNow.ToString(datetime_format), 0, "");
                    cmd.CommandType = System.Data.CommandType.Text;
                    SQLiteParameter[] prms = new SQLiteParameter[]
                                {
                                    new SQLiteParameter("@vin",vin ?? ""),
                                    new SQLiteParameter("@car_energy",car_energy ?? ""),
                                    new SQLiteParameter("car_type",car_type),
                                    new SQLiteParameter("car_body",car_body),
                                    new SQLiteParameter("car_mark",car_mark),
                                    new SQLiteParameter("car_model",car_model),
                                    new SQLiteParameter("car_color",car_color)
                                };
                    cmd.Parameters.AddRange(prms);
                    // If another IMEI already holds this VIN, vin_idx makes this insert throw
                    // after the delete has already run, and false is returned;
                    // uploadInfo.clearExistsVin removes such rows beforehand.
                    cmd.ExecuteNonQuery();
                    MainForm.wrtiteToLogFile(String.Format("[{0}] {1}", DateTime.Now.ToString("HH:mm:ss"), cmd.CommandText));
                }
                conn.Close();
                return true;
            }
            catch (Exception e)
            {
                MainForm.wrtiteToLogFile(String.Format("[{0}] Ошибка сохранения информации в БД! (imei: {2}). {1}", DateTime.Now.ToString("HH:mm:ss"), e.ToString(), imei));
                conn.Close();
                return false;
            }
        }
    }
}
