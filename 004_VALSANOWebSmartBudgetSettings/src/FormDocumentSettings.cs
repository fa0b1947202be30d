/*
 * Loads data in three stages on one shared BackgroundWorker: the user list when the form loads,
 * then the document's settings into propTree, then one setting's parameters into subPropTree when
 * a propTree node is clicked. Each stage attaches its own DoWork and RunWorkerCompleted handlers
 * just before starting and detaches them in its completion handler, so a stage can start only
 * after the previous one has finished. Completion handlers run on the UI thread, show errors, and
 * set the flags that the click, toolbar and combo handlers check before acting. Selecting a node
 * in subPropTree records the node and its property, which the edit and reset actions then use,
 * while the resize and collapse handlers share the width between the two trees.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Infragistics.Win.UltraWinTree;
using VALSANO.Web.SmartBudget.Classes;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.KSCommon;
using VALSANO.Web.SmartBudget.Service;
using Infragistics.Win.UltraWinToolbars;
using Infragistics.Win.UltraWinStatusBar;
using System.ComponentModel;
using System.Drawing.Text;
using VALSANO.Web.SmartBudget.Interfaces;

namespace VALSANO.Web.SmartBudget.Settings
{
    /// <summary> Форма управления настройками отображения/печати документов </summary>
    public partial class FormDocumentSettings : BoundsStorableForm
    {
        /// <summary>
        /// Width that propTree shrinks to when collapsed; the expand step also adds it back when
        /// splitting the width again.
        /// </summary>
        private const int m_minWidth = 30;

        // Текущий узел дерева
        private Infragistics.Win.UltraWinTree.UltraTreeNode m_prevClickNode = null;

        // Текущее выбранное свойство
        private IDocumentProperty m_selectedProperty = null;

        // Выбранный узел свойств настроек
        private UltraTreeNode m_selectedNode = null;

        // Признак загрузки пользователей
        private bool m_usersLoaded = false;

        // Признак загрузки настроек
        private bool m_settingsLoaded = false;

        // Признак сжатия дерева настроек
        private bool m_hideFlag = false;

        // признак смены пользователя
        private bool m_userChanged = false;

        // список пользователей
        private DocumentSettingsUsers m_users;

        // класс настроек документа
        private readonly DocumentSettings m_settings;

        // текущие настройки
        private DocSetting m_currentSetting;

        // менеджер прогресса статус-бара
        private readonly StatusBarManager m_statusmanager;

        /// <summary>
        /// docCode is handed to the DocumentSettings instance that every later load stage reads.
        /// </summary>
        public FormDocumentSettings(string docCode)
        {
            ClientLogger.Debug("Создание экземпляра класса формы настроек");

            // Must run first, because the status bar manager below receives statusBar, which
            // exists only after this call.
            InitializeComponent();

            // Загрузим положение и размеры сохраненные в настройках
            LoadBounds(); // инициализация настройки размера окна

            m_settings = new DocumentSettings(docCode);

            // IsBusy is passed as a callback, so the manager can ask whether bwGetData is still
            // running.
            m_statusmanager = new StatusBarManager(statusBar, IsBusy);
        }

        #region Загрузка списков

        /// <summary> Загрузка пользователей. Вызывается при загрузке формы </summary>
        private void FormDocumentSettings_Load(object sender, EventArgs e)
        {
            ClientLogger.Debug("Открытие формы настроек");

            // блокируем выбор
            usersComboBox.Enabled = false;

            // The combo stays disabled here; the chain of loads continues from
            // GetUsers_RunWorkerCompleted.
            GetUsersAsync();
        }

        /// <summary> Асинхронное получение списка пользователей </summary>
        private void GetUsersAsync()
        {
            // A fresh user list is created on each call, and the worker's DoWork fills it.
            m_users = new DocumentSettingsUsers();

            // The worker is shared, so these handlers must be the only ones attached; if another
            // stage's handlers were still attached, both DoWork handlers would run. RunWorkerAsync
            // also throws if the worker is already busy.
            bwGetData.DoWork += GetUsers_DoWork;
            bwGetData.RunWorkerCompleted += GetUsers_RunWorkerCompleted;
            bwGetData.RunWorkerAsync();

            m_statusmanager.StartProgress("Загрузка пользователей", false);
        }

        /// <summary> Асинхронное получение свойств документа </summary>
        private void GetSettingsAsync()
        {
            bwGetData.DoWork += GetSettings_DoWork;
            bwGetData.RunWorkerCompleted += GetSettings_RunWorkerCompleted;
            // m_settings goes in as the argument because GetSettings_DoWork is static and reads it
            // from e.Argument.
            bwGetData.RunWorkerAsync(m_settings);

            m_statusmanager.StartProgress("Загрузка настроек", false);
        }

        /// <summary> Асинхронное получение параметров свойства </summary>
        private void GetPropertiesAsync(object data)
        {
            bwGetData.DoWork += GetProperties_DoWork;
            bwGetData.RunWorkerCompleted += GetProperties_RunWorkerCompleted;
            // data is the DocSetting taken from the clicked propTree node's Tag.
            bwGetData.RunWorkerAsync(data);
        }

        private void GetUsers_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                ClientLogger.Debug("Получаем список пользователей");
                // Runs on the worker thread; on an exception, GetResultObject wraps it so the
                // completion handler can report it on the UI thread.
                e.Result = m_users.LoadUsers(m_settings.UseSelectsAsUsers);
            }
            catch (Exception ex)
            {
                ClientLogger.Error("Ошибка получения списка пользователей", ex);
                e.Result = global::KSCommon.Services.ServiceWrapper.GetResultObject(null, ex);
            }
        }

        private void GetUsers_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Detach before starting the next stage, so GetSettingsAsync's handlers run alone.
            bwGetData.DoWork -= GetUsers_DoWork;
            bwGetData.RunWorkerCompleted -= GetUsers_RunWorkerCompleted;

            var res = e.Result as global::KSCommon.Services.ServerResult;
            // A true return from ShowErrMsg is treated as an error; the form closes on an error or
            // when the user list did not load.
            if (CommonUtils.ShowErrMsg(res, "Ошибка получения списка пользователей. ") || !m_users.Loaded)
            {
                // выходим из приложения
                Close();
                return;
            }

            if (e.Cancelled)
            {
                // отмена загрузки
                m_usersLoaded = false;
                return;
            }

            // The combo is filled before m_usersLoaded becomes true, so the SelectedIndexChanged
            // and DrawItem handlers return early while items are being added and start no loads.
            m_users.Init(usersComboBox);
            m_usersLoaded = true;

            // Settings load only after the user list has been shown.
            GetSettingsAsync();
        }

        private static void GetSettings_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                ClientLogger.Debug("Получаем настройки документа");
                var settings = (DocumentSettings) e.Argument;
                // On success the result is whatever LoadFromWebService returns, which the
                // completion handler checks as a ServerResult.
                e.Result = settings.LoadFromWebService();
            }
            catch (Exception ex)
            {
                ClientLogger.Error("Ошибка получения настроек документа", ex);
                // The exception is logged and the result is left as null.
                e.Result = null;
            }
        }

        private void GetSettings_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            var res = e.Result as global::KSCommon.Services.ServerResult;
            bwGetData.DoWork -= GetSettings_DoWork;
            bwGetData.RunWorkerCompleted -= GetSettings_RunWorkerCompleted;
            if (CommonUtils.ShowErrMsg(res, "Ошибка получения настроек. "))
            {
                Close();
                return;
            }

            // If rendering fails, m_settingsLoaded stays false, and the tree click, toolbar and
            // selection handlers then do nothing.
            if (m_settings.RenderData(propTree))
            {
                Text = string.Format("Настройки объекта - {0}", m_settings.DocumentName);
                m_settingsLoaded = true;

                // Non-admins get the current user preselected in the combo.
                if (!m_settings.IsAdminCurrentUser) 
                {
                    m_users.SelectCurrentUser();
                }
                // The combo stays disabled until a property's parameters load;
                // GetProperties_RunWorkerCompleted decides whether to enable it.
                usersComboBox.Enabled = false;

                if (m_settings.UseSelectsAsUsers)
                {
                    // The combo is anchored top-right, so it grows 50 px leftward while its right
                    // edge stays put.
                    usersComboBox.Left -= 50;
                    usersComboBox.Width += 50;
                }

            }
            else
            {
                m_settingsLoaded = false;
                MessageBox.Show("Ошибка получения списка свойств", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        #endregion

        #region Обработчиков событий и отображение

        private void toolbarManager_ToolClick(object sender, ToolClickEventArgs e)
        {
            var uiManager = (UltraToolbarsManager)sender;
            var activeTool = uiManager.ActiveTool;
            // Quit is checked before the loaded flag, so the form can still be closed when the
            // settings failed to load.
            if (activeTool.Key.Equals("quitButton", StringComparison.InvariantCultureIgnoreCase))
            {
                quitButton_Click(null, null);
                return;
            }
            // не выполняем проверку выбора свойства при выходе
            if (!m_settingsLoaded)
            {
                MessageBox.Show("Выберите свойство", "Внимание", MessageBoxButtons.OK);
                return;
            }

            // Edit and both reset actions need a selected subPropTree node.
            if (m_selectedNode == null) return;

            switch (activeTool.Key)
            {
                case "editButton":
                    if (m_selectedNode != null)
                    {
                        // The double-click handler ignores its arguments, so it can be called
                        // directly.
                        subPropTree_MouseDoubleClick(null, null);
                    }
                    break;

                case "undoButton":
                    ResetUserProperty();
                    break;

                case "userPropButton":
                    ResetPropertyForAll();
                    break;
            }            
        }

        private void quitButton_Click(object sender, EventArgs e)
        {
            ClientLogger.Debug("Закрытие формы настроек");
            Close();
        }

        #endregion

        #region события основного дерева свойств

        /// <summary> Обработка нажатия на режим просмотра </summary>
        private void propTree_Click(object sender, EventArgs e)
        {
            Infragistics.Win.UltraWinTree.UltraTreeNode activeNode = propTree.ActiveNode;
            // A repeat click on the same node does not reload it, unless
            // usersComboBox_SelectedIndexChanged set m_userChanged to force a reload for the new
            // user.
            if (!m_settingsLoaded || activeNode == null || (activeNode == m_prevClickNode && !m_userChanged))
                return;
            
            subPropTree.Nodes.Clear();
            // The tree and combo stay locked while the worker runs, so no second click can start
            // the shared worker while it is busy; propTree is unlocked again in the completion
            // handler.
            propTree.Enabled = false;
            usersComboBox.Enabled = false;

            ClientLogger.Debug("Запрос параметров свойства");
            m_currentSetting = (DocSetting)activeNode.Tag;
            // The setting gets the user list before the worker reads the setting.
            m_currentSetting.SetUsers(m_users);
            GetPropertiesAsync(activeNode.Tag);
            m_statusmanager.StartProgress("Загрузка параметров", false);

            // Stored for the repeat-click check; the selected property is cleared because
            // subPropTree was just emptied.
            m_prevClickNode = activeNode;
            m_selectedProperty = null;
        }

        private static void GetProperties_DoWork(object sender, DoWorkEventArgs e)
        {
            var settings = e.Argument as DocSetting;
            try
            {
                // Runs on the worker thread; on success the same DocSetting instance, now loaded,
                // is returned as the result.
                var manager = ObjectManager.PrepareManager(settings);
                manager.Load();

                e.Result = settings;
            }
            catch (Exception ex)
            {
                ClientLogger.Error("Ошибка получения свойств.", ex);
                e.Result = global::KSCommon.Services.ServiceWrapper.GetResultObject(null, ex);
            }
        }

        private void GetProperties_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // The exception path stores a ServerResult, so a null here means the load failed.
            var propSettings = e.Result as DocSetting;

            // Unlocked before any error check, so the user can pick another node even after a
            // failure.
            propTree.Enabled = true;

            bwGetData.DoWork -= GetProperties_DoWork;
            bwGetData.RunWorkerCompleted -= GetProperties_RunWorkerCompleted;

            if (propSettings == null)
            {
                CommonUtils.ShowErrMsg(e.Result as global::KSCommon.Services.ServerResult, "Ошибка получения свойств. ");
                return;
            }

            if (CommonUtils.ShowErrMsg(propSettings, "Ошибка получения свойств. "))
                return;

            var renderResult = propSettings.RenderData(subPropTree);
            // The user combo is enabled only for an admin, and only when this setting allows
            // choosing a user.
            usersComboBox.Enabled = propSettings.AllowUserSelect && m_settings.IsAdminCurrentUser;

            if (renderResult == 0)
            {
                MessageBox.Show(string.Format("Ошибка получения свойств. {0}", propSettings.LoadResult.U), "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            // RenderData returning 2 is treated as "no properties set", and 0 as a load error. Any
            // other result is shown silently.
            if (renderResult == 2)
            {
                MessageBox.Show("Свойства не заданы!", "Внимание", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        /// <summary> Обработка нажатия кнопки сжатия дерева настроек </summary>
        private void showHideButton_Click(object sender, EventArgs e)
        {
            m_hideFlag = !m_hideFlag;

            if (m_hideFlag)
            {
                // Example: propTree width 313 and subPropTree at left 318 with width 313 give sz
                // 283, so propTree becomes 30 wide and subPropTree moves to left 35 with width
                // 596; expanding then gives w = (596+30)/2 = 313 and moves subPropTree back to
                // left 318.
                int sz = propTree.Width - m_minWidth;
                propTree.Width = m_minWidth;
                subPropTree.Width += sz;
                subPropTree.Left -= sz;
                showHideButton.Text = ">>";
            }
            else
            {
                int w = (subPropTree.Width + m_minWidth) / 2;
                propTree.Width = w;
                subPropTree.Width = w;
                subPropTree.Left += w - m_minWidth;
                showHideButton.Text = "<<";
            }
        }

        /// <summary> Обработка выбора пользователя </summary>
        private void usersComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Index changes made while the combo is being filled are ignored.
            if (!m_usersLoaded)
                return;
            m_users.ComboIndexChanged();
            // Forces propTree_Click to reload the current node for the newly chosen user, then
            // clears the flag so ordinary repeat clicks are skipped again.
            m_userChanged = true;
            propTree_Click(sender, e);
            m_userChanged = false;
        }

        #endregion        

        #region Редактирование параметров

        #region Основные перегруженные методы

        /// <summary> Двойное клика на узле свойств </summary>
        private void subPropTree_MouseDoubleClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // The property is null when nothing is selected or after propTree_Click has cleared
            // subPropTree.
            if (m_selectedProperty == null)
                return;

            // для отображения диалога измнения параметров
            if (!m_currentSetting.EditProperty(m_selectedProperty))
                return;
            // успешное изменение
            if (string.IsNullOrEmpty(m_selectedProperty.DisplayValue.Trim()))
            {
                // A display value that is empty or only whitespace is shown as the undefined-state
                // text instead.
                m_selectedNode.Text = DocumentSettingsCommon.GetUndefinedState();
            }
            else
            {
                m_selectedNode.Text = m_selectedProperty.DisplayValue;
            }

            // Runs selection handling again so displayBox and the toolbar button states reflect
            // the edited value.
            subPropTree_AfterSelect(null, null);
        }

        #endregion

        /// <summary> Сброс пользовательских настроек </summary>
        private void ResetUserProperty()
        {
            if (m_selectedProperty == null)
                return;

            // проверка на ошибки
            if (!CommonUtils.ShowErrMsg(m_currentSetting.ResetProperty(m_selectedProperty), "Ошибка сброса пользовательской настройки. "))
            {
                // ShowErrMsg returning false means no error, so the node text is refreshed from
                // the property's display value.
                m_selectedNode.Text = m_selectedProperty.DisplayValue;
            }
        }

        /// <summary> Сброс настроек для всех пользователей </summary>
        private void ResetPropertyForAll()
        {
            // Only an error is reported here; the node text is not changed.
            if (m_selectedProperty == null)
                return;

            // проверка на ошибки
            CommonUtils.ShowErrMsg(m_currentSetting.ResetPropertyForAll(m_selectedProperty), "Ошибка сброса настройки для всех пользователей. ");
        }

        #endregion

        #region Обработка событий формы

        /// <summary> Закрытие формы при нажатии на ESC </summary>
        private void FormDocumentSettings_KeyPress(object sender, KeyPressEventArgs e)
        {
            // 27 is the Escape character; KeyPreview is set on the form, so it sees the key before
            // the focused control does.
            if (e.KeyChar == 27)
            {
                e.Handled = true;
                Close();
            }
        }

        /// <summary> проверка занятости формы </summary>
        /// <returns></returns>
        private bool IsBusy()
        {
            // Returns false once the status bar is gone or disposed, for example while the form is
            // being torn down.
            if (statusBar == null || (statusBar.IsDisposed))
                return false;

            return bwGetData.IsBusy;
        }

        /// <summary> Закрытие формы </summary>
        private void FormDocumentSettings_FormClosing(object sender, FormClosingEventArgs e)
        {
            // сохраняем текущие размеры и состояние
            SaveBounds();
        }

        /// <summary> Обработка события изменения размера формы </summary>
        private void FormDocumentSettings_Resize(object sender, EventArgs e)
        {
            // Splits the span from propTree's left edge to subPropTree's right edge evenly.
            // Example: propTree at 3 and subPropTree at left 318 with width 313 give a span of
            // 628, so each tree gets 313 and subPropTree stays at 318; if subPropTree then runs
            // past the form's right edge, it is trimmed to end 9 px inside it.
            propTree.Width = (subPropTree.Left + subPropTree.Width - propTree.Left) / 2 - 1;
            subPropTree.Left = subPropTree.Left + subPropTree.Width - propTree.Width;
            subPropTree.Width = propTree.Width;
            if (subPropTree.Left + subPropTree.Width > Width)
            {
                subPropTree.Width = Width - subPropTree.Left - 9;
            }

            // displayBox takes a third of the height from propTree's top to displayBox's bottom.
            // Example: top 32 and bottom 386 give 117, so displayBox moves to top 269 and both
            // trees become 234 high.
            var displayBoxHeight = (displayBox.Top + displayBox.Height - propTree.Top) / 3 - 1;
            displayBox.Top = displayBox.Top + displayBox.Height - displayBoxHeight;
            displayBox.Height = displayBoxHeight;
            propTree.Height = 2 * displayBoxHeight;
            subPropTree.Height = 2 * displayBoxHeight;

            if (!m_hideFlag)
                return;
            // The even split above has undone the collapse, so the flag is cleared and the toggle
            // is called to collapse again using the new widths.
            m_hideFlag = false;
            showHideButton_Click(sender, e);
        }

        /// <summary> Обработка нажатия клавиши Enter в узле подсвойств </summary>
        private void subPropTree_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Only Enter ('\r') is handled.
            if (e.KeyChar != '\r')
                return;
            // на Enter имитируем двойной клик
            subPropTree_MouseDoubleClick(null, null);
        }

        #endregion

        #region Отрисовка списка пользователей

        /// <summary> Разрисовывает список пользователей согласно сохраненным настройкам </summary>
        private void usersComboBox_DrawItem(object sender, DrawItemEventArgs e)
        {
            // Nothing is drawn until the user list has loaded.
            if (!m_usersLoaded)
                return;

            // Вывод черной точки
            
            var index = e.Index;
            // e.Index can be -1 when no item is selected, and it is clamped to the first item.
            index = index < 0 ? 0 : index;
            // A small black square marks users who have their own values for the current setting.
            if (m_currentSetting != null && m_currentSetting.HasUserValues(usersComboBox.Items[index]))
            {
                var rec = new Rectangle(2, e.Bounds.Top + 5, 4, 4);
                e.Graphics.FillRectangle(new SolidBrush(Color.Black), rec);
            }
            // вывод текста не выбранного пользователя
            var font = new Font(FontFamily.GenericSansSerif, 8, FontStyle.Regular);
            var str = usersComboBox.Items[index].ToString();
            // The text starts 7 px in, to leave room for the marker square.
            e.Graphics.DrawString(str, font, Brushes.Black, new RectangleF(e.Bounds.X + 4 + 3, e.Bounds.Y, e.Bounds.Width, e.Bounds.Height));
        }

        #endregion

        #region перегруженные методы

        private void subPropTree_AfterSelect(object sender, SelectEventArgs e)
        {
            // выбран узел настроек
            if (!m_settingsLoaded)
            {
                m_selectedProperty = null;
                return;
            }

            // The active node and its Tag are stored for edit and reset; a Tag that is not an
            // IDocumentProperty leaves the property null.
            if (subPropTree.ActiveNode != null)
            {
                m_selectedNode = subPropTree.ActiveNode;
                m_selectedProperty = subPropTree.ActiveNode.Tag as IDocumentProperty;
                displayBox.Text = subPropTree.ActiveNode.Text;
            }
            else
            {
                m_selectedProperty = null;
            }
            // разблокировка кнопок
            toolbarManager.Tools["undoButton"].SharedProps.Enabled = (m_selectedProperty != null && m_selectedProperty.IsUserProperty);
            // Reset-for-all is enabled only when the current user id equals "NULL"
            // (case-insensitive) and the property allows resetting for all users.
            toolbarManager.Tools["userPropButton"].SharedProps.Enabled = (m_selectedProperty != null &&
                                                                          ("NULL".Equals(m_users.CurrentUid, StringComparison.InvariantCultureIgnoreCase)) &&
                                                                           m_selectedProperty.AllowResetAll);
        }

        #endregion

    }
}
