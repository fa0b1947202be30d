// Stand-in for the Excel COM interop assembly Microsoft.Office.Interop.Excel (Application,
// ApplicationClass, Workbooks, Workbook), through which the client's ExcelWrapper opens files in
// Excel. Excel is a host program that can't be had here: the stand-in application hands each
// workbook it opens to the program the system opens such files with (the desktop's file handler).
using System.Diagnostics;
using System.IO;

namespace Microsoft.Office.Interop.Excel
{
    /// <summary>
    /// Приложение Excel
    /// </summary>
    public interface Application
    {
        /// <summary>
        /// Окно приложения видно пользователю
        /// </summary>
        bool Visible { get; set; }

        /// <summary>
        /// Открытые книги
        /// </summary>
        Workbooks Workbooks { get; }
    }

    /// <summary>
    /// Новый экземпляр приложения Excel
    /// </summary>
    public class ApplicationClass : Application
    {
        private readonly WorkbooksClass m_workbooks;

        public ApplicationClass()
        {
            m_workbooks = new WorkbooksClass(this);
        }

        public bool Visible { get; set; }

        public Workbooks Workbooks
        {
            get { return m_workbooks; }
        }
    }

    /// <summary>
    /// Книги приложения
    /// </summary>
    public interface Workbooks
    {
        /// <summary>
        /// Открывает книгу из файла (необязательные параметры - Type.Missing)
        /// </summary>
        Workbook Open(string Filename, object UpdateLinks, object ReadOnly, object Format, object Password,
                      object WriteResPassword, object IgnoreReadOnlyRecommended, object Origin, object Delimiter,
                      object Editable, object Notify, object Converter, object AddToMru, object Local,
                      object CorruptLoad);
    }

    /// <summary>
    /// Книга Excel
    /// </summary>
    public interface Workbook
    {
    }

    internal class WorkbooksClass : Workbooks
    {
        private readonly ApplicationClass m_application;

        internal WorkbooksClass(ApplicationClass application)
        {
            m_application = application;
        }

        /// <summary>
        /// Книга видимого приложения открывается программой, которой система открывает такие файлы
        /// </summary>
        public Workbook Open(string Filename, object UpdateLinks, object ReadOnly, object Format, object Password,
                             object WriteResPassword, object IgnoreReadOnlyRecommended, object Origin, object Delimiter,
                             object Editable, object Notify, object Converter, object AddToMru, object Local,
                             object CorruptLoad)
        {
            if (!File.Exists(Filename))
                throw new FileNotFoundException("Файл книги не найден", Filename);
            if (m_application.Visible)
            {
                // xdg-open, the desktop's file handler, started itself: Mono's shell execution of a
                // document finds it but does not run it.
                ProcessStartInfo info = new ProcessStartInfo("xdg-open", "\"" + Path.GetFullPath(Filename) + "\"");
                info.UseShellExecute = false;
                using (Process.Start(info))
                {
                }
            }
            return new WorkbookClass();
        }
    }

    internal class WorkbookClass : Workbook
    {
    }
}
