/*
 * Holds one immutable group-by choice for a list, made up of an id, a display text, an optional
 * group name and a HasEmpty flag. The three-argument constructor passes an empty group. ButtonText
 * prefixes the text with the group when the group is not empty.
 */
using DravoVanSoftware.Common.Visuals;

namespace DravoVanSoftware.SportTracks.UI
{
	public class GroupByInfo : IListGroupByDefinition
	{
		private string id;
		private string text;
        private string group = "";
        private bool hasEmpty;

        public GroupByInfo(string id, string text, bool hasEmpty) : this(id, text, "", hasEmpty)
        {
        }

        public GroupByInfo(string id, string text, string group, bool hasEmpty)
        {
            this.id = id;
            this.text = text;
			this.group = group;
            this.hasEmpty = hasEmpty;
        }

        public override string ToString()
        {
            return Text;
        }

		// members used to support IGroupByDefinition
		public string Id { get { return id; } }
		public string Text { get { return text; } }
		/// <summary>
		/// For example, group "Date" and text "Month" give "Date: Month", while an empty group
		/// gives just "Month".
		/// </summary>
		public string ButtonText 
        { 
			get
			{
				string buttonText = text;
				if(group.Length >0)
				{
				    buttonText = group + ": " + buttonText;
                }
				return buttonText;
			}
		}
		public string Group { get { return group; } }
        public bool HasEmpty { get { return hasEmpty; } }
	}
}
