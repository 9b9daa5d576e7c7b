/*
 * Program-wide constants for the API key, the title and version, the image size suffixes and the
 * icon size, plus static search settings that are not constant and can be changed at run time.
 */
namespace flickr_Mobile
{
    public static class flickrApplicationData
    {
        public const string flickrAPIKey = "YOUR_FLICKR_API_KEY";
        public const string flickrProgTitle = "flickr mobile";
        public const string flickrProgVersion = "0.4.4";
        public const string flickrSizeSuffixeS = "_m";
        public const string flickrSizeSuffixeM = "";
        public const int flickrIconWidth = 75;
        public const int flickrIconHeight = 75;
        public static string flickrSearchString = "paris";
        public static int flickrSearchDelay = 3;
        public static int flickrSearchMode = 0;
    }
}
