/*
 * Translates message keys into Russian or English text for the interface. The constructor fills
 * two static key-to-text tables, Eng and then Rus, and stores the requested locale. GetTranslate
 * uses Eng only when the locale is exactly "en" and uses Rus otherwise. Both tables hold the same
 * keys in the same order, and some texts carry string.Format placeholders for the caller to fill.
 * A key missing from the chosen table yields an empty string, not an error.
 */
using System.Collections;

namespace ZalveNix
{
    public class LocalizationHelper
    {
        /// <summary>
        /// These tables are static and shared by every instance. Each constructor call writes the
        /// same keys again, so creating several helpers leaves the contents unchanged, while
        /// currLocale stays per instance.
        /// </summary>
        public static Hashtable Rus = new Hashtable();
        public static Hashtable Eng = new Hashtable();
        /// <summary>
        /// Only the exact value "en" selects English; the default "ru-RU", and also "en-US" or
        /// "EN", fall through to Russian.
        /// </summary>
        public string currLocale = "ru-RU";

        public LocalizationHelper(string locale)
        {
            InitializeEng();
            InitializeRus();
            currLocale = locale;
        }

        /// <summary>
        /// With currLocale "en", "On" gives "On"; with "ru-RU" it gives the Russian text. An
        /// unknown key such as "foo" gives "" in both cases, and keys are matched case-sensitively.
        /// </summary>
        public string GetTranslate(string msg)
        {
            string s = "";
            if (currLocale == "en")
            {
                if (!Eng.ContainsKey(msg)) return s;
                s = Eng[msg].ToString();
            }
            else
            {
                if (!Rus.ContainsKey(msg)) return s;
                s = Rus[msg].ToString();
            }
            return s;
        }

        /// <summary>
        /// Every key set here has a counterpart in InitializeEng. A key added to only one table
        /// returns "" for the other locale.
        /// </summary>
        private void InitializeRus()
        {
            Rus["Optional"] = "Опциональное";
            Rus["Recommended"] = "Важное";
            Rus["InvalidPassword"] = "Неверный пароль";
            Rus["EmptyPassword"] = "Пароль не может быть пустым!";
            Rus["oldCBUILD"] = "Внимание! Для данного оборудования доступно обновление!\r\nПроведите обновление с помощью приложения ZENREREX112EG_RCF";
            Rus["selftestError"] = "Самодиагностика завершена с ошибками!";
            Rus["selftestOk"] = "Самодиагностика пройдена успешно";
            Rus["selftestRunning"] = "Самодиагностика уже выполняется";
            Rus["selftestRejected"] = "Запрос самодиагностики отклонён";
            Rus["selftestWaiting"] = "Ожидание самодиагностики";
            Rus["Off"] = "Выкл";
            Rus["On"] = "Вкл";
            Rus["V"] = "В";
            Rus["changeLang"] = "Изменить язык";
            Rus["restartApp"] = "Приложение будет перезапущено";
            Rus["lastUpdate"] = "Последнее обновление";
            Rus["createDate"] = "Дата создания";
            Rus["Error"] = "Ошибка";

            // The placeholders are {1} and {2}, with no {0}, so a string.Format call on this text
            // needs at least three arguments. The text begins with a line break.
            Rus["uploadToFileError"] = "\r\nЧисло IMEI, для которых не определены ICCID: {1}\r\nСписок IMEI находится в файле: {2}";
            Rus["uploadToFileSuccessfull"] = "Выгрузка в файл завершена";

            Rus["errorWriteICCID"] = "Ошибка при сохранении ICCID в БД";
            Rus["recievedICCID"] = "ICCID с сервера получены";
            Rus["errorServerConnect"] = "Ошибка установления соединения с сервером";

            // {0} receives the number of records found.
            Rus["findedDataByFilter"] = "Данные найдены. Кол-во записей: {0}. Запрос ICCID с сервера";
            Rus["notFoundRecords"] = "Не найдено ни одной записи по фильтру";
            Rus["errorGetFilteredData"] = "Ошибка при запросе данных по фильтру";
            Rus["errorTimeRange"] = "Неверный диапазон времени";
            Rus["passwordEmpty"] = "Не задан пароль";
            Rus["loginEmpty"] = "Не задан логин";

            // {0} is the error count. The file name in the text matches errors_imeis.txt, the file
            // LoadICCIDsFromServer writes failed IMEIs to.
            Rus["errorWriteToDB"] = "Не записана информация в БД. Число ошибок: {0}. \r\n Подробный список IMEI в файле errors_imeis.txt";
            Rus["errorDBConnect"] = "Ошибка подключения к локальной БД";
            Rus["errorLoginPass"] = "Неверный логин или пароль";
            // The Russian and English wording differ here: the Russian text names a server to
            // check connectivity to, and the English text does not.
            Rus["errorRequestICCID"] = "Ошибка запроса ICCID. Проверьте возможность подключения на сервер https://iccid.talrivo.example из вашей сети или обратитесь в компанию TalriVo";

            Rus["errorSaveInDB"] = "Ошибка записи информации о ТС в БД";
            Rus["errorSaveInDBDuplicate"] = "Информация в БД не сохранена: дублирование VIN";
            Rus["duplicateRecordQuestion"] = "В БД уже есть запись с указанным VIN. Информация будет перезаписана";
            Rus["duplicateRecordInDB"] = "Дублирование записи";
            Rus["savingVIN"] = "Запись VIN";
            // This is only a message; the 40-character limit is not checked in this class.
            Rus["brandAndModelLengthError"] = "Суммарная длина марки и модели ТС не должна превышать 40 символов";
            Rus["saveEnergyTypeError"] = "Ошибка записи типа энергоносителя";
            Rus["savingEnergyType"] = "Запись типа энергоносителя";
            Rus["saveVehicleTypeError"] = "Ошибка записи типа ТС";
            Rus["savingVehicleType"] = "Запись типа ТС";
            Rus["saveVINError"] = "Ошибка записи VIN";

            Rus["requestIMEI"] = "Запрос IMEI";
            Rus["writeSuccessfull"] = "Параметры записаны успешно";
            Rus["requestEnergySource"] = "Запрос типа энергоносителя";
            Rus["requestVehicleType"] = "Запрос типа ТС";
            Rus["requestVIN"] = "Запрос VIN";

            Rus["readyForWrite"] = "Готов к записи параметров";
            Rus["Searching"] = "Поиск ZENREREX-112EG";
            Rus["alreadyStarted"] = "Приложение уже запущено";
        }

        /// <summary>
        /// The constructor fills this table before InitializeRus. The order does not matter, since
        /// the two tables are separate.
        /// </summary>
        private void InitializeEng()
        {
            Eng["Optional"] = "Optional";
            Eng["Recommended"] = "Recommended";
            Eng["InvalidPassword"] = "Invalid Password";
            Eng["EmptyPassword"] = "Password can not be empty!";
            Eng["oldCBUILD"] = "Attention! Update is available for this equipment.\r\nPerform the update using ZENREREX112EG_RCF software.";
            Eng["selftestError"] = "Self-diagnostic check is completed with errors!";
            Eng["selftestOk"] = "Self-diagnostic check is successfully passed";
            Eng["selftestRunning"] = "Self-diagnostic check is already running";
            Eng["selftestRejected"] = "Self-diagnostic check request was rejected";
            Eng["selftestWaiting"] = "Waiting for results of Self-diagnostic check";
            Eng["Off"] = "Off";
            Eng["On"] = "On";
            Eng["V"] = "V";
            Eng["changeLang"] = "Change language";
            Eng["restartApp"] = "The application will be restarted";
            Eng["lastUpdate"] = "Last update";
            Eng["createDate"] = "Create date";

            Eng["Error"] = "Error";

            // Same placeholder layout as the Russian entry: {1} and {2}, with no {0}.
            Eng["uploadToFileError"] = "\r\nThe number IMEI, which are undefined ICCID: {1}\r\nA detailed list of IMEI in the file: {2}";
            Eng["uploadToFileSuccessfull"] = "Data successfully saved to a file";

            Eng["errorWriteICCID"] = "Error while saving ICCID in DB";
            Eng["recievedICCID"] = "ICCID received from the server";
            Eng["errorServerConnect"] = "Error establishing a connection to the server";
            
            Eng["findedDataByFilter"] = "Data found. Number of entries: {0}. Request ICCID from the server";
            Eng["notFoundRecords"] = "No data matching the filter";
            Eng["errorGetFilteredData"] = "Error requesting a filtered data";
            Eng["errorTimeRange"] = "Invalid time range";
            Eng["passwordEmpty"] = "Password not specified";
            Eng["loginEmpty"] = "Login not specified";

            // {0} is the error count, as in the Russian entry.
            Eng["errorWriteToDB"] = "The information is not stored into database. Number of errors: {0}.\r\n A detailed list of IMEI in the file errors_imeis.txt";
            Eng["errorDBConnect"] = "Error connecting to the local database";
            Eng["errorLoginPass"] = "Login or password is wrong";
            Eng["errorRequestICCID"] = "ICCD request failed. Contact the company TalriVo";

            Eng["errorSaveInDB"] = "Failed to save information in DB";
            Eng["errorSaveInDBDuplicate"] = "Information in DB is not saved: duplicate VIN-code";
            Eng["duplicateRecordQuestion"] = "The database already has a record with the specified VIN-code. The record will be overwritten";
            Eng["duplicateRecordInDB"] = "Dublicate record";
            Eng["savingVIN"] = "VIN-code saving";
            Eng["brandAndModelLengthError"] = "The total length of the brand and model should not exceed 40 characters";
            Eng["saveEnergyTypeError"] = "Writing of energy storage type is failed";
            Eng["savingEnergyType"] = "Energy storage type saving";
            Eng["saveVehicleTypeError"] = "Writing of vehicle type is failed";
            Eng["savingVehicleType"] = "Vehicle type saving";
            Eng["saveVINError"] = "Writing of VIN-code is failed";

            // Keys named request… map to English labels worded as "reading".
            Eng["requestIMEI"] = "IMEI reading";
            Eng["writeSuccessfull"] = "Parameters have been successfully saved";
            Eng["requestEnergySource"] = "Energy storage type reading";
            Eng["requestVehicleType"] = "Vehicle type reading";
            Eng["requestVIN"] = "VIN-code reading";

            // This is the last block and mirrors readyForWrite, Searching and alreadyStarted in
            // the Russian table.
            Eng["readyForWrite"] = "Ready for write parameters";
            Eng["Searching"] = "Searching for ZENREREX-112EG";
            Eng["alreadyStarted"] = "Application is already running";
        }
    }
}
