/*
 * Turns a setting into an editable tree and back again. The roots are output fields; under each
 * sits a tree of NO/AND/OR operations and "field operator value" conditions. GetFromWebService
 * unpacks the service data into m_fmtData. RenderData then builds the tree and the m_fieldsData
 * lookup, and sets m_fmtTree, so it must run before the editing methods, which change node text
 * and the two-element string[] tags in place. GetSaveableFormatData flattens the tree into three
 * strings for SaveToWebService, while SelectQuery, ExportData and the reset methods call other
 * service operations.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Infragistics.Win.UltraWinTree;
using VALSANO.Web.SmartBudget.DocumentClasses;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.KSCommon;
using VALSANO.Web.SmartBudget.KSPrimary;
using VALSANO.Web.SmartBudget.Interfaces;
using KSCommon.Services;
using Padej.Localization;

namespace VALSANO.Web.SmartBudget.Settings
{
    /// <summary>
    /// определяет кастомизируемую передачу записей в другие автоматы
    /// </summary>
    public class DocPropertyFmtPrim : DocPropertyBase, ISetable
    {
        /// <summary>
        /// Index into PropertyDescription from which CalcPropertyValue takes the displayed value.
        /// </summary>
        private const int m_baseLength = 5;

        /// <summary>
        /// Supplies CurrentUid, which is passed to every service call that saves, loads or resets
        /// this setting.
        /// </summary>
        private readonly DocumentSettingsUsers m_users;
        /// <summary>
        /// Setting code sent with every load, save, query change and reset, so all of them address
        /// the same setting.
        /// </summary>
        private readonly string m_settingCode = "";
        /// <summary>
        /// Source of the random prefixes in keys of new tree nodes ("&lt;number&gt;new"). These
        /// keep new nodes apart from loaded ones, whose keys are row indexes.
        /// </summary>
        private readonly Random m_randGen;

        // структура formatData[0] - массив строк, отображения в дереве описания формата строки или пустая строка, если формат не задан
        //            formatData[1] - список полей или условий, доступных для задания формата. Это поля выборки и перечня доступных для выбора полей. просто два запроса к базе
        //            formatData[2] - запрос (из MISC_QUERIES2), который будет задействован для выборки. Он (записан в FMT_PRIM)
        // так же, formatData[2] содержит всегда одну строку. если она пустая, то это значит, что запрос - не задан.
        private string[][][] m_fmtData = null;
        /// <summary>
        /// Lookup filled by RenderData from the rows in m_fmtData[1]. The key is the field key
        /// (row[1]) and the value is the whole row: row[0] is used as display text and row[2] as
        /// the dictionary source that HasDictionary checks. A duplicate key makes Dictionary.Add
        /// throw, and RenderData's catch then fails the render.
        /// </summary>
        private Dictionary<string, string[]> m_fieldsData = null;

        // дерево, в котором листья будут содержать параметры передачи конкретных параметров документа
        private UltraTree m_fmtTree = null;

        // промежуточный буфер для копирования элементов
        private UltraTreeNode nodeBuffer = null;

        /// <summary>
        /// Keeps the setting code, the users object and the description row, and creates the random
        /// generator used for node keys. Format data stays null until GetFromWebService loads it.
        /// </summary>
        public DocPropertyFmtPrim(string settCode, DocumentSettingsUsers users, string[] propDescr)
            : base(propDescr)
        {
            m_settingCode = settCode;
            PropertyDescription = propDescr;
            m_users = users;
            m_randGen = new Random();
        }

        protected override void CalcPropertyValue()
        {
            // The value shown for this property is simply the description column at m_baseLength;
            // it is not built from the tree.
            m_propValue = PropertyDescription[m_baseLength];
        }

        public override void ShowEditForm()
        {
            // Clears the change flag before the modal form opens, so after it closes the flag
            // reflects only this editing session.
            m_dataHasChanged = false;
            // Creates an empty lookup for the form to use; RenderData replaces it when it builds
            // the tree.
            m_fieldsData = new Dictionary<string, string[]>();
            var frm = new FormDocumentSettingsFmtPrim(this);
            frm.ShowDialog();
            // After the dialog closes the lookup is dropped. Later calls to GetFieldText or
            // HasDictionary then land in their catch blocks and return "" or false.
            m_fieldsData = null;
        }

        #region методы собственно класса
        public string GetFieldText(string fieldKey)
        {
            // Returns the display text (element 0) of the field row. A missing key throws
            // KeyNotFoundException, which is caught and logged, and "" is returned.
            try
            {
                if (m_fieldsData[fieldKey] != null)
                    return m_fieldsData[fieldKey][0];
            }
            catch (Exception ee)
            {
                ClientLogger.Error("Ошибка получения названия поля", ee);
            }
            return "";
        }

        /// <summary>
        /// заполняет указанный список перечнем доступных для выборки полей
        /// </summary>
        public void FillFieldsList(ListBox fieldsList)
        {
            if (fieldsList == null)
                throw new ArgumentNullException("fieldsList", "Передан не инициализированный указатель на список");

            // Reads m_fmtData[1] directly, so GetFromWebService must already have loaded non-null
            // data; otherwise this throws.
            string[][] fieldsRows = m_fmtData[1];
            fieldsList.Items.Clear();
            foreach (string[] fld in fieldsRows)
            {
                // Each row gives the item row[1] as its key part and row[0] as its text part, in
                // the same order RenderData uses for the fields combo.
                fieldsList.Items.Add(new ComboBoxItem(fld[1], fld[0]));
            }
        }

        /// <summary>
        /// заполняет указанный список перечнем доступных для выборки полей
        /// </summary>
        public void FillFieldsList(ComboBox fieldsCombo)
        {
            if (fieldsCombo == null)
                throw new ArgumentNullException("fieldsCombo", "Передан не инициализированный указатель на выпадающий список");

            // Same source and item layout as the ListBox overload, but aimed at a ComboBox.
            string[][] fieldsRows = m_fmtData[1];
            fieldsCombo.Items.Clear();
            foreach (string[] fld in fieldsRows)
            {
                fieldsCombo.Items.Add(new ComboBoxItem(fld[1], fld[0]));
            }
        }

        /// <summary>
        /// отображает загруженные данные
        /// в случае, если formatData == null, ничего не делает
        /// в случае, если formatData[0] == null, делает пустое дерево
        /// если formatData[0] не null и formatData[1] != null - заполняет все
        /// если formatData[1] == null - выводит ошибку (этого не должно быть)
        /// редактирует состояние переменных класса - formatData ([][][] - formatTree [][-полные строки формата записи, leaf-связки, etc][]), fieldsData
        /// </summary>
        public bool RenderData(UltraTree formatTree, ComboBox fieldsCombo, ComboBox funcCombo)
        {
            // Rebuilds the tree and both combos from m_fmtData. It returns false only for a
            // missing control or when an exception occurs while filling. In every success path,
            // including the empty case, m_fmtTree is set to formatTree for the later editing
            // calls.
            ClientLogger.Debug("Построение отображения формата строки");
            if (formatTree == null || fieldsCombo == null || funcCombo == null)
                return false;
            // Clears the tree and the fields combo first, so a second render does not add
            // duplicate items. funcCombo is not cleared here.
            formatTree.Nodes.Clear();
            fieldsCombo.Items.Clear();
            m_fieldsData = new Dictionary<string, string[]>();
            if (m_fmtData == null)
            {
                ClientLogger.Debug("Дерево формата строки пустое. Ничего не делаем");
                // With no loaded data the tree is left empty but is still remembered, so new
                // fields can be added to it.
                m_fmtTree = formatTree;
                return true;
            }

            string[][] formatRows = m_fmtData[0];
            var treeRows = new List<UltraTreeNode>();

            bool result;
            try
            {
                // Builds the field list and lookup before the tree, because condition rows below
                // look up their field in m_fieldsData to show its display text.
                string[][] condRows = m_fmtData[1];
                foreach (string[] cond in condRows)
                {
                    fieldsCombo.Items.Add(new ComboBoxItem(cond[1], cond[0]));
                    m_fieldsData.Add(cond[1], cond);
                }

                // The fixed comparison operators offered for conditions; each one is both the key
                // and the text of its combo item.
                string[] operatorDomain = new[] { ">", ">=", "=", "<=", "<", "<>" };
                foreach (string oper in operatorDomain)
                {
                    funcCombo.Items.Add(new ComboBoxItem(oper, oper));
                }

                //определяю корневые элементы
                int baseIndex = 0;
                Image leafImage = AssemblyHandler.GetImage(@"operation_separate");
                // Root rows must come first and are recognised by type "FIELDNAME" in column 2,
                // compared without regard to case. The loop stops at the first row of another
                // type. The node key is the row index, and the tag holds the type and column 3,
                // the string that ShowFieldEditForm parses.
                for (; baseIndex < formatRows.Length && "FIELDNAME".Equals(formatRows[baseIndex][2], StringComparison.InvariantCultureIgnoreCase); baseIndex++)
                {
                    var node = new UltraTreeNode(baseIndex.ToString(), formatRows[baseIndex][1]) { Tag = new[] { formatRows[baseIndex][2], formatRows[baseIndex][3] } };
                    node.Override.NodeAppearance.Image = leafImage;
                    formatTree.Nodes.Add(node);
                    treeRows.Add(node);
                }

                //перебираю всю матрицу. причем считаю, что корневые элементы лежат вначале
                string fieldName = "";
                // Each remaining row has the type in column 2 and, in column 0, the index of its
                // parent in treeRows, which is filled in creation order. Example: rows 0 and 1 are
                // fields, so treeRows = [0, 1]. A row "0|…|OPERATION" becomes treeRows[2] under
                // field 0, and a row "2|…|CONDITION" is then added under that operation.
                for (; baseIndex < formatRows.Length; baseIndex++)
                {
                    int currLevel;
                    if (!int.TryParse(formatRows[baseIndex][0], out currLevel))
                    {
                        // A row whose parent index is not a number is skipped, and it adds nothing
                        // to treeRows.
                        continue;
                    }

                    var currNode = treeRows[currLevel];
                    UltraTreeNode added = null;
                    // This switch is case-sensitive, unlike the FIELDNAME check above. A row of
                    // any other type creates no node and no treeRows entry, which shifts the
                    // indexes of every later node.
                    switch (formatRows[baseIndex][2])
                    {
                        case "CONDITION":
                            // The stored condition is split into field key, operator and value.
                            // The key is then replaced by the field's display text, and the three
                            // parts are rejoined with spaces to form the node text.
                            string[] cond = DocumentSettingsCommon.StripCondition(formatRows[baseIndex][1]);
                            fieldName = cond[0];
                            if (m_fieldsData.ContainsKey(fieldName))
                            {
                                string[] fieldText = m_fieldsData[fieldName];
                                cond[0] = fieldText[0];
                                added = currNode.Nodes.Add(baseIndex.ToString(), String.Join(" ", cond));
                            }
                            else
                            {
                                ClientLogger.Debug("Не найдено поле " + fieldName + " для запроса " + m_fmtData[2][0][0]);
                                MessageBox.Show(string.Format("В запросе не найдено поле {0} для условия '{1} {2}'", fieldName, cond[1], cond[2]), "Ошибка", 
                                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                                // An unknown field still gets a placeholder node " = " with an
                                // empty field key, so its children keep valid parent indexes; the
                                // user is told about it in a message box.
                                added = currNode.Nodes.Add(baseIndex.ToString(), " = ");
                                fieldName = "";
                            }
                            break;
                        case "OPERATION":
                            string strOp;
                            // fieldName is reused to hold the operation code (NO, AND or OR), and
                            // that code goes into the tag. Any other code shows as empty text.
                            switch (fieldName = formatRows[baseIndex][1])
                            {
                                case "NO":
                                    strOp = "НЕ";
                                    break;
                                case "AND":
                                    strOp = "И";
                                    break;
                                case "OR":
                                    strOp = "ИЛИ";
                                    break;
                                default:
                                    strOp = "";
                                    break;
                            }
                            added = currNode.Nodes.Add(baseIndex.ToString(), strOp);
                            break;
                    }
                    if (added != null)
                    {
                        // Every created node gets a tag of {type, value}: for a condition the
                        // value is the field key, and for an operation it is the operation code.
                        added.Tag = new[] { formatRows[baseIndex][2], fieldName};
                        treeRows.Add(added);
                    }
                }
                result = true;
            }
            catch(Exception ex)
            {
                ClientLogger.Error("Ошибка вывода формата строки", ex);
                result = false;
            }

            // On failure m_fmtTree keeps its previous value, though formatTree has already been
            // cleared and partly filled.
            if (result)
                m_fmtTree = formatTree;
            return result;
        }

        /// <summary>
        /// проверяет, что указанный элемент - поле
        /// </summary>
        public static bool IsField(UltraTreeNode node)
        {
            // A tag that is not a string[] makes the cast throw; the error is logged and the
            // method returns false.
            if (node == null || node.Tag == null)
                return false;
            try
            {
                var nodeAttr = (string[])node.Tag;
                return "FIELDNAME".Equals(nodeAttr[0], StringComparison.InvariantCultureIgnoreCase);
            }
            catch(Exception ex)
            {
                ClientLogger.Error("Ошибка определения типа листа(является ли условием)", ex);
            }
            return false;
        }

        /// <summary>
        /// проверяет, что указанный элемент - шаг в списке операторов
        /// </summary>
        public static bool IsFunction(UltraTreeNode node)
        {
            if (node == null || node.Tag == null)
                return false;
            // Uses a soft cast, so a tag of another type is logged and reported as false instead
            // of throwing.
            var nodeAttr = node.Tag as string[];
            if (nodeAttr == null)
            {
                ClientLogger.Error("Ошибка определения типа листа(является ли условием)");
                return false;
            }
            return "OPERATION".Equals(nodeAttr[0], StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// проверяет, что указанный элемент - условие
        /// </summary>
        public static bool IsCondition(UltraTreeNode node)
        {
            if (node == null || node.Tag == null)
                return false;
            // Same check as IsFunction, but for the "CONDITION" tag type.
            var nodeAttr = node.Tag as string[];
            if (nodeAttr == null)
            {
                ClientLogger.Error("Ошибка определения типа листа(является ли условием)");
                return false;
            }
            return "CONDITION".Equals(nodeAttr[0], StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// проверяет, что указанный элемент содержит в себе справочник
        /// критерий - в описании поля задан источник справочника
        /// </summary>
        public bool HasDictionary(UltraTreeNode node)
        {
            // The node must be a condition. Its field key (tag element 1) is then looked up, and
            // the result is true when that field row has a non-blank dictionary source in element
            // 2. A missing key or a null lookup ends in the catch and returns false.
            if (node == null || node.Tag == null || !IsCondition(node))
                return false;
            try
            {
                var nodeAttr = node.Tag as string[];
                if (nodeAttr == null)
                    return false;
                string[] row = m_fieldsData[nodeAttr[1]];
                if (row == null)
                    return false;
                return !string.IsNullOrEmpty(row[2].Trim());
            }
            catch (Exception ex)
            {
                ClientLogger.Error("Ошибка определения типа листа(является ли условием)", ex);
            }
            return false;
        }

        /// <summary>
        /// проставляет в указанный элемент фактический элемент
        /// в случае, когда элемент не является полем, ничего не делает
        /// </summary>
        public static bool InitFieldName(UltraTreeNode node, Control field)
        {
            // A non-field node returns false before the control is checked, so a null control only
            // throws for field nodes.
            if (!IsField(node))
                return false;
            if (field == null)
                throw new ArgumentNullException("field", "Не инициализирован контрол значения.");
            // Copies the node's text into the control; the field's format string in the tag is not
            // touched.
            field.Text = node.Text;
            return true;
        }

        /// <summary>
        /// переносит название поля в элемент дерева
        /// в случае, когда элемент не является полем, ничего не делает
        /// </summary>
        public static bool ProcessFieldNameChange(UltraTreeNode node, Control fieldName)
        {
            // Only the displayed name changes; the tag, and so the saved format string, stays the
            // same.
            if (!IsField(node))
                return false;
            if (fieldName == null)
                throw new ArgumentNullException("node", "Не инициализирован узел.");
            node.Text = fieldName.Text;
            return true;
        }

        /// <summary>
        /// определяет активность кнопок функции в зависимости от типа оператора
        /// </summary>
        public static bool InitFunction(UltraTreeNode node, RadioButton notRadio, RadioButton andRadio, RadioButton orRadio)
        {
            // Returns false for non-operation nodes without touching the radios.
            if (!IsFunction(node))
                return false;
            if (notRadio == null)
                throw new ArgumentNullException("notRadio", "Не инициализирован радио.");
            if (andRadio == null)
                throw new ArgumentNullException("andRadio", "Не инициализирован радио.");
            if (orRadio == null)
                throw new ArgumentNullException("orRadio", "Не инициализирован радио.");

            var nodeAttr = node.Tag as string[];
            // With NO, only the NOT radio is enabled and checked. With AND or OR, those two are
            // enabled and the matching one is checked, while NOT is disabled and unchecked. Any
            // other code leaves all three disabled.
            notRadio.Enabled = "NO".Equals(nodeAttr[1], StringComparison.InvariantCultureIgnoreCase);
            notRadio.Checked = notRadio.Enabled;
            andRadio.Enabled = "OR".Equals(nodeAttr[1], StringComparison.InvariantCultureIgnoreCase) || "AND".Equals(nodeAttr[1], StringComparison.InvariantCultureIgnoreCase);
            orRadio.Enabled = andRadio.Enabled;
            if (orRadio.Enabled)
            {
                andRadio.Checked = "AND".Equals(nodeAttr[1], StringComparison.InvariantCultureIgnoreCase);
                orRadio.Checked = "OR".Equals(nodeAttr[1], StringComparison.InvariantCultureIgnoreCase);
            }

            return true;
        }

        /// <summary>
        /// меняет выбранный оператор
        /// </summary>
        public static bool ProcessOperationChange(UltraTreeNode node, RadioButton notRadio, RadioButton andRadio, RadioButton orRadio)
        {
            if (!IsFunction(node))
                return false;
            if (notRadio == null)
                throw new ArgumentNullException("notRadio", "Не инициализирован радио.");
            if (andRadio == null)
                throw new ArgumentNullException("notRadio", "Не инициализирован радио.");
            if (orRadio == null)
                throw new ArgumentNullException("notRadio", "Не инициализирован радио.");

            // Writes both the tag code and the Russian display text. The radios are checked in
            // order, so if several are checked the last one (OR) wins. If none is checked, the
            // node is left unchanged.
            var nodeAttr = node.Tag as string[];
            if (notRadio.Checked)
            {
                nodeAttr[1] = "NO";
                node.Text = "НЕ";
            }
            if (andRadio.Checked)
            {
                nodeAttr[1] = "AND";
                node.Text = "И";
            }
            if (orRadio.Checked)
            {
                nodeAttr[1] = "OR";
                node.Text = "ИЛИ";
            }

            return true;
        }

        /// <summary>
        /// инициализирует контролы для задания критерия
        /// </summary>
        public static bool InitCondition(UltraTreeNode node, ComboBox fieldsCombo, ComboBox funcCombo, Control condValue)
        {
            // Returns false if the node is not a condition, or if its field key or its operator
            // cannot be selected in the combos.
            if (!IsCondition(node))
                return false;

            if (fieldsCombo == null)
                throw new ArgumentNullException("fieldsCombo", "Не инициализирован комбо.");

            var nodeAttr = node.Tag as string[];
            // Selection uses the field key stored in the tag, not the node text, because the text
            // holds the display name.
            bool result = DocumentSettingsCommon.SelectByKey(fieldsCombo, nodeAttr[1]);
            if (!result)
                return false;

            string[] cond = DocumentSettingsCommon.StripCondition(node.Text);
            result = DocumentSettingsCommon.SelectByKey(funcCombo, cond[1]);
            if (result)
            {
                if (condValue == null)
                    throw new ArgumentNullException("condValue", "Не инициализирован контрол-значение.");
                // Rewrites the node text with the selected field's current display text, while
                // keeping the operator and value taken from the old text.
                cond[0] = ((ComboBoxItem)fieldsCombo.SelectedItem).Text;
                condValue.Text = cond[2];
                node.Text = String.Join(" ", cond);
            }
            return result;
        }

        /// <summary>
        /// действия проиходят при смене
        /// </summary>
        public bool ProcessFieldsChange(UltraTreeNode node, ComboBox fieldsCombo, TextBoxBase condValue, bool flushValue)
        {
            // Applies the selected field to a condition node. The tag gets the item key and the
            // text gets the item text. When flushValue is true, the value is cleared in both the
            // node and the control.
            if (!IsCondition(node))
                return false;
            if (condValue == null)
                throw new ArgumentNullException("condValue", "Не инициализировано поле значений.");
            if (fieldsCombo == null)
                throw new ArgumentNullException("fieldsCombo", "Не инициализирован комбо.");

            try
            {
                var item = fieldsCombo.SelectedItem as ComboBoxItem;
                if (item == null)
                    return false;

                var cond = DocumentSettingsCommon.StripCondition(node.Text);
                var nodeAttr = node.Tag as string[];
                cond[0] = item.Text;
                if (flushValue)
                {
                    condValue.Text = "";
                    cond[2] = "";
                }
                nodeAttr[1] = item.Key;

                node.Text = String.Join(" ", cond);

                // The value box becomes read-only when the new field has a dictionary, so values
                // for such fields are set through ShowConditionValuesForm.
                condValue.ReadOnly = HasDictionary(node);

                return true;
            }
            catch (Exception ex)
            {
                ClientLogger.Error("Ошибка задания значения условия", ex);
            }
            return false;
        }

        /// <summary>
        /// действия проиходят при смене функции
        /// </summary>
        public static bool ProcessFunctionChange(UltraTreeNode node, ComboBox funcCombo)
        {
            if (!IsCondition(node))
                return false;
            if (funcCombo == null)
                throw new ArgumentNullException("funcCombo", "Не указан комбобокс.");
            try
            {
                // Only the operator part (index 1) of the node text is replaced; the field and the
                // value stay as they were.
                string[] cond = DocumentSettingsCommon.StripCondition(node.Text);
                var item = funcCombo.SelectedItem as ComboBoxItem;
                if (item == null)
                    return false;
                cond[1] = item.Text;
                node.Text = String.Join(" ", cond);

                return true;
            }
            catch (Exception ex)
            {
                ClientLogger.Error("Ошибка задания значения знака функции", ex);
            }
            return false;
        }

        /// <summary>
        /// действия проиходят при смене значения условия
        /// </summary>
        public static bool ProcessCondValueChange(UltraTreeNode node, Control condValue)
        {
            if (!IsCondition(node))
                return false;
            if (condValue == null)
                throw new ArgumentNullException("condValue", "Не инициализировано поле значения.");
            try
            {
                // Only the value part (index 2) is replaced. The text is rebuilt by joining with
                // spaces, so a value that contains spaces is split again on the next
                // StripCondition call.
                string[] cond = DocumentSettingsCommon.StripCondition(node.Text);
                cond[2] = condValue.Text;
                node.Text = String.Join(" ", cond);

                return true;
            }
            catch (Exception ex)
            {
                ClientLogger.Error("Ошибка задания значения условия", ex);
            }
            return false;
        }

        /// <summary>
        /// отображает форму для задания нового поля формата строки
        /// </summary>
        public UltraTreeNode ShowNewFieldForm()
        {
            UltraTreeNode result;
            try
            {
                // Adds a new root field with a random key and a default format string in its tag,
                // marks the data as changed, and opens the field editor at once. m_fmtTree must
                // already be set by RenderData. On an exception, null is returned.
                result = new UltraTreeNode(String.Format("{0}new", m_randGen.Next()), "Новый формат поля");
                result.Tag = new[] { "FIELDNAME", "#1######2##2###" };
                result.Override.NodeAppearance.Image = AssemblyHandler.GetImage(@"operation_separate");
                m_fmtTree.Nodes.Add(result);
                m_dataHasChanged = true;

                ShowFieldEditForm(result);
            }
            catch (Exception ex)
            {
                ClientLogger.Error("Ошибка вставки нового поля формата строки", ex);
                result = null;
            }
            return result;
        }

        /// <summary>
        /// отображает форму для задания формата значений второго уровня
        /// </summary>
        public void ShowFieldEditForm(UltraTreeNode node)
        {
            // The format string must end with "#1#" followed by a tail containing at least ten
            // more '#' characters. The part before the marker becomes the source list and the tail
            // becomes the options list, both split on '#'. A string that does not match leaves the
            // node unchanged.
            Regex fmtTmpl = new Regex(@"^((?:#\w.*##.*#.*#\d+)*|(?:###.*#.*#\d+)*)#1#(.*#.*#.*#.*#.*#.*#.*#.*#.*#.*#)$");
            var attr = node.Tag as string[];
            if (attr == null || !fmtTmpl.IsMatch(attr[1]))
                return;
            Match formatMatch = fmtTmpl.Match(attr[1]);

            string[] src = formatMatch.Groups[1].Value.Trim().Split('#');
            string[] opts = formatMatch.Groups[2].Value.Trim().Split('#');

            FormDocumentSettingsFmtPrimEdit editForm = new FormDocumentSettingsFmtPrimEdit(this, src, opts);
            // A change counts when the dialog returns Yes or when the form reports modified data.
            // The change flag is only ever raised here, never cleared.
            bool updated = editForm.ShowDialog() == DialogResult.Yes || editForm.HasModifiedData;
            m_dataHasChanged = updated || m_dataHasChanged;
            if (updated)
            {
                // Rebuilds the format string in the same "<sources>#1#<options>" shape that the
                // regex above parses, so the node can be edited again.
                attr[1] = String.Format("{0}#1#{1}", String.Join("#", editForm.SelectedItems), String.Join("#", editForm.SelectedOptions));
            }
        }

        /// <summary>
        /// удаляет элемент из дерева
        /// </summary>
        public UltraTreeNode DeleteItem(UltraTreeNode node)
        {
            // Removes the node and returns the node that should become current. For a root field
            // that is the previous sibling, or the next one if it was first, or null if it was
            // alone. For any other node it is the parent.
            UltraTreeNode result = null;
            if (node == null)
                return result;
            try
            {
                UltraTreeNode parent = null;
                if (IsField(node))
                {
                    if (node.Index > 0)
                        result = node.ParentNodesCollection[node.Index - 1];
                    else if (node.ParentNodesCollection.Count > 1)
                        result = node.ParentNodesCollection[node.Index + 1];
                }
                else
                {
                    parent = node.Parent;
                    result = parent;
                }
                // For a field, parent stays null, so the operation clean-up below is skipped.
                node.Remove();

                if (IsFunction(parent))
                {
                    // An operation left with no children is deleted too, recursively, and the
                    // result moves to its own parent. Example: deleting the only condition under
                    // NO, which sits under a field, removes NO as well and returns the field.
                    if (parent.Nodes.Count == 0)
                    {
                        result = DeleteItem(parent);
                    }
                    // An operation left with a single child is turned into NO ("НЕ"), since AND/OR
                    // only make sense with two or more operands.
                    if (parent.Nodes.Count == 1)
                    {
                        string[] attr = parent.Tag as string[];
                        attr[1] = "NO";
                        parent.Text = "НЕ";
                    }
                }
            }
            catch (Exception ex)
            {
                ClientLogger.Error("Ошибка удаления элемента формата строки из дерева", ex);
                result = null;
            }
            return result;
        }

        /// <summary>
        /// добавляет новый элемент на заданный уровень
        /// </summary>		
        public UltraTreeNode AddItem(UltraTreeNode parentNode)
        {
            // Adds a child depending on the parent's type. A field with no children, or any
            // operation, gets a new empty condition " = ". A condition is instead wrapped in a new
            // NO operation that takes its place. For other parents, including null, nothing is
            // added; null is returned and the exception is logged.
            UltraTreeNode added = null;
            try
            {
                string[] attr = new[] { "", "" };
                bool isFunction = IsFunction(parentNode);
                if ((IsField(parentNode) && parentNode.Nodes.Count == 0) || isFunction)
                {
                    added = new UltraTreeNode(String.Format("{0}new", m_randGen.Next()))
                            { Tag = attr, };
                    attr[0] = "CONDITION";
                    attr[1] = "";
                    added.Text = " = ";
                    parentNode.Nodes.Add(added);
                    //если добавляется условие
                    if (isFunction && parentNode.Nodes.Count > 1)
                    {
                        var pAttr = parentNode.Tag as string[];
                        // если родительский оператор - "НЕ"
                        if ("NO".Equals(pAttr[1], StringComparison.InvariantCultureIgnoreCase))
                        {
                            parentNode.Text = "ИЛИ";
                            pAttr[1] = "OR";
                        }
                    }
                }
                if (IsCondition(parentNode))
                {
                    attr[0] = "OPERATION";
                    attr[1] = "NO";
                    // The new operation is inserted at the condition's index, and the condition is
                    // then moved under it, so the tree keeps its order. Example: field → cond
                    // becomes field → NO → cond.
                    added = parentNode.Parent.Nodes.Insert(parentNode.Index, m_randGen.Next().ToString() + "new", "НЕ");
                    added.Tag = attr;
                    //переносим текущий элемент в новый - функцию
                    parentNode.Remove();
                    added.Nodes.Add(parentNode);
                }
            }
            catch (Exception ex)
            {
                ClientLogger.Error("Ошибка вставки элемента формата строки в дерево", ex);
                added = null;
            }

            // Expands the new node so that its child, or the child it now wraps, is visible.
            if (added != null)
            {
                added.Expanded = true;
            }
            return added;
        }

        /// <summary>
        /// копирует элемент со всей его ветвью в промежуточный буфер
        /// </summary>
        public bool CopyItem(UltraTreeNode node)
        {
            try
            {
                // Stores a full copy of the branch, so later edits to the original do not change
                // what will be pasted.
                nodeBuffer = DocumentSettingsCommon.FullCopyNode(node);

                return nodeBuffer != null;
            }
            catch (Exception ex)
            {
                ClientLogger.Error("Ощибка копирования элемента формата строки", ex);
            }

            return false;
        }

        /// <summary>
        ///роверяет элемент в буфере и вставляет его в указаное место
        /// </summary>
        public bool PasteItem()
        {
            if (nodeBuffer == null)
                return false;

            try
            {
                // The buffered branch is always added as a root of m_fmtTree. The buffer is then
                // cleared, so each copy can be pasted only once.
                int result = m_fmtTree.Nodes.Add(nodeBuffer);
                nodeBuffer = null;

                return result >= 0;
            }
            catch (Exception ex)
            {
                ClientLogger.Error("Ощибка вставки элемента формата строки", ex);
            }
            return false;
        }

        /// <summary>
        /// отображает форму выбора запроса, который будет использоваться для выборки данных автоматом
        /// </summary>
        public bool SelectQuery()
        {
            // Needs loaded format data, because the current query id is read from
            // m_fmtData[2][0][0] and preselected in the chooser.
            if (m_fmtData == null)
                return false;

            //выбираем запрос на сервер.
            var dict = Dictionary.PrepareDictionary("DICTIONARY_FMTQUERY", new[] { "CODE" });
            // The query list is fetched fresh each time instead of coming from the cache.
            dict.IsCacheable = false;
            dict.MarkerEnabled = false;
            if (!dict.GetDictionaryWithProgress())
            {
                CommonUtils.ShowErrMsg(dict, "Ошибка получения списка запросов. ");
                return false;
            }
            dict.PreselectedValue = m_fmtData[2][0][0];
            if (!dict.Show())
                return false;

            // The chosen query is written to the server straight away, apart from
            // SaveToWebService, so the user must confirm first.
            if (MessageBox.Show(" Это приведет к изменению запроса на сервере. Продолжить?", "Внимание", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != DialogResult.Yes)
                return false;

            // Saves the first selected value. Returns true only when ShowErrMsg returns false for
            // the save result.
            return !CommonUtils.ShowErrMsg(SaveQuery(dict.Values[0]), "Ошибка сохранения запроса. ");
        }
        #endregion

        #region сохранение данных в базе, независимые методы
        private ServerResult SaveQuery(string queryId)
        {
            try
            {
                ClientLogger.Debug("Сохранение запроса выборки автомата на сервере");
                try
                {
                    // If the service cannot be obtained, that result is returned as is and
                    // SetFmtQueryId is not called. Any exception is logged and wrapped with
                    // GetResultObject, so the caller always gets a result object.
                    ServerGetResult getSvcResult = ServiceWrapper.GetService(SmartClientSettings.ConnectionString);
                    if (!getSvcResult.S)
                        return getSvcResult;
                    ServerQueryResult result = getSvcResult.Service.SetFmtQueryId(SmartClientSettings.ConnectionString, m_settingCode, queryId, m_users.CurrentUid);
                    if (!result.S)
                        ClientLogger.Error(string.Format("Ошибка на сервисе при сохранении запроса. {0}", result.L));

                    return result;
                }
                catch (Exception ex)
                {
                    ClientLogger.Error("Ошибка сохранения запроса выбора полей для FMT_PRIM  через WEB-сервис.", ex);
                    return ServiceWrapper.GetResultObject(null, ex);
                }
            }
            catch (Exception ex)
            {
                ClientLogger.Error("Ошибка сохранения запроса выборки автомата.", ex);
                return ServiceWrapper.GetResultObject(null, ex);
            }
        }


        /// <summary>
        /// отображает форму для задания параметров справочника условия (если он определен), возвращает результат (задать/не задать)
        /// </summary>
        public bool ShowConditionValuesForm(UltraTreeNode node)
        {
            // Works only for conditions whose field has a dictionary source. That source names the
            // dictionary to open, and the current value is passed in as its call parameter.
            if (!HasDictionary(node))
                return false;

            var attr = node.Tag as string[];

            string[] fieldInfo = m_fieldsData[attr[1]];

            string[] cond = DocumentSettingsCommon.StripCondition(node.Text);
            var dict = Dictionary.PrepareDictionary(fieldInfo[2], "");
            dict.CallParams.Value = cond[2];
            if (!dict.GetDictionaryWithProgress())
            {
                return false;
            }
            dict.MarkerEnabled = false;
            if (!dict.Show())
                return false;
            // The dictionary's trimmed display string becomes the condition value. The node is
            // then made active and selected again, so the form can refresh its controls from it.
            cond[2] = dict.DisplayString.Trim();
            node.Text = String.Join(" ", cond);
            m_fmtTree.ActiveNode = node;
            node.Selected = true;

            return true;
        }
        #endregion

        #region Экспорт/импорт
        public static ServerResult ExportData(string[] exportParams, out string fileData)
        {
            ClientLogger.Debug("Экспортируем данные о формате строки");

            // fileData stays "" unless the export succeeds. On success the packed byte[] in the
            // result is unpacked to a string, which is stored back in the result and returned
            // through fileData.
            fileData = "";
            try
            {
                ServerGetResult getSvcResult = ServiceWrapper.GetService(SmartClientSettings.ConnectionString);
                if (!getSvcResult.S)
                    return getSvcResult;
                ServerQueryResult result = getSvcResult.Service.ExportFmtPrim(SmartClientSettings.ConnectionString, exportParams);
                // ReSharper disable PossibleNullReferenceException
                if(result.S)
                {
                    ClientLogger.Debug("Данные успешно экспортированы");
                    result.D = Misc.UnPackData<string>(result.D as byte[]);
                    fileData = result.D as string;
                }
                else
                    ClientLogger.Error(string.Format("Ошибка на сервисе при экспорте FMT_PRIM. {0}", result.L));

                return result;
            }
            catch (Exception ex)
            {
                ClientLogger.Error("Ошибка экспорта автомата.", ex);
                return ServiceWrapper.GetResultObject(null, ex);
            }
        }

        public static void ShowExportForm()
        {
            // The export form is shown modally and disposed as soon as it closes.
            var editForm = new FormDocumentSettingsFmtPrimExport();
            editForm.ShowDialog();
            editForm.Dispose();
        }
        #endregion

        /// <summary>
        /// осуществляет построение загружаемого с сервера формата для отдельного условия/функции
        /// </summary>
        public string BuildLeafFormat(UltraTreeNode node)
        {
            if (node == null)
                throw new ArgumentNullException("node", "Не указан node.");
            var nodeAttr = node.Tag as string[];
            //если мы имеем дело с условием
            if ("CONDITION".Equals(nodeAttr[0], StringComparison.InvariantCultureIgnoreCase))
            {
                string[] cond = DocumentSettingsCommon.StripCondition(node.Text);
                return string.Format(Words.DOC_SETT_039_, nodeAttr[1], cond[1], cond[2]);
            }
            if ("OPERATION".Equals(nodeAttr[0], StringComparison.InvariantCultureIgnoreCase))
            {
                var result = new StringBuilder("");
                for (int i = 0; i < node.Nodes.Count; i++)
                {
                    result.Append(BuildLeafFormat(node.Nodes[i]));
                }
                return string.Format("#\u007F{0}\u007F{1}#", nodeAttr[1], result);
            }
            return "";
        }

        /// <summary>
        /// осуществляет построение загружаемого с сервера формата для хранения в базе
        /// </summary>
        private string[] GetSaveableFormatData()
        {
            // Builds three parallel strings from the root fields. [0] holds each field's text
            // followed by CRLF. [1] starts with "$" and adds each field's format string plus "$".
            // [2] starts with "$" and adds each field's first child subtree plus "#$". Example:
            // two fields A and B give [1] = "$A$B$".
            var result = new[] { "", "$", "$" };

            try
            {
                foreach (UltraTreeNode treeRow in m_fmtTree.Nodes)
                {
                    result[0] += String.Format("{0}\r\n", treeRow.Text);
                    var nodeAttr = treeRow.Tag as string[];
                    result[1] += String.Format("{0}$", nodeAttr[1]);

                    if (treeRow.Nodes.Count > 0)
                    {
                        // Only the first child of each field is serialised; AddItem adds a child
                        // to a field only while it has none.
                        result[2] += BuildLeafFormat(treeRow.Nodes[0]);
                    }
                    result[2] += "#$";
                }
                // An empty tree is stored as "$#$" in both [1] and [2], not as a bare "$".
                if (m_fmtTree.Nodes.Count == 0)
                {
                    result[1] = "$#$";
                    result[2] = "$#$";
                }
            }
            catch (Exception ex)
            {
                ClientLogger.Error("Ошибка получения формата дерева", ex);
                // On any exception, including a tag that is not a string[], the method returns
                // null instead of a partial result.
                result = null;
            }

            return result;
        }

        public ServerResult SaveToWebService()
        {
            try
            {
                #region получение данных из дерева
                // The tree is flattened before the service is contacted, so the saved data
                // reflects the tree as it is at this moment.
                string[] formatInfo = GetSaveableFormatData();
                #endregion

                ServerGetResult getSvcResult = ServiceWrapper.GetService(SmartClientSettings.ConnectionString);
                if (!getSvcResult.S)
                    return getSvcResult;
                ServerQueryResult saveResult = getSvcResult.Service.SaveFmtPrim(SmartClientSettings.ConnectionString, m_settingCode,
                            PropertyDescription[(int)DocumentSettingsCommon.PREDEF_FIELDS.SETTING_PROP], formatInfo, m_users.CurrentUid);
                if (saveResult.S)
                {
                    // After a successful save, the description's VALUE column takes the new list
                    // of field texts, and the change flag is raised so that callers refresh.
                    PropertyDescription[(int)DocumentSettingsCommon.PREDEF_FIELDS.VALUE] = formatInfo[0];
                    m_dataHasChanged = true;
                }
                else
                    ClientLogger.Error(string.Format("Ошибка на сервисе при сохранении FMT_PRIM{0}", saveResult.L));

                return saveResult;
            }
            catch (Exception ex)
            {
                ClientLogger.Error("Ошибка сохранения описания формата строки FMT_PRIM через WEB-сервис", ex);
                return ServiceWrapper.GetResultObject(null, ex);
            }
        }


        public override ServerResult GetFromWebService(KSSmartService service)
        {
            try
            {
                ServerGetResult getSvcResult = ServiceWrapper.GetService(SmartClientSettings.ConnectionString);
                if (!getSvcResult.S)
                    return getSvcResult;
                // Loads the packed format data for this setting and user. A missing payload, a
                // service error or an exception leaves m_fmtData null, which RenderData shows as
                // an empty tree and SelectQuery refuses.
                ServerQueryResult loadResult = getSvcResult.Service.GetFmtData(SmartClientSettings.ConnectionString, m_settingCode, PropertyDescription[(int)DocumentSettingsCommon.PREDEF_FIELDS.SETTING_PROP],
                                                             m_users.CurrentUid);
                if (loadResult.S)
                {
                    m_fmtData = loadResult.D != null ? Misc.UnPackData<string[][][]>(loadResult.D as byte[]) : null;
                }
                else
                {
                    ClientLogger.Error(string.Format("Ошибка на сервисе при получении формата строки. {0}", loadResult.L));
                    m_fmtData = null;
                }
                return loadResult;
            }
            catch (Exception ex)
            {
                ClientLogger.Error("Ошибка загрузки данных типа FMT_PRIM через WEB-сервис", ex);
                m_fmtData = null;
                return ServiceWrapper.GetResultObject(null, ex);
            }
        }

        /// <summary>
        /// Сброс формата строки пользователя к формату по умолчанию
        /// </summary>
        public override ServerResult ResetUserProperty()
        {
            ClientLogger.Debug("Сбрасываем формат строки через WEB-сервис");
            // Sends the same code, property and user as ResetAll; the false flag limits the reset
            // to this user.
            return ResetOnWebService(new[] { m_settingCode, PropertyDescription[(int)DocumentSettingsCommon.PREDEF_FIELDS.SETTING_PROP], m_users.CurrentUid }, false);
        }

        /// <summary>
        /// Сброс формата строки для всех пользователей
        /// </summary>
        public override ServerResult ResetAll()
        {
            ClientLogger.Debug("Сбрасываем формат строки для всех пользователей через WEB-сервис");
            // Same arguments as ResetUserProperty, but the true flag resets the format for all
            // users.
            return ResetOnWebService(new[] { m_settingCode, PropertyDescription[(int)DocumentSettingsCommon.PREDEF_FIELDS.SETTING_PROP], m_users.CurrentUid }, true);
        }
    }
}
