/*
 * Shows a photo's title and description in a label, and fetches the description from the Flickr
 * REST getInfo method when the photo has none yet. The fetch runs on a thread-pool thread, strips
 * escaped tags from the description, then uses Invoke to hand the photo to formatPhotoInfo on the
 * control's thread. formatPhotoInfo wraps the text to the label's width using the scene Graphics
 * given to the constructor. When the wrapped text spans several lines, a short prompt is shown
 * instead, and toggleLabelVersion switches between that and the full text.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using System.Net;
using System.IO;
using System.Threading;

namespace flickr_Mobile
{
    /// <summary>
    /// Extended lable to display and format text to show flickr image caption and description.
    /// </summary>
    public class PhotoInfoLabel : Label
    {
        #region Labels textbox code
        private delegate void formatFlickrPhotoDelegate(flickrPhoto fPhoto);
        private const string newline = "\r\n";
        /// <summary>
        /// Stands in for the description in the short version whenever the wrapped description has
        /// more than one line.
        /// </summary>
        private const string truncatedText = "[Click down buton to see photo info.]";
        /// <summary>
        /// isLong is set when the wrapped description has a line break, and isShrunk is set while
        /// the short version is displayed.
        /// </summary>
        private bool isLong;
        private bool isShrunk;
        private string shortVersion;
        private string longVersion;
        /// <summary>
        /// Kept as a field so the worker thread can pass it to Invoke and run formatPhotoInfo on
        /// the control's thread.
        /// </summary>
        private formatFlickrPhotoDelegate formatPhotoInfoD;
        /// <summary>
        /// All text measuring, for both wrapping and height, goes through this Graphics, so it must
        /// stay usable for as long as the label is.
        /// </summary>
        private Graphics pGraphics = null; //(the scene graphics)
        private Font labelPicturesFont;
        public PhotoInfoLabel(Graphics parentGraphics)
        {
            initialiseLayout();
            formatPhotoInfoD = new formatFlickrPhotoDelegate(formatPhotoInfo);
            this.pGraphics = parentGraphics;
        }

        private void initialiseLayout()
        {
            labelPicturesFont = new Font(FontFamily.GenericSansSerif, 8.5F, FontStyle.Regular);
            this.Font = labelPicturesFont;
            this.BackColor = System.Drawing.Color.White;
            this.ForeColor = System.Drawing.Color.Black;
            this.TextAlign = System.Drawing.ContentAlignment.TopCenter;
        }
        public void showPhotoInfo(flickrPhoto fPhoto)
        {
            // A null info means the description has not been fetched, and parseImageItems resets
            // it to null. The label stays hidden until the worker's result is displayed.
            if (fPhoto.info == null)
            {
                this.Hide();
                WaitCallback getInfofPhoto = new WaitCallback(getPhotoInfo);
                ThreadPool.QueueUserWorkItem(getInfofPhoto, fPhoto);
            }
            else
            {
                formatPhotoInfo(fPhoto);
            }
        }
        private void getPhotoInfo(Object data)
        {
            flickrPhoto fPhoto = (flickrPhoto)data;
            string getFlickrInfoURL = "http://api.flickr.com/services/rest/?method=flickr.photos.getInfo";
            getFlickrInfoURL = getFlickrInfoURL
                                        + "&api_key=" + flickrApplicationData.flickrAPIKey + "&photo_id=" + fPhoto.id;
            try
            {
                //  make an xml request
                WebRequest flickrget = WebRequest.Create(getFlickrInfoURL);
                WebResponse flickrResponse = flickrget.GetResponse();
                Stream responseStream = flickrResponse.GetResponseStream();
                Encoding encode = System.Text.Encoding.GetEncoding("utf-8");
                StreamReader readStream = new StreamReader(responseStream, encode);
                string xmlresult = readStream.ReadToEnd();

                responseStream.Close();
                readStream.Close();

                // Takes the text between the first description tags of the response, or "" if
                // there are none.
                fPhoto.info = Utilities.parseTaggedString(xmlresult, "<description>", "</description>");
                fPhoto.info = cleanUpDescription(fPhoto.info);
                object[] funcArgs = { fPhoto };
                // Invoke blocks this worker until formatPhotoInfo has finished on the control's
                // thread, which must happen before the label's size or text is touched.
                this.Invoke(formatPhotoInfoD, funcArgs);
            }
            catch (Exception e)
            {
                // If the request or parsing fails before Invoke, displayPhotoInfo is never
                // reached, so the label stays hidden.
                MessageBox.Show(e.ToString(), "Couldn't get photo info");
            }
        }
        private void formatPhotoInfo(flickrPhoto fPhoto)
        {
            string label = wrapTextToWidth(fPhoto.info, this.pGraphics, this.labelPicturesFont,
                            this.ClientRectangle.Width);
            fPhoto.info = label;
            // A line break can only come from wrapping, so its presence means the description
            // needs more than one line.
            if (label.IndexOf('\n') >= 0)
            {
                label = truncatedText;
                isLong = true;
                isShrunk = true;
            }
            else
            {
                isLong = false;
                isShrunk = false;
            }
            // With an empty description only the title is shown, and longVersion is left
            // unchanged. isLong is false then, so toggleLabelVersion never shows the stale text.
            if (label == "")
                shortVersion = fPhoto.title;
            else
            {
                shortVersion = fPhoto.title + '\n' + label;
                longVersion = fPhoto.title + '\n' + fPhoto.info;
            }
            displayPhotoInfo(shortVersion);
        }
        private void displayPhotoInfo(string s)
        {
            this.SuspendLayout();
            // The height comes from measuring the whole string, so the title plus each wrapped
            // line adds its own line of height.
            this.Height = (int)this.pGraphics.MeasureString(s, this.Font).Height;
            this.Text = s;
            this.ResumeLayout();
            this.Show();
        }
        /// <summary>
        /// Removes each escaped tag span from "&amp;lt;" to the next "&amp;gt;". For example, "a
        /// &amp;lt;b&amp;gt;x&amp;lt;/b&amp;gt;" becomes "a x". Other entities are left as they
        /// are.
        /// </summary>
        private string cleanUpDescription(string s)
        {
            string tagOpen = "&lt;";
            string tagClose = "&gt;";
            // extract info from flickr info html (http://www.flickr.com etc.)
            int tagStart;
            while ((tagStart = s.IndexOf(tagOpen)) >= 0)
            {
                int tagEnd = s.IndexOf(tagClose, tagStart);
                // If "&lt;" has no closing "&gt;" after it, IndexOf returns -1, and the loop stops
                // with the rest of the text kept.
                if (tagEnd > tagStart)
                    s = s.Substring(0, tagStart) + s.Substring(tagEnd + tagClose.Length);
                else
                    break;
            }
            return s;
        }
        // toggle label
        public void toggleLabelVersion()
        {
            // A single-line description has only one version, so there is nothing to switch.
            if (!this.isLong)
                return;
            if (this.isShrunk)
            {
                displayPhotoInfo(this.longVersion);
                this.isShrunk = false;
            }
            else
            {
                this.displayPhotoInfo(this.shortVersion);
                this.isShrunk = true;
            }
        }
        /// <summary>
        /// Greedy word wrap that runs while the remaining text is wider than parentWidth. Each word
        /// that fits on the current line moves into result with a trailing space. When a word
        /// doesn't fit, that trailing space becomes a line break, or, on an empty line, the word is
        /// cut with a hyphen. For example, if "hello world" is too wide but each word fits alone,
        /// the result is "hello " + CRLF + "world".
        /// </summary>
        private string wrapTextToWidth(string inputText, Graphics parentGraphics, Font parentFont, int parentWidth)
        {
            string source = inputText;
            string result = "";
            // Only spaces and '\n' are trimmed here. The final Trim also removes '\r'.
            source = source.Trim(new char[] { ' ', '\n' });

            while (parentGraphics.MeasureString(source, parentFont).Width > parentWidth)
            {
                // get next word
                int wordEnd = source.IndexOf(' ');
                // Only the line being filled is measured: the text after the last line break.
                string line = result.Substring(result.LastIndexOf('\n') + 1);
                if (wordEnd >= 0 && parentGraphics.MeasureString(line + source.Substring(0,wordEnd), parentFont).Width <= parentWidth)
                {
                    // The space added here is what gets replaced by the line break when the next
                    // word does not fit.
                    result = result + source.Substring(0, wordEnd) + ' ';
                    source = source.Substring(wordEnd + 1);
                }
                else
                {
                    // can't wrap to next word (or at least no next word), split
                    if (line !="")
                        result = result.Substring(0, result.Length-1) + newline;
                    else
                    {
                        // Only reached when the line is empty: characters move one at a time while
                        // the next one and the hyphen still fit.
                        do
                        {
                            line += source.Substring(0,1);
                            result += source.Substring(0,1);
                            source = source.Substring(1);
                        } while (parentGraphics.MeasureString(line + source.Substring(0,1) + '-', parentFont).Width <= parentWidth);
                        // The hyphen and CRLF end the cut line, so the next pass starts a new line
                        // with the rest of the word.
                        result += '-' + newline;
                    }
                }
            }
            // What is left fits, so it becomes the last line, after the break that ends a cut
            // word. The trim drops the leading break added when result was empty.
            result = result.TrimEnd('\r', '\n') +newline+ source;
            result = result.Trim(new char[] { ' ', '\r', '\n' });
            return result;
        }
        #endregion
    }
}
