/*
 * Builds a report-parameter window at run time from a settings DataSet fetched from the server,
 * sends the chosen values back to get report data, and turns that data into documents through one
 * of two background pipelines. In interactive mode FormReport_Load stacks up to four generated
 * panels (settings controls, dictionary selections, an editable category tree, grouping) above a
 * create button. In hidden mode it skips the layout and runs the report at once. Exec_Report packs
 * control values, tree and grouping into a parameter array and starts bwGetRepData. Its completion
 * handler picks the template and output format, then starts either bwGenDBF followed by
 * bwCallExcl, or bwGenDll, whose completion opens the produced files. The workers and handlers
 * share reportData, templPos, repGenFormat, result and needClose, and whether dsReportSettings is
 * null decides at each step between re-enabling the button and closing the window.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Net;
using System.Windows.Forms;

using ICSharpCode.SharpZipLib.Zip;

using Infragistics.Win;
using Infragistics.Win.UltraWinTree;

using Allabex.CellConvert;
using Allabex.Repmaker;
using KSCommon.Services;

namespace VALSANO.Web.SmartBudget.Forms
{
    /// <summary>
    /// Generated report dialog; LoadBounds in the constructor and SaveBounds in FormClosing come
    /// from the BoundsStorableForm base and keep the window's position between openings.
    /// </summary>
    public class FormReport : VALSANO.Web.SmartBudget.Classes.BoundsStorableForm
    {
        /// <summary>
        /// Set only by bwGenDBF_DoWork when it catches InvalidOperationException; showErrNastr
        /// reads it to choose between the dll registration message and the generic settings
        /// message.
        /// </summary>
        private bool
            dllError = false;
        /// <summary>
        /// Output format code, GenFormats.None until BwGetRepData_RunWorkerCompleted reads the
        /// server setting. It is only overwritten while still None, so a form reuses the first
        /// format it read for every later run.
        /// </summary>
        private int
            repGenFormat = (int)GenFormats.None;
        /// <summary>
        /// Paths returned by Repmaker.ReportGenerate in bwGenDll_DoWork and opened in
        /// bwGenDll_RunWorkerCompleted; reset to null at the start of each generation, so a failed
        /// generation leaves it null.
        /// </summary>
        private List<string>
            result;
        
        /// <summary>
        /// Failure flag raised by the workers and by the template download code; completion
        /// handlers close the form when it is set and the form runs in hidden mode. Nothing in this
        /// class sets it back to false.
        /// </summary>
        private bool needClose = false;
        /// <summary>
        /// Row index into reportData's c_nastr table from which both generation workers read the
        /// template name; it is computed by the row scan in BwGetRepData_RunWorkerCompleted.
        /// </summary>
        private int templPos;
        /// <summary>
        /// Settings for the interactive form; null marks hidden mode, and nearly every handler
        /// branches on that to decide between re-enabling the button and closing the form.
        /// </summary>
        private DataSet
            dsReportSettings;
        /// <summary>
        /// Loads report data through the ObjectManager passed as its argument, off the UI thread.
        /// </summary>
        internal System.ComponentModel.BackgroundWorker
            bwGetRepData;
        /// <summary>
        /// First step of the DBF pipeline: exports data to DBF and makes sure the template, the
        /// MODULES folder and repmaker_h.xls exist locally.
        /// </summary>
        internal System.ComponentModel.BackgroundWorker
            bwGenDBF;
        /// <summary>
        /// Second step of the DBF pipeline, started only when bwGenDBF finished with a null Result.
        /// </summary>
        internal System.ComponentModel.BackgroundWorker
            bwCallExcl;
        /// <summary>
        /// Server response for the current run, written by BwGetRepData_DoWork; tables whose names
        /// start with data carry rows, the others (among them c_nastr) carry report settings.
        /// </summary>
        private DataSet reportData;
        /// <summary>
        /// Scrolling host for the generated panels, which later code finds by the names panel1 to
        /// panel4 and by the button name btnExecRep.
        /// </summary>
        internal System.Windows.Forms.Panel
            pnlContainer;

        /// <summary>
        /// Grouping chosen in FormGroup and renamed groupTable; while it is null, Exec_Report and
        /// bwGenDBF_DoWork fall back to the grouping table inside the settings.
        /// </summary>
        private DataTable
            groupTable1;

        /// <summary>
        /// Layout values in pixels: topPos is the running vertical offset inside panel1, panLength
        /// the default panel width, fontSize the assumed width of one character, btnHeight the row
        /// button height and panFreeSpace the gap around panels.
        /// </summary>
        private int
            topPos = 0,
            panLength = 600,
            fontSize = 8,
            btnHeight = 30,
            panFreeSpace = 15;

        /// <summary>
        /// Non-modal wait message; each completion handler closes it first and, when it starts
        /// another worker, shows a new one.
        /// </summary>
        private FormMessage
            fmProgress;

        // ReSharper disable InconsistentNaming
        private string
            repCode = "",
            links = "",
            repLink = "";
        // ReSharper restore InconsistentNaming

        private System.ComponentModel.IContainer
            components;
        /// <summary>
        /// Generates the report through Repmaker in the format passed as its argument; no progress
        /// reporting is enabled for it.
        /// </summary>
        internal System.ComponentModel.BackgroundWorker
            bwGenDll;

        /// <summary>
        /// Cleared when the settings could not be loaded so the caller can avoid showing an empty
        /// form; construction still completes.
        /// </summary>
        public bool correct = true;
        
        /// <summary>
        /// Two modes are chosen by repName. A non-empty name loads the settings and titles the
        /// window with it; an empty name keeps code and gateLink for a direct run with no settings
        /// at all.
        /// </summary>
        public FormReport(string gateLink, string repName, string code)
        {
            InitializeComponent();

            // Interactive mode: the settings drive the whole layout in FormReport_Load.
            if(!VALSANO.Web.SmartBudget.KSPrimary.Misc.IsStringEmpty(repName))
            {
                dsReportSettings = getReportSettingsList(gateLink, repName);
                // A null result is reported and flagged, but the form is still built, so
                // FormReport_Load then takes the hidden-mode branch with an empty repCode.
                if (dsReportSettings == null)
                {
                    KSBase.ClientLogger.Error("Ошибка при получени настроек отчета");
                    MessageBox.Show("Ошибка при получени настроек отчета", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    correct = false;
                }
                Text = repName;
            }
            else
            {
                // Hidden mode: dsReportSettings stays null, which every later handler treats as
                // the signal to close the form when the run ends or fails.
                dsReportSettings = null;
                // repCode and links feed the ReportArg that FormReport_Load builds for the
                // immediate run; repLink stays empty in this mode because getReportSettingsList is
                // not called.
                repCode = code;
                links = gateLink;
                
                // The form is made invisible, minimised and kept out of the taskbar so only the
                // progress messages and the produced document are seen.
                Opacity = 0;
                WindowState = FormWindowState.Minimized;
                ShowInTaskbar = false;
            }

            // Restores the stored window bounds before the form is shown; FormReport_FormClosing
            // saves them again.
            LoadBounds();
        }

        /// <summary>
        /// Asks the server for the report's settings through a ReportManager keyed by report_ plus
        /// the gate link, passing gate link, report name and current user name. Returns null when
        /// no ObjectManager is prepared or the load does not yield a DataSet.
        /// </summary>
        private DataSet getReportSettingsList(string gateLink, string repName)
        {
            DataSet ds = null;
            string[] pars = new string[3];
            pars[0] = gateLink;
            pars[1] = repName;
            pars[2] = KSCommon.SmartClientSettings.UserName;

            // The manager key and the three parameters identify the settings request; Exec_Report
            // builds its data request the same way with a different key.
            var reportManager = Classes.ReportManager.GetReportManager("report_" + gateLink, pars);
            var om = Service.ObjectManager.PrepareManager(reportManager);
            if (om != null)
            {
                // ForceDownload is set before Load, as in Exec_Report.
                om.ForceDownload = true;
                ds = om.Load() as DataSet;
                // A non-DataSet result is treated as a lost connection, hence the message asking
                // for a server link before printing.
                if (ds == null)
                {
                    MessageBox.Show("Печать возможна только при установленной связи с сервером!");
                }
            }
            // repLink is stored even when loading failed; every ReportArg built later carries it
            // as its last argument.
            repLink = gateLink;

            return ds;
        }

        /// <summary>
        /// Adds panel4 for grouping when the settings contain an SQUERY_GROUP object. It goes under
        /// the lowest existing panel among panel3, panel2 and panel1, or at the top left when none
        /// exists, and holds one label with the group name and a '...' button that opens FormGroup.
        /// </summary>
        void createGroup(DataSet ds, int length)
        {
            // Only the first SQUERY_GROUP row is used for the label text and the link.
            DataRow[] dr = ds.Tables[0].Select("obj_code='SQUERY_GROUP'");
            if (dr.Length > 0)
            {
                Panel p = new Panel();
                p.BorderStyle = BorderStyle.Fixed3D;
                if (pnlContainer.Controls["panel3"] != null)
                {
                    p.Top = pnlContainer.Controls["panel3"].Top + pnlContainer.Controls["panel3"].Height + panFreeSpace;
                    p.Left = pnlContainer.Controls["panel3"].Left;
                }
                else if (pnlContainer.Controls["panel2"] != null)
                {
                    p.Top = pnlContainer.Controls["panel2"].Top + pnlContainer.Controls["panel2"].Height + panFreeSpace;
                    p.Left = pnlContainer.Controls["panel2"].Left;
                }
                else if (pnlContainer.Controls["panel1"] != null)
                {
                    p.Top = pnlContainer.Controls["panel1"].Top + pnlContainer.Controls["panel1"].Height + panFreeSpace;
                    p.Left = pnlContainer.Controls["panel1"].Left;
                }
                else
                {
                    p.Top = panFreeSpace;
                    p.Left = 10;
                }
                // Room for the rows plus one and a gap: one matching row gives (1 + 1) * 30 + 15 =
                // 75 pixels; AutoSize lets the panel grow past that.
                p.Height = (dr.Length + 1) * btnHeight + panFreeSpace;
                p.Width = panLength;
                p.Name = "panel4";
                p.AutoSize = true;
                pnlContainer.Controls.Add(p);

                Control fon = p;
                Label l = new Label();
                l.Text = " " + dr[0]["name"].ToString() + " ";
                // Width estimate of 8 pixels per character plus 20, so a label of 10 characters
                // (with its padding spaces) is 100 pixels wide.
                l.Width = l.Text.Length * fontSize + 20;
                // The new panel has no controls yet, so Count / 3 is 0 and the label sits at 15;
                // the button added next sees Count 1, still row 0, and sits at 10.
                l.Top = ((int)(Math.Truncate(((double)fon.Controls.Count)/3)))*(btnHeight + 5) + 15;
                l.Left = 10;
                fon.Controls.Add(l);

                const string caption = "...";

                Button b = new Button();
                b.Text = caption;
                // The three-character caption gives 3 * 8 + 20 = 44 pixels.
                b.Width = b.Text.Length*fontSize + 20;
                b.Height = btnHeight;
                b.Top = ((int) (Math.Truncate(((double) fon.Controls.Count)/3)))*(btnHeight + 5) + 10;
                b.Left = l.Left + l.Width + 20;
                // The name is "GROUP" plus the group link. groupButton_Click strips the 5-character
                // prefix to recover the link.
                b.Name = "GROUP" + dr[0]["link"];
                // The Tag starts as the settings GroupTable; groupButton_Click replaces it with
                // the user's grouping so reopening the dialog shows the last choice.
                b.Tag = dsReportSettings.Tables["GroupTable"];
                b.Click += groupButton_Click;
                fon.Controls.Add(b);
            }
        }

        /// <summary>
        /// Opens FormGroup on the table in the button's Tag. On OK the returned groupTable1 is
        /// copied into the field and into the Tag, and renamed groupTable, so Exec_Report sends the
        /// new grouping and the next click edits it.
        /// </summary>
        void groupButton_Click(object sender, EventArgs e)
        {
            DataTable dt = (sender as Button).Tag as DataTable;
            // The link_up column is added only once, and only row 0 receives the group link.
            if (dt.Columns["link_up"] == null)
            {
                dt.Columns.Add("link_up");
                dt.Rows[0]["link_up"] = ((Button) sender).Name.Substring(5);
            }
            FormGroup ff = new FormGroup(dt);
            if (ff.ShowDialog() == DialogResult.OK)
            {
                // A copy is taken so later edits inside FormGroup's DataSet do not reach the
                // stored grouping.
                groupTable1 = ff.DsGroup.Tables["groupTable1"].Copy();
                (sender as Button).Tag = groupTable1;
                ((DataTable) (sender as Button).Tag).TableName = "groupTable";
            }
        }

        #region ***Подготовка ***************************************************************
        /// <summary>
        /// Interactive mode builds the layout from the settings; hidden mode starts the report
        /// immediately with a ReportArg built from the constructor's code and links.
        /// </summary>
        private void FormReport_Load(object sender, EventArgs e)
        {
            if (dsReportSettings != null)
            {
                // At least two tables are needed because the builders read objects from Tables[0]
                // and their properties from Tables[1]; otherwise showErrNastr reports the error
                // and closes the form.
                if (dsReportSettings.Tables.Count > 1 && dsReportSettings.Tables[0].Rows.Count > 0)
                {
                    // The first object's code decides between the SQUERY layout (true) and the
                    // QUERY layout (false) for the settings and selection builders.
                    bool bType = dsReportSettings.Tables[0].Rows[0]["OBJ_CODE"].ToString().StartsWith("SQUERY_");
                    // Order matters: each builder positions its panel under the panels built
                    // before it, createTree needs panel2, and createButton goes under whichever
                    // panel is lowest.
                    createCommonControl(dsReportSettings, bType, panLength);
                    createOtbors(dsReportSettings, bType, panLength);
                    createTree(dsReportSettings, bType, panLength);
                    createGroup(dsReportSettings, panLength);
                    // The report's own object is the row of class SQUERY_CLASS, with QUERY_CLASS
                    // as the fallback; its OBJ_CODE becomes repCode.
                    DataRow[] drTabl =
                        dsReportSettings.Tables[0].Select("[CLASS_CODE]='SQUERY_CLASS'");
                    if (drTabl.Length == 0)
                    {
                        drTabl = dsReportSettings.Tables[0].Select("[CLASS_CODE]='QUERY_CLASS'");
                    }
                    repCode = drTabl[0]["OBJ_CODE"].ToString();
                    createButton(repCode);
                }
                else
                {
                    showErrNastr();
                }
            }
            else
            {

                // The button is never added to the form; it only carries the ReportArg in its Tag
                // because Exec_Report reads its arguments from the sender's Tag.
                Button button = new Button();
                string pathDbf = Service.Mapper.DBFPath;

                // links is the gate link from the constructor, so it is non-empty and Exec_Report
                // skips reading controls that do not exist in this mode.
                ReportArg ra = new ReportArg(VALSANO.Web.SmartBudget.KSCommon.SmartClientSettings.UserName,
                                             VALSANO.Web.SmartBudget.KSCommon.SmartClientSettings.ConnectionString,
                                             repCode,
                                             links,
                                             Service.Mapper.ReportsPath,
                                             pathDbf, null, null, repLink);
                button.Tag = ra;
                Exec_Report(button, null);
            }
        }        
        #endregion

        #region ***Дерево категорий*******************************************************************
        /// <summary>
        /// Flattens the category tree into a table with columns Link, Checked, Name, Record,
        /// Link_self, Link_up and Orders. Each level's elements are written before the level
        /// itself, so a root A with children a1 and a2 yields rows a1, a2, A. Only two levels are
        /// read.
        /// </summary>
        private DataTable getTree(UltraTree ut)
        {
            DataTable result = new DataTable("Tree");
            result.Columns.Add("Link");
            result.Columns.Add("Checked");
            result.Columns.Add("Name");
            result.Columns.Add("Record");
            result.Columns.Add("Link_self");
            result.Columns.Add("Link_up");
            result.Columns.Add("Orders");
            foreach (UltraTreeNode utn in ut.Nodes)
            {
                foreach (UltraTreeNode utnn in utn.Nodes)
                {
                    addRow(result, utnn);
                }
                addRow(result, utn);
            }
            return result;
        }

        /// <summary>
        /// Fills one row from a node: key, check state, text, Tag as Record, parent key, the tree's
        /// Tag and, for roots only, the position among roots.
        /// </summary>
        private void addRow(DataTable result, UltraTreeNode utn)
        {
            object[] obj = new object[7];
            obj[0] = utn.Key;

            // The check state is encoded as 1, 0 or -1, the same codes createTree reads back, so
            // an element toggled by invert is sent as -1.
            switch (utn.CheckedState)
            {
                case CheckState.Checked:
                    obj[1] = 1;
                    break;
                case CheckState.Unchecked:
                    obj[1] = 0;
                    break;
                case CheckState.Indeterminate:
                    obj[1] = -1;
                    break;
            }

            obj[2] = utn.Text;
            // An element points to its level through Link_self and has no Orders; a level has no
            // Link_self and records its index, so reordering by upLevel or downLevel reaches the
            // server.
            if (utn.Parent != null)
            {
                obj[3] = utn.Tag;
                obj[4] = utn.Parent.Key;
                obj[6] = null;
            }
            else
            {
                obj[3] = utn.Tag;
                obj[4] = null;
                obj[6] = utn.Index;
            }
            // Link_up is the same value for every row: the tree's Tag, taken from the first
            // TreeSelectedItems row in createTree.
            obj[5] = utn.Control.Tag;
            result.Rows.Add(obj);
        }

        /// <summary>
        /// Builds panel3 with an editable UltraTree from the TreeSelectedItems table, placed under
        /// panel2, which therefore has to exist whenever that table is present.
        /// </summary>
        private void createTree(DataSet dsReportSettings, bool tp, int panLength)
        {
            if (dsReportSettings.Tables["TreeSelectedItems"] != null)
            {
                Panel p = new Panel();
                p.Top = pnlContainer.Controls["panel2"].Top + pnlContainer.Controls["panel2"].Height + panFreeSpace;
                p.Left = pnlContainer.Controls["panel2"].Left;
                UltraTree ut = new UltraTree();
                // The tree remembers the first row's link_up so getTree can write it into every
                // exported row.
                if (dsReportSettings.Tables["TreeSelectedItems"].Rows.Count>0)
                { ut.Tag = dsReportSettings.Tables["TreeSelectedItems"].Rows[0]["link_up"]; }
                foreach (DataRow dr in dsReportSettings.Tables["TreeSelectedItems"].Rows)
                {
                    // Node key is the row's link and the Tag its record; both return unchanged
                    // through getTree.
                    UltraTreeNode utn = new UltraTreeNode(dr["link"].ToString(), dr["name"].ToString());
                    utn.Tag = dr["record"];
                    utn.Override.NodeStyle = NodeStyle.CheckBox;
                    // Maps the stored codes back to check states; anything other than 0, 1 or -1
                    // shows as unchecked.
                    switch (dr["checked"].ToString())
                    {
                        case "0":
                            utn.CheckedState = CheckState.Unchecked;
                            break;
                        case "1":
                            utn.CheckedState = CheckState.Checked;
                            break;
                        case "-1":
                            utn.CheckedState = CheckState.Indeterminate;
                            break;
                        default:
                            utn.CheckedState = CheckState.Unchecked;
                            break;

                    }

                    // Rows without link_self become levels that can be renamed in place; other
                    // rows are hung under the level whose key equals their link_self, so a level's
                    // row has to come before the rows of its elements.
                    if (dr["link_self"] == DBNull.Value)
                    {
                        utn.Override.LabelEdit = DefaultableBoolean.True;
                        ut.Nodes.Add(utn); 

                    }
                    else
                    {
                        ut.Nodes[dr["link_self"].ToString()].Nodes.Add(utn);
                    }
                }

                ut.Width = panLength;
                // Click is used for right clicks; treeRightClick casts the event args to
                // MouseEventArgs and ignores other buttons.
                ut.Click += treeRightClick;
                ut.Name = "ReportTree";
                p.Controls.Add(ut);
                p.Name = "panel3";
                p.AutoSize = true;
                pnlContainer.Controls.Add(p);
            }
        }

        /// <summary>
        /// Builds a context menu for what was right-clicked. A level gets level commands, an
        /// element gets element commands including invert, and empty space gets only new level and
        /// add element. The menu's Tag holds the clicked node or the tree, and every menu handler
        /// reads its target back through ((ContextMenu)item.Parent).Tag.
        /// </summary>
        void treeRightClick(object sender, EventArgs e)
        {
            MouseEventArgs me = (MouseEventArgs) e;
            if (me.Button == MouseButtons.Right)
            {
                ContextMenu cm = new ContextMenu();

                // A null node means the click landed on empty space in the tree.
                UltraTreeNode utn = ((UltraTree)sender).GetNodeFromPoint(me.Location);
            
                if (utn != null)
                {
                    if(utn.Parent==null)
                    {
                        cm.MenuItems.Clear();
                        cm.MenuItems.Add("Новый уровень", newLevel);
                        cm.MenuItems.Add("Переименовать", rename);
                        cm.MenuItems.Add("Удалить", delete);
                        cm.MenuItems.Add("Добавить элемент", addElem);
                        cm.MenuItems.Add("Перенести элементы в другой уровень", moveItems);
                        cm.MenuItems.Add("Скопировать элементы в другой уровень", copyItems);
                        cm.MenuItems.Add("Переместить уровень вверх", upLevel);
                        cm.MenuItems.Add("Переместить уровень вниз", downLevel);
                    
                    
                        cm.Tag = utn;

                        cm.Show(((UltraTree)sender), me.Location);
                    }
                    else
                    {
                        cm.MenuItems.Clear();
                        cm.MenuItems.Add("Новый уровень", newLevel);
                        cm.MenuItems.Add("Удалить", delete);
                        cm.MenuItems.Add("Добавить элемент", addElem);
                        cm.MenuItems.Add("Перенести элемент в другой уровень", moveItem);
                        cm.MenuItems.Add("Скопировать элемент в другой уровень", copyItem);
                        cm.MenuItems.Add("Инвертировать сумму по этому элементу", invert);

                        cm.Tag = utn;

                        cm.Show(((UltraTree)sender), me.Location);
                    }
                }
                else
                {
                    cm.MenuItems.Clear();


                    cm.MenuItems.Add("Новый уровень", newLevel);
                    cm.MenuItems.Add("Добавить элемент", addElem);

                    // For empty space the tree itself is the target, found again through the names
                    // panel3 and ReportTree.
                    cm.Tag = ((UltraTree)pnlContainer.Controls["panel3"].Controls["ReportTree"]);

                    cm.Show(((UltraTree)sender), me.Location);
                }
            }
        }

        /// <summary>
        /// Adds a checked, renameable root node captioned Новый уровень under a random numeric key,
        /// with the Record of the first TreeCaption row as its Tag. Whether the menu target is the
        /// tree or a node, the node is added to the tree's root collection, so the new node is
        /// always a level.
        /// </summary>
        void newLevel(object sender, EventArgs e)
        {
           bool b=false;
           Random rnd = new Random();
            do
            {
                try
                {
                    // Keys are random numbers as text; when adding throws, the loop tries again
                    // with another number.
                    string s = rnd.Next().ToString();

                    UltraTreeNode utn = new UltraTreeNode(s, "Новый уровень");
                    utn.Override.NodeStyle = NodeStyle.CheckBox;
                    utn.CheckedState = CheckState.Checked;
                    utn.Override.LabelEdit = DefaultableBoolean.True;
                    utn.Tag = dsReportSettings.Tables["TreeCaption"].Rows[0]["Record"].ToString();

                    if (((ContextMenu) ((MenuItem) sender).Parent).Tag.GetType() == typeof (UltraTree))
                    {
                        ((UltraTree) ((ContextMenu) ((MenuItem) sender).Parent).Tag).Nodes.Add(utn);
                    }
                    else
                    {
                        ((UltraTreeNode) ((ContextMenu) ((MenuItem) sender).Parent).Tag).Control.Nodes.Add(utn);
                    }
                    b = false;

                }
                catch
                {
                    // A retry happens only while a TreeCaption row exists; without one the Tag
                    // lookup itself throws every time, and retrying would never end.
                    b = dsReportSettings.Tables["TreeCaption"] != null &&
                        dsReportSettings.Tables["TreeCaption"].Rows.Count > 0;
                }
            } while (b);
        }

        /// <summary>
        /// Adds elements to a level. Without a GetMask table the user picks items from a dictionary
        /// built over TreePossibleItems; with it, one placeholder element is added and put into
        /// edit mode so the user types a mask.
        /// </summary>
        void addElem(object sender, EventArgs e)
        {
            string[] pos;

            if (dsReportSettings.Tables["GetMask"] == null)
            {
                // An empty document schema is enough here because the dictionary's data is
                // replaced with a copy of the possible items.
                VALSANO.Web.SmartBudget.DocumentClasses.Dictionary dictionary = VALSANO.Web.SmartBudget.DocumentClasses.Dictionary.PrepareDictionary("", VALSANO.Web.SmartBudget.DocumentClasses.DocumentSchema.GetEmptySchema("record"));
                dictionary.DictionaryViewData = new DataSet("Dict");
                dictionary.DictionaryViewData.Tables.Add(dsReportSettings.Tables["TreePossibleItems"].Copy());

                FormDictionary fd = new FormDictionary(dictionary);

                fd.ShowDialog();

                string val = fd.ReturnLinks;
                // ReturnLinks is a comma list of link=name pairs, so 12=A,15=B becomes two
                // elements with Tags 12 and 15 and captions A and B.
                pos = val.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            }
            else
            {
                pos = new string[1];
                // Placeholder pair: link 0 with the caption asking for a mask.
                pos[0] = "0=Введите маску";
            }

            {
                UltraTreeNode pnd;
                // The level receiving the elements is a freshly made level when the click was on
                // empty space, the clicked level, or the level owning the clicked element.
                if (((ContextMenu) ((MenuItem) sender).Parent).Tag.GetType() == typeof (UltraTree))
                {
                    // newLevel appends the new level at the end of the root collection, so the
                    // last root node is the one just created.
                    newLevel(sender, e);
                    pnd =
                        ((UltraTree) ((ContextMenu) ((MenuItem) sender).Parent).Tag).Nodes[
                            ((UltraTree) ((ContextMenu) ((MenuItem) sender).Parent).Tag).Nodes.Count - 1];
                }
                else if (((UltraTreeNode) ((ContextMenu) ((MenuItem) sender).Parent).Tag).Parent == null)
                {
                    pnd = (UltraTreeNode) ((ContextMenu) ((MenuItem) sender).Parent).Tag;
                }
                else
                {
                    pnd = ((UltraTreeNode) ((ContextMenu) ((MenuItem) sender).Parent).Tag).Parent;
                }


                foreach (string val in pos)
                {
                    // The pair splits at the first '=', so 7=a=b gives link 7 and caption a=b.
                    string link = val.Substring(0, val.IndexOf('='));
                    string name = val.Substring(val.IndexOf('=') + 1);
                    bool b = false;
                    Random rnd = new Random();
                    do
                    {
                        try
                        {
                            string Key = rnd.Next().ToString();


                            UltraTreeNode utn = new UltraTreeNode(Key, name);
                            utn.Override.NodeStyle = NodeStyle.CheckBox;
                            utn.CheckedState = CheckState.Checked;
                            utn.Tag = link;
                            utn.Override.LabelEdit = DefaultableBoolean.True;

                            pnd.Nodes.Add(utn);

                            // In mask mode the new element opens for editing at once.
                            if (dsReportSettings.Tables["GetMask"] != null)
                            {
                                utn.BeginEdit();
                            }
                            b = false;
                        }
                        catch
                        {
                            b = true;
                        }
                    } while (b);
                }
            }
        }

        /// <summary>
        /// Moves a level above its previous sibling; the first level has no previous sibling and
        /// stays where it is.
        /// </summary>
        void upLevel(object sender, EventArgs e)
        {
            UltraTreeNode u = ((UltraTreeNode) ((ContextMenu) ((MenuItem) sender).Parent).Tag).GetSibling(NodePosition.Previous);
            if (u!=null)
            ((UltraTreeNode) ((ContextMenu) ((MenuItem) sender).Parent).Tag).Reposition(u, NodePosition.Previous);
        }

        /// <summary>
        /// Moves a level below its next sibling; the last level stays where it is.
        /// </summary>
        void downLevel(object sender, EventArgs e)
        {
            UltraTreeNode u = ((UltraTreeNode)((ContextMenu)((MenuItem)sender).Parent).Tag).GetSibling(NodePosition.Next);
            if (u != null)
                ((UltraTreeNode)((ContextMenu)((MenuItem)sender).Parent).Tag).Reposition(u, NodePosition.Next);
        }

        /// <summary>
        /// Starts in-place editing of the level's caption.
        /// </summary>
        void rename(object sender, EventArgs e)
        {
            ((UltraTreeNode) ((ContextMenu) ((MenuItem) sender).Parent).Tag).BeginEdit();
        }

        /// <summary>
        /// Lists every level in FormMoveNodeQuery through the parallel list boxes lbLevels
        /// (captions) and lbLevelsKeys (keys), then moves the clicked element under the chosen
        /// level. An empty ReturnKey leaves the tree unchanged.
        /// </summary>
        void moveItem(object sender, EventArgs e)
        {
            FormMoveNodeQuery fMNQ = new FormMoveNodeQuery();
            UltraTree utv = ((UltraTreeNode) ((ContextMenu) ((MenuItem) sender).Parent).Tag).Control;

            foreach (UltraTreeNode utmn in utv.Nodes)
            {
                // The check keeps only root nodes, which are the levels offered as targets.
                if (utmn.Parent == null)
                {
                    ((ListBox)fMNQ.Controls["lbLevels"]).Items.Add(utmn.Text);
                    ((ListBox)fMNQ.Controls["lbLevelsKeys"]).Items.Add(utmn.Key);
                }
            }
            
            fMNQ.ShowDialog();

            string s = fMNQ.ReturnKey;
            if (s != "")
                ((UltraTreeNode)((ContextMenu)((MenuItem)sender).Parent).Tag).Reposition(((UltraTreeNode)((ContextMenu)((MenuItem)sender).Parent).Tag).Control.Nodes[s].Nodes);
        }

        /// <summary>
        /// Same level picker as moveItem, but a clone of the element is added to the chosen level
        /// and the original stays.
        /// </summary>
        void copyItem(object sender, EventArgs e)
        {
            FormMoveNodeQuery fMNQ = new FormMoveNodeQuery();
            UltraTree utv = ((UltraTreeNode)((ContextMenu)((MenuItem)sender).Parent).Tag).Control;
            foreach (UltraTreeNode utn in utv.Nodes)
            {
                if (utn.Parent == null)
                {
                    ((ListBox)fMNQ.Controls["lbLevels"]).Items.Add(utn.Text);
                    ((ListBox)fMNQ.Controls["lbLevelsKeys"]).Items.Add(utn.Key);
                }
            }

            fMNQ.ShowDialog();

            string s = fMNQ.ReturnKey;
            if (s != "")
            {
                // The clone is given a fresh random key before each attempt; adding is repeated
                // until it does not throw.
                UltraTreeNode utn = ((UltraTreeNode)((ContextMenu)((MenuItem)sender).Parent).Tag).Clone() as UltraTreeNode;
                bool b = false;
                Random rnd = new Random();
                do
                {
                    try
                    {
                        string Key = rnd.Next().ToString();
                        utn.Key = Key;
                        ((UltraTreeNode)((ContextMenu)((MenuItem)sender).Parent).Tag).Control.Nodes[s].Nodes.Add(utn);
                        b = false;

                    }
                    catch
                    {
                        b = true;
                    }
                } while (b);
            }
        }

        /// <summary>
        /// Moves every element of the clicked level into the chosen level.
        /// </summary>
        void moveItems(object sender, EventArgs e)
        {
            UltraTree utv = ((UltraTreeNode)((ContextMenu)((MenuItem)sender).Parent).Tag).Control;
            FormMoveNodeQuery fMNQ = new FormMoveNodeQuery();
            foreach (UltraTreeNode utmn in utv.Nodes)
            {
                if (utmn.Parent == null)
                {
                    ((ListBox)fMNQ.Controls["lbLevels"]).Items.Add(utmn.Text);
                    ((ListBox)fMNQ.Controls["lbLevelsKeys"]).Items.Add(utmn.Key);
                }
            }
            fMNQ.ShowDialog();

            string s = fMNQ.ReturnKey;
            if (s != "")
            {
                UltraTreeNode utn = ((ContextMenu) ((MenuItem) sender).Parent).Tag as UltraTreeNode;
                // The count is taken before the loop and Nodes[0] is always moved, because each
                // move takes the first element out of the collection; three elements give three
                // moves of index 0.
                int i = utn.Nodes.Count;
                for (int j = 0; j < i; j++)
                {
                    utn.Nodes[0].Reposition(utn.Control.Nodes[s].Nodes);
                }
            }
        }

        /// <summary>
        /// Copies every element of the clicked level into the chosen level as clones with new
        /// random keys, leaving the originals in place.
        /// </summary>
        void copyItems(object sender, EventArgs e)
        {
            FormMoveNodeQuery fMNQ = new FormMoveNodeQuery();
            UltraTree utv = ((UltraTreeNode)((ContextMenu)((MenuItem)sender).Parent).Tag).Control;
            foreach (UltraTreeNode utmn in utv.Nodes)
            {
                if (utmn.Parent == null)
                {
                    ((ListBox)fMNQ.Controls["lbLevels"]).Items.Add(utmn.Text);
                    ((ListBox)fMNQ.Controls["lbLevelsKeys"]).Items.Add(utmn.Key);
                }
            }
            fMNQ.ShowDialog();

            string s = fMNQ.ReturnKey;
            if (s != "")
            {
                Random rnd = new Random();
                foreach (UltraTreeNode utn in ((UltraTreeNode)((ContextMenu)((MenuItem)sender).Parent).Tag).Nodes)
                {
                    // One Random serves the whole loop; each clone is re-keyed on every retry.
                    UltraTreeNode utnd = utn.Clone() as UltraTreeNode;
                    bool b = false;
                    do
                    {
                        try
                        {
                            string Key = rnd.Next().ToString();
                            utnd.Key = Key;
                            ((UltraTreeNode)((ContextMenu)((MenuItem)sender).Parent).Tag).Control.Nodes[s].Nodes.Add(utnd);
                            b = false;

                        }
                        catch
                        {
                            b = true;
                        }
                    } while (b);
                }
            }
        }

        /// <summary>
        /// Toggles an element between Checked and Indeterminate; an unchecked element is left as it
        /// is. getTree sends Indeterminate as -1.
        /// </summary>
        void invert(object sender, EventArgs e)
        {
            if (((UltraTreeNode)((ContextMenu)((MenuItem)sender).Parent).Tag).CheckedState == CheckState.Checked)
                ((UltraTreeNode)((ContextMenu)((MenuItem)sender).Parent).Tag).CheckedState = CheckState.Indeterminate;
            else if (((UltraTreeNode)((ContextMenu)((MenuItem)sender).Parent).Tag).CheckedState == CheckState.Indeterminate)
                ((UltraTreeNode)((ContextMenu)((MenuItem)sender).Parent).Tag).CheckedState = CheckState.Checked;
        }

        /// <summary>
        /// Removes the clicked level or element together with any nodes under it.
        /// </summary>
        void delete(object sender, EventArgs e)
        {
            ((UltraTreeNode) ((ContextMenu) ((MenuItem) sender).Parent).Tag).Remove();
        }

        #endregion

        #region ***Запуск проверок и генерация*********************************************************************

        /// <summary>
        /// Shows either the dll registration message or the settings error, logs only the latter,
        /// and closes the form. The builders call it from FormReport_Load, so a bad settings set
        /// closes the window before it is seen.
        /// </summary>
        private void showErrNastr()
        {
            if (dllError)
            {
                MessageBox.Show("Неверно зарегистрирована dll печати", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            else
            {
                MessageBox.Show("Ошибка в полученных настройках отчета", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                KSBase.ClientLogger.Error("Ошибка в полученных настройках отчета");
            }

            Close();
        }

        /// <summary>
        /// Adds the create button under the lowest existing panel, from panel4 down to panel1, and
        /// sizes the form to the content. Its Tag is a ReportArg with empty links, which tells
        /// Exec_Report to read the generated controls.
        /// </summary>
        private void createButton(string repCode)
        {
            Button button = new Button();
            button.Left = 10;
            button.Text = "Создать";
            // A panel whose bottom is at 400 puts the button at 420.
            if (pnlContainer.Controls["panel4"] != null)
                button.Top = pnlContainer.Controls["panel4"].Top + pnlContainer.Controls["panel4"].Height + 20;
            else if (pnlContainer.Controls["panel3"] != null)
                button.Top = pnlContainer.Controls["panel3"].Top + pnlContainer.Controls["panel3"].Height + 20;
            else if (pnlContainer.Controls["panel2"] != null)
                button.Top = pnlContainer.Controls["panel2"].Top + pnlContainer.Controls["panel2"].Height + 20;
            else if (pnlContainer.Controls["panel1"] != null)
                button.Top = pnlContainer.Controls["panel1"].Top + pnlContainer.Controls["panel1"].Height + 20;
            else
                button.Top = 20;
            // Each click runs Exec_Report, which disables this button until a completion handler
            // re-enables it by name.
            button.Click += Exec_Report;

            string pathDbf = Service.Mapper.DBFPath;
            byte[] buff = null;

            ReportArg ra = new ReportArg(VALSANO.Web.SmartBudget.KSCommon.SmartClientSettings.UserName,
                                         VALSANO.Web.SmartBudget.KSCommon.SmartClientSettings.ConnectionString,
                                         repCode,
                                         "",
                                         Service.Mapper.ReportsPath,
                                         pathDbf, buff, null, repLink);
            button.Tag = ra;
            // btnExecRep is the name the completion handlers use to find and re-enable this
            // button.
            button.Name = "btnExecRep";
            pnlContainer.Controls.Add(button);

            // With the default 23-pixel button height, a button at 420 gives a form height of 420
            // + 23 + 30 + 10 = 483, and the width is 600 + 30 + 20 = 650.
            Height = button.Top + button.Height + panFreeSpace * 2 + 10;
            Width = panLength + panFreeSpace * 2 + 20;
            // The form is shrunk to stay 30 pixels inside the primary screen's working area: with
            // a 900-pixel working height and Top at 500, 870 is less than 983, so Height becomes
            // 370.
            if (Screen.PrimaryScreen.WorkingArea.Height - 30 < Height + Top)
            {
                Height = Screen.PrimaryScreen.WorkingArea.Height - 30 - Top;
            }

            if (Screen.PrimaryScreen.WorkingArea.Width - 30 < Width + Left)
            {
                Width = Screen.PrimaryScreen.WorkingArea.Width - 30 - Left;
            }
        }

        /// <summary>
        /// Builds the data request and starts bwGetRepData. The sender's ReportArg supplies links
        /// and the DBF path; the tree goes as a serialized, compressed DataTable, the grouping
        /// likewise, and in interactive mode the control values and selections are flattened into
        /// two strings.
        /// </summary>
        private void Exec_Report(object sender, EventArgs e)
        {
            object link = ((Button) sender).Tag;
            byte[] buff = null;

            string selTree = null;
            // The currently chosen tree link is sent only when the first TreeCaption row has a
            // non-null CurrTreeLink.
            if (dsReportSettings != null && 
                    dsReportSettings.Tables["TreeCaption"] != null &&
                        dsReportSettings.Tables["TreeCaption"].Rows.Count > 0 &&
                            dsReportSettings.Tables["TreeCaption"].Rows[0]["CurrTreeLink"] != DBNull.Value)
            {
                selTree = dsReportSettings.Tables["TreeCaption"].Rows[0]["CurrTreeLink"].ToString();
            }
            // The tree is serialized with the project's serializer and compressed before being
            // placed in the ReportArg.
            if (pnlContainer.Controls["panel3"] != null && pnlContainer.Controls["panel3"].Controls["ReportTree"] != null)
            {
                DataTable dt =
                    getTree(pnlContainer.Controls["panel3"].Controls["ReportTree"] as UltraTree);

                if (dt != null)
                {
                    MemoryStream ms = VALSANO.Web.SmartBudget.KSPrimary.ObjectSerializer.Serialize(dt);

                    buff = VALSANO.Web.SmartBudget.KSPrimary.KSZipHandler.Compress(ms);

                }
            }

            byte[] buff2 = null;
            
            // Grouping is sent only when panel4 exists; without a user choice the settings
            // GroupTable is copied once and kept in groupTable1.
            if(pnlContainer.Controls["panel4"] != null)
            {
                if(groupTable1==null && dsReportSettings.Tables["GroupTable"]!=null)
                    groupTable1 = dsReportSettings.Tables["GroupTable"].Copy();
                if (groupTable1 != null)
                {
                    MemoryStream ms = VALSANO.Web.SmartBudget.KSPrimary.ObjectSerializer.Serialize(groupTable1);

                    buff2 = VALSANO.Web.SmartBudget.KSPrimary.KSZipHandler.Compress(ms);
                }
            }


            // A new ReportArg combines the sender's links and DBF path with the freshly packed
            // tree, the chosen tree link and the grouping.
            ReportArg ra = new ReportArg(VALSANO.Web.SmartBudget.KSCommon.SmartClientSettings.UserName,
                                         VALSANO.Web.SmartBudget.KSCommon.SmartClientSettings.ConnectionString,
                                         repCode,
                                         ((ReportArg)link).links,
                                         Service.Mapper.ReportsPath,
                                         ((ReportArg)link).pathDbf, buff, selTree, buff2, repLink);

            ReportArg rp = ra;

            string s = "";
            string otbors = "";

            // Empty links means interactive mode, where the values come from the generated
            // controls; in hidden mode both strings stay empty.
            if (rp.links == null || rp.links == "")
            {
                if (pnlContainer.Controls["panel1"] != null)
                {
                    foreach (Control c in pnlContainer.Controls["panel1"].Controls)
                    {
                        // Controls are matched by their exact runtime type name, lower-cased, so
                        // only these five standard types are read.
                        switch (c.GetType().ToString().ToLower())
                        {
                            case "system.windows.forms.datetimepicker":
                                {
                                    // Date values are sent as name=text;.
                                    s += c.Name + "=" + c.Text + ";"; 
                                    break;
                                }
                            case "system.windows.forms.textbox":
                                {
                                    // Text values are wrapped in two single quotes on each side: a
                                    // box t1 holding abc gives t1=''abc'';.
                                    s += c.Name + "=\'\'" + c.Text + "\'\';";
                                    break;
                                }
                            case "system.windows.forms.combobox":
                                {
                                    // Combo values are sent as a one-based index: the third item
                                    // gives 3 and no selection gives 0.
                                    int l = ((ComboBox) c).SelectedIndex + 1;
                                    s += c.Name + "=" + l + ";";
                                    break;
                                }
                            case "system.windows.forms.checkbox":
                                {
                                    // Check boxes send 1 or 0.
                                    if (((CheckBox) c).Checked)
                                    {
                                        s += c.Name + "=1;";
                                    }
                                    else
                                    {
                                        s += c.Name + "=0;";
                                    }
                                    break;
                                }
                            case "system.windows.forms.groupbox":
                                {
                                    // Option groups send the one-based position of the checked
                                    // radio button; every child is cast to RadioButton, and a
                                    // group with nothing checked adds nothing.
                                    int i = 0;
                                    foreach (Control cnt in c.Controls)
                                    {
                                        if (((RadioButton) cnt).Checked)
                                        {
                                            s += c.Name + "=" + (i + 1) + ";";
                                        }
                                        i++;
                                    }
                                    break;
                                }
                        }
                    }
                }
                if (pnlContainer.Controls["panel2"] != null)
                {
                    foreach (Control c in pnlContainer.Controls["panel2"].Controls)
                    {
                        // Each selection button in panel2 contributes code=selected links;, for
                        // example SQUERY_OTBOR0=4,9;.
                        if (c.GetType().ToString().ToLower() == "system.windows.forms.button")
                        {
                            otbors += c.Name + "=" + ((OtborArg) c.Tag).OtborArr + ";";
                        }
                    }
                }
            }

            // Fourteen positional parameters for the data request; the server side reads them by
            // position, so the order has to stay fixed.
            string[] pars = new string[14];
            pars[0] = rp.userName;
            pars[1] = rp.connectionString;
            pars[2] = rp.repCode;
            pars[3] = rp.links;
            pars[4] = rp.pathTempl;
            pars[5] = rp.pathDbf;
            pars[6] = s;
            
            pars[7] = otbors;
            // The window title, which is the report name in interactive mode, is passed as one of
            // the parameters.
            pars[8] = Text;
            
            // The tree, current tree link and grouping come from the ReportArg built above, which
            // received the packed tree, selTree and the packed grouping.
            pars[9] = rp.tree;
            pars[10] = rp.currTree;
            pars[11] = rp.currGroup;
            pars[12] = rp.gateLink;
            // The literal text null is sent in the last position.
            pars[13] = "null";

            // The data manager is keyed by report_data_ plus the report code.
            var reportManager = Classes.ReportManager.GetReportManager(String.Format("report_data_{0}", rp.repCode), pars);
            var om = Service.ObjectManager.PrepareManager(reportManager);
            om.ForceDownload = true;

            // The button is disabled so the report is not started twice; the completion handlers
            // re-enable btnExecRep on failure or when the DBF pipeline ends.
            bwGetRepData.RunWorkerAsync(om);
            fmProgress = new FormMessage("Пожалуйста подождите...", "Идет получение данных...");
            fmProgress.Show();
            ((Button)sender).Enabled = false;
        }
        #endregion

        void Application_Idle(object sender, EventArgs e)
        {
        }
        #region *** Разбор формы настроек **********************************************************************
        /// <summary>
        /// Splits a data set by table name: mode 1 copies tables whose lower-cased names start with
        /// data, any other mode copies the rest. With tables data, data1 and c_nastr, mode 1
        /// returns data and data1 and mode 2 returns c_nastr.
        /// </summary>
        private DataSet splitReportData(int mode, DataSet data)
        {
            DataSet result = new DataSet();

            foreach (DataTable dt in data.Tables)
            {
                if (mode == 1)
                {
                    if (dt.TableName.ToLower().StartsWith("data"))
                    {
                        result.Tables.Add(dt.Copy());
                    }
                }
                else
                {
                    if (!dt.TableName.ToLower().StartsWith("data"))
                    {
                        result.Tables.Add(dt.Copy());
                    }
                }
            }

            return result;
        }
        /// <summary>
        /// Builds the selection panel (panel2) for the user's filter object. The const table gives
        /// the filter object and user id, and the first matching row by orders supplies the filter
        /// link whose children become the selection rows.
        /// </summary>
        private void createOtbors(DataSet myDS, bool tp, int panLength)
        {
            if (myDS != null && myDS.Tables.Count > 0 && myDS.Tables[0].Rows.Count > 0 &&
                myDS.Tables["const"] != null && myDS.Tables["const"].Rows.Count > 0)
            {
                if (!tp)
                {
                    // Filter text built from the const row, for example object=5 and users=3.
                    string ss = string.Format("object={0} and users={1}",
                        myDS.Tables["const"].Rows[0]["userFilter"], myDS.Tables["const"].Rows[0]["userId"]);
                    object lastUserFilterLink = myDS.Tables[0].Select(ss, "orders")[0]["link"];
                    createQueryOtbors(myDS, panLength, lastUserFilterLink);
                }
                else
                {
                    string ss = string.Format("object={0} and users={1}",
                        myDS.Tables["const"].Rows[0]["userFilter"], myDS.Tables["const"].Rows[0]["userId"]);
                    // In the SQUERY layout no matching filter row is reported through
                    // showErrNastr.
                    DataRow[] drr = myDS.Tables[0].Select(ss, "orders");
                    if (drr.Length > 0)
                    {
                        object lastUserFilterLink = drr[0]["link"];
                        createSQueryOtbors(myDS, panLength, lastUserFilterLink);
                    }
                        else
                    {
                        showErrNastr();
                    }
                }
            }
            else
            {
                showErrNastr();
            }
        }

        /// <summary>
        /// QUERY layout of the selection panel: one row of label, Отобрать... button and count
        /// label for each OTBOR_QUERY_ object under the filter link, ordered by orders.
        /// </summary>
        private void createQueryOtbors(DataSet myDS, int panLength, object lastUserFilterLink)
        {
            if (myDS != null && myDS.Tables.Count > 0)
            {
                DataRow[] drr = myDS.Tables[0].Select(String.Format("obj_code like 'OTBOR_QUERY_%' and link_self={0}", lastUserFilterLink), "orders", DataViewRowState.CurrentRows);
                if (drr.Length > 0)
                {
                    Panel p = new Panel();
                    p.BorderStyle = BorderStyle.Fixed3D;
                    p.Left = 10;
                    p.Top = 20;
                    if (pnlContainer.Controls["panel1"] != null)
                    {
                        p.Top += pnlContainer.Controls["panel1"].Top + pnlContainer.Controls["panel1"].Height;
                    }
                    // 35 pixels per row plus the gap: four rows give 4 * 35 + 15 = 155.
                    p.Height = (drr.Length*(btnHeight + 5)) + panFreeSpace;
                    p.Width = panLength;
                    p.Name = "panel2";

                    pnlContainer.Controls.Add(p);

                    ArrayList uf = new ArrayList();
                    ArrayList common = new ArrayList();

                    int maxlength = 0;
                    foreach (DataRow dr in drr)
                    {
                        string s = "";
                        object t = dr["name"];
                        if (t != null) s = t.ToString();
                        if (s.Length > maxlength)
                        {
                            maxlength = s.Length;
                        }

                        // Rows are kept in uf when their link_self matches the filter link, and in
                        // common only when no filter link was given; common is used when uf ends
                        // up empty.
                        if (lastUserFilterLink != null)
                        {
                            if (dr["link_self"].ToString() == lastUserFilterLink.ToString())
                            {
                                uf.Add(dr);
                            }
                        }
                        else
                        {
                            common.Add(dr);
                        }

                    }

                    ArrayList drrs;
                    if (uf.Count == 0)
                    {
                        drrs = common;
                    }
                    else
                    {
                        drrs = uf;
                    }
                    for (int i = 0; i < drrs.Count; i++)
                    {
                        DataRow dr = (DataRow) drrs[i];
                        // OVR rows under the selection give the preselected records, joined by
                        // createLinksString.
                        DataRow[] drwr = myDS.Tables["OVR"].Select(String.Format("link_up={0}", dr["link"].ToString()),
                                                                   null, DataViewRowState.CurrentRows);
                        // QUERY_OTBOR_VALUE supplies the text shown next to the button and
                        // QUERY_OTBOR_DICTIONARY_CODE the dictionary to open.
                        DataRow[] mostrr = myDS.Tables[1].Select(
                            String.Format("link_up={0} and prop_code='QUERY_OTBOR_VALUE'", dr["link"].ToString()),
                            "prop_code", DataViewRowState.CurrentRows);
                        DataRow[] kl =
                            myDS.Tables[1].Select(
                                String.Format("link_up={0} and prop_code='QUERY_OTBOR_DICTIONARY_CODE'",
                                              dr["link"].ToString()), "prop_code", DataViewRowState.CurrentRows);

                        String n = "";
                        object t = dr["name"];
                        if (t != null) n = t.ToString();

                        string code = dr["OBJ_CODE"].ToString();
                        t = kl[0]["value"];
                        string dictCode = "";
                        if (t != null) dictCode = t.ToString();
                        t = mostrr[0]["value"];
                        string unwFilter = "";
                        if (t != null) unwFilter = t.ToString();
                        string links = createLinksString(drwr);

                        // own is 0, so CallDictionary_Click opens the dictionary without the OWN
                        // filter.
                        createCtrl(n, code, dictCode, maxlength, links, unwFilter, dr["link"].ToString(), 0);
                    }

                    // panel1 and panel2 get the same width, the larger of the two plus 15, and 15
                    // extra pixels of height each: widths of 600 and 640 both become 655. When
                    // panel1 does not exist, a detached panel absorbs the changes.
                    Panel panel1 = new Panel();
                    int h1 = 0, h2 = 0, w1 = 0, w2 = 0;
                    if (pnlContainer.Controls["panel1"] != null)
                    {
                        panel1 = pnlContainer.Controls["panel1"] as Panel;
                        h1 = panel1.Height;
                        w1 = panel1.Width;
                    }
                    h2 = p.Height;
                    w2 = p.Width;
                    panel1.AutoSize = false;
                    panel1.Height = h1 + panFreeSpace;
                    p.AutoSize = false;
                    p.Height = h2 + panFreeSpace;
                    // panLength here is the parameter, so the field keeps its value for later
                    // builders.
                    panLength = Math.Max(w1, w2) + panFreeSpace;
                    p.Width = panLength;
                    panel1.Width = panLength;
                }
            }
            else
            {
                showErrNastr();
            }
        }

        /// <summary>
        /// Creates one settings control from the property rows of a settings object. The four
        /// property names come from the const table and say which rows carry the control type, the
        /// default value, the control name and the option list. Returns the height used, which the
        /// caller adds to topPos.
        /// </summary>
        private int createNastr(string link, string nameNastr, int length, DataSet myDS, string prop_name,
                                string prop_data, string prop_type, string prop_source, Control fon, int panLength)
        {
            if (myDS != null && myDS.Tables.Count > 1)
            {
                string type = "";
                string data = null;
                string nameNastrOut = "";
                string src = "";

                // Properties are matched on link_up with the link quoted, and sorted by property
                // name.
                DataRow[] drr = myDS.Tables[1].Select(String.Format("link_up='{0}'", link), "property",
                                                      DataViewRowState.CurrentRows);
                foreach (DataRow dr in drr)
                {
                    if (dr["property"].ToString().Trim() == prop_type)
                    {
                        // The type is trimmed and upper-cased before create compares it with its
                        // fixed type names.
                        type = dr["value"].ToString().Trim().ToUpper();
                    }
                    if (dr["property"].ToString().Trim() == prop_data)
                    {
                        data = dr["value"].ToString().Trim();
                    }
                    if (dr["property"].ToString().Trim() == prop_name)
                    {
                        // The first character of the stored name is dropped, so a value of xABC
                        // names the control ABC; Exec_Report later sends values under that name.
                        nameNastrOut = dr[@"value"].ToString().Trim().Substring(1);
                    }
                    if (dr["property"].ToString().Trim() == prop_source)
                    {
                        src = dr["value"].ToString().Trim();
                    }
                    
                }

                // A missing default value becomes empty text, which create widens to 100 pixels.
                if (data == null)
                {
                    data = "";
                }
                        return create(type, data, panLength, fon, nameNastrOut, nameNastr, length, src);
            }
            // Without a property table the error is shown and 0 returned, so topPos does not move.
            showErrNastr();
            return 0;
        }

        /// <summary>
        /// Adds the control for one setting at topPos inside fon and returns the vertical space it
        /// took: 20 for check boxes and dates, 30 for combo and text boxes, and 20 per option plus
        /// 20 for option groups. Unknown types fall back to a text box.
        /// </summary>
        private int create(string type, string data, int panLength, Control fon, string name, string nameNastr,
                           int length, string src)
        {
            int height = 0;
            // Width from getLengthByCtrlTypeAndData, capped at the panel width; empty data forces
            // 100.
            int l = getLengthByCtrlTypeAndData(type, data);
            if (l > panLength)
                l = panLength;
            if (data.Length == 0)
                l = 100;
            switch (type)
            {
                //CHECKBOX;Вкл.
                case "CHECKBOX":
                    {
                        bool check = false;
                        // The check box starts checked only when the default equals Вкл.
                        if (data == "Вкл.")
                            check = true;
                        CheckBox cb = new CheckBox();
                        cb.Name = name;
                        cb.Width = panLength;
                        cb.Text = nameNastr;
                        cb.Checked = check;
                        // topPos holds the sum of the heights returned so far, so each control
                        // sits below the previous one.
                        cb.Top = topPos + 10;
                        cb.Left = 10;
                        fon.Controls.Add(cb);
                        height = 20;
                        break;
                    }
                //OPTIONGROUP;Отчет,Журнал,Итог
                case "OPTIONGROUP":
                    {
                        // Options come from the source property as a comma list; the one equal to
                        // the default starts checked.
                        string[] sn = src.Split(',');

                        GroupBox gb = new GroupBox();
                        gb.Name = name;
                        gb.Width = panLength - 50;
                        gb.Top = topPos + 10;
                        gb.Left = 10;

                        int i = 0;
                        foreach (string sd in sn)
                        {
                            i++;
                            RadioButton rb = new RadioButton();
                            rb.Text = sd;
                            if (data == sd)
                            {
                                rb.Checked = true;
                            }
                            // Each radio button sits 20 pixels below the previous one: 10, 30, 50
                            // for three options.
                            rb.Top = (gb.Controls.Count*20) + 10;
                            rb.Left = 10;
                            rb.Width = gb.Width - 30;
                            gb.Controls.Add(rb);
                        }
                        // Three options give 20 * 3 + 20 = 80 pixels for both the group and the
                        // returned height.
                        gb.Height = 20*sn.Length + 20;
                        fon.Controls.Add(gb);
                        height = 20*sn.Length + 20;
                        break;
                    }
                case "DATEBOX":
                    {
                        Label label = new Label();
                        // The date keywords below are replaced by dates from the DateManager; any
                        // other text is put into the picker unchanged.
                        VALSANO.Web.SmartBudget.KSCommon.DateManager udt = getUDT();
                        string s;
                        DateTime dt;
                        if (data == "Расчетная дата")
                        {
                            data = udt.Current.ToShortDateString();
                        }
                        if (data == "Текущая дата")
                        {
                            data = DateTime.Now.ToShortDateString();
                        }
                        if (data == "Начало периода" || data == "Начало расч. периода" || data == "Начальная дата")
                        {
                            data = udt.Begin.ToShortDateString();
                        }
                        if (data == "Конец периода" || data == "Конец расч. периода" || data == "Конечная дата")
                        {
                            data = udt.End.ToShortDateString();
                        }
                        // Builds the first day of the current calculation month as day.month.year
                        // text and parses it back through Convert.ToDateTime.
                        if (data == "Начало расч. месяца")
                        {
                            data = udt.Current.ToShortDateString();
                            data = "01." + Convert.ToDateTime(data).Month.ToString() + "." +
                                   Convert.ToDateTime(data).Year.ToString();
                            dt = Convert.ToDateTime(data);
                            data = dt.ToShortDateString();
                        }
                        // Last day of the current calculation month, chosen by month number: 31
                        // for months 1, 3, 5, 7, 8, 10 and 12, 30 for 4, 6, 9 and 11.
                        if (data == "Конец расч. месяца")
                        {
                            data = udt.Current.ToShortDateString();
                            s = Convert.ToDateTime(data).Month.ToString();
                            string s1 = Convert.ToDateTime(data).Year.ToString();
                            dt = DateTime.Now;
                            switch (s)
                            {
                                case "1":
                                case "3":
                                case "5":
                                case "7":
                                case "8":
                                case "10":
                                case "12":
                                    {
                                        dt = Convert.ToDateTime("31." + s + "." + s1);
                                        break;
                                    }
                                case "4":
                                case "6":
                                case "9":
                                case "11":
                                    {
                                        dt = Convert.ToDateTime("30." + s + "." + s1);
                                        break;
                                    }
                                case "2":
                                    {
                                        if ((Convert.ToInt32(s1)/4d) == Math.Round((Convert.ToInt32(s1)/4d)))
                                        {
                                            dt = Convert.ToDateTime("29." + s + "." + s1);
                                        }
                                        else
                                        {
                                            dt = Convert.ToDateTime("28." + s + "." + s1);
                                        }
                                        break;
                                    }
                            }
                            data = dt.ToShortDateString();
                        }
                        // First day of the current calculation year.
                        if (data == "Начало года")
                        {
                            data = udt.Current.ToShortDateString();
                            data = "01.01." + Convert.ToDateTime(data).Year.ToString();
                            dt = Convert.ToDateTime(data);
                            data = dt.ToShortDateString();
                        }
                        // Last day of the current calculation year.
                        if (data == "Конец года")
                        {
                            data = udt.Current.ToShortDateString();
                            data = "31.12." + Convert.ToDateTime(data).Year.ToString();
                            dt = Convert.ToDateTime(data);
                            data = dt.ToShortDateString();
                        }
                        // The day before the current calculation date.
                        if (data == "Предыдущий день")
                        {
                            DateTime current = udt.Current;
                            DateTime previousDay = current.AddDays(-1);
                            data = previousDay.ToShortDateString();
                        }
                        label.Text = "  " + nameNastr;
                        label.Width = length;
                        label.Top = topPos + 10;
                        label.Left = 10;
                        fon.Controls.Add(label);
                        DateTimePicker dtp = new DateTimePicker();
                        dtp.Name = name;
                        dtp.Width = l;
                        // The resolved text becomes the picker's value; Exec_Report sends the
                        // picker's Text back.
                        dtp.Text = data;
                        dtp.Top = topPos + 10;
                        // Input controls start 20 pixels right of the label column, whose width is
                        // the length given by the caller.
                        dtp.Left = length + 20;
                        dtp.Format = DateTimePickerFormat.Short;
                        fon.Controls.Add(dtp);
                        height = 20;
                        break;
                    }
                case "COMBOBOX":
                    {
                        Label label = new Label();
                        label.Text = "  " + nameNastr;
                        label.Width = length;
                        label.Left = 10;
                        label.Top = topPos + 20;
                        fon.Controls.Add(label);
                        string[] sn = src.Split(',');
                        ComboBox cmb = new ComboBox();
                        // The combo box fills the rest of the panel width after the label column.
                        cmb.Width = panLength - length;
                        cmb.Text = data;
                        cmb.Name = name;
                        cmb.Top = topPos + 20;
                        cmb.Left = length + 20;
                        fon.Controls.Add(cmb);
                        foreach (string sd in sn)
                        {
                            cmb.Items.Add(sd);
                            // The item equal to the default is selected; Exec_Report sends its
                            // index plus one.
                            if (data == sd)
                            {
                                cmb.SelectedIndex = cmb.Items.Count - 1;
                            }
                        }
                        height = 30;
                        break;
                    }
                default:
                    {
                        Label label = new Label();
                        label.Text = "  " + nameNastr;
                        label.Width = length;
                        label.Left = 10;
                        label.Top = topPos + 20;
                        fon.Controls.Add(label);
                        TextBox tb = new TextBox();
                        tb.Width = panLength - length;
                        tb.Text = data;
                        tb.Name = name;
                        tb.Top = topPos + 20;
                        tb.Left = length + 20;
                        fon.Controls.Add(tb);
                        height = 30;
                        break;
                    }
            }
            return height;
        }

        /// <summary>
        /// Creates a DateManager through GetDateManager and calls GetData on it before returning,
        /// so each call reads the dates afresh.
        /// </summary>
        private VALSANO.Web.SmartBudget.KSCommon.DateManager getUDT()
        {
            VALSANO.Web.SmartBudget.KSCommon.DateManager udt = VALSANO.Web.SmartBudget.KSCommon.DateManager.GetDateManager();
            udt.GetData();
            return udt;
        }

        /// <summary>
        /// Width estimate for a settings control: 100 for dates, 8 pixels per character otherwise,
        /// plus 50 for check boxes. A text default of abc gives 24 and the check box default Вкл.
        /// gives 4 * 8 + 50 = 82.
        /// </summary>
        private int getLengthByCtrlTypeAndData(string type, string data)
        {
            int result;
            if (type == "DATEBOX")
            {
                result = 100;
                VALSANO.Web.SmartBudget.KSCommon.DateManager udt = getUDT();
                if (data == "Расчетная дата")
                {
                    data = udt.Current.ToShortDateString();
                }
                if (data == "Начало периода" || data == "Начало расч. периода")
                {
                    data = udt.Begin.ToShortDateString();
                }
                if (data == "Конец периода" || data == "Конец расч. периода")
                {
                    data = udt.End.ToShortDateString();
                }
                if (data == "Начало расч. месяца")
                {
                    data = udt.Current.ToShortDateString();
                    data = Convert.ToDateTime("01." + Convert.ToDateTime(data).Month.ToString() + "." +
                                              Convert.ToDateTime(data).Year.ToString()).ToShortDateString();
                }
                if (data == "Начало года")
                {
                    data = udt.Current.ToShortDateString();
                    data = Convert.ToDateTime("01.01." + Convert.ToDateTime(data).Year.ToString()).ToShortDateString();
                }
            }
            else
            {
                result = data.Length*8;
                if (type == "CHECKBOX")
                {
                    result += 50;
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the label column width: the longest name among settings objects that have a
        /// DATEBOX or TEXTBOX property value, at 8 pixels per character. A 12-character name gives
        /// 96; with no such object the result is 0.
        /// </summary>
        private int getMaxLength(DataRow[] drr)
        {
            int maxLength = 0;
            if (dsReportSettings != null && dsReportSettings.Tables.Count > 1)
            {
                foreach (DataRow dr in drr)
                {
                    DataRow[] dr2 = dsReportSettings.Tables[1].Select(String.Format("link_up={0}", dr["link"]));
                    bool flag = false;

                    foreach (DataRow dd in dr2)
                    {
                        if (dd["value"].ToString() == "DATEBOX" || dd["value"].ToString() == "TEXTBOX")
                        {
                            flag = true;
                        }
                    }

                    if (flag)
                    {
                        int l = dr["name"].ToString().Length*fontSize;
                        if (l > maxLength)
                        {
                            maxLength = l;
                        }
                    }
                }
            }
            else
            {
                showErrNastr();
            }

            return maxLength;
        }
        /// <summary>
        /// SQUERY layout of the selection panel: one row for each object under the filter link. The
        /// OVR table is required, and each object needs an SQUERY_OTBOR_DICTIONARY property on its
        /// link_state object; a missing one is reported through showErrNastr.
        /// </summary>
        private void createSQueryOtbors(DataSet myDS, int length, object lastUserFilterLink)
        {
            if (myDS != null && myDS.Tables.Count > 0)
            {
                DataRow[] drr = myDS.Tables[0].Select(String.Format("link_self = {0}", lastUserFilterLink), "orders",
                                                      DataViewRowState.CurrentRows);
                if (drr.Length > 0)
                {
                    Panel p = new Panel();
                    p.BorderStyle = BorderStyle.Fixed3D;
                    p.Left = 10;
                    p.Top = 20;
                    if (pnlContainer.Controls["panel1"] != null)
                    {
                        p.Top += pnlContainer.Controls["panel1"].Top + pnlContainer.Controls["panel1"].Height;
                    }
                    // 35 pixels per row plus the gap, as in the QUERY layout.
                    p.Height = (drr.Length * (btnHeight + 5)) + panFreeSpace;
                    p.Width = panLength;
                    p.Name = "panel2";
                    p.AutoSize = true;

                    pnlContainer.Controls.Add(p);

                    ArrayList common = new ArrayList();

                    int maxlength = 0;
                    foreach (DataRow dr in drr)
                    {
                        string s = "";
                        object t = dr["name"];
                        if (t != null) s = t.ToString();
                        if (s.Length > maxlength)
                        {
                            maxlength = s.Length;
                        }

                        common.Add(dr);

                    }
                    if (myDS.Tables.Count > 2 && myDS.Tables["OVR"] != null)
                    {
                        for (int i = 0; i < common.Count; i++)
                        {
                            DataRow dr = (DataRow)common[i];
                            DataRow[] drwr = myDS.Tables["OVR"].Select(String.Format("link_up={0}", dr["link"].ToString()),
                                                                    null, DataViewRowState.CurrentRows);
                            DataRow[] mostrr = myDS.Tables[1].Select(
                                String.Format("link_up={0} and prop_code='SQUERY_OTBOR_VALUE'", dr["link"].ToString()),
                                "prop_code", DataViewRowState.CurrentRows);
                            // The dictionary code is looked up through link_state rather than
                            // link, while the value and the preselected records use link.
                            DataRow[] kl =
                                myDS.Tables[1].Select(
                                    String.Format("link_up={0} and prop_code='SQUERY_OTBOR_DICTIONARY'",
                                                  dr["link_state"].ToString()), "prop_code", DataViewRowState.CurrentRows);
                            if (kl.Length > 0)
                            {
                                String n = "";
                                object t = dr["name"];
                                if (t != null) n = t.ToString();

                                // Buttons are named SQUERY_OTBOR plus the row index, which is the
                                // name Exec_Report sends with each selection.
                                string code = "SQUERY_OTBOR" + i.ToString();
                                t = kl[0]["value"];
                                string dictCode = "";
                                if (t != null) dictCode = t.ToString();

                                // The displayed value is optional here; without one the count
                                // label shows Не отобрано.
                                if (mostrr.Length > 0) t = mostrr[0]["value"];
                                else t = "";

                                string kol = "";
                                if (t != null) kol = t.ToString();
                                string links = createLinksString(drwr);

                                createCtrl(n, code, dictCode, maxlength, links, kol, dr["link"].ToString(), 0);
                            }
                            else
                            {
                                showErrNastr();
                            }
                        }

                        Panel panel1 = new Panel();
                        int h1 = 0, h2 = 0, w1 = 0, w2 = 0;
                        if (pnlContainer.Controls["panel1"] != null)
                        {
                            panel1 = pnlContainer.Controls["panel1"] as Panel;
                            h1 = panel1.Height;
                            w1 = panel1.Width;
                        }
                        h2 = p.Height;
                        w2 = p.Width;
                        panel1.AutoSize = false;
                        panel1.Height = h1 + panFreeSpace;
                        p.AutoSize = false;
                        p.Height = h2 + panFreeSpace;
                        panLength = Math.Max(w1, w2) + panFreeSpace;
                        p.Width = panLength;
                        panel1.Width = panLength;
                    }
                    else
                    {
                        showErrNastr();
                    }
                }
            }
        }

        /// <summary>
        /// Joins the non-null record values with commas, so records 5, 7 and null give 5,7; no rows
        /// give an empty string.
        /// </summary>
        private string createLinksString(DataRow[] drr)
        {
            string s = "";
            foreach (DataRow dr in drr)
            {
                if (dr["record"] != DBNull.Value)
                    s += dr["record"] + ",";
            }
            s = s.TrimEnd(',');
            return s;
        }

        /// <summary>
        /// Appends one selection row to panel2: a name label, an Отобрать... button carrying an
        /// OtborArg, and a count label named Label_ plus code that CallDictionary_Click updates.
        /// </summary>
        private void createCtrl(string name, string code, string dictCode, int l, string links, string kol, string link,
                                int own)
        {
            // The key Panel2 finds the panel named panel2 because control collection lookups by
            // key ignore case.
            Control fon = pnlContainer.Controls["Panel2"];
            Label name1 = new Label();
            name1.Text = " " + name + " ";
            // Width from the longest name in characters: 10 characters give (10 + 2) * 8 = 96.
            name1.Width = (l + 2)*8;
            // Three controls per row, so Count / 3 is the row index. For the second row the label
            // sees Count 3 and sits at 35 + 15 = 50, the button sees 4 (still row 1) and sits at
            // 45, and the count label sees 5 and sits at 50.
            name1.Top = ((int) (Math.Truncate(((double) fon.Controls.Count)/3)))*(btnHeight + 5) + 15;
            name1.Left = 10;
            fon.Controls.Add(name1);

            Button selectButton = new Button();
            selectButton.Text = "Отобрать...";
            selectButton.Width = selectButton.Text.Length*fontSize + 20;
            selectButton.Height = btnHeight;
            selectButton.Top = ((int) (Math.Truncate(((double) fon.Controls.Count)/3)))*(btnHeight + 5) + 10;
            selectButton.Left = name1.Left + name1.Width + 20;
            // The OtborArg carries dictionary code, code, own link, preselected links and own; its
            // OtborArr is what Exec_Report sends.
            OtborArg oa = new OtborArg(dictCode, code, link, links, own);
            selectButton.Tag = oa;
            // The button name links it to its count label and names the value in the request.
            selectButton.Name = code;
            selectButton.Click += CallDictionary_Click;
            fon.Controls.Add(selectButton);

            // Empty text shows Не отобрано.
            string s = kol;
            if (s.Length == 0)
            {
                s = "Не отобрано";
            }
            Label kol1 = new Label();
            kol1.Text = " " + s;
            kol1.Width = (l + 2)*8;
            kol1.Top = ((int) (Math.Truncate(((double) fon.Controls.Count)/3)))*(btnHeight + 5) + 15;
            kol1.Left = selectButton.Left + selectButton.Width + 20;
            kol1.Name = "Label_" + code;
            kol1.AutoSize = true;
            fon.Controls.Add(kol1);
        }

        /// <summary>
        /// Opens the selection dictionary for the clicked row, stores the selected links in the
        /// button's OtborArg and updates the count label.
        /// </summary>
        void CallDictionary_Click(object sender, EventArgs e)
        {
            OtborArg oa = (sender as ButtonBase).Tag as OtborArg;
            // The dictionary is prepared with the current selection from the OtborArg.
            VALSANO.Web.SmartBudget.DocumentClasses.Dictionary dictionary = VALSANO.Web.SmartBudget.DocumentClasses.Dictionary.PrepareDictionary(oa.dictCode, oa.OtborArr);
            dictionary.HandleDoubleClick = false;
            // A dictionary that cannot be loaded is logged and the click ends without changing the
            // selection.
            if (!dictionary.GetDictionaryWithProgress())
            {
                VALSANO.Web.SmartBudget.KSBase.ClientLogger.Error(string.Format("Не инициализированный справочник для отбора [{0}]", oa.dictCode));
                return;
            }

            // A non-zero own restricts the list to rows whose OWN is above 0.
            if (oa.own != 0)
            {
                dictionary.CustomFilter = "OWN > 0";
                dictionary.Filtered = true;
            }

            dictionary.Show();

            string s = "";
            if (dictionary.SelectedLinks != null)
            {
                // Selected links are joined with commas; no selection gives empty text, which
                // clears the stored selection.
                s = string.Join(",", dictionary.SelectedLinks);
            }

            (((ButtonBase) sender).Tag as OtborArg).OtborArr = s;
            string n = "Не отобрано";
            if (s.Length > 0)
            {
                // A selection of 4,9,11 is shown as three selected elements.
                string[] sd = s.TrimEnd(',').Split(',');
                if (sd.Length > 0)
                {
                    n = String.Format("Отобрано элементов:{0}", sd.Length);
                }
            }
            // The count label is found by the name Label_ plus the button name.
            if (pnlContainer.Controls["panel2"] != null && 
                    pnlContainer.Controls["panel2"].Controls["Label_" + ((Button) sender).Name] != null)
            {
                pnlContainer.Controls["panel2"].Controls["Label_" + ((Button) sender).Name].Text = n;
            }
        }

        /// <summary>
        /// Builds panel1 with one control per settings object, SQUERY_NASTR and SQUERY_LINK_NASTR
        /// objects in the SQUERY layout or NASTR_QUERY_ objects in the QUERY layout, ordered by
        /// orders. The const table names the four properties each control is built from; without it
        /// showErrNastr closes the form.
        /// </summary>
        private void createCommonControl(DataSet myDS, bool tp, int panLength)
        {
            string constProp = "";
            string constData = "";
            string constType = "";
            string constSource = "";
            if (myDS != null && myDS.Tables.Count > 0)
            {
                if (tp)
                {
                        DataRow[] drr = myDS.Tables[0].Select("obj_code='SQUERY_NASTR' or obj_code='SQUERY_LINK_NASTR'",
                                                              "orders", DataViewRowState.CurrentRows);
                    if (drr.Length > 0)
                    {
                        // The label column width is shared by every control in the panel.
                        int maxLength = getMaxLength(drr);

                        Panel p = new Panel();
                        p.BorderStyle = BorderStyle.Fixed3D;
                        p.Left = 10;
                        p.Top = panFreeSpace;
                        // GrowOnly with AutoSize lets the panel grow to fit the controls stacked
                        // by topPos but never shrink below its set size.
                        p.AutoSizeMode = AutoSizeMode.GrowOnly;
                        p.AutoSize = true;
                        p.Width = panLength;
                        p.Name = "panel1";
                        p.AutoSize = true;
                        pnlContainer.Controls.Add(p);

                        // The const row says which property names hold the control name, default
                        // value, type and option list.
                        if (myDS.Tables["const"] != null && myDS.Tables["const"].Rows.Count > 0)
                        {
                            constProp = myDS.Tables["const"].Rows[0]["prop_name"].ToString();
                            constData = myDS.Tables["const"].Rows[0]["prop_data"].ToString();
                            constType = myDS.Tables["const"].Rows[0]["prop_type"].ToString();
                            constSource = myDS.Tables["const"].Rows[0]["prop_source"].ToString();

                            foreach (DataRow dr in drr)
                            {
                                // topPos grows by each control's height, so settings stack in
                                // orders sequence.
                                topPos += createNastr(dr["link"].ToString().Trim(), dr["name"].ToString().Trim(),
                                 maxLength, myDS, constProp, constData, constType, constSource, p, panLength);
                            }

                        }
                        else
                        {
                            showErrNastr();
                        }
                    }
                }
                else
                {
                    DataRow[] drr = myDS.Tables[0].Select("obj_code like 'NASTR_QUERY_%'", "orders",
                                                          DataViewRowState.CurrentRows);
                    if (drr.Length > 0)
                    {
                        int maxLength = getMaxLength(drr);

                        Panel p = new Panel();
                        p.BorderStyle = BorderStyle.Fixed3D;
                        p.Left = 10;
                        p.Top = panFreeSpace;
                        p.AutoSizeMode = AutoSizeMode.GrowOnly;
                        p.AutoSize = true;
                        p.Width = panLength;
                        p.Name = "panel1";
                        pnlContainer.Controls.Add(p);

                        if (myDS.Tables["const"] != null && myDS.Tables["const"].Rows.Count > 0)
                        {
                            constProp = myDS.Tables["const"].Rows[0]["prop_name"].ToString();
                            constData = myDS.Tables["const"].Rows[0]["prop_data"].ToString();
                            constType = myDS.Tables["const"].Rows[0]["prop_type"].ToString();
                            constSource = myDS.Tables["const"].Rows[0]["prop_source"].ToString();

                            foreach (DataRow dr in drr)
                            {
                                topPos += createNastr(dr["link"].ToString().Trim(), dr["name"].ToString().Trim(),
                                 maxLength, myDS, constProp, constData, constType, constSource, p, panLength);
                            }
                        }
                        else
                        {
                            showErrNastr();
                        }
                    }
                }

            }
            else
            {
                showErrNastr();
            }
        }
        #endregion
        /// <summary>
        /// Constructs the Excel wrapper over repmaker_h.xls and v_report.ini, taking the folders
        /// from the static paths of Allabex.Reports.ExportDBF. Any exception is logged and raises
        /// needClose.
        /// </summary>
        private void bwCallExcl_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                KSBase.ExcelWrapper el = new KSBase.ExcelWrapper(Allabex.Reports.ExportDBF.pathTempl + "\\repmaker_h.xls", Allabex.Reports.ExportDBF.pathDbf + "\\v_report.ini");
            }
            catch (Exception ex)
            {
                KSBase.ClientLogger.Error(ex);
                needClose = true;
            }
        }

        /// <summary>
        /// Exports report data to DBF, then makes sure the template, the MODULES folder and
        /// repmaker_h.xls exist under the reports path, downloading each from the server when
        /// absent. Result stays null on success; a failure sets it to false or raises needClose.
        /// </summary>
        private void bwGenDBF_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // More than one c_nastr row is required; with fewer the worker only reports
                // failure.
                if (reportData != null && 
                    reportData.Tables["c_nastr"] != null &&
                    reportData.Tables["c_nastr"].Rows.Count > 1)
                {
                    string s = reportData.Tables["c_nastr"].Rows[templPos]["value"].ToString();

                    // Data tables go to the exporter and the remaining settings tables go as the
                    // second data set.
                    DataSet d = splitReportData(1, reportData);
                    // When the data carries no data1 table, the grouping is appended as data1,
                    // either the user's choice or the settings table with every row tied to the
                    // group object.
                    if (dsReportSettings != null &&
                        d.Tables["data1"] == null)
                    {
                        if (groupTable1 != null)
                        {
                            d.Tables.Add(groupTable1.Copy());
                            // Index 1 is the appended table only when d holds exactly one data
                            // table.
                            d.Tables[1].TableName = "data1";
                        }
                        else
                        {
                            DataRow[] drs =
                                    dsReportSettings.Tables[0].Select("obj_code='SQUERY_GROUP'");
                            if (drs.Length > 0)
                            {
                                if (dsReportSettings.Tables["groupTable"].Columns["link_up"] == null)
                                {
                                    dsReportSettings.Tables["groupTable"].Columns.Add("link_up");
                                }

                                foreach (DataRow dr in dsReportSettings.Tables["groupTable"].Rows)
                                {
                                    // Every grouping row is tied to the SQUERY_GROUP settings
                                    // object, the same link that groupButton_Click writes into link_up.
                                    dr["link_up"] = drs[0]["link"];
                                }
                                d.Tables.Add(dsReportSettings.Tables["groupTable"].Copy());
                                d.Tables[1].TableName = "data1";
                            }
                        }
                    }
                    DataSet dsPath = splitReportData(2, reportData);
                    KSBase.ClientLogger.Warn("Выгрузка ДБФ");
                    Allabex.Reports.ExportDBF ep =
                        new Allabex.Reports.ExportDBF("", d, "", null, "", null,
                        VALSANO.Web.SmartBudget.Service.Mapper.DBFPath, Service.Mapper.ReportsPath, "", 4);
                    // -1 from createReport is reported as a template name that could not be
                    // determined; the remaining steps still run.
                    int res = ep.createReport(s, "", null, "none", dsPath);
                    if (res == -1)
                    {
                        KSBase.ClientLogger.Error("Не получается определить корректное имя шаблона.");
                        MessageBox.Show("Не получается определить корректное имя шаблона.");
                    }
                        //************ Переделка. Если нет файла шаблона на клиента то загружаем его с сервера********************
                    ServerGetResult sgr = ServiceWrapper.GetService(VALSANO.Web.SmartBudget.KSCommon.SmartClientSettings.ConnectionString);
                    if (!sgr.S)
                    {
                        e.Result = false;
                        return;
                    }

                    // The template is fetched only when no local file of that name exists.
                    if (!File.Exists(Service.Mapper.ReportsPath + Path.DirectorySeparatorChar + s))
                    {
                        ServerResult q = sgr.Service.PrepareTemplate(s);
                        if (q.S)
                        {
                            string pathZip = Service.Mapper.ReportsPath + Path.DirectorySeparatorChar + s + @".zip";
                            // The archive is downloaded from the service URL with its last segment
                            // replaced by /TEMP/OUT/ plus the template name and .zip.
                            string pathRemouteZip = sgr.Service.Url.Substring(0, sgr.Service.Url.LastIndexOf(@"/")) +
                                                    @"/TEMP/OUT/" + s + @".zip";
                            try
                            {
                                WebClient wc = new WebClient();
                                wc.DownloadFile(pathRemouteZip, pathZip);
                                // The archive is unpacked to the template's path and then deleted.
                                VALSANO.Web.SmartBudget.KSPrimary.KSZipHandler.UnZip(pathZip,
                                                                       Service.Mapper.ReportsPath + Path.DirectorySeparatorChar + s);
                                File.Delete(pathZip);
                            }
                            catch (Exception ex)
                            {
                                string message =
                                    String.Format(
                                        "Ошибка при загрузке шаблона. Локальный путь:{0}.URL:{1}",
                                        pathZip,
                                        pathRemouteZip);
                                MessageBox.Show("Ошибка при загрузке шаблона. " + q.U, @"Ошибка",
                                                MessageBoxButtons.OK, MessageBoxIcon.Error);
                                KSBase.ClientLogger.Error(message + " " + q.L, ex);
                                needClose = true;
                                // The rethrown exception reaches the outer handler, which logs it
                                // again and sets Result to false.
                                throw ex;
                            }
                        }
                        else
                        {
                            MessageBox.Show(@"Ошибка при архивации шаблона на сервере",
                                                                    @"Ошибка",
                                                                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                            KSBase.ClientLogger.Error(String.Format("Ошибка при архивации шаблона({0}) на сервере", s));
                            needClose = true;
                        }
                    }

                    // Modules are downloaded only when the MODULES folder is missing or has no
                    // files.
                    if (!Directory.Exists(Service.Mapper.ReportsPath + @"\MODULES"))
                    {
                        Directory.CreateDirectory(Service.Mapper.ReportsPath + @"\MODULES");
                    }

                    DirectoryInfo di = new DirectoryInfo(Service.Mapper.ReportsPath + @"\MODULES");
                    if (di.GetFiles().Length == 0)
                    {
                        ServerResult q = sgr.Service.PrepareModules();
                        if (q.S)
                        {
                            string pathZip = Service.Mapper.ReportsPath + @"\modules.zip";
                            string pathRemouteZip = sgr.Service.Url.Substring(0, sgr.Service.Url.LastIndexOf(@"/")) +
                                                    @"/TEMP/OUT/" + "modules" + @".zip";
                            try
                            {
                                WebClient wc = new WebClient();
                                wc.DownloadFile(pathRemouteZip, pathZip);
                                // FastZip extracts the archive with empty folders kept, into
                                // MODULES.
                                FastZip fz = new FastZip();
                                fz.CreateEmptyDirectories = true;
                                fz.ExtractZip(pathZip, Service.Mapper.ReportsPath + @"\MODULES\", "");
                                File.Delete(pathZip);
                            }
                            catch (Exception ex)
                            {
                                string message =
                                    String.Format(
                                        "Ошибка при загрузке шаблона. Локальный путь:{0}.URL:{1}",
                                        pathZip,
                                        pathRemouteZip);
                                MessageBox.Show("Ошибка при загрузке шаблона", @"Ошибка",
                                                MessageBoxButtons.OK, MessageBoxIcon.Error);
                                KSBase.ClientLogger.Error(message, ex);
                                needClose = true;
                                throw ex;
                            }

                        }
                        else
                        {
                            MessageBox.Show(@"Ошибка при архивации шаблона на сервере. " + q.U,
                                                                    @"Ошибка",
                                                                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                            KSBase.ClientLogger.Error(String.Format("Ошибка при архивации шаблона({0}) на сервере. {1}", s, q.L));
                            needClose = true;
                        }
                    }

                    // repmaker_h.xls is the workbook that bwCallExcl_DoWork opens next; it is
                    // fetched in the same way as the report template.
                    const string repName = "repmaker_h.xls";
                    if (!File.Exists(Service.Mapper.ReportsPath + Path.DirectorySeparatorChar + repName))
                    {
                        ServerResult q = sgr.Service.PrepareTemplate(repName);
                        if (q.S)
                        {
                            string pathZip = Service.Mapper.ReportsPath + Path.DirectorySeparatorChar + repName + @".zip";
                            string pathRemouteZip = sgr.Service.Url.Substring(0, sgr.Service.Url.LastIndexOf(@"/")) +
                                                    @"/TEMP/OUT/" + repName + @".zip";
                            try
                            {
                                WebClient wc = new WebClient();
                                wc.DownloadFile(pathRemouteZip, pathZip);
                                VALSANO.Web.SmartBudget.KSPrimary.KSZipHandler.UnZip(pathZip,
                                                                       Service.Mapper.ReportsPath + Path.DirectorySeparatorChar + repName);
                                File.Delete(pathZip);
                            }
                            catch (Exception ex)
                            {
                                string message =
                                    String.Format(
                                        "Ошибка при загрузке шаблона. Локальный путь:{0}.URL:{1}",
                                        pathZip,
                                        pathRemouteZip);
                                MessageBox.Show("Ошибка при загрузке шаблона", @"Ошибка",
                                                MessageBoxButtons.OK, MessageBoxIcon.Error);
                                KSBase.ClientLogger.Error(message, ex);
                                needClose = true;
                                throw ex;
                            }
                        }
                        else
                        {
                            MessageBox.Show(@"Ошибка при архивации шаблона на сервере. " + q.U,
                                                                    @"Ошибка",
                                                                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                            KSBase.ClientLogger.Error(String.Format("Ошибка при архивации шаблона({0}) на сервере. " + q.L, repName));
                            needClose = true;
                        }
                    }
                }
                else
                {
                    // Too few c_nastr rows: the completion handler sees false and shows the
                    // settings error.
                    e.Result = false;
                }
            }
            catch (InvalidOperationException ex)
            {
                KSBase.ClientLogger.Error("Ошибка при печати документа. Незарегистрированна dll", ex);
                dllError = true;
                needClose = true;
                e.Result = false;
            }
            catch (Exception ex)
            {
                KSBase.ClientLogger.Error("Ошибка при печати документа", ex);
                e.Result = false;
                needClose = true;
            }
        }

        /// <summary>
        /// Loads the data set through the ObjectManager argument; a missing manager or any
        /// exception leaves reportData null, and an exception also raises needClose.
        /// </summary>
        private void BwGetRepData_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                Service.ObjectManager om = e.Argument as Service.ObjectManager;

                if (om != null)
                {
                    reportData = om.Load() as DataSet;
                }
                else
                {
                    reportData = null;
                }
            }
            catch (Exception ex)
            {
                KSBase.ClientLogger.Error(ex);
                reportData = null;
                needClose = true;
            }
        }

        /// <summary>
        /// Closes the wait message, then checks the loaded data in order: no tables, an empty first
        /// table, empty c_nastr. Each failure shows a message and either re-enables the button or
        /// closes a hidden form. With valid data it picks the template, removes Guid columns, reads
        /// the output format and starts the matching generation worker.
        /// </summary>
        private void BwGetRepData_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                fmProgress.Close();

                // In hidden mode a load failure closes the form at once.
                if (needClose && dsReportSettings == null)
                {
                    Close();
                    return;
                }
                if (reportData == null || reportData.Tables.Count == 0)
                {
                    MessageBox.Show("Ошибка при получении данных от сервиса", "Ошибка", MessageBoxButtons.OK,
                                    MessageBoxIcon.Error);
                    if (dsReportSettings != null)
                    {
                        // The button is looked up with ContainsKey first here; the later branches
                        // find it by name directly.
                        if (pnlContainer.Controls.ContainsKey("btnExecRep"))
                        {
                            pnlContainer.Controls["btnExecRep"].Enabled = true;
                        }
                    }
                    else
                    {
                        Close();
                        return;
                    }
                }
                else if (reportData.Tables[0].Rows.Count == 0)
                {
                    MessageBox.Show("Нет данных для печати", "Внимание", MessageBoxButtons.OK, MessageBoxIcon.None);
                    if (dsReportSettings != null)
                    {
                        pnlContainer.Controls["btnExecRep"].Enabled = true;
                    }
                    else
                    {
                        Close();
                        return;
                    }
                }
                else if (reportData.Tables["c_nastr"].Rows.Count == 0)
                {
                    MessageBox.Show("Не удалось получить настройки отчета", "Ошибка", MessageBoxButtons.OK,
                                    MessageBoxIcon.Error);
                    if (dsReportSettings != null)
                    {
                        pnlContainer.Controls["btnExecRep"].Enabled = true;
                    }
                    else
                    {
                        Close();
                        return;
                    }
                }
                else
                {
                    // templName starts as empty text, so only a templName row holding DBNull stops
                    // the run; a data set without such a row continues with an empty name.
                    object templName = "";
                    templPos = -1;
                     
                    // Scans every c_nastr row: templName takes the value of a row whose nastr is
                    // templName, and templPos is incremented once per row.
                    foreach (DataRow dr in reportData.Tables["c_nastr"].Rows)
                    {
                        if (dr["nastr"].ToString().Trim() == "templName")
                        {
                            templName = dr["value"];
                        }
                        templPos++;
                    }
                    if (templName == DBNull.Value)
                    {
                        MessageBox.Show("Не удалось получить имя шаблона для печати", "Ошибка", MessageBoxButtons.OK,
                                        MessageBoxIcon.Error);
                        pnlContainer.Controls["btnExecRep"].Enabled = true;
                    }
                    else
                    {
                    
                        string s = templName.ToString();
                        // Leading and trailing line breaks are removed, then the value is split on
                        // line breaks; a.xls and b.xls on two lines give two variants.
                        string s0 =s.Trim(new char[]{'\n'});
                        
                        string[] template_variants = s0.Split(new char[] {'\n'});
                        if (template_variants.Length > 1)
                        {
                        //Выбор варианта шаблона
                            var fctv = new FormSelectTemplVariants(template_variants);
                            fctv.ShowDialog();
                            string selected_variant = fctv.selectedVariant;
                            // The chosen variant is written back into c_nastr at templPos, where
                            // the generation workers read the template name.
                            reportData.Tables["c_nastr"].Rows[templPos]["value"] = selected_variant;
                        }
                        // Guid columns are removed from the first data table; the index only
                        // advances when nothing was removed, because removal shifts the next
                        // column into the same position.
                        for (int j = 0; j < reportData.Tables[0].Columns.Count; )
                        {
                            if (reportData.Tables[0].Columns[j].DataType == Type.GetType("System.Guid"))
                            {
                                reportData.Tables[0].Columns.Remove(reportData.Tables[0].Columns[j]);
                            }
                            else
                            {
                                j++;
                            }
                        }
                        
                        // The report mode comes from a server setting fetched with a single-value
                        // query; only a non-empty first cell is used.
                        var result = KSCommon.CommonUtils.GetDataSet("select dbo.get_val('NASTR_SERVER_REPORT_MODE','CASE_VALUE', 0)");
                        
                        if (result != null && result.S)
                        {
                            ServerQueryResult sqr = (ServerQueryResult)result;
                            
                            if (sqr.D != null && (sqr.D as DataSet).Tables.Count > 0 && (sqr.D as DataSet).Tables[0].Rows.Count > 0
                                && (sqr.D as DataSet).Tables[0].Columns.Count > 0 && (sqr.D as DataSet).Tables[0].Rows[0][0] != DBNull.Value)
                            {
                                string gen_format_all = (sqr.D as DataSet).Tables[0].Rows[0][0].ToString();
                                if (gen_format_all != null && gen_format_all != "")
                                {
                                    // The setting is a #-separated string; its first field is
                                    // parsed as the format number, so 2#abc gives 2.
                                    string id = gen_format_all.Substring(gen_format_all.Split('#')[0].Length + 1);

                                    string[] res = id.Split('#');
                                    // The format is taken only while still None, so the first
                                    // value read stays for the life of the form.
                                    if (repGenFormat == (int)GenFormats.None)
                                       repGenFormat = Convert.ToInt32(gen_format_all.Split('#')[0]); 
                               }
                            }                        
                        }

                        // DBF format runs bwGenDBF and then bwCallExcl; every other format, None
                        // included, runs bwGenDll with the format as its argument.
                        if (repGenFormat == (int)GenFormats.DBF)
                        {
                            bwGenDBF.RunWorkerAsync();
                            fmProgress = new FormMessage("Пожалуйста подождите...", "Идет выгрузка данных в формат ДБФ");
                            fmProgress.Show();
                        }
                        else
                        {
                            bwGenDll.RunWorkerAsync(repGenFormat);
                            fmProgress = new FormMessage("Пожалуйста подождите...", "Идет генерация отчета");
                            fmProgress.Show();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure here is logged; a hidden form closes, while an interactive one stays
                // open with its button disabled.
                KSBase.ClientLogger.Error(ex);
                if (dsReportSettings == null)
                {
                    Close();
                    return;
                }
            }
        }

        /// <summary>
        /// Opens what bwGenDll produced and then closes the form in either mode. Several files go
        /// to FormMultiResultOpen; a single entry starting with # is an error code turned into a
        /// message by Repmaker.getErrorMessage; otherwise the file is launched with RunProcess.
        /// </summary>
        private void bwGenDll_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            fmProgress.Close();
            if (needClose && dsReportSettings == null)
            {
                Close();
                return;
            }
            try
            {
                string s;
                Repmaker rp = new Repmaker();
                switch (repGenFormat)
                {
                    case (int)GenFormats.None:
                    case (int)GenFormats.Calc:
                    case (int)GenFormats.HTML://HTML
                        {
                            // None, Calc and HTML results are opened as produced.
                            if (result.Count > 1)
                            {
                                FormMultiResultOpen fmr = new FormMultiResultOpen(result, repGenFormat);
                                fmr.ShowDialog();
                            }
                            else
                            {
                                s = result[0];
                                if (s.StartsWith("#"))
                                {
                                    MessageBox.Show(rp.getErrorMessage(s));
                                }
                                else
                                {
                                    RunProcess(s, " ");
                                }
                            }
                            break;
                        }
                    case (int)GenFormats.Excel://Excel
                        {
                            if (result.Count > 1)
                            {
                                FormMultiResultOpen fmr = new FormMultiResultOpen(result, repGenFormat);
                                fmr.ShowDialog();
                            }
                            else
                            {
                                s = result[0];
                                if (s.StartsWith("#"))
                                {
                                    MessageBox.Show(rp.getErrorMessage(s));
                                }
                                else
                                {
                                    FileInfo fi = new FileInfo(s);

                                    // Excel output is renamed from .htm to .xls before opening, so
                                    // report.htm becomes report.xls.
                                    fi.MoveTo(s.Replace(".htm", ".xls"));
                                    RunProcess(s.Replace(".htm", ".xls"), " ");
                                }
                            }
                            break;
                        }
                }
                // The form closes after opening the results, in interactive mode too.
                Close();
            }
            catch (Exception ex)
            {
                // A null or empty result list ends up here; an interactive form then stays open
                // with its button disabled.
                KSBase.ClientLogger.Error(ex);
                if (dsReportSettings == null)
                {
                    Close();
                    return;
                }
            }
        }

        /// <summary>
        /// Generates the report with Repmaker. Template properties come from the m_get_shabl_prop
        /// server procedure; when it returns no tables, the template archive is brought up to date
        /// from the server, unpacked and converted with CellConvert. Failures are logged and raise
        /// needClose rather than escaping.
        /// </summary>
        private void bwGenDll_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // The format chosen in BwGetRepData_RunWorkerCompleted arrives as the argument and
                // is stored back into the field the completion handler switches on.
                repGenFormat = (int) e.Argument;
                result = null;

                try
                {
                    // Like the DBF worker, this needs more than one c_nastr row and reads the
                    // template name at templPos.
                    if (reportData != null && reportData.Tables["c_nastr"] != null &&
                        reportData.Tables["c_nastr"].Rows.Count > 1)
                    {
                        object templName = reportData.Tables["c_nastr"].Rows[templPos]["value"];
                        string s = templName.ToString();
                        DataSet ds = splitReportData(1, reportData);

                        DataSet dsPath = splitReportData(2, reportData);
                        KSBase.ClientLogger.Warn("Запуск генератора отчетов");
                        Repmaker rm = new Repmaker();
                        DataSet kv;
                        // Single quotes in the template name are doubled so the name stays one SQL
                        // string literal: a'b is sent as 'a''b'.
                        ServerResult shablResult = KSCommon.CommonUtils.GetDataSet(String.Format("exec m_get_shabl_prop '{0}'", s.Replace("'", "''")));
                        if (shablResult != null && shablResult.S)
                        {
                            ServerQueryResult sqr = (ServerQueryResult)shablResult;
                            kv = (DataSet)sqr.D;

                            // No tables back from the procedure means the template file itself has
                            // to supply the properties.
                            if (kv.Tables.Count == 0)
                            {
                                bool allOk = true;
                                ServerGetResult sgr = ServiceWrapper.GetService(VALSANO.Web.SmartBudget.KSCommon.SmartClientSettings.ConnectionString);
                                if (!sgr.S)
                                {
                                    e.Result = false;
                                    return;
                                }

                                // The archive is downloaded when missing locally, or when its hash
                                // differs from the server's; DownLoadRepFile results are collected
                                // in allOk.
                                if (!File.Exists(Service.Mapper.ReportsPath + Path.DirectorySeparatorChar + s + ".zip"))
                                {
                                    allOk &= ReportClass.DownLoadRepFile(s, sgr, 
                                                                         @"Ошибка при архивации шаблона на сервере",
                                                                     String.Format(
                                                                         "Ошибка при архивации шаблона({0}) на сервере", s),
                                                                     @"Ошибка при загрузке шаблона. ", 1);
                                }
                                else
                                {
                                    
                                    byte[] loc = VALSANO.Web.SmartBudget.KSPrimary.Misc.GetHashFromFile(Service.Mapper.ReportsPath + Path.DirectorySeparatorChar + s + ".zip");
                                    byte[] rem = sgr.Service.GetHash(s + ".zip");

                                    if (!VALSANO.Web.SmartBudget.KSPrimary.Misc.HashEqual(loc, rem))
                                    {
                                        allOk &= ReportClass.DownLoadRepFile(s, sgr,
                                                @"Ошибка при архивации шаблона на сервере",
                                            String.Format(
                                                "Ошибка при архивации шаблона({0}) на сервере", s),
                                            @"Ошибка при загрузке шаблона. ", 1);
                                    }
                                }
                                try
                                {
                                    // An existing unpacked template is deleted before unpacking,
                                    // so the file always comes from the current archive; unpacking
                                    // errors are only logged.
                                    if (File.Exists(Service.Mapper.ReportsPath + Path.DirectorySeparatorChar + s))
                                    {
                                        File.Delete(Service.Mapper.ReportsPath + Path.DirectorySeparatorChar + s);
                                    }
                                    VALSANO.Web.SmartBudget.KSPrimary.KSZipHandler.UnZip(Service.Mapper.ReportsPath + Path.DirectorySeparatorChar + s + ".zip", 
                                        Service.Mapper.ReportsPath + Path.DirectorySeparatorChar + s);
                                }
                                catch (Exception rmex)
                                {
                                    KSBase.ClientLogger.Error(
                                        String.Format("Ошибка при распаковке файла {0}", s + ".zip"), rmex);
                                }

                                // Without the unpacked template the worker stops with a message
                                // and needClose set.
                                if (File.Exists(Service.Mapper.ReportsPath + Path.DirectorySeparatorChar + s))
                                {
                                    CellConvert ccc = new CellConvert();
                                    // The path is rebuilt with a single backslash between the
                                    // reports folder and the template name.
                                    kv = ccc.ConvertToDataSet(Service.Mapper.ReportsPath.Trim('\\') + "\\" + s);
                                }
                                else
                                {
                                    KSBase.ClientLogger.Error("Ошибка получения файла шаблона");
                                    MessageBox.Show("Ошибка при получении шаблона");
                                    needClose = true;
                                    return;
                                }
                            }

                        }
                        else
                        {
                            KSBase.ClientLogger.Error("Ошибка при получении шаблона с сервера");
                            MessageBox.Show("Ошибка при получении шаблона с сервера");
                            needClose = true;
                            return;
                        }
                        // The format selects Repmaker's output type; each branch passes the
                        // template properties, data tables, first settings table, generator path
                        // twice and template name.
                        switch (repGenFormat)
                        {
                            // With no format setting found, HTML output is used and a warning
                            // logged.
                            case (int)GenFormats.None:
                                {
                                    KSBase.ClientLogger.Warn("Настройка 'Формат генерируемых отчётов' в базе не найдена. Используем HTML формат.");
                                    rm.reportType = ExportTo.create_html;
                                    try
                                    {
                                        result = rm.ReportGenerate(kv, ds, dsPath.Tables[0], Service.Mapper.RepGenPath, 
                                        Service.Mapper.RepGenPath, s);
                                    }
                                    catch (Exception genEx)
                                    {
                                        KSBase.ClientLogger.Error(string.Format("Ошибка при вызове генератора отчетов.Путь:{0}.", 
                                            Service.Mapper.RepGenPath), genEx);
                                        // The rethrow goes to the inner catch, which logs again
                                        // and sets needClose.
                                        throw;
                                    }
                                    break;
                                }
                            case (int)GenFormats.Excel:
                                {
                                    KSBase.ClientLogger.Debug("Формат генерируемых отчётов - Excel.");
                                    rm.reportType = ExportTo.create_excel;
                                    try
                                    {
                                        result = rm.ReportGenerate(kv, ds, dsPath.Tables[0], Service.Mapper.RepGenPath,
                                        Service.Mapper.RepGenPath, s);
                                    }
                                    catch (Exception genEx)
                                    {
                                        KSBase.ClientLogger.Error(string.Format("Ошибка при вызове генератора отчетов.Путь:{0}.",
                                          Service.Mapper.RepGenPath), genEx);
                                        throw;
                                    }
                                    break;
                                }
                            case (int)GenFormats.Calc:
                                {
                                    KSBase.ClientLogger.Debug("Формат генерируемых отчётов - Open Office.");
                                    rm.reportType = ExportTo.create_calc;
                                    try
                                    {
                                        result = rm.ReportGenerate(kv, ds, dsPath.Tables[0], Service.Mapper.RepGenPath,
                                        Service.Mapper.RepGenPath, s);
                                    }
                                    catch (Exception genEx)
                                    {
                                        KSBase.ClientLogger.Error(string.Format("Ошибка при вызове генератора отчетов.Путь:{0}.",
                                          Service.Mapper.RepGenPath), genEx);
                                        throw;
                                    }
                                    break;
                                }
                            case (int)GenFormats.HTML:
                                {
                                    KSBase.ClientLogger.Debug("Формат генерируемых отчётов - HTML.");
                                    rm.reportType = ExportTo.create_html;
                                    result = rm.ReportGenerate(kv, ds, dsPath.Tables[0], Service.Mapper.RepGenPath,
                                    Service.Mapper.RepGenPath, s);
                                    break;
                                }
                        }
                    }
                }
                catch (Exception oex)
                {
                    // Generation errors do not escape the worker; the completion handler finds
                    // result null.
                    KSBase.ClientLogger.Error(oex);
                    needClose = true;
                }
            }
            catch (Exception ex)
            {
                KSBase.ClientLogger.Error(ex);
                needClose = true;
            }
        }

        /// <summary>
        /// Запускает документ, используя каталог генератора отчетов в качестве рабочего.
        /// </summary>
        /// <param name="process">Путь к запускаемому файлу</param>
        /// <param name="param">параметры запускаемого файла</param>
        public static void RunProcess(String process, String param)
        {
            // Start runs the file with the generator folder as working directory, and Close then
            // releases the Process object's resources without ending the started program.
            Process reportProcess = new Process();
            try
            {
                reportProcess.StartInfo.FileName = process;
                reportProcess.StartInfo.Arguments = param;
                reportProcess.StartInfo.WorkingDirectory = Service.Mapper.RepGenPath;
                reportProcess.Start();
                reportProcess.Close();
            }
            catch (IOException ex)
            {
                // IO errors are logged in four parts and swallowed, so the caller goes on as if
                // the file opened.
                KSBase.ClientLogger.Error(ex.Message);
                if (ex.InnerException != null)
                    KSBase.ClientLogger.Error(ex.InnerException.Message);
                KSBase.ClientLogger.Error(ex.Source);
                KSBase.ClientLogger.Error(ex.StackTrace);
            }
            catch (Exception ex)
            {
                KSBase.ClientLogger.Error(ex.Message);
                if (ex.InnerException != null)
                    KSBase.ClientLogger.Error(ex.InnerException.Message);
                KSBase.ClientLogger.Error(ex.Source);
                KSBase.ClientLogger.Error(ex.StackTrace);
                // Other errors are logged and rethrown to the caller, whose catch logs them again.
                throw ex;
            }
        }

        /// <summary>
        /// A null Result from bwGenDBF starts the Excel step; any other Result shows the settings
        /// error, which closes the form.
        /// </summary>
        private void bwGenDBF_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                fmProgress.Close();
                if (needClose && dsReportSettings == null)
                {
                    Close();
                    return;
                }
                // bwGenDBF leaves Result null on success and sets it to false on failure.
                if (e.Result == null)
                {
                    bwCallExcl.RunWorkerAsync();
                    fmProgress = new FormMessage("Пожалуйста подождите...", "Запускается генератор отчета в Excel");
                    fmProgress.Show();
                }
                else
                {
                    showErrNastr();
                }
            }
            catch (Exception ex)
            {
                KSBase.ClientLogger.Error(ex);
                if (dsReportSettings == null)
                {
                    Close();
                    return;
                }
            }
        }

        /// <summary>
        /// Ends the DBF pipeline: an interactive form re-enables its button for another run, a
        /// hidden form closes.
        /// </summary>
        private void bwCallExcl_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            fmProgress.Close();
            if (needClose && dsReportSettings == null)
            {
                Close();
                return;
            }
            try
            {
                if (dsReportSettings != null)
                {
                    pnlContainer.Controls["btnExecRep"].Enabled = true;
                }
                else
                {
                    Close();
                    return;
                }
            }
            catch (Exception ex)
            {
                KSBase.ClientLogger.Error(ex);
                if (dsReportSettings == null)
                {
                    Close();
                    return;
                }
            }
        }

        private void pnlContainer_Paint(object sender, PaintEventArgs e)
        {
        }

        /// <summary>
        /// Saves the window bounds that the constructor restored with LoadBounds.
        /// </summary>
        private void FormReport_FormClosing(object sender, FormClosingEventArgs e)
        {
            SaveBounds();
        }
        #region ***Автогенерированный код(не пытаться запустить дизайн формы иначе всё упадет!)***

        /// <summary>
        /// Disposes the designer component container, then lets the base form release the rest.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the four workers and wires each to its DoWork and RunWorkerCompleted pair, and
        /// docks pnlContainer over the whole form with auto-scroll so tall generated layouts can be
        /// scrolled.
        /// </summary>
        private void InitializeComponent()
        {
            this.bwGetRepData = new System.ComponentModel.BackgroundWorker();
            this.bwGenDBF = new System.ComponentModel.BackgroundWorker();
            this.bwCallExcl = new System.ComponentModel.BackgroundWorker();
            this.pnlContainer = new System.Windows.Forms.Panel();
            this.bwGenDll = new System.ComponentModel.BackgroundWorker();
            this.SuspendLayout();
            // 
            // bwGetRepData
            // 
            this.bwGetRepData.WorkerReportsProgress = true;
            this.bwGetRepData.DoWork += new System.ComponentModel.DoWorkEventHandler(this.BwGetRepData_DoWork);
            this.bwGetRepData.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.BwGetRepData_RunWorkerCompleted);
            // 
            // bwGenDBF
            // 
            this.bwGenDBF.WorkerReportsProgress = true;
            this.bwGenDBF.DoWork += new System.ComponentModel.DoWorkEventHandler(this.bwGenDBF_DoWork);
            this.bwGenDBF.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.bwGenDBF_RunWorkerCompleted);
            // 
            // bwCallExcl
            // 
            this.bwCallExcl.WorkerReportsProgress = true;
            this.bwCallExcl.DoWork += new System.ComponentModel.DoWorkEventHandler(this.bwCallExcl_DoWork);
            this.bwCallExcl.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.bwCallExcl_RunWorkerCompleted);
            // 
            // pnlContainer
            // 
            this.pnlContainer.AutoScroll = true;
            this.pnlContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlContainer.Location = new System.Drawing.Point(0, 0);
            this.pnlContainer.Name = "pnlContainer";
            this.pnlContainer.Size = new System.Drawing.Size(600, 557);
            this.pnlContainer.TabIndex = 7;
            this.pnlContainer.Paint += new System.Windows.Forms.PaintEventHandler(this.pnlContainer_Paint);
            // 
            // bwGenDll
            // 
            this.bwGenDll.DoWork += new System.ComponentModel.DoWorkEventHandler(this.bwGenDll_DoWork);
            this.bwGenDll.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.bwGenDll_RunWorkerCompleted);
            // 
            // FormReport
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.ClientSize = new System.Drawing.Size(600, 557);
            this.Controls.Add(this.pnlContainer);
            this.MaximizeBox = false;
            this.Name = "FormReport";
            this.Text = "FormReport";
            this.Load += new System.EventHandler(this.FormReport_Load);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormReport_FormClosing);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
