/*
 * Drives Excel from the client in two ways. The constructor runs a report generator through a
 * native export, and OpenFile checks a path, attaches to a running Excel or starts a new one, then
 * shows it and opens the workbook. Failures inside either are logged through ClientLogger.
 * OpenFile also shows a warning box and returns null, while a missing name or file throws before
 * any Excel work.
 */
using System;
using System.Windows.Forms;
using System.IO;
using Excel = Microsoft.Office.Interop.Excel;
using System.Runtime.InteropServices;

namespace VALSANO.Web.SmartBudget.KSBase
{
    #region Класс генератора отчетов

    public class ExcelWrapper
    {
        /// <summary>
        /// The bool result is ignored by the constructor, so only exceptions, such as a missing DLL
        /// or entry point, reach the log.
        /// </summary>
        [DllImport("XCrypt10.ocx", EntryPoint = "RunExcel")]
        private static extern bool RunExcel(string xlPath, string iniPath);

        public ExcelWrapper(string repmaker, string ini)
        {
            try
            {
                RunExcel(repmaker, ini);
            }
            catch (Exception ex)
            {
                ClientLogger.Error("Ошибка во время генерации отчетов в Excel", ex);
            }
        }

        /// <summary>
        /// Открываем файл Excel-я
        /// </summary>
        /// <param name="fileName">Имя открываемого файла</param>
        /// <returns>Ссылку на открытый в Excel-е файл для Excel-я, при ошибке NULL</returns>
        public static Excel.Application OpenFile(string fileName)
        {
            // A null or empty name both throw ArgumentNullException, before anything is logged.
            if (fileName == null || fileName == "")
            {
                throw new ArgumentNullException("fileName", "Не задано имя файла, открываемого в Excel");
            }
            if (!File.Exists(fileName))
            {
                throw new FileNotFoundException("Файл, который необходимо открыть в Excel не найден", fileName);
            }
            ClientLogger.Debug(String.Format("Открываем файл {0} в Excel", fileName));
            try
            {
                Excel.Application xl;
                try
                {
                    // GetActiveObject throws when no Excel instance is registered, so the catch
                    // below, not the null check, starts a new instance in that case.
                    object obj = Marshal.GetActiveObject("Excel.Application");
                    if (obj == null)
                    {
                        xl = new Excel.ApplicationClass();
                    }
                    else
                    {
                        xl = (Excel.Application)obj;
                    }
                }
                catch
                {
                    xl = new Excel.ApplicationClass();
                }
                xl.Visible = true;
                // Type.Missing passes defaults for the 14 optional Open parameters after the file
                // name.
                xl.Workbooks.Open(fileName, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing,
                                  Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing,
                                  Type.Missing, Type.Missing, Type.Missing);
                return xl;
            }
            catch (Exception ex)
            {
                ClientLogger.Error("Ошибка при попытке открыть файл в Excel", ex);
                MessageBox.Show("Не удалось открыть файл в Excel", "Внимание", MessageBoxButtons.OK,
                                MessageBoxIcon.Exclamation);
                return null;
            }
        }
    }

    #endregion
}
