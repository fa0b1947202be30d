/*
 * Builds a DataTable of report-form elements from a DataSet of report settings. The constructor
 * creates the table and then runs a fixed sequence of add steps. Each step reads its own tables in
 * the DataSet and appends rows, and each row describes one element through its asp_type, title and
 * dictionary columns. So the order of the steps is the order of the rows. resultNastr is the only
 * shared state and is public for callers to read after construction.
 */
using System;
using System.Data;

namespace Allabex.Reports
{
    public class ReportClass
    {
        /// <summary>
        /// Output table. It is null until initResultNastr runs, then holds one row per element
        /// added by the steps below.
        /// </summary>
        public DataTable resultNastr;

        public ReportClass(DataSet reportNastr)
        {
            // Must come first, since every add step writes into resultNastr by indexing its last
            // row.
            initResultNastr();
            // The title goes first so its label row heads the table, ahead of the variant dropdown
            // row.
            addTitle(reportNastr);
            addVariant(reportNastr);            
            addCommonControl(reportNastr);
            addOtbors(reportNastr);
            addTree(reportNastr);
            addGroup(reportNastr);
            addButton(reportNastr);
        }

        private void initResultNastr()
        {
            // All eleven columns are added by name only, so each holds strings. A step fills just
            // the columns it needs and leaves the rest as DBNull.
            resultNastr = new DataTable("ReportNastr");
            resultNastr.Columns.Add("obj_code");
            resultNastr.Columns.Add("asp_type");
            resultNastr.Columns.Add("title");
            resultNastr.Columns.Add("data");
            resultNastr.Columns.Add("attributes");
            resultNastr.Columns.Add("label_attributes");
            resultNastr.Columns.Add("dictionary");
            resultNastr.Columns.Add("dictionary_links");
            resultNastr.Columns.Add("dictionary_add_parameters");
            resultNastr.Columns.Add("orders");
            resultNastr.Columns.Add("nastrSave");
        }

        private void addButton(DataSet reportNastr)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        private void addGroup(DataSet reportNastr)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        private void addTree(DataSet reportNastr)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        private void addOtbors(DataSet reportNastr)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        private void addCommonControl(DataSet reportNastr)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        private void addVariant(DataSet reportNastr)
        {
            DataRow[] drr;
            // Variants are shown only when the first SQUERY_USE_VARIANT row has a non-null value
            // other than "0" after trimming. Otherwise no row is added.
            drr = reportNastr.Tables["Squery_object_values"].Select("class_code='SQUERY_USE_VARIANT'");
            if (drr.Length == 0 || drr[0]["value"] == DBNull.Value || drr[0]["value"].ToString().Trim() == "0")
            {
                return;
            }
            drr = reportNastr.Tables["Squery_variants"].Select("class_code='SQUERY_USER_VARIANT'");
            if (drr.Length == 0)
            {
                Allabex.Loggers.Logger.Error("В списке настроек отчета указано использовать варианты, но список вариантов пуст");
                return;
            }
            string names = "";
            string links = "";
            // A row with a null name or link is skipped whole, so names and links keep matching
            // positions: rows ("Base",12), (null,7), ("Mine",40) give "Base#Mine" and "12#40".
            foreach (DataRow dr in drr)
            {
                if (dr["name"] == DBNull.Value || dr["link"] == DBNull.Value)
                {
                    Allabex.Loggers.Logger.Error("В списке вариантов название или линк равны DBNull");
                    continue;
                }
                names += dr["name"] + "#";
                links += dr["link"] + "#";
            }
            // Drops the trailing '#' that the loop leaves after the last entry.
            names = names.Substring(0, names.Length - 1);
            links = links.Substring(0, links.Length - 1);

            // Rows.Add() appends an empty row, which the following lines fill through the last
            // index, Rows.Count - 1.
            this.resultNastr.Rows.Add();
            this.resultNastr.Rows[this.resultNastr.Rows.Count - 1]["asp_type"] = "dropdownlist";
            this.resultNastr.Rows[this.resultNastr.Rows.Count - 1]["title"] = "Вариант настроек отчета";
            this.resultNastr.Rows[this.resultNastr.Rows.Count - 1]["dictionary"] = names;
            this.resultNastr.Rows[this.resultNastr.Rows.Count - 1]["dictionary_links"] = links;
        }

        private void addTitle(DataSet reportNastr)
        {
            // Only the first SQUERY_CLASS row is read. A missing row or a null name logs an error
            // and adds no label row.
            DataRow[] drr = reportNastr.Tables["Squery_objects"].Select("class_code='SQUERY_CLASS'");
            if (drr.Length == 0 || drr[0]["name"] == DBNull.Value)
            {
                Allabex.Loggers.Logger.Error("В списке настроек отчета отсутствует название отчета");
                return;
            }
            string title = drr[0]["name"].ToString();
            this.resultNastr.Rows.Add();
            this.resultNastr.Rows[this.resultNastr.Rows.Count - 1]["asp_type"] = "label";
            this.resultNastr.Rows[this.resultNastr.Rows.Count - 1]["title"] = title;
        }
    }
}
