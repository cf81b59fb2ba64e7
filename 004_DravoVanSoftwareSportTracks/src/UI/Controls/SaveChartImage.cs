/*
 * Save-image dialog for charts that remembers the last folder, the chosen size option and the
 * custom size across instances through static fields. The constructor seeds a new dialog from
 * those fields. ProcessOkButton writes them back only when the base dialog accepts the save, so a
 * cancelled or rejected save leaves the remembered values unchanged.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Drawing;
using DravoVanSoftware.Common.Visuals.Forms;
using DravoVanSoftware.SportTracks.Util;

namespace DravoVanSoftware.SportTracks.UI.Controls
{
    class SaveChartImage : SaveImageDialog
    {
        /// <summary>
        /// Null until the first dialog is constructed, which sets it to the user's Personal folder.
        /// </summary>
        private static string lastFolder = null;
        private static ImageSizeType lastImageSize = ImageSizeType.MediumResolution;
        /// <summary>
        /// Custom size offered until a save succeeds, after which it holds that save's custom size.
        /// </summary>
        private static Size customSize = new Size(1000, 600);

        public SaveChartImage()
        {
            if (lastFolder == null)
            {
                lastFolder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            }

            // Removes the CustomSize entry and adds the remembered custom size, then assigns the
            // dictionary back so the dialog offers 1000x600 or the last used custom size.
            IDictionary<ImageSizeType, Size> imgSizes = ImageSizes;
            imgSizes.Remove(ImageSizeType.CustomSize);
            ImageSizes.Add(ImageSizeType.CustomSize, customSize);
            ImageSizes = imgSizes;

            ImageSize = lastImageSize;
        }

        public void SetFilename(string description)
        {
            // Characters that are illegal in a path are replaced with '-', and the result is
            // placed in the last used folder.
            FileName = Path.Combine(lastFolder, PathUtils.ReplaceIllegalChars(description, '-'));
        }

        protected override bool ProcessOkButton()
        {
            bool success = base.ProcessOkButton();
            if (success)
            {
                // Reached only after a successful save, so the next dialog starts in this file's
                // folder with the same size choices.
                lastFolder = Path.GetDirectoryName(FileName);
                lastImageSize = ImageSize;
                customSize = CustomImageSize;
            }
            return success;
        }

    }
}
