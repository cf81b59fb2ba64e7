/*
 * Lets the user view and edit the fields of one equipment item held in equipmentItem. RefreshPage
 * copies the item's values into the controls while bIgnoreCtrlChange is set, so the change
 * handlers fired by those assignments do not write back. Afterwards, text and check boxes write to
 * the item on each change, and the three numeric boxes write when their Validated event fires.
 * Distance and weight are stored in kilometers and kilograms but shown in the units from the
 * system preferences, so a change of those preferences reformats the affected boxes. Three popups
 * let the user pick a type or parent item, the expected-life unit, or an existing purchase
 * location.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using System.Collections;
using System.Globalization;

using DravoVanSoftware.Common.Visuals;
using static DravoVanSoftware.Common.Visuals.TreeList;
using DravoVanSoftware.Common.Data.Measurement;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.SportTracks.UI.Comparer;
using DravoVanSoftware.SportTracks.Data.Settings;
using DravoVanSoftware.SportTracks.Plugin;
using DravoVanSoftware.SportTracks.Plugin.Equipment;
using DravoVanSoftware.SportTracks.UI.Views.Equipment;
using DravoVanSoftware.SportTracks.Properties;

namespace DravoVanSoftware.SportTracks.UI.Views.Equipment
{
   internal partial class EquipmentPage_Details : UserControl, IEquipmentDetailPage, INotifyPropertyChanged
   {
      #region Private Enums
      /// <summary>
      /// Which expected-life figure the page shows; ExpectedLife yields None with no item, Months
      /// when ExpectedLifeMonths is not NaN, and Distance otherwise.
      /// </summary>
      private enum ExpectedLifeType
      {
         None,
         Distance,
         Months,
      }
      #endregion

      #region Private classes
      /// <summary>
      /// Labels rows in the type popup, whose row list mixes type strings with tree nodes wrapping
      /// equipment items.
      /// </summary>
      private class PartOfLabelProvider : DefaultLabelProvider
      {
         #region ILabelProvider Members (+ Base class overrides)

         /// <summary>
         /// A node wrapping an IEquipmentItem shows the item's Name; anything else, including the
         /// "part of" header node, shows its ToString text.
         /// </summary>
         public override string GetText(object element, Column column)
         {
            if (element is TreeListNode)
            {
               TreeListNode node = element as TreeListNode;
               if (node.Element is IEquipmentItem)
               {
                  IEquipmentItem item = node.Element as IEquipmentItem;
                  return item.Name;
               }
            }

            return element.ToString();
         }
         #endregion
      }
      #endregion

      #region Private Members
      /// <summary>
      /// Backing delegate for the explicit PropertyChanged accessors; OnPropertyChanged raises it.
      /// </summary>
      private PropertyChangedEventHandler propertyChanged;
      /// <summary>
      /// Stored by ThemeChanged and passed to every popup this page opens; null until ThemeChanged
      /// has been called.
      /// </summary>
      private ITheme theme = null;
      /// <summary>
      /// Item being edited; while it is null every input control is cleared and disabled.
      /// </summary>
      private IEquipmentItem equipmentItem = null;
      /// <summary>
      /// While true, RefreshPage returns at once without touching any control.
      /// </summary>
      private bool bIgnoreRefresh = false;
      /// <summary>
      /// Set by RefreshPage for the duration of its control assignments, so the change handlers
      /// triggered by them return before writing the same values back into the item.
      /// </summary>
      private bool bIgnoreCtrlChange = false;
      #endregion

      #region Constructor and INotifyPropertyChanged
      /// <summary>Unnamed Constructor.</summary>
      public EquipmentPage_Details()
      {
         // Must run first, because the controls whose events are hooked below are created here.
         InitializeComponent();

         // Application may be null; DistanceUnits and WeightUnits then fall back to kilometers and
         // kilograms instead of reading the preferences.
         if (EquipmentPlugin.Instance.Application != null)
         {
            EquipmentPlugin.Instance.Application.SystemPreferences.PropertyChanged += new PropertyChangedEventHandler(SystemPreferences_PropertyChanged);
         }

         // Free-text fields and check boxes write on every change, while the expected-life,
         // extra-distance and weight boxes are parsed only on Validated, when focus leaves, so
         // partial numbers are never parsed.
         txtType.TextChanged += new EventHandler(txtType_TextChanged);
         txtType.ButtonClick += new EventHandler(txtType_ButtonClick);
         txtExpectedLifeValue.Validated += new EventHandler(txtExpectedLifeValue_Validated);
         btnExpectedLifeType.Click += new EventHandler(btnExpectedLifeType_Click);
         txtExtraDistanceUsed.Validated += new EventHandler(txtExtraDistanceUsed_Validated);
         txtWeight.Validated += new EventHandler(txtWeight_Validated);
         txtPurchaseLocation.TextChanged += new EventHandler(txtPurchaseLocation_TextChanged);
         txtPurchaseLocation.ButtonClick += new EventHandler(txtPurchaseLocation_ButtonClick);
         txtPurchasePrice.TextChanged += new EventHandler(txtPurchasePrice_TextChanged);
         chkInUse.CheckedChanged += new EventHandler(chkInUse_CheckedChanged);
         chkShow.CheckedChanged += new EventHandler(chkShow_CheckedChanged);
         txtNotes.TextChanged += new EventHandler(txtNotes_TextChanged);

         // With no item yet, this clears and disables all inputs.
         RefreshPage();
      }

      /// <summary>INotifyPropertyChanged Implementation.</summary>
      public event PropertyChangedEventHandler PropertyChanged
      {
         add { propertyChanged += value; }
         remove { propertyChanged -= value; }
      }
      #endregion

      #region IEquipmentDetailPage Members
      public string PageName
      {
         get { return Resources.UI_Views_Equipment_EquipmentPage_Details_Title; }
      }

      /// <summary>
      /// Returns null.
      /// </summary>
      public IPageStatus Status
      {
         get { return null; }
      }

      public string Title
      {
         get { return PageName; }
      }

      public bool HidePage()
      {
         return true;
      }

      public Control CreatePageControl()
      {
         return this;
      }

      public void ShowPage(string bookmark)
      {
         // nothing to do
      }

      /// <summary>
      /// Labels take the theme's ControlText color and the custom text boxes apply the theme
      /// themselves; the check boxes and the unit button are left as they are.
      /// </summary>
      public void ThemeChanged(ITheme visualTheme)
      {
         theme = visualTheme;

         labelType.ForeColor = visualTheme.ControlText;
         txtType.ThemeChanged(visualTheme);
         labelExpectedLife.ForeColor = visualTheme.ControlText;
         txtExpectedLifeValue.ThemeChanged(visualTheme);
         labelExpectedLifeType.ForeColor = visualTheme.ControlText;
         labelExtraDistanceUsed.ForeColor = visualTheme.ControlText;
         txtExtraDistanceUsed.ThemeChanged(visualTheme);
         labelWeight.ForeColor = visualTheme.ControlText;
         txtWeight.ThemeChanged(visualTheme);
         labelPurchaseLocation.ForeColor = visualTheme.ControlText;
         txtPurchaseLocation.ThemeChanged(visualTheme);
         labelPurchasePrice.ForeColor = visualTheme.ControlText;
         txtPurchasePrice.ThemeChanged(visualTheme);
         labelCurrentlyInUse.ForeColor = visualTheme.ControlText;
         labelShow.ForeColor = visualTheme.ControlText;
         labelNotes.ForeColor = visualTheme.ControlText;
         txtNotes.ThemeChanged(visualTheme);
      }

      /// <summary>
      /// Rebuilds label texts from resources; the extra-distance label embeds the abbreviation of
      /// the current distance unit through its format string.
      /// </summary>
      public void UICultureChanged(CultureInfo culture)
      {
         labelType.Text = CommonResources.Text.LabelType + ":";
         labelExpectedLife.Text = Resources.Common_Label_ExpectedLife + ":";
         labelExtraDistanceUsed.Text = string.Format(Resources.Common_Label_ExtraDistanceUsed, Length.LabelAbbr(DistanceUnits)) + ":";
         labelPurchaseLocation.Text = Resources.Common_Label_PurchaseLocation + ":";
         labelPurchasePrice.Text = Resources.Common_Label_PurchasePrice + ":";
         labelCurrentlyInUse.Text = Resources.Common_Label_CurrentlyInUse + ":";
         labelShow.Text = CommonResources.Text.LabelShow + ":";
         labelNotes.Text = CommonResources.Text.LabelNotes + ":";

         // labelShow is anchored right beside chkShow, so it is sized to its new text and
         // right-aligned against the box. Example: text measuring 40 px gives width 46 and, with
         // chkShow.Left at 314, Left = 314 - 46 - 5 = 263.
         using (Graphics graphics = labelShow.CreateGraphics())
         {
            int nWidth = 6 + (int)graphics.MeasureString(labelShow.Text, labelShow.Font).Width;
            labelShow.Width = nWidth;
            labelShow.Left = chkShow.Left - nWidth - 5;
         }

         // The unit label and weight label carry culture-dependent text, so they are rebuilt here
         // too.
         RefreshExpectedLifeType();
         RefreshWeightLabel();
      }

      /// <summary>
      /// Write-only; assigning the item already shown does not refresh the page.
      /// </summary>
      public IEquipmentItem EquipmentItem
      {
         set
         {
            if (equipmentItem != value)
            {
               equipmentItem = value;
               RefreshPage();
            }
         }
      }

      /// <summary>
      /// Pushes the item's values into the controls, then enables only the controls that may be
      /// edited.
      /// </summary>
      public void RefreshPage()
      {
         if (bIgnoreRefresh)
            return;

         // The finally block clears bIgnoreCtrlChange even if a control assignment throws, so
         // later user edits are not silently dropped.
         try
         {
            bIgnoreCtrlChange = true;

            if (equipmentItem == null)
            {
               txtType.Text = "";
               txtPurchaseLocation.Text = "";
               txtPurchasePrice.Text = "";
               chkInUse.Checked = false;
               chkShow.Checked = false;
               txtNotes.Text = "";
            }
            else
            {
               txtType.Text = equipmentItem.Type;
               txtPurchaseLocation.Text = equipmentItem.PurchaseLocation;
               txtPurchasePrice.Text = equipmentItem.PurchasePrice;
               // A sub-part shows as in use only if its parent is in use too. Example: item InUse
               // true with a parent whose InUse is false shows unchecked.
               chkInUse.Checked = equipmentItem.InUse && ((equipmentItem.PartOf == null) || equipmentItem.PartOf.InUse);
               chkShow.Checked = equipmentItem.DisplayWithActivity && ((equipmentItem.PartOf == null) || equipmentItem.PartOf.DisplayWithActivity);
               txtNotes.Text = equipmentItem.Notes;
            }

            RefreshExpectedLife();
            RefreshExtraDistanceUsed();
            RefreshWeight();
         }
         finally
         {
            bIgnoreCtrlChange = false;
         }

         // Enabling runs after the guard is cleared, since changing Enabled does not alter control
         // values.
         txtType.Enabled = equipmentItem != null;
         txtExpectedLifeValue.Enabled = equipmentItem != null;
         txtExtraDistanceUsed.Enabled = equipmentItem != null;
         txtWeight.Enabled = equipmentItem != null;
         txtPurchaseLocation.Enabled = equipmentItem != null;
         txtPurchasePrice.Enabled = equipmentItem != null;
         // The in-use and show boxes of a sub-part are locked while its parent is not in use or
         // not shown, matching the combined value displayed above.
         chkInUse.Enabled = equipmentItem != null && ((equipmentItem.PartOf == null) || equipmentItem.PartOf.InUse);
         chkShow.Enabled = equipmentItem != null && ((equipmentItem.PartOf == null) || equipmentItem.PartOf.DisplayWithActivity);
         txtNotes.Enabled = equipmentItem != null;
      }
      #endregion

      #region Private Event Handlers
      /// <summary>
      /// A distance-unit change reformats both distance boxes; a weight-unit change reformats the
      /// weight box and its unit label.
      /// </summary>
      private void SystemPreferences_PropertyChanged(object sender, PropertyChangedEventArgs e)
      {
         if (e.PropertyName == SystemPreferences.PropertyName.DistanceUnits)
         {
            RefreshExpectedLife();
            RefreshExtraDistanceUsed();
         }
         else if (e.PropertyName == SystemPreferences.PropertyName.WeightUnits)
         {
            RefreshWeight();
            RefreshWeightLabel();
         }
      }

      /// <summary>
      /// Writes the type on every keystroke; the guard skips writes caused by RefreshPage.
      /// </summary>
      private void txtType_TextChanged(object sender, EventArgs e)
      {
         if (equipmentItem == null || bIgnoreCtrlChange)
            return;

         equipmentItem.Type = txtType.Text;
      }

      /// <summary>
      /// Builds the type popup: a sorted list of distinct, non-empty types of top-level items in
      /// use, followed when allowed by a "part of" node listing candidate parent items.
      /// </summary>
      private void txtType_ButtonClick(object sender, EventArgs e)
      {
         if (equipmentItem == null || EquipmentPlugin.Instance.Application.Logbook == null)
            return;

         object selected = null;
         ArrayList types = new ArrayList();
         foreach (IEquipmentItem item in EquipmentPlugin.Instance.Application.Logbook.Equipment)
         {
            if (item.PartOf == null)
            {
               // The edited item's type is preselected only when the edited item is the first to
               // add that type; if another item already added it, nothing is preselected.
               if (item.Type.Length > 0 && !types.Contains(item.Type) && item.InUse)
               {
                  types.Add(item.Type);
                  if (item == equipmentItem)
                     selected = item.Type;
               }
            }
         }
         types.Sort();

         TreeListNode partOfNode = null;

         // append a separator between types and active equipment,
         // so that part-of equipment can be chosen
         if (equipmentItem.SubParts.Count == 0)
         {
            List<IEquipmentItem> activeList = new List<IEquipmentItem>();
            foreach (IEquipmentItem item in EquipmentPlugin.Instance.Application.Logbook.Equipment)
            {
               if (item.PartOf == null)
               {
                  // Candidates are top-level items in use, excluding the edited item itself.
                  if (item != equipmentItem && item.InUse)
                     activeList.Add(item);
               }
            }

            if (activeList.Count > 0)
            {
               activeList.Sort(EquipmentComparer.Default());

               // The header node goes into the same list as the type strings;
               // popupType_ItemSelected tells the two apart by their runtime type.
               partOfNode = new TreeListNode(null, String.Format(Resources.Data_EquipmentItem_PartOf, ""));
               types.Add(partOfNode);

               foreach (IEquipmentItem item in activeList)
               {
                  TreeListNode node = new TreeListNode(partOfNode, item);
                  partOfNode.Children.Add(node);
                  // Preselects the current parent so the popup opens on it.
                  if (equipmentItem.PartOf == item)
                     selected = node;
               }
            }
         }

         TreeListPopup popupType = new TreeListPopup();
         popupType.ThemeChanged(theme);
         popupType.Tree.Columns.Add(new Column());
         popupType.Tree.LabelProvider = new PartOfLabelProvider();
         popupType.Tree.RowData = types;

         if (selected != null)
            popupType.Tree.Selected = new object[] { selected };

         if (partOfNode != null)
         {
            // Expanded so the candidate parents are visible without a click.
            popupType.Tree.Expanded = new TreeListNode[] { partOfNode };
         }

         popupType.ItemSelected += new TreeListPopup.ItemSelectedEventHandler(popupType_ItemSelected);
         // The popup is placed over the text box, converted to screen coordinates.
         popupType.Popup(txtType.Parent.RectangleToScreen(txtType.Bounds));
      }

      // used from txtType_ButtonClick to set the Type or PartOf
      private void popupType_ItemSelected(object sender, TreeListPopup.ItemSelectedEventArgs e)
      {
         // A string row sets the type; a node whose element is an equipment item sets PartOf. The
         // header node wraps no item and is ignored.
         if (equipmentItem == null || e.Item == null)
            return;

         if (e.Item is string)
         {
            equipmentItem.Type = e.Item as string;
         }
         else if (e.Item is TreeListNode)
         {
            // selection is an equipment item to part of
            TreeListNode node = e.Item as TreeListNode;
            if (node.Element is IEquipmentItem)
               equipmentItem.PartOf = node.Element as IEquipmentItem;
         }
      }

      /// <summary>
      /// Parses the expected-life box into months or kilometers, depending on the current mode, and
      /// stores it only when it differs.
      /// </summary>
      private void txtExpectedLifeValue_Validated(object sender, EventArgs e)
      {
         if (equipmentItem == null || bIgnoreCtrlChange)
            return;

         // The value compared against is the months figure when set, else the kilometers figure,
         // else 0.
         float previousValue = equipmentItem.ExpectedLifeMonths;
         if (Single.IsNaN(previousValue))
            previousValue = equipmentItem.ExpectedLifeKilometers;
         if (Single.IsNaN(previousValue))
            previousValue = 0.0F;

         try
         {
            float value = 0.0F;
            // An empty or blank box is taken as 0.
            if (txtExpectedLifeValue.Text.Trim().Length > 0)
            {
               // Parsed with the current culture; a malformed entry throws, the empty catch leaves
               // the item unchanged, and the box is not reformatted here.
               value = (float)Double.Parse(txtExpectedLifeValue.Text, NumberStyles.Any);
            }

            if (ExpectedLife == ExpectedLifeType.Months)
            {
               if (value != previousValue)
                  equipmentItem.ExpectedLifeMonths = value;
            }
            else
            {
               // The entry is in the preferred distance unit, so it is converted to kilometers
               // before comparing and storing.
               value = (float)Length.Convert(value, DistanceUnits, Length.Units.Kilometer);
               if (value != previousValue)
                  equipmentItem.ExpectedLifeKilometers = value;
            }
         }
         catch
         {
         }
      }

      /// <summary>
      /// Opens a two-row popup to choose whether expected life is counted in months (key 1) or in
      /// the preferred distance unit (key 2), with the current mode preselected.
      /// </summary>
      private void btnExpectedLifeType_Click(object sender, EventArgs e)
      {
         if (equipmentItem == null)
            return;

			TreeListPopup popupType = new TreeListPopup();
			popupType.ThemeChanged(theme);
			popupType.Tree.Columns.Add(new Column());
         IList<LabeledItem<int>> data = new List<LabeledItem<int>>();
         data.Add(new LabeledItem<int>(1, CommonResources.Text.LabelMonths_Lower));
         data.Add(new LabeledItem<int>(2, Length.LabelPlural(DistanceUnits)));
			popupType.Tree.RowData = data;
         if (ExpectedLife == ExpectedLifeType.Months)
         {
            popupType.Tree.Selected = new object[] { data[0] };
         }
         else
         {
            popupType.Tree.Selected = new object[] { data[1] };
         }
			popupType.ItemSelected += new TreeListPopup.ItemSelectedEventHandler(popupExpectedLifeType_ItemSelected);

         // Placed relative to the unit label, shifted 4 px left and 8 px down.
         Rectangle rc = labelExpectedLifeType.Parent.RectangleToScreen(labelExpectedLifeType.Bounds);
         rc.Offset(-4, 8);
			popupType.Popup(rc);
      }

      /// <summary>
      /// Switching modes keeps the number the user saw; choosing the mode already active resets the
      /// value to 0.
      /// </summary>
      private void popupExpectedLifeType_ItemSelected(object sender, TreeListPopup.ItemSelectedEventArgs e)
      {
         LabeledItem<int> item = e.Item as LabeledItem<int>;

         if (item.Item == 1) // months
         {
            if (ExpectedLife == ExpectedLifeType.Distance)
            {
               // The kilometers are converted to display units and rounded, exactly as
               // RefreshExpectedLife shows them. Example: a shown life of 500 distance units
               // becomes 500 months.
               float monthsFromKm = (float)Math.Round(Length.Convert(equipmentItem.ExpectedLifeKilometers,
                  Length.Units.Kilometer, DistanceUnits), 0);
               equipmentItem.ExpectedLifeMonths = monthsFromKm;
            }
            else
            {
               equipmentItem.ExpectedLifeMonths = 0;
            }
         }
         else // kilometers
         {
            if (ExpectedLife == ExpectedLifeType.Months)
            {
               // The months count is read as a distance in display units and converted to
               // kilometers, so the same number shows after the switch.
               float kmFromMonths = (float)Math.Round(Length.Convert(equipmentItem.ExpectedLifeMonths,
                  DistanceUnits, Length.Units.Kilometer), 0);
               equipmentItem.ExpectedLifeKilometers = kmFromMonths;
            }
            else
            {
               equipmentItem.ExpectedLifeKilometers = 0;
            }
         }

         // Reformats the box, the unit label and the button position for the new mode.
         RefreshExpectedLife();
      }

      /// <summary>
      /// Parses the box as a distance in the preferred unit, converts it to kilometers and stores
      /// it if changed; a parse failure leaves the item as it was.
      /// </summary>
      private void txtExtraDistanceUsed_Validated(object sender, EventArgs e)
      {
         if (equipmentItem == null || bIgnoreCtrlChange)
            return;

         float originalValue = equipmentItem.ExtraKilometersUsed;

         try
         {
            float value = 0.0F;
            if (txtExtraDistanceUsed.Text.Trim().Length > 0)
            {
               value = (float)Length.Convert(Double.Parse(txtExtraDistanceUsed.Text, NumberStyles.Any), DistanceUnits, Length.Units.Kilometer);
            }

            if (value != originalValue)
               equipmentItem.ExtraKilometersUsed = value;
         }
         catch
         {
         }

         // Runs even after a failed parse, so the box is rewritten from the stored value in its
         // rounded form.
         RefreshExtraDistanceUsed();
      }

      /// <summary>
      /// Parses the box in the preferred weight unit into kilograms and stores it if changed;
      /// afterwards the box is rewritten from the stored value.
      /// </summary>
      private void txtWeight_Validated(object sender, EventArgs e)
      {
         if (equipmentItem == null || bIgnoreCtrlChange)
            return;

         float originalValue = equipmentItem.WeightKilograms;

         try
         {
            float value = 0.0F;
            if (txtWeight.Text.Trim().Length > 0)
            {
               value = (float)Weight.ParseWeightKilograms(txtWeight.Text, WeightUnits);
            }

            if (value != originalValue)
               equipmentItem.WeightKilograms = value;
         }
         catch
         {
         }

         RefreshWeight();
      }

      private void txtPurchaseLocation_TextChanged(object sender, EventArgs e)
      {
         if (equipmentItem == null || bIgnoreCtrlChange)
            return;

         equipmentItem.PurchaseLocation = txtPurchaseLocation.Text;
      }

      /// <summary>
      /// Offers the purchase locations already used by any item in the logbook, in use or not,
      /// without duplicates that differ only in case.
      /// </summary>
      private void txtPurchaseLocation_ButtonClick(object sender, EventArgs e)
      {
         if (equipmentItem == null || Logbook == null)
            return;

         SortedList<string, string> purchaseLocationList = new SortedList<string, string>();

         IList<IEquipmentItem> items = Logbook.Equipment;
         object selected = null;
         foreach (IEquipmentItem item in items)
         {
            string purchaseLocation = item.PurchaseLocation.Trim();
            if (purchaseLocation.Length > 0)
            {
               // The lowercase key merges spellings; the first spelling seen is kept and the list
               // sorts by key. Example: "Bike Shop" then "bike shop" yields one row, "Bike Shop".
               string key = purchaseLocation.ToLower();

               if (!purchaseLocationList.ContainsKey(key))
               {
                  purchaseLocationList.Add(key, purchaseLocation);
               }
               else
               {
                  // Maps the edited item's spelling to the kept one, so the preselected row exists
                  // in the list.
                  purchaseLocation = purchaseLocationList[key];
               }

               if (equipmentItem == item)
                  selected = purchaseLocation;
            }
         }

         TreeListPopup popupType = new TreeListPopup();
         popupType.ThemeChanged(theme);
         popupType.Tree.Columns.Add(new Column());
         popupType.Tree.RowData = purchaseLocationList.Values;
         if (selected != null)
            popupType.Tree.Selected = new object[] { selected };
         popupType.ItemSelected += new TreeListPopup.ItemSelectedEventHandler(popupPurchaseLocation_ItemSelected);
         popupType.Popup(txtPurchaseLocation.Parent.RectangleToScreen(txtPurchaseLocation.Bounds));
      }

      /// <summary>
      /// Sets the item first, then the box; the box's TextChanged handler then writes the same text
      /// back, since the guard is not set here.
      /// </summary>
      private void popupPurchaseLocation_ItemSelected(object sender, TreeListPopup.ItemSelectedEventArgs e)
      {
         if (equipmentItem == null)
            return;

         if (e.Item is string)
         {
            equipmentItem.PurchaseLocation = e.Item as string;
            txtPurchaseLocation.Text = equipmentItem.PurchaseLocation;
         }
      }

      private void txtPurchasePrice_TextChanged(object sender, EventArgs e)
      {
         if (equipmentItem == null || bIgnoreCtrlChange)
            return;

         equipmentItem.PurchasePrice = txtPurchasePrice.Text;
      }

      /// <summary>
      /// Writes the in-use flag; unchecking it also detaches the item from its parent.
      /// </summary>
      private void chkInUse_CheckedChanged(object sender, EventArgs e)
      {
         if (equipmentItem == null || bIgnoreCtrlChange)
            return;

         equipmentItem.InUse = chkInUse.Checked;
         if (equipmentItem.PartOf != null)
         {
            if (!equipmentItem.InUse)
               equipmentItem.PartOf = null;
         }
      }

      private void chkShow_CheckedChanged(object sender, EventArgs e)
      {
         if (equipmentItem == null || bIgnoreCtrlChange)
            return;

         equipmentItem.DisplayWithActivity = chkShow.Checked;
      }

      private void txtNotes_TextChanged(object sender, EventArgs e)
      {
         if (equipmentItem == null || bIgnoreCtrlChange)
            return;

         equipmentItem.Notes = txtNotes.Text;
      }
      #endregion

      #region Private Properties and Methods
      private ILogbook Logbook
      {
         get { return EquipmentPlugin.Instance.Application.Logbook; }
      }

      /// <summary>
      /// Shows months with no decimals, or kilometers converted to the preferred unit and rounded
      /// to a whole number; with no item, or in None mode, the box is left empty.
      /// </summary>
      private void RefreshExpectedLife()
      {
         if (equipmentItem == null)
         {
            txtExpectedLifeValue.Text = "";
         }
         else
         {
            string text = "";
            switch (ExpectedLife)
            {
               case ExpectedLifeType.Months:
                  text = equipmentItem.ExpectedLifeMonths.ToString("N0");
                  break;

               case ExpectedLifeType.Distance:
                  double value = Math.Round(Length.Convert(equipmentItem.ExpectedLifeKilometers,
                  Length.Units.Kilometer, DistanceUnits), 0);
                  text = value.ToString("N0");
                  break;
            }

            txtExpectedLifeValue.Text = text;
         }

         // Keeps the unit label and button in step with the value shown.
         RefreshExpectedLifeType();
      }

      /// <summary>
      /// The unit label auto-sizes, so the button is moved to 4 px right of the label's new right
      /// edge; with no item it is hidden.
      /// </summary>
      private void RefreshExpectedLifeType()
      {
         switch (ExpectedLife)
         {
            case ExpectedLifeType.None:
               labelExpectedLifeType.Text = "";
               btnExpectedLifeType.Visible = false;
               break;

            case ExpectedLifeType.Months:
               labelExpectedLifeType.Text = CommonResources.Text.LabelMonths_Lower;
               btnExpectedLifeType.Visible = true;
               break;

            case ExpectedLifeType.Distance:
               labelExpectedLifeType.Text = Length.LabelPlural(DistanceUnits);
               btnExpectedLifeType.Visible = true;
               break;
         }

         btnExpectedLifeType.Left = labelExpectedLifeType.Right + 4;
      }

      private void RefreshExtraDistanceUsed()
      {
         // A stored 0 is shown as an empty box, not as "0".
         if (equipmentItem == null || equipmentItem.ExtraKilometersUsed == 0.0F)
         {
            txtExtraDistanceUsed.Text = "";
         }
         else
         {
            double value = Math.Round(Length.Convert(equipmentItem.ExtraKilometersUsed, Length.Units.Kilometer, DistanceUnits), 0);
            txtExtraDistanceUsed.Text = value.ToString("N0");
         }
      }

      /// <summary>
      /// Converts kilograms to the preferred unit and rounds to one decimal; a stored 0 shows as
      /// empty. Example: 0.25 kg rounds to 0.2, since Math.Round defaults to rounding halves to
      /// even.
      /// </summary>
      private void RefreshWeight()
      {
         if (equipmentItem == null || equipmentItem.WeightKilograms == 0.0F)
         {
            txtWeight.Text = "";
         }
         else
         {
            double value = Math.Round(Weight.Convert(equipmentItem.WeightKilograms, Weight.Units.Kilogram, WeightUnits), 1);
            txtWeight.Text = value.ToString("N1");
         }
      }

      private void RefreshWeightLabel()
      {
         labelWeight.Text = Resources.Common_Label_EquipmentWeight + " (" + Weight.LabelAbbr(WeightUnits) + "):";
      }

      /// <summary>
      /// Falls back to kilometers when no application is present.
      /// </summary>
      private Length.Units DistanceUnits
      {
         get
         {
            if (EquipmentPlugin.Instance.Application != null)
               return EquipmentPlugin.Instance.Application.SystemPreferences.DistanceUnits;
            
            return Length.Units.Kilometer;
         }
      }

      private Weight.Units WeightUnits
      {
         get
         {
            if (EquipmentPlugin.Instance.Application != null)
               return EquipmentPlugin.Instance.Application.SystemPreferences.WeightUnits;

            return Weight.Units.Kilogram;
         }
      }

      /// <summary>
      /// A NaN months figure means the item's life is counted by distance.
      /// </summary>
      private ExpectedLifeType ExpectedLife
      {
         get
         {
            if (equipmentItem == null)
               return ExpectedLifeType.None;

            return (!float.IsNaN(equipmentItem.ExpectedLifeMonths) ? ExpectedLifeType.Months : ExpectedLifeType.Distance);
         }
      }

      /// <summary>
      /// Raises PropertyChanged only when a handler is attached.
      /// </summary>
      private void OnPropertyChanged(string propertyName)
      {
         if (propertyChanged != null)
            propertyChanged(this, new PropertyChangedEventArgs(propertyName));
      }
      #endregion
   }
}
