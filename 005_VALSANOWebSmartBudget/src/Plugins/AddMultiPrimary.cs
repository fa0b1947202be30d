/*
 * Plugin that creates one primary document for each file the user picks in FormMultiPrimary and
 * adds each one to the calling document list. After the dialog returns OK with a file list, it
 * uses the list's schema if that is a PrimaryDocumentSchema, or else builds and loads a new one.
 * For each file it initialises a new document, fills filename, note, date and linkdoc through a
 * shared coordinate object, saves the document locally and appends it to the list. Cancel or a
 * null file list ends without changes.
 */
using System;

using System.Windows.Forms;
using VALSANO.Web.SmartBudget.Classes;
using VALSANO.Web.SmartBudget.DocumentClasses;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.Service;
using VALSANO.Web.SmartBudget.Forms;

namespace VALSANO.Web.SmartBudget.Plugins
{
    [VALSANO.Web.SmartBudget.KSBase.CallParameters( "DOC_LIST" )]
    /// <summary>
    /// Плагин создание первичных документов по нескольким файлам.
    /// </summary>
	public class AddMultiPrimary : VALSANO.Web.SmartBudget.KSBase.IPluginInterface
	{
        public object Execute(object[] callParameters)
        {
            PluginUtils.CheckCallParameters(callParameters, 1);

            FormMultiPrimary frm = new FormMultiPrimary();
            if ( frm.ShowDialog() != DialogResult.OK )
                return null;

            string[] files = frm.FileNames;
            string comment = frm.Comment;

            if ( files == null )
                return null;

            ClientLogger.Debug( string.Format( "Создаем {0} первичных документов.", files.Length ) );

            DocumentList docList = (DocumentList)callParameters[0];
            PrimaryDocumentSchema schema = docList.Schema as PrimaryDocumentSchema;
            if ( schema == null )
            {
                ClientLogger.Debug( "Загружаем схему первичного документа." );
                schema = new PrimaryDocumentSchema();
                // If the list's schema is some other type, a new schema is created and loaded with
                // a progress display, but only when a manager can be prepared for it.
                ObjectManager manager = ObjectManager.PrepareManager( schema );
                if ( manager != null )
                    manager.LoadWithProgress();
            }

            // One coordinate object is reused for every file. Only its Field changes between
            // SetValue calls, so the table resolved from alias "1" stays fixed.
            DataCoordinates dc = new DataCoordinates( schema.ResolveAlias("1"), "" );
            foreach(string file in files)
            {
                // Each document is initialised before its values are set and saved locally before
                // it is added to the list.
                Document doc = new Document( schema, "0", docList );
                doc.Init();

                dc.Field = "filename";
                doc.SetValue( dc, file );
                dc.Field = "note";
                doc.SetValue( dc, comment );
                dc.Field = "date";
                doc.SetValue( dc, DateTime.Now );
                // The document the files belong to: the (first) document of the primary list
                dc.Field = "linkdoc";
                doc.SetValue( dc, docList.Link );
                doc.SaveToLocal();

                doc.AddToList();
            }

            return null;
        }
	}
}
