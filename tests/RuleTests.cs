/*
 * Checks the parsing, query-building, cache-trimming and text-layout rules of the Form1,
 * flickrPhoto and PhotoInfoLabel classes by calling them directly, with private members reached
 * through FormRunner.Call and reflection. The bareForm helper builds a Form1 whose constructor
 * never runs, and fills only the photo list and count that these rules read. The cached helper
 * builds photos that look already downloaded, with a chosen byte size and age, for the cache
 * checks. Text wrapping runs on a task with a time limit, so a wrap that never ends fails the test
 * instead of hanging it.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using flickr_Mobile;
using Xunit;

namespace flickrMobile.Tests
{
    /// <summary>
    /// The rules the jobs rest on, called directly (private members through reflection).
    /// </summary>
    public class RuleTests
    {
        /// <summary>
        /// Reads a private instance field by name; GetField returns null for an unknown name, so a
        /// misspelt name throws a NullReferenceException.
        /// </summary>
        private static T field<T>(object target, string name)
        {
            return (T)target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);
        }

        /// <summary>
        /// A Form1 with no window, holding only these photos, for its rules that need no more.
        /// </summary>
        private static Form1 bareForm(params flickrPhoto[] photos)
        {
            // No constructor runs, so no window or controls are created; suppressing the finalizer
            // keeps it from running on an object that was never constructed.
            Form1 form = (Form1)FormatterServices.GetUninitializedObject(typeof(Form1));
            GC.SuppressFinalize(form);
            // One hundred slots, the same limit createImagesList is checked against below.
            flickrPhoto[] list = new flickrPhoto[100];
            photos.CopyTo(list, 0);
            typeof(Form1).GetField("flickrPhotosList", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(form, list);
            // The count is set to the photos passed, so later slots stay null and outside the
            // count.
            typeof(Form1).GetField("imageCount", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(form, photos.Length);
            return form;
        }

        [Fact]
        public void ParseImageItemsReadsEachAttributeAndClearsThePhotoState()
        {
            flickrPhoto photo = new flickrPhoto();
            photo.gotImage = photo.gotIcon = true;
            photo.info = "old";
            // isfamily is absent from the input, so it is expected to come back as an empty
            // string.
            photo.parseImageItems("id=\"42\" owner=\"1@N00\" secret=\"ab\" server=\"7\" farm=\"3\" title=\"Pont Neuf\" ispublic=\"1\" isfriend=\"0\" ");
            Assert.Equal(new[] { "42", "1@N00", "ab", "7", "3", "Pont Neuf", "1", "0", "" },
                new[] { photo.id, photo.owner, photo.secret, photo.server, photo.farmId, photo.title, photo.ispublic, photo.isfriend, photo.isfamily });
            Assert.False(photo.gotImage || photo.gotIcon);
            Assert.Null(photo.info);
        }

        [Fact]
        public void CreateImagesListReadsEachPhotoUpTo100()
        {
            Form1 form = bareForm();
            // This builds 101 photos with ids 0 to 100; only the first 100 are expected, and the
            // photo with id 100 is dropped.
            string page = "<rsp stat=\"ok\"><photos>" + string.Concat(Enumerable.Range(0, 101).Select(i => "<photo id=\"" + i + "\" title=\"t" + i + "\" />")) + "</photos></rsp>";
            Assert.Equal(100, FormRunner.Call(form, "createImagesList", page));
            flickrPhoto[] list = field<flickrPhoto[]>(form, "flickrPhotosList");
            Assert.Equal(Enumerable.Range(0, 100).Select(i => i.ToString()), list.Select(p => p.id));
            Assert.Equal("t99", list[99].title);

            // Without the rsp wrapper the photos are still read.
            Assert.Equal(2, FormRunner.Call(form, "createImagesList", "<photos><photo id=\"a\" /><photo id=\"b\" /></photos>"));
            // A failed response yields no photos.
            Assert.Equal(0, FormRunner.Call(form, "createImagesList", "<rsp stat=\"fail\"><err code=\"3\" /></rsp>"));
        }

        [Fact]
        public void CreateQueryStringJoinsTheTagsAndAddsTheModeAndTheMonth()
        {
            Form1 form = bareForm();
            searchParameters search = new searchParameters();
            search.searchTags = new[] { "paris", "night" };
            // With the default mode the tags are joined with commas and tag_mode is any.
            Assert.Equal("&tags=paris,night&tag_mode=any", FormRunner.Call(form, "createQueryString", search));

            search.searchMode = 1;
            search.searchBackMonths = 3;
            DateTime back = DateTime.Now.AddMonths(-3);
            // The year and month are written without zero padding, so month 3 comes out as 3.
            Assert.Equal(back.Year + "-" + back.Month, FormRunner.Call(form, "getMinDate", 3));
            Assert.Equal("&tags=paris,night&tag_mode=all&min_taken_date=" + back.Year + "-" + back.Month, FormRunner.Call(form, "createQueryString", search));
        }

        private static flickrPhoto cached(int bytes, int secondsAgo)
        {
            flickrPhoto photo = new flickrPhoto();
            photo.mainImage = new System.IO.MemoryStream(new byte[bytes]);
            photo.imageByteSize = bytes;
            photo.gotImage = true;
            photo.lastImageFetchTime = DateTime.Now.AddSeconds(-secondsAgo);
            return photo;
        }

        [Fact]
        public void CacheLevelCheckFreesTheOlderHalfFrom400000UntilUnder300000()
        {
            // The two photos total 399999 bytes, just under 400000, so nothing is freed.
            Form1 form = bareForm(cached(200000, 60), cached(199999, 50));
            FormRunner.Call(form, "cacheLevelCheck");
            Assert.All(field<flickrPhoto[]>(form, "flickrPhotosList").Take(2), p => Assert.True(p.gotImage));

            // Older than the cutoff (30 s back): the first three; freeing stops under 300000.
            flickrPhoto[] photos = { cached(200000, 60), cached(200000, 55), cached(200000, 50), cached(50000, 1) };
            form = bareForm(photos);
            FormRunner.Call(form, "cacheLevelCheck");
            // The total is 650000; freeing the oldest gives 450000, then 250000, which is under
            // 300000, so the third old photo is kept.
            Assert.Equal(new[] { false, false, true, true }, photos.Select(p => p.gotImage));
        }

        private static PhotoInfoLabel label()
        {
            // The 1 by 1 bitmap only supplies a Graphics object for the label.
            return new PhotoInfoLabel(Graphics.FromImage(new Bitmap(1, 1)));
        }

        [Fact]
        public void CleanUpDescriptionRemovesEscapedTags()
        {
            using (PhotoInfoLabel l = label())
            {
                Assert.Equal("a bold link", FormRunner.Call(l, "cleanUpDescription", "a &lt;b&gt;bold&lt;/b&gt; &lt;a href=\"x\"&gt;link&lt;/a&gt;"));
                // An escaped tag with no closing bracket is left as it is.
                Assert.Equal("a &lt;b unclosed", FormRunner.Call(l, "cleanUpDescription", "a &lt;b unclosed"));
            }
        }

        [Fact]
        public void WrapTextToWidthWrapsWordsAndCutsAWordTooLongWithAHyphen()
        {
            using (PhotoInfoLabel l = label())
            using (Graphics g = Graphics.FromImage(new Bitmap(1, 1)))
            using (Font font = new Font(FontFamily.GenericSansSerif, 8.5F))
            {
                Func<string, string[]> wrap = text =>
                {
                    // The wrap runs on another thread, so a loop that never ends shows up as a
                    // failed wait rather than a hung test run.
                    Task<object> run = Task.Run(() => FormRunner.Call(l, "wrapTextToWidth", text, g, font, 100));
                    Assert.True(run.Wait(5000), "the wrap ends");
                    return ((string)run.Result).Split(new[] { "\r\n" }, StringSplitOptions.None);
                };
                string words = "the quick brown fox jumps over the lazy dog again";
                string[] lines = wrap(words);
                Assert.True(lines.Length > 1);
                Assert.All(lines, line => Assert.True(g.MeasureString(line, font).Width <= 100, line));
                // Wrapping only splits at spaces, so joining the trimmed lines restores the text.
                Assert.Equal(words, string.Join(" ", lines.Select(line => line.Trim())));

                string longWord = "tiny Neonsignseverywhereandnothingbutneonsignsalongthestreet";
                lines = wrap(longWord);
                Assert.Equal("tiny", lines[0]);
                // The word is too long for one line, so it is cut and the cut ends with a hyphen.
                Assert.EndsWith("-", lines[1]);
                Assert.All(lines, line => Assert.True(line != "" && g.MeasureString(line, font).Width <= 100, line));
                // Once hyphens and spaces are removed, every letter of the input is still there.
                Assert.Equal(longWord.Replace(" ", ""), string.Concat(lines).Replace("-", "").Replace(" ", ""));
            }
        }
    }
}
