/*
 * Dialog that shows the budget classification codes of one document line as text boxes grouped
 * into tabs, and writes the edited codes back to that line or to a newly added line. Tabs come
 * from the TABS table and are filtered by the bit mask given to the constructor. Within a tab,
 * only fields that exist as document columns are shown, each labelled with a name fetched from the
 * service. Every shown box is remembered in m_fields by field code, and WriteCodes copies all of
 * them into a chosen row. Form bounds are restored on construction and saved on close.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using KSCommon.Services;
using VALSANO.Web.SmartBudget.Classes;
using VALSANO.Web.SmartBudget.Interfaces;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.KSCommon;
using VALSANO.Web.SmartBudget.KSPrimary;

namespace VALSANO.Web.SmartBudget.Forms
{
    /// <summary>
    /// Бюджетная классификация строки документа по закладкам: коды классификации расходов (бит 1
    /// маски закладок), КОСГУ (бит 2), дополнительные коды (бит 4). Поля классификации - с сервиса
    /// (GetBKFields: code, name, field, len).
    /// </summary>
    public class FormBC : BoundsStorableForm
    {
        #region Константы

        /// <summary>
        /// Закладки: бит маски, заголовок, поля строки
        /// </summary>
        private static readonly object[][] TABS =
            {
                new object[] { 1, "Классификация расходов", new[] { "dep", "div", "tgt", "exp" } },
                new object[] { 2, "КОСГУ", new[] { "item" } },
                new object[] { 4, "Дополнительные коды", new[] { "add_bk", "lcl" } }
            };

        #endregion

        private readonly IDocument m_document;
        private readonly IDataCoordinates m_coord;
        private readonly int m_tabsMask;
        private readonly bool m_canAddLines;
        /// <summary>
        /// Keys are case-insensitive, as in the names dictionary. The dictionary holds only the
        /// fields actually shown, so WriteCodes never touches other columns.
        /// </summary>
        private readonly Dictionary<string, TextBox> m_fields = new Dictionary<string, TextBox>(StringComparer.InvariantCultureIgnoreCase);

        private TabControl tabControl;
        private Button okButton;
        private Button addLineButton;
        private Button cancelButton;

        /// <summary>
        /// Классификация строки coords документа document; tabsMask - видимые закладки,
        /// canAddLines - можно добавить строку с этой классификацией
        /// </summary>
        public FormBC(IDocument document, IDataCoordinates coords, int tabsMask, bool canAddLines)
        {
            m_document = document;
            m_coord = coords;
            m_tabsMask = tabsMask;
            m_canAddLines = canAddLines;
            InitializeComponent();
            LoadBounds();
        }

        private void FormBC_Load(object sender, EventArgs e)
        {
            // The form needs a valid line: an empty coordinate, or a row number not below the row
            // count, closes the dialog at once. For example, with 3 rows, row number 3 is
            // rejected.
            if (m_coord == null || m_coord.IsEmpty() || m_document.GetRowCount(m_coord.Alias) <= m_coord.GetRowNum())
            {
                MessageBox.Show("Выберите строку документа.", "Внимание", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                Close();
                return;
            }
            Dictionary<string, string> names = GetFieldNames();
            foreach (object[] tab in TABS)
            {
                // With mask 5, only the first and third tabs are built, because 5 & 2 = 0 skips
                // the second tab.
                if ((m_tabsMask & (int)tab[0]) == 0)
                    continue;
                TabPage page = new TabPage((string)tab[1]);
                int top = 12;
                foreach (string field in (string[])tab[2])
                {
                    MultiRowCoord coord = new MultiRowCoord(m_coord.Alias, field, m_coord.GetRowNum());
                    // Fields the document line lacks are left out; a tab is still added even when
                    // none of its fields exist.
                    if (!m_document.HasColumn(coord))
                        continue;
                    string name;
                    // Without a name from the service, the field code itself is used as the label.
                    Label label = new Label { AutoSize = true, Location = new Point(10, top + 3), Text = names.TryGetValue(field, out name) ? name : field };
                    TextBox box = new TextBox { Bounds = new Rectangle(170, top, 180, 20), Name = field, Text = m_document.GetText(coord) };
                    page.Controls.Add(label);
                    page.Controls.Add(box);
                    m_fields[field] = box;
                    // Field rows are spaced 28 pixels apart, starting at 12.
                    top += 28;
                }
                tabControl.TabPages.Add(page);
            }
            // The add-line button is shown only when the caller allows new lines.
            addLineButton.Visible = m_canAddLines;
        }

        /// <summary>
        /// Наименования полей классификации (GetBKFields); без соединения - пусто
        /// </summary>
        private static Dictionary<string, string> GetFieldNames()
        {
            // Always returns a dictionary; any failure is logged and leaves it empty, so labels
            // fall back to field codes.
            Dictionary<string, string> result = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);
            try
            {
                ServerGetResult gsr = ServiceWrapper.GetService(SmartClientSettings.ConnectionString);
                if (!gsr.S)
                    return result;
                ServerQueryResult res = gsr.Service.GetBKFields(SmartClientSettings.ConnectionString);
                if (!res.S)
                {
                    ClientLogger.Error(string.Format("Ошибка получения полей бюджетной классификации. {0}", res.L));
                    return result;
                }
                // Keys are trimmed field codes; a field that appears twice keeps the last name.
                foreach (DataRow row in Misc.UnPackData<DataTable>(res.D as byte[]).Rows)
                    result[row["field"].ToString().Trim()] = row["name"].ToString();
            }
            catch (Exception ex)
            {
                ClientLogger.Error("Ошибка получения полей бюджетной классификации.", ex);
            }
            return result;
        }

        /// <summary>
        /// Записывает коды в строку row документа
        /// </summary>
        private void WriteCodes(int row)
        {
            // Every shown field is written, changed or not, with surrounding spaces removed.
            foreach (KeyValuePair<string, TextBox> field in m_fields)
                m_document.SetValue(new MultiRowCoord(m_coord.Alias, field.Key, row), field.Value.Text.Trim());
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            WriteCodes(m_coord.GetRowNum());
            DialogResult = DialogResult.OK;
            Close();
        }

        private void addLineButton_Click(object sender, EventArgs e)
        {
            // If the document does not add the row, the dialog stays open and nothing is written.
            if (!m_document.AddRow(new MultiRowCoord(m_coord.Alias, "", m_coord.GetRowNum())))
                return;
            // After the add, the codes are written into the last row of the table.
            WriteCodes(m_document.GetRowCount(m_coord.Alias) - 1);
            DialogResult = DialogResult.OK;
            Close();
        }

        private void FormBC_FormClosing(object sender, FormClosingEventArgs e)
        {
            SaveBounds();
        }

        private void InitializeComponent()
        {
            tabControl = new TabControl();
            okButton = new Button();
            addLineButton = new Button();
            cancelButton = new Button();
            SuspendLayout();
            // 
            // tabControl
            // 
            tabControl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            tabControl.Bounds = new Rectangle(8, 8, 384, 170);
            tabControl.Name = "tabControl";
            // 
            // okButton
            // 
            okButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            okButton.Bounds = new Rectangle(110, 186, 90, 24);
            okButton.Name = "okButton";
            okButton.Text = "OK";
            okButton.Click += okButton_Click;
            // 
            // addLineButton
            // 
            addLineButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            addLineButton.Bounds = new Rectangle(206, 186, 90, 24);
            addLineButton.Name = "addLineButton";
            addLineButton.Text = "Новая строка";
            addLineButton.Click += addLineButton_Click;
            // 
            // cancelButton
            // 
            cancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            cancelButton.Bounds = new Rectangle(302, 186, 90, 24);
            cancelButton.DialogResult = DialogResult.Cancel;
            cancelButton.Name = "cancelButton";
            cancelButton.Text = "Отмена";
            // 
            // FormBC
            // 
            AcceptButton = okButton;
            CancelButton = cancelButton;
            ClientSize = new Size(400, 218);
            Controls.AddRange(new Control[] { tabControl, okButton, addLineButton, cancelButton });
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FormBC";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Бюджетная классификация";
            Load += FormBC_Load;
            FormClosing += FormBC_FormClosing;
            ResumeLayout(false);
        }
    }
}
