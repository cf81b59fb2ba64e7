using System.Text;
using System.Drawing;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.SportTracks.Properties;

namespace DravoVanSoftware.SportTracks.UI
{
    /// <summary>
    /// A list column definition whose title and group are either literal text or resource keys.
    /// </summary>
    public class ListItemInfo : IListColumnDefinition
    {
        /// <summary>
        /// The standard identifier for the item.
        /// Must be unique within the list's columns 
        /// or group headers.
        /// </summary>
        protected string id;
        protected string text;
        protected string groupName;
        protected int width;
        /// <summary>
        /// Used to set each cell's horizontal alignment in the list
        /// </summary>
        protected StringAlignment align;
        /// <summary>
        /// True means the above texts are resource identifiers
        /// </summary>
        protected bool bResourceIds;

        public ListItemInfo(string id, string text, string groupName, int width, StringAlignment align)
        {
            this.id = id;
            this.text = text;
            this.groupName = groupName;
            this.width = width;
            this.align = align;
            bResourceIds = false;
        }

        /// <summary>
        /// The text and group are stored as resource keys and looked up on every read, so they
        /// follow the current UI culture. Both keys must be non-null, because
        /// ResourceManager.GetString throws on a null name.
        /// </summary>
        public static ListItemInfo TextFromResource(string id, string textResourceId, string groupResourceId, int width, StringAlignment align)
        {
            ListItemInfo li = new ListItemInfo(id, textResourceId, groupResourceId, width, align);
            li.bResourceIds = true;
            return li;
        }

        /// <summary>
        /// The column title is returned. In resource mode this is the localized string, or null if
        /// the key is not found.
        /// </summary>
        public override string ToString()
        {
            return Text(id);
        }

        /// <summary>
        /// The unique identifier for the column
        /// </summary>
        public string Id
        {
            get
            {
                return id;
            }
        }

        /// <summary>
        /// Text to show for the column's title
        /// </summary>
        public virtual string Text(string columnId)
        {
            // columnId is ignored here. The same title is returned for any column.
            if (bResourceIds)
            {
                return Resources.ResourceManager.GetString(text);
            }
            return text;
        }

        /// <summary>
        /// Name of group that the column should belong to, or null if no group
        /// </summary>
        public virtual string GroupName
        {
            get
            {
                if (bResourceIds)
                {
                    return Resources.ResourceManager.GetString(groupName);
                }
                return groupName;
            }
        }

        /// <summary>
        /// Width in pixels of the column
        /// </summary>
        public int Width
        {
            get
            {
                return width;
            }
        }

        /// <summary>
        /// The horizontal alignment in the list.
        /// Usually set to StringAlignment.Near
        /// </summary>
        /// <seealso cref="DravoVanSoftware.Common.Visuals.IListColumnDefinition"/>
        /// <seealso cref="DravoVanSoftware.Common.Visuals.IListItemFormatter"/>
        /// <remarks>
        /// <para>
        /// valid values are: Near, Far and Center 
        /// </para>
        /// </remarks>
        public StringAlignment Align
        {
            get
            {
                return align;
            }
        }
    }
}
