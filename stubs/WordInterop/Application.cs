// Stand-in for the Word COM interop assembly Microsoft.Office.Interop.Word (ApplicationClass,
// Documents, Document), through which the client's FormTransferDocumets opens a protocol in Word.
// Word is a host program that can't be had here: the stand-in application hands each document it
// opens to the program the system opens such files with (the desktop's file handler).
using System.Diagnostics;
using System.IO;

namespace Microsoft.Office.Interop.Word
{
    /// <summary>
    /// Приложение Word
    /// </summary>
    public interface Application
    {
        /// <summary>
        /// Окно приложения видно пользователю
        /// </summary>
        bool Visible { get; set; }

        /// <summary>
        /// Открытые документы
        /// </summary>
        Documents Documents { get; }
    }

    /// <summary>
    /// Новый экземпляр приложения Word
    /// </summary>
    public class ApplicationClass : Application
    {
        private readonly DocumentsClass m_documents;

        public ApplicationClass()
        {
            m_documents = new DocumentsClass(this);
        }

        public bool Visible { get; set; }

        public Documents Documents
        {
            get { return m_documents; }
        }
    }

    /// <summary>
    /// Документы приложения
    /// </summary>
    public interface Documents
    {
        /// <summary>
        /// Открывает документ из файла (необязательные параметры - Type.Missing)
        /// </summary>
        Document Open(object FileName, object ConfirmConversions, object ReadOnly, object AddToRecentFiles,
                      object PasswordDocument, object PasswordTemplate, object Revert, object WritePasswordDocument,
                      object WritePasswordTemplate, object Format, object Encoding, object Visible,
                      object OpenAndRepair, object DocumentDirection, object NoEncodingDialog, object XMLTransform);
    }

    /// <summary>
    /// Документ Word
    /// </summary>
    public interface Document
    {
    }

    internal class DocumentsClass : Documents
    {
        private readonly ApplicationClass m_application;

        internal DocumentsClass(ApplicationClass application)
        {
            m_application = application;
        }

        /// <summary>
        /// Документ видимого приложения открывается программой, которой система открывает такие
        /// файлы
        /// </summary>
        public Document Open(object FileName, object ConfirmConversions, object ReadOnly, object AddToRecentFiles,
                             object PasswordDocument, object PasswordTemplate, object Revert, object WritePasswordDocument,
                             object WritePasswordTemplate, object Format, object Encoding, object Visible,
                             object OpenAndRepair, object DocumentDirection, object NoEncodingDialog, object XMLTransform)
        {
            string fileName = (string)FileName;
            if (!File.Exists(fileName))
                throw new FileNotFoundException("Файл документа не найден", fileName);
            if (m_application.Visible)
            {
                // xdg-open, the desktop's file handler, started itself: Mono's shell execution of a
                // document finds it but does not run it.
                ProcessStartInfo info = new ProcessStartInfo("xdg-open", "\"" + Path.GetFullPath(fileName) + "\"");
                info.UseShellExecute = false;
                using (Process.Start(info))
                {
                }
            }
            return new DocumentClass();
        }
    }

    internal class DocumentClass : Document
    {
    }
}
