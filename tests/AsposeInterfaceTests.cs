/*
 * Exercises the Pelleren.Web export helpers end to end: each test writes an .xlsx file or builds a
 * document, calls AsposeInterface, then reopens the file with ClosedXML and checks values, data
 * types, merges, styles and sheet names at 1-based addresses. Sheet-level helpers such as
 * MergeRow, SumCol and GetMaxCol run on an Aspose.Cells Workbook opened on an exported file. That
 * workbook's indices are 0-based, and it is saved before its file is checked. The Words test runs
 * ReplaceText through Document.Replace over text split across two runs.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using ClosedXML.Excel;
using Pelleren.DataAccess;
using Pelleren.Web;
using Xunit;

namespace Pelleren.Tests
{
    public class AsposeInterfaceTests
    {
        /// <summary>
        /// Gives a path in the temp folder with a fresh GUID name, so no two tests write the same
        /// file.
        /// </summary>
        private static string TempXlsx()
        {
            return Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xlsx");
        }

        /// <summary>
        /// Three rows, two in Dept A and one in B; the ~ID~ column is one the export is expected to
        /// leave out.
        /// </summary>
        private static DataTable Sales()
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("~ID~", typeof(int));
            dt.Columns.Add("Dept");
            dt.Columns.Add("Qty", typeof(int));
            dt.Columns.Add("Price", typeof(decimal));
            dt.Rows.Add(1, "A", 1, 2.5m);
            dt.Rows.Add(2, "A", 2, 0.5m);
            dt.Rows.Add(3, "B", 3, 10m);
            return dt;
        }

        /// <summary>
        /// The ClosedXML checks map onto the table like this: row 1 is the header, rows 2 to 4 are
        /// the data rows, and column A is Dept because ~ID~ is not written.
        /// </summary>
        [Fact]
        public void ExportDataTable_WritesHeaderAndNumbers_UnlicensedAfterRegister()
        {
            string path = TempXlsx();
            DataTable dt = Sales();
            AsposeInterface.ExportDataTable(dt, path, "Report", "");

            using (XLWorkbook book = new XLWorkbook(path))
            {
                IXLWorksheet ws = book.Worksheet(1);
                Assert.Equal("Report", ws.Name);
                Assert.Equal(new[] { "Dept", "Qty", "Price" }, Enumerable.Range(1, 3).Select(c => ws.Cell(1, c).GetString()));
                // Only three headers are written, so the ~ID~ column adds no fourth.
                Assert.True(ws.Cell(1, 4).IsEmpty());
                // Row 4 is the third data row, so B4 holds its Qty of 3; C3 holds the second row's
                // Price of 0.5.
                Assert.Equal(3.0, ws.Cell(4, 2).GetDouble());
                Assert.Equal(0.5, ws.Cell(3, 3).GetDouble());
                Assert.Equal(XLDataType.Text, ws.Cell(2, 1).DataType);
                Assert.True(ws.Cell(2, 1).Style.Border.LeftBorder == XLBorderStyleValues.Thin);
                // Save adds this sheet last whenever the workbook does not already have it.
                Assert.Equal("Evaluation Warning", book.Worksheets.Last().Name);
            }
        }

        [Fact]
        public void ExportDataTable_LeadingZeroStaysText()
        {
            string path = TempXlsx();
            DataTable dt = new DataTable();
            dt.Columns.Add("No", typeof(int));
            dt.Columns.Add("Code", typeof(string));
            dt.Rows.Add(12, "007");
            // With the condition 1=1 the only data row is still expected on row 2.
            AsposeInterface.ExportDataTable(dt, path, "T", "1=1");

            using (XLWorkbook book = new XLWorkbook(path))
            {
                IXLWorksheet ws = book.Worksheet(1);
                Assert.Equal(XLDataType.Number, ws.Cell(2, 1).DataType);
                // double.TryParse would read 007 as 7, so the test expects a string column to stay
                // text even when its value parses as a number.
                Assert.Equal("007", ws.Cell(2, 2).GetString());
                Assert.Equal(XLDataType.Text, ws.Cell(2, 2).DataType);
            }
        }

        [Fact]
        public void ExportDataTable_WithCondition_WritesVisibleTitleAndCondition()
        {
            string path = TempXlsx();
            AsposeInterface.ExportDataTable(Sales(), path, "Report", "Dept='A'");

            using (XLWorkbook book = new XLWorkbook(path))
            {
                IXLWorksheet ws = book.Worksheet(1);
                // With a condition, the title sits in row 3 and is merged over the three exported
                // columns. The condition text is in row 4 under the last column, the header is in
                // row 5, and data starts at row 6.
                IXLRange title = ws.Cell(3, 1).MergedRange();
                Assert.Equal("A3:C3", title.RangeAddress.ToString());
                Assert.Equal("Report", title.FirstCell().GetString());
                Assert.True(ws.Cell(3, 1).Style.Font.Bold);
                Assert.Equal("Dept='A'", ws.Cell(4, 3).GetString());
                Assert.Equal("Dept", ws.Cell(5, 1).GetString());
                Assert.Equal(1.0, ws.Cell(6, 2).GetDouble());
            }
        }

        [Fact]
        public void ExportDataTable_TwoRowHeadersAreMerged()
        {
            string path = TempXlsx();
            DataTable dt = new DataTable();
            // A bar splits a caption into two header rows, with Q1 above Jan and Feb.
            dt.Columns.Add("Q1|Jan", typeof(int));
            dt.Columns.Add("Q1|Feb", typeof(int));
            dt.Columns.Add("Total", typeof(int));
            dt.Rows.Add(1, 2, 3);
            AsposeInterface.ExportDataTable(dt, path, "Q", "");

            using (XLWorkbook book = new XLWorkbook(path))
            {
                IXLWorksheet ws = book.Worksheet(1);
                // Equal top parts in neighbouring columns are merged across, and a caption with no
                // bar is merged down over both header rows.
                Assert.Equal("A1:B1", ws.Cell(1, 1).MergedRange().RangeAddress.ToString());
                Assert.Equal("C1:C2", ws.Cell(1, 3).MergedRange().RangeAddress.ToString());
                Assert.Equal(new[] { "Q1", "Jan", "Feb", "Total" }, new[] { ws.Cell(1, 1), ws.Cell(2, 1), ws.Cell(2, 2), ws.Cell(1, 3) }.Select(c => c.GetString()));
                // Two header rows push the data down to row 3.
                Assert.Equal(3.0, ws.Cell(3, 3).GetDouble());
            }
        }

        [Fact]
        public void GridListViewToExcel_FillsTemplateFromNotes()
        {
            string path = TempXlsx();
            using (XLWorkbook template = new XLWorkbook())
            {
                IXLWorksheet ws = template.AddWorksheet("T");
                ws.Cell(1, 1).Value = "No";
                ws.Cell(1, 2).Value = "Name";
                ws.Cell(1, 3).Value = "Amount";
                ws.Cell(1, 4).Value = "Fixed";
                // Template notes say what each cell gets: GetCondition(key) takes the value for
                // that key from the condition dictionary, and 登录人() takes the user name from the
                // context.
                ws.Cell(2, 2).CreateComment().AddText("GetCondition(Dept)");
                ws.Cell(2, 3).CreateComment().AddText("登录人()");
                ws.Cell(2, 4).Value = "keep";
                // A key missing from the conditions leaves the cell's own value, keep, in place.
                ws.Cell(2, 4).CreateComment().AddText("GetCondition(Missing)");
                ws.Cell(3, 1).CreateComment().AddText("序号()");
                ws.Cell(3, 2).CreateComment().AddText("Name");
                ws.Cell(3, 2).Style.Font.Bold = true;
                ws.Cell(3, 3).CreateComment().AddText("Amount");
                // Row 3 is the template's data row. Its notes name a column in dics, ask for 序号()
                // numbering, or give a Range that limits which data rows are written.
                ws.Cell(3, 4).CreateComment().AddText("Fixed{Range}(2-3)");
                ws.Cell(4, 1).Value = "end";
                template.SaveAs(path);
            }
            var dics = new Dictionary<string, string[,]>
            {
                { "Name", new[,] { { "x" }, { "y" }, { "z" } } },
                { "Amount", new[,] { { "1.5" }, { "2" }, { "3" } } },
                { "Fixed", new[,] { { "f0" }, { "f1" }, { "f2" } } }
            };
            // Three data rows are filled starting at row 3; the last dictionary lists Amount, and
            // only Amount comes out as a number.
            AsposeInterface.GridListViewToExcel(new CurrentContext { UserName = "alice" }, path,
                new Dictionary<string, string> { { "Dept", "Sales" } }, dics, 3, new Dictionary<string, string> { { "Amount", "" } });

            using (XLWorkbook book = new XLWorkbook(path))
            {
                IXLWorksheet ws = book.Worksheet(1);
                Assert.Equal("Sales", ws.Cell(2, 2).GetString());
                Assert.Equal("alice", ws.Cell(2, 3).GetString());
                Assert.Equal("keep", ws.Cell(2, 4).GetString());
                // 序号() numbers the data rows from 1.
                Assert.Equal(new[] { "1", "2", "3" }, Enumerable.Range(3, 3).Select(r => ws.Cell(r, 1).GetString()));
                Assert.Equal(new[] { "x", "y", "z" }, Enumerable.Range(3, 3).Select(r => ws.Cell(r, 2).GetString()));
                Assert.Equal(1.5, ws.Cell(3, 3).GetDouble());
                Assert.Equal(XLDataType.Text, ws.Cell(3, 2).DataType);
                // Row 5 is an inserted row and is still bold, so the template row's formats are
                // expected on the rows inserted for extra data.
                Assert.True(ws.Cell(5, 2).Style.Font.Bold);
                // (2-3) counts data rows from 1, so only the second and third values are written
                // and the first cell stays empty.
                Assert.Equal(new[] { "", "f1", "f2" }, Enumerable.Range(3, 3).Select(r => ws.Cell(r, 4).GetString()));
                // The end marker moves from row 4 to row 6: the first of three data rows fills the
                // template row, and two rows are inserted for the rest.
                Assert.Equal("end", ws.Cell(6, 1).GetString());
                // Every note is expected to be removed once it has been used.
                Assert.DoesNotContain(ws.CellsUsed(XLCellsUsedOptions.Comments), c => c.HasComment);
            }
        }

        [Fact]
        public void MergeRowAndSumCol_MergeRunsAndStoreTheTotal()
        {
            string path = TempXlsx();
            DataTable dt = Sales();
            // Adds a second B row and a single C row, so Dept runs A A B B C.
            dt.Rows.Add(4, "B", 4, 1m);
            dt.Rows.Add(5, "C", 5, 1m);
            AsposeInterface.ExportDataTable(dt, path, "S", "");

            Aspose.Cells.Workbook workbook = new Aspose.Cells.Workbook(path);
            Aspose.Cells.Worksheet sheet = workbook.Worksheets[0];
            // Price is merged along Dept's runs even though its values differ, as the C2:C3 range
            // below shows.
            AsposeInterface.MergeRow(sheet, "Dept", new[] { "Dept", "Price" });
            // Missing names no column, and passing it raises no error.
            AsposeInterface.SumCol(sheet, new[] { "Qty", "Missing" });
            workbook.Save(path);

            using (XLWorkbook book = new XLWorkbook(path))
            {
                IXLWorksheet ws = book.Worksheet(1);
                // The lone C row forms no merge, so only runs of two or more rows appear.
                Assert.Equal(new[] { "A2:A3", "A4:A5", "C2:C3", "C4:C5" }, ws.MergedRanges.Select(r => r.RangeAddress.ToString()).OrderBy(a => a));
                Assert.Equal(XLAlignmentVerticalValues.Center, ws.Cell(4, 1).Style.Alignment.Vertical);
                Assert.True(ws.Cell(4, 1).Style.Alignment.WrapText);
                Assert.Equal("SUM(B2:B6)", ws.Cell(7, 2).FormulaA1);
                // Row 7 is the first row under the data, and 1+2+3+4+5 gives 15. Save evaluates
                // formulas before writing only once CalculateFormula has run on the workbook.
                Assert.Equal(15.0, ws.Cell(7, 2).CachedValue.GetNumber());
                Assert.True(ws.Cell(7, 1).IsEmpty());
                // ExportDataTable already added the warning sheet, so the second Save finds it and
                // adds no other.
                Assert.Equal(1, book.Worksheets.Count(s => s.Name == "Evaluation Warning"));
            }
        }

        [Fact]
        public void ColNum2Name_CoversTheSheetAndThrowsOutside()
        {
            // 16384 gives XFD, the last column an .xlsx sheet has.
            Assert.Equal(new[] { "A", "Z", "AA", "XFD" }, new[] { 1, 26, 27, 16384 }.Select(AsposeInterface.ColNum2Name));
            // Assert.Throws expects exactly System.Exception, not a subclass.
            Assert.Throws<Exception>(() => AsposeInterface.ColNum2Name(0));
            Assert.Throws<Exception>(() => AsposeInterface.ColNum2Name(16385));
        }

        [Fact]
        public void GetMaxCol_GrowsBoundsToEveryNote()
        {
            string path = TempXlsx();
            using (XLWorkbook template = new XLWorkbook())
            {
                IXLWorksheet ws = template.AddWorksheet("T");
                ws.Cell(6, 2).CreateComment().AddText("a");
                ws.Cell(2, 8).CreateComment().AddText("b");
                template.SaveAs(path);
            }
            Aspose.Cells.Worksheet sheet = new Aspose.Cells.Workbook(path).Worksheets[0];
            // Bounds are 0-based: the note in row 6 is row index 5, and the note in column 8 is
            // column index 7.
            int rowEnd = 1, colEnd = 9;
            AsposeInterface.GetMaxCol(sheet, ref rowEnd, ref colEnd);
            // rowEnd grows from 1 to 5, while colEnd stays 9 because 7 is smaller; bounds only
            // grow.
            Assert.Equal(5, rowEnd);
            Assert.Equal(9, colEnd);
        }

        [Fact]
        public void IsDate_AcceptsOnlyParsableDates()
        {
            // Text holding a date and time is accepted; text that is no date is not.
            Assert.True(AsposeInterface.IsDate("2026-12-13 10:00"));
            Assert.False(AsposeInterface.IsDate("abc"));
        }

        [Fact]
        public void ReplaceText_WritesItsTextWhereEachMatchStood()
        {
            Aspose.Words.Document doc = new Aspose.Words.Document();
            Aspose.Words.DocumentBuilder builder = new Aspose.Words.DocumentBuilder(doc);
            // The two Write calls make two runs, so the first [Name] spans both of them.
            builder.Write("Dear [Na");
            builder.Write("me], from [Name].");
            // Document.Replace puts each match in a node of its own, working from the last match
            // to the first, and drops that node when the callback answers Replace; the result
            // shows ReplaceText's text standing where each match was.
            doc.Replace(new Regex(@"\[Name\]"), new AsposeInterface.ReplaceText("Alice"));
            Assert.Equal("Dear Alice, from Alice.", doc.GetText());
        }
    }
}
