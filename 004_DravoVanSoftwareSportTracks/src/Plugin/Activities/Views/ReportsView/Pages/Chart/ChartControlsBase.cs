/*
 * Provides the shared behaviour for the control strips above report charts: it keeps the current
 * theme, sizes drop-down buttons to fit their longest item, and builds popup menus for choosing a
 * chart data provider or a grouping. A derived class calls CalculateButtonWidth while refreshing
 * its layout. It calls OpenDataProviderMenu or OpenGroupByMenu from a button click and passes a
 * callback that receives the user's choice. Both menu renderers are built from the theme that
 * ThemeChanged stores, so that call should come before any menu is opened. RefreshControls is the
 * override point that a culture change triggers.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Globalization;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.SportTracks;
using static DravoVanSoftware.SportTracks.Data.GroupedActivities;
using DravoVanSoftware.SportTracks.UI;
using DravoVanSoftware.SportTracks.UI.Controls.Chart;
using DravoVanSoftware.SportTracks.Util;
using System.Linq;
using DravoVanSoftware.SportTracks.Properties;

namespace DravoVanSoftware.SportTracks.Plugin.Activities.Views.ReportsView.Pages.Chart
{
   /// <summary>
   /// Base class for controls above different chart types
   /// </summary>
   /// <remarks>
   /// This class only speaks in terms of data provider objects and GroupBy enumerations.
   /// The derived classes are responsible for mapping the data provider objects or GroupBy
   /// enums to whatever the chart needs.
   /// </remarks>
   public class ChartControlsBase : UserControl
   {
      #region Private members

      /// <summary>
      /// Set only by ThemeChanged and null until then; read by the Theme property and by both menu
      /// builders.
      /// </summary>
      private ITheme theme;

      #endregion

      #region Construction

      public ChartControlsBase()
      {
      }

      #endregion

      #region UI Events

      /// <summary>
      /// The base reacts to a culture change only by refreshing; overrides relabel their own text
      /// after calling this.
      /// </summary>
      public virtual void UICultureChanged(CultureInfo culture)
      {
         RefreshControls();
      }

      public virtual void ThemeChanged(ITheme visualTheme)
      {
         // Stored for the menu renderers built later, then applied at once as the background
         // colour.
         theme = visualTheme;
         BackColor = theme.Control;
      }

      #endregion

      #region UI Properties

      protected ITheme Theme
      {
         get { return theme; }
      }

      #endregion

      #region UI Methods

      /// <summary>
      /// The base does nothing beyond the disposed check, so an override must repeat that check
      /// before touching child controls.
      /// </summary>
      protected virtual void RefreshControls()
      {
         if (IsDisposed)
            return;
      }

      /// <summary>
      /// Calculate the chart data provider button width based on the text width of all items.
      /// </summary>
      protected int CalculateButtonWidth(DravoVanSoftware.Common.Visuals.Button button, IEnumerable<GroupByInfo> available)
      {
         // A disposed button cannot create a Graphics, so the minimum width of 10 is returned
         // instead.
         if (button.IsDisposed)
            return 10;

         int extraImageSize = 0;
         if (button.LeftImage != null)
            extraImageSize += button.LeftImage.Width;
         if (button.RightImage != null)
            extraImageSize += button.RightImage.Width;
         // Extra width added to every measured text: both side images, the horizontal margins and
         // 15 pixels of padding. For example, a 12-pixel right image with margins 0 and 2 gives 12
         // + 0 + 2 + 15 = 29.
         extraImageSize += button.Margin.Left + button.Margin.Right + 15;

         // The width starts at 10, so an empty list yields 10.
         int buttonWidth = 10;
         Graphics g = button.CreateGraphics();
         try
         {
            // The result is the widest item. Each measured width is truncated to an int before the
            // extras are added. For example, texts measuring 60.7 and 48.2 pixels with extras of
            // 29 give max(10, 89, 77) = 89.
            foreach (GroupByInfo info in available)
            {
               // measure to get button width
               buttonWidth = Math.Max(buttonWidth, (int)g.MeasureString(info.ButtonText, button.Font).Width + extraImageSize);
            }
         }
         finally
         {
            // The Graphics from CreateGraphics is released even if measuring throws.
            g.Dispose();
         }

         return buttonWidth;
      }

      /// <summary>
      /// Calculate the chart data provider button width based on the text width of all items.
      /// </summary>
      internal int CalculateButtonWidth(DravoVanSoftware.Common.Visuals.Button button, IEnumerable<IActivityReportChartDataProvider> available)
      {
         // This overload runs the same computation as the GroupByInfo overload but measures each
         // provider's FullName.
         if (button.IsDisposed)
            return 10;

         int extraImageSize = 0;
         if (button.LeftImage != null)
            extraImageSize += button.LeftImage.Width;
         if (button.RightImage != null)
            extraImageSize += button.RightImage.Width;
         extraImageSize += button.Margin.Left + button.Margin.Right + 15;

         int buttonWidth = 10;
         Graphics g = button.CreateGraphics();
         try
         {
            foreach (IActivityReportChartDataProvider provider in available)
            {
               // measure to get button width
               buttonWidth = Math.Max(buttonWidth, (int)g.MeasureString(provider.FullName, button.Font).Width + extraImageSize);
            }
         }
         finally
         {
            g.Dispose();
         }

         return buttonWidth;
      }

      internal delegate void SelectDataProviderHandler(IActivityReportChartDataProvider selected);
      /// <summary>
      /// Common method to open the date provider menu.
      /// </summary>
      /// <param name="control">The control to attach the menu drop down to</param>
      /// <param name="selected">The current data provider</param>
      /// <param name="available">The available data provider</param>
      /// <param name="handler">The handler to call when a new data provider has been selected</param>
      internal void OpenDataProviderMenu(Control control, IActivityReportChartDataProvider selected, IEnumerable<IActivityReportChartDataProvider> available, SelectDataProviderHandler handler)
      {
         // Copying into a new list keeps the sort from reordering the caller's collection.
         List<IActivityReportChartDataProvider> sortedAvailable = new List<IActivityReportChartDataProvider>(available);
         // sort all data in menu by name (case insensitively)
         sortedAvailable.Sort(new ChartDataProviderNameSorter());

         // Find the chart data provider that matches the selected
         IActivityReportChartDataProvider selectedDataProvider = null;
         foreach (IActivityReportChartDataProvider dataProvider in sortedAvailable)
         {
            // Providers are matched by Id rather than by reference, so a selected instance that
            // differs from the listed one still gets its check mark. The listed instance found
            // here is the one compared by reference when items are created.
            if (selected != null && selected.Id == dataProvider.Id)
            {
               selectedDataProvider = dataProvider;
               break;
            }
         }

         // Sort all the data into groups
         SortedDictionary<string, List<ToolStripMenuItem>> dataGroups = new SortedDictionary<string, List<ToolStripMenuItem>>();
         // The SortedDictionary keeps the submenus ordered by group name using the default string
         // comparer. Items inside each group keep the sorted name order.
         ContextMenuStrip menu = new ContextMenuStrip();
         menu.ShowCheckMargin = false;
         menu.ShowImageMargin = false;
         ThemedContextMenuStripRenderer renderer = new ThemedContextMenuStripRenderer(theme);
         renderer.ShowRowSelectedWhenChecked = true;
         menu.Renderer = renderer;
         foreach (IActivityReportChartDataProvider dataProvider in sortedAvailable)
         {
            // find all the items that have the same group and add them
            string itemGroup = dataProvider.MenuGroup;
            ToolStripMenuItem item = CreateMenuItem(dataProvider, selectedDataProvider != null && selectedDataProvider == dataProvider, handler);
            // A provider with an empty MenuGroup goes straight onto the top level. The rest are
            // collected per group for submenus.
            if (itemGroup.Length == 0)
               menu.Items.Add(item);
            else
            {
               if (!dataGroups.ContainsKey(itemGroup))
                  dataGroups.Add(itemGroup, new List<ToolStripMenuItem>());
               dataGroups[itemGroup].Add(item);
            }
         }

         // Insert groups after non grouped data
         if (dataGroups.Count > 0)
            menu.Items.Add(new ToolStripSeparator());
         // A separator is added only when at least one group exists, and each group then becomes
         // one submenu. For example, "Distance" with no group plus "Avg HR" and "Max HR" in "Heart
         // rate" gives: Distance, separator, Heart rate ▸ Avg HR, Max HR.
         foreach (KeyValuePair<string, List<ToolStripMenuItem>> group in dataGroups)
            menu.Items.Add(new ToolStripMenuItem(group.Key, null, group.Value.ToArray()));

         // show the menu
         Point popupPoint = control.Parent.PointToScreen(new Point(control.Left, control.Bottom));
         // The menu opens at the control's lower-left corner, converted from the parent's client
         // coordinates to screen coordinates.
         menu.Show(popupPoint.X, popupPoint.Y);
      }

      /// <summary>
      /// Compare chart data providers based on their names
      /// </summary>
      private class ChartDataProviderNameSorter : IComparer<IActivityReportChartDataProvider>
      {
         #region IComparer Members

         public int Compare(IActivityReportChartDataProvider x, IActivityReportChartDataProvider y)
         {
            // Both names are lowercased with the current culture. Names that compare equal return
            // 0, and List.Sort is unstable, so their relative order is not fixed.
            return x.Name.ToLower().CompareTo(y.Name.ToLower());
         }

         #endregion
      }

      protected delegate void SelectGroupByHandler<GroupByType>(GroupByType selected);
      /// <summary>
      /// Builds the grouping menu in the order of available and skips values missing from lookup. A
      /// new submenu starts whenever an item's non-empty Group differs from the previous item's.
      /// Items of one group should therefore be adjacent; otherwise two submenus with the same
      /// title appear.
      /// </summary>
      protected void OpenGroupByMenu<GroupByType>(Control control, GroupByInfo selectedItem, IEnumerable<GroupByType> available, IDictionary<GroupByType, GroupByInfo> lookup, SelectGroupByHandler<GroupByType> handler)
      {

         var contextMenu = new ContextMenuStrip();
         contextMenu.ShowCheckMargin = false;
         // The image margin is shown only when unlicensed, to hold the blank or lock icons.
         contextMenu.ShowImageMargin = !Application.Instance.IsLicensed;
         var contextMenuRenderer = new ThemedContextMenuStripRenderer(Theme);
         contextMenuRenderer.ShowRowSelectedWhenChecked = true;
         contextMenu.Renderer = contextMenuRenderer;

         string previousGroup = "";
         var itemCollection = contextMenu.Items;
         foreach (GroupByType groupByType in available)
         {
            string groupByText;
            GroupByInfo groupByInfo;
            string groupByGroup;
            bool canSelect;
            GroupByType selectedGroupByType;
            if (lookup.ContainsKey(groupByType))
            {
               groupByInfo = lookup[groupByType];
               groupByText = groupByInfo.Text;
               // An item is selectable when the application is licensed or when its Id is in the
               // trial list.
               canSelect = Application.Instance.IsLicensed || Licensing.TrialReportGroupByIds.Contains(groupByInfo.Id);
               // These locals are fresh on each iteration and are captured by the click lambda
               // below, so each item reports its own value.
               selectedGroupByType = groupByType;
               groupByGroup = groupByInfo.Group;
               if (groupByGroup.Length == 0)
               {
                  // An ungrouped item resets adding to the top level. Because previousGroup then
                  // becomes empty, a later grouped item opens a new submenu.
                  itemCollection = contextMenu.Items;
               }
               else
               {
                  if (groupByGroup != previousGroup)
                  {
                     var newDropDownGroup = new ToolStripMenuItem(groupByGroup, null);
                     contextMenu.Items.Add(newDropDownGroup);
                     // A submenu header is dimmed and iconed according to the item that created
                     // it, not its other items.
                     if (!canSelect)
                     {
                        // An alpha of 100 keeps the colour but makes it partly transparent,
                        // greying out the entry.
                        newDropDownGroup.ForeColor = Color.FromArgb(100, newDropDownGroup.ForeColor);
                     }
                     if (!Application.Instance.IsLicensed)
                     {
                        newDropDownGroup.Image = canSelect ? Resources.Image_16_Blank : Resources.Image_16_GreyLock;
                     }
                     itemCollection = newDropDownGroup.DropDownItems;
                     var dropdown = newDropDownGroup.DropDown as ToolStripDropDownMenu;
                     if (dropdown != null)
                     {
                        // Line up the menu items
                        dropdown.ShowCheckMargin = contextMenu.ShowCheckMargin;
                        // Copying the parent's margin settings makes submenu items line up with
                        // top-level ones.
                        dropdown.ShowImageMargin = contextMenu.ShowImageMargin;
                     }
                  }
               }
               var item = new ToolStripMenuItem(groupByText, null,
                  (sender2, e2) =>
                  {
                     // Unselectable items still respond to clicks, but they show the trial message
                     // instead of calling the handler.
                     if (canSelect)
                     {
                        handler(selectedGroupByType);
                     }
                     else
                     {
                        Licensing.ShowTrialError_CantGroupByReports(groupByText);
                     }

                  });
               item.Margin = new Padding(0, 0, 0, 0);
               // An item is checked when its Id matches the current selection. A null selection
               // leaves every item unchecked.
               item.Checked = selectedItem != null && selectedItem.Id == groupByInfo.Id;
               if (!canSelect)
               {
                  item.ForeColor = Color.FromArgb(100, item.ForeColor);
               }
               if (!Application.Instance.IsLicensed)
               {
                  item.Image = canSelect ? Resources.Image_16_Blank : Resources.Image_16_GreyLock;
               }
               itemCollection.Add(item);
               previousGroup = groupByGroup;
            }
         }
         // show the menu
         Point popupPoint = control.Parent.PointToScreen(new Point(control.Left, control.Bottom));
         contextMenu.Show(popupPoint.X, popupPoint.Y);
      }

      /// <summary>
      /// The menu shows the provider's Name, while the button width is measured from FullName. A
      /// click passes the provider itself back to the handler.
      /// </summary>
      private ToolStripMenuItem CreateMenuItem(IActivityReportChartDataProvider dataProvider, bool selected, SelectDataProviderHandler handler)
      {
         string name = dataProvider.Name;
         return new ToolStripMenuItem(name, null,
            (sender, e) =>
            {
               handler(dataProvider);
            })
         {
            Margin = new Padding(0, 0, 0, 0),
            Checked = selected
         };
      }

      #endregion
   }
}
