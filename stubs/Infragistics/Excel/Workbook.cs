// Stand-in for the workbook model of Infragistics.Excel (Infragistics WinForms): Workbook, Worksheet,
// WorksheetCollection, WorksheetRow, WorksheetRowCollection, WorksheetCell, WorksheetCellCollection,
// WorksheetColumn, WorksheetColumnCollection, IWorksheetCellFormat, IWorkbookFont and
// ExcelDefaultableBoolean. Rows, cells and columns come into being when they are first indexed;
// BIFF8Writer writes the workbook to an .xls file.
using System;
using System.Collections.Generic;

namespace Infragistics.Excel
{
    /// <summary>
    /// Логическое значение формата, которое может быть не задано
    /// </summary>
    public enum ExcelDefaultableBoolean
    {
        Default,
        True,
        False
    }

    /// <summary>
    /// Шрифт формата ячеек
    /// </summary>
    public interface IWorkbookFont
    {
        ExcelDefaultableBoolean Bold { get; set; }
    }

    /// <summary>
    /// Формат ячеек
    /// </summary>
    public interface IWorksheetCellFormat
    {
        IWorkbookFont Font { get; }
    }

    /// <summary>
    /// Книга Excel
    /// </summary>
    public class Workbook
    {
        public Workbook()
        {
            Worksheets = new WorksheetCollection(this);
        }

        /// <summary>
        /// Листы книги
        /// </summary>
        public WorksheetCollection Worksheets { get; private set; }
    }

    /// <summary>
    /// Листы книги
    /// </summary>
    public class WorksheetCollection
    {
        private readonly List<Worksheet> m_sheets = new List<Worksheet>();
        private readonly Workbook m_workbook;

        internal WorksheetCollection(Workbook workbook)
        {
            m_workbook = workbook;
        }

        /// <summary>
        /// Добавить лист с именем
        /// </summary>
        public Worksheet Add(string name)
        {
            if (string.IsNullOrEmpty(name))
                throw new ArgumentException("Не задано имя листа.", "name");
            foreach (Worksheet sheet in m_sheets)
                if (string.Equals(sheet.Name, name, StringComparison.OrdinalIgnoreCase))
                    throw new ArgumentException("Лист с именем '" + name + "' уже есть.", "name");
            Worksheet worksheet = new Worksheet(m_workbook, name);
            m_sheets.Add(worksheet);
            return worksheet;
        }

        internal List<Worksheet> Items
        {
            get { return m_sheets; }
        }
    }

    /// <summary>
    /// Лист книги
    /// </summary>
    public class Worksheet
    {
        internal Worksheet(Workbook workbook, string name)
        {
            Workbook = workbook;
            Name = name;
            Rows = new WorksheetRowCollection();
            Columns = new WorksheetColumnCollection();
        }

        /// <summary>
        /// Строки листа (с нуля)
        /// </summary>
        public WorksheetRowCollection Rows { get; private set; }

        /// <summary>
        /// Колонки листа (с нуля)
        /// </summary>
        public WorksheetColumnCollection Columns { get; private set; }

        internal string Name { get; private set; }

        internal Workbook Workbook { get; private set; }
    }

    /// <summary>
    /// Строки листа
    /// </summary>
    public class WorksheetRowCollection
    {
        private readonly SortedDictionary<int, WorksheetRow> m_rows = new SortedDictionary<int, WorksheetRow>();

        internal WorksheetRowCollection()
        {
        }

        public WorksheetRow this[int index]
        {
            get
            {
                if (index < 0 || index > 65535)
                    throw new ArgumentOutOfRangeException("index");
                WorksheetRow row;
                if (!m_rows.TryGetValue(index, out row))
                {
                    row = new WorksheetRow();
                    m_rows.Add(index, row);
                }
                return row;
            }
        }

        internal SortedDictionary<int, WorksheetRow> Items
        {
            get { return m_rows; }
        }
    }

    /// <summary>
    /// Строка листа
    /// </summary>
    public class WorksheetRow
    {
        internal WorksheetRow()
        {
            Cells = new WorksheetCellCollection();
            CellFormat = new WorksheetCellFormat();
        }

        public WorksheetCellCollection Cells { get; private set; }

        /// <summary>
        /// Формат всех ячеек строки
        /// </summary>
        public IWorksheetCellFormat CellFormat { get; private set; }
    }

    /// <summary>
    /// Ячейки строки листа
    /// </summary>
    public class WorksheetCellCollection
    {
        private readonly SortedDictionary<int, WorksheetCell> m_cells = new SortedDictionary<int, WorksheetCell>();

        internal WorksheetCellCollection()
        {
        }

        public WorksheetCell this[int index]
        {
            get
            {
                if (index < 0 || index > 255)
                    throw new ArgumentOutOfRangeException("index");
                WorksheetCell cell;
                if (!m_cells.TryGetValue(index, out cell))
                {
                    cell = new WorksheetCell();
                    m_cells.Add(index, cell);
                }
                return cell;
            }
        }

        internal SortedDictionary<int, WorksheetCell> Items
        {
            get { return m_cells; }
        }
    }

    /// <summary>
    /// Ячейка листа
    /// </summary>
    public class WorksheetCell
    {
        internal WorksheetCell()
        {
            CellFormat = new WorksheetCellFormat();
        }

        /// <summary>
        /// Значение: строка, число, дата, логическое значение или null
        /// </summary>
        public object Value { get; set; }

        internal WorksheetCellFormat CellFormat { get; private set; }
    }

    /// <summary>
    /// Колонки листа
    /// </summary>
    public class WorksheetColumnCollection
    {
        private readonly SortedDictionary<int, WorksheetColumn> m_columns = new SortedDictionary<int, WorksheetColumn>();

        internal WorksheetColumnCollection()
        {
        }

        public WorksheetColumn this[int index]
        {
            get
            {
                if (index < 0 || index > 255)
                    throw new ArgumentOutOfRangeException("index");
                WorksheetColumn column;
                if (!m_columns.TryGetValue(index, out column))
                {
                    column = new WorksheetColumn();
                    m_columns.Add(index, column);
                }
                return column;
            }
        }

        internal SortedDictionary<int, WorksheetColumn> Items
        {
            get { return m_columns; }
        }
    }

    /// <summary>
    /// Колонка листа
    /// </summary>
    public class WorksheetColumn
    {
        internal WorksheetColumn()
        {
        }

        /// <summary>
        /// Ширина в 1/256 ширины символа
        /// </summary>
        public int Width { get; set; }
    }

    /// <summary>
    /// The format of a row or a cell: for now its font's boldness.
    /// </summary>
    internal class WorksheetCellFormat : IWorksheetCellFormat, IWorkbookFont
    {
        public IWorkbookFont Font
        {
            get { return this; }
        }

        public ExcelDefaultableBoolean Bold { get; set; }
    }
}
