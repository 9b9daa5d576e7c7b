using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using flickr_Mobile;
using ScreenOrientation = Microsoft.WindowsCE.Forms.ScreenOrientation;
using SystemSettings = Microsoft.WindowsCE.Forms.SystemSettings;
using Xunit;

namespace flickrMobile.Tests
{
    /// <summary>
    /// One test a job of ../shared/JOBS.md, through Form1 as Program starts it, against the
    /// catalogue of the photo service stand-in: 12 public "paris" photos in the last 3 months,
    /// the first "Eiffel Tower at dawn" (id 2301457801) of owner 21043417@N05.
    /// </summary>
    [Collection("form")]
    public class JobTests
    {
        /// <summary>
        /// WaitForPhoto matches this title at the start of the caption, before any description
        /// line.
        /// </summary>
        private const string firstParis = "Eiffel Tower at dawn";
        /// <summary>
        /// Every result of the owner search, and the photo page URL, is expected to carry this
        /// owner id.
        /// </summary>
        private const string firstOwner = "21043417@N05";

        [Fact]
        public void StartSearchesTheDefaultTagsAndShowsTheFirstPhoto()
        {
            using (FormRunner run = new FormRunner())
            {
                run.WaitForPhoto(firstParis);
                // The default tags match 12 photos, numbered from 1.
                Assert.Equal("1/12", run.PhotoNumber);
                run.Until(() => run.Field<PictureBox>("pictureBox1").Image.Size == new Size(180, 240), "the photo");
            }
        }

        [Fact]
        public void WithoutWifiCancelClosesAndOkGoesOn()
        {
            // The stub SystemState reports no Wi-Fi while this variable is "disconnected", and the
            // form asks before going on.
            Environment.SetEnvironmentVariable("WIFI_STATE", "disconnected");
            try
            {
                using (FormRunner run = new FormRunner())
                {
                    // Cancel disposes the form in its constructor, so Application.Run never starts
                    // and the thread ends by itself.
                    run.Press(run.Dialog("No Wifi!"), "Cancel");
                    Assert.True(run.Ended());
                    Assert.True(run.Form.IsDisposed);
                }
                using (FormRunner run = new FormRunner())
                {
                    // OK goes on into the normal first search.
                    run.Press(run.Dialog("No Wifi!"), "OK");
                    run.WaitForPhoto(firstParis);
                }
            }
            finally
            {
                // Cleared in finally, so a failed assertion cannot leave later tests without
                // Wi-Fi.
                Environment.SetEnvironmentVariable("WIFI_STATE", null);
            }
        }

        [Fact]
        public void BrowseMovesThroughThePhotosAndStopsOrWrapsAtTheEnds()
        {
            using (FormRunner run = new FormRunner())
            {
                run.WaitForPhoto(firstParis);
                // The first photo has none before it, so Previous starts disabled.
                Assert.False(run.Ui(() => run.Field<MenuItem>("menuItemPrevious").Enabled));
                // The Next menu item and the Right key each step one photo forward: 1, then 2,
                // then 3.
                run.Click("menuItemNext");
                run.WaitForPhoto("Pont Neuf");
                Assert.Equal("2/12", run.PhotoNumber);
                run.Key(Keys.Right);
                run.WaitForPhoto("Cafe terrace");
                // Left and then Previous step back two, to photo 1.
                run.Key(Keys.Left);
                run.Click("menuItemPrevious");
                run.WaitForPhoto(firstParis);
                Assert.Equal("1/12", run.PhotoNumber);

                // Left stops on the first photo; nextPicture wraps to the last.
                run.Key(Keys.Left);
                // imageNumber is zero-based: photo 1/12 is index 0, and Left on it stays there.
                Assert.Equal(0, run.Field<int>("imageNumber"));
                // nextPicture takes a step; -1 from index 0 wraps to index 11, shown as 12/12.
                run.Ui(() => FormRunner.Call(run.Form, "nextPicture", -1));
                run.WaitForPhoto("Moulin Rouge");
                Assert.Equal("12/12", run.PhotoNumber);
                Assert.False(run.Ui(() => run.Field<MenuItem>("menuItemNext").Enabled));
                Assert.True(run.Ui(() => run.Field<MenuItem>("menuItemPrevious").Enabled));
                // Right does not wrap: on the last photo index 11 stays.
                run.Key(Keys.Right);
                Assert.Equal(11, run.Field<int>("imageNumber"));

                // A tap on the last photo does wrap, back to the first.
                run.ClickOn(run.Field<PictureBox>("pictureBox1"));
                run.WaitForPhoto(firstParis);

                // A photo that arrives after the user moved on is not shown.
                Image shown = run.Ui(() => run.Field<PictureBox>("pictureBox1").Image);
                // Photo 6 is fetched while photo 1 is shown; it must complete without replacing
                // the picture. Assert.Same compares the Image object itself, not its pixels.
                flickrPhoto later = run.Field<flickrPhoto[]>("flickrPhotosList")[5];
                run.Ui(() => FormRunner.Call(run.Form, "getFlickrPhoto", later));
                run.Until(() => later.gotImage, "the photo");
                Assert.Same(shown, run.Ui(() => run.Field<PictureBox>("pictureBox1").Image));
            }
        }

        [Fact]
        public void PhotoInfoShowsTheCleanDescriptionAndDownTogglesALongOne()
        {
            using (FormRunner run = new FormRunner())
            {
                run.WaitForPhoto(firstParis);
                // The long description stays folded behind a hint line until Down is pressed.
                Assert.Equal(firstParis + "\n[Click down buton to see photo info.]", run.Caption);
                run.Key(Keys.Down);
                // Expanded, the description wraps over several lines, so the lines after the title
                // are trimmed and joined with spaces before they are compared as plain text.
                string[] full = run.Caption.Split('\n');
                Assert.True(full.Length > 2);
                Assert.Equal("Seen from the Trocadero before the crowds came, with the first light on the iron. More from that morning on my blog.",
                    string.Join(" ", full.Skip(1).Select(l => l.Trim())));
                // A second Down folds it back.
                run.Key(Keys.Down);
                Assert.Equal(firstParis + "\n[Click down buton to see photo info.]", run.Caption);

                run.Click("menuItemNext");
                run.WaitForPhoto("Pont Neuf");
                // A short description shows in full at once, with no hint line.
                Assert.Equal("Pont Neuf\nThe oldest bridge in Paris.", run.Caption);
            }
        }

        [Fact]
        public void MosaicPagesMovesTheSelectionAndOpensTheSelectedPhoto()
        {
            using (FormRunner run = new FormRunner())
            {
                run.WaitForPhoto(firstParis);
                // A thumbnail that fails to load leaves its box grey and the page usable.
                run.Field<flickrPhoto[]>("flickrPhotosList")[2].secret = "gone";
                run.Key(Keys.Up);
                // The failed fetch shows an "Icon fetch error" box, which must be dismissed before
                // the mosaic is waited for.
                run.Press(run.Dialog("Icon fetch error"), "OK");
                run.WaitForMosaic();
                // At the start size a page holds 9 thumbnails.
                Assert.Equal("1-9/12", run.MosaicNumber);
                // A white BackColor marks the selected box; on opening it is box 0.
                Assert.Equal(Color.White, run.Ui(() => run.Field<PictureBox[]>("pictureIcon")[0].BackColor));

                // The last page holds photos 10 to 12 only: Right wraps over its 3 boxes.
                run.Key(Keys.Down);
                run.WaitForMosaic();
                Assert.Equal("10-12/12", run.MosaicNumber);
                run.Key(Keys.Down);
                run.WaitForMosaic();
                Assert.Equal("10-12/12", run.MosaicNumber);
                // On a page of 3 boxes, 4 Rights move the selection 0, 1, 2, 0, 1, so box 1 (photo
                // 11) ends selected.
                for (int i = 0; i < 4; i++)
                    run.Key(Keys.Right);
                Assert.Equal(Color.White, run.Ui(() => run.Field<PictureBox[]>("pictureIcon")[1].BackColor));
                // Enter opens the selected photo, 11/12.
                run.Key(Keys.Enter);
                run.WaitForPhoto("Sacre-Coeur");
                Assert.Equal("11/12", run.PhotoNumber);

                // Back in the mosaic from photo 11, the page starts at that photo: 11-12/12.
                run.Click("menuItemPhotoOrMosaic");
                run.WaitForMosaic();
                Assert.Equal("11-12/12", run.MosaicNumber);
                // A tap on box 1 of that page opens photo 12.
                run.ClickOn(run.Field<PictureBox[]>("pictureIcon")[1]);
                run.WaitForPhoto("Moulin Rouge");
                // Up enters the mosaic, and the menu toggle returns to the same photo with the
                // panel hidden.
                run.Key(Keys.Up);
                run.WaitForMosaic();
                run.Click("menuItemPhotoOrMosaic");
                run.WaitForPhoto("Moulin Rouge");
                Assert.False(run.Ui(() => run.Field<Panel>("panelMosaic").Visible));
            }
        }

        [Fact]
        public void SearchTagsRunsTheNewSearchOnOkAndNothingOnCancel()
        {
            using (FormRunner run = new FormRunner())
            {
                run.WaitForPhoto(firstParis);
                run.Click("menuItemSearchTags");
                Form dialog = run.Dialog("Search tags");
                // The dialog is filled from the current search, here the default tag.
                Assert.Equal("paris", run.Ui(() => dialog.Controls.OfType<TextBox>().Single().Text));
                // Cancel leaves the search and the position as they were.
                run.Press(dialog, "Cancel");
                Assert.Equal("1/12", run.PhotoNumber);

                run.Click("menuItemSearchTags");
                dialog = run.Dialog("Search tags");
                run.Ui(() =>
                {
                    dialog.Controls.OfType<TextBox>().Single().Text = "paris, night";
                    dialog.Controls.OfType<RadioButton>().Single(r => r.Text == "All tags").Checked = true;
                });
                run.Press(dialog, "OK");
                run.WaitForPhoto("Seine at night");
                Assert.Equal("1/4", run.PhotoNumber);
            }
        }

        [Fact]
        public void SearchThatFindsNothingSaysSoAndAsksAgain()
        {
            using (FormRunner run = new FormRunner())
            {
                run.WaitForPhoto(firstParis);
                run.Click("menuItemSearchTags");
                Form dialog = run.Dialog("Search tags");
                // A tag that no photo has finds nothing: a message shows, then the search dialog
                // opens again.
                run.Ui(() => dialog.Controls.OfType<TextBox>().Single().Text = "nobodyusesthistag");
                run.Press(dialog, "OK");
                Form message = run.Dialog("flickr images");
                Assert.Equal("No pictures with these tags!", run.MessageText(message));
                run.Press(message, "OK");
                run.Press(run.Dialog("Search tags"), "Cancel");
                // After Cancel there, imageCount is 0, and a tap on the picture box leaves it so.
                run.ClickOn(run.Field<PictureBox>("pictureBox1"));
                Assert.Equal(0, run.Field<int>("imageCount"));
            }
        }

        [Fact]
        public void MoreFromThisUserShowsOnlyTheOwnersPhotos()
        {
            using (FormRunner run = new FormRunner())
            {
                run.WaitForPhoto(firstParis);
                run.Click("menuItemMoreUser");
                // The owner search finds 7 photos, and the first of them is again the Eiffel
                // photo.
                run.Until(() => run.PhotoNumber == "1/7", "the owner's photos");
                // Take(7) checks just the entries of this result.
                flickrPhoto[] found = run.Field<flickrPhoto[]>("flickrPhotosList").Take(7).ToArray();
                Assert.All(found, p => Assert.Equal(firstOwner, p.owner));
                run.WaitForPhoto(firstParis);
            }
        }

        [Fact]
        public void FlickrPageStartsTheBrowserWithThePhotoPage()
        {
            string path = Environment.GetEnvironmentVariable("PATH");
            string log = Path.GetTempFileName();
            // The stubs folder goes first on PATH (":" separated, as under mono), so a browser
            // command there is found before any other; the test then reads what lands in the
            // IEXPLORE_LOG file.
            Environment.SetEnvironmentVariable("PATH", Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs")) + ":" + path);
            Environment.SetEnvironmentVariable("IEXPLORE_LOG", log);
            try
            {
                using (FormRunner run = new FormRunner())
                {
                    run.WaitForPhoto(firstParis);
                    run.Click("menuItemFlickrPage");
                    run.Until(() => File.ReadAllText(log) != "", "the browser");
                    // The page URL is expected as photos/OWNER/ID, followed by a newline.
                    Assert.Equal("http://www.flickr.com/photos/" + firstOwner + "/2301457801\n", File.ReadAllText(log));
                }
            }
            finally
            {
                // Restored in finally, so later tests get the normal PATH and no log.
                Environment.SetEnvironmentVariable("PATH", path);
                Environment.SetEnvironmentVariable("IEXPLORE_LOG", null);
                File.Delete(log);
            }
        }

        [Fact]
        public void SavePictureWritesTheShownPhotoAsJpeg()
        {
            using (FormRunner run = new FormRunner())
            {
                run.WaitForPhoto(firstParis);
                // The test waits for gotImage, so that saving has the downloaded image to write.
                run.Until(() => run.Field<flickrPhoto[]>("flickrPhotosList")[0].gotImage, "the photo");
                run.Click("menuItemSavePicture");
                ComboBox fileName = null;
                // The save dialog's file-name combo box may sit on the dialog or one level down,
                // so both levels are searched for the box prefilled with the photo id plus .jpg.
                run.Until(() => (fileName = Application.OpenForms.Cast<Form>().SelectMany(f => f.Controls.OfType<Control>())
                    .SelectMany(c => c.Controls.OfType<ComboBox>().Concat(new[] { c as ComboBox })).FirstOrDefault(c => c != null && c.Text == "2301457801.jpg")) != null, "the save dialog");
                string saved = Path.Combine(run.Folder, "saved");
                // The name is given without an extension, and the file expected is saved.jpg.
                run.Ui(() => fileName.Text = saved);
                run.Press(fileName.FindForm(), "Save");
                run.Until(() => File.Exists(saved + ".jpg"), "the file");
                using (Image image = Image.FromFile(saved + ".jpg"))
                {
                    Assert.Equal(ImageFormat.Jpeg, image.RawFormat);
                    // The file is the same 180x240 medium image that is shown.
                    Assert.Equal(new Size(180, 240), image.Size);
                }
            }
        }

        [Fact]
        public void AboutShowsTheVersionAndTheCacheUsed()
        {
            using (FormRunner run = new FormRunner())
            {
                run.WaitForPhoto(firstParis);
                // The mosaic fetches the thumbnails, so the cache then holds images and icons. The
                // expected figure sums the byte sizes of those fetched and divides by 1000,
                // rounding down: 12345 bytes give 12.
                run.Key(Keys.Up);
                run.WaitForMosaic();
                long kBytes = run.Ui(() => run.Field<flickrPhoto[]>("flickrPhotosList").Take(12)
                    .Sum(p => (p.gotImage ? p.imageByteSize : 0) + (p.gotIcon ? p.iconByteSize : 0))) / 1000;
                run.Click("menuItemAbout");
                Form about = run.Dialog("flickr mobile");
                Assert.Equal("Version 0.4.4\nThis version is free for non-commercial use.\nUsed image cache: " + kBytes + " KBytes", run.MessageText(about));
                run.Press(about, "OK");

                // A search that fails leaves no photo behind, and About counts none.
                IWebProxy service = WebRequest.DefaultWebProxy;
                // With nothing answering on port 1, the search through this proxy fails and
                // reports an error.
                WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:1");
                try
                {
                    run.Click("menuItemSearchTags");
                    run.Press(run.Dialog("Search tags"), "OK");
                    run.Press(run.Dialog("Error getting flickr image list"), "OK");
                }
                finally
                {
                    WebRequest.DefaultWebProxy = service;
                }
                run.Click("menuItemAbout");
                about = run.Dialog("flickr mobile");
                // The failed search keeps no photo, so the cache counts 0.
                Assert.EndsWith("Used image cache: 0 KBytes", run.MessageText(about));
                run.Press(about, "OK");
            }
        }

        [Fact]
        public void HelpOpensAndCloses()
        {
            using (FormRunner run = new FormRunner())
            {
                run.WaitForPhoto(firstParis);
                run.Click("menuItemHelp");
                Form help = run.Dialog("flickr mobile help");
                Assert.Contains("Up switches to the mosaic", run.Ui(() => help.Controls.OfType<TextBox>().Single().Text));
                run.Press(help, "Close");
                run.Until(() => !help.Visible, "the help window to close");
            }
        }

        [Fact]
        public void ScreenOrientationSwitchesBetweenLandscapeAndPortrait()
        {
            using (FormRunner run = new FormRunner())
            {
                run.WaitForPhoto(firstParis);
                // The stub only holds the orientation: landscape is Angle270, and the menu then
                // offers the other mode.
                run.Click("menuItemScreenOrientation");
                Assert.Equal("Switch to portrait mode", run.Ui(() => run.Field<MenuItem>("menuItemScreenOrientation").Text));
                Assert.Equal(ScreenOrientation.Angle270, SystemSettings.ScreenOrientation);
                // A second click returns to Angle0 and offers landscape again.
                run.Click("menuItemScreenOrientation");
                Assert.Equal("Switch to landscape mode", run.Ui(() => run.Field<MenuItem>("menuItemScreenOrientation").Text));
                Assert.Equal(ScreenOrientation.Angle0, SystemSettings.ScreenOrientation);
            }
        }

        [Fact]
        public void ResizeLaysOutThePhotoAndTheMosaicAgain()
        {
            using (FormRunner run = new FormRunner())
            {
                run.WaitForPhoto(firstParis);
                // At 400x400 the picture box fills the whole client area.
                run.Ui(() => run.Form.ClientSize = new Size(400, 400));
                run.Until(() => run.Field<PictureBox>("pictureBox1").Size == new Size(400, 400), "the photo laid out");
                run.WaitForPhoto(firstParis);
                run.Key(Keys.Up);
                run.WaitForMosaic();
                // At that size all 12 thumbnails fit on one page.
                Assert.Equal("1-12/12", run.MosaicNumber);
                // Back at 240x268 a page holds 9 again, and the panel keeps exactly 9 boxes rather
                // than 12.
                run.Ui(() => run.Form.ClientSize = new Size(240, 268));
                run.WaitForMosaic();
                Assert.Equal("1-9/12", run.MosaicNumber);
                Assert.Equal(9, run.Ui(() => run.Field<Panel>("panelMosaic").Controls.OfType<PictureBox>().Count()));
            }
        }

        [Fact]
        public void ExitWritesTheSearchThatTheNextStartReads()
        {
            using (FormRunner run = new FormRunner())
            {
                run.WaitForPhoto(firstParis);
                run.Ui(() =>
                {
                    // The search is changed in the form's fields directly, without the dialog: all
                    // tags, paris and night.
                    searchParameters search = run.Field<searchParameters>("searchParams");
                    search.searchTags = new[] { "paris", "night" };
                    search.searchMode = 1;
                });
                // Exit ends the form's thread, and with it the test's run.
                run.Click("menuItemExit");
                Assert.True(run.Ended());
                // flickr.ini holds one value a line: the tags joined by commas, the months back
                // (3, unchanged), then the mode, 1 for all. Carriage returns are stripped before
                // comparing.
                Assert.Equal("paris,night\n3\n1\n", File.ReadAllText(Path.Combine(run.Folder, "flickr.ini")).Replace("\r", ""));
                // A new runner in the same folder reads that file at start, so its first search is
                // paris and night in all mode: 4 photos.
                using (FormRunner next = new FormRunner(run.Folder))
                {
                    next.WaitForPhoto("Seine at night");
                    Assert.Equal("1/4", next.PhotoNumber);
                }
            }
        }
    }
}
