/*
 * Keeps the user's default personal account as three pieces of state: the record stored on the
 * server (m_link), the record currently chosen in the client (m_newLink) and the number shown for
 * it (m_account). It also holds the records of all accounts available to the user. The state is
 * filled either from the object cache through LoadCached or from the service through
 * GetFromWebService, and both go through Apply, which makes the chosen record equal to the stored
 * one. SetAccount and SelectAccount change only the chosen record and number, checking them
 * against the rows of ComplexData. SaveToServer then writes the chosen record in the background
 * only when it differs from the stored one, and raises Saved in every case once it has finished.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using KSCommon.Services;
using VALSANO.Web.SmartBudget.DocumentClasses;
using VALSANO.Web.SmartBudget.Interfaces;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.KSCommon;
using VALSANO.Web.SmartBudget.KSPrimary;
using VALSANO.Web.SmartBudget.Service;

namespace VALSANO.Web.SmartBudget.Classes
{
    /// <summary>
    /// Лицевой счет по умолчанию пользователя (настройка NASTR_DEFAULT_PERSONAL_ACCOUNT). С сервера
    /// (GDfAcc) приходит массив: запись счета по умолчанию, его номер, затем записи доступных
    /// счетов; записывается StDfAcc. Кэшируется под именем "defaultPA".
    /// </summary>
    public class PersonalAccount : IManagableObject, ICacheable, IGetable, ILoadResult
    {
        #region Поля

        /// <summary>
        /// Code of the dictionary that SelectAccount opens to pick an account.
        /// </summary>
        private const string DICTIONARY_CODE = "DICTIONARY_PERSONAL_ACCOUNT";

        /// <summary>
        /// Запись счета по умолчанию на сервере
        /// </summary>
        private string m_link = "";
        /// <summary>
        /// Выбранная запись счета
        /// </summary>
        private string m_newLink = "";
        /// <summary>
        /// Номер выбранного счета
        /// </summary>
        private string m_account = "";
        /// <summary>
        /// Записи доступных пользователю счетов
        /// </summary>
        private string[] m_links = new string[0];

        /// <summary>
        /// Exposed through IsCacheable; it is true by default, so the object takes part in the
        /// cache unless a caller turns it off.
        /// </summary>
        private bool m_isCacheable = true;

        #endregion

        /// <summary>
        /// Сохранение на сервер закончено
        /// </summary>
        public event SavedHandler Saved;

        #region Счет

        /// <summary>
        /// Номер выбранного счета (пусто - счет по умолчанию не задан)
        /// </summary>
        public string Account
        {
            get { return m_account; }
        }

        /// <summary>
        /// Выбирает счет по введенному номеру. Возвращает номер выбранного счета: прежний, если
        /// такого счета у пользователя нет.
        /// </summary>
        public string SetAccount(string account)
        {
            // Null input and whitespace-only input are treated alike, as an empty number.
            string text = account == null ? "" : account.Trim();
            if (text.Length == 0)
            {
                // An empty number clears the choice; if the server still holds an account,
                // SaveToServer will then send an empty record as the new default.
                m_newLink = "";
                m_account = "";
                return m_account;
            }
            DataRow row = FindAccount("caccount", text);
            if (row == null)
            {
                // When the number is unknown, the previous choice stays in place and is returned
                // unchanged.
                MessageBox.Show(string.Format("Лицевой счет {0} не найден среди счетов пользователя.", text), "Внимание",
                                MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return m_account;
            }
            // The record and the number are both taken from the matched row, so they always
            // describe the same account.
            m_newLink = row["account"].ToString();
            m_account = row["caccount"].ToString();
            return m_account;
        }

        /// <summary>
        /// Выбор счета из справочника лицевых счетов. true - счет выбран.
        /// </summary>
        public bool SelectAccount()
        {
            // The dictionary opens with the currently chosen record preselected.
            Dictionary dictionary = Dictionary.PrepareDictionary(DICTIONARY_CODE, m_newLink);
            if (!dictionary.GetDictionaryWithProgress())
            {
                ClientLogger.Error(string.Format("Не инициализированный справочник [{0}]", DICTIONARY_CODE));
                return false;
            }
            if (!dictionary.Show())
                return false;

            string[] links = dictionary.SelectedLinks;
            // Only the first selected record is used; an empty selection leaves the current choice
            // untouched.
            if (links == null || links.Length == 0 || Misc.IsStringEmpty(links[0]))
                return false;

            // A record picked in the dictionary is accepted only if it is among the account rows
            // of ComplexData.
            DataRow row = FindAccount("account", links[0]);
            if (row == null)
            {
                MessageBox.Show("Выбранный счет не принадлежит организации пользователя.", "Внимание",
                                MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            m_newLink = row["account"].ToString();
            m_account = row["caccount"].ToString();
            return true;
        }

        /// <summary>
        /// Счет пользователя по значению колонки (account - запись, caccount - номер) из данных
        /// комплекса; null - такого счета нет
        /// </summary>
        private static DataRow FindAccount(string column, string value)
        {
            // ComplexData is loaded on demand: the first lookup starts its load through an
            // ObjectManager, and later lookups reuse the loaded set.
            if (!ComplexData.Loaded)
            {
                ObjectManager manager = ObjectManager.PrepareManager(new ComplexData());
                if (manager != null)
                    manager.Load();
            }
            DataSet ds = ComplexData.Data;
            // Missing data, or a first table without the searched column, yields null; callers
            // treat that as an account that was not found.
            if (ds == null || ds.Tables.Count == 0 || !ds.Tables[0].Columns.Contains(column))
                return null;
            foreach (DataRow row in ds.Tables[0].Rows)
            {
                // Both sides are trimmed and compared case-sensitively; null cells never match,
                // and the first matching row wins.
                if (row[column] != DBNull.Value && row[column].ToString().Trim() == value.Trim())
                    return row;
            }
            return null;
        }

        #endregion

        #region Сохранение

        /// <summary>
        /// Записывает выбранный счет на сервер в фоне, если он изменился; по окончании - событие
        /// Saved
        /// </summary>
        public void SaveToServer()
        {
            // Nothing has changed since the last load or save, yet Saved is still raised, so
            // subscribers always get exactly one notification per call.
            if (m_newLink == m_link)
            {
                OnSaved(OperationResult.None);
                return;
            }
            // The old and new records are copied into the argument array at this point, so
            // SaveWorkHandler works on the values from the moment of the call.
            Utils.StartToWork(SaveWorkHandler, SaveCompleteHandler, new[] { m_link, m_newLink });
        }

        private static void SaveWorkHandler(object sender, DoWorkEventArgs e)
        {
            // values[0] is the stored record and values[1] is the chosen one, in the order set by
            // SaveToServer.
            string[] values = (string[])e.Argument;
            ServerGetResult gsr = ServiceWrapper.GetService(SmartClientSettings.ConnectionString);
            // When gsr.S is false, the result is false and nothing is sent to SetDefaultAccount.
            if (!gsr.S)
            {
                ClientLogger.Error(string.Format("Ошибка сохранения лицевого счета по умолчанию. {0}", gsr.L));
                e.Result = false;
                return;
            }
            ServerQueryResult res = gsr.Service.SetDefaultAccount(SmartClientSettings.ConnectionString, values[0], values[1]);
            if (!res.S)
                ClientLogger.Error(string.Format("Ошибка сохранения лицевого счета по умолчанию. {0}", res.L));
            // SaveCompleteHandler reads this boolean to decide between success and error.
            e.Result = res.S;
        }

        private void SaveCompleteHandler(object sender, RunWorkerCompletedEventArgs e)
        {
            // An exception thrown in SaveWorkHandler arrives here as e.Error; reading e.Result in
            // that case throws, so the condition below checks e.Error first.
            if (e.Error != null)
                ClientLogger.Error("Ошибка сохранения лицевого счета по умолчанию.", e.Error);
            if (e.Error != null || !(bool)e.Result)
            {
                OnSaved(OperationResult.Error);
                return;
            }
            // The stored record follows the chosen one only after a successful write, so a failed
            // save leaves the change pending and a later SaveToServer sends it again.
            m_link = m_newLink;
            // The cache is rewritten so that the next start from cache sees the new default
            // without asking the server.
            ObjectManager.SaveAsObjectCache(this, ToCacheData());
            OnSaved(OperationResult.None);
        }

        private void OnSaved(OperationResult result)
        {
            // Copying the delegate to a local first avoids a race with a subscriber removing
            // itself between the check and the call.
            SavedHandler handler = Saved;
            if (handler != null)
                handler(this, result);
        }

        #endregion

        #region Данные сервера

        /// <summary>
        /// Данные в виде ответа сервера: запись и номер счета по умолчанию, записи доступных счетов
        /// </summary>
        private string[] ToCacheData()
        {
            // The layout matches what Apply reads: for example, three available records give an
            // array of five, [stored record, number, r1, r2, r3].
            string[] data = new string[m_links.Length + 2];
            data[0] = m_link;
            data[1] = m_account;
            m_links.CopyTo(data, 2);
            return data;
        }

        private bool Apply(string[] data)
        {
            // Fewer than two entries is rejected; exactly two entries gives an empty list of
            // available records.
            if (data == null || data.Length < 2)
                return false;
            m_link = data[0] ?? "";
            // After loading there is no pending change, so SaveToServer does nothing until another
            // account is chosen.
            m_newLink = m_link;
            m_account = data[1] ?? "";
            m_links = new string[data.Length - 2];
            Array.Copy(data, 2, m_links, 0, m_links.Length);
            return true;
        }

        #endregion

        #region IManagableObject, ICacheable

        public string GetSaveId()
        {
            return "defaultPA";
        }

        public object LoadCached(object data)
        {
            // Invalid cached data makes this return null instead of the data.
            return Apply(data as string[]) ? data : null;
        }

        public bool IsDownloadForced
        {
            // Returns true whenever SmartClientSettings.ForceComplexSettings is set.
            get { return SmartClientSettings.ForceComplexSettings; }
        }

        public bool IsCacheable
        {
            get { return m_isCacheable; }
            set { m_isCacheable = value; }
        }

        public Type[] GetSerializeTypes()
        {
            // The cached payload is the string array built by ToCacheData.
            return new[] { typeof(string[]) };
        }

        #endregion

        #region IGetable, ILoadResult

        public ServerResult GetFromWebService(KSSmartService service)
        {
            ServerQueryResult res = service.GetDefaultAccount(SmartClientSettings.ConnectionString);
            if (!res.S)
                return res;
            string[] data = res.D as string[];
            // The response is applied to this object before it is returned, so the state is
            // current even before it is cached.
            if (!Apply(data))
                return ServiceWrapper.GetResultObject(null, false, "Получен неверный лицевой счет по умолчанию.", "Пустой ответ GDfAcc");
            return ServiceWrapper.GetResultObject(data, true);
        }

        public ServerResult LoadResult { get; set; }

        #endregion
    }
}
