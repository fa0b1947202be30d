using System;
using System.Data;

namespace Allabex.Reports
{
    /// <summary>
    /// Отбор отчета: справочник и выбранные в нем записи.
    /// </summary>
    [Serializable]
    public class ReportOtbor
    {
        public bool Enabled
        {
            get
            {
                return m_enabled;
            }
            set
            {
                m_enabled = value;
            }
        }
        private bool m_enabled = true;
        private int m_link;
        private string m_name;
        private int m_orders;
        private string m_code;
        private string m_dict_code;
        private int m_own;
        private int m_required = -1;
        private string m_selected_links = "";
        private int m_selected_user_squery;

        public ReportOtbor()
        {
        }

        /// <summary>
        /// otborRecords holds the chosen records (OBJECT_VAR_RECORDS of the filter); dictParam is
        /// the filter's row of the DictParam table. Its closecode is the CLOSE_CODE of the filter's
        /// dictionary, the list column that holds a record's key (as for every object's list), so
        /// the choice is made in the filter's own dictionary.
        /// </summary>
        public ReportOtbor(DataRow otbor, DataRow[] otborProperties, bool squeryType, DataTable otborRecords, DataRow dictParam)
        {
            if (otbor == null || otborProperties == null)
            {
                Allabex.Loggers.Logger.Error("Данные по контролу отчета незаполнены!");
                return;
            }
            m_link = Convert.ToInt32(otbor["link"]);
            m_name = otbor["name"].ToString();
            m_orders = Convert.ToInt32(otbor["orders"]);
            m_code = "O" + m_link;
            string prefix = squeryType ? "SQUERY_OTBOR_" : "QUERY_OTBOR_";

            foreach (DataRow dr in otborProperties)
            {
                string prop = dr["prop_code"].ToString().Trim().ToUpper();
                if (prop == "SQUERY_OTBOR_DICTIONARY" || prop == "QUERY_OTBOR_DICTIONARY_CODE")
                {
                    m_dict_code = dr["value"].ToString().Trim();
                }
                if (prop == prefix + "OWN" && dr["value"].ToString().Trim() != "")
                {
                    m_own = Convert.ToInt32(dr["value"]);
                }
                if (prop == prefix + "REQUIRED" && dr["value"].ToString().Trim() != "")
                {
                    m_required = Convert.ToInt32(dr["value"]);
                }
            }
            m_selected_links = JoinRecords(otborRecords);
        }

        public ReportOtbor(int link)
        {
            m_link = link;
        }

        /// <summary>
        /// Applies a user's filter row (SQUERY_USER_OTBOR): its link is where the choice is saved,
        /// and its records are the chosen links.
        /// </summary>
        public void SetSqueryProperty(DataRow otbor, DataRow[] otborProperties, DataTable otborRecords)
        {
            if (otbor == null)
            {
                Allabex.Loggers.Logger.Error("В варианте данные по контролу отчета незаполнены!");
                return;
            }
            m_selected_user_squery = Convert.ToInt32(otbor["link"]);
            if (otborRecords != null)
            {
                m_selected_links = JoinRecords(otborRecords);
            }
        }

        private static string JoinRecords(DataTable otborRecords)
        {
            string links = "";
            if (otborRecords != null)
            {
                foreach (DataRow dr in otborRecords.Rows)
                {
                    links += (links == "" ? "" : ",") + dr["record"].ToString().Trim();
                }
            }
            return links;
        }

        public int Orders
        {
            get { return this.m_orders; }
            set { this.m_orders = value; }
        }

        public int Link
        {
            get { return this.m_link; }
            set { this.m_link = value; }
        }

        public string Name
        {
            get { return this.m_name; }
            set { this.m_name = value; }
        }

        public string Code
        {
            get { return m_code; }
            set { m_code = value; }
        }

        public string DictCode
        {
            get { return m_dict_code; }
            set { m_dict_code = value; }
        }

        public int Own
        {
            get { return m_own; }
            set { m_own = value; }
        }

        /// <summary>
        /// -1 when the filter is optional; otherwise the level at which an empty choice is refused.
        /// </summary>
        public int Required
        {
            get { return m_required; }
            set { m_required = value; }
        }

        public string SelectedLinks
        {
            get { return m_selected_links; }
            set { m_selected_links = value; }
        }

        public int SelectedUserSquery
        {
            get { return m_selected_user_squery; }
            set { m_selected_user_squery = value; }
        }
    }
}
