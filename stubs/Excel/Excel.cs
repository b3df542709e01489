// A stand-in for Excel's interop assembly, written from the Creator's calls (LockitHelper). Excel
// is a host program and is not rebuilt: this keeps workbooks, sheets and cells in memory, and
// reads no workbook files.
using System;
using System.Collections.Generic;

namespace Microsoft.Office.Interop.Excel
{
    public enum XlWindowState
    {
        xlMaximized
    }

    public enum XlLineStyle
    {
        xlContinuous
    }

    public class Application
    {
        public Workbooks Workbooks { get; } = new Workbooks();
        public bool Visible { get; set; }
        public XlWindowState WindowState { get; set; }
    }

    public class Workbooks
    {
        public Workbook Add()
        {
            return new Workbook();
        }

        public Workbook Open(string filename)
        {
            throw new NotSupportedException("The Excel stand-in reads no workbook files: " + filename);
        }
    }

    public class Workbook
    {
        public Workbook()
        {
            Sheets = new Sheets(this);
            ActiveSheet = Sheets.Add(Type.Missing, Type.Missing, Type.Missing, Type.Missing);
        }

        public Worksheet ActiveSheet { get; internal set; }
        public Sheets Sheets { get; }

        public void Close(bool saveChanges)
        {
            Sheets.Clear();
            ActiveSheet = null;
        }
    }

    public class Sheets
    {
        readonly Workbook Workbook;
        readonly List<Worksheet> SheetList = new List<Worksheet>();
        int NumCreated;

        internal Sheets(Workbook workbook)
        {
            Workbook = workbook;
        }

        public int Count { get { return SheetList.Count; } }

        /// <summary>
        /// One-based, as in Excel.
        /// </summary>
        public Worksheet this[int index] { get { return SheetList[index - 1]; } }

        /// <summary>
        /// Adds a sheet after After when it is a sheet of this workbook, else at the end. Before,
        /// Count and Type are not used.
        /// </summary>
        public Worksheet Add(object Before, object After, object Count, object Type)
        {
            var sheet = new Worksheet(Workbook, "Sheet" + ++NumCreated);
            int index = SheetList.IndexOf(After as Worksheet);
            SheetList.Insert(index == -1 ? SheetList.Count : index + 1, sheet);
            return sheet;
        }

        internal void Clear()
        {
            SheetList.Clear();
        }
    }

    public class Worksheet
    {
        readonly Workbook Workbook;
        readonly Dictionary<Tuple<int, int>, Range> RangeMap = new Dictionary<Tuple<int, int>, Range>();

        internal Worksheet(Workbook workbook, string name)
        {
            Workbook = workbook;
            Name = name;
            Cells = Columns = GetRange(0, 0);
        }

        public string Name { get; set; }
        public Range Cells { get; }
        public Range Columns { get; }

        public void Activate()
        {
            Workbook.ActiveSheet = this;
        }

        /// <summary>
        /// Row or column 0 stands for all of them, so (0, 2) is column B and (3, 0) is row 3.
        /// </summary>
        internal Range GetRange(int row, int column)
        {
            var key = Tuple.Create(row, column);
            Range range;
            if (!RangeMap.TryGetValue(key, out range))
            {
                range = new Range(this, row, column);
                RangeMap[key] = range;
            }
            return range;
        }
    }

    public class Range
    {
        readonly Worksheet Worksheet;
        readonly int Row;
        readonly int Column;

        internal Range(Worksheet worksheet, int row, int column)
        {
            Worksheet = worksheet;
            Row = row;
            Column = column;
        }

        /// <summary>
        /// On the sheet's Columns this is a column; within a row it is a cell of that row.
        /// </summary>
        public dynamic this[int index]
        {
            get { return Worksheet.GetRange(Row, index); }
        }

        /// <summary>
        /// Setting a cell sets its Value, as Excel does.
        /// </summary>
        public dynamic this[int row, int column]
        {
            get { return Worksheet.GetRange(row, column); }
            set { Worksheet.GetRange(row, column).Value = value; }
        }

        public object Value { get; set; }
        public double ColumnWidth { get; set; }
        public bool WrapText { get; set; }
        public Interior Interior { get; } = new Interior();
        public Borders Borders { get; } = new Borders();
        public Font Font { get; } = new Font();
        public Range EntireRow { get { return Worksheet.GetRange(Row, 0); } }
    }

    public class Interior
    {
        public object Color { get; set; }
    }

    public class Borders
    {
        public XlLineStyle LineStyle { get; set; }
        public object Weight { get; set; }
        public object Color { get; set; }
    }

    public class Font
    {
        public bool Bold { get; set; }
    }
}
