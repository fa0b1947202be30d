namespace VALSANO.Web.SmartBudget.Forms
{
    partial class FormScannerInput
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            Infragistics.Win.UltraWinStatusBar.UltraStatusPanel statusPanel = new Infragistics.Win.UltraWinStatusBar.UltraStatusPanel();
            Infragistics.Win.UltraWinStatusBar.UltraStatusPanel progressPanel = new Infragistics.Win.UltraWinStatusBar.UltraStatusPanel();
            Infragistics.Win.UltraWinStatusBar.UltraStatusPanel periodPanel = new Infragistics.Win.UltraWinStatusBar.UltraStatusPanel();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormScannerInput));
            this.versionButton = new Infragistics.Win.Misc.UltraButton();
            this.inputButton = new Infragistics.Win.Misc.UltraButton();
            this.exitButton = new Infragistics.Win.Misc.UltraButton();
            this.outputText = new Infragistics.Win.UltraWinEditors.UltraTextEditor();
            this.statusBar = new Infragistics.Win.UltraWinStatusBar.UltraStatusBar();
            this.clearButton = new Infragistics.Win.Misc.UltraButton();
            this.ultraLabel1 = new Infragistics.Win.Misc.UltraLabel();
            this.applyButton = new Infragistics.Win.Misc.UltraButton();
            ((System.ComponentModel.ISupportInitialize)(this.outputText)).BeginInit();
            this.SuspendLayout();
            // 
            // versionButton
            // 
            this.versionButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.versionButton.ButtonStyle = Infragistics.Win.UIElementButtonStyle.Office2007RibbonButton;
            this.versionButton.Enabled = false;
            this.versionButton.Location = new System.Drawing.Point(358, 92);
            this.versionButton.Name = "versionButton";
            this.versionButton.Size = new System.Drawing.Size(103, 23);
            this.versionButton.TabIndex = 1;
            this.versionButton.Text = "Версия";
            this.versionButton.Click += new System.EventHandler(this.versionButton_Click);
            // 
            // inputButton
            // 
            this.inputButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.inputButton.ButtonStyle = Infragistics.Win.UIElementButtonStyle.Office2007RibbonButton;
            this.inputButton.Enabled = false;
            this.inputButton.Location = new System.Drawing.Point(358, 34);
            this.inputButton.Name = "inputButton";
            this.inputButton.Size = new System.Drawing.Size(103, 23);
            this.inputButton.TabIndex = 0;
            this.inputButton.Text = "Сканировать...";
            this.inputButton.Click += new System.EventHandler(this.inputButton_Click);
            // 
            // exitButton
            // 
            this.exitButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.exitButton.ButtonStyle = Infragistics.Win.UIElementButtonStyle.Office2007RibbonButton;
            this.exitButton.Location = new System.Drawing.Point(358, 150);
            this.exitButton.Name = "exitButton";
            this.exitButton.Size = new System.Drawing.Size(103, 23);
            this.exitButton.TabIndex = 3;
            this.exitButton.Text = "Выход";
            this.exitButton.Click += new System.EventHandler(this.exitButton_Click);
            // 
            // outputText
            // 
            this.outputText.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.outputText.DisplayStyle = Infragistics.Win.EmbeddableElementDisplayStyle.Office2007;
            this.outputText.Location = new System.Drawing.Point(12, 34);
            this.outputText.Multiline = true;
            this.outputText.Name = "outputText";
            this.outputText.ReadOnly = true;
            this.outputText.Scrollbars = System.Windows.Forms.ScrollBars.Both;
            this.outputText.Size = new System.Drawing.Size(340, 307);
            this.outputText.TabIndex = 4;
            this.outputText.TextChanged += new System.EventHandler(this.outputText_TextChanged);
            // 
            // statusBar
            // 
            this.statusBar.Location = new System.Drawing.Point(0, 347);
            this.statusBar.Name = "statusBar";
            statusPanel.Key = "status";
            statusPanel.SizingMode = Infragistics.Win.UltraWinStatusBar.PanelSizingMode.Automatic;
            statusPanel.WrapText = Infragistics.Win.DefaultableBoolean.False;
            progressPanel.Key = "progress";
            progressPanel.ProgressBarInfo.Label = "Кэширование";
            progressPanel.ProgressBarInfo.Maximum = 500;
            progressPanel.ProgressBarInfo.SegmentWidth = 1;
            progressPanel.ProgressBarInfo.Value = 50;
            progressPanel.Style = Infragistics.Win.UltraWinStatusBar.PanelStyle.Progress;
            progressPanel.Width = 300;
            periodPanel.Key = "period";
            periodPanel.SizingMode = Infragistics.Win.UltraWinStatusBar.PanelSizingMode.Automatic;
            periodPanel.ToolTipText = "Расчетный период";
            periodPanel.WrapText = Infragistics.Win.DefaultableBoolean.False;
            this.statusBar.Panels.AddRange(new Infragistics.Win.UltraWinStatusBar.UltraStatusPanel[] {
            statusPanel,
            progressPanel,
            periodPanel});
            this.statusBar.Size = new System.Drawing.Size(466, 23);
            this.statusBar.TabIndex = 9;
            this.statusBar.Text = "ultraStatusBar1";
            this.statusBar.ViewStyle = Infragistics.Win.UltraWinStatusBar.ViewStyle.Office2003;
            // 
            // clearButton
            // 
            this.clearButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.clearButton.ButtonStyle = Infragistics.Win.UIElementButtonStyle.Office2007RibbonButton;
            this.clearButton.Enabled = false;
            this.clearButton.Location = new System.Drawing.Point(358, 121);
            this.clearButton.Name = "clearButton";
            this.clearButton.Size = new System.Drawing.Size(103, 23);
            this.clearButton.TabIndex = 2;
            this.clearButton.Text = "Очистить";
            this.clearButton.Click += new System.EventHandler(this.clearButton_Click);
            // 
            // ultraLabel1
            // 
            this.ultraLabel1.Location = new System.Drawing.Point(12, 17);
            this.ultraLabel1.Name = "ultraLabel1";
            this.ultraLabel1.Size = new System.Drawing.Size(252, 16);
            this.ultraLabel1.TabIndex = 5;
            this.ultraLabel1.Text = "Протокол работы";
            // 
            // applyButton
            // 
            this.applyButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.applyButton.ButtonStyle = Infragistics.Win.UIElementButtonStyle.Office2007RibbonButton;
            this.applyButton.Enabled = false;
            this.applyButton.Location = new System.Drawing.Point(358, 63);
            this.applyButton.Name = "applyButton";
            this.applyButton.Size = new System.Drawing.Size(103, 23);
            this.applyButton.TabIndex = 10;
            this.applyButton.Text = "Принять...";
            this.applyButton.Click += new System.EventHandler(this.applyButton_Click);
            // 
            // FormScannerInput
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(466, 370);
            this.Controls.Add(this.applyButton);
            this.Controls.Add(this.ultraLabel1);
            this.Controls.Add(this.clearButton);
            this.Controls.Add(this.statusBar);
            this.Controls.Add(this.outputText);
            this.Controls.Add(this.exitButton);
            this.Controls.Add(this.inputButton);
            this.Controls.Add(this.versionButton);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimumSize = new System.Drawing.Size(400, 240);
            this.Name = "FormScannerInput";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Ввод платежных поручений через АПС-Ридер";
            this.Load += new System.EventHandler(this.FormScannerInput_Load);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormScannerInput_FormClosing);
            ((System.ComponentModel.ISupportInitialize)(this.outputText)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private Infragistics.Win.Misc.UltraButton versionButton;
        private Infragistics.Win.Misc.UltraButton inputButton;
        private Infragistics.Win.Misc.UltraButton exitButton;
        private Infragistics.Win.UltraWinEditors.UltraTextEditor outputText;
        private Infragistics.Win.UltraWinStatusBar.UltraStatusBar statusBar;
        private Infragistics.Win.Misc.UltraButton clearButton;
        private Infragistics.Win.Misc.UltraLabel ultraLabel1;
        private Infragistics.Win.Misc.UltraButton applyButton;
    }
}
