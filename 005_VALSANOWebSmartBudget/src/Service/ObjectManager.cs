/*
 * Loads objects either from the web service or from their XML cache file, and tracks whether the
 * client is talking to the service. A caller gets a manager from PrepareManager, may set
 * ForceDownload, then calls Load, LoadAsync or LoadWithProgress. All three run LoadObject, which
 * puts the outcome in the object's LoadResult, and then raise Loaded. LoadObject chooses between
 * LoadFromService and the cache, saves fresh service data to the cache, and falls back to the
 * cache when a network failure has just switched the mode to Disconnected. The mode and the cache
 * lock are static, so every manager in the process shares them.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using KSCommon.Services;
using VALSANO.Web.SmartBudget.Interfaces;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.KSCommon;
using VALSANO.Web.SmartBudget.KSPrimary;

namespace VALSANO.Web.SmartBudget.Service
{
    /// <summary>
    /// Режим работы с сервером
    /// </summary>
    public enum ManagerState
    {
        /// <summary>
        /// Соединение проверено при входе, с сервиса еще ничего не загружено
        /// </summary>
        Working,
        /// <summary>
        /// Соединенный режим
        /// </summary>
        Online,
        /// <summary>
        /// Автономный режим: работа только с кэшем
        /// </summary>
        Offline,
        /// <summary>
        /// Соединение с сервисом потеряно: данные берутся из кэша
        /// </summary>
        Disconnected
    }

    /// <summary>
    /// Обработчик окончания загрузки объекта
    /// </summary>
    public delegate void ObjectLoadedHandler(ILoadResult obj, object sender);

    /// <summary>
    /// Обработчик смены режима работы
    /// </summary>
    public delegate void ManagerStateChangedHandler();

    /// <summary>
    /// Загрузка объектов с веб-сервиса и из кэша пользователя. Объект с сервиса сохраняется в кэш
    /// (файл GetSaveId().xml в папках Mapper), без соединения или без ForceDownload читается из кэша.
    /// </summary>
    public class ObjectManager
    {
        #region Поля

        /// <summary>
        /// Shared by all managers. It starts as Working without running the setter, so no
        /// connection check is queued for the initial value.
        /// </summary>
        private static ManagerState m_state = ManagerState.Working;
        /// <summary>
        /// Serializes reading, writing and deleting cache files between the threads of this
        /// process.
        /// </summary>
        private static readonly object m_cacheLock = new object();

        private readonly ILoadResult m_object;
        private bool m_forceDownload;

        #endregion

        #region События

        /// <summary>
        /// Загрузка закончена (при асинхронной загрузке - в потоке формы)
        /// </summary>
        public event ObjectLoadedHandler Loaded;

        /// <summary>
        /// Сменился режим работы
        /// </summary>
        public static event ManagerStateChangedHandler StateChanged;

        #endregion

        private ObjectManager(ILoadResult obj)
        {
            m_object = obj;
        }

        #region Режим работы

        /// <summary>
        /// Режим работы с сервером
        /// </summary>
        public static ManagerState State
        {
            get { return m_state; }
            set
            {
                // Setting the current value again raises nothing and queues no check.
                if (m_state == value)
                    return;
                m_state = value;
                ClientLogger.Debug(string.Format("Режим работы: {0}", value));
                // StateChanged runs on the thread that changed the mode, which may be a
                // thread-pool thread from CheckConnection or a worker running a load.
                ManagerStateChangedHandler handler = StateChanged;
                if (handler != null)
                    handler();
                // Соединенный режим начинается с проверки соединения
                if (value == ManagerState.Working)
                    ThreadPool.QueueUserWorkItem(CheckConnection);
            }
        }

        /// <summary>
        /// Проверяет, отвечает ли сервис: Working становится Online или Disconnected
        /// </summary>
        private static void CheckConnection(object state)
        {
            try
            {
                ServerGetResult gsr = ServiceWrapper.GetService(SmartClientSettings.ConnectionString, false);
                // A failed service lookup returns without changing the mode, which stays Working.
                if (!gsr.S)
                    return;
                gsr.Service.GetVersion();
                // The mode moves only while it is still Working, so a mode set elsewhere in the
                // meantime is kept.
                if (m_state == ManagerState.Working)
                    State = ManagerState.Online;
            }
            catch (WebException ex)
            {
                // Only network failures mark the service as lost; any other exception below is
                // just logged and leaves Working in place.
                ClientLogger.Error("Сервис не отвечает", ex);
                if (m_state == ManagerState.Working)
                    State = ManagerState.Disconnected;
            }
            catch (Exception ex)
            {
                ClientLogger.Error("Ошибка проверки соединения с сервисом", ex);
            }
        }

        /// <summary>
        /// Есть соединение с сервером
        /// </summary>
        public static bool IsOnline
        {
            // Working counts as connected, so loads go to the service before the startup check has
            // finished.
            get { return m_state == ManagerState.Working || m_state == ManagerState.Online; }
        }

        #endregion

        #region Загрузка

        /// <summary>
        /// Менеджер загрузки объекта; null - объект загрузить неоткуда (нет соединения и кэша)
        /// </summary>
        public static ObjectManager PrepareManager(ILoadResult obj)
        {
            // Returns null for a null object, or when the client is offline or disconnected and
            // the object has no cache file; otherwise a manager is returned even if the later load
            // fails.
            if (obj == null)
                return null;
            if (!IsOnline && !IsCached(obj))
            {
                ClientLogger.Debug(string.Format("Объект [{0}] недоступен без соединения: нет сохраненной копии", GetObjectName(obj)));
                return null;
            }
            return new ObjectManager(obj);
        }

        /// <summary>
        /// Загружать с сервиса, даже если объект есть в кэше
        /// </summary>
        public bool ForceDownload
        {
            set { m_forceDownload = value; }
        }

        /// <summary>
        /// Загружает объект. Возвращает данные объекта или null при ошибке (см. LoadResult объекта).
        /// </summary>
        public object Load()
        {
            // Runs on the caller's thread; Loaded is raised even when loading failed, so handlers
            // must check LoadResult.
            object data = LoadObject();
            OnLoaded();
            return data;
        }

        /// <summary>
        /// Загружает объект в фоне; Loaded приходит в потоке, запустившем загрузку
        /// </summary>
        public BackgroundWorker LoadAsync()
        {
            BackgroundWorker worker = new BackgroundWorker();
            worker.WorkerSupportsCancellation = true;
            // DoWork ignores cancellation, so LoadObject always runs to its end and still fills
            // LoadResult.
            worker.DoWork += delegate(object sender, DoWorkEventArgs e) { e.Result = LoadObject(); };
            worker.RunWorkerCompleted += delegate(object sender, RunWorkerCompletedEventArgs e)
                                             {
                                                 // An exception escaping LoadObject arrives as
                                                 // e.Error and becomes a failure LoadResult before
                                                 // Loaded is raised.
                                                 if (e.Error != null)
                                                 {
                                                     ClientLogger.Error(string.Format("Ошибка загрузки [{0}]", GetObjectName(m_object)), e.Error);
                                                     m_object.LoadResult = ServiceWrapper.GetResultObject(null, e.Error);
                                                 }
                                                 // After CancelAsync, Loaded is suppressed, but
                                                 // LoadResult and the cache file may already have
                                                 // been updated.
                                                 if (worker.CancellationPending)
                                                     return;
                                                 OnLoaded();
                                             };
            worker.RunWorkerAsync();
            return worker;
        }

        /// <summary>
        /// Загружает объект, показывая окно ожидания
        /// </summary>
        public void LoadWithProgress()
        {
            // The progress window is modal and has no control box, so the caller's thread waits in
            // ShowDialog until the worker completes; the using block then disposes it.
            using (Form progressForm = CreateProgressForm())
            {
                BackgroundWorker worker = new BackgroundWorker();
                worker.DoWork += delegate(object sender, DoWorkEventArgs e) { e.Result = LoadObject(); };
                worker.RunWorkerCompleted += delegate(object sender, RunWorkerCompletedEventArgs e)
                                                 {
                                                     if (e.Error != null)
                                                     {
                                                         ClientLogger.Error(string.Format("Ошибка загрузки [{0}]", GetObjectName(m_object)), e.Error);
                                                         m_object.LoadResult = ServiceWrapper.GetResultObject(null, e.Error);
                                                     }
                                                     // Close is ignored while another modal window is active; DialogResult ends the box anyway.
                                                     progressForm.DialogResult = DialogResult.OK;
                                                 };
                // Starting the worker on Shown means completion cannot set DialogResult before the
                // dialog is on screen.
                progressForm.Shown += delegate { worker.RunWorkerAsync(); };
                progressForm.ShowDialog();
            }
            // Loaded is raised after the dialog closes, on the calling thread, for success and
            // failure alike.
            OnLoaded();
        }

        private void OnLoaded()
        {
            // Copying the delegate first keeps a handler removed on another thread from leaving a
            // null between the check and the call.
            ObjectLoadedHandler handler = Loaded;
            if (handler != null)
                handler(m_object, this);
        }

        private static Form CreateProgressForm()
        {
            Form form = new Form();
            form.Text = "Загрузка данных";
            form.FormBorderStyle = FormBorderStyle.FixedDialog;
            form.StartPosition = FormStartPosition.CenterScreen;
            form.ControlBox = false;
            form.ShowInTaskbar = false;
            form.ClientSize = new Size(300, 40);
            ProgressBar progress = new ProgressBar();
            progress.Style = ProgressBarStyle.Marquee;
            progress.SetBounds(10, 10, 280, 20);
            form.Controls.Add(progress);
            return form;
        }

        /// <summary>
        /// Загрузка с сервиса или из кэша; результат - в LoadResult объекта
        /// </summary>
        private object LoadObject()
        {
            IManagableObject managable = m_object as IManagableObject;
            bool cached = IsCached(m_object);
            // The service is used only for IGetable objects while connected, and then only when
            // the caller or the object forces it, when the object is not IManagableObject, or when
            // no cache file exists. For example, a cached managed object without ForceDownload is
            // read from the cache.
            bool fromService = m_object is IGetable && IsOnline &&
                               (m_forceDownload || managable == null || managable.IsDownloadForced || !cached);
            ServerResult result = null;
            if (fromService)
            {
                result = LoadFromService();
                if (result.S)
                {
                    // New data is written to the cache before it is returned; SaveToCache only
                    // logs a write failure, so the load still succeeds.
                    if (IsCacheable(m_object) && result.D != null)
                        SaveToCache(managable, result.D);
                    m_object.LoadResult = result;
                    return result.D;
                }
                // Без соединения остается копия из кэша
                if (!cached || IsOnline)
                {
                    // The service failure is returned as is when there is no cache file or the
                    // mode is still connected, as after an HTTP protocol error. A cached object
                    // whose call switched the mode to Disconnected falls through and is read from
                    // the cache.
                    m_object.LoadResult = result;
                    return null;
                }
            }
            // This point is reached for non-IGetable objects, for offline loads, for cached
            // objects that need no download, and by the fallback above. Without a cache file, the
            // result is a failure with a no-connection message.
            if (!cached)
            {
                m_object.LoadResult = ServiceWrapper.GetResultObject(null, false,
                    "Нет соединения с сервером, сохраненной копии данных нет.",
                    string.Format("Объект [{0}] не найден в кэше", GetObjectName(m_object)));
                return null;
            }
            object data;
            try
            {
                // A corrupt file throws here and becomes a failure LoadResult instead of an
                // exception for the caller.
                data = LoadCached(m_object);
            }
            catch (Exception ex)
            {
                ClientLogger.Error(string.Format("Ошибка чтения кэша [{0}]", GetObjectName(m_object)), ex);
                m_object.LoadResult = ServiceWrapper.GetResultObject(null, ex);
                return null;
            }
            // A null from LoadCached, for example when the object is not ICacheable, is reported
            // as an unread cache.
            m_object.LoadResult = data != null
                                      ? ServiceWrapper.GetResultObject(data, true)
                                      : ServiceWrapper.GetResultObject(null, false, "Ошибка чтения сохраненной копии данных.",
                                                                       string.Format("Кэш объекта [{0}] не прочитан", GetObjectName(m_object)));
            return data;
        }

        private ServerResult LoadFromService()
        {
            ServerGetResult gsr = ServiceWrapper.GetService(SmartClientSettings.ConnectionString);
            // A failed service lookup becomes a failure result built from its U and L values and
            // leaves the mode unchanged.
            if (!gsr.S)
                return ServiceWrapper.GetResultObject(null, false, gsr.U, gsr.L);
            try
            {
                ServerResult result = ((IGetable)m_object).GetFromWebService(gsr.Service);
                // A null reply is turned into a failure result, yet the mode below still becomes
                // Online because the service answered.
                if (result == null)
                    result = ServiceWrapper.GetResultObject(null, false, "Ошибка получения данных с сервера.",
                                                            string.Format("Пустой результат загрузки [{0}]", GetObjectName(m_object)));
                // Offline is never changed here; only Working and Disconnected switch to Online.
                if (State == ManagerState.Working || State == ManagerState.Disconnected)
                    State = ManagerState.Online;
                return result;
            }
            catch (WebException wex)
            {
                ClientLogger.Error(string.Format("Ошибка обращения к сервису [{0}]", GetObjectName(m_object)), wex);
                // An HTTP protocol error means the server replied. Only other statuses, such as a
                // refused connection or a timeout, switch to Disconnected, which lets LoadObject
                // fall back to the cache.
                if (wex.Status != WebExceptionStatus.ProtocolError)
                    State = ManagerState.Disconnected;
                return ServiceWrapper.GetResultObject(null, wex);
            }
            catch (Exception ex)
            {
                ClientLogger.Error(string.Format("Ошибка загрузки с сервиса [{0}]", GetObjectName(m_object)), ex);
                return ServiceWrapper.GetResultObject(null, ex);
            }
        }

        #endregion

        #region Кэш

        /// <summary>
        /// Есть ли объект в кэше
        /// </summary>
        public static bool IsCached(object obj)
        {
            string path = GetCachePath(obj);
            // A null path, from an object that is not IManagableObject or has an empty save id,
            // counts as not cached.
            return path != null && File.Exists(path);
        }

        /// <summary>
        /// Загружает объект из его файла кэша
        /// </summary>
        public static object LoadCached(object obj)
        {
            return LoadCached(obj, GetCachePath(obj));
        }

        /// <summary>
        /// Загружает объект из указанного файла кэша
        /// </summary>
        public static object LoadCached(object obj, string file)
        {
            IManagableObject managable = obj as IManagableObject;
            ICacheable cacheable = obj as ICacheable;
            // Returns null unless the object is both IManagableObject and ICacheable and the file
            // exists.
            if (managable == null || cacheable == null || Misc.IsStringEmpty(file) || !File.Exists(file))
                return null;
            object data;
            lock (m_cacheLock)
            {
                // The file is read as the first type GetSerializeTypes returns, under the cache
                // lock; the object's own LoadCached then turns that into its data.
                data = ObjectSerializer.Deserialize(file, cacheable.GetSerializeTypes()[0]);
            }
            return managable.LoadCached(data);
        }

        /// <summary>
        /// Удаляет объект из кэша
        /// </summary>
        public static bool DeleteFromCache(object obj)
        {
            string path = GetCachePath(obj);
            // Returns false when there is no file to delete or when File.Delete throws; the error
            // is logged, not raised.
            if (path == null || !File.Exists(path))
                return false;
            try
            {
                lock (m_cacheLock)
                {
                    File.Delete(path);
                }
                return true;
            }
            catch (Exception ex)
            {
                ClientLogger.Error(string.Format("Ошибка удаления из кэша [{0}]", path), ex);
                return false;
            }
        }

        /// <summary>
        /// Сохраняет данные (например, измененную таблицу списка документов) как кэш объекта
        /// </summary>
        public static void SaveAsObjectCache(IManagableObject obj, object data)
        {
            if (obj == null || data == null)
                return;
            SaveToCache(obj, data);
        }

        private static void SaveToCache(IManagableObject obj, object data)
        {
            string path = GetCachePath(obj);
            // Objects without a save id are not written. Serializer errors are logged and
            // swallowed, so callers are never told that a save failed.
            if (path == null)
                return;
            try
            {
                lock (m_cacheLock)
                {
                    ObjectSerializer.Serialize(path, data);
                }
            }
            catch (Exception ex)
            {
                ClientLogger.Error(string.Format("Ошибка сохранения в кэш [{0}]", path), ex);
            }
        }

        private static bool IsCacheable(ILoadResult obj)
        {
            ICacheable cacheable = obj as ICacheable;
            // Caching needs both interfaces and the object's own IsCacheable flag.
            return obj is IManagableObject && cacheable != null && cacheable.IsCacheable;
        }

        /// <summary>
        /// Файл кэша объекта: GetSaveId().xml в папке Mapper по виду объекта
        /// </summary>
        private static string GetCachePath(object obj)
        {
            IManagableObject managable = obj as IManagableObject;
            if (managable == null)
                return null;
            string id = managable.GetSaveId();
            if (Misc.IsStringEmpty(id))
                return null;
            string folder;
            // Prefixes and suffixes are tested in this order, ignoring case, and the first match
            // picks the folder.
            if (id.StartsWith("schema_", StringComparison.InvariantCultureIgnoreCase))
                folder = Mapper.SchemesPath;
            else if (id.StartsWith("toolbar_", StringComparison.InvariantCultureIgnoreCase))
            {
                // Панели одного объекта (списка и карточки) лежат в папке toolbar_<код>
                string code = id.Substring("toolbar_".Length);
                // For example, toolbar_edit_ABC#2 and toolbar_ABC both reduce to the code ABC; the
                // file name below still uses the whole id.
                if (code.StartsWith("edit_", StringComparison.InvariantCultureIgnoreCase))
                    code = code.Substring("edit_".Length);
                int sharp = code.IndexOf('#');
                if (sharp >= 0)
                    code = code.Substring(0, sharp);
                folder = Path.Combine(Mapper.ToolbarsPath, "toolbar_" + code);
            }
            else if (id.EndsWith("_primlist", StringComparison.InvariantCultureIgnoreCase))
                folder = Path.Combine(Mapper.UserCachePath, "PrimDoclists");
            else if (id.EndsWith("_list", StringComparison.InvariantCultureIgnoreCase))
                folder = Path.Combine(Mapper.UserCachePath, "Doclists");
            else if (id.IndexOf('#') > 0)
                // Локальные документы: код#линк
                folder = Mapper.LocalDocsPath;
            else
                folder = Mapper.UserCachePath;
            // An id with '#' after its first character goes to the local documents folder, while
            // one starting with '#' falls through to the user cache. Characters invalid in file
            // names are replaced with underscores, so any id maps to a usable file name.
            foreach (char c in Path.GetInvalidFileNameChars())
                id = id.Replace(c, '_');
            return Path.Combine(folder, id + ".xml");
        }

        private static string GetObjectName(object obj)
        {
            IManagableObject managable = obj as IManagableObject;
            // Used only in log and error texts; objects that are not IManagableObject are named by
            // their type.
            return managable != null ? managable.GetSaveId() : obj.GetType().Name;
        }

        #endregion
    }
}
