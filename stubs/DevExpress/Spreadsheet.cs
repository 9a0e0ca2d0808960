// Stand-in for DevExpress's spreadsheet (DevExpress.Spreadsheet): workbooks, worksheets and cells
// as the controller uses them, handed on to EPPlus. Cells are addressed "A1" style, worksheets
// from 0. A cell with a date number format reads back as a date.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using OfficeOpenXml;
using OfficeOpenXml.Style;

namespace DevExpress.Office
{
    public enum DocumentUnit
    {
        Document,
        Inch,
        Millimeter,
        Centimeter,
        Point,
    }
}

namespace DevExpress.Spreadsheet
{
    public enum DocumentFormat
    {
        Undefined,
        Xlsx,
        OpenXml = Xlsx,
    }

    public class Workbook : IDisposable
    {
        ExcelPackage package;

        public Workbook()
        {
            package = new ExcelPackage();
            package.Workbook.Worksheets.Add("Sheet1");
            Worksheets = new WorksheetCollection(package.Workbook);
        }

        public WorksheetCollection Worksheets { get; private set; }
        /// <summary>
        /// The unit is stored but never read in this stub, while in DevExpress it sets the unit for
        /// sizes and positions.
        /// </summary>
        public Office.DocumentUnit Unit { get; set; }

        public bool LoadDocument(string fileName)
        {
            // The format is always taken as xlsx here, while DevExpress picks the format from the
            // file name's extension.
            return LoadDocument(fileName, DocumentFormat.Xlsx);
        }

        public bool LoadDocument(string fileName, DocumentFormat format)
        {
            // CheckFormat refuses every format but Xlsx with NotSupportedException, while
            // DevExpress also reads formats such as xls and csv.
            CheckFormat(format);
            var loaded = new ExcelPackage(new MemoryStream(File.ReadAllBytes(fileName)));
            package.Dispose();
            package = loaded;
            Worksheets = new WorksheetCollection(package.Workbook);
            return true;
        }

        public void SaveDocument(string fileName, DocumentFormat format)
        {
            CheckFormat(format);
            File.WriteAllBytes(fileName, package.GetAsByteArray());
        }

        /// <summary>
        /// BeginUpdate and EndUpdate do nothing here, so every change applies at once, while
        /// DevExpress batches the changes made between the two calls.
        /// </summary>
        public void BeginUpdate() { }
        public void EndUpdate() { }

        public void Dispose()
        {
            package.Dispose();
        }

        static void CheckFormat(DocumentFormat format)
        {
            if (format != DocumentFormat.Xlsx) throw new NotSupportedException("only .xlsx workbooks are supported");
        }
    }

    public class WorksheetCollection
    {
        readonly ExcelWorkbook book;

        internal WorksheetCollection(ExcelWorkbook book)
        {
            this.book = book;
        }

        public int Count => book.Worksheets.Count;

        public Worksheet this[int index] => new Worksheet(book.Worksheets.ElementAt(index));

        public Worksheet ActiveWorksheet
        {
            get { return this[book.View.ActiveTab]; }
            set
            {
                int index = book.Worksheets.ToList().IndexOf(value.Inner);
                foreach (ExcelWorksheet ws in book.Worksheets) ws.View.TabSelected = ws == value.Inner;
                book.View.ActiveTab = index;
            }
        }
    }

    public class Worksheet
    {
        internal readonly ExcelWorksheet Inner;

        internal Worksheet(ExcelWorksheet inner)
        {
            Inner = inner;
            Cells = new CellCollection(inner);
            Columns = new ColumnCollection(inner);
        }

        public CellCollection Cells { get; }
        public ColumnCollection Columns { get; }
    }

    public class CellCollection
    {
        readonly ExcelWorksheet ws;

        internal CellCollection(ExcelWorksheet ws)
        {
            this.ws = ws;
        }

        public Cell this[string reference] => new Cell(ws, reference);
    }

    public class ColumnCollection
    {
        readonly ExcelWorksheet ws;

        internal ColumnCollection(ExcelWorksheet ws)
        {
            this.ws = ws;
        }

        // By heading: "A" is the first column, "AA" the 27th.
        public Column this[string heading]
        {
            get
            {
                int index = 0;
                foreach (char ch in heading.Trim().ToUpperInvariant())
                {
                    if (ch < 'A' || ch > 'Z') throw new ArgumentException("not a column heading: " + heading);
                    index = index * 26 + (ch - 'A' + 1);
                }
                return new Column(ws.Column(index));
            }
        }
    }

    public class Column
    {
        readonly ExcelColumn inner;

        internal Column(ExcelColumn inner)
        {
            this.inner = inner;
        }

        public double WidthInCharacters
        {
            get { return inner.Width; }
            set { inner.Width = value; }
        }
    }

    // EPPlus hands out one shared range object per worksheet, so a cell keeps its address and asks
    // for its range on each use.
    public class Cell
    {
        readonly ExcelWorksheet ws;
        readonly string reference;

        internal Cell(ExcelWorksheet ws, string reference)
        {
            this.ws = ws;
            this.reference = reference;
        }

        internal ExcelRange Range => ws.Cells[reference];

        public CellValue Value
        {
            get { return CellValue.Read(Range); }
            set
            {
                object v = value?.Raw;
                Range.Value = v;
                // A date gets a date format when the cell has none, as numbers stand for dates.
                if (v is DateTime d && Range.Style.Numberformat.NumFmtID == 0)
                    Range.Style.Numberformat.Format = d.TimeOfDay == TimeSpan.Zero ? "mm-dd-yy" : "m/d/yy h:mm";
            }
        }

        public string NumberFormat
        {
            get { return Range.Style.Numberformat.Format; }
            set { Range.Style.Numberformat.Format = value; }
        }

        public SpreadsheetFont Font => new SpreadsheetFont(this);
    }

    public class SpreadsheetFont
    {
        readonly Cell cell;

        internal SpreadsheetFont(Cell cell)
        {
            this.cell = cell;
        }

        public bool Bold
        {
            get { return cell.Range.Style.Font.Bold; }
            set { cell.Range.Style.Font.Bold = value; }
        }
    }

    // A cell's value: empty (null), text, a number, a date or a boolean.
    public class CellValue
    {
        internal readonly object Raw;

        CellValue(object raw)
        {
            Raw = raw;
        }

        public static implicit operator CellValue(string value) => new CellValue(value);
        public static implicit operator CellValue(DateTime value) => new CellValue(value);
        public static implicit operator CellValue(double value) => new CellValue(value);
        public static implicit operator CellValue(float value) => new CellValue((double)value);
        public static implicit operator CellValue(decimal value) => new CellValue((double)value);
        public static implicit operator CellValue(long value) => new CellValue((double)value);
        public static implicit operator CellValue(int value) => new CellValue((double)value);
        public static implicit operator CellValue(bool value) => new CellValue(value);

        public bool IsDateTime => Raw is DateTime;

        // A number reads as the date it stands for; anything else as DateTime.MinValue.
        public DateTime DateTimeValue => Raw is DateTime d ? d : Raw is double n ? DateTime.FromOADate(n) : DateTime.MinValue;

        public double NumericValue => Raw is double n ? n : Raw is DateTime d ? d.ToOADate() : Raw is bool b && b ? 1 : 0;

        public override string ToString() => Raw == null ? "" : Convert.ToString(Raw, CultureInfo.CurrentCulture);

        internal static CellValue Read(ExcelRange range)
        {
            object v = range.Value;
            if (v == null || v is string || v is DateTime || v is bool) return new CellValue(v);
            if (v is double || v is int || v is long || v is decimal || v is float || v is short || v is byte)
            {
                double n = Convert.ToDouble(v, CultureInfo.InvariantCulture);
                return IsDateFormat(range.Style.Numberformat) ? new CellValue(DateTime.FromOADate(n)) : new CellValue(n);
            }
            return new CellValue(v.ToString());
        }

        // The built-in date formats, and custom ones with day, year, hour or second parts outside
        // quoted text, brackets and escaped characters.
        static bool IsDateFormat(ExcelNumberFormat format)
        {
            int id = format.NumFmtID;
            if ((id >= 14 && id <= 22) || (id >= 45 && id <= 47)) return true;
            if (id < 164) return false;
            string parts = Regex.Replace(format.Format ?? "", "\"[^\"]*\"|\\[[^\\]]*\\]|\\\\.", "");
            return parts.IndexOfAny("dDyYhHsS".ToCharArray()) >= 0;
        }
    }
}
