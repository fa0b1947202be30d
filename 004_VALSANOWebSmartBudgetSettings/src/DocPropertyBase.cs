/*
 * Abstract base for a document setting property that holds the property's description array and a
 * display value that subclasses compute from it. Assigning PropertyDescription always reruns
 * CalcPropertyValue, so both the constructor and a successful service reset refresh the display
 * value. ResetOnWebService gets a service connection, calls either the single-user reset or the
 * all-users reset, and on success swaps in the description the service returned. Failures are
 * logged and returned as a ServerResult rather than thrown.
 */
using System;
using VALSANO.Web.SmartBudget.Interfaces;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.KSCommon;
using VALSANO.Web.SmartBudget.KSPrimary;
using KSCommon.Services;

namespace VALSANO.Web.SmartBudget.Settings
{
    abstract public class DocPropertyBase: IDocumentProperty, IGetable, ILoadResult
   { 
        private string[] m_pDescr;
        public bool DataChanged{ get{ return this.m_dataHasChanged; } }
        protected bool m_dataHasChanged = false;
        protected string m_propValue = "";

        public string DisplayValue
        {
            get
            {
                // The value is recalculated on every read, not cached.
                this.CalcPropertyValue();
                return this.m_propValue;
            }
        }
        public bool IsUserProperty { get { return !string.IsNullOrEmpty(this.PropertyDescription[(int)DocumentSettingsCommon.PREDEF_FIELDS.WRITER]); } }  

        /// <summary>
        /// Slot 4 must hold exactly "1"; any other value, including null, gives false.
        /// </summary>
        public bool AllowResetAll { get { return "1".Equals(this.PropertyDescription[4]); } }
        public bool PropertyChanged { get { return this.m_dataHasChanged; } }
        public string PropertyCode { get { return PropertyDescription[(int)DocumentSettingsCommon.PREDEF_FIELDS.SETTING_PROP]; } } 
        public string[] PropertyDescription
        {
            get { return this.m_pDescr; }
            protected set
            {
                this.m_pDescr = value;
                // When called from the constructor, this runs the subclass override before the
                // subclass constructor body has run.
                CalcPropertyValue();
            }
        }
        protected DocPropertyBase(string[] propDesc)
        {
            this.PropertyDescription = propDesc;
        }
        protected abstract void CalcPropertyValue();
        public abstract ServerResult GetFromWebService(KSSmartService service);
        public abstract void ShowEditForm();
        public abstract ServerResult ResetUserProperty();
        public abstract ServerResult ResetAll();

        /// <summary>
        /// Сбрасывает значение свойства на сервисе (пользователя или всех пользователей); описание
        /// свойства заменяется тем, что вернул сервис
        /// </summary>
        /// <param name="callParams">Код настройки, код свойства, ..., UID пользователя</param>
        /// <param name="all">Сбросить значения всех пользователей</param>
        protected ServerResult ResetOnWebService(string[] callParams, bool all)
        {
            try
            {
                var srvRes = ServiceWrapper.GetService(SmartClientSettings.ConnectionString);
                // If no service could be obtained, its failure result is returned unchanged.
                if (!srvRes.S)
                    return srvRes;

                var retVal = all
                    ? srvRes.Service.ResetPropValueAll(SmartClientSettings.ConnectionString, callParams)
                    : srvRes.Service.ResetPropertyValue(SmartClientSettings.ConnectionString, callParams);
                if (retVal.S)
                {
                    // D is expected to hold packed bytes; replacing it with the unpacked array
                    // gives callers the new description instead of raw bytes.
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
                // Unpacking errors also land here and are returned wrapped with the exception.
                ClientLogger.Error("Ошибка сброса настройки через Web-сервис", ex);
                return ServiceWrapper.GetResultObject(null, ex);
            }
        }
        #region IGetable Members

        public ServerResult LoadResult { get; set;  }
        #endregion
    }
}
