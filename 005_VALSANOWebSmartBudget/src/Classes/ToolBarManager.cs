/*
 * Loads the description of a toolbar for a given menu code, from the service or from the object
 * cache, as a DataSet, and turns its rows into tools on an Infragistics UltraToolbarsManager. The
 * two PrepareToolBarManager overloads only fix the menu code, the cache name, the edit flag and
 * the navigator node. GetSaveId combines these values, so each combination is cached separately.
 * Data must be loaded through GetFromWebService or LoadCached before BuildToolBar is called;
 * otherwise BuildToolBar does nothing. BuildToolBar walks the rows in order, adding top-level
 * tools to the toolbar and nested tools to popup menus that are already built, and applies mask
 * filtering and separator groups along the way.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using Infragistics.Win.UltraWinToolbars;
using KSCommon.Services;
using VALSANO.Web.SmartBudget.Interfaces;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.KSCommon;
using VALSANO.Web.SmartBudget.KSPrimary;

namespace VALSANO.Web.SmartBudget.Classes
{
    /// <summary>
    /// Панель инструментов с сервера (GET_DOC_MENU через GTB): строка на инструмент с ключом
    /// obj_code, родителем obj_parent_code, надписью title, видом tool_type (MENU_BAR - кнопка,
    /// MENU_POP - меню, MENU_SER - разделитель), строкой вызова плагина plugin (Tag инструмента),
    /// картинкой image и группой mask. Кэшируется под именем toolbar_[edit_]код#узел.
    /// </summary>
    public class ToolBarManager : IManagableObject, ICacheable, IGetable, ILoadResult
    {
        #region Поля

        private readonly string m_menuCode;
        private readonly string m_name;
        private readonly bool m_editMode;
        private readonly string m_link;
        /// <summary>
        /// Null until loaded from cache or from the service; BuildToolBar returns without changes
        /// while it is null.
        /// </summary>
        private DataSet m_data;
        private bool m_isCacheable = true;

        #endregion

        private ToolBarManager(string menuCode, string name, bool editMode, string link)
        {
            m_menuCode = menuCode;
            m_name = name;
            m_editMode = editMode;
            // A null node becomes an empty string, so it takes part in the cache name and the
            // service request as "".
            m_link = link ?? "";
        }

        /// <summary>
        /// Панель объекта: списка (editMode = false) или карточки
        /// </summary>
        /// <param name="code">код объекта</param>
        /// <param name="editMode">панель карточки</param>
        /// <param name="subCode">узел навигатора, из которого открыт объект</param>
        public static ToolBarManager PrepareToolBarManager(string code, bool editMode, string subCode)
        {
            // The object code serves both as the menu requested from the service and as the cache
            // name.
            return new ToolBarManager(code, code, editMode, subCode);
        }

        /// <summary>
        /// Панель меню menuCode, которая хранится под именем subType (например, панель навигатора)
        /// </summary>
        public static ToolBarManager PrepareToolBarManager(string menuCode, string subType, bool editMode, string nLink)
        {
            return new ToolBarManager(menuCode, subType, editMode, nLink);
        }

        #region Построение

        /// <summary>
        /// Строит панель: первую панель менеджера (или новую) заполняет инструментами с сервера
        /// </summary>
        /// <param name="utm">менеджер панелей формы</param>
        /// <param name="mask">группы инструментов (0 - все)</param>
        public void BuildToolBar(UltraToolbarsManager utm, int mask)
        {
            // Rows are read only from the first table.
            if (utm == null || m_data == null || m_data.Tables.Count == 0)
                return;
            UltraToolbar toolbar = GetToolbar(utm);
            // Следующий инструмент после разделителя открывает группу
            Dictionary<string, bool> groupStarts = new Dictionary<string, bool>();
            foreach (DataRow row in m_data.Tables[0].Rows)
            {
                string key = row["obj_code"].ToString().Trim();
                // Инструменты панели - без link_self, остальные - в меню obj_parent_code
                string parent = row["link_self"] == DBNull.Value ? "" : row["obj_parent_code"].ToString().Trim();
                string type = row["tool_type"].ToString().Trim();
                // A row without a mask belongs to group 1. With mask 2, a tool of mask 3 is shown
                // (3 & 2 = 2) and a tool of mask 1 is skipped (1 & 2 = 0).
                int toolMask = row["mask"] == DBNull.Value ? 1 : Convert.ToInt32(row["mask"]);
                if (mask != 0 && (toolMask & mask) == 0)
                    continue;
                // Меню, которого нет (например, скрытое маской): его инструменты не строятся
                if (parent.Length > 0 && !(utm.Tools.IndexOf(parent) >= 0 && utm.Tools[parent] is PopupMenuTool))
                    continue;
                // A separator creates no tool; it only marks that the next tool under the same
                // parent gets IsFirstInGroup.
                if (type.Equals("MENU_SER", StringComparison.InvariantCultureIgnoreCase))
                {
                    groupStarts[parent] = true;
                    continue;
                }
                // A tool whose key is already registered, for example by an earlier build on the
                // same manager, is reused, and only a new instance is placed.
                if (utm.Tools.IndexOf(key) < 0)
                {
                    ToolBase tool = CreateTool(row, key, type);
                    if (tool == null)
                        continue;
                    utm.Tools.Add(tool);
                }
                // The cast cannot fail here, because the parent check above required a
                // PopupMenuTool.
                ToolBase instance = parent.Length == 0
                                        ? toolbar.Tools.AddTool(key)
                                        : ((PopupMenuTool)utm.Tools[parent]).Tools.AddTool(key);
                bool groupStart;
                if (groupStarts.TryGetValue(parent, out groupStart) && groupStart)
                {
                    instance.InstanceProps.IsFirstInGroup = true;
                    // The flag is reset so that only the first tool after a separator starts a
                    // group; two separators in a row still give a single group start.
                    groupStarts[parent] = false;
                }
            }
        }

        private static ToolBase CreateTool(DataRow row, string key, string type)
        {
            // Without a title, the key is shown as the caption.
            string title = row["title"] == DBNull.Value ? key : row["title"].ToString();
            Bitmap image = row["image"] == DBNull.Value ? null : AssemblyHandler.GetImage(row["image"].ToString()) as Bitmap;
            ToolBase tool;
            if (type.Equals("MENU_POP", StringComparison.InvariantCultureIgnoreCase))
                tool = UToolbarsBuilder.CreateToolBase(UToolsType.MenuPopup, key, title, image);
            else if (type.Equals("MENU_BAR", StringComparison.InvariantCultureIgnoreCase))
                tool = UToolbarsBuilder.CreateToolBase(UToolsType.Button, key, title, image);
            else
            {
                ClientLogger.Error(string.Format("Неизвестный вид инструмента [{0}] у [{1}]", type, key));
                // Rows of an unknown type are logged and produce no tool, and BuildToolBar skips
                // them.
                return null;
            }
            if (tool == null)
                return null;
            tool.SharedProps.DisplayStyle = ToolDisplayStyle.ImageAndText;
            // The plugin call string is kept in Tag; a missing value becomes an empty string
            // rather than null.
            tool.Tag = row["plugin"] == DBNull.Value ? "" : row["plugin"].ToString();
            return tool;
        }

        private UltraToolbar GetToolbar(UltraToolbarsManager utm)
        {
            try
            {
                // The first toolbar of the manager is reused; when there is none, the indexer
                // throws and a new toolbar named after the menu code and the cache name is created
                // and added.
                return utm.Toolbars[0];
            }
            catch (ArgumentOutOfRangeException)
            {
                UltraToolbar toolbar = UToolbarsBuilder.CreateToolbarObject(utm, UToolbarType.ToolBar, m_menuCode, m_name);
                utm.Toolbars.Add(toolbar);
                return toolbar;
            }
        }

        #endregion

        #region IManagableObject, ICacheable

        public string GetSaveId()
        {
            // For example, name "DOC" in edit mode with node "N1" gives "toolbar_edit_DOC#N1";
            // without a node, the id ends with "#".
            return string.Format("toolbar_{0}{1}#{2}", m_editMode ? "edit_" : "", m_name, m_link);
        }

        public object LoadCached(object data)
        {
            // Data of any other type makes this return null and leaves m_data null.
            m_data = data as DataSet;
            return m_data;
        }

        public bool IsDownloadForced
        {
            get { return SmartClientSettings.ForceToolbar; }
        }

        public bool IsCacheable
        {
            get { return m_isCacheable; }
            set { m_isCacheable = value; }
        }

        public Type[] GetSerializeTypes()
        {
            return new[] { typeof(DataSet) };
        }

        #endregion

        #region IGetable, ILoadResult

        public ServerResult GetFromWebService(KSSmartService service)
        {
            // The edit flag is sent as "1" or "0".
            ServerQueryResult res = service.GetToolBar(SmartClientSettings.ConnectionString, m_menuCode, m_editMode ? "1" : "0", "null", m_link);
            if (!res.S)
                return res;
            // The payload is unpacked into a DataSet here, so the downloaded form and the cached
            // form have the same type, the one listed by GetSerializeTypes.
            m_data = Misc.UnPackData<DataSet>(res.D as byte[]);
            return ServiceWrapper.GetResultObject(m_data, true);
        }

        public ServerResult LoadResult { get; set; }

        #endregion
    }
}
