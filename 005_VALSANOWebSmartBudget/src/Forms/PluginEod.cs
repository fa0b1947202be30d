/*
 * Fetches a package of document files from a remote service for a document code and a links
 * string, unpacks the returned bytes into a DataTable, and writes each row's text to a file in a
 * folder the user picks. Empty links are logged and skipped. A service or unpack failure is
 * logged, shown to the user and ends the call. The folder dialog appears only after the data has
 * arrived.
 */
#region
using System;
using System.Data;
using System.IO;
using System.Windows.Forms;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.KSCommon;
using VALSANO.Web.SmartBudget.KSPrimary;
#endregion
namespace VALSANO.Web.SmartBudget.Forms
{
    class PluginEod
    {
        public string Links { set; get; }


        public void SaveFile(string docCode, string stringLinks)
        {
            if (Misc.IsStringEmpty(stringLinks))
            {
                ClientLogger.Debug("Отсутствуют линки документов");
                return;
            }

            // Links holds the last non-empty value passed in, and that value is sent to the
            // service.
            Links = stringLinks;           
            var getServiceResult = global::KSCommon.Services.ServiceWrapper.GetService(SmartClientSettings.ConnectionString);
            if (CommonUtils.ShowErrMsg(getServiceResult, "Ошибка получения посылки"))
                return;

            DataTable dataFile;
            global::KSCommon.Services.ServerResult serverResult;
            try
            {
                serverResult = getServiceResult.Service.GetEdeFileText(SmartClientSettings.ConnectionString, docCode, Links);

                if (CommonUtils.ShowErrMsg(serverResult, "Ошибка получения посылки. "))
                {
                    ClientLogger.Error(string.Format("Ошибка на сервисе при получении данных. {0}", serverResult.L));
                    return;
                }

                // A result that is not a ServerQueryResult throws InvalidCastException here, which
                // the catch below reports.
                byte[] data = ((global::KSCommon.Services.ServerQueryResult)serverResult).D as byte[];
                dataFile = Misc.UnPackData<DataTable>(data);
            }
            catch (Exception exception)
            {
                ClientLogger.Error("Ошибка получения данных с сервиса. ", exception);
                CommonUtils.ShowErrMsg(global::KSCommon.Services.ServiceWrapper.GetResultObject(null, exception), "Ошибка получения посылки. ");
                return;
            }
            FolderBrowserDialog folder = 
            new FolderBrowserDialog{Description = "Укажите каталог для сохранения посылки"} ;
            if (folder.ShowDialog() != DialogResult.OK)
                return;
            StreamWriter file = null;
            try
            {
                // The trailing separator stops the prefix check from accepting a sibling folder,
                // such as "C:\out2" for the base "C:\out".
                string basePath = Path.GetFullPath(folder.SelectedPath);
                if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
                    basePath += Path.DirectorySeparatorChar;
                foreach (DataRow curRow in dataFile.Rows)
                {
                    string fileName = Path.GetFullPath(string.Format("{0}{1}{2}", folder.SelectedPath, System.IO.Path.DirectorySeparatorChar, curRow["FILENAME"]));
                    // A row whose FILENAME resolves outside the chosen folder, such as "..\x.txt",
                    // is logged and skipped.
                    if (!fileName.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
                    {
                        ClientLogger.Error(string.Format("Недопустимое имя файла посылки: {0}", curRow["FILENAME"]));
                        continue;
                    }
                    // Each file is written in windows-1251 and overwrites any existing file. The
                    // variable is cleared after closing so that finally only closes a writer left
                    // open by a failed Write.
                    file = new StreamWriter(fileName, false, System.Text.Encoding.GetEncoding("windows-1251"));
                    file.Write(curRow["text"].ToString());                   
                    file.Close();
                    file = null;
                }
            }
            catch (Exception exct)
            {
                ClientLogger.Error("Ошибка сохранения файлов. ", exct);
                CommonUtils.ShowErrMsg(global::KSCommon.Services.ServiceWrapper.GetResultObject(null, exct), "Ошибка сохранения файлов. ");
            }
            finally
            {
                if (file != null)
                    file.Close();
            }
        }
    }
}
