/*
 * Runs the login dialog, which collects a user name, password, application server address, SQL
 * server and database name and decides whether the program starts connected, starts offline or
 * stays on this form. On Load the editors are filled from SmartClientSettings, then overridden by
 * any command-line values, and the status bar shows the build. OK copies the editors back into
 * SmartClientSettings through ApplyInputData, then tests the connection through LoginManager.
 * Success is signalled only by DialogResult.OK before closing; any other close goes through
 * FormLogin_FormClosing, which saves settings and exits the application. The Parameters button
 * shows or hides the server group by resizing the form, and the Paint handler draws a banner
 * behind the controls.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Infragistics.Win.Misc;
using Infragistics.Win.UltraWinEditors;
using Infragistics.Win.UltraWinStatusBar;
using Xml = System.Xml;
using Imaging = System.Drawing.Imaging;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.KSCommon;
using VALSANO.Web.SmartBudget.BrateVik;
using VALSANO.Web.SmartBudget.KSPrimary;
using VALSANO.Web.SmartBudget.Service;

namespace VALSANO.Web.SmartBudget.Forms
{
    public partial class FormLogin : Form
    {
        private IContainer components;

        /// <summary>
        /// Builds the status-bar text from the product version plus the date and time
        /// SmartBudget.exe in the startup folder was last written, giving the pattern "version от
        /// date/time".
        /// </summary>
        public static string AppVersion
        {
            get
            {
                System.IO.FileInfo fi = new System.IO.FileInfo(string.Format("{0}\\SmartBudget.exe", Application.StartupPath));
                return string.Format("{0} от {1}/{2}", Application.ProductVersion, fi.LastWriteTime.ToShortDateString(), fi.LastWriteTime.ToShortTimeString());
            }
        }

        #region Конструктор

        public FormLogin()
        {
            // The handler is attached before InitializeComponent, so the banner drawing is in
            // place before the designer adds the controls.
            Paint += FormLogin_Paint;
            InitializeComponent();
        }

        #endregion

        private void FormLogin_Load(object sender, EventArgs e)
        {
            ClientLogger.Debug(string.Format("Версия программы: {0}", Application.ProductVersion));
            ClientLogger.Debug("Запуск программы, загрузка формы логина...");
            // The order matters: the status bar gets the version first, then the editors are
            // filled, then the protocols folder is cleared.
            SetStatusbarMessage();
            ShowSettings();
            Mapper.ClearProtocolsDirectory(); //Удаляем папку с протоколами, если это возможно
        }

        #region Обработчики событий контролов

        /// <summary>
        /// Обработчик нажатия кнопки 'Настройки'.
        /// </summary>
        private void ubSettings_Click(object sender, EventArgs e)
        {
            ClientLogger.Debug("Вызов формы настроек.");
            // The typed values are pushed into SmartClientSettings first so the settings form
            // opens with what the user has entered, not with the last saved values.
            ApplyInputData();
            try
            {
                FormSettings f = new FormSettings(true);
                DialogResult dr = f.ShowDialog();
                if (dr == DialogResult.OK)
                {
                    // Refills the editors from the settings the dialog may have changed; because
                    // ShowSettings reloads the startup arguments, command-line user, database and
                    // server values win again over what was chosen in the dialog.
                    ShowSettings();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Ошибка при работе с формой настроек.", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                ClientLogger.Error("Ошибка при работе с формой настроек.", ex);
            }
            ClientLogger.Debug("Закрываем форму настроек.");
        }


        /// <summary>
        /// Проврка на пустоту
        /// </summary>
        private bool CheckEmptyInput()
        {
            // Checks run in a fixed order (user, application server, SQL server, database) and
            // stop at the first empty field, so only one warning is shown per click. The password
            // may be empty.
            if (Misc.IsStringEmpty(uteUserName.Text))
            {
                MessageBox.Show("Имя пользователя не может быть пустым!\r\n Введите имя пользователя.", "Внимание", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return false;
            }

            if (Misc.IsStringEmpty(uteAppServer.Text))
            {
                MessageBox.Show("Адрес сервера приложений не может быть пустым!\r\n Введите адрес сервера приложений.", "Внимание", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return false;
            }

            if (Misc.IsStringEmpty(uteSqlServer.Text))
            {
                MessageBox.Show("Имя сервера баз данных не может быть пустым!\r\n Введите имя сервера баз данных.", "Внимание", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return false;
            }

            if (Misc.IsStringEmpty(uteDataBase.Text))
            {
                MessageBox.Show("Имя базы данных не может быть пустым!\r\n Введите имя базы данных.", "Внимание", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return false;
            }

            return true;
        }


        /// <summary>
        /// Обработчик нажатия кнопки 'Отмена'.
        /// </summary>
        private void ubCancel_Click(object sender, EventArgs e)
        {
            Application.Exit();
        }


        /// <summary>
        /// Also reached with null arguments from the Enter-key handler, so this method must not use
        /// sender or e.
        /// </summary>
        private void ubOK_Click(object sender, EventArgs e)
        {
            ClientLogger.Debug("Нажатие ОК. Пытаемся подключиться к БД.");

            if (!CheckEmptyInput())
                return;

            // Must run after validation and before TestConnection, because LoginManager and the
            // offline check read the credentials from SmartClientSettings, not from the editors.
            ApplyInputData();

            // Stays null when the offline box is checked, because no connection test runs; the
            // branches below treat a null result as "no test was made".
            LoginResult res = null;

            if (!disconnectedCheck.Checked)
            {
                //Проверяем соединение
                Cursor.Current = Cursors.WaitCursor;
                res = LoginManager.TestConnection();
                Cursor.Current = Cursors.Default;
                if (res.WebServiceAccessible)
                {
                    ClientLogger.Debug("Web-сервис доступен");

                    //Аутентификация пользователя на SQL-сервере
                    if (res.SqlConnectResult == SqlConnectResult.Accessible)
                    {
                        ClientLogger.Debug("Аутентификация пользователя прошла успешно. Работаем в соединенном режиме.");
                        ClientLogger.Debug(string.Format("Версия БКС: {0}", CommonUtils.GetBksVersion()));

                        SmartClientSettings.Authorized = true;

                        // If the client reports it was updated, the form closes without
                        // DialogResult.OK, so FormLogin_FormClosing saves the settings and exits
                        // the application instead of continuing the login.
                        if (CommonUtils.IsClientUpdated())
                        {
                            Close();
                            return;
                        }

                        CommonUtils.CheckCacheActual();
                        DateManager.UpdateCountPeriod();
                        // Cache check, period count and the Working state are set only on this
                        // fully connected path; the offline paths below set only the Offline
                        // state.
                        ObjectManager.State = ManagerState.Working;

                        DialogResult = DialogResult.OK;
                        Close();
                        return;
                    }

                    //Ошибка входа
                    if (res.SqlConnectResult == SqlConnectResult.InvalidUserOrPassword)
                    {
                        ClientLogger.Debug("Ошибка аутентификации пользователя.");
                        MessageBox.Show("Неверное имя пользователя или пароль", "Отказ соединения", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        // A wrong user or password ends the attempt here and never offers offline
                        // mode, even if stored offline data exists.
                        return;
                    }

                }
            }


            //Если пользователь выбрал "Отсоединенный режим" или разрешено использоование "Отсоединенного режима"

            if ((res != null && res.AllowOffline) ||
                SmartClientSettings.HasConnectionString(SmartClientSettings.UserName, SmartClientSettings.Password, SmartClientSettings.SqlServer, SmartClientSettings.DataBase))
            {
                // Offline is possible when the test result allows it or when a stored connection
                // string matches the entered user, password, SQL server and database. With the box
                // checked, res is null, so only the stored connection string can open this path.
                DialogResult dOffline;
                if (disconnectedCheck.Checked)
                {
                    ClientLogger.Debug("Аутентификация пользователя прошла успешно. Переходим в отсоединенный режим.");
                    ObjectManager.State = ManagerState.Offline;
                }
                else
                {
                    ClientLogger.Debug("Доступна возможность работы в отсоединенном режиме. Предлагаем пользователя перейти в него.");

                    // The prompt wording depends on how far the test got: the web service answered
                    // but SQL failed, or the web service itself could not be reached.
                    if (res != null && res.WebServiceAccessible)
                    {
                        string errMsg = (string.IsNullOrEmpty(res.SqlConnectErrorMessage) ? "" : string.Format("{0}\r\n", res.SqlConnectErrorMessage));
                        dOffline = MessageBox.Show(string.Format("Не удалось установить соединение с SQL-сервером.\r\n{0}\r\nРаботать в отсоединенном режиме?", errMsg),
                            "Отказ соединения", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
                    }
                    else
                    {
                        dOffline = MessageBox.Show("Не удалось установить соединение с web-сервисом.\r\n\r\nРаботать в отсоединенном режиме?",
    "Отказ соединения", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
                    }

                    // Any answer other than Yes leaves the form open with the entered values kept.
                    if (dOffline != DialogResult.Yes)
                        return;
                    ClientLogger.Debug("Пользователь согласился. Переходим в отсоединенный режим.");
                    ObjectManager.State = ManagerState.Offline;
                }


                DialogResult = DialogResult.OK;
                SmartClientSettings.Authorized = true;
                Close();
                return;
            }


            // Reached only when offline mode was requested but no offline data matched the entered
            // credentials.
            if (disconnectedCheck.Checked)
            {
                ClientLogger.Error("Работа в отсоединенном режиме недоступна");
                MessageBox.Show("Работа в отсоединенном режиме недоступна данному пользователю или на указанной базе данных и сервере",
                    "Отказ режима", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            //Ошибка работы с SQL-сервером
            if (res != null && res.WebServiceAccessible)
            {
                ClientLogger.Debug("Ошибка соединения с SQL-сервером.");
                MessageBox.Show(string.Format("Не удалось установить соединение с SQL-сервером.\r\n{0}", res.SqlConnectErrorMessage),
                    "Отказ соединения", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            //Ошибка работы с web-сервисом
            ClientLogger.Error("Ошибка соединения с web-сервисом.");
            // The fixed text is used only when no test result exists.
            var msg = res != null ? res.WebServiceAccessErrorMessage : "Ошибка соединения с web-сервисом";
            MessageBox.Show(msg, "Отказ соединения", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        #endregion

        #region Personal

        /// <summary>
        /// Отображение настроек в форме логина.
        /// </summary>
        private void ShowSettings()
        {
            ClientLogger.Debug("Отображение настроек программы в форму логина.");
            try
            {
                // The password is never filled from settings or arguments, so it must be typed on
                // every login.
                uteUserName.Text = SmartClientSettings.UserName;
                uteSqlServer.Text = SmartClientSettings.SqlServer;
                uteDataBase.Text = SmartClientSettings.DataBase;
                uteAppServer.Text = SmartClientSettings.AppServer;

                // Runs on every call, including after the settings dialog, so command-line values
                // are reapplied each time. Only non-empty user, database and server arguments
                // replace the editor text; the application server is never taken from arguments.
                StartupArguments.Load();
                //Если в командной строке не было первоначальных настроек то соответственно и выходим
                if (!StartupArguments.Specified)
                    return;

                //Вывод на экран аргументов командной строки
                if (!Misc.IsStringEmpty(StartupArguments.Username))
                {
                    uteUserName.Text = StartupArguments.Username;
                }
                if (!Misc.IsStringEmpty(StartupArguments.Database))
                {
                    uteDataBase.Text = StartupArguments.Database;
                }
                if (!Misc.IsStringEmpty(StartupArguments.Server))
                {
                    uteSqlServer.Text = StartupArguments.Server;
                }
            }
            catch (Exception ex)
            {
                ClientLogger.Error("Ошибка при простановке настроек в форму логина.", ex);
            }
        }

        #endregion

        #region Persistent
        private void SetStatusbarMessage()
        {
            ClientLogger.Debug("Вывод инфы в статусбар.");
            try
            {
                // Writes to the first panel, the single panel the designer adds to the status bar.
                usbLogin.Panels[0].Text = AppVersion;
            }
            catch (Exception ex)
            {
                ClientLogger.Error("Ошибка при отображении статусбара", ex);
            }
        }

        /// <summary>
        /// Занесение введеных данных в SmartClientSettings.
        /// </summary>
        private void ApplyInputData()
        {
            try
            {
                SmartClientSettings.AppServer = uteAppServer.Text;
                // SQL server, database and user name are trimmed, while the application server
                // address and the password are stored exactly as typed.
                SmartClientSettings.SqlServer = uteSqlServer.Text.Trim();
                SmartClientSettings.DataBase = uteDataBase.Text.Trim();
                SmartClientSettings.UserName = uteUserName.Text.Trim();
                SmartClientSettings.Password = utePassword.Text;
            }
            catch (Exception ex)
            {
                ClientLogger.Error("Ошибка записи введеных данных в SmartClientSettings. ", ex);
            }
        }
        #endregion

        private void FormLogin_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Any close not preceded by DialogResult.OK (the window's close box, the Close button,
            // or the client-update path) saves settings with false and ends the whole application.
            if (DialogResult != DialogResult.OK)
            {
                SmartClientSettings.Save(false);
                Application.Exit();
            }
        }

        private void ubParametrs_Click(object sender, EventArgs e)
        {
            // A null Tag means the server group is hidden, a non-null Tag means it is shown.
            // Expanded height is measured from the bottom of the Settings button, collapsed height
            // from the bottom of this button; with the designer sizes that is 291 + 20 + 20 + 35 =
            // 366 versus 146 + 20 + 20 + 35 = 221, plus any change in the status bar height.
            if (ubParametrs.Tag == null)
            {
                Height = ubSettings.Top + ubSettings.Height + usbLogin.Height + 35;
                ubParametrs.Tag = true;
                // While the server group is hidden, its editors and the Settings button are
                // removed from the tab order so Tab cannot move focus onto controls outside the
                // visible area.
                ubSettings.TabStop = true;
                uteAppServer.TabStop = true;
                uteSqlServer.TabStop = true;
                uteDataBase.TabStop = true;
            }
            else
            {
                Height = ubParametrs.Top + ubParametrs.Height + usbLogin.Height + 35;
                ubParametrs.Tag = null;
                ubSettings.TabStop = false;
                uteAppServer.TabStop = false;
                uteSqlServer.TabStop = false;
                uteDataBase.TabStop = false;
            }
        }

        /// <summary>
        /// Отрисовка текстуры.
        /// </summary>
        private void FormLogin_Paint(object sender, PaintEventArgs e)
        {
            try
            {
                Graphics g = e.Graphics;
                // Draws the image at its natural size in the top-left corner, so the banner height
                // equals the image height.
                Image image = AssemblyHandler.GetImage("budget");
                int width = image.Width;
                int height = image.Height;
                Rectangle urec = new Rectangle(0, 0, width, height);
                Imaging.ImageAttributes imgAttibutes = new Imaging.ImageAttributes();
                g.DrawImage(image, urec, 0, 0, width, height, GraphicsUnit.Pixel, imgAttibutes);
                //вывод текста
                Font font = new Font("Tahoma", 25, FontStyle.Bold);

                SolidBrush shadowText = new SolidBrush(Color.Black);
                // Centers the name across the full window width and vertically inside the image;
                // for example, a window 410 pixels wide and a 200-pixel string give sx = 105.
                int sx = ((Width - (int)g.MeasureString(SmartClientSettings.ComplexName, font).Width) / 2);
                int sy = ((height - (int)g.MeasureString(SmartClientSettings.ComplexName, font).Height) / 2);
                // The black copy is drawn 2 pixels right and down first, then the white copy is
                // drawn over it to give a shadow.
                g.DrawString(SmartClientSettings.ComplexName, font, shadowText, sx + 2, sy + 2);
                SolidBrush text = new SolidBrush(Color.White);
                g.DrawString(SmartClientSettings.ComplexName, font, text, sx, sy);
            }
            catch (Exception ex)
            {
                ClientLogger.Error("Ошибка отрисовки фона budget", ex);
            }
        }

        private void ubOpenSettings_Click(object sender, EventArgs e)
        {
            try
            {
                if (openFileDialog.ShowDialog() != DialogResult.OK)
                    return;
                Xml.XmlDocument doc = new Xml.XmlDocument();
                // With no resolver, external resources such as DTDs referenced by the file are not
                // fetched while loading.
                doc.XmlResolver = null;
                doc.Load(openFileDialog.FileName);
                bool error;
                Xml.XmlNode settings = null;
                // The document must have exactly one child node, named settings with a type
                // attribute equal to #smcs (case ignored); an XML declaration or comment before
                // the root also counts as a child, so such a file is rejected.
                if (doc.ChildNodes.Count == 1)
                {
                    settings = doc.ChildNodes[0];
                    error = (!settings.Name.Equals("settings", StringComparison.InvariantCultureIgnoreCase));
                    if (!error)
                    {
                        error = settings.Attributes["type"] == null || !"#smcs".Equals(settings.Attributes["type"].Value,
                                                                                       StringComparison.InvariantCultureIgnoreCase);
                    }
                }
                else
                    error = true;
                if (error)
                {
                    MessageBox.Show("Неверная структура файла настроек", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                // Children with other names are ignored, and an empty value leaves the editor
                // unchanged. A child without a value attribute throws, which ends up in the catch
                // and shows the load error; editors already filled by earlier children keep their
                // new text.
                foreach (Xml.XmlNode node in settings.ChildNodes)
                {
                    // Values only go into the editors; SmartClientSettings changes only when OK or
                    // Settings calls ApplyInputData.
                    if (node.Name.Equals("user", StringComparison.InvariantCultureIgnoreCase))
                    {
                        if (!Misc.IsStringEmpty(node.Attributes["value"].Value))
                            uteUserName.Text = node.Attributes["value"].Value;
                    }
                    else if (node.Name.Equals("appserver", StringComparison.InvariantCultureIgnoreCase))
                    {
                        if (!Misc.IsStringEmpty(node.Attributes["value"].Value))
                            uteAppServer.Text = node.Attributes["value"].Value;
                    }
                    else if (node.Name.Equals("server", StringComparison.InvariantCultureIgnoreCase))
                    {
                        if (!Misc.IsStringEmpty(node.Attributes["value"].Value))
                            uteSqlServer.Text = node.Attributes["value"].Value;
                    }
                    else if (node.Name.Equals("database", StringComparison.InvariantCultureIgnoreCase))
                    {
                        if (!Misc.IsStringEmpty(node.Attributes["value"].Value))
                            uteDataBase.Text = node.Attributes["value"].Value;
                    }
                }
            }
            catch (Exception ex)
            {
                ClientLogger.Error(@"Ошибка загрузки настроек подключения", ex);
                MessageBox.Show("Ошибка загрузки настроек", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void uteUserName_KeyDown(object sender, KeyEventArgs e)
        {
            // The designer attaches this handler to all five text editors, so Enter in any of them
            // acts like pressing OK.
            if (e.KeyCode == Keys.Return)
            {
                ubOK_Click(null, null);
            }
        }
    }
}
