namespace VALSANO.Web.SmartBudget.Settings
{
    /// <summary>
    /// Некоторый элемент для комбо-боксов, с ключом и текстом. 
    /// Текст возвращаем в методе ToString()
    /// </summary>
    public class ComboBoxItem
    {
        readonly string m_itemKey = "";
        readonly string m_itemValue = "";
        
        public ComboBoxItem(string key, string value )
        {
            m_itemKey = key;
            m_itemValue = value;
        }

        public string Key { get { return m_itemKey; } }
        
        public string Text { get { return m_itemValue; } }
 

        public override string ToString()
        {
            return m_itemValue;
        }
    }
}
