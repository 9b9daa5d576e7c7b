/*
 * Holds one photo's attributes, parsed from a search result item, along with its fetched
 * description and its icon and main image streams. Reading either image property records the time
 * and the stream's byte size. The fetch times therefore show the last read, not the download.
 * parseImageItems clears both image flags and the description, so anything tied to an earlier
 * photo is fetched again.
 */
using System;
using System.IO;

namespace flickr_Mobile
{
    /// <summary>
    /// Internal representation of a flickr phot.
    /// </summary>
    public class flickrPhoto
    {
        #region Data members
        // attributes
        public string farmId;
        public string id;
        public string owner;
        public string secret;
        public string server;
        public string title;
        public string ispublic;
        public string isfriend;
        public string isfamily;
        /// <summary>
        /// Stays null until the description is fetched. PhotoInfoLabel tests for null to decide
        /// whether to fetch it.
        /// </summary>
        public string info = null;
        public long imageByteSize = 0;
        public long iconByteSize = 0;
        private MemoryStream iconImageInternal = null;
        private MemoryStream mainImageInternal = null;

        public MemoryStream mainImage
        {
            get
            {
                this.lastImageFetchTime = DateTime.Now;
                // Read this property only after a stream is set, because Length on a null stream
                // throws.
                this.imageByteSize = this.mainImageInternal.Length;
                return mainImageInternal;
            }
            set
            {
                mainImageInternal = value;
            }
        }

        public MemoryStream iconImage
        {
            get
            {
                this.lastIconFetchTime = DateTime.Now;
                this.iconByteSize = this.iconImageInternal.Length;
                return iconImageInternal;
            }
            set
            {
                iconImageInternal = value;
            }
        }

        public bool gotIcon = false;
        public bool gotImage = false;

        public DateTime lastIconFetchTime = new DateTime();
        public DateTime lastImageFetchTime = new DateTime();

        public flickrPhoto()
        {
            // Both times start at construction, so a photo whose images were never read shows its
            // creation time.
            this.lastIconFetchTime = DateTime.Now;
            this.lastImageFetchTime = DateTime.Now;
        }
        #endregion

        public void parseImageItems(string photoItem)
        {
            // Each value is the text from the attribute's opening quote to the next quote, or ""
            // if the attribute is absent.
            farmId = Utilities.parseTaggedString(photoItem, "farm=" + '"', '"');
            id = Utilities.parseTaggedString(photoItem, "id=" + '"', '"');
            owner = Utilities.parseTaggedString(photoItem, "owner=" + '"', '"');
            secret = Utilities.parseTaggedString(photoItem, "secret=" + '"', '"');
            server = Utilities.parseTaggedString(photoItem, "server=" + '"', '"');
            title = Utilities.parseTaggedString(photoItem, "title=" + '"', '"');
            ispublic = Utilities.parseTaggedString(photoItem, "ispublic=" + '"', '"');
            isfriend = Utilities.parseTaggedString(photoItem, "isfriend=" + '"', '"');
            isfamily = Utilities.parseTaggedString(photoItem, "isfamily=" + '"', '"');

            gotIcon = false;
            gotImage = false;
            // Resetting info to null makes PhotoInfoLabel request the description again.
            info = null;
        }

    }



}
