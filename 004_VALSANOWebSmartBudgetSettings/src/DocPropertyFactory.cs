/*
 * Chooses a property class from the type code in a property description array and builds it from
 * the setting code, user table and array. Unknown type codes are logged and produce null.
 */
using System;
using VALSANO.Web.SmartBudget.KSBase;

namespace VALSANO.Web.SmartBudget.Settings
{
    /// <summary>
    /// Фабрика поддерживаемых свойств
    /// </summary>
	public static class DocPropertyFactory
	{
		/// <summary>
		/// Основной метод- создает свойство
		/// </summary>
		/// <param name="settingCode">Код сета</param>
        /// <param name="users">Таблица пользователей, к которым применится свойство</param>
		/// <param name="property">Сами данные [буквенный уникальный фамилия]</param>
		/// <returns>Свойство</returns>
		public static IDocumentProperty CreateProperty(string settingCode, DocumentSettingsUsers users, string[] property)
		{
			IDocumentProperty prop = null;
			// The type code sits at index 2, so the array needs at least three elements. Matching
			// is case-sensitive: "VARCHAR" builds a simple property, while "varchar" falls to the
			// default branch.
			switch (property[(int)DocumentSettingsCommon.PREDEF_FIELDS.TYPE_CODE])
			{
				case "NUMERIC":
				case "DATETIME":
				case "DIRPATH":
				case "SMALLINT":
				case "INT":
				case "VARCHAR":
				case "BIT":
				case "MCASE":
				case "CASE":
					prop = new DocPropertySimple(settingCode, users, property);
					break;
				case "REFER":
				case "SINGLE_REFER":
				case "REFER_02":
				case "LIMIT":
				case "REFER_01":
					prop = new DocPropertyRefer(settingCode, users, property);
					break;
				case "OPERATION":
					prop = new DocPropertyOper(settingCode, users, property);
					break;
                case "FMT_PRIM":
                    prop = new DocPropertyFmtPrim(settingCode, users, property);
                    break;
				default:
					ClientLogger.Error(String.Format("Объект типа {0} не поддерживается", property[(int)DocumentSettingsCommon.PREDEF_FIELDS.TYPE_CODE]));
					break;
			}
			// The result is null for an unsupported or null type code.
			return prop;
		}
	}
}
