/*
 * Pairs an object code with a parent flag read from a string, for use as a tree node.
 */
using System;

namespace VALSANO.Web.SmartBudget.Classes
{
    public class TreeLeaf
    {
        private readonly string m_objectCode;
        public string ObjectCode
        {
            get { return m_objectCode; }
        }

        private readonly bool m_isParent = true;
        public bool IsParent
        {
            get { return m_isParent; }
        }

        public TreeLeaf(string objectCode, string parent)
        {
            m_objectCode = objectCode;                        
            // Only the exact string 1 sets the flag; null or any other text gives false and
            // replaces the field's initial true.
            m_isParent = "1".Equals(parent, StringComparison.InvariantCultureIgnoreCase);
        }

        public override string ToString()
        {
            return m_objectCode == null
                            ? ""
                            : m_objectCode;
        }
    }
}
