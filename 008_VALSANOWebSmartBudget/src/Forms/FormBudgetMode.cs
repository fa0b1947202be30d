/*
 * Edits a host document's budget account and correction values in a dialog. The constructor
 * records which alias and field to use. Load starts an asynchronous schema load, and when it
 * finishes a BudgetModeDocument is built, drawn into docPanel and filled from the host values. The
 * Save tool copies both values back to the host before closing, and closing the form stores its
 * bounds.
 */
namespace VALSANO.Web.SmartBudget.Forms
{
  using System;
  using System.Data;
  using System.Drawing;
  using System.Windows.Forms;

  using Classes;
  using DocumentClasses;
  using Interfaces;
  using KSBase;
  using KSCommon;
  using Infragistics.Win.UltraWinToolbars;
  using Service;
  using Infragistics.Win.UltraWinTree;
  using Infragistics.Win;

  public partial class FormBudgetMode : BoundsStorableForm
  {
    private readonly StatusBarManager m_statusmanager;
    private readonly IDocument m_document;
    private readonly string m_alias;
    private readonly string m_field;

    private BudgetModeDocument m_budgetDocument;

    public FormBudgetMode(IDocument doc, string[] args)
    {
      ClientLogger.Debug("Создание экземпляра формы счет бюджета");

      if (doc == null)
        throw new ArgumentNullException("doc", "Передан неинициализированный документ в форму редактирования счета бюджета");

      InitializeComponent();
      m_document = doc;
      // args[0] names the account field and defaults to "baccount"; args[1] is an alias key
      // resolved through the host schema and defaults to "1".
      m_field = args == null || args.Length < 1 ? "baccount" : args[0];
      m_alias = args == null || args.Length < 2 ? doc.Schema.ResolveAlias("1") : doc.Schema.ResolveAlias(args[1]);

      m_statusmanager = new StatusBarManager(statusBar, null);
    }

    private void FormBudgetMode_Load(object sender, System.EventArgs e)
    {
      BudgetModeSchema schema = new BudgetModeSchema();

      ObjectManager manager = ObjectManager.PrepareManager(schema);
      // A null manager leaves m_budgetDocument unset, so the Save tool later writes nothing.
      if (manager == null)
        return;

      manager.Loaded += schema_OnLoaded;
      manager.LoadAsync();

      m_statusmanager.StartProgress("Загрузка схемы", false);
      m_statusmanager.ShowProgress = true;
    }

    private void schema_OnLoaded(ILoadResult managedObject, object data)
    {
      m_statusmanager.ShowProgress = false;

      // When ShowErrMsg returns true the method stops here and m_budgetDocument stays null.
      if (CommonUtils.ShowErrMsg(managedObject, "Ошибка загрузки схемы счета бюджета"))
        return;

      m_budgetDocument = new BudgetModeDocument(managedObject as BudgetModeSchema, "-1", null);

      m_budgetDocument.Init();
      m_budgetDocument.Draw(docPanel, ultraToolTipManager, true);

      // Fits the window to docPanel by adding the frame size (Size minus ClientSize) back onto the
      // panel size, plus 40 extra pixels of height; for example, a 447-wide panel with an 8-pixel
      // frame gives a width of 455.
      Size = new Size(docPanel.Width + Size.Width - ClientSize.Width, docPanel.Height + Size.Height - ClientSize.Height + 40);

      // The correction value always comes from the fixed "bcorr" field under the same alias,
      // whatever field args selected.
      string account = m_document.GetText(new DataCoordinates(m_alias, m_field));
      string kkr = m_document.GetText(new DataCoordinates(m_alias, "bcorr"));
      m_budgetDocument.FillDocument(account, kkr);
    }

    private void utm_ToolClick(object sender, ToolClickEventArgs e)
    {
      switch (e.Tool.Key)
      {
        case "saveTool":
          SaveBudgetMode();
          Close();
          return;
        case "quitTool":
          Close();
          return;
        default:
          return;
      }
    }

    private void SaveBudgetMode()
    {
      if (m_budgetDocument == null)
        return;

      ColumnDescription account = null;
      // Takes the first control whose ObjCode matches, ignoring case; if none matches, account
      // stays null.
      foreach (ColumnDescription description in m_budgetDocument.Schema.ControlsList)
      {
        if (!description.ObjCode.Equals("column_doc_budg_account", StringComparison.InvariantCultureIgnoreCase))
          continue;
        account = description;
        break;
      }

      ColumnDescription kkr = null;
      foreach (ColumnDescription description in m_budgetDocument.Schema.ControlsList)
      {
        if (!description.ObjCode.Equals("column_doc_budg_ccorr", StringComparison.InvariantCultureIgnoreCase))
          continue;
        kkr = description;
        break;
      }

      object value = null;
      if (account != null)
        value = m_budgetDocument.GetValue(new DataCoordinates(account.Alias, account.FieldKey));
      // SetValue runs even when no column was found, which writes null into the host field.
      m_document.SetValue(new DataCoordinates(m_alias, m_field), value);

      value = null;
      if (kkr != null)
        value = m_budgetDocument.GetValue(new DataCoordinates(kkr.Alias, kkr.FieldKey));
      m_document.SetValue(new DataCoordinates(m_alias, "bcorr"), value);
    }

    private void FormBudgetMode_FormClosing(object sender, FormClosingEventArgs e)
    {
      SaveBounds();
    }
  }
}
