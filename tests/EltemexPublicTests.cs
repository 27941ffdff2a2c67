/*
 * Checks the Eltemex public utilities: Expression building WHERE and ORDER BY text, Config reading
 * the configure XML, and ErrorLog falling back to a file. It also covers the carry arithmetic of
 * the two id factories, PageIndex navigation, StringParam parsing and CacheManager expiry. The
 * Config tests rewrite a real shared file and always restore it, and the cache tests use their own
 * group name.
 */
using System;
using System.IO;
using System.Threading;
using Eltemex.Public;
using Xunit;

namespace Backend.Tests
{
    public class EltemexPublicTests
    {
        [Fact]
        public void ExpressionBuildsWhereAndOrderBy()
        {
            Expression exp = new Expression();
            // {S} quotes and escapes the value, and {N} inserts it as is. A non-numeric {N} value
            // such as A1 is quoted instead. Empty or null values add no condition.
            exp.AddLogic("Name={S}", "O'Neil");
            exp.AddLogic("Age>{N}", "30");
            exp.AddLogic("Code={N}", "A1");
            exp.AddLogic("Memo={S}", "");
            exp.AddLogic("Memo={S}", null);
            // The nested group joins its terms with OR and is added to the parent as a single AND
            // term.
            Expression sub = exp.AddExpression("OR");
            sub.AddLogic("Dept={S}", "a");
            sub.AddLogic("Dept={S}", "b");
            exp.AddSortLogic("Name", "ASC");
            exp.AddSortLogic("Age", "DESC");

            Assert.Equal("( (Name='O''Neil') AND (Age>30) AND (Code='A1') AND( (Dept='a') OR (Dept='b') ) )", exp.WhereString);
            Assert.Equal("Name ASC,Age DESC", exp.OrderByString);
            // Sorting belongs to the top-level expression; asking a sub-expression for it throws.
            Assert.Throws<Exception>(() => sub.AddSortLogic("Name", "ASC"));
            Assert.Equal("", new Expression().WhereString);

            Expression sized = new Expression();
            // A size after the type letter does not change the generated text.
            sized.AddLogic("SellerID={S,32}", "s1");
            Assert.Equal("( (SellerID='s1') )", sized.WhereString);
        }

        [Fact]
        public void ConfigFindsConfigureXmlAboveTheProgram()
        {
            Assert.Equal("Data Source=127.0.0.1;Initial Catalog=Admin", Config.Get("System", "AdminCntString"));
        }

        [Fact]
        public void ConfigKeepsItsSettingsWhileTheFileIsUnreadable()
        {
            // The file is overwritten with broken XML and restored in finally, because the other
            // Config test reads it.
            string file = Config.ConfigPath + Config.ConfigureFile;
            string saved = File.ReadAllText(file);
            try
            {
                File.WriteAllText(file, "<Configure>");
                // Waits a second and a half after the broken write; the setting must still be
                // returned as before.
                Thread.Sleep(1500);
                Assert.Equal("Data Source=127.0.0.1;Initial Catalog=Admin", Config.Get("System", "AdminCntString"));
            }
            finally
            {
                File.WriteAllText(file, saved);
            }
        }

        [Fact]
        public void ErrorLogWritesTheEntryToTheFileWhenTheDatabaseFails()
        {
            // A fresh Guid makes the entry unique, so finding it proves this call wrote it; the
            // file is read as UTF-16.
            string entry = "entry " + Guid.NewGuid();
            ErrorLog.Write("ErrorLogTest", entry, "user");
            Assert.Contains(entry, File.ReadAllText("C:\\GsErrorLog.txt", System.Text.Encoding.Unicode));
        }

        [Fact]
        public void IdSequencesCarryAndStopAtTheirWidth()
        {
            // Digits run 0-9 and then A-Z, so Z plus one carries and 00AZ becomes 00B0. The width
            // is fixed, so a value with no digit left to carry into throws OverflowException.
            Assert.Equal("00B0", IdFactory.AddSequNo("00AZ", 36));
            Assert.Equal("100", EPCIdFactory.AddSequNo("099", 10));
            Assert.Throws<OverflowException>(() => EPCIdFactory.AddSequNo("ZZ", 36));
            Assert.Throws<OverflowException>(() => IdFactory.AddSequNo("99", 10));
        }

        static PageIndex Pages(string action, int jumpNo, int current)
        {
            // With these values there are 3 pages: 10 records each on pages 1 and 2, and 5 on page
            // 3.
            PageIndex pi = new PageIndex("TRC:25;RCPP:10;CPN:" + current);
            pi.SetAction(action, jumpNo);
            pi.ExecAction();
            return pi;
        }

        [Fact]
        public void PageIndexMovesThroughThePages()
        {
            PageIndex next = Pages("PageNext", 0, 2);
            Assert.Equal(3, next.TotalPageCount);
            Assert.Equal(3, next.CurPageNo);
            Assert.Equal(5, next.CurPageRecordCount);
            // Zero-based record offset: (3 - 1) * 10 = 20.
            Assert.Equal(20, next.GetRecordStart());

            Assert.Equal(1, Pages("PagePre", 0, 2).CurPageNo);
            Assert.Equal(1, Pages("PageFirst", 0, 3).CurPageNo);
            Assert.Equal(3, Pages("PageLast", 0, 1).CurPageNo);
            Assert.Equal(2, Pages("PageJump", 2, 1).CurPageNo);
            // A jump past the end stops at the last page.
            PageIndex beyond = Pages("PageJump", 9, 1);
            Assert.Equal(3, beyond.CurPageNo);
            Assert.Equal(5, beyond.CurPageRecordCount);

            PageIndex back = new PageIndex(next.ToString());
            // Serialising adds the MRC and TDRC entries and the derived TPC and CPRC values.
            Assert.Equal("MRC:1000;TDRC:0;TRC:25;TPC:3;RCPP:10;CPN:3;CPRC:5;", back.ToString());
        }

        [Fact]
        public void StringParamParsesAndPrints()
        {
            // Spaces around pairs are trimmed, empty pairs are skipped and values are URL-decoded.
            // Only the text before a second colon is kept, so c is 2. Printing re-encodes the
            // space as +.
            StringParam sp = new StringParam("a:1; b:x%20y ;;c:2:3");
            Assert.Equal("1", sp["a"]);
            Assert.Equal("x y", sp["b"]);
            Assert.Equal("2", sp["c"]);
            Assert.Equal(new[] { "x y" }, sp.GetArray("b"));
            Assert.Null(sp.GetArray("none"));
            Assert.Equal("a:1;b:x+y;c:2", sp.ToString());
            // The pair separator and the key/value separator can both be replaced.
            Assert.Equal("k=v", new StringParam("k=v", ",", "=").ToString());
        }

        [Fact]
        public void CacheItemsExpireByTimeAndByFileChange()
        {
            // Static CacheItem setting, set to 0 before the items below are created.
            CacheItem.FixedCacheTime = 0;
            CacheItem timed = CacheManager.Set("test", "timed", CacheType.TimeSpanExpire, 1, "v");
            Assert.False(timed.CheckExpiration());
            Thread.Sleep(1100);
            Assert.True(CacheManager.Get("test", "timed").CheckExpiration());
            // An expiry check that finds the item expired also clears its Value.
            Assert.Null(timed.Value);

            string file = Path.GetTempFileName();
            CacheItem watched = CacheManager.Set("test", "file", CacheType.FileChangeExpire, file, "v");
            Assert.False(watched.CheckExpiration());
            // Moving the last-write time forward marks the watched item expired. Setting the same
            // key again with NoExpire replaces it.
            File.SetLastWriteTime(file, DateTime.Now.AddMinutes(1));
            Assert.True(watched.CheckExpiration());
            Assert.False(CacheManager.Set("test", "file", CacheType.NoExpire, null, "w").CheckExpiration());

            CacheItem still = CacheManager.Set("test", "still", CacheType.NoExpire, null, "v");
            Assert.False(still.CheckExpiration());
            // Passing a dependency that differs from the stored one counts as expired.
            Assert.True(still.CheckExpiration("other"));
            Assert.Null(CacheManager.Get("none", "timed"));
            // Unknown groups give null on Get and are ignored by Clear.
            CacheManager.Clear("none");
        }
    }
}
