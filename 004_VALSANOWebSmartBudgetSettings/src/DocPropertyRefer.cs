/*
 * Edits one document setting whose value is a selection from a reference list, either multi-select
 * or, for the SINGLE_REFER type code, single-select. GetFromWebService loads and unpacks the grid
 * data, the dictionary name, the ids checked at load and the selection-format strings. RenderData
 * then builds the supplied grid and table from that data and records the checkbox column, the
 * hidden id column and the preselected row. The sort, totals and search dialogs edit parameter
 * lists that SortGrid and SearchData apply to the grid. SaveToWebService collects the checked
 * rows, writes a display text into the VALUE slot, and sends the ids added and removed relative to
 * the load. GetFromWebService must succeed before RenderData, and RenderData must run before any
 * grid method.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Data;

using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;
using ColumnStyle = Infragistics.Win.UltraWinGrid.ColumnStyle;

using VALSANO.Web.SmartBudget.KSCommon;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.KSPrimary;

using KSCommon.Services;
using FmDocSettUtils = VALSANO.Web.SmartBudget.Settings.FormDocumentSettingsReferUtils;

namespace VALSANO.Web.SmartBudget.Settings
{
    /// <summary>
    /// Keeps the state of one reference setting across loading, display, grid operations and
    /// saving, so the fields written by GetFromWebService and BuildGrid are read by every later
    /// method.
    /// </summary>
    public class DocPropertyRefer : DocPropertyBase
    {
        #region Поля
        private const int m_baseLength = 5;
        // код настройки
        readonly string m_settingCode = "";
        // индекс столбца признака выбора в grid   
        private int m_chColIndex = -1;
        // индекс столбца скрытого ID
        private int m_hideColIndex = -1;
        // индекс выбранной строки для Single_refer
        private int m_checkedElemIndex = -1;
        // объект Пользователи
        readonly DocumentSettingsUsers m_users;
        // Параметры Прототип + id документа + код настройки + код пользователя
        // Тип обьекта = m_parametres[2], как находить - m_parametres[3], id документа = m_parametres[1]
        // код настройки = m_parametres[0], код пользователя = m_parametres[4]     
        readonly string[] m_parametres;
        //-- имя словаря БД
        private string m_dictName = "";
        // грид данных Refer
        private UltraGrid m_referGrid;
        // таблица данных Refer
        private DataTable m_referTable;
        // данные для грида данных из сервиса
        private string[][][] m_gridData;
        // кол-во видимых колонок грида Refer
        private int m_visibleColCount;
        // формат строки выбора
        private string[] m_selectFormat;
        // список изначальных выбранных значений
        private string[] m_checkedList;
        // параметры сортировки
        private List<string[]> m_sortParams;
        // параметры итогов
        private List<string[]> m_totalParams;
        // параметры поиска
        private List<string[]> m_searchParams;
        #endregion
        #region Свойства
        /// <summary>
        /// Any type code other than SINGLE_REFER, compared case-insensitively, allows several rows;
        /// for example "single_refer" gives false, and SaveToWebService then requires exactly one
        /// checked row.
        /// </summary>
        public bool AllowMutliSelect
        {
            get { return !"SINGLE_REFER".Equals(PropertyDescription[(int)DocumentSettingsCommon.PREDEF_FIELDS.TYPE_CODE], StringComparison.InvariantCultureIgnoreCase); }
        }
        #endregion
        #region Конструкторы
        public DocPropertyRefer(string settCode, DocumentSettingsUsers usersObj, string[] propDescr)
            : base(propDescr)
        {
            m_settingCode = settCode;
            PropertyDescription = propDescr;
            m_users = usersObj;
            // The array is built once from the description's current strings and is passed
            // unchanged to GetReferData, SaveRefers and ResetOnWebService; later assignments to
            // PropertyDescription elements do not alter it.
            m_parametres = new string[]
                {
                    m_settingCode,
                    PropertyDescription[(int)DocumentSettingsCommon.PREDEF_FIELDS.SETTING_PROP],
                    PropertyDescription[(int)DocumentSettingsCommon.PREDEF_FIELDS.TYPE_CODE],
                    PropertyDescription[6],
                    m_users.CurrentUid
                };
        }
        #endregion
        #region Вычисление значения настройки документа
        // Вычислить значение настройки
        protected override void CalcPropertyValue()
        {
            // Reads whatever is in the VALUE slot, which GetCheckedForSave overwrites with the
            // display text of the current selection.
            m_propValue = PropertyDescription[(int)DocumentSettingsCommon.PREDEF_FIELDS.VALUE];
        }
        #endregion
        #region Показ формы изменения настройки
        /// <summary>
        /// Показ формы редактирования данного вида настроек документа.
        /// </summary>
        public override void ShowEditForm()
        {
            // Cleared so the caller can tell whether this editing session changed anything; a
            // successful save or a select-mode search that checks rows sets it again.
            m_dataHasChanged = false;
            // An empty or whitespace-only lookup parameter (taken from PropertyDescription[6] in
            // the constructor) means the setting does not apply to this document, so only an
            // information message is shown.
            if (!String.IsNullOrEmpty(m_parametres[3].Trim()))
            {
                var dlg = new FormDocumentSettingsRefer(this);
                dlg.ShowDialog();
            }
            else
            {
                MessageBox.Show("Данная настройка для данного документа не предусмотрена", "Внимание", 
                    MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
            }
        }
        #endregion
        #region Методы построения вида данных типа REFER
        /// <summary>
        /// Построение шаблона таблицы и сетки данных. 
        /// </summary>
        private bool BuildGrid()
        {
            // Slot layout shared with DocumentSettingsCommon: [0] visible column count, [1]
            // checkbox column, [2] hidden id column, all from BuildTableColumns; [3] preselected
            // row from BuildTableBody. m_gridData[0] holds the column definitions and
            // m_gridData[1] the rows.
            int[] retColIndexes = new int[4];
            var buildSuccess = DocumentSettingsCommon.BuildTableColumns(m_referGrid, m_referTable, m_gridData[0], retColIndexes);
            if (!buildSuccess)
            {
                // On failure the index fields keep their previous values, which start at -1.
                return false;
            }
            m_visibleColCount = retColIndexes[0];
            m_chColIndex = retColIndexes[1];
            m_hideColIndex = retColIndexes[2];
            // The same array is passed on, so the body builder can use the column indexes found
            // above and add the preselected row in slot 3.
            buildSuccess = DocumentSettingsCommon.BuildTableBody(m_referTable, m_gridData[1], retColIndexes);
            m_checkedElemIndex = retColIndexes[3];
            return buildSuccess;
        }
        /// <summary>
        /// Отображение таблицы в сетке
        /// </summary>
        public bool RenderData(UltraGrid grid, DataTable table)
        {
            // The grid and table are stored for every later grid method, and rendering fails if
            // the template or body cannot be built.
            ClientLogger.Debug("Отображаем грид данных типа REFER");
            m_referGrid = grid;
            m_referTable = table;
            if (!BuildGrid())
            {
                return false;
            }
            // Two separate calls give the sort and totals dialogs independent lists, each starting
            // in the grid's visible column order.
            m_sortParams = DefaultFieldOrder();
            m_totalParams = DefaultFieldOrder();
            return true;
        }
        #endregion
        #region Методы выбора данных в гриде Refer
        /// <summary>
        /// Снятие предыдущего выбранного элемента
        /// </summary>
        /// <param name="clickIndex"></param>
        public void UncheckPrev(int clickIndex)
        {
            // With no selection recorded nothing happens, not even on the clicked row. Otherwise
            // the clicked row is checked and the previous one keeps its check only if it is the
            // same row. Example: previous 2, click 5 gives row 5 checked, row 2 cleared and index
            // 5.
            if (m_checkedElemIndex < 0) return;
            m_referGrid.Rows[clickIndex].Cells[m_chColIndex].Value = "True";
            m_referGrid.Rows[m_checkedElemIndex].Cells[m_chColIndex].Value = (clickIndex == m_checkedElemIndex);
            m_checkedElemIndex = clickIndex;
        }
        /// <summary>
        /// Получить выбранные элементы для сохранения.
        /// </summary>
        private string[] GetCheckedForSave()
        {
            // A row counts as checked when its checkbox cell text equals "true" in any case. The
            // four format strings cover none, one, some and all; Substring(1, Length-2) drops
            // their first and last characters.
            List<UltraGridRow> addrow = new List<UltraGridRow>();
            //В цикле просматриваем элементы, если элемент выбран добавляем строку в список.
            foreach (var rowElem in m_referGrid.Rows)
            {
                if ("true".Equals(rowElem.Cells[m_chColIndex].Text, StringComparison.InvariantCultureIgnoreCase))
                {
                    addrow.Add(rowElem);
                }
            }
            if (addrow.Count == 0)
            {
                PropertyDescription[(int)DocumentSettingsCommon.PREDEF_FIELDS.VALUE] = m_selectFormat[0].Substring(1, m_selectFormat[0].Length - 2);
            }
            // Если 1 выбранный элемент, то создаем строку из данных формата выбора.
            if (addrow.Count == 1)
            {
                PropertyDescription[(int)DocumentSettingsCommon.PREDEF_FIELDS.VALUE] = DocumentSettingsCommon.GetByMsgSelOne(addrow[0], m_selectFormat[1]);
            }
            // Example: 10 rows with 3 checked gives the inner text of format [2] followed by "3".
            if (addrow.Count > 1 && addrow.Count < m_referGrid.Rows.Count)
            {
                PropertyDescription[(int)DocumentSettingsCommon.PREDEF_FIELDS.VALUE] = m_selectFormat[2].Substring(1, m_selectFormat[2].Length - 2) + addrow.Count;
            }
            // Tested after the other cases, so it wins when they overlap: with one row checked out
            // of one, or zero rows in the grid, the text from format [3] replaces the earlier
            // result.
            if (addrow.Count == m_referGrid.Rows.Count)
            {
                PropertyDescription[(int)DocumentSettingsCommon.PREDEF_FIELDS.VALUE] = m_selectFormat[3].Substring(1, m_selectFormat[3].Length - 2);
            }
            
           
            //Создаем массив строк выбранных элементов для дальнейшего их сохранения на сервере.
            string[] retVal = new string[addrow.Count];
            for (int i = 0; i < addrow.Count; i++)
            {
                // Ids come from the hidden column in the grid's current row order, which follows
                // any applied sort.
                retVal[i] = addrow[i].Cells[m_hideColIndex].Value.ToString();
            }
            return retVal;
        }
        #endregion
        #region Методы сортировки данных грида Refer
        /// <summary>
        /// Формирование параметров сортировки по умолчанию (как в гриде)
        /// </summary>
        private List<string[]> DefaultFieldOrder()
        {
            // Produces {"empty", caption, number} triples, numbering only the visible columns 0,
            // 1, 2 and so on, so no column is sorted by default.
            List<string[]> tmpParams = new List<string[]>();
            var gridCols = m_referGrid.DisplayLayout.Bands[0].Columns;
            int numberToShow = 0;
            for (int i = 0; i < gridCols.Count; i++)
            {
                if (!gridCols[i].Hidden)
                {
                    tmpParams.Add(new[]{"empty", gridCols[i].Header.Caption, numberToShow.ToString()});
                    numberToShow++;
                }
            }
            return tmpParams;
        }
        /// <summary>
        /// Вызов диалога сортировки
        /// </summary>
        public bool ShowSortForm()
        {
            ClientLogger.Debug("Отображаем форму сортировки");
            // The dialog works on the current list, and the list is replaced only on OK; the
            // return value tells the caller whether SortGrid should be run.
            var dlg = new FmDocSettUtils(ReferFormMode.Sort, m_sortParams, null);
            var res = dlg.ShowDialog();
            if (res == DialogResult.OK)
            {
                m_sortParams = dlg.OperParams;
                return true;
            }
            return false;
        }
        /// <summary>
        /// Произвести сортировку в гриде данных.
        /// </summary>
        public void SortGrid()
        {
            if (m_sortParams == null)
            {
                // Raised when RenderData has not yet set the parameters.
                throw new ArgumentNullException("m_sortParams", "Не проинициализированы параметры сортировки");
            }
            // Перед сортировкой очищаем список сортируемых колонок.
            m_referGrid.DisplayLayout.Bands[0].SortedColumns.Clear();

            int colIndx;
            // параметры сортировки по строкам (Индикатор сортировки, Название поля, Индекс поля в таблице)        
            foreach (var param in m_sortParams)
            {
                // The third element is used directly as an index into the band's Columns. List
                // order sets key priority: the first "up" or "down" entry becomes the primary sort
                // column.
                colIndx = int.Parse(param[2]);
                // Для элементов не задействованных в сортировке устанавливаем состояние None для Индикатора сортировки.
                if ("empty".Equals(param[0], StringComparison.InvariantCultureIgnoreCase))
                {
                    m_referGrid.DisplayLayout.Bands[0].Columns[colIndx].SortIndicator = SortIndicator.None;
                }
                // Если по возрастанию, устанавливаем индикатор сортировки в Ascending и добавляем колонку н-т к списку сортируемых столбцов.
                if ("up".Equals(param[0], StringComparison.InvariantCultureIgnoreCase))
                {
                    m_referGrid.DisplayLayout.Bands[0].Columns[colIndx].SortIndicator = SortIndicator.Ascending;
                    // The second argument of SortedColumns.Add is the descending flag, false here
                    // and true in the branch below. An indicator value other than empty, up or
                    // down leaves the column untouched.
                    m_referGrid.DisplayLayout.Bands[0].SortedColumns.Add(m_referGrid.DisplayLayout.Bands[0].Columns[colIndx], false);
                }
                // Если по убыванию, подобные действия с индикатором Descending.
                if ("down".Equals(param[0], StringComparison.InvariantCultureIgnoreCase))
                {
                    m_referGrid.DisplayLayout.Bands[0].Columns[colIndx].SortIndicator = SortIndicator.Descending;
                    m_referGrid.DisplayLayout.Bands[0].SortedColumns.Add(m_referGrid.DisplayLayout.Bands[0].Columns[colIndx], true);
                }
            }
            // Applies the new sort set immediately instead of waiting for the grid's next refresh.
            m_referGrid.Rows.EnsureSortedAndFiltered();
        }
        #endregion
        #region Методы для показа форм, соответствующих операциям в настройках Refer
        /// <summary>
        /// Отображение формы итоги и выполнение расчетов итогов
        /// </summary>
        public void ShowTotalForm()
        {
            // Builds a snapshot of displayed values for the totals dialog: one array per grid row
            // in grid row order, holding visible columns only in column order.
            ClientLogger.Debug("Отображаем форму подсчета итогов");
            // Строим массив выбора данных для подсчета в заданном порядке из представления данных на форме.
            var displayData = new List<string[]>();
            var colsNum = m_referGrid.DisplayLayout.Bands[0].Columns.Count;
            foreach (UltraGridRow rowData in m_referGrid.Rows)
            {
                // Sized by the visible column count found in BuildGrid, so the number of
                // non-hidden columns must not exceed it.
                string[] resArr = new string[m_visibleColCount];
                int indx = 0;
                for (int j = 0; j < colsNum; j++)
                {
                    var curCol = m_referGrid.DisplayLayout.Bands[0].Columns[j];
                    if (!curCol.Hidden)
                    {
                        if (curCol.Style == ColumnStyle.CheckBox)
                        {
                            // Checkbox values are lower-cased, so "True" becomes "true".
                            resArr[indx] = rowData.Cells[j].Value.ToString().ToLower();
                        }
                        else
                        {
                            resArr[indx] = rowData.Cells[j].Value.ToString();
                        }
                        indx++;
                    }
                }
                displayData.Add(resArr);
            }
            var frm = new FmDocSettUtils(ReferFormMode.Total, m_totalParams, displayData);
            var res = frm.ShowDialog();
            if (res == DialogResult.OK)
            {
                // The totals parameters are kept only when the dialog closes with OK; the method
                // returns nothing either way.
                m_totalParams = frm.OperParams;
            }
        }
        /// <summary>
        /// Отображение формы Поиск
        /// </summary>
        public bool ShowSearchForm()
        {
            ClientLogger.Debug("Отображаем форму поиска");
            // The first call builds the shared list. Row 0 is the control row with five slots,
            // slot [4] starting at "1". Then each visible column gets a row {caption, key,
            // operation, value}. The dialog writes its results into this same list.
            if (m_searchParams == null)
            {
                m_searchParams = new List<string[]> {new[] {"", "", "", "", "1"}};
                foreach (var col in m_referGrid.DisplayLayout.Bands[0].Columns)
                {
                    if (col.Hidden) continue;
                    m_searchParams.Add(new[] { col.Header.Caption, col.Key, "", "" });
                }
            }
            else
            {
                // Later calls keep earlier conditions and clear only the action slot, so closing
                // the dialog without a button leaves "" and the method returns false.
                m_searchParams[0][0] = "";
            }
            var dlg = new FmDocSettUtils(ReferFormMode.Search, m_searchParams, null);
            dlg.ShowDialog();
            var action = m_searchParams[0][0];
            // Если была нажата кнопка "Выбрать", проверяем заполненность параметров поиска
            if (action == "searchButton" || action == "selectButton")
            {
                // Returns true only when at least one column row has an operation that
                // Misc.IsStringEmpty does not treat as empty.
                for (int i = 1; i < m_searchParams.Count; i++)
                {
                    if (!Misc.IsStringEmpty(m_searchParams[i][2]))
                    {
                        return true;
                    }
                }
                MessageBox.Show("Не заданы условия поиска", "Внимание", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
            }
            return false;
        }
        /// <summary>
        /// Произвести поиск данных, удовлетворяющих условию. 
        /// </summary>
        /// <returns>true - если найден; false - если иначе</returns>
        public bool SearchData()
        {
            // в m_searchParams набор строк с параметрами с единственной строкой (0,) содержащий операцию,
            // выбранную пользователем, регистр = 1(игнор.), если 0(учитыв.)
            // остальные (1 …) элементы списка - строки параметров по строке на колонку видимой части грида.
            // 0 - Название колонки
            // 1 - Поле ключа колонки
            // 2 - операция сравнения
            // 3 - значение для сравнения
            // строим фильтр для select'a
            string filter = "";
            // Each condition becomes "Key LIKE 'value%' AND " for DataTable.Select, with NOT
            // before LIKE for "<>". Example: key Name, value Ab, empty srchOper[3] gives "Name
            // LIKE 'Ab%'". Any other non-empty operation yields a plain LIKE.
            var srchOper = m_searchParams[0];
            for (int i = 1; i < m_searchParams.Count; i++)
            {
                var param = m_searchParams[i];
                if (!String.IsNullOrEmpty(param[2]))
                {
                    filter += String.Format("{0} ", param[1]);
                    if ("<>".Equals(param[2], StringComparison.InvariantCultureIgnoreCase))
                    {
                        filter += " NOT ";
                    }
                    // Single quotes in the value are doubled so it stays inside the string
                    // literal.
                    filter += string.Format("LIKE '{0}", (param[3] ?? "").Replace("'", "''"));
                    // A non-empty slot [3] in the control row drops the trailing % wildcard, so
                    // the value must match the whole field.
                    if (String.IsNullOrEmpty(srchOper[3]))
                    {
                        filter += "%";
                    }
                    filter += "' AND ";
                }
            }
            // Removes the five characters of the final " AND ".
            filter = filter.Substring(0, filter.Length - 5); // Отрезаем последний " AND "
            DataRow[] selRows = m_referTable.Select(filter);
            if (selRows == null || selRows.Length == 0) return false;
            //-- результат
            SortedList selectRowsIndex = new SortedList();
            foreach (var row in selRows)
            {
                selectRowsIndex.Add(m_referTable.Rows.IndexOf(row), row); // сортируем найденные
            }
            bool foundDown = false; // найден сниз
            // After the scan, nextIndxUp is the list position of the last hit before the active
            // row and nextIndxDown that of the first hit after it; a hit on the active row counts
            // as neither. Example: hits at 1, 4 and 7 with active row 4 give up = 0 (row 1) and
            // down = 2 (row 7).
            int activeRowIndex = m_referGrid.ActiveRow.Index;
            // в select'е содержимое DataRows начинается с 0 - строки
            int nextIndxDown = -1; // ближайший индекс найденной строки вниз на экране
            int nextIndxUp = -1; // то же - вверх
            for (int i = 0; i < selectRowsIndex.Count; i++)
            {
                var hitRow = (int)selectRowsIndex.GetKey(i);
                if (hitRow < activeRowIndex)
                {
                    nextIndxUp = i;
                }
                else if (!foundDown && hitRow > activeRowIndex)
                {
                    nextIndxDown = i;
                    foundDown = true;
                }
            }
            bool isFound = false;
            if ("searchButton".Equals(srchOper[0], StringComparison.InvariantCultureIgnoreCase))
            {
                int selRowIndx;
                // An empty slot [2] starts from the first hit in table order. Otherwise an empty
                // slot [1] moves down and a filled one moves up, and the list position is turned
                // back into a row index.
                if (String.IsNullOrEmpty(srchOper[2])) // начать с фильтра
                {
                    selRowIndx = (int)selectRowsIndex.GetKey(0);
                    isFound = true;
                }
                else
                {
                    selRowIndx = String.IsNullOrEmpty(srchOper[1]) ? nextIndxDown : nextIndxUp;
                    if (selRowIndx >= 0) selRowIndx = (int)selectRowsIndex.GetKey(selRowIndx);
                }
                // When there is no hit in the chosen direction the index stays -1, the active row
                // does not move, and the result is false.
                if (selRowIndx >= 0)
                {
                    m_referGrid.ActiveRow = m_referGrid.Rows[selRowIndx];
                    isFound = true;
                }
            }
            if ("selectButton".Equals(srchOper[0], StringComparison.InvariantCultureIgnoreCase))
            {
                int indxMin;
                int indxMax;
                // An empty slot [1] checks every hit from the first one below the active row to
                // the end; otherwise it checks from the first hit through the last one above. In
                // the example above, down checks row 7 only.
                if (String.IsNullOrEmpty(srchOper[1]))
                {
                    indxMin = nextIndxDown < 0 ? selectRowsIndex.Count : nextIndxDown;
                    indxMax = selectRowsIndex.Count;
                }
                else
                {
                    indxMin = 0;
                    indxMax = nextIndxUp + 1;
                }
                isFound = indxMin < indxMax;
                // Once set, the changed flag stays true; it is switched on only when at least one
                // row gets checked.
                m_dataHasChanged = m_dataHasChanged ? true : isFound;
                for (int i = indxMin; i < indxMax; i++)
                {
                    var hitRow = (int)selectRowsIndex.GetKey(i);
                    m_referGrid.Rows[hitRow].Cells[m_chColIndex].Value = "True";
                }
            }
            return isFound;
        }
        #endregion
        #region Методы работы с Инфрастурактурой
        /// <summary>
        /// Метод возвращает массив типа string[], в котором содержатся значения,
        /// которые были удалены из списка выбранных позиций справочника,
        /// по сравнению с первоначальным набором.
        /// </summary>
        /// <param name="newChecks">Содержит набор значений из справочника,
        /// которые необходимо сохранить в таблице.</param>
        /// <param name="remChecks">Возвращает массив значений, которые необходимо
        /// удалить из таблицы БД.</param>
        /// <param name="addChecks">Возвращает массив значений, которые необходимо
        /// добавить в таблицу</param>
        void GetSaveChecks(string[] newChecks, out string[] remChecks, out string[] addChecks)
        {
            // Two set differences taken with Array.IndexOf: baseline ids missing from newChecks
            // are removed, and new ids missing from the baseline are added. m_checkedList must be
            // non-null; GetFromWebService sets it and a failed save clears it.
            var tmpRemChecks = new List<string>();
            foreach (var check in m_checkedList)
            {
                if (Array.IndexOf(newChecks, check) < 0)
                {
                    tmpRemChecks.Add(check);
                }
            }
            var tmpAddChecks = new List<string>();
            foreach (var check in newChecks)
            {
                if (Array.IndexOf(m_checkedList, check) < 0)
                {
                    tmpAddChecks.Add(check);
                }
            }
            addChecks = tmpAddChecks.ToArray();
            remChecks = tmpRemChecks.ToArray();
        }
        #endregion
        #region Среализация абстрактных методов
        /// <summary>
        /// Saves the current selection to the service and, on success, makes it the new baseline.
        /// </summary>
        public ServerResult SaveToWebService()
        {
            ClientLogger.Debug("Сохраняем данные типа REFER через Web сервис");
            // Runs first, so the VALUE slot already holds the new display text even if the
            // single-select check below rejects the save.
            var currChecks = GetCheckedForSave();
            if (!AllowMutliSelect && currChecks.Length != 1)
            {
                ClientLogger.Error(string.Format("Ошибочное число выбранных элементов ({0}) для SINGLE_REFER",
                                                 currChecks.Length));
                return ServiceWrapper.GetResultObject(null, false, "Выберите один элемент для сохранения",
                                                      "Нет ни одного выбранного элемента");
            }

            try
            {
                string[] remChecks;
                string[] addChecks;
                // Only the difference from the loaded baseline is sent, together with the
                // parameters, the dictionary name and the display text.
                GetSaveChecks(currChecks, out remChecks, out addChecks);
                var svcResult = ServiceWrapper.GetService(SmartClientSettings.ConnectionString);
                // A failure to obtain the service is returned to the caller unchanged.
                if (!svcResult.S) return svcResult;
                var result = svcResult.Service.SaveRefers(SmartClientSettings.ConnectionString,
                                                              m_parametres,
                                                              m_dictName,
                                                              addChecks,
                                                              remChecks,
                                                              PropertyDescription[(int)DocumentSettingsCommon.PREDEF_FIELDS.VALUE]);
                if (result.S)
                {
                    // The baseline becomes the current selection, so the next save sends only
                    // later changes.
                    m_checkedList = currChecks;
                    m_dataHasChanged = true;
                }
                else
                {
                    // Clearing the baseline means GetFromWebService has to set it again before
                    // another save can compute differences.
                    m_checkedList = null;
                    ClientLogger.Error(string.Format("Ошибка на сервисе при сохранении Refer. {0}",result.L));
                }
                return result;
            }
            catch (Exception e)
            {
                ClientLogger.Error("Ошибка сохранения данных на сервере через Web-сервис", e);
                m_checkedList = null;
                return ServiceWrapper.GetResultObject(null, e);
            }
        }

        /// <summary>
        /// Получить настройку через службу web-сервера
        /// </summary>
        public override ServerResult GetFromWebService(KSSmartService service)
        {
            ClientLogger.Debug("Загружаем данные типа REFER через Web-сервис");
            try
            {
                // The raw result is kept in LoadResult, and its byte payload is unpacked into a
                // three-level string array that replaces D for the caller.
                LoadResult = service.GetReferData(SmartClientSettings.ConnectionString, m_parametres);
                var ret = (ServerQueryResult)LoadResult;
                if (ret.S)
                {
                    m_gridData = Misc.UnPackData<string[][][]>(ret.D as byte[]);
                    ret.D = m_gridData;
                    // Payload layout: [0] columns and [1] rows for BuildGrid, [2][0][0] dictionary
                    // name, [2][1] ids checked at load, [3][0] the four selection-format strings.
                    m_dictName = m_gridData[2][0][0];
                    m_checkedList = m_gridData[2][1];
                    m_selectFormat = m_gridData[3][0];
                }
                else
                {
                    // The grid data is cleared on service failure and on exceptions, so nothing
                    // from an earlier load is reused.
                    m_gridData = null;
                    ClientLogger.Error(string.Format("Ошибка на сервисе при загрузке данных. {0}",ret.L));
                }
                return ret;
            }
            catch (Exception e)
            {
                ClientLogger.Error("Ошибка получения данных через Web сервис", e);
                m_gridData = null;
                return ServiceWrapper.GetResultObject(null, e);
            }
        }

        /// <summary>
        /// Сброс выбора пользователя к значению по умолчанию
        /// </summary>
        public override ServerResult ResetUserProperty()
        {
            ClientLogger.Debug("Сбрасываем значение данных типа REFER через Web-сервис");
            // Sends the same parameters as loading and saving; the false flag limits the reset to
            // the current user, while ResetAll passes true for all users.
            return ResetOnWebService(m_parametres, false);
        }

        /// <summary>
        /// Сброс выбора для всех пользователей
        /// </summary>
        public override ServerResult ResetAll()
        {
            ClientLogger.Debug("Сбрасываем значение данных типа REFER для всех пользователей через Web-сервис");
            return ResetOnWebService(m_parametres, true);
        }
        #endregion
    }
}
