/*
 * Holds an id and a width for one list column, and saves or restores a set of them as Item
 * elements with id and width attributes. ReadXml keeps only saved entries whose core id still
 * appears among the supplied default preferences. It falls back to the supplied default column
 * list when nothing usable is found. The static helpers map between column lists and id lists.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.SportTracks.Util;
using DravoVanSoftware.Common.Data.Measurement;

namespace DravoVanSoftware.SportTracks.Data.Preferences
{
   /// <summary>
   /// Used to store preference data about a column that the user can
   /// choose to display in a List Control.
   /// </summary>
   class ListColumnPreferences
   {
      #region Save/Restore Index
      class xmlTags
      {
         public const string id = "id";
         public const string width = "width";
         public const string Item = "Item";
      }

      /// <summary>
      /// nsmgr must map the ns prefix to the namespace of the Item elements. The given
      /// defaultColumns list is returned as-is when nodeItems is null or when no saved entry
      /// matches.
      /// </summary>
      public static IList<ListColumnPreferences> ReadXml(XmlDocument xmlDoc,
                                                          XmlNamespaceManager nsmgr,
                                                          XmlNode nodeItems,
                                                          IList<ListColumnPreferences> defaultColumns,
                                                          ICollection<ListColumnPreferences> defaultPreferences)
      {
         if (nodeItems == null)
         {
            return (defaultColumns); // use the defaults they provided.
         }

         IList<ListColumnPreferences> columns = new List<ListColumnPreferences>();
         XmlNodeList nodeList = nodeItems.SelectNodes("ns:Item", nsmgr);
         if (nodeList != null)
         {
            foreach (XmlElement node in nodeList)
            {
               string id = node.GetAttribute(xmlTags.id);

               // Example: a saved id of Distance.2 is matched on Distance, but the restored column
               // keeps the full Distance.2 id; an id without a dot is matched on itself.
               string defaultColName = id.Split(new char[] { '.' })[0]; //The extra elements we add are of the form "<Column_id>.x" .. just pull the core id

               //But they might not be in our full list anymore, so in that case we need to skip them
               foreach (ListColumnPreferences prefs in defaultPreferences)
               {
                  if (prefs.Id.Equals(defaultColName))
                  {
                     // The matching default's width is passed as the fallback for a missing width
                     // attribute.
                     int width = XmlUtils.ReadAttrib(node, xmlTags.width, prefs.Width);
                     columns.Add(new ListColumnPreferences(id, width));
                     break;
                  }
               }
            }
         }

         if (columns.Count > 0)
         {
            return (columns); //we loaded successfully so use this
         }

         return (defaultColumns); //something went wrong .. just use the defaults.
      }

      /// <summary>
      /// Appends one Item element per column, in list order, to nodeItems and leaves its existing
      /// children in place.
      /// </summary>
      public static void WriteXml(XmlDocument xmlDoc, XmlElement nodeItems, IList<ListColumnPreferences> columns)
      {
         foreach (ListColumnPreferences column in columns)
         {
            XmlElement xmlItem = xmlDoc.CreateElement(xmlTags.Item);
            xmlItem.SetAttribute(xmlTags.id, column.Id);
            xmlItem.SetAttribute(xmlTags.width, XmlConvert.ToString(column.Width));
            nodeItems.AppendChild(xmlItem);
         }
      }
      #endregion

      #region Public interface
      private string id;
      private int width;

      /// <summary>
      /// A column created with only an id gets a width of 100.
      /// </summary>
      public ListColumnPreferences(string id) : this(id, 100) { }
      public ListColumnPreferences(string id, int width)
      {
         this.id = id;
         this.width = width;
      }

      public string Id
      {
         get { return (id); }
         set { id = value; }
      }
      public int Width
      {
         get { return (width); }
         set { width = value; }
      }

      /// <summary>
      /// Ids come out in the collection's enumeration order, and duplicates are kept.
      /// </summary>
      public static IList<string> ColumnIds(ICollection<ListColumnPreferences> columns)
      {
         IList<string> columnIds = new List<string>();
         foreach (ListColumnPreferences pref in columns)
         {
            columnIds.Add(pref.Id);
         }
         return (columnIds);
      }

      /// <summary>
      /// The result follows the order of ids. Ids with no matching column are skipped, and an id
      /// listed twice yields the same object twice.
      /// </summary>
      public static IList<ListColumnPreferences> PreferencesForIds(ICollection<ListColumnPreferences> columns, IList<string> ids)
      {
         IList<ListColumnPreferences> columnValues = new List<ListColumnPreferences>();
         foreach (string id in ids)
         {
            ListColumnPreferences pref = PreferenceForId(columns, id);
            if (pref != null)
            {
               columnValues.Add(pref);
            }
         }
         return (columnValues);
      }

      /// <summary>
      /// Linear scan that returns the first column with exactly this id, or null when none matches.
      /// </summary>
      public static ListColumnPreferences PreferenceForId(ICollection<ListColumnPreferences> columns, string id)
      {
         foreach (ListColumnPreferences pref in columns)
         {
            if (pref.id.Equals(id))
            {
               return (pref);
            }
         }
         return (null);
      }
      #endregion
   }
}
