/*
 * Turns objects into XML with XmlSerializer and back, either in memory, where Misc pairs it with
 * KSZipHandler compression, or through files. Before serializing, CorrectDateTimeSerialization
 * sets the DateTime columns of a DataTable, a DataSet or an ObjectSchema's datasets to
 * DataSetDateTime.Unspecified, changing the passed object itself. Deserialization needs the same
 * type that was serialized, because each XmlSerializer is built from one type. The file variants
 * rethrow I/O, security and access errors as the same exception type with the object and path
 * added to the message, keeping the original as inner exception.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using System.Data;

namespace VALSANO.Web.SmartBudget.KSPrimary
{
    /// <summary>
    /// Сериализирует объект
    /// </summary>
    public static class ObjectSerializer
    {
        /// <summary>
        /// Line of dashes that separates the added context from the original message in rethrown
        /// exceptions.
        /// </summary>
        private const string SPLITTER = "----------------------------------------------------";

        /// <summary>
        /// Сериализирует объект 
        /// </summary>
        /// <param name="serialized">Сериализируемый объект</param>
        public static MemoryStream Serialize(object serialized)
        {
            if (serialized == null)
                throw new ArgumentNullException("serialized", "Сериализации неинициализированных объектов запрещена.");

            // Runs before the serializer is built, so the column modes are already set when the
            // DataSet writes its XML.
            CorrectDateTimeSerialization(serialized); // Convert.ToDateTime нельзя сериализовать в DateTime корректно
            
            using (MemoryStream ms = new MemoryStream())
            {
                XmlSerializer xmlsr = new XmlSerializer(serialized.GetType());
                ms.Position = 0;
                xmlsr.Serialize(ms, serialized);
                // Rewound to 0 so a reader starts at the beginning of the XML;
                // Misc.SerializeAndCompress calls ToArray, which ignores Position.
                ms.Position = 0;
                return ms;
            }
        }

        /// <summary>
        /// Десериализирует объект.
        /// </summary>
        /// <param name="sourceBuffer">Буфер, сожержащий объект</param>
        /// <param name="objectType">Тип объекта</param>
        /// <returns>Объект</returns>
        public static object Deserialize(byte[] sourceBuffer, Type objectType)
        {
            // Null or empty buffers and a missing type fail at once with ArgumentException.
            if (sourceBuffer == null || sourceBuffer.Length == 0)
                throw new ArgumentException("Десериализации неинициализированного объекта запрещена.", "sourceBuffer");
            if (objectType == null)
                throw new ArgumentException("Не задан тип объекта.", "objectType");

            using (MemoryStream ms = new MemoryStream())
            {
                // Write leaves Position at the end; the private overload rewinds it before
                // reading.
                ms.Write(sourceBuffer, 0, sourceBuffer.Length);
                return Deserialize(ms, objectType);
            }
        }

        private static object Deserialize(Stream deserializerStream, Type objectType)
        {
            if (deserializerStream == null)
                throw new ArgumentException("Десериализации неинициализированных потоков запрещена.", "deserializerStream");

            // The serializer must match the type that was written; an XML root that does not match
            // makes Deserialize throw.
            XmlSerializer xmlsr = new XmlSerializer(objectType);
            deserializerStream.Position = 0;
            object result = xmlsr.Deserialize(deserializerStream);
            // Rewound again after reading so the caller can reread the stream.
            deserializerStream.Position = 0;
            
            return result;
        }

        /// <summary>
        /// Сериализирует объект 
        /// </summary>
        /// <param name="objectPath">Путь к объекту</param>
        /// <param name="serialized">Сериализируемый объект</param>
        public static void Serialize(string objectPath, object serialized)
        {
            if (string.IsNullOrEmpty(objectPath))
            {
                throw new ArgumentException("Неверный путь.", "objectPath");
            }

            if (serialized == null)
                throw new ArgumentNullException("serialized", "Сериализации неинициализированных объектов запрещена.");

            FileStream fs = null;

            try
            {
                CorrectDateTimeSerialization(serialized); // Convert.ToDateTime нельзя сериализовать в DateTime корректно

                // For a bare file name such as obj.xml the directory part is empty, so no folder
                // is created.
                string dir = Path.GetDirectoryName(objectPath);

                if (!string.IsNullOrEmpty(dir) && !Directory.Exists(dir))
                    Directory.CreateDirectory(dir);

                // File.Create truncates an existing file, so previous content is replaced.
                fs = File.Create(objectPath);

                XmlSerializer xmlsr = new XmlSerializer(serialized.GetType());
                xmlsr.Serialize(fs, serialized);
            }
            catch (IOException ioe)
            {
                // Message layout: object text, newline, Путь: and the path, newline, dash line,
                // newline, original message; the caught exception stays as inner exception. The
                // two handlers below build the same text.
                throw new IOException(string.Format(@"Ошибка при сериализации объекта {0}{4}Путь: {1}{4}{3}{4} {2}",
                                                    serialized, objectPath, ioe.Message, SPLITTER, Environment.NewLine),
                                      ioe);
            }
            catch (System.Security.SecurityException se)
            {
                throw new System.Security.SecurityException(
                    string.Format(@"Ошибка при сериализации объекта {0}{4}Путь: {1}{4}{3}{4} {2}",
                                  serialized, objectPath, se.Message, SPLITTER, Environment.NewLine), se);
            }
            catch (UnauthorizedAccessException uae)
            {
                throw new UnauthorizedAccessException(
                    string.Format(@"Ошибка при сериализации объекта {0}{4}Путь: {1}{4}{3}{4} {2}",
                                  serialized, objectPath, uae.Message, SPLITTER, Environment.NewLine), uae);
            }
            finally
            {
                if (fs != null)
                    fs.Close();
            }
        }

        /// <summary>
        /// Десериализует объект.
        /// </summary>
        /// <param name="objectPath">Путь к объекту</param>
        /// <returns>Десериализованный объект</returns>
        public static object Deserialize(string objectPath, Type objectType)
        {
            // A missing file is reported before any open attempt, as ArgumentException rather than
            // FileNotFoundException.
            if (objectPath == null || string.IsNullOrEmpty(objectPath) || !File.Exists(objectPath))
                throw new ArgumentException(string.Format(@"Ошибка при десериализации объекта. Файл [""{0}""] не найден.", objectPath));

            FileStream fs = null;

            try
            {
                fs = File.OpenRead(objectPath);

                XmlSerializer xmlsr = new XmlSerializer(objectType);
                
                // The result is fully read before finally closes the file.
                return xmlsr.Deserialize(fs);
            }
            catch (IOException ioe)
            {
                throw new IOException(string.Format(@"Ошибка при десериализации объекта. {3} Путь: {0}{3}{2}{3} {1}",
                                                     objectPath, ioe.Message, SPLITTER, Environment.NewLine), ioe);
            }
            catch (System.Security.SecurityException se)
            {
                throw new System.Security.SecurityException(
                    string.Format(@"Ошибка при десериализации объекта. {3} Путь: {0}{3}{2}{3} {1}", objectPath,
                                  se.Message, SPLITTER, Environment.NewLine), se);
            }
            catch (UnauthorizedAccessException uae)
            {
                throw new UnauthorizedAccessException(
                    string.Format(@"Ошибка при десериализации объекта. {3} Путь: {0}{3}{2}{3} {1}", objectPath,
                                  uae.Message, SPLITTER, Environment.NewLine), uae);
            }
            finally
            {
                if (fs != null)
                    fs.Close();
            }
        }

        /// <summary>
        /// Рекурсивно исправляет дату/время у объекта для корректного серилиализации
        /// </summary>
        private static void CorrectDateTimeSerialization(object serialized)
        {
            // Only these three shapes are adjusted, and other objects serialize unchanged; a
            // DataTable or DataSet returns right after its own correction.
            DataTable dt = serialized as DataTable;
            
            if (dt != null)
            {
                CorrectDtDataTable(dt);
                
                return;
            }

            DataSet ds = serialized as DataSet;
            
            if (ds != null)
            {
                CorrectDtDataSet(ds);
            	return;
            }

        	ObjectSchema os = serialized as ObjectSchema;

        	if (os != null)
        	{
				// SchemaTables is not in this list, so its DateTime columns keep their mode.
				CorrectDtDataSet(os.ObjectProperties);
				CorrectDtDataSet(os.ObjectFields);
				CorrectDtDataSet(os.ObjectAliases);
				CorrectDtDataSet(os.DocumentValues);
        	}
        }

        /// <summary>
        /// Рекурсивно исправляет дату/время у объекта для корректного серилиализации
        /// </summary>
        private static void CorrectDtDataTable(DataTable dt)
        {
            if (dt == null) return;

            Type dtType = typeof(DateTime);

            foreach (DataColumn dc in dt.Columns)
            {
                // Unspecified makes DateTime values serialize without a time zone offset, so they
                // read back with the same clock time on a machine in another zone; columns of
                // other types are left alone.
                if (dc.DataType == dtType)
                	dc.DateTimeMode = DataSetDateTime.Unspecified;
            }
        }

        private static void CorrectDtDataSet(DataSet ds)
        {
            // Null datasets are skipped, so an ObjectSchema with some datasets unset is still
            // handled.
            if (ds == null) return;
            foreach (DataTable childDt in ds.Tables)
                CorrectDtDataTable(childDt);
        }
    }
}
