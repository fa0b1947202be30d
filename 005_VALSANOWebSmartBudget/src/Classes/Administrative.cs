using System;
using System.Data;
using System.Windows.Forms;
using KSCommon.Services;
using VALSANO.Web.SmartBudget.Forms;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.KSCommon;
using VALSANO.Web.SmartBudget.KSPrimary;

namespace VALSANO.Web.SmartBudget.Classes
{
    /// <summary>
    /// Административные операции комплекса на сервере (MW, RmPf): сброс кэша клиентов, очистка
    /// временных файлов сервиса, проверка и удаление первичных файлов, которых нет в базе
    /// </summary>
    public static class Administrative
    {
        /// <summary>
        /// Выполняет отмеченные административные операции. Найденные при проверке первичные
        /// файлы без записей в базе показываются в окне удаления.
        /// </summary>
        /// <param name="clearCache">сбросить кэш клиентов (счетчик версии кэша)</param>
        /// <param name="clearTemp">очистить временные файлы сервиса</param>
        /// <param name="checkPrimary">проверить первичные файлы</param>
        public static void ExecOpers(bool clearCache, bool clearTemp, bool checkPrimary)
        {
            ServerQueryResult result;
            Cursor cursor = Cursor.Current;
            try
            {
                Cursor.Current = Cursors.WaitCursor;
                ServerGetResult gsr = ServiceWrapper.GetService(SmartClientSettings.ConnectionString);
                if (CommonUtils.ShowErrMsg(gsr, "Ошибка выполнения административных операций. "))
                    return;
                result = gsr.Service.MakeWork(SmartClientSettings.ConnectionString, clearCache, clearTemp, checkPrimary);
            }
            catch (Exception ex)
            {
                ClientLogger.Error("Ошибка выполнения административных операций.", ex);
                MessageBox.Show(string.Format("Ошибка выполнения административных операций.\r\n{0}", ex.Message), "Ошибка",
                                MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            finally
            {
                Cursor.Current = cursor;
            }

            if (CommonUtils.ShowErrMsg(result, "Ошибка выполнения административных операций. "))
                return;

            DataSet files = null;
            if (checkPrimary && result.D is byte[])
                files = Misc.UnPackData<DataSet>((byte[])result.D);

            if (files == null || files.Tables.Count == 0 || files.Tables[0].Rows.Count == 0)
            {
                MessageBox.Show(checkPrimary
                                    ? "Операции выполнены. Первичных файлов, которых нет в базе, не найдено."
                                    : "Операции выполнены.",
                                "Администрирование", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            using (FormPrimaryTree form = new FormPrimaryTree(files))
            {
                form.ShowDialog();
            }
        }

        /// <summary>
        /// Удаляет первичные файлы на сервере
        /// </summary>
        /// <param name="paths">пути файлов относительно папки первичных файлов</param>
        /// <returns>true - файлы удалены</returns>
        public static object RemovePrimaries(string[] paths)
        {
            ServerGetResult gsr = ServiceWrapper.GetService(SmartClientSettings.ConnectionString);
            if (!gsr.S)
            {
                ClientLogger.Error(string.Format("Ошибка удаления первичных файлов. {0}", gsr.L));
                return false;
            }
            ServerQueryResult result = gsr.Service.RemovePrimaryFiles(Misc.SerializeAndCompress(paths));
            if (!result.S)
                ClientLogger.Error(string.Format("Ошибка удаления первичных файлов. {0}", result.L));
            return result.S;
        }
    }
}
