/*
 * A closed set of four thumbnail sizes, each pairing a string id, a resource key for its display
 * label and a square pixel size. The constructor is private, so the four static instances are the
 * only values, and callers can compare them by reference. Parse turns a stored id back into one of
 * these instances.
 */
using System.Drawing;

namespace DravoVanSoftware.SportTracks.UI
{
    internal class ImageThumbnailSize
    {
        /// <summary>
        /// None has a zero size (0 by 0).
        /// </summary>
        static ImageThumbnailSize none = new ImageThumbnailSize("None", "Common_Label_None", 0);
        static ImageThumbnailSize small = new ImageThumbnailSize("Small", "Common_Label_Small", 32);
        static ImageThumbnailSize medium = new ImageThumbnailSize("Medium", "Common_Label_Medium", 64);
        static ImageThumbnailSize large = new ImageThumbnailSize("Large", "Common_Label_Large", 96);

        string id;
        string labelResourceId;
        System.Drawing.Size size;

        public static ImageThumbnailSize None
        {
            get { return none; }
        }

        public static ImageThumbnailSize Small
        {
            get { return small; }
        }

        public static ImageThumbnailSize Medium
        {
            get { return medium; }
        }

        public static ImageThumbnailSize Large
        {
            get { return large; }
        }

        public string Id
        {
            get { return id; }
        }

        public string Label
        {
            // The label is looked up from resources on each access, using the current UI culture.
            get { return Properties.Resources.ResourceManager.GetString(labelResourceId); }
        }

        public System.Drawing.Size Size
        {
            get { return size; }
        }

        public override string ToString()
        {
            return id;
        }

        public static ImageThumbnailSize[] Values
        {
            get
            {
                // A new array is built on each call, so a caller that changes it does not alter
                // the set.
                return new ImageThumbnailSize[] { None, Small, Medium, Large };
            }
        }

        public static ImageThumbnailSize Parse(string id, ImageThumbnailSize defaultSize)
        {
            foreach (ImageThumbnailSize v in Values)
            {
                // The id match is exact and case-sensitive. For example, "medium" matches nothing
                // and returns defaultSize; a null id also returns defaultSize.
                if (v.id == id)
                {
                    return v;
                }
            }
            return defaultSize;
        }

        private ImageThumbnailSize(string id, string labelResourceId, int size)
        {
            this.id = id;
            this.labelResourceId = labelResourceId;
            // The one int gives both width and height, so 64 becomes a 64 by 64 size.
            this.size = new System.Drawing.Size(size, size);
        }
    }
}
