using System;
using System.Text;
using DravoVanSoftware.SportTracks.Util;

namespace DravoVanSoftware.SportTracks.Data
{
    /// <summary>
    /// Each location instance contains part of a location, such as
    /// a Country, a City, and Address, or a building or organization.
    /// The structure is a hierarchical organization where each location
    /// is linked to its parent.
    /// </summary>
    class Location : IComparable
    {
        /// <summary>
        /// Contructs a Location instance with a parent and a name.
        /// </summary>
        /// <param name="parent">The parent of this location: may be
        /// <c>null</c>, indicating this is a root location (with
        /// no parent).</param>
        /// <param name="name">This location's short name</param>
        public Location(Location parent, string name)
        {
            // Parent and name are set only here, so the hash taken from FullPath now stays valid
            // for the life of the object.
            this.parent = parent;
            this.name = name;
            hash = StringComparer.CurrentCultureIgnoreCase.GetHashCode(FullPath);
        }

        /// <summary>
        /// Parses a Location from its string representation.
        /// </summary>
        public static Location Parse(string text)
        {
            // Each part is trimmed. An empty final part is dropped; any other empty part becomes a
            // nameless level. Example: "Canada: BC:" gives BC under Canada. An empty string
            // returns null.
            string[] parts = text.Split(':');
            if (parts.Length == 0) return new Location(null, "");
            Location loc = null;
            for (int i = 0; i < parts.Length; i++)
            {
                string part = parts[i].Trim();
                if (part.Length > 0 || i < parts.Length - 1)
                {
                    loc = new Location(loc, part);
                }
            }
            return loc;
        }

        /// <summary>
        /// Creates the string representation of the location (without the
        /// top level names).
        /// </summary>
        public static string LocationText(string text)
        {
            // The first part is kept as given. Later parts are trimmed and empty ones are skipped.
            // Example: "Canada: BC :: Vancouver" gives "Canada: BC: Vancouver".
            string[] parts = text.Split(new char[] { ':' });
            if (parts.Length == 0) return "";

            StringBuilder result = new StringBuilder(parts[0]);
            for (int i = 1; i < parts.Length; i++)
            {
                string part = parts[i].Trim();
                if (part.Length > 0)
                {
                    result.Append(": " + part);
                }
            }
            return result.ToString();
        }

        /// <summary>
        /// The parent location (may be <c>null</c>).
        /// </summary>
        public Location Parent
        {
            get { return parent; }
        }

        /// <summary>
        /// The location's name.
        /// </summary>
        public string Name
        {
            get { return name; }
        }

        /// <summary>
        /// String representation of this location.  This returns
        /// the location's name.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }

        public override bool Equals(object obj)
        {
            return (obj is Location && FullPath.Equals(((Location)obj).FullPath, StringComparison.CurrentCultureIgnoreCase));
        }

        public override int GetHashCode()
        {
            return hash;
        }

        public string FullPath
        {
            get
            {
                string fullpath = "";
                // Walks from this level up to the root, putting each name in front. Example: BC
                // under Canada gives "Canada: BC".
                for (Location loc = this; loc != null; loc = loc.Parent)
                {
                    if (fullpath.Length > 0)
                    {
                        fullpath = loc.Name + ": " + fullpath;
                    }
                    else
                    {
                        fullpath = loc.Name;
                    }
                }
                return fullpath;
            }
        }

        #region IComparable Members

        public int CompareTo(object obj)
        {
            // Compares full paths without regard to case. obj must be a Location or the cast
            // throws.
            return String.Compare(FullPath, ((Location)obj).FullPath, true);
        }

        #endregion

        private Location parent;
        private int hash;
        private string name = "";
    }
}
