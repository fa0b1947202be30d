using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using Allabex.Repmaker.Document;

namespace Allabex.Repmaker
{
    /// <summary>
    /// Генератор отчетов: заполняет шаблон (ячейки, см. ReportBuilder) данными отчета и пишет отчет
    /// в файл вида reportType (ExportTo). Результат - список имен файлов отчета или одна строка
    /// с кодом ошибки, начинающимся с '#' (текст ошибки - getErrorMessage).
    /// </summary>
    public class Repmaker
    {
        #region Коды ошибок
        private const string ErrorTemplate = "#1";
        private const string ErrorReportType = "#2";
        private const string ErrorWrite = "#3";
        #endregion

        private int m_reportType = ExportTo.create_html;

        /// <summary>
        /// Вид отчета (константа ExportTo)
        /// </summary>
        public int reportType
        {
            get { return m_reportType; }
            set { m_reportType = value; }
        }

        #region Генерация
        /// <summary>
        /// Строит отчет
        /// </summary>
        /// <param name="tmpl">Шаблон (ячейки листов)</param>
        /// <param name="data">Данные отчета (таблицы data, data1, ...)</param>
        /// <param name="par">Параметры отчета (c_nastr: имя и значение)</param>
        /// <param name="path">Папка, в которую пишутся файлы отчета</param>
        /// <param name="path2">Папка, с которой возвращаются имена файлов</param>
        /// <param name="name">Имя шаблона (от него - имена файлов отчета)</param>
        public List<string> ReportGenerate(DataSet tmpl, DataSet data, DataTable par, string path, string path2, string name)
        {
            List<string> result = new List<string>();
            List<ReportSheet> sheets;
            try
            {
                sheets = ReportBuilder.Build(tmpl, data, par);
            }
            catch (Exception ex)
            {
                Logger.Error(string.Format("Ошибка заполнения шаблона {0}", name), ex);
                result.Add(ErrorTemplate);
                return result;
            }

            string baseName = Path.GetFileNameWithoutExtension(name ?? "");
            foreach (char c in Path.GetInvalidFileNameChars())
                baseName = baseName.Replace(c, '_');
            if (baseName.Length == 0)
                baseName = "report";
            baseName += DateTime.Now.ToString("_yyyyMMdd_HHmmss");

            try
            {
                Directory.CreateDirectory(path);
                switch (m_reportType)
                {
                    case ExportTo.create_html:
                        for (int i = 0; i < sheets.Count; i++)
                        {
                            string file = UniqueName(path, sheets.Count > 1 ? baseName + "_" + (i + 1) : baseName, ".htm");
                            HtmlWriter.Write(sheets[i], string.IsNullOrEmpty(sheets[i].Name) ? name : sheets[i].Name, Path.Combine(path, file));
                            result.Add(Path.Combine(path2, file));
                        }
                        break;
                    case ExportTo.create_excel:
                        {
                            string file = UniqueName(path, baseName, ".xls");
                            XlsWriter.Write(sheets, Path.Combine(path, file));
                            result.Add(Path.Combine(path2, file));
                        }
                        break;
                    case ExportTo.create_calc:
                        {
                            string file = UniqueName(path, baseName, ".ods");
                            OdsWriter.Write(sheets, Path.Combine(path, file));
                            result.Add(Path.Combine(path2, file));
                        }
                        break;
                    default:
                        Logger.Error(string.Format("Неизвестный вид отчета {0}", m_reportType));
                        result.Add(ErrorReportType);
                        return result;
                }
            }
            catch (Exception ex)
            {
                Logger.Error(string.Format("Ошибка записи отчета в папку {0}", path), ex);
                result.Clear();
                result.Add(ErrorWrite);
            }
            return result;
        }

        /// <summary>
        /// Имя файла, которого еще нет в папке: имя_2, имя_3... при совпадении
        /// </summary>
        private static string UniqueName(string path, string baseName, string extension)
        {
            string file = baseName + extension;
            for (int n = 2; File.Exists(Path.Combine(path, file)); n++)
                file = baseName + "_" + n + extension;
            return file;
        }
        #endregion

        /// <summary>
        /// Текст ошибки по ее коду из результата ReportGenerate
        /// </summary>
        public string getErrorMessage(string code)
        {
            switch (code)
            {
                case ErrorTemplate:
                    return "Шаблон отчета пуст или имеет неверный формат";
                case ErrorReportType:
                    return "Неизвестный формат генерируемого отчета";
                case ErrorWrite:
                    return "Не удалось записать файл отчета";
                default:
                    return string.Format("Ошибка генерации отчета ({0})", code);
            }
        }
    }
}
