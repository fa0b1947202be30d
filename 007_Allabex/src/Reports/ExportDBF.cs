/*
 * Exports the tables of ADO.NET DataSets to .dbf files in a working folder, writes an ini file
 * that points at a report template, and packs the template, modules, workbook and tables into zip
 * or arj archives. The constructor sets the shared static folders and the ODBC connection string.
 * createReport then clears old output, appends the optional extra table as the next "dataN" table,
 * exports the main tables with a "c_" prefix, then the optional "nastr" and add-on tables, and for
 * .xlt templates writes the ini and packs the files. exportMethod picks the writer for each table:
 * 0 is OLE DB Update with a row-by-row retry and an ODBC fallback, 1 is OLE DB Update alone, 2 is
 * OLE DB row inserts, 3 is ODBC row inserts, and 4 and 5 use DbfWriter. Every writer except the
 * DbfWriter one rewrites the finished file through a "tmp" copy that sets header byte 29 to 201.
 */
using System;
using Allabex.Loggers;
using log4net;
using System.Text;
using System.Data;
using System.Data.OleDb;
using System.Data.Odbc;
using System.Xml.Serialization;
using System.IO;
using System.Diagnostics;
using DexportDBF;
using WebBudget;

namespace Allabex.Reports
{
    /// <summary>
    /// Per-instance state is the user, group, the two DataSets and the export mode. repmakerName is
    /// static like the paths, so once createReport sets it, later calls that pass an empty repmaker
    /// keep the last name used by any instance.
    /// </summary>
    public class ExportDBF
    {
        /// <summary>
        /// These paths are static, so every constructor call resets them for all instances. Without
        /// a sessionID, pathOut is null.
        /// </summary>
        public static string pathTempl;
        /// <summary>
        /// When set, it ends with a backslash (tempFolder + "out\" + sessionID + "\"); packFiles
        /// writes the archives and arjpak.bat here, and createDir empties it.
        /// </summary>
        public static string pathOut;
        /// <summary>
        /// Receives the .dbf tables and v_report.ini. Several writers append a file name straight
        /// to it (pathDbf + tablename + ".dbf"), so in the no-session case those paths are only
        /// correct when tempFolder ends with a separator.
        /// </summary>
        public static string pathDbf;
        /// <summary>
        /// Replaced by createReport's repmaker argument when that is non-empty; it selects the
        /// add-on export (REPMAKER_Q, compared upper-cased and trimmed) and names the workbook
        /// packed from pathTempl.
        /// </summary>
        public static string repmakerName = "repmaker_h";
        /// <summary>
        /// Written into the ini cells A2 and C2 when a session exists, and used as the prefix for
        /// lcAddModule in createReport.
        /// </summary>
        public string instPath = @"c:\client";
        public string v_reportName = "v_report";
        /// <summary>
        /// With a session this is path + tempFolderWP + "/OUT/" + sessionID + "/", a forward-slash
        /// form of the output folder; without a session it stays empty.
        /// </summary>
        public string pathOut1 = "";
        /// <summary>
        /// Template file name without its last extension, for example "rep" for "rep.xlt"; it names
        /// the template archive in packFiles.
        /// </summary>
        public string templName1 = "";
        /// <summary>
        /// Set by createReport to the template file name, with ".xlt" added when the name has no
        /// dot; packFiles archives this file from pathTempl.
        /// </summary>
        public string templName = "test";
        /// <summary>
        /// When non-empty, createReport rewrites it as instPath + "modules\\" + the given name
        /// after packing.
        /// </summary>
        public string lcAddModule = "";
        /// <summary>
        /// Takes the system directory up to and including its first backslash, so
        /// "C:\Windows\system32" gives "C:\", then appends the ODBC file-DSN folder; writeDSN and
        /// writeDSN1 write their .dsn files here.
        /// </summary>
        private string dsnPath = Environment.SystemDirectory.Substring(0, Environment.SystemDirectory.IndexOf('\\') + 1) + @"program files\common files\odbc\data sources";

        /// <summary>
        /// ODBC connection string for the dBase driver, built in the constructor from pathDbf; its
        /// FILEDSN part names the sss.dsn file that writeDSN writes, and SaveDS1 and SaveDS2 open
        /// connections with it.
        /// </summary>
        private string str_c;
        private string userID;
        private string group;
        /// <summary>
        /// The caller's DataSet, held by reference; exportDataDbf renames its tables in place with
        /// a "c_" prefix, so the caller sees the new names afterwards.
        /// </summary>
        private DataSet ds;
        /// <summary>
        /// Optional second DataSet; createReport appends a copy of its first table to ds when group
        /// is non-empty.
        /// </summary>
        private DataSet ds0;  
        /// <summary>
        /// Export mode 0 to 5 chosen by the caller; any other value makes the writer switches do
        /// nothing, so no table files are written.
        /// </summary>
        private int exportMethod;

        /// <summary>
        /// The paths are derived from sessionID. For example, tempFolder "D:\tmp\" and sessionID
        /// "s1" give pathOut "D:\tmp\out\s1\" and pathDbf "D:\tmp\DBF\s1\". tempFolder is
        /// concatenated as given, so it must end with a separator. No folders are created here;
        /// createDir does that.
        /// </summary>
        public ExportDBF(string user, DataSet ds_1, string path, string sessionID, string group1, DataSet ds1_1, string tempFolder, string reportDir, string tempFolderWP, int exportMode)
        {
            exportMethod = exportMode;
            userID = user;
            group = group1;
            if (!String.IsNullOrEmpty(sessionID))
            {
                pathOut = tempFolder + @"out\";
                pathDbf = tempFolder + @"DBF\";

                pathOut1 = path + tempFolderWP + "/OUT/" + sessionID + "/";

                pathOut = pathOut + sessionID + "\\";
                pathDbf = pathDbf + sessionID + "\\";
            }
            else
            {
                // Without a session, tables go straight into tempFolder, and there is no pathOut.
                pathOut = null;
                pathDbf = tempFolder;
            }
            // Folder that holds the templates, the MODULES entry and the repmaker workbook;
            // packFiles archives from it, and the no-session ini points A2 at it.
            pathTempl = reportDir;


            ds = ds_1;
            ds0 = ds1_1;
            /* modify 19012009 */
            str_c = "CollatingSequence=ASCII;PageTimeout=5;UserCommitSync=Yes;MaxScanRows=8;DefaultDir=" + pathDbf + ";FILEDSN=" + dsnPath + @"\sss.dsn" + ";DriverId=533;DBQ=" + pathDbf + ";Deleted=0;Statistics=0;FIL=dBase 5.0;UID=admin;" + @"Driver={Driver do Microsoft dBase (*.dbf)};MaxBufferSize=2048;Threads=3;SafeTransactions=0";



        }

        /// <summary>
        /// Writes sss.dsn with the same dBase settings that str_c carries, with DefaultDir and DBQ
        /// set to the current pathDbf, so it must run after the constructor has fixed pathDbf.
        /// SaveDS1 calls it before every ODBC export. Failures are logged and not thrown, so the
        /// export continues with whatever DSN file already exists.
        /// </summary>
        public void writeDSN()
        {
            try
            {
                FileInfo fi = new FileInfo(dsnPath + "\\sss.dsn");

                // CreateText overwrites an existing sss.dsn, so the file always reflects the
                // pathDbf of the most recent call from any instance.
                StreamWriter sw = fi.CreateText();

                sw.WriteLine("[ODBC]");
                sw.WriteLine(@"DRIVER=Driver do Microsoft dBase (*.dbf)");
                sw.WriteLine(@"UID=admin");
                sw.WriteLine(@"UserCommitSync=Yes");
                sw.WriteLine(@"Threads=3");
                sw.WriteLine(@"Statistics=0");
                sw.WriteLine(@"SafeTransactions=0");
                sw.WriteLine(@"PageTimeout=5");
                sw.WriteLine(@"MaxScanRows=8");
                sw.WriteLine(@"MaxBufferSize=2048");
                sw.WriteLine(@"FIL=dBase 5.0");
                sw.WriteLine(@"DriverId=533");
                sw.WriteLine(@"Deleted=0");
                sw.WriteLine(@"DefaultDir=" + pathDbf);
                sw.WriteLine(@"DBQ=" + pathDbf);
                sw.WriteLine(@"CollatingSequence=ASCII");
                sw.Close();
            }
            catch (Exception ex)
            {
                string strErrMsg = string.Format("Ошибка при записи DSN<br>{0}", ex.Message);
                Logger.Error(strErrMsg, ex);
            }
        }
        /// <summary>
        /// Writes sss2.dsn for the Visual FoxPro ODBC driver, with SourceDB set to pathDbf; as in
        /// writeDSN, errors are only logged.
        /// </summary>
        public void writeDSN1()
        {
            try
            {
                FileInfo fi = new FileInfo(dsnPath + "\\sss2.dsn");

                StreamWriter sw = fi.CreateText();

                sw.WriteLine("[ODBC]");
                sw.WriteLine(@"DRIVER=Microsoft FoxPro VFP Driver (*.dbf)");
                sw.WriteLine(@"UID=");
                sw.WriteLine(@"Deleted=Yes");
                sw.WriteLine(@"Null=Yes");
                sw.WriteLine(@"Collate=Machine");
                sw.WriteLine(@"BackgroundFetch=Yes");
                sw.WriteLine(@"Exclusive=No");
                sw.WriteLine(@"SourceType=DBF");
                sw.WriteLine(@"SourceDB=" + pathDbf);
                sw.Close();
            }
            catch (Exception ex)
            {
                string strErrMsg = string.Format("Ошибка при записи DSN<br>{0}", ex.Message);
                Logger.Error(strErrMsg, ex);
            }
        }

        /// <summary>
        /// Returns 0 when the template name contains ".xlt", after the ini is written and the files
        /// are packed, and -1 otherwise. The table files are written in both cases. cShablon must
        /// not be null, and the add-on and nastr sets are optional.
        /// </summary>
        public int createReport(string cShablon, string repmaker, DataSet addDbf, string packMethod, DataSet dsNastr)
        {
            // A null or empty repmaker keeps the current static repmakerName, which may have been
            // set by an earlier call.
            if (repmaker != "" && repmaker != null)
            {
                repmakerName = repmaker;
            }
            // Must run before exportDataDbf: createDir matches old files against "c_" + table name
            // using the names before the prefix is added here.
            createDir();
            //удаление и создание директории - одна на юзера
            //modify 28.08.07 директория - одна на клиента


            if (group != "" && ds0 != null)
            {
                // Counts the tables whose name starts with "data". For tables "data", "data1" and
                // "other", dataCount is 2, so the appended table becomes "data2" and is later
                // exported as c_data2.
                int dataCount = 0;
                foreach (DataTable dt in this.ds.Tables)
                {
                    if (dt.TableName.IndexOf("data") == 0)
                    {
                        dataCount++;
                    }
                }
                // Renames the table inside the caller's ds0 itself, not a copy.
                this.ds0.Tables[0].TableName = "data"+ dataCount;

                // A copy is added because a DataTable can belong to only one DataSet, and the
                // original stays in ds0.
                this.ds.Tables.Add(this.ds0.Tables[0].Copy());

            }


            /* modify 19012009 */
            exportDataDbf(ds);

            // The settings table is exported after the main tables, with the same writer mode.
            if (dsNastr != null)
            {
                exportNastrDbf(dsNastr);
            }

            // Add-on tables are exported only for the REPMAKER_Q workbook and only when the set
            // has tables; "repmaker_q " matches because of ToUpper and Trim.
            if (addDbf != null && repmakerName.ToUpper().Trim() == "REPMAKER_Q" && addDbf.Tables.Count > 0)
            {
                exportAddDbf(addDbf);
            }

            // A name without a dot gets ".xlt", so "rep" becomes "rep.xlt" and templName1 becomes
            // "rep". "rep.xls" keeps its extension, fails the .xlt check below and returns -1 with
            // no ini and no archives.
            if (cShablon.IndexOf('.') == -1)
            {
                cShablon = cShablon + ".xlt";
            }

            templName = cShablon;

            templName1 = cShablon.Substring(0, cShablon.LastIndexOf('.'));
            // The check is a case-insensitive search for ".xlt" anywhere in the name, so "Rep.XLT"
            // passes.
            if (cShablon.ToLower().IndexOf(".xlt") > -1)
            {

                // The ini has to exist before packing, because the v_report archive takes
                // v_report.ini from pathDbf.
                generateIni(cShablon);

                packFiles(packMethod);

                if (lcAddModule != "")
                {
                    lcAddModule = instPath + "modules\\" + lcAddModule;
                }

                return 0;

            }

            return -1;
        }

        /// <summary>
        /// Works like exportDataDbf, but gives the tables fixed names by position (c_stru1,
        /// c_stru2, c_header, c_footer) instead of a prefix, and does not treat Guid columns
        /// specially. A fifth table makes stableName[4] throw IndexOutOfRangeException. The tables
        /// of the passed set are renamed in place.
        /// </summary>
        private void exportAddDbf(DataSet ds)
        {
            // Slot i of sa, sa1 and sa2 holds the select text, the create-table text and the name
            // of table i; the extra slot is never filled.
            string[] sa = new string[ds.Tables.Count + 1];
            string[] sa1 = new string[ds.Tables.Count + 1];
            string[] sa2 = new string[ds.Tables.Count + 1];
            OdbcCommand comm1 = new OdbcCommand();
            OdbcDataAdapter dapt1 = new OdbcDataAdapter();
            dapt1.MissingSchemaAction = MissingSchemaAction.AddWithKey;
            // The connection is opened and closed once with MACHINE collation, then switched to
            // RUSSIAN. A missing provider or folder makes this Open throw before any table is
            // processed.
            OleDbConnection oCon = new OleDbConnection(string.Format(@"Collating Sequence=MACHINE;User ID=;DSN=;Password=;Provider=VFPOLEDB.1;Cache Authentication=False;Data Source={0};Mask Password=False;Mode=Share Deny None;Extended Properties=;Encrypt Password=False", pathDbf));
            oCon.Open();
            oCon.Close();
            oCon.ConnectionString = string.Format(@"Collating Sequence=RUSSIAN;User ID=;DSN=;Password=;Provider=VFPOLEDB.1;Cache Authentication=False;Data Source={0};Mask Password=False;Mode=Share Deny None;Extended Properties=;Encrypt Password=False", pathDbf);
            string fields = "";
            string fields1 = "";
            DataSet nds = new DataSet("DSF");
            StringBuilder sb = new StringBuilder(500);
            string[] stableName = new string[4];
            stableName[0] = "c_stru1";
            stableName[1] = "c_stru2";
            stableName[2] = "c_header";
            stableName[3] = "c_footer";

            int i1 = 0;
            foreach (DataTable dt in ds.Tables)
            {
                #region
                dt.TableName = stableName[i1];
                fields1 = "";
                sb = new System.Text.StringBuilder(500);
                sa2[i1] = dt.TableName;
                foreach (DataColumn dc in dt.Columns)
                {
                    fields = fields + dc.ColumnName + ":" + dc.DataType.ToString() + ",";
                    string cn = dc.ColumnName;
                    string ct = dc.DataType.ToString();
                    string dt1 = "";

                    // Maps .NET column types to FoxPro types: Int16, Int32 and Int64 map to Int,
                    // String and Object to Char(n) or Memo, Decimal to Y, Boolean to Logical, and
                    // DateTime to DateTime. Any other type leaves dt1 empty, producing "[col]
                    // null".
                    switch (ct)
                    {
                        case "System.Int64":
                        case "System.Int32":
                        case "System.Int16":
                            dt1 = "Int";
                            break;
                        case "System.String":
                        case "System.Object":
                            {
                                // Width is the longest value's ToString length, with a minimum of
                                // 1 (DBNull gives ""). Values of lengths 3 and 12 give Char(12); a
                                // length of 255 or more gives Memo.
                                int l = 1;
                                foreach (DataRow dr in dt.Rows)
                                {
                                    if (dr[dc.ColumnName].ToString().Length > l)
                                    {
                                        l = dr[dc.ColumnName].ToString().Length;
                                    }
                                }
                                if (l < 255)
                                {
                                    dt1 = string.Format("Char({0})", l);
                                }
                                else
                                {
                                    dt1 = "Memo";
                                }
                                break;
                            }
                        case "System.Decimal":
                            dt1 = "Y";
                            break;
                        case "System.Boolean":
                            dt1 = "Logical";
                            break;
                        case "System.DateTime":
                            dt1 = "DateTime";
                            break;
                    }
                    // Builds the column list, for example "[name] Char(12) null,[sum] Y null,";
                    // the trailing comma is cut after the loop.
                    fields1 = fields1 + "[" + cn + "] " + dt1 + " null,";
                    sb.AppendFormat("[{0}],", cn);
                }
                // A table without columns makes this Substring(0, -1) throw.
                fields1 = fields1.Substring(0, fields1.Length - 1);
                string s = sb.ToString();
                s = s.Substring(0, s.Length - 1);
                // For example "select [name],[sum] from c_stru1"; the brackets are removed before
                // the text is passed to the writers, while the create text keeps them.
                string selCom = string.Format("select {1} from {0}", dt.TableName, s);



                sa[i1] = selCom;
                // For example "create table c_stru1([name] Char(12) null,[sum] Y null)".
                sa1[i1] = string.Format("create table {1}({0})", fields1, dt.TableName);
                comm1.CommandText = selCom;
                dapt1.SelectCommand = comm1;
                i1++;

                #endregion
            }


             // The snapshot is taken after renaming, so the ODBC fallback writes tables with the
             // new names.
             nds = ds.Copy();


            // modify 19012009
            for (int t = 0; t < ds.Tables.Count; t++)
            {
                switch (exportMethod)
                {
                    // необходимый метод
                    case 0:
                        try
                        {
                            // If the OLE DB writer throws, the same table is written through ODBC,
                            // with the Y type replaced by Currency. Unlike exportDataDbf, no
                            // half-written file is deleted first.
                            SaveDS(ds, sa2[t], sa[t].Replace("[", "").Replace("]", ""), sa1[t], pathDbf,t);
                        }
                        catch (Exception ex)
                        {
                            Logger.Warn("Запуск ОДБЦ:"+ex.Message);
                            SaveDS1(nds, t, sa1[t].Replace(" Y null", " Currency null"));
                        }
                        break;
                    case 1:
                        SaveDSMode1(ds, sa2[t], sa[t].Replace("[", "").Replace("]", ""), sa1[t], pathDbf,t);
                        break;
                    case 2:
                        SaveDSMode2(ds, sa2[t], sa[t].Replace("[", "").Replace("]", ""), sa1[t], pathDbf, t);
                        break;
                    case 3:
                        SaveDSMode3(ds, sa2[t], sa[t].Replace("[", "").Replace("]", ""), sa1[t], pathDbf, t);
                        break;
                    case 4:
                    case 5:
                        // Modes 4 and 5 both use the DbfWriter export, which builds its own field
                        // list and ignores the select and create texts.
                        SaveDSMode4(ds, sa2[t], pathDbf,t); 
                        break;
                        
                }
            }


            if (oCon.State == ConnectionState.Open)
            {
                oCon.Close();
            }


        }

        //конвертация дбф файла = на случай, если не работает DSN
        private void convertDbfFormat()
        {
            // Copies c:\client\c_data.dbf into c_data.tmp, header first and then the records, and
            // uses b to remember whether header byte 29 already held 201. When it did not, the
            // byte is set and every record is re-encoded from cp866 to windows-1251.
            bool b = true;

            if (System.IO.File.Exists(@"c:\client\c_data.dbf") == true)
            {

                // открытие исходного дбф
                System.IO.FileStream fs = System.IO.File.Open(@"c:\client\c_data.dbf", System.IO.FileMode.Open, System.IO.FileAccess.ReadWrite, System.IO.FileShare.ReadWrite);

                // открытие целевого дбф
                System.IO.FileStream fs1 = System.IO.File.Open(@"c:\client\c_data.tmp", System.IO.FileMode.CreateNew, System.IO.FileAccess.ReadWrite, System.IO.FileShare.ReadWrite);

                // считывание заголовка из исходного файла
                byte[] bytes = new byte[32];
                // Only the first 31 header bytes are read into the 32-byte buffer and later
                // written back.
                fs.Read(bytes, 0, 31);

                // посчитка размера заголовка
                int lenHead = (bytes[8] + 255 * bytes[9]) - 32;

                // размер записи
                int lenRec = bytes[10] + 255 * bytes[11];

                // The flag is computed before the byte is overwritten, so the record loop knows
                // whether to re-encode.
                if (bytes[29] != 201) { b = false; bytes[29] = 201; }

                // запись заголовка
                fs1.Write(bytes, 0, 31);


                // lenHead is the header length from bytes 8 and 9 minus the 32 already handled;
                // with bytes[8] = 97 and bytes[9] = 0 it is 65, so 65 bytes of field descriptors
                // are copied.
                bytes = new byte[lenHead + 1];

                // чтение поля прочитано
                fs.Read(bytes, 0, lenHead);

                // запись
                fs1.Write(bytes, 0, lenHead);

                // считывание последующего
                bytes = new byte[lenRec + 1];
                int rb;
                // Records are copied lenRec bytes at a time. Both code pages use one byte per
                // character, so re-encoding keeps the length at lenRec, and a short final read
                // writes only rb bytes.
                while ((rb = fs.Read(bytes, 0, lenRec)) > 0)
                {
                    // запись после изменения кодировки
                    if (!b) bytes = System.Text.Encoding.GetEncoding("windows-1251").GetBytes(System.Text.Encoding.GetEncoding("cp866").GetChars(bytes, 0, lenRec), 0 , lenRec);
                    fs1.Write(bytes, 0, rb);
                }


                fs1.Close();

                fs.Close();

                System.IO.File.Delete(@"c:\client\c_data.dbf");

                System.IO.File.Move(@"c:\client\c_data.tmp", pathDbf + @"c:\client\c_data.dbf");

                System.IO.File.Delete(@"c:\client\c_data.tmp");
            }


        }


        private void createDir()
        {
            // The DBF folder is created if missing. Files named after a table with the "c_" prefix,
            // whatever their extension, are deleted, and every subfolder is removed recursively.
            DirectoryInfo di = new DirectoryInfo(pathDbf);

            if (!(di.Exists))
            {
                di.Create();
            }

            FileInfo[] fi = di.GetFiles();
            DirectoryInfo[] di1 = di.GetDirectories();

            // Each file is checked against every table, and the name comparison ignores case, so
            // "C_DATA.DBF" matches table "data". A file that cannot be deleted is logged and left
            // in place.
            foreach (FileInfo fi1 in fi)
            {
                foreach (DataTable dt in this.ds.Tables)
                {
                    if (String.Equals(Path.GetFileNameWithoutExtension(fi1.Name), "c_" + dt.TableName, StringComparison.OrdinalIgnoreCase))
                    {
                        try
                        {
                            fi1.Delete();

                        }
                        catch (Exception ex1)
                        {
                             Logger.Warn(ex1.Message);
                        }
                    }
                }
            }

            // Subfolders are removed with all their contents; a failure is logged and the next
            // folder is tried.
            foreach (DirectoryInfo d1 in di1)
            {
                try
                {
                    d1.Delete(true);
                }
                catch (Exception ex1)
                {
                   Logger.Warn(ex1.Message);
                }
            }

            /* modify 25012009 */
            if (pathOut != "" && pathOut != null)
            {
                di = new DirectoryInfo(pathOut);

                if (!(di.Exists))
                {
                    di.Create();
                }

                fi = di.GetFiles();

                foreach (FileInfo fi1 in fi)
                {
                    try
                    {
                        fi1.Delete();

                    }
                    catch (Exception ex1)
                    {
                        Logger.Warn(ex1.Message);
                    }
                }
            }

        }

        /// <summary>
        /// "none" skips packing, "zip" makes four zip archives in pathOut, and any other value,
        /// including null, writes and runs an arj batch. Each zip step has its own try, so one
        /// failure is logged and the remaining archives are still attempted.
        /// </summary>
        private void packFiles(string packMethod)
        {
            if (packMethod == "none")
            {
                return;
            }
            if (packMethod == "zip")
            {
                try
                {
                    // The template archive is named after the template without extension, for
                    // example rep.zip holding rep.xlt from pathTempl.
                    Zipper.compress(pathOut + templName1 + ".zip", pathTempl, false, templName);
                }
                catch(Exception ex)
                {
                    Logger.Error("Ошибка при запаковке файла(" + pathOut  + templName1 + ".zip)", ex);
                }
                try
                {
                    Zipper.compress(pathOut + "modules.zip", pathTempl, true, "MODULES");
                }
                catch (Exception ex)
                {
                    Logger.Error("Ошибка при запаковке файла(" + pathOut  + "modules.zip)", ex);
                }
                try
                {
                    // The workbook archive is named after repmakerName and takes repmakerName +
                    // ".xls" from pathTempl.
                    Zipper.compress(pathOut + repmakerName + ".zip", pathTempl, false, repmakerName+".xls");
                }
                catch (Exception ex)
                {
                    Logger.Error("Ошибка при запаковке файла(" + pathOut  + repmakerName+ ".zip)", ex);
                }
                try
                {
                    // The data archive takes, from pathDbf, the v_report.ini file and the files
                    // ending in .dbf or .fpt, as spelled out in the pattern string.
                    Zipper.compress(pathOut + v_reportName + ".zip", pathDbf, false, string.Format(@"(({0}.ini)|(\.dbf$)|(\.fpt$))", v_reportName));
                }
                catch (Exception ex)
                {
                    Logger.Error("Ошибка при запаковке файла(" + pathOut + v_reportName + ".zip)", ex);
                }
                return;
            }



            // Keeps the drive part of each folder, so "D:\rep" gives "D:". The batch writes it on
            // its own line before each cd, because cd alone does not switch the drive in cmd. A
            // path without a colon gives an empty line.
            string pdr1 = pathTempl.Substring(0, pathTempl.IndexOf(':') + 1);
            string pdr2 = pathDbf.Substring(0, pathDbf.IndexOf(':') + 1);

            FileInfo fi = new FileInfo(pathOut + "arjpak.bat");

            StreamWriter fw = fi.CreateText();

            fw.WriteLine(pdr1);
            fw.WriteLine("cd " + pathTempl);

            // For example "arj32 a D:\tmp\out\s1\rep.arj rep.xlt", run from pathTempl.
            fw.WriteLine("arj32 a " + pathOut + templName1 + ".arj " + templName);

            fw.WriteLine(pdr1);
            fw.WriteLine("cd " + pathTempl);
            fw.WriteLine("arj32 a " + pathOut + @"modules.arj MODULES");

            fw.WriteLine(pdr1);
            fw.WriteLine("cd " + pathTempl);
            // The workbook archive name is repmakerName lowercased with ".xls" replaced by ".arj",
            // and the file added is repmakerName + ".xls".
            fw.WriteLine("arj32 a " + pathOut + repmakerName.ToLower().Replace(".xls", ".arj") + " " + repmakerName + ".xls");

            fw.WriteLine(pdr2);
            fw.WriteLine("cd " + pathDbf);
            /* modify 19012009 */
            fw.WriteLine("arj32 a " + pathOut + string.Format(@"{0}.arj {0}.ini *.dbf *.fpt",v_reportName));
            fw.Close();



            // Logs the start time and the user so that slow packing can be traced per user.
            Logger.Debug("Запаковка файлов."+ DateTime.Now.ToLongDateString() + " " + DateTime.Now.ToLongTimeString() + userID);

            // The batch runs with pathOut as working directory, and WaitForExit blocks until arj32
            // finishes. An IOException is logged and swallowed; any other exception is logged and
            // rethrown to createReport's caller.
            Process p = new Process();
            try
            {
                p.StartInfo.FileName = "arjpak.bat";
                p.StartInfo.Arguments = " ";
                p.StartInfo.WorkingDirectory = pathOut;

                p.Start();

                p.WaitForExit();

                p.Close();
            }
            catch (IOException ex)
            {
                Logger.Error(ex.Message);
                if (ex.InnerException != null) Logger.Error(ex.InnerException.Message);
                Logger.Error(ex.Source);
                Logger.Error(ex.StackTrace);

            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
                if (ex.InnerException != null) Logger.Error(ex.InnerException.Message);
                Logger.Error(ex.Source);
                Logger.Error(ex.StackTrace);
                throw ex;
            }

        }

        /// <summary>
        /// Writes v_report.ini in windows-1251, replacing any earlier one. With a session, A2 and
        /// C2 carry instPath and B2 the template name. Without one, A2 is the template folder and
        /// C2 the DBF folder. D2 always queries c_data.dbf, the file produced for a table named
        /// "data".
        /// </summary>
        private void generateIni(object templ)
        {
            FileInfo fi = new FileInfo(pathDbf + "\\"+v_reportName+".ini");
            StreamWriter sw = new StreamWriter(fi.FullName, false, Encoding.GetEncoding("windows-1251"));

            sw.WriteLine("[Cells]");
            if (pathOut != null)
            {
                sw.WriteLine("A2=" + instPath);
                sw.WriteLine("B2=" + templ);
                sw.WriteLine("C2=" + instPath);
            }
            else
            {
                sw.WriteLine("A2=" + pathTempl);
                sw.WriteLine("B2=" + templ);
                sw.WriteLine("C2=" + pathDbf);
            }
            sw.WriteLine(@"D2=select * from c_data.dbf");

            sw.Close();
        }

        /// <summary>
        /// The first table is renamed "nastr" and exported as c_nastr; any further tables in the
        /// set are exported too, with only the "c_" prefix.
        /// </summary>
        private void exportNastrDbf(DataSet dsNastr)
        {
            if (dsNastr != null && dsNastr.Tables.Count > 0)
            {
                dsNastr.Tables[0].TableName = "nastr";
                exportDataDbf(dsNastr);
            }
        }


        /// <summary>
        /// Main export loop. For each table it adds the "c_" prefix in place, builds the
        /// create-table and select texts from the column types and the widest string values, then
        /// hands the table to the writer chosen by exportMethod. Calling it twice on the same
        /// DataSet would produce names like "c_c_data".
        /// </summary>
        private void exportDataDbf(DataSet ds)
        {
            string[] sa = new string[ds.Tables.Count + 1];
            string[] sa1 = new string[ds.Tables.Count + 1];
            string[] sa2 = new string[ds.Tables.Count + 1];
            OdbcCommand comm1 = new OdbcCommand();
            OdbcDataAdapter dapt1 = new OdbcDataAdapter();
            dapt1.MissingSchemaAction = MissingSchemaAction.AddWithKey;
            // The COM writer (modes 4 and 5) needs no OLE DB connection; under Mono a new
            // OleDbConnection throws, and again in its finalizer.
            OleDbConnection oCon = null;
            if (exportMethod < 4)
            {
                oCon = new OleDbConnection(string.Format(@"Collating Sequence=MACHINE;User ID=;DSN=;Password=;Provider=VFPOLEDB.1;Cache Authentication=False;Data Source={0};Mask Password=False;Mode=Share Deny None;Extended Properties=;Encrypt Password=False", pathDbf));
                oCon.Open();
                oCon.Close();
                oCon.ConnectionString = string.Format(@"Collating Sequence=RUSSIAN;User ID=;DSN=;Password=;Provider=VFPOLEDB.1;Cache Authentication=False;Data Source={0};Mask Password=False;Mode=Share Deny None;Extended Properties=;Encrypt Password=False", pathDbf);
            }
            string fields = "";
            string fields1 = "";
            DataSet nds = new DataSet("DSF");
            StringBuilder sb = new StringBuilder(500);
            int i1 = 0;




            foreach (DataTable dt in ds.Tables)
            {
                // The new name is also the .dbf file name, so table "data" is written to
                // c_data.dbf.
                dt.TableName = "c_" + dt.TableName;
                fields1 = "";
                sb = new System.Text.StringBuilder(500);
                sa2[i1] = dt.TableName;

                #region Fill fields
                foreach (DataColumn dc in dt.Columns)
                {



                    // Guid columns are left out of the create and select texts. Only the first
                    // row's cell is set to DBNull, and a table with no rows makes Rows[0] throw.
                    // The row-insert writers skip Guid columns on their own.
                    if (dc.DataType == typeof(Guid))
                    {
                        dt.Rows[0][dc] = DBNull.Value;
                    }
                    else
                    {
                        fields = fields + dc.ColumnName + ":" + dc.DataType.ToString() + ",";
                        string cn = dc.ColumnName;
                        string ct = dc.DataType.ToString();
                        string dt1 = "";

                        // Same type mapping and width rule as in exportAddDbf: Decimal becomes Y,
                        // and strings become Char(longest, at least 1) or Memo from 255 characters
                        // on.
                        switch (ct)
                        {
                            case "System.Int64":
                            case "System.Int32":
                            case "System.Int16":
                                dt1 = "Int";
                                break;
                            case "System.String":
                            case "System.Object":
                                {
                                    int l = 1;
                                    foreach (DataRow dr in dt.Rows)
                                    {
                                        if (dr[dc.ColumnName].ToString().Length > l)
                                        {
                                            l = dr[dc.ColumnName].ToString().Length;
                                        }
                                    }
                                    if (l < 255)
                                    {
                                        dt1 = string.Format("Char({0})", l);
                                    }
                                    else
                                    {
                                        dt1 = "Memo";
                                    }
                                    break;
                                }
                            case "System.Decimal":
                                dt1 = "Y";
                                break;
                            case "System.Boolean":
                                dt1 = "Logical";
                                break;
                            case "System.DateTime":
                                dt1 = "DateTime";
                                break;
                        }
                        fields1 = fields1 + "[" + cn + "] " + dt1 + " null,";
                        sb.AppendFormat("[{0}],", cn);
                    }
                    
                }
                #endregion

                // A table whose only columns are Guid columns leaves fields1 empty, and this
                // Substring(0, -1) throws.
                fields1 = fields1.Substring(0, fields1.Length - 1);

                string s = sb.ToString();
                s = s.Substring(0, s.Length - 1);
                string selCom = string.Format("select {1} from {0}", dt.TableName, s);

                sa[i1] = selCom;
                sa1[i1] = string.Format("create table {1}({0})", fields1, dt.TableName);
                comm1.CommandText = selCom;
                dapt1.SelectCommand = comm1;
                i1++;

            }

            

            // Snapshot taken after renaming and Guid clearing, used as the source for the ODBC
            // fallback in mode 0.
            nds = ds.Copy();

            

            // modify 19012009
            for (int t = 0; t < ds.Tables.Count; t++)
            {
                switch (exportMethod)
                {
                    // необходимый метод
                    case 0:
                        try {
                            // SaveDS rethrows any failure, including one from its own nested ODBC
                            // fallback, so the catch below runs for every error in mode 0.
                            SaveDS(ds, sa2[t], sa[t].Replace("[", "").Replace("]", ""), sa1[t], pathDbf, t);
                        }
                        catch (Exception ex)
                        {
                            Logger.Warn("Запуск ОДБЦ:"+ex.Message);
                            // Removes the half-written c_X.dbf (exact, case-sensitive name match)
                            // so that the ODBC create table can start on an empty folder entry.
                            DirectoryInfo di = new DirectoryInfo(pathDbf);

                            if (di.Exists)
                            {
                                FileInfo[] fi = di.GetFiles();

                                foreach (FileInfo fi1 in fi)
                                {
                                    if (fi1.Name == sa2[t] + ".dbf")
                                    {
                                            fi1.Delete();
                                    }
                                }
                            }
                            
                            // ODBC writes from the snapshot, with the OLE DB type "Y" replaced by
                            // "Currency" in the create text.
                            SaveDS1(nds, t, sa1[t].Replace(@" Y null", @" Currency null"));
                        }
                        break;
                    case 1:
                        SaveDSMode1(ds, sa2[t], sa[t].Replace("[", "").Replace("]", ""), sa1[t], pathDbf, t);
                        break;
                    case 2:
                        SaveDSMode2(ds, sa2[t], sa[t].Replace("[", "").Replace("]", ""), sa1[t], pathDbf, t);
                        break;
                    case 3:
                        SaveDSMode3(ds, sa2[t], sa[t].Replace("[", "").Replace("]", ""), sa1[t], pathDbf, t);
                        break;
                    case 4:
                        SaveDSMode4(ds, sa2[t], pathDbf, t);
                        break;
                    // Mode 5 behaves exactly like mode 4.
                    case 5:
                        SaveDSMode4(ds, sa2[t], pathDbf, t);
                        break;
                }

            }


            if (oCon != null && oCon.State == ConnectionState.Open)
            {
                oCon.Close();
            }


        }

        /// <summary>
        /// Same mapping as the create-table builders, except that Decimal becomes "Currency";
        /// unknown types give "". ("System.String", 20) gives "Char(20)", and ("System.String",
        /// 300) gives "Memo".
        /// </summary>
        public static string getStrFieldTypeName(string type, int max)
        {
            string typ = "";
            switch (type)
            {
                case "System.Int64":
                case "System.Int32":
                case "System.Int16":
                    typ = "Int";
                    break;
                case "System.String":
                case "System.Object":
                    if (max < 255)
                    {
                        typ = string.Format("Char({0})", max);
                    }
                    else
                    {
                        typ = "Memo";
                    }
                    break;
                case "System.Decimal":
                    typ = "Currency";
                    break;
                case "System.Boolean":
                    typ = "Logical";
                    break;
                case "System.DateTime":
                    typ = "DateTime";
                    break;
            }
            return typ;
        }

        /// <summary>
        /// Writes one table through DbfWriter in the order Init, AddField for each column,
        /// CreateTable, then AddRow, SetFieldValue and SaveRow for each row, then EndSave and
        /// Destroy. Values are passed as their ToString text, so DBNull becomes "". No header
        /// rewrite follows.
        /// </summary>
        private void SaveDSMode4(DataSet ds, string p, string pathDbf,int t)
        {
            Logger.Debug("Выгрузка через DexportDBF");
            Logger.Debug("Количество строк:" + ds.Tables[t].Rows.Count);
            DbfWriter dbf = new MyDBFClass();

            dbf.Init(pathDbf + "\\" + ds.Tables[t].TableName + ".dbf");

            foreach (DataColumn dc in ds.Tables[t].Columns)
            {
                // Non-string columns get 256, which the type mapping ignores. String and Object
                // columns start at 20 and grow to the longest non-null value, so 35 characters
                // give Char(35) and 260 give Memo.
                int max = 256;
                if (dc.DataType.ToString().Trim() == "System.String" || dc.DataType.ToString().Trim() == "System.Object")
                {
                    max = 20;
                    foreach (DataRow dr in ds.Tables[t].Rows)
                    {
                        if (dr[dc] != DBNull.Value && dr[dc].ToString().Length > max) max = dr[dc].ToString().Length;
                    }
                }

                // Guid and other unmapped types get an empty type name.
                dbf.AddField(dc.ColumnName, getStrFieldTypeName(dc.DataType.ToString(), max));
            }

            dbf.CreateTable();
            foreach (DataRow dr in ds.Tables[t].Rows)
            {
                dbf.AddRow();
                foreach (DataColumn dc in ds.Tables[t].Columns)
                {
                    dbf.SetFieldValue(dc.ColumnName, dr[dc].ToString());
                }
                dbf.SaveRow();
            }
            dbf.EndSave();
            dbf.Destroy();
            Logger.Debug("Завершение выгрузки через DexportDBF");
        }

        /// <summary>
        /// ODBC writer, used by mode 3 and as the fallback of mode 0. It writes the DSN that str_c
        /// names, creates the table, then inserts each row with its own command, opening and
        /// closing the connection for each row. Finally it copies the file through a "tmp" file,
        /// setting header byte 29 to 201 and re-encoding records from cp866 to windows-1251 when
        /// the byte differed.
        /// </summary>
        private void SaveDS1(DataSet DSF, int t, string foxCreateTables)
        {

            OdbcConnection OdCon = new OdbcConnection(str_c);
            // Must come before the first Open, because str_c points the driver at sss.dsn through
            // FILEDSN.
            writeDSN();


            {
                OdbcCommand OdCom = new OdbcCommand(foxCreateTables, OdCon);
                if (OdCon.State != ConnectionState.Open) OdCon.Open();

                OdCom.ExecuteNonQuery();

                if (OdCon.State != ConnectionState.Closed) OdCon.Close();

                foreach (DataRow dr in DSF.Tables[t].Rows)
                {
                    if (OdCon.State != ConnectionState.Open) OdCon.Open();
                    string fields = "";
                    string values = "";
                    OdCom = new OdbcCommand();
                    foreach (DataColumn dc in DSF.Tables[t].Columns)
                    {
                        if (dc.DataType == typeof(Guid)) continue;
                        fields = fields + "[" + dc.ColumnName + "],";
                        // Numbers and other types are written as literal text with commas turned
                        // into dots, so a decimal that prints as "12,5" is sent as 12.5; DBNull
                        // becomes the literal null.
                        if (dr[dc.ColumnName] != DBNull.Value)
                        {
                            if (dc.DataType.ToString() == "System.String" || dc.DataType.ToString() == "System.Object")
                            {
                                values = values + "?,";
                                // String values are sent as parameters. ODBC binds "?" markers by
                                // position, so the order of the additions must follow the column
                                // order; the names p0, p1 are only labels.
                                OdCom.Parameters.AddWithValue("p" + OdCom.Parameters.Count, dr[dc.ColumnName].ToString());
                            }
                            else
                                if (dc.DataType.ToString() == "System.DateTime")
                                {
                                    // The time part is cut at the first space, the rest is parsed
                                    // with the current culture and written as a whole-day OLE
                                    // Automation number.
                                    values += DateTime.Parse(dr[dc.ColumnName].ToString().Split(' ')[0]).ToOADate() + ",";
                                }
                                else
                                    values = values + dr[dc.ColumnName].ToString().Replace(',', '.') + ",";
                        }
                        else
                        {
                            values += "null,";
                        }
                    }
                    // fields and values drop their trailing comma; a row where every column is
                    // skipped as Guid would make these Substring calls throw.
                    fields = fields.Substring(0, fields.Length - 1);
                    values = values.Substring(0, values.Length - 1);
                    OdCom.CommandText = string.Format("Insert into {0}({1}) values({2})", DSF.Tables[t].TableName, fields, values);
                    OdCom.Connection = OdCon;
                    OdCom.ExecuteNonQuery();
                    if (OdCon.State != ConnectionState.Closed) OdCon.Close();
                }
            }

            #region Конвертация формата
            Boolean b1 = true;

            string path = pathDbf + "//" + DSF.Tables[t].TableName + ".dbf";

            if (System.IO.File.Exists(path) == true)
            {

                // открытие исходного дбф
                System.IO.FileStream fs = System.IO.File.Open(path, System.IO.FileMode.Open, System.IO.FileAccess.ReadWrite, System.IO.FileShare.ReadWrite);

                // открытие целевого дбф
                System.IO.FileStream fs1 = System.IO.File.Open(path+"tmp", System.IO.FileMode.CreateNew, System.IO.FileAccess.ReadWrite, System.IO.FileShare.ReadWrite);

                // считывание заголовка из исходного файла
                byte[] bytes = new byte[32];
                // The copy follows the same steps as convertDbfFormat: 31 header bytes, then
                // lenHead descriptor bytes, then records of lenRec bytes.
                fs.Read(bytes, 0, 31);

                // посчитка размера заголовка
                int lenHead = (bytes[8] + 255 * bytes[9]) - 32;

                // размер записи
                int lenRec = bytes[10] + 255 * bytes[11];

                // b1 records whether the header already held 201; when it did not, every record is
                // re-encoded in the loop below.
                if (bytes[29] != 201) { b1 = false; bytes[29] = 201; }

                // запись заголовка
                fs1.Write(bytes, 0, 31);


                // lenHead = bytes[8] + 255 * bytes[9] - 32; with bytes[8] = 97 and bytes[9] = 0
                // this is 65 descriptor bytes.
                bytes = new byte[lenHead + 1];

                // чтение поля прочитано
                fs.Read(bytes, 0, lenHead);

                // запись
                fs1.Write(bytes, 0, lenHead);

                // считывание последующего
                bytes = new byte[lenRec + 1];
                int rb;
                // A "tmp" file left over from an earlier run makes the CreateNew open above throw
                // IOException, ending the export of this table.
                while ((rb = fs.Read(bytes, 0, lenRec)) > 0)
                {
                    // запись после изменения кодировки
                    if (!b1) bytes = System.Text.Encoding.GetEncoding("windows-1251").GetBytes(System.Text.Encoding.GetEncoding("cp866").GetChars(bytes, 0, lenRec), 0, lenRec);
                    fs1.Write(bytes, 0, rb);
                }


                fs1.Close();

                fs.Close();
            }
            path = pathDbf + "//" + DSF.Tables[t].TableName + ".dbf";

            // The original file is deleted and the "tmp" copy takes its name.
            System.IO.File.Delete(path);

            System.IO.File.Move(path + "tmp", path);
            System.IO.File.Delete(path + "tmp");
            #endregion
        }


        /// <summary>
        /// Creates the table through OLE DB with RUSSIAN collation, after a probe open with MACHINE
        /// collation, then inserts each row through ODBC. Dates are sent as ctod() calls instead of
        /// numbers, and string values as positional parameters.
        /// </summary>
        private void SaveDS2(DataSet DSF, int t, string foxCreateTables, string path)
        {

            OdbcConnection OdCon = new OdbcConnection(str_c);
            OdCon.Open();
            OdCon.Close();
            OdCon = new OdbcConnection(str_c.Replace("Collate=Machine", "Collate=RUSSIAN"));
            OdbcCommand OdCom = new OdbcCommand(foxCreateTables, OdCon);
            string conPath = string.Format(@"Collating Sequence=MACHINE;User ID=;DSN=;Password=;Provider=VFPOLEDB.1;Cache Authentication=False;Data Source={0};Mask Password=False;Mode=Share Deny None;Extended Properties=;Encrypt Password=False",path);
            string conPath1 = string.Format(@"Collating Sequence=RUSSIAN;User ID=;DSN=;Password=;Provider=VFPOLEDB.1;Cache Authentication=False;Data Source={0};Mask Password=False;Mode=Share Deny None;Extended Properties=;Encrypt Password=False", path);


            OleDbConnection oCon = new OleDbConnection(conPath);
            oCon.Open();
            oCon.Close();
            oCon.ConnectionString = conPath1;
            OleDbCommand oCom = new OleDbCommand(foxCreateTables, oCon);
            oCon.Open();
            oCom.ExecuteNonQuery();
            oCon.Close();
                foreach (DataRow dr in DSF.Tables[t].Rows)
                {
                    if (OdCon.State != ConnectionState.Open) OdCon.Open();
                    string fields = "";
                    string values = "";
                    OdCom = new OdbcCommand();
                    foreach (DataColumn dc in DSF.Tables[t].Columns)
                    {
                        if (dc.DataType == typeof(Guid)) continue;
                        fields = fields + "[" + dc.ColumnName + "],";
                        if (dr[dc.ColumnName] != DBNull.Value)
                        {
                            if (dc.DataType.ToString() == "System.String" || dc.DataType.ToString() == "System.Object")
                            {
                                values = values + "?,";
                                OdCom.Parameters.AddWithValue("p" + OdCom.Parameters.Count, dr[dc.ColumnName].ToString());
                            }
                            else
                                if (dc.DataType.ToString() == "System.DateTime")
                                {
                                    // The date is written as ctod('...') using the current
                                    // culture's short date format, so the result depends on how
                                    // the target reads that format.
                                    values += string.Format("ctod('{0}'),", Convert.ToDateTime(dr[dc.ColumnName]).ToShortDateString());
                                }
                                else
                                    values = values + dr[dc.ColumnName].ToString().Replace(',', '.') + ",";
                        }
                        else
                        {
                            values += "null,";
                        }
                    }
                    fields = fields.Substring(0, fields.Length - 1);
                    values = values.Substring(0, values.Length - 1);
                    OdCom.CommandText = string.Format("Insert into {0}({1}) values({2})", DSF.Tables[t].TableName, fields, values);
                    OdCom.Connection = OdCon;
                    OdCom.ExecuteNonQuery();
                    if (OdCon.State != ConnectionState.Closed) OdCon.Close();
                }
            
        }

        /// <summary>
        /// Mode 0 writer. It creates the table through OLE DB, pushes the rows with a
        /// command-builder Update, reads the table back, and if the counts differ inserts the rows
        /// one by one. If the counts still differ, it deletes the file and falls back to SaveDS1.
        /// Any exception is rethrown to exportDataDbf, which runs its own ODBC fallback.
        /// </summary>
        private void SaveDS(DataSet ds, string tablename, string selCom, string crCom, string path, int t)
        {
            Logger.Debug("Выгрузка в стандартном режиме");
            Logger.Debug("Количество строк:" + ds.Tables[t].Rows.Count);
            
            string conPath = string.Format(@"Collating Sequence=MACHINE;User ID=;DSN=;Password=;Provider=VFPOLEDB.1;Cache Authentication=False;Data Source={0};Mask Password=False;Mode=Share Deny None;Extended Properties=;Encrypt Password=False", path);
            string conPath1 = string.Format(@"Collating Sequence=RUSSIAN;User ID=;DSN=;Password=;Provider=VFPOLEDB.1;Cache Authentication=False;Data Source={0};Mask Password=False;Mode=Share Deny None;Extended Properties=;Encrypt Password=False", path);
            try
            {
                OleDbConnection oCon = new OleDbConnection(conPath);
                // Probe open with MACHINE collation; the create, Update and read-back then run
                // with RUSSIAN collation on the same connection object.
                oCon.Open();
                oCon.Close();
                oCon.ConnectionString = conPath1;

                OleDbCommand oCom = new OleDbCommand(crCom, oCon);
                oCon.Open();
                oCom.ExecuteNonQuery();
                oCon.Close();


                OleDbCommand comm1 = new OleDbCommand(selCom, oCon);


                OleDbDataAdapter dapt1 = new OleDbDataAdapter(comm1);
                // The builder derives the INSERT from the bracket-free select text.
                // DataAdapter.Update inserts only rows in the Added state, so rows already
                // accepted produce no inserts, and the count check below catches that.
                OleDbCommandBuilder comm2= new OleDbCommandBuilder(dapt1);
                try
                {
                    // Errors from Update and from the row-by-row retry are logged here and
                    // rethrown, so they reach the caller and trigger the ODBC fallback there.
                    dapt1.Update(ds, tablename);
                    // Reads the new table back to compare row counts; for example 10 rows in ds
                    // and 0 read back triggers the row-by-row retry.
                    DataSet ds1 = new DataSet();
                    OleDbDataAdapter dapt = new OleDbDataAdapter("select * from " + tablename, oCon);
                    dapt.Fill(ds1);
                    if (ds1.Tables[0].Rows.Count != ds.Tables[tablename].Rows.Count)
                    {
                        Logger.Warn("Попытка построчного сохранения через OleDb: Update не сработал по неизвестной причине");
                        foreach (DataRow dr in ds.Tables[tablename].Rows)
                        {
                            OleDbCommand com = new OleDbCommand();
                            string fields = "";
                            string value = "";
                            foreach (DataColumn dc in ds.Tables[tablename].Columns)
                            {
                                if (dc.DataType == typeof(Guid)) continue;
                                fields += string.Format("[{0}],", dc.ColumnName);
                                if (dr[dc.ColumnName] != DBNull.Value)
                                {
                                    if (dc.DataType == System.Type.GetType("System.String") || dc.DataType == System.Type.GetType("System.Object"))
                                    {
                                        value += "?,";
                                        // OLE DB also binds "?" markers by position, so the
                                        // parameters are added in column order.
                                        com.Parameters.AddWithValue("?", dr[dc.ColumnName].ToString());
                                    }
                                    else
                                        if (dc.DataType.ToString() == "System.DateTime")
                                        {
                                            // As in SaveDS1, the time part is dropped and the date
                                            // is written as a whole-day OLE Automation number.
                                            value += DateTime.Parse(dr[dc.ColumnName].ToString().Split(' ')[0]).ToOADate() + ",";
                                        }
                                        else
                                            value += dr[dc.ColumnName].ToString().Replace(',', '.') + ",";
                                }

                                else
                                {
                                    value += "null,";
                                }
                            }
                            fields = fields.TrimEnd(',');
                            value = value.TrimEnd(',');
                            com.CommandText = string.Format("insert into {0}({1})values({2})", tablename, fields, value);
                            com.Connection = oCon;
                            oCon.Open();
                            com.ExecuteNonQuery();
                            oCon.Close();
                        }
                        ds1 = new DataSet();
                        dapt.Fill(ds1);
                        // After the retry the count is checked once more; a mismatch removes the
                        // file and writes the table through ODBC from ds itself.
                        if (ds1.Tables[0].Rows.Count != ds.Tables[tablename].Rows.Count)
                        {
                            Logger.Warn("Запуск ОДБЦ: Выгруженная через OleDb таблица пуста");
                            // pathDbf + tablename assumes pathDbf ends with a separator, which
                            // holds in the session case.
                            FileInfo fi = new FileInfo(pathDbf + tablename + ".dbf");
                            if (fi.Exists)
                            {
                                fi.Delete();
                            }

                            SaveDS1(ds, t, crCom.Replace(" Y null", " Currency null"));
                        }
                    }
                }
                catch (OleDbException ex)
                {
                    Logger.Error("Ошибка при выгрузке дбф", ex);
                    throw;
                }
                catch (Exception ex)
                {
                    Logger.Error("Ошибка при выгрузке дбф", ex);
                    throw;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            {

                // Header rewrite: byte 29 is set to 201 and the records are copied unchanged,
                // without the re-encoding that SaveDS1 does. If the ODBC fallback already ran, the
                // file is copied a second time here and stays the same.
                string path1 = pathDbf + "//" + tablename + ".dbf";


                #region Смена кодовой страницы в заголовке
                if (System.IO.File.Exists(path1) == true)
                {

                    // открытие исходной таблицы
                    System.IO.FileStream fs = System.IO.File.Open(path1, System.IO.FileMode.Open, System.IO.FileAccess.ReadWrite, System.IO.FileShare.ReadWrite);

                    // открытие таблицы, которую мы будет создавать
                    System.IO.FileStream fs1 = System.IO.File.Open(path1 + "tmp", System.IO.FileMode.CreateNew, System.IO.FileAccess.ReadWrite, System.IO.FileShare.ReadWrite);

                    // для записи заголовка исходной таблицы
                    byte[] bytes = new byte[32];
                    fs.Read(bytes, 0, 31);

                    // длина раздела полей описания
                    int lenHead = (bytes[8] + 255 * bytes[9]) - 32;

                    // длина раздела полей данных
                    int lenRec = bytes[10] + 255 * bytes[11];

                    // Only the header byte is changed here; the record bytes keep the encoding
                    // they were written with.
                    if (bytes[29] != 201)
                    {
                        bytes[29] = 201;
                    }

                    // запись данных заголовка
                    fs1.Write(bytes, 0, 31);


                    bytes = new byte[lenHead + 1];

                    // считываем поля описания таблицы
                    fs.Read(bytes, 0, lenHead);

                    // записываем в таблицу
                    fs1.Write(bytes, 0, lenHead);

                    // считывание полей данных
                    bytes = new byte[lenRec + 1];
                    int rb;
                    // Records are copied in lenRec-byte blocks until the source is exhausted, and
                    // the last partial block writes only rb bytes.
                    while ((rb = fs.Read(bytes, 0, lenRec)) > 0)
                    {
                        fs1.Write(bytes, 0, rb);
                    }




                    fs1.Close();

                    fs.Close();
                }

                // удалить исходную таблицу
                System.IO.File.Delete(path1);

                // заменить исходную таблицу на новую
                System.IO.File.Move(path1 + "tmp", path1);
                System.IO.File.Delete(path1 + "tmp");

                #endregion
            }
            Logger.Debug("Завершение выгрузки в стандартном режиме");
        }
        // Mode1 OleDB Update
        private void SaveDSMode1(DataSet ds, string tablename, string selCom, string crCom, string path, int t)
        {
            // Mode 1 writer. It creates the table and runs the command-builder Update only. Errors
            // from Update are logged and swallowed, so the header rewrite and the next table still
            // run, while errors while creating the table go back to the caller.
            Logger.Debug("Выгрузка через OleDB Update");
            Logger.Debug("Количество строк:" + ds.Tables[t].Rows.Count);
            try
            {
                string dataPath = path;
                string conPath = string.Format(@"Collating Sequence=MACHINE;User ID=;DSN=;Password=;Provider=VFPOLEDB.1;Cache Authentication=False;Data Source={0};Mask Password=False;Mode=Share Deny None;Extended Properties=;Encrypt Password=False", dataPath);
                string conPath1 = string.Format(@"Collating Sequence=RUSSIAN;User ID=;DSN=;Password=;Provider=VFPOLEDB.1;Cache Authentication=False;Data Source={0};Mask Password=False;Mode=Share Deny None;Extended Properties=;Encrypt Password=False", dataPath);
                OleDbConnection oCon = new OleDbConnection(conPath);
                oCon.Open();
                oCon.Close();
                oCon.ConnectionString = conPath1;


                OleDbCommand oCom = new OleDbCommand(crCom, oCon);
                oCon.Open();
                oCom.ExecuteNonQuery();
                oCon.Close();


                OleDbCommand comm1 = new OleDbCommand(selCom, oCon);


                OleDbDataAdapter dapt1 = new OleDbDataAdapter(comm1);
                OleDbCommandBuilder comm2 = new OleDbCommandBuilder(dapt1);
                try
                {
                    dapt1.Update(ds, tablename);
                    DataSet ds1 = new DataSet();
                    OleDbDataAdapter dapt = new OleDbDataAdapter("select * from " + tablename, oCon);
                    dapt.Fill(ds1);
                }
                catch (OleDbException ex)
                {
                    Logger.Error("Ошибка при выгрузке дбф", ex);
                }
                catch (Exception ex)
                {
                    Logger.Error("Ошибка при выгрузке дбф", ex);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }


            // pathDbf + tablename + ".dbf", with no separator added, unlike SaveDS.
            string path1 = pathDbf + tablename + ".dbf";


            if (System.IO.File.Exists(path1) == true)
            {

                #region Смена кодовой страницы в заголовке

                // открытие исходной таблицы
                System.IO.FileStream fs = System.IO.File.Open(path1, System.IO.FileMode.Open, System.IO.FileAccess.ReadWrite, System.IO.FileShare.ReadWrite);

                // открытие таблицы, которую мы будет создавать
                System.IO.FileStream fs1 = System.IO.File.Open(path1 + "tmp", System.IO.FileMode.CreateNew, System.IO.FileAccess.ReadWrite, System.IO.FileShare.ReadWrite);

                // для записи заголовка исходной таблицы
                byte[] bytes = new byte[32];
                fs.Read(bytes, 0, 31);

                // длина раздела полей описания
                int lenHead = (bytes[8] + 255 * bytes[9]) - 32;

                // длина раздела полей данных
                int lenRec = bytes[10] + 255 * bytes[11];

                // Same header rewrite as in SaveDS: byte 29 is set to 201 and the records are
                // copied unchanged.
                if (bytes[29] != 201)
                {
                    bytes[29] = 201;
                }

                // запись данных заголовка
                fs1.Write(bytes, 0, 31);


                bytes = new byte[lenHead + 1];

                // считываем поля описания таблицы
                fs.Read(bytes, 0, lenHead);

                // записываем в таблицу
                fs1.Write(bytes, 0, lenHead);

                // считывание полей данных
                bytes = new byte[lenRec + 1];
                int rb;
                while ((rb = fs.Read(bytes, 0, lenRec)) > 0)
                {
                    fs1.Write(bytes, 0, rb);
                }




                fs1.Close();

                fs.Close();

                // удалить исходную таблицу
                System.IO.File.Delete(path1);

                // заменить исходную таблицу на новую
                System.IO.File.Move(path1 + "tmp", path1);
                System.IO.File.Delete(path1 + "tmp");

                #endregion
            }
            Logger.Debug("Завершение выгрузки через OleDB Update");

        }
        // Mode2 OleDB Iteration
        private void SaveDSMode2(DataSet ds, string tablename, string selCom, string crCom, string path, int t)
        {
            // Mode 2 writer. It creates the table through OLE DB, then inserts each row with its
            // own command, opening and closing the connection for each row. Strings go in as
            // positional parameters, dates as whole-day OLE Automation numbers, and other values
            // as text with commas turned into dots.
            Logger.Debug("Выгрузка через OleDB Iteration");
            Logger.Debug("Количество строк:" + ds.Tables[t].Rows.Count);
            try
            {
                string dataPath = path;
                string conPath = string.Format(@"Collating Sequence=MACHINE;User ID=;DSN=;Password=;Provider=VFPOLEDB.1;Cache Authentication=False;Data Source={0};Mask Password=False;Mode=Share Deny None;Extended Properties=;Encrypt Password=False", dataPath);
                string conPath1 = string.Format(@"Collating Sequence=RUSSIAN;User ID=;DSN=;Password=;Provider=VFPOLEDB.1;Cache Authentication=False;Data Source={0};Mask Password=False;Mode=Share Deny None;Extended Properties=;Encrypt Password=False", dataPath);
                OleDbConnection oCon = new OleDbConnection(conPath);
                oCon.Open();
                oCon.Close();
                oCon.ConnectionString = conPath1;


                OleDbCommand oCom = new OleDbCommand(crCom, oCon);
                oCon.Open();
                oCom.ExecuteNonQuery();
                oCon.Close();


                // The whole loop shares one try. A failing row is logged and rethrown, so the
                // export stops and the caller sees the error.
                foreach (DataRow dr in ds.Tables[tablename].Rows)
                {
                    OleDbCommand com = new OleDbCommand();
                    string fields = "";
                    string value = "";
                    foreach (DataColumn dc in ds.Tables[tablename].Columns)
                    {
                        if (dc.DataType == typeof(Guid)) continue;
                        fields += string.Format("[{0}],", dc.ColumnName);
                        if (dr[dc.ColumnName] != DBNull.Value)
                        {
                            if (dc.DataType == System.Type.GetType("System.String") || dc.DataType == System.Type.GetType("System.Object"))
                            {
                                value += "?,";
                                com.Parameters.AddWithValue("?", dr[dc.ColumnName].ToString());
                            }
                            else
                                if (dc.DataType.ToString() == "System.DateTime")
                                {
                                    // The time part is dropped before parsing, so two values on
                                    // the same day are written as the same number.
                                    value += DateTime.Parse(dr[dc.ColumnName].ToString().Split(' ')[0]).ToOADate() + ",";
                                }
                                else
                                    value += dr[dc.ColumnName].ToString().Replace(',', '.') + ",";
                        }
                        else
                        {
                            value += "null,";
                        }
                    }
                    fields = fields.TrimEnd(',');
                    value = value.TrimEnd(',');
                    com.CommandText = string.Format("insert into {0}({1})values({2})", tablename, fields, value);
                    com.Connection = oCon;
                    oCon.Open();
                    com.ExecuteNonQuery();
                    oCon.Close();
                }
            }
            catch (OleDbException ex)
            {
                Logger.Error("Ошибка при выгрузке дбф", ex);
                throw;
            }
            catch (Exception ex)
            {
                Logger.Error("Ошибка при выгрузке дбф", ex);
                throw;
            }
            // This rewrite runs only after all rows were inserted, since any failure above is
            // rethrown.
            string path1 = pathDbf + tablename + ".dbf";


            if (System.IO.File.Exists(path1) == true)
            {

                #region Смена кодовой страницы в заголовке

                // открытие исходной таблицы
                System.IO.FileStream fs = System.IO.File.Open(path1, System.IO.FileMode.Open, System.IO.FileAccess.ReadWrite, System.IO.FileShare.ReadWrite);

                // открытие таблицы, которую мы будет создавать
                System.IO.FileStream fs1 = System.IO.File.Open(path1 + "tmp", System.IO.FileMode.CreateNew, System.IO.FileAccess.ReadWrite, System.IO.FileShare.ReadWrite);

                // для записи заголовка исходной таблицы
                byte[] bytes = new byte[32];
                fs.Read(bytes, 0, 31);

                // длина раздела полей описания
                int lenHead = (bytes[8] + 255 * bytes[9]) - 32;

                // длина раздела полей данных
                int lenRec = bytes[10] + 255 * bytes[11];

                // Byte 29 is set to 201 and the records are copied unchanged, as in modes 0 and 1.
                if (bytes[29] != 201)
                {
                    bytes[29] = 201;
                }

                // запись данных заголовка
                fs1.Write(bytes, 0, 31);


                bytes = new byte[lenHead + 1];

                // считываем поля описания таблицы
                fs.Read(bytes, 0, lenHead);

                // записываем в таблицу
                fs1.Write(bytes, 0, lenHead);

                // считывание полей данных
                bytes = new byte[lenRec + 1];
                int rb;
                while ((rb = fs.Read(bytes, 0, lenRec)) > 0)
                {
                    fs1.Write(bytes, 0, rb);
                }




                fs1.Close();

                fs.Close();

                // удалить исходную таблицу
                System.IO.File.Delete(path1);

                // заменить исходную таблицу на новую
                System.IO.File.Move(path1 + "tmp", path1);
                System.IO.File.Delete(path1 + "tmp");

                #endregion
            }
            Logger.Debug("Завершение выгрузки через OleDB Iteration");

        }
        // Mode3 ODBC Iteration
        private void SaveDSMode3(DataSet ds, string tablename, string selCom, string crCom, string path, int t)
        {
            // Mode 3 writer. It delegates to SaveDS1 with the Y type replaced by Currency, then
            // runs the header rewrite once more; str_c is saved before the call and restored after
            // it.
            Logger.Debug("Выгрузка через ODBC Iteration");
            Logger.Debug("Количество строк:" + ds.Tables[t].Rows.Count);
            string strtemp = str_c;
            // SaveDS1 already sets byte 29 and re-encodes when needed, so the pass below finds 201
            // and copies the records unchanged.
            SaveDS1(ds, t, crCom.Replace(" Y null", " Currency null"));

            string path1 = pathDbf + tablename + ".dbf";


            if (System.IO.File.Exists(path1) == true)
            {

                #region Смена кодовой страницы в заголовке

                // открытие исходной таблицы
                System.IO.FileStream fs = System.IO.File.Open(path1, System.IO.FileMode.Open, System.IO.FileAccess.ReadWrite, System.IO.FileShare.ReadWrite);

                // открытие таблицы, которую мы будет создавать
                System.IO.FileStream fs1 = System.IO.File.Open(path1 + "tmp", System.IO.FileMode.CreateNew, System.IO.FileAccess.ReadWrite, System.IO.FileShare.ReadWrite);

                // для записи заголовка исходной таблицы
                byte[] bytes = new byte[32];
                fs.Read(bytes, 0, 31);

                // длина раздела полей описания
                int lenHead = (bytes[8] + 255 * bytes[9]) - 32;

                // длина раздела полей данных
                int lenRec = bytes[10] + 255 * bytes[11];

                if (bytes[29] != 201)
                {
                    bytes[29] = 201;
                }

                // запись данных заголовка
                fs1.Write(bytes, 0, 31);

                
                bytes = new byte[lenHead+1];

                // считываем поля описания таблицы
                fs.Read(bytes, 0, lenHead);

                // записываем в таблицу
                fs1.Write(bytes, 0, lenHead);

                // считывание полей данных
                bytes = new byte[lenRec+1];
                int rb;
                while ((rb = fs.Read(bytes, 0, lenRec)) > 0)
                {
                    fs1.Write(bytes, 0, rb);
                }




                fs1.Close();

                fs.Close();

                // удалить исходную таблицу
                System.IO.File.Delete(path1);

                // заменить исходную таблицу на новую
                System.IO.File.Move(path1 + "tmp", path1);
                System.IO.File.Delete(path1 + "tmp");

                #endregion
            }

            // Puts back the connection string captured before the ODBC export.
            str_c = strtemp;
            Logger.Debug("Завершение выгрузки через ODBC Iteration");
        }
    }
}
