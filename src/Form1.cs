/*
 * Searches Flickr by tags or by one photo's owner and shows the results either one photo at a time
 * in pictureBox1 or as a grid of thumbnails on panelMosaic. The constructor reads the search
 * settings and queues flickrImageQuery on the thread pool; the result page is passed to the UI
 * thread, where createImagesList parses it into flickrPhotosList and queueImage shows the first
 * photo. A full-size photo is read in chunks by chained asynchronous reads, and the last callback
 * hands the drawing back through Invoke. Thumbnails are fetched on pool threads with only a few in
 * flight at once; each finished icon starts the next waiting one. Worker threads and the UI thread
 * share flickrPhotosList, imageCount, imageNumber, mosaicStart and iconsStillBeingFetched, and
 * cacheLevelCheck frees older downloads once the cached bytes pass a ceiling.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using System.Net;
using System.Threading;
using System.IO;
using System.Diagnostics;

using Microsoft.WindowsMobile.Status;

using Timer = System.Windows.Forms.Timer;

namespace flickr_Mobile
{
    public partial class Form1 : Form
    {
        #region form variables

        /// <summary>
        /// Bounds the photo list, the icon box array and the fetch queue alike; a result page with
        /// more photos than this is cut off at this count.
        /// </summary>
        private const int maxImages = 100;
        /// <summary>
        /// Size of the buffer that each BeginRead fills; a photo arrives as several reads appended
        /// one after another to a memory stream.
        /// </summary>
        private const int photoReadChunkSize = 32000;
        /// <summary>
        /// Most thumbnail fetches that getIconsStart queues at once; the rest of a page waits in
        /// mosaicFetchQ.
        /// </summary>
        private const int maxMosaicThreadPoolQ = 5;
        /// <summary>
        /// cacheLevelCheck trims until the cached bytes drop below this value.
        /// </summary>
        private const long cacheLowCeiling = 300000;
        /// <summary>
        /// Trimming starts only once the cached bytes reach this value; for example 410000 cached
        /// bytes start a trim, which stops once the total is under 300000.
        /// </summary>
        private const long cacheHighCeiling = 400000;
        /// <summary>
        /// Created on the first switch to mosaic mode and kept afterwards; it stays null until
        /// then, which switchMode checks before hiding it.
        /// </summary>
        private Panel panelMosaic;

        /// <summary>
        /// The current view. switchMode flips it, and Form1_Resize flips it beforehand so that
        /// switchMode rebuilds the view that was showing.
        /// </summary>
        private enum OpMode {
            Picture,
            Mosaic
        }

        /// <summary>
        /// Set from the system orientation at start-up and flipped by the orientation menu item.
        /// </summary>
        private enum ScreenMode {
            Portrait,
            Landscape
        }

        private enum flickrWindowsSize {
            Small,
            Medium
        }

        private OpMode mode;
        private ScreenMode screen;

        /// <summary>
        /// Form size at the last layout; Form1_Resize compares against it to ignore events that
        /// leave the size unchanged.
        /// </summary>
        private Size formSize;

        /// <summary>
        /// Info overlay for the current photo; labelPicture_TextChanged moves it back to the bottom
        /// edge each time its text changes.
        /// </summary>
        private PhotoInfoLabel labelPicture;

        // mosaic variables
        private int mosaicSelectedIcon = 0;
        /// <summary>
        /// Index in flickrPhotosList of the photo in the first grid box, so box i shows photo
        /// mosaicStart + i.
        /// </summary>
        private int mosaicStart;
        /// <summary>
        /// Index of the last photo on the current mosaic page, inclusive.
        /// </summary>
        private int mosaicEnd;
        /// <summary>
        /// Number of boxes that fit in the grid (rows × columns); the Up key pages back by this
        /// many.
        /// </summary>
        private int mosaicMaxSize;
        /// <summary>
        /// Icons of the current page not yet drawn or failed. While it is above zero, keys and icon
        /// taps are ignored; at zero the first box is selected.
        /// </summary>
        private int iconsStillBeingFetched;
        /// <summary>
        /// Indexed by position on the page, not by photo index.
        /// </summary>
        private PictureBox[] pictureIcon = new PictureBox[maxImages];
        /// <summary>
        /// Indexed by photo index; true marks a thumbnail waiting for a free fetch slot.
        /// </summary>
        bool[] mosaicFetchQ;

        /// <summary>
        /// Both delegates are called through Invoke or BeginInvoke, so drawing that is started from
        /// pool threads and read callbacks runs on the UI thread.
        /// </summary>
        private delegate void mosaicImageToPictureDelegate(int iconNumber, int iconImageNumber);
        private delegate void mainImageToPictureDelegate(PictureBox p, flickrPhoto f);

        mosaicImageToPictureDelegate mosaicImageToPictureD;
        mainImageToPictureDelegate mainImageToPictureD;


        /// <summary>
        /// Number of valid entries at the front of flickrPhotosList; zero while a new query is
        /// running.
        /// </summary>
        private int imageCount = 0;
        /// <summary>
        /// Index of the current photo; it also chooses whose photos "More from this user" searches
        /// for.
        /// </summary>
        private int imageNumber = 0;

        private flickrPhoto[] flickrPhotosList = new flickrPhoto[maxImages];

        /// <summary>
        /// Used only by nextPicture(Random).
        /// </summary>
        Random randomPicNumber = new Random();

        // async variables
        private delegate void flickrImageQueryReturnDelegate(string imageListPage); 
        flickrImageQueryReturnDelegate flickrImageQueryReturnD;
        /// <summary>
        /// Size part appended to each full-photo URL, chosen in initialLayout from the form width.
        /// </summary>
        private string flickrSizeSuffixe;
        /// <summary>
        /// The most recent photo download. Each read callback gets its own object through
        /// AsyncState, so replacing this field does not disturb a download that is still running.
        /// </summary>
        private asyncReadObject asReadObj;

        /// <summary>
        /// When true, the next query searches by the owner of the current photo instead of by tags;
        /// choosing new tags sets it back to false.
        /// </summary>
        bool specificUser = false;

        // timers and labels
        private Timer timerPhotoNumber;
        /// <summary>
        /// Hides the mosaic range label two seconds after it was shown.
        /// </summary>
        private Timer timerMosaicNumber;
        private Label labelPhotoNumber;
        private Label labelMosaicNumber;

        /// <summary>
        /// Tags, months back and tag mode, loaded from flickr.ini or the defaults and written back
        /// on exit.
        /// </summary>
        private searchParameters searchParams;
        private flickrHelp fHelp;

        /// <summary>
        /// Holds the browser process that "flickr page" starts.
        /// </summary>
        public Process flickrPhotoPage = new Process();

        /// <summary>
        /// Passed to PhotoInfoLabel when it is created.
        /// </summary>
        private Graphics parentFormGraphics;
        private SaveFileDialog saveDialogue;
        /// <summary>
        /// Empty until the first save; after that it holds the directory of the last saved file and
        /// is put in front of the suggested name.
        /// </summary>
        private string saveDirectory = "";
        #endregion
    
        #region form initialization

        /// <summary>
        /// The form is shown before the connection check, so the question appears over it.
        /// </summary>
        public Form1()
        {
            InitializeComponent();
            BackColor = Color.Black;
            Text = flickrApplicationData.flickrProgTitle;
            Show();
            bool connectionProblem = false;

            // Without Wi-Fi the user chooses; Cancel closes the form and skips the rest of the
            // setup, so no query is started.
            if (!SystemState.WiFiStateConnected)
            {
                if (MessageBox.Show("Use cellular?", "No Wifi!",MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation,MessageBoxDefaultButton.Button2) == DialogResult.Cancel)
                {
                    connectionProblem = true;
                    Close();
                }
            }
            if (!connectionProblem )
            {
                // The extra controls are created and sized while layout is suspended.
                SuspendLayout();
                initialLayout();
                sizeAndPositionControls();
                ResumeLayout(true);
                // Must come before the query thread starts, because createQueryString reads
                // searchParams.
                initializeSearchParams();     // creates search params
                mode = OpMode.Picture;
                mosaicStart = 0;
                // Returns at once; the first photo appears when the query result is passed back to
                // the UI thread.
                startFlickrImageQueryThread();
            }
        }

        /// <summary>
        /// Builds the controls that InitializeComponent does not create, sets up the three
        /// marshalling delegates and wires the menu, key, click and timer handlers. The delegates
        /// have to exist before any worker thread or read callback calls Invoke with them.
        /// </summary>
        private void initialLayout() {
            parentFormGraphics = this.CreateGraphics();
            labelPicture = new PhotoInfoLabel(parentFormGraphics);
            labelPicture.Width = ClientRectangle.Width;
            Controls.Add(labelPicture);
            labelPicture.TextChanged += new EventHandler(this.labelPicture_TextChanged);
            labelPicture.Hide();

            KeyDown += new KeyEventHandler(PhotoShow_KeyDown);
            menuItemPhotoOrMosaic.Text = "Switch to mosaic mode";
            mode = OpMode.Picture;
            mosaicImageToPictureD = new mosaicImageToPictureDelegate(mosaicImageToPicture);
            mainImageToPictureD = new mainImageToPictureDelegate(mainImageToPicture);
            flickrImageQueryReturnD = new flickrImageQueryReturnDelegate(flickrImageQueryReturn);
            
            // Only Angle0 counts as portrait; any other angle is taken as landscape.
            if (Microsoft.WindowsCE.Forms.SystemSettings.ScreenOrientation == Microsoft.WindowsCE.Forms.ScreenOrientation.Angle0)
            {
                menuItemScreenOrientation.Text = "Switch to landscape mode";
                screen = ScreenMode.Portrait;
            }
            else
            {
                menuItemScreenOrientation.Text = "Switch to portrait mode";
                screen = ScreenMode.Landscape;
            }
            menuItemExit.Click += new EventHandler(menuItemExit_Click);
            menuItemNext.Click += new EventHandler(menuItemNext_Click);
            menuItemPrevious.Click += new EventHandler(menuItemPrevious_Click);
            menuItemSearchTags.Click += new EventHandler(menuItemSearchTags_Click);
            menuItemMoreUser.Click += new EventHandler(menuItemMoreUser_Click);
            menuItemAbout.Click += new EventHandler(menuItemAbout_Click);
            menuItemFlickrPage.Click += new EventHandler(menuItemFlickrPage_Click);
            menuItemPhotoOrMosaic.Click += new EventHandler(menuItemPhotoOrMosaic_Click);
            menuItemScreenOrientation.Click += new EventHandler(menuItemScreenOrientation_Click);
            menuItemHelp.Click += new EventHandler(menuItemHelp_Click);
            menuItemSavePicture.Click += new EventHandler(menuItemSavePicture_Click);

            Controls.Add(pictureBox1);
            pictureBox1.SizeMode = PictureBoxSizeMode.CenterImage;
            // Forms under 300 pixels wide get the small photo size and wider ones the medium size;
            // for example a 240-wide form fetches small photos.
            if (this.Width < 300)
                flickrSizeSuffixe = flickrApplicationData.flickrSizeSuffixeS;
            else
                flickrSizeSuffixe = flickrApplicationData.flickrSizeSuffixeM;
            pictureBox1.Click += new EventHandler(pictureBox1_Click);

            // labelPhotoNumber
            Font f = new Font(FontFamily.GenericSansSerif, 8.50F, FontStyle.Regular);
            labelPhotoNumber = new Label();
            labelPhotoNumber.Text = "xy/xyz";
            labelPhotoNumber.Top = ClientRectangle.Top;
            // Centred using the label's default width, since its text is replaced later.
            labelPhotoNumber.Left = ClientRectangle.Left + (ClientRectangle.Width - labelPhotoNumber.Width) / 2;
            labelPhotoNumber.Font = f;
            labelPhotoNumber.BackColor = Color.Black;
            labelPhotoNumber.ForeColor = Color.White;
            labelPhotoNumber.TextAlign = ContentAlignment.TopCenter;
            labelPhotoNumber.Hide();
            Controls.Add(labelPhotoNumber);
            // Hides the photo counter two seconds after queueImage shows it.
            timerPhotoNumber = new Timer();
            timerPhotoNumber.Interval = 2000;
            timerPhotoNumber.Enabled = false;
            timerPhotoNumber.Tick += new EventHandler(this.timerPhotoNumber_Tick);
            
            // timerMosaicNumber
            timerMosaicNumber = new Timer();
            timerMosaicNumber.Interval = 2000;
            timerMosaicNumber.Enabled = false;
            timerMosaicNumber.Tick += new EventHandler(this.timerMosaicNumber_Tick);

            // Allocated here because getIconsStart and mosaicImageToPicture index it on every
            // mosaic page.
            mosaicFetchQ = new bool[maxImages];
        }

        /// <summary>
        /// Makes the picture box fill the client area and records the form size. Removing the
        /// Resize handler before adding it keeps a single handler, even though this method runs
        /// again on every real resize.
        /// </summary>
        private void sizeAndPositionControls() {
            pictureBox1.Top = ClientRectangle.Top;
            pictureBox1.Left = ClientRectangle.Left;
            pictureBox1.Width = ClientRectangle.Width;
            pictureBox1.Height = ClientRectangle.Height;
 
            formSize = Size;
            Resize -= new EventHandler(this.Form1_Resize);
            Resize += new EventHandler(this.Form1_Resize);
        }


        /// <summary>
        /// Values from flickr.ini win. Only when it yields no tags are the defaults from
        /// flickrApplicationData used, and if the default tag string is empty the user is asked for
        /// tags; that dialog starts its own query on OK.
        /// </summary>
        private void initializeSearchParams()
        {
            char[] delimiters = { ',' };

            searchParams = new searchParameters();

            if (readApplicationData(searchParams) == 0)
            {
                searchParams.searchMode = flickrApplicationData.flickrSearchMode;
                searchParams.searchBackMonths = flickrApplicationData.flickrSearchDelay;
                if (flickrApplicationData.flickrSearchString == "")
                    getNewSearchTags();
                else
                {
                    // Splits on commas; for example "sea,boat" becomes two tags.
                    searchParams.searchTags = flickrApplicationData.flickrSearchString.Split(delimiters);
                }
            }
            
            specificUser = false;
        }
        #endregion

        #region flickr GetFlickrImageList

        /// <summary>
        /// Hides the info label and puts up the splash image, then runs the query on a pool thread.
        /// </summary>
        private void startFlickrImageQueryThread() {
            labelPicture.Hide();
            showWaitImage();
            WaitCallback wc = new WaitCallback(flickrImageQuery);
            ThreadPool.QueueUserWorkItem(wc);
        }

        /// <summary>
        /// Runs on a pool thread. It builds the query, empties the photo list, fetches the whole
        /// result page as UTF-8 and passes it to flickrImageQueryReturn on the UI thread.
        /// </summary>
        private void flickrImageQuery(object data)
        {
            Cursor.Current = Cursors.WaitCursor;
            string queryString;


            // The owner query reads flickrPhotosList[imageNumber] before the list is emptied
            // below; in the other order that entry would already be null.
            if (specificUser)
                queryString = "&user_id=" + flickrPhotosList[imageNumber].owner;
            else queryString = createQueryString(searchParams);

            // The count goes first, so the UI thread reads none of the list while it is flushed.
            imageCount = 0;
            // flush old list
            for (int i = 0; i < maxImages; i++)                  // max number of images
                if (flickrPhotosList[i] != null)
                    flickrPhotosList[i] = null;

            // The search method, API key, query part and privacy filter together make the REST
            // request URL.
            string queryPage = "http://api.flickr.com/services/rest/?method=flickr.photos.search&api_key=" + flickrApplicationData.flickrAPIKey +
                                queryString + "&privacy_filter=1";

            try
            {
                WebRequest flickrRequest = WebRequest.Create(queryPage);
                WebResponse flickrResponse = flickrRequest.GetResponse();
                Stream flickrReceiveStream = flickrResponse.GetResponseStream();

                Encoding encode = Encoding.GetEncoding("utf-8");

                StreamReader streamReader = new StreamReader(flickrReceiveStream, encode);

                string imageListPage = streamReader.ReadToEnd();

                streamReader.Close();
                flickrReceiveStream.Close();

                // Invoke blocks this pool thread until parsing and the first display have finished
                // on the UI thread.
                this.Invoke(flickrImageQueryReturnD, new object[] { imageListPage });
            }
            catch (Exception e)
            {
                // The list has already been emptied, so after an error imageCount stays at zero
                // until the next query.
                MessageBox.Show(e.ToString(), "Error getting flickr image list");
            }

        }

        /// <summary>
        /// Runs on the UI thread. No results brings up the tag dialog again. Otherwise the first
        /// photo and the first mosaic page are selected; in mosaic mode switchMode takes its
        /// picture branch, so a new result always ends up showing photo 0 in picture mode.
        /// </summary>
        private void flickrImageQueryReturn(string imageListPage)
        {
            imageCount = createImagesList(imageListPage);
            Cursor.Current = Cursors.Default;


            if (imageCount == 0)
            {
                MessageBox.Show("No pictures with these tags!", "flickr images");
                getNewSearchTags();
            }
            else
            {
                imageNumber = 0;
                mosaicStart = 0;

                if (mode == OpMode.Mosaic)
                   switchMode();
                else
                    queueImage(flickrPhotosList[imageNumber]);
            }
        }

        // takes one flickr search return page and creates an images List
        private int createImagesList(string flickrImageSearchPage)
        {
            // Works through a shrinking copy of the page: each pass parses the text between the
            // first "<photo " and the next "/>", then drops everything up to and including that
            // "<photo " so the next pass finds the following element. For a page with three
            // elements the fourth pass finds nothing and 3 is returned.
            string sPage = flickrImageSearchPage;

            for (int i = 0; i < maxImages; i++)
            {
                string imageListItem = Utilities.parseTaggedString(sPage, "<photo ", "/>");

                if (imageListItem == "")               // empty line = no more images
                    return i;                        // finished small images list

                flickrPhotosList[i] = new flickrPhoto();

                flickrPhotosList[i].parseImageItems(imageListItem);

                // skip this record on page for next search
                int photoStart = sPage.IndexOf("<photo ");
                // 7 is the length of "<photo ".
                sPage = sPage.Substring(photoStart + 7);
            }
            return maxImages;
        }

        /// <summary>
        /// Shows the photo from its cached stream or starts its download, then fills the info label
        /// and the counter and enables Next and Previous by position. For example photo 0 of 5
        /// shows "1/5", with Previous disabled and Next enabled.
        /// </summary>
        private void queueImage(flickrPhoto fPhoto) {
            // A search that found nothing leaves no photo to show.
            if (fPhoto == null)
                return;
            // The cache is trimmed before a new download adds to it.
            cacheLevelCheck();
            if (!fPhoto.gotImage)
                getFlickrPhoto(fPhoto);
            else
                mainImageToPicture(pictureBox1, fPhoto);
            labelPicture.showPhotoInfo(fPhoto);
            
            labelPhotoNumber.Text = (imageNumber + 1).ToString() + '/' + imageCount.ToString();
            labelPhotoNumber.Show();
            labelPhotoNumber.BringToFront();
            timerPhotoNumber.Enabled = true;
            
            if (imageNumber < imageCount - 1)
                menuItemNext.Enabled = true;
            else
                menuItemNext.Enabled = false;

            if (imageNumber > 0)
                menuItemPrevious.Enabled = true;
            else
                menuItemPrevious.Enabled = false;
        }


        /// <summary>
        /// Builds the static photo URL from farm, server, id, secret and the size suffix. The
        /// response headers are awaited on the UI thread; only the body is read asynchronously,
        /// through receiveImageHandler.
        /// </summary>
        private void getFlickrPhoto(flickrPhoto fPhoto)
        {
            Cursor.Current = Cursors.WaitCursor;

            string photoUrl = "http://farm" + fPhoto.farmId + ".static.flickr.com/" + fPhoto.server + '/' +
                       fPhoto.id + '_' + fPhoto.secret + flickrSizeSuffixe + ".jpg";           // add size suffixe

            try
            {
                asReadObj = new asyncReadObject();
                asReadObj.buffer = new Byte[photoReadChunkSize];
                asReadObj.fPhoto = fPhoto;
                // A fresh stream per request, so chunks always append to an empty image. The photo
                // gets it when it is complete, so a second request for it writes to its own.
                asReadObj.mainImage = new System.IO.MemoryStream();

                WebRequest photoRequest = WebRequest.Create(photoUrl);
                WebResponse photoResponse = photoRequest.GetResponse();
                asReadObj.asyncInputStream = photoResponse.GetResponseStream();

                AsyncCallback callback = new AsyncCallback(receiveImageHandler);

                // Starts the read chain; each completed read schedules the next one in
                // receiveImageHandler.
                asReadObj.asyncInputStream.BeginRead(asReadObj.buffer, 0, asReadObj.buffer.Length, callback, asReadObj);
            }
            catch (Exception e)
            {
                // A failed start leaves the photo marked as not downloaded, so showing it again
                // retries.
                MessageBox.Show(e.ToString(), "Photo launch request");
                fPhoto.gotImage = false;
                Cursor.Current = Cursors.Default;
            }
        }


        /// <summary>
        /// Runs on a callback thread. Each call finishes one read: a positive count appends that
        /// many bytes and starts the next read with the same object, and a zero count marks the end
        /// of the stream. For example a 70000-byte photo with a 32000-byte buffer takes at least
        /// three data reads and then a zero read.
        /// </summary>
        private void receiveImageHandler(IAsyncResult result)
        {

            try
            {

                asyncReadObject req = (asyncReadObject)result.AsyncState;

                int bytesRead = req.asyncInputStream.EndRead(result);

                if (bytesRead > 0)
                {
                    req.mainImage.Write(req.buffer, 0, bytesRead);
                    req.asyncInputStream.BeginRead(req.buffer, 0, req.buffer.Length, new AsyncCallback(receiveImageHandler), req);

                }
                else
                {
                    // The stream is attached to the photo only when complete, so gotImage never
                    // flags a partly written image.
                    req.fPhoto.mainImage = req.mainImage;
                    req.fPhoto.gotImage = true;
                    req.asyncInputStream.Close();

                    // The callback is not on the UI thread, so the drawing goes through Invoke.
                    pictureBox1.Invoke(mainImageToPictureD, new object[] { pictureBox1, req.fPhoto });

                    req = null;
                }
            }
            catch (Exception e) {
                MessageBox.Show(e.ToString(), "Receive image handler");
            }
        }

      /// <summary>
      /// Joins the tags with commas and strips the last one, then adds the tag mode and an optional
      /// earliest taken date. For example tags {"sea","boat"}, mode 0 and 0 months give
      /// "&amp;tags=sea,boat&amp;tag_mode=any".
      /// </summary>
      private string createQueryString(searchParameters sp)          // create query string containing search parameters
        {
            string queryString = "&tags=";

            for (int i = 0; i < sp.searchTags.Length; i++)
                queryString += sp.searchTags[i] + ',';

            queryString = queryString.Substring(0, queryString.Length-1);       // strip last ','


            // searchMode 0 means any tag may match; every other value requires all of them.
            if (sp.searchMode == 0)
                queryString += "&tag_mode=any";
            else
                queryString += "&tag_mode=all";

            if (sp.searchBackMonths != 0)
                queryString += "&min_taken_date=" +
                    getMinDate(sp.searchBackMonths);

            return queryString;
        }
        #endregion

        

        /// <summary>
        /// Passes the current photo's owner to the dialog, or an empty string when there is no
        /// photo. On OK the search goes back to tags and a new query starts; on Cancel nothing
        /// changes.
        /// </summary>
        private void getNewSearchTags()
        {
            if (flickrPhotosList[imageNumber] != null)
                searchParams.owner = flickrPhotosList[imageNumber].owner;
            else
                searchParams.owner = "";

            searchTagInput stInput = new searchTagInput(searchParams);		// opens up search param (tags) input dialogue box
            if (stInput.ShowDialog() == DialogResult.OK)
            {
                flickrApplicationData.flickrSearchString = "";
                foreach (string tag in searchParams.searchTags)
                    flickrApplicationData.flickrSearchString += tag;
                specificUser = false;
                startFlickrImageQueryThread();
            }


        }

        #region utility functions

        /// <summary>
        /// Goes back nMonths from now and formats year and month with no zero padding; for example
        /// month 3 of year Y with nMonths 3 gives "(Y-1)-12".
        /// </summary>
        private string getMinDate(int nMonths)
        {
            DateTime d = DateTime.Now.AddMonths(-nMonths);
            return d.Year.ToString() + '-' + d.Month.ToString();
        }

        /// <summary>
        /// Runs on a pool thread with a boxed photo index. It downloads the square thumbnail,
        /// re-encodes it as JPEG into the photo's icon stream and passes the drawing to the UI
        /// thread.
        /// </summary>
        private void getIcon(object data)
        {
            int flickrImageSearchIndex = (int)data;

            flickrPhoto fPhoto = flickrPhotosList[flickrImageSearchIndex];

            string flickrThumbUrl = "http://farm" + fPhoto.farmId + ".static.flickr.com/" + fPhoto.server + '/' +
                                fPhoto.id + '_' + fPhoto.secret + "_s.jpg";

            try
            {
                WebRequest flickrThumbRequest = WebRequest.Create(flickrThumbUrl);
                WebResponse flickrThumbResponse = flickrThumbRequest.GetResponse();
                Stream flickrThumbReceiveStream = flickrThumbResponse.GetResponseStream();
                System.Drawing.Image flickrThumbImage = new Bitmap(flickrThumbReceiveStream);

                fPhoto.iconImage = new MemoryStream();
                flickrThumbImage.Save(fPhoto.iconImage, System.Drawing.Imaging.ImageFormat.Jpeg);
                flickrThumbImage.Dispose();

                flickrThumbReceiveStream.Close();
                flickrThumbResponse.Close();

                fPhoto.gotIcon = true;
                // The box index is the photo index minus mosaicStart; for example photo 14 on a
                // page starting at 12 goes to box 2.
                pictureIcon[flickrImageSearchIndex - mosaicStart].Invoke(mosaicImageToPictureD,
                                                                      new object[] { flickrImageSearchIndex - mosaicStart, flickrImageSearchIndex });
            }

            catch (Exception e)
            {
                MessageBox.Show(e.ToString(), "Icon fetch error");
                fPhoto.gotIcon = false;
                // The box stays grey, but the page's count still goes down and the next fetch starts.
                this.BeginInvoke(mosaicImageToPictureD, new object[] { flickrImageSearchIndex - mosaicStart, flickrImageSearchIndex });
            }
        }

        /// <summary>
        /// Sets the count to the number of photos on the page and clears the queue. Each photo is
        /// then drawn from its cached icon, given one of the free fetch slots, or marked as
        /// waiting. For example nine uncached photos with five slots start five fetches and mark
        /// four; each completion starts the next marked one.
        /// </summary>
        private void getIconsStart(int startPhotoNumber, int endPhotoNumber) {
            iconsStillBeingFetched = endPhotoNumber - startPhotoNumber + 1;
            for (int i = 0; i < maxImages; i++)
                mosaicFetchQ[i] = false;
            int maxThreads;
            int auxThreads;
            
            ThreadPool.GetMaxThreads(out maxThreads, out auxThreads);
            maxThreads /= 2;            // something wrong in .NET CF; max is too high
            // At most maxMosaicThreadPoolQ fetches are started here, whatever the pool allows.
            if (maxThreads > maxMosaicThreadPoolQ)
                maxThreads = maxMosaicThreadPoolQ;
            if (maxThreads == 0)
            {
                MessageBox.Show("ThreadPool empty");
                Close();
            }

            try
            {
                for (int i = startPhotoNumber; i <= endPhotoNumber; i++) {
                    if (!(flickrPhotosList[i].gotIcon))
                    {
                        if (maxThreads > 0)
                        {
                            WaitCallback wcFetchIcon = new WaitCallback(getIcon);
                            ThreadPool.QueueUserWorkItem(wcFetchIcon, i);
                            maxThreads--;
                        }
                        else
                            mosaicFetchQ[i] = true;
                    }
                    else
                        mosaicImageToPicture(i - mosaicStart, i);
                }
            }
            catch (Exception e) {
                MessageBox.Show(e.ToString(), "Icon fetch Q");
            }

        }
        #endregion

        #region mosaic and icon manipulation
        /// <summary>
        /// Lays out 77-pixel boxes with 2-pixel gaps, centred in the panel. For a panel 240 wide
        /// and 268 high: columns = 238 / 79 = 3, rows = 266 / 79 = 3, fromLeft = (238 - 237) / 2 =
        /// 0, fromTop = (266 - 237) / 2 = 14, and the page holds 9 photos.
        /// </summary>
        private void createMosaic(int mosaicStartIcon) {
            Cursor.Current = Cursors.WaitCursor;
            int fromLeft, fromTop;
            int i;
            int mosaicStopIcon;
            int top_i = 0;
            int left_i = 0;
            // calculate picturebox dimensions
            
            int iconRows;
            int iconColumns;
            int boxHeight = 77;
            int boxWidth = 77;

            iconRows = (panelMosaic.Height - 2) / (boxHeight + 2);
            iconColumns = (panelMosaic.Width - 2) / (boxWidth + 2);
            fromTop = (panelMosaic.Height - 2 - (iconRows * ( boxHeight + 2) )) / 2;      
            fromLeft = (panelMosaic.Width - 2 - (iconColumns * (boxWidth + 2) )) / 2;
            mosaicMaxSize = iconColumns * iconRows;

            // clear old stuff, also the boxes of a larger grid before a resize
            for (i = 0; i < maxImages; i++)
                if (pictureIcon[i] != null)
                    pictureIcon[i].Dispose();

            // Boxes are created until the photos run out or the last row is full. i is the
            // position on the page, and Tag holds the photo index that a tap opens.
            for (i = 0; (i + mosaicStartIcon) < imageCount; i++)
            {
                pictureIcon[i] = new PictureBox();
                pictureIcon[i].Tag = mosaicStart + i;
                panelMosaic.Controls.Add(pictureIcon[i]);
                pictureIcon[i].Click += new EventHandler(pictureIcon_Click);
                pictureIcon[i].Size = new Size(boxWidth, boxHeight);
                pictureIcon[i].SizeMode = PictureBoxSizeMode.CenterImage;
                pictureIcon[i].BackColor = Color.Gray;
                pictureIcon[i].Left = (fromLeft + 2 + (left_i * (boxWidth + 2)));
                pictureIcon[i].Top = (fromTop + 2 + (top_i * (boxHeight + 2)));
                left_i++;
                if (left_i == iconColumns)
                {
                    left_i = 0;
                    top_i++;
                }
                if (top_i == iconRows)
                    break;                          // picture box full
            }
            // The cache is trimmed before this page's icons are fetched.
            cacheLevelCheck();
            // The last index is clipped to the last photo; for example start 9, page size 9 and 15
            // photos give 14.
            mosaicStopIcon = mosaicStartIcon + mosaicMaxSize - 1;
            if (mosaicStopIcon > imageCount-1)
                mosaicStopIcon = imageCount - 1;

            // Cached icons are drawn inside this call; the others arrive later through
            // mosaicImageToPicture.
            getIconsStart(mosaicStartIcon, mosaicStopIcon);
            // mosaicStopIcon is the last photo shown, whether the grid fills or the photos run out
            // first, so the down arrow starts one past it.
            mosaicEnd = mosaicStopIcon;
            // The label shows 1-based positions.
            showMosaicNumbers(mosaicStart + 1, mosaicEnd + 1);
        }

        /// <summary>
        /// The label is created once, centred along the bottom of the panel. Its text reads
        /// first-last/count, for example "10-15/15", and the timer hides it two seconds later.
        /// </summary>
        private void showMosaicNumbers(int first, int last)
        {
            Font f;

            if (labelMosaicNumber == null)
            {
                labelMosaicNumber = new Label();
                labelMosaicNumber.BackColor = Color.White;
                labelMosaicNumber.ForeColor = Color.Black;
                labelMosaicNumber.TextAlign = ContentAlignment.TopCenter;
                panelMosaic.Controls.Add(labelMosaicNumber);
                f = new Font(FontFamily.GenericSansSerif, 8.50F, FontStyle.Regular);
                labelMosaicNumber.Font = f;
                labelMosaicNumber.Left = panelMosaic.Left + (panelMosaic.Width - labelMosaicNumber.Width) / 2;
                labelMosaicNumber.Top = panelMosaic.Bottom - labelMosaicNumber.Height;
            }

            labelMosaicNumber.Text = first.ToString() + '-' + last.ToString() + '/' + imageCount.ToString();
            labelMosaicNumber.BringToFront();
            labelMosaicNumber.Show();
            timerMosaicNumber.Enabled = true;
        }

        /// <summary>
        /// The old selection goes back to black and the new box turns white; the index is a page
        /// position, not a photo index.
        /// </summary>
        private void setSelectedIcon(int i)
        {
            pictureIcon[mosaicSelectedIcon].BackColor = Color.Black;
            pictureIcon[i].BackColor = Color.White;
            mosaicSelectedIcon = i;
        }
        #endregion

        /// <summary>
        /// Flips between the two views. Going to mosaic creates the panel on first use and builds a
        /// page that starts at the current photo; going to picture hides the panel and shows the
        /// current photo again.
        /// </summary>
        private void switchMode()
        {
            if (mode == OpMode.Picture)
            {
                menuItemPhotoOrMosaic.Text = "Switch to picture mode";
                mode = OpMode.Mosaic;
                if (panelMosaic == null) {
                    panelMosaic = new Panel();
                    Controls.Add(panelMosaic);
                    panelMosaic.Dock = DockStyle.Fill;
                    panelMosaic.BackColor = Color.Black;
                }
                panelMosaic.BringToFront();
                panelMosaic.Show();

                // The page starts at the current photo, not at a multiple of the page size.
                mosaicStart = imageNumber;
                createMosaic(mosaicStart);
            }
            else
            {
                menuItemPhotoOrMosaic.Text = "Switch to mosaic mode";
                mode = OpMode.Picture;
                if (panelMosaic != null)
                    panelMosaic.Hide();
                queueImage(flickrPhotosList[imageNumber]);
            }
        }

        /// <summary>
        /// Makes the chosen photo current; mode is Mosaic here, so switchMode shows it in picture
        /// mode.
        /// </summary>
        private void iconImageSelected(int i)
        {
            panelMosaic.Hide();
            imageNumber = i;
            switchMode();
        }

        /// <summary>
        /// Reads three lines from flickr.ini in the working directory: comma-separated tags, months
        /// back and tag mode. Returns the number of tags, or 0 when the file does not exist. A
        /// non-numeric second or third line makes Convert.ToInt32 throw.
        /// </summary>
        private int readApplicationData(searchParameters sP) {

            string iniFileName = "flickr.ini";
            char[] delimiters = { ',' };

            if (File.Exists(iniFileName))
            {
                StreamReader iNI = new StreamReader(iniFileName);
                sP.searchTags = iNI.ReadLine().Split(delimiters);
                sP.searchBackMonths = Convert.ToInt32(iNI.ReadLine());
                sP.searchMode = Convert.ToInt32(iNI.ReadLine());
                iNI.Close();

                return sP.searchTags.Length;
            }
            else
                return 0;

        }

        /// <summary>
        /// Writes the same three-line layout that readApplicationData reads, joining the tags with
        /// commas and dropping the last one.
        /// </summary>
        private void saveApplicationData(searchParameters sP) {
            string iniFileName = "flickr.ini";
            string tagCollection = "";

            StreamWriter iNI = new StreamWriter(iniFileName);
            foreach (string tag in sP.searchTags)
                tagCollection += tag + ',';
            iNI.WriteLine(tagCollection.Substring(0, tagCollection.Length - 1));
            iNI.WriteLine(sP.searchBackMonths);
            iNI.WriteLine(sP.searchMode);
            iNI.Close();
        }

        /// <summary>
        /// Runs on the UI thread. It draws the icon if it was fetched and its box still exists,
        /// then counts the page down; if icons remain outstanding, it starts one waiting fetch.
        /// </summary>
        private void mosaicImageToPicture(int iconNumber, int iconImageNumber) {
            if (flickrPhotosList[iconImageNumber].gotIcon && pictureIcon[iconNumber] != null) {
                pictureIcon[iconNumber].Image = new Bitmap(flickrPhotosList[iconImageNumber].iconImage);
                pictureIcon[iconNumber].BackColor = Color.Black;
                pictureIcon[iconNumber].Show();
            }
            // Decremented even when the box is gone or its fetch failed, so the count still
            // reaches zero. At zero the wait cursor clears and box 0 is selected.
            iconsStillBeingFetched--;
            if (iconsStillBeingFetched == 0)
            {
                Cursor.Current = Cursors.Default;
                setSelectedIcon(0);
            }
            else {
                // Starts the lowest-index waiting photo; one start per completion keeps the number
                // in flight at what getIconsStart began with.
                for (int i = 0; i < maxImages; i++)
                    if (mosaicFetchQ[i]) {
                        WaitCallback wcFetchIcon = new WaitCallback(getIcon);
                        ThreadPool.QueueUserWorkItem(wcFetchIcon, i);
                        mosaicFetchQ[i] = false;
                        break;
                    }
            }
        }

        /// <summary>
        /// Runs on the UI thread when a download finishes, or directly when the photo is already
        /// cached.
        /// </summary>
        private void mainImageToPicture(PictureBox pBox, flickrPhoto fPhoto) {
            // A photo that arrives after the user moved on stays loaded but is not shown.
            if (fPhoto == flickrPhotosList[imageNumber])
                pBox.Image = new Bitmap(fPhoto.mainImage);
            // The wait cursor is cleared even when the photo is not shown.
            Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// Adds up the byte-size fields of every downloaded image and icon among the first
        /// imageCount photos.
        /// </summary>
        private long usedImageCacheSize()
        {
            long size = 0;
            for (int i = 0; i < imageCount; i++)
            {
                if (flickrPhotosList[i].gotImage)
                    size += flickrPhotosList[i].imageByteSize;
                if (flickrPhotosList[i].gotIcon)
                    size += flickrPhotosList[i].iconByteSize;
            }
            return size;
        }

        /// <summary>
        /// Uses the larger splash resource only when both sides of the picture box exceed 300
        /// pixels.
        /// </summary>
        private void showWaitImage() {
            if ((pictureBox1.Width > 300) && (pictureBox1.Height > 300))
                pictureBox1.Image = Properties.Resources.flickr_vga;
            else
                pictureBox1.Image = Properties.Resources.flickr_qvga;
        }

        /// <summary>
        /// Below the high ceiling this returns at once. Otherwise the cutoff becomes the midpoint
        /// between the oldest fetch time and now, and images and icons fetched before it are closed
        /// and released in list order until the total drops below the low ceiling. For example, if
        /// the oldest entry was fetched 60 seconds ago, everything older than 30 seconds is a
        /// candidate.
        /// </summary>
        private void cacheLevelCheck() {
            long newSize = usedImageCacheSize();
            if (newSize < cacheHighCeiling)
                return;
            // delete half of loaded images/icons
            DateTime cutoffTime = DateTime.Now;
            
            // cutoffTime ends up holding the earliest fetch time among cached images and icons. It
            // stays at now when nothing is cached.
            for (int i = 0; i < imageCount; i++)
            {
                if (flickrPhotosList[i].gotImage)
                    if (flickrPhotosList[i].lastImageFetchTime.CompareTo(cutoffTime) < 0)
                        cutoffTime = flickrPhotosList[i].lastImageFetchTime;
                if (flickrPhotosList[i].gotIcon)
                    if (flickrPhotosList[i].lastIconFetchTime.CompareTo(cutoffTime) < 0)
                        cutoffTime = flickrPhotosList[i].lastIconFetchTime;
            }
            DateTime nowTime = DateTime.Now;
            // Moves the cutoff halfway from the oldest fetch toward now.
            cutoffTime = cutoffTime.AddTicks((nowTime.Ticks - cutoffTime.Ticks) / 2);
            for (int i = 0; i < imageCount; i++)
            {
                if ((flickrPhotosList[i].gotImage) && (flickrPhotosList[i].lastImageFetchTime.CompareTo(cutoffTime) < 0))
                {
                    newSize -= flickrPhotosList[i].mainImage.Length;
                    flickrPhotosList[i].mainImage.Close();
                    flickrPhotosList[i].mainImage = null;
                    flickrPhotosList[i].gotImage = false;
                }
                if ((flickrPhotosList[i].gotIcon) && (flickrPhotosList[i].lastIconFetchTime.CompareTo(cutoffTime) < 0))
                {
                    newSize -= flickrPhotosList[i].iconImage.Length;
                    flickrPhotosList[i].iconImage.Close();
                    flickrPhotosList[i].iconImage = null;
                    flickrPhotosList[i].gotIcon = false;
                }
                // Checked after each photo, so trimming can stop partway through the list.
                if (newSize < cacheLowCeiling)
                    return;
            }
        }

        /// <summary>
        /// Shows the current photo again without moving.
        /// </summary>
        private void nextPicture()
        {
            queueImage(flickrPhotosList[imageNumber]);
        }

        /// <summary>
        /// Moves by i and wraps once at either end. With 10 photos, +1 from 9 gives 0 and -1 from 0
        /// gives 9.
        /// </summary>
        private void nextPicture(int i)
        {
            imageNumber+=i;
            if (!(imageNumber < imageCount))
                imageNumber -= imageCount;
            if (imageNumber < 0)
                imageNumber += imageCount;
            queueImage(flickrPhotosList[imageNumber]);
        }

        /// <summary>
        /// Random.Next(n) returns 0 to n - 1, so the index lands between 0 and imageCount - 2.
        /// </summary>
        private void nextPicture(Random r) {
            imageNumber = r.Next(imageCount-1);
            queueImage(flickrPhotosList[imageNumber]);
        }

        #region Eventhandlers
        private void menuItemNext_Click(object sender, EventArgs e)
        {
            nextPicture(1);
        }

        private void menuItemPrevious_Click(object sender, EventArgs e)
        {
            nextPicture(-1);
        }

        /// <summary>
        /// A tap moves forward and wraps from the last photo to the first; queueImage then sets
        /// Next and Previous again for the new position.
        /// </summary>
        private void pictureBox1_Click(object sender, EventArgs e)
        {
            menuItemNext.Enabled = true;
            menuItemPrevious.Enabled = true;
            nextPicture(1);
        }

        private void menuItemSearchTags_Click(object sender, EventArgs e)
        {
            getNewSearchTags();
        }

        private void buttonBack_Click(object sender, EventArgs e)
        {
            nextPicture(-1);
        }

        private void buttonFore_Click(object sender, EventArgs e)
        {
            nextPicture(1);
        }

        /// <summary>
        /// Builds the photo's page address from owner and id and opens it in iexplore.exe; a launch
        /// failure is reported in a message box.
        /// </summary>
        private void menuItemFlickrPage_Click(object sender, EventArgs e)
        {
            try
            {
                string flickrPixelPage = "http://www.flickr.com/photos/" +
                            flickrPhotosList[imageNumber].owner + '/' +
                            flickrPhotosList[imageNumber].id;
                flickrPhotoPage = Process.Start("iexplore.exe", flickrPixelPage);

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString(), "Browser launch error");
            }

        }

        /// <summary>
        /// Ignored while mosaic icons are loading. In picture mode the arrows step without
        /// wrapping, Down toggles the info label and Up opens the mosaic. In mosaic mode Up and
        /// Down page through the photos, Left and Right move the selection with wrap-around inside
        /// the page, and Enter opens the selected photo.
        /// </summary>
        private void PhotoShow_KeyDown(object sender, KeyEventArgs e)
        {
            if (iconsStillBeingFetched > 0)
                return;
            switch (mode)
            {
                case (OpMode.Picture):
                    // KeyData includes modifiers, so a modified arrow key matches no case here.
                    switch (e.KeyData)
                    {
                        case (Keys.Right):
                            if (imageNumber < imageCount - 1)
                                nextPicture(1);
                            break;
                        case (Keys.Left):
                            if (imageNumber > 0)
                                nextPicture(-1);
                            break;
                        case (Keys.Down):
                            labelPicture.toggleLabelVersion();
                            break;
                        case (Keys.Up):
                            switchMode();
                            break;
                        default:
                            break;
                    }
                    break;
                case (OpMode.Mosaic):
                    int pSelectIcon;
                    switch (e.KeyCode)
                    {
                        case (Keys.Up):
                            // For example start 9 with page size 9 goes back to 0.
                            mosaicStart -= mosaicMaxSize;             //only complete screens
                            if (mosaicStart < 0)
                                mosaicStart = 0;
                            createMosaic(mosaicStart);
                            break;
                        case (Keys.Down):
                            // The last page stays, as Up stays on the first.
                            if (mosaicEnd < imageCount - 1)
                                mosaicStart = mosaicEnd + 1; 
                            createMosaic(mosaicStart);
                            break;
                        case (Keys.Left):
                            // Wraps to the last box on the page; for a page showing photos 9 to
                            // 14, Left from box 0 selects box 5.
                            pSelectIcon = mosaicSelectedIcon - 1;
                            if (pSelectIcon < 0)
                                pSelectIcon = mosaicEnd - mosaicStart;
                            setSelectedIcon(pSelectIcon);
                            break;
                        case (Keys.Right):
                            pSelectIcon = mosaicSelectedIcon + 1;
                            if (pSelectIcon > mosaicEnd - mosaicStart)
                                pSelectIcon = 0;
                            setSelectedIcon(pSelectIcon);
                            break;
                        case (Keys.Enter):
                            // Tag holds the photo index that createMosaic assigned to the box.
                            iconImageSelected((int)(pictureIcon[mosaicSelectedIcon].Tag));
                            break;
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// The search settings are written to flickr.ini before the form is disposed.
        /// </summary>
        private void menuItemExit_Click(object sender, EventArgs e)
        {
            saveApplicationData(searchParams);
            Dispose();
        }

        private void timerPhotoNumber_Tick(object sender, EventArgs e)
        {
            labelPhotoNumber.Hide();
            timerPhotoNumber.Enabled = false;
        }

        /// <summary>
        /// The cache figure is in thousands of bytes, since usedImageCacheSize is divided by 1000.
        /// </summary>
        private void menuItemAbout_Click(object sender, EventArgs e)
        {
            MessageBox.Show("Version " + flickrApplicationData.flickrProgVersion + 
                '\n' + "This version is free for non-commercial use." +
                '\n' + "Used image cache: " + (usedImageCacheSize() / 1000).ToString() + " KBytes",
                            flickrApplicationData.flickrProgTitle);
        }

        /// <summary>
        /// Taps are ignored until the page's icons have finished; the box's Tag gives the photo
        /// index.
        /// </summary>
        private void pictureIcon_Click(object sender, EventArgs e)
        {
            if (iconsStillBeingFetched > 0)
                return;
            PictureBox p = (PictureBox)sender;
            iconImageSelected((int)p.Tag);
        }

        private void menuItemPhotoOrMosaic_Click(object sender, EventArgs e)
        {
            switchMode();
        }

        /// <summary>
        /// Skips events that leave the size unchanged or arrive before formSize was first recorded.
        /// Otherwise it lays the controls out again and flips the mode first, so that switchMode
        /// switches back into the same view and rebuilds it for the new size.
        /// </summary>
        private void Form1_Resize(object sender, EventArgs e)
        {
            if ((Size == formSize) || ((formSize.Height == 0) && (formSize.Width == 0)))
                return;         // idiotic windows resize bounces
            sizeAndPositionControls();
            if (mode == OpMode.Mosaic)
                mode = OpMode.Picture;
            else
                mode = OpMode.Mosaic;
            switchMode();
        }

        private void timerMosaicNumber_Tick(object sender, EventArgs e)
        {
            timerMosaicNumber.Enabled = false;

            labelMosaicNumber.Hide();
        }

        /// <summary>
        /// Angle270 is used for landscape and Angle0 for portrait; the menu text always offers the
        /// other choice.
        /// </summary>
        private void menuItemScreenOrientation_Click(object sender, EventArgs e)
        {
            if (screen == ScreenMode.Portrait)
            {
                screen = ScreenMode.Landscape;
                menuItemScreenOrientation.Text = "Switch to portrait mode";
                Microsoft.WindowsCE.Forms.SystemSettings.ScreenOrientation = Microsoft.WindowsCE.Forms.ScreenOrientation.Angle270;
            }
            else
            {
                screen = ScreenMode.Portrait;
                menuItemScreenOrientation.Text = "Switch to landscape mode";
                Microsoft.WindowsCE.Forms.SystemSettings.ScreenOrientation = Microsoft.WindowsCE.Forms.ScreenOrientation.Angle0;
            }
        }

        /// <summary>
        /// The next query searches for the current photo's owner; specificUser stays set until new
        /// tags are chosen.
        /// </summary>
        private void menuItemMoreUser_Click(object sender, EventArgs e)
        {
            specificUser = true;
            startFlickrImageQueryThread();
        }

        private void menuItemHelp_Click(object sender, EventArgs e)
        {
            fHelp = new flickrHelp();
            fHelp.ShowDialog();
        }

        /// <summary>
        /// Decodes the current photo's downloaded stream into a bitmap and suggests "id.jpg",
        /// prefixed by the last directory used. ".jpg" is added if the chosen name lacks it, and
        /// the directory is remembered. Any failure, including a photo that has not been
        /// downloaded, ends in a message box.
        /// </summary>
        private void menuItemSavePicture_Click(object sender, EventArgs e)
        {
            try
            {
                System.Drawing.Bitmap b = new Bitmap(flickrPhotosList[imageNumber].mainImage);
                string saveFile = flickrPhotosList[imageNumber].id + ".jpg";
                saveDialogue = new SaveFileDialog();
                if (saveDirectory == "")
                    saveDialogue.FileName = saveFile;
                else
                    saveDialogue.FileName = saveDirectory + saveFile;
                saveDialogue.Filter = "Image files (*.jpg)|*.jpg";
                if (saveDialogue.ShowDialog() == DialogResult.OK)
                {
                    saveFile = saveDialogue.FileName;
                    if (saveFile.IndexOf(".jpg") < 0)
                        saveFile += ".jpg";
                    b.Save(saveFile , System.Drawing.Imaging.ImageFormat.Jpeg);
                    saveDirectory = Utilities.getFileDirectory(saveFile);
                }
                saveDialogue.Dispose();
                b.Dispose();
            }
            catch (Exception sf){
                MessageBox.Show(sf.ToString(), "File save error");
            }
        }


        #endregion

        /// <summary>
        /// Anchors the info label to the bottom-left corner for its current height and keeps it
        /// above the picture box.
        /// </summary>
        private void labelPicture_TextChanged(object sender, EventArgs e)
        {
            labelPicture.Left = ClientRectangle.Left;
            labelPicture.Top = ClientRectangle.Bottom - labelPicture.Height;
            labelPicture.BringToFront();
        }

    }
}
