/*
 * Edits a search's tags, tag mode and months back in a modal dialog. The constructor fills the
 * controls from the given searchParameters, and only the OK click handler writes them back: the
 * tags as split text, searchMode 1 for all tags or 0 for any, and the month count. Cancel just
 * closes without touching the parameters.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace flickr_Mobile
{
    /// <summary>
    /// Modal dialog for the search: tags (comma separated), any or all of them, and the months
    /// back (0 = no date limit). OK writes them into the searchParameters it was given; Cancel
    /// leaves them untouched.
    /// </summary>
    public class searchTagInput : Form
    {
        private searchParameters searchParams;
        private TextBox textBoxTags = new TextBox();
        private RadioButton radioButtonAny = new RadioButton();
        private RadioButton radioButtonAll = new RadioButton();
        private NumericUpDown numericMonths = new NumericUpDown();
        private Button buttonOK = new Button();
        private Button buttonCancel = new Button();

        public searchTagInput(searchParameters sp)
        {
            searchParams = sp;
            Text = "Search tags";
            ClientSize = new Size(240, 170);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;

            addControl(new Label(), "Tags (comma separated):", 5, 5, 230);
            // A null tag list shows as an empty box; otherwise the tags are joined again with
            // commas, so {"paris", "night"} shows as "paris,night".
            addControl(textBoxTags, sp.searchTags == null ? "" : String.Join(",", sp.searchTags), 5, 25, 230);
            addControl(radioButtonAny, "Any tag", 5, 50, 110);
            addControl(radioButtonAll, "All tags", 120, 50, 110);
            // Any searchMode other than 0 shows as All, so OK writes such a value back as 1.
            radioButtonAll.Checked = (sp.searchMode != 0);
            radioButtonAny.Checked = (sp.searchMode == 0);
            addControl(new Label(), "Months back (0 = any date):", 5, 80, 230);
            addControl(numericMonths, "", 5, 100, 110);
            // Maximum is raised before Value is set, since NumericUpDown throws for a Value
            // outside Minimum..Maximum. With the default maximum of 100, a stored 120 would throw;
            // a negative one still does, because Minimum stays 0.
            numericMonths.Maximum = 999;
            numericMonths.Value = sp.searchBackMonths;
            addControl(buttonOK, "OK", 5, 135, 110);
            addControl(buttonCancel, "Cancel", 120, 135, 110);
            buttonOK.DialogResult = DialogResult.OK;
            buttonCancel.DialogResult = DialogResult.Cancel;
            AcceptButton = buttonOK;
            CancelButton = buttonCancel;
            buttonOK.Click += new EventHandler(buttonOK_Click);
        }

        /// <summary>
        /// Every control gets the same 25-pixel height at the given position and width.
        /// </summary>
        private void addControl(Control c, string text, int left, int top, int width)
        {
            c.Text = text;
            c.SetBounds(left, top, width, 25);
            Controls.Add(c);
        }

        /// <summary>
        /// The handler runs before ShowDialog returns, so once the caller gets OK the parameters
        /// already hold the new values.
        /// </summary>
        private void buttonOK_Click(object sender, EventArgs e)
        {
            // Split keeps spaces and empty parts: "paris, night" gives "paris" and " night", and
            // an empty box gives one empty tag.
            searchParams.searchTags = textBoxTags.Text.Split(',');
            searchParams.searchMode = radioButtonAll.Checked ? 1 : 0;
            searchParams.searchBackMonths = (int)numericMonths.Value;
        }
    }
}
