/*
 * Builds and runs a report: it loads the report's settings and variants into a ReportControls
 * model for the FormNewReport dialog, turns the user's choices into a parameter list, and fetches
 * the report data on a background worker. The data is then shaped, by adding filter and grouping
 * rows to the c_nastr table and dropping Guid columns, and handed to one of two output paths. The
 * DBF path exports to DBF, refreshes the template, modules and repmaker archives from the server,
 * and starts the Excel wrapper. The other path loads or converts the template and runs the
 * Repmaker generator, then opens the file or files it produced. The workers are chained through
 * completed handlers that run on the UI thread, and they share state through the reportData,
 * param, result, repGenFormat and dllError fields.
 */
using System;
using System.Data;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using VALSANO.Web.SmartBudget.KSPrimary;
using VALSANO.Web.SmartBudget.Interfaces;
using VALSANO.Web.SmartBudget.Service;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.KSCommon;
using VALSANO.Web.SmartBudget.Classes;
using KSCommon.Services;
using Allabex.Reports;
using Allabex.Repmaker;
using System.Diagnostics;
using System.ComponentModel;
using ICSharpCode.SharpZipLib.Zip;


namespace VALSANO.Web.SmartBudget.Forms
{
    /// <summary>
    /// Holds the state for one report run. Call getReportControls before Draw, because Draw does
    /// nothing until rc is built. ExecuteReport starts the chain getData, then getDataCompleted,
    /// then either bwGenDBF followed by bwCallExcl, or bwGenDll followed by its completed handler.
    /// </summary>
    public class ReportClass
    {
        /// <summary>
        /// m_link is the gate link and m_variant the requested variant, which may be null or the
        /// text "null". m_squeryCode selects both the toolbar and the settings query.
        /// </summary>
        string m_link, m_variant, m_squeryCode, m_generator;
        System.Data.DataSet myDS;
        FormNewReport fnr;
        ReportControls rc;
        ToolBarManager m_toolBarManager;
        /// <summary>
        /// Filled by the getData worker and read afterwards by getDataCompleted and by both
        /// generator workers, so it is shared across threads in sequence.
        /// </summary>
        DataSet reportData;
        FormMessage fmProgress;
        /// <summary>
        /// Each worker is created once in the constructor and its handlers are wired there. A
        /// worker can be rerun only after its previous run has completed.
        /// </summary>
        BackgroundWorker bwGetData, bwGenDBF, bwCallExcl, bwGenDll;
        /// <summary>
        /// Set only by the InvalidOperationException catch in bwGenDBF_DoWork. showErrNastr reads
        /// it to choose between its two error messages.
        /// </summary>
        bool dllError;
        /// <summary>
        /// The list built by createParams. getDataCompleted reads the filter string at index 7 and
        /// the grouping string at index 10 of its string array.
        /// </summary>
        ArrayList param;
        /// <summary>
        /// Set by bwGenDll_DoWork to the output paths from Repmaker, or left null on any failure.
        /// The completed handler opens nothing when it is null or empty.
        /// </summary>
        List<string> result;
        /// <summary>
        /// Copied from the bwGenDll argument so that bwGenDll_RunWorkerCompleted can pick how to
        /// open the result.
        /// </summary>
        int repGenFormat;

        public ReportClass(FormNewReport fnr1, string variant, string link, string squeryCode, string generator)
        {
            fnr = fnr1;

            // The link is written to the form only when the form has none yet, so a gate link
            // already on the form is kept.
            if (fnr.gateLink == null)
                fnr.gateLink = link;

            m_variant = variant;
            m_link = link;
            m_squeryCode = squeryCode;
            m_generator = generator;

            // Four workers wired in the order of the chain. Data retrieval runs first, and its
            // completion starts either the DBF worker, which in turn starts the Excel wrapper
            // worker, or the generator worker.
            bwGetData = new BackgroundWorker();
            bwGetData.DoWork += new DoWorkEventHandler(getData);
            bwGetData.RunWorkerCompleted += new RunWorkerCompletedEventHandler(getDataCompleted);

            bwGenDBF = new BackgroundWorker();
            bwGenDBF.DoWork += new DoWorkEventHandler(bwGenDBF_DoWork);
            bwGenDBF.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bwGenDBF_RunWorkerCompleted);

            bwCallExcl = new BackgroundWorker();
            bwCallExcl.DoWork += new DoWorkEventHandler(bwCallExcl_DoWork);
            bwCallExcl.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bwCallExcl_RunWorkerCompleted);

            bwGenDll = new BackgroundWorker();
            bwGenDll.DoWork += new DoWorkEventHandler(bwGenDll_DoWork);
            bwGenDll.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bwGenDll_RunWorkerCompleted);
        }

        /// <summary>
        /// Builds the form's toolbar from the manager for m_squeryCode. If
        /// ObjectManager.PrepareManager returns null, the method returns before loading and the
        /// toolbar is not built.
        /// </summary>
        public void getToolBar()
        {
            #region Получение панели
            m_toolBarManager = ToolBarManager.PrepareToolBarManager(m_squeryCode, false, "");

            ObjectManager toolBarManager = ObjectManager.PrepareManager(m_toolBarManager);

            if (toolBarManager == null)
                return;

            // Loading must finish before BuildToolbar, because the form builds its buttons from
            // the loaded manager.
            toolBarManager.LoadWithProgress();

            fnr.BuildToolbar(m_toolBarManager);
            #endregion
        }

        /// <summary>
        /// Shows the settings dialog modally. It is a no-op until getReportControls has built rc,
        /// for example when the settings could not be loaded.
        /// </summary>
        public void Draw()
        {
            if (rc == null)
                return;
            fnr.Draw(rc);
            fnr.ShowDialog();
        }

        /// <summary>
        /// Loads the report settings, creates the ReportControls model with the user link and the
        /// period dates, and then applies a variant. The requested variant is used if there is one,
        /// otherwise the first available variant.
        /// </summary>
        public void getReportControls()
        {
            string variant = m_variant;

            myDS = getReportSettingsList(m_link, variant, m_squeryCode);

            // The period begin, end and current dates are loaded here and passed to ReportControls
            // as short date strings.
            DateManager dateManager = DateManager.GetDateManager();
            dateManager.GetData();

            // This assumes the "user" table has at least one row. A null DataSet means the
            // settings could not be loaded, and the message has already been shown.
            if (myDS == null)
                return;
            string tempUser = myDS.Tables["user"].Rows[0]["link"].ToString();
            fnr.user = tempUser;
            rc = new ReportControls(myDS, tempUser, dateManager.Begin.ToShortDateString(), dateManager.End.ToShortDateString(), dateManager.Current.ToShortDateString());

            // Fills the controls with the user's stored values from the same settings DataSet
            // before any variant is applied.
            rc.SetUserValue(myDS);


            #region Применяем вариант
            if (rc.UseVariant)
            {
                // The text "null" counts as no variant, the same marker that createParams sends
                // when variants are not used.
                if ((variant != null) && (variant != "null"))
                {
                    rc.setActiveVariant(variant);
                }
                //второе условие - по умолчанию вариант не был выбран
                if (rc.getActiveVariant == "")
                {
                    // The first entry of Variants() becomes the default. If that entry is not a
                    // ReportVariant, the error is only logged and the active variant stays empty.
                    Array tmpVariants = rc.Variants();
                    if (tmpVariants.Length > 0)
                    {
                        ReportVariant tmpVariant = tmpVariants.GetValue(0) as ReportVariant;
                        if (tmpVariant != null)
                            rc.setActiveVariant(tmpVariant.Link);
                        else
                            ClientLogger.Error(String.Format("Ошибка при получении линка первого варианта отчета {0}", rc.Title));
                    }
                }

                // Loads the stored values of the active variant for this user and applies them
                // over the controls. It runs even when the active variant is still empty.
                DataSet variantdata = getReportVariant(rc.Link, rc.getActiveVariant, tempUser);
                rc.ApplyVariant(variantdata, tempUser);
            }
            #endregion
        }


        /// <summary>
        /// Loads the stored data of one report variant through a NewReportManager keyed
        /// "report_{link}", with the arguments link, variant and user. It returns null with no
        /// message when the manager cannot be prepared, and null with a message when the load does
        /// not yield a DataSet.
        /// </summary>
        public static DataSet getReportVariant(int link, string variant, string user)
        {
            DataSet variants = null;

            string[] tmpArray = new string[3];
            tmpArray[0] = link.ToString();
            tmpArray[1] = variant;
            tmpArray[2] = user;
            NewReportManager reportManager = NewReportManager.GetReportManager(string.Format("report_{0}", link), tmpArray);

            ObjectManager newReportManager = ObjectManager.PrepareManager(reportManager);

            if (newReportManager != null)
            {
                variants = newReportManager.Load() as DataSet;

                if (variants == null)
                    MessageBox.Show("Печать возможна только при установленной связи с сервером!");

            }

            return variants;
        }

        /// <summary>
        /// Same pattern as getReportVariant, but keyed by the gate link. The arguments are the gate
        /// link, the variant, the current user name and the query code. The result holds the report
        /// definition, including the "user" table read by getReportControls.
        /// </summary>
        DataSet getReportSettingsList(string gateLink, string variant, string squeryCode)
        {
            DataSet newDataSet = null;

            string[] tmpArray = new string[] { gateLink, variant, SmartClientSettings.UserName, squeryCode };
            #region Получение данных
            NewReportManager reportManager = NewReportManager.GetReportManager(string.Format("report_{0}", gateLink), tmpArray);
            ObjectManager newReportManager = ObjectManager.PrepareManager(reportManager);

            if (newReportManager != null)
            {
                newDataSet = newReportManager.Load() as DataSet;

                if (newDataSet == null)
                    MessageBox.Show("Печать возможна только при установленной связи с сервером!");
            }
            #endregion

            return newDataSet;
        }

        #region События формы (настройка)
        /// <summary>
        /// Starts data retrieval, but only when getFirstRequiredNotChecked returns an empty string,
        /// meaning every required filter has a selection. Otherwise the names it returns are listed
        /// to the user.
        /// </summary>
        public void ExecuteReport()
        {
            string tempValue = fnr.getFirstRequiredNotChecked();
            if (tempValue == "")
            {
                fnr.saveControlValues();//переносим значения из контролов в workControl

                // rc is taken from the form after saveControlValues, so the parameters reflect the
                // values just copied out of the controls.
                rc = fnr.rc;

                param = createParams(rc);

                // The progress form is created after the worker starts. This is still ordered
                // correctly, because RunWorkerCompleted is posted to the UI thread and cannot run
                // until this handler returns, so getDataCompleted always finds fmProgress set.
                bwGetData.RunWorkerAsync(param);

                fmProgress = new FormMessage("Пожалуйста подождите...", "Идет получение данных...");
                fmProgress.Show();
            }
            else
            {
                MessageBox.Show(String.Format("Для формирования отчета необходимо выбрать элементы в отборе:\r\n {0}", tempValue));
            }
        }

        /// <summary>
        /// Builds the two-element list passed to the data worker. Element 0 is the query name
        /// "report_data_{code}". Element 1 is a fixed-order array of 14 strings that holds the
        /// user, the connection string, the control, filter and grouping strings, the title, the
        /// gate link and the variant.
        /// </summary>
        private ArrayList createParams(ReportControls rc)
        {
            byte[] data = null;

            // The optional grouping table is serialized and compressed. With no group table, the
            // grouping entry in the array is null rather than empty.
            if (fnr.groupTable1 != null)
            {
                MemoryStream ms = ObjectSerializer.Serialize(fnr.groupTable1);
                data = KSZipHandler.Compress(ms);
            }

            string bytedata = "";
            if (data != null)
            {
                // Bytes are sent as comma-separated decimal text, so the bytes {31, 139, 8} become
                // "31,139,8" once the trailing comma is trimmed.
                foreach (byte b in data)
                    bytedata += b.ToString() + ",";
                if (bytedata.Length > 0)
                    bytedata = bytedata.TrimEnd(',');
            }
            else
                bytedata = null;

            #region Добавление контролов в строку
            // controlString collects "code=value;" pairs from the common controls, and
            // strControlOtbor does the same for the filters.
            string controlString = "", strControlOtbor = "";
            foreach (ReportCommonControl it in rc.CommonControls())
            {
                switch (it.ControlType.ToLower())
                {
                    case "combobox":
                        {
                            // List controls send the 1-based position of the chosen value in the
                            // comma-separated Source. With Source "A,B,C" and Value "B" the pair
                            // is "code=2;". A value not in the list adds nothing, and a value
                            // listed twice adds a pair for each match.
                            string[] source = it.Source.Split(',');
                            for (int i = 0; i < source.Length; i++)
                            {
                                if (source[i] == it.Value)
                                    controlString += it.Code + "=" + (i + 1) + ";";
                            }
                        }
                        break;
                    case "checkbox":
                        {
                            // The checkbox sends 1 only when Value equals the exact label compared
                            // here, and 0 for anything else.
                            if (it.Value == "Вкл.")
                                controlString += it.Code + "=1;";
                            else
                                controlString += it.Code + "=0;";
                        }
                        break;
                    case "optiongroup":
                        {
                            string[] source = it.Source.Split(',');
                            for (int i = 0; i < source.Length; i++)
                            {
                                if (source[i] == it.Value)
                                    controlString += it.Code + "=" + (i + 1) + ";";
                            }
                        }
                        break;
                    //Если пришла дата, то дата должна передаться без кавычек
                    case "datebox":
                        {
                            controlString += it.Code + "=" + it.Value + ";";
                        }
                        break;
                    default:
                        // Any other control type is wrapped in doubled single quotes, so a value
                        // of abc becomes "code=''abc'';".
                        controlString += it.Code + "=''" + it.Value + "'';";
                        break;
                }
            }

            foreach (ReportOtbor it in rc.Otbors())
            {
                // Each filter sends its SelectedLinks as they are.
                strControlOtbor += it.Code + "=" + it.SelectedLinks + ";";
            }
            #endregion

            #region Построение параметров для группировки
            string splitParams = "";
            string ItemParams = "";

            foreach (ReportTree tr in rc.Trees())
            {
                // When the selected node name equals the tree's own name, LinkState is sent
                // instead of SelectedLink.
                if (tr.SelectedName == tr.Name)
                {
                    ItemParams += tr.Code + "=" + tr.LinkState + ";";
                }
                else
                {
                    ItemParams += tr.Code + "=" + tr.SelectedLink + ";";
                }
            }
            #endregion

            ArrayList list = new ArrayList();

            list.Add(String.Format("report_data_{0}", rc.Code));//запрос
            // The positions in this array are part of the contract: getDataCompleted reads index 7
            // for the filters and index 10 for the grouping, so adding or reordering entries must
            // keep those indexes.
            string[] tmp = { 
                                          SmartClientSettings.UserName, //пользователь
                                          SmartClientSettings.ConnectionString, //строка соединения
                                          rc.Code, "",
                                          Mapper.ReportsPath, "",
                                          controlString, //контролы
                                          strControlOtbor, //отборы
                                          rc.Title, null, ItemParams, 
                                          bytedata, //группировка
                                          fnr.gateLink, 

                                          (rc.UseVariant) ? rc.getActiveVariant : "null"
                                      };

            list.Add(tmp);//параметры

            return list;

        }

        /// <summary>
        /// Runs on the worker thread. It builds a ReportManager from the query name, the argument
        /// array and rc, and stores the loaded DataSet in reportData. Any failure, including a
        /// manager that cannot be prepared, leaves reportData null, and the exception is logged.
        /// </summary>
        private void getData(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            try
            {
                ArrayList param = (ArrayList)e.Argument;
                ReportManager repManager = ReportManager.GetReportManager(param[0] as String, param[1] as String[], rc);

                ObjectManager objManager = ObjectManager.PrepareManager(repManager);
                if (objManager != null)
                {
                    reportData = objManager.Load() as DataSet;

                }
                else
                {
                    reportData = null;
                }
            }
            catch (Exception ex)
            {
                ClientLogger.Error("Ошибка получения данных отчета", ex);
                reportData = null;
            }
        }

        /// <summary>
        /// Runs on the UI thread after retrieval. It closes the progress form and checks that there
        /// are tables, a non-empty "data" table and settings rows in "c_nastr". It then adds filter
        /// and grouping rows to c_nastr, removes Guid columns, and starts the DBF or generator
        /// worker based on the form's format setting.
        /// </summary>
        private void getDataCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            fmProgress.Close();

            if (reportData == null || reportData.Tables.Count == 0)
            {
                MessageBox.Show("Ошибка при получении данных от сервиса", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // An empty result is reported as a warning rather than an error, and nothing is
            // generated.
            if (reportData.Tables["data"].Rows.Count == 0)
            {
                MessageBox.Show("Нет данных для печати", "Внимание", MessageBoxButtons.OK, MessageBoxIcon.None);
                return;
            }


            if (reportData.Tables["c_nastr"].Rows.Count == 0)
            {
                MessageBox.Show("Не удалось получить настройки отчета", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            object templName = "";
            // When several rows are named templName, the last one wins. Names are compared after
            // trimming.
            foreach (DataRow dr in reportData.Tables["c_nastr"].Rows)
            {
                if (dr["nastr"].ToString().Trim() == "templName")
                    templName = dr["value"];
            }

            // Only a DBNull template value stops the run here.
            if (templName == DBNull.Value)
            {
                MessageBox.Show("Не удалось получить имя шаблона для печати", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            #region Заголовок и строка отборов в настройках
            // Each "code=links" pair from the filter string becomes a c_nastr row. For
            // "reg=1,2;org=;" the rows added are ("reg", "1,2") and ("org", the not-selected
            // label). Entries without '=' are skipped.
            string strOtbors = (param[1] as string[])[7];
            string[] tmpStrArray, tmpStrArray1;
            tmpStrArray = strOtbors.TrimEnd(';').Split(';');

            object[] tmpObjArray = new object[2];

            foreach (string s in tmpStrArray)
            {
                if (s.IndexOf('=') > -1)
                {
                    tmpStrArray1 = s.Split('=');
                    tmpObjArray[0] = tmpStrArray1[0];
                    tmpObjArray[1] = tmpStrArray1[1];

                    if (string.IsNullOrEmpty(tmpStrArray1[1]))
                        tmpObjArray[1] = "Не отобрано";

                    // One array is reused for every row. This works because Rows.Add copies its
                    // values into a new row.
                    reportData.Tables["c_nastr"].Rows.Add(tmpObjArray);
                }
            }

            // Grouping pairs from index 10 are added the same way, but an empty value is kept as
            // it is.
            string groupingParams = (param[1] as string[])[10];
            tmpStrArray = groupingParams.TrimEnd(';').Split(';');
            foreach (string s in tmpStrArray)
            {
                if (s.IndexOf('=') > -1)
                {
                    tmpStrArray1 = s.Split('=');
                    tmpObjArray[0] = tmpStrArray1[0];
                    tmpObjArray[1] = tmpStrArray1[1];
                    reportData.Tables["c_nastr"].Rows.Add(tmpObjArray);
                }
            }
            #endregion

            #region Убираем колонки идентификаторов
            // The index advances only when a column is kept, because removing a column shifts the
            // next one into position i. This applies to table 0 only, whatever its name.
            for (int i = 0; i < reportData.Tables[0].Columns.Count; )
            {
                if (reportData.Tables[0].Columns[i].DataType == System.Type.GetType("System.Guid"))
                {
                    reportData.Tables[0].Columns.Remove(reportData.Tables[0].Columns[i]);
                }
                else
                {
                    i++;
                }
            }
            #endregion

            // The DBF format goes through the export and Excel wrapper chain. Every other format
            // value is passed to the generator worker, which stores it in repGenFormat.
            if (fnr.repGenFormat == (int)GenFormats.DBF)
            {
                bwGenDBF.RunWorkerAsync();

                fmProgress = new FormMessage("Пожалуйста подождите...", "Идет выгрузка данных в формат ДБФ");
                fmProgress.Show();
            }
            else
            {
                bwGenDll.RunWorkerAsync(fnr.repGenFormat);

                fmProgress = new FormMessage("Пожалуйста подождите...", "Идет генерация отчета");
                fmProgress.Show();
            }
        }

        /// <summary>
        /// Opens what the generator produced. Several outputs are offered in FormMultiResultOpen. A
        /// single output whose path starts with '#' is an error code that Repmaker turns into a
        /// message. Any other single output is started as a file.
        /// </summary>
        private void bwGenDll_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            fmProgress.Close();

            if (result == null || result.Count == 0)
                return;

            string fileName;
            Allabex.Repmaker.Repmaker r = new Allabex.Repmaker.Repmaker();

            // An Excel format value with its single output is handled by its own case below.
            // Format values that match no case open nothing.
            switch(repGenFormat)
            { 
                case (int)GenFormats.None:
                case (int)GenFormats.Calc:
                case (int)GenFormats.HTML:
                {
                    if (result.Count > 1)
                    {
                        FormMultiResultOpen f = new FormMultiResultOpen(result, repGenFormat);
                        f.ShowDialog();
                        return;
                    }
                    else
                    {
                        fileName = result[0];
                        if (fileName.StartsWith("#"))
                        {
                            MessageBox.Show(r.getErrorMessage(fileName));
                            return;
                        }
                    }

                    RunProcess(fileName, " ");
                }
                break;
                case (int)GenFormats.Excel:
                {
                    if (result.Count > 1)
                    {
                        FormMultiResultOpen f = new FormMultiResultOpen(result, repGenFormat);
                        f.ShowDialog();
                        return;
                    }
                    else
                    {
                        fileName = result[0];
                        if (fileName.StartsWith("#"))
                        {
                            MessageBox.Show(r.getErrorMessage(fileName));
                            return;
                        }
                    }

                    // The generated .htm file is renamed to .xls before it is opened, so "out.htm"
                    // becomes "out.xls". Replace changes every ".htm" in the full path, not only
                    // the extension.
                    FileInfo htmFile = new FileInfo(fileName);
                    htmFile.MoveTo(fileName.Replace(".htm", ".xls"));

                    RunProcess(fileName.Replace(".htm", ".xls"), " ");
                } break;
            }

        }

        /// <summary>
        /// The DBF worker sets e.Result only to false on a failure path, so null means no failure
        /// path was hit and the Excel wrapper step can start. Any other result shows the settings
        /// or dll error.
        /// </summary>
        void bwGenDBF_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            fmProgress.Close();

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

        void bwCallExcl_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            fmProgress.Close();
        }

        /// <summary>
        /// dllError picks the message. It is set when the DBF worker caught an
        /// InvalidOperationException, and in every other case a settings error is shown and logged.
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
                ClientLogger.Error("Ошибка в полученных настройках отчета");
            }
        }

        /// <summary>
        /// The only step is constructing ExcelWrapper with the repmaker workbook under
        /// ExportDBF.pathTempl and v_report.ini under ExportDBF.pathDbf, so all of its work comes
        /// from that constructor.
        /// </summary>
        private void bwCallExcl_DoWork(object sender, DoWorkEventArgs e)
        {
            ExcelWrapper excel = new ExcelWrapper(ExportDBF.pathTempl + Path.DirectorySeparatorChar + ExportDBF.repmakerName + ".xls",
                ExportDBF.pathDbf + Path.DirectorySeparatorChar + @"v_report.ini");
        }


        /// <summary>
        /// Worker for the DBF format. It needs more than one c_nastr row, and it exports the data
        /// tables to DBF with the other tables as parameters. It then makes sure the local
        /// template, modules and repmaker archives match the server's, downloading any that are
        /// missing or differ, and unpacks each one. Failures set e.Result to false for the
        /// completed handler.
        /// </summary>
        private void bwGenDBF_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                string repmaker = "repmaker_h.xls";

                if ((reportData != null) &&
                            (reportData.Tables["c_nastr"] != null) &&
                            (reportData.Tables["c_nastr"].Rows.Count > 1)
                            )
                {
                    #region Получения имени шаблона из настроек
                    object templName = "";
                    foreach (DataRow dr in reportData.Tables["c_nastr"].Rows)
                    {
                        if (dr["nastr"].ToString().Trim() == "templName")
                            templName = dr["value"];
                    }
                    #endregion

                    string templ = templName.ToString();
                    // The template name comes from server data and is used to build file paths, so
                    // it must resolve to a path inside the reports folder. Otherwise the run stops
                    // with a false result.
                    if (!IsInReportsPath(templ))
                    {
                        ClientLogger.Error(String.Format("Некорректное имя шаблона: {0}", templ));
                        e.Result = false;
                        return;
                    }
                    #region Разделение данных для шаблона
                    // Mode 1 keeps the tables whose names start with "data", and mode 2 keeps the
                    // rest.
                    DataSet data = splitReportData(1, reportData);

                    if (data.Tables["data1"] == null)
                    {
                        if (fnr.groupTable1 != null)
                        {
                            // A copy of groupTable1 is added, because a table can belong to
                            // only one DataSet, for example on a second run.
                            data.Tables.Add(fnr.groupTable1.Copy());//нужно переименовать в data1
                            // Index 1 is the added copy only when the split left exactly one table
                            // before it, such as "data" alone.
                            data.Tables[1].TableName = "data1";

                        }
                    }

                    DataSet repParam = splitReportData(2, reportData);
                    #endregion

                    ClientLogger.Warn(String.Format("Выгрузка ДБФ"));

                    #region ДБФ
                    ExportDBF exl = new ExportDBF(string.Empty, data, string.Empty, null, string.Empty, null, Mapper.DBFPath, Mapper.ReportsPath, string.Empty, 4);
                    // A return of -1 means the template name could not be resolved. It is logged
                    // and shown, but the method goes on and e.Result is not set.
                    int tmpTemlNameIndex = exl.createReport(templ, string.Empty, null, "none", repParam);
                    #region Ошибки в настройках
                    if (tmpTemlNameIndex == -1)
                    {
                        ClientLogger.Error("Не получается определить корректное имя шаблона.");
                        MessageBox.Show("Не получается определить корректное имя шаблона.");
                    }
                    #endregion
                    #endregion

                    #region Выгрузка шаблона и модулей

                    ServerGetResult serverObject = ServiceWrapper.GetService(SmartClientSettings.ConnectionString);
                    // Without a reachable service nothing can be downloaded, so the run ends with
                    // a false result.
                    if (!serverObject.S)
                    {
                        e.Result = false;
                        return;
                    }

                    // Combines the outcome of each download with &=, so any failed download leaves
                    // it false. It is checked only after all three archives have been handled.
                    bool generate = true;
                    #region Выгрузка шаблона
                    #region Выгрузка архива шаблона на сервере
                    // A missing local archive is always downloaded, and an existing one is
                    // downloaded again only when its hash differs from the server's hash for the
                    // same name.
                    if (!File.Exists(Mapper.ReportsPath + Path.DirectorySeparatorChar + templ + ".zip"))
                        generate &= DownLoadRepFile(templ, serverObject, @"Ошибка при архивации шаблона на сервере", string.Format("Ошибка при архивации шаблона({0}) на сервере", templ), @"Ошибка при загрузке шаблона. ", 1);
                    else
                    {
                        //проверить контрольные суммы
                        byte[] localHash = Misc.GetHashFromFile(Mapper.ReportsPath + Path.DirectorySeparatorChar + templ + ".zip");
                        byte[] remouteHash = serverObject.Service.GetHash(templ + ".zip");

                        if (!Misc.HashEqual(localHash, remouteHash))
                            generate &= DownLoadRepFile(templ, serverObject, @"Ошибка при архивации шаблона на сервере", string.Format("Ошибка при архивации шаблона({0}) на сервере", templ), @"Ошибка при загрузке шаблона. ", 1);

                    }
                    #endregion
                    #region Распаковка шаблона
                    try
                    {
                        // The old unpacked template is deleted before unzipping, so a stale copy
                        // is not kept if extraction writes a new one. Errors in this step are only
                        // logged and do not affect generate.
                        if (File.Exists(Mapper.ReportsPath + Path.DirectorySeparatorChar + templ))
                            File.Delete(Mapper.ReportsPath + Path.DirectorySeparatorChar + templ);

                        KSZipHandler.UnZip(Mapper.ReportsPath + Path.DirectorySeparatorChar + templ + ".zip", Mapper.ReportsPath + Path.DirectorySeparatorChar + templ);
                    }
                    catch (Exception ex)
                    {
                        ClientLogger.Error(string.Format("Ошибка при распаковке файла {0}", templ + ".zip"), ex);
                    }
                    #endregion
                    #endregion
                    #region Выгрузка модулей
                    #region Выгрузка архива модулей на сервере
                    // The modules archive is handled like the template, but through mode 2, which
                    // asks the server to prepare the modules rather than a named template.
                    if (!File.Exists(Mapper.ReportsPath + Path.DirectorySeparatorChar + "modules.zip"))
                        generate &= DownLoadRepFile("MODULES", serverObject, @"Ошибка при архивации модулей на сервере", @"Ошибка при архивации модулей на сервере", @"Ошибка при загрузке модулей. ", 2);
                    else
                    {
                        //проверить контрольные суммы
                        byte[] localHash = Misc.GetHashFromFile(Mapper.ReportsPath + Path.DirectorySeparatorChar + "modules.zip");
                        byte[] remouteHash = serverObject.Service.GetHash("modules.zip");

                        if (!Misc.HashEqual(localHash, remouteHash))
                            generate &= DownLoadRepFile("MODULES", serverObject, @"Ошибка при архивации модулей на сервере", @"Ошибка при архивации модулей на сервере", @"Ошибка при загрузке модулей. ", 2);

                    }
                    #endregion
                    #region Распаковка модулей
                    try
                    {
                        // The folder is removed recursively and then filled from modules.zip.
                        // CreateEmptyDirectories keeps empty folders from the archive.
                        if (Directory.Exists(Mapper.ReportsPath + Path.DirectorySeparatorChar + "MODULES"))
                            Directory.Delete(Mapper.ReportsPath + Path.DirectorySeparatorChar + "MODULES", true);

                        #region если хотим использовать внешнюю библиотеку SharpZDipLib
                        FastZip zip = new FastZip();
                        zip.CreateEmptyDirectories = true;
                        zip.ExtractZip(Mapper.ReportsPath + Path.DirectorySeparatorChar + "modules.zip", Mapper.ReportsPath + Path.DirectorySeparatorChar + "MODULES" + Path.DirectorySeparatorChar, "");
                        #endregion
                    }
                    catch (Exception ex)
                    {
                        ClientLogger.Error(string.Format("Ошибка при распаковке модулей"), ex);
                    }
                    #endregion
                    #endregion
                    #region Выгрузка репмейкера
                    #region Выгрузка архива репмейкера на сервере
                    if (!File.Exists(Mapper.ReportsPath + Path.DirectorySeparatorChar + repmaker + ".zip"))
                        generate &= DownLoadRepFile(repmaker, serverObject, @"Ошибка при архивации репмейкера на сервере", string.Format("Ошибка при архивации репмейкера({0}) на сервере", repmaker), @"Ошибка при загрузке репмейкера. ", 1);
                    else
                    {
                        //проверить контрольные суммы
                        byte[] localHash = Misc.GetHashFromFile(Mapper.ReportsPath + Path.DirectorySeparatorChar + repmaker + ".zip");
                        byte[] remouteHash = serverObject.Service.GetHash(repmaker + ".zip");

                        if (!Misc.HashEqual(localHash, remouteHash))
                            generate &= DownLoadRepFile(repmaker, serverObject, @"Ошибка при архивации репмейкера на сервере", string.Format("Ошибка при архивации репмейкера({0}) на сервере", repmaker), @"Ошибка при загрузке репмейкера. ", 1);

                    }
                    #endregion
                    // Download failures mark the result false here, but the repmaker archive is
                    // still unpacked afterwards.
                    if (!generate)
                        e.Result = false;

                    #region Распаковка репмейкера
                    try
                    {
                        if (File.Exists(Mapper.ReportsPath + Path.DirectorySeparatorChar + repmaker))
                            File.Delete(Mapper.ReportsPath + Path.DirectorySeparatorChar + repmaker);

                        KSZipHandler.UnZip(Mapper.ReportsPath + Path.DirectorySeparatorChar + repmaker + ".zip", Mapper.ReportsPath + Path.DirectorySeparatorChar + repmaker);
                    }
                    catch (Exception ex)
                    {
                        ClientLogger.Error(string.Format("Ошибка при распаковке файла {0}", repmaker + ".zip"), ex);
                    }
                    #endregion
                    #endregion
                    #endregion
                }
                else
                {
                    // Fewer than two c_nastr rows, or no data at all, count as a failure.
                    e.Result = false;
                }
            }
            catch (InvalidOperationException ex)
            {
                ClientLogger.Error(@"Ошибка при печати документа. Незарегистрированна dll", ex);
                dllError = true;
                e.Result = false;
            }
            catch (Exception ex)
            {
                ClientLogger.Error(@"Ошибка при печати документа", ex);
                e.Result = false;
            }
        }

        /// <summary>
        /// Checks that name resolves to a path strictly inside the reports folder, comparing
        /// without regard to case. With ReportsPath "C:\R": "t.xls" gives "C:\R\t.xls" and passes,
        /// "..\x.xls" gives "C:\x.xls" and fails, and "" gives "C:\R\" itself and fails the length
        /// test.
        /// </summary>
        private static bool IsInReportsPath(string name)
        {
            string basePath = Path.GetFullPath(Mapper.ReportsPath + Path.DirectorySeparatorChar);
            string fullPath = Path.GetFullPath(Mapper.ReportsPath + Path.DirectorySeparatorChar + name);
            return fullPath.Length > basePath.Length && fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Copies tables into a new DataSet, because a DataTable can belong to only one DataSet.
        /// For tables data, data1 and c_nastr, mode 1 yields {data, data1} and any other mode
        /// yields {c_nastr}. The prefix is matched without regard to case.
        /// </summary>
        private static DataSet splitReportData(int mode, DataSet data)
        {
            DataSet newDS = new DataSet();

            foreach (DataTable dt in data.Tables)
            {
                if (mode == 1)
                {
                    if (dt.TableName.ToLower().StartsWith("data"))
                    {
                        newDS.Tables.Add(dt.Copy());
                    }
                }
                else if (!(dt.TableName.ToLower().StartsWith("data")))
                {
                    newDS.Tables.Add(dt.Copy());
                }
            }

            return newDS;
        }

        /// <summary>
        /// Asks the server to prepare an archive and then downloads it to
        /// ReportsPath\{templName}.zip. Mode 1 prepares the named template, and any other mode
        /// prepares the modules. error1 with FD.U is shown to the user and error2 with FD.L is
        /// logged when preparation fails, and error3 prefixes the messages for a failed download.
        /// </summary>
        public static bool DownLoadRepFile(string templName, ServerGetResult serverObject, string error1, string error2, string error3, int mode)
        {
            ServerResult FD;
            #region Отправляем запрос на подготовку шаблона
            if (mode == 1)
                FD = serverObject.Service.PrepareTemplate(templName);
            else
                FD = serverObject.Service.PrepareModules();
            #endregion
            #region Если запрос прошел, то получаем шаблон
            if (FD.S)
            {
                string FN = Mapper.ReportsPath + Path.DirectorySeparatorChar + templName + ".zip";//указываем локальный путь
                // The download address is the service URL up to its last '/', then TEMP/OUT and
                // the archive name. A service URL ending in /app/Service.asmx gives
                // /app/TEMP/OUT/{name}.zip.
                string URL = serverObject.Service.Url.Substring(0, serverObject.Service.Url.LastIndexOf("/"))
                    + "/TEMP/OUT/" + templName + ".zip";//указываем путь на сервере
                try
                {
                    System.Net.WebClient wc = new System.Net.WebClient();
                    wc.DownloadFile(URL, FN);
                }
                catch (Exception ex)
                {
                    string tmpErrorMess = string.Format(error3 + @"Локальный путь:{0}.URL:{1}", FN, URL);

                    MessageBox.Show(error3 + FD.U, "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    ClientLogger.Error(String.Format("{0} {1}", tmpErrorMess, FD.L), ex);
                }
            }
            #endregion
            #region Иначе сообщаем
            else
            {
                MessageBox.Show(error1 + ":" + FD.U, "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                ClientLogger.Error(error2 + ":" + FD.L);
            }
            #endregion
            // The result is the status of the prepare step. A download exception is reported in
            // the catch and does not change it.
            return FD.S;
        }

        /// <summary>
        /// Worker for the generator formats. It checks the settings and the template name, and
        /// takes the template description from the m_get_shabl_prop query. If that query returns no
        /// tables, it downloads the template file and converts it with CellConvert. It then runs
        /// Repmaker in the requested format and stores the output paths in result.
        /// </summary>
        private void bwGenDll_DoWork(object sender, DoWorkEventArgs e)
        {
            repGenFormat = (int)e.Argument;
            // result is cleared first so that every early return or exception leaves it null and
            // the completed handler opens nothing.
            result = null;

            try
            {
                if ((reportData != null) &&
                            (reportData.Tables["c_nastr"] != null) &&
                            (reportData.Tables["c_nastr"].Rows.Count > 1)
                            )
                {
                    #region Получения имени шаблона из настроек
                    object templName = "";
                    foreach (DataRow dr in reportData.Tables["c_nastr"].Rows)
                    {
                        if (dr["nastr"].ToString().Trim() == "templName")
                            templName = dr["value"];
                    }
                    #endregion
                    string templ = templName.ToString();
                    // Same containment rule as in the DBF path. On failure the method returns
                    // without setting e.Result, and result stays null.
                    if (!IsInReportsPath(templ))
                    {
                        Logger.Error(String.Format("Некорректное имя шаблона: {0}", templ));
                        MessageBox.Show("Ошибка при получении шаблона с сервера");
                        return;
                    }

                    #region Разделение данных для шаблона
                    DataSet data = splitReportData(1, reportData);

                    if (data.Tables["data1"] == null)
                    {
                        if (fnr.groupTable1 != null)
                        {
                            data.Tables.Add(fnr.groupTable1.Copy());//нужно переименовать в data1
                            data.Tables[1].TableName = "data1";

                        }
                    }

                    DataSet repParam = splitReportData(2, reportData);
                    #endregion

                    ClientLogger.Warn(String.Format("Запуск генератора отчетов"));

                    #region Report
                    Allabex.Repmaker.Repmaker repmaker = new Allabex.Repmaker.Repmaker();
                    //здесь вызывается хранимка, возвращает шаблон

                    ServerResult templPropsResult = CommonUtils.GetDataSet(String.Format("exec m_get_shabl_prop '{0}'", templ.Replace("'", "''")));

                    if ((templPropsResult!=null)&&(templPropsResult.S))
                    {
                        DataSet templDataSet = ((ServerQueryResult)templPropsResult).D as DataSet;

                        // No tables means the template is not described in the database, so it is
                        // fetched as a file and converted instead.
                        if (templDataSet.Tables.Count == 0)
                        //Загрузка шаблона с сервера
                        {
                            bool generate = true;
                            #region Получение шаблона
                            #region Выгрузка шаблона
                            ServerGetResult serverObject = ServiceWrapper.GetService(SmartClientSettings.ConnectionString);
                            if (!serverObject.S)
                            {
                                e.Result = false;
                                return;
                            }

                            #region Выгрузка архива шаблона на сервере
                            if (!File.Exists(Mapper.ReportsPath + Path.DirectorySeparatorChar + templ + ".zip"))
                                generate &= DownLoadRepFile(templ, serverObject, @"Ошибка при архивации шаблона на сервере", string.Format("Ошибка при архивации шаблона({0}) на сервере", templ), @"Ошибка при загрузке шаблона. ", 1);
                            else
                            {
                                //проверить контрольные суммы
                                byte[] localHash = Misc.GetHashFromFile(Mapper.ReportsPath + Path.DirectorySeparatorChar + templ + ".zip");
                                byte[] remouteHash = serverObject.Service.GetHash(templ + ".zip");

                                if (!Misc.HashEqual(localHash, remouteHash))
                                    generate &= DownLoadRepFile(templ, serverObject, @"Ошибка при архивации шаблона на сервере", string.Format("Ошибка при архивации шаблона({0}) на сервере", templ), @"Ошибка при загрузке шаблона. ", 1);

                            }
                            #endregion
                            #region Распаковка шаблона
                            try
                            {
                                if (File.Exists(Mapper.ReportsPath + Path.DirectorySeparatorChar + templ))
                                    File.Delete(Mapper.ReportsPath + Path.DirectorySeparatorChar + templ);

                                KSZipHandler.UnZip(Mapper.ReportsPath + Path.DirectorySeparatorChar + templ + ".zip", Mapper.ReportsPath + Path.DirectorySeparatorChar + templ);
                            }
                            catch (Exception ex)
                            {
                                ClientLogger.Error(string.Format("Ошибка при распаковке файла {0}", templ + ".zip"), ex);
                            }
                            #endregion
                            #endregion
                            // The unpacked file must exist for conversion. Its absence means the
                            // download or unzip failed, so the run stops with a message.
                            if (File.Exists(Mapper.ReportsPath + Path.DirectorySeparatorChar + templ))
                            #region Конвертация шаблона
                            {
                                Logger.Debug("Попытка конвертации шаблона из файла " + Mapper.ReportsPath + Path.DirectorySeparatorChar + templ);

                                try
                                {
                                    Allabex.CellConvert.CellConvert cc = new Allabex.CellConvert.CellConvert();
                                    // The path is built with a backslash after trimming
                                    // backslashes from both ends of ReportsPath.
                                    templDataSet = cc.ConvertToDataSet(Mapper.ReportsPath.Trim(new char[] { '\\' }) + "\\" + templ);

                                    if(templDataSet==null)
                                    {
                                        Logger.Error(string.Format("Не удалось конвертировать шаблон. Число ошибок: {0}. Ошибки: {1}", cc.ErrorsCount, cc.Errors));
                                    }
                                }
                                catch (Exception ex)
                                {
                                    Logger.Error("Ошибка конвертации шаблона из файла", ex);

                                    MessageBox.Show("Ошибка конвертации шаблона из файла");
                                }
                            }
                            #endregion
                            else//если файл остуствует, значит шаблон не был получен и его нельзя конвертировать
                            {
                                Logger.Error("Ошибка получения файла шаблона");
                                MessageBox.Show("Ошибка при получении шаблона");
                                return;
                            }
                            #endregion
                        }
                        #region Генератор отчетов
                        // Each case sets the output type and calls ReportGenerate with the
                        // template, the data tables, the first non-data table as parameters, and
                        // RepGenPath as both paths. The None case falls back to HTML. A format
                        // value that matches no case leaves result null.
                        switch (repGenFormat)
                        {
                            #region Формат генерируемых отчетов не указан
                            case (int)GenFormats.None:
                                ClientLogger.Warn("Настройка 'Формат генерируемых отчётов' в базе не найдена. Используем HTML формат.");

                                repmaker.reportType = ExportTo.create_html;//генерируем в HTML
                                try
                                {
                                    result = repmaker.ReportGenerate(templDataSet, data, repParam.Tables[0], Mapper.RepGenPath, Mapper.RepGenPath, templ);
                                }
                                catch (Exception ex)
                                {
                                    Logger.Error(String.Format("Ошибка при вызове генератора отчетов.Путь:{0}.", Mapper.RepGenPath), ex);
                                    // The rethrow ends the worker; the outer catch logs it again
                                    // and result stays null.
                                    throw;
                                }
                                break;
                            #endregion
                            #region Excel
                            case (int)GenFormats.Excel:
                                Logger.Debug("Формат генерируемых отчётов - Excel.");

                                repmaker.reportType = ExportTo.create_excel;
                                try
                                {
                                    result = repmaker.ReportGenerate(templDataSet, data, repParam.Tables[0], Mapper.RepGenPath, Mapper.RepGenPath, templ);
                                }
                                catch (Exception ex)
                                {
                                    Logger.Error(String.Format("Ошибка при вызове генератора отчетов.Путь:{0}.", Mapper.RepGenPath), ex);
                                    throw;
                                }
                                break;
                            #endregion
                            #region Open Office
                            case (int)GenFormats.Calc:
                                Logger.Debug("Формат генерируемых отчётов - Open Office.");

                                repmaker.reportType = ExportTo.create_calc;
                                try
                                {
                                    result = repmaker.ReportGenerate(templDataSet, data, repParam.Tables[0], Mapper.RepGenPath, Mapper.RepGenPath, templ);
                                }
                                catch (Exception ex)
                                {
                                    Logger.Error(String.Format("Ошибка при вызове генератора отчетов.Путь:{0}.", Mapper.RepGenPath), ex);
                                    throw;
                                }
                                break;
                            #endregion
                            #region HTML
                            case (int)GenFormats.HTML:
                                Logger.Debug("Формат генерируемых отчётов - HTML.");

                                repmaker.reportType = ExportTo.create_html;
                                result = repmaker.ReportGenerate(templDataSet, data, repParam.Tables[0], Mapper.RepGenPath, Mapper.RepGenPath, templ);
                                break;
                            #endregion
                            default:
                                break;
                        }
                        #endregion
                    }
                    else
                    //Иначе произошла ошибка с загрузкой шаблона
                    {
                        Logger.Error("Ошибка при получении шаблона с сервера");
                        MessageBox.Show("Ошибка при получении шаблона с сервера");
                        return;
                    }
                    #endregion
                }
            }
            catch (Exception ex)
            {
                // Errors here, including those rethrown by the generator cases, are only logged.
                // result then stays null, and the completed handler opens nothing.
                ClientLogger.Error(ex);
            }
        }

        /// <summary>
        /// Starts the given path as a process with RepGenPath as the working directory. Close
        /// releases the Process object without waiting for the started program or stopping it.
        /// </summary>
        public static void RunProcess(string process, string param)
        {
            Process rp = new Process();
            try
            {
                rp.StartInfo.FileName = process;
                rp.StartInfo.Arguments = param;
                rp.StartInfo.WorkingDirectory = Mapper.RepGenPath;
                rp.Start();
                rp.Close();
            }
            catch (IOException ex)
            {
                Allabex.Repmaker.Logger.Error(ex.Message);
                Allabex.Repmaker.Logger.Error(ex.InnerException.Message);
                Allabex.Repmaker.Logger.Error(ex.Source);
                Allabex.Repmaker.Logger.Error(ex.StackTrace);
            }
            catch (System.Exception ex)
            {
                Allabex.Repmaker.Logger.Error(ex.Message);
                Allabex.Repmaker.Logger.Error(ex.InnerException.Message);
                Allabex.Repmaker.Logger.Error(ex.Source);
                Allabex.Repmaker.Logger.Error(ex.StackTrace);

                throw ex;
            }
        }
        #endregion
    }
}
