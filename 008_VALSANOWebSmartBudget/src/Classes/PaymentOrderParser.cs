/*
 * Turns pipe-delimited payment order text held in DataBuffer into a T-SQL batch. SqlScriptCreate
 * declares two temporary tables: #PP holds order headers and #PPST holds their line items.
 * SqlScriptInsert walks the buffer line by line and emits one insert per PP or PPST record, with
 * the column list chosen by MinFinVersion. RestoreLineEnds puts each record on its own line, which
 * that line-by-line walk depends on.
 */
namespace VALSANO.Web.SmartBudget.Classes
{
    using System;
    using System.IO;
    using System.Text;

    using VALSANO.Web.SmartBudget;
    using VALSANO.Web.SmartBudget.KSBase;
    using VALSANO.Web.SmartBudget.KSPrimary;

    /// <summary>
    /// Сервис разбора данных для протокола 401002.
    /// </summary>
    public class PaymentOrderParser : AbstractParser
    {
        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="fileName">Путь к файлу.</param>
        public PaymentOrderParser(string fileName)
            : base(fileName)
        {
            // Settings code that identifies this protocol to the shared parser base.
            this.NastrCode = "PROTOCOLS_EOD_0401002";
        }

        /// <summary>
        /// Заполнение скрипта для создания таблиц для хранения данных.
        /// </summary>
        public override string SqlScriptCreate
        {
            get
            {
                var sb = new StringBuilder();
                // Header table for PP records. The link column receives the running PP counter
                // from SqlScriptInsert, and SUM_PP is the only numeric column, so the final
                // division by 100 works on it directly.
                sb.AppendLine("create table #PP (link int, NUM_PP varchar(100), DATE_PP varchar(100), VID_PL varchar(10), SUM_PP decimal(17, 2), INN_PAY varchar(120), KPP_PAY varchar(90), KOD_BP_PAY varchar(50), NAME_BP_PAY varchar(612), NAME_PAY varchar(260), NUM_LS_PAY varchar(110), KOD_TOFK_PAY varchar(40), INN_OK_PAY varchar(120), NM_OK_PAY varchar(220), RS_PAY varchar(200), BIK_PAY varchar(90), BANK_PAY varchar(100), FILIAL_PAY varchar(100), KS_PAY varchar(100), INN_RCP varchar(120), KPP_RCP varchar(90), NAME_RCP varchar(260), INN_OK_RCP varchar(120), NM_OK_RCP varchar(220), RS_RCP varchar(100), LS_RCP varchar(110), BIK_RCP varchar(90), BANK_RCP varchar(100), FILIAL_RCP varchar(100), KS_RCP varchar(100), TIME_PAY varchar(100), ORDER_PAY varchar(10), PURPOSE varchar(800), PRINT_KPP varchar(10), PAYSTATUS varchar(20), KBKD varchar(100), PAYOKATO varchar(110), OSNPLAT varchar(20), NAL_PER varchar(100), N_DOK varchar(100), D_DOK varchar(100), TYPE_PL varchar(20), NAME_BUDG varchar(255))");
                // Line item table for PPST records. link_up holds the link of the PP header that
                // preceded the item in the file.
                sb.AppendLine("create table #PPST (link int, link_up int, GLAVA varchar(30), RAZDEL varchar(40), STATIA varchar(70), VID varchar(30), KOD_FP varchar(30), E_KLASS varchar(30), KKIVNF varchar(50), KKIVF varchar(50), KDOH varchar(50), ADD_KLASS varchar(50), KOD_FIN varchar(10), NUM_BO varchar(50), MON_FIN varchar(20), SUM_STR decimal(17, 2), FOND_P varchar(100), REZERV varchar(100))");
                return sb.ToString();
            }
        }

        /// <summary>
        /// Заполнение скрипта для заполнения таблиц данными.
        /// </summary>
        public override string SqlScriptInsert
        {
            get
            {
                var sb = new StringBuilder();
                // The reader consumes DataBuffer as it stands, so every record must already start
                // on its own line.
                using (var stringReader = new StringReader(this.DataBuffer))
                {
                    // Both counters start at zero and count records of their own kind. For the
                    // sequence PP, PPST, PPST, PP, PPST, the headers get links 1 and 2, and the
                    // items get (link, link_up) pairs (1,1), (2,1) and (3,2).
                    int counterOfPP = 0;
                    int counterOfPPST = 0;
                    var strData = stringReader.ReadLine();
                    while (strData != null)
                    {
                        strData = strData.Trim();
                        // A record may span several physical lines. Any text not ending in a pipe
                        // is joined, with no separator, to the next line and checked again. A
                        // blank line is therefore simply absorbed into the record that follows it.
                        if (!strData.EndsWith("|"))
                        {
                            var strTmp = stringReader.ReadLine();
                            strData += strTmp;
                            if (strTmp != null)
                            {
                                // Restarting the loop re-trims and re-tests the joined text. At
                                // end of input the next line is null, the text stays unchanged,
                                // and it is processed as is.
                                continue;
                            }
                        }
                        
                        // This can only match a final record that never reached a pipe and has
                        // exactly one character after its last pipe. For "A|B|x", the length is 5
                        // and the last pipe is at index 3, so the record becomes "A|B|".
                        if (strData.Length == strData.LastIndexOf("|") + 2)
                        {
                            strData = strData.Substring(0, strData.LastIndexOf("|") + 1);
                        }

                        var insSql = new StringBuilder(string.Empty);
                        if (strData.StartsWith("PP|"))
                        {
                            counterOfPP++;
                            // Drops the record tag, then the trailing pipe, so that Split yields
                            // exactly one value per data field. The number of values must equal
                            // the number of columns listed below.
                            strData = strData.Replace("PP|", string.Empty);
                            strData = strData.Remove(strData.Length - 1, 1);
                            var residLine = strData.Split('|');
                            // Version 12 adds NAME_BUDG. Every other listed version writes the
                            // same header columns, so a version-12 file carries one more field per
                            // PP record.
                            switch (this.MinFinVersion)
                            {
                                case 1: // 183н.
                                case 2: // 157н.
                                case 6: // 52н.
                                case 8: // 65н.
                                    insSql = new StringBuilder(string.Format("insert #PP (link, NUM_PP, DATE_PP, VID_PL, SUM_PP, INN_PAY, KPP_PAY, KOD_BP_PAY, NAME_BP_PAY, NAME_PAY, NUM_LS_PAY, KOD_TOFK_PAY, INN_OK_PAY, NM_OK_PAY, RS_PAY, BIK_PAY, BANK_PAY, FILIAL_PAY, KS_PAY, INN_RCP, KPP_RCP, NAME_RCP, INN_OK_RCP, NM_OK_RCP, RS_RCP, LS_RCP, BIK_RCP, BANK_RCP, FILIAL_RCP, KS_RCP, TIME_PAY, ORDER_PAY, PURPOSE, PRINT_KPP, PAYSTATUS, KBKD, PAYOKATO, OSNPLAT, NAL_PER, N_DOK,D_DOK, TYPE_PL) select {0}", counterOfPP));
                                    break;
                                case 12: // 209н.
                                    insSql = new StringBuilder(string.Format("insert #PP (link, NUM_PP, DATE_PP, VID_PL, SUM_PP, INN_PAY, KPP_PAY, KOD_BP_PAY, NAME_BP_PAY, NAME_PAY, NUM_LS_PAY, KOD_TOFK_PAY, INN_OK_PAY, NM_OK_PAY, RS_PAY, BIK_PAY, BANK_PAY, FILIAL_PAY, KS_PAY, INN_RCP, KPP_RCP, NAME_RCP, INN_OK_RCP, NM_OK_RCP, RS_RCP, LS_RCP, BIK_RCP, BANK_RCP, FILIAL_RCP, KS_RCP, TIME_PAY, ORDER_PAY, PURPOSE, PRINT_KPP, PAYSTATUS, KBKD, PAYOKATO, OSNPLAT, NAL_PER, N_DOK,D_DOK, TYPE_PL, NAME_BUDG) select {0}", counterOfPP));
                                    break;
                            }

                            for (int i = 0; i < residLine.Length; i++)
                            {
                                // An empty field becomes SQL null. Any other field is trimmed, its
                                // single quotes are doubled, and it is wrapped in quotes, so "O'K"
                                // becomes 'O''K'. SQL Server converts the quoted amount into the
                                // decimal column.
                                insSql.Append(string.Format(", {0}", VALSANO.Web.SmartBudget.KSPrimary.Misc.IsStringEmpty(residLine[i]) ? "null" : string.Format("'{0}'", residLine[i].Trim().Replace("'", "''"))));
                            }
                        }

                        if (strData.StartsWith("PPST|"))
                        {
                            // link_up takes the current PP counter, which ties each item to the
                            // nearest preceding header.
                            counterOfPPST++;
                            strData = strData.Replace("PPST|", string.Empty);
                            strData = strData.Remove(strData.Length - 1, 1);
                            var residLine = strData.Split('|');
                            switch (this.MinFinVersion)
                            {
                                case 1: // 183н.
                                    // The item columns differ by version. Only some versions have
                                    // KOD_FP, KKIVNF/KKIVF/KDOH or ADD_KLASS/KOD_FIN, and version
                                    // 12 writes REZERV instead of FOND_P.
                                    insSql = new StringBuilder(string.Format(" insert #PPST (link, link_up, GLAVA, RAZDEL, STATIA, VID, KOD_FP, E_KLASS, NUM_BO, MON_FIN, SUM_STR, FOND_P) select {0}, {1}", counterOfPPST, counterOfPP));
                                    break;
                                case 2: // 157н.
                                    insSql = new StringBuilder(string.Format(" insert #PPST (link, link_up, GLAVA, RAZDEL, STATIA, VID, E_KLASS, NUM_BO, MON_FIN, SUM_STR, FOND_P) select {0}, {1}", counterOfPPST, counterOfPP));
                                    break;
                                case 6: // 52н.
                                    insSql = new StringBuilder(string.Format(" insert #PPST (link, link_up, GLAVA, RAZDEL, STATIA, VID, KOD_FP, E_KLASS, NUM_BO, MON_FIN, SUM_STR, FOND_P) select {0}, {1}", counterOfPPST, counterOfPP));
                                    break;
                                case 8: // 65н.
                                    insSql = new StringBuilder(string.Format(" insert #PPST (link, link_up, GLAVA, RAZDEL, STATIA, VID, KOD_FP, E_KLASS, KKIVNF, KKIVF, KDOH, NUM_BO, MON_FIN, SUM_STR, FOND_P) select {0}, {1}", counterOfPPST, counterOfPP));
                                    break;
                                case 12: // 209н.
                                    insSql = new StringBuilder(string.Format(" insert #PPST (link, link_up, GLAVA, RAZDEL, STATIA, VID, E_KLASS, KKIVNF, KKIVF, KDOH, ADD_KLASS, KOD_FIN, NUM_BO, MON_FIN, SUM_STR, REZERV) select {0}, {1}", counterOfPPST, counterOfPP));
                                    break;
                            }

                            for (int i = 0; i < residLine.Length; i++)
                            {
                                insSql.Append(string.Format(", {0}", VALSANO.Web.SmartBudget.KSPrimary.Misc.IsStringEmpty(residLine[i]) ? "null" : string.Format("'{0}'", residLine[i].Trim().Replace("'", "''"))));
                            }
                        }

                        // Lines that are neither PP nor PPST add an empty line to the script.
                        sb.AppendLine(insSql.ToString());
                        strData = stringReader.ReadLine();
                    }

                    // A file without line items produces no script at all. The caller receives
                    // null after the error is logged.
                    if (counterOfPPST == 0)
                    {
                        ClientLogger.Error("Ошибка в файле: отсутствуют строки в документах.");
                        return null;
                    }
                }

                // For these two versions, amounts are loaded as read and then divided by 100 in
                // SQL, so a field of 12345 ends up as 123.45.
                switch (this.MinFinVersion)
                {
                    case 8: // 65н.
                    case 12: // 209н.
                        sb.AppendLine("update #PP set SUM_PP = SUM_PP / 100 update #PPST set SUM_STR = SUM_STR / 100");
                        break;
                }

                return sb.ToString();
            }
        }

        /// <summary>
        /// Приводит строку к виду, в котором строки заканчиваются <see cref="Environment.NewLine"/>.
        /// </summary>
        public override void RestoreLineEnds()
        {
            // If even one PP record already starts a line, the buffer is left unchanged. Otherwise
            // a line break is placed before every "PP|". "PPST|" does not contain "PP|", so items
            // are not affected by this step. A buffer starting with "PP|" gets a leading empty
            // line, which the insert loop absorbs.
            if (!this.DataBuffer.Contains("\nPP|"))
            {
                this.DataBuffer = this.DataBuffer.Replace("PP|", "\r\nPP|");
            }

            // The same rule is applied separately to line items, so headers and items can each be
            // split independently of the other.
            if (!this.DataBuffer.Contains("\nPPST|"))
            {
                this.DataBuffer = this.DataBuffer.Replace("PPST|", "\r\nPPST|");
            }
        }
    }
}
