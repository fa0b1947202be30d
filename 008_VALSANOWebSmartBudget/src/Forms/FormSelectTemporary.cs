/*
 * Shows the local cache folders and files as a checkbox tree, lets the user mark items to delete,
 * export, refresh from the server or reset, and then carries out those marks; it also imports a
 * packed cache archive and prefills the cache from the navigator. BuildCacheTree walks the cache
 * folders and uses the m_dirDescr and m_fileDescr tables to turn each entry into a node whose Tag
 * is a NodeData holding its path, its kind and its allowed and visible states. Toolbar and
 * context-menu handlers only change NodeData.State, and ExecOperations later collects the marked
 * leaves with GetNodesData and runs delete, update and unload on them. Each long operation shows a
 * modal FormMessage while a BackgroundWorker runs. Its completed handler clears m_worker, closes
 * that form and, where needed, rebuilds the tree through InitCacheManager.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using Infragistics.Win.UltraWinToolbars;
using VALSANO.Web.SmartBudget.Classes;
using VALSANO.Web.SmartBudget.Common;
using VALSANO.Web.SmartBudget.DocumentClasses;
using VALSANO.Web.SmartBudget.Interfaces;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.KSCommon;
using VALSANO.Web.SmartBudget.KSPrimary;
using VALSANO.Web.SmartBudget.Service;
using Infragistics.Win.UltraWinTree;

namespace VALSANO.Web.SmartBudget.Forms
{
	/// <summary>
    /// Форма управления кэшом
	/// </summary>
	public partial class FormSelectTemporary : BoundsStorableForm
	{
        /// <summary>
        /// The same password is passed to KSZipHandler when packing in UnloadDataDoWork and when
        /// unpacking in UnpackDataDoWork, so a package unpacks only when both sides use this
        /// constant.
        /// </summary>
        private const string ZIP_PASSWORD = "987654321";
        /// <summary>
        /// Name of the XML file that CreateDescription writes at the root of the staged folder;
        /// AskLoadSettings reads it back from the unpacked folder before any file is imported.
        /// </summary>
        private const string DESCRIPTION_FILE_NAME = "description.xml";
        /// <summary>
        /// Root element name shared by CreateDescription and AskLoadSettings; a description without
        /// this element is rejected with ArgumentException.
        /// </summary>
        private const string ROOT_NAME = "description";

        /// <summary>
        /// Archive path. UnloadFiles sets it from the save dialog, and the worker appends .smdz if
        /// it is missing; LoadData sets it from the open dialog.
        /// </summary>
        private string m_workingFile = "";
        /// <summary>
        /// Unpack folder, &lt;TemporaryPath&gt;/Load, set by LoadData. The unpack, compare and load
        /// steps use it, and it is deleted by the load step or when the user declines the
        /// comparison.
        /// </summary>
        private string m_tempPath = "";

        /// <summary>
        /// Display rules for directories, tried in order; the first match wins. A name ending in *
        /// matches by case-insensitive prefix, and any other name must match whole. The entry
        /// supplies the caption, the allowed and visible NodeState sets and whether subfolders are
        /// built. A directory that matches nothing is still shown, with its own name and only
        /// Delete.
        /// </summary>
        private readonly TreeItemDescription[] m_dirDescr = new[]
                                                            {
                                                                new TreeItemDescription("ACC_STATE",          "Состояние ЛС",                          NodeState.Base, NodeState.Base, false, false),
                                                                new TreeItemDescription("ADDITIONAL_DATA",    "Дополнительные реквизиты",              NodeState.Base, NodeState.Base, true),
                                                                new TreeItemDescription("BO_EXEC",            "Исполнение БО",                         NodeState.Base, NodeState.Base, false, false),
                                                                new TreeItemDescription("DICTIONARIES",       "Справочники",                           NodeState.Base, NodeState.Base, true),
                                                                new TreeItemDescription("DICTIONARY_*",       "Справочник *",                          NodeState.Base, NodeState.Base, false, false),
                                                                new TreeItemDescription("Doclists",           "Списки документов",                     NodeState.Base, NodeState.Base, true),
                                                                new TreeItemDescription("PrimDoclists",       "Списки первичных документов",          NodeState.Base, NodeState.Base, false),
                                                                new TreeItemDescription("Layouts",            "Настройки колонок",                     NodeState.Base, NodeState.Base, true),
                                                                new TreeItemDescription("DOCUMENTS_*",        "Документ *",                            NodeState.Base, NodeState.Base, false, false),
                                                                new TreeItemDescription("LOCALDOCS",          "Локальные документы",                   NodeState.Base, NodeState.Base, true),
                                                                new TreeItemDescription("PROTOCOLS",          "Протоколы",                             NodeState.Delete, NodeState.Delete, false),
                                                                new TreeItemDescription("DBF",                "Данные отчетов",                        NodeState.Base, NodeState.Base, false),
                                                                new TreeItemDescription("Reps",               "Схемы отчетов",                         NodeState.Base, NodeState.Base, false),
                                                                new TreeItemDescription("RepGens",            "Результаты генератора отчетов",         NodeState.Base, NodeState.Base, false),
                                                                new TreeItemDescription("Schemes",            "Схемы документов",                      NodeState.AllNotEdit, NodeState.AllNotEdit, true),
                                                                new TreeItemDescription("Toolbars",           "Панели инструментов",                   NodeState.AllNotEdit, NodeState.AllNotEdit, true),
                                                                new TreeItemDescription("Toolbar_*"    ,   "Панель инструментов *",              NodeState.AllNotEdit, NodeState.AllNotEdit, false),
                                                            };
        /// <summary>
        /// Display rules for files: a leading * matches by suffix, a trailing * by prefix, and
        /// otherwise the whole name must match, all ignoring case. Unlike directories, a file that
        /// matches no entry is left out of the tree, so an entry here is what makes a file kind
        /// visible.
        /// </summary>
        private readonly TreeItemDescription[] m_fileDescr = new[]
                                                             {
                                                                 new TreeItemDescription("*_additional_data.xml",           "Дополнительные реквизиты *",             NodeState.Base, NodeState.Base),
                                                                 new TreeItemDescription("*_list.xml",                      "Список документов *",                    NodeState.Base, NodeState.Base),
                                                                 new TreeItemDescription("schema_*",                        "Схема документа *",                      NodeState.AllNotEdit, NodeState.AllNotEdit),
                                                                 new TreeItemDescription("*_local.xml",                     "Локальный справочник *",                 NodeState.Base, NodeState.Base), 
                                                                 new TreeItemDescription("DOCUMENTS_*",                     "Документ *",                             NodeState.Delete | NodeState.Unload | NodeState.Edit, NodeState.Delete | NodeState.Unload | NodeState.Edit, false, false),
                                                                 new TreeItemDescription("complexdata.xml",                 "Параметры комплекса",                    NodeState.AllNotEdit,    NodeState.AllNotEdit),
                                                                 new TreeItemDescription("dates.xml",                       "Расчетный период",                       NodeState.AllNotEdit,    NodeState.AllNotEdit),
                                                                 new TreeItemDescription("defaultPA.xml",                   "Лицевой счет по умолчанию",              NodeState.AllNotEdit,    NodeState.AllNotEdit),
                                                                 new TreeItemDescription("navigator.xml",                   "Навигатор",                              NodeState.Base, NodeState.Base)
                                                             };

        /// <summary>
        /// Maps object codes to readable names for captions. StringDictionary lowercases its keys,
        /// so lookups ignore case. FillNameCache fills it from the schema files, and the first
        /// schema found for a code wins.
        /// </summary>
        private readonly StringDictionary m_nameCache = new StringDictionary();

        /// <summary>
        /// Import options, overwritten from FormLoadCompare by AskLoadSettings. With merging off,
        /// an existing local dictionary is overwritten by the packed one; with replacing off,
        /// existing files are kept.
        /// </summary>
        private bool m_mergeDictionaries = true;
        private bool m_replaceFiles = true;

        /// <summary>
        /// Fixed per instance by the constructor: whether the local-data folder is expanded into
        /// children, and whether the program configuration file gets its own node.
        /// </summary>
        private readonly bool m_showLocalData;
        private readonly bool m_allowConfigDelete;

        /// <summary>
        /// Re-entrancy flags for cacheTree_AfterCheck. m_uncheckParent is cleared while an uncheck
        /// cascades down, so children leave the parent alone. m_dontCheck makes the handler ignore
        /// the parent uncheck it performs itself.
        /// </summary>
        private bool m_uncheckParent = true;
        private bool m_dontCheck;

        /// <summary>
        /// The one long operation in progress: the modal wait form and the worker behind it.
        /// Completed handlers and MessageFormOnClosed clear them, and FillCacheWorkHandler reads
        /// m_worker to report progress.
        /// </summary>
        private FormMessage m_messageForm;
        /// <summary>
        /// Keys of the form CODE#NODEKEY built by FillCacheDataList; the fill worker iterates them,
        /// and the progress text uses their count as the total.
        /// </summary>
        private StringDictionary m_fillItems;
        private BackgroundWorker m_worker;

        /// <summary>
        /// UpdateCachedRunWorkerCompleted sets this to true whatever the outcome, so UpdateItems
        /// returns true once its worker has completed.
        /// </summary>
        private bool m_updated;

		public FormSelectTemporary(bool showLocalData, bool allowConfigDelete)
		{
			// The flags below are stored before Load runs, because BuildCacheTree reads them.
			InitializeComponent();

            m_showLocalData = showLocalData;
            m_allowConfigDelete = allowConfigDelete;

		    // Seeded before FillNameCache, which adds only codes not yet present, so the navigator
		    // caption is never replaced by a schema name.
		    m_nameCache.Add("navigator", "Навигатор");
		}
        
        private void FormSelectTemporary_Load(object sender, EventArgs e)
        {
            // The tree is built first. The tools that need the server (load, unload, refresh and
            // edit) are then enabled only when SmartClientSettings.Authorized is set.
            InitCacheManager();

            toolbarsManager.Tools["loadData"].SharedProps.Enabled = SmartClientSettings.Authorized;
            toolbarsManager.Tools["markUnload"].SharedProps.Enabled = SmartClientSettings.Authorized;
            unloadFileItem.Enabled = SmartClientSettings.Authorized;
            unloadDirectoryItem.Enabled = SmartClientSettings.Authorized;

            openMenuItem.Image = AssemblyHandler.GetImage("edit");
            // Hidden at start; contextMenu_Opening decides for each node whether it is shown.
            openMenuItem.Visible = false;
            openMenuItem.Enabled = SmartClientSettings.Authorized;

            toolbarsManager.Tools["refreshTool"].SharedProps.Enabled = SmartClientSettings.Authorized;
        }

        /// <summary>
        /// Names must be cached before the tree is built, because BuildTree reads m_nameCache for
        /// captions. This method only adds nodes, so every caller that rebuilds clears
        /// cacheTree.Nodes first.
        /// </summary>
        private void InitCacheManager()
        {
            FillNameCache();
            BuildCacheTree();
        }

        private void FormSelectTemporary_FormClosing(object sender, FormClosingEventArgs e)
        {
            
        }

        /// <summary>
        /// Запонляет кэш названий схем
        /// </summary>
        private void FillNameCache()
        {
            // A failure to list the schemes folder is logged, and the cache keeps whatever it
            // already holds.
            try
            {
                string[] files = Directory.GetFiles(Mapper.SchemesPath);
                foreach (string file in files)
                {
                    // An unreadable schema file is skipped silently, so one bad file does not stop
                    // the rest.
                    try
                    {
                        DocumentSchema doc = new DocumentSchema("");
                        // A non-null result from LoadCached counts as a successful load; a code
                        // already present keeps its first name.
                        if (ObjectManager.LoadCached(doc, file) != null && !m_nameCache.ContainsKey(doc.ObjectCode))
                            m_nameCache.Add(doc.ObjectCode, doc.ObjectName);
                    }
                    catch
                    {
                    }
                }
            }
            catch (Exception e2)
            {
                ClientLogger.Error("Ошибка заполнения кэша имен", e2);
            }
        }

        private void BuildCacheTree()
        {
            // Builds two top-level nodes: "basic", holding the print cache, the local data and,
            // when allowed, the config file, and "main", holding the whole user cache folder. An
            // error is logged and shown, and any nodes already added stay in the tree.
            try
            {
                UltraTreeNode basicCacheRootNode = cacheTree.Nodes.Add("basic", "Общий кэш");
                // The root has an empty path, so GetNodesData never collects it and only its
                // children can be acted on; it allows Unload and shows Base.
                NodeData basicData = new NodeData(basicCacheRootNode, "", false, NodeState.Unload, NodeState.Base);
                basicCacheRootNode.Tag = basicData;
                EvalIcon(basicCacheRootNode);

                // кэш печати
                string printPath = string.Format("{0}{1}new_rep", Mapper.BasePath, Path.DirectorySeparatorChar);
                // The print cache node is added only when <BasePath>/new_rep exists. It allows and
                // shows only Delete and is never expanded.
                if (Directory.Exists(printPath))
                {
                    UltraTreeNode printNode = basicCacheRootNode.Nodes.Add("new_rep", "Кэш печати");
                    printNode.Tag = new NodeData(printNode, printPath, false, NodeState.Delete, NodeState.Delete);
                    EvalIcon(printNode);
                }

                // локальные данные
                string localFiles = Mapper.CommonDataPath;
                // Local data is offered only for Unload. Its children are built only when
                // m_showLocalData is set; otherwise the folder acts as one unit.
                if (Directory.Exists(localFiles))
                {
                    UltraTreeNode localNode = basicCacheRootNode.Nodes.Add("local", "Локальные данные");
                    NodeData localData = new NodeData(localNode, localFiles, false, NodeState.Unload, NodeState.Unload);
                    localNode.Tag = localData;
                    if (m_showLocalData)
                        BuildTree(localNode, localFiles, true);
                    // Called whether or not children were built, and before the icon is chosen.
                    localData.BindChilds();
                    EvalIcon(localNode);
                }

                // файл конфигурации
                if (m_allowConfigDelete)
                {
                    // basicCacheRootNode is reused to hold the config node, while basicData still
                    // refers to the real root; this is why BindChilds below is called through
                    // basicData.
                    basicCacheRootNode = basicCacheRootNode.Nodes.Add("smart_config", "Конфигурация программы");
                    // The config node is a file that can be exported or deleted.
                    const NodeState state = NodeState.Unload | NodeState.Delete;
                    NodeData configData = new NodeData(
                        basicCacheRootNode,
                        string.Format("{0}\\smartbudget.config", Mapper.BasePath),
                        true,
                        state, state);
                    basicCacheRootNode.Tag = configData;
                    EvalIcon(basicCacheRootNode);
                }

                basicData.BindChilds();

                // кэш текущего пользователя
                basicCacheRootNode = cacheTree.Nodes.Add("main", "Кэш текущего пользователя");
                NodeData userData = new NodeData(basicCacheRootNode, "", false, NodeState.AllNotEdit, NodeState.AllNotEdit);
                basicCacheRootNode.Tag = userData;
                EvalIcon(basicCacheRootNode);
                BuildTree(basicCacheRootNode, Mapper.UserCachePath, true);
                userData.BindChilds();

                basicCacheRootNode.Expanded = true;
            }
            catch (Exception e)
            {
                ClientLogger.Error("Ошибка построения кэша", e);
                MessageBox.Show(string.Format("Ошибка построения кэша. \r\n{0}", e.Message), "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Обновляет картинку узла
        /// </summary>
        /// <param name="node">узел</param>
        public static void EvalIcon(UltraTreeNode node)
        {
            // A node without NodeData keeps its current image.
            NodeData data = node.Tag as NodeData;
            if (data == null)
                return;

            // File and folder nodes use parallel image sets chosen by State. Any state other than
            // Delete, Unload or Update falls back to the plain image.
            if (data.IsFile)
            {
                Image img;
                switch (data.State)
                {
                    case NodeState.Delete:
                        img = AssemblyHandler.GetImage("doc_del");
                        break;
                    case NodeState.Unload:
                        img = AssemblyHandler.GetImage("doc_unload");
                        break;
                    case NodeState.Update:
                        img = AssemblyHandler.GetImage("doc_update.gif");
                        break;
                    default:
                        img = AssemblyHandler.GetImage("doc");
                        break;
                }

                // Slot 0 of LeftImages holds the state icon. It is replaced in place, so repeated
                // calls never stack images.
                if (node.LeftImages.Count == 0)
                    node.LeftImages.Add(img);
                else
                    node.LeftImages[0] = img;
            }
            else
            {
                Image img;
                switch (data.State)
                {
                    case NodeState.Delete:
                        img = AssemblyHandler.GetImage("folder_del");
                        break;
                    case NodeState.Unload:
                        img = AssemblyHandler.GetImage("folder_unload");
                        break;
                    case NodeState.Update:
                        img = AssemblyHandler.GetImage("folder_update");
                        break;
                    default:
                        // For a plain folder, an empty or missing path gets the folder image, and
                        // so does an existing folder that has child nodes or files. An existing
                        // folder with neither gets folder_notempty.
                        if (Misc.IsStringEmpty(data.Path) || !Directory.Exists(data.Path))
                            img = AssemblyHandler.GetImage("folder");
                        else
                        {
                            string[] files = Directory.GetFiles(data.Path);
                            img = node.HasNodes || files.Length > 0 ? AssemblyHandler.GetImage("folder") : AssemblyHandler.GetImage("folder_notempty");
                        }
                        break;
                }

                if (node.LeftImages.Count == 0)
                    node.LeftImages.Add(img);
                else
                    node.LeftImages[0] = img;
            }
        }

        /// <summary>
        /// Adds one node for each non-empty subdirectory whose name does not start with a dot, then
        /// one for each recognised file, recursing while showSubDirs and the matched rule allow it.
        /// Directory listing errors propagate to the handler in BuildCacheTree.
        /// </summary>
        private void BuildTree(UltraTreeNode parent, string path, bool showSubDirs)
        {
            NodeState allowed;
            NodeState visible;

            foreach (string subPath in Directory.GetDirectories(path))
            {
                string[] subdirs = Directory.GetDirectories(subPath);
                string[] subfiles = Directory.GetFiles(subPath);
                // Empty directories are not shown; a directory that holds only empty
                // subdirectories still is.
                if (subdirs.Length == 0 && subfiles.Length == 0)
                    continue;

                // If directory is hidden, skip it
                if(Path.GetFileName(subPath).StartsWith("."))
                    continue;

                string alias = Path.GetFileName(subPath);
                bool expandSubDirs = showSubDirs;
                
                // Defaults for a directory that matches no rule: its own name as the caption, with
                // only Delete allowed and visible.
                allowed = NodeState.Delete;
                visible = NodeState.Delete;

                for (int i = 0; i < m_dirDescr.Length; ++i )
                {
                    TreeItemDescription item = m_dirDescr[i];
                    // Example: folder "dictionary_abc" matches "DICTIONARY_*" because the prefix
                    // test ignores case. "DICTIONARIES" does not start with "DICTIONARY_", so
                    // those two entries never collide.
                    bool equal = item.ItemName.EndsWith("*")
                        ? alias.StartsWith(item.ItemName.TrimEnd('*'), StringComparison.InvariantCultureIgnoreCase)
                        : alias.Equals(item.ItemName, StringComparison.InvariantCultureIgnoreCase);

                    if (!equal)
                        continue;

                    // Recursion continues only if the caller asked for subfolders and this rule
                    // allows them. Once this is false, nothing below this folder is built.
                    expandSubDirs = expandSubDirs && item.SearchSubDirs;
                    allowed = item.AllowedStates;
                    visible = item.VisibleStates;

                    if (item.ItemAlias.EndsWith("*"))
                    {
                        // Example with RemoveNoUniquePart set: "DICTIONARY_ABC" gives obj "ABC".
                        // If m_nameCache maps ABC to Budget, the caption is the alias prefix plus
                        // "[Budget]"; otherwise it is the prefix plus "ABC". Without the flag, the
                        // whole folder name is looked up.
                        string obj = item.RemoveNoUniquePart
                            ? alias.Substring(item.ItemName.TrimEnd('*').Length)
                            : alias;
                        if (m_nameCache.ContainsKey(obj))
                            obj = string.Format("[{0}]", m_nameCache[obj]);
                        alias = item.ItemAlias.TrimEnd('*') + obj;
                    }
                    else
                        alias = item.ItemAlias;

                    // The first matching rule wins, so the order of m_dirDescr matters.
                    break;
                }

                // The full path serves as the node key, so the keys of built nodes stay distinct.
                UltraTreeNode node = parent.Nodes.Add(subPath, alias);
                NodeData data = new NodeData(node, subPath, false, allowed, visible);
                node.Tag = data;

                // Children are built before BindChilds and EvalIcon, so the icon choice sees
                // HasNodes correctly.
                if (expandSubDirs)
                {
                    BuildTree(node, subPath, true);
                    data.BindChilds();
                }

                EvalIcon(node);
            }

            foreach (string file in Directory.GetFiles(path))
            {
                string alias = Path.GetFileName(file);
                bool included = false;
                // A file that matches no rule keeps included false and is skipped below.
                allowed = NodeState.Delete;
                visible = NodeState.Delete;

                for (int i = 0; i < m_fileDescr.Length; ++i)
                {
                    TreeItemDescription item = m_fileDescr[i];
                    // Suffix rule. Example: "ABC_list.xml" with "*_list.xml" drops the 9-character
                    // suffix to leave "ABC", keeps the text before the first dot, and is captioned
                    // with the list alias plus "ABC", or plus the cached name in brackets.
                    if (item.ItemName.StartsWith("*") && alias.EndsWith(item.ItemName.TrimStart('*'), StringComparison.InvariantCultureIgnoreCase))
                    {
                        allowed = item.AllowedStates;
                        visible = item.VisibleStates;
                        
                        string obj = alias.Substring(0, alias.Length - item.ItemName.TrimStart('*').Length).Split('.')[0];
                        if (m_nameCache.ContainsKey(obj))
                            obj = string.Format("[{0}]", m_nameCache[obj]);
                        alias = item.ItemAlias.TrimEnd('*') + obj;

                        included = true;
                        break;
                    }
                    // Prefix rule. Example without RemoveNoUniquePart: "DOCUMENTS_X#A#B.xml" gives
                    // obj "DOCUMENTS_X#A#B". The # split then leaves obj "DOCUMENTS_X" and specMsg
                    // "A,B", so the caption ends in the name or code followed by " [A,B]".
                    if (item.ItemName.EndsWith("*") && alias.StartsWith(item.ItemName.TrimEnd('*'), StringComparison.InvariantCultureIgnoreCase))
                    {
                        allowed = item.AllowedStates;
                        visible = item.VisibleStates;

                        string obj = item.RemoveNoUniquePart
                                         ? alias.Substring(item.ItemName.TrimEnd('*').Length).Split('.')[0]
                                         : alias.Split('.')[0];

                        string specMsg = "";
                        if(obj.Contains("#"))
                        {
                            string[] parts = obj.Split('#');
                            obj = parts[0];
                            // parts[0] is blanked, but the Join starts at index 1, so only the
                            // parts after the code go into specMsg.
                            parts[0] = "";
                            specMsg = string.Join(",", parts, 1, parts.Length - 1);
                        }

                        if (m_nameCache.ContainsKey(obj))
                            obj = string.Format("[{0}]", m_nameCache[obj]);
                        if(!Misc.IsStringEmpty(specMsg))
                            obj = string.Format("{0} [{1}]", obj, specMsg);

                        alias = item.ItemAlias.TrimEnd('*') + obj;
                        included = true;
                        break;
                    }
                    // Exact rule, for example "dates.xml"; the alias is used as it stands.
                    if (alias.Equals(item.ItemName, StringComparison.InvariantCultureIgnoreCase))
                    {
                        allowed = item.AllowedStates;
                        visible = item.VisibleStates;
                        alias = item.ItemAlias;
                        included = true;
                        break;
                    }
                }

                if (!included)
                    continue;

                // Only recognised files reach this point, and a file node never gets children.
                UltraTreeNode node = parent.Nodes.Add(file, alias);
                node.Tag = new NodeData(node, file, true, allowed, visible);
                EvalIcon(node);
            }
        }

        /// <summary>
        /// Возвращает размер выделенной папки
        /// </summary>
        /// <param name="path">Папка</param>
        /// <returns>Размер</returns>
        private static long GetDirectorySize(string path)
        {
            // Sums file lengths in bytes, recursing into every subfolder. It throws if path does
            // not exist, so callers rely on the folder being present.
            long res = 0;
            foreach(string file in Directory.GetFiles(path))
            {
                FileInfo fi = new FileInfo(file);
                res += fi.Length;
            }

            foreach (string subDir in Directory.GetDirectories(path))
                res += GetDirectorySize(subDir);

            return res;
        }

        private void AttemptSetNodeState(NodeState state)
        {
            // Applies the state only to the active node. Nodes without NodeData, and changes to
            // the state a node already has, are ignored. Every context-menu action goes through
            // here.
            if (cacheTree.ActiveNode == null)
                return;

            NodeData data = cacheTree.ActiveNode.Tag as NodeData;
            if (data == null || data.State == state)
                return;

            data.State = state;
        }

        private void deleteItem_Click(object sender, EventArgs e)
        {
            // Both the file and the directory Delete items are wired to this handler.
            AttemptSetNodeState(NodeState.Delete);
        }

        private void unDeleteItem_Click(object sender, EventArgs e)
        {
            // Both Cancel items are wired here; NodeState.None clears any pending mark.
            AttemptSetNodeState(NodeState.None);
        }

        private void unloadFileItem_Click(object sender, EventArgs e)
        {
            // Wired to both Unload menu items.
            AttemptSetNodeState(NodeState.Unload);
        }

        /// <summary>
        /// Выводит своё контекстное меню
        /// </summary>
        private void contextMenu_Opening(object sender, CancelEventArgs e)
        {
            // Opening is cancelled unless the active node carries NodeData. Otherwise each item is
            // shown by testing bits of VisibleStates and whether the node is a file. Example: for
            // an authorised file with Delete|Unload|Edit, Cancel, Delete and Unload are shown, and
            // Edit too if it is a local document; Refresh is not.
            if (cacheTree.ActiveNode == null)
            {
                e.Cancel = true;
                return;
            }

            NodeData data = cacheTree.ActiveNode.Tag as NodeData;
            if (data == null)
            {
                e.Cancel = true;
                return;
            }

            bool visibleDelete = ((data.VisibleStates & NodeState.Delete) > 0);
            // Unload and refresh also need an authorised session, matching how Load enables the
            // toolbar tools.
            bool visibleUnload = SmartClientSettings.Authorized && ((data.VisibleStates & NodeState.Unload) > 0);
            bool visibleRefresh = ((data.VisibleStates & NodeState.Update) > 0);
            bool visibleEdit = ((data.VisibleStates & NodeState.Edit) > 0);

            // Cancel is offered when Delete is visible or an authorised Unload is.
            cancelFileItem.Visible = data.IsFile && (visibleDelete || visibleUnload);
            deleteFileItem.Visible = data.IsFile && visibleDelete;

            cancelDirectoryItem.Visible = !data.IsFile && (visibleDelete || visibleUnload);
            deleteDirectoryItem.Visible = !data.IsFile && visibleDelete;

            unloadFileItem.Visible = data.IsFile && visibleUnload;
            unloadDirectoryItem.Visible = !data.IsFile && visibleUnload;

            // Edit also needs the name form checked by IsLocalDocument, the same test OpenEdit
            // applies.
            openMenuItem.Visible = IsLocalDocument(data) && visibleEdit;

            refreshFileItem.Visible = SmartClientSettings.Authorized && data.IsFile && visibleRefresh;
            refreshDirectoryItem.Visible = SmartClientSettings.Authorized && !data.IsFile && visibleRefresh;
        }

        private void cacheTree_MouseClick(object sender, MouseEventArgs e)
        {
            // A right-click activates and selects the node under the cursor before the menu is
            // shown, so Opening and the item handlers act on that node. A click on empty space
            // does nothing.
            if (e.Button != MouseButtons.Right)
                return;

            UltraTreeNode nodeFromPoint = cacheTree.GetNodeFromPoint(e.Location);
            if (nodeFromPoint == null)
                return;

            cacheTree.ActiveNode = nodeFromPoint;
            nodeFromPoint.Selected = true;
           
            // The menu appears 5 px to the right of the cursor, in tree coordinates.
            contextMenu.Show(cacheTree, e.X + 5, e.Y);
        }

        /// <summary>
        /// Collects nodes in the given state depth-first, but only from nodes without children: a
        /// node that has children is never returned itself, only its qualifying leaves are. Nodes
        /// with an empty path, such as the two roots, are skipped. A folder whose contents were not
        /// built is collected as a whole.
        /// </summary>
        private static NodeData[] GetNodesData(TreeNodesCollection nodesColl, NodeState state)
        {
            List<NodeData> list = new List<NodeData>();
            foreach(UltraTreeNode node in nodesColl)
            {
                if (node.HasNodes)
                    list.AddRange(GetNodesData(node.Nodes, state));
                else
                {
                    NodeData data = node.Tag as NodeData;
                    if (data != null && data.State == state && !Misc.IsStringEmpty(data.Path))
                        list.Add(data);
                }
            }

            return list.ToArray();
        }

        /// <summary>
        /// Удалить отмеченные элементы из кэша
        /// </summary>
        /// <returns>Успешность операции</returns>
        private bool DeleteItems()
        {
            // Returns false when nothing is marked or the user says no. Otherwise it returns true
            // after the wait form closes, and the caller then rebuilds the tree.
            ClientLogger.Debug("Удаляем отмеченные элементы из кэша");

            NodeData[] directoryCollection = GetNodesData(cacheTree.Nodes, NodeState.Delete);
            if (directoryCollection.Length == 0)
                return false;

            if (MessageBox.Show("Вы действительно хотите удалить все выделенные элементы?", "Внимание", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != DialogResult.Yes)
                return false;

            // The form is created and hooked before the worker starts, so the completed handler
            // can close it. ShowDialog blocks until CloseMessageForm or the user closes the form.
            m_messageForm = new FormMessage("Подождите", "Удаление из кэша");
            m_messageForm.Closed += MessageFormOnClosed;
            m_worker = Utils.StartToWork(DeleteDataDoWork, DeleteDataCompleted, directoryCollection);
            m_messageForm.ShowDialog();

            return true;
        }

        private void CloseMessageForm()
        {
            // Hides, then closes; the guard skips a form the user already closed. The field is set
            // to null in every case.
            if (m_messageForm != null && !m_messageForm.IsDisposed)
            {
                m_messageForm.Hide();
                m_messageForm.Close();
            }
            m_messageForm = null;
        }

        private static void DeleteDataDoWork(object sender, DoWorkEventArgs args)
        {
            // Runs on the worker thread and touches no controls. Each path is deleted on its own,
            // folders with their contents; a failure is logged and the loop moves on.
            NodeData[] nodes = args.Argument as NodeData[];
            if (nodes == null)
                return;

            for (int i = 0; i < nodes.Length; ++i )
            {
                NodeData curr = nodes[i];
                try
                {
                    if (curr.IsFile)
                        File.Delete(curr.Path);
                    else
                        Directory.Delete(curr.Path, true);
                }
                catch (Exception ex)
                {
                    ClientLogger.Error(string.Format("Ошибка удаления из кэша {0}", ex.Message));
                }
            }
        }

        private void DeleteDataCompleted(object sender, RunWorkerCompletedEventArgs args)
        {
            // m_worker is cleared before the form closes, so MessageFormOnClosed, raised by that
            // close, does not try to cancel a finished worker.
            m_worker = null;
            CloseMessageForm();
        }

        /// <summary>
        /// Копирует целиком каталог исходника в каталог назначения
        /// </summary>
        /// <param name="srcDir">Исходный каталог</param>
        /// <param name="destDir">Каталог назначения</param>
        /// <param name="overwriteExisting">Определяет необходимость перезаписывания существующих файлов</param>
        public static void CopyDirectory(string srcDir, string destDir, bool overwriteExisting)
        {
            // Copies the subdirectories first, then the files, depth-first. A missing source does
            // nothing, and an empty or whitespace destination throws. With overwriteExisting
            // false, files already at the target are kept; with true they are replaced.
            if (!Directory.Exists(srcDir))
                return;

            if (destDir == null || string.IsNullOrEmpty(destDir.Trim()))
                throw new ArgumentNullException("destDir", "Не указан каталог назначения.");
            // Separators are trimmed from the end of the destination path before subpaths are
            // appended to it.
            destDir = destDir.TrimEnd(Path.DirectorySeparatorChar);

            if (!Directory.Exists(destDir))
                Directory.CreateDirectory(destDir);

            string[] dirs = Directory.GetDirectories(srcDir);
            foreach (string dir in dirs)
                CopyDirectory(dir, string.Format("{0}{1}{2}", destDir, Path.DirectorySeparatorChar, Path.GetFileName(dir)), overwriteExisting);

            string[] files = Directory.GetFiles(srcDir);
            foreach(string file in files)
            {
                string destFile = string.Format("{0}{1}{2}", destDir, Path.DirectorySeparatorChar, Path.GetFileName(file));
                if (overwriteExisting || !File.Exists(destFile)) 
                    File.Copy(file, destFile, true);
            }
        }

        /// <summary>
        /// Копирует каталог справочников в папку назначения
        /// </summary>
        /// <param name="srcDir"></param>
        /// <param name="destDir"></param>
        private void CopyLocalDictionaries(string srcDir, string destDir)
        {
            // If the target folder is missing, the source is copied whole. Otherwise only the
            // top-level files are handled: each is copied when merging is off or the target lacks
            // it, and merged record by record when both exist. Subfolders are not copied in that
            // branch.
            if (!Directory.Exists(srcDir))
                return;

            if (!Directory.Exists(destDir))
            {
                 CopyDirectory(srcDir, destDir, false);
                return;
            }

            destDir = destDir.Trim('\\');

            string[] files = Directory.GetFiles(srcDir);
            foreach (string file in files)
            {
                string fileName = Path.GetFileName(file);
                string dest = string.Format("{0}\\{1}", destDir, fileName);
                // With m_mergeDictionaries false, an existing target is overwritten.
                if (!m_mergeDictionaries || !File.Exists(dest))
                    File.Copy(file, dest, true);
                else
                {
                    LocalDictionary source = LocalDictionary.LoadLocalDictionary(file);
                    LocalDictionary dst = LocalDictionary.LoadLocalDictionary(dest);

                    // Records that HasRecord reports as present are skipped. The target is saved
                    // only if at least one record was added; otherwise it is left untouched.
                    int count = 0;
                    for (int i = 0; i < source.Records.Count; ++i)
                    {
                        LocalDictionaryRecord record = source.Records[i];
                        if (!dst.Records.HasRecord(record))
                        {
                            dst.Records.Add(record);
                            ++count;
                        }
                    }

                    if(count > 0)
                        dst.Save();
                }
            }
        }

        /// <summary>
        /// Создает файл описания для созданного каталога
        /// </summary>
        /// <param name="tempFolderPath">Каталог</param>
        private static void CreateDescription(string tempFolderPath)
        {
            // Writes a description root with one child per setting, each value in a "data"
            // attribute, for example a database element with data set to the current database.
            // AskLoadSettings reads the same element names on import, so the two lists must change
            // together.
            string bksVersion = CommonUtils.GetBksVersion();

            string[][] data = new[]
                        {
                            new[] {"sqlserver", SmartClientSettings.SqlServer},
                            new[] {"database", SmartClientSettings.DataBase},
                            new[] {"appserver", SmartClientSettings.AppServer},
                            new[] {"smartVersion", Application.ProductVersion},
                            new[] {"bksVersion", bksVersion}
                        };

            XmlDocument doc = new XmlDocument();

            XmlElement rootElem = doc.CreateElement(ROOT_NAME);
            doc.AppendChild(rootElem);

            foreach (string[] curr in data)
            {
                XmlElement elem = doc.CreateElement(curr[0]);
                XmlAttribute attr = doc.CreateAttribute("data");
                attr.Value = curr[1];

                elem.Attributes.Append(attr);
                rootElem.AppendChild(elem);
            }

            doc.Save(string.Format("{0}{1}{2}", tempFolderPath, Path.DirectorySeparatorChar, DESCRIPTION_FILE_NAME));
        }

        /// <summary>
        /// Выгружает кэш отдельным файлом
        /// </summary>
        /// <param name="paths">Каталоги для выгрузки</param>
        /// <returns>Отработал ли вызов метода полностью (нет возможно, после удачного завершения)</returns>
        public bool UnloadFiles(string[] paths)
        {
            try
            {
                // The default name combines the database with today's date as yyyy_MM_dd. The
                // worker adds .smdz later if the user removes it.
                saveFileDialog.FileName = string.Format("smart_[{0}]_[{1}]", SmartClientSettings.DataBase, DateTime.Now.ToString("yyyy_MM_dd"));

                // Cancelling the dialog counts as done and returns true without exporting.
                if (saveFileDialog.ShowDialog() != DialogResult.OK)
                    return true;

                m_workingFile = saveFileDialog.FileName;

                m_messageForm = new FormMessage("Подождите", "Выгрузка данных в файл");
                m_messageForm.Closed += MessageFormOnClosed;
                m_worker = Utils.StartToWork(UnloadDataDoWork, UnloadDataCompleted, paths);
                m_messageForm.ShowDialog();
                
                // True means the wait form has closed. Worker errors are shown by
                // UnloadDataCompleted and do not change this result.
                return true;
            }
            catch (Exception e)
            {
                MessageBox.Show(string.Format("Ошибка выгрузки файлов. \r\n{0}", e.Message), "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            // False comes only from an exception raised while setting up or showing the dialogs.
            return false;
        }

        /// <summary>
        /// Выгрузить отмеченные элементы
        /// </summary>
        private bool UnloadItems()
        {
            try
            {
                // Returns false when nothing is marked Unload, so ExecOperations leaves the states
                // alone. Otherwise it returns what UnloadFiles returns, or true once an exception
                // has been shown.
                NodeData[] collection = GetNodesData(cacheTree.Nodes, NodeState.Unload);
                if (collection.Length == 0)
                    return false;

                string[] paths = new string[collection.Length];
                for (int i = 0; i < collection.Length; ++i)
                    paths[i] = collection[i].Path;

                return UnloadFiles(paths);
            }
            catch (Exception e)
            {
                MessageBox.Show(string.Format("Ошибка выгрузки файлов. \r\n{0}", e.Message), "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            return true;
        }

        private void UnloadDataDoWork(object sender, DoWorkEventArgs args)
        {
            // Result carries a message: an empty string on success and text on failure.
            // UnloadDataCompleted shows any non-empty text.
            string[] cacheItems = args.Argument as string[];
            if(cacheItems == null || cacheItems.Length == 0)
            {
                args.Result = "Нет файлов для выгрузки";
                return;
            }

            try
            {
                // Appended on the worker thread when the chosen name lacks it, in step with the
                // dialogs' filter.
                if (!m_workingFile.EndsWith(".smdz", StringComparison.InvariantCultureIgnoreCase))
                    m_workingFile += ".smdz";

                // The staging layout is <TemporaryPath>/Unload with Common and User subfolders;
                // LoadDataDoWork expects the same two names after unpacking.
                string rootDir = string.Format("{0}{1}Unload", Mapper.TemporaryPath, Path.DirectorySeparatorChar);
                if (!Directory.Exists(rootDir))
                    Directory.CreateDirectory(rootDir);

                string commonDir = string.Format("{0}{1}Common", rootDir, Path.DirectorySeparatorChar);
                if (!Directory.Exists(commonDir))
                    Directory.CreateDirectory(commonDir);

                string userDir = string.Format("{0}{1}User", rootDir, Path.DirectorySeparatorChar);
                if (!Directory.Exists(userDir))
                    Directory.CreateDirectory(userDir);

                // считывание из папки пользователя
                string userCacheRoot = Mapper.UserCachePath;
                string commonCacheRoot = Mapper.BasePath;
                for (int j = 0; j < cacheItems.Length; ++j)
                {
                    string cacheItem = cacheItems[j];
                    string destItem;
                    // Paths under the user cache go to User and everything else to Common, each
                    // keeping its position relative to its own root. Example:
                    // <UserCachePath>/Layouts/x.xml is staged under User/Layouts/x.xml.
                    if (cacheItem.StartsWith(userCacheRoot))
                    {
                        destItem = cacheItem.Substring(userCacheRoot.Length);
                        destItem = string.Format("{0}{1}{2}", userDir, Path.DirectorySeparatorChar, destItem);

                        string parentDir = Path.GetDirectoryName(destItem);
                        if (!Directory.Exists(parentDir))
                            Directory.CreateDirectory(parentDir);

                        // Folders are copied without overwriting, so a file already staged by an
                        // earlier item is kept; a single file always overwrites.
                        if (Directory.Exists(cacheItem))
                            CopyDirectory(cacheItem, destItem, false);
                        else
                            File.Copy(cacheItem, destItem, true);
                    }
                    else
                    {
                        destItem = cacheItem.Substring(commonCacheRoot.Length);
                        destItem = string.Format("{0}{1}{2}", commonDir, Path.DirectorySeparatorChar, destItem);

                        string parentDir = Path.GetDirectoryName(destItem);
                        if (!Directory.Exists(parentDir))
                            Directory.CreateDirectory(parentDir);
                        
                        if (Directory.Exists(cacheItem))
                            CopyDirectory(cacheItem, destItem, false);
                        else
                            File.Copy(cacheItem, destItem, true);
                    }
                }

                // The description is written beside Common and User, so AskLoadSettings finds it
                // at the unpacked root.
                CreateDescription(rootDir);

                // The staging folder is removed only after a successful pack; after a failure it
                // stays in place.
                if (KSZipHandler.ZipDirectory(rootDir, m_workingFile, ZIP_PASSWORD))
                {
                    Directory.Delete(rootDir, true);
                    args.Result = "";
                }
                else
                    args.Result = "Ошибка упаковки файлов";
            }
            catch (Exception ex)
            {
                ClientLogger.Error("Ошибка упаковки файлов", ex);
                args.Result = string.Format("Ошибка упаковки выгружаемых файлов.\r\n{0}", ex.Message);
            }
        }

        private void UnloadDataCompleted(object sender, RunWorkerCompletedEventArgs args)
        {
            m_worker = null;
            CloseMessageForm();
            
            // Same cleanup order as DeleteDataCompleted. A null or empty result means success, and
            // nothing is shown.
            string result = args.Result as string;
            if (Misc.IsStringEmpty(result))
                return;
            
            MessageBox.Show(result, "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// Выполняет обновление отмеченных в кэше элементов
        /// </summary>
        /// <returns>Успешность обновления</returns>
        private bool UpdateItems()
        {
            try
            {
                // Turns each leaf marked Update into objects that can be loaded from the server.
                // Paths that map to nothing are skipped, and if no objects result it returns false
                // without starting a worker.
                NodeData[] collection = GetNodesData(cacheTree.Nodes, NodeState.Update);
                if (collection.Length == 0)
                    return false;

                List<IManagableObject> objects = new List<IManagableObject>();

                for (int i = 0; i < collection.Length; ++i)
                {
                    IManagableObject[] objs = CreateUpdatingObjects(collection[i].Path);
                    if (objs == null)
                        continue;

                    objects.AddRange(objs);
                }

                if (objects.Count == 0)
                    return false;

                // Reset before the run. The completed handler sets it to true, so the return value
                // means the worker completed, not that every object was refreshed.
                m_updated = false;
                m_messageForm = new FormMessage("Подождите", "Обновление объектов...");
                m_messageForm.Closed += MessageFormOnClosed;
                m_worker = Utils.StartToWork(UpdateCachedDoWork, UpdateCachedRunWorkerCompleted, objects.ToArray());
                m_messageForm.ShowDialog();

                return m_updated;
            }
            catch (Exception e)
            {
                ClientLogger.Error("Ошибка обновления элементов кэша. ", e);
            }

            return false;
        }

        /// <summary>
        /// Создает объекты для обновления кэша из соответствующего пути к файлу
        /// </summary>
        /// <param name="path">Путь</param>
        /// <returns></returns>
        private static IManagableObject[] CreateUpdatingObjects(string path)
        {
            // Recognised by the file or folder name without its extension. schema_CODE gives one
            // schema, and toolbar_ folders give one ToolBarManager per file named toolbar_CODE#SUB
            // or toolbar_edit_CODE#SUB. complexdata, dates and defaultPA give one object each, and
            // anything else returns null.
            if (Misc.IsStringEmpty(path))
                return null;

            // The trailing separator is trimmed so a folder path still yields its last segment.
            // Example: .../schema_ABC.xml gives schema_ABC, so the schema code is ABC.
            string fileName = Path.GetFileNameWithoutExtension(path.TrimEnd(Path.DirectorySeparatorChar));
            if (fileName.StartsWith("schema_"))
            {
                string schName = fileName.Substring("schema_".Length);
                var schema = SchemaBuilder.CreateSchema(schName);
                return new IManagableObject[] {schema};
            }

            if(fileName.StartsWith("toolbar_"))
            {
                if (!Directory.Exists(path))
                    return null;

                string[] files = Directory.GetFiles(path);
                List<IManagableObject> list = new List<IManagableObject>();
                for (int i = 0; i < files.Length; ++i)
                {
                    string curr = Path.GetFileNameWithoutExtension(files[i]);
                    // Files without # carry no sub-code and are skipped; this also keeps parts[1]
                    // below in range.
                    if (!curr.Contains("#"))
                        continue;

                    bool editMode;
                    // Example: toolbar_edit_ABC#7 gives edit mode, code ABC and sub-code 7;
                    // toolbar_ABC#7 gives the same without edit mode.
                    if(curr.StartsWith("toolbar_edit_"))
                    {
                        editMode = true;
                        curr = curr.Substring("toolbar_edit_".Length);
                    }
                    else
                    {
                        editMode = false;
                        curr = curr.Substring("toolbar_".Length);
                    }
                        
                    string[] parts = curr.Split('#');
                    curr = parts[0];

                    // The navigator code goes through the overload that takes the extra
                    // MAIN_MENU_WEB argument; every other code uses the three-argument form.
                    if (curr.Equals("navigator", StringComparison.InvariantCultureIgnoreCase))
                    {
                        var tb = ToolBarManager.PrepareToolBarManager("MAIN_MENU_WEB", curr, editMode, parts[1]);
                        list.Add(tb);
                    }
                    else
                    {
                        ToolBarManager tb = ToolBarManager.PrepareToolBarManager(curr, editMode, parts[1]);
                        list.Add(tb);
                    }
                }
                return list.ToArray();
            }

            if (fileName.Equals("complexdata", StringComparison.InvariantCultureIgnoreCase))
                return new IManagableObject[] {new ComplexData()};

            if (fileName.Equals("dates", StringComparison.InvariantCultureIgnoreCase))
                return new IManagableObject[] {DateManager.GetDateManager()};

            if (fileName.Equals("defaultPA", StringComparison.InvariantCultureIgnoreCase))
                return new IManagableObject[] {new PersonalAccount()};

            return null;
        }

        private static bool UpdateCachedFromServer(ILoadResult obj)
        {
            // ForceDownload is set before Load so the object is fetched again instead of read from
            // the cache. A null manager or a null load result counts as failure.
            ObjectManager man = ObjectManager.PrepareManager(obj);
            if (man == null)
                return false;

            man.ForceDownload = true;
            return man.Load() != null;
        }

        private static void UpdateCachedDoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                IManagableObject[] objects = (IManagableObject[]) e.Argument;

                bool result = true;
                // The call comes before && so every object is tried even after a failure; result
                // stays true only if all of them succeed.
                for (int i = 0; i < objects.Length; ++i)
                    result = UpdateCachedFromServer(objects[i]) && result;

                e.Result = result;
            }
            catch(Exception ex)
            {
                ClientLogger.Error("Ошибка обновления объектов кэша", ex);
                // Result is always set to a bool, which UpdateCachedRunWorkerCompleted unboxes.
                e.Result = false;
            }
        }

        private void UpdateCachedRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            m_worker = null;
            m_updated = true;
            CloseMessageForm();

            bool res = (bool) e.Result;
            if (!res)
                MessageBox.Show("Ошибка обновления объектов кэша", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        private bool AskLoadSettings(string tempPath)
        {
            // Compares the package's SQL server, database, application server and program version,
            // and the version from CommonUtils.GetBksVersion, with the current ones, and shows the
            // rows that differ in FormLoadCompare. Only Yes continues; the form's ReplaceFiles and
            // MergeDictionaries choices are then stored for LoadDataDoWork.
            XmlDocument doc = new XmlDocument();
            // With no resolver, loading the description does not fetch external resources.
            doc.XmlResolver = null;
            doc.Load(string.Format("{0}{1}{2}", tempPath, Path.DirectorySeparatorChar, DESCRIPTION_FILE_NAME));

            // получаем корневой элемент
            XmlNodeList list = doc.GetElementsByTagName(ROOT_NAME);
            doc = null;

            if (list.Count == 0)
            {
                ClientLogger.Error("В XML описании не найден корневой элемент");
                throw new ArgumentException("Неверная структура пакета");
            }

            XmlNode rootNode = list[0];
            list = null;

            string curDbName = "";
            string dbSqlServerName = "";
            string appServerName = "";
            string smartVersion = "";
            string bksVersion = "";
            // Element names match ignoring case. A missing element leaves its value empty, and
            // that then shows up as a difference below.
            foreach(XmlNode innerNode in rootNode.ChildNodes)
            {
                if (innerNode.Name.Equals("sqlserver", StringComparison.InvariantCultureIgnoreCase))
                    dbSqlServerName = innerNode.Attributes["data"].Value;
                else if (innerNode.Name.Equals("database", StringComparison.InvariantCultureIgnoreCase))
                    curDbName = innerNode.Attributes["data"].Value;
                else if (innerNode.Name.Equals("appserver", StringComparison.InvariantCultureIgnoreCase))
                    appServerName = innerNode.Attributes["data"].Value;
                else if (innerNode.Name.Equals("smartversion", StringComparison.InvariantCultureIgnoreCase))
                    smartVersion = innerNode.Attributes["data"].Value;
                else if (innerNode.Name.Equals("bksversion", StringComparison.InvariantCultureIgnoreCase))
                    bksVersion = innerNode.Attributes["data"].Value;
            }
            rootNode = null;

            string curBksVer = CommonUtils.GetBksVersion();

            List<string[]> differences = new List<string[]>();
            // Each row is {label, package value, current value}. The comparisons ignore case, so
            // values that differ only in case are not listed.
            if(!SmartClientSettings.SqlServer.Equals(dbSqlServerName, StringComparison.InvariantCultureIgnoreCase))
                differences.Add(new[] {"Сервер базы данных", dbSqlServerName, SmartClientSettings.SqlServer});

            if (!SmartClientSettings.DataBase.Equals(curDbName, StringComparison.InvariantCultureIgnoreCase))
                differences.Add(new[] {"База данных", curDbName, SmartClientSettings.DataBase});

            if (!SmartClientSettings.AppServer.Equals(appServerName, StringComparison.InvariantCultureIgnoreCase))
                differences.Add(new[] { "Сервер приложений", appServerName, SmartClientSettings.AppServer });

            if (!Application.ProductVersion.Equals(smartVersion, StringComparison.InvariantCultureIgnoreCase))
                differences.Add(new[] { "Версия SmartБюджет", smartVersion, Application.ProductVersion });

            if (!curBksVer.Equals(bksVersion, StringComparison.InvariantCultureIgnoreCase))
                differences.Add(new[] { "Версия Бюджет-КС", bksVersion, curBksVer });

            FormLoadCompare formCompare = new FormLoadCompare(differences.ToArray());
            differences = null;

            if (formCompare.ShowDialog() != DialogResult.Yes)
                return false;

            m_replaceFiles = formCompare.ReplaceFiles;
            m_mergeDictionaries = formCompare.MergeDictionaries;

            return true;
        }

        private void LoadData()
        {
            // Starts the import chain: unpacking runs on a worker, AskLoadSettings on the UI
            // thread, then copying on a second worker. Each stage is started by the completed
            // handler of the one before it.
            if (openFileDialog.ShowDialog() != DialogResult.OK)
                return;

            try
            {
                m_workingFile = openFileDialog.FileName;
                m_tempPath = string.Format("{0}{1}Load", Mapper.TemporaryPath, Path.DirectorySeparatorChar);

                m_messageForm = new FormMessage("Подождите", "Распаковка данных");
                m_messageForm.Closed += MessageFormOnClosed;
                // The argument 1 is only a marker. UnpackDataDoWork copies it into Result on
                // success, and a null Result tells UnpackDataCompleted that unpacking failed.
                m_worker = Utils.StartToWork(UnpackDataDoWork, UnpackDataCompleted, 1);
                m_messageForm.ShowDialog();
            }
            catch(Exception ex)
            {
                ClientLogger.Error("Ошибка загрузки файлов ", ex);
                MessageBox.Show(string.Format("Ошибка загрузки файлов. \r\n{0}", ex.Message), "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void UnpackDataDoWork(object sender, DoWorkEventArgs args)
        {
            try
            {
                // Reads the dialog's file name rather than m_workingFile; LoadData set both to the
                // same path.
                if (!KSZipHandler.UnZipToDirectory(openFileDialog.FileName, m_tempPath, ZIP_PASSWORD))
                {
                    ClientLogger.Error("Ошибка распаковки файлов");
                    args.Result = null;
                    return;
                }

                args.Result = args.Argument;
            }
            catch(Exception ex)
            {
                // After an exception Result stays null, and the completed handler reports an
                // unpack failure.
                ClientLogger.Error("Ошибка распаковки", ex);
            }
        }

        private void UnpackDataCompleted(object sender, RunWorkerCompletedEventArgs args)
        {
            m_worker = null;
            CloseMessageForm();

            if (args.Result == null)
            {
                MessageBox.Show("Ошибка распаковки файлов.", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // Declining the comparison deletes the unpacked folder and ends the import.
            if (!AskLoadSettings(m_tempPath))
            {
                Directory.Delete(m_tempPath, true);
                return;
            }

            m_messageForm = new FormMessage("Подождите", "Загрузка файлов");
            m_messageForm.Closed += MessageFormOnClosed;
            // Result becomes the next worker's argument; LoadDataDoWork does not read it.
            m_worker = Utils.StartToWork(LoadDataDoWork, LoadDataCompleted, args.Result);
            m_messageForm.ShowDialog();
        }

        private void LoadDataDoWork(object sender, DoWorkEventArgs args)
        {
            try
            {
                // включенные элементы
                string commonTempDir = string.Format("{0}\\Common", m_tempPath);
                string userTempDir = string.Format("{0}\\User", m_tempPath);

                // Both Common and User must exist, because GetDirectorySize throws for a missing
                // folder; packages made by UnloadDataDoWork always contain both. A package with no
                // file bytes is discarded and treated as success.
                long cmSize = GetDirectorySize(commonTempDir);
                long usSize = GetDirectorySize(userTempDir);

                if (cmSize + usSize == 0)
                {
                    Directory.Delete(m_tempPath, true);
                    return;
                }

                // первичные данные
                if (cmSize > 0)
                {
                    // Dictionaries go through CopyLocalDictionaries, which honours
                    // m_mergeDictionaries, into <BasePath>/local/DICTIONARIES.
                    string dictionaries = string.Format("{0}\\DICTIONARIES", commonTempDir);
                    if (Directory.Exists(dictionaries))
                        CopyLocalDictionaries(dictionaries, string.Format("{0}\\local\\DICTIONARIES", Mapper.BasePath));

                    string hostCnf = string.Format("{0}\\smartbudget.config", commonTempDir);
                    string destCnf = string.Format("{0}\\smartbudget.config", Mapper.BasePath);
                    // The config is copied when the package holds one and either replacing was
                    // chosen or no current config exists.
                    if (File.Exists(hostCnf) && (m_replaceFiles || !File.Exists(destCnf)))
                        File.Copy(hostCnf, destCnf, true);

                    // Локальные данные go back to the folder they were packed from.
                    string localData = string.Format("{0}\\{1}", commonTempDir, Path.GetFileName(Mapper.CommonDataPath));
                    if (Directory.Exists(localData))
                        CopyDirectory(localData, Mapper.CommonDataPath, m_replaceFiles);
                }

                if (usSize > 0)
                    CopyDirectory(userTempDir, Mapper.UserCachePath, m_replaceFiles);

                // The unpacked folder is removed only when copying finishes without an exception.
                Directory.Delete(m_tempPath, true);
            }
            catch (Exception ex)
            {
                ClientLogger.Error("Ошибка загрузки кэша. ", ex);
                // A non-null Result marks failure for LoadDataCompleted; on success it stays null.
                args.Result = ex.Message;
            }
        }

        private void LoadDataCompleted(object sender, RunWorkerCompletedEventArgs args)
        {
            m_worker = null;
            CloseMessageForm();

            if (args.Result != null)
            {
                MessageBox.Show(string.Format ("Ошибка загрузки файлов. \r\n{0}", args.Result as string), "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // The tree is cleared and rebuilt so the imported files appear with fresh states.
            cacheTree.Nodes.Clear();
            InitCacheManager();
            MessageBox.Show("Для корректной работы программы с новыми данными,\r\nнастоятельно рекомендуется перезапустить SmartБюджет", "Внимание", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        /// <summary>
        /// Обнуляет состояние элемента и его потомков
        /// </summary>
        /// <param name="node"></param>
        /// <param name="resetChilds"></param>
        private static void ResetLeafState(UltraTreeNode node, bool resetChilds)
        {
            // Sets the node's own state to None, and every descendant's as well when resetChilds
            // is true. Tag is cast directly, so every node passed in must carry NodeData; every
            // node built in this form does.
            if (node.HasNodes)
            {
                if (resetChilds)
                {
                    for (int i = 0; i < node.Nodes.Count; ++i)
                        ResetLeafState(node.Nodes[i], resetChilds);
                }
            }

            ((NodeData)node.Tag).State = NodeState.None;
        }

        /// <summary>
        /// Возвращает все отмеченные элементы
        /// </summary>
        private static UltraTreeNode[] GetCheckedNodes(TreeNodesCollection nodes)
        {
            // Returns the topmost checked nodes. A checked node is taken and its subtree is not
            // searched; an unchecked or indeterminate node is searched further.
            List<UltraTreeNode> list = new List<UltraTreeNode>();
            foreach (UltraTreeNode node in nodes)
            {
                if (node.CheckedState == CheckState.Checked)
                    list.Add(node);
                else
                    list.AddRange(GetCheckedNodes(node.Nodes));
            }

            return list.ToArray();
        }

        private UltraTreeNode[] GetSelectedNodes()
        {
            List<UltraTreeNode> list = new List<UltraTreeNode>();

            // SelectedNodes.All yields plain objects, so each is cast back to UltraTreeNode.
            foreach (var node in cacheTree.SelectedNodes.All)
                list.Add((UltraTreeNode)node);

            return list.ToArray();
        }

        private static void SetNodesState(TreeNodesCollection nodes, bool state)
        {
            // Checking sets only the listed nodes and relies on cacheTree_AfterCheck to carry the
            // check down; unchecking also recurses here explicitly.
            for (int i = 0; i < nodes.Count; ++i)
            {
                UltraTreeNode node = nodes[i];
                node.CheckedState = state ? CheckState.Checked : CheckState.Unchecked;
                if (!state && node.HasNodes)
                    SetNodesState(node.Nodes, state);
            }
        }

        private void toolbarsManager_ToolClick(object sender, ToolClickEventArgs e)
        {
            // The key is lowercased and compared with the tool keys set in InitializeComponent.
            switch (e.Tool.Key.ToLower())
            {
                case "closetool":
                    Close();
                    break;

                case "selectall":
                    SetNodesState(cacheTree.Nodes, true);
                    break;

                case "deselectall":
                    SetNodesState(cacheTree.Nodes, false);
                    break;

                case "clearall":
                    try
                    {
                        // Checked nodes are reset together with their subtrees. When none are
                        // checked, only the selected nodes themselves are reset.
                        bool needResetState = true;

                        // обнуляем состояние выделенных элементов
                        UltraTreeNode[] nodes = GetCheckedNodes(cacheTree.Nodes);
                        if (nodes == null || nodes.Length == 0)
                        {
                            nodes = GetSelectedNodes();
                            needResetState = false;
                        }

                        for (int i = 0; i < nodes.Length; ++i)
                            ResetLeafState(nodes[i], needResetState);
                    }
                    catch(Exception ex)
                    {
                        ClientLogger.Error("Ошибка сброса состояния.", ex);
                        MessageBox.Show(string.Format("Ошибка сброса. \r\n{0}", ex.Message), "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    break;

                case "markdelete":
                    try
                    {
                        // Checked nodes take precedence over the selection. Only the topmost
                        // checked nodes get the state; their descendants keep their own.
                        UltraTreeNode[] nodes = GetCheckedNodes(cacheTree.Nodes);
                        if (nodes == null || nodes.Length == 0)
                            nodes = GetSelectedNodes();

                        foreach (UltraTreeNode node in nodes)
                            ((NodeData) node.Tag).State = NodeState.Delete;
                    }
                    catch (Exception ex)
                    {
                        ClientLogger.Error("Ошибка отметки для удаления.", ex);
                        MessageBox.Show(string.Format("Ошибка отметки для удаления. \r\n{0}", ex.Message), "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    break;

                case "markunload":
                    try
                    {
                        // Same choice of nodes as markdelete, assigning Unload.
                        UltraTreeNode[] nodes = GetCheckedNodes(cacheTree.Nodes);
                        if (nodes == null || nodes.Length == 0)
                            nodes = GetSelectedNodes();

                        foreach (UltraTreeNode node in nodes)
                            ((NodeData) node.Tag).State = NodeState.Unload;
                    }
                    catch (Exception ex)
                    {
                        ClientLogger.Error("Ошибка отметки для выгрузки.", ex);
                        MessageBox.Show(string.Format("Ошибка отметки для выгрузки. \r\n{0}", ex.Message), "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    break;

                case "refreshtool":
                    try
                    {
                        // Same choice of nodes again, assigning Update, which UpdateItems collects
                        // later.
                        UltraTreeNode[] nodes = GetCheckedNodes(cacheTree.Nodes);
                        if (nodes == null || nodes.Length == 0)
                            nodes = GetSelectedNodes();

                        foreach (var node in nodes)
                            ((NodeData)node.Tag).State = NodeState.Update;
                    }
                    catch (Exception ex)
                    {
                        ClientLogger.Error("Ошибка отметки для выгрузки.", ex);
                        MessageBox.Show(string.Format("Ошибка отметки для выгрузки. \r\n{0}", ex.Message), "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    break;

                case "loaddata":
                    LoadData();
                    break;

                case "exectool":
                    // Runs all pending marks; see ExecOperations.
                    ExecOperations();
                    break;

                case "fillcache":
                    FillCacheData();
                    break;
            }
        }

        /// <summary>
        /// Выполняет операции
        /// </summary>
        private void ExecOperations()
        {
            // Deletion runs in any session, while update and unload need authorisation.
            // UpdateItems is called before the || so it runs even when deletion has already asked
            // for a redraw.
            bool redrawRequired = DeleteItems();
            bool needClear = false;

            if (SmartClientSettings.Authorized)
            {
                redrawRequired = UpdateItems() || redrawRequired;
                needClear = UnloadItems();
            }

            // A redraw rebuilds the tree, which also drops every mark. After an export alone, only
            // the states are cleared.
            if (redrawRequired)
            {
                cacheTree.Nodes.Clear();
                InitCacheManager();
            }
            else if(needClear)
            {
                foreach (UltraTreeNode node in cacheTree.Nodes)
                    ResetLeafState(node, true);
            }
        }

        /// <summary>
        /// Загружает в кэш данные, необходимые для более быстрой работы
        /// </summary>
        private void FillCacheData()
        {
            try
            {
                // The list is rebuilt from the navigator tree on every call. One worker then loads
                // every entry and reports progress through FillCacheProgressHandler.
                m_fillItems = new StringDictionary();

                UltraTree navTree = NavigatorTree.UTree;
                for (int i = 0; i < navTree.Nodes.Count; ++i)
                    FillCacheDataList(navTree.Nodes[i], m_fillItems);

                m_messageForm = new FormMessage("Подождите", "Заполнение кэша");
                m_messageForm.Closed += MessageFormOnClosed;
                m_worker = Utils.StartToWork(FillCacheWorkHandler, FillCacheProgressHandler, FillCacheCompleteHandler, null);
                m_messageForm.ShowDialog();
            }
            catch(Exception e)
            {
                ClientLogger.Error("Ошибка заполнения кэша. Не удалось составить список объектов. ", e);
                MessageBox.Show("Не удалось загрузить кэш.", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void FillCacheWorkHandler(object sender, DoWorkEventArgs args)
        {
            try
            {
                int processed = 0;
                // Each key is CODE#NODEKEY. The schema is force-downloaded first; then, if the
                // schema object was created, its document list, list toolbar, edit toolbar and
                // each dictionary it depends on. Each step has its own try, so one failure is only
                // logged.
                foreach (DictionaryEntry curr in m_fillItems)
                {
                    // The progress value is a running count of items, not a percentage, and it is
                    // reported before each item.
                    m_worker.ReportProgress(processed);

                    // Example: key DOCUMENTS_X#42 gives schema code DOCUMENTS_X and sub-code 42.
                    string[] param = curr.Key.ToString().Split('#');
                    string schCode = param[0];
                    string subCode = param[1];

                    // грузим схему
                    DocumentSchema schema = null;
                    try
                    {
                        schema = SchemaBuilder.CreateSchema(schCode);
                        var man = ObjectManager.PrepareManager(schema);
                        if (man != null)
                        {
                            man.ForceDownload = true;
                            man.Load();
                        }
                    }
                    catch (Exception ex)
                    {
                        ClientLogger.Error(string.Format("Ошибка загрузки в кэш схемы {0}. ", schCode), ex);
                    }

                    // schema is non-null once CreateSchema has returned, even if its download
                    // failed, so the dependent steps still run.
                    if (schema != null)
                    {
                        // грузим список
                        try 
                        {
                            DocumentList list = new DocumentList(schema, subCode);
                            var man = ObjectManager.PrepareManager(list);
                            if (man != null)
                            {
                                man.ForceDownload = true;
                                man.Load();
                            }
                        }
                        catch (Exception ex)
                        {
                            ClientLogger.Error(string.Format("Ошибка загрузки в кэш списка документов [{0}, {1}]", schCode, subCode), ex);
                        }
                        
                        // грузим тулбар списка
                        try
                        {
                            ToolBarManager tbList = ToolBarManager.PrepareToolBarManager(schCode, false, subCode);
                            var man = ObjectManager.PrepareManager(tbList);
                            if (man != null)
                            {
                                man.ForceDownload = true;
                                man.Load();
                            }
                        }
                        catch (Exception ex)
                        {
                            ClientLogger.Error(string.Format("Ошибка загрузки в кэш тулбара списка документов [{0}, {1}]", schCode, subCode), ex);
                        }

                        // грузим тулбар карточки
                        try
                        {
                            ToolBarManager tbEdit = ToolBarManager.PrepareToolBarManager(schCode, true, subCode);
                            var man = ObjectManager.PrepareManager(tbEdit);
                            if (man != null)
                            {
                                man.ForceDownload = true;
                                man.Load();
                            }
                        }
                        catch (Exception ex)
                        {
                            ClientLogger.Error(string.Format("Ошибка загрузки в кэш тулбара редактирования документа [{0}, {1}]", schCode, subCode), ex);
                        }

                        // грузим справочники
                        DictionaryCallParametres[] deps = MacroProcessor.GetCallParams(schema);
                        if (deps != null && deps.Length > 0)
                        {
                            for (int i = 0; i < deps.Length; ++i )
                            {
                                string cd = "";
                                try
                                {
                                    Dictionary dict = Dictionary.PrepareDictionary(DataCoordinates.Empty, deps[i]);
                                    cd = dict.GetSaveCode();
                                    var man = ObjectManager.PrepareManager(dict);
                                    if (man != null)
                                    {
                                        man.ForceDownload = true;
                                        man.Load();
                                    }
                                }
                                catch (Exception ex)
                                {
                                    ClientLogger.Error(
                                        string.Format("Ошибка загрузки в кэш справочника {0} для [{1}, {2}]. ", cd, schCode, subCode),
                                        ex);
                                }
                            }
                            // The count grows only for items whose schema has dictionary
                            // dependencies.
                            ++processed;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                ClientLogger.Error("Ошибка заполнения кэша. ", e);
            }
        }

        private void FillCacheProgressHandler(object sender, ProgressChangedEventArgs args)
        {
            // Guarded because the user may have closed the wait form; the text reads as N of the
            // total number of entries.
            if (m_messageForm != null && !m_messageForm.IsDisposed)
                m_messageForm.Message = string.Format("Заполнение кэша {0} из {1}", args.ProgressPercentage, m_fillItems.Count);
        }

        private void FillCacheCompleteHandler(object sender, RunWorkerCompletedEventArgs args)
        {
            m_worker = null;
            CloseMessageForm();

            // Rebuilt so the newly filled cache shows in the tree.
            cacheTree.Nodes.Clear();
            InitCacheManager();
        }

        private void MessageFormOnClosed(object sender, EventArgs args)
        {
            // Closing the wait form, whether by the user or by CloseMessageForm, asks a still-busy
            // worker to cancel and drops the reference. Completed handlers clear m_worker first,
            // so a normal finish cancels nothing.
            if (m_worker != null && m_worker.IsBusy)
                m_worker.CancelAsync();

            m_worker = null;
        }

        /// <summary>
        /// Получает все комманды для заполнения кэша из переданного узла
        /// </summary>
        /// <param name="parentNode">Родительский узел</param>
        /// <param name="list">Составляемый список</param>
        private static void FillCacheDataList(UltraTreeNode parentNode, StringDictionary list)
        {
            if(parentNode == null)
                return;

            // A navigator node whose TreeLeaf code starts with DOCUMENTS_, in any case, adds one
            // CODE#NODEKEY entry; duplicates are stored once. The walk continues into all children
            // either way.
            TreeLeaf tl = parentNode.Tag as TreeLeaf;
            if(tl != null && !Misc.IsStringEmpty(tl.ObjectCode) && tl.ObjectCode.StartsWith("DOCUMENTS_", StringComparison.InvariantCultureIgnoreCase))
            {
                string item = string.Format("{0}#{1}", tl.ObjectCode, parentNode.Key);
                if (!list.ContainsKey(item))
                    list.Add(item, item);
            }

            if (!parentNode.HasNodes)
                return;

            for (int i = 0; i < parentNode.Nodes.Count; ++i)
                FillCacheDataList(parentNode.Nodes[i], list);
        }

        private void FormSelectTemporary_KeyDown(object sender, KeyEventArgs e)
        {
            // KeyPreview is set in InitializeComponent, so Escape closes the form even while the
            // tree has focus.
            if (e.KeyCode == Keys.Escape)
                Close();
        }

        private void cacheTree_AfterCheck(object sender, NodeEventArgs e)
        {
            // Copies a node's check state to its children, and each child change raises this
            // handler again, so the whole subtree follows. An uncheck that starts at a node also
            // unchecks its direct parent, with m_dontCheck set so the parent neither cascades nor
            // goes higher. Example: unchecking C under P under G unchecks C's subtree and P, while
            // G and P's other children stay checked.
            if (m_dontCheck)
                return;

            bool needUncheckParent = false;
            if(m_uncheckParent && e.TreeNode.CheckedState == CheckState.Unchecked)
            {
                // Cleared while the children are unchecked so their handlers skip the parent step;
                // restored after the loop.
                m_uncheckParent = false;
                needUncheckParent = true;
            }

            TreeNodesCollection nodes = e.TreeNode.Nodes;
            for (int i = 0; i < nodes.Count; ++i)
                nodes[i].CheckedState = e.TreeNode.CheckedState;

            if (needUncheckParent)
                m_uncheckParent = true;

            // Only an uncheck that started here, not one cascading down from above, reaches the
            // parent step.
            if (e.TreeNode.CheckedState != CheckState.Unchecked || !m_uncheckParent)
                return;

            if (e.TreeNode.Parent == null)
                return;

            m_dontCheck = true;
            e.TreeNode.Parent.CheckedState = CheckState.Unchecked;
            m_dontCheck = false;
        }

        private static bool IsLocalDocument(NodeData data)
        {
            // Returns false for null; the same test decides the Edit menu item and gates OpenEdit.
            if (data == null)
                return false;

            string name = Path.GetFileNameWithoutExtension(data.Path);

            // A local document is a file whose name starts with "DOCUMENTS_", ignoring case, and
            // has the form "CODE#SUB" (a list's column settings, "DOCUMENTS_X.xml", is none).
            return data.IsFile && name.StartsWith("DOCUMENTS_", StringComparison.InvariantCultureIgnoreCase) && name.Contains("#");
        }

        private void cacheTree_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // A left double-click opens the node's document only in an authorised session;
            // OpenEdit filters out every other kind of node.
            if (e.Button != MouseButtons.Left || !SmartClientSettings.Authorized)
                return;

            UltraTreeNode node = cacheTree.GetNodeFromPoint(e.Location);
            if (node == null)
                return;
            
            OpenEdit(node.Tag as NodeData);
        }

        private static void OpenEdit(NodeData data)
        {
            // Needs a local document whose visible states include Edit. Example: DOCUMENTS_X#Y.xml
            // splits into code DOCUMENTS_X and sub-code Y for FormDocument.ShowDocument; the #
            // required by IsLocalDocument keeps param[1] in range.
            if (!IsLocalDocument(data) || ((data.VisibleStates & NodeState.Edit) == 0))
                return;

            string name = Path.GetFileNameWithoutExtension(data.Path);
            string[] param = name.Split('#');
            FormDocument.ShowDocument(param[0], param[1]);
        }

        private void openMenuItem_Click(object sender, EventArgs e)
        {
            // Acts on the node that cacheTree_MouseClick activated on right-click.
            if (cacheTree.ActiveNode == null)
                return;

            OpenEdit(cacheTree.ActiveNode.Tag as NodeData);
        }

        private void refreshFileItem_Click(object sender, EventArgs e)
        {
            // Both refresh items mark Update; CreateUpdatingObjects later decides whether the path
            // maps to anything it can reload.
            AttemptSetNodeState(NodeState.Update);
        }

        private void refreshDirectoryItem_Click(object sender, EventArgs e)
        {
            AttemptSetNodeState(NodeState.Update);
        }
	}
}
