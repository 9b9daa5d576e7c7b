using System;
using System.Windows.Forms;

namespace flickr_Mobile
{
    static class Program
    {
        /// <summary>
        /// Form1 closes itself in its constructor when the user refuses cellular use, so it is
        /// run only when it is still there.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Form1 form = new Form1();
            if (!form.IsDisposed)
                Application.Run(form);
        }
    }
}
