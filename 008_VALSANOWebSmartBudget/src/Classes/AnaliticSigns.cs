/*
 * Client-side calls that read, save, auto-set or roll back, and reset analytic signs on documents
 * through the web service. Each service call follows one pattern: get a service from
 * ServiceWrapper.GetService with the connection string from settings, return that result as-is if
 * its S is false, call the service method, log L when the reply's S is false, and turn any
 * exception into a result object through GetResultObject. The public RunSigns and ResetSigns
 * methods first decide which document keys to use by asking the user, falling back to every link
 * of the DocumentList. They then pass those keys to the private web-service helpers. A null return
 * from those two means the user declined or there was nothing to process, which is not the same as
 * a failed result.
 */
using System;
using System.Data;
using System.Windows.Forms;
using KSCommon.Services;
using VALSANO.Web.SmartBudget.KSPrimary;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.DocumentClasses;

namespace VALSANO.Web.SmartBudget.Classes
{
    /// <summary>
    /// No fields are kept; every method gets its service through GetService on each call.
    /// </summary>
    public static class AnaliticSigns
    {
        /// <summary>
        /// Reads sign values for one sign code and a set of object keys. On success the reply's D
        /// is replaced in place by an unpacked DataSet. On a failed reply D is returned untouched.
        /// </summary>
        public static ServerResult LoadSigns(string code, string[] links)
        { 
            try
            {
                ClientLogger.Debug("Получение списка аналитических признаков через Web-сервис");
                // When S is false the connection result itself is returned, so callers see
                // connection failures and service failures through the same ServerResult checks.
                ServerGetResult serv = ServiceWrapper.GetService(KSCommon.SmartClientSettings.ConnectionString);
                if (!serv.S)
                {
                    return serv;
                }

                // The service returns the sign data packed as bytes in D, and the code and links
                // are passed through unchanged.
                ServerQueryResult resAsByteArr = serv.Service.GetDocsSigns(KSCommon.SmartClientSettings.ConnectionString, code, links);
                
                if (!resAsByteArr.S)
                {
                    ClientLogger.Error(String.Format("Ошибка на сервисе при получении аналитических признаков. {0}", resAsByteArr.L));
                    return resAsByteArr;
                }
                else
                {
                    // After this line a successful result carries a DataSet in D rather than
                    // bytes, so callers must read D as a DataSet.
                    resAsByteArr.D = Misc.UnPackData<DataSet>(resAsByteArr.D as byte[]);
                }
                return resAsByteArr;
            }
            catch (Exception ex)
            {
                ClientLogger.Error("Ошибка получения значений аналитических признаков через Web-сервис", ex);
                // Exceptions are not rethrown: callers get a result object with null data and must
                // check S instead of catching.
                return ServiceWrapper.GetResultObject(null, ex);
            }
        }

        /// <summary>
        /// Сохранение значения аналитического признака через веб-сервис  
        /// </summary>
        /// <param name="code">код аналитического признака</param>
        /// <param name="links">ключ объекта</param>
        /// <param name="checks">массив значений аналитического признака</param>
        /// <returns>признак успешного выполнения операции</returns> 
        public static ServerResult SaveSigns(string code, string[] links, string[][] checks)
        {
            try
            {
                ClientLogger.Debug("Cохранение значения аналитических признаков через Web-сервис");
                ServerGetResult serv = ServiceWrapper.GetService(KSCommon.SmartClientSettings.ConnectionString);
                if (!serv.S)
                {
                    return serv;
                }

                // The jagged checks array is forwarded unchanged. The reply is returned whether or
                // not S is set, and a false S only adds a log entry.
                ServerQueryResult res = serv.Service.SetDocsSigns(KSCommon.SmartClientSettings.ConnectionString, code, links, checks);
                
                if (!res.S)
                {
                    ClientLogger.Error(String.Format("Ошибка на сервисе при сохранении аналитических признаков. {0}", res.L));
                }
                return res;
            }
            catch (Exception ex)
            {
                ClientLogger.Error("Ошибка сохранения значений аналитических признаков через Web-сервис", ex);
                return ServiceWrapper.GetResultObject(null, ex);
            } 
        }

        /// <summary>
        /// Автоматическая простановка(откат) аналитических признаков через веб-сервис 
        /// </summary>
        /// <param name="links">ключи объектов</param>
        /// <param name="operMode">режим выполнения операции</param>
        /// <returns>признак успешного выполнения операции</returns>
        private static ServerResult RunSignsByWebService(string[] links, bool undoMode)
        {
            try
            {
                // undoMode only chooses the log text here. The same AutoSetDocsSigns call is made
                // in both modes, with the flag passed on.
                if (undoMode)
                {
                    ClientLogger.Debug("Откат автоматической простановки значений аналитических признаков через Web-сервис");
                }
                else
                {
                    ClientLogger.Debug("Автоматически проставляем значения аналитических признаков через Web-сервис");
                }
                ServerGetResult serv = ServiceWrapper.GetService(KSCommon.SmartClientSettings.ConnectionString);
                if (!serv.S)
                {
                    return serv;
                }

                // The undoMode flag sent to the service decides between setting signs and rolling
                // them back.
                ServerQueryResult res = serv.Service.AutoSetDocsSigns(KSCommon.SmartClientSettings.ConnectionString, links,undoMode);
           
                if (!res.S)
                {
                    ClientLogger.Error(String.Format("Ошибка на сервисе при автоматической простановке аналитических признаков{0}", res.L));
                }
                return res;
            }
            catch (Exception ex)
            {
                ClientLogger.Error("Ошибка автоматической простановки(отмены) аналитических признаков через Web-сервис", ex);
                return ServiceWrapper.GetResultObject(null, ex);
            }
        }

        /// <summary>
        /// Выполнение автоматической простановки(отката) аналитических признаков
        /// </summary>
        /// <param name="docList">список документов</param>
        /// <param name="links">ключи объектов</param>
        /// <param name="undoMode">режим выполнения операции</param>
        /// <returns>признак успешного выполнения операции</returns>
        public static ServerResult RunSigns(DocumentList docList, string[] links, bool undoMode)
        {
            // docList is checked before any dialog, so a null list throws even when links were
            // supplied.
            if (docList == null)
                throw new ArgumentNullException("docList", "Не инициализирован список документов.");
            // A null links array means nothing is selected. The user is asked whether to process
            // all documents, and any answer but Yes returns null without calling the service. When
            // links are given, the other branch asks for confirmation and returns null only on No.
            if (links == null)
            {
                if (MessageBox.Show("Документы не выбраны. Проставить аналитические признаки для всех документов",
                    "Ошибка",
                    MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != DialogResult.Yes)
                    return null;
                // GetAllLinks returns the keys as one comma-separated string. If it is empty, an
                // error box is shown and null is returned.
                string allLinks = docList.GetAllLinks();
                if (Misc.IsStringEmpty(allLinks))
                {
                    MessageBox.Show("Нет документов для выбора",
                        "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return null;
                }
                // For example, "7,9,12" becomes {"7","9","12"}; Split does not trim spaces around
                // keys.
                links = allLinks.Split(',');
            }
            else
                if (MessageBox.Show("Проставить аналитические признаки для выбранных документов",
                    "Внимание",
                    MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.No)
                    return null;
            // Only the logging and the helper call sit inside this try. Exceptions from the
            // dialogs or GetAllLinks above reach the caller.
            try
            {
                if (undoMode)
                {
                    ClientLogger.Debug("Откат автоматической простановки значений аналитических признаков");
                }
                else
                {
                    ClientLogger.Debug("Автоматически проставляем значения аналитических признаков");
                }
                // The helper catches its own exceptions, so a service failure comes back as a
                // result object rather than landing in this catch.
                return RunSignsByWebService(links, undoMode);
            }
            catch (Exception ex)
            {
                ClientLogger.Error("Ошибка автоматической простановки(отмены) аналитических признаков. ", ex);
                return ServiceWrapper.GetResultObject(null, ex);
            }
        }

        /// <summary>
        /// Сброс аналитических признаков через веб-сервис 
        /// </summary>
        /// <param name="links">ключи объектов</param>
        /// <returns>признак успешного выполнения операции</returns>
        private static ServerResult ResetSignsByWebService(string[] links)
        {
            try
            {
                ClientLogger.Debug("Сброс аналитических признаков через web-сервис");
                ServerGetResult serv = ServiceWrapper.GetService(KSCommon.SmartClientSettings.ConnectionString);
                if (!serv.S)
                {
                    return serv;
                }

                // Unlike the auto-set call, reset takes only the keys and has no mode flag.
                ServerQueryResult res = serv.Service.ResetDocsSigns(KSCommon.SmartClientSettings.ConnectionString,links);
           
                if (!res.S)
                {
                    ClientLogger.Error(String.Format("Ошибка на сервисе при сбросе аналитических признаков{0}", res.L));
                }
                return res;
            }
            catch (Exception ex)
            {
                ClientLogger.Error("Ошибка сброса значений аналитических признаков через Web-сервис", ex);
                return ServiceWrapper.GetResultObject(null, ex);
            }
        }

        /// <summary>
        /// Выполнение сброса аналитических признаков
        /// </summary>
        /// <param name="docList">список документов</param>
        /// <param name="links">ключи объектов</param>
        /// <returns>признак успешного выполнения операции</returns>
        public static ServerResult ResetSigns(DocumentList docList, string[] links)
        {
            // Follows RunSigns step for step: null check, choice of keys with confirmation, then
            // the helper call. Null again means cancelled or no documents.
            if (docList == null)
                throw new ArgumentNullException("docList", "Не инициализирован список документов.");
            if (links == null)
            {
                // Only Yes continues. Closing the box or answering No returns null.
                if (MessageBox.Show("Документы не выбраны. Сбросить аналитические признаки для всех документов?",
                    "Ошибка",
                    MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != DialogResult.Yes)
                    return null;
                string allLinks = docList.GetAllLinks();
                if (Misc.IsStringEmpty(allLinks))
                {
                    MessageBox.Show("Нет документов для выбора",
                        "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return null;
                }
                // Same splitting as in RunSigns: each comma-separated key becomes one array
                // element.
                links = allLinks.Split(',');
            }
            else
                if (MessageBox.Show("Сбросить аналитические признаки для выбранных документов?",
                    "Внимание",
                    MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.No)
                    return null;
            // The dialogs above are outside this try, so only failures from logging or the helper
            // are converted here.
            try
            {
                ClientLogger.Debug("Сбрасываем значения аналитических признаков");
                return ResetSignsByWebService(links);
            }
            catch (Exception ex)
            {
                ClientLogger.Error("Ошибка сброса значений аналитических признаков.", ex);
                return ServiceWrapper.GetResultObject(null, ex);
            }
        }
    }
}
