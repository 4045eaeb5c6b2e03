/*
 * Keeps the list of Tworker protocol handlers: built-in classes plus plug-ins. Plug-ins are .dll
 * files in a Protocols folder next to the executing assembly, each exposing a type named
 * Protocols.Protocol. InitializeProtocols fills the list through AddProtocol, which keeps only the
 * first handler for each Name, so built-ins registered first win over same-named plug-ins.
 * checkProtocol and checkProtocols test raw incoming bytes against the registered handlers to
 * learn the protocol and device IMEI, and getProtocol hands out a fresh instance by Name through
 * getNew, loading a plug-in on demand if needed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.IO;

namespace IxmeTec
{
    public class SupportedProtocols
    {
        /// <summary>
        /// Order is the registration order, and checkProtocol returns the first handler whose check
        /// succeeds, so earlier entries take precedence when two protocols both match.
        /// </summary>
        List<Tworker> Protocols = new List<Tworker>();


        /// <summary>
        /// Names are compared with case-sensitive ==; a handler whose Name is already listed is
        /// dropped without notice.
        /// </summary>
        internal void AddProtocol(Tworker TW)
        {
            Tworker ttw = null;
            foreach (Tworker t in Protocols)
            {
                if (t.Name == TW.Name)
                    ttw = t;
            }
            if (ttw == null)
                Protocols.Add(TW);
        }

        /// <summary>
        /// Returns getNew() of a registered handler, not the registered object. On a miss it scans
        /// the Protocols folder, registers the first plug-in whose Name matches and returns a copy.
        /// Failing files and a missing folder are ignored, and null comes back when nothing
        /// matches.
        /// </summary>
        public Tworker getProtocol(string name)
        {
            Tworker ttw = null;
            foreach (Tworker t in Protocols)
            {
                if (t.Name == name)
                {
                    return t.getNew();
                }
            }
            try
            {

                string folder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + Path.DirectorySeparatorChar + "Protocols";
                DirectoryInfo di = new DirectoryInfo(folder);
                foreach (var fi in di.GetFiles())
                {
                    try
                    {
                        // Any file whose name contains ".dll" anywhere is tried; a load failure
                        // falls into the empty catch below.
                        if (!fi.Name.Contains(".dll"))
                        {
                            continue;
                        }
                        Assembly assemV = Assembly.LoadFrom(fi.FullName);
                        // CreateInstance gives null when the assembly has no type with exactly
                        // this name, and such files are skipped; a non-Tworker type throws on the
                        // cast and is skipped by the catch.
                        object o = assemV.CreateInstance("Protocols.Protocol");
                        if (o == null)
                        {
                            continue;
                        }
                        Tworker tw = (Tworker)o;
                        if (tw.Name == name)
                        {
                            AddProtocol(tw);
                            return tw.getNew();

                        }
                    }
                    catch
                    { }
                }
            }
            catch
            { }
            return ttw;

        }

        /// <summary>
        /// Tries handlers in order and returns the IMEI from the first that claims the data, with
        /// tw set to that registered handler itself and its IMEI field cleared. A handler that
        /// throws counts as no match. If none match, tw is a new plain Tworker and the result is
        /// whatever the last check wrote to IMEI.
        /// </summary>
        public string checkProtocol(byte[] data, int len, out Tworker tw)
        {
            String IMEI = "";
            try
            {
                for (int u = 0; u < Protocols.Count; u++)
                {
                    Protocols[u].IMEI = "";
                    try
                    {
                        if (Protocols[u].checkProtocol(data, len, out IMEI))
                        {
                            tw = Protocols[u];
                            tw.IMEI = "";
                            return IMEI;
                        }
                    }
                    catch { }
                }
            }
            catch { }
            tw = new Tworker();
            return IMEI;
        }

        /// <summary>
        /// Unlike checkProtocol, collects every handler that claims the data, in registration
        /// order, as name/IMEI pairs. Matches whose IMEI is longer than 20 characters are left out,
        /// a throwing handler is skipped, and an empty list means nothing matched.
        /// </summary>
        public List<FindedProtos> checkProtocols(byte[] data, int len)
        {
            List<FindedProtos> ret = new List<FindedProtos>();
            try
            {
                string IMEI = "";
                for (int i = 0; i < Protocols.Count; i++)
                {
                    Protocols[i].IMEI = "";
                    try
                    {
                        if (Protocols[i].checkProtocol(data, len, out IMEI))
                        {
                            if (IMEI.Length > 20) continue;
                            FindedProtos p = new FindedProtos();
                            p.Proto = Protocols[i].Name;
                            p.IMEI = IMEI;
                            ret.Add(p);
                            Protocols[i].IMEI = "";
                        }
                    }
                    catch { }
                }
            }
            catch { }
            return ret;
        }

        internal void clear()
        {
            Protocols.Clear();
        }

        internal int CountProto()
        {
            return Protocols.Count;
        }

        /// <summary>
        /// Joins names with ", " and cuts the trailing separator, so handlers A and B give "A, B";
        /// an empty list gives "".
        /// </summary>
        internal string GetListProtoNames()
        {
            string ret = "";
            foreach (Tworker tw in Protocols)
            {
                ret += tw.Name + ", ";
            }
            if (ret.Length > 0)
                ret = ret.Substring(0, ret.Length - 2);
            return ret;
        }

        /// <summary>
        /// Загружает встроенные протоколы и протоколы из папки Protocols
        /// </summary>
        public string InitializeProtocols()
        {
            // Returns a status text: per-file load errors, appended without separators, then
            // "<count> Protocols: <names>". If the folder cannot be listed, the outer catch
            // appends "Error! ..." while the built-ins added before stay registered.
            string res = "";
            try
            {
                // Built-ins are registered before any plug-in so they claim their Names and are
                // tried first by checkProtocol. Repeat calls add only handlers whose Name is not
                // yet listed.
                Zenrerex_V2 Proto_Zenrerex_V2 = new Zenrerex_V2();
                AddProtocol(Proto_Zenrerex_V2);
                Zenrerex_v3_2 Proto_Zenrerex_v3_2 = new Zenrerex_v3_2();
                AddProtocol(Proto_Zenrerex_v3_2);
                TR203 Proto_TR203 = new TR203();
                AddProtocol(Proto_TR203);
                ASC Proto_ASC = new ASC();
                AddProtocol(Proto_ASC);
                ADM Proto_ADM = new ADM();
                AddProtocol(Proto_ADM);
                FM4 Proto_FM4 = new FM4();
                AddProtocol(Proto_FM4);
                FM1 Proto_FM1 = new FM1();
                AddProtocol(Proto_FM1);
                AutoPeleng Proto_Autopeleng = new AutoPeleng();
                AddProtocol(Proto_Autopeleng);
                GOSAFE Proto_GOSAFE = new GOSAFE();
                AddProtocol(Proto_GOSAFE);
                AutoGraph Proto_AutoGraph = new AutoGraph();
                AddProtocol(Proto_AutoGraph);
                GalileoSky Proto_GalileoSky = new GalileoSky();
                AddProtocol(Proto_GalileoSky);
                Granit Proto_Granit = new Granit();
                AddProtocol(Proto_Granit);
                IntelliTracA1 Proto_IntelliTracA1 = new IntelliTracA1();
                AddProtocol(Proto_IntelliTracA1);
                STATT Proto_STATT = new STATT();
                AddProtocol(Proto_STATT);
                DT20 Proto_DT20 = new DT20();
                AddProtocol(Proto_DT20);
                AVL Proto_AVL = new AVL();
                AddProtocol(Proto_AVL);
                TK102 Proto_TK102 = new TK102();
                AddProtocol(Proto_TK102);
                IntelliTracX Proto_IntelliTracX = new IntelliTracX();
                AddProtocol(Proto_IntelliTracX);
                ShtrihM Proto_ShtrihM = new ShtrihM();
                AddProtocol(Proto_ShtrihM);
                SkyWave Proto_SkyWave = new SkyWave();
                AddProtocol(Proto_SkyWave);
                GT20 Proto_GT20 = new GT20();
                AddProtocol(Proto_GT20);
                Sky203 Proto_SkyAndroid = new Sky203();
                AddProtocol(Proto_SkyAndroid);
                Novacom Proto_Novacom = new Novacom();
                AddProtocol(Proto_Novacom);
                ARNAVI Proto_ARNAVI = new ARNAVI();
                AddProtocol(Proto_ARNAVI);
                BiTrek Proto_BiTrek = new BiTrek();
                AddProtocol(Proto_BiTrek);
                Neotech Proto_Neotech = new Neotech();
                AddProtocol(Proto_Neotech);

                string folder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + Path.DirectorySeparatorChar + "Protocols";
                DirectoryInfo di = new DirectoryInfo(folder);

                foreach (var fi in di.GetFiles())
                {
                    try
                    {
                        if (!fi.Name.Contains(".dll"))
                        {
                            continue;
                        }
                        Assembly assemV = Assembly.LoadFrom(fi.FullName);
                        object o = assemV.CreateInstance("Protocols.Protocol");
                        if (o == null)
                        {
                            continue;
                        }

                        // A plug-in type that is not a Tworker throws here and is reported as a
                        // load error for that file.
                        Tworker tw = (Tworker)o;
                        AddProtocol(tw);                    }
                    catch (Exception)
                    {
                        res += "ProtoLoad Error: " + fi.Name;
                    }
                }
                res += CountProto() + " Protocols: " + GetListProtoNames();
            }
            catch (Exception ex)
            {
                res += "Error! " + ex.ToString();
            }
            return res;
        }


        /// <summary>
        /// Loads only the protocol with this name, or everything when empty. The case labels are
        /// display names that differ from some Name values, e.g. "ZENREREX-300", so plug-ins are
        /// matched on Name while built-ins use this table.
        /// </summary>
        public string InitializeProtocols(string proto)
        {
            if (string.IsNullOrEmpty(proto))
                return InitializeProtocols();
            // A label with no case adds no built-in; plug-ins are still scanned, and one is kept
            // only if its Name equals proto exactly.
            string res = "";
            try
            {
                switch (proto)
                {
                    case "ZENREREX-300":
                        Zenrerex_V2 Proto_Zenrerex_V2 = new Zenrerex_V2();
                        AddProtocol(Proto_Zenrerex_V2);
                        break;
                    case "ZENREREX-111":
                        Zenrerex_v3_2 Proto_Zenrerex_v3_2 = new Zenrerex_v3_2();
                        AddProtocol(Proto_Zenrerex_v3_2);
                        break;
                    case "TR-203":
                        TR203 Proto_TR203 = new TR203();
                        AddProtocol(Proto_TR203);
                        break;
                    case "ASC":
                        ASC Proto_ASC = new ASC();
                        AddProtocol(Proto_ASC);
                        break;
                    case "ADM":
                        ADM Proto_ADM = new ADM();
                        AddProtocol(Proto_ADM);
                        break;
                    case "Teltonika-FM4":
                        FM4 Proto_FM4 = new FM4();
                        AddProtocol(Proto_FM4);
                        break;
                    case "Teltonika-FM1":
                        FM1 Proto_FM1 = new FM1();
                        AddProtocol(Proto_FM1);
                        break;
                    case "Autopeleng":
                        AutoPeleng Proto_Autopeleng = new AutoPeleng();
                        AddProtocol(Proto_Autopeleng);
                        break;
                    case "GOSAFE":
                        GOSAFE Proto_GOSAFE = new GOSAFE();
                        AddProtocol(Proto_GOSAFE);
                        break;
                    case "AutoGraph":
                        AutoGraph Proto_AutoGraph = new AutoGraph();
                        AddProtocol(Proto_AutoGraph);
                        break;
                    case "GalileoSky":
                        GalileoSky Proto_GalileoSky = new GalileoSky();
                        AddProtocol(Proto_GalileoSky);
                        break;
                    case "Granit":
                        Granit Proto_Granit = new Granit();
                        AddProtocol(Proto_Granit);
                        break;
                    case "IntelliTrac-A1":
                        IntelliTracA1 Proto_IntelliTracA1 = new IntelliTracA1();
                        AddProtocol(Proto_IntelliTracA1);
                        break;
                    case "STATT":
                        STATT Proto_STATT = new STATT();
                        AddProtocol(Proto_STATT);
                        break;
                    case "DT20":
                        DT20 Proto_DT20 = new DT20();
                        AddProtocol(Proto_DT20);
                        break;
                    case "AVL":
                        AVL Proto_AVL = new AVL();
                        AddProtocol(Proto_AVL);
                        break;
                    case "TK-102":
                        TK102 Proto_TK102 = new TK102();
                        AddProtocol(Proto_TK102);
                        break;
                    case "IntelliTrac-X":
                        IntelliTracX Proto_IntelliTracX = new IntelliTracX();
                        AddProtocol(Proto_IntelliTracX);
                        break;
                    case "ShtrihM":
                        ShtrihM Proto_ShtrihM = new ShtrihM();
                        AddProtocol(Proto_ShtrihM);
                        break;
                    case "SkyWave":
                        SkyWave Proto_SkyWave = new SkyWave();
                        AddProtocol(Proto_SkyWave);
                        break;
                    case "GT20":
                        GT20 Proto_GT20 = new GT20();
                        AddProtocol(Proto_GT20);
                        break;
                    case "SkyAndroid":
                        Sky203 Proto_SkyAndroid = new Sky203();
                        AddProtocol(Proto_SkyAndroid);
                        break;
                    case "Novacom":
                        Novacom Proto_Novacom = new Novacom();
                        AddProtocol(Proto_Novacom);
                        break;
                    case "ARNAVI":
                        ARNAVI Proto_ARNAVI = new ARNAVI();
                        AddProtocol(Proto_ARNAVI);
                        break;
                    case "BiTrek":
                        BiTrek Proto_BiTrek = new BiTrek();
                        AddProtocol(Proto_BiTrek);
                        break;
                    case "Neotech-TR10":
                        Neotech Proto_Neotech = new Neotech();
                        AddProtocol(Proto_Neotech);
                        break;
                }

                string folder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + Path.DirectorySeparatorChar + "Protocols";
                DirectoryInfo di = new DirectoryInfo(folder);

                foreach (var fi in di.GetFiles())
                {
                    try
                    {
                        if (!fi.Name.Contains(".dll"))
                        {
                            continue;
                        }
                        Assembly assemV = Assembly.LoadFrom(fi.FullName);
                        object o = assemV.CreateInstance("Protocols.Protocol");
                        if (o == null)
                        {
                            continue;
                        }

                        Tworker tw = (Tworker)o;
                        // Plug-ins with other Names are still loaded into the process before being
                        // skipped.
                        if (tw.Name != proto)
                        {
                            continue;
                        }
                        AddProtocol(tw); 
                    }
                    catch (Exception)
                    {
                        res += "ProtoLoad Error: " + fi.Name;
                    }
                }
                // The count and names cover the whole list, including handlers registered by
                // earlier calls.
                res += CountProto() + " Protocols: " + GetListProtoNames();
            }
            catch (Exception ex)
            {
                res += "Error! " + ex.ToString();
            }
            return res;
        }
    }
}
