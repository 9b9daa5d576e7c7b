/*
 * Builds a fixed help window from one constant text: a read-only, vertically scrolling text box
 * fills the form, and a Close button docked below ends the modal loop with OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace flickr_Mobile
{
    /// <summary>
    /// Modal help window: what the menus and keys do.
    /// </summary>
    public class flickrHelp : Form
    {
        private const string helpText =
            "File: save the photo shown, about, help, exit (the search is kept for the next start)." + "\r\n\r\n" +
            "Pictures: next / previous photo, search tags (any or all of them, months back), " +
            "more photos from the owner of this one, its flickr page in the browser." + "\r\n\r\n" +
            "Mode: picture or mosaic. Screen: portrait or landscape." + "\r\n\r\n" +
            "Picture mode: Right / Left show the next / previous photo, a tap on the photo shows " +
            "the next, Down shows or hides the full description, Up switches to the mosaic." + "\r\n\r\n" +
            "Mosaic mode: the arrows move the selection, Up / Down show the previous / next page, " +
            "Enter or a tap opens the photo.";

        public flickrHelp()
        {
            Text = "flickr mobile help";
            ClientSize = new Size(240, 268);

            TextBox textBoxHelp = new TextBox();
            textBoxHelp.Multiline = true;
            textBoxHelp.ReadOnly = true;
            textBoxHelp.ScrollBars = ScrollBars.Vertical;
            textBoxHelp.Dock = DockStyle.Fill;
            textBoxHelp.Text = helpText;
            // The text box is added before the button because WinForms docks from the end of the
            // control collection. The Bottom button claims its strip first, and Fill then takes
            // what is left; in the other order the text would run under the button.
            Controls.Add(textBoxHelp);

            Button buttonClose = new Button();
            buttonClose.Text = "Close";
            buttonClose.Dock = DockStyle.Bottom;
            buttonClose.DialogResult = DialogResult.OK;
            Controls.Add(buttonClose);
            // CancelButton lets Escape close the window as the button does, and ActiveControl
            // gives the first focus to Close rather than to the text.
            CancelButton = buttonClose;
            ActiveControl = buttonClose;
        }
    }
}
