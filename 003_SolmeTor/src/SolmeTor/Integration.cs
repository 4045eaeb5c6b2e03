/*
 * Runs one integration session in a working folder. InitializeApplication reads
 * InputParameters.xml into a settings dictionary with lowercase keys and VehicleInstance.xml into
 * the vehicle model, then takes the idesom of the Ecu whose code matches the eculistcode setting.
 * Either ExitApplication overload builds an Assemblies record from vehicle data, settings and
 * caller values, writes it as an OPXML file and reports the outcome. In CS mode the outcome goes
 * to <exe>_result.xml as AppResults, first as NOTSET and then as OK or ERROR; otherwise
 * OperationsResult records it. Vin, Language, StationSerialNumber and both ExitApplication
 * overloads need a successful InitializeApplication first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using IXRAREX.Type;
using FENNOVIO.Settings;
using FENNOVIO.Type;
using FENNOVIO.VehicleInstanceStructure;
using Operations_Result;

namespace SolmeTor
{
    /// <summary>
    /// Classe di gestione dell'integrazione FENNOVIO
    /// </summary>
    public class Integration : IDisposable
    {
        /// <summary>
        /// Set only through the three-argument constructor; true switches both the result-file
        /// reporting and the fixed OPXML file name.
        /// </summary>
        private readonly bool _csMode = false;
        /// <summary>
        /// Forms the result file name &lt;name&gt;_result.xml in CS mode; stays empty when the
        /// one-argument constructor is used.
        /// </summary>
        private readonly string _applicationExeName = string.Empty;
        /// <summary>
        /// Both stay null until InitializeApplication loads them, and become null again after
        /// Dispose.
        /// </summary>
        private Settings _settings;
        private VehicleInstance _vehicleInstance;

        /// <summary>
        /// Dizionario di impostazione
        /// </summary>
        private Dictionary<string, string> _settingsDic;

        /// <summary>
        /// Cartella di Lavoro
        /// </summary>
        private string _workingfolder;

        /// <summary>
        /// Taken from the last Ecu whose code matches the eculistcode setting; it stays null when
        /// none matches, and Convert.ToInt32 then turns it into ECUID 0.
        /// </summary>
        private string idEsom;

        /// <summary>
        /// Costruttore di Default
        /// </summary>
        /// <param name="workingFolder">Cartella in cui lavorare</param>
        public Integration(string workingFolder, bool CSMode, string ApplicationExeName)
        {
            _workingfolder = workingFolder;
            _csMode = CSMode;
            _applicationExeName = ApplicationExeName;
        }

        /// <summary>
        /// Leaves CS mode off, so results are reported only through OperationsResult.
        /// </summary>
        public Integration(string workingFolder)
        {
            _workingfolder = workingFolder;
        }

        /// <summary>
        /// Inizializzazione dell'applicazione
        /// </summary>
        /// <param name="errorMessage">Messaggio di Errore nell'inizializzazione</param>
        /// <returns>True se ok , False in caso di Errore</returns>
        public bool InitializeApplication(out string errorMessage)
        {
            var returnResult = false;
            errorMessage = string.Empty;

            try
            {
                // The NOTSET result file is written before the folder is checked; if the folder is
                // missing, this write fails and returns false, and the check below raises the
                // error.
                if (_csMode)
                {
                    var OperationResultFile = Path.Combine(_workingfolder, _applicationExeName + "_result.xml");
                    var executionResult = new AppResults();
                    executionResult.Result = Result.NOTSET;
                    // The return value is ignored, so a failed write does not stop initialization.
                    CSerialize.SerializeToFile(OperationResultFile, SerializeType.XML, executionResult);
                }


                if (!Directory.Exists(_workingfolder))
                {
                    throw new Exception("Error - Workingfolder not Found " + _workingfolder);
                }

                // Input xml parameters
                var filepathsettings = Path.Combine(_workingfolder, "InputParameters.xml");
                if (!System.IO.File.Exists(filepathsettings))
                {
                    throw new Exception("Error - File not Found " + filepathsettings);
                }

                // Cleared first so the null check below catches a failed read, because
                // DeserializeFromFile leaves the ref argument untouched when it returns false.
                _settings = null;
                CSerialize.DeserializeFromFile(filepathsettings, SerializeType.XML, ref _settings);
                if (_settings == null)
                    throw new Exception("Error - File not Valid " + filepathsettings);

                _settingsDic = new Dictionary<string, string>();
                // Keys are lowercased, so lookups below use lowercase names; a file with keys that
                // differ only in case, such as ShortName and shortname, throws on the second Add
                // and fails initialization.
                foreach (add item in _settings)
                {
                    _settingsDic.Add(item.key.ToLower(), item.value);
                }


                // Vehicle Instance 
                var filepathvehicle = Path.Combine(_workingfolder, "VehicleInstance.xml");
                if (!System.IO.File.Exists(filepathvehicle))
                {
                    throw new Exception("Error - File not Found " + filepathvehicle);
                }
                // Same clear-then-check pattern as for the settings.
                _vehicleInstance = null;
                CSerialize.DeserializeFromFile(filepathvehicle, SerializeType.XML,
                                                        ref _vehicleInstance);
                if (_vehicleInstance == null)
                    throw new Exception("Error - File not Valid " + filepathvehicle);


                // Both sides are trimmed before comparing, but the comparison is case-sensitive,
                // and the loop does not stop at a match, so the last matching Ecu decides idEsom.
                foreach (Ecu x in _vehicleInstance.ElectronicEquipment.EcuList.EcuCollection)
                {
                    if (x.code.Trim() == _settingsDic["eculistcode"].Trim())
                        idEsom = x.idesom;
                }

                // Reached once both files have loaded; a missing Ecu match does not prevent
                // success.
                returnResult = true;
            }

            catch (Exception ex)
            {
                // Only the message reaches the caller; the exception is not rethrown.
                errorMessage = ex.Message;

                var resultOperation = "NOT OK";

                var instanceOperationResult = new OperationsResult(_workingfolder);
                // Failures before the settings dictionary exists, such as a missing folder or
                // input file, produce no OperationsResult record, only the error message.
                if (_settingsDic != null)
                    instanceOperationResult.SetOperationResult(_settingsDic["shortname"],
                                                               resultOperation,
                                                               _settingsDic["eculistcode"],
                                                               string.Empty,
                                                               _settingsDic["shortname"]);
            }

            return returnResult;
        }

        /// <summary>
        /// Throws NullReferenceException before InitializeApplication or after Dispose, because
        /// _vehicleInstance is then null; a null VIN gives an empty string.
        /// </summary>
        public string Vin
        {
            get
            {
                var vin = string.Empty;
                if (_vehicleInstance.VehicleData.VIN != null)
                    vin = _vehicleInstance.VehicleData.VIN;

                return vin;
            }
        }

        /// <summary>
        /// A missing language key gives an empty string, but the dictionary itself must already
        /// exist.
        /// </summary>
        public string Language
        {
            get
            {
                var language = string.Empty;
                if (_settingsDic.ContainsKey("language"))
                    language = _settingsDic["language"];

                return language;
            }
        }

        /// <summary>
        /// Returns an empty string when serialnumber is absent, whereas ExitApplication requires
        /// that key and converts it to a 16-bit number.
        /// </summary>
        public string StationSerialNumber
        {
            get
            {
                var result = string.Empty;
                if (_settingsDic.ContainsKey("serialnumber"))
                    result = _settingsDic["serialnumber"];

                return result;
            }
        }

        /// <summary>
        /// Restituisce la cartella di lavoro
        /// </summary>
        public string Workingfolder
        {
            get { return _workingfolder; }
        }


        /// <summary>
        /// Metodo che dice all'applicazione di terminare
        /// </summary>
        /// <param name="result">risultato operatività</param>
        /// <param name="errorCode">Codice di Errore</param>
        /// <param name="operationNotValid">Operazione non valida</param>
        /// <param name="imeiCode">Codice Identificativo Telefono</param>
        /// <param name="errorMessage">Messaggio di Errore</param>
        /// <returns>True se ok , False in caso di Errore</returns>
        public bool ExitApplication(bool result, string errorCode, bool operationNotValid, string imeiCode, string VehicleType, string VehicleBrand, string Model, string vehicleColor, string TypeOfEnergy, out string errorMessage)
        {
            var returnResult = false;
            errorMessage = string.Empty;
            try
            {
                // Objct Initialize
                var id = Guid.NewGuid().ToString();

                // A fresh GUID names both the session and the file, so normal runs never overwrite
                // earlier files; CS mode uses one fixed name, so each CS run replaces the previous
                // file.
                var outputFileName = "OPXML_" + id + ".dat";

                if (_csMode)
                    outputFileName = "OPXML_ZENREREX.dat";


                // Assemblies holds one Assembly, which holds one Operation; the unique number,
                // assembly number and type are copied from VIN, VAN and PIC as they stand.
                var objAssemblies = new Assemblies();
                var objAssembly = new Assembly();
                objAssembly.UniqueNumber = _vehicleInstance.VehicleData.VIN;
                objAssembly.AssemblyNumber = _vehicleInstance.VehicleData.VAN;
                objAssembly.AssemblyType = _vehicleInstance.VehicleData.PIC;
                // Convert.ToInt16 throws for text that is not a number or lies outside -32768 to
                // 32767; a PlantId of 40000, for example, lands in the catch and no OPXML file is
                // written.
                objAssembly.ProductionPlantID = Convert.ToInt16(_vehicleInstance.VehicleData.PlantId);
                var objectOperation = new Operation();
                objectOperation.SessionID = id;
                // idEsom comes from InitializeApplication; a non-numeric value throws
                // FormatException here.
                objectOperation.ECU.ECUID = Convert.ToInt32(idEsom);
                objectOperation.Workstation.PlantID = Convert.ToInt16(_vehicleInstance.VehicleData.PlantId);
                // serialnumber, stationtype and operationcode must be present in
                // InputParameters.xml; a missing key throws KeyNotFoundException into the catch.
                objectOperation.Workstation.SerialNumber = Convert.ToInt16(_settingsDic["serialnumber"]);
                objectOperation.Workstation.WorkstationType = Convert.ToInt16(_settingsDic["stationtype"]);
                // Local time, not UTC.
                objectOperation.TimeStamp = DateTime.Now;
                objectOperation.OpType = _settingsDic["operationcode"];
                // Validity is 1 for a valid operation and 102 when the caller flags it as not
                // valid.
                if (!operationNotValid)
                    objectOperation.Validity = Convert.ToByte("1");
                else
                    objectOperation.Validity = Convert.ToByte("102");


                // Each detail pairs a fixed key name with a caller value; the six entries are
                // added in this fixed order.
                var objDetailInfo = new OPDetailsData();
                objDetailInfo.MixedValue = "imei_code";
                objDetailInfo.DataValue = imeiCode;

                objectOperation.OPDetails.Add(objDetailInfo);

                objDetailInfo = new OPDetailsData();
                objDetailInfo.MixedValue = "vehicle_type";
                objDetailInfo.DataValue = VehicleType;
                objectOperation.OPDetails.Add(objDetailInfo);

                objDetailInfo = new OPDetailsData();
                objDetailInfo.MixedValue = "vehicle_brand";
                objDetailInfo.DataValue = VehicleBrand;
                objectOperation.OPDetails.Add(objDetailInfo);

                objDetailInfo = new OPDetailsData();
                objDetailInfo.MixedValue = "model";
                objDetailInfo.DataValue = Model;
                objectOperation.OPDetails.Add(objDetailInfo);

                objDetailInfo = new OPDetailsData();
                objDetailInfo.MixedValue = "vehicle_color";
                objDetailInfo.DataValue = vehicleColor;
                objectOperation.OPDetails.Add(objDetailInfo);

                objDetailInfo = new OPDetailsData();
                objDetailInfo.MixedValue = "type_of_energy";
                objDetailInfo.DataValue = TypeOfEnergy;
                objectOperation.OPDetails.Add(objDetailInfo);

                // Result code is 00 on success and 20 otherwise; errorCode is copied as given into
                // Execution.
                objectOperation.Result = "20";
                if (result)
                    objectOperation.Result = "00";
                objectOperation.Execution = errorCode;
                objAssembly.Operations.Add(objectOperation);
                objAssembly.Revision = _vehicleInstance.Revision;
                objAssemblies.AssemblyCollection.Add(objAssembly);
                // A failed write goes to the catch, which reports the error without a record file.
                if (!CSerialize.SerializeToFile(Path.Combine(_workingfolder, outputFileName), SerializeType.XML, objAssemblies))
                    throw new Exception("Error - File not Written " + outputFileName);

                //  Written OperationResult File
                var resultOperation = "NOT OK";
                // This OK or NOT OK text goes only to the non-CS OperationsResult record.
                if (result) { resultOperation = "OK"; }

                // In non-CS mode the record carries the OPXML file name; in CS mode only the
                // result and, on failure, the caller's errorCode are written.
                if (_csMode)
                {
                    var OperationResultFile = Path.Combine(_workingfolder, _applicationExeName + "_result.xml");
                    var executionResult = new AppResults();
                    if (result)
                        executionResult.Result = Result.OK;
                    else
                    {
                        executionResult.Result = Result.ERROR;
                        // On failure the caller's errorCode goes into the result file; on success
                        // no code is set.
                        executionResult.Info.ErrorInfo.ErrorCode = errorCode;
                    }
                    // A failure to write the CS result file is not checked, so the method still
                    // returns true.
                    CSerialize.SerializeToFile(OperationResultFile, SerializeType.XML, executionResult);

                }
                else
                {
                    var instanceOperationResult = new OperationsResult(_workingfolder);

                    instanceOperationResult.SetOperationResult(_settingsDic["shortname"],
                                                            resultOperation,
                                                            _settingsDic["eculistcode"],
                                                            outputFileName,
                                                            _settingsDic["shortname"]);
                }

                returnResult = true;
            }
            catch (Exception ex)
            {
                // Any exception from the try ends here. CS mode records ERROR with the message,
                // while non-CS mode records OK or NOT OK from the caller's result flag with an
                // empty file name.
                errorMessage = ex.Message;

                var resultOperation = "NOT OK";
                if (result) resultOperation = "OK";

                if (_csMode)
                {
                    var OperationResultFile = Path.Combine(_workingfolder, _applicationExeName + "_result.xml");
                    var executionResult = new AppResults();

                    executionResult.Result = Result.ERROR;
                    // Here the exception message, not the caller's error code, is recorded as the
                    // detail.
                    executionResult.Info.ErrorInfo.ErrorDescription = errorMessage;


                    CSerialize.SerializeToFile(OperationResultFile, SerializeType.XML, executionResult);
                }
                else
                {
                    var instanceOperationResult = new OperationsResult(_workingfolder);

                    instanceOperationResult.SetOperationResult(_settingsDic["shortname"],
                                                               resultOperation,
                                                               _settingsDic["eculistcode"],
                                                               string.Empty,
                                                               _settingsDic["shortname"]);
                }
            }
            return returnResult;
        }



        /// <summary>
        /// Builds the same record as the other overload, but its details come from detailsData and
        /// a second list comes from proMonData, one entry per key/value pair; reporting and error
        /// handling are identical. A null dictionary throws in its loop and ends in the catch.
        /// </summary>
        public bool ExitApplication(bool result, string errorCode, bool operationNotValid, Dictionary<string, string> detailsData, Dictionary<string, string> proMonData, out string errorMessage)
        {
            var returnResult = false;
            errorMessage = string.Empty;
            try
            {
                // Objct Initialize
                var id = Guid.NewGuid().ToString();

                // Same naming rule: GUID-based normally, fixed in CS mode.
                var outputFileName = "OPXML_" + id + ".dat";

                if (_csMode)
                    outputFileName = "OPXML_ZENREREX.dat";


                var objAssemblies = new Assemblies();
                var objAssembly = new Assembly();
                objAssembly.UniqueNumber = _vehicleInstance.VehicleData.VIN;
                objAssembly.AssemblyNumber = _vehicleInstance.VehicleData.VAN;
                objAssembly.AssemblyType = _vehicleInstance.VehicleData.PIC;
                objAssembly.ProductionPlantID = Convert.ToInt16(_vehicleInstance.VehicleData.PlantId);
                var objectOperation = new Operation();
                objectOperation.SessionID = id;
                objectOperation.ECU.ECUID = Convert.ToInt32(idEsom);
                objectOperation.Workstation.PlantID = Convert.ToInt16(_vehicleInstance.VehicleData.PlantId);
                objectOperation.Workstation.SerialNumber = Convert.ToInt16(_settingsDic["serialnumber"]);
                objectOperation.Workstation.WorkstationType = Convert.ToInt16(_settingsDic["stationtype"]);
                objectOperation.TimeStamp = DateTime.Now;
                objectOperation.OpType = _settingsDic["operationcode"];
                if (!operationNotValid)
                    objectOperation.Validity = Convert.ToByte("1");
                else
                    objectOperation.Validity = Convert.ToByte("102");


                // One OPDetailsData per pair, with the key as MixedValue and the value as
                // DataValue.
                foreach (KeyValuePair<string, string> p in detailsData)
                {
                    var objDetailInfo = new OPDetailsData();
                    objDetailInfo.MixedValue = p.Key;
                    objDetailInfo.DataValue = p.Value;
                    objectOperation.OPDetails.Add(objDetailInfo);
                }

                // proMonData entries go into OPProMon, separate from OPDetails.
                foreach (KeyValuePair<string, string> p in proMonData)
                {
                    var objDetailInfo = new OPProMonData();
                    objDetailInfo.MixedValue = p.Key;
                    objDetailInfo.DataValue = p.Value;
                    objectOperation.OPProMon.Add(objDetailInfo);
                }
                objectOperation.Result = "20";
                if (result)
                    objectOperation.Result = "00";
                objectOperation.Execution = errorCode;
                objAssembly.Operations.Add(objectOperation);
                objAssembly.Revision = _vehicleInstance.Revision;
                objAssemblies.AssemblyCollection.Add(objAssembly);
                // A failed write goes to the catch here as well.
                if (!CSerialize.SerializeToFile(Path.Combine(_workingfolder, outputFileName), SerializeType.XML, objAssemblies))
                    throw new Exception("Error - File not Written " + outputFileName);

                //  Written OperationResult File
                var resultOperation = "NOT OK";
                if (result) { resultOperation = "OK"; }

                if (_csMode)
                {
                    var OperationResultFile = Path.Combine(_workingfolder, _applicationExeName + "_result.xml");
                    var executionResult = new AppResults();
                    if (result)
                        executionResult.Result = Result.OK;
                    else
                    {
                        executionResult.Result = Result.ERROR;
                        executionResult.Info.ErrorInfo.ErrorCode = errorCode;
                    }
                    CSerialize.SerializeToFile(OperationResultFile, SerializeType.XML, executionResult);

                }
                else
                {
                    var instanceOperationResult = new OperationsResult(_workingfolder);

                    instanceOperationResult.SetOperationResult(_settingsDic["shortname"],
                                                            resultOperation,
                                                            _settingsDic["eculistcode"],
                                                            outputFileName,
                                                            _settingsDic["shortname"]);
                }

                returnResult = true;
            }
            catch (Exception ex)
            {
                errorMessage = ex.Message;

                var resultOperation = "NOT OK";
                if (result) resultOperation = "OK";

                if (_csMode)
                {
                    var OperationResultFile = Path.Combine(_workingfolder, _applicationExeName + "_result.xml");
                    var executionResult = new AppResults();

                    executionResult.Result = Result.ERROR;
                    executionResult.Info.ErrorInfo.ErrorDescription = errorMessage;


                    CSerialize.SerializeToFile(OperationResultFile, SerializeType.XML, executionResult);
                }
                else
                {
                    var instanceOperationResult = new OperationsResult(_workingfolder);

                    instanceOperationResult.SetOperationResult(_settingsDic["shortname"],
                                                               resultOperation,
                                                               _settingsDic["eculistcode"],
                                                               string.Empty,
                                                               _settingsDic["shortname"]);
                }
            }
            return returnResult;
        }



        /// <summary>
        /// Only drops the two loaded objects; afterwards Vin and ExitApplication fail until
        /// InitializeApplication runs again, while the settings dictionary stays.
        /// </summary>
        public void Dispose()
        {
            _vehicleInstance = null;
            _settings = null;
        }
    }
}
