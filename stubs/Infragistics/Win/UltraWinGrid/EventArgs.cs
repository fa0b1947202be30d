// Stand-in for the event arguments and delegates of Infragistics.Win.UltraWinGrid (Infragistics
// WinForms) that the client's handlers take: CellEventArgs, InitializeRowEventArgs,
// DoubleClickRowEventArgs and DoubleClickCellEventArgs.
using System;

namespace Infragistics.Win.UltraWinGrid
{
    /// <summary>
    /// Аргументы события ячейки
    /// </summary>
    public class CellEventArgs : EventArgs
    {
        internal CellEventArgs(UltraGridCell cell)
        {
            Cell = cell;
        }

        /// <summary>
        /// Ячейка, с которой произошло событие
        /// </summary>
        public UltraGridCell Cell { get; private set; }
    }

    public delegate void CellEventHandler(object sender, CellEventArgs e);

    /// <summary>
    /// Аргументы события инициализации строки
    /// </summary>
    public class InitializeRowEventArgs : EventArgs
    {
        internal InitializeRowEventArgs(UltraGridRow row, bool reInitialize)
        {
            Row = row;
            ReInitialize = reInitialize;
        }

        /// <summary>
        /// Инициализируемая строка
        /// </summary>
        public UltraGridRow Row { get; private set; }

        /// <summary>
        /// true - строка инициализируется повторно (изменились ее данные)
        /// </summary>
        public bool ReInitialize { get; private set; }
    }

    public delegate void InitializeRowEventHandler(object sender, InitializeRowEventArgs e);

    /// <summary>
    /// Аргументы двойного щелчка по строке
    /// </summary>
    public class DoubleClickRowEventArgs : EventArgs
    {
        internal DoubleClickRowEventArgs(UltraGridRow row)
        {
            Row = row;
        }

        internal UltraGridRow Row { get; private set; }
    }

    public delegate void DoubleClickRowEventHandler(object sender, DoubleClickRowEventArgs e);

    /// <summary>
    /// Аргументы двойного щелчка по ячейке
    /// </summary>
    public class DoubleClickCellEventArgs : EventArgs
    {
        internal DoubleClickCellEventArgs(UltraGridCell cell)
        {
            Cell = cell;
        }

        internal UltraGridCell Cell { get; private set; }
    }

    public delegate void DoubleClickCellEventHandler(object sender, DoubleClickCellEventArgs e);
}
