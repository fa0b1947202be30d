using System.Drawing;
using System;
using System.Data;
using System.Windows.Forms;
using Infragistics.Win;
using Infragistics.Win.UltraWinEditors;
using Infragistics.Win.UltraWinTree;
using Allabex.Reports;

namespace VALSANO.Web.SmartBudget.Forms
{
    public class FormNewReport : System.Windows.Forms.Form
	{

		//Form overrides dispose to clean up the component list.
		protected override void Dispose(bool disposing)
		{
			if (disposing) {
				if ((components != null)) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		//Required by the Windows Form Designer
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label lblTitle;
        private Infragistics.Win.UltraWinToolbars.UltraToolbarsManager utm;
        private System.Windows.Forms.Panel FormNewReport_Fill_Panel;
        private System.Windows.Forms.Panel pnControls;
        private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea _FormNewReport_Toolbars_Dock_Area_Left;
        private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea _FormNewReport_Toolbars_Dock_Area_Right;
        private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea _FormNewReport_Toolbars_Dock_Area_Top;
        private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea _FormNewReport_Toolbars_Dock_Area_Bottom;
        private System.Windows.Forms.Panel panel2;
        private Infragistics.Win.UltraWinTree.UltraTree uwTree;
        private Infragistics.Win.UltraWinEditors.UltraComboEditor SqueryVariant;

        public Allabex.Reports.ReportControls rc;
        private string m_squeryCode;
        public string user;
        public System.Data.DataTable groupTable1;
        public string gateLink;
        public int repGenFormat;

		//NOTE: The following procedure is required by the Windows Form Designer
		//It can be modified using the Windows Form Designer.  
		//Do not modify it using the code editor.
        [System.Diagnostics.DebuggerStepThrough()]
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            Infragistics.Win.UltraWinToolbars.UltraToolbar ultraToolbar1 = new Infragistics.Win.UltraWinToolbars.UltraToolbar("SqueryToolbar");
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SmartBudget.Forms.FormNewReport));
            this.lblTitle = new System.Windows.Forms.Label();
            this.utm = new Infragistics.Win.UltraWinToolbars.UltraToolbarsManager(this.components);
            this.FormNewReport_Fill_Panel = new System.Windows.Forms.Panel();
            this.panel2 = new System.Windows.Forms.Panel();
            this.SqueryVariant = new Infragistics.Win.UltraWinEditors.UltraComboEditor();
            this.uwTree = new Infragistics.Win.UltraWinTree.UltraTree();
            this.pnControls = new System.Windows.Forms.Panel();
            this._FormNewReport_Toolbars_Dock_Area_Left = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
            this._FormNewReport_Toolbars_Dock_Area_Right = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
            this._FormNewReport_Toolbars_Dock_Area_Top = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
            this._FormNewReport_Toolbars_Dock_Area_Bottom = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
            ((System.ComponentModel.ISupportInitialize)(this.utm)).BeginInit();
            this.FormNewReport_Fill_Panel.SuspendLayout();
            this.panel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.SqueryVariant)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.uwTree)).BeginInit();
            this.SuspendLayout();
            // 
            // lblTitle
            //
            this.lblTitle.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(35)))), ((int)(((byte)(77)))), ((int)(((byte)(186)))));
            this.lblTitle.Font = new System.Drawing.Font("Verdana", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lblTitle.ForeColor = System.Drawing.SystemColors.ControlLightLight;
            this.lblTitle.Location = new System.Drawing.Point(3, 0);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new System.Drawing.Size(675, 23);
            this.lblTitle.TabIndex = 0;
            this.lblTitle.Text = "Отчет";
            this.lblTitle.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.lblTitle.Click += new System.EventHandler(this.lblTitle_Click);

            // 
            // utm
            // 
            this.utm.DesignerFlags = 1;
            this.utm.DockWithinContainer = this;
            this.utm.DockWithinContainerBaseType = typeof(System.Windows.Forms.Form);
            this.utm.Style = Infragistics.Win.UltraWinToolbars.ToolbarStyle.Office2003;
            ultraToolbar1.DockedColumn = 0;
            ultraToolbar1.DockedRow = 0;
            ultraToolbar1.Text = "SqueryToolbar";
            this.utm.Toolbars.AddRange(new Infragistics.Win.UltraWinToolbars.UltraToolbar[] {
            ultraToolbar1});
            this.utm.ToolClick += new Infragistics.Win.UltraWinToolbars.ToolClickEventHandler(this.utm_ToolClick);
            // 
            // FormNewReport_Fill_Panel
            // 
            this.FormNewReport_Fill_Panel.Controls.Add(this.panel2);
            this.FormNewReport_Fill_Panel.Controls.Add(this.pnControls);
            this.FormNewReport_Fill_Panel.Controls.Add(this.lblTitle);
            this.FormNewReport_Fill_Panel.Cursor = System.Windows.Forms.Cursors.Default;
            this.FormNewReport_Fill_Panel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.FormNewReport_Fill_Panel.Location = new System.Drawing.Point(0, 26);
            this.FormNewReport_Fill_Panel.Name = "FormNewReport_Fill_Panel";
            this.FormNewReport_Fill_Panel.Size = new System.Drawing.Size(679, 415);
            this.FormNewReport_Fill_Panel.TabIndex = 0;
            this.FormNewReport_Fill_Panel.Paint += new System.Windows.Forms.PaintEventHandler(this.FormNewReport_Fill_Panel_Paint);
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.SqueryVariant);
            this.panel2.Controls.Add(this.uwTree);
            this.panel2.Location = new System.Drawing.Point(7, 25);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(266, 413);
            this.panel2.TabIndex = 0;
            this.panel2.Resize += new System.EventHandler(this.panel2_Resize);
            // 
            // SqueryVariant
            // 
            this.SqueryVariant.Location = new System.Drawing.Point(3, 3);
            this.SqueryVariant.Name = "SqueryVariant";
            this.SqueryVariant.Size = new System.Drawing.Size(258, 22);
            this.SqueryVariant.TabIndex = 0;
            this.SqueryVariant.Text = "Выбор варианта";
            this.SqueryVariant.SelectionChanged += new System.EventHandler(this.changeVariant);
            // 
            // uwTree
            // 
            this.uwTree.Location = new System.Drawing.Point(3, 29);
            this.uwTree.Name = "uwTree";
            this.uwTree.Size = new System.Drawing.Size(258, 364);
            this.uwTree.TabIndex = 5;
            this.uwTree.Click += new System.EventHandler(this.uwTree_Click);

            // 
            // pnControls
            // 
            this.pnControls.AutoScroll = true;
            this.pnControls.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pnControls.Location = new System.Drawing.Point(280, 25);
            this.pnControls.Name = "pnControls";
            this.pnControls.Size = new System.Drawing.Size(395, 393);
            this.pnControls.TabIndex = 1;

            // 
            // _FormNewReport_Toolbars_Dock_Area_Left
            // 
            this._FormNewReport_Toolbars_Dock_Area_Left.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this._FormNewReport_Toolbars_Dock_Area_Left.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(229)))), ((int)(((byte)(229)))), ((int)(((byte)(215)))));
            this._FormNewReport_Toolbars_Dock_Area_Left.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Left;
            this._FormNewReport_Toolbars_Dock_Area_Left.ForeColor = System.Drawing.SystemColors.ControlText;
            this._FormNewReport_Toolbars_Dock_Area_Left.Location = new System.Drawing.Point(0, 26);
            this._FormNewReport_Toolbars_Dock_Area_Left.Name = "_FormNewReport_Toolbars_Dock_Area_Left";
            this._FormNewReport_Toolbars_Dock_Area_Left.Size = new System.Drawing.Size(0, 415);
            this._FormNewReport_Toolbars_Dock_Area_Left.ToolbarsManager = this.utm;
            // 
            // _FormNewReport_Toolbars_Dock_Area_Right
            // 
            this._FormNewReport_Toolbars_Dock_Area_Right.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this._FormNewReport_Toolbars_Dock_Area_Right.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(229)))), ((int)(((byte)(229)))), ((int)(((byte)(215)))));
            this._FormNewReport_Toolbars_Dock_Area_Right.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Right;
            this._FormNewReport_Toolbars_Dock_Area_Right.ForeColor = System.Drawing.SystemColors.ControlText;
            this._FormNewReport_Toolbars_Dock_Area_Right.Location = new System.Drawing.Point(679, 26);
            this._FormNewReport_Toolbars_Dock_Area_Right.Name = "_FormNewReport_Toolbars_Dock_Area_Right";
            this._FormNewReport_Toolbars_Dock_Area_Right.Size = new System.Drawing.Size(0, 415);
            this._FormNewReport_Toolbars_Dock_Area_Right.ToolbarsManager = this.utm;
            // 
            // _FormNewReport_Toolbars_Dock_Area_Top
            // 
            this._FormNewReport_Toolbars_Dock_Area_Top.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this._FormNewReport_Toolbars_Dock_Area_Top.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(229)))), ((int)(((byte)(229)))), ((int)(((byte)(215)))));
            this._FormNewReport_Toolbars_Dock_Area_Top.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Top;
            this._FormNewReport_Toolbars_Dock_Area_Top.ForeColor = System.Drawing.SystemColors.ControlText;
            this._FormNewReport_Toolbars_Dock_Area_Top.Location = new System.Drawing.Point(0, 0);
            this._FormNewReport_Toolbars_Dock_Area_Top.Name = "_FormNewReport_Toolbars_Dock_Area_Top";
            this._FormNewReport_Toolbars_Dock_Area_Top.Size = new System.Drawing.Size(679, 26);
            this._FormNewReport_Toolbars_Dock_Area_Top.ToolbarsManager = this.utm;
            // 
            // _FormNewReport_Toolbars_Dock_Area_Bottom
            // 
            this._FormNewReport_Toolbars_Dock_Area_Bottom.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this._FormNewReport_Toolbars_Dock_Area_Bottom.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(229)))), ((int)(((byte)(229)))), ((int)(((byte)(215)))));
            this._FormNewReport_Toolbars_Dock_Area_Bottom.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Bottom;
            this._FormNewReport_Toolbars_Dock_Area_Bottom.ForeColor = System.Drawing.SystemColors.ControlText;
            this._FormNewReport_Toolbars_Dock_Area_Bottom.Location = new System.Drawing.Point(0, 441);
            this._FormNewReport_Toolbars_Dock_Area_Bottom.Name = "_FormNewReport_Toolbars_Dock_Area_Bottom";
            this._FormNewReport_Toolbars_Dock_Area_Bottom.Size = new System.Drawing.Size(679, 0);
            this._FormNewReport_Toolbars_Dock_Area_Bottom.ToolbarsManager = this.utm;
            // 
            // FormNewReport
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(679, 441);
            this.Controls.Add(this.FormNewReport_Fill_Panel);
            this.Controls.Add(this._FormNewReport_Toolbars_Dock_Area_Left);
            this.Controls.Add(this._FormNewReport_Toolbars_Dock_Area_Right);
            this.Controls.Add(this._FormNewReport_Toolbars_Dock_Area_Top);
            this.Controls.Add(this._FormNewReport_Toolbars_Dock_Area_Bottom);
            this.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "FormNewReport";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Настройки отчета";
            this.Load += new System.EventHandler(this.FormNewReport_Load);
            this.Shown += new EventHandler(FormNewReport_Shown);
            this.Resize += new System.EventHandler(this.FormNewReport_Resize);
            ((System.ComponentModel.ISupportInitialize)(this.utm)).EndInit();
            this.FormNewReport_Fill_Panel.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.SqueryVariant)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.uwTree)).EndInit();
            this.ResumeLayout(false);

        }
        #region " Windows Form Designer generated code "

        private int allLeft = 10;
        private int br = 10;
        private int tab = 25;
        private string lastActiveNode = "";

        public FormNewReport():base()
        {

		//This call is required by the Windows Form Designer.
			InitializeComponent();
        }

        #endregion
		private void FormNewReport_Load(object sender, System.EventArgs e)
		{
			if ("SQUERY_USER_VARIANT".Equals(m_squeryCode, StringComparison.InvariantCultureIgnoreCase))
			{
				SqueryVariant.Enabled = false;
				m_squeryCode = "SQUERY_USER";
			}
			else
			{
				SqueryVariant.Enabled = true;
			}
		}
		public void BuildToolbar(VALSANO.Web.SmartBudget.Classes.ToolBarManager toolBarManager)
		{
			toolBarManager.BuildToolBar(utm, 0);
		}
		public void Draw(Allabex.Reports.ReportControls rc1)
		{			
			rc = rc1;
			this.Text = rc.Title;
			lblTitle.Text = rc.Title;
			
			CreateLeftSide(true);
			CreateRightSide(false);

            string res = "";
            try
            {
                global::KSCommon.Services.ServerResult r = KSCommon.CommonUtils.GetDataSet("select dbo.get_val('NASTR_SERVER_REPORT_MODE','CASE_VALUE', 0)");
                if (r != null && r.S == true)
                {
                    global::KSCommon.Services.ServerQueryResult r1 = (global::KSCommon.Services.ServerQueryResult)r;
                    if (r1.D != null && ((System.Data.DataSet)r1.D).Tables.Count > 0 && ((System.Data.DataSet)r1.D).Tables[0].Rows.Count > 0 && ((System.Data.DataSet)r1.D).Tables[0].Columns.Count > 0 && ((System.Data.DataSet)r1.D).Tables[0].Rows[0][0] != System.DBNull.Value)
                    {
                        res = ((System.Data.DataSet)r1.D).Tables[0].Rows[0][0].ToString();
                        if (res != null && res != "")
                        {
                            if (!res.Contains("#"))
                            {
                                System.Windows.Forms.MessageBox.Show("Ошибка при построении настройки \"Формат генерируемых отчётов\".\r\nНекорректное значение настройки.\r\nУстанавливаем значение настройки по умолчанию.");
                                VALSANO.Web.SmartBudget.KSBase.ClientLogger.Error("Ошибка при построении настройки \"Формат генерируемых отчётов\".Некорректное значение настройки." + res);
                                res = "4#Excel#OpenOffice#HTML#На клиенте";
                            }
                            string nastr = res;
                            string nastr0 = res;

                            string ReportFormats = nastr.Substring(nastr0.Split('#')[0].Length + 1);
                            string[] ReportFormat = ReportFormats.Split('#');
                            if (repGenFormat == (int)Allabex.Repmaker.GenFormats.None)//чтобы не перезаписывать значение вдруг мы его уже перепровили из локального хранилища
                                repGenFormat = Convert.ToInt32(res.Split('#')[0]);
                        }
                    }
                }
            }
            catch (Exception e1)
            {
                System.Windows.Forms.MessageBox.Show("Ошибка при построении настройки \"Формат генерируемых отчётов\".");
                VALSANO.Web.SmartBudget.KSBase.ClientLogger.Error("Ошибка при построении настройки \"Формат генерируемых отчётов\"." + (res ?? ""), e1);
            }

			if(rc.Groups().Length > 0)
			{
				GetGroup();
			}
			Point readyPoint = getTop(pnControls);  

			//Set the dialog height
            this.Height = System.Math.Max(readyPoint.Y + pnControls.Top + 6 * br + utm.Toolbars[0].Height, panel2.Top + panel2.Height + 4 * br + utm.Toolbars[0].Height);
            this.Width = pnControls.Left + readyPoint.X + 20 + allLeft;
			
			if(System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Height-30 < this.Height)
				this.Height = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Height-30;
			if(System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Width-30 < this.Width)
				this.Width = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Width-30;
			
		}
    
        private void GetGroup()
        {
            global::KSCommon.Services.ServerGetResult sgr = global::KSCommon.Services.ServiceWrapper.GetService(VALSANO.Web.SmartBudget.KSCommon.SmartClientSettings.ConnectionString);
            if (sgr.S == false)
            {
                MessageBox.Show("Печать возможна только при установленной связи с сервером!");
                return;
            }

            string selectedGroupLink = "";
            string groupLink = "";
            foreach (ReportsGroup rg in rc.Groups())
            {
                selectedGroupLink = (rg.SelectedLink).ToString();
                groupLink = (rg.Link).ToString();
            }
            global::KSCommon.Services.ServerResult r = sgr.Service.GetGroup(VALSANO.Web.SmartBudget.KSCommon.SmartClientSettings.ConnectionString, selectedGroupLink, rc.Link.ToString(), groupLink);

            if (r.S != true)
            {
                VALSANO.Web.SmartBudget.KSBase.ClientLogger.Error("Ошибка на сервисе при получении группировки. " + r.L);
                return;
            }


            byte[] res = ((global::KSCommon.Services.ServerQueryResult)r).D as byte[];
            groupTable1 = (VALSANO.Web.SmartBudget.KSPrimary.Misc.UnPackData<System.Data.DataSet>(res)).Tables[0];
        }
		private void CreateRightSide(bool forceReDraw)
		{
			//	Если мы случайно попали необрабатываемую узел дважды, то ничего не делаем
			if(!forceReDraw)
			{
				if(uwTree.ActiveNode == null || uwTree.ActiveNode.Tag.ToString() == lastActiveNode || (uwTree.ActiveNode.Parent != null && uwTree.ActiveNode.Parent.Tag.ToString() == lastActiveNode))
				{
					return;
				}
			}

			if(pnControls.Controls.Count > 0)
			{
				if(!forceReDraw)
				{
				   saveControlValues();
				}
				//	Перерисовка	экрана параметров отчета
				pnControls.Controls.Clear();
			}				
			// Рисуем	список общих настроек
			if(uwTree.ActiveNode == null || uwTree.ActiveNode.Tag.ToString() == "CommonControl" || (uwTree.ActiveNode.Parent != null && uwTree.ActiveNode.Parent.Tag.ToString() == "CommonControl"))
			{
				foreach(ReportCommonControl rcc in rc.CommonControls())
				{
					//Создаем	контрол	и добавляем его	на панель
					CreateCommonControl(pnControls, rcc);
				}
				lastActiveNode = "CommonControl";
			}
			//	Рисуем	список иерархических отборов
			else if(uwTree.ActiveNode.Tag.ToString() == "Tree" || (uwTree.ActiveNode.Parent != null &&  uwTree.ActiveNode.Parent.Tag.ToString() == "Tree"))
			{
				foreach(Allabex.Reports.ReportTree rt in rc.Trees())
				{
					//	Создаем	контрол	и добавляем его	на панель
					CreateTree(pnControls, rt);
				}
				lastActiveNode = "Tree";
			}
			//	Список всех подключенных отборов
			else if(uwTree.ActiveNode.Tag.ToString() == "Otbor" || (uwTree.ActiveNode.Parent != null && uwTree.ActiveNode.Parent.Tag.ToString() == "Otbor" ))
			{
				foreach(Allabex.Reports.ReportOtbor ro in rc.Otbors())
				{
					//Создаем	контрол	и добавляем его	на панель
					CreateOtbor(pnControls, ro);
				}
				lastActiveNode = "Otbor";
			}
			else if(uwTree.ActiveNode.Tag.ToString() == "Group" || (uwTree.ActiveNode.Parent != null && uwTree.ActiveNode.Parent.Tag.ToString() == "Group"))
			{
                foreach(Allabex.Reports.ReportsGroup rg in rc.Groups())
				{
					//Создаем	контрол	и добавляем его	на панель
                    CreateGroup(pnControls, rg);
				}
				lastActiveNode = "Group";
			}
            //	 Дополнительные настройки
            else if (uwTree.ActiveNode.Tag.ToString() == "addNastr" || uwTree.ActiveNode.Tag.ToString() == "repGenFormat" || (uwTree.ActiveNode.Parent != null && uwTree.ActiveNode.Parent.Tag.ToString() == "addNastr"))
            {
                //из сервера читается - на экран выводится и потом, при сохранении, если было изменение, сохраняется локально
                Label lblMansize;
                lblMansize = new Label();
                initControl(lblMansize, 240, "Формат генерируемых отчетов", pnControls, null);
                
                //читаем из сервера формат
                global::KSCommon.Services.ServerResult r = KSCommon.CommonUtils.GetDataSet("select dbo.get_val('NASTR_SERVER_REPORT_MODE','CASE_VALUE', 0)");
                if (r != null && r.S == true)
                {
                    global::KSCommon.Services.ServerQueryResult r1 = (global::KSCommon.Services.ServerQueryResult)r;
                    if (r1.D != null && ((System.Data.DataSet)r1.D).Tables.Count > 0 && ((System.Data.DataSet)r1.D).Tables[0].Rows.Count > 0 && ((System.Data.DataSet)r1.D).Tables[0].Columns.Count > 0 && ((System.Data.DataSet)r1.D).Tables[0].Rows[0][0] != System.DBNull.Value)
                    {
                        string res = ((System.Data.DataSet)r1.D).Tables[0].Rows[0][0].ToString();
                        if (res != null && res != "")
                        {
                            if (!res.Contains("#"))
                                res = "4#Excel#OpenOffice#HTML#На клиенте";
                            string nastr = res;
                            string nastr0 = res;

                            string ReportFormats = nastr.Substring(nastr0.Split('#')[0].Length + 1);
                            string[] ReportFormat = ReportFormats.Split('#');

                            UltraComboEditor ddlrepGenFormat = new UltraComboEditor();

                            ddlrepGenFormat.Top = lblMansize.Top;
                            ddlrepGenFormat.Height = lblMansize.Height;
                            ddlrepGenFormat.Left = lblMansize.Left + lblMansize.Width + tab;
                            ddlrepGenFormat.Name = "repGenFormat";

                            foreach (string s in ReportFormat)
                            {
                                ddlrepGenFormat.Items.Add(s);
                            }
                            if (repGenFormat == (int)Allabex.Repmaker.GenFormats.None)//чтобы не перезаписывать значение вдруг мы его уже перепровили из локального хранилища
                            {
                                ddlrepGenFormat.SelectedIndex = Convert.ToInt32(res.Split('#')[0]) - 1;
                                repGenFormat = ddlrepGenFormat.SelectedIndex + 1;
                            }
                            else
                            { ddlrepGenFormat.SelectedIndex = repGenFormat - 1; }
                            if (pnControls.Width - ddlrepGenFormat.Left - allLeft > 150)
                            {
                                ddlrepGenFormat.Width = pnControls.Width - ddlrepGenFormat.Left - allLeft;
                            }
                            else
                            {
                                ddlrepGenFormat.Width = 150;
                            }

                            pnControls.Controls.Add(ddlrepGenFormat);
                            lastActiveNode = "repGenFormat";
                        }
                    }
                }
                else
                {
                    Allabex.Repmaker.Logger.Error("Ошибка получения формата генерируемого отчета");
                }
            }
            else
            {
                Allabex.Repmaker.Logger.Error("Ошибка получения формата генерируемого отчета");
            }
		}
        /// <summary>
        /// Сохраняем значения контролов
        /// </summary>
		public void saveControlValues()
		{
			switch(lastActiveNode)
			{
				case "CommonControl":
					saveCommonControls();
					break;
				case "Otbor":
					saveOtbors();
					break;
				case "Tree":
					saveTrees();
                    break;
                case "repGenFormat":
                    if (pnControls.Controls["repGenFormat"] != null)
                        repGenFormat = (pnControls.Controls["repGenFormat"] as UltraComboEditor).SelectedIndex + 1;
                    break;
				default:
					//ничего не делаем
					break;
			}
		}
		private void saveTrees()
		{
			foreach(Allabex.Reports.ReportTree rt in rc.Trees())
			{
				if(pnControls.Controls[rt.Code] != null)
				{
                    if ((pnControls.Controls[rt.Code] as UltraComboEditor).SelectedItem != null)
                        rt.SelectedLink = Convert.ToInt32((pnControls.Controls[rt.Code] as UltraComboEditor).SelectedItem.DataValue.ToString());
				}
			}
		}
		private void saveOtbors()
		{
			foreach(Allabex.Reports.ReportOtbor obj in rc.Otbors())
			{
				if(pnControls.Controls[obj.Code] != null)
				{
                    obj.SelectedLinks = ((pnControls.Controls[obj.Code] as UltraTextEditor).ButtonsRight[0].Tag as OtborArg).OtborArr;
				}
			}
		}
		private void saveCommonControls()
		{
			foreach(Allabex.Reports.ReportCommonControl rcc in rc.CommonControls())
			{
				switch(rcc.ControlType)
				{
					case "CHECKBOX":
                        if (pnControls.Controls[rcc.Code] != null)
                        {
                            //	Получаем	значение контрола
                            if ((pnControls.Controls[rcc.Code] as CheckBox).Checked == true)
                                rcc.Value = "Вкл."; 
                            else
                                rcc.Value = "Выкл."; 
                        }
						break;
					case "OPTIONGROUP":
						if(pnControls.Controls[rcc.Code] != null)
						{
                            //	Получаем	значение контрола
                            foreach (RadioButton rb in pnControls.Controls[rcc.Code].Controls)
                            {
                                if (rb.Checked == true)
                                    rcc.Value = rb.Text;
                            }
                        }
						break;
					case "COMBOBOX":
                        if (pnControls.Controls[rcc.Code] != null)
                        {
                            //	Получаем	значение контрола
                            if ((pnControls.Controls[rcc.Code] as UltraComboEditor).SelectedItem != null)
                                rcc.Value = (pnControls.Controls[rcc.Code] as UltraComboEditor).SelectedItem.DisplayText;
                        }
						break;
					case "DATEBOX":
                        if (pnControls.Controls[rcc.Code] != null)
                        {
                            //	Получаем	значение контрола
                            rcc.Value = (pnControls.Controls[rcc.Code] as DateTimePicker).Text;
                        }
						break;
					default:
                        if (pnControls.Controls[rcc.Code] != null) 
                        {
                            //	Получаем	значение контрола
                            rcc.Value = (pnControls.Controls[rcc.Code] as TextBox).Text;
                        }
                        break;
                }
			}
		}
		private void CreateGroup(System.Windows.Forms.Control fon, Allabex.Reports.ReportsGroup rg)
		{

			 Label lblName = new System.Windows.Forms.Label();
			 initControl(lblName, 350, rg.Name, fon, null);
			//Рисуем	дочернии	контролы
			//	Кнопка отбора	группы
            System.Windows.Forms.Button btn = new System.Windows.Forms.Button();
            btn.Top = lblName.Top;
            btn.Left = lblName.Left + lblName.Width + tab;
            btn.Height = lblName.Height;
            btn.Width = 100;
            btn.Text = "Отобрать...";
            btn.Name = "GROUP" + rg.Link;
            btn.Enabled = rg.Enabled;
            btn.Tag = rg.SelectedLink;
            btn.Click += new EventHandler(callGroupSelect);
            
			fon.Controls.Add(btn);
		}
        #region Utils
        private void initControl(System.Windows.Forms.Control ctrl, int width, string text, System.Windows.Forms.Control fon, string id)
        {
            ctrl.Top = getTop(fon).Y + br;
            ctrl.Left = allLeft;

            if (width != 0)
            {
                ctrl.AutoSize = false;
                ctrl.Width = width;
            }
            else
            {
                ctrl.AutoSize = true;                
            }
           
            ctrl.Text = text;

            if (id != null)
                ctrl.Name = id;

            fon.Controls.Add(ctrl);
        }
        #endregion

		private Point getTop(Control fon)
		{
			Point p = new Point();
			int top = 0; int left = 0; 
			Control last_control = null;
                foreach (Control c in fon.Controls)
                {
                    if (c.Top > top) 
                    {
                        top = c.Top;
                        last_control = c;
                    }
                    if (c.Left + c.Width > left)
                        left = c.Left + c.Width;
                }
                if (last_control != null)
                    top += last_control.Height;
			
			p.X = left;
			p.Y = top;
			return p;
		}
        
		private void callGroupSelect(object sender, EventArgs e)
		{
            //	Получаем	таблицу arrayGroup с группировками
			 DataTable arrayGroup = groupTable1;
			 if (arrayGroup == null)
				 return;
			
			 if(arrayGroup.Columns["link_up"] == null)
			 {
                 arrayGroup.Columns.Add("link_up");
                 arrayGroup.Rows[0]["link_up"] = (sender as System.Windows.Forms.Button).Name.Substring(5);
			 }
			 FormGroup fg = new FormGroup(arrayGroup);
			 if(fg.ShowDialog() == DialogResult.OK)
			 {
				 groupTable1 = fg.DsGroup.Tables["groupTable1"].Copy();
			 }
		}
        /// <summary>
        /// Создание контрола отбора
        /// </summary>
		private void CreateOtbor(Control fon, Allabex.Reports.ReportOtbor ro)
		{
			//Define	label 
            System.Windows.Forms.Label lblName = new System.Windows.Forms.Label();
			initControl(lblName, 250, ro.Name, fon, null);
				
			//Define	Textbox with Button 
			UltraTextEditor txBox = new UltraTextEditor();
			txBox.Top = lblName.Top;
			txBox.Left = lblName.Left + lblName.Width + tab;
			txBox.Height = lblName.Height;

			string text = "Не отобрано";
			if(ro.SelectedLinks.Length > 0)
			{
				string[] otb = ro.SelectedLinks.TrimEnd(',').Split(',');
				if(otb.Length > 0)
				{
                    text = String.Format("Отобрано элементов:{0}", otb.Length);
				}					
			}
			txBox.Text = text;
			txBox.Width = 200;
				
			EditorButton editBtn = new EditorButton();

			//добавляем изображение кнопке отбора
			setBtnImage(editBtn, "elipses");
			//Configure	editBtn
			editBtn.ButtonStyle = Infragistics.Win.UIElementButtonStyle.WindowsXPCommandButton;            
            OtborArg arg = new OtborArg(ro.DictCode, 
							            ro.Code, 
							            ro.Link.ToString(),
                                        ro.SelectedLinks,
                                        ro.Own);
            editBtn.Tag = arg;
			editBtn.Click += new EditorButtonEventHandler(CallDictionary_Click);
			txBox.ButtonsRight.Add(editBtn);
            txBox.Name = ro.Code;
            txBox.Enabled = ro.Enabled;

            txBox.ReadOnly = true;

            if (pnControls.Width - txBox.Left - allLeft > 150)
            {
                txBox.Width = pnControls.Width - txBox.Left - allLeft;
            }
            else
            {
                txBox.Width = 150;
            }
            fon.Controls.Add(txBox);
		}
        /// <summary>
        /// Создание контрола дерева
        /// </summary>
		private void CreateTree(System.Windows.Forms.Control fon, Allabex.Reports.ReportTree rt)
		{
            //Define	combo box 
            UltraComboEditor cb = new UltraComboEditor();
            initControl(cb, (int)(pnControls.Width * 0.9), rt.Name, fon, rt.Code);

			//Clear	list
			cb.Items.Clear();
            //Filling	cycle combo box listbox
            string[] listName = rt.ListNames;
            string[] listLink = rt.ListLinks;
            for (int i = 0; i < listName.Length; i++)
            {
                ValueListItem item = new ValueListItem(listLink[i], listName[i]);
                cb.Items.Add(item);
                if (listLink[i] == rt.SelectedLink.ToString())
                    cb.SelectedIndex = i;
            }
			
            cb.Enabled = rt.Enabled;

            if (pnControls.Width - cb.Left - allLeft > 150)
            {
                cb.Width = pnControls.Width - cb.Left - allLeft;
            }
            else
            {
                cb.Width = 150;
            }
		}
        /// <summary>
        /// Создание общих контролов
        /// </summary>
		private void CreateCommonControl(Control fon, Allabex.Reports.ReportCommonControl rcc)
		{
			switch(rcc.ControlType)
			{
				case "CHECKBOX":
					bool ch = false;
                    if (rcc.Value == "Вкл.")
                        ch = true; 

					CheckBox chb = new CheckBox();

                    initControl(chb, 0, rcc.Name, fon, rcc.Code);
                    chb.Checked = ch;
                    chb.Enabled = rcc.Enabled;
                    break;
				case "OPTIONGROUP":
					GroupBox plg = new GroupBox();
                    initControl(plg, 0, rcc.Name, fon, rcc.Code);

                    string[] arrStrrb = rcc.Source.Split(',');
                    plg.Enabled = rcc.Enabled;

					//Рисуем	радиокнопки		
					foreach(string sRb in arrStrrb)
				    {
                        RadioButton rb1 = new RadioButton();
				        rb1.Text = sRb;
					    if(rcc.Value == sRb) rb1.Checked = true;

					    rb1.Top = plg.Controls.Count * 20 + 20;
					    rb1.Left = allLeft;
					    rb1.AutoSize = true;
					    plg.Controls.Add(rb1);
                        if (pnControls.Width - plg.Left - allLeft > 150)
                        {
                            plg.Width = pnControls.Width - plg.Left - allLeft;
                        }
                        else
                        {
                            plg.Width = 150;
                        }
				    }
					break;
				case "COMBOBOX":
                    Label lblName1 = new Label();
                    initControl(lblName1, 240, rcc.Name, fon, null);

					UltraComboEditor cb = new UltraComboEditor();
					cb.Top = lblName1.Top;
					cb.Height = lblName1.Height;
                    cb.Left = lblName1.Left + lblName1.Width + tab;
					cb.Name = rcc.Code;

					string[] arrStrrb1 = rcc.Source.Split(',');
					int i = 0;
					foreach(string sRb in arrStrrb1)
				    {
                        cb.Items.Add(sRb);
						if(rcc.Value == sRb) cb.SelectedIndex = i; 				
						++i;
					}
					cb.Enabled = rcc.Enabled;

                    if (pnControls.Width - cb.Left - allLeft > 150)
                    {
                        cb.Width = pnControls.Width - cb.Left - allLeft;
                    }
                    else
                    {
                        cb.Width = 150;
                    }
				    fon.Controls.Add(cb);
					break;
				case "DATEBOX":
					Label lblNameDB = new Label();
                    initControl(lblNameDB, 150, rcc.Name, fon, null);

					DateTimePicker dateTimePicker1 = new DateTimePicker();
					dateTimePicker1.Name = rcc.Code;
					dateTimePicker1.Format = DateTimePickerFormat.Short;
					dateTimePicker1.Text = rcc.Value;
                    dateTimePicker1.Top = lblNameDB.Top;
                    dateTimePicker1.Left = lblNameDB.Left + lblNameDB.Width + tab;
                    dateTimePicker1.Width = 100;
					fon.Controls.Add(dateTimePicker1);
                    dateTimePicker1.Enabled = rcc.Enabled;
					break;
				default:
					//default	value EDITBOX или NUMERICBOX
					Label lblName = new Label();
                    initControl(lblName, 250, rcc.Name, fon, null);

					string valueType = rcc.ControlType;
					if (valueType.ToLower().Trim()=="editbox" || valueType.ToLower().Trim()=="numberbox")
						valueType= "textbox";

					switch(valueType.ToLower().Trim())
					{
                        case "textbox":
                            TextBox txBox = new TextBox();
                            txBox.Top = lblName.Top;
                            txBox.Left = lblName.Left + lblName.Width + tab;
                            txBox.Height = lblName.Height;
                            txBox.Text = rcc.Value;
                            txBox.Name = rcc.Code;
                            txBox.Enabled = rcc.Enabled;
                            if (pnControls.Width - txBox.Left - allLeft > 150)
                            {
                                txBox.Width = pnControls.Width - txBox.Left - allLeft;
                            }
                            else
                            {
                                txBox.Width = 150;
                            }
                            fon.Controls.Add(txBox);
                            break;
                        default:
                            break;
					}
					break;
			}
		}
		private void CreateLeftSide(bool ddlRedraw)
		{
			//	Перерисовка	экрана с	настройками
			if(ddlRedraw)
			{
			//	Перерисовка	комбо бокса	с вариантами
				UltraComboEditor cb = (UltraComboEditor) this.panel2.Controls["SqueryVariant"];
			//	разделение	функционала	
				if(rc.UseVariant == true)
				{
					//	отрисовка	варианта
					cb.Items.Clear();
					//	запоняем	комбо бокс данными и выставляем	тот вариант	который	мы достали из базы
					int selIndex = 0;
					foreach(Allabex.Reports.ReportVariant rv in rc.Variants())
					{
						ValueListItem item = new ValueListItem(rv.Link,rv.Name);
						cb.Items.Add(item);
						if(rv.Link == rc.getActiveVariant)
						{
							cb.SelectedIndex = selIndex;
						}
						selIndex++;
					}
				}
				else
				{
					//	Скрыть	поле варианта
					cb.Visible = false;
					uwTree.Top = cb.Top;
				}
			}
			this.uwTree.Nodes.Clear();
            //	Группа общих	настроек
            UltraTreeNode unitedControls, trees, otbors;
			if(rc.CommonControls().Length > 0)
			{
                unitedControls = new UltraTreeNode();
                unitedControls.Text = "Группа настроек";
                unitedControls.Tag = "CommonControl";
				unitedControls.Key = "CommonControl";
                this.uwTree.Nodes.Add(unitedControls);
				foreach(Allabex.Reports.ReportCommonControl rcc in rc.CommonControls())
				{
                    UltraTreeNode rccNode = new UltraTreeNode();
                    rccNode.Text = rcc.Name;
                    setNodeImage(rccNode, "SETTINGS");

					rccNode.Tag = rcc.Code;
					unitedControls.Nodes.Add(rccNode);

				}
			}
			//	Группа иерархических отборов
			if(rc.Trees().Length > 0)
			{
                trees = new UltraTreeNode();
				trees.Text = "Группа иерархических отборов";
				trees.Tag = "Tree";
				trees.Key = "Tree";
				this.uwTree.Nodes.Add(trees);
				foreach(Allabex.Reports.ReportTree rt in rc.Trees())
				{
                    UltraTreeNode rtNode = new UltraTreeNode();
					rtNode.Text = rt.Name;

                    //задаем изображение для узла
                    setNodeImage(rtNode, "tree");

					rtNode.Tag = rt.Code;
					trees.Nodes.Add(rtNode);
				}
			}
            //	Группа группировок и сортировок
            if (rc.Groups().Length > 0)
			{
                UltraTreeNode groups = new UltraTreeNode();
                groups.Text = "Группировка и сортировка" ;
				groups.Tag = "Group";
				groups.Key = "Group";
				this.uwTree.Nodes.Add(groups);
				//  -  упрощаем пока только группировку
				if(rc.Groups().Length > 0)
				{
                    UltraTreeNode rgTreeNode = new UltraTreeNode();
                    rgTreeNode.Text = (rc.Groups().GetValue(0) as ReportsGroup).Name;
                    setNodeImage(rgTreeNode, "groups");

                    rgTreeNode.Tag = "GROUP" + (rc.Groups().GetValue(0) as ReportsGroup).Link;
					groups.Nodes.Add(rgTreeNode);
				}
			}
            //	Группа отборов
            if(rc.Otbors().Length > 0)
			{
                otbors = new UltraTreeNode();
                otbors.Text = "Группа отборов";
				otbors.Tag = "Otbor";
				otbors.Key = "Otbor";
                this.uwTree.Nodes.Add(otbors);
                foreach (Allabex.Reports.ReportOtbor ro in rc.Otbors())
                {
                    UltraTreeNode roTreeNode = new UltraTreeNode();
                    roTreeNode.Text = ro.Name;
                    //задаем изображение для узла
                    if(ro.SelectedLinks == "")
                        setNodeImage(roTreeNode, "filter_off");
                    else
                    setNodeImage(roTreeNode, "filter_on");

                    roTreeNode.Tag = ro.Code;
                    roTreeNode.Key = ro.Code;
                    otbors.Nodes.Add(roTreeNode);
                }
			}
            //	 Дополнительные настройки
            UltraTreeNode expert;
            expert = new UltraTreeNode();
            expert.Text = "Дополнительные настройки";
            expert.Tag = "addNastr";
            expert.Key = "addNastr";
            this.uwTree.Nodes.Add(expert);

            UltraTreeNode uchest = new UltraTreeNode();
            uchest.Text = "Формат генерируемого отчета";
            uchest.Tag = "repGenFormat";
            uchest.Key = "repGenFormat";
            //задаем изображение для узла
            setNodeImage(uchest, "SETTINGS");

            expert.Nodes.Add(uchest);

            //	Раскрываем	всех для удобства
			this.uwTree.ExpandAll();
            this.uwTree.AutoSize = true;
			//	Сразу	устанавливаем	высоту дерева в	зависимости	от размера формы
            if (ddlRedraw == true)
            {
                this.panel2.Height = this.uwTree.Height + 2 * br;
            }
		}
        /// <summary>
        /// вешаем на узел изображение
        /// </summary>
        /// <param name="node"></param>
        /// <param name="imageName"></param>
        private void setNodeImage(UltraTreeNode node, string imageName)
        {
            try
            {
                Image img = VALSANO.Web.SmartBudget.KSBase.AssemblyHandler.GetImage(imageName);
                node.Override.NodeAppearance.Image = img;

                img = VALSANO.Web.SmartBudget.KSBase.AssemblyHandler.GetImage(imageName);
                node.Override.ExpandedNodeAppearance.Image = img;
            }
            catch (System.Exception e)
            {
                MessageBox.Show(String.Format("Ошибка установки изображения узлу дерева настроек отчета.\r\n{0}", e.Message), "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                VALSANO.Web.SmartBudget.KSBase.ClientLogger.Error("Ошибка установки изображения для узла дерева настроек отчета.", e);
            }
        }
        /// <summary>
        /// Вешаем на кнопку изображение
        /// </summary>
        /// <param name="btn"></param>
        /// <param name="imageName"></param>
        private void setBtnImage(EditorButton btn, string imageName)
        {
            //добавляем изображение кнопке отбора
            try
            {
                Image img = VALSANO.Web.SmartBudget.KSBase.AssemblyHandler.GetImage(imageName);
                btn.Appearance.Image = img;
            }
            catch (System.Exception e)
            {
                MessageBox.Show(String.Format("Ошибка установки изображения кнопке выбора отбора.\r\n{0}", e.Message), "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                VALSANO.Web.SmartBudget.KSBase.ClientLogger.Error("Ошибка установки изображения кнопке выбора отбора.", e);
            }
        }
        /// <summary>
        /// Изменение варианта:
        /// сохраняем текущий вариант
        /// получаем новый вариант
        /// прорисовка левой и правой частей формы нового варианта по настройкам
        /// </summary>
		private void changeVariant(object sender, EventArgs e)
		{
			VALSANO.Web.SmartBudget.KSBase.ClientLogger.Debug("Смена варианта");
            //	Меняем	вариант	
            if ((sender as Infragistics.Win.UltraWinEditors.UltraComboEditor).SelectedItem != null)
            {
                rc.setActiveVariant(((sender as Infragistics.Win.UltraWinEditors.UltraComboEditor).SelectedItem.DataValue).ToString());
            }

            //	Сохраняем текущий вариант
			saveControlValues();

            //	Сохраняем настройки отчета на сервере
            VALSANO.Web.SmartBudget.Classes.ReportManager reportManager = VALSANO.Web.SmartBudget.Classes.ReportManager.GetReportManager("", rc);
            global::KSCommon.Services.ServerGetResult sgr = global::KSCommon.Services.ServiceWrapper.GetService(VALSANO.Web.SmartBudget.KSCommon.SmartClientSettings.ConnectionString);
            if (sgr.S == false)
            {
                MessageBox.Show("Печать возможна только при установленной связи с сервером!");
                return;
            }

            reportManager.SaveReportSettings(sgr.Service);

			//	Получаем	значения выбранного варианта	
            System.Data.DataSet variantData = ReportClass.getReportVariant(rc.Link, rc.getActiveVariant, user);

            //	Устанавливаем	новый вариант	
			rc.ApplyVariant(variantData, user);
			
			//	Перерисовка	
			CreateLeftSide(false);
			CreateRightSide(true);
		}
		private void panel2_Resize(object sender, System.EventArgs e)
		{
			this.uwTree.Height = this.panel2.Height - this.uwTree.Top - br;
		}
		private void FormNewReport_Resize(object sender, System.EventArgs e)
		{
            pnControls.Width = this.Width - pnControls.Left - 2 * allLeft;
            foreach (Control cntrl in pnControls.Controls)
            {
                if (cntrl.GetType().ToString().ToLower() == "system.windows.forms.textbox")
                {
                    if (pnControls.Width - cntrl.Left - allLeft > 150)
                    {
                        cntrl.Width = pnControls.Width - cntrl.Left - allLeft;
                    }
                    else
                    {
                        cntrl.Width = 150;
                    }
                }
                if (cntrl.GetType().ToString().ToLower() == "system.windows.forms.groupbox")
                {
                    if (pnControls.Width - cntrl.Left - allLeft > 150)
                    {
                        cntrl.Width = pnControls.Width - cntrl.Left - allLeft;
                    }
                    else
                    {
                        cntrl.Width = 150;
                    }
                }
                if (cntrl.GetType().ToString().ToLower() == "infragistics.win.ultrawineditors.ultracomboeditor")
                {
                    if (pnControls.Width - cntrl.Left - allLeft > 150)
                    {
                        cntrl.Width = pnControls.Width - cntrl.Left - allLeft;
                    }
                    else
                    {
                        cntrl.Width = 150;
                    }
                }
                if (cntrl.GetType().ToString().ToLower() == "infragistics.win.ultrawineditors.ultratexteditor")
                {
                    if (pnControls.Width - cntrl.Left - allLeft > 150)
                    {
                        cntrl.Width = pnControls.Width - cntrl.Left - allLeft;
                    }
                    else
                    {
                        cntrl.Width = 150;
                    }
                }
            }
            panel2.Height = this.Height - panel2.Top - 4 * br - utm.Toolbars[0].Height;
            pnControls.Height = panel2.Height - br + panel2.Top - pnControls.Top;

            this.lblTitle.Width = this.Width;
		}
		private void uwTree_Click(object sender, EventArgs e)
		{
            CreateRightSide(false);
            Point readyPoint = getTop(pnControls);

            //Set the dialog height
            this.Height = System.Math.Max(readyPoint.Y + pnControls.Top + 6 * br + utm.Toolbars[0].Height, panel2.Top + panel2.Height + 4 * br + utm.Toolbars[0].Height);
            this.Width = pnControls.Left + readyPoint.X + 20 + allLeft;
            if (System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Height - 30 < this.Height)
                this.Height = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Height - 30;
            if (System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Width - 30 < this.Width)
                this.Width = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Width - 30;
        }

		private void CallDictionary_Click(object sender, System.EventArgs e)
		{

			OtborArg otborArg = (sender as EditorButton).Tag as OtborArg;
            VALSANO.Web.SmartBudget.DocumentClasses.Dictionary dictionary = VALSANO.Web.SmartBudget.DocumentClasses.Dictionary.PrepareDictionary(otborArg.dictCode, otborArg.OtborArr);
            dictionary.HandleDoubleClick = false;//чтобы при dblClick не закрывался справочник
            if (!dictionary.GetDictionaryWithProgress())
            {
                VALSANO.Web.SmartBudget.KSBase.ClientLogger.Error(String.Format("Не инициализированный справочник для отбора [{0}]", otborArg.dictCode));
                return;
            }
            if (otborArg.own != 0)
            {
                dictionary.CustomFilter = "OWN > 0";
                dictionary.Filtered = true;
            }
            dictionary.Show();
            string SelLinks = "";
            if (dictionary.SelectedLinks != null)
                SelLinks = String.Join(",", dictionary.SelectedLinks);
            else
                SelLinks = "";
			((sender as EditorButton).Tag as OtborArg).OtborArr = SelLinks;

            string text = "Не отобрано";
            if (SelLinks.Length > 0)
            {
                string[] otb = SelLinks.TrimEnd(',').Split(',');
                if (otb.Length > 0)
                {
                    text = String.Format("Отобрано элементов:{0}", otb.Length);
                }
            }
            pnControls.Controls[((sender as EditorButton).Tag as OtborArg).repCode].Text = text;
            // задаем изображ. для узла
            if (SelLinks == "")
                setNodeImage(uwTree.Nodes["Otbor"].Nodes[((sender as EditorButton).Tag as OtborArg).repCode], "filter_off");
            else
                setNodeImage(uwTree.Nodes["Otbor"].Nodes[((sender as EditorButton).Tag as OtborArg).repCode], "filter_on");
		}
        /// <summary>
        /// Событие нажатия на кнопки вызова модулей в тулбаре
        /// </summary>
        private void utm_ToolClick(object sender, Infragistics.Win.UltraWinToolbars.ToolClickEventArgs e)
        {
            Infragistics.Win.UltraWinToolbars.UltraToolbarsManager utm = sender as Infragistics.Win.UltraWinToolbars.UltraToolbarsManager;

            if (utm == null || e == null || e.Tool == null || VALSANO.Web.SmartBudget.KSPrimary.Misc.IsStringEmpty(e.Tool.Key))
            {
                MessageBox.Show("Ошибка вызова модуля.", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                VALSANO.Web.SmartBudget.KSBase.ClientLogger.Error("Ошибка вызова модуля, в кнопке не прописан код.");
                return;
            }

            if (utm.Tools[e.Tool.Key] == null)
            {
                MessageBox.Show("Ошибка вызова модуля.", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                VALSANO.Web.SmartBudget.KSBase.ClientLogger.Error(String.Format("Ошибка вызова модуля, не найдена кнопка. [{0}]", e.Tool.Key));
                return;
            }

            object pluginCallString = utm.Tools[e.Tool.Key].Tag;
            if (VALSANO.Web.SmartBudget.KSPrimary.Misc.IsStringEmpty(pluginCallString))
            {
                VALSANO.Web.SmartBudget.KSBase.ClientLogger.Debug("Не вызываем плагин, строка вызова плагина пуста.");
                MessageBox.Show("Ошибка вызова модуля.", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            string pluginCallStr = pluginCallString.ToString();

            if (pluginCallStr == "SmartBudget.Settings")
                pluginCallStr = "SmartBudget.ShowDocumentSettings";

            ExecutePlugin(pluginCallStr);
        }
        /// <summary>
        /// Выполнение Плагина
        /// </summary>
        private void ExecutePlugin(string pluginCallString)
        {
            //Читаем код плагина из строки вызова
            string pluginCode;
            VALSANO.Web.SmartBudget.KSBase.Utils.ExtractPluginArguments(pluginCallString, out pluginCode);

            //Получаем ссылку на интерфейс
            VALSANO.Web.SmartBudget.KSBase.IPluginInterface plugin = VALSANO.Web.SmartBudget.KSBase.AssemblyHandler.GetPluginInterface(pluginCode);
            VALSANO.Web.SmartBudget.KSBase.ClientLogger.Debug(String.Format("Получение интерфейса плагина [{0}].", pluginCode));

            if (plugin == null)
            {//ошибка, сборка не найдена или интерфейс не загружен
                VALSANO.Web.SmartBudget.KSBase.ClientLogger.Error(string.Format("Интерфейс не найден [{0}].", pluginCode));
                return;
            }

            try
            {
                //Получаем имя метода для вызова
                VALSANO.Web.SmartBudget.KSBase.CallParametersAttribute attr = VALSANO.Web.SmartBudget.KSBase.Utils.GetCallParameters(plugin);
                if (attr == null)
                {
                    MessageBox.Show("Ошибка получения параметров модуля.", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    VALSANO.Web.SmartBudget.KSBase.ClientLogger.Error(string.Format("Ошибка получения параметров модуля (CallParametersAttribute == null) [{0}].", pluginCode));
                    return;
                }

                //Запускаем плагин
                string[] plugArgs = attr.MethodParams.Split(',');
                object[] callParams = new object[plugArgs.Length];

                callParams[0] = this;//первый параметр - ссылка на родительскую форму
                if (attr.MethodParams.Trim() == "CODE")
                    callParams[0] = rc.Code;

                VALSANO.Web.SmartBudget.KSBase.ClientLogger.Debug(String.Format("Вызов плагина [{0}]", pluginCode));
                plugin.Execute(callParams);
            }
            catch (Exception e)
            {
                MessageBox.Show("Ошибка вызова модуля.", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                VALSANO.Web.SmartBudget.KSBase.ClientLogger.Error(string.Format("Ошибка вызова модуля [{0}].", pluginCallString), e);
            }
        }

        /// <summary>
        /// Обязательные отборы
        /// </summary>
        /// <returns></returns>
        public string getFirstRequiredNotChecked() 
        {
            string rpt_name = "";
            int rpt_value = -1;
            string rpt_code = "";
            string rpt_text = "";
            string SelectedLinks = "";
            foreach (Allabex.Reports.ReportOtbor obj in rc.Otbors())
            {
                if (obj.Required > -1)
                {
                    int rpt_type = (int)obj.Required;
                    if (rpt_type > rpt_value)
                    {
                        rpt_value = rpt_type;
                        rpt_code = obj.Code;
                        rpt_text = obj.Name;
                        SelectedLinks = obj.SelectedLinks;
                    }
                }
            }
            if (rpt_value == -1)
            {
                return rpt_name;
            }
            else
            {
                try
                {
                        UltraTextEditor txt = (pnControls.Controls[rpt_code] as UltraTextEditor);
                        if (txt != null)
                        {
                            OtborArg arg = (txt.ButtonsRight[0].Tag as OtborArg);
                            if (arg.OtborArr == "")
                            {
                                rpt_name = rpt_text;
                            }
                        }
                        else if (SelectedLinks == "")
                        {
                            rpt_name = rpt_text;
                        }
                }
                catch (Exception e)
                {
                    VALSANO.Web.SmartBudget.KSBase.ClientLogger.Warn(String.Format("Не удалось найти контрол отбора:{0}\r\n{1}", rpt_text, e.Message));
                }
                return rpt_name;
            }
        }

        private void FormNewReport_Fill_Panel_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
        {

        }

        private void lblTitle_Click(object sender, EventArgs e)
        {

        }
        private void FormNewReport_Shown(object sender, EventArgs e)
        {
        }
    }
}
