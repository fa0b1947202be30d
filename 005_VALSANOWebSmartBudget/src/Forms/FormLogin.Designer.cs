using System.ComponentModel;
using System.Drawing;
using Infragistics.Win.Misc;
using Infragistics.Win.UltraWinEditors;
using Infragistics.Win.UltraWinStatusBar;
using System.Windows.Forms;

namespace VALSANO.Web.SmartBudget.Forms
{
    partial class FormLogin
    {
        #region  Windows Form Designer generated code 

        private UltraGroupBox ugbUser;
        private UltraPictureBox upbUserName;
        private UltraGroupBox ugbServer;
        private UltraStatusBar usbLogin;
        private UltraTextEditor utePassword;
        private UltraTextEditor uteUserName;
        private UltraPictureBox upbPassword;
        private UltraTextEditor uteDataBase;
        private UltraTextEditor uteSqlServer;
        private UltraTextEditor uteAppServer;
        private UltraPictureBox upbDataBase;
        private UltraPictureBox upbSqlServer;
        private UltraPictureBox upbAppServer;
        private UltraButton ubCancel;
        private UltraButton ubOK;
        private UltraButton ubSettings;
        private UltraButton ubParametrs;
        private UltraButton ubOpenSettings;
        private OpenFileDialog openFileDialog;
        private CheckBox disconnectedCheck;
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null) components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(FormLogin));
            var statusPanel = new UltraStatusPanel();
            this.ugbUser = new UltraGroupBox();
            this.utePassword = new UltraTextEditor();
            this.uteUserName = new UltraTextEditor();
            this.upbPassword = new UltraPictureBox();
            this.upbUserName = new UltraPictureBox();
            this.ugbServer = new UltraGroupBox();
            this.disconnectedCheck = new CheckBox();
            this.uteDataBase = new UltraTextEditor();
            this.uteSqlServer = new UltraTextEditor();
            this.uteAppServer = new UltraTextEditor();
            this.upbDataBase = new UltraPictureBox();
            this.upbSqlServer = new UltraPictureBox();
            this.upbAppServer = new UltraPictureBox();
            this.usbLogin = new UltraStatusBar();
            this.ubCancel = new UltraButton();
            this.ubOK = new UltraButton();
            this.ubSettings = new UltraButton();
            this.ubParametrs = new UltraButton();
            this.ubOpenSettings = new UltraButton();
            this.openFileDialog = new OpenFileDialog();
            this.ugbUser.BeginInit();
            this.ugbUser.SuspendLayout();
            this.utePassword.BeginInit();
            this.uteUserName.BeginInit();
            this.ugbServer.BeginInit();
            this.ugbServer.SuspendLayout();
            this.uteDataBase.BeginInit();
            this.uteSqlServer.BeginInit();
            this.uteAppServer.BeginInit();
            this.SuspendLayout();
            // 
            // ugbUser
            // 
            this.ugbUser.Controls.Add(this.utePassword);
            this.ugbUser.Controls.Add(this.uteUserName);
            this.ugbUser.Controls.Add(this.upbPassword);
            this.ugbUser.Controls.Add(this.upbUserName);
            this.ugbUser.Location = new Point(10, 86);
            this.ugbUser.Name = "ugbUser";
            this.ugbUser.Size = new Size(295, 80);
            this.ugbUser.TabIndex = 3;
            this.ugbUser.Text = "Пользователь";
            // 
            // utePassword
            // 
            this.utePassword.DisplayStyle = Infragistics.Win.EmbeddableElementDisplayStyle.Office2003;
            this.utePassword.Location = new Point(33, 52);
            this.utePassword.Name = "utePassword";
            this.utePassword.PasswordChar = '*';
            this.utePassword.ShowOverflowIndicator = true;
            this.utePassword.Size = new Size(255, 21);
            this.utePassword.TabIndex = 1;
            this.utePassword.KeyDown += new KeyEventHandler(this.uteUserName_KeyDown);
            // 
            // uteUserName
            // 
            this.uteUserName.DisplayStyle = Infragistics.Win.EmbeddableElementDisplayStyle.Office2003;
            this.uteUserName.Location = new Point(34, 23);
            this.uteUserName.Name = "uteUserName";
            this.uteUserName.ShowOverflowIndicator = true;
            this.uteUserName.Size = new Size(255, 21);
            this.uteUserName.TabIndex = 0;
            this.uteUserName.Text = "operator";
            this.uteUserName.KeyDown += new KeyEventHandler(this.uteUserName_KeyDown);
            // 
            // upbPassword
            // 
            this.upbPassword.BorderShadowColor = Color.Empty;
            this.upbPassword.Image = ((Image)(resources.GetObject("upbPassword.Image")));
            this.upbPassword.Location = new Point(5, 46);
            this.upbPassword.Name = "upbPassword";
            this.upbPassword.Size = new Size(23, 24);
            this.upbPassword.TabIndex = 3;
            // 
            // upbUserName
            // 
            this.upbUserName.BorderShadowColor = Color.Empty;
            this.upbUserName.Image = ((Image)(resources.GetObject("upbUserName.Image")));
            this.upbUserName.Location = new Point(5, 16);
            this.upbUserName.Name = "upbUserName";
            this.upbUserName.Size = new Size(23, 25);
            this.upbUserName.TabIndex = 2;
            // 
            // ugbServer
            // 
            this.ugbServer.Controls.Add(this.disconnectedCheck);
            this.ugbServer.Controls.Add(this.uteDataBase);
            this.ugbServer.Controls.Add(this.uteSqlServer);
            this.ugbServer.Controls.Add(this.uteAppServer);
            this.ugbServer.Controls.Add(this.upbDataBase);
            this.ugbServer.Controls.Add(this.upbSqlServer);
            this.ugbServer.Controls.Add(this.upbAppServer);
            this.ugbServer.Location = new Point(10, 187);
            this.ugbServer.Name = "ugbServer";
            this.ugbServer.Size = new Size(295, 129);
            this.ugbServer.TabIndex = 5;
            this.ugbServer.Text = "Сервер";
            // 
            // disconnectedCheck
            // 
            this.disconnectedCheck.AutoSize = true;
            this.disconnectedCheck.Location = new Point(33, 108);
            this.disconnectedCheck.Name = "disconnectedCheck";
            this.disconnectedCheck.Size = new Size(144, 17);
            this.disconnectedCheck.TabIndex = 4;
            this.disconnectedCheck.Text = "Отсоединенный режим";
            this.disconnectedCheck.UseVisualStyleBackColor = true;
            // 
            // uteDataBase
            // 
            this.uteDataBase.DisplayStyle = Infragistics.Win.EmbeddableElementDisplayStyle.Office2003;
            this.uteDataBase.Location = new Point(33, 81);
            this.uteDataBase.Name = "uteDataBase";
            this.uteDataBase.ShowOverflowIndicator = true;
            this.uteDataBase.Size = new Size(255, 21);
            this.uteDataBase.TabIndex = 2;
            this.uteDataBase.TabStop = false;
            this.uteDataBase.Text = "smartbudget";
            this.uteDataBase.UseOsThemes = Infragistics.Win.DefaultableBoolean.False;
            this.uteDataBase.KeyDown += new KeyEventHandler(this.uteUserName_KeyDown);
            // 
            // uteSqlServer
            // 
            this.uteSqlServer.DisplayStyle = Infragistics.Win.EmbeddableElementDisplayStyle.Office2003;
            this.uteSqlServer.Location = new Point(33, 52);
            this.uteSqlServer.Name = "uteSqlServer";
            this.uteSqlServer.ShowOverflowIndicator = true;
            this.uteSqlServer.Size = new Size(255, 21);
            this.uteSqlServer.TabIndex = 1;
            this.uteSqlServer.TabStop = false;
            this.uteSqlServer.Text = "dbhost.example\\cyr";
            this.uteSqlServer.KeyDown += new KeyEventHandler(this.uteUserName_KeyDown);
            // 
            // uteAppServer
            // 
            this.uteAppServer.DisplayStyle = Infragistics.Win.EmbeddableElementDisplayStyle.Office2003;
            this.uteAppServer.Location = new Point(33, 23);
            this.uteAppServer.Name = "uteAppServer";
            this.uteAppServer.ShowOverflowIndicator = true;
            this.uteAppServer.Size = new Size(255, 21);
            this.uteAppServer.TabIndex = 0;
            this.uteAppServer.TabStop = false;
            this.uteAppServer.Text = "http:\\\\localhost:1428\\KSSmartService\\KSSmartService.asmx";
            this.uteAppServer.KeyDown += new KeyEventHandler(this.uteUserName_KeyDown);
            // 
            // upbDataBase
            // 
            this.upbDataBase.BorderShadowColor = Color.Empty;
            this.upbDataBase.Image = ((Image)(resources.GetObject("upbDataBase.Image")));
            this.upbDataBase.Location = new Point(5, 75);
            this.upbDataBase.Name = "upbDataBase";
            this.upbDataBase.Size = new Size(23, 25);
            this.upbDataBase.TabIndex = 3;
            // 
            // upbSqlServer
            // 
            this.upbSqlServer.BorderShadowColor = Color.Empty;
            this.upbSqlServer.Image = ((Image)(resources.GetObject("upbSqlServer.Image")));
            this.upbSqlServer.Location = new Point(5, 46);
            this.upbSqlServer.Name = "upbSqlServer";
            this.upbSqlServer.Size = new Size(23, 24);
            this.upbSqlServer.TabIndex = 2;
            // 
            // upbAppServer
            // 
            this.upbAppServer.BorderShadowColor = Color.Empty;
            this.upbAppServer.Image = ((Image)(resources.GetObject("upbAppServer.Image")));
            this.upbAppServer.Location = new Point(5, 16);
            this.upbAppServer.Name = "upbAppServer";
            this.upbAppServer.Size = new Size(23, 25);
            this.upbAppServer.TabIndex = 1;
            // 
            // usbLogin
            // 
            this.usbLogin.Location = new Point(0, 170);
            this.usbLogin.Name = "usbLogin";
            statusPanel.SizingMode = Infragistics.Win.UltraWinStatusBar.PanelSizingMode.Automatic;
            this.usbLogin.Panels.AddRange(new UltraStatusPanel[] {
            statusPanel});
            this.usbLogin.Size = new Size(404, 20);
            this.usbLogin.TabIndex = 2;
            this.usbLogin.Text = "ultraStatusBar1";
            this.usbLogin.ViewStyle = Infragistics.Win.UltraWinStatusBar.ViewStyle.Office2003;
            // 
            // ubCancel
            // 
            this.ubCancel.ButtonStyle = Infragistics.Win.UIElementButtonStyle.WindowsXPCommandButton;
            this.ubCancel.DialogResult = DialogResult.Cancel;
            this.ubCancel.Location = new Point(315, 120);
            this.ubCancel.Name = "ubCancel";
            this.ubCancel.Size = new Size(80, 20);
            this.ubCancel.TabIndex = 1;
            this.ubCancel.Text = "Закрыть";
            this.ubCancel.Click += new System.EventHandler(this.ubCancel_Click);
            // 
            // ubOK
            // 
            this.ubOK.ButtonStyle = Infragistics.Win.UIElementButtonStyle.WindowsXPCommandButton;
            this.ubOK.Location = new Point(315, 94);
            this.ubOK.Name = "ubOK";
            this.ubOK.Size = new Size(80, 20);
            this.ubOK.TabIndex = 0;
            this.ubOK.Text = "OK";
            this.ubOK.Click += new System.EventHandler(this.ubOK_Click);
            // 
            // ubSettings
            // 
            this.ubSettings.ButtonStyle = Infragistics.Win.UIElementButtonStyle.WindowsXPCommandButton;
            this.ubSettings.Location = new Point(315, 291);
            this.ubSettings.Name = "ubSettings";
            this.ubSettings.Size = new Size(80, 20);
            this.ubSettings.TabIndex = 4;
            this.ubSettings.TabStop = false;
            this.ubSettings.Text = "Настройки";
            this.ubSettings.Click += new System.EventHandler(this.ubSettings_Click);
            // 
            // ubParametrs
            // 
            this.ubParametrs.ButtonStyle = Infragistics.Win.UIElementButtonStyle.WindowsXPCommandButton;
            this.ubParametrs.Location = new Point(315, 146);
            this.ubParametrs.Name = "ubParametrs";
            this.ubParametrs.Size = new Size(80, 20);
            this.ubParametrs.TabIndex = 2;
            this.ubParametrs.Text = "Параметры";
            this.ubParametrs.Click += new System.EventHandler(this.ubParametrs_Click);
            // 
            // ubOpenSettings
            // 
            this.ubOpenSettings.ButtonStyle = Infragistics.Win.UIElementButtonStyle.WindowsXPCommandButton;
            this.ubOpenSettings.Location = new Point(315, 265);
            this.ubOpenSettings.Name = "ubOpenSettings";
            this.ubOpenSettings.Size = new Size(80, 20);
            this.ubOpenSettings.TabIndex = 3;
            this.ubOpenSettings.TabStop = false;
            this.ubOpenSettings.Text = "Загрузить...";
            this.ubOpenSettings.Visible = false;
            this.ubOpenSettings.Click += new System.EventHandler(this.ubOpenSettings_Click);
            // 
            // openFileDialog
            // 
            this.openFileDialog.Filter = "Настройки подключения (*.smcs)|*.smcs";
            // 
            // FormLogin
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = SystemColors.Control;
            this.ClientSize = new Size(404, 190);
            this.Controls.Add(this.ubParametrs);
            this.Controls.Add(this.ubOpenSettings);
            this.Controls.Add(this.ubSettings);
            this.Controls.Add(this.ubOK);
            this.Controls.Add(this.ubCancel);
            this.Controls.Add(this.usbLogin);
            this.Controls.Add(this.ugbServer);
            this.Controls.Add(this.ugbUser);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormLogin";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Регистрация";
            this.Load += new System.EventHandler(this.FormLogin_Load);
            this.FormClosing += new FormClosingEventHandler(this.FormLogin_FormClosing);
            this.ugbUser.EndInit();
            this.ugbUser.ResumeLayout(false);
            this.ugbUser.PerformLayout();
            this.utePassword.EndInit();
            this.uteUserName.EndInit();
            this.ugbServer.EndInit();
            this.ugbServer.ResumeLayout(false);
            this.ugbServer.PerformLayout();
            this.uteDataBase.EndInit();
            this.uteSqlServer.EndInit();
            this.uteAppServer.EndInit();
            this.ResumeLayout(false);

        }
        #endregion
    }
}
