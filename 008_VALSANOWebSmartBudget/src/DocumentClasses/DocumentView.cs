/*
 * Builds and runs the document card on a WinForms container. Draw lays out the tab pages first,
 * then header fields with labels, text boxes and optional dictionary buttons, then grids bound to
 * the document's view tables; each element is placed from the XML in its ATTRIBUTES. Text boxes
 * are indexed by "table.field" and grids by table name, so document notifications (SetValue,
 * OnAfterAddRow, RefreshValues, HandleMessage) can find them. User edits go out through OnValidate
 * and OnCallDictionary, and the m_updating flag keeps values written from the document from being
 * sent back as input. Model must be set before Draw or Init.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win.UltraWinToolTip;
using VALSANO.Web.SmartBudget.Classes;
using VALSANO.Web.SmartBudget.Controls;
using VALSANO.Web.SmartBudget.Interfaces;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.KSPrimary;

namespace VALSANO.Web.SmartBudget.DocumentClasses
{
    /// <summary>
    /// Представление документа - карточка: поля заголовка (надпись и поле ввода на местах из
    /// описания ATTRIBUTES, у поля со справочником - кнопка выбора), таблицы (гриды) и закладки.
    /// Ввод пользователя передается через события Validate и CallDictionary (контроллеру).
    /// </summary>
    public class DocumentView : BaseEventsProvider
    {
        #region Константы

        /// <summary>
        /// Values of CLASS_NAME in the containers table; they are trimmed and compared without
        /// regard to case.
        /// </summary>
        private const string GRID_CLASS = "GRID_CLASS";
        private const string TAB_CLASS = "TAB_CLASS";
        /// <summary>
        /// Width taken from a text box to make room for the dictionary button, which then fills the
        /// freed space on its right.
        /// </summary>
        private const int DICTIONARY_BUTTON_WIDTH = 22;

        #endregion

        #region Поля

        private Control m_container;
        /// <summary>
        /// Text boxes keyed by "table.field", the same text as their Name, without regard to case;
        /// SetValue and FindField build the same key.
        /// </summary>
        private readonly Dictionary<string, Control> m_fields = new Dictionary<string, Control>(StringComparer.InvariantCultureIgnoreCase);
        /// <summary>
        /// Grids keyed by the name of the bound view table, which is what coordinates carry as
        /// Alias.
        /// </summary>
        private readonly Dictionary<string, UltraGrid> m_grids = new Dictionary<string, UltraGrid>(StringComparer.InvariantCultureIgnoreCase);
        /// <summary>
        /// Column description for each drawn text box or button; it supplies the field title for
        /// the warning shown when a value is rejected.
        /// </summary>
        private readonly Dictionary<Control, ColumnDescription> m_descriptions = new Dictionary<Control, ColumnDescription>();
        private TabControl m_tabs;
        /// <summary>
        /// The last field or grid that got focus, or a grid that just received a new row;
        /// GetActiveCoord reads it.
        /// </summary>
        private Control m_activeControl;
        /// <summary>
        /// True while a document value is written into a text box, so that Validated does not treat
        /// this text as user input.
        /// </summary>
        private bool m_updating;

        #endregion

        /// <summary>
        /// Документ
        /// </summary>
        public Document Model { get; internal set; }

        /// <summary>
        /// Элементы карточки (null - карточка не выведена)
        /// </summary>
        public Control.ControlCollection Controls
        {
            get { return m_container == null ? null : m_container.Controls; }
        }

        #region Вывод

        /// <summary>
        /// Инициализация представления: значения документа в полях
        /// </summary>
        public virtual void Init()
        {
            RefreshValues();
        }

        /// <summary>
        /// Выводит поля и таблицы документа на контейнер (uttm - менеджер подсказок карточки)
        /// </summary>
        public void Draw(Control container, UltraToolTipManager uttm)
        {
            m_container = container;
            // The tooltip manager is attached to the form only when it has no containing control
            // yet, so an existing assignment is kept.
            if (uttm != null && uttm.ContainingControl == null)
                uttm.ContainingControl = container.FindForm();
            // Layout is suspended for the whole build and resumed at the end, so controls are not
            // laid out one by one.
            container.SuspendLayout();
            // Tabs are drawn first because GetParent can place fields and grids on a tab page only
            // once that page exists.
            DrawTabs(container);
            foreach (ColumnDescription column in Model.Schema.ControlsList)
            {
                // Grid columns are drawn inside their grids, and fields without ATTRIBUTES have no
                // position, so both are skipped here.
                if (column.IsGridColumn || Misc.IsStringEmpty(column.Attributes))
                    continue;
                DrawField(GetParent(column.Parent, container), column);
            }
            DocumentSchema schema = Model.Schema as DocumentSchema;
            if (schema != null && schema.Containers.Columns.Contains("CLASS_NAME"))
            {
                foreach (DataRow row in schema.Containers.Rows)
                {
                    if (GRID_CLASS.Equals(row["CLASS_NAME"].ToString().Trim(), StringComparison.InvariantCultureIgnoreCase))
                        DrawGrid(GetParent(GetString(row, "PARENT"), container), row);
                }
            }
            container.ResumeLayout();
        }

        /// <summary>
        /// Размер контейнера - по выведенным элементам (с полями 10 точек)
        /// </summary>
        public void ResizeContainer()
        {
            if (m_container == null)
                return;
            // Only direct children are measured. For example, controls ending at right 300 and
            // bottom 180 give a container of 310 by 190, and with no controls it becomes 10 by 10.
            int right = 0;
            int bottom = 0;
            foreach (Control control in m_container.Controls)
            {
                right = Math.Max(right, control.Right);
                bottom = Math.Max(bottom, control.Bottom);
            }
            m_container.Size = new Size(right + 10, bottom + 10);
        }

        /// <summary>
        /// Закладки карточки: одна панель закладок, страница на закладку
        /// </summary>
        private void DrawTabs(Control container)
        {
            DocumentSchema schema = Model.Schema as DocumentSchema;
            if (schema == null || !schema.Containers.Columns.Contains("CLASS_NAME"))
                return;
            foreach (DataRow row in schema.Containers.Rows)
            {
                if (!TAB_CLASS.Equals(row["CLASS_NAME"].ToString().Trim(), StringComparison.InvariantCultureIgnoreCase))
                    continue;
                // A single TabControl is created on the first TAB_CLASS row and placed by that
                // row's ATTRIBUTES; later tab rows only add pages.
                if (m_tabs == null)
                {
                    m_tabs = new TabControl();
                    PlaceControl(m_tabs, GetString(row, "ATTRIBUTES"), container);
                    container.Controls.Add(m_tabs);
                }
                TabPage page = new TabPage(GetString(row, "TITLE"));
                // The page name is the OBJ_CODE that PARENT values of fields and grids refer to;
                // FINDTABPAGE also selects pages by it.
                page.Name = GetString(row, "OBJ_CODE");
                m_tabs.TabPages.Add(page);
            }
        }

        private Control GetParent(string parent, Control container)
        {
            // A parent that is empty, or that names no existing tab page, puts the element
            // straight on the container.
            if (m_tabs != null && !Misc.IsStringEmpty(parent) && m_tabs.TabPages.ContainsKey(parent))
                return m_tabs.TabPages[parent];
            return container;
        }

        /// <summary>
        /// Поле заголовка: надпись и поле ввода (кнопка для button)
        /// </summary>
        private void DrawField(Control parent, ColumnDescription column)
        {
            // A missing or unparsable ATTRIBUTES string gives an empty XmlDocument, so the element
            // falls back to the default position and size.
            XmlDocument attributes = LoadAttributes(column.Attributes);
            // A button column gets only a button, with its text from the Text property or else the
            // title; it has no coordinates and is not added to m_fields, so it never shows values.
            if (column.AspType.Equals("button", StringComparison.InvariantCultureIgnoreCase))
            {
                ControlButton button = new ControlButton();
                button.Text = GetProp(attributes, "Ctrl", "Text", column.Title);
                PlaceControl(button, attributes, parent);
                parent.Controls.Add(button);
                m_descriptions[button] = column;
                return;
            }
            // The label appears only when there is a title and the attributes contain an Lbl
            // element; it sits 3 points lower to line up with the text box, so TOP 40 puts it at
            // 43.
            if (!Misc.IsStringEmpty(column.Title) && attributes.SelectSingleNode("/Attr/Lbl") != null)
            {
                Label label = new Label();
                label.AutoSize = true;
                label.Text = column.Title;
                label.Location = new Point(GetIntProp(attributes, "Lbl", "LEFT", 0), GetIntProp(attributes, "Lbl", "TOP", 0) + 3);
                parent.Controls.Add(label);
            }
            TextBox textBox = new TextBox();
            // The name "table.field" is the key shared with m_fields and the base of the
            // dictionary button's name.
            textBox.Name = string.Format("{0}.{1}", column.Alias, column.FieldData);
            PlaceControl(textBox, attributes, parent);
            // Read-only state comes from the document, and it later blocks Validated, EndEdit and
            // F1 for this box.
            textBox.ReadOnly = !Model.IsEditable(column);
            if (column.AspType.Equals("numeric", StringComparison.InvariantCultureIgnoreCase))
                textBox.TextAlign = HorizontalAlignment.Right;
            // The coordinates in Tag are how ShowValue, CommitText and GetActiveCoord find this
            // box's document value.
            textBox.Tag = new DataCoordinates(column.Alias, column.FieldData);
            textBox.Enter += Control_Enter;
            textBox.Validated += TextBox_Validated;
            textBox.KeyDown += TextBox_KeyDown;
            parent.Controls.Add(textBox);
            // A later field with the same table and field replaces the earlier one in the index,
            // so only the last one is refreshed.
            m_fields[textBox.Name] = textBox;
            m_descriptions[textBox] = column;
            // Only fields that have a dictionary method get the button.
            if (Misc.IsStringEmpty(column.ControlDictMethod))
                return;
            // For example, a text box 200 wide shrinks to 178, and the button takes the 22 points
            // after it at the same top and height.
            textBox.Width -= DICTIONARY_BUTTON_WIDTH;
            Button dictionaryButton = new Button();
            dictionaryButton.Name = textBox.Name + ".dictionary";
            dictionaryButton.Text = "...";
            dictionaryButton.Font = new Font(textBox.Font.FontFamily, 7f);
            dictionaryButton.Padding = Padding.Empty;
            dictionaryButton.Bounds = new Rectangle(textBox.Right, textBox.Top, DICTIONARY_BUTTON_WIDTH, textBox.Height);
            // The button is disabled for read-only fields; its Tag holds the text box so the click
            // handler can reach the field.
            dictionaryButton.Enabled = !textBox.ReadOnly;
            dictionaryButton.Tag = textBox;
            dictionaryButton.Click += DictionaryButton_Click;
            parent.Controls.Add(dictionaryButton);
        }

        /// <summary>
        /// Таблица документа (грид) с колонками - полями таблицы
        /// </summary>
        private void DrawGrid(Control parent, DataRow description)
        {
            string gridCode = GetString(description, "OBJ_CODE");
            string tableName = GetString(description, "ALIAS");
            // No grid is drawn when the document has no view table for the ALIAS.
            DataTable table = Model.GetViewTable(tableName);
            if (table == null)
                return;
            UltraGrid grid = new UltraGrid();
            grid.Name = gridCode;
            // Tag keeps the table name, which becomes the Alias of coordinates built from this
            // grid's cells.
            grid.Tag = table.TableName;
            PlaceControl(grid, GetString(description, "ATTRIBUTES"), parent);
            // Rows cannot be added or deleted in the grid itself; only cell updates are allowed,
            // and a click starts editing.
            grid.DisplayLayout.Override.AllowAddNew = AllowAddNew.No;
            grid.DisplayLayout.Override.AllowDelete = DefaultableBoolean.False;
            grid.DisplayLayout.Override.AllowUpdate = DefaultableBoolean.True;
            grid.DisplayLayout.Override.CellClickAction = CellClickAction.Edit;
            grid.DataSource = table;
            // Collects this grid's columns from ControlsList, keyed by field without regard to
            // case; a repeated field keeps its first description.
            Dictionary<string, ColumnDescription> columns = new Dictionary<string, ColumnDescription>(StringComparer.InvariantCultureIgnoreCase);
            foreach (ColumnDescription column in Model.Schema.ControlsList)
            {
                if (column.IsGridColumn && column.Parent.Equals(gridCode, StringComparison.InvariantCultureIgnoreCase) && !columns.ContainsKey(column.FieldData))
                    columns.Add(column.FieldData, column);
            }
            int position = 0;
            // Each described field that exists in the table gets the next visible position,
            // starting at 0; described fields absent from the table take no position.
            foreach (ColumnDescription column in columns.Values)
            {
                if (grid.DisplayLayout.Bands[0].Columns.IndexOf(column.FieldData) < 0)
                    continue;
                UltraGridColumn gridColumn = grid.DisplayLayout.Bands[0].Columns[column.FieldData];
                gridColumn.Header.VisiblePosition = position++;
            }
            // Table columns without a description are hidden; described ones get the schema title
            // and are editable only when the document allows editing that field.
            foreach (UltraGridColumn gridColumn in grid.DisplayLayout.Bands[0].Columns)
            {
                ColumnDescription column;
                if (!columns.TryGetValue(gridColumn.Key, out column))
                {
                    gridColumn.Hidden = true;
                    continue;
                }
                gridColumn.Header.Caption = column.Title;
                gridColumn.CellActivation = Model.IsEditable(column) ? Activation.AllowEdit : Activation.ActivateOnly;
            }
            grid.Enter += Control_Enter;
            grid.DoubleClickCell += Grid_DoubleClickCell;
            parent.Controls.Add(grid);
            // Indexed by table name, so OnAfterAddRow and FOCUS_ITEM can find the grid from
            // coordinates.
            m_grids[table.TableName] = grid;
        }

        private static XmlDocument LoadAttributes(string attributes)
        {
            XmlDocument doc = new XmlDocument();
            try
            {
                // Empty text is not parsed, and a parse error is logged; either way callers get a
                // non-null document.
                if (!Misc.IsStringEmpty(attributes))
                    doc.LoadXml(attributes);
            }
            catch (XmlException ex)
            {
                ClientLogger.Error(string.Format("Ошибка разбора положения элемента [{0}]", attributes), ex);
            }
            return doc;
        }

        /// <summary>
        /// Свойство prop элемента element описания положения (без учета регистра)
        /// </summary>
        private static string GetProp(XmlDocument attributes, string element, string prop, string defaultValue)
        {
            // An empty document has no root element, so every lookup returns the default.
            if (attributes.DocumentElement == null)
                return defaultValue;
            // Returns the trimmed text of the first prop node under /Attr/element whose name
            // attribute matches without regard to case, so <prop name="left">40</prop> under Ctrl
            // answers LEFT with 40.
            foreach (XmlNode node in attributes.SelectNodes(string.Format("/Attr/{0}/prop", element)))
            {
                XmlAttribute name = node.Attributes["name"];
                if (name != null && name.Value.Equals(prop, StringComparison.InvariantCultureIgnoreCase))
                    return node.InnerText.Trim();
            }
            return defaultValue;
        }

        private static int GetIntProp(XmlDocument attributes, string element, string prop, int defaultValue)
        {
            int value;
            // Missing or non-numeric text gives the default.
            return int.TryParse(GetProp(attributes, element, prop, ""), out value) ? value : defaultValue;
        }

        private static void PlaceControl(Control control, string attributes, Control parent)
        {
            PlaceControl(control, LoadAttributes(attributes), parent);
        }

        /// <summary>
        /// Место и привязка элемента по описанию положения (extendtoright, extendtobottom -
        /// растягивается с контейнером)
        /// </summary>
        private static void PlaceControl(Control control, XmlDocument attributes, Control parent)
        {
            // Defaults when a value is missing: left 10, top 10, width 100, height 20.
            control.Bounds = new Rectangle(GetIntProp(attributes, "Ctrl", "LEFT", 10), GetIntProp(attributes, "Ctrl", "TOP", 10),
                                           GetIntProp(attributes, "Ctrl", "Width", 100), GetIntProp(attributes, "Ctrl", "Height", 20));
            AnchorStyles anchor = AnchorStyles.Top | AnchorStyles.Left;
            if (GetProp(attributes, "Ctrl", "extendtoright", "").Equals("true", StringComparison.InvariantCultureIgnoreCase))
            {
                anchor |= AnchorStyles.Right;
                // A stretched control grows to end 10 points short of the parent's edge but never
                // shrinks below its described size; left 10 in a parent 400 wide gives width
                // max(100, 380) = 380, and the height works the same way.
                control.Width = Math.Max(control.Width, parent.ClientSize.Width - control.Left - 10);
            }
            if (GetProp(attributes, "Ctrl", "extendtobottom", "").Equals("true", StringComparison.InvariantCultureIgnoreCase))
            {
                anchor |= AnchorStyles.Bottom;
                control.Height = Math.Max(control.Height, parent.ClientSize.Height - control.Top - 10);
            }
            control.Anchor = anchor;
        }

        private static string GetString(DataRow row, string column)
        {
            return row.Table.Columns.Contains(column) && row[column] != DBNull.Value ? row[column].ToString().Trim() : "";
        }

        #endregion

        #region Значения

        /// <summary>
        /// Показывает в полях значения документа
        /// </summary>
        public void RefreshValues()
        {
            // Only text boxes are refreshed; grids display their bound tables directly.
            foreach (Control control in m_fields.Values)
                ShowValue(control);
        }

        /// <summary>
        /// Значение изменено в документе: показать его в поле
        /// </summary>
        public bool SetValue(IDataCoordinates coord, object value)
        {
            Control control;
            // The key is built as "Alias.Field", the same form as text box names; coordinates of
            // fields not drawn on the card return false.
            if (coord == null || !m_fields.TryGetValue(string.Format("{0}.{1}", coord.Alias, coord.Field), out control))
                return false;
            // The value argument is not used; the text is read again from the document through
            // ShowValue.
            ShowValue(control);
            return true;
        }

        private void ShowValue(Control control)
        {
            // Disposed controls are skipped, so a notification arriving after the card is closed
            // does nothing.
            if (control.IsDisposed)
                return;
            // The flag is raised only around the Text assignment, so Validated cannot send the
            // document's own value back.
            m_updating = true;
            control.Text = Model.GetText((IDataCoordinates)control.Tag);
            m_updating = false;
        }

        /// <summary>
        /// В таблицу документа добавлена строка: она становится текущей
        /// </summary>
        public bool OnAfterAddRow(IDataCoordinates coord)
        {
            UltraGrid grid;
            // Only grids indexed under the coordinate's Alias, that is its table name, are
            // handled.
            if (coord == null || !m_grids.TryGetValue(coord.Alias, out grid) || grid.IsDisposed)
                return false;
            // The row is found by its index in the bound list; if it is not found the active row
            // stays as it was, but the grid still becomes the active control.
            UltraGridRow row = grid.Rows.GetRowWithListIndex(coord.GetRowNum());
            if (row != null)
                grid.ActiveRow = row;
            m_activeControl = grid;
            return true;
        }

        /// <summary>
        /// Завершает правку в полях и таблицах (значения записываются в документ)
        /// </summary>
        public void EndEdit()
        {
            // Grids first push pending cell edits into their tables; then every editable text box
            // whose text differs from the document is committed as if it had lost focus.
            foreach (UltraGrid grid in m_grids.Values)
            {
                if (!grid.IsDisposed)
                    grid.UpdateData();
            }
            foreach (Control control in m_fields.Values)
            {
                TextBox textBox = control as TextBox;
                if (textBox != null && !textBox.IsDisposed && !textBox.ReadOnly && textBox.Text != Model.GetText((IDataCoordinates)textBox.Tag))
                    CommitText(textBox);
            }
        }

        #endregion

        #region Ввод пользователя

        private void Control_Enter(object sender, EventArgs e)
        {
            m_activeControl = (Control)sender;
        }

        private void TextBox_Validated(object sender, EventArgs e)
        {
            TextBox textBox = (TextBox)sender;
            // Nothing is sent while the document is writing, for read-only boxes, or when the text
            // still equals the document text, so leaving an unchanged field does not call the
            // document.
            if (m_updating || textBox.ReadOnly || textBox.Text == Model.GetText((IDataCoordinates)textBox.Tag))
                return;
            CommitText(textBox);
        }

        private void CommitText(TextBox textBox)
        {
            IDataCoordinates coord = (IDataCoordinates)textBox.Tag;
            // A rejected value shows a warning with the field title; in both cases the box is then
            // refilled from the document, so a rejected entry is replaced by the stored value.
            if (!OnValidate(coord, textBox.Text))
            {
                ColumnDescription column = m_descriptions[textBox];
                MessageBox.Show(string.Format("Значение не подходит для поля «{0}».", column.Title), "Внимание", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            ShowValue(textBox);
        }

        private void TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            // F1 on an editable field calls its dictionary with the current text.
            if (e.KeyCode != Keys.F1)
                return;
            TextBox textBox = (TextBox)sender;
            if (!textBox.ReadOnly)
                OnCallDictionary((IDataCoordinates)textBox.Tag, textBox.Text);
        }

        private void DictionaryButton_Click(object sender, EventArgs e)
        {
            TextBox textBox = (TextBox)((Control)sender).Tag;
            // The text box becomes the active control before the call, because clicking the button
            // moved focus away from the field.
            m_activeControl = textBox;
            OnCallDictionary((IDataCoordinates)textBox.Tag, textBox.Text);
        }

        private void Grid_DoubleClickCell(object sender, DoubleClickCellEventArgs e)
        {
            UltraGrid grid = (UltraGrid)sender;
            // The handler works on the grid's active cell; when there is none, nothing happens.
            UltraGridCell cell = grid.ActiveCell;
            if (cell == null)
                return;
            MultiRowCoord coord = new MultiRowCoord((string)grid.Tag, cell.Column.Key, cell.Row.ListIndex);
            // The dictionary is called only when a grid column description for this table and
            // field has a dictionary method; the first match decides.
            foreach (ColumnDescription column in Model.Schema.ControlsList)
            {
                if (column.IsGridColumn && column.Alias.Equals(coord.Alias, StringComparison.InvariantCultureIgnoreCase) &&
                    column.FieldData.Equals(coord.Field, StringComparison.InvariantCultureIgnoreCase) && !Misc.IsStringEmpty(column.ControlDictMethod))
                {
                    OnCallDictionary(coord, cell.Text);
                    return;
                }
            }
        }

        /// <summary>
        /// Текущее значение карточки: ячейка таблицы или поле, в котором был фокус
        /// </summary>
        public IDataCoordinates GetActiveCoord()
        {
            UltraGrid grid = m_activeControl as UltraGrid;
            if (grid != null && !grid.IsDisposed)
            {
                // With no active row the row is 0 for an empty grid and -1 otherwise, so focus in
                // a 5-row grid with no active row gives row -1; the field is empty when no cell is
                // active.
                int row = grid.ActiveRow != null ? grid.ActiveRow.ListIndex : (grid.Rows.Count == 0 ? 0 : -1);
                string field = grid.ActiveCell != null ? grid.ActiveCell.Column.Key : "";
                return new MultiRowCoord((string)grid.Tag, field, row);
            }
            if (m_activeControl != null && m_activeControl.Tag is IDataCoordinates && !m_activeControl.IsDisposed)
            {
                // A new DataCoordinates with only table and field is returned, so callers do not
                // get the control's own Tag object.
                IDataCoordinates coord = (IDataCoordinates)m_activeControl.Tag;
                return new DataCoordinates(coord.Alias, coord.Field);
            }
            // With no focused field or grid, the empty coordinates are returned.
            return DataCoordinates.Empty;
        }

        #endregion

        #region Сообщения документа

        /// <summary>
        /// Выполняет сообщение документа карточке
        /// </summary>
        public void HandleMessage(GUISubMessage message, GUISubMessageArg arg)
        {
            switch (message)
            {
                case GUISubMessage.SET_FLDENABLED:
                    {
                        // Enables or disables the field and its dictionary button if there is one,
                        // found anywhere in the container by the field name with .dictionary
                        // appended.
                        Control control = FindField(arg.Target);
                        if (control == null)
                            return;
                        control.Enabled = arg.State;
                        Control button = m_container.Controls.Find(control.Name + ".dictionary", true).Length > 0
                                             ? m_container.Controls.Find(control.Name + ".dictionary", true)[0]
                                             : null;
                        if (button != null)
                            button.Enabled = arg.State;
                        break;
                    }
                case GUISubMessage.FINDTABPAGE:
                    // Selects the tab page whose name equals the target; unknown pages are
                    // ignored.
                    if (m_tabs != null && m_tabs.TabPages.ContainsKey(arg.Target))
                        m_tabs.SelectedTab = m_tabs.TabPages[arg.Target];
                    break;
                case GUISubMessage.FOCUS_ITEM:
                    {
                        // The target is "table number.field" or a plain table name; "2.AMOUNT"
                        // resolves 2 through ResolveAlias and makes the given row of that grid
                        // active, while a plain table name is looked up as is.
                        string[] parts = arg.Target.Split('.');
                        string table = parts.Length > 1 ? Model.Schema.ResolveAlias(parts[0]) : arg.Target;
                        UltraGrid grid;
                        if (m_grids.TryGetValue(table, out grid))
                        {
                            // The row comes from the first argument value when it is an int,
                            // otherwise 0.
                            int row = arg.Values.Length > 0 && arg.Values[0] is int ? (int)arg.Values[0] : 0;
                            OnAfterAddRow(new MultiRowCoord(table, parts.Length > 1 ? parts[1] : "", row));
                            grid.Focus();
                            return;
                        }
                        // Targets that match no grid are looked up as header fields.
                        Control control = FindField(arg.Target);
                        if (control != null)
                            control.Focus();
                        break;
                    }
            }
        }

        /// <summary>
        /// Поле карточки по "номер таблицы.поле" или "таблица.поле"
        /// </summary>
        private Control FindField(string target)
        {
            // A target without a dot, or starting with one, gives null; only the part before the
            // first dot is resolved, so "1.NAME" with table HEADER under number 1 becomes
            // HEADER.NAME.
            int dot = target.IndexOf('.');
            if (dot <= 0)
                return null;
            string key = string.Format("{0}.{1}", Model.Schema.ResolveAlias(target.Substring(0, dot)), target.Substring(dot + 1));
            Control control;
            return m_fields.TryGetValue(key, out control) ? control : null;
        }

        #endregion
    }
}
