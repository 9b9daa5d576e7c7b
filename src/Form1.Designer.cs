namespace flickr_Mobile {
    public partial class Form1 {
        
        /// <summary>
        ///  Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        ///  Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if( disposing && (components != null) ) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        ///  Required method for Designer support - do not modify
        ///  the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.menuItemFile = new System.Windows.Forms.MenuItem();
            this.menuItemAbout = new System.Windows.Forms.MenuItem();
            this.menuItem9 = new System.Windows.Forms.MenuItem();
            this.menuItemHelp = new System.Windows.Forms.MenuItem();
            this.menuItem7 = new System.Windows.Forms.MenuItem();
            this.menuItemExit = new System.Windows.Forms.MenuItem();
            this.menuItemPictures = new System.Windows.Forms.MenuItem();
            this.menuItemNext = new System.Windows.Forms.MenuItem();
            this.menuItemPrevious = new System.Windows.Forms.MenuItem();
            this.menuItem6 = new System.Windows.Forms.MenuItem();
            this.menuItemSearchTags = new System.Windows.Forms.MenuItem();
            this.menuItem8 = new System.Windows.Forms.MenuItem();
            this.menuItemMoreUser = new System.Windows.Forms.MenuItem();
            this.menuItem4 = new System.Windows.Forms.MenuItem();
            this.menuItemFlickrPage = new System.Windows.Forms.MenuItem();
            this.menuItemMode = new System.Windows.Forms.MenuItem();
            this.menuItemPhotoOrMosaic = new System.Windows.Forms.MenuItem();
            this.menuItemScreen = new System.Windows.Forms.MenuItem();
            this.menuItemScreenOrientation = new System.Windows.Forms.MenuItem();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.menuItemSavePicture = new System.Windows.Forms.MenuItem();
            this.menuItem10 = new System.Windows.Forms.MenuItem();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.menuItemFile);
            this.mainMenu1.MenuItems.Add(this.menuItemPictures);
            this.mainMenu1.MenuItems.Add(this.menuItemMode);
            this.mainMenu1.MenuItems.Add(this.menuItemScreen);
            // 
            // menuItemFile
            // 
            this.menuItemFile.MenuItems.Add(this.menuItemSavePicture);
            this.menuItemFile.MenuItems.Add(this.menuItem10);
            this.menuItemFile.MenuItems.Add(this.menuItemAbout);
            this.menuItemFile.MenuItems.Add(this.menuItem9);
            this.menuItemFile.MenuItems.Add(this.menuItemHelp);
            this.menuItemFile.MenuItems.Add(this.menuItem7);
            this.menuItemFile.MenuItems.Add(this.menuItemExit);
            this.menuItemFile.Text = "File";
            // 
            // menuItemAbout
            // 
            this.menuItemAbout.Text = "About...";
            // 
            // menuItem9
            // 
            this.menuItem9.Text = "-";
            // 
            // menuItemHelp
            // 
            this.menuItemHelp.Text = "Help";
            // 
            // menuItem7
            // 
            this.menuItem7.Text = "-";
            // 
            // menuItemExit
            // 
            this.menuItemExit.Text = "Exit";
            // 
            // menuItemPictures
            // 
            this.menuItemPictures.MenuItems.Add(this.menuItemNext);
            this.menuItemPictures.MenuItems.Add(this.menuItemPrevious);
            this.menuItemPictures.MenuItems.Add(this.menuItem6);
            this.menuItemPictures.MenuItems.Add(this.menuItemSearchTags);
            this.menuItemPictures.MenuItems.Add(this.menuItem8);
            this.menuItemPictures.MenuItems.Add(this.menuItemMoreUser);
            this.menuItemPictures.MenuItems.Add(this.menuItem4);
            this.menuItemPictures.MenuItems.Add(this.menuItemFlickrPage);
            this.menuItemPictures.Text = "Pictures";
            // 
            // menuItemNext
            // 
            this.menuItemNext.Text = "Next";
            // 
            // menuItemPrevious
            // 
            this.menuItemPrevious.Text = "Previous";
            // 
            // menuItem6
            // 
            this.menuItem6.Text = "-";
            // 
            // menuItemSearchTags
            // 
            this.menuItemSearchTags.Text = "Search tags...";
            // 
            // menuItem8
            // 
            this.menuItem8.Text = "-";
            // 
            // menuItemMoreUser
            // 
            this.menuItemMoreUser.Text = "More from this user";
            // 
            // menuItem4
            // 
            this.menuItem4.Text = "-";
            // 
            // menuItemFlickrPage
            // 
            this.menuItemFlickrPage.Text = "flickr page";
            // 
            // menuItemMode
            // 
            this.menuItemMode.MenuItems.Add(this.menuItemPhotoOrMosaic);
            this.menuItemMode.Text = "Mode";
            // 
            // menuItemPhotoOrMosaic
            // 
            this.menuItemPhotoOrMosaic.Text = "PhotoOrMosaic";
            // 
            // menuItemScreen
            // 
            this.menuItemScreen.MenuItems.Add(this.menuItemScreenOrientation);
            this.menuItemScreen.Text = "Screen";
            // 
            // menuItemScreenOrientation
            // 
            this.menuItemScreenOrientation.Text = "Landscape";
            // 
            // pictureBox1
            // 
            this.pictureBox1.Location = new System.Drawing.Point(12, 102);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(216, 95);
            // 
            // menuItemSavePicture
            // 
            this.menuItemSavePicture.Text = "Save this picture...";
            // 
            // menuItem10
            // 
            this.menuItem10.Text = "-";
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Controls.Add(this.pictureBox1);
            this.Menu = this.mainMenu1;
            this.Name = "Form1";
            this.Text = "Form1";
            this.ResumeLayout(false);
        }
        #endregion

        private System.Windows.Forms.MainMenu mainMenu1;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.MenuItem menuItemFile;
        private System.Windows.Forms.MenuItem menuItemExit;
        private System.Windows.Forms.MenuItem menuItemPictures;
        private System.Windows.Forms.MenuItem menuItemNext;
        private System.Windows.Forms.MenuItem menuItemPrevious;
        private System.Windows.Forms.MenuItem menuItem6;
        private System.Windows.Forms.MenuItem menuItemSearchTags;
        private System.Windows.Forms.MenuItem menuItem4;
        private System.Windows.Forms.MenuItem menuItemFlickrPage;
        private System.Windows.Forms.MenuItem menuItemAbout;
        private System.Windows.Forms.MenuItem menuItem7;
        private System.Windows.Forms.MenuItem menuItemMode;
        private System.Windows.Forms.MenuItem menuItemPhotoOrMosaic;
        private System.Windows.Forms.MenuItem menuItemScreen;
        private System.Windows.Forms.MenuItem menuItemScreenOrientation;
        private System.Windows.Forms.MenuItem menuItem8;
        private System.Windows.Forms.MenuItem menuItemMoreUser;
        private System.Windows.Forms.MenuItem menuItemHelp;
        private System.Windows.Forms.MenuItem menuItem9;
        private System.Windows.Forms.MenuItem menuItemSavePicture;
        private System.Windows.Forms.MenuItem menuItem10;
    }
}
