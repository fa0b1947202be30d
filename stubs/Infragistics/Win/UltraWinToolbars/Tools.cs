// Stand-in for the tools of Infragistics.Win.UltraWinToolbars (Infragistics WinForms): ToolBase,
// ButtonTool, StateButtonTool, PopupMenuTool (with PopupMenuSettings), ListTool and
// MdiWindowListTool. A tool in the manager's Tools is the root tool of its key; the tools on toolbars
// and in menus are instances tied to the root by key, and share its SharedProps (and, for a state
// button, its checked state). An instance added before its root tool exists uses its own SharedProps
// until the root is added.
using System;
using System.Drawing;

namespace Infragistics.Win.UltraWinToolbars
{
    /// <summary>
    /// Инструмент панели или меню
    /// </summary>
    public abstract class ToolBase
    {
        private readonly SharedProps m_sharedProps;
        private Image m_customizedImage;

        internal ToolBase(string key)
        {
            Key = key;
            m_sharedProps = new SharedProps(this);
            InstanceProps = new InstanceProps(this);
        }

        /// <summary>
        /// Ключ инструмента; экземпляры с одним ключом - один инструмент
        /// </summary>
        public string Key { get; private set; }

        public object Tag { get; set; }

        /// <summary>
        /// Свойства, общие для всех экземпляров инструмента
        /// </summary>
        public SharedProps SharedProps
        {
            get { return RootTool.m_sharedProps; }
        }

        /// <summary>
        /// Общие свойства (так их задает конструктор форм)
        /// </summary>
        public SharedProps SharedPropsInternal
        {
            get { return SharedProps; }
        }

        /// <summary>
        /// Свойства этого экземпляра
        /// </summary>
        public InstanceProps InstanceProps { get; private set; }

        /// <summary>
        /// Изображение этого экземпляра вместо общего
        /// </summary>
        public Image CustomizedImage
        {
            get { return m_customizedImage; }
            set { m_customizedImage = value; OnChanged(); }
        }

        /// <summary>
        /// Доступен ли инструмент
        /// </summary>
        public bool EnabledResolved
        {
            get { return SharedProps.Enabled; }
        }

        #region Связь с менеджером

        /// <summary>
        /// The collection this tool was added to: the manager's Tools for a root tool, a toolbar's or
        /// a popup menu's tools for an instance.
        /// </summary>
        internal ToolsCollection ParentCollection { get; set; }

        internal UltraToolbarsManager Manager
        {
            get { return ParentCollection == null ? null : ParentCollection.Manager; }
        }

        /// <summary>
        /// The root tool with this key in the manager, this tool itself when it is the root or has
        /// none yet.
        /// </summary>
        internal ToolBase RootTool
        {
            get
            {
                if (ParentCollection is RootToolsCollection)
                    return this;
                UltraToolbarsManager manager = Manager;
                ToolBase root = manager == null ? null : manager.Tools.Find(Key);
                return root ?? this;
            }
        }

        /// <summary>
        /// A new instance of this tool, of the same kind and key.
        /// </summary>
        internal abstract ToolBase CreateInstance();

        /// <summary>
        /// Something that shows on the tool's buttons and menu items changed.
        /// </summary>
        internal void OnChanged()
        {
            UltraToolbarsManager manager = Manager;
            if (manager != null)
                manager.OnToolChanged(Key);
        }

        /// <summary>
        /// Something that changes which buttons and menu items there are changed.
        /// </summary>
        internal void OnStructureChanged()
        {
            UltraToolbarsManager manager = Manager;
            if (manager != null)
                manager.OnStructureChanged();
        }

        #endregion
    }

    /// <summary>
    /// Кнопка
    /// </summary>
    public class ButtonTool : ToolBase
    {
        public ButtonTool(string key)
            : base(key)
        {
        }

        internal override ToolBase CreateInstance()
        {
            return new ButtonTool(Key);
        }
    }

    /// <summary>
    /// Кнопка-переключатель; в группе (OptionSet) включена только одна
    /// </summary>
    public class StateButtonTool : ToolBase
    {
        private bool m_checked;

        public StateButtonTool(string key)
            : base(key)
        {
        }

        /// <summary>
        /// Включена ли кнопка; включение кнопки группы выключает остальные
        /// </summary>
        public bool Checked
        {
            get { return Root.m_checked; }
            set
            {
                StateButtonTool root = Root;
                root.m_checked = value;
                if (value && root.OptionSet != null)
                {
                    foreach (StateButtonTool other in root.OptionSet.Members)
                        if (other != root && other.m_checked)
                        {
                            other.m_checked = false;
                            other.OnChanged();
                        }
                }
                root.OnChanged();
            }
        }

        public StateButtonMenuDisplayStyle MenuDisplayStyle { get; set; }

        /// <summary>
        /// The option set of the root tool, if it is in one.
        /// </summary>
        internal OptionSet OptionSet { get; set; }

        private StateButtonTool Root
        {
            get { return RootTool as StateButtonTool ?? this; }
        }

        internal override ToolBase CreateInstance()
        {
            return new StateButtonTool(Key);
        }
    }

    /// <summary>
    /// Выпадающее меню инструментов
    /// </summary>
    public class PopupMenuTool : ToolBase
    {
        private DropDownArrowStyle m_dropDownArrowStyle;

        public PopupMenuTool(string key)
            : base(key)
        {
            Tools = new ToolsCollection(this);
            Settings = new PopupMenuSettings();
        }

        /// <summary>
        /// Инструменты меню
        /// </summary>
        public ToolsCollection Tools { get; private set; }

        /// <summary>
        /// Вид стрелки меню на панели
        /// </summary>
        public DropDownArrowStyle DropDownArrowStyle
        {
            get { return m_dropDownArrowStyle; }
            set { m_dropDownArrowStyle = value; OnStructureChanged(); }
        }

        public PopupMenuSettings Settings { get; private set; }

        internal override ToolBase CreateInstance()
        {
            return new PopupMenuTool(Key);
        }
    }

    /// <summary>
    /// Настройки выпадающего меню
    /// </summary>
    public class PopupMenuSettings
    {
        internal PopupMenuSettings()
        {
        }

        public ToolDisplayStyle ToolDisplayStyle { get; set; }
    }

    /// <summary>
    /// Инструмент-список
    /// </summary>
    public abstract class ListTool : ToolBase
    {
        internal ListTool(string key)
            : base(key)
        {
            MoreItemsText = "...";
        }

        /// <summary>
        /// Отмечать ли галкой текущий элемент
        /// </summary>
        public bool DisplayCheckmark { get; set; }

        /// <summary>
        /// Сколько элементов показывать; 0 - все
        /// </summary>
        public int MaxItemsToDisplay { get; set; }

        /// <summary>
        /// Текст пункта с остальными элементами
        /// </summary>
        public string MoreItemsText { get; set; }
    }

    /// <summary>
    /// Список окон MDI с командами их расположения
    /// </summary>
    public class MdiWindowListTool : ListTool
    {
        public MdiWindowListTool(string key)
            : base(key)
        {
        }

        internal override ToolBase CreateInstance()
        {
            return new MdiWindowListTool(Key);
        }
    }
}
