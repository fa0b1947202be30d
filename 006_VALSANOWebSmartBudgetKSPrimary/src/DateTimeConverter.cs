using System;

namespace VALSANO.Web.SmartBudget.KSPrimary
{
    /// <summary>
    /// Класс предназначен для конвертации дат из/в формат во/из БД
    /// </summary>
    public static class DateTimeConverter
    {
        public enum SmartDateFormat
        {
            /// <summary>
            /// ГГГГММДД
            /// </summary>
            YMD = 0,
            /// <summary>
            /// ДДММГГГГ
            /// </summary>
            DMY = 1,
            /// <summary>
            /// ДД.ММ.ГГГГ
            /// </summary>
            DMYP = 2,
            /// <summary>
            /// ГГГГ.ММ.ДД
            /// </summary>
            YMDP = 3,
            /// <summary>
            /// Краткий формат даты текущей культуры (как ToShortDateString)
            /// </summary>
            YAMDA = 4
        }

        /// <summary>
        /// Конвертация даты из Строкового формата (yyyyMMdd) в DateTime
        /// </summary>
        /// <param name="s">Строка с именем ГГГГММДД</param>
        public static DateTime ConvertDT(string s)
        {
            if (string.IsNullOrEmpty(s))
            {
                throw new ArgumentException("В качестве аргумента передана пустая строка.", "s");
            }
            // The string must be at least 8 characters, with digits in fixed places; for example
            // "20240131" gives 2024-01-31. Other input throws.
            int y = Convert.ToInt32(s.Substring(0, 4));
            int m = Convert.ToInt32(s.Substring(4, 2));
            int d = Convert.ToInt32(s.Substring(6, 2));

            return new DateTime(y, m, d);
        }

        /// <summary>
        /// Конвертация даты в строку вида: [ГГГГММДД] из [ГГГГ].[ММ].[ДД]
        /// </summary>
        public static string ConvertDBDate(DateTime dt)
        {
            // The format is always 8 characters, for example 2024-01-31 gives "20240131".
            return dt.ToString("yyyyMMdd");
        }

        /// <summary>
        /// Turns a date in the given format into yyyyMMdd. A bad length or dot position gives an
        /// empty string, and YMD is returned as it is, without checking.
        /// </summary>
        public static string ConvertYMD(string date, SmartDateFormat dateFormat)
        {
            if (string.IsNullOrEmpty(date))
            {
                throw new ArgumentException("В качестве аргумента передана пустая строка.", "date");
            }

            if (dateFormat == SmartDateFormat.YMD)
            {
                return date;
            }
            if (dateFormat == SmartDateFormat.DMY)
            {
            	if (date.Length != 8)
            		return "";

                // Input "31012024" gives "20240131", and the digits are not checked.
                string day = date.Substring(0, 2);
                string month = date.Substring(2, 2);
                string year = date.Substring(4, 4);

                return year + month + day;
            }
            if (dateFormat == SmartDateFormat.DMYP)
            {
            	// The dots must be at positions 2 and 5, for example "31.01.2024" gives
            	// "20240131".
            	if (date.Length != 10 || date.IndexOf('.') != 2 || date.LastIndexOf('.') != 5)
            		return "";
				
                string day = date.Substring(0, 2);
                string month = date.Substring(3, 2);
                string year = date.Substring(6, 4);

                return year + month + day;
            }

            if (dateFormat == SmartDateFormat.YAMDA)
                return DateTime.Parse(date).ToString("yyyyMMdd");

            // YMDP is not converted and gives an empty string.
            return "";
        }
    }
}
