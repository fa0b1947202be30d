/*
 * Reads form sizing settings from an XML string and keeps them as a size, a minimum size, a
 * maximum size and a scroll flag. InitFromString gathers the named entries under the first
 * attr/form element into a dictionary and parses the six size keys as integers. It then clamps
 * them so the minimum is not negative, a non-zero maximum is at least the minimum, and the size
 * lies between the two. Keys missing from the string leave their fields at whatever they held
 * before.
 */
using System;
using System.Collections.Specialized;
using System.Drawing;
using System.Xml;
using VALSANO.Web.SmartBudget.KSPrimary;

namespace VALSANO.Web.SmartBudget.Classes
{
    /// <summary>
    /// Свойства формы
    /// </summary>
    public class PropertiesOfForm
    {
        /// <summary>
        /// размеры
        /// </summary>
        private Size m_size;        
        public Size Size
        {
            get { return m_size; }                             
        }

        /// <summary>
        /// минимальный размер
        /// </summary>
        private Size m_minSize;
        public Size MinSize
        {
            get { return m_minSize; }            
        }

        /// <summary>
        /// максимальный размер
        /// </summary>
        private Size m_maxSize;
        public Size MaxSize
        {
            get { return m_maxSize; }            
        }

        /// <summary>
        /// скроллбары
        /// </summary>
        private bool m_scrollable;
        public bool Scrollable
        {
            get { return m_scrollable; }            
        }

        /// <summary>
        /// All three sizes start at 0 by 0, and a zero maximum means no upper limit in the clamping
        /// done by InitFromString.
        /// </summary>
        public PropertiesOfForm()
        {
            m_size = new Size();
            m_maxSize = new Size();
            m_minSize = new Size();
        }

        public void InitFromString(string attributes)
        {
            // When Misc.IsStringEmpty reports the input empty, every field keeps its current
            // value.
            if (Misc.IsStringEmpty(attributes))
            {
                return;
            }

            XmlDocument doc = new XmlDocument();
            // With no resolver the parser loads no external DTDs or entities; malformed text makes
            // LoadXml throw an XmlException.
            doc.XmlResolver = null;
            doc.LoadXml(attributes);

            // StringDictionary lowercases its keys, so entry names match the lookups below in any
            // letter case.
            StringDictionary dict = new StringDictionary();

            foreach (XmlNode node in doc.ChildNodes)
            {
                if (node.Name.Equals("attr", StringComparison.InvariantCultureIgnoreCase))
                {
                    foreach (XmlNode node1 in node.ChildNodes)
                    {
                        if (node1.Name.Equals("form", StringComparison.InvariantCultureIgnoreCase))
                        {
                            foreach (XmlNode node2 in node1.ChildNodes)
                            {
                                // Each child of form must have a name attribute, otherwise reading
                                // Value throws; when a name repeats, the last text wins.
                                string name = node2.Attributes["name"].Value.Trim();
                                if (dict.ContainsKey(name))
                                {
                                    dict[name] = node2.InnerText;
                                }
                                else
                                {
                                    dict.Add(name, node2.InnerText);
                                }
                            }
                            // Only the first form element under the first attr element is read.
                            break;
                        }
                    }
                    break;
                }
            }

            int value;

            if (dict.ContainsKey("height"))
            {
                // Text that does not parse sets value to 0, so a non-numeric height becomes 0.
                int.TryParse(dict["height"], out value);
                m_size.Height = value;
            }
            if (dict.ContainsKey("width"))
            {
                int.TryParse(dict["width"], out value);
                m_size.Width = value;
            }
            if (dict.ContainsKey("minheight"))
            {
                int.TryParse(dict["minheight"], out value);
                m_minSize.Height = value;
            }
            if (dict.ContainsKey("minwidth"))
            {
                int.TryParse(dict["minwidth"], out value);
                m_minSize.Width = value;
            }
            if (dict.ContainsKey("maxheight"))
            {
                int.TryParse(dict["maxheight"], out value);
                m_maxSize.Height = value;
            }
            if (dict.ContainsKey("maxwidth"))
            {
                int.TryParse(dict["maxwidth"], out value);
                m_maxSize.Width = value;
            }

            // Clamping runs in order: the minimum, then the maximum against the minimum, then the
            // size against both. Example: height 100, minheight 200 and maxheight 150 raise the
            // maximum to 200 and then the height to 200.
            if (m_minSize.Height < 0)
            {
                m_minSize.Height = 0;
            }

            if (m_minSize.Width < 0)
            {
                m_minSize.Width = 0;
            }

            if ((m_maxSize.Height != 0) && (m_maxSize.Height < m_minSize.Height))
            {
                m_maxSize.Height = m_minSize.Height;
            }

            if ((m_maxSize.Width != 0) && (m_maxSize.Width < m_minSize.Width))
            {
                m_maxSize.Width = m_minSize.Width;
            }


            // The minimum is never below 0 at this point, so a negative size ends at 0 here.
            if (m_size.Height < m_minSize.Height)
            {
                m_size.Height = m_minSize.Height;
            }

            if (m_size.Width < m_minSize.Width)
            {
                m_size.Width = m_minSize.Width;
            }

            if ((m_maxSize.Height != 0) && (m_size.Height > m_maxSize.Height))
            {
                m_size.Height = m_maxSize.Height;
            }

            if ((m_maxSize.Width != 0) && (m_size.Width > m_maxSize.Width))
            {
                m_size.Width = m_maxSize.Width;
            }

            if (dict.ContainsKey("scrollbars"))
            {
                // Only yes, in any letter case, turns scroll bars on; any other value turns them
                // off, and a missing key keeps the previous setting.
                m_scrollable = dict["scrollbars"].Equals("yes", StringComparison.InvariantCultureIgnoreCase);
            }
        }
    }
}
