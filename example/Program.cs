/*
 * Builds a two-row table of names and integer quantities, prints what a few static helpers return
 * for sample inputs, then exports the table to report.xlsx in the working directory and prints
 * that file's full path and size.
 */
using System;
using System.Data;
using System.IO;
using Pelleren.Web;

namespace Pelleren.Example
{
    /// <summary>
    /// 示例：调用几个公共方法并打印结果
    /// </summary>
    public class Program
    {
        public static void Main()
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("Name");
            dt.Columns.Add("Qty", typeof(int));
            dt.Rows.Add("apple", 3);
            dt.Rows.Add("pear", 5);

            Console.WriteLine("GetSQLString: " + Common.GetSQLString("it's"));
            Console.WriteLine("PadRight: [" + Common.PadRight("中文", 6, '.') + "]");
            Console.WriteLine("Password level of Passw0rd!: " + PasswordLevelKit.GetPasswordLevel("Passw0rd!"));
            Console.WriteLine("DataTableToJson: " + JsonHelper.DataTableToJson("rows", dt, dt.Rows.Count));

            string xlsx = Path.GetFullPath("report.xlsx");
            AsposeInterface.ExportDataTable(dt, xlsx, "Fruit", "");
            // FileInfo.Length reads the size from disk, so this line throws if nothing was written
            // at that path.
            Console.WriteLine("ExportDataTable wrote " + xlsx + " (" + new FileInfo(xlsx).Length + " bytes)");
        }
    }
}
