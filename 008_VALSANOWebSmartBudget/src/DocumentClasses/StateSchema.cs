/*
 * Account-state document model built entirely in code, with no field descriptions taken from the
 * server or the cache. Both GetFromWebService and LoadCached end in InitModel, which creates an
 * empty values table named data, a fixed list of four controls and one relation on that table
 * keyed by ACCOUNT. The controls are a calculate button, an account box whose lookup fills the
 * account and correspondent columns, a correspondent box and a date chooser.
 */
using System.Collections.Generic;
using System.Data;

using VALSANO.Web.SmartBudget.KSPrimary;
using VALSANO.Web.SmartBudget.KSCommon;
using VALSANO.Web.SmartBudget.Classes;

using KSCommon.Services;

namespace VALSANO.Web.SmartBudget.DocumentClasses
{
    /// <summary>
    /// Класс описывает модель документа состояния счета
    /// </summary>
    public class StateSchema : DocumentSchema
    {
        #region Константы

        /// <summary>
        /// Код объекта модели документа состояния счета
        /// </summary>
        public const string STATE_OBJECT_CODE = "LOCAL_STATE_OBJECT";

        /// <summary>
        /// Первая таблица в DataSet'е. Так как это мелочь, то препочтем по коду обратиться в любой другой момент, а не алиас, его знать не будем.
        /// </summary>
        private const string FIRST_TABLE = "data";
        /// <summary>
        /// Название колонки в доке, где задавать код кнопки
        /// </summary> 
        private const string DOC_LINK_COL = "LINK";
        /// <summary>
        /// Название колонки в доке, где задавать значение счета
        /// </summary> 
        private const string DOC_BACC_COL = "BACCOUNT";
        /// <summary>
        /// Название колонки в доке, где задавать значение счета
        /// </summary> 
        private const string DOC_ACC_COL = "ACCOUNT";
        /// <summary>
        /// Название колонки в доке, где задавать значение названия счета
        /// </summary> 
        private const string DOC_CACC_COL = "CACCOUNT";
        /// <summary>
        /// Название колонки в доке, где задавать значение корреспондента
        /// </summary> 
        private const string DOC_CORRN_COL = "CORR_N";
        /// <summary>
        /// Название колонки в доке, где задавать значение корреспондента
        /// </summary> 
        private const string DOC_CORR_COL = "CORR";
        /// <summary>
        /// Название колонки в доке, где задавать значение даты, на которую будем получать информацию
        /// </summary> 
        private const string DOC_DATE_COL = "DATE";
        /// <summary>
        /// Массив из колонок в таблице.
        /// </summary>
        private readonly string[] DOC_ALL_COLUMNS = new string[]
        {DOC_LINK_COL, DOC_BACC_COL, DOC_ACC_COL, DOC_CACC_COL, DOC_CORRN_COL, DOC_CORR_COL, DOC_DATE_COL};
        #endregion

        #region Конструкторы

        /// <summary>
        /// Конструктор класса.
        /// </summary>
        public StateSchema() : base(STATE_OBJECT_CODE)
        {

        }

        #endregion

        #region Методы

        /// <summary>
        /// Метод, инициализирующий модель
        /// </summary>
        /// <param name="service">Веб-сервис</param>
        public override ServerResult GetFromWebService(KSSmartService service)
        {
            // No service call is made: a successful result with an empty ObjectSchema is returned,
            // and the model is built locally.
            ServerQueryResult result = new ServerQueryResult();
            result.S = true;
            result.D = new ObjectSchema();
            InitModel(null);
            return result;
        }

        /// <summary>
        /// Метод, загружающий модель из OBJECT кэша.
        /// </summary>
        /// <param name="data">Данные из кэша</param>
        public override object LoadCached(object data)
        {
            // The cached object only passes through: InitModel ignores it and returns it, and
            // anything that is not an ObjectSchema becomes null.
            return InitModel(data as ObjectSchema);
        }

        /// <summary>
        /// Метод, инициализирующий модель.
        /// </summary>
        /// <param name="schemaObject">Описание модели</param>
        protected override object InitModel(ObjectSchema schemaObject)
        {
            // Values and controls are rebuilt from scratch on every call.
            m_documentValues = GetDocumentValues();
            // There are no table schemas for this model; the object link is empty, and the code
            // and name are fixed.
            m_tableSchemas = null;
            m_objectLink = "";
            m_objectCode = STATE_OBJECT_CODE;
            m_objectName = "Состояние счета";
            m_controlList = GetControls();
            // Relations are initialised from an empty table before the single relation for the
            // data table, keyed by the ACCOUNT column, is added.
            base.InitRelations(new DataTable());
            Relations.Add(new Relation(FIRST_TABLE, 0, DOC_ACC_COL, "1"));
            // The argument is returned unchanged, which is null when called from
            // GetFromWebService.
            return schemaObject;
        }

        /// <summary>
        /// Builds a one-table set named data with the seven document columns as strings, except
        /// DATE.
        /// </summary>
        private DataSet GetDocumentValues()
        {
           
            DataSet ds = new DataSet();
            // Получаем документ
            DataTable docTable = new DataTable(FIRST_TABLE);
            ds.Tables.Add(docTable);
            // Добавляем в него колонки и соответствующие им значения
            foreach (string s in DOC_ALL_COLUMNS)
            {
                docTable.Columns.Add(s);
            }

            // The type of DATE can be changed here only because the table has no rows yet.
            docTable.Columns[DOC_DATE_COL].DataType = typeof (System.DateTime);
            // The table is left with no rows; accepting changes marks this empty state as the
            // unchanged baseline.
            ds.AcceptChanges();
            return ds;
        }

        /// <summary>
        /// Control descriptions, whose positions and sizes come from the attribute XML; the button
        /// sits below the account and date rows although it is listed first.
        /// </summary>
        private static ColumnDescription[] GetControls()
        {
            List<ColumnDescription> retVal = new List<ColumnDescription>();
            ColumnDescription cd;
            // Код для показа
            cd = new ColumnDescription()
                     {
                         AspType = "button",
                         Alias = FIRST_TABLE,
                         FieldData = "",
                         Attributes =
                             "<?xml version=\"1.0\" encoding=\"windows-1251\" ?><Attr><Ctrl><prop name=\"LEFT\">50</prop><prop name=\"TOP\">60</prop><prop name=\"Width\">110</prop><prop name=\"Height\">24</prop><prop name=\"Text\">Расчитать</prop></Ctrl></Attr>"
                     };
            // The button has no data column, so it holds no value in the document.
            retVal.Add(cd);

            // Код заполнения
            cd = new ColumnDescription()
                     {
                         AspType = "textbox",
                         Alias = FIRST_TABLE,
                         FieldData = DOC_CACC_COL,
                         FieldKey = DOC_ACC_COL,
                         Editable = EditableModes.Show | EditableModes.OnCreate,
                         Attributes =
                             "<?xml version=\"1.0\" encoding=\"windows-1251\" ?><Attr><Ctrl><prop name=\"LEFT\">50</prop><prop name=\"TOP\">10</prop><prop name=\"Width\">170</prop><prop name=\"Height\">20</prop></Ctrl><Lbl><prop name=\"LEFT\">10</prop><prop name=\"TOP\">10</prop></Lbl></Attr>",
                         Title = "Счет",
                         ControlDictMethod =
                             "<?xml version=\"1.0\" encoding=\"windows-1251\"?><Functions><Function Name=\"getOtbor\"><Param Name=\"cDict\" Type=\"string\"><Value>DICTIONARY_PERSONAL_ACCOUNT</Value><Rel></Rel></Param><Param Name=\"cDictFields\" Type=\"string\"><Value>BACCOUNT,CACCOUNT,ACCOUNT,CORR_NAME,CORR</Value><Rel></Rel></Param><Param Name=\"cColFields\" Type=\"string\"><Value>1.BACCOUNT, 1.CACCOUNT,1.ACCOUNT,1.CORR_N,1.CORR</Value><Rel></Rel></Param><Param Name=\"cConditionCl\" Type=\"string\"><Value>[OWN] = 1</Value><Rel></Rel></Param><Param Name=\"bUseRefNastr\" Type=\"int\"><Value>0</Value><Rel></Rel></Param></Function></Functions>"
                     };
            // The account box shows CACCOUNT and keeps the code in ACCOUNT, with editable modes
            // Show and OnCreate. Its lookup reads DICTIONARY_PERSONAL_ACCOUNT rows matching [OWN]
            // = 1 and copies BACCOUNT, CACCOUNT, ACCOUNT, CORR_NAME and CORR into BACCOUNT,
            // CACCOUNT, ACCOUNT, CORR_N and CORR.
            retVal.Add(cd);

            // Код корреспондента
            cd = new ColumnDescription()
                     {
                         AspType = "textbox",
                         Alias = FIRST_TABLE,
                         FieldData = DOC_CORRN_COL,
                         FieldKey = DOC_CORR_COL,
                         Editable = EditableModes.Show | EditableModes.OnCreate,
                         Attributes =
                             "<?xml version=\"1.0\" encoding=\"windows-1251\" ?><Attr><Ctrl><prop name=\"LEFT\">230</prop><prop name=\"TOP\">10</prop><prop name=\"Width\">400</prop><prop name=\"Height\">20</prop></Ctrl></Attr>"
                     };
            // The correspondent box sits on the same row as the account box and has no title; its
            // CORR_N and CORR values arrive through the account lookup.
            retVal.Add(cd);

            // The date chooser uses DATE as its only column, with no key column.
            cd = new ColumnDescription()
                     {
                         AspType = "webdatechooser",
                         Alias = FIRST_TABLE,
                         FieldData = DOC_DATE_COL,
                         Attributes =
                             "<?xml version=\"1.0\" encoding=\"windows-1251\" ?><Attr><Ctrl><prop name=\"LEFT\">50</prop><prop name=\"TOP\">35</prop><prop name=\"Width\">110</prop><prop name=\"Height\">20</prop></Ctrl><Lbl><prop name=\"LEFT\">10</prop><prop name=\"TOP\">35</prop></Lbl></Attr>",
                         Title = "Дата"
                     };
            retVal.Add(cd);

            return retVal.ToArray();
        }
        #endregion
    }
}
