using System;
using System.Xml;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.KSPrimary;

namespace VALSANO.Web.SmartBudget.DocumentClasses
{
    /// <summary>
    /// Параметры выбора значения поля из справочника - функция getOtbor описания ControlDictMethod:
    /// справочник (cDict), его поля (cDictFields), поля документа, в которые они записываются
    /// (cColFields, по порядку), условие отбора записей (cConditionCl), использование настроек
    /// справочника (bUseRefNastr).
    /// </summary>
    public class DictionaryCallParametres
    {
        #region Константы

        private const string FUNCTION_GET_OTBOR = "getOtbor";
        private const string PARAM_DICT = "cDict";
        private const string PARAM_DICT_FIELDS = "cDictFields";
        private const string PARAM_COL_FIELDS = "cColFields";
        private const string PARAM_CONDITION_CLIENT = "cConditionCl";
        private const string PARAM_USE_REF_NASTR = "bUseRefNastr";

        #endregion

        public DictionaryCallParametres()
        {
            DictionaryCode = "";
            DictionaryFields = "";
            ColumnsFields = "";
            Value = "";
        }

        /// <summary>
        /// Параметры справочника code без полей
        /// </summary>
        public DictionaryCallParametres(string code)
            : this()
        {
            DictionaryCode = code ?? "";
        }

        /// <summary>
        /// Код справочника
        /// </summary>
        public string DictionaryCode { get; set; }

        /// <summary>
        /// Поля справочника через запятую, значения которых выбираются
        /// </summary>
        public string DictionaryFields { get; set; }

        /// <summary>
        /// Поля документа через запятую ("1.CACCOUNT, 1.ACCOUNT2"), в которые записываются
        /// значения полей справочника
        /// </summary>
        public string ColumnsFields { get; set; }

        /// <summary>
        /// Условие отбора записей справочника на клиенте
        /// </summary>
        public ParamRecord ConditionClient { get; set; }

        /// <summary>
        /// Использовать настройки справочника
        /// </summary>
        public bool UseRefNastr { get; set; }

        /// <summary>
        /// Текущее значение поля: запись с ним выбрана при показе справочника
        /// </summary>
        public string Value { get; set; }

        /// <summary>
        /// Поля справочника по отдельности
        /// </summary>
        public string[] GetDictionaryFields()
        {
            return SplitFields(DictionaryFields);
        }

        /// <summary>
        /// Параметры из описания выбора (XML Functions); null - описания нет или в нем нет
        /// функции выбора из справочника
        /// </summary>
        public static DictionaryCallParametres Parse(string controlDictMethod)
        {
            if (Misc.IsStringEmpty(controlDictMethod))
                return null;
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(controlDictMethod);
                foreach (XmlNode function in doc.SelectNodes("//Function"))
                {
                    XmlAttribute name = function.Attributes["Name"];
                    if (name == null || !FUNCTION_GET_OTBOR.Equals(name.Value, StringComparison.InvariantCultureIgnoreCase))
                        continue;
                    DictionaryCallParametres result = new DictionaryCallParametres();
                    foreach (XmlNode param in function.SelectNodes("Param"))
                    {
                        XmlAttribute paramName = param.Attributes["Name"];
                        if (paramName == null)
                            continue;
                        XmlNode valueNode = param.SelectSingleNode("Value");
                        XmlNode relNode = param.SelectSingleNode("Rel");
                        string value = valueNode == null ? "" : valueNode.InnerText.Trim();
                        string rel = relNode == null ? "" : relNode.InnerText.Trim();
                        switch (paramName.Value)
                        {
                            case PARAM_DICT:
                                result.DictionaryCode = value;
                                break;
                            case PARAM_DICT_FIELDS:
                                result.DictionaryFields = value;
                                break;
                            case PARAM_COL_FIELDS:
                                result.ColumnsFields = value;
                                break;
                            case PARAM_CONDITION_CLIENT:
                                if (!Misc.IsStringEmpty(value))
                                    result.ConditionClient = new ParamRecord(paramName.Value, value, rel);
                                break;
                            case PARAM_USE_REF_NASTR:
                                result.UseRefNastr = value == "1";
                                break;
                        }
                    }
                    return result;
                }
            }
            catch (XmlException ex)
            {
                ClientLogger.Error(string.Format("Ошибка разбора описания выбора из справочника [{0}]", controlDictMethod), ex);
            }
            return null;
        }

        /// <summary>
        /// Список полей через запятую по отдельности
        /// </summary>
        internal static string[] SplitFields(string fields)
        {
            if (Misc.IsStringEmpty(fields))
                return new string[0];
            string[] result = fields.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < result.Length; i++)
                result[i] = result[i].Trim();
            return result;
        }
    }
}
