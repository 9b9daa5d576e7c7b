/*
 * Plain holder for search settings: mode, tags, months back and owner.
 */
namespace flickr_Mobile
{
    public class searchParameters
    {
        public int searchMode;
        public string[] searchTags;
        public int searchBackMonths;
        public string owner;
    }

}
