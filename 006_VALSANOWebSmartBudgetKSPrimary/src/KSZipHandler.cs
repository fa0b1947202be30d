/*
 * Packs and unpacks data with SharpZipLib: whole files or folder trees into ZIP archives and back,
 * and raw byte arrays into deflate streams for in-memory transfer. ZipDirectory walks a tree
 * through the recursive AddZippedDirToStream. UnZipToDirectory writes entries back under an output
 * folder, checking each target with IsPathInsideDirectory first. Zip and GetUNZippedCRC32 compute
 * the same CRC-32 over a file's full contents, so their results can be compared. Compress and
 * Decompress form a pair, used by Misc to pack serialized objects, and several methods show file
 * errors in a Windows Forms message box and return a marker value instead of throwing.
 */
using System;
using System.IO;
using ICSharpCode.SharpZipLib.Checksum;
using ICSharpCode.SharpZipLib.Zip;
using System.Windows.Forms;
using ICSharpCode.SharpZipLib.Zip.Compression.Streams;
using ICSharpCode.SharpZipLib.Zip.Compression;

namespace VALSANO.Web.SmartBudget.KSPrimary
{
    /// <summary>
    /// Every member is static and works only on its arguments and the file system, so calls need no
    /// set-up and no order.
    /// </summary>
    public static class KSZipHandler
    {
        /// <summary>
        /// Расчитывает контрольную сумму не сжатого файла.
        /// </summary>
        /// <param name="inputFileName">Полный путь к файлу</param>
        public static long GetUNZippedCRC32(string inputFileName)
        {
            // Returns 0 for a null, blank or missing path; an empty file also yields 0, because
            // the CRC-32 of no bytes is 0.
            if (inputFileName == null || string.IsNullOrEmpty(inputFileName.Trim()) || !File.Exists(inputFileName))
                return 0;

            FileStream inputFS = null;

            try
            {
                inputFS = File.OpenRead(inputFileName);

                // The whole file is loaded into one buffer sized from the stream length, so memory
                // use grows with file size.
                byte[] inputBuffer = new byte[inputFS.Length];

                inputFS.Read(inputBuffer, 0, inputBuffer.Length);

                inputFS.Close();

                Crc32 crc32 = new Crc32();

                // Reset puts the checksum in its start state before the single Update over the
                // full buffer; Value then holds the CRC-32, e.g. the ASCII text 123456789 gives
                // 0xCBF43926.
                crc32.Reset();

                crc32.Update(inputBuffer);

                return crc32.Value;
            }
            catch (IOException ioe)
            {
                // These three failure kinds are shown to the user and the method falls through to
                // return 0; any other exception type propagates to the caller.
                MessageBox.Show(string.Format(@"Ошибка открытия файла {0} 
 {1} ", inputFileName, ioe.Message));
            }
            catch (System.Security.SecurityException se)
            {
                MessageBox.Show(string.Format(@"Ошибка открытия файла {0} 
 {1} ", inputFileName, se.Message));
            }
            catch (System.UnauthorizedAccessException uae)
            {
                MessageBox.Show(string.Format(@"Ошибка открытия файла {0} 
 {1} ", inputFileName, uae.Message));
            }
            finally
            {
                // Closing here covers the path where opening or reading threw before the Close in
                // the try; closing an already closed stream is harmless.
                if (inputFS != null)
                    inputFS.Close();
            }

            return 0;
        }

        /// <summary>
        /// Добавление каталога в архив
        /// </summary>
        /// <param name="basePath">Базовый путь</param>
        /// <param name="dirPath">Добавляемый каталог</param>
        /// <param name="zipOutputStream">Выходной поток</param>
        private static void AddZippedDirToStream(string basePath, string dirPath, ZipOutputStream zipOutputStream)
        {
            // ZipDirectory and the recursion both pass the same basePath, so every visited path
            // starts with it; the check stops a direct call with an unrelated folder.
            if (!dirPath.StartsWith(basePath))
                throw new ArgumentException("Путь к сжимаемому каталогу должен быть в basePath", "dirPath");

            // Entry names are paths relative to basePath: with basePath C:\data and dirPath
            // C:\data\sub, dirName is \sub, which becomes the folder entry sub\ after trimming and
            // appending the separator. The top-level call yields an empty name, so the root itself
            // gets no entry.
            string dirName = dirPath.Substring(basePath.Length);
            
            ZipEntry entry;

            if (!string.IsNullOrEmpty(dirName.Trim()))
            {
                entry = new ZipEntry(string.Format(@"{0}{1}", dirName.Trim(Path.DirectorySeparatorChar),
                                                   Path.DirectorySeparatorChar));
                entry.DateTime = DateTime.Now;
                // A folder entry carries no data, so its size is 0 and nothing is written after
                // PutNextEntry.
                entry.Size = 0;

                zipOutputStream.PutNextEntry(entry);
            }

            // Subfolders are added before this folder's files, depth first, so a folder's nested
            // content precedes its own files in the archive.
            string[] childDirs = Directory.GetDirectories(dirPath);
            
            foreach (string childDir in childDirs)
                AddZippedDirToStream(basePath, childDir, zipOutputStream);

            string[] files = Directory.GetFiles(dirPath);

            foreach (string file in files)
            {
                FileStream inputFS = null;

                try
                {
                    inputFS = File.OpenRead(file);

                    byte[] inputBuffer = new byte[inputFS.Length];
                    inputFS.Read(inputBuffer, 0, inputBuffer.Length);

                    // Files are named the same way as folders: C:\data\sub\a.txt becomes
                    // sub\a.txt, keeping the local separator inside the name.
                    string path = file.Substring(basePath.Length);
                    
                    entry = new ZipEntry(path.Trim(Path.DirectorySeparatorChar));
                    entry.DateTime = DateTime.Now;
                    // Size comes from the stream length, read before the stream is closed.
                    entry.Size = inputFS.Length;

                    inputFS.Close();

                    // Each file's data follows its PutNextEntry call; the next PutNextEntry closes
                    // the previous entry.
                    zipOutputStream.PutNextEntry(entry);

                    zipOutputStream.Write(inputBuffer, 0, inputBuffer.Length);
                }
                finally
                {
                    if (inputFS != null)
                        inputFS.Close();
                }
            }
        }

        /// <summary>
        /// Архивирует каталог
        /// </summary>
        /// <param name="dirPath">Каталог для архивирования</param>
        /// <param name="zipFileName">Имя возможного архива</param>
        /// <param name="password">Пароль</param>
        public static bool ZipDirectory(string dirPath, string zipFileName, string password)
        {
            // Returns false without creating anything when the source folder is blank or missing,
            // or the archive name is blank; any later failure throws, since this method has no
            // catch.
            if (dirPath == null || string.IsNullOrEmpty(dirPath.Trim()) || !Directory.Exists(dirPath) ||
                zipFileName == null || string.IsNullOrEmpty(zipFileName.Trim()))
                return false;

            ZipOutputStream zipOutputStream = null;

            try
            {
                // File.Create replaces an existing archive of the same name.
                zipOutputStream = new ZipOutputStream(File.Create(zipFileName));
                zipOutputStream.SetLevel(5);
                
                // A password is applied only when it has non-blank text; with one, entries are
                // written encrypted.
                if (!string.IsNullOrEmpty(password) && !string.IsNullOrEmpty(password.Trim()))
                    zipOutputStream.Password = password;

                // Level 6 is the level in force when entries are written, replacing the 5 set
                // above.
                zipOutputStream.SetLevel(6);

                // Passing dirPath as both base and current folder makes every entry name relative
                // to the folder being zipped.
                AddZippedDirToStream(dirPath, dirPath, zipOutputStream);

                // Finish writes the central directory that ends the archive; Close in finally then
                // releases the file.
                zipOutputStream.Finish();
            }
            finally
            {
                if (zipOutputStream != null)
                    zipOutputStream.Close();
            }

            // Reached only when no exception left the try.
            return true;
        }

        /// <summary>
        /// Распаковывает ZIP-архив
        /// </summary>
        /// <param name="zipFileName">Файл ZIP-архива</param>
        /// <param name="dirPath">Выходной каталог</param>
        /// <param name="password">Пароль</param>
        public static bool UnZipToDirectory(string zipFileName, string dirPath, string password)
        {
            // Unlike ZipDirectory, the output folder need not exist yet; it is created below.
            if (dirPath == null || string.IsNullOrEmpty(dirPath.Trim()) || zipFileName == null ||
                string.IsNullOrEmpty(zipFileName.Trim()) || !File.Exists(zipFileName))
                return false;

            ZipEntry entry = null;
            string currentFile = null;

            try
            {
                // FileMode.Open fails if the archive disappeared after the existence check; that
                // exception is caught below and reported.
                using (ZipInputStream s = new ZipInputStream(File.Open(zipFileName, FileMode.Open)))
                {
                    // The password has to be set before the first GetNextEntry so that encrypted
                    // entries can be read.
                    if (!string.IsNullOrEmpty(password) && !string.IsNullOrEmpty(password.Trim()))
                        s.Password = password;

                    if (!Directory.Exists(dirPath))
                        Directory.CreateDirectory(dirPath);

                    while ((entry = s.GetNextEntry()) != null)
                    {
                        // Entries whose names end in a separator count as folders: '/', as zip tools
                        // write them, or '\', as ZipDirectory names them on Windows.
                        if (entry.IsDirectory)
                        {
                            // Folder entries are rebuilt under the output folder with separators
                            // trimmed from the name, e.g. output C:\out and entry sub\ give
                            // C:\out\sub.
                            string path = string.Format(@"{0}{1}{2}", dirPath.TrimEnd(Path.DirectorySeparatorChar),
                                                        Path.DirectorySeparatorChar,
                                                        entry.Name.Trim(Path.DirectorySeparatorChar));
                            // Each target is checked before anything is created for it, so a name
                            // such as ..\x is rejected, and the exception ends the whole
                            // extraction through the catch below, returning false.
                            if (!IsPathInsideDirectory(dirPath.TrimEnd(Path.DirectorySeparatorChar), path))
                                throw new IOException(string.Format("Элемент архива {0} указывает за пределы выходного каталога", entry.Name));
                            if (!Directory.Exists(path))
                                Directory.CreateDirectory(path);
                            continue;
                        }

                        // File targets keep the entry name as stored, so a nested name like
                        // sub\a.txt lands in C:\out\sub\a.txt.
                        currentFile = string.Format(@"{0}{1}{2}", dirPath.TrimEnd(Path.DirectorySeparatorChar),
                                                    Path.DirectorySeparatorChar, entry.Name);

                        if (!IsPathInsideDirectory(dirPath.TrimEnd(Path.DirectorySeparatorChar), currentFile))
                            throw new IOException(string.Format("Элемент архива {0} указывает за пределы выходного каталога", entry.Name));

                        // The parent folder is created when needed, because a file entry may come
                        // before its folder entry, or the archive may hold no folder entries at
                        // all.
                        if (!Directory.Exists(Path.GetDirectoryName(currentFile)))
                        {
                            Directory.CreateDirectory(Path.GetDirectoryName(currentFile));
                        }

                        FileStream s2 = null;

                        try
                        {
                            s2 = File.Create(currentFile);

                            int size = 2048;
                            byte[] data = new byte[size];

                            // An entry recorded with size 0 gets an empty file without any read;
                            // otherwise data is copied in 2048-byte chunks until Read returns 0 at
                            // the end of that entry.
                            bool cancel = (entry.Size == 0);

                            while (!cancel)
                            {
                                size = s.Read(data, 0, data.Length);

                                if (size > 0)
                                    s2.Write(data, 0, size);
                                else
                                    break;
                            }
                        }
                        finally
                        {
                            if (s2 != null)
                                s2.Close();
                        }
                    }
                }

                return true;
            }
            catch (Exception e)
            {
                // Any exception, including a failed path check, is shown in a message box and
                // turned into false; files extracted before it stay on disk.
                MessageBox.Show(string.Format(@"Ошибка распаковки файла {0}, {1}  
 {2} ", zipFileName, dirPath, e.Message));

                return false;
            }
        }

        /// <summary>
        /// Проверяет, что путь находится внутри каталога
        /// </summary>
        private static bool IsPathInsideDirectory(string baseDir, string path)
        {
            // root always ends in exactly one separator so that a sibling such as C:\outside does
            // not pass as inside C:\out by plain prefix match. GetFullPath resolves .. segments
            // first, so C:\out\..\x.txt becomes C:\x.txt and fails.
            string root = Path.GetFullPath(baseDir).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string full = Path.GetFullPath(path);

            // The second test accepts the output folder itself: full C:\out plus a separator
            // equals root C:\out\. Both comparisons ignore case.
            return full.StartsWith(root, StringComparison.OrdinalIgnoreCase) ||
                   string.Equals(full + Path.DirectorySeparatorChar, root, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Сжимает файл. В случае возникновения ошибки ничего не возвращает и 
        /// отбражает ошибку в виде окна сообщения
        /// </summary>
        /// <param name="inputFileName">Входной файл</param>
        /// <param name="zipFileName">Выходной ZIP с расширением .zip в конце имени</param>
        /// <returns>Возвращает контрольную сумму для сжатого файла</returns>
        public static long Zip(string inputFileName, string zipFileName)
        {
            // -1 is returned when no CRC was computed: blank or missing input, blank archive name,
            // or a failure before the checksum step.
            long crc = -1;

            if (inputFileName == null || string.IsNullOrEmpty(inputFileName.Trim()) || !File.Exists(inputFileName) ||
                zipFileName == null || string.IsNullOrEmpty(zipFileName.Trim()))
                return crc;

            FileStream inputFS = null;
            ZipOutputStream zipOutputStream = null;

            try
            {
                // File.Create replaces an existing archive of the same name.
                zipOutputStream = new ZipOutputStream(File.Create(zipFileName));
                zipOutputStream.SetLevel(5);
                
                inputFS = File.OpenRead(inputFileName);

                byte[] inputBuffer = new byte[inputFS.Length];

                inputFS.Read(inputBuffer, 0, inputBuffer.Length);

                // The entry name is the input path exactly as passed, so a full path puts its
                // folders into the stored name.
                ZipEntry zipEntry = new ZipEntry(inputFileName);
                zipEntry.DateTime = DateTime.Now;
                zipEntry.Size = inputFS.Length;

                inputFS.Close();

                // The CRC is computed over the uncompressed bytes, matching GetUNZippedCRC32 for
                // the same file, and is both stored on the entry and returned.
                Crc32 crc32 = new Crc32();

                crc32.Reset();

                crc32.Update(inputBuffer);

                zipEntry.Crc = crc32.Value;

                crc = crc32.Value;

                zipOutputStream.PutNextEntry(zipEntry);

                zipOutputStream.Write(inputBuffer, 0, inputBuffer.Length);

                // Finish ends the entry and writes the central directory; the finally block closes
                // the stream again and also covers failures before this point.
                zipOutputStream.Finish();

                zipOutputStream.Close();
            }
            catch (IOException ioe)
            {
                // On these three failure kinds the message is shown and crc is returned as it
                // stands: -1 if the failure came before the checksum was taken, otherwise the
                // computed value.
                MessageBox.Show(string.Format(@"Ошибка работы с файлами {0}, {1}  
 {2} ", inputFileName, zipFileName, ioe.Message));
            }
            catch (System.Security.SecurityException se)
            {
                MessageBox.Show(string.Format(@"Ошибка работы с файлами {0}, {1}  
 {2} ", inputFileName, zipFileName, se.Message));
            }
            catch (System.UnauthorizedAccessException uae)
            {
                MessageBox.Show(string.Format(@"Ошибка работы с файлами {0}, {1}  
 {2} ", inputFileName, zipFileName, uae.Message));
            }
            finally
            {
                if (zipOutputStream != null)
                    zipOutputStream.Close();

                if (inputFS != null)
                    inputFS.Close();
            }

            return crc;
        }

        /// <summary>
        /// Распаковывает файл. В случае возникновения ошибки ничего не возвращает и 
        /// отбражает ошибку в виде окна сообщения
        /// </summary>
        /// <param name="zipFileName">ZIP-архив</param>
        /// <param name="outputFileName">Выходной файл</param>
        public static void UnZip(string zipFileName, string outputFileName)
        {
            if (zipFileName == null || string.IsNullOrEmpty(zipFileName.Trim()) || !File.Exists(zipFileName) ||
                outputFileName == null || string.IsNullOrEmpty(outputFileName.Trim()))
                return;

            // A trailing .zip is stripped, matched case-sensitively: report.xml.zip gives
            // report.xml, while REPORT.ZIP is kept as is.
            string outputName = outputFileName.EndsWith(".zip", StringComparison.Ordinal)
                                    ? outputFileName.Substring(0, outputFileName.Length - ".zip".Length)
                                    : outputFileName;

            // No password is set here, and failures throw to the caller instead of being shown.
            using (ZipInputStream s = new ZipInputStream(File.OpenRead(zipFileName)))
            {
                while ((s.GetNextEntry()) != null)
                {
                    FileStream s2 = null;

                    try
                    {
                        // Every entry is written to the same outputName, each replacing the one
                        // before, so the file ends with the final entry's data; single-file
                        // archives such as those from Zip give the expected result.
                        s2 = File.Create(outputName);

                        int size = 2048;
                        byte[] data = new byte[size];

                        // Copies in 2048-byte chunks until Read returns 0, which marks the end of
                        // the current entry, not of the archive.
                        while (true)
                        {
                            size = s.Read(data, 0, data.Length);

                            if (size > 0)
                                s2.Write(data, 0, size);
                            else
                                break;
                        }
                    }
                    finally
                    {
                        if (s2 != null)
                            s2.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Сжимает массив
        /// </summary>
        public static byte[] Compress(MemoryStream sourceStream)
        {
            // ToArray copies the whole stream regardless of its Position; a null stream gives
            // null.
            if (sourceStream != null) return Compress(sourceStream.ToArray());

            return null;
        }

        /// <summary>
        /// Сжимает массив
        /// </summary>
        public static byte[] Compress(byte[] bytes)
        {
            MemoryStream objs = new MemoryStream();

            // Level 9 is the strongest deflate setting; the output carries the zlib header and
            // trailer that InflaterInputStream in Decompress reads.
            Stream objS = new DeflaterOutputStream(objs, new Deflater(9));
            objS.Write(bytes, 0, bytes.Length);
            // Close must come before ToArray because it writes the last compressed block and
            // trailer; ToArray still works on the closed MemoryStream.
            objS.Close();

            return objs.ToArray();
        }

        /// <summary>
        /// Распаковывает массив
        /// </summary>
        public static byte[] Decompress(byte[] bytes)
        {
            // Null is rejected up front with ArgumentNullException.
            if (bytes == null)
                throw new ArgumentNullException("bytes", "Невозможно распаковать null");

            Stream objS = new InflaterInputStream(new MemoryStream(bytes));
            MemoryStream objMS = new MemoryStream();
            byte[] buffer = new byte[4096];

            // Reads in 4096-byte chunks into a growing MemoryStream, since the unpacked size is
            // not known in advance; Read returning 0 marks the end.
            while (true)
            {
                int size = objS.Read(buffer, 0, buffer.Length);

                if (size > 0)
                    objMS.Write(buffer, 0, size);
                else
                    break;
            }

            objS.Close();

            byte[] result = objMS.ToArray();

            objMS.Close();
            
            return result;
        }
    }
}
