using System;
using VALSANO.Web.SmartBudget.Classes;
using VALSANO.Web.SmartBudget.Interfaces;

namespace VALSANO.Web.SmartBudget.DocumentClasses
{
    /// <summary>
    /// Список для документа-основания.
    /// </summary>
    internal class PrimaryDocumentList : DocumentList, IPrimaryDocumentList
    {
        #region Constructor

        /// <summary>
        /// Создание экземпляра PrimaryDocumentList по схеме и набору связей.
        /// </summary>
        /// <param name="schema">Схема документа.</param>
        /// <param name="links">Связи.</param>
        public PrimaryDocumentList(IDocumentSchema schema, string[] links)
            : base(schema, links)
        {
        }
        #endregion

        #region Override Methods

        /// <summary>
        /// Возвращает строку для сохранения списка. Переопределение для избежания конфликтов с созданными списками документов при терминации данного списка.
        /// </summary>
        public override string GetSaveId()
        {
            // The "_primlist" suffix keeps this saved state apart from an ordinary document list
            // with the same object code and link. For example, code BASISES and link 7 give
            // "BASISES#7_primlist".
            return string.Format("{0}#{1}_primlist", Schema.ObjectCode, Link);
        }

        /// <summary>
        /// Локальный первичный документ входит в список только своего документа (поле linkdoc).
        /// </summary>
        public override void AddLocalDocument(IDocument doc)
        {
            if (doc != null && Array.IndexOf(Links, doc.GetText(new DataCoordinates(Schema.ResolveAlias("1"), "linkdoc"))) < 0)
                return;
            base.AddLocalDocument(doc);
        }
        #endregion
    }
}
