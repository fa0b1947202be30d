/*
 * Lists the daily backups in the backups folder and copies the one the user picks over the common
 * data folder. On load, FillBackups gathers zip archives and folders through AddBackup, which
 * keeps only names whose part after the prefix parses as a yyyy_MM_dd date. The list shows the
 * newest first. The restore step unzips or copies depending on whether the stored path is a file,
 * then advises a restart and closes the form.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.KSPrimary;
using VALSANO.Web.SmartBudget.Service;

namespace VALSANO.Web.SmartBudget.Forms
{
    /// <summary>
    /// Восстановление локальных данных (кэша) из ежедневной резервной копии навигатора: архива
    /// loc_ГГГГ_ММ_ДД_.zip или папки loc_ГГГГ_ММ_ДД_ в папке резервных копий
    /// </summary>
    public partial class FormRestoreCache : Form
    {
        /// <summary>
        /// Every backup name starts with this prefix; AddBackup removes exactly its length before
        /// parsing the date.
        /// </summary>
        private const string BACKUP_PREFIX = "loc_";
        private const string BACKUP_DATE_FORMAT = "yyyy_MM_dd";

        public FormRestoreCache()
        {
            InitializeComponent();
        }

        private void FormRestoreCache_Load(object sender, EventArgs e)
        {
            FillBackups();
        }

        /// <summary>
        /// Заполняет список резервных копий, новые сверху
        /// </summary>
        private void FillBackups()
        {
            // Items are gathered first and shown only after sorting, so an exception midway still
            // shows whatever was found before it.
            List<ListViewItem> items = new List<ListViewItem>();
            try
            {
                if (Directory.Exists(Mapper.BackupsPath))
                {
                    foreach (string file in Directory.GetFiles(Mapper.BackupsPath, BACKUP_PREFIX + "*.zip"))
                        AddBackup(items, file, new FileInfo(file).Length);
                    foreach (string dir in Directory.GetDirectories(Mapper.BackupsPath, BACKUP_PREFIX + "*"))
                        AddBackup(items, dir, Misc.GetDirectorySize(dir));
                }
            }
            catch (Exception ex)
            {
                ClientLogger.Error("Ошибка получения списка резервных копий", ex);
            }
            // Comparing y to x sorts the Name keys in descending ordinal order, which puts the
            // latest date first because each key begins with the zero-padded date; an archive and
            // a folder from the same day then order by path.
            items.Sort(delegate(ListViewItem x, ListViewItem y) { return string.CompareOrdinal(y.Name, x.Name); });
            backupsList.Items.Clear();
            backupsList.Items.AddRange(items.ToArray());
            emptyLabel.Visible = items.Count == 0;
            // Refilling drops the selection, so the button stays disabled until
            // SelectedIndexChanged sees a selected row.
            restoreButton.Enabled = false;
        }

        private static void AddBackup(List<ListViewItem> items, string path, long size)
        {
            DateTime date;
            // For a name of the form loc_yyyy_MM_dd_ (with .zip already dropped for archives),
            // removing the prefix and the trailing underscores leaves just the date part.
            string name = Path.GetFileNameWithoutExtension(path).Substring(BACKUP_PREFIX.Length).TrimEnd('_');
            if (!DateTime.TryParseExact(name, BACKUP_DATE_FORMAT, CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
                return;
            // Size is rounded up to whole kilobytes: 1 byte gives (1 + 1023) / 1024 = 1 KB, 2048
            // bytes give 2 KB, and an empty file gives 0 KB.
            ListViewItem item = new ListViewItem(new[]
                                                     {
                                                         date.ToString("dd.MM.yyyy"),
                                                         string.Format("{0:N0} КБ", (size + 1023) / 1024),
                                                         File.Exists(path) ? "Архив" : "Папка"
                                                     });
            // The full path is kept in Tag for the restore step, which uses the same File.Exists
            // test to tell an archive from a folder.
            item.Tag = path;
            // The name is the sort key: the date, then the path.
            item.Name = date.ToString(BACKUP_DATE_FORMAT) + path;
            items.Add(item);
        }

        private void backupsList_SelectedIndexChanged(object sender, EventArgs e)
        {
            restoreButton.Enabled = backupsList.SelectedItems.Count > 0;
        }

        private void restoreButton_Click(object sender, EventArgs e)
        {
            if (backupsList.SelectedItems.Count == 0)
                return;
            ListViewItem item = backupsList.SelectedItems[0];
            string path = (string)item.Tag;

            // item.Text is the first column, the date in dd.MM.yyyy form.
            if (MessageBox.Show(string.Format("Локальные данные будут заменены данными резервной копии от {0}.\r\nПродолжить?", item.Text),
                                "Внимание", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != DialogResult.Yes)
                return;

            ClientLogger.Debug(string.Format("Восстановление локальных данных из {0}", path));
            bool restored = false;
            Cursor cursor = Cursor.Current;
            try
            {
                Cursor.Current = Cursors.WaitCursor;
                if (File.Exists(path))
                    restored = KSZipHandler.UnZipToDirectory(path, Mapper.CommonDataPath, "");
                else
                {
                    FormSelectTemporary.CopyDirectory(path, Mapper.CommonDataPath, true);
                    restored = true;
                }
            }
            catch (Exception ex)
            {
                ClientLogger.Error(string.Format("Ошибка восстановления локальных данных из {0}", path), ex);
                MessageBox.Show(string.Format("Ошибка восстановления локальных данных.\r\n{0}", ex.Message), "Ошибка",
                                MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                Cursor.Current = cursor;
            }

            // restored stays false both when the copy throws and when the unzip call returns
            // false; in either case the form stays open.
            if (!restored)
                return;
            MessageBox.Show("Локальные данные восстановлены.\r\nДля корректной работы программы с новыми данными,\r\nнастоятельно рекомендуется перезапустить SmartБюджет",
                            "Внимание", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            Close();
        }
    }
}
