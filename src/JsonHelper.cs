/*
 * Converts between JSON text and DataSet, DataTable or arbitrary objects, mostly through
 * Newtonsoft.Json. Empty results follow a shared convention. When ResultMsg.Info is "0" or the
 * record count is zero, the writing side emits only the comma-joined column names instead of JSON.
 * The matching reading side (JsonToDataSet(ResultMsg) and both JsonToDataTable overloads) splits
 * that list back into an empty table of string columns. One DataTableToJson overload builds JSON
 * by hand, quoting every value and escaping through ConvertJson. JsonToDataSet(string) parses with
 * JavaScriptSerializer instead.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using System.Web.Script.Serialization;

namespace Pelleren
{
    /// <summary>
    /// Json格式转换
    /// </summary>
    public class JsonHelper
    {
        /// <summary>
        /// dataset转换为json
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="ds"></param>
        /// <returns></returns>
        public static string DataSetToJson(ResultMsg msg, DataSet ds)
        {
            // Info "0" marks an empty result, and only the first table's column names are
            // returned: columns Id and Name give "Id,Name". Any other Info, including null,
            // serializes the whole DataSet. A DataSet with no tables makes Tables[0] throw.
            if (msg.Info!="0")
                return JsonConvert.SerializeObject(ds,  Newtonsoft.Json.Formatting.None);
            else
            {
                string columns = "";
                foreach (DataColumn dc in ds.Tables[0].Columns)
                {
                    if (columns == "") columns = dc.ColumnName;
                    else columns = columns + "," + dc.ColumnName;
                }
                return columns;
            }
                
        }
        /// <summary>
        /// DataTable转换为json，无记录时返回列名
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="totalRecord"></param>
        /// <returns></returns>
        public static string DataTableToJson(DataTable dt,int totalRecord)
        {
            // The choice rests on totalRecord, not on dt.Rows.Count, so a zero count yields the
            // column-name list even if dt holds rows.
            if(totalRecord != 0)
                return JsonConvert.SerializeObject(dt);
            else
            {
                string columns = "";
                foreach (DataColumn dc in dt.Columns)
                {
                    if (columns == "") columns = dc.ColumnName;
                    else columns = columns + "," + dc.ColumnName;
                }
                return columns;
            }
        }
        /// <summary>
        /// DataTable转换为带名称和总数的json
        /// </summary>
        /// <param name="jsonName"></param>
        /// <param name="dt"></param>
        /// <param name="totalRecord"></param>
        /// <returns></returns>
        public static string DataTableToJson(string jsonName, DataTable dt, int totalRecord)
        {
            StringBuilder Json = new StringBuilder();
            try
            {
                // Output has the shape {"jsonName":[{...},...],"Total":n}. jsonName and the column
                // names are written as given, without ConvertJson. Every cell value becomes a JSON
                // string, numbers and booleans included.
                Json.Append("{\"" + jsonName + "\":[");
                if (dt.Rows.Count > 0)
                {
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        Json.Append("{");
                        for (int j = 0; j < dt.Columns.Count; j++)
                        {
                            string key = dt.Columns[j].ColumnName;
                            // '|' in a column name becomes '_', and the exact name "~ID~" becomes
                            // "id".
                            key = key.Replace("|", "_");
                            if (key == "~ID~") key = "id";
                            string val = dt.Rows[i][j].ToString();
                            val = ConvertJson(val);
                            if (dt.Columns[j].DataType.ToString().Equals("system.boolean", StringComparison.OrdinalIgnoreCase))
                            {
                                // Only the text "True" becomes "true"; False and DBNull both
                                // become an empty string.
                                if (val == "True") val = "true";
                                else val = "";
                                Json.Append("\"" + key + "\":\"" + val + "\"");
                            }
                            else if (dt.Columns[j].DataType.ToString().Equals("system.decimal", StringComparison.OrdinalIgnoreCase))
                            {
                                // Decimals pass through double and back to text, which drops
                                // trailing zeros: 1.50 gives "1.5". DBNull arrives as empty text,
                                // fails to parse and gives "0". Both conversions use the current
                                // culture.
                                double d;
                                double.TryParse(val, out d);
                                string s = d.ToString();
                                Json.Append("\"" + key + "\":\"" + s + "\"");
                            }
                            else
                                Json.Append("\"" + key + "\":\"" + val + "\"");

                            if (j < dt.Columns.Count - 1)
                            {
                                Json.Append(",");
                            }
                        }
                        Json.Append("}");
                        if (i < dt.Rows.Count - 1)
                        {
                            Json.Append(",");
                        }
                    }
                }
                // Total carries totalRecord, which can differ from the number of rows written, for
                // example one page of rows out of a larger count.
                Json.Append("],\"Total\":" + totalRecord);
                Json.Append("}");
            }
            catch
            {

            }



            // Any exception is swallowed, and whatever was built so far is returned, which may be
            // incomplete JSON.
            return Json.ToString();
        }
        /// <summary>
        /// 返回Json串需要进行转义
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static string ConvertJson(string s)
        {
            // Backslashes must be doubled first, or the backslashes added for \r and \n would be
            // doubled again. Tabs become a space, and double quotes become single quotes rather
            // than being escaped, so C:\a"b gives C:\\a'b. A null s throws.
            s = s.Replace("\\", "\\\\");
            s = s.Replace("\r", "\\r");
            s = s.Replace("\n", "\\n");
            s = s.Replace("\t", " ");
            s = s.Replace("\"", "'");

            return s;
        }
        /// <summary>
        /// obj 转换为json
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static string ObjectToJson(object obj)
        {
            string json = JsonConvert.SerializeObject(obj);
            return json;
        }
        /// <summary>
        /// json转换为数据对象
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static T JsonToObject<T>(object obj)
        {
            try
            {
                // obj goes through Common.GetString, so null becomes "" before deserializing. Any
                // parse or conversion error yields default(T), which for reference types is null
                // and looks the same as a JSON null.
                return JsonConvert.DeserializeObject<T>(Common.GetString(obj));
            }
            catch
            {
                return default(T); 
            }
        }
        /// <summary>
        /// json转DataSet
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        public static DataSet JsonToDataSet(ResultMsg msg)
        {
            try
            {
                // Info "0" means Data holds the column-name list written by DataSetToJson; any
                // other Info means Data is DataSet JSON. Any failure, such as null Data or a
                // duplicate column name, returns null.
                if (msg.Info != "0")
                    return JsonHelper.FromJson<DataSet>(msg.Data.ToString());

                DataSet ds = new DataSet();
                DataTable dt = new DataTable();
                // Each name becomes a string column of one empty table named "Table", so
                // ds.Tables["Table"] finds it.
                string[] column = msg.Data.ToString().Split(',');
                foreach (string c in column)
                {
                    dt.Columns.Add(c);
                }
                dt.TableName = "Table";
                ds.Tables.Add(dt);
                return ds;
            }
            catch
            {
                return null;
            }

        }
        /// <summary>
        /// json转DataTable
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        public static DataTable JsonToDataTable(ResultMsg msg)
        {
            // Same convention as JsonToDataSet(ResultMsg) but without a try, so parse errors and a
            // null Data reach the caller.
            if (msg.Info != "0")
                return JsonHelper.FromJson<DataTable>(msg.Data.ToString());

            DataTable dt = new DataTable();
            string[] column = msg.Data.ToString().Split(',');
            foreach (string c in column)
            {
                dt.Columns.Add(c);
            }
            return dt;
        }
        /// <summary>
        /// json转DataTable
        /// </summary>
        /// <param name="table"></param>
        /// <param name="rowCount"></param>
        /// <returns></returns>
        public static DataTable JsonToDataTable(string table, string rowCount)
        {
            // rowCount is compared as text: only exactly "0" selects the column-list path, while
            // "" or " 0" is read as JSON.
            if (rowCount != "0")
                return JsonHelper.FromJson<DataTable>(table);

            DataTable dt = new DataTable();
            string[] column =table.Split(',');
            foreach(string c in column)
            {
                dt.Columns.Add(c);
            }
            return dt;
        }
        /// <summary>
        /// json反序列化为对象
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="jsonText"></param>
        /// <returns></returns>
        public static T FromJson<T>(string jsonText)
        {
            // Null JSON values are skipped, existing collections are replaced rather than appended
            // to, unknown JSON members are ignored, and reference loops are skipped. A null
            // jsonText makes the StringReader constructor throw.
            JsonSerializer serializer = new JsonSerializer
            {
                NullValueHandling = NullValueHandling.Ignore,
                ObjectCreationHandling = ObjectCreationHandling.Replace,
                MissingMemberHandling = MissingMemberHandling.Ignore,
                ReferenceLoopHandling = ReferenceLoopHandling.Ignore
            };


            StringReader sr = new StringReader(jsonText);
            JsonTextReader reader = new JsonTextReader(sr);
            // Deserialize returns null for empty input or a JSON null. The cast then gives null
            // for a reference type and throws NullReferenceException for a value type.
            T val = (T)serializer.Deserialize(reader, typeof(T));
            reader.Close();
            return val;
        }
        /// <summary>
        /// json转DataSet
        /// </summary>
        /// <param name="json"></param>
        /// <returns></returns>
        public static DataSet JsonToDataSet(string json)
        {
            try
            {
                DataSet ds = new DataSet();
                JavaScriptSerializer javaScriptSerializer = new JavaScriptSerializer();
                // The JSON must be an object whose every property is an array of objects. For
                // example, {"T1":[{"a":1},{"a":2,"b":3}]} gives table T1 with columns a and b. Any
                // other shape fails a cast, and the method returns null.
                Dictionary<string, object> jsonDict = (Dictionary<string, object>)javaScriptSerializer.DeserializeObject(json);
                foreach (var item in jsonDict)
                {
                    DataTable dt = new DataTable(item.Key);
                    object[] itemValueArr = (object[])item.Value;
                    foreach (var itemArr in itemValueArr)
                    {
                        Dictionary<string, object> itemDict = (Dictionary<string, object>)itemArr;
                        DataRow dr = dt.NewRow();
                        foreach (var itemValue in itemDict)
                        {
                            // Columns are created as they are first seen across rows and are
                            // string-typed, so earlier rows hold DBNull in columns added later; in
                            // the example above, the first row's b stays DBNull.
                            if (!dt.Columns.Contains(itemValue.Key))
                            {
                                dt.Columns.Add(itemValue.Key);
                                dr[itemValue.Key] = itemValue.Value;
                            }
                            else
                            {
                                dr[itemValue.Key] = itemValue.Value;
                            }
                        }
                        dt.Rows.Add(dr);
                    }
                    ds.Tables.Add(dt);
                }
                return ds;
            }
            catch
            {
                return null;
            }

        }

    }
}
