/*
 * Shows the selected route's name and location in two editable text boxes, each bound to a route
 * property by a model accessor. When the selection changes, the accessors get the new route; on
 * refresh they copy its values into the boxes, or the boxes are cleared and disabled when no route
 * is selected. The location box's button lets the user choose from the locations of the logbook's
 * routes. Theme and culture changes restyle the labels and boxes and reset the label text.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.SportTracks.Controller;
using DravoVanSoftware.SportTracks.Data;
using DravoVanSoftware.SportTracks.Util;
using TextBox = DravoVanSoftware.Common.Visuals.TextBox;

namespace DravoVanSoftware.SportTracks.Plugin.Routes.Views.RoutesView.Pages
{
    partial class RouteSummaryInfoPage : RouteDetailPage
    {
        /// <summary>
        /// Name accessor first, then location; both are given the route together and refreshed
        /// together.
        /// </summary>
        private IList<IControlModelAccessor> modelAccessors;

        /// <summary>
        /// Groups used to restyle, clear and enable the controls in bulk.
        /// </summary>
        private IList<Label> allLabelControls;
        private IList<Control> allDataControls;
        private IList<TextBox> allTextControls;

        /// <summary>
        /// The fixed Guid passed to the base class identifies this page.
        /// </summary>
        public RouteSummaryInfoPage() : base(new Guid("7D09981D-4491-4269-8E40-8E780DB971C3"))
        {
            InitializeComponent();

            // Kept in a local so the button handler can use the same accessor that is placed in
            // modelAccessors.
            TextBoxStringModelAccessor locationAccessor =
                new TextBoxStringModelAccessor(locationTextBox, null, "Location");
            locationTextBox.ButtonClick += delegate(Object sender, EventArgs e)
            {
                // Offers the locations gathered from all logbook routes as a tree, passing ':' as
                // the separator between levels.
                locationAccessor.SelectFromHierarchyTree(Theme, Route.Locations(Logbook.Routes), ':');
            };

            modelAccessors =
                new IControlModelAccessor[]
                {
                    new TextBoxStringModelAccessor(nameTextBox, null, "Name"),
                    locationAccessor
                };

            allLabelControls = new Label[]
                {
                    nameLabel, locationLabel
                };
            allDataControls = new Control[]
                {
                    nameTextBox, locationTextBox
                };
            allTextControls = new TextBox[]
                {
                    nameTextBox, locationTextBox
                };
        }

        public override void ThemeChanged(ITheme visualTheme)
        {
            base.ThemeChanged(visualTheme);

            ControlUtils.ThemeChanged(visualTheme, allLabelControls);
            ControlUtils.ThemeChanged(visualTheme, allDataControls);
        }

        public override void UICultureChanged(System.Globalization.CultureInfo culture)
        {
            base.UICultureChanged(culture);

            // Replaces the designer's fixed label text with resource text for the new culture plus
            // a colon.
            nameLabel.Text = DravoVanSoftware.Common.Visuals.CommonResources.Text.LabelName + ":";
            locationLabel.Text = DravoVanSoftware.Common.Visuals.CommonResources.Text.LabelLocation + ":";
        }

        protected override void OnSelectedItemsChanged()
        {
            // Set the data on the model accessor when the view's selection changes
            ControlModelAccessors.SetModel(SelectedRoute, modelAccessors);

            base.OnSelectedItemsChanged();
        }
        protected override void RefreshControls()
        {
            IRoute route = SelectedRoute;
            if (route != null)
            {
                // Update the controls from the data on the model accessor
                ControlModelAccessors.UpdateControls(modelAccessors);
            }
            else
            {
                // With no route, both boxes are emptied so the previous route's values are not
                // left showing.
                ControlUtils.SetText("", allTextControls);
            }
            // The boxes can be edited only while a route is selected.
            ControlUtils.SetEnabled(route != null, allDataControls);
        }
    }
}
