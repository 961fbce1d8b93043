/*
 * Checks JsonHelper's conversions between DataSet or DataTable objects and strings, where the Info
 * code picks the form: "0" carries only comma-joined column names and other codes carry row data.
 * It also pins the exact grid JSON text, plain object serialization and the table built from each
 * JSON array.
 */
using System;
using System.Data;
using Xunit;

namespace Pelleren.Tests
{
    public class JsonHelperTests
    {
        private static DataTable Table()
        {
            DataTable dt = new DataTable("Table");
            dt.Columns.Add("Code");
            dt.Columns.Add("Name");
            dt.Rows.Add("1", "a");
            dt.Rows.Add("2", "b");
            return dt;
        }

        [Fact]
        public void DataSet_RoundTripsAndInfoZeroGivesColumnNames()
        {
            DataSet ds = new DataSet();
            ds.Tables.Add(Table());
            ResultMsg msg = new ResultMsg { Info = "1" };
            // The text goes into Data because JsonToDataSet reads both Info and Data from the
            // message.
            msg.Data = JsonHelper.DataSetToJson(msg, ds);
            DataSet back = JsonHelper.JsonToDataSet(msg);
            Assert.Equal("b", back.Tables["Table"].Rows[1]["Name"]);

            ResultMsg empty = new ResultMsg { Info = "0" };
            // With Info "0" only column names are emitted, so reading them back gives columns and
            // no rows.
            empty.Data = JsonHelper.DataSetToJson(empty, ds);
            Assert.Equal("Code,Name", empty.Data);
            DataTable columns = JsonHelper.JsonToDataSet(empty).Tables["Table"];
            Assert.Equal(new[] { "Code", "Name" }, new[] { columns.Columns[0].ColumnName, columns.Columns[1].ColumnName });
            Assert.Empty(columns.Rows);

            // A message without Data yields null here.
            Assert.Null(JsonHelper.JsonToDataSet(new ResultMsg { Info = "1" }));
        }

        [Fact]
        public void DataTable_RoundTripsInBothForms()
        {
            // The int 2 and the string "2" pick the same row-bearing form on both sides.
            string json = JsonHelper.DataTableToJson(Table(), 2);
            Assert.Equal("a", JsonHelper.JsonToDataTable(json, "2").Rows[0]["Name"]);
            Assert.Equal("2", JsonHelper.JsonToDataTable(new ResultMsg { Info = "2", Data = json }).Rows[1]["Code"]);

            string names = JsonHelper.DataTableToJson(Table(), 0);
            Assert.Equal("Code,Name", names);
            Assert.Equal(2, JsonHelper.JsonToDataTable(names, "0").Columns.Count);
            Assert.Equal(2, JsonHelper.JsonToDataTable(new ResultMsg { Info = "0", Data = names }).Columns.Count);
            // Unlike JsonToDataSet, this reader throws when Data is missing.
            Assert.ThrowsAny<Exception>(() => JsonHelper.JsonToDataTable(new ResultMsg { Info = "1" }));
        }

        [Fact]
        public void DataTableToJson_BuildsTheGridJson()
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("~ID~");
            dt.Columns.Add("A|B");
            dt.Columns.Add("Ok", typeof(bool));
            dt.Columns.Add("Amt", typeof(decimal));
            dt.Rows.Add("1", "say \"hi\"\n\\", true, 1.50m);
            dt.Rows.Add("2", "x\ty", false, 2m);
            // The expected text pins each rewrite: "~ID~" becomes "id", "|" becomes "_", double
            // quotes become single, newline and backslash are escaped, a tab becomes a space,
            // false prints as an empty string, 1.50m prints as "1.5", and the last argument
            // becomes Total.
            Assert.Equal("{\"rows\":[{\"id\":\"1\",\"A_B\":\"say 'hi'\\n\\\\\",\"Ok\":\"true\",\"Amt\":\"1.5\"},{\"id\":\"2\",\"A_B\":\"x y\",\"Ok\":\"\",\"Amt\":\"2\"}],\"Total\":5}",
                JsonHelper.DataTableToJson("rows", dt, 5));
            Assert.Equal("{\"rows\":[],\"Total\":0}", JsonHelper.DataTableToJson("rows", new DataTable(), 0));
        }

        public class Item
        {
            public string Name { get; set; }
            public int Count { get; set; }
        }

        [Fact]
        public void Objects_RoundTripAndBadJsonGivesDefault()
        {
            string json = JsonHelper.ObjectToJson(new Item { Name = "a", Count = 3 });
            Assert.Equal("{\"Name\":\"a\",\"Count\":3}", json);
            Assert.Equal(3, JsonHelper.JsonToObject<Item>(json).Count);
            // Malformed input returns null rather than throwing.
            Assert.Null(JsonHelper.JsonToObject<Item>("{bad"));
            // Unknown keys are ignored, and a null Count does not stop the parse.
            Assert.Equal("b", JsonHelper.FromJson<Item>("{\"Name\":\"b\",\"Other\":1,\"Count\":null}").Name);
        }

        [Fact]
        public void JsonToDataSet_MakesATableOfEachArray()
        {
            // Values come back as strings, a key missing from a row leaves DBNull, and the empty
            // array "c" still makes a table.
            DataSet ds = JsonHelper.JsonToDataSet("{\"a\":[{\"x\":1},{\"x\":2,\"y\":\"b\"}],\"c\":[]}");
            Assert.Equal(2, ds.Tables.Count);
            DataTable a = ds.Tables["a"];
            Assert.Equal("2", a.Rows[1]["x"]);
            Assert.Equal(DBNull.Value, a.Rows[0]["y"]);
            Assert.Equal("b", a.Rows[1]["y"]);
            // A top-level array gives null.
            Assert.Null(JsonHelper.JsonToDataSet("[1,2]"));
        }
    }
}
