using System;

namespace VALSANO.Web.SmartBudget.Classes
{
    /// <summary>
    /// Когда поле документа можно редактировать
    /// </summary>
    [Flags]
    public enum EditableModes
    {
        /// <summary>
        /// Только для чтения
        /// </summary>
        None = 0,
        /// <summary>
        /// При просмотре (открытии) документа
        /// </summary>
        Show = 1,
        /// <summary>
        /// При создании документа
        /// </summary>
        OnCreate = 2
    }

    /// <summary>
    /// Описание поля карточки документа или колонки списка документов (поля схемы)
    /// </summary>
    public class ColumnDescription
    {
        public ColumnDescription()
        {
            ObjCode = "";
            AspType = "";
            Alias = "";
            FieldData = "";
            FieldKey = "";
            Title = "";
            Attributes = "";
            Dictionary = "";
            ControlDictMethod = "";
            ControlSourceEdit = "";
            Parent = "";
            Editable = EditableModes.Show | EditableModes.OnCreate;
        }

        /// <summary>
        /// Код поля
        /// </summary>
        public string ObjCode { get; set; }

        /// <summary>
        /// Вид элемента: textbox, webdatechooser, numeric, button, image; gc_* - колонка таблицы
        /// </summary>
        public string AspType { get; set; }

        /// <summary>
        /// Таблица значений документа, из которой поле берет значение
        /// </summary>
        public string Alias { get; set; }

        /// <summary>
        /// Поле значения (показываемое)
        /// </summary>
        public string FieldData { get; set; }

        /// <summary>
        /// Поле ключа выбранной из справочника записи
        /// </summary>
        public string FieldKey { get; set; }

        /// <summary>
        /// Заголовок
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// Положение элемента (XML: Attr/Ctrl, Attr/Lbl)
        /// </summary>
        public string Attributes { get; set; }

        /// <summary>
        /// Справочник поля; у колонки-картинки - картинки значений ("картинка#значение@...")
        /// </summary>
        public string Dictionary { get; set; }

        /// <summary>
        /// Выбор значения из справочника (XML: Functions/Function)
        /// </summary>
        public string ControlDictMethod { get; set; }

        /// <summary>
        /// Поле документа, из которого берется колонка списка, если FieldData в документе нет
        /// </summary>
        public string ControlSourceEdit { get; set; }

        /// <summary>
        /// Таблица (грид) карточки, в которой поле - колонка
        /// </summary>
        public string Parent { get; set; }

        /// <summary>
        /// Обязательное поле
        /// </summary>
        public bool Required { get; set; }

        /// <summary>
        /// Когда поле можно редактировать
        /// </summary>
        public EditableModes Editable { get; set; }

        /// <summary>
        /// Колонка таблицы (грида) карточки
        /// </summary>
        public bool IsGridColumn
        {
            get { return AspType.StartsWith("gc_", StringComparison.InvariantCultureIgnoreCase); }
        }
    }
}
