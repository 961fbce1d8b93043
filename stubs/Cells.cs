// Stand-in for the paid Aspose.Cells library: only the types and members that
// Pelleren.Web.AsposeInterface calls, each handing the work on to ClosedXML. Indices are
// 0-based, as the callers use them. No licence is ever accepted, so every saved workbook
// carries an "Evaluation Warning" sheet.
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using ClosedXML.Excel;

namespace Aspose.Cells
{
    public enum FileFormatType { Xlsx }
    public enum SaveFormat { Xlsx }
    public enum PasteType { Formats }
    public enum TextAlignmentType { Center, Right }
    public enum BorderType { LeftBorder, RightBorder, TopBorder, BottomBorder }
    public enum CellBorderType { Thin }
    public enum BackgroundType { Solid }

    /// <summary>
    /// Reads the licence it is given and never accepts it: no vendor's signature can be checked
    /// here, so the library stays unlicensed.
    /// </summary>
    public class License
    {
        public void SetLicense(Stream stream)
        {
            new StreamReader(stream).ReadToEnd();
        }
    }

    public class Workbook
    {
        internal readonly XLWorkbook Book;

        /// <summary>
        /// Worksheets in order; Worksheets[0] is the first.
        /// </summary>
        public List<Worksheet> Worksheets { get; }

        /// <summary>
        /// A new workbook with one empty worksheet.
        /// </summary>
        public Workbook(FileFormatType format)
        {
            Book = new XLWorkbook();
            Book.AddWorksheet("Sheet1");
            Worksheets = Book.Worksheets.Select(s => new Worksheet(this, s)).ToList();
        }

        /// <summary>
        /// Opens an .xlsx file.
        /// </summary>
        public Workbook(string fileName)
        {
            Book = new XLWorkbook(fileName);
            Worksheets = Book.Worksheets.Select(s => new Worksheet(this, s)).ToList();
        }

        private bool formulasCalculated;

        /// <summary>
        /// Computes every formula, and has Save write their values into the file.
        /// </summary>
        public void CalculateFormula()
        {
            Book.RecalculateAllFormulas();
            formulasCalculated = true;
        }

        public void Save(string fileName, SaveFormat format)
        {
            Save(fileName);
        }

        /// <summary>
        /// Saves as .xlsx. Unlicensed, a last sheet "Evaluation Warning" says so.
        /// </summary>
        public void Save(string fileName)
        {
            if (!Book.Worksheets.Contains("Evaluation Warning"))
                Book.AddWorksheet("Evaluation Warning").Cell(1, 1).Value = "Evaluation only: this file was made without a licence.";
            Book.SaveAs(fileName, new SaveOptions { EvaluateFormulasBeforeSaving = formulasCalculated });
        }
    }

    public class Worksheet
    {
        internal readonly IXLWorksheet Sheet;

        internal Worksheet(Workbook workbook, IXLWorksheet sheet)
        {
            Workbook = workbook;
            Sheet = sheet;
            Cells = new Cells(sheet);
            Comments = new CommentCollection(sheet);
            Pictures = new PictureCollection(sheet);
        }

        public Workbook Workbook { get; }
        public Cells Cells { get; }
        public CommentCollection Comments { get; }
        public PictureCollection Pictures { get; }

        public string Name
        {
            get { return Sheet.Name; }
            set { Sheet.Name = value; }
        }

        public bool IsGridlinesVisible
        {
            get { return Sheet.ShowGridLines; }
            set { Sheet.ShowGridLines = value; }
        }

        public void AutoFitColumns()
        {
            Sheet.Columns().AdjustToContents();
        }

        public void AutoFitRows()
        {
            Sheet.Rows().AdjustToContents();
        }
    }

    public class Cells
    {
        private readonly IXLWorksheet sheet;

        internal Cells(IXLWorksheet sheet)
        {
            this.sheet = sheet;
        }

        public Cell this[int row, int column]
        {
            get { return new Cell(sheet.Cell(row + 1, column + 1)); }
        }

        /// <summary>
        /// Last row with anything in it (value, note or style); -1 when the sheet is empty.
        /// </summary>
        public int MaxRow
        {
            get { return (sheet.LastRowUsed(XLCellsUsedOptions.All)?.RowNumber() ?? 0) - 1; }
        }

        /// <summary>
        /// Last row holding a value; -1 when there is none.
        /// </summary>
        public int MaxDataRow
        {
            get { return (sheet.LastRowUsed(XLCellsUsedOptions.Contents)?.RowNumber() ?? 0) - 1; }
        }

        /// <summary>
        /// Last column holding a value; -1 when there is none.
        /// </summary>
        public int MaxDataColumn
        {
            get { return (sheet.LastColumnUsed(XLCellsUsedOptions.Contents)?.ColumnNumber() ?? 0) - 1; }
        }

        /// <summary>
        /// Row height in points.
        /// </summary>
        public void SetRowHeight(int row, double height)
        {
            sheet.Row(row + 1).Height = height;
        }

        public void Merge(int firstRow, int firstColumn, int totalRows, int totalColumns)
        {
            sheet.Range(firstRow + 1, firstColumn + 1, firstRow + totalRows, firstColumn + totalColumns).Merge();
        }

        /// <summary>
        /// Inserts an empty, unformatted row at row; that row and those below it, with their notes,
        /// move down.
        /// </summary>
        public void InsertRow(int row)
        {
            sheet.Row(row + 1).InsertRowsAbove(1).Clear(XLClearOptions.AllFormats);
        }

        public Range CreateRange(int firstRow, int firstColumn, int totalRows, int totalColumns)
        {
            return new Range(sheet.Range(firstRow + 1, firstColumn + 1, firstRow + totalRows, firstColumn + totalColumns));
        }

        /// <summary>
        /// Column width in pixels: its width in characters of a 7-pixel digit, plus 5 pixels of
        /// padding.
        /// </summary>
        public int GetColumnWidthPixel(int column)
        {
            return (int)(sheet.Column(column + 1).Width * 7 + 5);
        }

        /// <summary>
        /// Row height in pixels at 96 dpi.
        /// </summary>
        public int GetRowHeightPixel(int row)
        {
            return (int)System.Math.Round(sheet.Row(row + 1).Height * 96 / 72);
        }
    }

    public class Range
    {
        private readonly IXLRange range;

        internal Range(IXLRange range)
        {
            this.range = range;
        }

        public int RowCount
        {
            get { return range.RowCount(); }
        }

        public int ColumnCount
        {
            get { return range.ColumnCount(); }
        }

        /// <summary>
        /// Pastes the formats of source, cell by cell, onto this range; values and notes stay.
        /// PasteType.Formats is the only kind there is.
        /// </summary>
        public void Copy(Range source, PasteOptions options)
        {
            for (int row = 1; row <= range.RowCount(); row++)
                for (int column = 1; column <= range.ColumnCount(); column++)
                    range.Cell(row, column).Style = source.range.Cell(row, column).Style;
        }
    }

    public class Cell
    {
        private readonly IXLCell cell;

        internal Cell(IXLCell cell)
        {
            this.cell = cell;
        }

        /// <summary>
        /// Stores the text as text.
        /// </summary>
        public void PutValue(string value)
        {
            cell.Value = value;
        }

        /// <summary>
        /// With isConverted, text that parses as a number is stored as that number; other text
        /// stays text.
        /// </summary>
        public void PutValue(string value, bool isConverted)
        {
            double number;
            if (isConverted && double.TryParse(value, out number))
                cell.Value = number;
            else
                cell.Value = value;
        }

        /// <summary>
        /// The cell's value as it is shown.
        /// </summary>
        public string StringValue
        {
            get { return cell.GetFormattedString(); }
        }

        public bool IsMerged
        {
            get { return cell.IsMerged(); }
        }

        public Range GetMergedRange()
        {
            return cell.IsMerged() ? new Range(cell.MergedRange()) : null;
        }

        /// <summary>
        /// Sets a formula such as "SUM(A2:A5)". The value ClosedXML gives on calculation is kept,
        /// so the value passed is not stored.
        /// </summary>
        public void SetFormula(string formula, object value)
        {
            cell.FormulaA1 = formula;
        }

        public void SetStyle(Style style)
        {
            style.ApplyTo(cell.Style);
        }
    }

    /// <summary>
    /// The notes of a sheet; the indexer gives null where a cell has none.
    /// </summary>
    public class CommentCollection : IEnumerable<Comment>
    {
        private readonly IXLWorksheet sheet;

        internal CommentCollection(IXLWorksheet sheet)
        {
            this.sheet = sheet;
        }

        public Comment this[int row, int column]
        {
            get
            {
                IXLCell cell = sheet.Cell(row + 1, column + 1);
                return cell.HasComment ? new Comment(cell) : null;
            }
        }

        public void RemoveAt(int row, int column)
        {
            sheet.Cell(row + 1, column + 1).Clear(XLClearOptions.Comments);
        }

        public IEnumerator<Comment> GetEnumerator()
        {
            return sheet.CellsUsed(XLCellsUsedOptions.Comments, c => c.HasComment).Select(c => new Comment(c)).ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class Comment
    {
        private readonly IXLCell cell;

        internal Comment(IXLCell cell)
        {
            this.cell = cell;
        }

        public string Note
        {
            get { return cell.GetComment().Text; }
        }

        public int Row
        {
            get { return cell.Address.RowNumber - 1; }
        }

        public int Column
        {
            get { return cell.Address.ColumnNumber - 1; }
        }
    }

    public class PictureCollection
    {
        private readonly IXLWorksheet sheet;

        internal PictureCollection(IXLWorksheet sheet)
        {
            this.sheet = sheet;
        }

        /// <summary>
        /// Adds the image in the stream with its top left corner at the cell.
        /// </summary>
        public void Add(int row, int column, Stream stream)
        {
            stream.Position = 0;
            sheet.AddPicture(stream).MoveTo(sheet.Cell(row + 1, column + 1));
        }
    }

    public class PasteOptions
    {
        public PasteType PasteType { get; set; }
    }

    public class CellsFactory
    {
        public Style CreateStyle()
        {
            return new Style();
        }
    }

    public class Font
    {
        public string Name { get; set; }
        public double Size { get; set; }
        public bool IsBold { get; set; }
        public Color Color { get; set; }
    }

    public class Border
    {
        public CellBorderType? LineStyle { get; set; }
        public Color Color { get; set; }
    }

    /// <summary>
    /// A cell style; SetStyle applies what was set on it.
    /// </summary>
    public class Style
    {
        public TextAlignmentType? HorizontalAlignment { get; set; }
        public TextAlignmentType? VerticalAlignment { get; set; }
        public Font Font { get; } = new Font();
        public Dictionary<BorderType, Border> Borders { get; } = new Dictionary<BorderType, Border>
        {
            { BorderType.LeftBorder, new Border() },
            { BorderType.RightBorder, new Border() },
            { BorderType.TopBorder, new Border() },
            { BorderType.BottomBorder, new Border() }
        };
        /// <summary>
        /// Built-in number format id; 0 is General.
        /// </summary>
        public int Number { get; set; }
        public bool IsTextWrapped { get; set; }
        /// <summary>
        /// The fill colour of a solid pattern; white unless set.
        /// </summary>
        public Color ForegroundColor { get; set; } = Color.White;
        public BackgroundType? Pattern { get; set; }

        internal void ApplyTo(IXLStyle target)
        {
            if (HorizontalAlignment == TextAlignmentType.Center)
                target.Alignment.Horizontal = XLAlignmentHorizontalValues.Center;
            if (HorizontalAlignment == TextAlignmentType.Right)
                target.Alignment.Horizontal = XLAlignmentHorizontalValues.Right;
            if (VerticalAlignment == TextAlignmentType.Center)
                target.Alignment.Vertical = XLAlignmentVerticalValues.Center;
            target.Alignment.WrapText = IsTextWrapped;
            if (Font.Name != null)
                target.Font.FontName = Font.Name;
            if (Font.Size > 0)
                target.Font.FontSize = Font.Size;
            target.Font.Bold = Font.IsBold;
            if (!Font.Color.IsEmpty)
                target.Font.FontColor = XLColor.FromColor(Font.Color);
            foreach (KeyValuePair<BorderType, Border> b in Borders.Where(b => b.Value.LineStyle == CellBorderType.Thin))
            {
                XLColor color = XLColor.FromColor(b.Value.Color.IsEmpty ? Color.Black : b.Value.Color);
                switch (b.Key)
                {
                    case BorderType.LeftBorder:
                        target.Border.SetLeftBorder(XLBorderStyleValues.Thin).Border.SetLeftBorderColor(color);
                        break;
                    case BorderType.RightBorder:
                        target.Border.SetRightBorder(XLBorderStyleValues.Thin).Border.SetRightBorderColor(color);
                        break;
                    case BorderType.TopBorder:
                        target.Border.SetTopBorder(XLBorderStyleValues.Thin).Border.SetTopBorderColor(color);
                        break;
                    case BorderType.BottomBorder:
                        target.Border.SetBottomBorder(XLBorderStyleValues.Thin).Border.SetBottomBorderColor(color);
                        break;
                }
            }
            target.NumberFormat.NumberFormatId = Number;
            if (Pattern == BackgroundType.Solid)
                target.Fill.SetPatternType(XLFillPatternValues.Solid).Fill.SetBackgroundColor(XLColor.FromColor(ForegroundColor));
        }
    }
}
