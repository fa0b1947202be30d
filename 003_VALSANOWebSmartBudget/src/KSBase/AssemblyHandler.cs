/*
 * Finds plugin classes and embedded images in the assembly that declares this class, and returns
 * them by name. A single reflection scan builds a case-insensitive map from short class name to
 * type, and each plugin request creates a new instance. Image bytes are read from manifest
 * resources on first request and cached, misses included. The same lock guards both lazy caches.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;

namespace VALSANO.Web.SmartBudget.KSBase
{
    /// <summary>
    /// Плагины и картинки сборки программы. Плагин - класс сборки с IPluginInterface, его ключ -
    /// "ИмяСборки.ИмяКласса" (имя класса без учета регистра). Картинки - ресурсы
    /// KSResources.Images.имя.png.
    /// </summary>
    public static class AssemblyHandler
    {
        #region Поля

        private const string IMAGES_PREFIX = "KSResources.Images.";

        /// <summary>
        /// Held while the plugin map is built and while the image cache is filled, so each fill
        /// runs on one thread at a time.
        /// </summary>
        private static readonly object m_syncRoot = new object();
        /// <summary>
        /// Null until the first GetPlugins call and unchanged after that.
        /// </summary>
        private static Dictionary<string, Type> m_plugins;
        /// <summary>
        /// Keys are names without extension. A null value records that no resource matched, so a
        /// missing image is searched for only once.
        /// </summary>
        private static readonly Dictionary<string, byte[]> m_images = new Dictionary<string, byte[]>(StringComparer.InvariantCultureIgnoreCase);

        #endregion

        #region Плагины

        /// <summary>
        /// Создает плагин по ключу "SmartBudget.ИмяКласса"; null - плагина нет
        /// </summary>
        public static IPluginInterface GetPluginInterface(string key)
        {
            if (string.IsNullOrEmpty(key) || key.Trim().Length == 0)
                return null;
            key = key.Trim();
            Assembly assembly = typeof(AssemblyHandler).Assembly;
            string className = key;
            // Only the last dot splits the key. For "A.B.Report", the prefix "A.B" must equal the
            // assembly's simple name and "Report" is the class name. A key with no dot is used as
            // a bare class name, with no assembly check.
            int dot = key.LastIndexOf('.');
            if (dot >= 0)
            {
                string prefix = key.Substring(0, dot);
                if (!prefix.Equals(assembly.GetName().Name, StringComparison.InvariantCultureIgnoreCase))
                {
                    ClientLogger.Error(string.Format("Плагин [{0}] не из сборки {1}", key, assembly.GetName().Name));
                    return null;
                }
                className = key.Substring(dot + 1);
            }
            Type type;
            if (!GetPlugins().TryGetValue(className, out type))
                return null;
            // The map holds only concrete classes with a public parameterless constructor, so this
            // always builds a fresh instance.
            return (IPluginInterface)Activator.CreateInstance(type);
        }

        private static Dictionary<string, Type> GetPlugins()
        {
            lock (m_syncRoot)
            {
                if (m_plugins != null)
                    return m_plugins;
                Dictionary<string, Type> plugins = new Dictionary<string, Type>(StringComparer.InvariantCultureIgnoreCase);
                Type[] types;
                try
                {
                    // If some types fail to load, the exception's Types array still lists the
                    // loaded ones, with nulls in place of failures; the loop skips those nulls.
                    types = typeof(AssemblyHandler).Assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException ex)
                {
                    ClientLogger.Error("Не все типы сборки загружены", ex);
                    types = ex.Types;
                }
                foreach (Type type in types)
                {
                    if (type == null || !type.IsClass || type.IsAbstract || !typeof(IPluginInterface).IsAssignableFrom(type) ||
                        type.GetConstructor(Type.EmptyTypes) == null)
                        continue;
                    // Names are compared ignoring case. If two classes share a short name, the
                    // first one scanned is kept and the later one is only logged.
                    if (plugins.ContainsKey(type.Name))
                    {
                        ClientLogger.Error(string.Format("Плагин [{0}] объявлен дважды: {1}, {2}", type.Name, plugins[type.Name].FullName, type.FullName));
                        continue;
                    }
                    plugins.Add(type.Name, type);
                }
                m_plugins = plugins;
                return m_plugins;
            }
        }

        #endregion

        #region Картинки

        /// <summary>
        /// Картинка по имени (расширение в имени не учитывается); null - картинки нет
        /// </summary>
        public static Image GetImage(string name)
        {
            if (string.IsNullOrEmpty(name))
                return null;
            string imageName = Path.GetFileNameWithoutExtension(name.Trim());
            byte[] bytes;
            lock (m_syncRoot)
            {
                if (!m_images.TryGetValue(imageName, out bytes))
                {
                    bytes = ReadImageResource(imageName);
                    m_images.Add(imageName, bytes);
                }
            }
            if (bytes == null)
            {
                ClientLogger.Debug(string.Format("Картинка [{0}] не найдена", name));
                return null;
            }
            // Image.FromStream needs its stream open for the image's lifetime, so an independent
            // Bitmap copy is returned. The caller owns that copy and should dispose it.
            using (MemoryStream ms = new MemoryStream(bytes))
            using (Image image = Image.FromStream(ms))
            {
                return new Bitmap(image);
            }
        }

        private static byte[] ReadImageResource(string imageName)
        {
            Assembly assembly = typeof(AssemblyHandler).Assembly;
            foreach (string resource in assembly.GetManifestResourceNames())
            {
                // A resource matches if it starts with the prefix and the rest, minus its last
                // extension, equals the name ignoring case. For example,
                // "KSResources.Images.Logo.png" matches "logo". The first match wins.
                if (!resource.StartsWith(IMAGES_PREFIX, StringComparison.InvariantCultureIgnoreCase) ||
                    !Path.GetFileNameWithoutExtension(resource.Substring(IMAGES_PREFIX.Length)).Equals(imageName, StringComparison.InvariantCultureIgnoreCase))
                    continue;
                using (Stream stream = assembly.GetManifestResourceStream(resource))
                using (MemoryStream ms = new MemoryStream())
                {
                    stream.CopyTo(ms);
                    return ms.ToArray();
                }
            }
            return null;
        }

        #endregion
    }
}
