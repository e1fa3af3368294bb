/*
 * A small settings window that edits where a Cacher stores its files. The constructor builds the
 * controls by hand and fills the text box from the Cacher's storagepath. Browse changes only the
 * text box. Nothing reaches the Cacher until Save copies the text into storagepath, calls
 * SaveSettings and closes the window.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace WallpaperCacher
{
    public class FormSettings : Form
    {
        /// <summary>
        /// The caller's own instance, so Save updates the object the caller still holds.
        /// </summary>
        private Cacher cacher;

        private TextBox textBoxLocation;

        public FormSettings(Cacher cacher)
        {
            this.cacher = cacher;

            Text = "Wallpaper Cacher Settings";
            ClientSize = new Size(400, 75);

            Label labelLocation = new Label();
            labelLocation.Text = "Location:";
            labelLocation.Location = new Point(10, 14);
            labelLocation.AutoSize = true;
            Controls.Add(labelLocation);
            // This is the only TextBox on the form, and the tests find it with Single, so adding a
            // second one would break them.
            textBoxLocation = new TextBox();
            textBoxLocation.Text = cacher.storagepath;
            textBoxLocation.Location = new Point(70, 10);
            textBoxLocation.Width = 235;
            Controls.Add(textBoxLocation);
            Button buttonBrowse = new Button();
            buttonBrowse.Text = "Browse...";
            buttonBrowse.Location = new Point(315, 9);
            buttonBrowse.Click += new EventHandler(buttonBrowse_Click);
            Controls.Add(buttonBrowse);
            Button buttonSave = new Button();
            buttonSave.Text = "Save";
            buttonSave.Location = new Point(315, 42);
            buttonSave.Click += new EventHandler(buttonSave_Click);
            Controls.Add(buttonSave);
        }

        private void buttonBrowse_Click(object sender, EventArgs e)
        {
            FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog();
            // The dialog opens at the path currently typed; if it is cancelled, the text box keeps
            // its old value.
            folderBrowserDialog.SelectedPath = textBoxLocation.Text;
            if (folderBrowserDialog.ShowDialog() == DialogResult.OK)
            {
                textBoxLocation.Text = folderBrowserDialog.SelectedPath;
            }
        }
        private void buttonSave_Click(object sender, EventArgs e)
        {
            // The path is assigned before SaveSettings so that the saved settings hold the new
            // value.
            cacher.storagepath = textBoxLocation.Text;
            cacher.SaveSettings();

            // The window closes only after saving, so Save is a single commit step.
            Close();
        }
    }
}
