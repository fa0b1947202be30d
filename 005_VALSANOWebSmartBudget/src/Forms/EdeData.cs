/*
 * Builds a pipe-delimited text export of payment orders. GetEdeStr walks an array of EdeData and
 * calls PrepareData on each item, which fills private state (version, payer personal account,
 * budget classification parts) by parsing PaymentDestination with regular expressions. PrepareData
 * must therefore run before those fields are written. Each item then yields a "PP" line of payer,
 * receiver, bank and tax fields and a "PPST" line of classification codes with the sum, and an
 * "FK" header line is put before them all.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using VALSANO.Web.SmartBudget.KSPrimary;
using VALSANO.Web.SmartBudget.KSCommon;

namespace VALSANO.Web.SmartBudget.Forms
{
    public class EdeData
    {
        internal string Number = "";
        internal string Date = "";
        internal string CpayType = "";
        internal string Okud = "";
        internal string Summa = "";
        internal string SummaStr = "";

        internal string InnPayer = "";
        internal string KppPayer = "";
        internal string PayerName = "";
        internal string AccountPayerRS = "";
        private string AccountPayerLS = "";
        internal string BankNamePayer = "";
        internal string BankBicPayer = "";
        internal string BankAccPayer = "";

        internal string InnReciever = "";
        internal string KppReciever = "";
        internal string RecieverName = "";
        internal string AccountReciever = "";
        internal string BankNameReciever = "";
        internal string BankBicReciever = "";
        internal string BankAccReciever = "";

        internal string OpTypeCode = "";
        internal string PaymentDestinationCode = "";
        internal string Code = "";

        internal string PaymentDeadline = "";
        internal string PaymentOrder = "";
        internal string ReservedField = "";

        internal string PaymentDestination = "";
        internal string Status = "";
        internal string Kbk = "";
        internal string OkatoCode = "";
        internal string IndexPaymentBasis = "";

        internal string IndexTax = "";
        internal string IndexNumber = "";
        internal string IndexDate = "";
        internal string IndexPaymentType = "";

        private string m_version = "";

        private void PrepareData()
        {
            m_version = CommonUtils.GetBksVersion();

            // The optional groups capture the first and second eleven-digit runs that have a
            // non-digit on both sides; pref is the text before the first run. Example: "A
            // 12345678901 x" gives pref "A", ls1 "12345678901" and an empty ls2.
            string pattern = "^(?:(?'pref'.*?)\\D(?'ls1'\\d{11})\\D)?(?:.*?\\D(?'ls2'\\d{11})\\D)?.*$";
            Regex regexp = new Regex(pattern);
            if (!regexp.IsMatch(PaymentDestination)) return;

            Match match = regexp.Match(PaymentDestination);
            string prefix = match.Groups["pref"].Value;
            string ls1 = match.Groups["ls1"].Value;
            string ls2 = match.Groups["ls2"].Value;

            // The second run wins over the first, and a run starting with "02" is never taken as
            // the payer account.
            if (!Misc.IsStringEmpty(ls2) && !ls2.StartsWith("02"))
                AccountPayerLS = ls2;
            if (Misc.IsStringEmpty(AccountPayerLS))
                if (!Misc.IsStringEmpty(ls1) && !ls1.StartsWith("02"))
                    AccountPayerLS = ls1;

            //ОБРАБОТКА ОСНОВНЫХ РЕКВИЗИТОВ ПЛАТЕЖА			
            pattern = "(?<!\\d)(?'ved'\\d{3})(?!\\d)(?'razd1'.{1,3}?)";
            // Six digit runs of 3, 4, 7, 3, 3 and 1–20 digits, none touching another digit, must
            // appear in order, separated by one to three characters (zero to three before the
            // last). Example: "075 0709 1234567 001 226 1" gives ved 075, podr 0709, cst 1234567,
            // ras 001, ecc 226.
            pattern += "(?<!\\d)(?'podr'\\d{4})(?!\\d).{1,3}";
            pattern += "(?<!\\d)(?'cst'\\d{7})(?!\\d).{1,3}";
            pattern += "(?<!\\d)(?'ras'\\d{3})(?!\\d).{1,3}";
            pattern += "(?<!\\d)(?'ecc'\\d{3})(?!\\d)(?'razd2'.{0,3}?)";
            pattern += "(?<!\\d)(?'dop'\\d{1,20})(?!\\d)";

            // Only the text before the first eleven-digit run is searched, so codes after that run
            // are not found.
            prefix = " " + prefix;
            regexp = new Regex(pattern);
            if (regexp.IsMatch(prefix))
            {
                match = regexp.Match(prefix);
                // Without a match these fields keep their previous values, which are empty on a
                // new object.
                m_vedom = match.Groups["ved"].Value;
                m_podrazdel = match.Groups["podr"].Value;
                m_centralStat = match.Groups["cst"].Value;
                m_rashodType = match.Groups["ras"].Value;
                m_econClass = match.Groups["ecc"].Value;
            }
        }

        private string m_vedom = "";
        private string m_podrazdel = "";
        private string m_centralStat = "";
        private string m_rashodType = "";
        private string m_econClass = "";

        public static string GetEdeStr(EdeData[] docsData)
        {
            StringBuilder str = new StringBuilder("");
            string version = "";
            foreach (EdeData item in docsData)
            {
                item.PrepareData();
                // The header carries the version from the last item; an empty array yields only
                // the header with an empty version.
                version = item.m_version;
                str.Append(string.Format("PP|{0}|{1}|{2}|{3}|", item.Number, item.Date, item.CpayType, item.Summa));
                str.Append(string.Format("{0}|{1}|||{2}|{3}|", item.InnPayer, item.KppPayer, item.PayerName, item.AccountPayerLS));
                // The empty segments keep each field at its fixed column position.
                str.Append(string.Format("{0}|{1}|{2}|{3}|{4}|{5}|||", "", "", "", item.AccountPayerRS, item.BankBicPayer, item.BankNamePayer));
                str.Append(string.Format("{0}|{1}|{2}|||{3}||", item.InnReciever, item.KppReciever, item.RecieverName, item.AccountReciever));
                // The format indices are out of order: BankAccReciever ({4}) is written before
                // PaymentDeadline and PaymentOrder.
                str.Append(string.Format("{0}|{1}||{4}|{2}|{3}|", item.BankBicReciever, item.BankNameReciever, item.PaymentDeadline, item.PaymentOrder, item.BankAccReciever));
                // A literal 0 is written as the column after PaymentDestination.
                str.Append(string.Format("{0}|{1}|{2}|{3}|{4}|{5}|", item.PaymentDestination, 0, item.Status, item.Kbk, item.OkatoCode, item.IndexPaymentBasis));
                str.Append(string.Format("{0}|{1}|{2}|{3}|{4}|\r\n", item.IndexTax, item.IndexNumber, item.IndexDate, item.IndexPaymentType, ""));
                str.Append(string.Format("PPST|{0}|{1}|{2}|{3}|{4}||||||||{5}||\r\n", item.m_vedom, item.m_podrazdel, item.m_centralStat, item.m_rashodType, item.m_econClass, item.Summa));
            }
            return string.Format("FK|2007.07|Smart-Бюджет|{0}||\r\n", version) + str.ToString();
        }
    }
}
