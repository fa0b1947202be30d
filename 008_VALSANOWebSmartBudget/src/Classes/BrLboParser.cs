namespace VALSANO.Web.SmartBudget.Classes
{
    using System.IO;
    using System.Text;

    using VALSANO.Web.SmartBudget.KSBase;
    using VALSANO.Web.SmartBudget.KSPrimary;

    /// <summary>
    /// Сервис разбора файла бюджетной росписи (*.BR*) и лимитов бюджетных обязательств (*.LB*).
    /// Записи разделены на поля символом "|", каждая идет с новой строки и заканчивается "|"; первой строкой может
    /// идти заголовок файла обмена (FK|...):
    /// <code>
    /// BR|номер|дата (ДД.ММ.ГГГГ)|лицевой счет|наименование|сумма|
    /// BRST|глава|раздел|целевая статья|вид расходов|КОСГУ|сумма|
    /// </code>
    /// (в файле лимитов - записи LB и LBST). Документ и его строки принимаются в таблицы #PP и #PPST электронного приема.
    /// </summary>
    public class BrLboParser : AbstractParser
    {
        /// <summary>
        /// Число полей записи документа.
        /// </summary>
        private const int DocumentFieldsCount = 5;

        /// <summary>
        /// Число полей записи строки документа.
        /// </summary>
        private const int LineFieldsCount = 6;

        /// <summary>
        /// Запись документа: BR или LB по расширению файла; запись строки - с окончанием ST.
        /// </summary>
        private readonly string m_marker;

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="fileName">Путь к файлу.</param>
        public BrLboParser(string fileName)
            : base(fileName)
        {
            this.m_marker = Path.GetExtension(fileName).Trim('.').Substring(0, 2).ToUpper();
        }

        /// <summary>
        /// Скрипт создания таблиц для хранения данных.
        /// </summary>
        public override string SqlScriptCreate
        {
            get
            {
                var sb = new StringBuilder();
                sb.AppendLine("create table #PP (link int, NUM_PP varchar(100), DATE_PP varchar(100), NUM_LS_PAY varchar(110), NAME_PAY varchar(260), SUM_PP decimal(17, 2))");
                sb.AppendLine("create table #PPST (link int, link_up int, GLAVA varchar(30), RAZDEL varchar(40), STATIA varchar(70), VID varchar(30), E_KLASS varchar(30), SUM_STR decimal(17, 2))");
                return sb.ToString();
            }
        }

        /// <summary>
        /// Скрипт заполнения таблиц данными; запись, которую нельзя разобрать, останавливает разбор с указанием строки файла.
        /// </summary>
        public override string SqlScriptInsert
        {
            get
            {
                var sb = new StringBuilder();
                int counterOfDocuments = 0;
                int counterOfLines = 0;
                int lineNumber = 0;
                using (var stringReader = new StringReader(this.DataBuffer))
                {
                    string strData;
                    while ((strData = stringReader.ReadLine()) != null)
                    {
                        lineNumber++;
                        strData = strData.Trim();
                        if (strData.Length == 0 || (lineNumber == 1 && strData.StartsWith("FK|")))
                        {
                            continue;
                        }
                        if (!strData.EndsWith("|"))
                        {
                            throw this.LineError(lineNumber, "запись не заканчивается символом \"|\"");
                        }
                        // Dropping the closing pipe keeps Split from producing an empty trailing field.
                        string[] fields = strData.Substring(0, strData.Length - 1).Split('|');
                        string marker = fields[0];
                        if (marker == this.m_marker)
                        {
                            this.CheckFieldsCount(lineNumber, fields, DocumentFieldsCount);
                            counterOfDocuments++;
                            sb.AppendFormat("insert #PP (link, NUM_PP, DATE_PP, NUM_LS_PAY, NAME_PAY, SUM_PP) select {0}", counterOfDocuments);
                        }
                        else if (marker == this.m_marker + "ST")
                        {
                            this.CheckFieldsCount(lineNumber, fields, LineFieldsCount);
                            if (counterOfDocuments == 0)
                            {
                                throw this.LineError(lineNumber, "строка документа идет раньше документа");
                            }
                            counterOfLines++;
                            // A line belongs to the nearest document before it.
                            sb.AppendFormat("insert #PPST (link, link_up, GLAVA, RAZDEL, STATIA, VID, E_KLASS, SUM_STR) select {0}, {1}", counterOfLines, counterOfDocuments);
                        }
                        else
                        {
                            throw this.LineError(lineNumber, string.Format("неизвестная запись \"{0}\"", marker));
                        }

                        for (int i = 1; i < fields.Length; i++)
                        {
                            // Empty fields become SQL null; the others are quoted with their single quotes doubled.
                            sb.AppendFormat(", {0}", Misc.IsStringEmpty(fields[i]) ? "null" : string.Format("'{0}'", fields[i].Trim().Replace("'", "''")));
                        }
                        sb.AppendLine();
                    }
                }
                return sb.ToString();
            }
        }

        /// <summary>
        /// Проверяет число полей записи.
        /// </summary>
        private void CheckFieldsCount(int lineNumber, string[] fields, int count)
        {
            if (fields.Length - 1 != count)
            {
                throw this.LineError(lineNumber, string.Format("в записи {0} полей: {1} вместо {2}", fields[0], fields.Length - 1, count));
            }
        }

        /// <summary>
        /// Ошибка разбора строки файла.
        /// </summary>
        private SmartException LineError(int lineNumber, string reason)
        {
            string message = string.Format("Ошибка в строке {0} файла {1}: {2}.", lineNumber, Path.GetFileName(this.FileName), reason);
            ClientLogger.Error(message);
            return new SmartException(message);
        }
    }
}
