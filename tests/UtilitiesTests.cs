/*
 * Checks that parseTaggedString returns the text between a start marker and an end string or
 * character, or an empty string when either marker is missing, and that getFileDirectory keeps the
 * path up to its last backslash.
 */
using flickr_Mobile;
using Xunit;

namespace flickrMobile.Tests
{
    public class UtilitiesTests
    {
        [Fact]
        public void ParseTaggedStringFindsTheTextBetweenTheTagsOrNothing()
        {
            string xml = "<photo id=\"42\" title=\"Pont Neuf\" /><photo id=\"43\" />";
            Assert.Equal("42", Utilities.parseTaggedString(xml, "id=\"", "\""));
            Assert.Equal("Pont Neuf", Utilities.parseTaggedString(xml, "title=\"", '"'));
            Assert.Equal("", Utilities.parseTaggedString(xml, "owner=\"", "\""));
            Assert.Equal("", Utilities.parseTaggedString(xml, "owner=\"", '"'));
            // The start is found but the end string never appears, so the result is empty.
            Assert.Equal("", Utilities.parseTaggedString(xml, "<photo ", "</photo>"));
            Assert.Equal("", Utilities.parseTaggedString(xml, "id=\"43", '#'));
        }

        [Fact]
        public void GetFileDirectoryKeepsTheTextUpToTheLastBackslash()
        {
            Assert.Equal("\\Storage Card\\My Pictures\\", Utilities.getFileDirectory("\\Storage Card\\My Pictures\\42.jpg"));
            // With no backslash the directory is empty.
            Assert.Equal("", Utilities.getFileDirectory("42.jpg"));
        }
    }
}
