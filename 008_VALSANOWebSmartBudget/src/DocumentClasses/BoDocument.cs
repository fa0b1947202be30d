/*
 * Document that shows account state and computes it through the server. FillDocument puts the
 * default personal account into the account field and validates it so its name is loaded. Evaluate
 * builds a query from the schema's select command by replacing field placeholders with the
 * document's current values, raises BeforeEvaluate and hands the query to a background job. The
 * completion handler stores the returned data set in m_stateData and raises AfterEvaluate.
 * BindGrid binds whatever m_stateData holds at that moment and then shows only the grid-type
 * columns that the schema describes.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.ComponentModel;

using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;
using ColumnStyle = Infragistics.Win.UltraWinGrid.ColumnStyle;
using DateTimeConverter = VALSANO.Web.SmartBudget.KSPrimary.DateTimeConverter;
using Infragistics.Win.UltraWinTree;

using VALSANO.Web.SmartBudget.KSPrimary;
using VALSANO.Web.SmartBudget.Classes;
using VALSANO.Web.SmartBudget.Interfaces;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.KSCommon;
using VALSANO.Web.SmartBudget.Service;

using KSCommon.Services;

namespace VALSANO.Web.SmartBudget.DocumentClasses
{
    /// <summary>
    /// Класс документов, содежащих данные о состоянии на счете.
    /// </summary>
    public class BoDocument : Document
    {
        #region Переменные

        /// <summary>
        /// Следующие переменные с данными о состоянии по всем лицевым
        /// </summary>
        private DataSet m_stateData;        

        #endregion

        #region События

        /// <summary>
        /// Событие, которое вызывается перед началом выполнения запроса
        /// </summary>
        public event EventHandler BeforeEvaluate;

        /// <summary>
        /// Событие, которое вызывается, когда вычисление закончено
        /// </summary>
        public event EventHandler AfterEvaluate;

        #endregion

        #region Конструктор

        /// <summary>
        /// Конструктор класса.
        /// </summary>
        /// <param name="schema">Модель справочника</param>
        public BoDocument(IDocumentSchema schema) : base(schema, "0", null)
        {
        }

        #endregion

        #region Методы

        /// <summary>
        /// Метод подставляет лицевой счет по умолчанию в документ. Если счет был только один, то подставляется он,
        /// в противном случае счет по умолчанию подставляется в документ.
        /// </summary>
        public override void FillDocument()
        {
            base.FillDocument();
            // Берем описание поля для заполнения
             ColumnDescription accCol = null;
            // Looks for the account field by its object code, compared case-insensitively; the
            // first match wins.
            foreach (ColumnDescription d in Schema.ControlsList)
            {
                if (d.ObjCode.Equals("column_doc_bo_exec_account", StringComparison.InvariantCultureIgnoreCase))
                {
                    accCol = d;
                    break;
                }
            }
            // Если не получилось, то выходим, т.к. надо заполнять как-то наугад.
            if (accCol == null)
            {
                return;
            }
            // Определяем аккаунт по умолчанию
            PersonalAccount acc = new PersonalAccount();
            // If no manager can be prepared for the account object, Load is skipped and the
            // account keeps its constructed values, so the empty check below decides whether to
            // fill.
            ObjectManager manager = ObjectManager.PrepareManager(acc);
            if (manager != null)
            {
                manager.Load();
            }
            // Если счетов нет, то заполнять не будем
            if (Misc.IsStringEmpty(acc.Account))
            {
                return;
            }
            // Устанваливаем значеие по умолчанию
            DataCoordinates coord = new DataCoordinates(accCol.Alias, accCol.FieldData);
            base.SetValue(coord, acc.Account);
            // Подгружаем наименование счета из справочника
            OnValidate(coord, acc.Account);
        }
        
        /// <summary>
        /// Метод, подсчитывающий состояние на счетах.
        /// </summary>
        public void Evaluate()
        {
            // The whole command is lower-cased before substitution, so placeholders built from
            // object codes match regardless of case; substituted values keep their own case
            // because they are inserted afterwards. An empty command is logged and nothing runs.
            string cmd = ((BoDocumentSchema)Schema).SelectRecordsMethodSQL.ToLower();
            if (Misc.IsStringEmpty(cmd))
            {
                ClientLogger.Error("Не задана комманда выборки данных для подсчета БО");
                return;
            }
            // Подставляем в команду фильтра начало даты
            string objStart;
            string objEnd;
            foreach (ColumnDescription col in Schema.ControlsList)
            {
                // Grid-type descriptions (gc_ prefix) are only used later to label result columns,
                // so they are never substituted.
                if (col.AspType.StartsWith("gc_"))
                    continue;
                // Each input field has two placeholders: [code.text] takes the value from the data
                // column and [code.value] the value from the key column; for an object code
                // Acc_From they are [acc_from.text] and [acc_from.value].
                objStart = string.Format("[{0}.text]", col.ObjCode).ToLower();
                objEnd = string.Format("[{0}.value]", col.ObjCode).ToLower();
                if (!cmd.Contains(objStart) && !cmd.Contains(objEnd))
                    continue;
                DataCoordinates dataCoors = new DataCoordinates(col.Alias, col.FieldData);
                if (col.AspType.Equals("webdatechooser", StringComparison.InvariantCultureIgnoreCase))
                {
                    string value = GetText(dataCoors);
                    if (!Misc.IsStringEmpty(value) && !Misc.IsStringsEqual(value, "null"))
                    {
                        // Dates are parsed from the field text, converted to the database date
                        // format and wrapped in single quotes; text that DateTime.Parse cannot
                        // read throws here and stops Evaluate.
                        string d = DateTimeConverter.ConvertDBDate(DateTime.Parse(value));
                        cmd = cmd.Replace(objStart, string.Format("'{0}'", d));
                    }
                    dataCoors.Field = col.FieldKey;
                    value = GetText(dataCoors);
                    if (!Misc.IsStringEmpty(value) && !Misc.IsStringsEqual(value, "null"))
                    {
                        cmd = cmd.Replace(objEnd, string.Format("'{0}'", DateTimeConverter.ConvertDBDate(DateTime.Parse(value))));
                    }
                }
                else
                {
                    string value = GetText(dataCoors);
                    if (!Misc.IsStringEmpty(value) && !Misc.IsStringsEqual(value, "null"))
                    {
                        // Other values are inserted as they are, with embedded single quotes
                        // doubled; no quotes are added around them, so the command itself must
                        // supply them where a string literal is needed.
                        cmd = cmd.Replace(objStart, value.Replace("'", "''"));
                    }
                    dataCoors.Field = col.FieldKey;
                    value = GetText(dataCoors);
                    if (!Misc.IsStringEmpty(value) && !Misc.IsStringsEqual(value, "null"))
                    {
                        cmd = cmd.Replace(objEnd, value.Replace("'", "''"));
                    }
                }
            }
            // An empty or null-text field leaves its placeholder untouched, and any remaining
            // bracket aborts with a prompt to fill the fields; a bracket in the command text
            // itself or inside a substituted value has the same effect.
            if (cmd.IndexOf('[') != -1)
            {
                MessageBox.Show("Заполните необходимые поля.", "Сообщение", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }
            // BeforeEvaluate is raised only once the command is complete, so listeners never see
            // an aborted evaluation start.
            if(BeforeEvaluate != null)
                BeforeEvaluate(this, EventArgs.Empty);
            // Тут добавляем в очередь на выполнение
            Utils.StartToWork(calculate_DoWork, calculate_RunWorkerCompleted, cmd);
        }

        /// <summary>
        /// Runs the query passed as the work argument and always leaves a ServerResult in e.Result,
        /// whether the call succeeded, reported an error or threw, so the completion handler has
        /// one shape to check.
        /// </summary>
        private static void calculate_DoWork(object sender, DoWorkEventArgs e)
        {
            string value = e.Argument as string;
            ClientLogger.Debug(string.Format("Пытаемся вычислить состояние БО [{0}]", value));
            try
            {
                ServerResult sr = CommonUtils.GetDataSet(value);
                e.Result = sr;
                if (sr.S)
                {
                    ServerQueryResult queryResult = (ServerQueryResult)sr;
                    // Re-casting D means any payload that is not a DataSet becomes null before it
                    // reaches the completion handler.
                    queryResult.D = queryResult.D as DataSet;
                    ClientLogger.Debug("Состояние БО загружено через сервис");
                }
                else
                {
                    ClientLogger.Error("Ошибка на сервисе при рассчете БО. " + sr.L);
                }
            }
            catch (Exception ex)
            {
                ClientLogger.Error("Ошибка получения рассчитанных данных для состояния БО", ex);
                e.Result = ServiceWrapper.GetResultObject(null, ex);
            }
        }

        /// <summary>
        /// Failure or a missing result clears m_stateData, so a grid bound afterwards gets no data
        /// instead of the previous evaluation's; AfterEvaluate is raised in both cases, before the
        /// error message is shown.
        /// </summary>
        void calculate_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {            
            ServerResult result = e.Result as ServerResult;
            if (result == null || !result.S)
            {
                 m_stateData = null;
            }
            else
            {
                m_stateData = ((ServerQueryResult)result).D as DataSet;
            }
            if(AfterEvaluate != null)
                AfterEvaluate(this, EventArgs.Empty);
            CommonUtils.ShowErrMsg(result, "Произошла ошибка при получении информации. ");
        }

        /// <summary>
        /// Привязка таблицы с данными о состоянии счетов по лицевым к гриду.
        /// </summary>
        /// <param name="ultraGrid">Грид, к которому необходимо привязать таблицу с данными</param>
        public void BindGrid(UltraGridBase ultraGrid)
        {
            if (ultraGrid == null)
            {
                throw new ArgumentNullException("ultraGrid", "Не инициализирован грид.");
            }
            ultraGrid.DataSource = m_stateData;
            AdjustColumns(ultraGrid);
        }
        
        #endregion

        #region Вспомогательные методы
        
        /// <summary>
        /// Процедура корректирует колонки для грида.
        /// </summary>
        /// <param name="ultraGrid">Модель грида, колонки которого надо подправить.</param>
        private void AdjustColumns(UltraGridBase ultraGrid)
        {
            // Every column is hidden first so that only columns matched by a grid-type description
            // become visible; this method and HideAllColumns use the first band only.
            HideAllColumns(ultraGrid);
            UltraGridBand band = ultraGrid.DisplayLayout.Bands[0];
            band.Override.SummaryFooterCaptionVisible = DefaultableBoolean.False;
            foreach (ColumnDescription col in Schema.ControlsList)
            {
                // A description is matched to a result column by its data column name, and its
                // title becomes the header; result columns with no such description stay hidden.
                if (col.AspType.StartsWith("gc_") && band.Columns.IndexOf(col.FieldData) > -1)
                {
                    band.Columns[col.FieldData].Header.Caption = col.Title;
                    band.Columns[col.FieldData].Hidden = false;
                }
            }
        }

        private static void HideAllColumns(UltraGridBase ultraGrid)
        {
            foreach (UltraGridColumn col in ultraGrid.DisplayLayout.Bands[0].Columns)
            {
                col.Hidden = true;
                // Decimal columns are shown with the n pattern in the current culture, for example
                // 1234.5 as 1,234.50 under an English culture.
                if (col.DataType == Type.GetType("System.Decimal"))
                {
                    col.Style = ColumnStyle.Double;
                    col.FormatInfo = System.Globalization.NumberFormatInfo.CurrentInfo;
                    col.Format = "n";
                }
            }
        }
        #endregion


    }
}
