/*
 * Signs, checks and unsigns document files offline with the CDigSigClass crypto component and a
 * remote service, then shows an HTML protocol of the outcome. SignOffDoc and CheckOffDocSign load
 * per-document rows into the shared static m_paths. Signing then runs as two background steps: a
 * service check that keeps only signable rows, and a signing pass. Each step runs behind a modal
 * wait form that its completion handler closes. Status text is written into the m_paths rows
 * themselves, so the protocol built from m_paths shows every row's result, and the last protocol
 * is kept for LastOffDocSign.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Text;
using System.Text.RegularExpressions;
using System.ComponentModel;
using VALSANO.Web.SmartBudget.Forms;
using VALSANO.Web.SmartBudget.KSPrimary;
using VALSANO.Web.SmartBudget.DocumentClasses;
using VALSANO.Web.SmartBudget.KSCommon;
using VALSANO.Web.SmartBudget.BrateVik;
using VALSANO.Web.SmartBudget.Classes;
using VALSANO.Web.SmartBudget.KSBase;
using KSCommon.Services;
using System.IO;
using KSCrypto;

namespace VALSANO.Web.SmartBudget.Plugins
{
	public class OfflineDocPlugins
	{
        /// <summary>
        /// Positions in each m_paths row, matching the order of the field list in InitPaths; the
        /// file path has no index here and is read as the row's last element (file_name).
        /// </summary>
        private const int INDEX_LINK = 0;
        private const int INDEX_SQUERY_OBJECT = 1;
        private const int INDEX_SIGNCOUNT = 2;
        private const int INDEX_SIGNNAMES = 3;
        private const int INDEX_STATUS = 4;

        /// <summary>
        /// Wait dialog shown modally while a background step runs; each completion handler hides
        /// and closes it, which ends the ShowDialog call that opened it.
        /// </summary>
        private static VALSANO.Web.SmartBudget.Forms.FormMessage m_messageForm = null;

        /// <summary>
        /// One string row per selected document, shared by all the handlers below and by the
        /// protocol builder; every InitPaths call replaces it.
        /// </summary>
        private static String[][] m_paths = null;
        private static void InitPaths(DocumentList docList, String[] docLinks)
        {
            m_paths = PluginUtils.GetListFieldsValues(docList, docLinks, new string[] { "link", "squery_object", "sig_count", "sig_names", "status", "date", "date_exec", "doc_name", "name_bp", "file_name" });
        }

        /// <summary>
        /// Takes a comma-separated link list, loads its rows, and starts the check step with
        /// m_paths as its argument; the modal wait form blocks here until that step's completion
        /// handler closes it.
        /// </summary>
        protected static object SignOffDoc(String selectedLinks, DocumentList docList)
        {
            if (Misc.IsStringEmpty(selectedLinks))
                return null;
            
            string[] aSelectedLinks = selectedLinks.Split(new char[] { ',' });

            InitPaths(docList, aSelectedLinks);
            
            if (m_paths == null || m_paths.Length == 0)
            {
                ClientLogger.Error("Не найдены файлы по указанным линкам");
                return null;
            }

            m_messageForm = new FormMessage("Ждите", "Получение данных");
            
            Utils.StartToWork(new DoWorkEventHandler(prepareDataWork), new RunWorkerCompletedEventHandler(prepareDataComplete), m_paths);

            m_messageForm.ShowDialog();

            return null;
        }
        /// <summary>
        /// Runs in the background and filters rows. A row passes when its file exists, the service
        /// reports a maximum sign level for its object, the document has fewer signatures than
        /// that, and the service confirms the next level. Rows that fail keep only a status message
        /// and stay out of the result.
        /// </summary>
        private static void prepareDataWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                string[][] paths = (string[][])e.Argument;

                List<string[]> resultPaths = new List<string[]>();

                ServerGetResult getService = ServiceWrapper.GetService(SmartClientSettings.ConnectionString);
                if (! getService.S)
                throw new Exception(getService.L);

                foreach (string[] path in paths)
                {
                    // The last field, file_name, is the local path to sign.
                    string filePath = path[path.Length - 1].Trim();
                    if (! File.Exists(filePath))
                    {
                        path[INDEX_STATUS] = "Файл не найден.";
                        continue;
                    }
                    
                    ServerQueryResult result = getService.Service.GetSignLevel(SmartClientSettings.ConnectionString, path[INDEX_SQUERY_OBJECT]);
                    if (!result.S)
                    {
                        path[INDEX_STATUS] = String.Format("Ошибка подписывания. {0}", getService.U);
                        continue;
                    }

                    int maxCount;
                    if (!Int32.TryParse(result.D as string, out maxCount))
                    {
                        ClientLogger.Error("Не удалось определить уровень подписывания.");
                        path[INDEX_STATUS] = "Ошибка подписывания.";
                        continue;
                    }

                    int currentCount;
                    if (Misc.IsStringEmpty(path[INDEX_SIGNCOUNT]) || !Int32.TryParse(path[INDEX_SIGNCOUNT], out currentCount))
                        currentCount = 0;
                    // For example sig_count "1" with a maximum of 2 goes on to check level 2,
                    // while sig_count "2" stops here; an empty or unparsable count counts as 0.
                    if (currentCount >= maxCount)
                    {
                        ClientLogger.Error("Документ уже подписан необходимым количеством подписей.");
                        path[INDEX_STATUS] = "Документ уже подписан необходимым количеством подписей.";
                        continue;
                    }
                    result = getService.Service.CheckSignLevel(SmartClientSettings.ConnectionString, currentCount + 1);
                    if (!result.S)
                    {
                        ClientLogger.Error(String.Format("Ошибка проверки на сервисе. {0}", getService.L));
                        path[INDEX_STATUS] = String.Format("Пользователь не имеет {0} уровня подписи.", currentCount + 1);
                        continue;
                    }

                    bool check = (bool)result.D;
                    if (!check)
                    {
                        path[INDEX_STATUS] = String.Format("Ошибка подписывания. {0}", result.U);
                        continue;
                    }

                    resultPaths.Add(path);
                }

                // Result slots: [0] holds the passing rows, which are the same arrays held in
                // m_paths; [1] holds the crypto settings result; [2] is a slot for the
                // certificate, filled in later. On an exception slot 0 is null and slot 1 carries
                // the error result.
                e.Result = new object[] { resultPaths.ToArray(), CryptoSettings.GetCryptoSettings(), null };
            }
            catch (Exception ex)
            {
                ClientLogger.Error("Ошибка получения данных. ", ex);
                e.Result = new object[]{null, ServiceWrapper.GetResultObject(null, ex), null};
            }
        }

        /// <summary>
        /// Closes the wait form and stops on an error result or a missing certificate ID. Otherwise
        /// it selects the certificate and reuses the result array as the argument of the signing
        /// step, shown behind another wait form.
        /// </summary>
        private static void prepareDataComplete(object sender, RunWorkerCompletedEventArgs e)
        {
            if (m_messageForm != null)
            {
                m_messageForm.Hide();
                m_messageForm.Close();
            }

            object[] result = (object[])e.Result; 
            
            if (CommonUtils.ShowErrMsg(result[1] as ServerResult, "Ошибка получения данных."))
                return;

            // Slot 1 holds a ServerQueryResult whose data is the CryptoSettings object.
            CryptoSettings crySettings = (CryptoSettings)((ServerQueryResult)result[1]).D;

            if (Misc.IsStringEmpty(crySettings.CertID))
            {
                ClientLogger.Error("Не задан сертификат для подписывания.");

                MessageBox.Show("Не задан сертификат для подписывания. ", "Ошибка",
                                MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            try
            {
                CDigSigClass digSig = new CDigSigClass();
                string certificate = digSig.SelectCertificate(crySettings.CertID);
                // Slot 1 now holds the settings themselves and slot 2 the selected certificate,
                // the shape filesSignWork reads.
                result[1] = crySettings;
                result[2] = certificate;
            }
            catch (Exception ex)
            {
                ClientLogger.Error("Ошибка получения сертификата. ", ex);

                MessageBox.Show("Ошибка получения сертификата. ", "Ошибка",
                                MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            m_messageForm = new VALSANO.Web.SmartBudget.Forms.FormMessage("Ждите", "Подписывание данных");
            
            Utils.StartToWork(new DoWorkEventHandler(filesSignWork), new RunWorkerCompletedEventHandler(filesSignComplete), result);

            m_messageForm.ShowDialog();
        }
        /// <summary>
        /// Signs each passing row's file with the chosen certificate, increments its signature
        /// count and appends the certificate ID to the signer list. It then records the new count,
        /// names, link and signature file path on the service. A row's failures only set its status
        /// and move on to the next row.
        /// </summary>
        private static void filesSignWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                ServerGetResult getService = ServiceWrapper.GetService(SmartClientSettings.ConnectionString);
                if (!getService.S)
                    throw new Exception(getService.L);

                object[] data = (object[])e.Argument;

                string[][] docsFiles = (string[][])data[0];
                CryptoSettings crySettings = (CryptoSettings)data[1];
                string certificate = (string)data[2];
                
                CDigSigClass digSig = new CDigSigClass();

                foreach (string[] docFiles in docsFiles)
                {
                    string filePath = docFiles[docFiles.Length - 1].Trim();

                    int currentCount;
                    if (Misc.IsStringEmpty(docFiles[INDEX_SIGNCOUNT]) || !Int32.TryParse(docFiles[INDEX_SIGNCOUNT], out currentCount))
                        currentCount = 0;

                    // A file that already carries signatures has them verified first, on a copy,
                    // so a bad existing signature stops the row before another is added.
                    if (currentCount > 0)
                    {
                        string mess = VerifyFile("Ошибка подписывания.", getService.Service, filePath, false);
                        if (! Misc.IsStringEmpty(mess))
                        {
                            docFiles[INDEX_STATUS] = mess;
                            continue;
                        }
                    }

                    try
                    {
                        digSig.SignFile(filePath, certificate);
                        currentCount++;
                    }
                    catch(System.Runtime.InteropServices.COMException exc)
                    {
                        string lastErr = digSig.GetLastError();
                        ClientLogger.Error("Ошибка подписывания. " + lastErr, exc);
                        
                        docFiles[INDEX_STATUS] = "Ошибка подписывания. " + lastErr;
                        continue;
                    }
                    catch (Exception exc)
                    {
                        ClientLogger.Error("Ошибка подписывания. ", exc);
                        docFiles[INDEX_STATUS] = "Ошибка подписывания. ";
                        continue;
                    }

                    
                    // Signer names form a comma list: an empty list becomes the certificate ID,
                    // and "A" with ID "B" becomes "A,B".
                    if (Misc.IsStringEmpty(docFiles[INDEX_SIGNNAMES]))
                        docFiles[INDEX_SIGNNAMES] = crySettings.CertID;
                    else
                        docFiles[INDEX_SIGNNAMES] += "," + crySettings.CertID;

                    // The signed output is taken to be the source path plus ".p7s"; if saving on
                    // the service fails that file is deleted, and on success the unsigned source
                    // file is deleted instead.
                    string resultFilePath = filePath + ".p7s";
                    try
                    {
                        ServerQueryResult ret = getService.Service.SaveAuttonomSign(SmartClientSettings.ConnectionString, currentCount.ToString(), docFiles[INDEX_SIGNNAMES], docFiles[INDEX_LINK], resultFilePath);
                        if (!ret.S)
                            throw new Exception(ret.L);
                    }
                    catch (Exception exc)
                    {
                        ClientLogger.Error("Ошибка сохранения подписи. ", exc);
                        
                        docFiles[INDEX_STATUS] = "Ошибка подписывания. ";
                        File.Delete(resultFilePath);
                        continue;
                    }

                    docFiles[INDEX_STATUS] = String.Format("Наложена ЭЦП, сертификат '{0}'. Установлен признак готовности к отправке.", crySettings.CertID);

                    File.Delete(filePath);
                }
            }
            catch (Exception exc)
            {
                ClientLogger.Error("Ошибка подписания файлов", exc);
                e.Result = null;
            }
            
        }

        /// <summary>
        /// Closes the wait form and shows the signing protocol modally, built from m_paths so it
        /// includes rows that failed the check step.
        /// </summary>
        private static void filesSignComplete(object sender, RunWorkerCompletedEventArgs e)
        {
            if (m_messageForm != null)
            {
                m_messageForm.Hide();
                m_messageForm.Close();
            }

            FormPrint protocolForm = new FormPrint(GetAutonomSignHtml("Результат подписывания"), false) { Text = "Протокол подписывания" };
            protocolForm.ShowDialog();
            protocolForm.Dispose();
        }

        /// <summary>
        /// Builds an HTML page with the header and one table row per m_paths entry, stores it in
        /// m_autonomProtocol and returns it.
        /// </summary>
        private static string GetAutonomSignHtml(string header)
        { 
            StringBuilder sb = new StringBuilder("<HTML><HEAD><STYLE type=\"text/css\">.myClass {font-family: 'Arial',sans-serif; font-size: 9pt; color:black}</STYLE></HEAD><BODY>");

		    sb.Append(String.Format("<P class=myClass><B><LEFT>{0}</LEFT></B></P>", header));

            string[] resColumns = new string[] { "Результат", "Дата", "Дата выгрузки", "Наименование", "Наименование бюджетополучателя", "Файл"};
		    
		    sb.Append(String.Format("<TABLE class=myClass border=1 frame=border><COLGROUP span=\"{0}\" width=\"0*\">", resColumns.Length));
		    sb.Append("<TR>");
		    foreach (string cap in resColumns)
			    sb.AppendFormat("<TH NOWRAP class=myClass>{0}", cap);
		    sb.Append("</TR>");

            foreach (string[] row in m_paths)
            {
		        sb.Append("<TR>");
                // Cells run from the status field to the row's end: status, date, date_exec,
                // doc_name, name_bp and file_name, the six columns named in resColumns.
                for(int i = INDEX_STATUS; i < row.Length; i++)
                    sb.Append(String.Format("<TD>{0}</TD>", row[i]));
                sb.Append("</TR>");
            }

            return (m_autonomProtocol = sb.Append("</TABLE></BODY></HTML>").ToString());
        }
        /// <summary>
        /// Last protocol built, shown again by LastOffDocSign; empty until a protocol has been
        /// generated.
        /// </summary>
        static string m_autonomProtocol = "";

        /// <summary>
        /// Verifies one signed file and returns an empty string on success, or the error message
        /// with any crypto error text appended. The verification level comes from the service's
        /// revocation-list setting; a service failure returns errMess without verifying.
        /// </summary>
        private static string VerifyFile(string errMess, KSSmartService serv, string path, bool decrypt)
        {
            int level;
            try
            {
                ServerQueryResult result = serv.CheckRevocationList(SmartClientSettings.ConnectionString);
                if (!result.S)
                {
                    ClientLogger.Error("Ошибка на сервисе при получении настройки. " + result.L);
                    return errMess;
                }

                string strLevel = (string)result.D;
                // Only the text before the first '#' is the level: "2#x" gives 2, and an
                // unparsable value falls back to level 1.
                strLevel = strLevel.Split(new char[] { '#' })[0];
                if (!Int32.TryParse(strLevel, out level))
                    level = 1;
            }
            catch (Exception exc)
            {
                ClientLogger.Error("Ошибка получения настройки. ", exc);
                return errMess;
            }

            CDigSigClass digSig = new CDigSigClass();
            try
            {
                string filePath = path;
                // Without decrypt the check runs on a uniquely named copy, leaving the file at
                // path as it is.
                if (! decrypt)
                {
                    filePath = Utils.GetUniqueFileName(path);
                    File.Copy(path, filePath);
                }
                digSig.VerifyFile(filePath, level);
            }
            catch (System.Runtime.InteropServices.COMException exc)
            {
                string lastErr = digSig.GetLastError();
                
                ClientLogger.Error(errMess + lastErr, exc);
                return errMess + lastErr;
            }
            catch (Exception exc)
            {
                ClientLogger.Error(errMess, exc);
                return errMess;
            }

            return "";
        }

        /// <summary>
        /// Checks every signature level of the selected files, or in unsign mode processes only the
        /// outermost level in place. Each row's outcome is written to its status and the protocol
        /// is shown. A failed service connection or any other exception ends the whole run with an
        /// error box and no protocol.
        /// </summary>
        protected static object CheckOffDocSign(String selectedLinks, DocumentList docList, bool unsignMode)
        {
            try
            {
                if (Misc.IsStringEmpty(selectedLinks))
                    return null;

                string[] aSelectedLinks = selectedLinks.Split(new char[] { ',' });

                InitPaths(docList, aSelectedLinks);

                if (m_paths == null || m_paths.Length == 0)
                {
                    ClientLogger.Error("Не найдены файлы по указанным линкам");
                    return null;
                }

                ServerGetResult getService = ServiceWrapper.GetService(SmartClientSettings.ConnectionString);

                foreach (string[] path in m_paths)
                {
                    string filePath = path[path.Length - 1];
                    if (!File.Exists(filePath))
                    {
                        path[INDEX_STATUS] = "Файл " + filePath + " не найден.";
                        continue;
                    }

                    int currentCount;
                    // Here a missing count is also 0, and an unsigned file is reported rather than
                    // checked.
                    if (!Int32.TryParse(path[INDEX_SIGNCOUNT], out currentCount))
                        currentCount = 0;
                    if (currentCount == 0)
                    {
                        path[INDEX_STATUS] = String.Format("Файл {0} не подписан.", filePath);
                        continue;
                    }

                    // The path must hold one "p7s" per signature: "doc.xml.p7s.p7s" splits into
                    // three parts, matching a count of 2.
                    string[] tmpAr = Regex.Split(filePath, "p7s");
                    if ((tmpAr.Length - 1) != currentCount)
                    {
                        path[INDEX_STATUS] = String.Format("Файл {0} не соотвествует указанному числу подписей {1}", filePath, currentCount);
                        continue;
                    }

                    if (!getService.S)
                        throw new Exception("Ошибка на сервисе. " + getService.L);

                    string decryptFilePath = filePath;
                    if (!unsignMode)
                    {
                        // Check mode works on a copy in its own folder, so the inner files of each level stay beside it.
                        decryptFilePath = Path.Combine(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")), Path.GetFileName(filePath));
                        Directory.CreateDirectory(Path.GetDirectoryName(decryptFilePath));
                        File.Copy(filePath, decryptFilePath);
                    }
                    int i;
                    // Levels are handled from the outermost down; a failure sets the status and
                    // breaks with i above zero, so the success message below is skipped.
                    for (i = currentCount; i > 0; i--)
                    {
                        string errinfo;
                        if (unsignMode)
                            errinfo = String.Format("При снятии подписи уровня {0} произошла ошибка. ", i);
                        else
                            errinfo = String.Format("При проверке подписи уровня {0} произошла ошибка. ", i);

                        string mess = VerifyFile(errinfo, getService.Service, decryptFilePath, true);
                        
                        if (! Misc.IsStringEmpty(mess))
                        {
                            path[INDEX_STATUS] = mess;
                            break;
                        }

                        // Dropping the trailing ".p7s" names the file of the next inner level, so
                        // "doc.xml.p7s.p7s" becomes "doc.xml.p7s".
                        decryptFilePath = decryptFilePath.Substring(0, decryptFilePath.Length - 4);
                        
                        if (unsignMode)
                        {
                            // Unsign mode stops after the outermost level; setting i to 0 marks it
                            // as a success for the check below.
                            i = 0;
                            break;
                        }
                    }

                    if (i == 0)
                        path[INDEX_STATUS] = unsignMode ? String.Format("ЭЦП  уровня {0} снята.", currentCount) : "Все наложенные подписи верны.";
                }
                
                string prHeader = unsignMode ? "Результат снятия подписи" : "Результат проверки";
                
                FormPrint protocolForm = new FormPrint(GetAutonomSignHtml(prHeader), false) { Text = prHeader };
                protocolForm.ShowDialog();
            }
            catch (Exception e)
            {
                ClientLogger.Error("Ошибка проверки подписи. ", e);
                MessageBox.Show("Ошибка проверки подписи.", "Ошибка",
                                MessageBoxButtons.OK, MessageBoxIcon.Error);
            }


            return null;
        }

        /// <summary>
        /// Shows the last stored protocol again, or does nothing when none has been built.
        /// </summary>
        public static object LastOffDocSign(String selectedLinks)
        {
            if (Misc.IsStringEmpty(m_autonomProtocol))
                return null;
            FormPrint protocolForm = new FormPrint(m_autonomProtocol, false) { Text = "Протокол" };
            protocolForm.ShowDialog();
            return null;
        }
	}
}
