namespace VALSANO.Web.SmartBudget.Classes
{
    using System;
    using System.IO;
    using System.Text;

    using VALSANO.Web.SmartBudget.Interfaces;
    using VALSANO.Web.SmartBudget.KSBase;
    using VALSANO.Web.SmartBudget.KSCommon;
    using VALSANO.Web.SmartBudget.KSPrimary;

    /// <summary>
    /// Основа сервиса разбора файла обмена: текст файла, замена запрещенных символов по настройке формата обмена,
    /// скрипты создания и заполнения таблиц для электронного приема.
    /// </summary>
    public abstract class AbstractParser : IParser
    {
        #region Поля

        /// <summary>
        /// Версия приказа Минфина по числу полей записи строки платежного поручения (PPST).
        /// </summary>
        private static readonly int[][] m_minFinVersions = new[]
        {
            new[] { 9, 2 },   // 157н.
            new[] { 10, 1 },  // 183н (и 52н: те же поля).
            new[] { 13, 8 },  // 65н.
            new[] { 14, 12 }  // 209н.
        };

        /// <summary>
        /// Версия приказа Минфина, определенная по тексту файла.
        /// </summary>
        private int m_minFinVersion = -1;

        #endregion

        #region Конструкторы

        /// <summary>
        /// Конструктор: читает текст файла (windows-1251) в буфер.
        /// </summary>
        /// <param name="fileName">Путь к файлу.</param>
        protected AbstractParser(string fileName)
        {
            if (fileName == null || fileName.Trim().Length == 0)
            {
                throw new ArgumentNullException("fileName", "Имя файла не инициализировано или пустое");
            }
            if (!File.Exists(fileName))
            {
                throw new FileNotFoundException("Файл не найден, возможно он был удален или перемещен.", fileName);
            }
            this.FileName = fileName;
            this.DataBuffer = File.ReadAllText(fileName, Encoding.GetEncoding("windows-1251"));
        }

        #endregion

        #region Свойства

        /// <summary>
        /// Путь к файлу.
        /// </summary>
        protected string FileName { get; private set; }

        /// <summary>
        /// Код настройки формата обмена (замена запрещенных символов); пустой - замен нет.
        /// </summary>
        protected string NastrCode { get; set; }

        /// <summary>
        /// Текст файла.
        /// </summary>
        protected string DataBuffer { get; set; }

        /// <summary>
        /// Версия приказа Минфина, по которому составлен файл платежных поручений: 1 - 183н, 2 - 157н, 8 - 65н,
        /// 12 - 209н. Определяется по числу полей первой записи строки (PPST): у каждой версии свой набор полей;
        /// 0 - в файле нет строк.
        /// </summary>
        protected int MinFinVersion
        {
            get
            {
                if (this.m_minFinVersion < 0)
                {
                    this.m_minFinVersion = GetMinFinVersion(this.DataBuffer);
                }
                return this.m_minFinVersion;
            }
        }

        /// <summary>
        /// Скрипт создания таблиц для данных файла.
        /// </summary>
        public abstract string SqlScriptCreate { get; }

        /// <summary>
        /// Скрипт заполнения таблиц данными файла.
        /// </summary>
        public abstract string SqlScriptInsert { get; }

        #endregion

        #region Имплементация IParser

        /// <summary>
        /// Заменяет в тексте файла запрещенные символы по настройке формата обмена (<see cref="NastrCode"/>).
        /// </summary>
        public void ReplaceForbiddenSymbols()
        {
            if (Misc.IsStringEmpty(this.NastrCode))
            {
                return;
            }
            var service = global::KSCommon.Services.ServiceWrapper.GetService(SmartClientSettings.ConnectionString);
            if (!service.S)
            {
                throw new SmartException(string.Format("Не удалось получить настройку замены символов. {0}", service.U));
            }
            var result = service.Service.GetReplaceSetting(SmartClientSettings.ConnectionString, this.NastrCode);
            if (!result.S)
            {
                ClientLogger.Error(string.Format("Ошибка на сервисе при получении настройки замены символов [{0}]. {1}", this.NastrCode, result.L));
                throw new SmartException(string.Format("Не удалось получить настройку замены символов. {0}", result.U));
            }
            this.DataBuffer = ReplaceForbiddenSymbols(this.DataBuffer, result.D as string);
        }

        /// <summary>
        /// Приводит текст к виду, в котором каждая запись идет с новой строки; записи основы уже идут по строкам.
        /// </summary>
        public virtual void RestoreLineEnds()
        {
        }

        #endregion

        #region Методы

        /// <summary>
        /// Заменяет запрещенные символы текста.
        /// </summary>
        /// <param name="text">Текст.</param>
        /// <param name="translationChars">Пары символов: первый символ пары заменяется вторым.</param>
        /// <returns>Текст после замены.</returns>
        public static string ReplaceForbiddenSymbols(string text, string translationChars)
        {
            if (string.IsNullOrEmpty(text) || string.IsNullOrEmpty(translationChars))
            {
                return text;
            }
            var sb = new StringBuilder(text);
            // A last character without a pair is not a replacement and is left out.
            for (int i = 0; i + 1 < translationChars.Length; i += 2)
            {
                sb.Replace(translationChars[i], translationChars[i + 1]);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Версия приказа Минфина по первой записи строки платежного поручения.
        /// </summary>
        private static int GetMinFinVersion(string text)
        {
            using (var reader = new StringReader(text))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    line = line.Trim();
                    if (!line.StartsWith("PPST|"))
                    {
                        continue;
                    }
                    // The fields lie between the marker and the closing pipe, as the inserts take them.
                    int count = line.Substring(5, Math.Max(line.LastIndexOf('|') - 5, 0)).Split('|').Length;
                    foreach (int[] version in m_minFinVersions)
                    {
                        if (version[0] == count)
                        {
                            return version[1];
                        }
                    }
                    throw new SmartException(string.Format("Неизвестный формат платежных поручений: в строке документа {0} полей.", count));
                }
            }
            return 0;
        }

        #endregion
    }
}
