/*
 * Holds the state of one report input control, filled from a control row plus its property rows in
 * one of two vocabularies, QUERY_* or SQUERY_*. The full constructor normalizes three reference
 * dates and reads link, name and orders. It then hands the property rows to SetQueryProperty or
 * SetSqueryProperty, which pick out source, code, control type, save flag and a default value.
 * Default values pass through CalcValue, which replaces date labels with dates computed from the
 * stored dates when the control type is DATEBOX. The fill flag is false while the constructor
 * runs, so the first load always takes a value; later calls take one only when the save flag is
 * set.
 */
using System;
using System.Data;

namespace Allabex.Reports
{
    /// <summary>
    /// Summary description for ReportCommonControl.
    /// </summary>
    [Serializable]
    public class ReportCommonControl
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
        /// <summary>
        /// Set to true at the end of the full constructor. While it is false, property loading
        /// accepts values regardless of m_nastr_save.
        /// </summary>
        bool fill = false;
        private int m_link;
        /// <summary>
        /// Starts equal to m_link and is replaced by the link_up of the chosen value row in
        /// SetSqueryProperty.
        /// </summary>
        private int m_selected_link;
        private string m_name;
        private int m_orders;
        private string m_nastr_type;
        private string m_nastr_code;
        private string m_nastr_control;
        private string m_nastr_source;
        private string m_nastr_value;
        private bool m_nastr_save;

        /// <summary>
        /// Period start, period end and calculation dates, which CalcValue substitutes for date
        /// labels.
        /// </summary>
        private string m_dateBegin;
        private string m_dateEnd;
        private string m_dateCalc;

        public ReportCommonControl()
        {            
        }

        public ReportCommonControl(DataRow control, DataRow[] controlProperties, bool squeryType, string dateBegin, string dateEnd, string dateCalc)
        {
            m_dateBegin = dateBegin;
            // A date without a '.' is passed to CustomDateTime.ConvertToDMYP with DF.YMD. A date
            // that has a dot is stored as given.
            if (m_dateBegin.IndexOf('.') == -1)
            {
                m_dateBegin = CustomDateTime.ConvertToDMYP(m_dateBegin, CustomDateTime.DF.YMD);
            }
            m_dateEnd = dateEnd;
            if (m_dateEnd.IndexOf('.') == -1)
            {
                m_dateEnd = CustomDateTime.ConvertToDMYP(m_dateEnd, CustomDateTime.DF.YMD);
            }
            m_dateCalc = dateCalc;
            if (m_dateCalc.IndexOf('.') == -1)
            {
                m_dateCalc = CustomDateTime.ConvertToDMYP(m_dateCalc, CustomDateTime.DF.YMD);
            }
            // This check comes after the dates are stored. An incomplete control therefore keeps
            // its dates but logs an error, leaves fill false and skips all property loading.
            if (control == null || controlProperties == null || controlProperties.Length == 0)
            {
                Allabex.Loggers.Logger.Error("Данные по контролу отчета незаполнены!");
                return;
            }
            m_link = Convert.ToInt32(control["link"]);
            m_selected_link = Convert.ToInt32(control["link"]);
            m_name = control["name"].ToString();
            m_orders = Convert.ToInt32(control["orders"]);
            if (squeryType)
            {
                SetSqueryProperty(controlProperties, false); 
            }
            else
            {
                SetQueryProperty(controlProperties);
            }
            fill = true;
        }        

        public ReportCommonControl(int link)
        {
            m_link = link;
        }

        public void SetQueryProperty(DataRow[] controlProperties)
        {
            // Matching trims and upper-cases prop_code, so " query_nastr_source" and
            // "QUERY_NASTR_SOURCE" both count. A later row with the same code overwrites an
            // earlier one.
            foreach (DataRow dr in controlProperties)
            {
                if (dr["prop_code"].ToString().Trim().ToUpper() == "QUERY_NASTR_SQLPARAM")
                {
                    this.m_nastr_code = dr["value"].ToString().Replace("@", "");
                }
                if (dr["prop_code"].ToString().Trim().ToUpper() == "QUERY_NASTR_SOURCE")
                {
                    this.m_nastr_source = dr["value"].ToString();
                }
                if (dr["prop_code"].ToString().Trim().ToUpper() == "QUERY_NASTR_CONTROL")
                {
                    this.m_nastr_control = dr["value"].ToString();
                }
               
                // m_nastr_save is read as the loop goes. Once fill is true, a value row only
                // counts if the save row came before it in controlProperties.
                if (m_nastr_save || !fill)
                {
                    if (dr["prop_code"].ToString().Trim().ToUpper() == "QUERY_NASTR_VALUE")
                     {
                        // CalcValue reads m_nastr_control, so the control-type row must precede
                        // the value row, or the control type must already be set.
                        m_nastr_value = CalcValue(dr["value"].ToString());
                    }
                }           
                
                if (dr["prop_code"].ToString().Trim().ToUpper() == "QUERY_NASTR_SAVE")
                {
                    this.m_nastr_save = dr["value"].ToString().Trim() == "1";
                }
            }
        }

        /// <summary>
        /// Only DATEBOX controls are translated; other values come back unchanged. The label checks
        /// run in sequence on the same string, and a matched label becomes a date string that no
        /// later label equals, so at most one substitution happens.
        /// </summary>
        private string CalcValue(string value)
        {
            string result = value;

            if (this.m_nastr_control.ToUpper().Trim() == "DATEBOX")
            {
                if (result == "Расчетная дата")
                {
                    result = this.m_dateCalc;
                }

                if (result == "Текущая дата")
                {
                    // ToShortDateString formats with the current culture, as do the computed
                    // results below. Labels mapped straight to a stored date return that date as
                    // it was stored.
                    DateTime dt = DateTime.Now;
                    result = dt.ToShortDateString();
                }

                if (result == "Начало периода" || result == "Начало расч. периода" || result == "Начальная дата")
                {
                    result = this.m_dateBegin;
                }

                if (result == "Конец периода" || result == "Конец расч. периода" || result == "Конечная дата")
                {
                    result = this.m_dateEnd;
                }

                //Первый день месяца
                if (result == "Начало расч. месяца")
                {
                    result = this.m_dateCalc;
                    DateTime dt;
                    // Builds "01.month.year" from the calculation date and parses it with the
                    // current culture, which must read day.month.year. A calculation date of
                    // 15.03.2024 gives 01.03.2024.
                    dt = Convert.ToDateTime(String.Format("01.{0}.{1}", Convert.ToDateTime(result).Month, Convert.ToDateTime(result).Year));
                    result = dt.ToShortDateString();
                }

                //Последний день месяца
                if (result == "Конец расч. месяца")
                {                   
                    result = this.m_dateCalc;                    
                   
                    string month = Convert.ToDateTime(result).Month.ToString();
                    string year = Convert.ToDateTime(result).Year.ToString();
                    // This starting value is always overwritten, since the switch covers every
                    // month from 1 to 12.
                    DateTime end = DateTime.Now;                    

                    // The month number as a string picks the last day. February gets 29 when
                    // year/4.0 equals its rounding: 2024/4.0 = 506.0 gives 29, while 2023/4.0 =
                    // 505.75 gives 28.
                    switch (month)
                    {
                        case "1": case "3": case "5": case "7": case "8": case "10": case "12": 
                            end = Convert.ToDateTime("31." + month + "." + year);
                            break;
                        case "4": case "6": case "9": case "11": 
                            end = Convert.ToDateTime("30." + month + "." + year); 
                            break;
                        case "2": 
                            if (Convert.ToInt32(year) / 4.0 == Math.Round(Convert.ToInt32(year) / 4.0))
                            {
                                end = Convert.ToDateTime("29." + month + "." + year);
                            }
                            else
                            {
                                end = Convert.ToDateTime("28." + month + "." + year);
                            }
                            break;
                    }
                    result = end.ToShortDateString();
                }

                //если нужно 1е число года
                if (result == "Начало года")
                {                                      
                    result = this.m_dateCalc;

                    // A calculation date in 2024 gives 01.01.2024; the year-end label below gives
                    // 31.12 of the same year.
                    DateTime dt = Convert.ToDateTime(String.Format("01.01.{0}", Convert.ToDateTime(result).Year));
                    result = dt.ToShortDateString(); 
                    
                }

                if (result == "Конец года")
                {
                    result = this.m_dateCalc;
                    DateTime dt = Convert.ToDateTime(String.Format("31.12.{0}", Convert.ToDateTime(result).Year));
                    result = dt.ToShortDateString();
                }

                if (result == "Предыдущий день")
                {
                    // One day before the calculation date, so 01.03.2024 yields 29.02.2024.
                    result = Convert.ToDateTime(this.m_dateCalc).AddDays(-1).ToShortDateString();
                }
            }
            return result;
        }

        public void SetSqueryProperty(DataRow[] controlProperties, bool userValue)
        {
            string value = "";
            int link = 0;
            foreach (DataRow dr in controlProperties)
            {
                if (dr["prop_code"].ToString().Trim().ToUpper() == "SQUERY_FIELD_SQLTYPE")
                {
                    this.m_nastr_type = dr["value"].ToString();
                }
                if (dr["prop_code"].ToString().Trim().ToUpper() == "SQUERY_NASTR_SOURCE")
                {
                    this.m_nastr_source = dr["value"].ToString();
                }
                if (dr["prop_code"].ToString().Trim().ToUpper() == "SQUERY_NASTR_CODE")
                {
                    this.m_nastr_code = dr["value"].ToString().Replace("@", "");
                }
                if (dr["prop_code"].ToString().Trim().ToUpper() == "SQUERY_NASTR_OBJECT")
                {
                    this.m_nastr_control = dr["value"].ToString();
                }

                // Among SQUERY_NASTR_VALUE rows, those with null users always count, and those
                // with users count only when userValue is true. The first counted row sets the
                // value, and any later one whose users is not "0" replaces it. With userValue
                // true, rows (users null, "A") then (users 5, "B") end with "B" and B's link_up.
                if (m_nastr_save || !fill)
                {
                    if (dr["prop_code"].ToString().Trim().ToUpper() == "SQUERY_NASTR_VALUE")
                    {
                        if (dr["users"] == DBNull.Value || userValue)
                        {
                            if (value == "" || (dr["users"] != DBNull.Value && dr["users"].ToString().Trim() != "0"))
                            {
                                value = CalcValue(dr["value"].ToString());
                                link = Convert.ToInt32(dr["link_up"]);
                            }
                        }
                    }
                }
                
                if (dr["prop_code"].ToString().Trim().ToUpper() == "SQUERY_NASTR_SAVE")
                {
                    this.m_nastr_save = dr["value"].ToString().Trim() == "1";
                }
            }
            // An empty value or a zero link leaves the existing m_nastr_value and m_selected_link
            // in place. A call that finds no value row therefore keeps what an earlier load set.
            if (value != "")
            {
                this.m_nastr_value = value;
            }
            if (link != 0)
            {
                this.m_selected_link = link;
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

        public int SelectedLink
        {
            get { return this.m_selected_link; }
            set { this.m_selected_link = value; }
        }

        public string Name
        {
            get {return this.m_name;}
            set { this.m_name = value; }
        }

        public string ControlType
        {
            get { return m_nastr_control; }
            set { m_nastr_control = value; }
        }

        public string Code
        {
            get { return m_nastr_code; }
            set { m_nastr_code = value; }
        }

        public string Value
        {
            get { return this.m_nastr_value; }
            set { this.m_nastr_value = value; }
        }

        public string Source
        {
            get { return this.m_nastr_source; }
            set { this.m_nastr_source = value; }
        }

        public bool Save
        {
            get { return this.m_nastr_save; }
            set { this.m_nastr_save = value; }
        }
    }
}
