// Stand-in for the Windows Mobile device API (Microsoft.WindowsCE.Forms), which a desktop does
// not have. Only what the program calls; the orientation is held (Angle0 at start),
// not applied to a screen.
namespace Microsoft.WindowsCE.Forms
{
    public enum ScreenOrientation
    {
        Angle0,
        Angle90,
        Angle180,
        Angle270
    }

    public static class SystemSettings
    {
        public static ScreenOrientation ScreenOrientation { get; set; }
    }
}
