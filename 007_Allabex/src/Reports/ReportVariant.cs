/*
 * A serializable holder for one report settings variant: its link, name and user, all as strings,
 * set through the three-argument constructor or the properties.
 */
using System;

namespace Allabex.Reports
{
    /// <summary>
    /// Summary description for ReportVariant.
    /// </summary>
    [Serializable]
    public class ReportVariant
    {
        private string m_link;
        private string m_name;
        private string m_user;

        /// <summary>
        /// Leaves all three fields null until the properties are set.
        /// </summary>
        public ReportVariant()
        {
        }

        public ReportVariant(string link, string name, string user)
        {
            m_link = link;
            m_name = name;
            m_user = user;
        }

        public string Link
        {
            get { return m_link; }
            set { m_link = value; }
        }

        public string Name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        public string User
        {
            get { return m_user; }
            set { m_user = value; }
        }
    }
}
