using System.IO;

namespace flickr_Mobile
{
    /// <summary>
    /// Holds a read buffer, the photo it belongs to, the stream being read and the image it fills,
    /// as one object.
    /// </summary>
    public class asyncReadObject
    {
        public byte[] buffer = null;
        public flickrPhoto fPhoto = null;
        public Stream asyncInputStream = null;
        public MemoryStream mainImage = null;
    }
}
