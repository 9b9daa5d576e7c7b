using System;

namespace flickr_Mobile
{
    class Utilities
    {
        #region parseTaggedString
        /// <summary>
        /// Search the xmlString for the first occurance of the openTag and its close.
        /// </summary>
        /// <param name="xmlString">the string to search</param>
        /// <param name="openTag">the opening tag</param>
        /// <param name="closeTag">the closing tag</param>
        /// <returns>The following string (between tags) or "".</returns>
        public static string parseTaggedString(string xmlString, string openTag, string closeTag)
        {
            // Returns the text after the first openTag up to the next closeTag. For example, x
            // id="42" y with openTag id=" and closeTag " gives 42. The result is "" when either
            // tag is missing.
            int tagIndex = xmlString.IndexOf(openTag);
            if (tagIndex < 0) return "";
            int tagCloseIndex = xmlString.IndexOf(closeTag, tagIndex + openTag.Length);
            // The close search starts after openTag, so any found index passes this test and only
            // -1 is rejected.
            if (tagCloseIndex > tagIndex)
                return xmlString.Substring(tagIndex + openTag.Length, tagCloseIndex - tagIndex - openTag.Length);
            else return "";
        }
        public static string parseTaggedString(string xmlString, string openTag, char closeTag)
        {
            int tagIndex = xmlString.IndexOf(openTag);
            if (tagIndex < 0) return "";
            int tagCloseIndex = xmlString.IndexOf(closeTag, tagIndex + openTag.Length);
            if (tagCloseIndex > tagIndex)
                return xmlString.Substring(tagIndex + openTag.Length, tagCloseIndex - tagIndex - openTag.Length);
            else return "";
        }
        #endregion

        /// <summary>
        /// Returns everything up to and including the last backslash, e.g. \Windows\app.exe gives
        /// \Windows\, and "" when there is no backslash.
        /// </summary>
        public static string getFileDirectory(string fileName)
        {
            string temp = fileName;
            string baseDir="";
            int i;
            while ((i = temp.IndexOf('\\')) >= 0)
            {
                baseDir += temp.Substring(0, i) + '\\';
                temp = temp.Substring(i + 1);
            }
            return baseDir;
        }

    }
}
