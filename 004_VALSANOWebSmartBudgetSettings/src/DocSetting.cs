using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using VALSANO.Web.SmartBudget.KSCommon;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.Interfaces;
using Infragistics.Win.UltraWinTree;

namespace VALSANO.Web.SmartBudget.Settings
{
    /// <summary>
    /// Класс настройки документа, содержит ветки свойств
    /// </summary>
    public class DocSetting : IGetable, ILoadResult
    {
        /// <summary>
        /// Код документа
        /// </summary>
        private readonly string m_documentCode = "";
        /// <summary>
        /// Код настройки
        /// </summary>
        private readonly string m_settingCode = "";
        /// <summary>
        /// Наименование настройки
        /// </summary>
        private readonly string m_caption = "";
        /// <summary>
        /// Признак возможности указания значений свойст для пользователей
        /// </summary>
        private readonly bool m_allowUsers;

        /// <summary>
        /// Параметры данной ветки
        /// </summary>
        private string[][][] m_subSettings;
        
        /// <summary>
        /// Ветки свойств данной настройки
        /// </summary>
        private readonly Dictionary<IDocumentProperty, UltraTreeNode> m_propertyCollection;

        /// <summary>
        /// Установленные пользователям значения свойств
        /// </summary>
        private Dictionary<string, string> m_userProperties;

        /// <summary>
        /// Коллекция пользователей
        /// </summary>
        private DocumentSettingsUsers m_users;

        /// <summary>
        /// Результат загрузки
        /// </summary>
        private global::KSCommon.Services.ServerResult m_loadResult;
        /// <summary>
        /// Картеж настройки, включающий в себя команды
        /// </summary>
        public bool IsCheckup
        {
            get
            {
                // True only when the setting code starts with "NASTR_".
                return m_settingCode.IndexOf("NASTR_")==0;
            }
        }
        /// <summary>
        /// Картеж настройки, включающий в себя колонки
        /// </summary>
        public bool IsColumn
        {
            get
            {
                return m_settingCode.IndexOf("COLUMN_") == 0;
            }
        }

        /// <summary>
        /// Признак того, что данная настройка может иметь значения для пользователей
        /// </summary>
        public bool AllowUserSelect
        {
            get { return m_allowUsers; }
        }

        /// <summary>
        /// Создание экземпляра класса
        /// </summary>
        public DocSetting(string docCode, string settCode, string dispText, string allowData)
        {
            m_settingCode = settCode;
            m_caption = dispText;
            // Only the exact value "1" enables per-user values. Null or any other text gives
            // false.
            m_allowUsers = "1".Equals(allowData, StringComparison.InvariantCultureIgnoreCase);
            m_propertyCollection = new Dictionary<IDocumentProperty, UltraTreeNode>();
            m_documentCode = docCode;
        }

        /// <summary>
        /// Получение данных через WebService
        /// </summary>
        /// <returns>Параметры в виде объекта</returns>
        public global::KSCommon.Services.ServerResult GetFromWebService(global::KSCommon.Services.KSSmartService service)
        {
            try
            {
                // SetUsers must be called first. A null m_users throws here, and the catch below
                // turns that into an error result.
                var allUids = m_users.GetUidArray();
                m_loadResult = service.GetSettingsParams(SmartClientSettings.ConnectionString, 
                    m_settingCode, m_users.CurrentUid, allUids);
                var sres =
                    (global::KSCommon.Services.ServerQueryResult)m_loadResult;
                if (sres.S)
                {
                    ClientLogger.Debug(String.Format("Параметры для {0} получены", m_settingCode));
                    m_subSettings =
                        VALSANO.Web.SmartBudget.KSPrimary.Misc.UnPackData<string[][][]>(sres.D as byte[]);
                    //Особая обработка
                    if (m_subSettings[0][0][0].Equals("$NONE$", StringComparison.CurrentCultureIgnoreCase))
                    {
                        sres.D = this;
                        return sres;
                    }
                    // Column 2 holds the row type. For "LIMIT" rows, column 6 is overwritten with
                    // the document code before any property is created from the row.
                    foreach (string[] pars in m_subSettings[0])
                    {
                        if ("LIMIT".Equals(pars[2], StringComparison.InvariantCultureIgnoreCase))
                        {
                            pars[6] = m_documentCode;
                        }
                    }
                    //Инициализация словаря с персональными настройками
                    InitUserPropDict();
                }
                else
                {
                    // On a service failure m_subSettings and m_userProperties keep whatever an
                    // earlier load left.
                    ClientLogger.Error(String.Format("Ошибка на сервисе при выборке параметров свойств [{0}, {1}]. {2}", SmartClientSettings.ConnectionString, m_settingCode, sres.L));
                }
            }
            catch (Exception ex)
            {
                ClientLogger.Error("Ошибка получения параметров свойств " + SmartClientSettings.ConnectionString + " через Web-сервис.", ex);
                m_loadResult = global::KSCommon.Services.ServiceWrapper.GetResultObject(this, ex);
                // Any exception, including a failed unpack or cast, clears the parameters so
                // RenderData returns 0.
                m_subSettings = null;
            }
            return m_loadResult;
        }

        /// <summary>
        /// Интерфейс выбора пользователя
        /// </summary>
        public void SetUsers(DocumentSettingsUsers allUsers)
        {
            m_users = allUsers;
        }

        /// <summary>
        /// Рендерит в дерево полученные параметры
        /// </summary>
        public int RenderData(UltraTree tree)
        {
            // Return codes: 0 means no parameters were loaded, 2 means none are configured, and 1
            // means the tree was built.
            if (m_subSettings == null)
            {
                ClientLogger.Debug("Дерево не строим, так как параметры == null");
                return 0;
            }
            if ("$NONE$".Equals(m_subSettings[0][0][0], StringComparison.InvariantCultureIgnoreCase))
            {
                ClientLogger.Debug("Дерево не строим, так как параметры не заданы");
                return 2;
            }
            ClientLogger.Debug("Строим дерево параметров");
            //Добавляем корневой узел - folder
            UltraTreeNode root = tree.Nodes.Add(m_caption);
            root.Tag = null;
            root.Expanded = true;
            root.Override.NodeAppearance.FontData.Bold = Infragistics.Win.DefaultableBoolean.True;
            //Чистим значения добавленных узлов
            m_propertyCollection.Clear();
            //По умолчанию в корневой каталог добавление узлов
            UltraTreeNode groupNode = root;
            foreach (string[] pars in m_subSettings[0])
            {
                // A "NASTR_GROUPS" row opens a group, and the following rows nest under it until
                // the next group row. Rows before the first group go under the root.
                if (pars[2].ToUpper().Equals("NASTR_GROUPS"))
                {
                    //Добавляем подкаталог - папку для группировки свойств
                    groupNode = root.Nodes.Add(pars[1], pars[0]);
                    groupNode.Override.NodeAppearance.ForeColor = Color.Blue;
                }
                else
                {
                    //Добавляем ветку для свойства
                    UltraTreeNode groupRootNode = groupNode.Nodes.Add(pars[1], pars[0]);
                    groupRootNode.Expanded = true;
                    groupRootNode.Override.NodeAppearance.FontData.Underline = Infragistics.Win.DefaultableBoolean.True;
                    groupRootNode.Tag = null;
                    //И к ней уже обычный листик - свойство
                    UltraTreeNode propNode = new UltraTreeNode();
                    IDocumentProperty prop = DocPropertyFactory.CreateProperty(m_settingCode, m_users, pars);
                    if (prop != null)
                    {
                        propNode.Tag = prop;
                        // A blank or whitespace display value is shown as the undefined state text
                        // instead.
                        if (string.IsNullOrEmpty(prop.DisplayValue.Trim()))
                        {
                            propNode.Text = DocumentSettingsCommon.GetUndefinedState();
                        }
                        else
                        {
                            propNode.Text = prop.DisplayValue;
                        }
                        //Добавляем свойство в словарь
                        m_propertyCollection[prop] = propNode;
                        groupRootNode.Nodes.Add(propNode);
                        // The icon goes on the header node, not the leaf.
                        // SetPropertyIcon(IDocumentProperty) reaches it through the leaf's Parent.
                        SetPropertyIcon(groupRootNode, prop);
                    }
                    else
                    {
                        propNode.Tag = null;
                        propNode.Text = "Ошибка создания настройки";
                        groupRootNode.Nodes.Add(propNode);
                    }
                }
            }
            return 1;
        }

        ///<summary>
        /// Устанавливает иконку для свойства в зависимоти от того, 
        /// установлено ли для данного свойства значение для выранного в настоящее 
        /// момент пользователя
        ///</summary>
        private void SetPropertyIcon( UltraTreeNode node, IDocumentProperty property )
        {
            // A current uid of "NULL" selects the icon by AllowResetAll. Any other uid selects it
            // by whether the property holds a user-specific value.
            if ("NULL".Equals(m_users.CurrentUid, System.StringComparison.InvariantCultureIgnoreCase))
            {
                if (property.AllowResetAll)
                {
                    node.Override.NodeAppearance.Image = AssemblyHandler.GetImage("user_groups");
                }
                else
                {
                    node.Override.NodeAppearance.Image = AssemblyHandler.GetImage("user_groups_all");
                }
            }
            else
            {
                if (property.IsUserProperty)
                {
                    node.Override.NodeAppearance.Image = AssemblyHandler.GetImage("user_a");
                }
                else
                {
                    node.Override.NodeAppearance.Image = AssemblyHandler.GetImage("user_groups");
                }
            }
        }

        /// <summary>
        /// Изменение значения свойства
        /// </summary>
        public bool EditProperty(IDocumentProperty selectedProperty)
        {
            //Вызов формы редактирования свойства, после чего проверяется, 
            //была ли изменена настройка
            selectedProperty.ShowEditForm();
            // An unchanged property leaves the icon and the user dictionary untouched.
            if (!selectedProperty.PropertyChanged)
            {
                return false;
            }
            SetPropertyIcon(selectedProperty);
            // Only user-specific values are recorded for the current user. The user list is
            // invalidated after the dictionary changes so HasUserValues is read again.
            if (selectedProperty.IsUserProperty)
            {
                AddUserProperty(m_users.CurrentUid, selectedProperty.PropertyCode);
                m_users.Invalidate(); 
            }
            return selectedProperty.PropertyChanged;
        }

        /// <summary>
        /// Сброс пользовательского значения свойства
        /// </summary>
        public global::KSCommon.Services.ServerResult ResetProperty(IDocumentProperty selectedProperty)
        {
            global::KSCommon.Services.ServerResult res = selectedProperty.ResetUserProperty();
            // On failure, the icon and the dictionary keep their previous state.
            if (!res.S)
            {
                ClientLogger.Error("Ошибка на сервисе при сбросе настройки."+res.L);
                return res;
            }
            SetPropertyIcon(selectedProperty);
            RemoveUserProperty(m_users.CurrentUid, selectedProperty.PropertyCode);
            m_users.Invalidate();
            // On success a new result object is returned, not the one from ResetUserProperty.
            return global::KSCommon.Services.ServiceWrapper.GetResultObject(null, true);
        }

        /// <summary>
        /// Сброс значения свойства для всех пользователей
        /// </summary>
        public global::KSCommon.Services.ServerResult ResetPropertyForAll(IDocumentProperty selectedProperty)
        {
            //Сбрасывает значения свойства для всех юзеров
            global::KSCommon.Services.ServerResult res = selectedProperty.ResetAll();
            if (!res.S)
            {
                return res;
            }
            //чистим словарь
            String[] keys = new String[m_userProperties.Keys.Count];
            m_userProperties.Keys.CopyTo(keys,0);

            foreach (string uid in keys)
            {
                RemoveUserProperty(uid, selectedProperty.PropertyCode);
            }
            m_users.Invalidate();
            return res;
        }

        /// <summary>
        /// Устанавливает иконку в зависимости от значения свойства
        /// </summary>
        private void SetPropertyIcon(IDocumentProperty property)
        {
            //Получаем родительскую ноду для свойства
            UltraTreeNode groupNode = m_propertyCollection[property];
            groupNode = groupNode.Parent;
            SetPropertyIcon(groupNode, property);
        }

        /// <summary>
        /// Добавляет для выранного пользователя в локальные определения выранное свойство
        /// </summary>
        private void AddUserProperty(string userId, string propCode)
        {
            // Each user id maps to property codes separated by ';'. For example, adding "B" to "A"
            // gives "A;B", and adding "A" again changes nothing.
            if (!m_userProperties.ContainsKey(userId))
            {
                m_userProperties.Add(userId, propCode);
                return;
            }
            string s = m_userProperties[userId];
            // An entry with a null value is never extended.
            if (s == null)
            {
                return;
            }
            string[] currProps = s.Split(';');
            if (Array.IndexOf(currProps, propCode) < 0)
            {
                m_userProperties[userId] = String.Format("{0};{1}", s, propCode);
            }
        }

        /// <summary>
        /// Удаляет из локального списка установленных для юзера свойств текущее свойство.
        /// </summary>
        private void RemoveUserProperty(string userId, string propCode)
        {
            if (!m_userProperties.ContainsKey(userId)) return;

            string s = m_userProperties[userId];
            if (s == null) return;
            // This is a substring test, so a code contained in a longer code passes it. The exact
            // match is decided by the split below.
            if (s.IndexOf(propCode) < 0) return;
            string[] currPropes = s.Split(';');
            // Each kept code is appended with a leading ';'. For example, removing "B" from "A;B"
            // gives ";A", and removing "A" from "A" gives "", which drops the user.
            s = "";
            foreach (string t in currPropes)
            {
                if (t != propCode && !string.IsNullOrEmpty(t))
                {
                    s += String.Format(";{0}", t);
                }
            }
            if (string.IsNullOrEmpty(s))
            {
                m_userProperties.Remove(userId);
            }
            else
            {
                m_userProperties[userId] = s;
            }
        }

        /// <summary>
        /// Инициализирует словарь установленных пользователям свойств
        /// </summary>
        private void InitUserPropDict()
        {
            m_userProperties = new Dictionary<string, string>();
            //Построение матрицы данных. По уже имеющимся данным заполняем словарь всех
            //заполненных юзером свойств.
            foreach (string[] arProp in m_subSettings[0])
            {
                // Column 3 lists user ids after a first element that is skipped. For example,
                // "x;u1;u2" records u1 and u2. The column is then rewritten to the current uid if
                // that user is listed, otherwise to "". A value without ';' is left as is.
                string[] users = arProp[3].Split(';');
                if (users.Length > 1)
                {
                    arProp[3] = "";
                    for (int ui = 1; ui < users.Length; ui++)
                    {
                        AddUserProperty(users[ui], arProp[1]);

                        if (users[ui] == m_users.CurrentUid)
                        {
                            //если свойство настройки установлено пользователем,
                            //выделяем данное свойство жирным
                            arProp[3] = m_users.CurrentUid;
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Проверяет, установлено ли свойство для данного юзера
        /// </summary>
        public bool HasUserValues(object comboItem)
        {
            // The combo item is a user name and is mapped to a uid. The result is false when the
            // dictionary was never built.
            string userId = m_users.GetUidByUserName(comboItem as string);
            return (this.m_userProperties != null 
                && this.m_userProperties.ContainsKey(userId));
        }

        /// <summary>
        ///  Результат загрузки
        /// </summary>
        public global::KSCommon.Services.ServerResult LoadResult {
            get { return this.m_loadResult; }
            set { this.m_loadResult = value; }
        }
    }
}
