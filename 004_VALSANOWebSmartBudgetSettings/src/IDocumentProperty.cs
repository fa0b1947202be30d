using KSCommon.Services;

namespace VALSANO.Web.SmartBudget.Settings
{
    /// <summary>
    /// A document property as shown in the property table, with its reset operations.
    /// </summary>
    public interface IDocumentProperty
    {
        /// <summary>
        /// Код свойства
        /// </summary>
        string PropertyCode { get; }
        
        /// <summary>
        /// Текст для отображения в таблице свойств
        /// </summary>
        string DisplayValue { get; }

        /// <summary>
        /// Пользователь изменил это свойство
        /// </summary>
        bool IsUserProperty { get; }
        
        /// <summary>
        /// Можно ли сбросить все настройки свойств в значения по умолчанию
        /// </summary>
        bool AllowResetAll { get; }
        
        /// <summary>
        /// Свойство изменилось
        /// </summary>
        bool PropertyChanged { get; }

        /// <summary>
        /// Получить информацию по свойству
        /// </summary>
        string[] PropertyDescription { get; }

        /// <summary>
        /// Возвращает все сохраненные на сервере настройки свойства в значения по умолчанию (если они есть)
        /// </summary>
        ServerResult ResetUserProperty();

        /// <summary>
        /// Сбросить пользовательские и глобальные настройки свойства в значения по умолчанию
        /// </summary>
        ServerResult ResetAll();

        /// <summary>
        /// Opens the editor for this property.
        /// </summary>
        void ShowEditForm();
    }


}
