/*
 * Runs the administrative actions of the budget web service, and lets only a user whose account
 * row marks them as a complex administrator do so. MakeWork chains three optional steps: it raises
 * a cache counter kept in appSettings, empties the "temp" folder and compares the primary-file
 * folder with the paths stored in the database. CheckCacheVersion later reports the raised counter
 * to clients whose version is lower. RemovePrimaryFiles takes the paths the client sends back from
 * that comparison, deletes them inside the primary root and prunes empty folders. Errors come back
 * as a failed ServerQueryResult carrying the exception message and are also logged.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Web;
using VALSANO.Web.SmartBudget.KSPrimary;
using Microsoft.ApplicationBlocks.Data;

namespace VALSANO.Web.SmartBudget.Services
{
    /// <summary>
    /// сервис административных задач
    /// </summary>
    public static class AdminService
    {
        #region Константы
        /// <summary>
        /// имя настройки web.config для управления кэшем
        /// </summary>
        private const string CACHE_SETTING = "CacheCounter";

        #endregion

        #region Функции
        /// <summary>
        /// проверить, является ли пользователь комплексным администратором
        /// </summary>
        public static bool IsComplexAdmin(string cS)
        {
            // GetUserData returns null when the query yields no table, when the login is not in
            // the list or when parsing fails, and each of these counts as no admin rights.
            UserData ud = Utils.GetUserData(cS);
            if(ud == null) return false;
            return ud.IsComplexAdmin;    
        }

        /// <summary>
        /// выполнение задач
        /// </summary>
        /// <param name="connectionString"></param>
        /// <param name="clearUserCache"></param>
        /// <param name="clearTemporary"></param>
        /// <param name="checkPrimary"></param>
        /// <returns></returns>
        public static ServerQueryResult MakeWork(string connectionString, bool clearUserCache, bool clearTemporary, bool checkPrimary)
        {
            // IsComplexAdmin runs before the try, so a database error raised inside GetUserData
            // leaves MakeWork as an exception rather than a failed result. For a non-admin none of
            // the flags has any effect.
            if(!IsComplexAdmin(connectionString)) return new ServerQueryResult(null, true);//вызывающие not authorized не перехватывают
            try
            {
                // Missing or non-numeric stored values read as 0, so the first increment writes 1.
                // A stored 5 becomes 6, and CheckCacheVersion then answers 6 to any client holding
                // less than 6.
                if(clearUserCache)
                    SetCacheValue(GetCacheValue() + 1);
                // ClearTemporaryFiles catches and logs its own errors, so a failure there never
                // stops the primary check that follows.
                if(clearTemporary)
                    ClearTemporaryFiles();

                // This is the only branch that returns data. The cache and temp steps have already
                // run, so they stay done even if the check throws.
                if(checkPrimary)
                {
                    DataSet ds = CheckPrimaryList(connectionString);

                    // The serialized and compressed DataSet holds one table, "files", that lists
                    // files found on disk but not in the database.
                    return new ServerQueryResult(Misc.SerializeAndCompress(ds), true);
                }

                //чистить пока нечего

                return new ServerQueryResult(null, true);
            }
            catch (Exception ex)
            {
                // Connection parameters are appended through Utils.GetConnParams, which yields an
                // empty string instead of throwing when the string cannot be parsed.
                Logger.Error("Ошибка выполнения административных задач. " + Utils.GetConnParams(connectionString), ex);

                // The failure result carries only ex.Message. Any step that finished before the
                // exception is not rolled back.
                return new ServerQueryResult(null, false, "", ex.Message);
            }
        }

        /// <summary>
        /// получить значение кэша из файла web.config
        /// </summary>
        /// <returns></returns>
        private static int GetCacheValue()
        {
            // GetWebConfigSettingValue returns "" when the section or key is missing or the read
            // fails, so all those cases end up as 0 here.
            string val = Utils.GetWebConfigSettingValue(CACHE_SETTING);
            if(Misc.IsStringEmpty(val)) return 0;

            int res;
            if(!int.TryParse(val, out res))
                return 0;

            return res;
        }

        /// <summary>
        /// записать значение кэша в файл web.config
        /// </summary>
        /// <param name="val"></param>
        private static void SetCacheValue(int val)
        {
            // A false return, caused by a missing appSettings collection or a failed write, is
            // only logged. The caller carries on as if the value had been stored.
            if(!Utils.SetWebConfigSettingValue(CACHE_SETTING, val.ToString()))
                Logger.Error("Ошибка записи в  настройку CacheCounter значения " + val);
        }

        /// <summary>
        /// очистить временные файлы
        /// </summary>
        private static void ClearTemporaryFiles()
        {
            // The relative "temp" path is resolved against the current request and sits outside
            // the try, so without an HttpContext the exception reaches MakeWork's catch.
            string path = HttpContext.Current.Server.MapPath("temp");

            try
            {
                if (!Directory.Exists(path))
                {
                    Logger.Debug("Папка временных файлов не существует. Очищать нечего.");
                    return;
                }

                // Subfolders are removed recursively first and the loose files after them. The
                // temp folder itself is kept.
                string[] dirs = Directory.GetDirectories(path);
                foreach (string curDir in dirs)
                {
                    var di = new DirectoryInfo(curDir);
                    di.Delete(true);
                }

                string[] fls = Directory.GetFiles(path);
                foreach (string curFile in fls)
                {
                    File.Delete(curFile);
                }
            }
            catch (Exception ex)
            {
                // The first failed deletion stops the remaining ones but is not rethrown, so
                // MakeWork still reports success.
                Logger.Error("Ошибка очистки временных файлов. ", ex);
            }
        }

        /// <summary>
        /// проверить версию кэша
        /// </summary>
        /// <param name="version"></param>
        /// <returns></returns>
        public static ServerQueryResult CheckCacheVersion(int version)
        {
            try
            {
                // Server counter 7 against client 5 returns 7 and tells the client to reset.
                // Counter 5 against client 7 writes 7 and returns 0. Equal values return 0.
                int ver = GetCacheValue();

                //кэширование (т.е. в web.config есть параметр со значением выше, чем у пользователя
                if(ver > version)
                    return new ServerQueryResult(ver, true);

                //пользователь обновлял параметр и клиент прслал новое значение
                if (ver < version)
                    SetCacheValue(version); // перезаписываем вдруг кто поправил

                //сбрасывать кэширование не нужно
                return new ServerQueryResult(0, true);
            }
            catch (Exception ex)
            {
                Logger.Error("Ошибка проверки версии кэша. ", ex);

                // -1 together with the failure flag lets a caller tell an error apart from the 0
                // that means no reset is needed.
                return new ServerQueryResult(-1, false, "", ex.Message);
            }
        }
        #endregion

        #region первичные файлы

        /// <summary>
        /// проверка первичных файлов
        /// </summary>
        /// <returns></returns>
        private static DataSet CheckPrimaryList(string connectionString)
        {
            // If the root folder does not exist, Directory.GetDirectories in GetFilesList throws
            // and MakeWork turns that into a failed result.
            string path = DocumentService.GetPrimaryRootPath();
            // Keys are lower-cased relative paths and values keep the on-disk spelling, so the
            // comparison ignores case but the report shows real names.
            SortedDictionary<string, string> filesInDir = GetFilesList(path);

            //получение списка путей к файлам
            DataSet dsPaths = SqlHelper.ExecuteDataset(connectionString, CommandType.Text, 
                "declare @obj int " +
                "set @obj = dbo.obj_id('URL_PRIMARY_IMAGE') " +
                "select distinct value as path from rem1_app where object=@obj order by path asc", 
                Utils.ExtSqlCmdTimeout(connectionString));

            //очищаем от пробелов начальный и конжечный слэш и переводим в нижний регистр 
            //для последующего сравнения без учета регистра
            char[] trmSlash = { Path.DirectorySeparatorChar };

            //создаем структуру для неименющихся файлов
            DataSet dsResult = new DataSet();
            //в 0-ой таблице будут пути к недостающим файлам
            dsResult.Tables.Add("files");
            // All three columns are untyped strings. The loop below fills path with the on-disk
            // spelling and nodb with "1".
            dsResult.Tables[0].Columns.Add("path");
            dsResult.Tables[0].Columns.Add("nofile");
            dsResult.Tables[0].Columns.Add("nodb");
            
            dsResult.AcceptChanges();

            //проходим по списку файлов в БД
            foreach (DataRow drowPath in dsPaths.Tables[0].Rows)
            {
                // Each database value is normalised the same way as the keys: outer spaces and
                // leading or trailing separators are removed and the text is lower-cased. For
                // example " \dir\sub\Scan.PDF " becomes "dir\sub\scan.pdf".
                string pathKey = drowPath["path"].ToString().Trim().Trim(trmSlash).ToLower();
                // Database paths with no file on disk are simply ignored. Only files left in the
                // dictionary, on disk but not in the database, are reported.
                if (filesInDir.ContainsKey(pathKey))
                    filesInDir.Remove(pathKey);
            }

            //формируем таблицу наборов данных о файлах, которые есть в папке но не в БД
            foreach (string key in filesInDir.Keys)
            {
                // Keys come from a SortedDictionary, so the rows are ordered by lower-cased path.
                DataRow drwNew = dsResult.Tables[0].NewRow();
                drwNew["path"] = filesInDir[key];
                drwNew["nodb"]= "1";
                dsResult.Tables[0].Rows.Add(drwNew);
            }
            
            // AcceptChanges marks every added row as unchanged before the set is serialized.
            dsResult.AcceptChanges();
            return dsResult;
        }

        /// <summary>
        /// получить список файлов, вложенных в папке
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        private static SortedDictionary<string, string> GetFilesList(string path)
        {
            //результат обработки
            SortedDictionary<string, string> res = new SortedDictionary<string, string>();

            //список вложенных папок (первый уровень)
            string[] dirs1 = Directory.GetDirectories(path);
            //очищаем от пробелов начальный и конжечный слэш
            char[] trmSlash = { Path.DirectorySeparatorChar };
            // Exactly three depths are scanned: files in the root, files in each first-level
            // folder and files in each second-level folder. Files nested deeper are not listed.
            foreach (string dir1 in dirs1)
            {
                string[]dirs2 = Directory.GetDirectories(dir1);
                foreach (string dir2 in dirs2)
                {
                    string[] files = Directory.GetFiles(dir2);
                    foreach (string file in files)
                    {
                        // The root prefix is cut off and the separator left at the front is
                        // trimmed. With root C:\prim, the file C:\prim\a\b\x.pdf yields a\b\x.pdf.
                        string fileName = file.Substring(path.Length, file.Length - path.Length).Trim(trmSlash);
                        // Add throws ArgumentException when two relative paths differ only in
                        // letter case, and that aborts the whole check.
                        res.Add(fileName.ToLower(), fileName);
                    }
                }

                //определяем имена файлов в папках 1-го уровня
                string[] files1 = Directory.GetFiles(dir1);
                foreach (string file in files1)
                {
                    string fileName = file.Substring(path.Length, file.Length - path.Length).Trim(trmSlash);
                    res.Add(fileName.ToLower(), fileName);
                }
            }

            //определяем имена файлов в корне
            string[] files2 = Directory.GetFiles(path);
            foreach (string file in files2)
            {
                string fileName = file.Substring(path.Length, file.Length - path.Length).Trim(trmSlash);
                res.Add(fileName.ToLower(), fileName);
            }

            return res;
        }

        /// <summary>
        /// удаление первичных файлов
        /// </summary>
        /// <param name="compressedPaths"></param>
        /// <returns></returns>
        public static ServerQueryResult RemovePrimaryFiles(byte[] compressedPaths)
        {
            try
            {
                // The expected input is the relative path values produced by CheckPrimaryList,
                // unpacked into a string array.
                string[] paths = Misc.UnPackData<string[]>(compressedPaths);

                //определяем папку первичных файлов в БД
                string primRoot = DocumentService.GetPrimaryRootPath();
                // A separator is appended before GetFullPath and then enforced at the end, so
                // rootFull ends in exactly one separator. The prefix test below therefore cannot
                // match a sibling such as prim2 for a root named prim.
                string rootFull = Path.GetFullPath(primRoot + Path.DirectorySeparatorChar);
                if (!rootFull.EndsWith(Path.DirectorySeparatorChar.ToString()))
                    rootFull += Path.DirectorySeparatorChar;

                //удаляем файлы (только внутри папки первичных файлов)
                foreach (string path in paths)
                {
                    // GetFullPath resolves ".." segments, so a path like ..\x resolves outside the
                    // root, fails the case-insensitive prefix test and is skipped. File.Delete
                    // does not throw for a file that no longer exists.
                    string fullPath = Path.GetFullPath(primRoot + Path.DirectorySeparatorChar + path.Trim(Path.DirectorySeparatorChar));
                    if (!fullPath.StartsWith(rootFull, StringComparison.OrdinalIgnoreCase))
                    {
                        Logger.Error("Путь вне папки первичных файлов пропущен: " + path);
                        continue;
                    }
                    File.Delete(fullPath);
                }

                //удаляем папки верхнего уровня, если они пусты (похоже @database тоже появляется как папка уровня 0)
                string[] dirs0 = Directory.GetDirectories(primRoot);
                foreach (string d0 in dirs0)
                {
                    // A folder whose Misc.GetDirectorySize is 0 is deleted recursively together
                    // with any empty subfolders it contains.
                    if(Misc.GetDirectorySize(d0) == 0)
                    {
                        Directory.Delete(d0, true);
                    }
                    else
                    {
                        //папки 1-го уровня
                        string[] dirs1 = Directory.GetDirectories(d0);
                        foreach (string d1 in dirs1)
                        {
                            if(Misc.GetDirectorySize(d1) == 0)
                            {
                                Directory.Delete(d1, true);
                            }
                        }
                    }
                }

                // Any exception, including one from a single delete, skips the remaining paths and
                // the pruning. Files deleted before it stay deleted.
                return new ServerQueryResult(null, true);
            }
            catch (Exception ex)
            {
                Logger.Error("Ошибка удаления первичных файлов. ", ex);

                return new ServerQueryResult(null, false, "", ex.Message);
            }
        }

        #endregion
    }
}
