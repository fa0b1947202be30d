/*
 * Holds the navigator table received from the service or from the local cache and turns it into
 * tree nodes. An instance is created by GetNavigatorTree and filled by GetFromWebService or
 * LoadCached under save id "navigator"; BuildTree then fills an UltraTree from it. The last
 * created instance and the last built tree are kept in static fields, so GetInitMethod and UTree
 * work without a reference to the instance.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Infragistics.Win.UltraWinTree;
using KSCommon.Services;
using VALSANO.Web.SmartBudget.Interfaces;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.KSCommon;
using VALSANO.Web.SmartBudget.KSPrimary;

namespace VALSANO.Web.SmartBudget.Classes
{
    /// <summary>
    /// Дерево навигатора (процедура Navigator через GNT): узел на строку с ключом link, родителем
    /// link_self, названием name; Tag узла - TreeLeaf с кодом объекта obj_code и признаком parent.
    /// Кэшируется под именем "navigator".
    /// </summary>
    public class NavigatorTree : IManagableObject, ICacheable, IGetable, ILoadResult
    {
        #region Поля

        /// <summary>
        /// Колонка метода инициализации объекта (сценарий плагинов), если сервер ее дает
        /// </summary>
        private const string INIT_METHOD_COLUMN = "init_method";

        /// <summary>
        /// Replaced by every GetNavigatorTree call, even before the new instance has data; until it
        /// loads, GetInitMethod returns an empty string.
        /// </summary>
        private static NavigatorTree m_current;
        private static UltraTree m_tree;

        private DataTable m_data;
        private bool m_isCacheable = true;

        #endregion

        private NavigatorTree()
        {
        }

        /// <summary>
        /// Дерево навигатора текущего пользователя (загружается через ObjectManager)
        /// </summary>
        public static NavigatorTree GetNavigatorTree()
        {
            m_current = new NavigatorTree();
            return m_current;
        }

        /// <summary>
        /// Последнее построенное дерево навигатора
        /// </summary>
        public static UltraTree UTree
        {
            get { return m_tree; }
        }

        /// <summary>
        /// Метод инициализации объекта навигатора; пустая строка - его нет
        /// </summary>
        public static string GetInitMethod(string objectCode)
        {
            // Reads the static field once, so the whole search uses a single instance even if
            // GetNavigatorTree replaces it meanwhile.
            NavigatorTree current = m_current;
            // Returns an empty string when no table is loaded or the server did not send the
            // column. Otherwise, the first row with a matching obj_code and a non-null method
            // wins.
            if (current == null || current.m_data == null || !current.m_data.Columns.Contains(INIT_METHOD_COLUMN))
                return "";
            foreach (DataRow row in current.m_data.Rows)
            {
                if (Misc.IsStringsEqual(row["obj_code"], objectCode) && row[INIT_METHOD_COLUMN] != DBNull.Value)
                    return row[INIT_METHOD_COLUMN].ToString();
            }
            return "";
        }

        /// <summary>
        /// Строит дерево (строки идут от корней к листьям)
        /// </summary>
        public void BuildTree(UltraTree tree)
        {
            // The tree is cleared and remembered even when there is no data, so UTree then refers
            // to an empty tree.
            tree.Nodes.Clear();
            m_tree = tree;
            if (m_data == null)
                return;
            Dictionary<string, UltraTreeNode> nodes = new Dictionary<string, UltraTreeNode>();
            foreach (DataRow row in m_data.Rows)
            {
                string key = row["link"].ToString();
                // A null link_self marks a root node.
                string parentKey = row["link_self"] == DBNull.Value ? "" : row["link_self"].ToString();
                string text = row["name"].ToString();
                TreeLeaf leaf = new TreeLeaf(row["obj_code"] == DBNull.Value ? null : row["obj_code"].ToString(),
                                             row["parent"] == DBNull.Value ? null : row["parent"].ToString());
                UltraTreeNode parent;
                UltraTreeNode node;
                // Parents must come before their children. A child whose parent row comes later,
                // or does not exist, is logged and skipped. Its descendants are skipped as well,
                // because it never enters the dictionary. Example: rows A (root), B (parent C), C
                // (parent A) produce A with child C, and B is dropped.
                if (parentKey.Length > 0 && nodes.TryGetValue(parentKey, out parent))
                    node = parent.Nodes.Add(key, text);
                else if (parentKey.Length == 0)
                    node = tree.Nodes.Add(key, text);
                else
                {
                    ClientLogger.Error(string.Format("Узел навигатора [{0}] без родителя [{1}]", key, parentKey));
                    continue;
                }
                node.Tag = leaf;
                // Rows flagged as parents get the folder icon, all others the document icon.
                node.LeftImages.Add(AssemblyHandler.GetImage(leaf.IsParent ? "folder" : "document"));
                nodes[key] = node;
            }
        }

        #region IManagableObject, ICacheable

        public string GetSaveId()
        {
            return "navigator";
        }

        public object LoadCached(object data)
        {
            // A cached object that is not a DataTable leaves m_data null, and BuildTree then
            // builds an empty tree.
            m_data = data as DataTable;
            return m_data;
        }

        public bool IsDownloadForced
        {
            get { return SmartClientSettings.ForceNavigator; }
        }

        public bool IsCacheable
        {
            get { return m_isCacheable; }
            set { m_isCacheable = value; }
        }

        public Type[] GetSerializeTypes()
        {
            return new[] { typeof(DataTable) };
        }

        #endregion

        #region IGetable, ILoadResult

        public ServerResult GetFromWebService(KSSmartService service)
        {
            ServerQueryResult res = service.GetNavigatorTree(SmartClientSettings.ConnectionString);
            if (!res.S)
                return res;
            // The unpacked table is kept on the instance and also returned inside a successful
            // result.
            m_data = Misc.UnPackData<DataTable>(res.D as byte[]);
            return ServiceWrapper.GetResultObject(m_data, true);
        }

        public ServerResult LoadResult { get; set; }

        #endregion
    }
}
