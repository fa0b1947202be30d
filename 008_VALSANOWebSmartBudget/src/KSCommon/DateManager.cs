/*
 * Holds the user's settlement period in one shared instance: a current date, begin and end dates,
 * a daily-change flag and a period length. Loading goes through ObjectManager, which calls
 * GetFromWebService or LoadCached, and both feed FromServerString to parse the dollar-separated
 * name_value string into the properties. Saving builds that string with ToServerString and sends
 * it through SetDateTime. On success the same string is written to the cache, so server and cache
 * hold identical text. UpdatePeriodParams recomputes the other two dates from whichever one the
 * user edited, and ShowFor picks the period length.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Text;
using KSCommon.Services;
using VALSANO.Web.SmartBudget.Interfaces;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.KSPrimary;
using VALSANO.Web.SmartBudget.Service;

namespace VALSANO.Web.SmartBudget.KSCommon
{
    /// <summary>
    /// Обработчик окончания сохранения на сервер
    /// </summary>
    public delegate void SavedHandler(object sender, OperationResult result);

    /// <summary>
    /// Расчетный период пользователя: расчетная дата, начало и конец периода, смена даты каждый
    /// день, длительность периода списка. Хранится на сервере (GDt/StDT) строкой
    /// current_дата$begin_дата$end_дата$cded_0|1$list_номер, в кэше - под именем "dates".
    /// </summary>
    public class DateManager : IManagableObject, ICacheable, IGetable, ILoadResult
    {
        /// <summary>
        /// Какая из дат задана пользователем (остальные вычисляются от нее)
        /// </summary>
        public enum BaseDate
        {
            CurrentDate,
            BeginDate,
            EndDate
        }

        #region Поля

        /// <summary>
        /// Used both for writing and as the first format tried when parsing, so anything
        /// ToServerString writes parses back: year, month and day as eight digits with no
        /// separators.
        /// </summary>
        private const string DATE_FORMAT = "yyyyMMdd";

        /// <summary>
        /// The only instance, returned by GetDateManager. The private constructor stops other code
        /// from creating more, and UpdateCountPeriod works on this same object.
        /// </summary>
        private static readonly DateManager m_current = new DateManager();

        /// <summary>
        /// ShowFor is a 1-based index into this list, so 1 selects День and 5 selects Год.
        /// FromServerString rejects list values outside 1..Length.
        /// </summary>
        private static readonly string[] m_showForList = new[] { "День", "Неделя", "Месяц", "Квартал", "Год" };

        private bool m_isCacheable = true;

        #endregion

        /// <summary>
        /// These defaults hold until a load succeeds: all three dates are today and the length is
        /// 1, a single day.
        /// </summary>
        private DateManager()
        {
            Current = DateTime.Today;
            Begin = DateTime.Today;
            End = DateTime.Today;
            ShowFor = 1;
        }

        /// <summary>
        /// Расчетный период текущего пользователя
        /// </summary>
        public static DateManager GetDateManager()
        {
            return m_current;
        }

        /// <summary>
        /// Сохранение на сервер закончено
        /// </summary>
        public event SavedHandler Saved;

        #region Период

        /// <summary>
        /// Расчетная дата
        /// </summary>
        public DateTime Current { get; set; }

        /// <summary>
        /// Начало периода
        /// </summary>
        public DateTime Begin { get; set; }

        /// <summary>
        /// Конец периода
        /// </summary>
        public DateTime End { get; set; }

        /// <summary>
        /// Менять расчетную дату каждый день
        /// </summary>
        public bool ChangeDateEveryDay { get; set; }

        /// <summary>
        /// Длительность периода: номер (с 1) в ShowForList
        /// </summary>
        public int ShowFor { get; set; }

        /// <summary>
        /// Варианты длительности периода
        /// </summary>
        public IEnumerable<string> ShowForList
        {
            get { return m_showForList; }
        }

        /// <summary>
        /// Пересчитывает период от заданной пользователем даты
        /// </summary>
        public void UpdatePeriodParams(BaseDate baseDate)
        {
            // Example with ShowFor 3, which takes the default branches: Current on the 17th gives
            // Begin on the 1st of that month, and End on the day before the 1st of the next month,
            // which is that month's last day.
            switch (baseDate)
            {
                case BaseDate.BeginDate:
                    // End is Begin plus one period minus one day, so the range is inclusive at
                    // both ends. With ShowFor 2 and Begin on a Monday, End is the Sunday six days
                    // later.
                    End = AddPeriod(Begin.Date, 1).AddDays(-1);
                    break;
                case BaseDate.EndDate:
                    // Mirrors the BeginDate case by stepping to the day after End and going back
                    // one period. With monthly periods and End on the 15th, the day after is the
                    // 16th, and Begin becomes the 16th of the previous month.
                    Begin = AddPeriod(End.Date.AddDays(1), -1);
                    break;
                default:
                    Begin = GetPeriodStart(Current.Date);
                    End = AddPeriod(Begin, 1).AddDays(-1);
                    break;
            }
        }

        /// <summary>
        /// ShowFor 3, and any value outside 1..5, falls to the default and counts in months. count
        /// is -1 when stepping back from End. AddMonths clamps to the last day of the target month,
        /// so the 31st plus one month can land on the 30th or earlier.
        /// </summary>
        private DateTime AddPeriod(DateTime date, int count)
        {
            switch (ShowFor)
            {
                case 1:
                    return date.AddDays(count);
                case 2:
                    return date.AddDays(7 * count);
                case 4:
                    return date.AddMonths(3 * count);
                case 5:
                    return date.AddYears(count);
                default:
                    return date.AddMonths(count);
            }
        }

        /// <summary>
        /// Gives the first day of the period that contains date; UpdatePeriodParams uses it only
        /// when the current date is the base.
        /// </summary>
        private DateTime GetPeriodStart(DateTime date)
        {
            switch (ShowFor)
            {
                case 1:
                    return date;
                case 2:
                    // Steps back to Monday. For a Wednesday, DayOfWeek is 3 and (3 + 6) % 7 = 2,
                    // so two days back. For a Sunday, DayOfWeek is 0 and (0 + 6) % 7 = 6, so it
                    // goes back to the Monday before.
                    return date.AddDays(-(((int)date.DayOfWeek + 6) % 7));
                case 4:
                    // Integer division picks the quarter's first month: month 8 gives (8 - 1) / 3
                    // * 3 + 1 = 7.
                    return new DateTime(date.Year, (date.Month - 1) / 3 * 3 + 1, 1);
                case 5:
                    return new DateTime(date.Year, 1, 1);
                default:
                    return new DateTime(date.Year, date.Month, 1);
            }
        }

        #endregion

        #region Загрузка и сохранение

        /// <summary>
        /// Загружает период (с сервера или из кэша)
        /// </summary>
        public void GetData()
        {
            // PrepareManager can return null; then nothing is loaded and the current values stay
            // as they are.
            ObjectManager manager = ObjectManager.PrepareManager(this);
            if (manager != null)
                manager.Load();
        }

        /// <summary>
        /// При входе: получает период с сервера и, если дата меняется каждый день, переносит
        /// расчетную дату на сегодня и сохраняет период на сервере
        /// </summary>
        public static void UpdateCountPeriod()
        {
            DateManager dates = GetDateManager();
            ObjectManager manager = ObjectManager.PrepareManager(dates);
            if (manager == null)
                return;
            // Set before Load, so this load runs with ForceDownload on, unlike the plain path in
            // GetData.
            manager.ForceDownload = true;
            manager.Load();
            // The load path fills LoadResult. A null value is treated like a failure and is logged
            // with an empty reason.
            if (dates.LoadResult == null || !dates.LoadResult.S)
            {
                ClientLogger.Error(string.Format("Ошибка получения расчетного периода. {0}", dates.LoadResult == null ? "" : dates.LoadResult.L));
                return;
            }
            ClientLogger.Debug(string.Format("Расчетный период: {0:d} ({1:d} - {2:d})", dates.Current, dates.Begin, dates.End));
            // Nothing changes and nothing is saved when the daily flag is off or Current already
            // equals today, so repeated logins on the same day cause no server write.
            if (!dates.ChangeDateEveryDay || dates.Current.Date == DateTime.Today)
                return;
            dates.Current = DateTime.Today;
            dates.UpdatePeriodParams(BaseDate.CurrentDate);
            // Runs synchronously here, unlike Save. OperationResult.None is the value SaveToServer
            // returns on success.
            if (dates.SaveToServer() != OperationResult.None)
                ClientLogger.Error("Ошибка сохранения расчетного периода на сервер.");
        }

        /// <summary>
        /// Сохраняет период на сервере в фоне; по окончании - событие Saved
        /// </summary>
        public void Save()
        {
            // SaveToServer runs in the background worker. The completion delegate maps an
            // exception thrown in the worker to OperationResult.Error, so subscribers to Saved
            // still get a result.
            Utils.StartToWork(delegate(object sender, DoWorkEventArgs e) { e.Result = SaveToServer(); },
                              delegate(object sender, RunWorkerCompletedEventArgs e)
                                  {
                                      OperationResult result = e.Error == null ? (OperationResult)e.Result : OperationResult.Error;
                                      // Copying the event into a local before the null check keeps
                                      // an unsubscribe between the check and the call from causing
                                      // a null call.
                                      SavedHandler handler = Saved;
                                      if (handler != null)
                                          handler(this, result);
                                  }, null);
        }

        private OperationResult SaveToServer()
        {
            // Every failure is logged and turned into OperationResult.Error instead of being
            // thrown, so callers only compare the result with OperationResult.None.
            try
            {
                ServerGetResult gsr = ServiceWrapper.GetService(SmartClientSettings.ConnectionString);
                if (!gsr.S)
                {
                    ClientLogger.Error(string.Format("Ошибка сохранения расчетного периода. {0}", gsr.L));
                    return OperationResult.Error;
                }
                string value = ToServerString();
                ServerQueryResult res = gsr.Service.SetDateTime(SmartClientSettings.ConnectionString, value);
                if (!res.S)
                {
                    ClientLogger.Error(string.Format("Ошибка сохранения расчетного периода. {0}", res.L));
                    return OperationResult.Error;
                }
                // The cache is updated only after the server accepts the string, and with that
                // same string, so a later LoadCached parses exactly what the server stored.
                ObjectManager.SaveAsObjectCache(this, value);
                return OperationResult.None;
            }
            catch (Exception ex)
            {
                ClientLogger.Error("Ошибка сохранения расчетного периода.", ex);
                return OperationResult.Error;
            }
        }

        private string ToServerString()
        {
            // A monthly period with daily change on gives current_D$begin_D$end_D$cded_1$list_3,
            // where each D is an eight-digit date. The invariant culture keeps the digits and
            // calendar independent of the user's locale.
            return string.Format("current_{0}$begin_{1}$end_{2}$cded_{3}$list_{4}",
                                 Current.ToString(DATE_FORMAT, CultureInfo.InvariantCulture),
                                 Begin.ToString(DATE_FORMAT, CultureInfo.InvariantCulture),
                                 End.ToString(DATE_FORMAT, CultureInfo.InvariantCulture),
                                 ChangeDateEveryDay ? 1 : 0, ShowFor);
        }

        /// <summary>
        /// Разбирает строку периода; false - строка не разобрана
        /// </summary>
        private bool FromServerString(string value)
        {
            // An empty string is the only input reported as failure. Malformed or unknown pieces
            // are skipped, and a value that fails to parse leaves the old property value in place.
            if (Misc.IsStringEmpty(value))
                return false;
            foreach (string part in value.Split('$'))
            {
                // Splits at the first underscore, so the name can never contain one but the value
                // can.
                int pos = part.IndexOf('_');
                if (pos < 0)
                    continue;
                string name = part.Substring(0, pos);
                string text = part.Substring(pos + 1);
                DateTime date;
                switch (name)
                {
                    case "current":
                        if (TryParseDate(text, out date)) Current = date;
                        break;
                    case "begin":
                        if (TryParseDate(text, out date)) Begin = date;
                        break;
                    case "end":
                        if (TryParseDate(text, out date)) End = date;
                        break;
                    case "cded":
                        // Accepts 1 or true in any letter case. Any other text, including an empty
                        // value, sets the flag to false.
                        ChangeDateEveryDay = text.Trim() == "1" || text.Trim().Equals("true", StringComparison.InvariantCultureIgnoreCase);
                        break;
                    case "list":
                        int showFor;
                        // Non-numeric text and numbers outside 1..5 are ignored, which keeps
                        // ShowFor a valid index for ShowForList and for the switches in AddPeriod
                        // and GetPeriodStart.
                        if (int.TryParse(text.Trim(), out showFor) && showFor >= 1 && showFor <= m_showForList.Length)
                            ShowFor = showFor;
                        break;
                }
            }
            return true;
        }

        private static bool TryParseDate(string text, out DateTime date)
        {
            // The exact formats are tried first. The general invariant-culture parse is a fallback
            // for other layouts.
            if (DateTime.TryParseExact(text.Trim(), new[] { DATE_FORMAT, "yyyy-MM-dd", "yyyy-MM-dd HH:mm:ss", "dd.MM.yyyy" },
                                       CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
                return true;
            return DateTime.TryParse(text.Trim(), CultureInfo.InvariantCulture, DateTimeStyles.None, out date);
        }

        #endregion

        #region IManagableObject, ICacheable

        public string GetSaveId()
        {
            return "dates";
        }

        public object LoadCached(object data)
        {
            // The as cast turns a cached value of another type into null before it reaches
            // FromServerString.
            return FromServerString(data as string) ? data : null;
        }

        public bool IsDownloadForced
        {
            get { return SmartClientSettings.ForceDates; }
        }

        public bool IsCacheable
        {
            get { return m_isCacheable; }
            set { m_isCacheable = value; }
        }

        public Type[] GetSerializeTypes()
        {
            return new[] { typeof(string) };
        }

        #endregion

        #region IGetable, ILoadResult

        public ServerResult GetFromWebService(KSSmartService service)
        {
            ServerQueryResult res = service.GetDateTime(SmartClientSettings.ConnectionString);
            if (!res.S)
                return res;
            // The service returns the period compressed. It is decompressed with KSZipHandler and
            // read as UTF-16 text (Encoding.Unicode) before parsing.
            string value = Encoding.Unicode.GetString(KSZipHandler.Decompress(res.D as byte[]));
            if (!FromServerString(value))
                return ServiceWrapper.GetResultObject(null, false, "Получен неверный расчетный период.", value);
            // The string itself, not the parsed object, becomes the result. This matches
            // GetSerializeTypes, so the cache stores the period as text.
            return ServiceWrapper.GetResultObject(value, true);
        }

        public ServerResult LoadResult { get; set; }

        #endregion
    }
}
