/*
 * Holds one report grouping option: its link, its name and the selected group link. The
 * constructor sets the selection to the group's own link, and SetSqueryProperty later takes it
 * from a variant's value rows.
 */
using System;
using System.Data;

namespace Allabex.Reports
{
    /// <summary>
    /// Summary description for ReportsGroup.
    /// </summary>
    [Serializable]
    public class ReportsGroup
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
        private int m_group_selected;

        public ReportsGroup()
        {            
        }

        public ReportsGroup(DataRow group)
        {
            // A null row logs an error and leaves the link and selection at 0 and the name null.
            if (group == null)
            {
                Allabex.Loggers.Logger.Error("Данные по контролу отчета незаполнены!");
                return;
            }
            m_link = Convert.ToInt32(group["link"]);
            m_group_selected = m_link;
            m_name = group["name"].ToString();
        }

        public void SetSqueryProperty(DataRow group, DataRow[] drr)
        {
            if (group == null)
            {
                Allabex.Loggers.Logger.Error("В варианте данные по контролу отчета незаполнены!");
                return;
            }
            // Only the first row of drr is read. When drr is empty, or its first value is null or
            // empty, the selection returns to the group row's own link, replacing any earlier
            // choice.
            if (drr.Length > 0 && drr[0]["value"] != DBNull.Value && drr[0]["value"].ToString() != "")
            {
                m_group_selected = Convert.ToInt32(drr[0]["value"]);
            }
            else
            {
                m_group_selected = Convert.ToInt32(group["link"]); 
            }
        }

        public string Name
        {
            get { return this.m_name; }
            set { this.m_name = value; }
        }

        public int Link
        {
            get { return this.m_link; }
            set { this.m_link = value; }
        }

        public int SelectedLink
        {
            get { return this.m_group_selected; }
            set { this.m_group_selected = value; }
        }
    }
}
