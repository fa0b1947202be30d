/*
 * Loads a document's settings from the web service as a flat packed list of strings and renders
 * them as a node hierarchy in an UltraTree. LoadFromWebService must succeed first, because it
 * fills the list that RenderData reads. RenderData takes the admin flag and name from the header
 * entry, builds the root node and hands the rest of the list to the recursive AddSubTree. Each
 * node's Tag holds a DocSetting, and its IsCheckup and IsColumn flags pick the node icon.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Infragistics.Win.UltraWinTree;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.KSCommon;
using KSCommon.Services;
using Infragistics.Win;

namespace VALSANO.Web.SmartBudget.Settings
{
    public class DocumentSettings
    {
        readonly string m_documentCode = "";
        /// <summary>
        /// Null until a load succeeds. Entry 0 is "admin@name"; after it come records of four
        /// entries each: code, display text, parent code and a fourth value passed to DocSetting.
        /// </summary>
        List<string> m_settings;
        string m_name = "";
        bool m_userAdmin;

        //Доп. свойство для документов со списком выбора
        //UseSelectsAsUsers определяет, использовать справочник Пользователи для выбора из списка
        public bool UseSelectsAsUsers
        {
            // Comparison ignores case, so "dictionary_corr" also matches.
            get { return ( ( "DICTIONARY_ACCOUNT".Equals( m_documentCode, StringComparison.InvariantCultureIgnoreCase ) ) ||
                        ( "DICTIONARY_CORR".Equals( m_documentCode, StringComparison.InvariantCultureIgnoreCase ) )  ); }
        }

        public string DocumentName { get { return m_name; } }

        /// <summary>
        /// Both properties keep their initial values until RenderData succeeds.
        /// </summary>
        public bool IsAdminCurrentUser { get { return m_userAdmin; } }


        public DocumentSettings(string docCode)
        {
            // An empty document code is rejected here, so every later service call has a code to
            // send.
            if ( KSPrimary.Misc.IsStringEmpty( docCode ) )
                throw new Exception(string.Format("Ошибочные параметры иницициализации класса {0}", GetType() ) );

            m_documentCode = docCode;
            
        }

        /// <summary>
        /// Records must be in depth-first order, with each record placed right after its parent or
        /// its previous sibling. Returns the index of the first record that does not belong under
        /// this node, so the caller can test it against its own parent.
        /// </summary>
        private int AddSubTree(UltraTreeNode parentNode, IList<string> propArr, int startIndex)
        {
            int iterator = startIndex;
            
            // startIndex points at the code of this node's own record, and that code is the parent
            // value its children must carry.
            string currentParent = propArr[startIndex];

            //пропускаем код документа, код свойства и код родителя
            iterator += 4;

            System.Drawing.Image settingImage = AssemblyHandler.GetImage("settings"); //картинка настройки
            System.Drawing.Image fieldImage = AssemblyHandler.GetImage("document_field"); //картинка поля документа
            System.Drawing.Image docImage = AssemblyHandler.GetImage("document"); //картинка группы полей

            while (iterator < propArr.Count)
            {
                // Example: records A (parent DOC) then B (parent A). B joins A's subtree. A later
                // record with parent DOC breaks out of A's loop and is tested again one level up.
                string nextParent = propArr[ iterator + 2 ];

                //если началась новая группа - прерываем цикл и в методы выше, чтобы добавить эту ноду к другому родителю;
                if (nextParent != currentParent)
                    break;

                //создаем ноду с линком и привязываем к ней свойство документа
                UltraTreeNode newNode = new UltraTreeNode();
                
                newNode.Text = propArr[iterator + 1];
                DocSetting wrapper = new DocSetting(m_documentCode, propArr[iterator], newNode.Text, propArr[iterator+3]);
                newNode.Tag = wrapper;

                parentNode.Nodes.Add(newNode);

                //рекурсивно вешаем на ноду на все дочерние ноды
                int newIndex = AddSubTree(newNode, propArr, iterator);

                // Set after the recursion, but it depends only on this node's DocSetting.
                if ( wrapper.IsCheckup )
                    newNode.Override.NodeAppearance.Image = settingImage;
                else
                    newNode.Override.NodeAppearance.Image = wrapper.IsColumn ? fieldImage : docImage;
                
                // Resume after the whole subtree the recursive call consumed.
                iterator = newIndex;
            }
            return iterator;
        }

        
        /// <summary>
        /// Returns false if nothing has been loaded yet or if building the tree throws. Any
        /// exception is logged, not rethrown.
        /// </summary>
        public bool RenderData( UltraTree tree)
        {
            if ( m_settings == null )
                return false;
            
            ClientLogger.Debug("Строим дерево свойств");

            try
            {
                tree.Nodes.Clear();

                UltraTreeNode mainNode = new UltraTreeNode();

                // Example: "true@Budget" gives admin = true and name "Budget".
                string[] array = m_settings[0].Split('@');

                m_userAdmin = array[0].Equals("true", StringComparison.InvariantCultureIgnoreCase );
                m_name = array[1];

                // Entries 1 to 4 form the root record. Its DocSetting uses the document code
                // rather than entry 1.
                mainNode.Text = m_settings[2];

                mainNode.Tag = new DocSetting(m_documentCode, m_documentCode, mainNode.Text, m_settings[4]);
                mainNode.Override.NodeAppearance.Image = AssemblyHandler.GetImage( "document" );

                tree.Nodes.Add(mainNode);

                //начинаем добавлять ноды, начиная с первого элемента списка
                AddSubTree(mainNode, m_settings, 1);

                //показываем все ноды в дереве
                mainNode.Expanded = true;
                return true;
            }
            catch(Exception ex)
            {
                // The tree may be left partly built here, because it was cleared first.
                ClientLogger.Error("Ошибка построения дерева свойств", ex);
            }
            return false;
        }

        /// <summary>
        /// Получаем список свойств документа через web-сервис.
        /// </summary>
        public ServerResult LoadFromWebService()
        {
            try
            {
                ClientLogger.Debug(string.Format( "Получаем свойства документа {0} через Web-сервис ", m_documentCode ));

                ServerGetResult sgr = ServiceWrapper.GetService( SmartClientSettings.ConnectionString );
                // A failed connection result is returned to the caller as is, and the settings
                // stay unchanged.
                if ( !sgr.S )
                    return sgr;

                ServerQueryResult sqr = sgr.Service.GetDocumentSettings( SmartClientSettings.ConnectionString, m_documentCode );
                if (sqr.S)
                {
                    // Only a successful query replaces the list. On a service error the previous
                    // list is kept, while an exception clears it.
                    m_settings = KSPrimary.Misc.UnPackData<List<string>>(sqr.D as byte[]);
                    ClientLogger.Debug(string.Format( "Свойства для {0} получены", m_documentCode));
                }
                else
                    ClientLogger.Error(string.Format( "Ошибка на сервисе при выборке свойств документа {0}.{1}", m_documentCode, sqr.L));

                return sqr;
            }
            catch (Exception ex)
            {
                ClientLogger.Error(string.Format( "Ошибка получения свойств документа {0}]", m_documentCode), ex);
                m_settings = null;
                return ServiceWrapper.GetResultObject( null, ex );
            }
        }
    }
}
