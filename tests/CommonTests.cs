/*
 * Checks the Common helpers one behaviour per test: property copying, null-tolerant conversions,
 * image bytes and resizing, Base64, width-aware padding, expression rounding, file kinds,
 * weekdays, zipping, time spans, password rules, timestamps and HTTP calls. Most tests compare
 * return values directly. The zip test writes real files in a temp folder, and the HTTP test
 * starts a local HttpListener on a free port and serves it from a second thread.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using ICSharpCode.SharpZipLib.Zip;
using Xunit;

namespace Pelleren.Tests
{
    public class CommonTests
    {
        /// <summary>
        /// Source and Target differ in name case and type: ID against id, Age as text against an
        /// int that starts at -1, and Target has both name and Name.
        /// </summary>
        public class Source
        {
            public int ID { get; set; }
            public string Name { get; set; }
            public string Age { get; set; }
        }

        public class Target
        {
            public int id { get; set; }
            public string name { get; set; }
            public string Name { get; set; }
            public int Age { get; set; } = -1;
        }

        [Fact]
        public void TransReflection_CopiesExactNamesAndSkipsMismatchedTypes()
        {
            // Only properties with the same name and type are copied: Name lands in Name, name
            // stays null, Age keeps -1 and id stays 0.
            Target t = Common.TransReflection<Source, Target>(new Source { ID = 5, Name = "a", Age = "x" });
            Assert.Equal("a", t.Name);
            Assert.Null(t.name);
            Assert.Equal(-1, t.Age);
            Assert.Equal(0, t.id);
        }

        [Fact]
        public void ObjectCopy_MatchesAnyCaseButNeverID()
        {
            // ObjectCopy is expected to match names in any case yet leave id at 9, and to put Name
            // into name rather than Name.
            Target t = new Target { id = 9 };
            Common.ObjectCopy(new Source { ID = 5, Name = "a", Age = "x" }, t);
            Assert.Equal(9, t.id);
            Assert.Equal("a", t.name);
            Assert.Null(t.Name);
            Assert.Equal(-1, t.Age);
        }

        [Fact]
        public void Conversions_AreNullAndTextSafe()
        {
            // Bad or null input gives an empty string, zero or false instead of throwing; GetBool
            // takes TRUE in any case and the number 1, but not yes.
            Assert.Equal("", Common.GetString(null));
            Assert.Equal("12", Common.GetString(12));
            Assert.Equal(1.5m, Common.GetDecimal("1.5"));
            Assert.Equal(0m, Common.GetDecimal("x"));
            Assert.Equal(42, Common.GetInt("42"));
            Assert.Equal(0, Common.GetInt("abc"));
            Assert.Equal(0, Common.GetInt(null));
            Assert.True(Common.GetBool("TRUE"));
            Assert.True(Common.GetBool(1));
            Assert.False(Common.GetBool("yes"));
            Assert.False(Common.GetBool(null));
        }

        /// <summary>
        /// Returns a red PNG image. The MemoryStream is left open because an Image made by
        /// Image.FromStream needs its stream for as long as the image lives.
        /// </summary>
        private static Image Png(int width, int height)
        {
            using (Bitmap bmp = new Bitmap(width, height))
            using (Graphics g = Graphics.FromImage(bmp))
            {
                g.Clear(Color.Red);
                MemoryStream ms = new MemoryStream();
                bmp.Save(ms, ImageFormat.Png);
                return Image.FromStream(ms);
            }
        }

        [Fact]
        public void ImageBytes_RoundTripInTheImagesOwnFormat()
        {
            byte[] bytes = Common.ImageToByteArray(Png(30, 20));
            // 0x89 is the first byte of the PNG signature, so a PNG image is written back as PNG.
            Assert.Equal(0x89, bytes[0]);
            Image back = Common.ByteArrayToImage(bytes);
            Assert.Equal(new Size(30, 20), back.Size);
            Assert.Equal(ImageFormat.Png, back.RawFormat);

            // A Bitmap made in memory has no file format of its own, and the test expects it to be
            // written as JPEG, whose bytes start FF D8.
            byte[] jpeg = Common.ImageToByteArray(new Bitmap(4, 4));
            Assert.Equal(new byte[] { 0xFF, 0xD8 }, jpeg.Take(2));
            // null gives an empty array, and an empty array gives null.
            Assert.Empty(Common.ImageToByteArray(null));
            Assert.Null(Common.ByteArrayToImage(new byte[0]));
        }

        [Fact]
        public void GetImageWithSize_FitsAndCentresOnWhite()
        {
            // A 400 by 200 image scaled to fit 100 by 100 becomes 100 by 50, centred in rows 25 to
            // 74, so row 10 is white padding and row 50 is red.
            Bitmap wide = (Bitmap)Common.GetImageWithSize(Png(400, 200), 100, 100);
            Assert.Equal(new Size(100, 100), wide.Size);
            Assert.Equal(Color.White.ToArgb(), wide.GetPixel(50, 10).ToArgb());
            Assert.Equal(Color.Red.ToArgb(), wide.GetPixel(50, 50).ToArgb());

            // A 10 by 10 image is not enlarged: centred in 30 by 30 it covers 10 to 19, so x 5 is
            // white and x 15 is red.
            Bitmap small = (Bitmap)Common.GetImageWithSize(Png(10, 10), 30, 30);
            Assert.Equal(Color.White.ToArgb(), small.GetPixel(5, 15).ToArgb());
            Assert.Equal(Color.Red.ToArgb(), small.GetPixel(15, 15).ToArgb());
        }

        [Fact]
        public void Base64_RoundTripsAndRejectsBadText()
        {
            // Text round-trips through Base64 and back, Chinese included, and invalid Base64
            // throws FormatException.
            Assert.Equal("YWJj", Common.EncodeBase64("abc"));
            Assert.Equal("你好 abc", Common.DecodeBase64(Common.EncodeBase64("你好 abc")));
            Assert.Throws<FormatException>(() => Common.DecodeBase64("not base64!"));
        }

        [Fact]
        public void LengthAndPadRight_CountNonAsciiAsTwo()
        {
            // Each non-ASCII character counts as two, so ab中 is 4 wide and padding to 6 adds two
            // stars; text already wider than the width comes back unchanged.
            Assert.Equal(4, Common.GetLength("ab中"));
            Assert.Equal(0, Common.GetLength(""));
            Assert.Equal("ab中**", Common.PadRight("ab中", 6, '*'));
            Assert.Equal("abcdef", Common.PadRight("abcdef", 3, '*'));
        }

        [Fact]
        public void GetSQLString_DoublesQuotes()
        {
            // Single quotes are doubled for SQL literals, and null passes through as null.
            Assert.Equal("it''s", Common.GetSQLString("it's"));
            Assert.Null(Common.GetSQLString(null));
        }

        [Fact]
        public void ComputeExpress_RoundsToTheColumnOrGivesZeroText()
        {
            DataAccess.DataColumn dc = new DataAccess.DataColumn { DecimalDigits = 2 };
            // 10/3 with a trailing space evaluates to 3.333…, rounded to the column's 2 digits; an
            // expression that cannot be evaluated gives the text 0, not a number.
            Assert.Equal(3.33m, Common.ComputeExpress("10/3 ", dc));
            Assert.Equal("0", Common.ComputeExpress("1+", dc));
        }

        [Fact]
        public void FileKinds_GoByExtension()
        {
            // Only the extension counts, in any case, and a name without one matches no kind.
            Assert.True(Common.IsImage("photo.JpG"));
            Assert.False(Common.IsImage("photo"));
            Assert.True(Common.IsVideo("a.mp4"));
            Assert.True(Common.IsAudio("a.wav"));
            Assert.True(Common.IsPdf("a.PDF"));
            Assert.True(Common.IsText("a.txt"));
            Assert.False(Common.IsText("a.pdf"));
        }

        [Fact]
        public void GetWeekNum_RunsMondayToSunday()
        {
            // The first date is a Monday and the second the Sunday before it, so a week runs from
            // 1 for Monday to 7 for Sunday.
            Assert.Equal(1, Common.GetWeekNum(new DateTime(2026, 12, 14)));
            Assert.Equal(7, Common.GetWeekNum(new DateTime(2026, 12, 13)));
        }

        [Fact]
        public void GetArray_GivesTheElementsAsText()
        {
            // Each element becomes its string form, so the int 2 comes out as "2".
            Assert.Equal(new[] { "a", "2" }, Common.GetArray(new ArrayList { "a", 2 }));
        }

        [Fact]
        public void ZipFile_ZipsExistingFilesAndSkipsMissingOnes()
        {
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "a.txt"), "alpha");
            File.WriteAllText(Path.Combine(dir, "b.txt"), "beta");
            string zip = Path.Combine(dir, "out.zip");
            // missing.txt does not exist and is left out; the other files are stored under their
            // bare names, in the order given, at level 9.
            Common.ZipFile(new[] { "a.txt", "missing.txt", "b.txt" }.Select(f => Path.Combine(dir, f)).ToArray(), zip, 9);

            using (ZipFile archive = new ZipFile(zip))
            {
                Assert.Equal(new[] { "a.txt", "b.txt" }, archive.Cast<ZipEntry>().Select(e => e.Name));
                using (StreamReader reader = new StreamReader(archive.GetInputStream(archive.GetEntry("b.txt"))))
                    Assert.Equal("beta", reader.ReadToEnd());
            }
        }

        [Fact]
        public void TimeDiff_ShowsNonZeroParts()
        {
            // Zero parts are dropped, so a day and five seconds gives 1天5秒 with no hours or
            // minutes; an empty end gives an empty string.
            Assert.Equal("1小时30分5秒", Common.TimeDiff("2026-01-01 10:00:00", "2026-01-01 11:30:05"));
            Assert.Equal("1天5秒", Common.TimeDiff("2026-01-01 10:00:00", "2026-01-02 10:00:05"));
            Assert.Equal("", Common.TimeDiff("2026-01-01", ""));
        }

        [Fact]
        public void CheckPwd_NeedsEightCharactersOfThreeKinds()
        {
            // A password needs at least eight characters of three kinds among upper case, lower
            // case, digit and symbol. abcdefg1 has only two kinds, and Ab1! has enough kinds but
            // only four characters.
            Assert.True(Common.CheckPwd("Abcdefg1"));
            Assert.True(Common.CheckPwd("abcdef1!"));
            Assert.False(Common.CheckPwd("abcdefg1"));
            Assert.False(Common.CheckPwd("abcdefgh*"));
            Assert.False(Common.CheckPwd("Ab1!"));
        }

        [Fact]
        public void GetTimeStamp_IsUnixMilliseconds()
        {
            // Milliseconds since the Unix epoch, allowed to be five seconds off either way.
            long now = (long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalMilliseconds;
            Assert.InRange(long.Parse(Common.GetTimeStamp()), now - 5000, now + 5000);
        }

        [Fact]
        public void PostAndGet_GiveTheBodyOn200AndTheStatusTextOtherwise()
        {
            // Binding to port 0 lets the OS pick a free port, which is released at once so
            // HttpListener can take it.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            string url = "http://127.0.0.1:" + port + "/";
            using (HttpListener server = new HttpListener())
            {
                server.Prefixes.Add(url);
                server.Start();
                Thread serving = new Thread(() =>
                {
                    // Serves exactly the three requests below, echoing the method and body;
                    // /missing answers 404 with the same echo as its body.
                    for (int i = 0; i < 3; i++)
                    {
                        HttpListenerContext ctx = server.GetContext();
                        string body = new StreamReader(ctx.Request.InputStream).ReadToEnd();
                        if (ctx.Request.Url.AbsolutePath == "/missing")
                            ctx.Response.StatusCode = 404;
                        byte[] reply = Encoding.UTF8.GetBytes(ctx.Request.HttpMethod + ":" + body);
                        ctx.Response.OutputStream.Write(reply, 0, reply.Length);
                        ctx.Response.Close();
                    }
                });
                serving.Start();
                Assert.Equal("POST:{\"a\":1}", Common.Post(url + "echo", "{\"a\":1}"));
                Assert.Equal("GET:", Common.Get(url + "echo"));
                // On a non-200 reply Get gives the status text, not the body.
                Assert.Equal("Not Found", Common.Get(url + "missing"));
                // Waits up to ten seconds for the server thread to finish all three requests.
                Assert.True(serving.Join(10000));
            }
        }
    }
}
