/*
 * Connects one document model to its card view in both directions. Assign stores the pair, and
 * Init then subscribes handlers: user input and dictionary requests from the view go to the
 * document, and value changes, added rows and reloads in the document are pushed back to the view.
 * Assign must run before Init, since Init dereferences both fields.
 */
using System;
using VALSANO.Web.SmartBudget.Interfaces;

namespace VALSANO.Web.SmartBudget.DocumentClasses
{
    /// <summary>
    /// Контроллер документа: ввод в карточке - в документ, изменения документа - в карточку
    /// </summary>
    public class DocumentController
    {
        protected Document m_model;
        protected DocumentView m_view;

        /// <summary>
        /// Only stores the pair; no events are connected until Init is called afterwards.
        /// </summary>
        internal void Assign(Document model, DocumentView view)
        {
            m_model = model;
            m_view = view;
        }

        /// <summary>
        /// Связывает события документа и карточки
        /// </summary>
        public virtual void Init()
        {
            // Each handler is removed before it is added, so calling Init more than once leaves
            // one subscription per event instead of duplicate calls.
            m_view.Validate -= view_OnValidate;
            m_view.Validate += view_OnValidate;
            m_view.CallDictionary -= view_OnCallDictionary;
            m_view.CallDictionary += view_OnCallDictionary;
            m_model.ValueChanged -= model_OnValueChanged;
            m_model.ValueChanged += model_OnValueChanged;
            m_model.RowAdded -= model_OnRowAdded;
            m_model.RowAdded += model_OnRowAdded;
            m_model.ValuesReloaded -= model_OnValuesReloaded;
            m_model.ValuesReloaded += model_OnValuesReloaded;
        }

        /// <summary>
        /// Введено значение поля: записывается в документ, связанные поля - по справочнику
        /// </summary>
        private bool view_OnValidate(IDataCoordinates coord, object value)
        {
            // A value the document rejects returns false without running OnValidate, so dependent
            // fields are filled only after the value itself was stored.
            if (!m_model.TrySetValue(coord, value))
                return false;
            m_model.OnValidate(coord, value);
            return true;
        }

        private bool view_OnCallDictionary(IDataCoordinates coord, object value)
        {
            return m_model.OnCallDictionary(coord, value);
        }

        private bool model_OnValueChanged(IDataCoordinates coord, object value)
        {
            return m_view.SetValue(coord, value);
        }

        private bool model_OnRowAdded(IDataCoordinates coord, object value)
        {
            return m_view.OnAfterAddRow(coord);
        }

        private void model_OnValuesReloaded(object sender, EventArgs e)
        {
            m_view.RefreshValues();
        }
    }
}
