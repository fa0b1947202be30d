/*
 * Reads and writes uploaded files on disk for the web application. It resolves the upload and
 * temporary directories from the current request's server paths or environment variables, loads a
 * file into a byte array, saves bytes as a new primary-document file or a temporary file, and
 * appends bytes to an existing file. Each I/O method opens one FileStream and disposes it in
 * finally. On failure it logs through Logger and returns null, or an error text for AppendFile,
 * instead of throwing. The save methods open with CreateNew, so an existing file is never
 * overwritten.
 */
using System;
using System.IO;
using VALSANO.Web.SmartBudget.KSPrimary;
using System.Data.SqlClient;
using System.Web;

namespace VALSANO.Web.SmartBudget.Services
{
    public sealed class FileService
    {

        /// <summary>
        /// Путь где сохраняются все файлы загруженные с диалоговых окон
        /// </summary>
        public static string DefaultSaveDirectory
        {
            get
            {
                // Maps "uploads" against the current request, so this needs HttpContext.Current to
                // be set. The trailing separator lets callers append a file name directly.
                return string.Format(
                    "{0}{1}", 
                    HttpContext.Current.Server.MapPath("uploads"), 
                    Path.DirectorySeparatorChar
                    );
            }
        }

        /// <summary>
        /// Временная директория
        /// </summary>
        public static string TemporaryDirectory
        {
            get
            {
                // Falls back from TMP to TEMP, then to a "temp" folder under the application.
                string tempDir = Environment.ExpandEnvironmentVariables("%TMP%");
                if (Misc.IsStringEmpty(tempDir))
                    tempDir = Environment.ExpandEnvironmentVariables("%TEMP%");

                if (Misc.IsStringEmpty(tempDir))
                    tempDir = HttpContext.Current.Server.MapPath("temp");                

                // Trim strips separators from both ends, then exactly one is appended, so
                // "C:\Temp\" and "C:\Temp" both become "C:\Temp\".
                tempDir = string.Concat(tempDir.Trim(Path.DirectorySeparatorChar), Path.DirectorySeparatorChar);

                return tempDir;
            }
        }

        public static byte[] LoadFromPathFile(string path, string fileName)
        {
            string fullFilePath = "";
            FileStream fs = null;
            try
            {
                // Trims spaces and slashes where path and name meet, so "C:\data\ " with "/a.pdf"
                // joins to "C:\data\a.pdf" with a single separator.
                char[] TRIM = new char[] { ' ', '/', '\\' };
                fullFilePath = string.Format("{0}{1}{2}", path.TrimEnd(TRIM), Path.DirectorySeparatorChar, fileName.TrimStart(TRIM));
                fs = new FileStream(fullFilePath, FileMode.Open, FileAccess.Read, FileShare.Read);
                FileInfo filinfo = new FileInfo(fullFilePath);

                // The buffer is sized from the file length, and the whole file is read with one
                // Read call.
                byte[] buffer = new byte[filinfo.Length];
                fs.Read(buffer, 0, buffer.Length);
                return buffer;
            }
            catch (Exception ex)
            {
                // Any error is logged here and the method returns null, so callers must check for
                // null.
                Logger.Error(string.Format("Ошибка открытия файла {0}", fullFilePath), ex);
            }
            finally
            {
                if (fs != null) fs.Dispose();
            }
            return null;
        }

        /// <summary>
        /// Сохраняет файл по пути для первичных документов
        /// </summary>
        /// <param name="connectionString"></param>
        /// <param name="bytes"></param>
        /// <param name="filepath">Исходное имя файла</param>
        /// <returns>Путь записанного файла</returns>
        public static string SavePrimary(string connectionString, byte[] bytes, string filepath)
        {
            // Only the bare file name from the incoming path is kept and passed to
            // DocumentService. The loop keeps asking for a new path until it gets one with no file
            // at it.
            string filename = Path.GetFileName(filepath);

            // получаем новый путь, пока такого пути не существует
            do { filepath = DocumentService.GetPrimarySavePath(connectionString, filename); }
            while (File.Exists(filepath));
            
            FileStream fs = null;
            try
            {
                // если директории, куда записывается файл, то мы создаем ее
                string dir = Path.GetDirectoryName(filepath);
                // Creates the target folder first, because FileStream does not create missing
                // directories.
                if (!Directory.Exists(dir))
                    Directory.CreateDirectory(dir);

                // CreateNew throws if a file appeared at this path after the existence check. That
                // error is caught below, logged, and the method returns null.
                fs = new FileStream(filepath, FileMode.CreateNew, FileAccess.Write, FileShare.None);
                fs.Write(bytes, 0, bytes.Length);
                
                Logger.Debug(string.Format("Сохранили файл {0} по пути {1}", filename, filepath));

                return filepath;
            }
            catch (Exception ex)
            {
                Logger.Error(string.Format("Ошибка при записи файла {0}", filepath), ex);
            }
            finally
            {
                if (fs != null) fs.Dispose();
            }

            return null;
        }

        /// <summary>
        /// Writes one line at each of four levels and returns a status text. Levels turned off in
        /// the log config are skipped by Logger without error, so the success text does not prove
        /// every line was written.
        /// </summary>
        public static string LogTest()
        {
            try
            {
                Logger.Debug("Тест записи в лог " + DateTime.Now);
                Logger.Info("Тест записи в лог " + DateTime.Now);
                Logger.Warn("Тест записи в лог " + DateTime.Now);
                Logger.Error("Тест записи в лог " + DateTime.Now);
                return "Тесты успешно пройдены";
            }
            catch (Exception exc)
            {
                return "Ошибка сохранения в лог. " + exc.Message;
            }
        }

        /// <summary>
        /// Сохраняет файл во временную директорию
        /// </summary>
        /// <param name="fileName">Имя файла без пути</param>
        /// <param name="bytes">Массив с данными</param>
        /// <returns>Путь записанного файла</returns>
        public static string SaveTemporary(string fileName, byte[] bytes)
        {
            // Builds temp directory + new GUID + separator + name + ".tmp", e.g. "C:\Temp\" + guid
            // + "\" + "report.xlsx.tmp". Each file therefore gets its own GUID-named subfolder,
            // which is created below.
            string FORMAT = "{0}{1}{2}{3}.tmp";
            string filepath = string.Format(FORMAT, TemporaryDirectory, Guid.NewGuid(), Path.DirectorySeparatorChar, Path.GetFileName(fileName));
            while (File.Exists(filepath)) { };

            FileStream fs = null;
            try
            {
                // если директории, куда записывается файл, то мы создаем ее
                string dir = Path.GetDirectoryName(filepath);
                if (!Directory.Exists(dir))
                    Directory.CreateDirectory(dir);

                fs = new FileStream(filepath, FileMode.CreateNew, FileAccess.Write, FileShare.None);
                fs.Write(bytes, 0, bytes.Length);
                                
                Logger.Debug(string.Format("Создали временный файл по пути {0}", filepath));

                return filepath;
            }
            catch (Exception ex)
            {
                Logger.Error(string.Format("Ошибка при записи файла {0}", filepath), ex);
            }
            finally
            {
                if (fs != null) fs.Dispose();
            }

            return null;
        }

        /// <summary>
        /// Returns an empty string on success, or an error text on failure.
        /// </summary>
        public static string AppendFile(string fileName, byte[] bytes)
        {
            FileStream fs = null;
            try
            {
                // Checks for the file first because FileMode.Append would otherwise create it. The
                // ArgumentException is caught below and turned into the returned error text.
                if (!File.Exists(fileName))
                    throw new System.ArgumentException("Файл не найден.", "fileName");

                fs = new FileStream(fileName, FileMode.Append, FileAccess.Write, FileShare.None);
                fs.Write(bytes, 0, bytes.Length);

                return "";
            }
            catch (Exception ex)
            {
                Logger.Error(string.Format("Ошибка при добавлении в файл {0}", fileName), ex);
                return "Ошибка при добавлении в файл.";
            }
            finally
            {
                if (fs != null) fs.Dispose();
            }
        }
    }
}
