using System;
using System.IO;
using System.Security.Cryptography;
using System.Data.SqlClient;

namespace VALSANO.Web.SmartBudget.KSPrimary
{
    /// <summary>
    /// Коллекция функций 
    /// </summary>
    public static class Misc
    {
        /// <summary>
        /// Сравнивает две строки без учета регистра и лидирующих/завершающих пробелов
        /// </summary>
        /// <param name="stringA">Строка A</param>
        /// <param name="stringB">Строка B</param>
        public static bool IsStringsEqual(object stringA, object stringB)
        {
            // A null on either side always yields false, so two nulls are not equal.
            if (stringA == null)
                return false;

            if (stringB == null)
                return false;

            // Both sides go through ToString, so the number 5 and the string " 5 " compare equal.
            return stringA.ToString().Trim().Equals(stringB.ToString().Trim(), StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Проверяет объект на пустоту
        /// </summary>
        public static bool IsStringEmpty(this object stringA)
        {
            // Whitespace-only values count as empty, and so does any object whose ToString gives
            // an empty or blank string.
            if (stringA == null || string.IsNullOrEmpty(stringA.ToString().Trim()))
                return true;

            return false;
        }

        /// <summary>
        /// Расчитывает хэш файла
        /// </summary>
        public static byte[] GetHashFromFile(string fileName)
        {
            FileInfo fi = new FileInfo(fileName);
            
            // A missing file gives null rather than throwing, and HashEqual treats null as never
            // matching.
            if (!fi.Exists) 
                return null;

            Stream fs = new StreamReader(fileName).BaseStream;

            // HashAlgorithm.Create() with no name returns the machine's default algorithm, so
            // hashes stay comparable only when the same configuration computes them.
            HashAlgorithm hashObj = HashAlgorithm.Create();

            byte[] res = hashObj.ComputeHash(fs);

            // The stream is left open if ComputeHash throws.
            fs.Close();

            return res;
        }

        /// <summary>
        /// Сравнивает два массива (hash1, hash2) на совпадение
        /// </summary>
        public static bool HashEqual(byte[] hash1, byte[] hash2)
        {
            if (hash1 == null || hash2 == null)
                return false;

            // Arrays of different lengths never match, so hashes from different algorithms never
            // compare equal.
            if (hash1.Length != hash2.Length)
                return false;

            for (int i = 0; i < hash1.Length; i++)
                if (hash1[i] != hash2[i])
                    return false;

            return true;
        }

        /// <summary>
        /// Сериализует и сжимает объект
        /// </summary>
        /// <param name="serializable">Объект для сериализации</param>
        public static byte[] SerializeAndCompress(object serializable)
        {
            if (serializable == null)
                return null;

            // The XML is compressed with Deflate, and UnPackData must reverse the same two steps
            // in the opposite order.
            MemoryStream ms = ObjectSerializer.Serialize(serializable);

            return KSZipHandler.Compress(ms.ToArray());
        }

        /// <summary>
        /// Распаковывает и десериализирует данные 
        /// </summary>
        public static T UnPackData<T>(byte[] packedData)
        {
            byte[] unPackedData = KSZipHandler.Decompress(packedData);

            // T must match the type that was serialized, or the XML root will not be recognised.
            return (T)ObjectSerializer.Deserialize(unPackedData, typeof(T));
        }

        /// <summary>
        /// Расчет размера каталога на диске
        /// </summary>
        public static long GetDirectorySize(string path)
        {
            long size = 0;
            // 1. Add size of all the files at this node.      
            string[] files = Directory.GetFiles(path);
            
            // Recursion adds up the file lengths in every subfolder, and an unreadable folder
            // throws out of the whole call.
            foreach (string file in files)
                size += (new FileInfo(file)).Length;

            // 2. Add Size of all of the child directories.      
            string[] dirs = Directory.GetDirectories(path);
            
            foreach (string dir in dirs)
                size += GetDirectorySize(dir);

            return size;
        }

        /// <summary>
        /// Возвращает строку, содержащую свойства подключения к базе
        /// </summary>
        /// <returns>Строка вида [Сервер][База][Пользователь]</returns>
        public static string GetConnectParams(string connectionString)
        {
            // A blank string is rejected here before SqlConnectionStringBuilder would parse it.
            if (Misc.IsStringEmpty(connectionString))
                throw new ArgumentNullException("connectionString", "Невозможно получить значение таймаута из неиинициализированной строки");

            SqlConnectionStringBuilder csb = new SqlConnectionStringBuilder(connectionString);
            
            // Keys missing from the string come out as empty brackets, for example "[srv][db][]"
            // under integrated security.
            return string.Format("[{0}][{1}][{2}]", csb.DataSource, csb.InitialCatalog, csb.UserID);
        }
    }
}
