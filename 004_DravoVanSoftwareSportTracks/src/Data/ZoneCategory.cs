using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Fitness;

namespace DravoVanSoftware.SportTracks.Data
{
    /// <summary>
    /// A named set of low/high zones (heart rate, speed, climb, cadence or power). Changing the
    /// name or any zone in the list raises PropertyChanged, which marks the logbook modified.
    /// </summary>
    internal class ZoneCategory : IZoneCategory
    {
        public static readonly Color HeartRateZoneDefaultColor = Color.FromArgb(204, 0, 0);
        public static readonly Color SpeedZoneDefaultColor = Color.FromArgb(0, 102, 204);
        public static readonly Color ClimbZoneDefaultColor = Color.FromArgb(153, 102, 51);
        public static readonly Color CadenceZoneDefaultColor = Color.FromArgb(0, 153, 51);
        public static readonly Color PowerZoneDefaultColor = Color.FromArgb(153, 51, 153);

        public class PropertyName
        {
            public const string Name = "Name";
            public const string Zones = "Zones";
        }

        private string referenceId = Guid.NewGuid().ToString();
        private string name = "";
        private ObservableCollection<INamedLowHighZone> zones;

        public ZoneCategory()
        {
            SetZones(new ObservableCollection<INamedLowHighZone>());
        }

        public ZoneCategory(string name)
            : this()
        {
            this.name = name ?? "";
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string ReferenceId
        {
            get { return referenceId; }
            internal set { referenceId = value ?? ""; }
        }

        public string Name
        {
            get { return name; }
            set
            {
                if (value == null) value = "";
                if (name == value) return;
                name = value;
                OnPropertyChanged(PropertyName.Name);
            }
        }

        /// <summary>
        /// Setting copies the given zones into the category's own list.
        /// </summary>
        public IList<INamedLowHighZone> Zones
        {
            get { return zones; }
            set
            {
                ObservableCollection<INamedLowHighZone> list = new ObservableCollection<INamedLowHighZone>();
                if (value != null)
                    foreach (INamedLowHighZone zone in value)
                        list.Add(zone);
                SetZones(list);
                OnPropertyChanged(PropertyName.Zones);
            }
        }

        /// <summary>
        /// Gives every empty colour (and every missing entry up to count) a shade of baseColor,
        /// from the base itself for the first to white-ish for the last, 25% steps for five zones.
        /// </summary>
        public static void SetZoneColors(IList<Color> colors, int count, Color baseColor)
        {
            for (int i = 0; i < count; i++)
            {
                float percent = count > 1 ? (float)i / (count - 1) : 0;
                Color color = baseColor.IsEmpty ? Color.Empty : ControlPaint.Light(baseColor, percent);
                if (i >= colors.Count)
                    colors.Add(color);
                else if (colors[i].IsEmpty)
                    colors[i] = color;
            }
        }

        /// <summary>
        /// A new category with the same name and copies of the zones (the copy gets its own id).
        /// </summary>
        internal static ZoneCategory Copy(IZoneCategory category)
        {
            ZoneCategory copy = new ZoneCategory(category.Name);
            foreach (INamedLowHighZone zone in category.Zones)
                copy.Zones.Add(new NamedLowHighZone(zone.Name, zone.Color, zone.Low, zone.High));
            return copy;
        }

        public override string ToString()
        {
            return name;
        }

        private void SetZones(ObservableCollection<INamedLowHighZone> list)
        {
            if (zones != null)
                zones.CollectionChanged -= OnZonesCollectionChanged;
            zones = list;
            zones.CollectionChanged += OnZonesCollectionChanged;
        }

        private void OnZonesCollectionChanged(object sender, NotifyCollectionChangedEventArgs<INamedLowHighZone> e)
        {
            OnPropertyChanged(PropertyName.Zones);
        }

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// A logbook's list of zone categories. Add creates a category with the default zones of the
    /// list's kind; the plain list (used by views with no logbook) adds an empty category.
    /// </summary>
    internal class ZoneCategoryList : ObservableCollection<IZoneCategory>, IZoneCategoryList
    {
        public IZoneCategory Add()
        {
            ZoneCategory category = new ZoneCategory(NewCategoryName);
            foreach (INamedLowHighZone zone in DefaultZones)
                category.Zones.Add(zone);
            base.Add(category);
            return category;
        }

        public IZoneCategory AddCopy(IZoneCategory category)
        {
            ZoneCategory copy = ZoneCategory.Copy(category);
            base.Add(copy);
            return copy;
        }

        protected virtual string NewCategoryName
        {
            get { return ""; }
        }

        protected virtual IList<INamedLowHighZone> DefaultZones
        {
            get { return new List<INamedLowHighZone>(); }
        }

        public class ClimbZoneCategoryList : ZoneCategoryList
        {
            protected override string NewCategoryName
            {
                get { return Properties.Resources.UI_Views_Categories_Page_ClimbZonesPage_NewCategory_Name; }
            }

            protected override IList<INamedLowHighZone> DefaultZones
            {
                get { return ClimbZone.DefaultZones; }
            }
        }

        public class SpeedZoneCategoryList : ZoneCategoryList
        {
            protected override string NewCategoryName
            {
                get { return Properties.Resources.UI_Views_Categories_Page_SpeedZonesPage_NewCategory_Name; }
            }

            protected override IList<INamedLowHighZone> DefaultZones
            {
                get { return SpeedZone.DefaultZones; }
            }
        }

        public class HeartRateZoneCategoryList : ZoneCategoryList
        {
            protected override string NewCategoryName
            {
                get { return Properties.Resources.UI_Views_Categories_Page_HeartRateZonesPage_NewCategory_Name; }
            }

            protected override IList<INamedLowHighZone> DefaultZones
            {
                get { return HeartRateZone.DefaultZones; }
            }
        }

        public class CadenceZoneCategoryList : ZoneCategoryList
        {
            protected override string NewCategoryName
            {
                get { return Properties.Resources.UI_Views_Categories_Page_CadenceZonesPage_NewCategory_Name; }
            }

            protected override IList<INamedLowHighZone> DefaultZones
            {
                get { return CadenceZone.DefaultZones; }
            }
        }

        public class PowerZoneCategoryList : ZoneCategoryList
        {
            protected override string NewCategoryName
            {
                get { return Properties.Resources.UI_Views_Categories_Page_PowerZonesPage_NewCategory_Name; }
            }

            protected override IList<INamedLowHighZone> DefaultZones
            {
                get { return PowerZone.DefaultZones; }
            }
        }
    }
}
