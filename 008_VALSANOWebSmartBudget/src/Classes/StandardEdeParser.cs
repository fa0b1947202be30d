/*
 * Turns a '|'-delimited EOD text file into two SQL scripts: table-creation text and insert
 * statements for the file's records. The record layout comes from the stored procedure
 * dbo.SIMPLEEOD_GETTABLES, called with the file name and the file's first line. Each layout row
 * gives a record marker, an optional parent marker and its create and insert SQL. All parsing runs
 * inside the constructor, so the two script properties are complete once the object exists. For
 * payment records, the payment-purpose field is also decoded. Template names are expanded into
 * regular expressions, the templates are tried in the bit order of a server-side mask, and the
 * result is extra inserts into #aps_kbk tied to the record's row number.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.KSCommon;
using VALSANO.Web.SmartBudget.KSPrimary;

using KSCommon.Services;

using VALSANO.Web.SmartBudget.Interfaces;

namespace VALSANO.Web.SmartBudget.Classes
{
    /// <summary>
    /// Implements IParser, but its two interface methods have empty bodies; Init, called from the
    /// constructor, does the whole job.
    /// </summary>
    class StandardEdeParser : IParser
    {
        private readonly string m_fileName;
        /// <summary>
        /// Compared case-insensitively with "PP", "RP" and "PF" to decide whether payment purposes
        /// may be decoded; any other value skips decoding for every record.
        /// </summary>
        private readonly string m_fileExtension;
        /// <summary>
        /// Holds the "create" column of every layout row, concatenated in row order with no
        /// separator added.
        /// </summary>
        public string SqlScriptCreate {
            get {
                return m_sqlScriptCreate.ToString();
            }
        }
        /// <summary>
        /// Holds one insert per data record, each followed by CRLF. Any #aps_kbk inserts for a
        /// record are placed right after it, and the verbatim "additional" inserts come last.
        /// </summary>
        public string SqlScriptInsert {
            get {
                return m_sqlScriptInsert.ToString();
            }
        }
        private readonly StringBuilder m_sqlScriptCreate = new StringBuilder();
        private readonly StringBuilder m_sqlScriptInsert = new StringBuilder();

        /// <summary>
        /// Validates the path and then parses immediately; any exception from Init (database, I/O
        /// or parsing) escapes the constructor, so no half-built parser is returned.
        /// </summary>
        public StandardEdeParser(string fileName, string extension)
        {
            // A name of only spaces is rejected the same way as an empty one.
            if (string.IsNullOrEmpty(fileName.Trim())) {
                throw new ArgumentNullException("fileName", "Имя файла не инициализировано или пустое");
            }
            m_fileName = fileName;
            if (!File.Exists(m_fileName)) {
                throw new FileNotFoundException("Файл не найден, возможно он был удален или перемещен.", m_fileName);
            }
            m_fileExtension = extension;
            // Init does file and database I/O, so constructing this object is not cheap and can
            // fail on server errors.
            Init();
        }
        private void Init() {
            StreamReader reader = null;
            try {
                // The file is decoded as windows-1251, so Cyrillic text in it must use that code
                // page.
                reader = new StreamReader(m_fileName, Encoding.GetEncoding("windows-1251"));
                FileInfo fi = new FileInfo(m_fileName);
                // File name and header are embedded as T-SQL string literals in the exec text
                // below, so single quotes are doubled to keep the literal intact.
                string sFileName = fi.Name.Replace("'", "''");
                // The first line is consumed here and only sent to the stored procedure to pick
                // the layout; ReadToEnd later starts after it, so it never becomes a data record.
                // An empty file gives null, which is sent as an empty header.
                string firstLine = reader.ReadLine();
                string sHeaderLine = (firstLine ?? string.Empty).Replace("'", "''");
                string translationChars = "";
                ServerResult sr = CommonUtils.GetDataSet(string.Format("exec dbo.[SIMPLEEOD_GETTABLES] @FileName='{0}', @HeaderLine='{1}'", sFileName, sHeaderLine));
                // When sr.S is false, construction stops with an exception carrying sr.U.
                if (!sr.S)
                {
                    throw new Exception(sr.U);
                }
                // Table 0 holds one row per layout entry with the columns marker, prevmarker,
                // nastrCharTranslate, create, insert and additional.
                DataSet ds = (DataSet)((ServerQueryResult)sr).D;
                sr = null;
                // Three lookups share the marker as key: parent marker, insert template and a
                // running row counter.
                Dictionary<string, string> dictMarkerAndPreviousMarker = new Dictionary<string, string>(); //словарь с названиями тегов различающихся для определенных ситуаций
                Dictionary<string, string> dictMarkerAndColumns = new Dictionary<string, string>();
                Dictionary<string, int> dictMarkerAndRowIndex = new Dictionary<string, int>();
                DataTable ediTable = ds.Tables[0];
                for (int i = 0; i < ediTable.Rows.Count; i++) {
                    string marker = ediTable.Rows[i]["marker"].ToString();
                    string prevMarker = ediTable.Rows[i]["prevmarker"].ToString();
                    // Overwritten on every row, so the value from the last layout row is the one
                    // used for symbol translation.
                    translationChars = ediTable.Rows[i]["nastrCharTranslate"].ToString();
                    // Every row contributes its create text, including rows with an empty or
                    // repeated marker.
                    m_sqlScriptCreate.Append(ediTable.Rows[i]["create"].ToString());
                    // Only the first row for a marker is registered; a repeated marker keeps its
                    // first insert template and parent.
                    if (!Misc.IsStringEmpty(marker) && !dictMarkerAndRowIndex.ContainsKey(marker))
                    {
                        dictMarkerAndColumns.Add(marker, ediTable.Rows[i]["insert"].ToString());
                        // The counter starts at 0 and is incremented before use, so the first
                        // record of each marker gets row number 1.
                        dictMarkerAndRowIndex.Add(marker, 0);
                        dictMarkerAndPreviousMarker.Add(marker, prevMarker);
                    }
                }
                // The whole remaining body is handled as one string, and CR and LF are then
                // removed, so records are found by marker alone and may span several physical
                // lines in the file.
                string strAllEodDocumentTextReplace = AbstractParser.ReplaceForbiddenSymbols(reader.ReadToEnd(), translationChars);
                strAllEodDocumentTextReplace = strAllEodDocumentTextReplace.Replace("\n", "");
                strAllEodDocumentTextReplace = strAllEodDocumentTextReplace.Replace("\r", "");
                // First pass: "KEY|" becomes "#KEY#|". A wrapped marker is followed by '#' rather
                // than '|', so a later key that is a trailing part of it (for example "T" after
                // "PPT" has been wrapped) no longer matches inside it.
                foreach (string key in dictMarkerAndColumns.Keys)
                {
                    strAllEodDocumentTextReplace = strAllEodDocumentTextReplace.Replace(string.Format("{0}|", key), string.Format("#{0}#|", key));
                }
                // Second pass: every wrapped marker becomes CRLF plus the marker. Example with
                // markers A and B: "A|1|2|B|3|" → "#A#|1|2|#B#|3|" → "\r\nA|1|2|\r\nB|3|", which
                // gives one record per line.
                foreach (string key in dictMarkerAndColumns.Keys)
                {
                    strAllEodDocumentTextReplace = strAllEodDocumentTextReplace.Replace(string.Format("#{0}#", key), string.Format("\r\n{0}", key));
                }
                StringReader bodyOfAllEodDocumentText = new StringReader(strAllEodDocumentTextReplace);
                try
                {
                    // The first line is discarded: it holds whatever preceded the first marker,
                    // and it is empty when the body starts with a marker.
                    string lineEodBody = bodyOfAllEodDocumentText.ReadLine();
                    while ((lineEodBody = bodyOfAllEodDocumentText.ReadLine()) != null)
                    {
                        lineEodBody = lineEodBody.Trim();
                        // The record's marker is the text before the first '|'. A line whose
                        // leading text is not a registered marker makes the dictionary lookup
                        // below throw KeyNotFoundException.
                        string currentMarker = lineEodBody.Split('|')[0];
                        string previousMarker = dictMarkerAndPreviousMarker[currentMarker];
                        // The counter is incremented before use, so it is the 1-based ordinal of
                        // this record among records with the same marker.
                        dictMarkerAndRowIndex[currentMarker]++;

                        int currentMarkerRowIndex = dictMarkerAndRowIndex[currentMarker];
                        // Drops "marker|" from the line, leaving only the field values.
                        lineEodBody = lineEodBody.Replace(string.Format("{0}|", currentMarker), "");
                        // Removes the last character, the '|' that closes the record, so Split
                        // yields no empty trailing column. Example: "PP|a|b|" → "a|b|" → "a|b" →
                        // ["a","b"].
                        lineEodBody = lineEodBody.Remove(lineEodBody.Length - 1, 1);
                        string[] columns = lineEodBody.Split('|');
                        StringBuilder insertQuery = new StringBuilder();
                        // Without a parent marker the insert selects only this record's row
                        // number; otherwise it also selects the parent's current counter, which is
                        // the latest parent record read. Example: for H, R, R, H, R where R's
                        // parent is H, the R rows get parent numbers 1, 1, 2.
                        if (string.IsNullOrEmpty(previousMarker))
                        {
                            insertQuery.AppendFormat("{0} select {1}", dictMarkerAndColumns[currentMarker], currentMarkerRowIndex);
                        }
                        else
                        {
                            int previousMarkerIndex = dictMarkerAndRowIndex[previousMarker];
                            insertQuery.AppendFormat("{0} select {1}, {2}", dictMarkerAndColumns[currentMarker], currentMarkerRowIndex, previousMarkerIndex);
                        }
                        for (int i = 0; i < columns.Length; i++)
                        {
                            // A blank field becomes SQL null; otherwise the trimmed value is
                            // quoted with its quotes doubled, so " ab'c " becomes 'ab''c'.
                            insertQuery.AppendFormat(", {0}", string.IsNullOrEmpty(columns[i].Trim()) ? "null" : "'" + columns[i].Trim().Replace("'", "''") + "'");
                        }
                        m_sqlScriptInsert.AppendFormat("{0}\r\n", insertQuery);
                        // Decoding is tried only for PP records with more than 30 columns (index
                        // 31 is read below) or for PPT records, and only when the extension is PP,
                        // RP or PF.
                        if (((string.Equals(currentMarker, "PP", StringComparison.InvariantCultureIgnoreCase) && columns.GetLength(0) > 30) || string.Equals(currentMarker, "PPT", StringComparison.InvariantCultureIgnoreCase))
                            && (string.Equals(m_fileExtension, "PP", StringComparison.InvariantCultureIgnoreCase) || string.Equals(m_fileExtension, "RP", StringComparison.InvariantCultureIgnoreCase) || string.Equals(m_fileExtension, "PF", StringComparison.InvariantCultureIgnoreCase)))
                        {
                            // The service and its settings are fetched again for every qualifying
                            // record. Each failure below is only logged; the record's own insert
                            // is already written and the loop goes on with the next record.
                            ServerGetResult ssr = ServiceWrapper.GetService(SmartClientSettings.ConnectionString);
                            if (!ssr.S)
                            {
                                ClientLogger.Error(string.Format("Не удалось получить сервис. Пропускаем разбор назначения платежа. {0}", ssr.U));
                            }
                            else
                            {
                                ServerQueryResult parseSettingsServerResult = ssr.Service.GetParseSettings(SmartClientSettings.ConnectionString);
                                if (!parseSettingsServerResult.S)
                                {
                                    ClientLogger.Error(string.Format("Ошибка на сервисе при получении настроек разбора назначения платежа. {0}", parseSettingsServerResult.U));
                                }
                                else
                                {
                                    // settings[0] must parse as a bool (decoding on or off) and
                                    // settings[1] as an int bit mask choosing which templates
                                    // RazborKBKnew tries.
                                    string[] settings = (string[])parseSettingsServerResult.D;
                                    bool isKBKEnabled;
                                    if (!bool.TryParse(settings[0], out isKBKEnabled))
                                    {
                                        ClientLogger.Error("Не удалось получить значение настройки KBKEnabled.");
                                    }
                                    else
                                    {
                                        int maskForResearch;
                                        if (!int.TryParse(settings[1], out maskForResearch))
                                        {
                                            ClientLogger.Error("Не удалось получить значение маски разбора.");
                                        }
                                        else
                                        {
                                            if (isKBKEnabled)
                                            {
                                                // The payment-purpose text is column 31 in PP
                                                // records and column 21 in PPT records.
                                                int indexOfApField = string.Equals(currentMarker, "PP", StringComparison.InvariantCultureIgnoreCase) ? 31 : 21;
                                                // The record's row number is passed as link, so
                                                // every #aps_kbk row can be joined back to the
                                                // record it came from.
                                                string purposeInserts = RazborKBKnew(columns[indexOfApField], dictMarkerAndRowIndex[currentMarker], maskForResearch);
                                                if (!Misc.IsStringEmpty(purposeInserts))
                                                {
                                                    m_sqlScriptInsert.AppendLine(purposeInserts);
                                                }
                                                else
                                                {
                                                    m_sqlScriptInsert.AppendLine(string.Format("/* Не удалось распарсить назначение платежа [{0}]*/", columns[31].Replace("/*", "/ *").Replace("*/", "* /")));
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            ClientLogger.Debug("Назначение платежа не разбираем.");
                        }
                    }
                    // After all records, layout rows whose "additional" column parses as 1 add
                    // their insert text verbatim. A non-numeric value parses as 0 and the row is
                    // skipped.
                    for (int i = 0; i < ediTable.Rows.Count; i++)
                    {
                        int additional;
                        int.TryParse(ediTable.Rows[i]["additional"].ToString(), out additional);
                        string insert = ediTable.Rows[i]["insert"].ToString();
                        switch (additional)
                        {
                            case 1:
                                m_sqlScriptInsert.AppendLine(insert);
                                break;
                            default:
                                break;
                        }
                    }
                }
                finally
                {
                    // Runs even when parsing throws, releasing the in-memory body reader.
                    if (bodyOfAllEodDocumentText != null) {
                        bodyOfAllEodDocumentText.Dispose();
                    }
                }

            }
            finally
            {
                if (reader != null) {
                    // Closes the file on every path out of Init, including the exception thrown
                    // after a failed procedure call.
                    reader.Close();
                }
            }
        }

        
        #region Имплементация метода IParser
        /// <summary>
        /// Left empty: Init already replaces forbidden symbols through
        /// AbstractParser.ReplaceForbiddenSymbols.
        /// </summary>
        public void ReplaceForbiddenSymbols()
        {

        }

        /// <summary>
        /// Left empty: Init removes line ends itself and rebuilds record lines from the markers.
        /// </summary>
        public void RestoreLineEnds()
        {
        }
        #endregion

        #region разбор КБК
        /// <summary>
        /// State shared by RazborKBKnew and the KBK_* methods. It is reset at the start of each
        /// call, so the KBK_* methods are meant to run only from inside RazborKBKnew.
        /// </summary>
        private StringBuilder insquery;
        private string kbkString;
        private int kbkLink;
        /// <summary>
        /// Разбор назначения платежа
        /// </summary>
        /// <param name="razbor">Строка назначения платежа</param>
        /// <param name="link">Порядковый номер</param>
        /// <param name="p_iTemplate">Что нужно разбирать</param>
        public string RazborKBKnew(string razbor, int link, int p_iTemplate)
        {
            // Each call rebuilds both pattern tables. g_npSubst0 maps atomic names to concrete
            // regex fragments. g_npSubst maps composite template names to templates that use those
            // names.
            insquery = new StringBuilder();
            kbkString = razbor;
            kbkLink = link;
            g_npSubst0.Clear();
            g_npSubst.Clear();
            g_npSubst0.Add("GLAVA", "\\d{3}");
            g_npSubst0.Add("RAZDEL", "\\d{4}");
            g_npSubst0.Add("STATIA", "\\d{7}");
            g_npSubst0.Add("VID", "\\d{3}");
            g_npSubst0.Add("E_KLASS", "\\d{3}");
            // Ranges such as а-я are lower-case Cyrillic, but the regexes are built with
            // IgnoreCase, so upper-case letters match as well.
            g_npSubst0.Add("ADD_KLASS", "[а-я0-9\\.]{1,20}");
            g_npSubst0.Add("KOD_FP", "\\d{1,3}");
            g_npSubst0.Add("KDOH", "\\d{20}");
            g_npSubst0.Add("SUMMA", "\\d{1,12}(?:\\.\\d{2})?");
            g_npSubst0.Add("NBO", "[а-я0-9-]{1,10}");
            g_npSubst0.Add("NBO_1", "[а-я0-9-]{1,10}");
            g_npSubst0.Add("NBO_2", "\\d{1,3}");
            g_npSubst0.Add("NBO_3", "\\d{5,9}");
            g_npSubst0.Add("MBO", "\\d{1,2}");
            // LS02 is 11 digits starting with 02. LS0302 is 11 digits and captures digits 6–10.
            // LS03 is a listed two-digit prefix, three digits, a captured five-character code and
            // a final digit. Each "(LS0302)" or "(LS03)" in a template therefore adds two groups:
            // the full account and its inner code.
            g_npSubst0.Add("LS02", "02\\d{9}");
            g_npSubst0.Add("LS0302", "\\d{5}(\\d{5})\\d");
            g_npSubst0.Add("LS03", "(?:01|03|04|05|06|07|09|11|12|13)\\d{3}([a-zа-я0-9]\\d{4})\\d");
            g_npSubst0.Add("SEP_KL", "[-,.]");
            g_npSubst0.Add("SEP_SUM", "[=-]");
            g_npSubst0.Add("SEP_LS", @"л[/\\]?[сc]");
            // In templates, square brackets mark optional parts, spaces mark optional whitespace,
            // and \2 is a backreference to the (SEP_KL) group, so every code part must use the
            // same separator.
            g_npSubst.Add("RASH_KLASS", @"(GLAVA) (SEP_KL) (RAZDEL) \2 (STATIA) \2 (VID) \2 (E_KLASS)");
            // Every classification part before E_KLASS is optional, so follow-up items in a list
            // may omit leading parts; the callers then reuse the values from the previous item.
            g_npSubst.Add("RASH_KLASS_M", @"[(GLAVA) \2 ]?[(RAZDEL) \2 ][(STATIA) \2 ][(VID) \2 ](E_KLASS)");
            g_npSubst.Add("RASH_1", @"RASH_KLASS[ \2 (ADD_KLASS)] (SEP_SUM) (SUMMA)[ \2 (NBO)[ \2 (MBO)]]");
            g_npSubst.Add("RASH_1M", @"RASH_KLASS_M[ \2 (ADD_KLASS)] \8 (SUMMA)[ \2 (NBO)[ \2 (MBO)]]");
            g_npSubst.Add("RASH_2", @"RASH_KLASS (SEP_SUM) (SUMMA)[ \2 (NBO) \2 (MBO)][ \2 (KOD_FP)]");
            g_npSubst.Add("RASH_2M", @"RASH_KLASS_M \7 (SUMMA)[ \2 (NBO) \2 (MBO)][ \2 (KOD_FP)]");
            bool matched = false;
            // Bits are tested from 0 upward, so a lower bit is tried first. Example: mask 5 (bits
            // 0 and 2) tries KBK_RASH_3, then KBK_RASH_1. Bits 10 and above have no template.
            for (int i = 0; i < 32; i++)
            {
                if ((p_iTemplate & (1 << i)) == (1 << i))
                {
                    switch (i)
                    {
                        case 2:
                            matched = KBK_RASH_1();
                            break;
                        case 4:
                            matched = KBK_RASH_2();
                            break;
                        case 0:
                            matched = KBK_RASH_3();
                            break;
                        case 1:
                            matched = KBK_RASH_4();
                            break;
                        case 3:
                            matched = KBK_RASH_5();
                            break;
                        case 5:
                            matched = KBK_DOH_1(1);
                            break;
                        case 6:
                            matched = KBK_DOH_1(2);
                            break;
                        case 7:
                            matched = KBK_DOH_2();
                            break;
                        case 9:
                            matched = KBK_VB_1();
                            break;
                        case 8:
                            matched = KBK_VB_2();
                            break;
                    }
                }
                // The first template that matches wins, and its inserts are returned. A template
                // that fails appends nothing, so insquery holds only the winner's rows.
                if (matched)
                {
                    return insquery.ToString();
                }
            }
            // With no match, or a mask of 0, a row holding only the link is still inserted, so the
            // record keeps a #aps_kbk entry.
            ClientLogger.Error(string.Format("ЭОД. Невозможно расшифровать назначение платежа документа. NASTR_EOD_NAZNPLAT_TEMPLATE=[{0}] :: [{1}]", p_iTemplate, kbkString));
            return string.Format("INSERT INTO #aps_kbk (link) VALUES({0})", link);
        }
        #region КБК

        /// <summary>
        /// StringDictionary stores keys in lower case, which is why the lookups below upper-case
        /// each key before searching the template text.
        /// </summary>
        private readonly StringDictionary g_npSubst0 = new StringDictionary();
        private readonly StringDictionary g_npSubst = new StringDictionary();
        /// <summary>
        /// The order matters. Composite names are expanded first. Brackets and spaces are converted
        /// next. Atomic names go last, because their fragments contain [ ] character classes that
        /// the conversion step would otherwise turn into groups.
        /// </summary>
        private string KBK_Template2RegExp(string strKBK)
        {
            return KBK_CompleteRegExp(KBK_ReplaceServiceChars(KBK_Unwind(strKBK)));
        }
        /// <summary>
        /// Подстановка в регулярное выражение более коротких по значению регулярных выражений
        /// </summary>
        private string KBK_Unwind(string strInKBK)
        {
            Regex rx;
            string strTmp;
            do
            {
                strTmp = strInKBK;
                // Repeats until a full pass changes nothing, because an expansion can bring in
                // other composite names (RASH_1 brings in RASH_KLASS). \b keeps RASH_KLASS from
                // matching inside RASH_KLASS_M, since '_' counts as a word character. In a Regex
                // replacement only '$' is special, so "\2" stays a literal backreference.
                foreach (string key in g_npSubst.Keys)
                {
                    rx = new Regex(string.Format(@"\b{0}\b", key.ToUpper()));
                    strInKBK = rx.Replace(strInKBK, g_npSubst[key]);
                }
            } while (!string.Equals(strInKBK, strTmp, StringComparison.InvariantCultureIgnoreCase));
            return strInKBK;
        }
        /// <summary>
        /// Замена спец символов в регулярном выражении
        /// </summary>
        private static string KBK_ReplaceServiceChars(string strInKBK)
        {
            // "[" becomes a non-capturing group. A "]" not followed by '*' closes it as optional,
            // and one followed by '*' closes it for repetition. Example: "[ \2 (NBO)]" →
            // "(?:\s*\2\s*(NBO))?" and "[ ; X]*" → "(?:\s*;\s*X)*".
            strInKBK = strInKBK.Replace("[", "(?:");
            Regex rx = new Regex("](?!\\*)");
            strInKBK = rx.Replace(strInKBK, ")?");
            rx = new Regex("](?=\\*)");
            strInKBK = rx.Replace(strInKBK, ")");
            rx = new Regex("\\s+");
            strInKBK = rx.Replace(strInKBK, "\\s*");
            return strInKBK;
        }
        /// <summary>
        /// Заменяет подстроки выражения более длинными выражениями
        /// </summary>
        private string KBK_CompleteRegExp(string strInKBK)
        {
            Regex rx;
            // \b keeps NBO from matching inside NBO_1 and LS03 from matching inside LS0302. Each
            // bracketed "(NAME)" in a template becomes a capturing group around the inserted
            // fragment.
            foreach (string key in g_npSubst0.Keys)
            {
                rx = new Regex(string.Format(@"\b{0}\b", key.ToUpper()));
                strInKBK = rx.Replace(strInKBK, g_npSubst0[key]);

            }
            return strInKBK;
        }
        private bool KBK_RASH_1()
        {
            //Регулярное выражение для разбора "кода назначения платежа" №1 EOD-клиента.
            Regex rx = new Regex(KBK_Template2RegExp("^ \\( RASH_1([ ; RASH_1M]*) [SEP_LS] (LS02) \\) [SEP_LS] (LS03)"), RegexOptions.IgnoreCase);
            // The pattern is anchored with ^ and built without Multiline, so there is at most one
            // match; any count other than 1 means the text does not start with this layout.
            MatchCollection mc = rx.Matches(kbkString);
            if (mc.Count != 1)
            {
                return false;
            }
            // Groups count the opening parentheses of the expanded pattern; groups made from
            // square brackets are non-capturing. Groups 1–6 are the classification (2 is the
            // separator), 7 ADD_KLASS, 8 the sum separator, 9 SUMMA, 10 NBO, 11 MBO. Group 12 is
            // the whole repeated tail, 13–21 lie inside it, 22 is LS02, 23 is the LS03 account and
            // 24 its inner code.
            Match m = mc[0];
            //Подстановка конкретных значений группам "Раздел", "подраздел", "целевая статья", "вид расходов", "КФД", "ИПА", "сумма", "номер БО", "МФО".
            string strDepartment = m.Groups[1].Value,
                strDivision = m.Groups[3].Value,
                strTargetItem = m.Groups[4].Value,
                strExpend = m.Groups[5].Value,
                strLS_02 = m.Groups[22].Value,
                strLS_Pay = m.Groups[23].Value,
                strKBP_Pay = m.Groups[24].Value;
            insquery.Append(string.Format("\r\n INSERT INTO #aps_kbk (DEPARTMENT, DIVISION, TARGET_ITEM, EXPEND, ITEM, kod_fp, SUMMA, NBO, MFIN, ls_pay, kod_bp_pay, ls_02, link)  VALUES ('{0}','{1}','{2}','{3}','{4}','{5}','{6}','{7}','{8}','{9}','{10}','{11}',{12})", strDepartment, strDivision, strTargetItem, strExpend, m.Groups[6].Value, m.Groups[7].Value, m.Groups[9].Value, m.Groups[10].Value, m.Groups[11].Value, strLS_Pay, strKBP_Pay, strLS_02, kbkLink));
            // A .NET group keeps only its last repetition, so the whole tail in group 12 is
            // matched again with RASH_1M alone, giving one insert per listed item.
            if (!Misc.IsStringEmpty(m.Groups[12].Value))
            {
                string sTemplate = KBK_Template2RegExp("RASH_1M");
                // In the standalone RASH_1M regex, groups 2 and 8 mean something else, so the
                // backreferences are replaced with the separator texts the outer match captured.
                sTemplate = sTemplate.Replace("\\2", m.Groups[2].Value);
                sTemplate = sTemplate.Replace("\\8", m.Groups[8].Value);
                Regex rx2 = new Regex(sTemplate, RegexOptions.IgnoreCase);
                MatchCollection mc2 = rx2.Matches(m.Groups[12].Value);
                foreach (Match m2 in mc2)
                {
                    // A part missing from a follow-up item keeps the value from the previous item.
                    // The account fields always come from the outer match.
                    strDepartment = m2.Groups[1].Success ? m2.Groups[1].Value : strDepartment;
                    strDivision = m2.Groups[2].Success ? m2.Groups[2].Value : strDivision;
                    strTargetItem = m2.Groups[3].Success ? m2.Groups[3].Value : strTargetItem;
                    strExpend = m2.Groups[4].Success ? m2.Groups[4].Value : strExpend;
                    insquery.Append(string.Format("\r\n INSERT INTO #aps_kbk (DEPARTMENT, DIVISION, TARGET_ITEM, EXPEND, ITEM, kod_fp, SUMMA, NBO, MFIN, ls_pay, kod_bp_pay, ls_02, link)  VALUES ('{0}','{1}','{2}','{3}','{4}','{5}','{6}','{7}','{8}','{9}','{10}','{11}',{12})", strDepartment, strDivision, strTargetItem, strExpend, m2.Groups[5].Value, m2.Groups[6].Value, m2.Groups[7].Value, m2.Groups[8].Value, m2.Groups[9].Value, strLS_Pay, strKBP_Pay, strLS_02, kbkLink));
                }
            }
            return true;
        }

        private bool KBK_RASH_2()
        {
            //Регулярное выражение для разбора "кода назначения платежа" №2 EOD-клиента.
            Regex rx = new Regex(KBK_Template2RegExp("^ \\( RASH_2([ ; RASH_2M]*) [SEP_LS] (LS0302) \\)"), RegexOptions.IgnoreCase);
            MatchCollection mc = rx.Matches(kbkString);
            if (mc.Count != 1)
            {
                return false;
            }
            Match m = mc[0];
            //Подстановка конкретных значений группам "Раздел", "подраздел", "целевая статья", "вид расходов", "КФД", "ИПА", "сумма", "номер БО", "МФО".
            string strDepartment = m.Groups[1].Value,
                strDivision = m.Groups[3].Value,
                strTargetItem = m.Groups[4].Value,
                strExpend = m.Groups[5].Value,
                strLS_Pay = m.Groups[22].Value,
                strKBP_Pay = m.Groups[23].Value,
                strNBO = m.Groups[9].Value,
                strMFO = m.Groups[10].Value;
            // When NBO and MFO are both "0", both are stored as empty strings. The same rule is
            // applied to each follow-up item.
            if (strNBO == "0" && strMFO == "0")
            {
                strNBO = "";
                strMFO = "";
            }
            // Groups: 1–6 classification, 7 sum separator, 8 SUMMA, 9 NBO, 10 MBO, 11 KOD_FP, 12
            // the repeated tail, 22 the LS0302 account and 23 its inner code. Layout 2 has no LS02
            // account, so no ls_02 column is written.
            insquery.Append(string.Format("\r\n INSERT INTO #aps_kbk (DEPARTMENT, DIVISION, TARGET_ITEM, EXPEND, ITEM, kod_fp, SUMMA, NBO, MFIN, ls_pay, kod_bp_pay, link)  VALUES ('{0}','{1}','{2}','{3}','{4}','{5}','{6}','{7}','{8}','{9}','{10}',{11})", strDepartment, strDivision, strTargetItem, strExpend, m.Groups[6].Value, m.Groups[11].Value, m.Groups[8].Value, strNBO, strMFO, strLS_Pay, strKBP_Pay, kbkLink));
            if (!Misc.IsStringEmpty(m.Groups[12].Value))
            {
                string sTemplate = KBK_Template2RegExp("RASH_2M");
                sTemplate = sTemplate.Replace("\\2", m.Groups[2].Value);
                sTemplate = sTemplate.Replace("\\7", m.Groups[7].Value);
                Regex rx2 = new Regex(sTemplate, RegexOptions.IgnoreCase);
                MatchCollection mc2 = rx2.Matches(m.Groups[12].Value);
                foreach (Match m2 in mc2)
                {
                    strDepartment = m2.Groups[1].Success ? m2.Groups[1].Value : strDepartment;
                    strDivision = m2.Groups[2].Success ? m2.Groups[2].Value : strDivision;
                    strTargetItem = m2.Groups[3].Success ? m2.Groups[3].Value : strTargetItem;
                    strExpend = m2.Groups[4].Success ? m2.Groups[4].Value : strExpend;
                    // Unlike the classification parts, NBO and MFO are not inherited and come only
                    // from the current item. In the standalone RASH_2M regex these are groups 7
                    // and 8, after SUMMA in 6 and before KOD_FP in 9.
                    strNBO = m2.Groups[7].Value;
                    strMFO = m2.Groups[8].Value;
                    if (strNBO == "0" && strMFO == "0")
                    {
                        strNBO = "";
                        strMFO = "";
                    }
                    insquery.Append(string.Format("\r\n INSERT INTO #aps_kbk (DEPARTMENT, DIVISION, TARGET_ITEM, EXPEND, ITEM, kod_fp, SUMMA, NBO, MFIN, ls_pay, kod_bp_pay, link)  VALUES ('{0}','{1}','{2}','{3}','{4}','{5}','{6}','{7}','{8}','{9}','{10}',{11})", strDepartment, strDivision, strTargetItem, strExpend, m2.Groups[5].Value, m2.Groups[9].Value, m2.Groups[6].Value, strNBO, strMFO, strLS_Pay, strKBP_Pay, kbkLink));
                }
            }
            return true;
        }

        private bool KBK_RASH_3()
        {
            //Регулярное выражение для разбора "кода назначения платежа" №3 EOD-клиента.
            Regex rx = new Regex(KBK_Template2RegExp("^ \\( RASH_KLASS[ \\2 (ADD_KLASS)] (SEP_SUM) (SUMMA)([ , RASH_KLASS_M[ \\2 (ADD_KLASS)] \\8 (SUMMA)]*) [SEP_LS] (LS02) \\) [SEP_LS] (LS03)[ \\2 (NBO)]"), RegexOptions.IgnoreCase);
            MatchCollection mc = rx.Matches(kbkString);
            if (mc.Count != 1)
            {
                return false;
            }
            Match m = mc[0];
            //Подстановка конкретных значений группам "Раздел", "подраздел", "целевая статья", "вид расходов", "КФД", "ИПА", "сумма", "номер БО", "МФО".
            string strDepartment = m.Groups[1].Value,
                strDivision = m.Groups[3].Value,
                strTargetItem = m.Groups[4].Value,
                strExpend = m.Groups[5].Value,
                strLS_02 = m.Groups[18].Value,
                strLS_Pay = m.Groups[19].Value,
                strKBP_Pay = m.Groups[20].Value;
            // Groups: 1–6 classification, 7 ADD_KLASS, 8 sum separator, 9 SUMMA, 10 the item tail,
            // 18 LS02, 19 the LS03 account, 20 its inner code and 21 NBO. The follow-up rows below
            // write no NBO column.
            insquery.Append(string.Format("\r\n INSERT INTO #aps_kbk (DEPARTMENT, DIVISION, TARGET_ITEM, EXPEND, ITEM, kod_fp, SUMMA, NBO, ls_pay, kod_bp_pay, ls_02, link)  VALUES ('{0}','{1}','{2}','{3}','{4}','{5}','{6}','{7}','{8}','{9}','{10}',{11})", strDepartment, strDivision, strTargetItem, strExpend, m.Groups[6].Value, m.Groups[7].Value, m.Groups[9].Value, m.Groups[21].Value, strLS_Pay, strKBP_Pay, strLS_02, kbkLink));
            if (!Misc.IsStringEmpty(m.Groups[10].Value))
            {
                // The item tail is matched again with its own item template, so group 2 is RAZDEL
                // there. The backreferences are therefore replaced with the separators from the
                // outer match.
                string sTemplate = KBK_Template2RegExp("RASH_KLASS_M[ \\2 (ADD_KLASS)] \\8 (SUMMA)");
                sTemplate = sTemplate.Replace("\\2", m.Groups[2].Value);
                sTemplate = sTemplate.Replace("\\8", m.Groups[8].Value);
                Regex rx2 = new Regex(sTemplate, RegexOptions.IgnoreCase);
                MatchCollection mc2 = rx2.Matches(m.Groups[10].Value);
                foreach (Match m2 in mc2)
                {
                    strDepartment = m2.Groups[1].Success ? m2.Groups[1].Value : strDepartment;
                    strDivision = m2.Groups[2].Success ? m2.Groups[2].Value : strDivision;
                    strTargetItem = m2.Groups[3].Success ? m2.Groups[3].Value : strTargetItem;
                    strExpend = m2.Groups[4].Success ? m2.Groups[4].Value : strExpend;
                    insquery.Append(string.Format("\r\n INSERT INTO #aps_kbk (DEPARTMENT, DIVISION, TARGET_ITEM, EXPEND, ITEM, kod_fp, SUMMA, ls_pay, kod_bp_pay, ls_02, link)  VALUES ('{0}','{1}','{2}','{3}','{4}','{5}','{6}','{7}','{8}','{9}',{10})", strDepartment, strDivision, strTargetItem, strExpend, m2.Groups[5].Value, m2.Groups[6].Value, m2.Groups[7].Value, strLS_Pay, strKBP_Pay, strLS_02, kbkLink));
                }
            }
            return true;
        }

        private bool KBK_RASH_4()
        {
            //Регулярное выражение для разбора "кода назначения платежа" №4 EOD-клиента.
            Regex rx = new Regex(KBK_Template2RegExp("^ \\( RASH_KLASS[ \\2 (ADD_KLASS)] (SEP_SUM) (SUMMA) [SEP_LS] (LS02) \\) [SEP_LS] (LS03)[ БО (NBO)]"), RegexOptions.IgnoreCase);
            // Same layout as template 3 but without item lists; the optional NBO must be preceded
            // by the literal БО and lands in group 13.
            MatchCollection mc = rx.Matches(kbkString);
            if (mc.Count != 1)
            {
                return false;
            }
            Match m = mc[0];
            //Подстановка конкретных значений группам "Раздел", "подраздел", "целевая статья", "вид расходов", "КФД", "ИПА", "сумма", "номер БО", "МФО".
            string strDepartment = m.Groups[1].Value,
                strDivision = m.Groups[3].Value,
                strTargetItem = m.Groups[4].Value,
                strExpend = m.Groups[5].Value,
                strLS_02 = m.Groups[10].Value,
                strLS_Pay = m.Groups[11].Value,
                strKBP_Pay = m.Groups[12].Value,
                strNBO = m.Groups[13].Value;
            insquery.Append(string.Format("\r\n INSERT INTO #aps_kbk (DEPARTMENT, DIVISION, TARGET_ITEM, EXPEND, ITEM, kod_fp, SUMMA, NBO, ls_pay, kod_bp_pay, ls_02, link)  VALUES ('{0}','{1}','{2}','{3}','{4}','{5}','{6}','{7}','{8}','{9}','{10}',{11})", strDepartment, strDivision, strTargetItem, strExpend, m.Groups[6].Value, m.Groups[7].Value, m.Groups[9].Value, strNBO, strLS_Pay, strKBP_Pay, strLS_02, kbkLink));
            return true;
        }

        private bool KBK_RASH_5()
        {
            //Регулярное выражение для разбора "кода назначения платежа" №5 EOD-клиента.
            Regex rx = new Regex(KBK_Template2RegExp("^ \\( RASH_KLASS[ , К.Ц. (KOD_FP)][ SEP_SUM (SUMMA)] , [SEP_LS] (LS02) \\) , [SEP_LS] (LS03) (KOD_FP)?"), RegexOptions.IgnoreCase);
            MatchCollection mc = rx.Matches(kbkString);
            if (mc.Count != 1)
            {
                return false;
            }
            Match m = mc[0];
            //Подстановка конкретных значений группам "Раздел", "подраздел", "целевая статья", "вид расходов", "КФД", "ИПА", "сумма", "номер БО", "МФО".
            string strKodFP = m.Groups[7].Value;
            // Two optional places hold KOD_FP: after К.Ц. (group 7) and at the very end (group
            // 12). If the first is present, the match is rejected when it exceeds 990 or when the
            // trailing one is also present. Otherwise the trailing one is used, and it is rejected
            // when below 900. Example: only a trailing 950 → kod_fp 950; only a trailing 120 → no
            // match.
            if (!Misc.IsStringEmpty(strKodFP))
            {
                if (Convert.ToInt32(strKodFP) > 990 || !Misc.IsStringEmpty(m.Groups[12].Value))
                {
                    return false;
                }
            }
            else
            {
                strKodFP = m.Groups[12].Value;
                if (!Misc.IsStringEmpty(strKodFP) && Convert.ToInt32(strKodFP) < 900)
                {
                    return false;
                }
            }
            insquery.Append(string.Format("\r\n INSERT INTO #aps_kbk (DEPARTMENT, DIVISION, TARGET_ITEM, EXPEND, ITEM, kod_fp, SUMMA, ls_pay, kod_bp_pay, ls_02, link)  VALUES ('{0}','{1}','{2}','{3}','{4}','{5}','{6}','{7}','{8}','{9}',{10})", m.Groups[1].Value, m.Groups[3].Value, m.Groups[4].Value, m.Groups[5].Value, m.Groups[6].Value, strKodFP, m.Groups[8].Value, m.Groups[10].Value, m.Groups[11].Value, m.Groups[9].Value, kbkLink));
            return true;
        }

        private bool KBK_DOH_1(int iCase)
        {
            //Регулярное выражение для разбора "кода назначения платежа" EOD-клиента.
            string sExpression = (iCase == 1) ? "^ \\( (KDOH) SEP_SUM (SUMMA)( [SEP_LS] (LS02))? \\) [SEP_LS] (LS0302)" : "^ \\( (KDOH) SEP_SUM (SUMMA) [SEP_LS] (LS0302) \\)";
            // Case 1 allows an optional LS02 account inside the parentheses and needs LS0302 after
            // them. Case 2 needs LS0302 inside the parentheses and nothing after.
            Regex rx = new Regex(KBK_Template2RegExp(sExpression), RegexOptions.IgnoreCase);
            MatchCollection mc = rx.Matches(kbkString);
            if (mc.Count != 1)
            {
                return false;
            }
            Match m = mc[0];
            //Подстановка конкретных значений группам "Раздел", "подраздел", "целевая статья", "вид расходов", "КФД", "ИПА", "сумма", "номер БО", "МФО".
            if (iCase == 1)
            {
                // no02 is 0 when the optional LS02 part matched and 1 when it was absent. Group 3
                // is that optional part, 4 the account, and 5 and 6 the LS0302 account and its
                // inner code.
                insquery.Append(string.Format("\r\n INSERT INTO #aps_kbk (kdoh, summa, ls_pay, kod_bp_pay, no02, ls_02, link)  VALUES ('{0}','{1}','{2}','{3}','{4}','{5}',{6})", m.Groups[1].Value, m.Groups[2].Value, m.Groups[5].Value, m.Groups[6].Value, m.Groups[3].Success ? 0 : 1, m.Groups[4].Value, kbkLink));
            }
            else
            {
                insquery.Append(string.Format("\r\n INSERT INTO #aps_kbk (kdoh, summa, ls_pay, kod_bp_pay, link)  VALUES ('{0}','{1}','{2}','{3}',{4})", m.Groups[1].Value, m.Groups[2].Value, m.Groups[3].Value, m.Groups[4].Value, kbkLink));
            }
            return true;
        }

        private bool KBK_DOH_2()
        {
            //Регулярное выражение для разбора "кода назначения платежа" EOD-клиента.
            Regex rx = new Regex(KBK_Template2RegExp("^ \\( (KDOH) , [SEP_LS] (LS0302) \\)"), RegexOptions.IgnoreCase);
            MatchCollection mc = rx.Matches(kbkString);
            if (mc.Count != 1)
            {
                return false;
            }
            Match m = mc[0];
            //Подстановка конкретных значений группам "Раздел", "подраздел", "целевая статья", "вид расходов", "КФД", "ИПА", "сумма", "номер БО", "МФО".
            string strKodFP;
            // KDOH is always 20 digits, so Substring(4, 3) is safe. The fifth to seventh digits
            // choose kod_fp: "302" → "30200000", "303" → "30300000", anything else → empty.
            switch (m.Groups[1].Value.Substring(4, 3))
            {
                case "302":
                    strKodFP = "30200000";
                    break;
                case "303":
                    strKodFP = "30300000";
                    break;
                default:
                    strKodFP = "";
                    break;
            }
            insquery.Append(string.Format("\r\n INSERT INTO #aps_kbk (kdoh, kod_fp, ls_pay, kod_bp_pay, link)  VALUES ('{0}','{1}','{2}','{3}',{4})", m.Groups[1].Value, strKodFP, m.Groups[2].Value, m.Groups[3].Value, kbkLink));
            return true;
        }

        private bool KBK_VB_1()
        {
            //Регулярное выражение для разбора "кода назначения платежа" EOD-клиента.
            Regex rx = new Regex(KBK_Template2RegExp("^ [SEP_LS] (LS0302)"), RegexOptions.IgnoreCase);
            MatchCollection mc = rx.Matches(kbkString);
            if (mc.Count != 1)
            {
                return false;
            }
            // The text must start with the account separator followed by an LS0302 account. Group
            // 1 is the account and group 2 its five inner digits.
            Match m = mc[0];
            //Подстановка конкретных значений группам "Раздел", "подраздел", "целевая статья", "вид расходов", "КФД", "ИПА", "сумма", "номер БО", "МФО".
            insquery.Append(string.Format("\r\n INSERT INTO #aps_kbk (ls_pay, kod_bp_pay, link)  VALUES ('{0}','{1}',{2})", m.Groups[1].Value, m.Groups[2].Value, kbkLink));
            return true;
        }

        private bool KBK_VB_2()
        {
            //Регулярное выражение для разбора "кода назначения платежа" EOD-клиента.
            Regex rx = new Regex(KBK_Template2RegExp("^ \\( (ADD_KLASS) (SEP_KL) (GLAVA) \\2 (RAZDEL) \\2 (STATIA) \\2 (VID) \\2 (E_KLASS) , [SEP_LS] (LS0302) \\)"), RegexOptions.IgnoreCase);
            MatchCollection mc = rx.Matches(kbkString);
            if (mc.Count != 1)
            {
                return false;
            }
            // Here ADD_KLASS comes first and is stored as kod_fp. Groups 3–7 are the
            // classification, with group 2 as the separator, and groups 8–9 are the LS0302 account
            // and its inner code.
            Match m = mc[0];
            //Подстановка конкретных значений группам "Раздел", "подраздел", "целевая статья", "вид расходов", "КФД", "ИПА", "сумма", "номер БО", "МФО".
            insquery.Append(string.Format("\r\n INSERT INTO #aps_kbk (DEPARTMENT, DIVISION, TARGET_ITEM, EXPEND, ITEM, kod_fp, ls_pay, kod_bp_pay, link)  VALUES ('{0}','{1}','{2}','{3}','{4}','{5}','{6}','{7}',{8})", m.Groups[3].Value, m.Groups[4].Value, m.Groups[5].Value, m.Groups[6].Value, m.Groups[7].Value, m.Groups[1].Value, m.Groups[8].Value, m.Groups[9].Value, kbkLink));
            return true;
        }
        #endregion

        #endregion
    }
}
