/*
 * Represents one simple setting as a string array, turns its type code and raw value into a
 * display text, and sends edits and resets for it to the settings web service. The constructor
 * fixes the call parameters (setting code, the property field of the description and the current
 * user id) once, and every service call reuses them. CalcPropertyValue builds the display text,
 * ShowEditForm opens a modal editor, and SaveToWebService, ResetUserProperty and ResetAll each
 * fetch a service, call it and put the updated description array back into the result on success.
 */
using System;
using System.Windows.Forms;
using VALSANO.Web.SmartBudget.Interfaces;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.KSCommon;
using VALSANO.Web.SmartBudget.KSPrimary;
using KSCommon.Services;

namespace VALSANO.Web.SmartBudget.Settings
{
    /// <summary>
    /// Класс описывает простыне настройки.
    /// Простая настройка - это свойство которое расположенно в таблице SettingCatalog
    /// и СсылкаВнешнейЗаписи на которое равна null !!! 
    /// 
    /// 
    /// 2011-03-15   - переводим на вебсервисы
    /// </summary>
    public class DocPropertySimple : DocPropertyBase, ISetable
    {
        #region Поля класса
        /// <summary>
        /// Длина базовой части параметра. Реально в реалии я параметра
        /// </summary>
        private const int m_baseLength = 5;
        private readonly DocumentSettingsUsers m_users;
        /// <summary>
        /// Built once in the constructor, so later changes to the user's CurrentUid or to the
        /// description are not reflected in the parameters sent to the service.
        /// </summary>
        private readonly string[] m_callParams;
        /// <summary>
        /// The empty initializer is always replaced by the constructor argument.
        /// </summary>
        private readonly string m_settingCode = "";
        #endregion

        #region Конструкторы класса
        /// <summary>
        /// Конструктор класса
        /// </summary>
        /// <param name="settCode">Код настройки к которой принадлежит данная настройка</param>
        /// <param name="propDesc">Строковое  представление самой настройки. Это элемент арайа параметров настройки</param>
        /// <param name="usersObj">Класс "ответственный" за пользовательские свойства</param>
        public DocPropertySimple(string settCode, DocumentSettingsUsers usersObj, string[] propDesc)
            : base(propDesc)
        {
            ClientLogger.Debug("Создаем экземпляр класса простой настройки");
            m_settingCode = settCode;
            m_users = usersObj;
         
            // Собираем параметры которые понадобяться для вызова методов на сервисе
            m_callParams = new[]
            {
                m_settingCode, 
                PropertyDescription[(int)DocumentSettingsCommon.PREDEF_FIELDS.SETTING_PROP],
                m_users.CurrentUid
            };
        }
       
        #endregion

        #region Реализация или переопределение интерфейса или абстрактных методов
        /// <summary>
        /// Получаем значение свойства
        /// </summary>
        protected override void CalcPropertyValue()
        {
            // Without a description there is nothing to compute, and m_propValue keeps whatever it
            // held before.
            if(PropertyDescription == null) 
                return;

            switch(PropertyDescription[(int)DocumentSettingsCommon.PREDEF_FIELDS.TYPE_CODE])
            {
                case "NUMERIC":
                case "DATETIME":
                case "DIRPATH":
                case "SMALLINT":
                case "INT":
                case "VARCHAR":
                    // Plain types show the stored value unchanged.
                    m_propValue = PropertyDescription[(int) DocumentSettingsCommon.PREDEF_FIELDS.VALUE];
                    break;

                case "BIT":
                    {
                        // Starts from "not defined" and only the exact strings "1" and "0" switch
                        // it to "yes" or "no".
                        m_propValue = "Не определено";

                        if("1".Equals(PropertyDescription[(int)DocumentSettingsCommon.PREDEF_FIELDS.VALUE], StringComparison.InvariantCultureIgnoreCase))
                            m_propValue = "Да";

                        if("0".Equals(PropertyDescription[(int)DocumentSettingsCommon.PREDEF_FIELDS.VALUE], StringComparison.InvariantCultureIgnoreCase))
                            m_propValue = "Нет";
                    }
                    break;
                
                case "CASE":
                {
                    try
                    {
                        // The option texts follow the VALUE slot, so the stored number is an
                        // offset from it: with VALUE at index v and a stored "1", element v+1 (the
                        // first option) is shown. A non-numeric value or an offset past the end of
                        // the array throws and falls into the catch below.
                        m_propValue = PropertyDescription[int.Parse(PropertyDescription[(int)DocumentSettingsCommon.PREDEF_FIELDS.VALUE]) 
                            + (int)DocumentSettingsCommon.PREDEF_FIELDS.VALUE];
                    }
                    catch(Exception ex)
                    {
                        // Any parse or index failure shows the common undefined state and does not
                        // propagate.
                        m_propValue = DocumentSettingsCommon.GetUndefinedState();
                        ClientLogger.Error("Ошибка получения значения CASE", ex);
                    }
                }
                break;

                case "MCASE":
                    {
                        int mask;
                        // A value that is not an integer is logged and treated as an empty mask,
                        // so no option is selected.
                        if(!int.TryParse(PropertyDescription[(int) DocumentSettingsCommon.PREDEF_FIELDS.VALUE], out mask))
                        {
                            ClientLogger.Error(@"Ошибка формата битовой маски MCASE, для выделенных полей. Берем значение == 0");
                            mask = 0; // Ставим 0
                        }

                        // Reset before appending, since the loop only concatenates.
                        m_propValue = "";
               

                        // Ну здесь все понятно. Если число равно или побольше битовой маски - добавляем значение           
                        for(var cnt = 0; cnt < PropertyDescription.Length - (int) DocumentSettingsCommon.PREDEF_FIELDS.VALUE; cnt++)
                        {
                            // Bit cnt selects the option at VALUE+cnt+1: a stored mask of 5
                            // (binary 101) picks the first and third options, each followed by a
                            // newline.
                            if((mask & 1 << cnt) > 0)
                                m_propValue += string.Format("{0}\n", PropertyDescription[(int)DocumentSettingsCommon.PREDEF_FIELDS.VALUE + cnt + 1]);
                        }
                    }
                    break;

                default:
                    // An unrecognised type code is shown as a visible marker text rather than an
                    // empty value.
                    m_propValue = "НЕИЗВЕСТНЫЙ ЭЛЕМЕНТ!!!";
                    break;
            }

            // Проверяем true, false и undefined
            if(string.IsNullOrEmpty(m_propValue.Trim()))
                m_propValue = DocumentSettingsCommon.GetUndefinedState();
        }

        /// <summary>
        /// Вызов формы для редактирования свойства
        /// </summary>
        public override void ShowEditForm()
        {
            // Cleared first so a dialog that fails to report a change leaves the flag false.
            m_dataHasChanged = false;
            ClientLogger.Debug(@"Открываем форму редактирования простой настройки");
            // Получаем форму с параметром
            var frm = new FormDocumentSettingsSimple(this);
            // Blocks until the user closes the form; the form edits this object directly.
            frm.ShowDialog();
            // Выставляем свойства
            m_dataHasChanged = frm.DataChanged;
            // ShowDialog does not dispose the form on close, so it is released here after its flag
            // is read.
            frm.Dispose();
        }

        /// <summary>
        /// Сохранение простой настройки на сервисе
        /// </summary>
        /// <returns>Признак успешности операции</returns>
        public ServerResult SaveToWebService()
        {
            ClientLogger.Debug(@"Сохраняем простую настройку через Web сервис");
            try
            {
                // Создаем строку для сохранения как значение свойства на сервисе
                var saveString = GenerateSaveString();

                var srvRes = ServiceWrapper.GetService(SmartClientSettings.ConnectionString);
                // A failure to obtain the service is returned to the caller unchanged.
                if (!srvRes.S)
                    return srvRes;

                var retVal = srvRes.Service.SaveParamValue(SmartClientSettings.ConnectionString, m_callParams, saveString);
                // Если операция сохранения окончилась успешно, то пересчитываем свойства класса
                if (retVal.S)
                {
                    // The literal string "NULL" marks the absence of a user, and the writer field
                    // is left as it was in that case.
                    if(m_users.CurrentUid != "NULL")
                        PropertyDescription[(int) DocumentSettingsCommon.PREDEF_FIELDS.WRITER] = m_users.CurrentUid;

                    // Self-assignment through the property setter, so whatever the setter does on
                    // assignment runs again with the updated writer field.
                    PropertyDescription = PropertyDescription;
                    // Callers receive the updated description array instead of the service's own
                    // payload.
                    retVal.D = PropertyDescription; 
                }
                else
                {
                    ClientLogger.Error(@"Ошибка на сервисе при сохранении настройки. " + retVal.L);
                }
                // On failure the result is returned as the service gave it, after logging its
                // message.
                return retVal;
            }
            catch(Exception ex)
            {
                ClientLogger.Error("Ошибка сохранения простого значения через Web-сервис", ex);
                // Exceptions are converted into a failed ServerResult, so the caller never sees
                // this method throw.
                return ServiceWrapper.GetResultObject(null, ex);
            }
        }

        /// <summary>
        /// Метод должен быть абстрактным, но в этом классе он нас не устраивает. Поэтому вызывается SaveToWebService
        /// </summary>
        public override ServerResult GetFromWebService(KSSmartService service)
        {
            // Loading is not done through this type; callers must not call this on a simple
            // setting.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Сброс пользовательских свойств к значениям по умолчанию
        /// </summary>
        public override ServerResult ResetUserProperty()
        {
            ClientLogger.Debug(@"Сбрасываем значение простой настройки через Web сервис");
            try
            {
                var srvRes = ServiceWrapper.GetService(SmartClientSettings.ConnectionString);
                if (!srvRes.S)
                    return srvRes;

                // Removes only the current user's value, using the parameters fixed at
                // construction.
                var retVal = srvRes.Service.ResetPropertyValue(SmartClientSettings.ConnectionString, m_callParams);
  
                // Если операци по сбросу настроек окончилась успешно, то пересчитываем свойства класса
                if (retVal.S)
                {
                    // The service returns the refreshed description packed as bytes; it replaces
                    // the local array so the display value reflects the default.
                    PropertyDescription = Misc.UnPackData<string[]>(retVal.D as byte[]);
                    retVal.D = PropertyDescription;
                }
                else
                {
                    ClientLogger.Error(@"Ошибка на сервисе при сбросе настройки. " + retVal.L);
                }
                return retVal;
            }
            catch (Exception ex)
            {
                ClientLogger.Error("Ошибка сброса простой настройки через WEB-сервис", ex);
                return ServiceWrapper.GetResultObject(null, ex);
            }
        }

        /// <summary>
        /// Сбрасывает значения для всех пользоватлей данную настройку. То есть
        /// удаляет все пользовательские свойства
        /// </summary>
        /// <returns>Признак успешности операции</returns>
        public override ServerResult ResetAll()
        {
            ClientLogger.Debug(@"Сбрасываем простой настройки для всех пользователей через Web сервис");
            try
            {
                var srvRes = ServiceWrapper.GetService(SmartClientSettings.ConnectionString);
                if (!srvRes.S)
                    return srvRes;

                // Unlike ResetUserProperty, this removes every user's value for the setting.
                var retVal = srvRes.Service.ResetPropValueAll(SmartClientSettings.ConnectionString, m_callParams);
                // Если операци по сбросу настроек окончилась успешно, то пересчитываем свойства класса
                if (retVal.S)
                {
                    // Replaced the same way as in ResetUserProperty, with the description the
                    // service returns after the reset.
                    PropertyDescription = Misc.UnPackData<string[]>(retVal.D as byte[]);
                    retVal.D = PropertyDescription;
                }
                else
                {
                    ClientLogger.Error(@"Ошибка на сервисе при сбросе всех свойств. " + retVal.L);
                }
                return retVal;
            }
            catch (Exception ex)
            {
                ClientLogger.Error("Ошибка сброса простой настройки для всех через WEB-сервис", ex);
                return ServiceWrapper.GetResultObject(null, ex);
            }
        }

        #endregion

        #region Вспомогательные методы
        /// <summary>
        /// Создаем строку для сохранения значения
        /// </summary>
        /// <returns>Строка для сохранения</returns>
        private string GenerateSaveString()
        {
            // Stays empty for any type code not listed below, so an unknown type is saved as an
            // empty string.
            string retVal = "";

            switch(PropertyDescription[(int)DocumentSettingsCommon.PREDEF_FIELDS.TYPE_CODE])
            {
                // Целочисленные типы
                case "MCASE":
                case "CASE":
                    // For choice types the option texts are sent along with the value: value "2"
                    // with options "A" and "B" gives "2#A#B".
                    retVal = PropertyDescription[(int) DocumentSettingsCommon.PREDEF_FIELDS.VALUE];
                    for(var cnt = (int) 
                        DocumentSettingsCommon.PREDEF_FIELDS.VALUE + 1; cnt < PropertyDescription.Length; cnt++)
                    {
                        retVal += String.Format(@"#{0}", PropertyDescription[cnt]);
                    }
                    break;

                case "NUMERIC":
                case "DATETIME":
                case "DIRPATH":
                case "BIT":
                case "SMALLINT":
                case "INT":
                case "VARCHAR":
                    // BIT is saved as its raw value, not as the yes/no text shown by
                    // CalcPropertyValue.
                    retVal = PropertyDescription[(int)DocumentSettingsCommon.PREDEF_FIELDS.VALUE];
                    break;
            }
            return retVal;
        }
        #endregion
    }
}
