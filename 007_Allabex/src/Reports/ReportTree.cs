/*
 * Holds one report tree selector: its link, name, order, state link, a key code, and parallel
 * arrays of the names and links a user can choose from. The full constructor reads the tree row,
 * its SQUERY property rows and a table of user trees. SetSqueryProperty then applies a saved
 * variant row, moving the selection and looking up its display name in those arrays. Until a
 * variant is applied, the selection is the tree's own link and name.
 */
using System;
using System.Data;

namespace Allabex.Reports
{
    /// <summary>
    /// Summary description for ReportTree.
    /// </summary>
    [Serializable]
    public class ReportTree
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
        private int m_link_for_save;
        private string m_name;
        private int m_orders;
        private int m_link_self;
        private int m_link_state;

        private string m_tree_select;
        private string m_tree_code;
        private string[] m_tree_list_names;
        private string[] m_tree_list_links;

        private int m_tree_selected;
        private string m_tree_selected_name;


        public ReportTree()
        {            
        }

        public ReportTree(DataRow tree, DataRow[] treeProperties, DataTable userTrees)
        {
            if (tree == null || treeProperties == null || treeProperties.Length == 0)
            {
                Allabex.Loggers.Logger.Error("Данные по контролу отчета незаполнены!");
                return;
            }
            m_link = Convert.ToInt32(tree["link"]);
            // The selection starts at the tree itself, so SelectedLink and SelectedName have
            // values even when no variant row is applied.
            m_tree_selected = m_link;
            m_name = tree["name"].ToString();
            m_tree_selected_name = m_name;
            m_orders = Convert.ToInt32(tree["orders"]);
            m_link_self = Convert.ToInt32(tree["link_self"]);
            m_link_state = Convert.ToInt32(tree["link_state"]);


            foreach (DataRow dr in treeProperties)
            {
                if (dr["prop_code"].ToString().Trim().ToUpper() == "SQUERY_KEY")
                {
                    // The key loses every '@' and gets orders appended, so "@dep" with orders 3
                    // gives "dep3". Two trees sharing a key but with different orders thus get
                    // different codes.
                    m_tree_code = dr["value"].ToString().Replace("@", "") + m_orders;
                }
                if (dr["prop_code"].ToString().Trim().ToUpper() == "SQUERY_TREE_SELECT_RECORDS")
                {
                    m_tree_select = dr["value"].ToString();
                }                
            }
            // Both arrays are sized from userTrees and filled at the same index, so ListNames[i]
            // and ListLinks[i] describe the same row. Links are stored as strings and compared as
            // strings in SetSqueryProperty.
            m_tree_list_names = new string[userTrees.Rows.Count];
            m_tree_list_links = new string[userTrees.Rows.Count];
            for (int i = 0; i < userTrees.Rows.Count; i++)
            {
                m_tree_list_names[i] = userTrees.Rows[i]["name"].ToString();
                m_tree_list_links[i] = userTrees.Rows[i]["link"].ToString();
            }
        }

        public ReportTree(int link)
        {
            m_link = link;
        }

        public void SetSqueryProperty(DataRow tree)
        {
            if (tree == null)
            {
                Allabex.Loggers.Logger.Error("В варианте данные по контролу отчета незаполнены!");
                return;
            }
            // A null or empty value keeps the current selection. Otherwise the value is parsed as
            // an int link.
            if (tree["value"] != DBNull.Value && tree["value"].ToString() != "")
            {
                m_tree_selected = Convert.ToInt32(tree["value"]);
            }
            // link_up is read whether or not a value was present, and is exposed as LinkForSave.
            m_link_for_save = Convert.ToInt32(tree["link_up"]);

            // Every entry is checked, so if two links match, the later name wins. With no match,
            // SelectedName keeps its previous value, by default the tree's own name.
            for (int i = 0; i < m_tree_list_links.Length; i++)
            {
                if (m_tree_list_links[i] == m_tree_selected.ToString())
                {
                    m_tree_selected_name = m_tree_list_names[i];
                }
            }    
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
            get { return m_tree_code; }
            set { m_tree_code = value; }
        }

        public int SelectedLink
        {
            get { return this.m_tree_selected; }
            set { this.m_tree_selected = value; }
        }

        public string SelectedName
        {
            get { return this.m_tree_selected_name; }
            set { this.m_tree_selected_name = value; }
        }

        public string[] ListNames
        {
            get { return m_tree_list_names; }
            set { m_tree_list_names = value; }
        }

        public string[] ListLinks
        {
            get { return m_tree_list_links; }
            set { m_tree_list_links = value; }
        }

        public int LinkForSave
        {
            get { return this.m_link_for_save; }
            set { this.m_link_for_save = value; }
        }

        public int LinkState
        {
            get { return m_link_state; }
            set { m_link_state = value; }
        }
    }
}
