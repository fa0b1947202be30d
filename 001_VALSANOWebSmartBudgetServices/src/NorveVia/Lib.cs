/*
 * Supplies static helpers for a report engine. Comm evaluates small spreadsheet-style formula
 * strings that use Russian function names, quoted text, & joining, arithmetic and comparisons, and
 * it carries truth values as the strings ИСТИНА and ЛОЖЬ. It also renders dates, month names,
 * amounts in words and tax-number text. Its parsing rests on a_get_param, which picks the n-th
 * separated argument while keeping quoted or bracketed text whole, and on grabFunc, which cuts out
 * a name with its balanced bracket group. Sql runs queries on a caller's SqlConnection, mostly
 * opening and closing it itself, Excl hands formulas to Comm, and every command shares the static
 * cmdTimeout.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Collections;
using System.Text;
using VALSANO.Web.SmartBudget.KSPrimary;

namespace NorveVia
{
    /// <summary>
    /// Библиотека функций
    /// </summary>
    public class Lib
    {
        /// <summary>
        /// Command timeout in seconds, the unit SqlCommand.CommandTimeout uses, so 60000 lets a
        /// query run for roughly 16.7 hours. Every command built in Sql reads this one static
        /// value, so changing it at runtime affects all later queries.
        /// </summary>
        public static int cmdTimeout = 60000;
        public Lib()
        {
        }
        
        #region Comm
        /// <summary>
        /// Groups the formula and text helpers. All members are static and keep no state between
        /// calls apart from the arrExclFunc table.
        /// </summary>
        public class Comm
        {
            #region Windows restrict

            /// <summary>
            /// Binds to the export aux1 of the native library named budget. If that library or
            /// export cannot be found at the first call, the runtime throws DllNotFoundException or
            /// EntryPointNotFoundException.
            /// </summary>
            [DllImport("budget")]
            public static extern string aux1(string str);

            /// <summary>
            /// Forwards the string to the native aux1 and returns whatever it returns; no managed
            /// processing happens on either side of the call.
            /// </summary>
            public static string rm_decode(string str)
            {
                return aux1(str);
            }

            #endregion

            #region string func
            /// <summary>
            /// Function names recognised by doExclFunc. exclFunc returns a 1-based position in this
            /// array and the switch in doExclFunc hard-codes those positions, so entries cannot be
            /// reordered or inserted without renumbering the cases. The order also settles
            /// overlaps: ЕСЛИ and ИЛИ both end in И, so their call text also matches the search for
            /// И(, and they win only because they sit earlier.
            /// </summary>
            public static string[] arrExclFunc = { "ЕСЛИ", "СЖПРОБЕЛЫ", "ТЕКСТ", "ГОД", "НЕ", "ИЛИ", "И", "МАКС", "МЕСЯЦ", "ДЕНЬ", "ЦЕЛОЕ" };

            /// <summary>
            /// Substitutes placeholders in str from a settings table, where each row supplies a
            /// nastr text to find and a value to put in, matched without regard to case through
            /// replaceCsIS. Rows are applied in table order, so a later row also sees text that an
            /// earlier row inserted. An empty table returns str unchanged.
            /// </summary>
            public static string replParam(string str,DataTable dt)
            {
                string tmp = str;
                foreach (DataRow dr in dt.Rows)
                {
                    // Both columns go through ToString, so a DBNull value becomes an empty string
                    // and the matching placeholder is simply removed.
                    tmp=replaceCsIS(tmp,dr["nastr"].ToString(),dr["value"].ToString());
                }
                return tmp;
            }

            /// <summary>
            /// Formats a taxpayer number for printing. The number is trimmed, an all-zero value of
            /// 10 or 12 digits is shown as НЕТ, and a non-empty lcCPPU is appended after the word
            /// КПП. The result always ends in one space: INN(" 123 ", "45") gives "123 КПП 45 " and
            /// INN("0000000000", "") gives "НЕТ ".
            /// </summary>
            public static string INN(string lcString, string lcCPPU)
            {
                string sResult;
                string lcTmp;
                // Trim runs before the zero test, so padded input such as " 0000000000 " is still
                // recognised; a null lcString throws here.
                lcTmp = lcString.Trim();
                // если первая 0 значит просто не выбран партнер, нет контрагента
                if (lcTmp == "0000000000" | lcTmp == "000000000000")
                {
                    lcTmp = "НЕТ";
                }
                // если есть КПП то добавляем его в стоку
                if (lcCPPU != "")
                {
                    // Only the exact empty string skips the КПП part. A whitespace-only lcCPPU
                    // still adds the label followed by nothing, and a null lcCPPU throws on Trim.
                    sResult = lcTmp + " КПП " + lcCPPU.Trim() + " ";
                }
                else
                {
                    sResult = lcTmp + " ";
                }
                return sResult;
            }

            /// <summary>
            /// Returns true for null or the empty string and false for anything else, including
            /// whitespace-only text.
            /// </summary>
            public static bool n_or_e(string s)
            {
                bool nResult = true;

                if (s != null)
                {
                    if (s != "")
                    {
                        nResult = false;
                    }
                }
                return nResult;
            }

            /// <summary>
            /// Replaces every occurrence of oldVal in source regardless of case. Both sides are
            /// upper-cased only for the search, while the splice goes into the original-case text.
            /// After each splice the search restarts at position 0 of the new string, so text
            /// inserted from newVal is scanned again. Example: replaceCsIS("Sum of SUM", "sum",
            /// "x") returns "x of x".
            /// </summary>
            public static string replaceCsIS(string source,string oldVal,string newVal)
            {
                string res = source;
                int start=res.ToUpper().IndexOf(oldVal.ToUpper());
                while(start>-1)
                {
                    res = res.Substring(0, start) + newVal + res.Substring(start + oldVal.Length);
                    start = res.ToUpper().IndexOf(oldVal.ToUpper());
                }
                return res;
            }
            /// <summary>
            /// Formats a date either as numbers separated by points or, when dt_m_word is set, as
            /// day, genitive month name and year separated by spaces, then appends padding. For 5
            /// March 2024: (false, false) gives 05.03.24, (true, false) gives 05.03.2024, and
            /// (true, true) gives 5 Марта 2024, each followed by the trailing spaces.
            /// </summary>
            public static string dateprop1(DateTime dat, bool dt_long_year, bool dt_m_word)
            {
                string nResult = "";
                string lcLongYear, lcMonth, lcDay;
                string[] aMon = {"Января", "Февраля", "Марта", "Апреля", "Мая", "Июня",
                                      "Июля", "Августа", "Сентября", "Октября", "Ноября", "Декабря"};

                if (dat.ToString() != null)
                {
                    lcLongYear = dat.Year.ToString().Trim();
                    if (lcLongYear != "0")
                    {
                        if (!dt_long_year)
                        {
                            // Takes characters 2 and 3 of the year text, so 2024 becomes 24; this
                            // assumes a four-digit year.
                            lcLongYear = lcLongYear.Substring(2, 2);
                        }
                    }
                    lcMonth = dat.Month.ToString().Trim();
                    if (lcMonth != "0")
                    {
                        if (dt_m_word) 
                        {
                            // Month 1 to 12 indexes aMon at Month - 1, giving the capitalised
                            // genitive form, so 3 gives Марта. Word forms are never one character
                            // long, so the zero padding below only affects numeric months.
                            lcMonth = aMon[Convert.ToInt32(lcMonth) - 1];
                        }
                        if (lcMonth.Length == 1)
                        {
                            lcMonth = "0" + lcMonth;
                        }
                    }
                    lcDay = dat.Day.ToString().Trim();
                    // Days are zero-padded only in the numeric form, so the word form shows 5
                    // rather than 05.
                    if (lcDay.Length == 1 & (!dt_m_word))
                    {
                        lcDay = "0" + lcDay;
                    }
                    if (dt_m_word)
                    {
                        nResult = lcDay + " " + lcMonth + " " + lcLongYear;
                    }
                    else
                    {
                        nResult = lcDay + "." + lcMonth + "." + lcLongYear;
                    }
                    // The fixed run of trailing spaces is part of the returned value, so callers
                    // that compare or measure the result have to trim it.
                    nResult = nResult + "             ";
                }
                return nResult;
            }
            /// <summary>
            /// Renders a money amount either in Russian words (nm_propis) or as digits with a dash
            /// before the kopecks. The words path splits the integer part into three-digit groups
            /// from the highest, builds hundreds, tens and units from aImP_Num, and picks the
            /// ruble, thousand or million form from aImR_Unit by the last digit. nm_padeg makes the
            /// kopeck word agree with the number, and nm_equ drops zero kopecks. For 1234.5 with
            /// all flags true the text is Одна тысяча двести тридцать четыре рубля 50 копеек.
            /// </summary>
            public static string summaprop1(double summa1, bool nm_propis, bool nm_padeg, bool nm_equ)
            {
                // перечень разрядов
                string[,] aImR_Unit ={{"рубль"   ,"рубля"   ,"рублей"   },//0
                                      {"тысяча"  ,"тысячи"  ,"тысяч"    },//1
                                      {"миллион" ,"миллиона","миллионов"},//2
                                      {"миллиард","миллиарда","миллиардов"},//3
		                              {"триллион","триллиона","триллионов"},//4
		                              {"триллиард","триллиарда","триллиардов"}};//5
                // перечень цифр
                string[,] aImP_Num ={{""        ,""         ,""         ,""          ,"десять"    },//0
                                     {"сто"     ,"десять"   ,"один"     ,"одна"      ,"одиннадцать"},//1
                                     {"двести"  ,"двадцать" ,"два"      ,"две"       ,"двенадцать"},//2
                                     {"триста"  ,"тридцать" ,"три"      ,"три"       ,"тринадцать"},//3
                                     {"четыреста","сорок"   ,"четыре"   ,"четыре"    ,"четырнадцать"},//4
                                     {"пятьсот" ,"пятьдесят","пять"     ,"пять"      ,"пятнадцать"},//5
                                     {"шестьсот","шестьдесят","шесть"   ,"шесть"     ,"шестнадцать"},//6
                                     {"семьсот" ,"семьдесят","семь"     ,"семь"      ,"семнадцать"},//7
                                     {"восемьсот","восемьдесят","восемь","восемь"    ,"восемнадцать"},//8
                                     {"девятьсот","девяносто","девять"  ,"девять"    ,"девятнадцать"}};//9
                // Maps the last digit of a number to the grammatical form used with it. 1 selects
                // form 1 (рубль), 2 to 4 select form 2 (рубля), and 0 or 5 to 9 select form 3
                // (рублей); callers subtract 1 to get a column of aImR_Unit.
                int[] aImK = {3,1,2,2,2,3,3,3,3,3};

                string lcImR = "";
                // A fresh NumberFormatInfo uses invariant symbols, so the decimal separator is a
                // point whatever the server culture is. The default G format ignores
                // NumberDecimalDigits, which is why the following lines pad the fraction
                // themselves. Math.Abs keeps the sign out of the digits; it is added back at the
                // end as a word or a dash.
                NumberFormatInfo nfi = new NumberFormatInfo();
                nfi.NumberDecimalDigits = 2;
                string s1 = Math.Abs(summa1).ToString(nfi);
                // Normalises the text to two fractional digits in the usual cases: 1234 becomes
                // 1234.00 and 1234.5 becomes 1234.50. A longer fraction such as 1.005 is left as
                // is, and later only its first two digits are read.
                if (s1.IndexOf(".") == -1)
                {
                    s1 = s1 + ".00";
                }
                else if (s1.IndexOf(".") == s1.Length - 2)
	            {

		            s1 = s1+"0";
	            }
                s1 = s1.Replace(",", ".");

                if (nm_propis)
                {
                    // Splits off the two kopeck digits, then left-pads the integer part with two
                    // zeros and cuts it to a whole number of three-digit groups. 1234 becomes
                    // 001234 with m = 2, 12345 becomes 012345 with m = 2, and 5 becomes 005 with m
                    // = 1.
                    string lnImK = s1.Substring(s1.IndexOf(".")+1, 2);
                    s1 = "00" + s1.Substring(0, s1.IndexOf("."));
                    int m = s1.Length / 3;
                    s1 = s1.Substring(s1.Length - (m * 3), m * 3);
                    // A single all-zero group means the integer part is 0, which has its own
                    // wording instead of going through the group loop.
                    if (m == 1 & s1 == "000")
                    {
                        lcImR = "Ноль рублей ";
                    }
                    else
                    {
                        // Handles one group per pass, starting from the highest. s1 always starts
                        // with the current group, and m counts the groups still left while also
                        // serving as the aImR_Unit row (m - 1). k is the tens digit, k1 the units
                        // digit, and the hundreds digit is read inline.
                        while (m > 0)
                        {
                            int k = Convert.ToInt32(s1.Substring(1, 1));
                            int k1 = Convert.ToInt32(s1.Substring(2, 1));
                            string lcN = "";
                            // A tens digit of 1 means 10 to 19, which are single words in column
                            // 4. The group noun then always takes the plural form, so twelve
                            // thousand gives двенадцать тысяч.
                            if (k == 1)
                            {
                                lcN = aImP_Num[Convert.ToInt32(s1.Substring(0, 1)), 0].Trim() + " " + aImP_Num[k1, 4].Trim();
                            }
                            else
                            {
                                lcN = aImP_Num[Convert.ToInt32(s1.Substring(0, 1)), 0].Trim() + " " + aImP_Num[k, 1].Trim() + " ";
                                // Only the thousands group (m == 2) uses the feminine units
                                // column, so 1001 pairs одна with тысяча and один with рубль. All
                                // other groups use the masculine column, and zero digits map to
                                // empty strings.
                                if (m == 2)
                                {
                                    lcN = lcN + aImP_Num[k1, 3];
                                }
                                else
                                {
                                    lcN = lcN + aImP_Num[k1, 2];
                                }
                            }
                            // A group is added when Misc.IsStringEmpty reports lcN as non-empty.
                            // The lowest group (m == 1) is always added, so the ruble word appears
                            // even when the last three digits are zero.
                            if ((VALSANO.Web.SmartBudget.KSPrimary.Misc.IsStringEmpty(lcN) == false) | (m == 1))
                            {
                                if (k == 1)
                                {
                                    lcImR = (lcImR + lcN).Trim() + " " + aImR_Unit[m - 1, 2] + " ";
                                }
                                else
                                {
                                    // The noun form follows the units digit through aImK: 234 ends
                                    // in 4 and takes рубля, while a thousands group of 21 ends in
                                    // 1 and takes тысяча.
                                    lcImR = (lcImR + lcN).Trim() + " " + aImR_Unit[m - 1, aImK[k1] - 1] + " ";
                                }
                            }
                            // Drops the group just handled, so the next pass again finds its group
                            // in the first three characters.
                            if (m > 1)
                            {
                                s1 = s1.Substring(3, (m - 1) * 3);
                            }
                            else
                            {
                                s1 = "";
                            }
                            m--;
                        }
                    }
                    // With nm_equ set, a zero kopeck part is left out entirely; otherwise the two
                    // digits are always written, even as 00.
                    if (!(nm_equ & lnImK == "00"))
                    {
                        // Without nm_padeg the word is always копеек. With it, 10 to 19 and
                        // endings 0 or 5 to 9 take копеек, ending 1 takes копейка (21 копейка),
                        // and endings 2 to 4 take копейки (23 копейки).
                        if (!nm_padeg | Convert.ToInt32(lnImK.Substring(0, 1)) == 1 | (aImK[Convert.ToInt32(lnImK.Substring(1, 1))] == 3))
                        {
                            lcImR = lcImR + lnImK + " копеек";
                        }
                        else if (Convert.ToInt32(lnImK.Substring(1, 1)) == 1)
                        {
                            lcImR = lcImR + lnImK + " копейка";
                        }
                        else
                        {
                            lcImR = lcImR + lnImK + " копейки";
                        }
                    }
                    // Math.Abs removed the sign, so a negative amount gets the word минус in
                    // front, which the final capitalisation turns into Минус.
                    if (summa1 < 0)
                    {
                        lcImR = "минус " + lcImR;
                    }
                }
                else
                {
                    // Digit form: the integer part is followed by a dash and the kopecks, so
                    // 1234.5 gives 1234-50. When nm_equ is set and the kopecks are 00, it is
                    // followed by = alone, so 1234 gives 1234=.
                    if (s1.Substring(s1.Length - 2, 2) == "00" & nm_equ == true)
                    {
                        lcImR = s1.Substring(0, s1.Length - 3) + "=";
                    }
                    else
                    {
                        lcImR = s1.Substring(0, s1.Length - 3) + "-" + s1.Substring(s1.Length - 2, 2);
                    }
                    if (summa1 < 0)
                    {
                        lcImR = "-" + lcImR;
                    }
                }
                // Upper-cases only the first character and lower-cases the rest, which also
                // lower-cases the noun words, then appends the fixed padding that callers receive
                // as part of the value.
                return lcImR.Substring(0, 1).ToUpper() + lcImR.Substring(1, lcImR.Length - 1).ToLower() + "                                                                      ";
            }

            /// <summary>
            /// Spells a string of digits as whole rubles in words. It reads two digits at a time
            /// from the right, then the hundreds digit, using one row of aMas per group: rubles,
            /// thousands, millions, billions. Each table entry already carries the noun, so "1234"
            /// yields одна тысяча двести тридцать четыре рубля. The input has to be digits only,
            /// with no sign or fraction, and at most four groups fit the table.
            /// </summary>
            public static string summaprop(string summa)
            {
                string[,] aMas0;
                // Row 0 holds the tens words for 10 to 90, indexed by tens digit minus one. Row 1
                // holds the hundreds words for 100 to 900, indexed by hundreds digit minus one.
                string[,] aMas1 ={ { "десять",        "двадцать",  "тридцать",   "сорок",    "пятьдесят", "шестьдесят",  "семьдесят",  "восемьдесят", "девяносто" }, //0
		                           { "сто",           "двести",    "триста",     "четыреста","пятьсот",   "шестьсот",    "семьсот",    "восемьсот",   "девятьсот" } } ; //1
                // Row i is the group (0 rubles, 1 thousands, 2 millions, 3 billions), and column n
                // is the value 0 to 20 already joined with the correctly inflected group noun.
                // Column 0 is the bare plural noun, used when the last two digits are zero or when
                // a value from 21 to 99 ends in zero.
                string[,] aMas = new string[4,21]{
                {"рублей",          "один рубль",       "два рубля",        "три рубля",            "четыре рубля",         "пять рублей",          "шесть рублей",         "семь рублей",      "восемь рублей",        "девять рублей",        "десять рублей",        "одиннадцать рублей",       "двенадцать рублей",        "тринадцать рублей",        "четырнадцать рублей",      "пятнадцать рублей",        "шестнадцать рублей",       "семнадцать рублей",        "восемнадцать рублей",      "девятнадцать рублей",      "двадцать рублей"},
                {"тысяч",           "одна тысяча",      "две тысячи",       "три тысячи",           "четыре тысячи",        "пять тысяч",           "шесть тысяч",          "семь тысяч",       "восемь тысяч",         "девять тысяч",         "десять тысяч",         "одиннадцать тысяч",        "двенадцать тысяч",         "тринадцать тысяч",         "четырнадцать тысяч",       "пятнадцать тысяч",         "шестнадцать тысяч",        "семнадцать тысяч",         "восемнадцать тысяч",       "девятнадцать тысяч",       "двадцать тысяч"},
                {"миллионов",       "один миллион",     "два миллиона",     "три миллиона",         "четыре миллиона",      "пять миллионов",       "шесть миллионов",      "семь миллионов",   "восемь миллионов",     "девять миллионов",     "десять миллионов",     "одиннадцать миллионов",    "двенадцать миллионов",     "тринадцать миллионов",     "четырнадцать миллионов",   "пятнадцать миллионов",     "шестнадцать миллионов",    "семнадцать миллионов",     "восемнадцать миллионов",   "девятнадцать миллионов",   "двадцать миллионов"},
                {"миллиардов",      "один миллиард",    "два миллиарда",    "три миллиарда",        "четыре миллиарда",     "пять миллиардов",      "шесть миллиардов",     "семь миллиардов",  "восемь миллиардов",    "девять миллиардов",    "десять миллиардов",    "одиннадцать миллиардов",   "двенадцать миллиардов",    "тринадцать миллиардов",    "четырнадцать миллиардов",  "пятнадцать миллиардов",    "шестнадцать миллиардов",   "семнадцать миллиардов",    "восемнадцать миллиардов",  "девятнадцать миллиардов",  "двадцать миллиардов"}};

                aMas0 = aMas;
                string lcResult = "";
                string lcTarget = summa;
                byte i = 0;
                string lcTmp;
                

                // Each pass consumes one group of up to three digits from the right end of
                // lcTarget, with i counting groups; the loop ends when lcTarget is empty.
                while (lcTarget.Length > 0)
                {
                    if (lcTarget.Length > 1)
                    {
                        lcTmp = lcTarget.Substring(lcTarget.Length - 2, 2);
                        lcTarget = lcTarget.Substring(0, lcTarget.Length - 2);
                        if (Convert.ToInt32(lcTmp) < 21)
                        {
                            // A zero pair still emits the bare noun when it is the ruble group or
                            // when its group has a non-zero hundreds digit. So "100" gives сто
                            // рублей and "100000" gives сто тысяч рублей, while an all-zero
                            // thousands group, as in "1000000", emits nothing.
                            if (Convert.ToInt32(lcTmp) > 0 | i == 0 | (lcTarget.Length > 0 && lcTarget[lcTarget.Length - 1] != '0'))
                            {
                                lcResult = aMas0[i, Convert.ToInt32(lcTmp)] + lcResult;
                            }
                        }
                        else
                        {
                            // For 21 to 99 the tens word comes from aMas1 and the units entry from
                            // the group row, so 34 gives тридцать followed by четыре рубля.
                            lcResult = aMas1[0, Convert.ToInt32(cel((Convert.ToInt32(lcTmp) / 10).ToString())) - 1] + " " + aMas0[i, Convert.ToInt32(lcTmp.Substring(1))] + lcResult;
                        }
                    }
                    else
                    {
                        // A single leading digit left over, as the 1 in "1234", is looked up
                        // directly and gives одна тысяча.
                        lcTmp = lcTarget.Substring(lcTarget.Length - 1, 1);
                        lcTarget = lcTarget.Substring(0, lcTarget.Length - 1);
                        lcResult = aMas0[i, Convert.ToInt32(lcTmp)] + lcResult;
                    }
                    // The next digit to the left is the hundreds digit of the same group; a zero
                    // adds nothing.
                    if (lcTarget.Length > 0)
                    {
                        lcTmp = lcTarget.Substring(lcTarget.Length - 1, 1);
                        lcTarget = lcTarget.Substring(0, lcTarget.Length - 1);
                        if (Convert.ToInt32(lcTmp) > 0)
                        {
                            lcResult = aMas1[1, Convert.ToInt32(lcTmp) - 1] + " " + lcResult;
                        }
                    }
                    i++;

                    // A space separates this group from the next, higher group, which is prepended
                    // on the following pass.
                    if (lcTarget.Length > 0)
                    {
                        lcResult = " " + lcResult;
                    }
                }
                return lcResult;
            }

            /// <summary>
            /// Returns s2 when s1 is empty or consists only of nested pairs of double quotes;
            /// otherwise it returns s1 exactly as passed, still quoted. An empty s1 and a bare pair
            /// of quotes both give s2, while a quoted a is returned with its quotes.
            /// </summary>
            public static string nvl(string s1, string s2)
            {
                string res = s1;
                bool flag;
                // Peels matching outer quote pairs from a working copy only. res already holds the
                // original value, so the peeling decides the test but never changes what is
                // returned.
                if (s1.Length > 1)
                {
                    flag = false;
                    while ((s1.Length > 1) & (!flag))
                    {
                        if ((s1[0] == '\"') & (s1[s1.Length - 1] == '\"'))
                        {
                            s1 = s1.Substring(1, s1.Length - 2);
                        }
                        else
                        {
                            flag = true;
                        }
                    }
                }

                if (s1 == "")
                    res = s2;
                return res;
            }

            /// <summary>
            /// Plain conditional choice between two strings: s1 when usl is true, s2 otherwise.
            /// </summary>
            public static string esli1(bool usl, string s1, string s2)
            {
                string res;
                if ((usl))
                {
                    res = s1;
                }
                else
                {
                    res = s2;
                }
                return res;
            }

            /// <summary>
            /// Evaluates a conditional written as IIF(cond,a,b) or ЕСЛИ(cond;a;b), with delim as
            /// the argument separator, and recurses when the second or third argument is itself a
            /// ЕСЛИ. calcUsl decides the condition, and the chosen branch text is returned without
            /// further evaluation. Example: rekEsli("IIF(1&lt;2,A,B)", ',') returns A.
            /// </summary>
            public static string rekEsli(string str, char delim)
            {
                string result;
                // Every @ is removed and IIF is renamed to ЕСЛИ, so both spellings start with the
                // five characters ЕСЛИ(. Substring(5, length - 6) then strips that prefix and the
                // final closing bracket.
                string tmp = str.Replace("@", "").Replace("IIF", "ЕСЛИ");
                string tmp1 = tmp.Substring(5, tmp.Length - 6);
                string t1 = tmp1.Substring(0, tmp1.IndexOf(delim));
                // .T. and .F. in the condition become ИСТИНА and ЛОЖЬ, the literals calcUsl
                // understands.
                t1 = t1.Replace(".T.", "ИСТИНА");
                t1 = t1.Replace(".F.", "ЛОЖЬ");
                tmp1 = tmp1.Substring(tmp1.IndexOf(delim) + 1);
                string t2;
                // When the text before the next separator contains ЕСЛИ, the second argument is a
                // nested call. grabFunc extracts it with balanced brackets, it is evaluated
                // recursively, and the remaining text resumes one character after the call,
                // skipping its separator.
                if (tmp1.Substring(0, tmp1.IndexOf(delim)).IndexOf("ЕСЛИ") > -1)
                {
                    t2 = rekEsli(grabFunc(tmp1, "ЕСЛИ", '(', ')', ""), delim);
                    tmp1 = tmp1.Substring(grabFunc(tmp1, "ЕСЛИ", '(', ')', "").Length + 1);
                }
                else
                {
                    t2 = tmp1.Substring(0, tmp1.IndexOf(delim));
                    tmp1 = tmp1.Substring(tmp1.IndexOf(delim) + 1);
                }
                string t3;
                // Any ЕСЛИ left in the remainder is treated as the whole third argument and
                // evaluated recursively; otherwise the remainder is taken as literal text.
                if (tmp1.IndexOf("ЕСЛИ") > -1)
                {
                    t3 = rekEsli(tmp1, delim);
                    tmp1 = "";
                }
                else
                {
                    t3 = tmp1;
                    tmp1 = "";
                }
                // The condition is evaluated only after both branches have been cut out, so nested
                // branches are computed even when they are not the one chosen.
                bool f = calcUsl(t1);
                result = esli1(f, t2, t3);
                return result;
            }
            /// <summary>
            /// Decides a simple condition string. &lt;&gt; is handled first, by rewriting it to =
            /// and negating; then &lt; and &gt; compare integers, = compares trimmed text, and a
            /// bare ИСТИНА or ЛОЖЬ is read as a literal. Anything else is false. &lt;&gt; has to be
            /// tested first because it contains both &lt; and &gt;. Example: calcUsl("a&lt;&gt;b")
            /// evaluates "a=b" as false and returns true.
            /// </summary>
            public static bool calcUsl(string usl)
            {
                bool res = false;

                if (usl.IndexOf("<>") > -1)
                {
                    res = !(calcUsl(usl.Replace("<>", "=")));
                }
                else if (usl.IndexOf("<") > -1)
                {
                    // Convert.ToInt32 accepts surrounding spaces but not fractions or words, so
                    // "1.5<2" or "a<b" throws FormatException.
                    res = Convert.ToInt32(usl.Split('<')[0]) < Convert.ToInt32(usl.Split('<')[1]);
                }
                else if (usl.IndexOf(">") > -1)
                {
                    res = Convert.ToInt32(usl.Split('>')[0]) > Convert.ToInt32(usl.Split('>')[1]);
                }
                else if (usl.IndexOf("=") > -1)
                {
                    // Equality is textual after trimming, so "01=1" is false.
                    res = usl.Split('=')[0].Trim() == usl.Split('=')[1].Trim();
                }
                else 
                {
                    
                // Unmatched text, including a lower-case истина or an empty string, leaves res at
                // false.
                switch(usl)
                {
                    case "ИСТИНА":
                        res=true;
                        break;
                    case "ЛОЖЬ":
                        res=false;
                        break;
                }    
                }
                return res;
            }
            /// <summary>
            /// Chooses s1 or s2 from a condition string. Literal ИСТИНА and ЛОЖЬ are checked first;
            /// then = compares the trimmed sides for equality and &lt;&gt; for difference, and only
            /// when &lt;&gt; is absent do &gt; and &lt; compare the sides as doubles. Later checks
            /// overwrite earlier results. A condition that matches none of them returns an empty
            /// string, not s2.
            /// </summary>
            public static string esli(string usl, string s1, string s2)
            {
                string result = "";

                if (usl.Trim() == "ИСТИНА")
                {
                    result = s1;
                };

                if (usl.Trim() == "ЛОЖЬ")
                {
                    result = s2;
                }
                if (usl.IndexOf("=") > -1)
                {
                    string l = a_get_param(usl, 1, "=");
                    // a_get_param only returns items that have a separator after them, so one
                    // extra = is appended to make the right-hand side retrievable as item 2. Every
                    // right-hand side below uses the same pattern.
                    string r = a_get_param(usl + "=", 2, "=");
                    if (l.Trim() == r.Trim())
                    {
                        result = s1;
                    }
                    else
                    {
                        result = s2;
                    }
                }
                if (usl.IndexOf("<>") > -1)
                {
                    string l = a_get_param(usl, 1, "<>");
                    string r = a_get_param(usl + "<>", 2, "<>");
                    if (l.Trim() != r.Trim())
                    {
                        result = s1;
                    }
                    else
                    {
                       result = s2;
                    }
                }
                else
                {
                    if (usl.IndexOf(">") > -1)
                    {
                        string l = a_get_param(usl, 1, ">");
                        string r = a_get_param(usl + ">", 2, ">");
                        if (Convert.ToDouble(l.Trim()) > Convert.ToDouble(r.Trim()))
                        {
                            result = s1;
                        }
                        else
                        {
                            result = s2;
                        }
                    }
                    if (usl.IndexOf("<") > -1)
                    {
                        string l = a_get_param(usl, 1, "<");
                        string r = a_get_param(usl + "<", 2, "<");
                        if (Convert.ToDouble(l.Trim()) < Convert.ToDouble(r.Trim()))
                        {
                            result = s1;
                        }
                        else
                        {
                            result = s2;
                        }
                    }
                }
                return result;
            }

            /// <summary>
            /// Returns the first ;-separated part of arg when the second part is exactly 0 inside
            /// double quotes, and arg unchanged otherwise. For 5;"0" it returns 5. An empty arg is
            /// returned as is.
            /// </summary>
            private static string txt(string arg)
            {
                string result = arg;
                string s1 = "";
                string s2 = "";

                if (arg != "")
                {
                    s1 = a_get_param(arg + ";", 1, ";");
                    s2 = a_get_param(arg + ";", 2, ";");
                }
                if (s2 == "\"0\"")
                {
                    result = s1;
                }
                return result;
            }

            /// <summary>
            /// Implements СЖПРОБЕЛЫ by trimming the ends only; runs of spaces inside the text are
            /// kept.
            /// </summary>
            private static string szProb(string str)
            {
                string result;
                result = str.Trim();
                return result;
            }

            /// <summary>
            /// Parses the text with Convert.ToDateTime, which follows the current culture, and
            /// returns the year number as text, such as 2024. Unparseable text throws
            /// FormatException.
            /// </summary>
            public static string god(string date)
            {
                string result;
                string returnString = date;
                returnString = Convert.ToDateTime(returnString).Year.ToString();
                result = returnString;
                return result;
            }

            /// <summary>
            /// Negates a truth literal: ИСТИНА gives ЛОЖЬ and ЛОЖЬ gives ИСТИНА. Any other text,
            /// such as a comparison not yet evaluated, gives an empty string.
            /// </summary>
            private static string ne(string str)
            {
                string result = "";
                if (str.Trim() == "ИСТИНА")
                {
                    result = "ЛОЖЬ";
                }
                if (str.Trim() == "ЛОЖЬ")
                {
                    result = "ИСТИНА";
                }
                return result;
            }

            /// <summary>
            /// Logical OR over truth literals: only two ЛОЖЬ values give ЛОЖЬ, and any other text,
            /// even an empty one, counts as true.
            /// </summary>
            private static string ili(string s1, string s2)
            {
                string result = "";
                if (s1.Trim() == "ЛОЖЬ" & s2.Trim() == "ЛОЖЬ")
                {
                    result = "ЛОЖЬ";
                }
                else
                {
                    result = "ИСТИНА";
                }
                return result;
            }

            /// <summary>
            /// Logical AND over truth literals: either side equal to ЛОЖЬ gives ЛОЖЬ, and
            /// everything else, including unknown text, gives ИСТИНА.
            /// </summary>
            private static string i(string s1, string s2)
            {
                string result = "";
                if (s1.Trim() == "ЛОЖЬ" | s2.Trim() == "ЛОЖЬ")
                {
                    result = "ЛОЖЬ";
                }
                else
                {
                    result = "ИСТИНА";
                }
                return result;
            }

            private static string max(ArrayList all)
            {
                string result = "";
                // The running maximum starts at -100000 rather than at the first element, so an
                // empty list, or one whose values are all below -100000, yields -100000.
                double s = -100000;
                for (int i = 0; i < all.Count; i++)
                {
                    if (Convert.ToDouble((string)all[i]) > s)
                    {
                        s = Convert.ToDouble((string)all[i]);
                    }
                }
                result = s.ToString();
                return result;
            }
            /// <summary>
            /// Reads a date written with points and returns the month number without a leading
            /// zero, so 05.03.2024 gives 3. a_get_param needs at least two points here; with fewer,
            /// it yields an empty item and Convert.ToInt32 throws FormatException.
            /// </summary>
            private static string mes(string date)
            {
                string returnString = "";
                returnString = Convert.ToInt32(a_get_param(date, 2, ".")).ToString();
                return returnString;
            }

            /// <summary>
            /// Returns the day part before the first point without a leading zero, so 05.03.2024
            /// gives 5. Text without any point throws FormatException, as in mes.
            /// </summary>
            private static string den(string date)
            {
                string returnString = "";
                returnString = Convert.ToInt32(a_get_param(date, 1, ".")).ToString();
                return returnString;
            }

            /// <summary>
            /// Truncates numeric text at the first point without rounding, so 12.7 gives 12 and
            /// -3.9 gives -3. Text without a point, or with a comma as separator, is returned
            /// whole.
            /// </summary>
            private static string cel(string number)
            {
                string returnString = "";
                int pos;
                pos = number.IndexOf(".");
                if (pos > -1)
                {
                    returnString = number.Substring(0, pos);
                }
                else
                {
                    returnString = number;
                }
                return returnString;
            }

            /// <summary>
            /// Evaluates a formula string in three stages. First it repeatedly finds a function
            /// from arrExclFunc, cuts the call out with grabFunc, splits its arguments with
            /// a_get_param, and replaces the call text with the helper's result until no known name
            /// followed by a bracket remains. Then it joins &amp;-separated pieces. Finally it
            /// tries arithmetic on + or -, and comparisons with =, &lt;&gt;, &gt; or &lt;, which
            /// turn the text into ИСТИНА or ЛОЖЬ.
            /// </summary>
            public static string doExclFunc(string exFunc)
            {
                string returnString = exFunc;
                string t1 = "";
                string t2 = "";
                string t3 = "";

                // exclFunc returns the lowest array position present, not the leftmost call in the
                // text, so an ЕСЛИ is handled before a МАКС wherever each stands. The loop runs
                // until no known name followed by ( is left, which depends on every replacement
                // removing its call text.
                for (int e = exclFunc(returnString); e > 0; e = exclFunc(returnString))
                {
                    // allFuncString is the first occurrence of that name with its balanced
                    // brackets. The later Replace swaps every identical copy of it in one step.
                    string allFuncString = grabFunc(returnString, arrExclFunc[e - 1], '(', ')', "");
                    // grabFunc with an empty name returns only the bracket group, from the first (
                    // through its matching ), and the next step strips those two brackets.
                    string parameters = grabFunc(allFuncString, "", '(', ')', "");
                    if (parameters.Length > 1)
                    {
                        parameters = parameters.Substring(1, parameters.Length - 2);
                    }

                    switch(e)
                    {
                        
                    // Arguments reach the helpers as raw text, so a call nested inside an ЕСЛИ
                    // argument is still unevaluated when esli reads it.
                    case 1: //"ЕСЛИ"
                        t1 = a_get_param(parameters, 1, ";");
                        t2 = a_get_param(parameters, 2, ";");
                        // The last argument has no separator after it, so one is appended before
                        // asking a_get_param for item 3; items 1 and 2 already have one after
                        // them.
                        t3 = a_get_param(parameters + ";", 3, ";");
                        returnString = returnString.Replace(allFuncString, esli(t1, t2, t3));
                        
                        break;
                    case 2: //"СЖПРОБЕЛЫ"
                        returnString = returnString.Replace(allFuncString, szProb(parameters));
                        break;
                    // Only the first argument, t1, is handed to txt.
                    case 3: //"ТЕКСТ"
                        t1 = a_get_param(parameters + ";", 1, ";");
                        t2 = a_get_param(parameters + ";", 2, ";");
                        returnString = returnString.Replace(allFuncString, txt(t1));
                        break;
                    case 4: //"ГОД"
                        returnString = returnString.Replace(allFuncString, god(parameters));
                        break;
                    case 5: //"НЕ"

                        returnString = returnString.Replace(allFuncString, ne(parameters));
                        break;
                    case 6: //"ИЛИ"
                        t1 = a_get_param(parameters, 1, ";");
                        t2 = a_get_param(parameters + ";", 2, ";");
                        returnString = returnString.Replace(allFuncString, ili(t1, t2));
                        break;
                    case 7: //"И"
                        t1 = a_get_param(parameters, 1, ";");
                        t2 = a_get_param(parameters + ";", 2, ";");
                        returnString = returnString.Replace(allFuncString, i(t1, t2));
                        break;
                    // Collects every ;-separated argument, one more than the number of separators,
                    // into a list for max. The appended ; makes the last argument retrievable.
                    case 8: //"МАКС"
                        ArrayList arr = new ArrayList();
                        for (int y = 1; y <= occurs(parameters, ";") + 1; y++)
                        {
                            t1 = a_get_param(parameters + ";", y, ";");
                            arr.Add(t1);
                        }
                        returnString = returnString.Replace(allFuncString, max(arr));
                        break;
                    case 9: //"МЕСЯЦ"
                        returnString = returnString.Replace(allFuncString, mes(parameters));
                        break;
                    case 10: //"ДЕНЬ"
                        returnString = returnString.Replace(allFuncString, den(parameters));
                        break;
                    case 11://"ЦЕЛОЕ"
                        returnString = returnString.Replace(allFuncString, cel(parameters));
                        break;
                }
                }

                string tmp3;
                // tmp keeps the whole string for counting & signs, while tmp3 is consumed piece by
                // piece. After joining, tmp3 holds only the text after the last &, and all checks
                // below look at tmp3.
                string tmp = tmp3 = returnString;
                if (tmp3.IndexOf("&") > -1)
                {
                    string tmp1;
                    tmp1 = "";

                    // Runs once per & plus one more time, but only iterations that still find an &
                    // add a piece; the last piece is added after the loop.
                    for (int r = 0; r < occurs(tmp, "&") + 1; r++)
                    {
                        int pos = tmp3.IndexOf("&");
                        if (pos > -1)
                        {
                            string tmp2 = tmp3.Substring(0, pos).Trim();
                            if (tmp2.Length > 1)
                            {
                                // One pair of outer quotes is removed from each piece before
                                // joining, so "ab" & "cd" becomes abcd.
                                if ((tmp2[0] == '\"') & (tmp2[tmp2.Length - 1] == '\"'))
                                {
                                    tmp2 = tmp2.Substring(1, tmp2.Length - 2);
                                }
                            }
                            tmp1 = tmp1 + tmp2;
                            tmp3 = tmp3.Substring(pos + 1, tmp3.Length - pos - 1).Trim();
                        }
                    }
                    if (tmp3.Length > 1)
                    {
                        if ((tmp3[0] == '\"') & (tmp3[tmp3.Length - 1] == '\"'))
                        {
                            tmp3 = tmp3.Substring(1, tmp3.Length - 2);
                        }
                    }
                    returnString = tmp1 + tmp3;
                }
                // Arithmetic is tried only when no & joining happened, that is, while tmp3 still
                // equals returnString. arifmetic returns the space-free input unchanged when any
                // character falls outside digits, brackets, comma and the four operators, so
                // comparing with the space-free text shows whether it computed something. Once a +
                // result is taken, returnString no longer equals tmp3, and the - check below is
                // skipped.
                if (tmp3 == returnString & tmp3.IndexOf("+") > -1 && arifmetic(tmp3) != tmp3.Replace(" ", ""))
                {
                    returnString = arifmetic(tmp3);
                }
                if (tmp3 == returnString & tmp3.IndexOf("-") > -1 && arifmetic(tmp3) != tmp3.Replace(" ", ""))
                {
                    returnString = arifmetic(tmp3);
                }
                // An = comparison. Brackets enclosing the whole text are removed once, the left
                // side loses leading quotes, and the two sides are compared as exact strings, so
                // the right side keeps any quotes and spaces it has.
                if (tmp3.IndexOf("=") > -1)
                {
                    string par1;
                    par1 = tmp3;
                    if ((par1[0] == '(') & (par1[par1.Length - 1] == ')'))
                    {
                        par1 = par1.Substring(1, par1.Length - 2);
                    }
                    string l = a_get_param(par1, 1, "=");
                    string r = a_get_param(par1 + "=", 2, "=");
                    bool dopflag = false;
                    // While the left side starts with a quote, its first and last characters are
                    // removed, so "abc" in quotes becomes abc. The last character is dropped
                    // whether or not it is a quote.
                    while ((l.Length > 1) & (!dopflag))
                    {
                        if (l[0] == '\"')
                            l = l.Substring(1, l.Length - 2);
                        else
                            dopflag = true;
                    }
                    if (l == r)
                    {
                        returnString = "ИСТИНА";
                    }
                    else
                    {
                        returnString = "ЛОЖЬ";
                    }
                }
                // The <> branch and the > and < branches are exclusive, because <> contains both
                // single signs. > and < compare the sides as doubles after the same bracket and
                // quote stripping, and throw FormatException on non-numeric sides.
                if (tmp3.IndexOf("<>") > -1)
                {
                    string par1;
                    par1 = tmp3;
                    if ((par1[0] == '(') & (par1[par1.Length - 1] == ')'))
                    {
                        par1 = par1.Substring(1, par1.Length - 2);
                    }
                    string l = a_get_param(par1, 1, "<>");
                    string r = a_get_param(par1 + "<>", 2, "<>");
                    bool dopflag = false;
                    while ((l.Length > 1) & (!dopflag))
                    {
                        if (l[0] == '\"')
                            l = l.Substring(1, l.Length - 2);
                        else
                            dopflag = true;
                    }
                    if (l != r)
                        returnString = "ИСТИНА";
                    else
                        returnString = "ЛОЖЬ";
                }
                else
                {
                    if (tmp3.IndexOf(">") > -1)
                    {
                        string par1;
                        par1 = tmp3;
                        if ((par1[0] == '(') & (par1[par1.Length - 1] == ')'))
                        {
                            par1 = par1.Substring(1, par1.Length - 2);
                        }
                        string l = a_get_param(par1, 1, ">");
                        string r = a_get_param(par1 + ">", 2, ">");
                        bool dopflag = false;
                        while ((l.Length > 1) & (!dopflag))
                        {
                            if (l[0] == '\"')
                            {
                                l = l.Substring(1, l.Length - 2);
                            }
                            else
                            {
                                dopflag = true;
                            }
                        }

                        if (Convert.ToDouble(l.Trim()) > Convert.ToDouble(r.Trim()))
                            returnString = "ИСТИНА";
                        else
                            returnString = "ЛОЖЬ";
                    }
                    if (tmp3.IndexOf("<") > -1)
                    {
                        string par1;
                        par1 = tmp3;
                        if ((par1[0] == '(') & (par1[par1.Length - 1] == ')'))
                        {
                            par1 = par1.Substring(1, par1.Length - 2);
                        }
                        string l = a_get_param(par1, 1, "<");
                        string r = a_get_param(par1 + "<", 2, "<");
                        bool dopflag = false;
                        while ((l.Length > 1) & (!dopflag))
                        {
                            if (l[0] == '\"')
                            {
                                l = l.Substring(1, l.Length - 2);
                            }
                            else
                            {
                                dopflag = true;
                            }
                        }

                        if (Convert.ToDouble(l.Trim()) < Convert.ToDouble(r.Trim()))
                            returnString = "ИСТИНА";
                        else
                            returnString = "ЛОЖЬ";
                    }
                }
                return returnString;
            }

            /// <summary>
            /// Returns the 1-based position in arrExclFunc of the first listed name that occurs
            /// followed by (, or -1 when none does; the result == -1 guard keeps the lowest match.
            /// For МАКС(1;ЕСЛИ(a;b;c)) it returns 1, because ЕСЛИ comes first in the array. The
            /// loop bound 11 equals the array length and has to change with it.
            /// </summary>
            public static int exclFunc(string str)
            {
                int result = -1;

                for (int i = 0; i < 11; i++)
                {
                    if (str.IndexOf(arrExclFunc[i] + "(") > -1 & result == -1)
                    {
                        result = i + 1;
                    }
                }
                return result;
            }

            /// <summary>
            /// Counts occurrences of substr, advancing one character after each match rather than
            /// past the whole match, so overlaps count: occurs("aaa", "aa") is 2.
            /// </summary>
            public static int occurs(string str, string substr)
            {
                int result = 0;
                string tmp = str;

                while (tmp.IndexOf(substr) > -1)
                {
                    result = result + 1;
                    tmp = tmp.Substring(tmp.IndexOf(substr) + 1);
                }
                return result;
            }

            /// <summary>
            /// Returns a Russian month name for month 1 to 12: nominative (март) when padezh is
            /// false and genitive (марта) when it is true. Index 0 gives the placeholder пусто, and
            /// values outside 0 to 12 throw IndexOutOfRangeException.
            /// </summary>
            public static string mprop(int month, bool padezh)
            {
                string[][] monthNames = new string[2][];
                monthNames[0] = new string[13]{    "пусто",
                                            "январь",
                                            "февраль",
                                            "март",
                                            "апрель",
                                            "май",
                                            "июнь",
                                            "июль",
                                            "август",
                                            "сентябрь",
                                            "октябрь",
                                            "ноябрь",
                                            "декабрь"};


                monthNames[1] = new string[13]{    "пусто",
                                            "января",
                                            "февраля",
                                            "марта",
                                            "апреля",
                                            "мая",
                                            "июня",
                                            "июля",
                                            "августа",
                                            "сентября",
                                            "октября",
                                            "ноября",
                                            "декабря"};

                // Convert.ToInt32 turns the bool into 0 or 1, which selects the nominative or
                // genitive array.
                return monthNames[Convert.ToInt32(padezh)][month];
            }

            /// <summary>
            /// True when the text is empty after removing every double quote and trimming, so an
            /// empty string, a bare pair of quotes and a quoted space all count as empty.
            /// </summary>
            public static bool epusto(string param)
            {
                bool result = param.Replace("\"", "").Trim() == "";
                return result;
            }

            /// <summary>
            /// Formats a date given as date;code. Code 0 yields the current culture's long date
            /// with its last three characters cut, and code 4 yields the short date. Other codes,
            /// an empty date, a bare pair of quotes, or text without a ; give an empty string. The
            /// date is parsed with Convert.ToDateTime in the current culture.
            /// </summary>
            public static string dateprop(string param)
            {
                string s1 = a_get_param(param, 1, ";");
                string s2 = a_get_param(param + ";", 2, ";");
                string result = "";
                if ((s1 != "") & (s1 != "\"\""))
                {
                    DateTime date = Convert.ToDateTime(s1);
                    if (s2.Trim() == "0")
                    {
                        // Cuts the last three characters of the long date text; which characters
                        // those are depends on the current culture's long date pattern.
                        result = date.ToLongDateString();
                        result = result.Substring(0, result.Length - 3);
                    }
                    if (s2.Trim() == "4")
                    {
                        result = date.ToShortDateString();
                    }
                }
                return result;
            }

            /// <summary>
            /// Joins the parts as day/month/year and parses them with Convert.ToDateTime, so the
            /// current culture has to accept that order with slashes. Returns that culture's short
            /// date text.
            /// </summary>
            public static string dateFromInt(string god, string month, string day)
            {
                return (Convert.ToDateTime(day + "/" + month + "/" + god).ToShortDateString());
            }

            /// <summary>
            /// Replaces the first ЕПУСТО(...) call with ИСТИНА or ЛОЖЬ, according to epusto on its
            /// argument text. Identical copies of the same call are replaced too, but a different
            /// second call waits for another invocation.
            /// </summary>
            public static string replace_ep(string s)
            {
                string res = s;
                string s1;
                string s2;
                string s3;
                int p = res.IndexOf("ЕПУСТО(");
                if (p > -1)
                {
                    s1 = grabFunc(res, "ЕПУСТО", '(', ')', "");
                    s2 = grabFunc(s1, "", '(', ')', "");
                    // grabFunc with an empty name returns the bracket group itself, and cutting
                    // its two brackets leaves the raw argument.
                    s2 = s2.Substring(1, s2.Length - 2);
                    if (epusto(s2))
                    {
                        s3 = "ИСТИНА";

                    }
                    else
                    {
                        s3 = "ЛОЖЬ";
                    }
                    res = res.Replace(s1, s3);
                }
                return res;
            }

            /// <summary>
            /// Replaces the first ДАТАПРОП(...) call with the dateprop result wrapped in double
            /// quotes, so later stages treat it as quoted text. For example, ДАТАПРОП(01.02.2024;4)
            /// becomes the short date in quotes.
            /// </summary>
            public static string replace_dp(string s)
            {
                string res = s;
                string s1;
                string s2;
                int p = res.IndexOf("ДАТАПРОП(");
                if (p > -1)
                {
                    int o = 1;
                    // 9 is the length of ДАТАПРОП(. i starts on the first argument character and
                    // is incremented before each test, so the scan stops with i on the ) that
                    // brings depth o to zero, or on the last character if there is none.
                    int i = p + 9;
                    while ((o>0)&(i<res.Length-1))
                    {
                        i++;
                        if (res[i] == '(') o++;
                        if (res[i] == ')') o--;
                    }
                    // Takes the text between the brackets as the argument, then the whole call,
                    // from the name through ), as the text to replace.
                    s1 = res.Substring(p + 9, i - p - 9);
                    s2 = dateprop(s1);
                    s1 = res.Substring(p, i - p + 1);
                    res = res.Replace(s1, "\"" + s2 + "\"");
                }
                return res;
            }

            /// <summary>
            /// Same scheme as replace_dp for СУММАПРОП(, whose name and bracket are 10 characters.
            /// The argument goes straight to summaprop, so it has to be plain digits:
            /// СУММАПРОП(1234) becomes одна тысяча двести тридцать четыре рубля in quotes.
            /// </summary>
            public static string replace_sp(string s)
            {
                string res = s;
                string s1;
                string s2;
                int p = res.IndexOf("СУММАПРОП(");
                if (p > -1)
                {
                    int o = 1;
                    int i = p + 10;
                    while ((o > 0) & (i < res.Length - 1))
                    {
                        i++;
                        if (res[i] == '(') o++;
                        if (res[i] == ')') o--;
                    }
                    s1 = res.Substring(p + 10, i - p - 10);
                    s2 = summaprop(s1);
                    s1 = res.Substring(p, i - p + 1);
                    res = res.Replace(s1, "\"" + s2 + "\"");
                }
                return res;
            }

            /// <summary>
            /// Replaces the first МЕСЯЦПРОП2(month;flag) call with a quoted month name from mprop,
            /// genitive when flag is ИСТИНА. A month of "3" with flag ИСТИНА becomes марта in
            /// quotes.
            /// </summary>
            public static string replace_mp(string s)
            {
                string res = s;
                string s1;
                string s2;
                string s3;
                string s4;
                // The name is searched in an upper-cased copy, so any letter case matches, and the
                // position found is then applied to the original text. 11 is the length of the
                // name plus its bracket.
                int p = res.ToUpper().IndexOf("МЕСЯЦПРОП2(");
                if (p > -1)
                {
                    int o = 1;
                    int i = p + 11;
                    while ((o > 0) & (i < res.Length - 1))
                    {
                        i++;
                        if (res[i] == '(') o++;
                        if (res[i] == ')') o--;
                    }
                    s1 = res.Substring(p + 11, i - p - 11);
                    // Quotes around the month are peeled while the text starts with one, and a
                    // bare pair of quotes is taken as month 0, which mprop maps to пусто.
                    s3 = a_get_param(s1+";", 1, ";");
                    if (s3 != "\"\"")
                    {
                        while (s3[0] == '\"') 
                        { 
                            s3 = s3.Substring(1, s3.Length - 2);
                        }
                    }
                    else
                    {
                        s3 = "0";
                    }
                    s4 = a_get_param(s1 + ";", 2, ";").Trim();
                    
                    // Any flag other than exactly ИСТИНА after trimming selects the nominative
                    // form. A month that is not an integer throws FormatException.
                    s2 = mprop(Convert.ToInt32(s3), s4=="ИСТИНА");
                    s1 = res.Substring(p, i - p + 1);
                    res = res.Replace(s1, "\"" + s2 + "\"");
                }
                return res;
            }

            /// <summary>
            /// Replaces the first ИНН(number;kpp) call with the text INN builds from its two
            /// arguments. Unlike the other replace_ helpers, it inserts the result without
            /// surrounding quotes.
            /// </summary>
            public static string replace_inn(string s)
            {
                string res = s;
                string s1;
                string s2;
                string s3;
                int p = res.IndexOf("ИНН(");
                if (p > -1)
                {
                    s1 = grabFunc(res, "ИНН", '(', ')', "");
                    // Drops the four characters ИНН( and the closing bracket, leaving the argument
                    // list.
                    s1 = s1.Substring(4, s1.Length - 5);
                    // Item 1 needs a ; after the number, so a call without one passes an empty
                    // number to INN.
                    s2 = a_get_param(s1, 1, ";");
                    s3 = a_get_param(s1 + ";", 2, ";");
                    res = res.Replace(grabFunc(res, "ИНН", '(', ')', ""), INN(s2, s3));
                }
                return res;
            }

            /// <summary>
            /// Returns item nNumber (1-based) of cList split by cSeparator; a separator inside
            /// single quotes, double quotes or a balanced bracket group does not split. An item is
            /// returned only if a separator follows it, so callers append one to reach the last
            /// item. An empty list, an nNumber below 1, or a request for more items than there are
            /// separators gives an empty string. Example: for ЕСЛИ(a;b);c; with ; item 1 is
            /// ЕСЛИ(a;b) and item 2 is c.
            /// </summary>
            public static string a_get_param(string cList, int nNumber, string cSeparator)
            {
                StringBuilder result = new StringBuilder("");
                if (cList.Length > 0 & nNumber > 0 & nNumber <= occurs(cList, cSeparator))
                {
                    string s = cList;
                    int f1, f2, f3;
                    				
                    // Each pass reads one item from the front of s and leaves s just after its
                    // separator. Resetting result discards earlier items, so after nNumber passes
                    // it holds the wanted one.
                    for (int i = 0; i < nNumber; i++)
					{
                        int tmp1=s.IndexOf(cSeparator);
                        if(tmp1!=-1)
                        {
                            result = new StringBuilder("");
                            // tmp1 marks a candidate separator and tt is the text before it. If tt
                            // holds no quote or bracket, it is appended and s skips past the
                            // separator, which also ends the loop. Otherwise a closed quoted or
                            // bracketed part is appended and cut from s before the next candidate
                            // is tried; while that part is still open, tmp1 moves on to the
                            // following separator, so tt grows.
                            do
                            {
                                string tt = s.Substring(0, tmp1);
                                f1 = tt.IndexOf("'");
                                f2 = tt.IndexOf("\"");
                                f3 = tt.IndexOf("(");
                                if (f1 == -1 & f2==-1 & f3==-1)
                                {
                                    result.Append(tt);
                                    s = s.Substring(tmp1 + cSeparator.Length);
                                }
                                if (f1 > -1 & f2 == -1 & f3 == -1)
                                {
                                    // An even count of single quotes in tt means every quote is
                                    // closed; a count divided by 2 equals its rounded value only
                                    // when the count is even. For 'a;b';c; the first tt, 'a, has
                                    // one quote, so it grows to 'a;b', which has two and becomes
                                    // the item.
                                    if ((double)occurs(tt, "'") / 2 == Math.Round((double)occurs(tt, "'") / 2))
                                    {
                                        result.Append(s.Substring(0, tt.LastIndexOf("'") + 1));
                                        s = s.Substring(tt.LastIndexOf("'") + 1);
                                        tmp1 = s.IndexOf(cSeparator);
                                    }
                                    else
                                    {
                                        // Moves the candidate to the next separator after the
                                        // current one. The item is still open, so the text already
                                        // seen stays inside tt.
                                        tmp1 = tmp1 + s.Substring(tmp1 + 1).IndexOf(cSeparator) + 1;
                                    }
                                }
                                if (f1 == -1 & f2 > -1 & f3 == -1)
                                {
                                    // When the text before the separator ends with a double quote,
                                    // the quoted part is taken as closed at once. Otherwise the
                                    // count of double quotes decides, as it does for single
                                    // quotes.
                                    if (tt[tt.Length - 1] != '"')
                                    {
                                        if ((double)occurs(tt, "\"") / 2 == Math.Round((double)occurs(tt, "\"") / 2))
                                        {
                                            result.Append(s.Substring(0, tt.LastIndexOf("\"") + 1));
                                            s = s.Substring(tt.LastIndexOf("\"") + 1);
                                            tmp1 = s.IndexOf(cSeparator);
                                        }
                                        else
                                        {
                                            tmp1 = tmp1 + s.Substring(tmp1 + 1).IndexOf(cSeparator) + 1;
                                        }
                                    }
                                    else
                                    {
                                        result.Append(s.Substring(0, tt.LastIndexOf("\"") + 1));
                                        s = s.Substring(tt.LastIndexOf("\"") + 1);
                                        tmp1 = s.IndexOf(cSeparator);
                                    }
                                }
                                // For a bracket, grabFunc on tt returns the group from the first (
                                // through its match, or an empty string while that match lies
                                // beyond the separator. A complete group is appended together with
                                // the text before it, f3 + dop.Length characters in all.
                                if (f1 == -1 & f2 == -1 & f3 > -1)
                                {
                                    string dop = grabFunc(tt, "", '(', ')', "");
                                    if (dop != "")
                                    {
                                        result.Append(s.Substring(0, f3 + dop.Length));
                                        s = s.Substring(f3 + dop.Length);
                                        tmp1 = s.IndexOf(cSeparator);
                                    }
                                    else
                                    {
                                        tmp1 = tmp1 + s.Substring(tmp1 + 1).IndexOf(cSeparator) + 1;
                                    }
                                }
                                // With both a double quote and a bracket present, whichever comes
                                // first governs. A leading bracket is handled as above; a leading
                                // quote needs both an even quote count and equal numbers of ( and
                                // ) before tt is accepted whole.
                                if (f1 == -1 & f2 > -1 & f3 > -1)
                                {
                                    if (f3 < f2)
                                    {
                                        string dop = grabFunc(tt, "", '(', ')', "");
                                        if (dop != "")
                                        {
                                            result.Append(s.Substring(0, f3 + dop.Length));
                                            s = s.Substring(f3 + dop.Length);
                                            tmp1 = s.IndexOf(cSeparator);
                                        }
                                        else
                                        {
                                            tmp1 = tmp1 + s.Substring(tmp1 + 1).IndexOf(cSeparator) + 1;
                                        }
                                    }
                                    else
                                    {
                                        if ((double)occurs(tt, "\"") / 2 == Math.Round((double)occurs(tt, "\"") / 2) &
                                            occurs(tt, "(") == occurs(tt, ")"))
                                        {
                                            result.Append(tt);
                                            s = s.Substring(tt.Length);
                                            tmp1 = s.IndexOf(cSeparator);
                                        }
                                        else
                                        {
                                            tmp1 = tmp1 + s.Substring(tmp1 + 1).IndexOf(cSeparator) + 1;
                                        }
                                    }
                                }
                                // Same rule as the previous case, with single quotes in place of
                                // double quotes.
                                if (f1 > -1 & f2 == -1 & f3 > -1)
                                {
                                    if (f3 < f1)
                                    {
                                        string dop = grabFunc(tt, "", '(', ')', "");
                                        if (dop != "")
                                        {
                                            result.Append(s.Substring(0, f3 + dop.Length));
                                            s = s.Substring(f3 + dop.Length);
                                            tmp1 = s.IndexOf(cSeparator);
                                        }
                                        else
                                        {
                                            tmp1 = tmp1 + s.Substring(tmp1 + 1).IndexOf(cSeparator) + 1;
                                        }
                                    }
                                    else
                                    {
                                        if ((double)occurs(tt, "'") / 2 == Math.Round((double)occurs(tt, "'") / 2) &
                                            occurs(tt, "(") == occurs(tt, ")"))
                                        {
                                            result.Append(tt);
                                            s = s.Substring(tt.Length);
                                            tmp1 = s.IndexOf(cSeparator);
                                        }
                                        else
                                        {
                                            tmp1 = tmp1 + s.Substring(tmp1 + 1).IndexOf(cSeparator) + 1;
                                        }
                                    }
                                }
                                // With both kinds of quotes and no bracket, tt is accepted whole
                                // only when both quote counts are even.
                                if (f1 > -1 & f2 > -1 & f3 == -1)
                                {
                                    if ((double)occurs(tt, "\"") / 2 == Math.Round((double)occurs(tt, "\"") / 2) &
                                        (double)occurs(tt, "'") / 2 == Math.Round((double)occurs(tt, "'") / 2))
                                    {
                                        result.Append(tt);
                                        s = s.Substring(tt.Length);
                                        tmp1 = s.IndexOf(cSeparator);
                                    }
                                    else
                                    {
                                        tmp1 = tmp1 + s.Substring(tmp1 + 1).IndexOf(cSeparator) + 1;
                                    }
                                }
                                // With all three present, a bracket that comes before both quotes
                                // is handled as a group. Otherwise tt is accepted only when both
                                // quote counts are even and the brackets balance.
                                if (f1 > -1 & f2 > -1 & f3 > -1)
                                {
                                    if (f3<f2 & f3<f1)
                                    {
                                        string dop = grabFunc(tt, "", '(', ')', "");
                                        if (dop != "")
                                        {
                                            result.Append(s.Substring(0, f3 + dop.Length));
                                            s = s.Substring(f3 + dop.Length);
                                            tmp1 = s.IndexOf(cSeparator);
                                        }
                                        else
                                        {
                                            tmp1 = tmp1 + s.Substring(tmp1 + 1).IndexOf(cSeparator) + 1;
                                        }
                                    }
                                    else
                                    {
                                        if ((double)occurs(tt, "'") / 2 == Math.Round((double)occurs(tt, "'") / 2) &
                                            (double)occurs(tt, "\"") / 2 == Math.Round((double)occurs(tt, "\"") / 2) &
                                            occurs(tt, "(") == occurs(tt, ")"))
                                        {
                                            result.Append(tt);
                                            s = s.Substring(tt.Length);
                                            tmp1 = s.IndexOf(cSeparator);
                                        }
                                        else
                                        {
                                            tmp1 = tmp1 + s.Substring(tmp1 + 1).IndexOf(cSeparator) + 1;
                                        }
                                    }
                                }
                            } while (!((f1 == -1) & (f2 == -1) & (f3 == -1)));
                        }
                    }
                }
                return result.ToString();
            }

            /// <summary>
            /// Item picker with the same calling convention as a_get_param (nNumber is 1-based, and
            /// items are read from the front of the list), but with its own quote handling and no
            /// check of the separator count. It returns an empty string for an empty list or an
            /// nNumber below 1, and sets an empty result whenever a pass finds no separator.
            /// </summary>
            public static string a_get_param1(string cList, int nNumber, string cSeparator)
            {
                string s = cList;
                string result = "";
                string tmp = "";
                string dop = "";

                if (s.Length == 0)
                {
                    result = "";
                }
                else if (nNumber <= 0)
                {
                    result = "";
                }
                else
                {
                    int tmp1 = 0;
                    int r = 0;
                    int f1 = 0;
                    int f2 = 0;
                    int f3 = 0;

                    for (int i = 0; i < nNumber; i++)
                    {
                        tmp1 = s.IndexOf(cSeparator);
                        if (tmp1 > -1)
                        {
                            // r is the position of the first ( before the separator. Without one,
                            // the item is read directly or by counting single quotes.
                            r = s.Substring(0, tmp1).IndexOf("(");
                            if (r == -1)
                            {
                                f1 = s.Substring(0, tmp1).IndexOf("'");
                                if (f1 == -1)
                                {
                                    result = s.Substring(0, tmp1);
                                    s = s.Substring(tmp1 + cSeparator.Length);
                                }
                                else
                                {
                                    bool flag = false;
                                    tmp = s.Substring(0, tmp1);
                                    while (flag == false)
                                    {
                                        string ls = tmp.Substring(f1, tmp.Length - f1);
                                        double ls1 = 0;
                                        for (int j = 0; j < ls.Length; j++)
                                        {
                                            if (ls[j] == '\'')
                                            {
                                                ls1 = ls1 + 1;
                                            }
                                        }
                                        // An even number of single quotes, counted from the first
                                        // quote on, means the quoted text closes before this
                                        // separator, so tmp becomes the item and s moves past it.
                                        if ((ls1 / 2) == Math.Round(ls1 / 2))
                                        {
                                            s = s.Substring(tmp.Length + 1, s.Length - tmp.Length - 1);
                                            result = tmp;
                                            flag = true;
                                        }
                                        else
                                        {
                                            dop = s.Substring(tmp1 + 1, s.Length - tmp1 - 1);
                                            f3 = dop.IndexOf(cSeparator);
                                            tmp = tmp + cSeparator + dop.Substring(0, f3);
                                        }
                                    }

                                }
                            }
                            else
                            {
                                // An even number of double quotes before the bracket means the
                                // bracket lies outside any double-quoted text, so it opens a real
                                // group.
                                if ((occurs(s.Substring(0, r), "\"") / 2) == Math.Round((double)occurs(s.Substring(0, r), "\"") / 2))
                                {
                                    f1 = s.Substring(0, tmp1).IndexOf("'");
                                    if (f1 == -1)
                                    {
                                        // dop is the balanced group that starts at r. The item is
                                        // the text before it, the group, and whatever follows up
                                        // to the next separator, and s moves past that separator.
                                        dop = grabFunc(s.Substring(r), "",'(', ')', "");
                                        tmp = s.Substring(s.IndexOf(dop) + dop.Length);
                                        f1 = tmp.IndexOf(cSeparator);

                                        if (f1 > -1)
                                        {
                                            result = s.Substring(0, r) + dop + tmp.Substring(0, f1);
                                            s = s.Substring(r + dop.Length + f1 + cSeparator.Length);
                                        }
                                    }
                                    else
                                    {
                                        bool flag = false;
                                        tmp = s.Substring(0, tmp1);
                                        while (flag == false)
                                        {
                                            string ls = tmp.Substring(f1, tmp.Length - f1);
                                            double ls1 = 0;
                                            for (int j = 0; j < ls.Length; j++)
                                            {
                                                if (ls[j] == '\'')
                                                {
                                                    ls1 = ls1 + 1;
                                                }
                                            }
                                            if ((ls1 / 2) == Math.Round(ls1 / 2))
                                            {
                                                s = s.Substring(tmp.Length + 1, s.Length - tmp.Length - 1);
                                                result = tmp;
                                                flag = true;
                                            }
                                            else
                                            {
                                                dop = s.Substring(tmp1 + 1, s.Length - tmp1 - 1);
                                                f3 = dop.IndexOf(cSeparator);
                                                tmp = tmp + cSeparator + dop.Substring(0, f3);
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    f2 = s.Substring(0, tmp1).IndexOf("\"");
                                    if (f2 == -1)
                                    {
                                        result = s.Substring(0, tmp1);
                                        s = s.Substring(tmp1 + cSeparator.Length);
                                    }
                                    else
                                    {
                                        bool flag = false;
                                        tmp = s.Substring(0, tmp1);
                                        while (flag == false)
                                        {
                                            string ls = tmp.Substring(f2, tmp.Length - f2);
                                            double ls1 = 0;
                                            for (int j = 0; j < ls.Length; j++)
                                            {
                                                if (ls[j] == '\'')
                                                {
                                                    ls1 = ls1 + 1;
                                                }
                                            }
                                            if ((ls1 / 2) == Math.Round(ls1 / 2))
                                            {
                                                s = s.Substring(tmp.Length + 1, s.Length - tmp.Length - 1);
                                                result = tmp;
                                                flag = true;
                                            }
                                            else
                                            {
                                                dop = s.Substring(tmp1 + 1, s.Length - tmp1 - 1);
                                                r = dop.IndexOf(cSeparator);
                                                tmp = tmp + cSeparator + dop.Substring(0, r);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            result = "";
                        }
                    }
                }
                return result;
            }

            /// <summary>
            /// Rewrites a condition from IIF syntax into formula syntax, but only when it contains
            /// IIF. .T. and .F. become ИСТИНА and ЛОЖЬ, IIF becomes ЕСЛИ, and every comma in the
            /// string becomes ;, including commas inside quoted text. Example: IIF(a=1,.T.,.F.)
            /// becomes ЕСЛИ(a=1;ИСТИНА;ЛОЖЬ).
            /// </summary>
            public static string convert(string str)
            {
                string result = str;
                if (str.IndexOf("IIF") > -1)
                {
                    result = str;
                    result = result.Replace(".T.", "ИСТИНА");
                    result = result.Replace(".F.", "ЛОЖЬ");
                    result = result.Replace(",", ";");
                    result = result.Replace("IIF", "ЕСЛИ");

                }
                return result;
            }

			/// <summary>
			/// Cuts out the first occurrence of fName immediately followed by Delim1, together with
			/// its balanced group up to the matching Delim2, and returns that text; with an empty
			/// fName it returns the first bracket group alone. It returns an empty string when the
			/// name is absent or the group never closes. Example: grabFunc("x+ГОД(a(b))+1", "ГОД",
			/// '(', ')', "") returns ГОД(a(b)). Delim3 is read only when the two delimiters are
			/// equal.
			/// </summary>
			public static string grabFunc(string str, string fName,char Delim1,char Delim2,string Delim3)
			{
				string result = "";
                int l;
                string tt1 = "";
                string tt = "";
                string acc = "";
                
				int depth=1;
				int scanned=0;
                int endPos = 0;
				
				 int pos = str.IndexOf(fName + Delim1);
                if (pos>-1)
				{
					tt1=str.Substring(pos+fName.Length+1);
                    if (Delim1 != Delim2)
                    {
                        // depth starts at 1 for the opening delimiter already passed; nested
                        // openings raise it and closings lower it. scanned ends just after the
                        // closing delimiter that brings depth to zero.
                        while ((depth > 0) & (scanned < tt1.Length))
                        {
                            if (tt1[scanned] == Delim1)
                            {
                                depth++;
                            }
                            if (tt1[scanned] == Delim2)
                            {
                                depth--;
                            }
                            scanned++;
                        }
                        // A scan that stopped before the end, or that reached zero exactly on the
                        // last character, found a match. The result spans the name, its opening
                        // delimiter and scanned further characters.
                        if ((scanned != tt1.Length) | (depth==0))
                        {
                            result = str.Substring(pos, scanned + fName.Length + 1);
                        }
                        else
                        {
                            result = "";
                        }
                    }
                    else
                    {
                        
                        l=1;
                        tt=tt1;
                        while(Math.Round((double)l / 2) == (double)l / 2) 
                        {
                            endPos = tt1.IndexOf(Delim3);
                            tt = acc + tt1.Substring(0, endPos - 1);

                            tt1 = tt1.Substring(endPos - 1);
                            l = occurs(tt, Delim1+"");
                            if (Math.Round((double)l / 2) == (double)l / 2)
                            {
                                result = tt;
                            }
                            else
                            {
                                acc = acc + tt;
                            }
                        }
                    }

					return result;
				}
				return "";
			}

            /// <summary>
            /// Doubles the double quotes inside the quoted arguments of the first formula call
            /// found in str1. For an argument made of a quote, a, a quote, b and a quote, every a"b
            /// in the whole string becomes a""b. Arguments that are empty or contain &amp; or a
            /// bracket are skipped, and the loop ends when a_get_param runs out of items.
            /// </summary>
            public static string replInner(string str1)
            {
                string returnString = str1;
                string result;

                // t1 starts as a non-empty placeholder so the loop runs at all. The same
                // placeholder is restored after a skipped argument, so only a truly empty item
                // from a_get_param ends the loop.
                string t1 = "a";
                string t2, fName;
                int l = 1;
                

                if (exclFunc(str1)>0)
				{
					fName=arrExclFunc[exclFunc(str1)-1];
					result=grabFunc(str1,fName,'(',')',"");
				
					while(t1!="")
                    {
                        // Strips the function name, its opening bracket and the final closing
                        // bracket, and appends ; so the last argument is reachable; l is the
                        // 1-based argument number.
                        t1 = a_get_param(result.Substring(fName.Length + 1, result.Length - fName.Length - 2) + ";", l, ";");
						
						if (t1!="")
						{
                            t1 = t1.Trim();
							if (t1[0]=='\"')
							{
                                if (t1.Length>1)
                                {
                                    // A quoted argument keeps the text between its first and last
                                    // double quote; a lone quote character becomes empty.
                                    t1 = t1.Substring(1, t1.LastIndexOf("\"") -1);
                                }
                                else
                                {
                                    t1 = "";
                                }
							}
							if (t1 != "" & t1.IndexOf("&") == -1 & t1.IndexOf("(") == -1)
							{
                                t2 = t1.Replace("\"", "\"\"");
								// The replacement runs on the whole returned string, not only
								// inside the call, so identical text elsewhere changes too.
								returnString = returnString.Replace(t1,t2);
						}
							else
							{
								t1="a";
							}
						}
						l++;
					}

                }
				return returnString;
            }

            /// <summary>
            /// Returns item num (1-based) of arr cast to string, or an empty string when num
            /// exceeds the count. A num of 0 or less fails with ArgumentOutOfRangeException from
            /// the list indexer, and a non-string element fails the cast.
            /// </summary>
            public static string sel(int num,ArrayList arr,string s)
            {
                string result;
                
                if(arr.Count>=num)
                {
                    result = (string)arr[num-1];
                }
                else
                {
                    result = "";
                }
                return result;
            }

            /// <summary>
            /// True when the character at i is a digit, a bracket, a space, a comma or one of + - *
            /// /. A point is not in the set, so text containing a decimal point is never evaluated
            /// by arifmetic.
            /// </summary>
            private static bool ar_dop(string str, int i)
            {
                bool result = false;
                result = result | (str[i] == '(') | (str[i] == ')') | (str[i] == ' ') | (str[i] == '/') |
                (str[i] == '*') | (str[i] == '+') | (str[i] == '-') | (str[i] == ',') | Char.IsDigit(str, i);
                return result;
            }
            public static string arifmetic(string data)
            {
                string result = data.Replace(" ","");
                bool tmp = true;
                int i;
                for (i = 0; i < result.Length; i++)
                {
                    if (!ar_dop(result, i))
                    {
                        tmp = false;
                    }
                }
                if (tmp)
                {
                    string dop;
                    // Each pass replaces the first bracket group, found by grabFunc with an empty
                    // name, with the value of its inner text, until no ( is left. Identical groups
                    // are all replaced at once.
                    while (result.IndexOf("(") > -1)
                    {
                        dop = grabFunc(result,"",'(',')',"");
                        result = result.Replace(dop, arifmetic(dop.Substring(1, dop.Length - 2)));

                    }
                    int n;
                    int m = result.LastIndexOf("*");
                    int o = result.LastIndexOf("/");
                    string s1;
                    string s2;
                    int a2 = 0;
                    int a3 = 0;
                    // n is the rightmost * or /. When neither occurs, both LastIndexOf calls
                    // return -1 and the loop below is skipped.
                    if (m > o)
                    {
                        n = m;
                    }
                    else
                    {
                        n = o;
                    }
                    while (n > -1)
                    {
                        a2 = n - 1;
                        bool flag = true;
                        // Walks left from the operator to the previous operator or to index 0,
                        // which marks the start of the left operand; for 6/3 that operand is just
                        // 6.
                        while ((a2 > 0) & (flag))
                        {
                            if ((result[a2] == '+') | (result[a2] == '-') | (result[a2] == '*') | (result[a2] == '/'))
                            {
                                flag = false;
                            }
                            if (flag)
                            {
                                a2--;
                            }
                        }
                        s1 = result.Substring(a2, n - a2);

                        a3 = n + 1;
                        flag = true;
                        // Walks right from the operator to the next operator or the last
                        // character. On an operator, a3 steps back so the right operand ends just
                        // before it.
                        while ((a3 < result.Length - 1) & (flag))
                        {
                            if ((result[a3] == '+') | (result[a3] == '-') | (result[a3] == '*') | (result[a3] == '/'))
                            {
                                flag = false;
                            }
                            if (flag)
                            {
                                a3++;
                            }
                        }

                        if (!flag)
                        {
                            a3--;
                        }
                        

                        s2 = result.Substring(n + 1, a3 - n);
                        string sp;
                        if (result[n] == '*')
                        {
                            sp = Convert.ToString(Convert.ToDouble(s1) * Convert.ToDouble(s2));
                        }
                        else
                        {
                            sp = Convert.ToString(Convert.ToDouble(s1) / Convert.ToDouble(s2));
                        }
                        // The folded span from a2 through a3 is replaced in the whole string by
                        // the result, so any identical span elsewhere changes too.
                        result = result.Replace(result.Substring(a2, a3 - a2 + 1), sp);

                        m = result.LastIndexOf("*");
                        o = result.LastIndexOf("/");
                        if (m > o)
                        {
                            n = m;
                        }
                        else
                        {
                            n = o;
                        }
                    }
                    m = result.LastIndexOf("+");
                    o = result.LastIndexOf("-");
                    if (m > o)
                    {
                        n = m;
                    }
                    else
                    {
                        n = o;
                    }
                    // The + and - phase continues while any + or - remains, unless the text is a
                    // single signed number such as -3, whose only sign sits at index 0.
                    while ((n > -1) & !(((occurs(result, "+") + occurs(result, "-")) <= 1) & ((result[0] == '+') | (result[0] == '-'))))
                    {
                        // Sign pairs left by earlier folds are normalised before each step: -- and
                        // ++ become +, and +- and -+ become -.
                        while (result.IndexOf("--") > -1)
                        {
                            result = result.Substring(0, result.IndexOf("--")) + "+" + result.Substring(result.IndexOf("--") + 2);
                        }
                        while (result.IndexOf("++") > -1)
                        {
                            result = result.Substring(0, result.IndexOf("++")) + "+" + result.Substring(result.IndexOf("++") + 2);
                        }

                        while(result.IndexOf("+-") > -1)
                        {
                            result = result.Substring(0, result.IndexOf("+-")) + "-" + result.Substring(result.IndexOf("+-") + 2);
                        }

                        while (result.IndexOf("-+") > -1)
                        {
                            result = result.Substring(0, result.IndexOf("-+")) + "-" + result.Substring(result.IndexOf("-+") + 2);
                        }
                        m = result.LastIndexOf("+");
                        o = result.LastIndexOf("-");
                        if (m > o)
                        {
                            n = m;
                        }
                        else
                        {
                            n = o;
                        }
                        bool flag1 = true;
                        bool flag2 = true;
                        a2 = n - 1;
                        // Walks left from the rightmost + or - across its left operand. flag1
                        // drops at the first operator passed, and the walk stops on that operator
                        // once a digit lies before it, or runs to -1 when there is none.
                        while ((a2 > -1) & (flag2))
                        {
                            if ((result[a2] == '+') | (result[a2] == '-') | (result[a2] == '*') | (result[a2] == '/'))
                            {
                                flag1 = false;
                            }
                            if ((!flag1) & (Char.IsDigit(result, a2)))
                            {
                                flag2 = false;
                            }
                            if (flag2)
                            {
                                a2--;
                            }
                            else
                            {
                                a2++;
                            }
                        }

                        if (a2 == -1)
                        {
                            a2 = 0;
                            s1 = result.Substring(a2, n - a2);
                        }
                        else
                        {
                            s1 = result.Substring(a2, n - a2);
                        }
                        // Plus signs are dropped from the left operand and its minus signs are
                        // counted. An even count leaves the digits after the last - positive; an
                        // odd count keeps one leading -.
                        int a5 = s1.LastIndexOf("+");
                        s1 = s1.Replace("+", "");
                        a5 = s1.LastIndexOf("-");
                        int sis = occurs(s1, "-") ;
                        if (a5 > -1)
                        {
                            if ((double)sis / 2 == Math.Round((double)sis / 2))
                            {
                                s1 = s1.Substring(a5 + 1);
                                a2 = a5+1;
                            }
                            else
                            {
                                s1 = "-"+s1.Substring(a5 + 1);
                                a2 = a5;
                            }
                        }
                        a3 = n + 1;
                        flag1 = true;
                        flag2 = true;
                        // Walks right across the right operand's digits to the next operator, so
                        // s2 covers the right operand up to, but not including, that operator.
                        while ((a3 < result.Length - 1) & (flag2))
                        {
                            if (Char.IsDigit(result, a3))
                            {
                                flag1 = false;
                            }
                            if ((!flag1) & ((result[a3] == '+') | (result[a3] == '-') | (result[a3] == '*') | (result[a3] == '/')))
                            {
                                flag2 = false;
                            }

                            if (flag2)
                            {
                                a3++;
                            }
                            else
                            {
                                a3--;
                            }
                        }

                        if (!flag2)
                        {
                            a3--;
                        }

                        s2 = result.Substring(n + 1, a3 - n);

                        if (s1 != "")
                        {
                            string sp;
                            if (result[n] == '+')
                            {
                                sp = Convert.ToString(Convert.ToDouble(s1) + Convert.ToDouble(s2));
                            }
                            else
                            {
                                sp = Convert.ToString(Convert.ToDouble(s1) - Convert.ToDouble(s2));
                            }

                            // When an operator precedes the left operand (a2 > 0), the fold is
                            // written back as + and the result, so the sum rejoins the text to its
                            // left: 1+2+3 becomes 1+5 and then 6. At the start of the string the
                            // result replaces the span alone.
                            if (a2 == -1)
                            {
                                result = result.Replace(result.Substring(n, a3 - n + 1), "" + sp);
                            }
                            else if (a2 > 0)
                            {
                                result = result.Replace(result.Substring(a2, a3 - a2 + 1), "+"+sp);
                            }
                            else
                            {
                                result = result.Replace(result.Substring(a2, a3 - a2 + 1), sp);
                            }
                        }
                        m = result.LastIndexOf("+");
                        o = result.LastIndexOf("-");
                        if (m > o)
                        {
                            n = m;
                        }
                        else
                        {
                            n = o;
                        }
                    } 
                }
                return result;
            }        
        
            #endregion
        }
        #endregion
        
        #region Sql
        /// <summary>
        /// Database helpers for a caller-supplied SqlConnection. Most methods call Open themselves
        /// and Close when done, so they expect a closed connection, since opening an already open
        /// SqlConnection throws InvalidOperationException. The get_prop overloads close it first,
        /// and two getData overloads open it only when needed.
        /// </summary>
        public class Sql
        {
            #region Служебные

            /// <summary>
            /// создает и закрывает временную таблицу
            /// </summary>
            /// <param name="links"></param>
            /// <param name="cn"></param>
            public static void createMTempTable(string[] links, SqlConnection cn, string tablename)
            {
                // Creates a table named tablename with a single int column link, opening and
                // closing cn around the statement. tablename goes into the command text verbatim.
                SqlCommand cmd = new SqlCommand();

                cmd.Connection = cn;
                cmd.CommandTimeout = cmdTimeout;
                cmd.CommandType = System.Data.CommandType.Text;
                cmd.CommandText = string.Format("CREATE TABLE {0}(link int)", tablename);
                cn.Open();
                cmd.ExecuteNonQuery();
                cn.Close();
            }

            /// <summary>
            /// Drops the table named tablename using the same open, execute and close sequence;
            /// DROP TABLE fails when the table does not exist.
            /// </summary>
            public static void dropMTempTable(SqlConnection cn, string tablename)
            {
                SqlCommand cmd = new SqlCommand();

                cmd.Connection = cn;
                cmd.CommandTimeout = cmdTimeout;
                cmd.CommandType = System.Data.CommandType.Text;
                cmd.CommandText = string.Format("DROP TABLE {0}", tablename);
                cn.Open();
                cmd.ExecuteNonQuery();
                cn.Close();
            }
            
            /// <summary>
            /// Fills a table named rekv in ds from the stored procedure G_EOD_PREPARE_TABLES,
            /// called with fixed arguments. cn is opened explicitly, and SqlDataAdapter.Fill leaves
            /// a connection it found open still open, so the Close afterwards is what ends it.
            /// </summary>
            public static void getRekv(DataSet ds, SqlConnection cn)
            {
                SqlDataAdapter da = new SqlDataAdapter();
                
                cn.Open();
                da.SelectCommand = new SqlCommand();
                da.SelectCommand.CommandText = "exec G_EOD_PREPARE_TABLES 6,0";
                da.SelectCommand.Connection = cn;
                da.SelectCommand.CommandTimeout = Lib.cmdTimeout;
                da.SelectCommand.CommandType = System.Data.CommandType.Text;
                da.Fill(ds, "rekv");
                cn.Close();
            }
            /// <summary>
            /// выполняет запрос, возвращающий скаляр
            /// </summary>
            /// <param name="cn"></param>
            /// <param name="sql"></param>
            /// <returns></returns>
            public static string execSqlScalar(SqlConnection cn, string sql)
            {
                // Runs sql and returns the first column of the first row as text. It returns null
                // when the query yields no rows, and an empty string for a database NULL, since
                // DBNull.ToString gives an empty string.
                SqlCommand cmd = new SqlCommand();

                cmd.CommandText = sql;
                cmd.Connection = cn;
                cmd.CommandType = System.Data.CommandType.Text;
                cmd.CommandTimeout = cmdTimeout;
                cn.Open();
                object obj = cmd.ExecuteScalar();
                string res = (obj != null) ? obj.ToString() : null;
                cn.Close();
                return res;
            }

            /// <summary>
            /// Fills the caller's table with the rows of sql. Fill adds rows to whatever the table
            /// already holds (rows matching a primary key are updated instead), so a reused table
            /// accumulates results.
            /// </summary>
            public static void execSql(DataTable table, SqlConnection cn, string sql)
            {
                SqlDataAdapter da = new SqlDataAdapter();

                cn.Open();
                da.SelectCommand = new SqlCommand();
                da.SelectCommand.CommandText = sql;
                da.SelectCommand.Connection = cn;
                da.SelectCommand.CommandTimeout = Lib.cmdTimeout;
                da.SelectCommand.CommandType = System.Data.CommandType.Text;
                da.Fill(table);
                cn.Close();
            }

            #endregion

            #region Отчеты

            /// <summary>
            /// Looks up the code of the object that owns report variant repNum by joining
            /// object_var to s_objects, then passes it through Comm.convert so IIF syntax becomes
            /// ЕСЛИ syntax.
            /// </summary>
            public static string getSqName(SqlConnection cn, string repNum)
            {
                SqlCommand cmd = new SqlCommand();
                cmd.CommandText = @"select s_objects.code from s_objects,object_var where object_var.object=s_objects.link and object_var.link=@repNum";
                cmd.Parameters.AddWithValue("@repNum", (object)repNum ?? DBNull.Value);
                cmd.Connection = cn;
                cmd.CommandType = System.Data.CommandType.Text;
                cmd.CommandTimeout = Lib.cmdTimeout;
                cn.Open();
                // ExecuteScalar returns null when no row matches, and ToString then throws
                // NullReferenceException.
                string res = cmd.ExecuteScalar().ToString();
                cn.Close();
                res = Lib.Comm.convert(res);
                return res;
            }

            /// <summary>
            /// Sums a numeric column of table and returns the total as text. The first ;-item of
            /// group, minus its first eight and last two characters, names the value column. The
            /// second item is either ОТЧЕТ, in any letter case, for a total over all rows, or the
            /// name of a column whose trimmed text has to equal val.
            /// </summary>
            public static string group(DataTable table, string group, string val)
            {
                string ret = "";
                //группировка
                string[] svalue = new string[2];
                svalue[0] = Lib.Comm.a_get_param(group, 1, ";");
                svalue[0] = svalue[0].Substring(8, svalue[0].Length - 10);
                svalue[1] = Lib.Comm.a_get_param(group + ";", 2, ";");
                if (svalue[1].ToUpper() == "ОТЧЕТ")
                {
                    DataColumn column = new DataColumn();
                    table.Columns.Add(column);
                    // The total comes from a DataColumn expression sum(column) added to the table.
                    // That column stays in the table after the call, and each call adds another.
                    table.Columns[table.Columns.Count - 1].Expression = "sum(" + svalue[0] + ")";
                    // An aggregate expression gives the same value in every row, so row 0 is read;
                    // an empty table throws IndexOutOfRangeException here.
                    DataRow row = table.Rows[0];
                    ret = row[table.Columns.Count - 1].ToString();
                }
                else
                {
                    double sum = 0;
                    foreach (DataRow r in table.Rows)
                    {
                        if (r[svalue[1]].ToString().Trim() == val)
                        {
                            sum += Convert.ToDouble(r[svalue[0]].ToString());
                        }
                    }
                    ret = sum.ToString();
                }
                return ret;
            }

            /// <summary>
            /// Same as the overload above, except that in the per-row case it sums the rows whose
            /// second-item column is empty after trimming.
            /// </summary>
            public static string group(DataTable table, string group)
            {
                string ret = "";
                //группировка
                string[] svalue = new string[2];
                svalue[0] = Lib.Comm.a_get_param(group, 1, ";");
                svalue[0] = svalue[0].Substring(8, svalue[0].Length - 10);
                svalue[1] = Lib.Comm.a_get_param(group + ";", 2, ";");
                if (svalue[1].ToUpper() == "ОТЧЕТ")
                {
                    DataColumn column = new DataColumn();
                    table.Columns.Add(column);
                    table.Columns[table.Columns.Count - 1].Expression = "sum(" + svalue[0] + ")";
                    DataRow row = table.Rows[0];
                    ret = row[table.Columns.Count - 1].ToString();
                }
                else
                {
                    double sum = 0;
                    foreach (DataRow r in table.Rows)
                    {
                        if (r[svalue[1]].ToString().Trim() == "")
                        {
                            sum += Convert.ToDouble(r[svalue[0]].ToString());
                        }
                    }
                    ret = sum.ToString();
                }
                return ret;
            }

            /// <summary>
            /// Returns the value of the database function dbo.obj_id for the name obj as text,
            /// sending null as an empty string. The connection is opened and closed here, and any
            /// exception is rethrown to the caller.
            /// </summary>
            public static string getObjId(string obj, SqlConnection cn)
            {
                string ret;
                {
                    SqlCommand cmd = new SqlCommand();
                    cmd.Connection = cn;
                    cmd.CommandTimeout = cmdTimeout;
                    cmd.CommandText = "select dbo.obj_id(@obj)";
                    cmd.Parameters.AddWithValue("@obj", obj ?? "");
                    cmd.CommandType = CommandType.Text;
                    try
                    {
                        cmd.Connection.Open();
                        ret = cmd.ExecuteScalar().ToString();
                        cmd.Connection.Close();
                    }
                    catch (Exception e)
                    {
                        throw (e);
                    }
                }
                return ret;
            }
            
            /// <summary>
            /// Reads a property value through dbo.get_val with a third argument of 0, sending null
            /// names as empty strings. It returns an empty string when the scalar is null, and a
            /// database NULL also becomes empty through DBNull.ToString.
            /// </summary>
            public static string get_prop(SqlConnection cn, string cObj,string cProp)
            {
                string comm="";
                SqlCommand cmd = new SqlCommand();
                cmd.Connection = cn;
                cmd.CommandTimeout = cmdTimeout;
                cmd.CommandText = "select dbo.get_val(@cObj,@cProp,0)";
                cmd.Parameters.AddWithValue("@cObj", cObj ?? "");
                cmd.Parameters.AddWithValue("@cProp", cProp ?? "");
                cmd.CommandType = CommandType.Text;
                // Close on an already closed SqlConnection does nothing, so closing first lets
                // this method work whether the caller left cn open or closed.
                cmd.Connection.Close();
                cmd.Connection.Open();
                object tmp = cmd.ExecuteScalar();
                
                if (tmp != null)
                {
                    comm = tmp.ToString();
                }
                cmd.Connection.Close();
                return comm;
            }
            
            /// <summary>
            /// Same as get_prop, but calls the procedure get_val_1 with user_id as a third
            /// parameter, sent as DBNull when null; the result handling is identical.
            /// </summary>
            public static string get_prop(SqlConnection cn, string cObj, string cProp, string user_id)
            {
                //Работает по-другому, как-то через SP
                
                string comm = "";

                SqlCommand cmd = new SqlCommand();
                cmd.Connection = cn;
                cmd.CommandTimeout = cmdTimeout;
                cmd.CommandText = "exec get_val_1 @cObj,@cProp,@user_id";
                cmd.Parameters.AddWithValue("@cObj", cObj ?? "");
                cmd.Parameters.AddWithValue("@cProp", cProp ?? "");
                cmd.Parameters.AddWithValue("@user_id", (object)user_id ?? DBNull.Value);
                cmd.CommandType = CommandType.Text;
                cmd.Connection.Close();
                cmd.Connection.Open();
                object tmp = cmd.ExecuteScalar();

                if (tmp != null)
                {
                    comm = tmp.ToString();
                }
                cmd.Connection.Close();
                return comm;
            }

            /// <summary>
            /// Runs m_exec_query with the report number, parameter string, target table,
            /// replication server and a selection link number, all bound as parameters. Null
            /// strings are sent as empty and a null repNum as DBNull. The rows go into a table
            /// named data in ds. The connection is opened only if it is not already open, but it is
            /// closed at the end either way.
            /// </summary>
            public static void getData(DataSet ds, SqlConnection cn,string repNum,string Params,string tableInto,
                string replServer,int otborLinks)
            {
                SqlDataAdapter da = new SqlDataAdapter();
                string lcString = "m_exec_query @repNum,@cParams,@cTableInto,@cReplServer,@otborLinks";
                SqlCommand cmSelect = new SqlCommand(lcString);
                cmSelect.Parameters.AddWithValue("@repNum", (object)repNum ?? DBNull.Value);
                cmSelect.Parameters.AddWithValue("@cParams", Params ?? "");
                cmSelect.Parameters.AddWithValue("@cTableInto", tableInto ?? "");
                cmSelect.Parameters.AddWithValue("@cReplServer", replServer ?? "");
                cmSelect.Parameters.AddWithValue("@otborLinks", otborLinks);
                cmSelect.Connection = cn;
                cmSelect.CommandTimeout = cmdTimeout;
                cmSelect.CommandType = CommandType.Text;
                da.SelectCommand = cmSelect;
                if (cn.State != ConnectionState.Open)
                {
                    cn.Open();
                }
                da.Fill(ds, "data");
                cn.Close();
            }

            /// <summary>
            /// Runs m_exec_squery when squery is true and m_exec_query otherwise, filling the table
            /// data. Only repNum is bound as a parameter; param is placed into the command text
            /// verbatim as the rest of the argument list, so it has to be valid T-SQL argument
            /// syntax already.
            /// </summary>
            public static void getData(DataSet ds, SqlConnection cn, string repNum, string param,bool squery)
            {
                SqlDataAdapter da = new SqlDataAdapter();
                string lcString = "";
                if (squery)
                {
                    lcString = string.Format("m_exec_squery @repNum,{0}", param);
                }
                else
                {
                    lcString = string.Format("m_exec_query @repNum,{0}", param);
                }

                SqlCommand cmSelect = new SqlCommand(lcString);
                cmSelect.Parameters.AddWithValue("@repNum", (object)repNum ?? DBNull.Value);
                cmSelect.Connection = cn;
                cmSelect.CommandTimeout = cmdTimeout;
                cmSelect.CommandType = CommandType.Text;
                da.SelectCommand = cmSelect;
                if (cn.State != ConnectionState.Open)
                {
                    cn.Open();
                }
                da.Fill(ds, "data");
                cn.Close();
            }

            public static void getData(DataSet ds, SqlConnection cn, string repNum, string Params, string tableInto,
                string replServer, string otborLinks, string treeLinks)
            {
                SqlDataAdapter da = new SqlDataAdapter();
                SqlCommand cmSelect = new SqlCommand("m_exec_squery");
                cmSelect.Connection = cn;
                cmSelect.CommandTimeout = cmdTimeout;
                cmSelect.CommandType = CommandType.StoredProcedure;
                SqlParameter prk=new SqlParameter();
                prk.ParameterName="@nSqueryLink";
                prk.SqlDbType=SqlDbType.Int;
                prk.Direction=ParameterDirection.Input;
                // Convert.ToInt32 throws FormatException for a non-numeric repNum before any
                // database work starts.
                prk.Value=Convert.ToInt32(repNum);
                cmSelect.Parameters.Add(prk);

                SqlParameter nl = new SqlParameter();
                nl.ParameterName = "@cParams";
                nl.SqlDbType = SqlDbType.Char;
                // The size equals the value's length, so each char parameter carries the text at
                // exactly that length.
                nl.Size = Params.Length;
                nl.Direction = ParameterDirection.Input;
                nl.Value = Params;
                cmSelect.Parameters.Add(nl);

                SqlParameter nl2 = new SqlParameter();
                nl2.ParameterName = "@cTableInto";
                nl2.SqlDbType = SqlDbType.Char;
                nl2.Size = tableInto.Length;
                nl2.Direction = ParameterDirection.Input;
                nl2.Value = tableInto;
                cmSelect.Parameters.Add(nl2);

                SqlParameter nl3 = new SqlParameter();
                nl3.ParameterName = "@cReplServer";
                nl3.SqlDbType = SqlDbType.Char;
                nl3.Size = replServer.Length;
                nl3.Direction = ParameterDirection.Input;
                nl3.Value = replServer;
                cmSelect.Parameters.Add(nl3);

                SqlParameter nl4 = new SqlParameter();
                nl4.ParameterName = "@cOtborLinks";
                nl4.SqlDbType = SqlDbType.Char;
                nl4.Size = otborLinks.Length;
                nl4.Direction = ParameterDirection.Input;
                nl4.Value = otborLinks;
                cmSelect.Parameters.Add(nl4);

                SqlParameter nl5 = new SqlParameter();
                nl5.ParameterName = "@cTreeLinks";
                nl5.SqlDbType = SqlDbType.Char;
                nl5.Size = treeLinks.Length;
                nl5.Direction = ParameterDirection.Input;
                nl5.Value = treeLinks;
                cmSelect.Parameters.Add(nl5);
                da.SelectCommand = cmSelect;
                cn.Open();
                da.Fill(ds, "data");
                cn.Close();
            }

            /// <summary>
            /// Returns the template name stored for report repNum under either the SQUERY_REPORT or
            /// the QUERY_REPORT property, converted from IIF syntax. The two property ids come from
            /// getObjId, which opens and closes cn itself, so they are fetched while the command
            /// text is built, before this method opens cn.
            /// </summary>
            public static string getTemplName(SqlConnection cn, string repNum)
            {
                SqlCommand cmd = new SqlCommand();
                cmd.CommandText = string.Format("select value from object_var_values where (property={0}"
                    + "or property={1})and link_up=@repNum", getObjId("SQUERY_REPORT", cn),
                    getObjId("QUERY_REPORT",cn));
                cmd.Parameters.AddWithValue("@repNum", (object)repNum ?? DBNull.Value);
                cmd.CommandTimeout = cmdTimeout;
                cmd.Connection = cn;
                cmd.CommandType = CommandType.Text;
                cn.Open();
                // ExecuteScalar returns null when neither property has a value, and ToString then
                // throws NullReferenceException. When both have values, the first row the server
                // returns is used.
                string res = cmd.ExecuteScalar().ToString();
                cn.Close();
                res = Lib.Comm.convert(res);
                return res;
            }

            /// <summary>
            /// Returns the stored sort-field text of report repNum, read under the property whose
            /// id getObjId gives for SQUERY_ORDER_FIELDS. getObjId has already opened and closed cn
            /// by the time this query opens it again.
            /// </summary>
            public static string getSort(SqlConnection cn, string repNum)
            {
                string id = null;
                SqlCommand cmd = new SqlCommand();
                string prop = getObjId("SQUERY_ORDER_FIELDS", cn);
                if (prop != null)
                {
                    cmd.CommandText = string.Format(@"select value from object_var_values where property={0} and link_up=@repNum", prop);
                    cmd.Parameters.AddWithValue("@repNum", (object)repNum ?? DBNull.Value);
                    cmd.Connection = cn;
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandTimeout = cmdTimeout;
                    cn.Open();
                    id = cmd.ExecuteScalar().ToString();
                    cn.Close();
                }
                return id;
            }

            /// <summary>
            /// Returns the link of the XL_REPORT object whose name equals the trimmed templName. A
            /// null templName throws on Trim, and a missing template makes ToString on the null
            /// scalar throw.
            /// </summary>
            public static string getTemplLink(SqlConnection cn, string templName)
            {
                string s;
                SqlCommand cmd = new SqlCommand();
                cmd.CommandText = "select link from object_var where object=dbo.OBJ_ID('XL_REPORT') and name=@name";
                cmd.Parameters.AddWithValue("@name", templName.Trim());
                cmd.Connection = cn;
                cmd.CommandTimeout = cmdTimeout;
                cmd.CommandType = CommandType.Text;
                cn.Open();
                s = cmd.ExecuteScalar().ToString();
                cn.Close();
                return s;
            }

            /// <summary>
            /// Fills a table named template in ds with every property, value and orders row linked
            /// to templLink, sorted by property and then by orders.
            /// </summary>
            public static void getTempl(DataSet ds, SqlConnection cn, string templLink)
            {
                SqlDataAdapter da = new SqlDataAdapter();
                cn.Open();
                da.SelectCommand = new SqlCommand();
                da.SelectCommand.CommandText = "select property,value,orders from object_var_values where link_up=@link order by property,orders";
                da.SelectCommand.Parameters.AddWithValue("@link", templLink.Trim());
                da.SelectCommand.CommandTimeout = cmdTimeout;
                da.SelectCommand.Connection = cn;
                da.SelectCommand.CommandType = System.Data.CommandType.Text;
                da.Fill(ds, "template");
                cn.Close();
            }

            #endregion

        }
        #endregion
        #region Excel
        /// <summary>
        /// Entry point that hands a formula string to the Comm evaluator.
        /// </summary>
        public class Excl
        {
            public Excl()
            {

            }
            /// <summary>
            /// Evaluates param with Comm.doExclFunc and returns its result, such as ИСТИНА, ЛОЖЬ, a
            /// computed number or joined text.
            /// </summary>
            public static string calcExcel(string param)
            {
                return Lib.Comm.doExclFunc(param);
            }

            public void closeExcel()
            {
                
            }
        }
        #endregion
    }
}
