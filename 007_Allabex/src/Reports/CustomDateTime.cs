/*
 * Converts dates between text layouts and from DateTime values: yyyyMMdd, ddMMyyyy, dd.MM.yyyy and
 * yyyy.MM.dd. The string converters switch on the DF value that names the input layout. They
 * return the input unchanged when it already has the target layout, and an empty string when its
 * length or dot positions don't fit or the layout isn't handled. Only length and dot positions are
 * checked, so digits are never validated or parsed.
 */
using System;
using System.Globalization;

namespace Allabex.Reports {
    public class CustomDateTime {
        public enum DF { YMD = 0, DMY, DMYP, YMDP }

        public static string ConvertToDMY(string date, DF df) {

            switch (df) {

                case DF.DMY: return date;

                case DF.YMD:
                    // Example: "20240305" gives "05032024".
                    if (date.Length != 8) return "";
                    string year = date.Substring(0, 4);
                    string month = date.Substring(4, 2);
                    string day = date.Substring(6, 2);
                    return string.Format("{0}{1}{2}", day, month, year);

                case DF.YMDP:
                    // Fixing the first dot at index 4 and the last at 7 means input such as
                    // "2024.03.05" splits into year, month and day, giving "05032024".
                    if (date.Length != 10 || date.IndexOf('.') != 4 || date.LastIndexOf('.') != 7) return "";
                    string[] splitted = date.Split('.');
                    return string.Format("{0}{1}{2}", splitted[2], splitted[1], splitted[0]);
                default: return "";
            }

        }

        /// <summary>
        /// Uses the same checks as ConvertToDMY but joins the parts with dots, so "20240305" gives
        /// "05.03.2024".
        /// </summary>
        public static string ConvertToDMYP(string date, DF df) {

            switch (df) {

                case DF.DMYP: return date;

                case DF.YMD:
                    if (date.Length != 8) return "";
                    string year = date.Substring(0, 4);
                    string month = date.Substring(4, 2);
                    string day = date.Substring(6, 2);
                    return string.Format("{0}.{1}.{2}", day, month, year);

                case DF.YMDP:
                    if (date.Length != 10 || date.IndexOf('.') != 4 || date.LastIndexOf('.') != 7) return "";
                    string[] splitted = date.Split('.');
                    return string.Format("{0}.{1}.{2}", splitted[2], splitted[1], splitted[0]);
                default: return "";
            }

        }

        public static string ConvertToDMY(DateTime dt) {

            // Output is always ddMMyyyy, whatever the current culture.
            return dt.ToString("ddMMyyyy", CultureInfo.InvariantCulture);
        }

        public static string ConvertToDMYP(DateTime dt) {

            // Day and month are zero-padded: 5 March 2024 gives "05.03.2024".
            return dt.ToString("dd.MM.yyyy", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Pads month and day to two digits by hand but leaves the year unpadded, so year 800,
        /// March 5 gives "8000305".
        /// </summary>
        public static string ConvertToYMD(DateTime dt) {
            return string.Format("{0}{1}{2}", dt.Year, dt.Month > 9 ? dt.Month.ToString() : "0" + dt.Month, dt.Day > 9 ? dt.Day.ToString() : "0" + dt.Day);
        }

        public static string ConvertToYMD(string date, DF df) {
            switch (df) {
                case DF.YMD: return date;

                case DF.DMY:
                    if (date.Length != 8) return "";
                    string day = date.Substring(0, 2);
                    string month = date.Substring(2, 2);
                    string year = date.Substring(4, 4);
                    return string.Format("{0}{1}{2}", year, month, day);

                case DF.DMYP:
                    // Example: "05.03.2024" gives "20240305". This case reads fixed substrings
                    // instead of splitting.
                    if (date.Length != 10 || date.IndexOf('.') != 2 || date.LastIndexOf('.') != 5) return "";
                    string d = date.Substring(0, 2);
                    string m = date.Substring(3, 2);
                    string y = date.Substring(6, 4);
                    return string.Format("{0}{1}{2}", y, m, d);

                default: return "";
            }
        }
    }
}
