/*
 * Persists each form's position, size and maximized state in one XML file shared by all forms.
 * Each entry is keyed by the form's runtime type name plus an optional key. Restoring and saving
 * both reload the whole file, look up the form element by its name attribute and exchange
 * invariant-culture integers. Saving creates the element if needed and rewrites the file on every
 * call. Any failure is logged and swallowed, so a damaged or missing file never stops a form from
 * opening or closing.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using VALSANO.Web.SmartBudget.KSBase;

namespace VALSANO.Web.SmartBudget.Classes
{
    /// <summary>
    /// Форма, которая помнит свои размеры и положение. Они хранятся для каждой формы (и ключа) в
    /// файле bounds.xml рядом с настройками пользователя.
    /// </summary>
    public class BoundsStorableForm : Form
    {
        /// <summary>
        /// Points to a SmartBudget subfolder of the per-user application data folder; the path is
        /// computed once per process.
        /// </summary>
        private static readonly string m_boundsPath = Path.Combine(
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "SmartBudget"), "bounds.xml");

        #region Загрузка

        /// <summary>
        /// Восстанавливает размеры и положение формы
        /// </summary>
        protected void LoadBounds()
        {
            LoadBounds(null);
        }

        /// <summary>
        /// Восстанавливает размеры и положение формы, сохраненные с ключом (например, кодом документа)
        /// </summary>
        protected void LoadBounds(string key)
        {
            Restore(key, true);
        }

        /// <summary>
        /// Восстанавливает только положение формы
        /// </summary>
        protected void LoadPosition()
        {
            Restore(null, false);
        }

        /// <summary>
        /// Shared by LoadBounds and LoadPosition: when withSize is false, only Location moves, and
        /// the form keeps its designer size and window state. Missing attributes parse as 0, so an
        /// entry without a usable width or height is ignored.
        /// </summary>
        private void Restore(string key, bool withSize)
        {
            try
            {
                XmlElement el = FindElement(LoadDocument(), GetBoundsKey(key));
                if (el == null)
                    return;
                Rectangle bounds = new Rectangle(GetInt(el, "x"), GetInt(el, "y"), GetInt(el, "width"), GetInt(el, "height"));
                if (bounds.Width <= 0 || bounds.Height <= 0)
                    return;
                // Окно вне всех экранов (например, после смены монитора) остается на своем месте
                if (!IsMdiChild && !IsOnScreen(bounds))
                    return;
                // Manual start position keeps the form's own start-position setting from
                // overriding the restored location when the form is shown.
                StartPosition = FormStartPosition.Manual;
                if (withSize)
                {
                    // The bounds are applied in Normal state so they become the restore bounds;
                    // maximizing afterwards keeps them for when the user restores the window.
                    WindowState = FormWindowState.Normal;
                    Bounds = bounds;
                    if (el.GetAttribute("state") == FormWindowState.Maximized.ToString())
                        WindowState = FormWindowState.Maximized;
                }
                else
                {
                    Location = bounds.Location;
                }
            }
            catch (Exception ex)
            {
                ClientLogger.Error(string.Format("Ошибка восстановления размеров формы {0}", GetBoundsKey(key)), ex);
            }
        }

        /// <summary>
        /// True when any part of the rectangle overlaps the working area of some screen. For
        /// example, a window at x=3000 after a second monitor is removed misses every screen and
        /// keeps its default position.
        /// </summary>
        private static bool IsOnScreen(Rectangle bounds)
        {
            foreach (Screen screen in Screen.AllScreens)
            {
                if (screen.WorkingArea.IntersectsWith(bounds))
                    return true;
            }
            return false;
        }

        #endregion

        #region Сохранение

        /// <summary>
        /// Сохраняет размеры и положение формы
        /// </summary>
        protected void SaveBounds()
        {
            SaveBounds(null);
        }

        /// <summary>
        /// Сохраняет размеры и положение формы с ключом
        /// </summary>
        protected void SaveBounds(string key)
        {
            try
            {
                string boundsKey = GetBoundsKey(key);
                XmlDocument doc = LoadDocument();
                XmlElement el = FindElement(doc, boundsKey);
                if (el == null)
                {
                    el = doc.CreateElement("form");
                    el.SetAttribute("name", boundsKey);
                    doc.DocumentElement.AppendChild(el);
                }
                // When the form is maximized or minimized, Bounds is the current window rectangle,
                // so RestoreBounds is stored instead. A minimized form is recorded with state
                // Normal.
                Rectangle bounds = WindowState == FormWindowState.Normal ? Bounds : RestoreBounds;
                el.SetAttribute("x", bounds.X.ToString(CultureInfo.InvariantCulture));
                el.SetAttribute("y", bounds.Y.ToString(CultureInfo.InvariantCulture));
                el.SetAttribute("width", bounds.Width.ToString(CultureInfo.InvariantCulture));
                el.SetAttribute("height", bounds.Height.ToString(CultureInfo.InvariantCulture));
                el.SetAttribute("state", WindowState == FormWindowState.Maximized ? FormWindowState.Maximized.ToString() : FormWindowState.Normal.ToString());
                // Creates the folder on first save, because doc.Save cannot write into a missing
                // directory.
                Directory.CreateDirectory(Path.GetDirectoryName(m_boundsPath));
                doc.Save(m_boundsPath);
            }
            catch (Exception ex)
            {
                ClientLogger.Error(string.Format("Ошибка сохранения размеров формы {0}", GetBoundsKey(key)), ex);
            }
        }

        #endregion

        #region Файл

        private string GetBoundsKey(string key)
        {
            // For example, a form type FormX gives "FormX" with a null or empty key and
            // "FormX_DOC1" with key "DOC1". Each subclass gets its own entry because the runtime
            // type is used.
            return string.IsNullOrEmpty(key) ? GetType().Name : string.Format("{0}_{1}", GetType().Name, key);
        }

        /// <summary>
        /// Always returns a document with a root element: either the file's own, or a new "bounds"
        /// root when the file is absent or is not well-formed XML. Other I/O errors propagate to
        /// the caller's catch.
        /// </summary>
        private static XmlDocument LoadDocument()
        {
            XmlDocument doc = new XmlDocument();
            if (File.Exists(m_boundsPath))
            {
                try
                {
                    doc.Load(m_boundsPath);
                    return doc;
                }
                catch (XmlException ex)
                {
                    ClientLogger.Error(string.Format("Файл размеров форм испорчен {0}", m_boundsPath), ex);
                    doc = new XmlDocument();
                }
            }
            doc.AppendChild(doc.CreateElement("bounds"));
            return doc;
        }

        private static XmlElement FindElement(XmlDocument doc, string boundsKey)
        {
            // Linear search in which the first element with a matching name attribute wins, so
            // later duplicate entries are neither read nor updated.
            foreach (XmlElement el in doc.DocumentElement.ChildNodes)
            {
                if (el.GetAttribute("name") == boundsKey)
                    return el;
            }
            return null;
        }

        private static int GetInt(XmlElement el, string name)
        {
            int value;
            // A missing or non-numeric attribute yields 0.
            return int.TryParse(el.GetAttribute(name), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : 0;
        }

        #endregion
    }
}
