using System;
using System.Data;
using System.Drawing;
using System.Collections.Generic;

using System.Windows.Forms;

using VALSANO.Web.SmartBudget.Classes;

using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;
using ColumnStyle = Infragistics.Win.UltraWinGrid.ColumnStyle;
using Infragistics.Win.UltraWinToolTip;

using VALSANO.Web.SmartBudget.Interfaces;

using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.KSCommon;
using VALSANO.Web.SmartBudget.KSPrimary;

using VALSANO.Web.SmartBudget.Service;

namespace VALSANO.Web.SmartBudget.DocumentClasses 
{
    /// <summary>
    /// Представление документа - список.
    /// </summary>
    internal class DocumentListView
    {
        /// <summary>Имя колонки с номером документа.</summary>
        private const string NUMBER_COLUMN = "numberdoc";

        /// <summary>Имя колонки с номером связки.</summary>
        private const string LINKDOC_COLUMN = "linkdoc";

        /// <summary>Таблица, на основании которой построен список.</summary>
        private DataTable m_table;

        /// <summary>Список документов.</summary>
        private Infragistics.Win.UltraWinGrid.UltraGrid m_viewGrid;

        /// <summary>Представление документа.</summary>
        private readonly DocumentList m_docList;

        /// <summary>События.</summary>
        public event ColumnHandler CellChange;

        #region Описание колонок
        /// <summary>Словари значений колонок (для ячеек с картинами).</summary>
        private Dictionary<string, Dictionary<string, string>> m_imageColumnsDictionaries;
        #endregion
        /// <summary>Цвет для документов, помеченных как забракованные.</summary>
        private readonly Color m_brakedColor = Color.FromArgb(255, 160, 160);

        /// <summary>Цвет для строк, добавленных на текущей машине.</summary>
        private readonly Color m_localColor = Color.FromArgb(200, 200, 255);

        /// <summary>Цвет для не редактируемых документов.</summary>
        private readonly Color m_readonlyColor = Color.FromArgb(210, 210, 210);

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="docList">Представление документа.</param>
        public DocumentListView(DocumentList docList)
        {
            m_docList = docList;
        }

        /// <summary>
        /// Инициализация вида.
        /// </summary>
        public void Init()
        {
            FillImageDictionaries();
        }

        /// <summary>
        /// Изменение значения ячейки.
        /// </summary>
        /// <param name="coord"><see cref="IDataCoordinates"/></param>
        /// <param name="value">Значение.</param>
        /// <returns>true - значение изменено здесь, false - нет.</returns>
        public bool SetValue(IDataCoordinates coord, object value)
        {
            if (m_viewGrid == null) return false;
            if (m_viewGrid.IsDisposed || m_viewGrid.InvokeRequired) return false;

            if (coord == null)
            {
                throw new ArgumentNullException("coord", "Не инициализирована координата.");
            }

            // Only coordinates of the document list (alias compared case-insensitively) and fields
            // that exist as grid columns are handled. Everything else is left to other views.
            if (!coord.Alias.Equals("doclist_data", StringComparison.InvariantCultureIgnoreCase) ||
                m_viewGrid.DisplayLayout.Bands[0].Columns.IndexOf(coord.Field) < 0)
            {
                return false;
            }

            int rowNum = CommonUtils.GetRowNum(coord);

            // The list index from the model is mapped to the grid row position, since sorting or
            // filtering can make the two differ. A negative result means the row is not shown, and
            // the change is not applied here.
            rowNum = Utils.GetRowIndexByListIndex(m_viewGrid, rowNum);
            if (rowNum < 0) return false;
            
            UltraGridRow gRow = m_viewGrid.Rows[rowNum];

            // A null value is stored as DBNull because a grid cell bound to a DataTable holds
            // DBNull rather than null.
            gRow.Cells[coord.Field].Value = value ?? DBNull.Value;
            // A change to the local flag can change the colour of the whole row, so the row is
            // recoloured from scratch. Any other field is recoloured only by that field's rule.
            if (coord.Field.Equals("local_doc_column", StringComparison.InvariantCultureIgnoreCase))
            // Если изменяется колонка local_doc_column
            {
                ColorizeRow(gRow);
            }
            else // Иначе обязательно изменяется значение одной из ячеек
            {
                ColorizeByCellValue(gRow, coord.Field);
            }

            return true;
        }

        /// <summary>
        /// Определение размеров контейнера.
        /// </summary>
        /// <param name="container">Контейнер.</param>
        public void ResizeContainer(Control container)
        {
        }

        /// <summary>
        /// Возвращает координату активного значения.
        /// </summary>
        /// <returns>Координата.</returns>
        public IDataCoordinates GetActiveCoord()
        {
            if (m_viewGrid.ActiveRow == null) return DataCoordinates.Empty;

            // Only the row is identified. The field is left empty and the alias is the table name.
            return new MultiRowCoord(m_table.TableName, "", m_viewGrid.ActiveRow.ListIndex);
        }

        /// <summary>
        /// Срабатывает после того, как только что добавленная в модель строка получила 
        /// значения по умолчанию.
        /// </summary>
        /// <param name="coords">Координаты добавленной строки.</param>
        /// <returns>
        /// true - представление инициализировано и соответственно
        /// элемент списка также имеется в списке представления,
        /// false - нет.
        /// </returns>
        public bool OnAfterAddRow(IDataCoordinates coords)
        {
            if (m_viewGrid == null) return false;
            if (m_viewGrid.IsDisposed || m_viewGrid.InvokeRequired) return false;

            if (coords == null)
            {
                throw new ArgumentNullException("coords", "Не инициализированы координаты");
            }

            // Unlike SetValue, this alias comparison is exact and case-sensitive.
            if (!coords.Alias.Equals("doclist_data")) 
            {
                return false;
            } 

            // Добавление в представление. Добавление в модель было до этой операции. 
            DataRow row = m_table.NewRow();
            // The row is added to the view's copy only, because the model row already exists.
            m_table.Rows.Add(row);
         
            // AcceptChanges marks the copy's rows as unchanged, so the added row does not show as
            // a pending insert.
            m_table.AcceptChanges();

            // Активной устанавливается последняя строка.
            m_viewGrid.ActiveRow = m_viewGrid.Rows[m_viewGrid.Rows.Count - 1];

            return true;
        }

        /// <summary>
        /// Срабатывает, после того, как из модели удалена строка.
        /// </summary>
        /// <param name="coords">Координаты удаленной строки.</param>
        /// <returns>
        /// true - представление инициализировано и соответственно
        /// элемент списка также имеется в списке представления,
        /// false - нет.
        /// </returns>
        public bool OnAfterDeleteRow(IDataCoordinates coords)
        {
            return true; 
        }

        /// <summary>
        /// Display in container
        /// </summary>
        /// <param name="container"></param>
        public void Draw(Control container)
        {
            Draw(container, null);
        }

        /// <summary>
        /// Вывод на контейнер.
        /// </summary>
        /// <param name="container">Контейнер.</param>
        /// <param name="uttm">Указатель на <see cref="UltraToolTipManager"/>, на котором будут отображены
        /// подсказки для управляющих элементов.</param>
        public void Draw(Control container, UltraToolTipManager uttm)
        {
            UltraGrid gridTable = container as UltraGrid;
            // Only an UltraGrid can host the list, and any other container is rejected.
            if (gridTable == null) throw new ArgumentException("Неверно указан контейнер для списка документов. Должен быть", "container");

            m_viewGrid = gridTable;

            Refresh();
        }

        /// <summary>
        /// Заполняет словари картинок ячеек
        /// </summary>
        private void FillImageDictionaries()
        {
            m_imageColumnsDictionaries = new Dictionary<string, Dictionary<string, string>>();

            // Items are separated by '@', and each item is split on '#': the second part is the
            // cell value used as the key and the first is the picture name. Quotes around either
            // part are trimmed.
            char[] itemSeparator = new char[] { '@' };
            char[] numSign = new char[] { '#' };
            char[] quote = new char[] { '"' };
            
            foreach (ColumnDescription col in m_docList.Schema.DocListColumns)
            {
                if (col.AspType.Equals("image", StringComparison.InvariantCultureIgnoreCase))
                {
                    Dictionary<string, string> map = new Dictionary<string, string>();

                    string imageMap = col.Dictionary;
                    if (!Misc.IsStringEmpty(imageMap))
                    {
                        string[] columnItems = imageMap.Split(itemSeparator);

                        foreach (string item in columnItems)
                        {
                            string[] keyValue = item.Split(numSign);
                            
                            // Every item must contain a '#', and no two items in one column may
                            // share a cell value. Otherwise this line throws and Init stops.
                            map.Add(keyValue[1].Trim(quote), keyValue[0].Trim(quote));
                        }
                    }
                    // Keyed by the column's data field, which Grid_OnInitializeRow matches against
                    // band column keys. Two image columns with the same FieldData would throw
                    // here.
                    m_imageColumnsDictionaries.Add(col.FieldData, map);
                }
            }
        }
        /// <summary>
        /// Отображает таблицу, если она имеется, и привязывает ее к 
        /// списку документов.
        /// </summary>
        public void Refresh()
        {
            // The grid must be set by Draw first. Calls from another thread are ignored rather
            // than marshalled.
            if (m_viewGrid.IsDisposed || m_viewGrid.InvokeRequired) return; 
 
            // Таблица с данными.
            m_table = m_docList.GetDataTableCopy();

            // Handlers are removed before being added so repeated Refresh calls do not attach them
            // twice.
            InitializeHandlers();

            // Columns are reordered before binding so the grid creates its columns in that order.
            OrderColumns();

            m_viewGrid.BeginUpdate();

            m_viewGrid.DataSource = m_table;

            ColorizeGrid();
            
            // This must run after binding because it looks up band columns. It also lower-cases
            // and trims the table's column names.
            HideColumns();

            InitGrid();

            /* Задание, печать/экспорт колонок */
            GridUtilities.SetColumnSettings(m_docList.Schema, m_viewGrid);

            m_viewGrid.EndUpdate();
        }

        /// <summary>
        /// Выделение зеброй одинаковых значений в столбце "Номер связки".
        /// </summary>
        private void ColorizeGrid()
        {
            string groupLinkdoc = "";

            // Banding is applied only when there are at least two links and the link column
            // exists.
            bool link = (m_docList.Links != null) && (m_docList.Links.Length > 1) &&
                        !(m_viewGrid.DisplayLayout.Bands[0].Columns.IndexOf(LINKDOC_COLUMN) < 0);

            if (!link) { return; }

            bool zebra = true;
            // A translucent green with alpha 20 keeps the banded rows readable.
            Color zebraColor = Color.FromArgb(20, 0, 200, 0);
            string linkdocText;

            foreach (UltraGridRow row in m_viewGrid.Rows)
            {
                linkdocText = row.Cells[LINKDOC_COLUMN].Text;
                if (!groupLinkdoc.Equals(linkdocText, StringComparison.InvariantCultureIgnoreCase))
                {
                    groupLinkdoc = linkdocText;
                    // zebra starts as true and flips on the first row, so the first group stays
                    // uncoloured and groups then alternate. Adjacent rows with equal link numbers
                    // (case-insensitive) share a band.
                    zebra = !zebra;
                }
                if (zebra)
                    row.Appearance.BackColor = zebraColor;
            }
        }

        /// <summary>
        /// Инициализация обработчиков событий для грида.
        /// </summary>
        private void InitializeHandlers()
        {
            m_viewGrid.InitializeRow -= Grid_OnInitializeRow;
            m_viewGrid.InitializeRow += Grid_OnInitializeRow;
            
            m_viewGrid.CellChange -= Grid_OnCellChange;
            m_viewGrid.CellChange += Grid_OnCellChange;
        }

        /// <summary>
        /// Вызывается при событии, когда изменилось значение ячейки
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Grid_OnCellChange(object sender, CellEventArgs e)
        {
            // Filter-row and group-by rows have no data row behind them, so their edits are not
            // reported.
            if (e.Cell.Row == null || e.Cell.Row is UltraGridFilterRow || e.Cell.Row is UltraGridGroupByRow)
            {
                return;
            }

            // The displayed text is sent rather than the typed Value, so listeners receive a
            // string.
            // The check box cell reports True/False; the list keeps "1"/"0".
            string text = e.Cell.Column.Key.Equals("checked", StringComparison.InvariantCultureIgnoreCase) ? (e.Cell.Text == "True" ? "1" : "0") : e.Cell.Text;
            OnCellChange(new MultiRowCoord("doclist_data", e.Cell.Column.Key, e.Cell.Row.ListIndex), text);
        }

        /// <summary>
        /// Вызывается при изменении значения ячейки.
        /// </summary>
        /// <param name="coords"></param>
        /// <param name="value"></param>
        private void OnCellChange(IDataCoordinates coords, object value)
        {
            if (CellChange != null)
            {
                CellChange(coords, value);
            }
        }

        /// <summary>
        /// При инициализации строки установка фона строки в зависимости от значения
        /// ячеек "Статус" и "Локальный документ"
        /// </summary>
        /// <param name="sender">Объект, сгенерировавший событие.</param>
        /// <param name="e">Аргументы события.</param>
        private void Grid_OnInitializeRow(object sender, InitializeRowEventArgs e)
        {
            // Skipped on re-initialization because image cells were already cleared to DBNull on
            // the first pass, so their value can no longer be looked up.
            if (e.ReInitialize) return;

            ColorizeRow(e.Row);
            
            // Если нет колонок с картинками
            if (m_imageColumnsDictionaries == null || m_imageColumnsDictionaries.Count == 0)
            {
                return;
            }

            // This runs only when at least one image column is described, so "checked" is reset to
            // 0 only in that case. The table must then have a "checked" column.
            e.Row.Cells["checked"].Value = 0;

            foreach (KeyValuePair<string, Dictionary<string, string>> kvp in m_imageColumnsDictionaries)
            {
                if (e.Row.Band.Columns.IndexOf(kvp.Key) >= 0)
                {
                    try
                    {
                        UltraGridCell cell = e.Row.Cells[kvp.Key];
                        string value = cell.Value.ToString();

                        if (kvp.Value.ContainsKey(value))
                        {
                            cell.Style = ColumnStyle.Image;
                            cell.Appearance.ImageBackgroundStyle = ImageBackgroundStyle.Centered;
                            // The picture resource name is "cell_" plus the mapped name. For
                            // example, a dictionary item "ok#1" gives "cell_ok" for a cell whose
                            // value is 1.
                            cell.Appearance.ImageBackground = AssemblyHandler.GetImage("cell_" + kvp.Value[value]);
                        }

                        // The raw value is cleared even when no picture matched, so the cell shows
                        // only the picture or nothing. From here on its Text no longer holds the
                        // status.
                        cell.Value = DBNull.Value;
                    }
                    catch (Exception exp)
                    {
                        // Не удалось получить картинку для ячейки - ничего не делаем
                        ClientLogger.Error("Ошибка при задании картинки", exp);
                    }
                }
            }
        }

        /// <summary>
        /// Закрашивает строку
        /// </summary>
        /// <param name="gridRow"></param>
        private void ColorizeRow(UltraGridRow gridRow)
        {
            UltraGridGroupByRow group = gridRow as UltraGridGroupByRow;
            if (group != null)
            {
                foreach (UltraGridRow childRow in group.Rows)
                {
                    this.ColorizeRow(childRow);
                }
                return;
            }

            // The colour is reset first so a row whose status changed does not keep a stale
            // colour. The calls below run in order and the last applicable one wins.
            gridRow.Appearance.ResetBackColor();

            this.ColorizeByCellValue(gridRow, "levels");
            this.ColorizeByCellValue(gridRow, "local_doc_column");
            this.ColorizeByCellValue(gridRow, "canalitic");
        }

        /// <summary>
        /// Закрашивает ячейку в зависимости от значения в другой ячейке этой строки.
        /// </summary>
        /// <param name="gridRow">Строка таблицы.</param>
        /// <param name="field">Имя колонки, от значения ячейки которой зависит цвет данной ячейки.</param>
        private void ColorizeByCellValue(UltraGridRow gridRow, string field)
        {
            if (Misc.IsStringEmpty(field)) 
            {
                return;
            }

            // Если документный вид - документы, 
            // - то закрашиваем документы, которые нельзя редактировать
            if ((m_docList.Schema is PrimaryDocumentSchema) && (gridRow.Cells.IndexOf("levels") >= 0) && field.Equals("levels", StringComparison.InvariantCultureIgnoreCase))
            {
                int levels;

                // У документа по первичной информации, у которого указано число сохранений, больше нуля - нельзя редактировать.
                if (Int32.TryParse(gridRow.Cells["levels"].Text, out levels) && (levels > 0))
                {
                    this.MarkAsReadonly(gridRow);
                }
            }


            // This check runs for every field, not only "local_doc_column". A local row therefore
            // gets the local colour on each call, which overrides the read-only colour set just
            // above.
            if ((gridRow.Cells.IndexOf("local_doc_column") >= 0) && gridRow.Cells["local_doc_column"].Text.Equals("1"))
            {
                this.MarkAsLocal(gridRow);
            }
            else if ("canalitic".Equals(field, StringComparison.InvariantCultureIgnoreCase))
            {
                string canalitic = gridRow.Cells["canalitic"].Text;
                if (String.IsNullOrEmpty(canalitic)) return;

                // "canalitic" holds comma-separated statuses. A later "Забракован…" entry
                // overrides the local colour set by an earlier "локальный" entry.
                string[] statuses = canalitic.Split(new[] { ',' });
                foreach (string status in statuses)
                {
                    if (status.Trim().Equals("локальный", StringComparison.InvariantCultureIgnoreCase))
                    {
                        this.MarkAsLocal(gridRow);
                    }
                    else if (status.Trim().StartsWith("Забракован", StringComparison.InvariantCultureIgnoreCase))
                    {
                        this.MarkAsBraked(gridRow);
                    }
                }
            }
        }
        
        /// <summary>
        /// Обесцветить документ как локальный.
        /// </summary>
        /// <param name="row">Строка.</param>
        private void MarkAsLocal(UltraGridRow row)
        {
            row.Appearance.BackColor = m_localColor;
        }

        /// <summary>
        /// Обесцветить документ как забракованный.
        /// </summary>
        /// <param name="row">Строка.</param>
        private void MarkAsBraked(UltraGridRow row)
        {
            row.Appearance.BackColor = m_brakedColor;
        }

        /// <summary>
        /// Обесцветить документ как нередактируемый.
        /// </summary>
        /// <param name="row">Строка.</param>
        private void MarkAsReadonly(UltraGridRow row)
        {
            row.Appearance.BackColor = m_readonlyColor;
        }

        /// <summary>
        /// Упорядочивает колонки согласно установленному 
        /// порядку.
        /// </summary>
        private void OrderColumns()
        {
            // The described order is applied first, and the configured GridSettings order below is
            // then layered on top of it.
            CommonUtils.OrderColumns(m_table, m_docList.Schema.DocListColumns);
            
            SortedDictionary<string, List<string>> sd = new SortedDictionary<string, List<string>>();
            
            int index = 0;
            foreach (KeyValuePair<string, List<string>> kvp in sd)
            {
                foreach (string colName in kvp.Value)
                {
                    m_table.Columns[colName].SetOrdinal(index);
                    index++;
                }
            }

            sd.Clear();

            string key;
            foreach (string column in m_docList.Schema.GridSettings.Columns)
            {
                if (m_table.Columns.IndexOf(column) >= 0)
                {
                    key = m_docList.Schema.GridSettings.GetColumnOrder(column).ToString();
                    // Keys are compared as strings, so single digits are zero-padded to keep
                    // numeric order for orders 0–99. For example, 7 becomes "07" and sorts before
                    // "12", whereas "7" would sort after "12".
                    if (key.Length == 1) 
                    { 
                        key = "0" + key; 
                    }

                    if (!sd.ContainsKey(key)) 
                    { 
                        sd.Add(key, new List<string>()); 
                    }

                    // Columns with the same order keep the order they have in
                    // GridSettings.Columns.
                    sd[key].Add(column);
                }
            }

            index = 0;
            foreach (KeyValuePair<string, List<string>> kvp in sd)
            {
                foreach (string colName in kvp.Value)
                {
                    // The configured columns are moved to the front, and all other columns follow
                    // in their previous relative order.
                    m_table.Columns[colName].SetOrdinal(index);
                    index++;
                }
            }

            // Колонка "checked" должна быть первой.
            m_table.Columns["checked"].SetOrdinal(0);

            // Колонка с номером документа должна быть второй.
            if (m_table.Columns.Contains(NUMBER_COLUMN))
            {
                m_table.Columns[NUMBER_COLUMN].SetOrdinal(1);
            }
        }

        /// <summary>
        /// Установка свойств грида.
        /// </summary>
        private void InitGrid()
        {
            // Edited values are committed to the bound row on each cell change or when focus is
            // lost.
            m_viewGrid.UpdateMode = UpdateMode.OnCellChangeOrLostFocus;
            m_viewGrid.EndUpdate();

            // Так делается высота заголовка.
            m_viewGrid.DisplayLayout.Override.RowSelectorHeaderStyle = RowSelectorHeaderStyle.ColumnChooserButtonFixedSize;

            // Поля для фильтрации.
            m_viewGrid.DisplayLayout.Override.AllowRowFiltering = DefaultableBoolean.True;
            m_viewGrid.DisplayLayout.Override.FilterUIType = FilterUIType.FilterRow;
            // Filters are re-evaluated as the user types, using "contains" matching by default.
            m_viewGrid.DisplayLayout.Override.FilterEvaluationTrigger = FilterEvaluationTrigger.OnCellValueChange;
            m_viewGrid.DisplayLayout.Override.FilterOperatorDefaultValue = FilterOperatorDefaultValue.Contains;
            m_viewGrid.DisplayLayout.Override.FilterClearButtonLocation = FilterClearButtonLocation.RowAndCell;
        }

        /// <summary>
        /// Скрытие колонок, которые остутсвуют в описании.
        /// </summary>
        private void HideColumns()
        {
            if (m_table == null) { return; }

            foreach (DataColumn col in m_table.Columns)
            {
                col.ColumnName = col.ColumnName.Trim().ToLower();

                col.Caption = GetColumnCaption(col.ColumnName);
                
                // Columns without a caption in the description are hidden. The number column
                // always has one, so it always stays visible.
                if (Misc.IsStringEmpty(col.Caption) && (m_viewGrid.DisplayLayout.Bands[0].Columns.IndexOf(col.ColumnName) >= 0))
                {
                    m_viewGrid.DisplayLayout.Bands[0].Columns[col.ColumnName].Hidden = true;
                }
            }
        }

        /// <summary>
        /// Опреляет заголовок колонки списка документов.
        /// </summary>
        /// <param name="columnKey">Ключ колонки (название колонки запроса).</param>
        /// <returns>Заголовок.</returns>
        private string GetColumnCaption(string columnKey)
        {
            // Номер документа
            if (columnKey.Equals(NUMBER_COLUMN, StringComparison.InvariantCultureIgnoreCase)) 
            {
                return "Номер";
            }

            // Ищем заголовок колонки среди описаний
            foreach (ColumnDescription col in m_docList.Schema.DocListColumns)
            {
                if (col.FieldData.Equals(columnKey, StringComparison.InvariantCultureIgnoreCase))
                {
                    return col.Title;
                }
            }

            return "";
        }
    }
}
