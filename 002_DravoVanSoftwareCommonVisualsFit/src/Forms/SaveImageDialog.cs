/*
 * Holds the size choices in a dictionary from ImageSizeType to pixel size, and rebuilds the size
 * combo box whenever the dictionary, the chosen size or the change flag is set. Choosing a combo
 * entry sets ImageSize. Editing the width or height box writes straight into the Custom entry of
 * that same dictionary, so callers read the result from ImageSizes or CustomImageSize after the
 * dialog closes. A refreshing flag stops the rebuild from triggering those handlers. The OK
 * handler closes the form only when ProcessOkButton approves the name and size.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;

namespace DravoVanSoftware.Common.Visuals.Forms
{
    /// <summary>
    /// Asks where to save an image and at what size. The file type follows the extension of the
    /// file name (png, jpg, gif, bmp; png when there is none). OK goes through ProcessOkButton,
    /// which accepts only a name in an existing folder.
    /// </summary>
    public class SaveImageDialog : Form
    {
        /// <summary>
        /// MediumResolution and CustomSize share the values of Medium and Custom, so either name
        /// selects the same dictionary entry.
        /// </summary>
        public enum ImageSizeType
        {
            None,
            Thumbnail,
            Small,
            Medium,
            Large,
            Huge,
            Custom,
            MediumResolution = Medium,
            CustomSize = Custom,
        }

        /// <summary>
        /// Held by reference: the ImageSizes setter stores the caller's dictionary, and
        /// OnCustomSizeChanged writes into it.
        /// </summary>
        private IDictionary<ImageSizeType, Size> imageSizes;
        /// <summary>
        /// Starts at Medium, which the default dictionary contains, so OK can pass without the user
        /// making a choice.
        /// </summary>
        private ImageSizeType imageSize = ImageSizeType.Medium;
        private bool canChangeImageSize = true;
        private ITheme theme;

        private readonly Label fileNameLabel = new Label();
        private readonly TextBox fileNameTextBox = new TextBox();
        private readonly Button browseButton = new Button();
        private readonly Label sizeLabel = new Label();
        private readonly ComboBox sizeComboBox = new ComboBox();
        private readonly NumericUpDown widthUpDown = new NumericUpDown();
        private readonly Label byLabel = new Label();
        private readonly NumericUpDown heightUpDown = new NumericUpDown();
        private readonly Button okButton = new Button();
        private readonly Button cancelButton = new Button();

        public SaveImageDialog()
        {
            // The defaults offer only Small, Medium, Large and Custom; Thumbnail, Huge and None
            // appear only if a caller's dictionary holds them.
            imageSizes = new Dictionary<ImageSizeType, Size>();
            imageSizes.Add(ImageSizeType.Small, new Size(400, 240));
            imageSizes.Add(ImageSizeType.Medium, new Size(800, 480));
            imageSizes.Add(ImageSizeType.Large, new Size(1400, 840));
            imageSizes.Add(ImageSizeType.Custom, new Size(1000, 600));

            SuspendLayout();
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(420, 150);

            fileNameLabel.SetBounds(12, 15, 90, 18);
            fileNameTextBox.SetBounds(105, 12, 220, 19);
            browseButton.SetBounds(332, 10, 75, 23);
            sizeLabel.SetBounds(12, 47, 90, 18);
            sizeComboBox.SetBounds(105, 44, 150, 21);
            sizeComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            widthUpDown.SetBounds(262, 44, 60, 20);
            byLabel.SetBounds(324, 47, 14, 18);
            byLabel.Text = "x";
            heightUpDown.SetBounds(340, 44, 60, 20);
            // Both boxes are limited to 16 through 10000 pixels, and the minimum also makes 16
            // their starting value.
            foreach (NumericUpDown upDown in new[] { widthUpDown, heightUpDown })
            {
                upDown.Minimum = 16;
                upDown.Maximum = 10000;
                upDown.ValueChanged += OnCustomSizeChanged;
            }
            okButton.SetBounds(251, 116, 75, 23);
            cancelButton.SetBounds(332, 116, 75, 23);
            cancelButton.DialogResult = DialogResult.Cancel;

            browseButton.Click += OnBrowseClick;
            okButton.Click += OnOkClick;
            sizeComboBox.SelectedIndexChanged += OnSizeSelected;

            Controls.AddRange(new Control[] { fileNameLabel, fileNameTextBox, browseButton, sizeLabel, sizeComboBox,
                widthUpDown, byLabel, heightUpDown, okButton, cancelButton });
            AcceptButton = okButton;
            CancelButton = cancelButton;
            ResumeLayout(false);

            Text = CommonResources.Text.ActionSaveImage;
            fileNameLabel.Text = CommonResources.Text.LabelFilename + ":";
            sizeLabel.Text = CommonResources.ResourceManager.GetString("Forms_SaveImageDialog_ImageSize");
            browseButton.Text = CommonResources.ResourceManager.GetString("Forms_SaveImageDialog_Browse");
            okButton.Text = CommonResources.Text.ActionOk;
            cancelButton.Text = CommonResources.Text.ActionCancel;
            // Fills the combo box from the defaults and selects Medium. The width and height boxes
            // stay hidden because Medium is not Custom.
            RefreshSizes();
        }

        #region Properties

        /// <summary>The size of each choice; changes through the returned dictionary count too.</summary>
        public IDictionary<ImageSizeType, Size> ImageSizes
        {
            get { return imageSizes; }
            set
            {
                // Null becomes an empty dictionary, which leaves the combo box empty and makes
                // ProcessOkButton return false.
                imageSizes = value ?? new Dictionary<ImageSizeType, Size>();
                RefreshSizes();
            }
        }

        /// <summary>The size chosen, a key of ImageSizes.</summary>
        public ImageSizeType ImageSize
        {
            get { return imageSize; }
            set
            {
                // Refreshing selects the matching combo entry and shows or hides the custom boxes;
                // a value that is not a key leaves no entry selected.
                imageSize = value;
                RefreshSizes();
            }
        }

        /// <summary>The size of the Custom choice.</summary>
        public Size CustomImageSize
        {
            get
            {
                Size size;
                // Size.Empty when the dictionary has no Custom entry.
                return imageSizes.TryGetValue(ImageSizeType.Custom, out size) ? size : Size.Empty;
            }
        }

        public bool CanChangeImageSize
        {
            get { return canChangeImageSize; }
            set
            {
                canChangeImageSize = value;
                RefreshSizes();
            }
        }

        public string FileName
        {
            // Trimmed, so a name made only of spaces counts as empty.
            get { return fileNameTextBox.Text.Trim(); }
            set { fileNameTextBox.Text = value ?? ""; }
        }

        /// <summary>The format matching the extension of FileName.</summary>
        public ImageFormat ImageFormat
        {
            get
            {
                // Case does not matter. For example, "map.JPEG" gives ".jpeg" and Jpeg, while
                // "map.tiff" or "map" falls through to the default, Png.
                switch (Path.GetExtension(FileName).ToLowerInvariant())
                {
                    case ".jpg":
                    case ".jpeg":
                        return ImageFormat.Jpeg;
                    case ".gif":
                        return ImageFormat.Gif;
                    case ".bmp":
                        return ImageFormat.Bmp;
                    default:
                        return ImageFormat.Png;
                }
            }
        }

        #endregion

        public void ThemeChanged(ITheme visualTheme)
        {
            // Recolors the three labels and three buttons from DefaultTheme.Instance, hands the
            // theme as passed to the text box, and keeps it for OnPaint.
            theme = visualTheme;
            ITheme t = DefaultTheme.Instance(visualTheme);
            BackColor = t.Window;
            foreach (Label label in new[] { fileNameLabel, sizeLabel, byLabel })
            {
                label.ForeColor = t.ControlText;
            }
            fileNameTextBox.ThemeChanged(visualTheme);
            foreach (Button button in new[] { browseButton, okButton, cancelButton })
            {
                button.ForeColor = t.ControlText;
                button.BorderColor = t.Border;
            }
            Invalidate();
        }

        /// <summary>
        /// Checks the choices when OK is pressed; the dialog closes with OK only when this
        /// returns true. A name without extension gets ".png".
        /// </summary>
        protected virtual bool ProcessOkButton()
        {
            string fileName = FileName;
            if (fileName.Length == 0)
            {
                // An empty name fails without a message, which keeps the dialog open.
                return false;
            }
            // For example, "route" becomes "route.png" and is written back to the text box, so
            // FileName and ImageFormat agree with what is saved.
            if (Path.GetExtension(fileName).Length == 0)
            {
                fileName += ".png";
                FileName = fileName;
            }
            // GetFullPath resolves a relative name against the current directory before the folder
            // is tested.
            string folder = Path.GetDirectoryName(Path.GetFullPath(fileName));
            if (!Directory.Exists(folder))
            {
                MessageDialog.Show(CommonResources.Text.ErrorText_FolderDoesntExist(folder), Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            // Fails without a message when the chosen size is not a key of ImageSizes.
            return imageSizes.ContainsKey(imageSize);
        }

        /// <summary>
        /// Set while RefreshSizes changes controls, so the change events it raises are ignored
        /// instead of feeding back into ImageSize or the Custom entry.
        /// </summary>
        private bool refreshing;

        private void RefreshSizes()
        {
            refreshing = true;
            try
            {
                // Entries follow the dictionary's enumeration order, and the one keyed by
                // ImageSize is selected as it is added.
                sizeComboBox.Items.Clear();
                foreach (KeyValuePair<ImageSizeType, Size> entry in imageSizes)
                {
                    sizeComboBox.Items.Add(new SizeItem(entry.Key, entry.Value));
                    if (entry.Key == imageSize)
                    {
                        // Without the refreshing flag, this selection would call OnSizeSelected,
                        // and its ImageSize setter would run RefreshSizes again from inside this
                        // loop.
                        sizeComboBox.SelectedIndex = sizeComboBox.Items.Count - 1;
                    }
                }
                Size custom = CustomImageSize;
                // A Custom entry of 0 x 0, or no Custom entry at all, does not count as custom, so
                // the boxes stay hidden.
                bool isCustom = imageSize == ImageSizeType.Custom && !custom.IsEmpty;
                if (isCustom)
                {
                    // Values are clamped to the boxes' range only for display. For example, a
                    // Custom entry of 20000 x 8 shows as 10000 x 16, while the dictionary keeps
                    // 20000 x 8 until a box is edited.
                    widthUpDown.Value = Math.Max(widthUpDown.Minimum, Math.Min(widthUpDown.Maximum, custom.Width));
                    heightUpDown.Value = Math.Max(heightUpDown.Minimum, Math.Min(heightUpDown.Maximum, custom.Height));
                }
                sizeComboBox.Enabled = canChangeImageSize;
                // The boxes show only for Custom and only when size changes are allowed; the combo
                // box is disabled rather than hidden.
                widthUpDown.Visible = heightUpDown.Visible = byLabel.Visible = isCustom && canChangeImageSize;
            }
            finally
            {
                refreshing = false;
            }
        }

        private void OnSizeSelected(object sender, EventArgs e)
        {
            SizeItem item = sizeComboBox.SelectedItem as SizeItem;
            // Ignored during RefreshSizes; otherwise the ImageSize setter rebuilds the list and
            // the custom boxes.
            if (!refreshing && item != null)
            {
                ImageSize = item.Type;
            }
        }

        private void OnCustomSizeChanged(object sender, EventArgs e)
        {
            if (!refreshing && imageSize == ImageSizeType.Custom)
            {
                // Reads both boxes, so editing the width alone keeps the current height. For
                // example, width 1200 with height 600 stores 1200 x 600.
                imageSizes[ImageSizeType.Custom] = new Size((int)widthUpDown.Value, (int)heightUpDown.Value);
            }
        }

        private void OnBrowseClick(object sender, EventArgs e)
        {
            using (SaveFileDialog dialog = new SaveFileDialog())
            {
                // PNG is first in the filter, so it is the type preselected in the file browser.
                dialog.Filter = "PNG (*.png)|*.png|JPEG (*.jpg)|*.jpg|GIF (*.gif)|*.gif|BMP (*.bmp)|*.bmp";
                dialog.DefaultExt = "png";
                dialog.AddExtension = true;
                if (FileName.Length > 0)
                {
                    // The browser starts in the folder and with the name already typed, if any.
                    dialog.InitialDirectory = Path.GetDirectoryName(FileName);
                    dialog.FileName = Path.GetFileName(FileName);
                }
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    // A name picked in the browser replaces the typed one; cancelling the browser
                    // leaves the typed name as it was.
                    FileName = dialog.FileName;
                }
            }
        }

        private void OnOkClick(object sender, EventArgs e)
        {
            // A false result keeps the dialog open. ProcessOkButton is protected virtual, so
            // derived dialogs can add their own checks here.
            if (ProcessOkButton())
            {
                DialogResult = DialogResult.OK;
                Close();
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            MessageDialog.DrawButtonRowBackground(e.Graphics, this, theme);
        }

        /// <summary>
        /// A combo box entry that pairs a size choice with the size shown in its text.
        /// </summary>
        private class SizeItem
        {
            public readonly ImageSizeType Type;
            private readonly Size size;

            public SizeItem(ImageSizeType type, Size size)
            {
                Type = type;
                this.size = size;
            }

            public override string ToString()
            {
                // Custom shows only its name, because its size is edited in the boxes; the other
                // entries read like "Small (400 x 240)".
                return Type == ImageSizeType.Custom ? Type.ToString() : string.Format("{0} ({1} x {2})", Type, size.Width, size.Height);
            }
        }
    }
}
