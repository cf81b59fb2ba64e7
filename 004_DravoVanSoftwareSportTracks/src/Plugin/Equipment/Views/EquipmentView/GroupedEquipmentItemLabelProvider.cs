/*
 * Supplies cell text, images and clipboard text for a tree list of equipment items, which may be
 * grouped. Equipment-specific columns are handled here; all other columns go to the base class and
 * its default item label provider. Per-item usage figures come from an EquipmentInfo that is built
 * on first request and cached per item. Columns whose id has the form Custom.<fieldId> are
 * resolved through the logbook's custom field definitions and the UI handler for the field's data
 * type, both for single items and for whole groups.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Visuals;
using static DravoVanSoftware.Common.Visuals.TreeList;
using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.SportTracks.UI;
using DravoVanSoftware.SportTracks.UI.Content;
using DravoVanSoftware.SportTracks.Util;
using CommonResources = DravoVanSoftware.Common.Visuals.CommonResources;
using Length=DravoVanSoftware.Common.Data.Measurement.Length;
using Time=DravoVanSoftware.Common.Data.Measurement.Time;
using CustomDataTypeUI = DravoVanSoftware.Common.Visuals.Fitness.CustomData.CustomDataTypeUI;

namespace DravoVanSoftware.SportTracks.Plugin.Equipment.Views.EquipmentView
{
  internal class GroupedEquipmentItemLabelProvider : GroupedItemLabelProviderBase<EquipmentItemListLabelProviderBase, IEquipmentItem, GroupedEquipmentItems.GroupBy>, IClipboardTextProvider
  {
    #region Private interface

    private ILogbook logbook;
    private Length.Units distanceUnits = Length.Units.Kilometer;
    /// <summary>
    /// Column ids that group rows always show as empty text.
    /// </summary>
    private IList<string> blankGroupColumns = new string[] { "LifeRemainingStatus", "ExpectedLife", "LastUsed", "ReplacementDate", "DatePurchased" };
    /// <summary>
    /// Entries are never refreshed on their own. After the underlying data changes,
    /// ClearAllCachedInfo must be called or old figures stay in the cells.
    /// </summary>
    private IDictionary<IEquipmentItem, EquipmentInfo> cache = new Dictionary<IEquipmentItem, EquipmentInfo>();

    /// <summary>
    /// Starts with no grouping. The default item label provider built here is the one that
    /// ImageSize reads and writes.
    /// </summary>
    public GroupedEquipmentItemLabelProvider(Common.Visuals.TreeList tree, UI.ImageThumbnailSize imageSize) : base(new EquipmentItemListLabelProviderBase(tree, imageSize), GroupedEquipmentItems.GroupBy.None) { }

    public ILogbook Logbook { get { return logbook; } set { logbook = value; } }
    public Length.Units DistanceUnits { get { return distanceUnits; } set { distanceUnits = value; } }
    public ImageThumbnailSize ImageSize { get { return DefaultLabelProvider.ImageSize; } set { DefaultLabelProvider.ImageSize = value; } }

    public void ClearAllCachedInfo() { cache.Clear(); }

    protected override Image GetImage(IEquipmentItem item, Column column)
    {
      // An image from the base provider takes precedence. The status light is used only when the
      // base returns none.
      Image image = base.GetImage(item, column);
      if (image != null) return image;

      // GREEN, YELLOW and RED each map to an icon; any other status leaves the cell without an
      // image.
      if (column.Id == "LifeRemainingStatus")
        switch (GetInfo(item).LifeRemainingStatus)
        {
          case EquipmentInfo.LifeRemainingStatusType.GREEN: return Properties.Resources.Image_16_GreenLight;
          case EquipmentInfo.LifeRemainingStatusType.YELLOW: return CommonResources.Images.Yeild16;
          case EquipmentInfo.LifeRemainingStatusType.RED: return CommonResources.Images.Error16;
        }
      return null;
    }

    #region IClipboardTextProvider members
    /// <summary>
    /// Only the Notes column of an equipment item is handled here, so that multi-line notes are
    /// converted for the clipboard. Every other case falls through to the normal text.
    /// </summary>
    string IClipboardTextProvider.GetText(object element, Column column)
    {
      switch (column.Id)
      {
        case "Notes": if (element is IEquipmentItem) return TextUtils.MultilineTextToClipboard(((IEquipmentItem)element).Notes); break;
                // else default to IListLabelProviderBase/normal handling
      }
      return base.GetText(element, column);
    }
    #endregion

    protected override string GetText(IEquipmentItem item, Column column)
    {
      switch (column.Id)
      {
        // Returns null because this column is shown only through the status image from GetImage.
        case "LifeRemainingStatus": return null;
        case "ExpectedLife": return GetInfo(item).ExpectedLifeText(distanceUnits);
        case "TotalUse": return GetInfo(item).TotalUseText(distanceUnits);
        case "TotalUseTime": return Time.ToString(GetInfo(item).CurrentUseTime);
        // The kilometre total is converted to DistanceUnits and rounded to whole units. For
        // example, 1234.56 km shown in miles is about 767.12 and displays as 767.
        case "TotalUseDistance": return Length.ToString(Math.Round(Length.Convert(GetInfo(item).CurrentUseKilometers, Length.Units.Kilometer, distanceUnits), 0), distanceUnits, "N0");
        case "LastUsed": return TextUtils.ToShortDateString(GetInfo(item).LastUsed);
        case "Usage": return GetInfo(item).UsageText;
        case "LifeRemaining": return GetInfo(item).LifeRemainingText(distanceUnits);
        case "ReplacementDate": return ReplacementDateText(GetInfo(item).ReplacementDate);
        case "DatePurchased": return TextUtils.ToLocalTimeShortDateString(item.DatePurchased);
        case "Age": return GetInfo(item).Age;
        case "InUse": return TextUtils.YesNoText(item.InUse);
        case "NumActivities": int num = item.ActivitiesUsedWith.Count; return num.ToString();
        default:
          // Only ids that split into exactly two parts, with Custom first, are treated as custom
          // fields. "Custom.a.b" splits into three parts and falls through to the base text.
          string[] columnName = column.Id.Split('.');
          if (columnName.Length == 2 && columnName[0] == "Custom")
          {
            return CustomDataFieldText(item, columnName[1], false);
          }
          break;
      }
      return base.GetText(item, column);
    }
    protected override string GetText(GroupedItem<IEquipmentItem> group, Column column)
    {
      // The first column under a parent column carries the group name, with a blank name replaced
      // by the "(none)"-style text.
      if (column.Parent != null && column.Parent.Columns.IndexOf(column) == 0) return TextUtils.ReplaceBlankWithNoneParens(group.GroupName);
      if (blankGroupColumns.Contains(column.Id)) return "";
      string[] columnName = column.Id.Split('.');
      if (columnName.Length == 2 && columnName[0] == "Custom")
      {
        return CustomDataFieldText(group, columnName[1], false);
      }
      
      return base.GetText(group, column);
    }

    private string ReplacementDateText(DateTime replacementDate)
    {
      // DateTime.MaxValue means there is no replacement date, so the cell is empty.
      if (replacementDate == DateTime.MaxValue) return "";
      // 547 days is about 18 months. A date 600 days away shows the fixed resource text instead of
      // the date.
      if ((replacementDate - DateTime.Today).TotalDays > 547) return Properties.Resources.UI_Views_Equipment_MainWindow_GroupedEquipmentItemsLabelProvider_18MonthsFromNow;
      return replacementDate.ToShortDateString();
    }

    private string CustomDataFieldText(IEquipmentItem item, string fieldId, bool clipboardFormat)
    {
      // An unknown field id, or a data type without a UI handler, gives empty text rather than an
      // error.
      Common.Data.Fitness.CustomData.ICustomDataFieldDefinition fieldDef = CustomDataFieldDefinition.FieldDefinitionForId(logbook, fieldId);
      if (fieldDef == null) return "";
      Common.Visuals.Fitness.CustomData.CustomDataTypeUI.IUIHandler uiHandler = CustomDataTypeUI.Instance.GetUIHandler(fieldDef.DataType);
      if (uiHandler == null) return "";
      return uiHandler.ListItemText(fieldDef, item, clipboardFormat);
    }
    
    private string CustomDataFieldText(GroupedItem<IEquipmentItem> group, string fieldId, bool clipboardFormat)
    {
      Common.Data.Fitness.CustomData.ICustomDataFieldDefinition fieldDef = CustomDataFieldDefinition.FieldDefinitionForId(logbook, fieldId);
      if (fieldDef == null) return "";
      Common.Visuals.Fitness.CustomData.CustomDataTypeUI.IUIHandler uiHandler = CustomDataTypeUI.Instance.GetUIHandler(fieldDef.DataType);
      // Every item in the group is collected so the handler can combine their values into one
      // group cell.
      List<Common.Data.Fitness.CustomData.ICustomDataValueCollection> collection = new List<Common.Data.Fitness.CustomData.ICustomDataValueCollection>();
      foreach (IEquipmentItem item in group.AllContainedItems)
        collection.Add(item);
      if (uiHandler == null) return "";
      return uiHandler.ListGroupText(fieldDef, collection, clipboardFormat);
    }

    private EquipmentInfo GetInfo(IEquipmentItem item)
    {
      // Returns the cached info when present. Otherwise a new EquipmentInfo is built and kept for
      // later calls.
      if (cache.ContainsKey(item)) return cache[item];

      EquipmentInfo info = new EquipmentInfo(item);
      cache.Add(item, info);
      return info;
    }
    #endregion
  }
}
