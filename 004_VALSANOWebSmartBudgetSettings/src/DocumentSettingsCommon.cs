using System;
using System.Data;
using System.Drawing;
using System.Text;
using System.Text.RegularExpressions;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win.UltraWinToolbars;
using Infragistics.Win.UltraWinTree;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.KSCommon;
using VALSANO.Web.SmartBudget.KSPrimary;

namespace VALSANO.Web.SmartBudget.Settings
{
    /// <summary>
    /// Строка действий с выделенными строками в чеках
    /// </summary>
    public enum ChecksSelectMode
    {
        /// <summary>
        /// Инвертировать выделенные
        /// </summary>
        Inverse,
        /// <summary>
        /// Выделить с начала списка до активного
        /// </summary>
        FromBeginToCurrent,
        /// <summary>
        /// Выделить с активного до конца списка
        /// </summary>
        FromCurrentToEnd,
        /// <summary>
        /// Выделить всё до первого выделенного
        /// </summary>
        BeetweenChecked, 
        /// <summary>
        /// Снять все выделения
        /// </summary>
        DeselectAll,
        /// <summary>
        /// Выделить всё
        /// </summary>
        SelectAll
    };
    /// <summary>
    /// Класс методов, испоьзуемых модулем редактирования 5сетов
    /// </summary>
    public class DocumentSettingsCommon
    {
        /// <summary>
        /// One shared generator for all node copies, so that copies made in quick succession do not
        /// get keys from the same seed.
        /// </summary>
        private static readonly Random m_randGen = new Random();
        private const int m_checkColumnWidth = 35;
        /// <summary>
        /// Search state shared by SearchInTree and SearchInTo across recursive calls; concurrent
        /// searches would overwrite each other.
        /// </summary>
        private static bool m_skipFirst;
        private static UltraTreeNode m_foundNode;

        /// <summary>
        /// Индексы полей в описании свойства настройки
        /// </summary>
        public enum PREDEF_FIELDS
        {
            /// <summary>
            /// Код свойства
            /// </summary>
            SETTING_PROP = 1,
            /// <summary>
            /// Тип свойства
            /// </summary>
            TYPE_CODE = 2,
            /// <summary>
            /// Пользователь, установивший значение
            /// </summary>
            WRITER = 3,
            /// <summary>
            /// Значение свойства; за ним варианты выбора CASE/MCASE
            /// </summary>
            VALUE = 5
        }

        /// <summary>
        /// Надпись 'Не определен'
        /// </summary>
        /// <returns>Строка</returns>
        public static string GetUndefinedState()
        {
            return "<Не определено>";
        }
        /// <summary>
        /// Выделяет чеки на основании метода
        /// </summary>
        /// <param name="grid">Грид с элементами</param>
        /// <param name="mode">Метод выделения</param>
        /// <returns>Истина, если нет ошибок доступа</returns>
        public static bool SelectChecks(UltraGridBase grid, ChecksSelectMode mode)
        {
            if (grid == null)
                throw new ArgumentNullException("grid", "Не инициализирован грид.");
            int startRow = 0;
            int stopRow = grid.Rows.Count;
            bool selected = true;
            int chekedIndex = -1;

            // Only band 0 is searched, and the first column styled as a check box becomes the
            // target; rows in child bands are never touched.
            ColumnsCollection columns = grid.DisplayLayout.Bands[0].Columns;
            for (int i = 0; i < columns.Count; i++)
            {
                if (columns[i].Style == ColumnStyle.CheckBox)
                {
                    chekedIndex = i;
                    // Setting i to the count ends the loop after the first match, so a later
                    // check-box column is ignored.
                    i = columns.Count;
                }
            }
            // A grid without a check-box column yields false and leaves all rows unchanged.
            if (chekedIndex < 0)
                return false;

            switch (mode)
            {
                case ChecksSelectMode.Inverse:
                    for (int i = startRow; i < stopRow; i++)
                    {
                        // The cell text is parsed as a boolean, so an empty or non-boolean text
                        // throws FormatException out of this method.
                        grid.Rows[i].Cells[chekedIndex].Value = (!bool.Parse(grid.Rows[i].Cells[chekedIndex].Text)).ToString();
                    }
                    break;
                case ChecksSelectMode.FromBeginToCurrent:
                    startRow = 0;
                    if (grid.ActiveRow != null)
                        stopRow = grid.ActiveRow.Index + 1;
                    else
                        stopRow = grid.Rows.Count;
                    break;
                case ChecksSelectMode.FromCurrentToEnd:
                    // With no active row this falls back to the whole list.
                    startRow = grid.ActiveRow != null ? grid.ActiveRow.Index : 0;
                    stopRow = grid.Rows.Count;
                    break;
                case ChecksSelectMode.BeetweenChecked:
                    if (grid.ActiveRow != null)
                    {
                        //Переходим к первой строке с галкой
                        for (startRow = grid.ActiveRow.Index;
                            startRow - 1 > 0 && grid.Rows[startRow].Cells[chekedIndex].Text.Equals("true", StringComparison.InvariantCultureIgnoreCase);
                            startRow--)
                        {
                            ;// Переходим к предыдущей строке
                        }
                        //Переходим к последней строке с галкой
                        for (stopRow = grid.ActiveRow.Index + 1;
                            stopRow < grid.Rows.Count && grid.Rows[stopRow].Cells[chekedIndex].Text.Equals("true", StringComparison.InvariantCultureIgnoreCase);
                            stopRow++)
                        {
                            ;// Переходим к следующей строке
                        }
                    }
                    else
                    {
                        startRow = 0;
                        stopRow = grid.Rows.Count;
                    }
                    break;
                case ChecksSelectMode.DeselectAll:
                    selected = false;
                    break;
                case ChecksSelectMode.SelectAll:
                    break;
            }
            // Inverse already wrote its values inside the switch; every other mode writes the same
            // value across [startRow, stopRow).
            if (mode != ChecksSelectMode.Inverse)
            {
                for (int i = startRow; i < stopRow; i++)
                {
                    // SelectAll keeps the defaults, ticking every row; DeselectAll clears every
                    // row.
                    grid.Rows[i].Cells[chekedIndex].Value = selected;
                }
            }

            return true;
        }
        /// <summary>
        /// Извлекает из строки знак условия цетки фильтра
        /// </summary>
        /// <param name="text">Строка с условием фильтра</param>
        /// <returns>Массив: [0]-строка условия без знака, [1]-знак, [2]-значение (если нужна дата от и дата до - разделяються \0</returns>
        public static string[] StripCondition(string text)
        {
            // The two-character and word operators must be tried first, otherwise "<=" would be
            // split at the single "<" or ">".
            const string dualConditionPattern = @"^(.*)(<>|<=|>=|= Пусто|= Не пусто)(.*)$";
            const string singleConditionPattern = @"^(.*)(<|>|=)(.*)$";
            string[] filtterLine = { "", "", "" };
            Regex matchOld = new Regex(dualConditionPattern);
            // Both groups are greedy at the start, so with several operators the split happens at
            // the last one; "a<b<c" gives "a<b", "<", "c".
            Regex match = new Regex(singleConditionPattern);
            bool isMatched = matchOld.IsMatch(text);
            if (!isMatched)
            {
                isMatched = match.IsMatch(text);
                matchOld = match;
            }
            if (isMatched)
            {
                Match mc = matchOld.Match(text);
                filtterLine[0] = mc.Groups[1].Value.Trim();
                filtterLine[1] = mc.Groups[2].Value.Trim();
                filtterLine[2] = mc.Groups[3].Value.Trim();
            }
            else
            {
                // Text with no operator goes back whole as the first element, while sign and value
                // stay empty strings.
                filtterLine[0] = text;
            }
            return filtterLine;
        }
        /// <summary>
        /// Строит таблицу, влючая заголовок
        /// </summary>
        /// <param name="grid">Грид, на котором нажали начать запрос</param>
        /// <param name="param">Параметры фунции</param>
        /// <param name="table">Получающаяся таблица</param>
        /// <param name="tableColumns">Заголовок таблицы [имяКолонки/видимоеИмя/Тип] [CHECKED]/[HIDDEN]</param>
        /// <returns>Выполнено ли построение</returns>
        public static bool BuildTableColumns(UltraGridBase grid, DataTable table, String[][] tableColumns, int[] param)
        {
            try
            {
                grid.DisplayLayout.Override.AllowColSizing = AllowColSizing.Free;
                param[0] = 0;
                // Only rows are cleared; existing table columns stay, so a second call with the
                // same names throws and is logged as a failure.
                table.Clear();
                for (int i = 0; i < tableColumns.Length; i++)
                {
                    UltraGridColumn gc = grid.DisplayLayout.Bands[0].Columns.Add(tableColumns[i][0], tableColumns[i][1]);
                    // Every table column is added without a type, so all values are stored as
                    // strings.
                    table.Columns.Add(tableColumns[i][0]);
                    gc.AutoSizeMode = ColumnAutoSizeMode.VisibleRows;
                    gc.Header.Appearance.TextHAlign = HAlign.Center;
                    // Если это колонка контроля - настраиваем её
                    if ("CHECKED".Equals(tableColumns[i][2], StringComparison.InvariantCultureIgnoreCase))
                    {
                        gc.Style = ColumnStyle.CheckBox;
                        gc.CellClickAction = CellClickAction.EditAndSelectText;
                        gc.AutoSizeMode = ColumnAutoSizeMode.None;
                        gc.Width = m_checkColumnWidth;
                        gc.MaxWidth = m_checkColumnWidth;
                        gc.MinWidth = m_checkColumnWidth;
                        gc.AutoEdit = true;
                        param[1] = i;
                    }
                    if ("HIDDEN".Equals(tableColumns[i][2], StringComparison.InvariantCultureIgnoreCase))
                    {
                        gc.Hidden = true;
                        param[2] = i;
                    }
                    else
                    {
                        param[0]++;
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                ClientLogger.Error("Ошибка построения заголовка таблицы ", e);
            }
            return false;
        }
        /// <summary>
        /// Заполняет таблицу данными    
        /// </summary>
        /// <param name="table">Таблица с заголовком</param>
        /// <param name="tableBody">Тело таблицы</param>
        /// <param name="param">Параметры выбора строки для подтверждения</param>
        /// <returns>Результат построения</returns>
        public static bool BuildTableBody(DataTable table, String[][] tableBody, int[] param)
        {
            if (table == null)
                throw new ArgumentNullException("table");
            try
            {
                for (int r = 0; r < tableBody.Length; r++)
                {
                    table.Rows.Add(tableBody[r]);
                    // param must carry at least 4 elements; [1] comes from BuildTableColumns and a
                    // negative value turns this check off.
                    if (param[1] >= 0 && "True".Equals(tableBody[r][param[1]], StringComparison.InvariantCultureIgnoreCase))
                    {
                        // Ends up holding the last row whose check value is "true"; when none is,
                        // param[3] keeps its previous value.
                        param[3] = r;
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                ClientLogger.Error("Ошибка заполнения данными таблицы ", e);
            }
            return false;
        }
        /// <summary>
        /// Выбрать в списке строку с данным ключем
        /// </summary>   
        /// <param name="combo">Список выбора</param>
        /// <param name="key">Ключ для поиска</param>
        /// <returns>Истина, если удалачь произведен успешно</returns>
        public static bool SelectByKey(System.Windows.Forms.ComboBox combo, string key)
        {
            if (combo == null)
                throw new ArgumentNullException("combo", "Не инициализирован комбо.");
            bool found = false;
            int i = 0;
            try
            {
                // Items that are not ComboBoxItem are skipped without being compared.
                while (!found && i < combo.Items.Count)
                {
                    ComboBoxItem item = combo.Items[i] as ComboBoxItem;
                    if (item != null)
                        found = item.Key == key;
                    if (found)
                    {
                        combo.SelectedIndex = i;
                    }
                    else
                    {
                        i++;
                    }
                }
            }
            catch (Exception e)
            {
                ClientLogger.Error("Ошибка поиска элемента класса ComboBoxItem в ComboBox", e);
                found = false;
            }
            return found;
        }
        /// <summary>
        /// Полное клонирование узла дерева с изменениями: 
        /// 1. новый узел имеет ключ с псевдослучайным префиксом
        /// 2. тег нового узла - клонированный массив
        /// 3. добавляются все дочерние узлы (просходит обыкновенный поиск и clone исходного)
        /// </summary>
        /// <param name="node">Копируемый элемент</param>
        /// <returns>Новый уникальный элемент, равный: new + копируемый, тремя свойствами:
        /// уникальным ключём, клонированным массивом в тэге, и набором всех потомков.</returns>
        public static UltraTreeNode FullCopyNode(UltraTreeNode node)
        {
            UltraTreeNode copyNode;
            try
            {
                UltraTreeNode newNode = new UltraTreeNode("Новый", node.Text);
                // The key is a random number followed by "new", e.g. "1234567new"; uniqueness is
                // not checked, so two copies may collide.
                newNode.Key = m_randGen.Next().ToString().Clone() + "new";
                copyNode = newNode;
                string[] copyTag = node.Tag as string[];
                if (copyTag == null)
                {
                    ClientLogger.Error("Не определен тэг копируемого элемента");
                    // A node whose tag is not a string array cannot be copied, and null is
                    // returned even for a child deep in the tree.
                    return null;
                }
                // A new array is made so that editing the copy's tag leaves the source's tag
                // unchanged; the strings themselves are shared.
                string[] newTag = new string[copyTag.Length];
                for (int i = 0; i < newTag.Length; i++)
                {
                    if (copyTag[i] != null)
                        newTag[i] = copyTag[i];
                }
                copyNode.Tag = newTag;
                copyNode.Override.NodeAppearance.Image =
                    node.Override.NodeAppearance.Image;
                copyNode.Nodes.Clear();
                foreach (UltraTreeNode oldNode in node.Nodes)
                {
                    // A child that fails to copy returns null, which is then passed straight to
                    // Add.
                    copyNode.Nodes.Add(FullCopyNode(oldNode));
                }
                return copyNode;
            }
            catch (Exception e)
            {
                ClientLogger.Error("Ошибка создания копии листа дерева", e);
                return null;
            }
        }
        /// <summary>
        /// Собрать фразу в родительном падеже, используя информацию из выделенного элемента
        /// </summary>
        /// <param name="row">Грид</param>
        /// <param name="formatStr">Строка для извлечения значений</param>
        /// <returns>Результирующая строка</returns>
        public static string GetByMsgSelOne(UltraGridRow row, string formatStr)
        {
            StringBuilder retStr = new StringBuilder("");
            if (row == null)
                throw new ArgumentNullException("row", "Не инициализирован ряд.");
            string[] seq;
            try
            {
                // A wrapper such as "Func(a + b, c)" is reduced to its first argument "a + b"
                // before splitting.
                Regex blank = new Regex(@"^\w+\((.*)\)$");
                if (blank.IsMatch(formatStr))
                {
                    Match mc = blank.Match(formatStr);
                    formatStr = mc.Groups[1].Value;
                    formatStr = formatStr.Split(',')[0];
                }
                // Parts are joined by '+': "[text]" is kept as text without its brackets, any
                // other part names a cell of the row, so "[Set ]+Name" gives "Set " followed by
                // the Name cell value.
                seq = formatStr.Split('+');
                foreach (string v in seq)
                {
                    string value = v.Trim();
                    // An empty part, as in "a++b", throws here and the whole string falls back to
                    // returning the format.
                    if (value[0] == '[')
                        retStr.Append(value.Substring(1, value.Length - 2));
                    else
                        retStr.Append(row.Cells[value].Value.ToString());
                }
                return retStr.ToString();
            }
            catch (Exception e)
            {
                ClientLogger.Error(string.Format("Ошибка извлечения формата значения строки из [{0}]при одном выбранном элементе", formatStr), e);
                // On any failure the caller gets back the format after any unwrapping, not an
                // empty string.
                return formatStr;
            }

        }
        /// <summary>
        /// Поиск по дереву
        /// </summary>
        /// <param name="nodes">Коллекция узлов дерева</param>
        /// <param name="pattern">Образец для сравнения</param>
        /// <param name="startNode">Начальный узел</param>
        /// <param name="goUp">Искать выше начального</param>
        /// <param name="findEq">Найти по совпадению (не совпадае - ложь)</param>
        /// <returns>Найден ли узел</returns>
        private static bool SearchInTo(TreeNodesCollection nodes, Regex pattern, UltraTreeNode startNode, bool goUp, bool findEq)
        {
            bool result = false;
            // Upward search walks siblings in reverse and checks children before their parent,
            // which mirrors the downward order in reverse.
            int incBy = goUp ? -1 : 1;
            int startFrom = goUp ? nodes.Count - 1 : 0;
            bool goin = true;
            bool updateStartNode = false;
            UltraTreeNode currenNode = null;
            while (startFrom >= 0 && startFrom < nodes.Count && !result)
            {
                currenNode = nodes[startFrom];
                // Until the start node is reached, nodes are only passed through; the start node
                // itself is never matched, so the search resumes after it.
                if (m_skipFirst)
                {
                    m_skipFirst = !ReferenceEquals(currenNode, startNode);
                    // When the start node is reached going up, goin becomes false, so its children
                    // and the node itself are skipped.
                    goin = m_skipFirst;
                }
                else
                {
                    // Проверяем только если поиск вниз
                    if (!goUp)
                    {
                        result = findEq ? pattern.IsMatch(currenNode.Text) : !pattern.IsMatch(currenNode.Text);
                        updateStartNode = result;
                    }
                }
                if (!result && (!goUp || goin))
                {
                    // Если есть дети узла - ищем в них
                    if (currenNode.HasNodes)
                    {
                        result = SearchInTo(currenNode.Nodes, pattern, startNode, goUp, findEq);
                    }
                }
                if (!m_skipFirst && goin)
                {
                    // Проверяем, если поиск вверх
                    if (goUp && !result)
                    {
                        result = findEq ? pattern.IsMatch(currenNode.Text) : !pattern.IsMatch(currenNode.Text);
                        updateStartNode = result;
                    }
                }
                startFrom = startFrom + incBy;
                goin = true;
            }
            // Only the deepest successful call sets the found node, because parent levels get
            // result from recursion with updateStartNode still false.
            if (updateStartNode)
                m_foundNode = currenNode;
            return result;
        }

        /// <summary>
        /// Поиск по дереву
        /// </summary>
        /// <param name="tree">Дерево поиска</param>
        /// <param name="startNode">Начальный узел</param>
        /// <param name="searchText">Текст поиска</param>
        /// <param name="goUp">Истина искать выше начального</param>
        /// <param name="findEq">Истина искать по совпадению (не совпадает - ложь)</param>
        /// <param name="fullMatch">Истина - найти полностью совпадение текста, Ложь - найти целое слово</param>
        /// <returns>Найденный узел</returns>
        public static UltraTreeNode SearchInTree(UltraTree tree, UltraTreeNode startNode, string searchText, bool goUp, bool findEq, bool fullMatch)
        {
            TreeNodesCollection rootChildren = tree.Nodes;
            if (rootChildren.Count <= 0)
                return null;
            // With no start node the first node in search order is chosen; skip stays off, so that
            // node can match too.
            m_skipFirst = startNode != null;
            if (!m_skipFirst)
            {
                startNode = goUp ? rootChildren[rootChildren.Count - 1] : rootChildren[0];
            }
            Regex pattern;
            if (fullMatch)
                pattern = new Regex("^" + Regex.Escape(searchText.Trim()) + "$", RegexOptions.IgnoreCase);
            else
                pattern = new Regex("^.*" + Regex.Escape(searchText.Trim()) + ".*$", RegexOptions.IgnoreCase);
            bool result = SearchInTo(rootChildren, pattern, startNode, goUp, findEq);
            if (result)
                return m_foundNode;
            return null;

        }
    }
}
