/*
 * Turns a flat table of primary-file paths into a two-level grid of users and their files, lets
 * the operator tick entries, and sends the ticked file paths for removal. The constructor only
 * stores the raw DataSet; on Load, PrepareData replaces m_data with a "users" and a "files" table
 * joined on the "user" column, and BuildTree binds that pair and shows just the tick, text and
 * "nodb" columns. CellChange keeps ticks consistent between a user row and its file rows, guarded
 * by m_isChecking. The delete button collects ticked file paths and passes them to
 * Utils.StartToWork, whose completion handler reports failure and closes the form.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using Infragistics.Win.UltraWinGrid;
using ColumnStyle = Infragistics.Win.UltraWinGrid.ColumnStyle;
using VALSANO.Web.SmartBudget.Classes;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.KSPrimary;

namespace VALSANO.Web.SmartBudget.Forms
{
    /// <summary>
    /// Форма просмотра дерева файлов
    /// </summary>
    public partial class FormPrimaryTree : Form
    {
        /// <summary>
        /// Создание формы с указанными данными
        /// </summary>
        /// <param name="data">Данные для грида</param>
        public FormPrimaryTree(DataSet data)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data", @"Не инициализирован data.");
            }
            InitializeComponent();
            // Holds the raw data until Load, when PrepareData swaps in the rebuilt set; the first
            // table must carry "path" and "nodb" columns, since PrepareData reads both.
            m_data = data;
        }

        #region Переменные

        /// <summary>
        /// Неизвестный пользователь
        /// </summary>
        private const string UNKNOWN_USER = "REALLY_UNKNOWN_USER";

        /// <summary>
        /// Имя колонки hasCheck для DataTable
        /// </summary>
        private const string CHECKED_COLUMN = "checked";

        /// <summary>
        /// Имя колонки хранения ключа для DataTable
        /// </summary>
        private const string KEY_COLUMN = "user";

        /// <summary>
        /// Имя колонки хранения текста для DataTable
        /// </summary>
        private const string TEXT_COLUMN = "text";

        /// <summary>
        /// Имя колонки пути для DataTable
        /// </summary>
        private const string PATH_COLUMN = "path";

        /// <summary>
        /// Имя колонки отсутствия в базе для DataTable
        /// </summary>
        private const string NODB_COLUMN = "nodb";

        /// <summary>
        /// Было ли нажата галочка в дереве в данный момент
        /// </summary>
        private bool m_isChecking;

        /// <summary>
        /// Данные для дерева
        /// </summary>
        private DataSet m_data;

        #endregion

        #region Обработчики

        private void FormPrimaryTree_Load(object sender, EventArgs e)
        {
            // PrepareData must run first: BuildTree looks up the checked, text and nodb columns
            // and the second band, which exist only in the rebuilt set.
            PrepareData();
            BuildTree();
        }

        private void cacheGrid_CellChange(object sender, CellEventArgs e)
        {
            // The flag is raised while this handler writes other rows' cells, so any CellChange
            // raised by those writes returns here instead of cascading.
            if (m_isChecking)
            {
                return;
            }
            bool val;
            // Only cells whose text parses as a boolean, such as the checkbox columns, are
            // handled; any other cell is ignored.
            if (!Boolean.TryParse(e.Cell.Text, out val))
            {
                return;
            }
            m_isChecking = true;
            // Ticking or unticking a user row copies the same value to each of its file rows.
            if (e.Cell.Row.HasChild())
            {
                foreach (UltraGridRow row in e.Cell.Row.ChildBands[0].Rows)
                {
                    row.Cells[CHECKED_COLUMN].Value = val;
                }
            }
            // Unticking a file clears its user's tick, but ticking every file never sets it; e.g.
            // user ticked with files A and B, untick A: user becomes false, B stays true.
            if (e.Cell.Row.ParentRow != null && !val)
            {
                e.Cell.Row.ParentRow.Cells[CHECKED_COLUMN].Value = false;
            }
            m_isChecking = false;
        }

        /// <summary>
        /// Удаление выбранных файлов (всех конкретных пользователей, если родительская строчка выбрана)
        /// </summary>
        private void deleteButton_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show("Сохраните копию первичных файлов перед удалением! \r\n Продолжить?",
                @"Внимание",
                MessageBoxButtons.YesNo,
                MessageBoxIcon.Warning) == DialogResult.No)
            {
                return;
            }
            // Commits the pending cell edit so the tick just clicked is counted in the loop below.
            cacheGrid.UpdateData();
            List<string> foldersList = new List<string>();
            // Only file rows are collected; a ticked user row counts only through the ticks it
            // copied to its files. The collected value is the original, untrimmed path.
            foreach (UltraGridRow row in cacheGrid.Rows)
            {
                if (row.HasChild())
                {
                    foreach (UltraGridRow child in row.ChildBands[0].Rows)
                    {
                        bool val;
                        if (Boolean.TryParse(child.Cells[CHECKED_COLUMN].Text, out val))
                        {
                            if (val)
                            {
                                foldersList.Add(child.Cells[PATH_COLUMN].Text);
                            }
                        }
                    }
                }
            }
            if (foldersList.Count == 0)
            {
                MessageBox.Show(@"Выберите хоть один файл.",
                    @"Ошибка",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
                return;
            }
            // The path array becomes the work handler's e.Argument; the completion handler runs
            // afterwards with that handler's result.
            Utils.StartToWork(DeletePrimaryWorkHandler, DeletePrimaryCompleteHandler, foldersList.ToArray());
        }

        /// <summary>
        /// Делает удаление в отдельном потоке.
        /// </summary>
        private static void DeletePrimaryWorkHandler(object sender, DoWorkEventArgs e)
        {
            try
            {
                // An exception is logged and turned into false, so the completion handler always
                // finds a result it can read as bool.
                e.Result = Administrative.RemovePrimaries((e.Argument as string[]));
            }
            catch (Exception ex)
            {
                ClientLogger.Error(@"Ошибка удаления временных файлов с сервиса. ", ex);
                e.Result = false;
            }
        }

        /// <summary>
        /// Обрабатывает результат удаления и закрывает форму
        /// </summary>
        private void DeletePrimaryCompleteHandler(object sender, RunWorkerCompletedEventArgs e)
        {
            bool result = (bool)e.Result;
            if (!result)
            {
                MessageBox.Show(
                    @"Ошибка удаления первичных документов",
                    @"Ошибка",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
            }
            // The form closes after both success and failure.
            Close();
        }

        #endregion

        #region Методы

        /// <summary>
        /// Заполняет грид
        /// </summary>
        private void BuildTree()
        {
            // With the relation built in PrepareData, band 0 shows the users table and band 1 the
            // related files table.
            cacheGrid.DataSource = m_data;
            // Both tables share one column set, so hiding each band-0 column and its namesake in
            // band 1 hides everything before the chosen columns are shown again below.
            foreach (UltraGridColumn column in cacheGrid.DisplayLayout.Bands[0].Columns)
            {
                column.Hidden = true;
                if ((cacheGrid.DisplayLayout.Bands.Count > 1) &&
                    (cacheGrid.DisplayLayout.Bands[1].Columns.IndexOf(column.Key)) >= 0)
                {
                    cacheGrid.DisplayLayout.Bands[1].Columns[column.Key].Hidden = true;
                }
            }
            cacheGrid.DisplayLayout.Override.CellClickAction = CellClickAction.CellSelect;
            cacheGrid.DisplayLayout.Override.ColumnAutoSizeMode = ColumnAutoSizeMode.AllRowsInBand;
            // Each band gets the same narrow tick column, text column and "nodb" checkbox column.
            for (int i = 0; i < cacheGrid.DisplayLayout.Bands.Count; i++)
            {
                cacheGrid.DisplayLayout.Bands[i].Columns[CHECKED_COLUMN].Hidden = false;
                cacheGrid.DisplayLayout.Bands[i].Columns[CHECKED_COLUMN].Style = ColumnStyle.CheckBox;
                cacheGrid.DisplayLayout.Bands[i].Columns[CHECKED_COLUMN].Header.Caption = @"M";
                cacheGrid.DisplayLayout.Bands[i].Columns[CHECKED_COLUMN].Header.Appearance.TextHAlign = Infragistics.Win.HAlign.Center;
                cacheGrid.DisplayLayout.Bands[i].Columns[CHECKED_COLUMN].Width = 15;
                cacheGrid.DisplayLayout.Bands[i].Columns[CHECKED_COLUMN].CellClickAction = CellClickAction.Edit;
                cacheGrid.DisplayLayout.Bands[i].Columns[TEXT_COLUMN].Hidden = false;
                cacheGrid.DisplayLayout.Bands[i].Columns[TEXT_COLUMN].Header.Appearance.TextHAlign = Infragistics.Win.HAlign.Center;
                cacheGrid.DisplayLayout.Bands[i].Columns[NODB_COLUMN].Hidden = false;
                cacheGrid.DisplayLayout.Bands[i].Columns[NODB_COLUMN].Header.Caption = @"Нет в базе";
                cacheGrid.DisplayLayout.Bands[i].Columns[NODB_COLUMN].Header.Appearance.TextHAlign = Infragistics.Win.HAlign.Center;
                cacheGrid.DisplayLayout.Bands[i].Columns[NODB_COLUMN].Style = ColumnStyle.CheckBox;
                cacheGrid.DisplayLayout.Bands[i].Columns[NODB_COLUMN].Width = 15;
            }
            cacheGrid.DisplayLayout.Bands[0].Columns[TEXT_COLUMN].Header.Caption = @"Пользователь";
            if (cacheGrid.DisplayLayout.Bands.Count > 1)
            {
                cacheGrid.DisplayLayout.Bands[1].Columns[TEXT_COLUMN].Header.Caption = @"Файл";
            }
        }

        private void PrepareData()
        {
            // The copy keeps the source table's columns; clearing its rows and copying it again
            // yields empty "users" and "files" tables that both carry the source columns, such as
            // "path" and "nodb".
            DataSet data = m_data.Copy();

            data.Tables[0].Clear();
            data.Tables[0].TableName = "users";
            DataTable filesTable = data.Tables[0].Copy();
            filesTable.TableName = "files";
            data.Tables.Add(filesTable);
            for (int i = 0; i < 2; i++)
            {
                // Columns are added without a type, so they hold strings; the tick is stored as
                // "false" text. SetOrdinal puts them first, in this order.
                data.Tables[i].Columns.Add(CHECKED_COLUMN);
                data.Tables[i].Columns.Add(KEY_COLUMN);
                data.Tables[i].Columns.Add(TEXT_COLUMN);
                data.Tables[i].Columns[CHECKED_COLUMN].SetOrdinal(0);
                data.Tables[i].Columns[KEY_COLUMN].SetOrdinal(1);
                data.Tables[i].Columns[TEXT_COLUMN].SetOrdinal(2);
            }
            // A relation built this way adds a unique constraint on the users key, which is why
            // each user row is added only once below.
            DataRelation relation = new DataRelation(@"relation", data.Tables[0].Columns[KEY_COLUMN], data.Tables[1].Columns[KEY_COLUMN]);
            data.Relations.Add(relation);
            data.AcceptChanges();

            // Rows are read from the original, untouched data, sorted by path ascending, so files
            // appear ordered within each user.
            DataRow[] selected = m_data.Tables[0].Select("", PATH_COLUMN + " ASC");
            char[] trimChars = { '\\' };
            foreach (DataRow row in selected)
            {
                string trimPath = row[PATH_COLUMN].ToString().Trim(trimChars); //Удаляем первый и последний символ слеш
                string[] folders = trimPath.Split(new[] { '\\' });
                string user;
                string userCaption;
                string file;
                // Any path that does not split into exactly three parts, e.g. "a\b", is grouped
                // under a single unknown-user row.
                if (folders.Length == 3)
                {
                    user = folders[0];
                    userCaption = folders[0];
                    file = trimPath;
                }
                else
                {
                    user = UNKNOWN_USER;
                    userCaption = @"Неизвестный пользователь";
                    file = trimPath;
                }
                // Single quotes are doubled so the user name stays a valid literal in the Select
                // filter expression.
                DataRow[] users = data.Tables[0].Select(KEY_COLUMN + @" = '" + user.Replace("'", "''") + @"'");
                if (users.Length == 0)
                {
                    // A user row is created only for that user's first path in sort order; it
                    // keeps that path and always has nodb false.
                    DataRow newUser = data.Tables[0].NewRow();
                    newUser[CHECKED_COLUMN] = @"false";
                    newUser[KEY_COLUMN] = user;
                    newUser[TEXT_COLUMN] = userCaption;
                    newUser[NODB_COLUMN] = false;
                    newUser[PATH_COLUMN] = row[PATH_COLUMN];
                    data.Tables[0].Rows.Add(newUser);
                }

                DataRow newFile = data.Tables[1].NewRow();
                newFile[CHECKED_COLUMN] = @"false";
                newFile[KEY_COLUMN] = user;
                newFile[TEXT_COLUMN] = file;
                newFile[PATH_COLUMN] = row[PATH_COLUMN];
                // The file is flagged as missing from the base unless Misc.IsStringEmpty reports
                // the source value empty.
                newFile[NODB_COLUMN] = !Misc.IsStringEmpty(row[NODB_COLUMN]);
                data.Tables[1].Rows.Add(newFile);
            }
            data.AcceptChanges();
            // From here on m_data holds the rebuilt two-table set; the raw table is no longer
            // kept.
            m_data = data;
        }

        #endregion
    }
}
