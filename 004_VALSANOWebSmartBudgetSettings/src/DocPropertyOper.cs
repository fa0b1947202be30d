/*
 * Edits and saves one document setting whose value is a set of numbered operations, each holding a
 * tree of logical functions (И, ИЛИ, НЕ) and field conditions. GetFromWebService loads the data as
 * nested string arrays, and RenderData builds an UltraTree and fills the condition input boxes
 * from it. Later edits change only the tree in memory: each node's Tag array records a pending
 * state, and deleted nodes are queued in a list. SaveToWebService then checks the tree, deletes
 * the queued nodes on the server, renumbers the operations, and inserts or updates each changed
 * node parent-first. Last, it sends the joined operation texts as the setting value. The
 * removed-node list and the cache of checked values exist only while ShowEditForm has its modal
 * form open.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Drawing;
using System.Text;
using Infragistics.Win.UltraWinTree;
using VALSANO.Web.SmartBudget.DocumentClasses;
using VALSANO.Web.SmartBudget.Interfaces;
using VALSANO.Web.SmartBudget.Service;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.KSCommon;
using VALSANO.Web.SmartBudget.KSPrimary;
using KSCommon.Services;
using Infragistics.Win.Misc;

namespace VALSANO.Web.SmartBudget.Settings
{
	/// <summary>
	/// Each tree node carries its data as a string[] in Tag. The code reads a node's kind from slot
	/// 2 and its pending server action from slot 6, so the same array serves for display, editing
	/// and saving.
	/// </summary>
	public class DocPropertyOper : DocPropertyBase, ISetable
	{
		#region Константы

		private const int m_baseLength = 5; //длина сжатого массива для одного узла

		/// <summary>
		/// Tag arrays created here have this many slots, used as: 0 server OID, 1 node text, 2 kind
		/// (OPERATION, AUTO_OPERATOR_AND/OR/NOT or AUTO_EXPR), 3 parent OID, 4 value type of a
		/// condition, 5 comma-separated value list or dictionary name, 6 pending state ("insert",
		/// "update", or "" once saved).
		/// </summary>
		private const int m_tagLength = 7; //длина массива с данными 

		/// <summary>
		/// A new condition shows this text until a field is chosen. ProcessFunctionChange blanks it
		/// in the node text, and CheckBranch rejects a condition whose field is still this text.
		/// </summary>
		private const string m_newCondText = "Условие"; //ослабление привязки к ресурсам :-(

		#endregion

		/// <summary>
		/// Sent with the load, delete, check-list, save and reset service calls to name the setting
		/// being edited.
		/// </summary>
		private readonly string m_settingCode = ""; //код параметра типа NSI_SETTING


		#region поля и свойства

		/// <summary>
		/// Supplies CurrentUid, which is sent with the saved value and with both reset calls.
		/// </summary>
		private readonly DocumentSettingsUsers m_users;

		/// <summary>
		/// данные операции
		/// </summary>
		private string[][][] m_operData;

		/// <summary>
		/// поля и их параметры(тип поля, кол-во значений) для условий и их функций
		/// </summary>
		private Dictionary<string, string[]> m_fieldValues;

		/// <summary>
		/// дерево операций
		/// </summary>
		private UltraTree m_operTree;

		/// <summary>
		/// элементы ввода для условий
		/// </summary>
		private ComboBox m_fieldComboBox;

		/// <summary>
		/// Holds the comparison functions. SetConditionCombos refills it for each condition, and
		/// the choices depend on the condition's value type.
		/// </summary>
		private ComboBox m_functionComboBox;

		/// <summary>
		/// Uses Simple style for free text and DropDownList for a fixed value list. It is emptied
		/// and disabled when the function is an empty or not-empty check.
		/// </summary>
		private ComboBox m_valueComboBox;

		/// <summary>
		/// Disabled together with the value box when the chosen function needs no value.
		/// </summary>
		private UltraButton m_dictButton;

		/// <summary>
		/// последняя вставленная операция
		/// </summary>
		private UltraTreeNode m_insertedNode;

		/// <summary>
		/// узлы, удаляемые при сохранении
		/// </summary>
		private List<UltraTreeNode> m_removedItems;

		/// <summary>
		/// узел для вставки(copy или cut)
		/// </summary>
		private UltraTreeNode m_bufferNode;

		/// <summary>
		/// выделенные значения условий
		/// </summary>
		private Dictionary<string, string[]> m_conditionChecks;

		/// <summary>
		/// сообщение об ошибке при сохранении
		/// </summary>
		private string m_saveErrMess = "";

		/// <summary>
		/// Filled by SaveToWebService, either with the message produced by SaveAutomat or with a
		/// generic text when a failed result carries no user message.
		/// </summary>
		public string SaveErrorMessage
		{
			get { return m_saveErrMess; }
		}

		/// <summary>
		/// можно ли генерировать SQL запросы в схеме со всеми ноухау
		/// </summary>
		public bool AllowSqlGen
		{
			get
			{
				// The header row m_operData[0][0] holds: slot 0 the automat id sent to the service
				// calls, slots 2 and 3 sent with operation inserts, slot 4 the dictionary used for
				// new operations, slot 5 this flag, and slot 6 the caption. Before any data is
				// loaded, the result is false.
				return m_operData != null
					   && m_operData[0][0][5].Equals("true", StringComparison.InvariantCultureIgnoreCase);
			}
		}

		/// <summary>
		///подсказка с кратким описанием операции
		/// </summary>
		public string Caption
		{
			// Gives an empty string until GetFromWebService has loaded data.
			get { return m_operData != null ? m_operData[0][0][6] : ""; }
		}

		#endregion

		#region Конструкторы

		/// <summary>
		/// The constructor loads nothing. GetFromWebService must fill m_operData before RenderData
		/// can build a tree or any method can read the header row.
		/// </summary>
		public DocPropertyOper(string settCode, DocumentSettingsUsers usersLink,
							   string[] propDescr) : base(propDescr)
		{
			m_users = usersLink;
			m_settingCode = settCode;
			PropertyDescription = propDescr;
		}

		#endregion

		#region Работа с параметром

		/// <summary>
		/// Вызов редактирования св-в параметра
		/// </summary>
		public override void ShowEditForm()
		{
			// The removed-node list and the checks cache are created only for the lifetime of the
			// modal form. DeleteElem, ShowCondEditForm and the save chain therefore have to be
			// called from that form, because outside it they meet null collections.
			m_dataHasChanged = false;
			m_removedItems = new List<UltraTreeNode>();
			m_conditionChecks = new Dictionary<string, string[]>();
			var form = new FormDocumentSettingsOper(this);

			form.ShowDialog();
			// A change reported by either form flag counts as a change of the setting.
			m_dataHasChanged = form.DataChanged || form.DataHasChanged;
			m_removedItems = null;
			m_conditionChecks = null;
		}

		/// <summary>
		/// Просчет св-ва IsModify
		/// </summary>
		protected override void CalcPropertyValue()
		{
			// The value is the text SmartSave wrote: one line per top-level operation, each ending
			// with "\n".
			m_propValue = PropertyDescription[(int)DocumentSettingsCommon.PREDEF_FIELDS.VALUE];
		}

		#endregion

		#region Работа с операциями и функциями

		/// <summary>
		/// Rows in propArr are in pre-order, and the children of a node follow it directly, each
		/// with slot 3 equal to the parent's slot 0. The method returns the index of the first row
		/// outside the subtree. For example, take rows 0:A, 1:B(parent A), 2:C(parent B),
		/// 3:D(parent A), 4:E(parent empty). The call for A adds B, recursing adds C, and that call
		/// returns 3. D is then added under A, and the call for A returns 4.
		/// </summary>
		private static int AddSubTree(UltraTreeNode parentNode, string[][] propArr, int startIndex)
		{
			int currId = startIndex;
			string parentOID = propArr[startIndex][0];
			currId++;
			Image autoExprImg = AssemblyHandler.GetImage("script");
			Image autoJoinImg = AssemblyHandler.GetImage("function");
			while (currId < propArr.Length)
			{
				string pOID = propArr[currId][3];
				// The first row whose parent OID differs from this node's OID ends the subtree. A
				// row with no parent OID also ends it.
				if (pOID != parentOID || pOID == null)
					break;
				UltraTreeNode node = new UltraTreeNode(currId.ToString(), propArr[currId][1]) {Tag = propArr[currId]};
				parentNode.Nodes.Add(node);
				// The recursive call returns the index just past the child's own subtree, so the
				// loop goes on with the child's next sibling.
				int nextId = AddSubTree(node, propArr, currId);
				// Conditions get the script image. Every other nested kind gets the function
				// image.
				if ("AUTO_EXPR".Equals(propArr[currId][2], StringComparison.InvariantCultureIgnoreCase))
					node.Override.NodeAppearance.Image = autoExprImg;
				else
					node.Override.NodeAppearance.Image = autoJoinImg;
				node.Expanded = true;
				currId = nextId;
			}
			return currId;
		}

		/// <summary>
		/// построение дерева операции
		/// </summary>
		/// <param name="tree"></param>
		/// <param name="dictionaryButton"> </param>
		/// <param name="funcBox"> </param>
		/// <param name="valueBox"> </param>
		/// <param name="fieldBox"> </param>
		/// <returns></returns>
		public bool RenderData(UltraTree tree, ComboBox fieldBox, ComboBox funcBox, ComboBox valueBox,
							   UltraButton dictionaryButton)
		{
			ClientLogger.Debug("Строим дерево операций");
			// If the header's first slot holds the "$OPER_GET_ERROR$" marker, the load is treated
			// as failed. m_operData[1] holds the field rows: slot 0 the display name, 1 the key
			// sent to the server, 2 the value type, 3 the value list or dictionary. m_operData[2]
			// holds the flat node rows that become the tree.
			if (m_operData == null || tree == null || "$OPER_GET_ERROR$".Equals(m_operData[0][0][0], StringComparison.InvariantCultureIgnoreCase))
			{
				ClientLogger.Error("Ошибка построения дерева операций");
				return false;
			}
			try
			{
				m_operTree = tree;
				m_fieldComboBox = fieldBox;
				m_functionComboBox = funcBox;
				m_valueComboBox = valueBox;
				m_dictButton = dictionaryButton;
				m_fieldValues = new Dictionary<string, string[]>();
				fieldBox.Items.Clear();
				// m_fieldValues is keyed by the combo index as a string. Later code looks a field
				// up by name, goes through Items.IndexOf and then this key, so the combo order
				// must stay as filled here. With two equal names, IndexOf finds the first one.
				foreach (var t in m_operData[1])
				{
					int newIndex = fieldBox.Items.Add(t[0]);
					m_fieldValues.Add(newIndex.ToString(), t);
				}
				int currNode = 0;
				tree.Nodes.Clear();
				Image operImg = AssemblyHandler.GetImage("operation");
				// Every row reached at this level becomes a top-level operation. AddSubTree
				// returns the index of the next such row, so the loop consumes all rows exactly
				// once.
				while (currNode < m_operData[2].Length)
				{
					string[] arr = m_operData[2][currNode];	
					UltraTreeNode node = new UltraTreeNode(currNode.ToString(), arr[1]) {Tag = arr};
					node.Override.NodeAppearance.Image = operImg;
					tree.Nodes.Add(node);
					currNode = AddSubTree(node, m_operData[2], currNode);
					node.Expanded = true;
				}
			}
			catch (Exception e)
			{
				ClientLogger.Error("Ошибка построения дерева операций", e);
				return false;
			}
			return true;
		}

		/// <summary>
		/// является ли узел операцией
		/// </summary>
		/// <param name="node"></param>
		/// <returns></returns>
		public static bool IsOperation(UltraTreeNode node)
		{
			if (node == null || node.Tag == null)
				return false;
			try
			{
				string[] arr = node.Tag as string[];
				if (arr == null) return false;

				// The comparison ignores case, unlike the exact kind labels in CheckBranch's
				// switch.
				return "OPERATION".Equals(arr[2], StringComparison.InvariantCultureIgnoreCase);
			}
			catch (Exception e)
			{
				ClientLogger.Error("Ошибка определения типа листа(является ли операцией)", e);
			}
			return false;
		}

		/// <summary>
		/// является ли узел функцией
		/// </summary>
		/// <param name="node"></param>
		/// <returns></returns>
		public static bool IsFunction(UltraTreeNode node)
		{
			if (node == null || node.Tag == null)
				return false;
			try
			{
				string[] arr = node.Tag as string[];
				if (arr == null) return false;

				// This is a case-sensitive substring test, so it matches AND, OR and NOT alike.
				return arr[2].IndexOf("AUTO_OPERATOR_") >= 0;
			}
			catch (Exception e)
			{
				ClientLogger.Error("Ошибка определения типа листа(является ли функцией)", e);
			}
			return false;
		}

		/// <summary>
		/// является ли узел условием
		/// </summary>
		/// <param name="node"></param>
		/// <returns></returns>
		public static bool IsCondition(UltraTreeNode node)
		{
			if (node == null || node.Tag == null)
				return false;
			try
			{
				string[] arr = node.Tag as string[];
				if (arr == null) return false;
				return "AUTO_EXPR".Equals(arr[2], StringComparison.InvariantCultureIgnoreCase);
			}
			catch (Exception e)
			{
				ClientLogger.Error("Ошибка определения типа листа(является ли условием)", e);
			}
			return false;
		}

		/// <summary>
		/// является ли узел условием на основе справочника
		/// </summary>
		/// <param name="node"></param>
		/// <returns></returns>
		public static bool HasDictionary(UltraTreeNode node)
		{
			if (node == null || node.Tag == null)
				return false;
			try
			{
				string[] arr = node.Tag as string[];
				if (arr == null) return false;
				// A condition of type "Справочник" takes its values from a dictionary picked in
				// ShowCondEditForm, not from text typed into the value box.
				return "AUTO_EXPR".Equals(arr[2], StringComparison.InvariantCultureIgnoreCase)
					   && "Справочник".Equals(arr[4], StringComparison.InvariantCultureIgnoreCase);
			}
			catch (Exception e)
			{
				ClientLogger.Error("Ошибка определения типа листа(является ли условием)", e);
			}
			return false;
		}

		/// <summary>
		/// Установка значений полей ввода для узла типа 'Условие'
		/// </summary>
		/// <param name="node"></param>
		public void SetConditionCombos(UltraTreeNode node)
		{
			if (!IsCondition(node))
				return;
			string[] arr = node.Tag as string[];
			if (arr == null)
				return;
			// Judging by how the result is used, slot 0 is the field, slot 1 the function and slot
			// 2 the value.
			string[] parts = DocumentSettingsCommon.StripCondition(node.Text);

			//field
			m_fieldComboBox.SelectedIndex = m_fieldComboBox.Items.IndexOf(parts[0].Trim());

			//value
			m_valueComboBox.DropDownStyle = ComboBoxStyle.Simple;
			// The box starts in Simple style, so a plain value can be typed. Only a value-list
			// type switches it to a fixed list below.
			m_valueComboBox.Items.Clear();
			// A value-list condition offers the comma-separated items from tag slot 5. Every other
			// type offers only the value currently in the text.
			if ("Список значений".Equals(arr[4], StringComparison.InvariantCultureIgnoreCase))
			{
				foreach (string t in arr[5].Split(','))
					m_valueComboBox.Items.Add(t);
				m_valueComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			}
			else
				m_valueComboBox.Items.Add(parts[2]);

			//function
			m_functionComboBox.Items.Clear();
			// Equality and empty checks are offered for every type. The ordering comparisons are
			// added only for the numeric type.
			string[] funPart1 = {"=", "<>", "= Пусто", "= Не пусто"};
			foreach (string t in funPart1)
				m_functionComboBox.Items.Add(t);
			if ("Числовое значение".Equals(arr[4], StringComparison.InvariantCultureIgnoreCase))
			{
				string[] funPart2 = {"<", "<=", ">", ">="};
				foreach (string t in funPart2)
					m_functionComboBox.Items.Add(t);
			}
			//установка текущих значений
			if (parts[2] != "Пусто" && parts[2] != "Не пусто")
			{
				// When the text is not in the list, IndexOf gives -1, which leaves the box with no
				// selection.
				m_functionComboBox.SelectedIndex = m_functionComboBox.Items.IndexOf(parts[1]);
				m_valueComboBox.SelectedIndex = m_valueComboBox.Items.IndexOf(parts[2]);
			}
			else
			{
				// An empty check has no value. The function box holds the joined form, for example
				// parts "=" and "Пусто" select the item "= Пусто".
				m_valueComboBox.Items.Clear();
				m_valueComboBox.Items.Add(""); //чтобы сработало в случае, если Текст в коллекции был и потом стал пустым
				m_valueComboBox.SelectedIndex = 0;
				m_valueComboBox.Enabled = false;
				m_dictButton.Enabled = false;
				m_functionComboBox.SelectedIndex = m_functionComboBox.Items.IndexOf(string.Format("{0} {1}", parts[1], parts[2]));
			}
		}

		/// <summary>
		/// обработка смены параметра операции в условии
		/// (изменение набора функций и значений в зависимости от
		/// типа параметра)
		/// </summary>
		/// <param name="node"></param>
		/// <param name="clearValue">"очищать значение у условия</param>
		public void ProcessFieldChange(UltraTreeNode node, bool clearValue)
		{
			// Nothing changes until a field is selected in the combo.
			if (!IsCondition(node) || m_fieldComboBox.SelectedIndex < 0)
				return;
			string[] arr = node.Tag as string[];
			if (arr == null)
				return;
			string[] parts = DocumentSettingsCommon.StripCondition(node.Text);
			string newFieldName = m_fieldComboBox.Items[m_fieldComboBox.SelectedIndex] as string;
			parts[0] = newFieldName;
			// clearValue drops the old value, because it may not fit the new field's type.
			if (clearValue)
				parts[2] = "";
			node.Text = string.Join(" ", parts);

			// The field row gives the value type (slot 2) and the value list or dictionary (slot
			// 3). They are copied into tag slots 4 and 5, so the value checks and the save follow
			// the new field.
			string[] fieldInf = m_fieldValues[m_fieldComboBox.SelectedIndex.ToString()];
			if (fieldInf == null) return;
			arr[4] = fieldInf[2];
			arr[5] = fieldInf[3];
			// A node that is still unsaved stays "insert", so that it is inserted rather than
			// updated. Any other node becomes "update".
			if (arr[6] != "insert")
				arr[6] = "update";
			// The boxes are rebuilt, since the new type may change the functions and values on
			// offer.
			SetConditionCombos(node);
		}

		/// <summary>
		/// обработка изменения функции в условии
		/// (отсечение в тексте узла, установка элементов ввода)
		/// </summary>
		/// <param name="node"></param>
		public void ProcessFunctionChange(UltraTreeNode node)
		{
			if (!IsCondition(node))
				return;
			string[] arr = node.Tag as string[];
			if (arr == null)
				return;
			string[] parts = DocumentSettingsCommon.StripCondition(node.Text);
			string newFunc = m_functionComboBox.Items[m_functionComboBox.SelectedIndex] as string;
			// The placeholder must not become the field part of the text. A blank field is still
			// caught by CheckBranch.
			if (parts[0].Trim().Equals(m_newCondText, StringComparison.InvariantCultureIgnoreCase))
				parts[0] = "";
			parts[1] = newFunc;
			// The empty checks erase the value and lock the value box and the dictionary button.
			if ("= Пусто".Equals(newFunc, StringComparison.InvariantCultureIgnoreCase) ||
				"= Не пусто".Equals(newFunc, StringComparison.InvariantCultureIgnoreCase))
			{
				parts[2] = "";
				m_valueComboBox.Items.Clear();
				m_valueComboBox.Items.Add(""); //чтобы сработало в случае, если Текст в коллекции был и потом стал пустым
				m_valueComboBox.SelectedIndex = 0;
				m_valueComboBox.Enabled = false;
				m_dictButton.Enabled = false;
			}
			else
				m_valueComboBox.Enabled = !HasDictionary(node);
			node.Text = string.Join(" ", parts);
			if (arr[6] != "insert")
				arr[6] = "update";
		}

		/// <summary>
		/// обработка изменения значения в условии
		/// (отсечение в тексте узла)
		/// </summary>
		/// <param name="node"></param>
		public void ProcessValueChange(UltraTreeNode node)
		{
			if (!IsCondition(node))
				return;
			// Dictionary conditions get their value only through ShowCondEditForm.
			if (HasDictionary(node))
				return;
			string[] arr = node.Tag as string[];
			if (arr == null)
				return;
			string[] parts = DocumentSettingsCommon.StripCondition(node.Text);
			// The box text is used rather than its selection, so a value typed in Simple style is
			// taken too.
			parts[2] = m_valueComboBox.Text;
			node.Text = string.Join(" ", parts);
			if (arr[6] != "insert")
				arr[6] = "update";
		}

		/// <summary>
		/// вставка операции
		/// </summary>
		/// <returns></returns>
		public ServerResult InsertOperation(string selectStr, string closeCode)
		{
			ClientLogger.Debug("Вставляем операцию в дерево");
			try
			{
				// The new operation gets the next number after the last top-level node's prefix.
				// For "4 - 12 Name" that is 5, and with an empty tree it is 1.
				int opNum = 0;
				if (m_operTree.Nodes.Count > 0)
				{
					UltraTreeNode lastNode = m_operTree.Nodes[m_operTree.Nodes.Count - 1];
					string[] nums = lastNode.Text.Split('-');
					opNum = int.Parse(nums[0].Trim());
				}
				string[] arr = new string[m_tagLength];

				// The close code comes first in the text. CheckForSave later reads it back as the
				// second number in "N - code ...".
				string nodeText = string.Format("{0} {1}", closeCode, selectStr);

				string csStr1 = (opNum + 1).ToString();

				arr[0] = ""; //OID
				arr[1] = string.Format("{0} - {1}", csStr1, nodeText); //динамический текст, не сохраняется
				arr[2] = "OPERATION"; //тип подразделения(операция)
				arr[6] = "insert"; //insert/update/delete - state
				bool duplicateName = false;
				// A duplicate is any top-level text that contains the same close code and name as
				// a substring.
				int i = 0;
				while (i < m_operTree.Nodes.Count && !duplicateName)
				{
					duplicateName = m_operTree.Nodes[i].Text.IndexOf(nodeText) >= 0;
					i++;
				}
				// With a duplicate, the operation is still added if the user answers Yes.
				if (!duplicateName || MessageBox.Show("В документе операция уже присутствует. Добавить еще?",
												 "Внимание", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
				{
					UltraTreeNode node = new UltraTreeNode(arr[1]) { Tag = arr };
					node.Override.NodeAppearance.Image = AssemblyHandler.GetImage("operation");
					m_operTree.Nodes.Add(node);
					m_insertedNode = node;
				}
				else
				{
					// When the user declines, m_insertedNode is left null but the result is still
					// success, so ShowNewOperationForm returns null without showing an error.
					m_insertedNode = null;
				}

			}
			catch (Exception e)
			{
				ClientLogger.Error("Ошибка вставки операции в дерево", e);
				return ServiceWrapper.GetResultObject(null, e);
			}
			return ServiceWrapper.GetResultObject(null, true);
		}

		/// <summary>
		/// отображение формы для выбора новой операции
		/// </summary>
		/// <returns></returns>
		public UltraTreeNode ShowNewOperationForm()
		{
			// The dictionary for picking operations is named in header slot 4. Its schema must
			// load before the dictionary can be shown.
			DocumentSchema schema = new DocumentSchema(m_operData[0][0][4]);
			ObjectManager manager = ObjectManager.PrepareManager(schema);
			if (manager == null || manager.Load() == null)
			{
				ClientLogger.Error("Не удалось загрузить схему справочника");
				return null;
			}

			// Values[0] holds the chosen row's close code, and DisplayString its shown name. Both
			// go into the new node text.
			Dictionary dict = Dictionary.PrepareDictionary(m_operData[0][0][4], new string[] {schema.CloseCode});
			if (!dict.GetDictionaryWithProgress())
				return null;

			dict.MarkerEnabled = false;
			if (!dict.Show())
				return null;

			// ShowErrMsg returns true when the result is an error, and in that case no node is
			// returned.
			if (CommonUtils.ShowErrMsg(InsertOperation(dict.DisplayString, dict.Values[0]), "Ошибка вставки операции. "))
				return null;

			return m_insertedNode;
		}

		/// <summary>
		/// удаление элемента из дерева
		/// </summary>
		/// <param name="node"></param>
		/// <returns></returns>
		public bool DeleteElem(UltraTreeNode node)
		{
			ClientLogger.Debug("Удаляем элемент дерева");
			try
			{
				string[] arr = node.Tag as string[];
				// Only nodes not marked "insert" are queued for deletion on the server. These are
				// nodes that were loaded from the server or saved earlier. Nodes marked "insert"
				// were never stored, so removing them from the tree is enough.
				if (arr != null && arr[6] != "insert") m_removedItems.Add(node); //откладываем удаление до момента сохранения
				// Removing the node also takes its descendants out of the tree, but only this node
				// is queued for the server.
				node.Remove();
			}
			catch (Exception e)
			{
				ClientLogger.Error("Ошибка удаления элемента из дерева", e);
				return false;
			}
			return true;
		}

		/// <summary>
		/// отображения формы для ввода нового узла - условия или функции
		/// </summary>
		/// <returns></returns>
		public UltraTreeNode ShowNewConditionForm(UltraTreeNode node)
		{
			if (node == null)
			{
				ClientLogger.Debug("Невозможно вставить новое значение, node == null");
				return null;
			}
			string[] arr = node.Tag as string[];
			if (arr == null)
			{
				ClientLogger.Debug("Невозможно вставить новое значение, node == null");
				return null;
			}
			UltraTreeNode curNode;
			try
			{
				bool operAsk;
				// For a function node the user chooses: Yes wraps in a new НЕ, No adds a condition
				// inside the function, Cancel stops. For other kinds no question is asked: a
				// condition is always wrapped in НЕ, and so is an operation that already has
				// children. An empty operation gets a new condition.
				if (arr[2].IndexOf("AUTO_OPERATOR_") >= 0)
				{
					FormDocumentSettingsOperAsk operForm = new FormDocumentSettingsOperAsk(FormDocumentSettingsOperAsk.DialogAskMode.OperAsk);
					DialogResult dr = operForm.ShowDialog();
					operAsk = dr == DialogResult.Yes;
					if (dr == DialogResult.Cancel)
						return null;
				}
				else
					operAsk = !("OPERATION".Equals(arr[2], StringComparison.InvariantCultureIgnoreCase)
								&& node.Nodes.Count == 0);
				string[] propArr = new string[m_tagLength];
				// The "new" suffix marks the node as unsaved. GetConditionChecked relies on it to
				// skip the server for such nodes.
				propArr[0] = String.Format("{0}new", (new Random()).Next());
				propArr[6] = "insert";
				if (operAsk)
				{
					UltraTreeNode nn = node;
					// For an operation, the НЕ goes inside it at index 0. For a function or
					// condition, it goes into the node's parent at the node's position.
					if (arr[2] != "OPERATION")
						nn = node.Parent;

					// Example: an operation with children [C1, C2] becomes [НЕ, C1, C2]. C1 and C2
					// are then moved under НЕ, leaving the operation one child. For a function,
					// all of its parent's children move under the new НЕ.
					curNode = nn.Nodes.Insert(nn == node ? 0 : node.Index, (new Random()).Next().ToString(), "НЕ");
					propArr[1] = "НЕ";
					propArr[2] = "AUTO_OPERATOR_NOT";

					//переносим в функцию 'Не' старых потомков
					if (arr[2] != "AUTO_EXPR")
					{
						// The nodes are copied first, because removing them changes nn.Nodes.
						List<UltraTreeNode> siblings = new List<UltraTreeNode>();
						foreach (UltraTreeNode tmpNode in nn.Nodes)
							siblings.Add(tmpNode);
						foreach (UltraTreeNode tmpNode in siblings)
						{
							if (curNode != tmpNode)
							{
								tmpNode.Remove();
								curNode.Nodes.Add(tmpNode);
							}
						}
					}
					else
					{
						// A condition alone is moved into the new НЕ. Its siblings stay where they
						// are.
						node.Remove();
						curNode.Nodes.Add(node);
					}
					curNode.Override.NodeAppearance.Image = AssemblyHandler.GetImage("function");
					curNode.Expanded = true;
				}
				else
				{
					// The new condition carries "CONDITION" in slot 4 until a field is chosen.
					// ProcessFieldChange then copies the field's real type into that slot.
					curNode = new UltraTreeNode((new Random()).Next().ToString(), m_newCondText);
					curNode.Override.NodeAppearance.Image = AssemblyHandler.GetImage("script");
					propArr[1] = m_newCondText;
					propArr[2] = "AUTO_EXPR";
					propArr[3] = null;
					propArr[4] = "CONDITION";
					node.Nodes.Add(curNode); //условие
				}
				curNode.Tag = propArr;
			}
			catch (Exception e)
			{
				ClientLogger.Error("Ошибка вставки нового элемента", e);
				return null;
			}
			return curNode;
		}

		/// <summary>
		/// отображения формы редактирования функции(И, ИЛИ, ЕСЛИ)
		/// </summary>
		/// <returns></returns>
		public static bool ShowEditFunctionForm(UltraTreeNode node)
		{
			if (!IsFunction(node))
				return false;
			string[] arr = node.Tag as string[];
			if (arr == null)
			{
				ClientLogger.Error("Ошибка редактирования функции. Tag == null");
				return false;
			}

			// The logical dictionary is read fresh each time, with no cache, and restricted by the
			// filter below.
			Dictionary dict = Dictionary.PrepareDictionary("DICTIONARY_SETTINGS_LOGICAL", new string[] {"CODE"});
			dict.MarkerEnabled = false;
			dict.IsCacheable = false;
			// This mirrors CheckBranch: with more than one child only И or ИЛИ are valid, and with
			// one child only НЕ is. The filter hides the others.
			dict.CustomFilter = node.Nodes.Count > 1 ? "CODE<>'AUTO_OPERATOR_NOT'" : "CODE<>'AUTO_OPERATOR_AND' AND CODE<>'AUTO_OPERATOR_OR'";
			if (!dict.GetDictionaryWithProgress())
				return false;

			dict.Filtered = true;
			if (!dict.Show())
				return false;
			string newText = "";
			// The chosen code is stored in slot 2, and the shown text is derived from it: AND
			// gives И, OR gives ИЛИ, NOT gives НЕ.
			arr[2] = dict.Values[0];
			if ("AUTO_OPERATOR_AND".Equals(arr[2], StringComparison.InvariantCultureIgnoreCase))
				newText = "И";
			if ("AUTO_OPERATOR_OR".Equals(arr[2], StringComparison.InvariantCultureIgnoreCase))
				newText = "ИЛИ";
			if ("AUTO_OPERATOR_NOT".Equals(arr[2], StringComparison.InvariantCultureIgnoreCase))
				newText = "НЕ";
			if (!"insert".Equals(arr[6], StringComparison.InvariantCultureIgnoreCase))
				arr[6] = "update";
			arr[1] = newText;
			node.Text = newText;
			return true;
		}

		/// <summary>
		/// вырезка узла
		/// </summary>
		/// <param name="node"></param>
		/// <returns></returns>
		public bool CutNode(UltraTreeNode node)
		{
			ClientLogger.Debug("Вырезаем элемент дерева");
			try
			{
				// The cut node itself is kept in the buffer and is not queued for deletion, so its
				// server record survives and is updated after the paste.
				m_bufferNode = node;
				node.Remove();
				string[] arr = m_bufferNode.Tag as string[];
				if (arr != null)
				{
					// A cut node is moved rather than recreated. It keeps its server OID and, unless
					// it is still unsaved, is marked "update" so that it is saved under its new parent.
					if (arr[6] != "insert")
						arr[6] = "update";
					return true;
				}
				ClientLogger.Error("Ошибка вырезания элемента. Tag == null");
			}
			catch (Exception e)
			{
				ClientLogger.Error("Ошибка операции 'Вырезать'", e);
			}
			return false;
		}

		/// <summary>
		/// копирование узла
		/// </summary>
		/// <param name="node"></param>
		/// <returns></returns>
		public bool CopyNode(UltraTreeNode node)
		{
			ClientLogger.Debug("Копируем элемент дерева");
			try
			{
				// A copy is a new node, so its state is set to "insert" and it is saved as a new
				// record.
				m_bufferNode = DocumentSettingsCommon.FullCopyNode(node);

				string[] arr = m_bufferNode.Tag as string[];
				if (arr != null)
				{
					arr[6] = "insert";
					return true;
				}
				ClientLogger.Error("Ошибка копирования элемента. Tag == null");
			}
			catch (Exception e)
			{
				ClientLogger.Error("Ошибка операции 'Копировать'", e);
			}
			return false;
		}

		/// <summary>
		/// вставка ранее выделенного(copy или cut) элемента
		/// </summary>
		/// <param name="parentNode"></param>
		/// <returns></returns>
		public bool PasteNode(UltraTreeNode parentNode)
		{
			try
			{
				// The buffer is emptied after a paste, so one cut or copy can be pasted only once.
				parentNode.Nodes.Add(m_bufferNode);
				m_bufferNode = null;
				return true;
			}
			catch (Exception e)
			{
				ClientLogger.Error("Ошибка операции 'Вставить'", e);
			}

			return false;
		}

		/// <summary>
		/// перемещение операции на одну позицию вверх или вниз
		/// </summary>
		/// <param name="operNodeInd"></param>
		/// <param name="downMove"></param>
		public bool MoveOperationOneStep(int operNodeInd, bool downMove)
		{
			// The index must name an existing top-level operation.
			if (operNodeInd < 0 || operNodeInd >= m_operTree.Nodes.Count)
			{
				ClientLogger.Debug("Невозможно переместить операцию. Индекс операции выходит за пределы дерева");
				return false;
			}
			UltraTreeNode operNode = m_operTree.Nodes[operNodeInd];
			UltraTreeNode operNodeOther = null;
			// The node swaps position with its neighbour, and the two number prefixes are swapped
			// too. For "1 - A" and "2 - B", moving the first down gives "2- A" then "1- B",
			// because the numbers are written back trimmed.
			string[] currOrder = operNode.Text.Split('-');
			int currNum = int.Parse(currOrder[0].Trim());
			if (downMove)
			{
				if (operNodeInd < m_operTree.Nodes.Count - 1)
				{
					operNodeOther = m_operTree.Nodes[operNodeInd + 1];
					operNode.Reposition(m_operTree.Nodes, operNodeInd + 1);
				}
			}
			else
			{
				if (operNodeInd > 0)
				{
					operNodeOther = m_operTree.Nodes[operNodeInd - 1];
					operNode.Reposition(m_operTree.Nodes, operNodeInd - 1);
				}
			}
			if (operNodeOther == null)
				return false;
			string[] otherOrder = operNodeOther.Text.Split('-');
			int otherNum = int.Parse(otherOrder[0].Trim());
			currOrder[0] = otherNum.ToString();
			operNode.Text = string.Join("-", currOrder);
			otherOrder[0] = currNum.ToString();
			operNodeOther.Text = string.Join("-", otherOrder);
			return true;
		}

		#endregion

		#region Работа с сохранением автомата

		/// <summary>
		/// рекурсивная проверка ветки автомата 
		/// </summary>
		/// <param name="node"></param>
		/// <param name="errNode"></param>
		/// <param name="errorMessage"></param>
		/// <returns></returns>
		private static bool CheckBranch(UltraTreeNode node, out UltraTreeNode errNode, out string errorMessage)
		{
			// The branch rules are: an operation checks only its first child, НЕ needs exactly one
			// child, И and ИЛИ need at least two, and each condition needs a field, a function and
			// a suitable value. On failure the method reports the offending node and a message.
			string[] arr = node.Tag as string[];
			errorMessage = "";
			errNode = null;
			if (arr == null)
			{
				ClientLogger.Error("Ошибка проверки. Tag == null");
				return false;
			}
			bool res = false;
			// The kind labels here must match exactly. A kind not listed falls through with a
			// false result and an empty message.
			switch (arr[2])
			{
				case "OPERATION":
					res = true;
					if (node.HasNodes) //если есть условия - неважно какие
						res = CheckBranch(node.Nodes[0], out errNode, out errorMessage); // в операции может быть лишь одно подусловие
					break;
				case "AUTO_OPERATOR_NOT":
					if (!node.HasNodes)
					{
						errNode = node;
						errorMessage = "Функция не содержит условий выбора!";
						break;
					}
					// НЕ must have exactly one child, which is checked in turn.
					res = node.Nodes.Count == 1;
					if (res)
						res = CheckBranch(node.Nodes[0], out errNode, out errorMessage);
					else
					{
						errNode = node;
						errorMessage = "Функция 'Не' содержит более одного условия!";
					}
					break;
				case "AUTO_OPERATOR_OR":
				case "AUTO_OPERATOR_AND":
					if (!node.HasNodes)
					{
						errNode = node;
						errorMessage = "Функция не содержит условий выбора!";
					}
					else
					{
						// И or ИЛИ with a single child is reported as an error on the function
						// itself. The first failing child stops the walk over the others.
						res = node.Nodes.Count > 1;
						if (res)
						{
							foreach (UltraTreeNode tmpNode in node.Nodes)
							{
								if (!CheckBranch(tmpNode, out errNode, out errorMessage))
								{
									res = false;
									break;
								}
							}
						}
						else
						{
							errNode = node;
							errorMessage = "Функция содержит только одно условие!";
						}
					}
					break;
				case "AUTO_EXPR":
					// The field must be set and not the placeholder, and the function must be set.
					string[] nodeInfo = DocumentSettingsCommon.StripCondition(node.Text);
					if (String.IsNullOrEmpty(nodeInfo[0]) || nodeInfo[0] == m_newCondText)
					{
						errNode = node;
						errorMessage = "Операция содержит неопределенное условие!";
					}
					else if (String.IsNullOrEmpty(nodeInfo[1]))
					{
						errNode = node;
						errorMessage = "Условие содержит неопределенное значение функции";
					}
					else if (!String.IsNullOrEmpty(nodeInfo[2]))
					{
						res = true;
						if (arr[4] == "Числовое значение")
						{
							// A numeric value must be digits only, so "12" passes while "-1" and
							// "1.5" fail. An empty value is handled by the next branch.
							res = Regex.IsMatch(nodeInfo[2], @"^\d*$");
							if (!res)
							{
								errNode = node;
								errorMessage = "Строка содержит не только числа!";
							}
						}
					}
					else if (nodeInfo[1] != "= Пусто" && nodeInfo[1] != "= Не пусто")
					{
						// An empty value is allowed only with "= Пусто" or "= Не пусто".
						errNode = node;
						errorMessage = "В условии не указано значении сравенения!";
					}
					else res = true;
					break;
			}
			return res;
		}

		/// <summary>
		/// вывод сообщений ошибок при проверке автомата
		/// </summary>
		/// <param name="errorMessage"></param>
		/// <returns></returns>
		public bool CheckAutomat(out string errorMessage)
		{
			errorMessage = "";
			UltraTreeNode errNode;
			// Operations are checked in tree order. The first failing one has its error node
			// activated and selected so the user sees it.
			foreach (UltraTreeNode tmpNode in m_operTree.Nodes)
			{
				if (!CheckBranch(tmpNode, out errNode, out errorMessage))
				{
					m_operTree.ActiveNode = errNode;
					errNode.Selected = true;
					return false;
				}
			}
			return true;
		}

		public static void PrintAutomat()
		{
		}

		/// <summary>
		/// показать форму редактирования проверок для условия
		/// </summary>
		/// <param name="node"></param>
		/// <returns></returns>
		public bool ShowCondEditForm(UltraTreeNode node)
		{
			if (node == null)
			{
				ClientLogger.Error("Ошибка редактирования условия. node == null");
				return false;
			}
			string[] arr = node.Tag as string[];
			if (arr == null)
			{
				ClientLogger.Error("Ошибка редактирования условия. tag == null");
				return false;
			}

			string[] oldChecks = null;
			// Checked values are cached per OID, so the server is asked at most once per condition
			// while the form is open.
			if (m_conditionChecks.ContainsKey(arr[0])) //если уже был получен список выделенных
				oldChecks = m_conditionChecks[arr[0]];
			else
			{
				// A stored condition's checked values come from the server. A new one starts with
				// an empty list.
				ServerResult result = GetConditionChecked(arr[0]);
				if (CommonUtils.ShowErrMsg(result, "Ошибка получения списка выделенных элементов. "))
					return false;
				oldChecks = ((ServerQueryResult)result).D as string[];
				m_conditionChecks[arr[0]] = oldChecks;
			}
			// oldChecks holds the values checked so far for this condition.
			Dictionary dict = Dictionary.PrepareDictionary(arr[5], string.Join(",", oldChecks));
			// The dictionary is named in tag slot 5 and opens with the previous checks already
			// marked.
			if (!dict.GetDictionaryWithProgress())
				return false;

			if (!dict.Show()) return false;

			if (dict.SelectedLinks == null) return false;

			// A dialog that is cancelled or selects nothing changes neither the state nor the
			// text.
			if (arr[6] != "insert")
				arr[6] = "update";
			// The cached selection is what CheckForSave sends with this condition when saving.
			m_conditionChecks[arr[0]] = dict.SelectedLinks;
			string[] parts = DocumentSettingsCommon.StripCondition(node.Text);
			parts[2] = dict.DisplayString;
			node.Text = string.Join(" ", parts);
			// Slot 1 is kept equal to the new text, because CheckForSave reads the field name of
			// function children from slot 1.
			arr[1] = node.Text;
			return true;
		}

		#region ws

		private ServerResult GetConditionCheckedByWebService(string elemLink)
		{
			try
			{
				ServerGetResult resultInfo = ServiceWrapper.GetService(SmartClientSettings.ConnectionString);
				if (!resultInfo.S)
					return resultInfo;

				// The call passes the setting code, the automat id and the condition OID, and the
				// returned bytes are unpacked into a string array.
				ServerQueryResult result = resultInfo.Service.GetConditionCheckedCodes(SmartClientSettings.ConnectionString, m_settingCode, m_operData[0][0][0], elemLink);
				if (result.S)
				{
					result.D = Misc.UnPackData<string[]>(result.D as byte[]);
				}
				else
				{
					ClientLogger.Error(string.Format("Ошибка на сервисе при получении списка выбранных элементов. {0}", result.L));
				}

				return result;
			}
			catch (Exception e)
			{
				ClientLogger.Error("Ошибка получения выделенных значений условия через WEB-сервис", e);
				return ServiceWrapper.GetResultObject(null, e);
			}
		}

		/// <summary>
		/// Get выделенных значений условия выбора в поле "Условие" для условий автомата по условиям
		/// </summary>
		private ServerResult GetConditionChecked(string elemLink)
		{
			try
			{
				// An OID containing "new" belongs to an unsaved node, which has no server record
				// yet, so an empty array is returned as success.
				if (elemLink.Contains("new"))
					return ServiceWrapper.GetResultObject(new string[0], true);
				ServerResult result = GetConditionCheckedByWebService(elemLink);
				if (!result.S)
					ClientLogger.Error(string.Format("Ошибка на сервисе при получении отмеченных элементов.{0}", result.L));
				return result;
			}
			catch (Exception e)
			{
				ClientLogger.Error("Ошибка получения выделенных элементов.", e);
				return ServiceWrapper.GetResultObject(null, e);
			}
		}

		private ServerResult OperDeleteByWebService(string[] vals)
		{
			try
			{
				ServerGetResult result = ServiceWrapper.GetService(SmartClientSettings.ConnectionString);
				if (!result.S)
					return result;
				// vals holds the operation's OID and its number.
				ServerResult tmp = result.Service.OperDelete(SmartClientSettings.ConnectionString,
															 m_operData[0][0][0], m_settingCode, vals);
				if (!tmp.S)
				{
					ClientLogger.Error(string.Format("Ошибка на сервисе при удалении операции. {0}", tmp.L));
				}
				return tmp;
			}
			catch (Exception e)
			{
				ClientLogger.Error("Ошибка удаления данных на сервере для Operation", e);
				return ServiceWrapper.GetResultObject(null, e);
			}
		}

		private static ServerResult ItemDeleteByWebService(string val)
		{
			try
			{
				ServerGetResult result = ServiceWrapper.GetService(SmartClientSettings.ConnectionString);
				if (!result.S)
					return result;

				// Every non-operation node is deleted by its OID alone.
				ServerQueryResult tmp = result.Service.DeleteOperItem(SmartClientSettings.ConnectionString, val);

				if (!tmp.S)
				{
					ClientLogger.Error(string.Format("Ошибка на сервисе при удалении элемента дерева. {0}", tmp.L));
				}
				return tmp;
			}
			catch (Exception e)
			{
				ClientLogger.Error("Ошибка получения данных на сервере для условия или функции", e);
				return ServiceWrapper.GetResultObject(null, e);
			}
		}

		#endregion

		/// <summary>
		/// окончательное удаление всех помеченных узлов
		/// </summary>
		/// <returns></returns>
		private ServerResult FinallyDelete()
		{
			ClientLogger.Debug("Удаляем указанные элементы из дерева");
			// The starting result is success only when nothing is queued. Otherwise each service
			// call overwrites it.
			ServerResult result = ServiceWrapper.GetResultObject(null, m_removedItems == null || m_removedItems.Count == 0);
			// Outside ShowEditForm the list is null, which counts as nothing to delete.
			if (m_removedItems == null) return result;
			foreach (UltraTreeNode node in m_removedItems)
			{
				if (node == null)
				{
					ClientLogger.Error("Ошибка удаления элемента. node == null");
					continue;
				}

				string[] arr = node.Tag as string[];
				if (arr == null)
				{
					ClientLogger.Error("Ошибка удаления элемента. Tag == null");
					continue;
				}

				try
				{
					if (IsOperation(node)) //операция содержит в себе и номер операции => 2 параметра
					{
						// The number is read from the text as it was when the node was removed.
						// For "3 - 12 Name" it is "3".
						Regex regex = new Regex(@"^(\d+)\s*-\s*.*$");
						Match match = regex.Match(node.Text);
						result = OperDeleteByWebService(new[] {arr[0], match.Groups[1].Value.Trim()});
					}
					else
						result = ItemDeleteByWebService(arr[0]);
					// A failed service result ends the loop. An exception records a failure result
					// but the loop goes on, so a later call can replace that result.
					if (!result.S) break;
				}
				catch (Exception e)
				{
					ClientLogger.Error("Ошибка окончательного удаления элемента дерева.", e);
					result = ServiceWrapper.GetResultObject(null, e);
				}
			}

			return result;
		}

		/// <summary>
		///перенумерация операций  
		/// </summary>
		/// <returns></returns>
		private bool ReorderOperations()
		{
			try
			{
				// Operations are renumbered from 1 in tree order. Example: "3 - 12 Name" at
				// position 0 becomes "1- 12 Name". The rest of the text is trimmed and appended
				// right after the new number.
				Regex regex = new Regex(@"^(\d+)(.*)$");
				int i = 0;
				foreach (UltraTreeNode node in m_operTree.Nodes)
				{
					if (!regex.IsMatch(node.Text))
					{
						ClientLogger.Error("Не удалось перенумеровать операции. Ошибка формата названия");
						return false;
					}
					Match match = regex.Match(m_operTree.Nodes[i].Text);
					node.Text = (i + 1) + match.Groups[2].Value.Trim();
					i++;
				}
			}
			catch (Exception e)
			{
				ClientLogger.Error("Ошибка перенумерации операций", e);
				return false;
			}
			return true;
		}

		/// <summary>
		/// окончательная вставка операции
		/// </summary>
		/// <param name="opNum"></param>
		/// <param name="opCode"></param>
		/// <returns></returns>
		private ServerResult InsertOperationFinally(string opNum, string opCode)
		{
			try
			{
				ServerGetResult resultInfo = ServiceWrapper.GetService(SmartClientSettings.ConnectionString);
				if (!resultInfo.S)
					return resultInfo;

				// Header slots 2 and 3 identify where the operation is stored, and [number, close
				// code] describe it. On success, D holds the new operation key.
				ServerQueryResult result = resultInfo.Service.InsertOperation(SmartClientSettings.ConnectionString, m_operData[0][0][2], m_operData[0][0][3], new[] { opNum, opCode });
				if (!result.S)
				{
					ClientLogger.Error(string.Format("Ошибка на сервисе при вставике операции{0}", result.L));
				}
				return result;
			}
			catch (Exception e)
			{
				ClientLogger.Error("Ошибка получения данных для Operation", e);
				return ServiceWrapper.GetResultObject(null, e);
			}
		}

		/// <summary>
		/// окончательная вставка функции
		/// </summary>
		/// <param name="funcType"></param>
		/// <param name="parentLink"></param>
		/// <param name="childObjects"></param>
		/// <returns></returns>
		private static ServerResult InsertFunctionFinally(string funcType, string parentLink, string[] childObjects)
		{
			try
			{
				ServerGetResult resultInfo = ServiceWrapper.GetService(SmartClientSettings.ConnectionString);
				if (!resultInfo.S)
					return resultInfo;

				// childObjects lists the stored children that the new function takes over, in the
				// form built by CheckForSave.
				ServerQueryResult result = resultInfo.Service.FuncInsert(SmartClientSettings.ConnectionString,
																		 funcType, parentLink, childObjects);
				if (!result.S)
				{
					ClientLogger.Error(string.Format("Ошибка на сервисе при вставке функции. {0}", result.L));
				}
				return result;
			}
			catch (Exception e)
			{
				ClientLogger.Error("Ошибка получения данных для Operation", e);
				return ServiceWrapper.GetResultObject(null, e);
			}
		}

		/// <summary>
		/// окончательное обновление функции
		/// </summary>
		/// <param name="oid"></param>
		/// <param name="funcType"></param>
		/// <param name="parentLink"></param>
		/// <returns></returns>
		private static ServerResult UpdateFunctionFinally(string oid, string funcType, string parentLink)
		{
			try
			{
				ServerGetResult resultInfo = ServiceWrapper.GetService(SmartClientSettings.ConnectionString);
				if (!resultInfo.S)
					return resultInfo;

				// Only the function type and the parent link are updated. Children are saved
				// through their own nodes.
				ServerQueryResult result = resultInfo.Service.FuncUpdate(SmartClientSettings.ConnectionString, oid, funcType, parentLink);
				if (!result.S)
				{
					ClientLogger.Error(string.Format("Ошибка на сервисе при обновлении функции {0}", result.L));
				}

				return result;
			}
			catch (Exception e)
			{
				ClientLogger.Error("Ошибка получения данных для Operation", e);
				return ServiceWrapper.GetResultObject(null, e);
			}
		}

		/// <summary>
		/// окончательная вставка условия
		/// </summary>
		/// <param name="condParams"></param>
		/// <param name="checks"></param>
		/// <param name="parentLink"></param>
		/// <returns></returns>
		private static ServerResult InsertConditionFinally(string[] condParams, string[] checks, string parentLink)
		{
			try
			{
				ServerGetResult resultInfo = ServiceWrapper.GetService(SmartClientSettings.ConnectionString);
				if (!resultInfo.S)
					return resultInfo;

				// checks may be null when the condition's checked values were never opened in this
				// session.
				ServerQueryResult result = resultInfo.Service.InsertCondition(SmartClientSettings.ConnectionString, condParams, checks, parentLink);
				if (!result.S)
				{
					ClientLogger.Error(string.Format("Ошибка на сервисе при вставке условия {0}", result.L));
				}
				return result;
			}
			catch (Exception e)
			{
				ClientLogger.Error("Ошибка получения данных для Operation", e);
				return ServiceWrapper.GetResultObject(null, e);
			}
		}

		/// <summary>
		/// окончательное обновление условия
		/// </summary>
		/// <param name="oid"></param>
		/// <param name="condParams"></param>
		/// <param name="checks"></param>
		/// <param name="parentLink"></param>
		/// <returns></returns>
		private static bool UpdateConditionFinally(string oid, string[] condParams, string[] checks, string parentLink)
		{
			try
			{
				ServerGetResult resultInfo = ServiceWrapper.GetService(SmartClientSettings.ConnectionString);
				if (!resultInfo.S)
					return false;

				ServerQueryResult result = resultInfo.Service.UpdateCondition(SmartClientSettings.ConnectionString, oid, condParams, checks, parentLink);
				if (!result.S)
				{
					ClientLogger.Error(string.Format("Ошибка на сервисе при при обновлении условия. {0}", result.L));
				}
				// Unlike the other helpers, this one returns only the success flag.
				return result.S;
			}
			catch (Exception e)
			{
				ClientLogger.Error("Ошибка получения данных для Operation", e);
				return false;
			}
		}

		/// <summary>
		///  повторная рекурсивная проверка ветки перед сохранением тем же самым алгоритмом, которым была осуществлена проверка кода АВТОМАТА 
		/// (Проверка осталась той же самой - повторно приведена по причине переучивания всех с параметрв на операцию) !
		/// </summary>
		/// <param name="node"></param>
		/// <returns></returns>
		private bool CheckForSave(UltraTreeNode node)
		{
			// Nodes marked "insert" or "update" are sent to the server before their children. A
			// new parent therefore has its server OID in slot 0 before the children send it as
			// their parent link. On success the state is cleared, and the walk stops at the first
			// failure.
			bool result = true;
			string[] arr = node.Tag as string[];
			if (arr == null)
			{
				ClientLogger.Error("Ошибка проверки. Tag == null");
				return false;
			}
			if ("update".Equals(arr[6], StringComparison.InvariantCultureIgnoreCase) ||
				"insert".Equals(arr[6], StringComparison.InvariantCultureIgnoreCase))
			{
				switch (arr[2])
				{
					case "OPERATION":
						// After ReorderOperations, a text like "1- 12 Name" gives the number "1"
						// and the close code "12". Both the insert and update states send these
						// values through InsertOperationFinally.
						Regex regex = new Regex(@"^(\d+)\s*-\s*(\d+).*$");
						Match match = regex.Match(node.Text);
						string opNum = match.Groups[1].Value.Trim();
						string opCode = match.Groups[2].Value.Trim();
						ServerResult resOper = InsertOperationFinally(opNum, opCode);
						if (CommonUtils.ShowErrMsg(resOper, "Ошибка вставки операции. "))
							return false;
						// The returned key replaces the old OID, so the children below link to the
						// current record.
						string operKey = ((ServerQueryResult)resOper).D as string;
						if (Misc.IsStringEmpty(operKey))
							return false;
						result = true;
						arr[0] = operKey;
						break;
					case "AUTO_OPERATOR_AND":
					case "AUTO_OPERATOR_OR":
					case "AUTO_OPERATOR_NOT":
						string[] parentArr = node.Parent.Tag as string[];
						if (parentArr == null)
						{
							return false;
						}
						string parentCode = parentArr[0];
						// For example, "AUTO_OPERATOR_AND" splits on '_' into AUTO, OPERATOR, AND,
						// and this takes "AND".
						string funcType = arr[2].Split('_')[2];
						if ("update".Equals(arr[6], StringComparison.InvariantCultureIgnoreCase))
						{
							result = UpdateFunctionFinally(arr[0], funcType, parentCode).S;
							break;
						}
						// Only children already stored on the server are passed, each as its kind
						// and OID. For a condition the field key is added as well. New children
						// are inserted later by their own recursive call, with this function's new
						// OID as their parent.
						List<string> childsList = new List<string>();
						for (int i = 0; i < node.Nodes.Count; i++)
						{
							string[] childArr = node.Nodes[i].Tag as string[];
							if (childArr == null) continue;
							if (!"insert".Equals(childArr[6], StringComparison.InvariantCultureIgnoreCase))
							{
								childsList.Add(childArr[2]);
								childsList.Add(childArr[0]);
								if ("AUTO_EXPR".Equals(childArr[2], StringComparison.InvariantCultureIgnoreCase))
								{
									string[] nodeText = DocumentSettingsCommon.StripCondition(childArr[1]);
									// The field key is found from the field name in the child's
									// slot 1, through the combo index.
									string[] nodeValue = m_fieldValues[m_fieldComboBox.Items.IndexOf(nodeText[0]).ToString()];
									childsList.Add(nodeValue[1]);
								}
							}
						}
						ServerResult resFunc = InsertFunctionFinally(funcType, parentCode, childsList.ToArray());
						string funcKey = "";
						if (!CommonUtils.ShowErrMsg(resFunc, "Ошибка вставки функции"))
							funcKey = ((ServerQueryResult)resFunc).D as string;
						// Both an empty key and the "$FUNCTION_INSERT_ERROR$" marker count as
						// failure.
						result = !string.IsNullOrEmpty(funcKey)
								 && !funcKey.Equals("$FUNCTION_INSERT_ERROR$", StringComparison.InvariantCultureIgnoreCase);
						if (!result) break;
						arr[0] = funcKey;
						break;
					case "AUTO_EXPR":
						// condParams are: 0 the value type, 1 the function, 2 the value list or
						// dictionary, 3 the value or its list position, 4 the field key.
						string[] nodeInfo = DocumentSettingsCommon.StripCondition(node.Text);

						//т.к. значения не обновляются и мы храним первую запись, то их приходится заводить заново
						string[] condParams = new string[5];
						condParams[0] = arr[4];
						condParams[1] = nodeInfo[1];
						condParams[2] = arr[5];
						if ("Список значений".Equals(arr[4], StringComparison.InvariantCultureIgnoreCase)
							&& !String.IsNullOrEmpty(nodeInfo[2]))
						{
							string[] vals = arr[5].Split(',');
							int number = 0;
							// For a value list, the server gets the 1-based position of the chosen
							// value, not the value itself. With arr[5] = "a,b,c" and value "b",
							// this sends "2". An empty value is sent as is. The loop has no bound,
							// so a non-empty value missing from the list runs past the end of vals
							// and throws.
							while (nodeInfo[2] != vals[number]) //т.к. значения при смене параметра заменяется
								number++;
							condParams[3] = (number + 1).ToString();
						}
						else
							condParams[3] = nodeInfo[2];
						// The field is found by name in the combo, which maps it to the row
						// holding the server key in slot 1.
						string[] paramValue = m_fieldValues[m_fieldComboBox.Items.IndexOf(nodeInfo[0]).ToString()];
						if (paramValue == null) return false;
						condParams[4] = paramValue[1];
						// This is the selection cached by ShowCondEditForm. It is null if the
						// values were never opened for this condition.
						string[] checks = m_conditionChecks.ContainsKey(arr[0]) ? m_conditionChecks[arr[0]] : null;
						string[] parArr = node.Parent.Tag as string[];
						if (parArr == null) return false;
						string parCode = parArr[0];
						// A new condition gets its server key back. The "$CONDITION_INSERT_ERROR$"
						// marker or an empty key counts as failure.
						if ("insert".Equals(arr[6], StringComparison.InvariantCultureIgnoreCase))
						{
							ServerResult resCond = InsertConditionFinally(condParams, checks, parCode);
							string condKey = "";
							if (resCond.S)
								condKey = ((ServerQueryResult)resCond).D as string;
							result = !string.IsNullOrEmpty(condKey)
									 && !condKey.Equals("$CONDITION_INSERT_ERROR$", StringComparison.InvariantCultureIgnoreCase);
							if (!result) break;
							arr[0] = condKey;
						}
						else
							result = UpdateConditionFinally(arr[0], condParams, checks, parCode);
						break;
					default:
						result = false;
						break;
				}
			}
			// A node saved with success loses its pending state, so a second save does not send it
			// again.
			if (result)
				arr[6] = "";
			// Children are saved only after their parent succeeded, one after another, stopping at
			// the first failure.
			for (int i = 0; result && i < node.Nodes.Count; i++)
			{
				result = CheckForSave(node.Nodes[i]);
			}
			return result;
		}

		/// <summary>
		/// автоматизированное сохранение всего автомата с корректировкой всех данных 
		/// </summary>
		/// <returns></returns>
		private bool SmartSave()
		{
			// Each top-level operation is saved with its subtree, and its text is added as one
			// line of the setting value. A failure stops the loop, but operations already sent
			// stay saved on the server.
			StringBuilder stb = new StringBuilder("");
			foreach (UltraTreeNode node in m_operTree.Nodes)
			{
				if (!CheckForSave(node))
					return false;
				stb.Append(string.Format("{0}\n", node.Text));
			}
			// The joined text becomes the setting value that SaveToWebService sends and
			// CalcPropertyValue reads.
			PropertyDescription[(int)DocumentSettingsCommon.PREDEF_FIELDS.VALUE] = stb.ToString();
			return true;
		}

		/// <summary>
		/// 1. корректрировка данных в соответствии с действиями, проведенными в автомате
		/// 2. сохранение данных в текущей параметр
		///    
		/// </summary>
		/// <param name="errorMessage"></param>
		/// <returns></returns>
		private bool SaveAutomat(out string errorMessage)
		{
			// The order matters: check first, then delete the queued nodes, then renumber, then
			// save. CheckForSave reads the operation numbers from the renumbered texts.
			if (!CheckAutomat(out errorMessage)) return false;
			ServerResult result = FinallyDelete();
			if (!result.S)
			{
				errorMessage = string.Format("Ошибка удаления данных на сервере. {0}", result.U);
				return false;
			}
			if (!ReorderOperations())
			{
				errorMessage = "Ошибка перенумерования операций.";
				return false;
			}
			if (!SmartSave())
			{
				errorMessage = "Ошибка сохранения данных.";
				return false;
			}
			return true;
		}

		#endregion

		#region Работа с экспортом-импортом автомата

		/// <summary>
		/// показть список выделенных(отмеченных) кодов операций
		/// </summary>
		/// <returns></returns>
		public string[] GetCheckedOperations()
		{
			// Only checked top-level operations are collected, as their OIDs from slot 0.
			List<string> links = new List<string>();
			foreach (UltraTreeNode node in m_operTree.Nodes)
			{
				if (node.CheckedState != CheckState.Checked)
					continue;
				string[] arr = node.Tag as string[];
				if (arr != null)
					links.Add(arr[0]);
			}
			return links.ToArray();
		}

		/// <summary>
		/// Экспорт автомата.
		/// </summary>
		public ServerResult ExportAutomat(string[] checks, bool allExport)
		{
			// With nothing to export, a success result carrying the "$NO_EXPORT$" marker is
			// returned and the service is not called.
			ServerResult result = ServiceWrapper.GetResultObject(null, true, "", "$NO_EXPORT$");
			if (allExport || (checks != null && checks.Length > 0))
				result = DoExportAutomat(checks, allExport);
			return result;
		}

		/// <summary>
		/// Импорт автомата 
		/// </summary>
		public ServerResult ImportAutomat(string importData, bool replace)
		{
			try
			{
				ServerGetResult resultInfo = ServiceWrapper.GetService(SmartClientSettings.ConnectionString);
				if (!resultInfo.S)
					return resultInfo;

				// The import goes to the automat named in header slot 0 and to the setting's
				// SETTING_PROP field. replace is passed straight to the service.
				ServerQueryResult result = resultInfo.Service.ImportAutomat(SmartClientSettings.ConnectionString, m_operData[0][0][0], PropertyDescription[(int)DocumentSettingsCommon.PREDEF_FIELDS.SETTING_PROP], importData, replace);
				if (!result.S)
				{
					ClientLogger.Error(string.Format("Ошибка на сервисе при импорте автомата. {0}", result.L));
				}
				return result;
			}
			catch (Exception e)
			{
				ClientLogger.Error("Ошибка при импорте автомата", e);
				return ServiceWrapper.GetResultObject(null, e);
			}
		}

		/// <summary>
		///Пересоздать автомат по коду автомата.
		/// </summary>
		public ServerResult ReBuildAutomat()
		{
			try
			{
				ServerGetResult resultInfo = ServiceWrapper.GetService(SmartClientSettings.ConnectionString);
				if (!resultInfo.S)
					return resultInfo;

				// The automat is rebuilt on the server from its id and the setting's SETTING_PROP
				// field. The tree in memory is not touched.
				ServerQueryResult result = resultInfo.Service.GenerateAutomatSql(SmartClientSettings.ConnectionString, m_operData[0][0][0], PropertyDescription[(int)DocumentSettingsCommon.PREDEF_FIELDS.SETTING_PROP]);
				if (!result.S)
				{
					ClientLogger.Error(string.Format("Ошибка на сервисе при пересоздании автомата {0}", result.L));
				}
				return result;
			}
			catch (Exception e)
			{
				ClientLogger.Error("Ошибка получения данных для Operation", e);
				return ServiceWrapper.GetResultObject(null, e);
			}
		}

		/// <summary>
		///Экспорт автомата через веб-сервис.
		/// </summary>
		private ServerResult DoExportAutomat(string[] operLinks, bool allExport)
		{
			// A full export sends no list of operations, so any selection passed in is ignored.
			if (allExport)
				operLinks = null;
			try
			{
				ServerGetResult resultInfo = ServiceWrapper.GetService(SmartClientSettings.ConnectionString);
				if (!resultInfo.S)
					return resultInfo;

				ServerQueryResult result = resultInfo.Service.ExportAutomat(SmartClientSettings.ConnectionString, m_operData[0][0][0], PropertyDescription[(int)DocumentSettingsCommon.PREDEF_FIELDS.SETTING_PROP], operLinks, allExport);
				if (result.S)
				{
					// On success, the packed bytes are replaced by the unpacked export text.
					result.D = Misc.UnPackData<string>(result.D as byte[]);
				}
				else
				{
					ClientLogger.Error(string.Format("Ошибка на сервисе при экспорте автомата {0}", result.L));
				}
				return result;
			}
			catch (Exception e)
			{
				ClientLogger.Error("Ошибка получения данных для Operation.", e);
				return ServiceWrapper.GetResultObject(null, e);
			}
		}

		#endregion

		#region Общие ws методы

		/// <summary>
		/// поиск элемента дерева
		/// </summary>
		/// <param name="searchText"></param>
		/// <param name="goUp"></param>
		/// <returns></returns>
		public bool Search(string searchText, bool goUp)
		{
			UltraTreeNode startNode = null;
			// The search starts from the active node, or with no start node when nothing is
			// active.
			if (m_operTree.ActiveNode != null)
			{
				startNode = m_operTree.ActiveNode;
			}

			UltraTreeNode foundedNode = DocumentSettingsCommon.SearchInTree(m_operTree,
																			startNode, searchText, goUp, true, true);
			if (foundedNode != null)
			{
				m_operTree.Focus();
				m_operTree.ActiveNode = foundedNode;
				foundedNode.Selected = true;
				foundedNode.BringIntoView(true);
				return true;
			}
			return false;
		}

		/// <summary>
		/// сохранение значения автомата через веб-сервис
		/// </summary>
		public ServerResult SaveToWebService()
		{
			ServerResult result;
			try
			{
				// SaveAutomat writes its error text straight into m_saveErrMess through the out
				// parameter.
				if (SaveAutomat(out m_saveErrMess))
				{
					// The value is saved under the setting code, the SETTING_PROP field and the
					// current user id.
					string[] settParams = new[] {m_settingCode, PropertyDescription[(int)DocumentSettingsCommon.PREDEF_FIELDS.SETTING_PROP], m_users.CurrentUid};
					ServerGetResult resultInfo = ServiceWrapper.GetService(SmartClientSettings.ConnectionString);
					if (!resultInfo.S)
						return resultInfo;
					result = resultInfo.Service.SaveParamValue(SmartClientSettings.ConnectionString, settParams, PropertyDescription[(int)DocumentSettingsCommon.PREDEF_FIELDS.VALUE]);
					if (!result.S)
					{
						ClientLogger.Error(string.Format("Ошибка на сервисе при сохранении OPER. {0}", result.L));
					}
				}
				else
				{
					result = ServiceWrapper.GetResultObject(null, false);
				}
			}
			catch (Exception e)
			{
				ClientLogger.Error("Ошибка сохранения значения автомата через WEB-сервис", e);
				result = ServiceWrapper.GetResultObject(null, e);
			}
			// A failure without a user message still leaves a readable message in
			// SaveErrorMessage.
			if (!result.S && Misc.IsStringEmpty(result.U))
				m_saveErrMess = "Ошибка сохранения значения автомата";

			return result;
		}

		public override ServerResult GetFromWebService(KSSmartService service)
		{
			try
			{
				// Operations are requested by setting code and SETTING_PROP. The returned bytes
				// unpack to the three-level array that RenderData reads.
				ServerQueryResult result = service.GetOperData(SmartClientSettings.ConnectionString, m_settingCode, PropertyDescription[(int)DocumentSettingsCommon.PREDEF_FIELDS.SETTING_PROP]);
				if (result.S)
				{
					m_operData = Misc.UnPackData<string[][][]>(result.D as byte[]);
					result.D = m_operData;
				}
				else
					ClientLogger.Error(string.Format("Ошибка на сервисе при получении операций. {0}", result.L));
				return result;
			}
			catch (Exception e)
			{
				ClientLogger.Error("Ошибка получения данных для OPER через WEB-сервис", e);
				// After an exception, m_operData is cleared, so RenderData refuses to build a tree
				// from old data.
				m_operData = null;
				return ServiceWrapper.GetResultObject(null, e);
			}
		}

		/// <summary>
		/// Сброс значения параметра пользователя к значению по умолчанию (сам автомат общий)
		/// </summary>
		public override ServerResult ResetUserProperty()
		{
			ClientLogger.Debug("Сбрасываем значение автомата через WEB-сервис");
			// The parameters match those of SaveToWebService. false resets only the current user's
			// value.
			return ResetOnWebService(new[] {m_settingCode, PropertyDescription[(int)DocumentSettingsCommon.PREDEF_FIELDS.SETTING_PROP], m_users.CurrentUid}, false);
		}

		/// <summary>
		/// Сброс значения параметра для всех пользователей
		/// </summary>
		public override ServerResult ResetAll()
		{
			ClientLogger.Debug("Сбрасываем значение автомата для всех пользователей через WEB-сервис");
			// The same parameters with true reset the value for all users.
			return ResetOnWebService(new[] {m_settingCode, PropertyDescription[(int)DocumentSettingsCommon.PREDEF_FIELDS.SETTING_PROP], m_users.CurrentUid}, true);
		}

		#endregion
	}
}
