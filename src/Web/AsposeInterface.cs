/*
 * Produces Excel workbooks through Aspose.Cells and supplies a replacing callback for
 * Aspose.Words. Both export entry points call Register first so the libraries are licensed before
 * any workbook work. ExportDataTable builds a fresh sheet from a DataTable: optional title and
 * condition block, one or two header rows with merged groups, then data cells written as numbers
 * or text. GridListViewToExcel opens a template, acts on instructions in its cell notes, and
 * passes data notes to ColumnToExcel, which inserts rows and fills them from per-column arrays.
 * MergeRow and SumCol post-process a finished sheet, locating columns by header text in row 0.
 */
using System;
using System.Data;
using System.Drawing;
using System.Collections.Generic;

using Pelleren.DataAccess;

namespace Pelleren.Web
{
    public class AsposeInterface
    {
        /// <summary>
        /// Loads both licenses from in-memory XML strings, each written through a StreamWriter into
        /// a MemoryStream that SetLicense reads. It runs again on every export call.
        /// </summary>
        public static void Register()
        {
            const string licenseCellsXml = "<License>  <Data>    <LicensedTo>Example Software Co., Ltd.</LicensedTo>    <EmailTo>licensing@vendor.example</EmailTo>    <LicenseType>Developer OEM</LicenseType>    <LicenseNote>Limited to 1 developer, unlimited physical locations</LicenseNote>    <OrderID>YOUR_ORDER_ID</OrderID>    <UserID>YOUR_USER_ID</UserID>    <OEM>This is a redistributable license</OEM>    <Products>     <Product>Aspose.Cells for .NET</Product>   </Products>   <EditionType>Enterprise</EditionType>   <SerialNumber>YOUR_CELLS_SERIAL_NUMBER</SerialNumber>   <SubscriptionExpiry>20200526</SubscriptionExpiry>   <LicenseVersion>3.0</LicenseVersion>   <LicenseInstructions>https://purchase.aspose.com/policies/use-license</LicenseInstructions> </Data> <Signature>YOUR_CELLS_LICENSE_SIGNATURE</Signature>  </License>";
            const string licenseWordsXml = "<License>   <Data>     <LicensedTo>Example Software Co., Ltd.</LicensedTo>     <EmailTo>licensing@vendor.example</EmailTo>     <LicenseType>Developer OEM</LicenseType>     <LicenseNote>Limited to 1 developer, unlimited physical locations</LicenseNote>     <OrderID>YOUR_ORDER_ID</OrderID>     <UserID>YOUR_USER_ID</UserID>     <OEM>This is a redistributable license</OEM>     <Products>       <Product>Aspose.Words for .NET</Product>     </Products>     <EditionType>Enterprise</EditionType>     <SerialNumber>YOUR_WORDS_SERIAL_NUMBER</SerialNumber>     <SubscriptionExpiry>20200526</SubscriptionExpiry>     <LicenseVersion>3.0</LicenseVersion>     <LicenseInstructions>https://purchase.aspose.com/policies/use-license</LicenseInstructions>   </Data>   <Signature>YOUR_WORDS_LICENSE_SIGNATURE</Signature> </License>";

            Aspose.Cells.License licenseCells = new Aspose.Cells.License();
            System.IO.MemoryStream memoryStreamCells = new System.IO.MemoryStream();
            System.IO.StreamWriter streamlWriterCells = new System.IO.StreamWriter(memoryStreamCells);

            streamlWriterCells.Write(licenseCellsXml);
            // Flush pushes the buffered text into the stream and Position = 0 rewinds it; without
            // both, SetLicense would read from the end and find no license data.
            streamlWriterCells.Flush();
            memoryStreamCells.Position = 0;
            licenseCells.SetLicense(memoryStreamCells);

            Aspose.Words.License licenseWords = new Aspose.Words.License();
            System.IO.MemoryStream memoryStreamWords = new System.IO.MemoryStream();
            System.IO.StreamWriter streamlWriterWords = new System.IO.StreamWriter(memoryStreamWords);

            streamlWriterWords.Write(licenseWordsXml);
            // Same flush-and-rewind order as above, so the Words license is read from its first
            // byte.
            streamlWriterWords.Flush();
            memoryStreamWords.Position = 0;
            licenseWords.SetLicense(memoryStreamWords);
        }

        /// <summary>
        /// Escapes only '[' and ']', so "a[1]" becomes "a\[1\]"; other regex metacharacters pass
        /// through unchanged.
        /// </summary>
        private static string GetRegx(string s)
        {
            s=s.Replace("[","\\[");
            s=s.Replace("]","\\]");
            return s;
        }

        /// <summary>
        /// Maps "true" or "false", ignoring case, to the Chinese yes or no character; other text is
        /// returned as given, and null throws.
        /// </summary>
        private static string GetBoolString(string s)
        {
            if (s.Equals("true", StringComparison.OrdinalIgnoreCase))
                s = "是";
            else if (s.Equals("false", StringComparison.OrdinalIgnoreCase))
                s = "否";
            return s;
        }

        /// <summary>
        /// Parses s under the current culture and rewrites it with the Chinese year, month and day
        /// characters; unparseable text throws.
        /// </summary>
        private static string GetChnDate(string s)
        { 
            return DateTime.Parse(s).ToString("yyyy年MM月dd日");
        }

        /// <summary>
        /// Reformats s only when cols has a row with datatype 3 for column col, whose DateFormat
        /// picks full-date or year-month output; any other DateFormat, or no such row, returns s
        /// unchanged, and "" returns "".
        /// </summary>
        private static string GetChnDate(string col, string s, DataTable cols)
        {
            DataView dv=cols.DefaultView;
            // The filter is set on the table's shared DefaultView and stays there after return,
            // affecting other users of that view.
            dv.RowFilter="datatype=3 and datacolumnname='"+col+"'"; 
            if(s=="")
                return "";
            else
            {
                if (dv.ToTable().Rows.Count > 0)
                {
                    if(dv.ToTable().Rows[0]["DateFormat"].ToString()=="yyyy-MM-dd")
                        return DateTime.Parse(s).ToString("yyyy年MM月dd日");
                    else if(dv.ToTable().Rows[0]["DateFormat"].ToString()=="yyyy-MM")
                        return DateTime.Parse(s).ToString("yyyy年MM月");
                }
                return s;
            }
        }

        /// <summary>
        /// When cols marks col as datatype 1, s is formatted with grouping and two decimals and a
        /// trailing ".00" is dropped; otherwise s is returned as given. The RowFilter also stays on
        /// cols.DefaultView.
        /// </summary>
        private static string GetVolume(string col, string s, DataTable cols)
        {
            DataView dv = cols.DefaultView;
            dv.RowFilter = "datatype=1 and datacolumnname='" + col + "'";
            if (s == "")
                return "";
            else
            {
                if (dv.ToTable().Rows.Count > 0)
                {
                    // With '.' as decimal point and ',' for grouping, "1200" becomes "1,200.00"
                    // and returns "1,200"; "3.5" becomes "3.50" and is kept. Unparseable text
                    // throws.
                    s = decimal.Parse(s).ToString("n2");
                    if (s.Substring(s.Length - 2) == ".0")
                        return s.Substring(0, s.Length - 2);
                    else if (s.Substring(s.Length - 3) == ".00")
                        return s.Substring(0, s.Length - 3);
                    else
                        return s;
                }
                else
                {
                    return s;
                }
            }
        }

        /// <summary>
        /// Writes dtExport to a new xlsx at xlsFileName. head names the sheet and, with a real
        /// condition, also becomes the merged title.
        /// </summary>
        public static void ExportDataTable(DataTable dtExport, string xlsFileName, String head, string condition)
        {
            Register();
            Aspose.Cells.Workbook book = new Aspose.Cells.Workbook(Aspose.Cells.FileFormatType.Xlsx);
            Aspose.Cells.Worksheet sheet = book.Worksheets[0];
            Aspose.Cells.Cells Cells = sheet.Cells;
            int intRowIndex = 0;
            int intColIndex = 0;
            // A condition other than "" or "1=1" reserves rows 0-3 for the title (row 2) and
            // condition (row 3), so headers start at row 4; a null condition throws on Trim.
            if(condition!= "" && condition.Trim()!="1=1")
                intRowIndex = 4;
            
            //title样式
            Aspose.Cells.Style titlestyle = GetTitleStyle(book);
            //colname样式
            Aspose.Cells.Style headstyle = GetColNameStyle(book);
            //文本样式
            Aspose.Cells.Style charstyle = GetCharStyle(book);
            //数字样式
            Aspose.Cells.Style numericstyle = GetNumericStyle(book);
            sheet.IsGridlinesVisible = false;

            //空格合并列标题的行，减少间距
            bool HaveManyHead = false;
            // This removes the column from the caller's table itself, not from a copy.
            if (dtExport.Columns.Contains("~ID~"))
                dtExport.Columns.Remove("~ID~");
            for (int col = 0; col < dtExport.Columns.Count; col++)
            {
                string str = dtExport.Columns[col].Caption;
                if (str.Contains("|"))
                {
                    HaveManyHead = true;
                    // Only the first '|' splits: "Sales|Q1" gives "Sales" above "Q1", and "A|B|C"
                    // gives "A" above "B|C".
                    string str1 = str.Substring(0, str.IndexOf('|'));
                    string str2 = str.Substring(str.IndexOf('|') + 1);
                    Cells[intRowIndex, col + intColIndex].PutValue(str1);
                    Cells[intRowIndex, col + intColIndex].SetStyle(headstyle);
                    Cells.SetRowHeight(intRowIndex, 25);
                    Cells[intRowIndex + 1, col + intColIndex].PutValue(str2);
                    Cells[intRowIndex + 1, col + intColIndex].SetStyle(headstyle);
                    Cells.SetRowHeight(intRowIndex + 1, 25);
                }
                else
                {
                    Cells[intRowIndex, col + intColIndex].PutValue(str);
                    Cells[intRowIndex, col + intColIndex].SetStyle(headstyle);
                    Cells.SetRowHeight(intRowIndex, 25);
                }
            }
            // Columns with an empty lower cell, including captions like "Sales|", merge down over
            // both rows; consecutive columns with the same upper text merge across. Name,
            // Sales|Q1, Sales|Q2, Cost|Q1 merge Name downward, Sales over columns 1-2 and Cost
            // over column 3 alone.
            if (HaveManyHead)
            {
                Dictionary<int, int> cols = new Dictionary<int, int>();
                string mergecol = "";
                int mergecol_start = 0;
                for (int col = 0; col < dtExport.Columns.Count; col++)
                {
                    if (Cells[intRowIndex + 1, col + intColIndex].StringValue == "")
                    {
                        Cells.Merge(intRowIndex, col + intColIndex, 2, 1);
                        mergecol = "";
                    }
                    else
                    {
                        // A new run starts when the upper text differs from the previous column's,
                        // or after a single-row column reset mergecol.
                        if (mergecol != Cells[intRowIndex, col + intColIndex].StringValue)
                        {
                            cols.Add(col + intColIndex, 1);
                            mergecol_start = col + intColIndex;
                        }
                        else
                        {
                            cols[mergecol_start]++;
                        }
                        mergecol = Cells[intRowIndex, col + intColIndex].StringValue;
                    }
                }
                foreach (KeyValuePair<int, int> kvp in cols)
                {
                    Cells.Merge(intRowIndex, kvp.Key, 1, kvp.Value);
                }
                intRowIndex += 1;
            }
            // Moves past the header; with the extra step above for two-row headers, data starts
            // one or two rows below the first header row.
            intRowIndex += 1;

            //导出数据
            int intRows = dtExport.Rows.Count;
            for (int row = 0; row < dtExport.Rows.Count; row++)
            {
                for (int col = 0; col < dtExport.Columns.Count; col++)
                {
                    string str = Common.GetString(dtExport.Rows[row][col]);
                    string strColType = dtExport.Columns[col].DataType.ToString().ToUpper();
                    // A value becomes a number only in a Decimal or Int32 column, when it does not
                    // start with '0' (except "0" or "0.x"), and is not a date-parseable string
                    // with '-' or ':'. "12" and "0.5" qualify; "007" stays text. Columns of other
                    // types, such as Int64 or Double, are written as text; PutValue(str, true)
                    // does the numeric conversion.
                    bool isNumeric = ((str != "" && str.Substring(0, 1) != "0") || (str == "0" || (str.Length > 2 && str.Substring(0, 2) == "0.")))   //以0开头的字符串是编号，还是当字符处理
                        && (!IsDate(str) || (IsDate(str) && !str.Contains("-") && !str.Contains(":")))  //以0开头带"-"与":"的是类似日期字符串，还是当字符处理
                        && (strColType.Contains("DECIMAL") || strColType.Contains("INT32"));
                    if (isNumeric)
                        Cells[row + intRowIndex, col + intColIndex].PutValue(str, true);
                    else
                        Cells[row + intRowIndex, col + intColIndex].PutValue(str);
                    // Every data cell gets the wrapped, centred text style, numeric or not.
                    Cells[row + intRowIndex, col + intColIndex].SetStyle(charstyle);
                }
            }
            // Fitting happens before the title and condition are written, so those cells take no
            // part in it.
            sheet.Name = head;  //工作簿名称
            sheet.AutoFitColumns();    //自动调整列宽
            sheet.AutoFitRows();    //自动调整行高
            //条件
            if (condition != "" && condition.Trim() != "1=1")
            {
                // The title is merged across as many columns as the table has; the condition text
                // goes to row 3, column 2.
                Cells[2, intColIndex].PutValue(head);
                Cells[2, intColIndex].SetStyle(titlestyle);
                Cells.Merge(2, intColIndex, 1, dtExport.Columns.Count);
                Cells[3, 2].PutValue(condition);
            }
            else
                Cells.SetRowHeight(0, 20);
            // An existing file at the path is deleted before saving.
            if (System.IO.File.Exists(xlsFileName))
                System.IO.File.Delete(xlsFileName);
            book.Save(xlsFileName, Aspose.Cells.SaveFormat.Xlsx);
        }

        /// <summary>
        /// True when DateTime.Parse accepts s under the current culture; any exception, including
        /// the one for null, gives false.
        /// </summary>
        public static bool IsDate(string s)
        {
            try
            {
                DateTime.Parse(s);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Right-aligned 12-point style with thin silver borders and built-in number format 0
        /// (General).
        /// </summary>
        private static Aspose.Cells.Style GetNumericStyle(Aspose.Cells.Workbook workbook)
        {
            Aspose.Cells.CellsFactory factory = new Aspose.Cells.CellsFactory();
            Aspose.Cells.Style style = factory.CreateStyle();//单元格样式对像
            style.HorizontalAlignment = Aspose.Cells.TextAlignmentType.Right;
            style.Font.Name = "宋体";
            style.Font.Size = 12;
            style.Borders[Aspose.Cells.BorderType.LeftBorder].LineStyle = Aspose.Cells.CellBorderType.Thin;
            style.Borders[Aspose.Cells.BorderType.RightBorder].LineStyle = Aspose.Cells.CellBorderType.Thin;
            style.Borders[Aspose.Cells.BorderType.TopBorder].LineStyle = Aspose.Cells.CellBorderType.Thin;
            style.Borders[Aspose.Cells.BorderType.BottomBorder].LineStyle = Aspose.Cells.CellBorderType.Thin;
            style.Number = 0;
            style.Borders[Aspose.Cells.BorderType.LeftBorder].Color = Color.Silver;
            style.Borders[Aspose.Cells.BorderType.RightBorder].Color = Color.Silver;
            style.Borders[Aspose.Cells.BorderType.TopBorder].Color = Color.Silver;
            style.Borders[Aspose.Cells.BorderType.BottomBorder].Color = Color.Silver;
            return style;
        }
        /// <summary>
        /// Centred, wrapped 12-point style with thin silver borders; each call returns a new Style,
        /// so MergeRow and SumCol can change theirs without affecting others.
        /// </summary>
        public static Aspose.Cells.Style GetCharStyle(Aspose.Cells.Workbook workbook)
        {
            Aspose.Cells.CellsFactory factory = new Aspose.Cells.CellsFactory();
            Aspose.Cells.Style style = factory.CreateStyle();//单元格样式对像
            style.HorizontalAlignment = Aspose.Cells.TextAlignmentType.Center;
            style.Font.Name = "宋体";
            style.Font.Size = 12;
            style.Borders[Aspose.Cells.BorderType.LeftBorder].LineStyle = Aspose.Cells.CellBorderType.Thin;
            style.Borders[Aspose.Cells.BorderType.RightBorder].LineStyle = Aspose.Cells.CellBorderType.Thin;
            style.Borders[Aspose.Cells.BorderType.TopBorder].LineStyle = Aspose.Cells.CellBorderType.Thin;
            style.Borders[Aspose.Cells.BorderType.BottomBorder].LineStyle = Aspose.Cells.CellBorderType.Thin;
            style.Borders[Aspose.Cells.BorderType.LeftBorder].Color = Color.Silver;
            style.Borders[Aspose.Cells.BorderType.RightBorder].Color = Color.Silver;
            style.Borders[Aspose.Cells.BorderType.TopBorder].Color = Color.Silver;
            style.Borders[Aspose.Cells.BorderType.BottomBorder].Color = Color.Silver;
            //单元格文本自动换行
            style.IsTextWrapped = true;
            return style;
        }

        /// <summary>
        /// Same as GetCharStyle plus a red font.
        /// </summary>
        private static Aspose.Cells.Style GetErrorStyle(Aspose.Cells.Workbook workbook)
        {
            Aspose.Cells.CellsFactory factory = new Aspose.Cells.CellsFactory();
            Aspose.Cells.Style style = factory.CreateStyle();//单元格样式对像
            style.HorizontalAlignment = Aspose.Cells.TextAlignmentType.Center;
            style.Font.Name = "宋体";
            style.Font.Size = 12;
            style.Borders[Aspose.Cells.BorderType.LeftBorder].LineStyle = Aspose.Cells.CellBorderType.Thin;
            style.Borders[Aspose.Cells.BorderType.RightBorder].LineStyle = Aspose.Cells.CellBorderType.Thin;
            style.Borders[Aspose.Cells.BorderType.TopBorder].LineStyle = Aspose.Cells.CellBorderType.Thin;
            style.Borders[Aspose.Cells.BorderType.BottomBorder].LineStyle = Aspose.Cells.CellBorderType.Thin;
            style.Borders[Aspose.Cells.BorderType.LeftBorder].Color = Color.Silver;
            style.Borders[Aspose.Cells.BorderType.RightBorder].Color = Color.Silver;
            style.Borders[Aspose.Cells.BorderType.TopBorder].Color = Color.Silver;
            style.Borders[Aspose.Cells.BorderType.BottomBorder].Color = Color.Silver;
            //单元格文本自动换行
            style.IsTextWrapped = true;
            style.Font.Color = Color.Red;
            return style;
        }

        /// <summary>
        /// Header style: centred, wrapped 14-point text, silver borders, solid light-blue fill.
        /// </summary>
        private static Aspose.Cells.Style GetColNameStyle(Aspose.Cells.Workbook workbook)
        {
            Aspose.Cells.CellsFactory factory = new Aspose.Cells.CellsFactory();
            Aspose.Cells.Style style = factory.CreateStyle();//单元格样式对像
            style.HorizontalAlignment = Aspose.Cells.TextAlignmentType.Center;
            style.Font.Name = "宋体";
            style.Font.Size = 14;
            style.IsTextWrapped = true;
            style.Borders[Aspose.Cells.BorderType.LeftBorder].LineStyle = Aspose.Cells.CellBorderType.Thin;
            style.Borders[Aspose.Cells.BorderType.RightBorder].LineStyle = Aspose.Cells.CellBorderType.Thin;
            style.Borders[Aspose.Cells.BorderType.TopBorder].LineStyle = Aspose.Cells.CellBorderType.Thin;
            style.Borders[Aspose.Cells.BorderType.BottomBorder].LineStyle = Aspose.Cells.CellBorderType.Thin;
            style.Borders[Aspose.Cells.BorderType.LeftBorder].Color = Color.Silver;
            style.Borders[Aspose.Cells.BorderType.RightBorder].Color = Color.Silver;
            style.Borders[Aspose.Cells.BorderType.TopBorder].Color = Color.Silver;
            style.Borders[Aspose.Cells.BorderType.BottomBorder].Color = Color.Silver;
            style.ForegroundColor = Color.LightBlue;
            //背景类型，实心
            style.Pattern = Aspose.Cells.BackgroundType.Solid;
            return style;
        }

        /// <summary>
        /// Title style: centred, bold 18-point text with a solid pattern and no borders.
        /// </summary>
        private static Aspose.Cells.Style GetTitleStyle(Aspose.Cells.Workbook workbook)
        {
            Aspose.Cells.CellsFactory factory = new Aspose.Cells.CellsFactory();
            Aspose.Cells.Style style = factory.CreateStyle();//单元格样式对像
            style.HorizontalAlignment = Aspose.Cells.TextAlignmentType.Center;
            style.Font.Name = "宋体";
            style.Font.Size = 18;
            style.Font.IsBold = true;
            //背景类型，实心
            style.Pattern = Aspose.Cells.BackgroundType.Solid;
            return style;
        }

        /// <summary>
        /// Sizes img to the pixel area of cell (i, j), or of its whole merged range, through
        /// Common.GetImageWithSize, then adds it as a JPEG picture anchored there and returns the
        /// sized image.
        /// </summary>
        private static Image FillImgToCell(Aspose.Cells.Worksheet sheet, Aspose.Cells.Cells Cells, int i, int j, Image img)
        {
            int width = Cells.GetColumnWidthPixel(j);
            int height = Cells.GetRowHeightPixel(i);
            // The sums run down and right from (i, j), so it must be the merge's top-left cell;
            // two 20-pixel rows by three 64-pixel columns give an area 192 wide and 40 high.
            if (Cells[i, j].IsMerged)
            {
                width = 0;
                height = 0;
                for (int k = 0; k < Cells[i, j].GetMergedRange().RowCount; k++)
                    height = height + Cells.GetRowHeightPixel(i + k);
                for (int k = 0; k < Cells[i, j].GetMergedRange().ColumnCount; k++)
                    width = width + Cells.GetColumnWidthPixel(j + k);
            }
            img = Common.GetImageWithSize(img, width, height);
            System.IO.MemoryStream ms = new System.IO.MemoryStream();
            img.Save(ms, System.Drawing.Imaging.ImageFormat.Jpeg);
            sheet.Pictures.Add(i, j, ms);
            return img;
        }

        /// <summary>
        /// Raises rowEnd and colEnd to the furthest row and column holding a comment; they only
        /// grow, so callers must seed them.
        /// </summary>
        public static void GetMaxCol(Aspose.Cells.Worksheet sheet, ref int rowEnd, ref int colEnd)
        {
            foreach (Aspose.Cells.Comment cmt in sheet.Comments)
            {
                if (cmt.Column > colEnd)
                    colEnd = cmt.Column;
                if (cmt.Row > rowEnd)
                    rowEnd = cmt.Row;
            }
        }

        /// <summary>
        /// Fills the template at xlsFileName in place: cell notes are instructions replaced by
        /// condition values, the user name or data columns, and the result overwrites the same
        /// file.
        /// </summary>
        public static void GridListViewToExcel(CurrentContext Context, string xlsFileName, Dictionary<string, string> conditions, Dictionary<string, string[,]> dics, int rowCount, Dictionary<string, string> decimalCols)
        {
            Register();
            Aspose.Cells.Workbook book = new Aspose.Cells.Workbook(xlsFileName);
            Aspose.Cells.Worksheet sheet = book.Worksheets[0];
            Aspose.Cells.Cells Cells = sheet.Cells;
            // Both bounds are one past the last used row and data column index, and the loops
            // below include them.
            int rowEnd = Cells.MaxRow + 1;
            int colEnd = Cells.MaxDataColumn + 1;

            // Row 0 and column 0 are not scanned here.
            for (int i = 1; i <= rowEnd; i++)
            {
                for (int j = 1; j <= colEnd; j++)
                {
                    Aspose.Cells.Comment cmt = book.Worksheets[0].Comments[i, j];
                    if (cmt != null && cmt.Note != "")
                    {
                        string columnName = cmt.Note.Trim();
                        if (columnName.Contains("GetCondition("))
                        {
                            // "GetCondition(Dept)" loses its prefix and last character, leaving
                            // key "Dept".
                            string conditionsKey = columnName.Replace("GetCondition(", "");
                            conditionsKey = conditionsKey.Substring(0, conditionsKey.Length - 1);

                            if (conditions.ContainsKey(conditionsKey))
                            {
                                Cells[i, j].PutValue(conditions[conditionsKey]);
                            }
                            // The note is removed even for an unknown key, leaving the cell
                            // unchanged.
                            book.Worksheets[0].Comments.RemoveAt(i, j);
                        }

                        if (columnName == "登录人()")
                        {
                            // This note is filled with the current user's name taken from Context.
                            Cells[i, j].PutValue(Context.UserName);
                            book.Worksheets[0].Comments.RemoveAt(i, j);
                        }
                    }
                }
            }
            Dictionary<int, string> sumRows = new Dictionary<int, string>();
            // sumRows is passed empty, so all three serial-number notes produce 1 to rowCount
            // here.
            ColumnToExcel(dics, rowCount, sumRows, sheet, rowEnd, colEnd,decimalCols,1);
            rowEnd = Cells.MaxRow + 1;
            book.Save(xlsFileName);
        }

        /// <summary>
        /// Expands each data note downward into rowCount rows. The first non-{Range} note inserts
        /// rowCount-1 rows beneath it with its row's formats, so notes on later rows move down and
        /// iRows grows with them.
        /// </summary>
        private static void ColumnToExcel(Dictionary<string, string[,]> dics, int rowCount, Dictionary<int, string> sumRows, Aspose.Cells.Worksheet sheet, int iRows, int iCols, Dictionary<string, string> decimalCols, int iRowStart)
        {
            Register();
            bool first = true;
            // iRows grows with inserted rows, so shifted notes are still reached; columns 0 to
            // iCols-1 are scanned.
            for (int i = iRowStart; i <= iRows; i++)
            {
                for (int j = 0; j < iCols; j++)
                {
                    Aspose.Cells.Comment cmt = sheet.Comments[i, j];
                    if (cmt != null && cmt.Note != "")
                    {
                        string columnName = cmt.Note.Trim();
                        // Each note is removed once read, so the result keeps no instruction
                        // notes, even unmatched ones.
                        sheet.Comments.RemoveAt(i, j);

                        //根据数据行数构建相应的行
                        if (first && !columnName.Contains("{Range}"))
                        {
                            // With rowCount 3 and the note on row 5, rows 6 and 7 are inserted
                            // with row 5's formats and iRows rises by 2; rowCount 0 or 1 inserts
                            // nothing.
                            for (int k = 0; k < rowCount - 1; k++)
                            {
                                sheet.Cells.InsertRow(i + k + 1);
                                Aspose.Cells.Range ra = sheet.Cells.CreateRange(i, 0, 1, iCols);
                                Aspose.Cells.Range rb = sheet.Cells.CreateRange(i + k + 1, 0, 1, iCols);
                                Aspose.Cells.PasteOptions pa = new Aspose.Cells.PasteOptions();
                                pa.PasteType = Aspose.Cells.PasteType.Formats;
                                rb.Copy(ra, pa);
                                iRows++;
                            }
                            first = false;
                        }

                        // Listed sum rows stay blank but keep their number: rowCount 4 with
                        // sumRows {2} gives 1, 2, blank, 4.
                        if (columnName == "序号()")
                        {
                            for (int k = 0; k < rowCount; k++)
                            {
                                if (!sumRows.ContainsKey(k))
                                {
                                    sheet.Cells[i + k, j].PutValue((k + 1).ToString());
                                }
                            }
                        }

                        //序号不连续，因为有些行有小计
                        if (columnName == "序号_跳过小计()")                        
                        {
                            // m counts only written rows, so the same input gives 1, 2, blank, 3.
                            int m = 0;
                            for (int k = 0; k < rowCount; k++)
                            {
                                if (!sumRows.ContainsKey(k))
                                {
                                    sheet.Cells[i + k, j].PutValue((m + 1).ToString());
                                    m++;
                                }
                            }
                        }

                        //序号连续但要显示小计
                        if (columnName == "序号_显示小计()")
                        { 
                            // Sum rows get a label, 合计 when last and 小计 otherwise, so the example
                            // gives 1, 2, 小计, 3.
                            int m=0;
                            string [,] ht=new string[rowCount,1];
                            for (int k = 0; k < rowCount; k++)
                            {
                                if (!sumRows.ContainsKey(k))
                                {
                                    sheet.Cells[i + k, j].PutValue((m + 1).ToString());
                                    m++;
                                }
                                else
                                {
                                    if(k<rowCount-1)
                                        ht[k,0]="小计";
                                    else
                                        ht[k,0]="合计";
                                    sheet.Cells[i + k, j].PutValue(ht[k,0]);
                                }
                            }    
                        }

                        //固定列值的函数的{Range}格式只有一个
                        int begin = 0; int end = 0;
                        // {Range} notes skip row insertion. "Col{Range}(2-4)" gives column Col and
                        // 1-based rows 2-4 counted from the note's row, so rows i+1 to i+3 get
                        // dics["Col"][1..3, 0]; the text needs '(', '-' and ')' in that order or
                        // parsing throws.
                        if (columnName.Contains("{Range}"))
                        {
                            int iIndex = columnName.IndexOf("{Range}");
                            string s = columnName.Substring(iIndex);
                            s = s.Replace("{Range}", "");
                            begin = int.Parse(s.Substring(1, s.IndexOf("-") - 1));
                            end = int.Parse(s.Substring(s.IndexOf("-") + 1, s.IndexOf(")") - s.IndexOf("-") - 1));
                            columnName = columnName.Substring(0, iIndex);

                            begin = begin - 1;
                            end = end - 1;
                            // A begin below 1 is clamped to the note's row; dics must hold
                            // columnName with more than end rows.
                            if (begin < 0)
                                begin = 0;
                            for (int k = begin; k <= end; k++)
                            {
                                sheet.Cells[i + k, j].PutValue(dics[columnName][k, 0]); //这里只能是从Dictionary中取数据了
                            }
                        }
                        else if (dics.ContainsKey(columnName))
                        {
                            // Other notes naming a key in dics fill rowCount rows from the note's
                            // row, so the array needs at least rowCount rows; decimalCols keys are
                            // stored as numbers. Unmatched notes write nothing.
                            for (int k = 0; k < rowCount; k++)
                            {
                                if (decimalCols.ContainsKey(columnName))
                                    sheet.Cells[i + k, j].PutValue(dics[columnName][k, 0], true);   //这里只能是从Dictionary中取数据了
                                else
                                    sheet.Cells[i + k, j].PutValue(dics[columnName][k, 0]);   //这里只能是从Dictionary中取数据了
                            }
                        }           
                    }
                }
            }
        }

        //1、合并一列的相同行数
        public static void MergeRow(Aspose.Cells.Worksheet sheet, string baseCol, string[] cols)
        {
            // For each column whose row-0 header is in cols, merges every run of consecutive rows
            // sharing the same baseCol text and centres it vertically.
            int iCols = sheet.Cells.MaxDataColumn;
            int iRows = sheet.Cells.MaxDataRow;

            // Without a header equal to baseCol, column 0 is the base.
            int iBase = 0;
            for (int i = 0; i <= iCols; i++)
            {
                if (sheet.Cells[0, i].StringValue == baseCol)
                {
                    iBase = i;
                    break;
                }
            }

            int iMrowBegin, iMrowEnd;
            // Text is compared from row 1 down, so empty cells match: A, A, B on rows 1-3 merge
            // rows 1-2, then row 3 alone; j then jumps to each run's end.
            for (int j = 1; j <= iRows; j++)
            {
                string value = sheet.Cells[j, iBase].StringValue;
                iMrowBegin = j;
                iMrowEnd = j;

                for (int jj = (j + 1); jj <= iRows; jj++)
                {
                    string value1 = sheet.Cells[jj, iBase].StringValue;
                    if (value1 != value)
                    {
                        break;
                    }
                    else
                    {
                        iMrowEnd = jj;
                    }
                }

                foreach (string col in cols)
                {
                    for (int i = 0; i <= iCols; i++)
                    {
                        if (sheet.Cells[0, i].StringValue == col)
                        {
                            sheet.Cells.Merge(j, i, (iMrowEnd - iMrowBegin + 1), 1);
                            Aspose.Cells.Style style = GetCharStyle(sheet.Workbook);
                            style.VerticalAlignment = Aspose.Cells.TextAlignmentType.Center;
                            sheet.Cells[j, i].SetStyle(style);
                        }
                    }
                }
                j = iMrowEnd;
            }
        }

        /// <summary>
        /// Writes a SUM under the last data row for each column whose row-0 header is in cols,
        /// using the first match only, then recalculates so totals hold values.
        /// </summary>
        public static void SumCol(Aspose.Cells.Worksheet sheet, string[] cols)
        { 
            int iCols = sheet.Cells.MaxDataColumn;
            int iRows = sheet.Cells.MaxDataRow;

            foreach (string col in cols)
            {
                for (int i = 0; i <= iCols; i++)
                {
                    if (sheet.Cells[0, i].StringValue == col)
                    {
                        // With MaxDataRow 10 and header index 2, cell (11, 2) gets SUM(C2:C11),
                        // every row below the header; iRows is fixed before the loop, so all
                        // totals share one row.
                        sheet.Cells[iRows + 1, i].SetFormula("SUM(" + ColNum2Name(i + 1) + "2:" + ColNum2Name(i + 1) + (iRows + 1).ToString() + ")", null);
                        Aspose.Cells.Style style = GetCharStyle(sheet.Workbook);
                        style.VerticalAlignment = Aspose.Cells.TextAlignmentType.Center;
                        sheet.Cells[iRows + 1, i].SetStyle(style);
                        break;
                    }
                }
            }
            sheet.Workbook.CalculateFormula();      
        }

        /// <summary>
        /// Converts a 1-based column number to Excel letters in bijective base 26; numbers outside
        /// 1 to 16384 throw.
        /// </summary>
        public static string ColNum2Name(int iColNum)
        {
            string result = "";
            if (iColNum < 1 || iColNum > 16384)
            {
                throw new Exception("列号超出范围");
            }
            while (iColNum > 0)
            {
                // Decrementing first maps 1-26 to A-Z with no zero digit: 28 becomes 27, 27 % 26 =
                // 1 gives 'B', 27 / 26 = 1 then gives 'A', so "AB".
                iColNum--;
                result = ((char)(65 + iColNum % 26)).ToString() + result;
                iColNum /= 26;
            }
            return result;
        }

        /// <summary>
        /// At each match, moves a DocumentBuilder to the matched node, writes text there, and
        /// returns Replace so the match itself is still replaced.
        /// </summary>
        public class ReplaceText : Aspose.Words.Replacing.IReplacingCallback
        {
            public string text { get; set; }
            public ReplaceText(string text)
            {
                this.text = text;
            }
            public Aspose.Words.Replacing.ReplaceAction Replacing(Aspose.Words.Replacing.ReplacingArgs e)
            {
                Aspose.Words.Node currentNode = e.MatchNode;
                Aspose.Words.Document d = currentNode.Document as Aspose.Words.Document;
                Aspose.Words.DocumentBuilder docBuilder = new Aspose.Words.DocumentBuilder(d);

                docBuilder.MoveTo(currentNode);
                docBuilder.Write(text);
                return Aspose.Words.Replacing.ReplaceAction.Replace;
            }
        }
    }
}
