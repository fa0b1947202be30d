/*
 * Loads a name-to-UID user list from the web service and binds it to a ComboBox for choosing a
 * user. LoadUsers records whether selects count as users, then calls LoadFromWebService, which
 * unpacks the rows into the map and sets Loaded. Init then fills the combo from the map and
 * selects its first entry. ComboIndexChanged and SelectCurrentUser keep the current name in step
 * with the combo, and CurrentUid turns that name into its UID.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.KSCommon;
using VALSANO.Web.SmartBudget.KSPrimary;
using KSCommon.Services;

namespace VALSANO.Web.SmartBudget.Settings
{
  public class DocumentSettingsUsers
  {
    /// <summary>
    /// Maps each user name (row element 0) to its UID (row element 1); the combo shows the keys.
    /// </summary>
    private readonly Dictionary<string,string> m_usersList;
    private string m_currentUser = "";
    private ComboBox m_usersCombo;
    private bool m_getSelects;
    private bool m_loaded;

    /// <summary>
    /// Ctor
    /// </summary>
    public DocumentSettingsUsers()
    {
      m_usersList = new Dictionary<string, string>();
    }

    /// <summary>
    /// Загружены ли пользователи
    /// </summary>
    public bool Loaded
    {
      get { return m_loaded; }
    }

    /// <summary>
    /// UID текущего пользователя
    /// </summary>  
    public string CurrentUid
    {
      get 
      {
        // The current name always comes from combo items built from the map's keys, so the lookup
        // finds it; with no selection the literal string "NULL" is returned.
        return !string.IsNullOrEmpty(m_currentUser) ? m_usersList[m_currentUser] : "NULL";
      }
    }

    /// <summary>
    /// Получаем список пользователей.
    /// </summary>
    public ServerResult LoadUsers(bool getSelectsAsUsers)
    {
      // Stored for LoadFromWebService, which passes it to GetUserList.
      m_getSelects = getSelectsAsUsers;
      try
      {
        ClientLogger.Debug("Получаем список пользователей.");
        var sr = LoadFromWebService();
        if(!sr.S)
        {
          ClientLogger.Error("Ошибка на сервисе при получении списка пользователей." + sr.L);
        }
        return sr;
      }
      catch(Exception ex)
      {
        ClientLogger.Error("Ошибка получения списка пользователей.",ex);
        return ServiceWrapper.GetResultObject(null, ex);
      }
    }

    /// <summary>
    /// Изменился элемент списка
    /// </summary>
    public void ComboIndexChanged()
    {
      // Needs Init to have run and a selected index of zero or more.
      m_currentUser = m_usersCombo.Items[m_usersCombo.SelectedIndex].ToString();
    }

    /// <summary>
    /// Инициализирует список имен пользователей 
    /// </summary>   
    public void Init(ComboBox combo)
    {
      m_usersCombo = combo;

      m_usersCombo.Items.Clear();

      foreach (var kvp in m_usersList)
      {
        m_usersCombo.Items.Add(kvp.Key);
      }

      // An empty map leaves the combo empty and the current user unchanged.
      if (combo.Items.Count <= 0) return;

      m_usersCombo.SelectedIndex = 0;
      m_currentUser = m_usersCombo.Items[m_usersCombo.SelectedIndex].ToString();
    }

    /// <summary>
    /// Возвращает список UID пользователей
    /// </summary>    
    public string[] GetUidArray()
    {
      // UIDs come out in the map's enumeration order, one per user.
      var array = new string[m_usersList.Count];
      var k = 0;
      foreach(var kvp in m_usersList)
      {
        array[k] = kvp.Value;
        k++;
      }
      return array;
    }

    /// <summary>
    /// Возвращает UID пользователя по его имени
    /// </summary>    
    public string GetUidByUserName(string userName)
    {
      return m_usersList.ContainsKey(userName) ? m_usersList[userName] : null;
    }

    /// <summary>
    /// Перечитать
    /// </summary>
    public void Invalidate()
    {
      m_usersCombo.Invalidate();
    }

    /// <summary>
    /// Выбираем текущего пользователя
    /// </summary>
    public void SelectCurrentUser()
    {
      var index = m_usersCombo.Items.IndexOf(SmartClientSettings.UserName);
      if (index >= 0)
      {
        // If the configured user name is not in the list, the selection stays as it was.
        m_usersCombo.SelectedIndex = index;
      }
    }

    /// <summary>
    /// Получить список пользователей с сервера 
    /// </summary>
    public ServerResult LoadFromWebService()
    {
      try
      {
        var service = ServiceWrapper.GetService(SmartClientSettings.ConnectionString);
        // A failed service lookup returns its own result unchanged.
        if(!service.S) return service;
       
        var sr = service.Service.GetUserList(SmartClientSettings.ConnectionString, m_getSelects);
        if(!sr.S)
        {
          ClientLogger.Error(string.Format("Ошибка на сервисе при получении списка пользователей. {0}",sr.L));
          return sr;
        }
        var data = Misc.UnPackData<string[][]>(sr.D as byte[]);
        if (data == null)
        {
          ClientLogger.Error("Список пользователей == null.");
          sr.S = false;
          sr.L = "Список пользователей == null.";
          sr.U = "Не определен список пользователей.";
          sr.D = null;
          return sr;
        }
        // Cleared only after valid data arrives, so a failed call keeps the previous list.
        m_usersList.Clear();
        foreach(var array in data)
        {
          // Each row needs at least two elements; a repeated name makes Add throw, which the catch
          // below turns into an error result, leaving the map partly filled and Loaded unchanged.
          m_usersList.Add(array[0], array[1]);
        }

        // Always true here, since failures returned earlier.
        m_loaded = sr.S;
        return sr;
      }
      catch (Exception ex)
      {
        ClientLogger.Error("Ошибка получения списка пользователей",ex);
        return ServiceWrapper.GetResultObject(null, ex);
      }
    }
  }
}
