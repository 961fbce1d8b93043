/*
 * Static helpers used across the program: copying properties by reflection, loose conversion of
 * object values to string, decimal, int and bool, converting and resizing images, Base64 text,
 * padding by display width, evaluating DataTable expressions, checking file types by extension,
 * zip archiving, time-difference text, a password rule, a Unix timestamp, and plain HTTP POST and
 * GET through RestSharp. The members share no state and can be called in any order. A few build on
 * each other: PadRight measures with GetLength, ComputeExpress parses through GetDecimal, and
 * ImageToByteArray picks its format through GetImageFormat.
 */
using ICSharpCode.SharpZipLib.Checksum;
using ICSharpCode.SharpZipLib.Zip;
using RestSharp;
using System;
using System.Collections;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;

namespace Pelleren
{
    /// <summary>
    /// 常用的类
    /// </summary>
    public class Common
    {
        /// <summary>
        /// 映射对象
        /// </summary>
        /// <typeparam name="TIn"></typeparam>
        /// <typeparam name="TOut"></typeparam>
        /// <param name="tIn"></param>
        /// <returns></returns>
        public static TOut TransReflection<TIn, TOut>(TIn tIn)
        {
            // TOut must have a public parameterless constructor, or Activator.CreateInstance<TOut>
            // throws. tIn.GetType() also throws when tIn is null, so a null source does not
            // produce an empty target.
            TOut tOut = Activator.CreateInstance<TOut>();
            var tInType = tIn.GetType();
            // Walks the target's public properties and looks each one up on the source's runtime
            // type by exact, case-sensitive name, so a source "name" does not fill a target
            // "Name". Properties that exist only on the source are ignored.
            foreach (PropertyInfo itemOut in tOut.GetType().GetProperties())
            {
                var itemIn = tInType.GetProperty(itemOut.Name);
                if (itemIn != null)
                {
                    // A failed read or assignment, such as an int into a string property or a
                    // property without a setter, is swallowed. That property keeps whatever value
                    // the constructor gave it.
                    try
                    {
                        itemOut.SetValue(tOut, itemIn.GetValue(tIn));//set:设置值。第一个参数是那个对象的值 第二个参数是需要设定的值。get：取值。第一个参数是哪个对象。
                    }
                    catch
                    {
                        continue;
                    }
                }

            }
            return tOut;
        }
        /// <summary>
        /// 复制Object属性
        /// </summary>
        /// <param name="copyfrom">复制源</param>
        /// <param name="copyto">复制目标</param>
        public static void ObjectCopy(object copyfrom, object copyto)
        {
            // Unlike TransReflection, the target already exists and names match
            // case-insensitively, so target properties with no match keep their current values.
            foreach (PropertyInfo p in copyfrom.GetType().GetProperties())
            {
                foreach (PropertyInfo p1 in copyto.GetType().GetProperties())
                {
                    // A source property named exactly "ID" is never copied, which preserves the
                    // target's key. The check is case-sensitive, so "Id" or "id" is still copied.
                    // Assignment errors are ignored, and break stops at the first target property
                    // whose name matches.
                    if (p.Name != "ID" && p.Name.Equals(p1.Name, StringComparison.OrdinalIgnoreCase))
                    {
                        try
                        {
                            p1.SetValue(copyto, p.GetValue(copyfrom, null), null);
                        }
                        catch { }
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// 获取字符串
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string GetString(object value)
        {
            // Null and any object whose ToString is empty both give "", so callers never receive
            // null. DBNull.Value also lands here, because its ToString is empty.
            if (value == null || value.ToString() == "") return "";
            return value.ToString();
        }

        /// <summary>
        /// 获取数字
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static decimal GetDecimal(object value)
        {
            decimal result = 0;
            if (value == null || value.ToString() == "") return 0;
            // Null and empty return 0 early. Any other text that decimal.TryParse rejects also
            // gives 0, because TryParse sets result to 0 on failure. Parsing uses the current
            // culture, so "1,5" and "1.5" may read differently on different machines.
            decimal.TryParse(value.ToString(), out result);

            return result;
        }

        /// <summary>
        /// 获取整数
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static int GetInt(object value)
        {
            // The -1 start value is always overwritten: empty input returns 0 early, and
            // int.TryParse sets result to 0 when it fails. So "abc" and "12.5" both yield 0, not
            // -1.
            int result = -1;
            if (value == null || value.ToString() == "") return 0;
            int.TryParse(value.ToString(), out result);

            return result;
        }

        /// <summary>
        /// 获取布尔型
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool GetBool(object value)
        {
            if (value == null || value.ToString() == "") return false;
            // Only "true" in any letter case and "1" count as true. "yes", "on", "2" and " true"
            // with a leading space all give false.
            if (value.ToString().Equals("true", StringComparison.OrdinalIgnoreCase) || value.ToString().Equals("1", StringComparison.OrdinalIgnoreCase)) return true;
            return false;
        }
        /// <summary>
        /// 将图像转换成字节数组
        /// </summary>
        /// <param name="imageIn"></param>
        /// <returns></returns>
        public static byte[] ImageToByteArray(Image imageIn)
        {
            // A null image yields an empty array, not null.
            byte[] data = new byte[0];
            if (imageIn == null) return data;

            MemoryStream ms = new MemoryStream();
            // The source's own encoding is kept for JPEG, GIF, PNG and BMP. Any other RawFormat,
            // such as the MemoryBmp of a Bitmap built in memory, is saved as JPEG.
            ImageFormat imgformat = GetImageFormat(imageIn);
            if (imgformat == null) imgformat = ImageFormat.Jpeg;
            imageIn.Save(ms, imgformat);
            return ms.ToArray();
        }
        /// <summary>
        /// 获取图片格式
        /// </summary>
        /// <param name="_img"></param>
        /// <returns></returns>
        private static ImageFormat GetImageFormat(Image _img)
        {
            // RawFormat is compared with ImageFormat.Equals, which matches on the format's Guid. A
            // null return tells the caller the format is none of these four.
            if (_img.RawFormat.Equals(ImageFormat.Jpeg)) return ImageFormat.Jpeg;
            if (_img.RawFormat.Equals(ImageFormat.Gif)) return ImageFormat.Gif;
            if (_img.RawFormat.Equals(ImageFormat.Png)) return ImageFormat.Png;
            if (_img.RawFormat.Equals(ImageFormat.Bmp)) return ImageFormat.Bmp;
            return null;
        }
        /// <summary>
        /// 将字段数据转变为图片
        /// </summary>
        /// <param name="byteArrayIn"></param>
        /// <returns></returns>
        public static Image ByteArrayToImage(byte[] byteArrayIn)
        {
            if (byteArrayIn == null || byteArrayIn.Length == 0) return null;
            // The stream is not disposed here because GDI+ reads from it for as long as the Image
            // lives, so it must stay open until the caller disposes the image. Bytes that are not
            // a valid image make Image.FromStream throw ArgumentException.
            MemoryStream ms = new MemoryStream(byteArrayIn);
            Image returnImage = Image.FromStream(ms);
            return returnImage;
        }
        /// <summary>
        /// base64编码
        /// </summary>
        /// <param name="code"></param>
        /// <param name="code_type"></param>
        /// <returns></returns>
        public static string EncodeBase64(string code, string code_type = "utf-8")
        {
            string encode = "";
            // The encoding lookup sits outside the try, so an unknown code_type name throws. Only
            // the Base64 step falls back to returning the input unchanged.
            byte[] bytes = Encoding.GetEncoding(code_type).GetBytes(code);
            try
            {
                encode = Convert.ToBase64String(bytes);
            }
            catch
            {
                encode = code;
            }
            return encode;
        }
        /// <summary>
        /// base64解码
        /// </summary>
        /// <param name="code"></param>
        /// <param name="code_type"></param>
        /// <returns></returns>
        public static string DecodeBase64(string code, string code_type = "utf-8")
        {
            string decode = "";
            // Malformed Base64 throws FormatException here, outside the try. The catch only covers
            // turning the decoded bytes into text with code_type.
            byte[] bytes = Convert.FromBase64String(code);
            try
            {
                decode = Encoding.GetEncoding(code_type).GetString(bytes);
            }
            catch
            {
                decode = code;
            }
            return decode;
        }

        /// <summary>
        /// 获取字符串长度
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static int GetLength(string str)
        {

            // A null str throws at this Length check; an empty string measures 0.
            if (str.Length == 0)
                return 0;
            else
            {
                // ASCIIEncoding writes '?' (63) for each non-ASCII character, so such characters
                // count as two: "ab中" gives 4. A real '?' counts as one.
                ASCIIEncoding ascii = new ASCIIEncoding();
                int tempLen = 0;
                byte[] s = ascii.GetBytes(str);
                for (int i = 0; i < s.Length; i++)
                {
                    if (s[i] == 63 && str[i] != '?')
                    {
                        tempLen += 2;
                    }
                    else
                    {
                        tempLen += 1;
                    }
                }
                return tempLen;
            }
        }
        /// <summary>
        /// 获取合格的SQL字符串
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static string GetSQLString(string s)
        {
            // Doubles each single quote so the text can sit inside a quoted SQL literal: "it's"
            // becomes "it''s". Null and empty are returned as given, and no other character is
            // changed.
            if (string.IsNullOrEmpty(s)) return s;
            return s.Replace("'", "''");
        }
        /// <summary>
        /// 获取常用比例图片
        /// </summary>
        /// <param name="sourceImage"></param>
        /// <param name="targetWidth"></param>
        /// <param name="targetHeight"></param>
        /// <returns></returns>
        public static Image GetImageWithSize(Image sourceImage, int targetWidth, int targetHeight)
        {
            try
            {
                // The result is always exactly targetWidth by targetHeight on a white background.
                // The source is scaled to fit inside while keeping its aspect ratio, and it is
                // never enlarged: a source smaller than the box is drawn at its own size.
                Bitmap destImage = new Bitmap(targetWidth, targetHeight);
                int x, y, w, h;
                Graphics g = Graphics.FromImage(destImage);
                g.Clear(Color.White);
                //判断是否宽度大于目标宽度
                if (sourceImage.Width > targetWidth && sourceImage.Height <= targetHeight)
                {
                    w = targetWidth;
                    // Integer division truncates. For example, a 1000x333 source fitted to width
                    // 500 gets h = 500*333/1000 = 166.
                    h = (w * sourceImage.Height) / sourceImage.Width;
                }
                else if (sourceImage.Width <= targetWidth && sourceImage.Height > targetHeight)
                {
                    h = targetHeight;
                    w = (h * sourceImage.Width) / sourceImage.Height;
                }
                else if (sourceImage.Width <= targetWidth && sourceImage.Height <= targetHeight)
                {
                    w = sourceImage.Width;
                    h = sourceImage.Height;

                }
                else
                {
                    // When both sides exceed the box, the width is fitted first, then the height
                    // if it still overflows. Example: 800x600 into 400x400 gives w 400 and h
                    // 400*600/800 = 300, which fits, so the image is drawn at x 0, y 50.
                    w = targetWidth;
                    h = (w * sourceImage.Height) / sourceImage.Width;
                    //判断是否高度大于目标高度
                    if (h > targetHeight)
                    {
                        h = targetHeight;
                        w = (h * sourceImage.Width) / sourceImage.Height;
                    }

                }

                //从中心画
                x = (targetWidth - w) / 2;
                y = (targetHeight - h) / 2;

                g.DrawImage(sourceImage, x, y, w, h);
                g.Dispose();

                // On success the source image is disposed, so the caller must not use it
                // afterwards. If something throws, for example a zero or negative target size in
                // the Bitmap constructor, the source is left undisposed and null is returned.
                sourceImage.Dispose();
                return destImage;
            }
            catch
            {
            }
            return null;
        }
        /// <summary>
        /// 获取计算结果
        /// </summary>
        /// <param name="formula"></param>
        /// <param name="dc"></param>
        /// <returns></returns>
        public static object ComputeExpress(string formula, DataAccess.DataColumn dc)
        {
            // The DataTable expression engine evaluates the formula: it becomes the Expression of
            // a string column, a row is added, and reading the cell yields the computed value as
            // text. Example: "2*3.456" with DecimalDigits 2 gives 6.912, which GetDecimal parses
            // and Math.Round turns into 6.91. Text that does not parse as a number becomes 0. A
            // null formula throws at Trim, before the try.
            formula = formula.Trim();
            try
            {
                DataTable dt = new DataTable();
                DataColumn dc1 = new DataColumn("col1", typeof(string), formula);
                dt.Columns.Add(dc1);
                dt.Rows.Add(new object[] { "" });
                object result = dt.Rows[0][0];
                decimal value = GetDecimal(result);
                return Math.Round(value, dc.DecimalDigits);
            }
            catch
            {
                // An invalid expression ends here with the string "0", while success returns a
                // decimal. Callers of this object-typed result can therefore receive either type.
                return "0";
            }

        }

        /// <summary>
        /// Pads s on the right with value until its width, as measured by GetLength, reaches
        /// length. Example: "ab中" measures 4, so PadRight("ab中", 6, '-') adds two characters and
        /// gives "ab中--". A string already that wide or wider is returned unchanged and never cut.
        /// </summary>
        public static string PadRight(string s, int length, char value)
        {
            int _tempLen = length - Common.GetLength(s);
            if (_tempLen > 0)
            {
                StringBuilder b = new StringBuilder();
                b.Append(value, _tempLen);
                return s + b.ToString();
            }
            return s;
        }

        /// <summary>
        /// 判断是否为图片
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static bool IsImage(string path)
        {
            //取出文件格式跟几个图片格式对比
            string ext = Path.GetExtension(path).ToUpper().Replace(".", "");
            // The comparison uses the upper-cased extension without its dot, so "a.JPG" and
            // "a.jpg" both match. A path with no extension gives "" and returns false. A null path
            // makes GetExtension return null, and ToUpper then throws.
            if (ext == "BMP" || ext == "JPG" || ext == "JPEG" || ext == "PNG" || ext == "GIF")
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 判断是否视频
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static bool IsVideo(string path)
        {
            //取出文件格式跟几个视频格式对比
            string ext = Path.GetExtension(path).ToUpper().Replace(".", "");
            // Same extension rule as IsImage, checked against six video types.
            if (ext == "MP4" || ext == "MPG" || ext == "WMV" || ext == "RMVB" || ext == "MOV" || ext == "3GP")
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 判断是否音频
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static bool IsAudio(string path)
        {
            //取出文件格式跟几个音频格式对比
            string ext = Path.GetExtension(path).ToUpper().Replace(".", "");
            // Only MP3 and WAV count, using the same extension test as IsImage.
            if (ext == "MP3" || ext == "WAV")
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 判断是否PDF
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static bool IsPdf(string path)
        {
            //取出文件格式对比
            string ext = Path.GetExtension(path).ToUpper().Replace(".", "");
            if (ext == "PDF")
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 判断是否txt
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static bool IsText(string path)
        {
            //取出文件格式对比
            string ext = Path.GetExtension(path).ToUpper().Replace(".", "");
            if (ext == "TXT")
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 获取星期数
        /// </summary>
        /// <param name="date"></param>
        /// <returns></returns>
        public static int GetWeekNum(DateTime date)
        {
            // Maps Monday to 1 through Sunday to 7, unlike the DayOfWeek enum, where Sunday is 0.
            // The switch matches the enum's English names, which DayOfWeek.ToString returns
            // whatever the culture.
            string sWeekName = date.DayOfWeek.ToString();
            int WeekNum = -1;
            switch (sWeekName)
            {
                case "Monday":
                    WeekNum = 1;
                    break;
                case "Tuesday":
                    WeekNum = 2;
                    break;
                case "Wednesday":
                    WeekNum = 3;
                    break;
                case "Thursday":
                    WeekNum = 4;
                    break;
                case "Friday":
                    WeekNum = 5;
                    break;
                case "Saturday":
                    WeekNum = 6;
                    break;
                case "Sunday":
                    WeekNum = 7;
                    break;
                default:
                    WeekNum = -1;
                    break;
            }
            return WeekNum;
        }
        /// <summary>
        /// arraylist转换为array
        /// </summary>
        /// <param name="arrayList"></param>
        /// <returns></returns>
        public static string[] GetArray(ArrayList arrayList)
        {
            // Each element is converted with ToString, and a null element throws
            // NullReferenceException. An empty list gives an empty array.
            string[] str = new string[arrayList.Count];

            for (int i = 0; i < arrayList.Count; i++)
            {
                str[i] = arrayList[i].ToString();
            }
            return str;
        }
        /// <summary>
        /// 压缩文件
        /// </summary>
        /// <param name="filenames"></param>
        /// <param name="name"></param>
        /// <param name="Level"></param>
        public static void ZipFile(string[] filenames, string name, int Level)
        {
            // File.Create overwrites any existing file at name. Level goes to SharpZipLib's
            // SetLevel, which takes 0 (store only) to 9 (best compression).
            ZipOutputStream s = new ZipOutputStream(File.Create(name));
            Crc32 crc32 = new Crc32();
            s.SetLevel(Level);
            try
            {
                foreach (string file in filenames)
                {
                    // Paths that do not exist are skipped silently, so the archive can hold fewer
                    // entries than filenames has.
                    if (!File.Exists(file))
                    {
                        continue;
                    }
                    // Each file is read into memory whole, so its size must fit in one byte array.
                    FileStream fs = File.OpenRead(file);
                    byte[] buffer = new byte[fs.Length];
                    fs.Read(buffer, 0, buffer.Length);

                    // Entries are named by file name only, so folder structure is dropped. Two
                    // inputs with the same name from different folders produce two entries with
                    // the same name.
                    ZipEntry entry = new ZipEntry(Path.GetFileName(file));
                    entry.DateTime = DateTime.Now;
                    entry.Size = fs.Length;
                    fs.Close();
                    // The size and CRC are set on the entry before PutNextEntry, computed from the
                    // full buffer. crc32 is reset so each checksum covers only its own file's
                    // bytes.
                    crc32.Reset();
                    crc32.Update(buffer);
                    entry.Crc = crc32.Value;
                    s.PutNextEntry(entry);
                    s.Write(buffer, 0, buffer.Length);
                }
            }
            catch
            {
                throw;
            }
            finally
            {
                // Finish writes the zip central directory and Close releases the file. Both run
                // even when the catch rethrows, so a partly written archive is still closed.
                s.Finish();
                s.Close();
            }
        }
        /// <summary>
        /// 时间差
        /// </summary>
        /// <param name="s1"></param>
        /// <param name="s2"></param>
        /// <returns></returns>
        public static string TimeDiff(string s1, string s2)
        {
            // Equal strings or an empty s2 give "". Otherwise both must parse with DateTime.Parse,
            // or the exception escapes; a null s2 does not match "" and throws in Parse.
            if (s1 == s2 || s2 == "") return "";
            DateTime time1 = DateTime.Parse(s1);

            DateTime time2 = DateTime.Parse(s2);
            //使用TimeSpan类计算时间差
            TimeSpan ts = time2.Subtract(time1);
            string day = "", hour = "", min = "", second = "";
            // Each nonzero part is appended with its unit, zero parts are left out and
            // milliseconds are ignored. Example: s1 "08:00:00" and s2 "09:30:05" give "1小时30分5秒".
            // When s2 is earlier, the parts are negative, as in "-1小时".
            if (ts.Days != 0) day = ts.Days.ToString() + "天";
            if (ts.Hours != 0) hour = ts.Hours.ToString() + "小时";
            if (ts.Minutes != 0) min = ts.Minutes.ToString() + "分";
            if (ts.Seconds != 0) second = ts.Seconds.ToString() + "秒";
            return day + hour + min + second;
        }
        /// <summary>
        /// 验证密码
        /// </summary>
        /// <param name="pwd"></param>
        /// <returns></returns>
        public static bool CheckPwd(string pwd)
        {
            // A null pwd throws here. Anything shorter than 8 characters fails before any
            // character class is checked.
            if (pwd.Length < 8) return false;
            //验证：①数字，②小写字母，③大写字母，④特殊字符 必须满足四者中三种类型
            int type = 0;
            string rex = "[0-9]";
            //验证是否有数字
            if (Regex.IsMatch(pwd, rex))
            {
                //验证成功
                type++;
            }
            rex = "[a-z]";
            //小写字母
            if (Regex.IsMatch(pwd, rex))
            {
                //验证成功
                type++;

            }

            rex = "[A-Z]";
            //大写字母
            if (Regex.IsMatch(pwd, rex))
            {
                type++;
            }

            // Any character that is not a letter, digit or underscore matches through \W, and the
            // underscore is listed explicitly, so this is the "other character" class. Example:
            // "abcDEF12" has digits, lower and upper case, which makes 3 classes, so it passes.
            // "abcdefgh" has 1 class and fails.
            rex = @"[\W_!@#$%^&`~()-+=]";
            if (Regex.IsMatch(pwd, rex))
            {
                //验证成功
                type++;
            }
            if (type < 3)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// 获取时间戳
        /// </summary>
        /// <returns></returns>
        public static string GetTimeStamp()
        {
            // Milliseconds since the Unix epoch in UTC, rounded to a whole number by
            // Convert.ToInt64 and returned as decimal digits.
            return Convert.ToInt64((DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalMilliseconds).ToString();
        }

        /// <summary>
        /// POST提交数据
        /// </summary>
        /// <param name="url"></param>
        /// <param name="json"></param>
        /// <returns></returns>
        public static string Post(string url, string json)
        {
            var client = new RestClient(url);
            var request = new RestRequest(Method.POST);
            request.AddHeader("cache-control", "no-cache");
            request.AddHeader("Content-Type", "application/json");
            request.AddHeader("content-type", "multipart/form-data; boundary=----WebKitFormBoundary7MA4YWxkTrZu0gW");
            // The json string is sent as the raw request body.
            request.AddParameter("application/json", json, ParameterType.RequestBody);
            IRestResponse response = client.Execute(request);
            // Only 200 OK returns the response body. Any other status, including other 2xx codes,
            // returns StatusDescription instead. Both are plain strings, so the caller cannot tell
            // them apart by type.
            if (response.StatusCode == System.Net.HttpStatusCode.OK)
            {
                return response.Content;
            }
            else
            {
                return response.StatusDescription;
            }
        }

        /// <summary>
        /// GET提交数据
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public static string Get(string url)
        {
            var client = new RestClient(url);
            var request = new RestRequest(Method.GET);
            IRestResponse response = client.Execute(request);
            // Same status handling as Post: the body on 200, StatusDescription otherwise.
            if (response.StatusCode == System.Net.HttpStatusCode.OK)
            {
                return response.Content;
            }
            else
            {
                return response.StatusDescription;
            }
        }

    }
}
