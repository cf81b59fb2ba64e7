/*
 * Gives list options a default column layout built from a key-sorted registry of column
 * definitions. Callers fill AllColumns, and the base class reads DefaultColumnSpecs when it loads
 * saved columns from XML.
 */
using System.Collections.Generic;
using DravoVanSoftware.Common.Visuals;

namespace DravoVanSoftware.SportTracks.Data
{
    class ListOptions : ListOptionsBase
    {
        IDictionary<string, IListColumnDefinition> allColumns = new SortedDictionary<string, IListColumnDefinition>();

        public ListOptions(string sortColumn, string groupBy) : base(sortColumn, groupBy)
        {
        }
        public IDictionary<string, IListColumnDefinition> AllColumns { get { return allColumns; } }
        protected override ICollection<KeyValuePair<string, int>> DefaultColumnSpecs
        {
            get
            {
                IList<KeyValuePair<string, int>> columnWidths = new List<KeyValuePair<string, int>>();
                // SortedDictionary enumerates by key, so the defaults come out in column-key
                // order, one key/width pair per registered column; an empty registry yields an
                // empty list.
                foreach (KeyValuePair<string, IListColumnDefinition> pair in allColumns)
                    columnWidths.Add(new KeyValuePair<string, int>(pair.Key, pair.Value.Width));
           
                return columnWidths;
            }
        }
    }
}
