/*
 * Windows Forms user-control base for detail pages. It keeps page identity, menu flags and
 * maximized state, and raises PropertyChanged only when a value actually changes. It hooks itself
 * to the application, the application's system preferences and the selection provider, so their
 * events feed into virtual hooks that derived pages override. Selection and culture changes end in
 * RefreshControls by default, and RefreshControls does nothing here. The unit and logbook
 * accessors return fixed defaults while no application is set.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Fitness;

namespace DravoVanSoftware.SportTracks.UI
{
	internal class DetailPageBase : System.Windows.Forms.UserControl, IDetailPage, INotifyPropertyChanged
	{
		private Guid id;
		/// <summary>
		/// Starts out empty rather than null; the MenuPath setter can replace it with any list,
		/// including null.
		/// </summary>
		private IList<string> menuPath = new List<string>();
		private bool isMenuEnabled = true;
		private bool isMenuVisible = true;
		
		
		/// <summary>
		/// Never null after construction, because both the constructor and the setter put a
		/// SelectionProviderProxy in place of null.
		/// </summary>
		private ISelectionProvider selectionProvider;
		private IApplication application;

		private ITheme theme;

		private bool isPageMaximized;
		private bool isMenuGreyed;
		private DetailPageBase() : this(Guid.Empty) { }
		public DetailPageBase(Guid id)
		{
			this.id = id;
			this.Size = new System.Drawing.Size(600, 400);
			// This proxy is not subscribed to; handling of SelectedItemsChanged begins only once
			// the SelectionProvider setter runs.
			selectionProvider = new SelectionProviderProxy();
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public IApplication Application
		{
			get {
				return application;
			}
			set
			{
				// The logbook is captured before the swap, so OnLogbookChanged fires only when the
				// reference actually differs. For example, clearing to null from an application
				// that has a logbook fires it, while assigning the same application again does
				// not.
				ILogbook logbookTemp = Logbook;
				if (application != null)
				{
					// Unhooking with new delegates works because delegates over the same target
					// and method compare equal; both the application and its SystemPreferences
					// must be non-null at this point.
					application.PropertyChanged -= new PropertyChangedEventHandler(HandleApplicationPropertyChanged);
					application.SystemPreferences.PropertyChanged -= new PropertyChangedEventHandler(HandleSystemPreferencesPropertyChanged);
				}				
				application = value;
				if (application != null)
				{
					application.PropertyChanged += new PropertyChangedEventHandler(HandleApplicationPropertyChanged);
					application.SystemPreferences.PropertyChanged += new PropertyChangedEventHandler(HandleSystemPreferencesPropertyChanged);
				}
				// OnApplicationChanged runs before OnLogbookChanged, so overrides see the new
				// application first.
				OnApplicationChanged();
				if (logbookTemp != Logbook)
				{
					OnLogbookChanged();
				}
			}
		}

		public virtual Guid Id
		{
			get
			{
				return id;
			}
		}

		#region IMenuEntry Members

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual IList<string> MenuPath
		{
			get
			{
				return menuPath;
			}
            set
            {
                // Compares list references, so assigning a different list with the same contents
                // still raises the notification.
                if (menuPath == value) return;
                menuPath = value;
                FirePropertyChanged("MenuPath");
            }
        }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public virtual bool MenuEnabled
		{
            get { return isMenuEnabled; }
            set
            {
                if (isMenuEnabled == value) return;
                isMenuEnabled = value;
                FirePropertyChanged("MenuEnabled");
            }
        }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public virtual bool MenuVisible
		{
            get { return isMenuVisible; }
            set
            {
                if (isMenuVisible == value) return;
                isMenuVisible = value;
                FirePropertyChanged("MenuVisible");
            }
        }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public virtual bool PageMaximized
		{
			get {
				return isPageMaximized;
			}
			set
			{
				if (isPageMaximized == value) return;
				isPageMaximized = value;
				try
				{
					// Layout is suspended while listeners react, so their changes are laid out
					// once in ResumeLayout; the finally block runs ResumeLayout even if a handler
					// throws.
					SuspendLayout();
					FirePropertyChanged("PageMaximized");
				}
				finally
				{
					ResumeLayout();
				}
			}
		}

		#endregion

		#region IDetailPage Members
		
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public virtual bool MenuGreyed
		{
            get { return isMenuGreyed; }
            set
            {
                if (isMenuGreyed == value) return;
                isMenuGreyed = value;
                // Changes to the greyed state are announced under the name "MenuEnabled", which is
                // the name RouteCustomFieldsPage listens for.
                FirePropertyChanged("MenuEnabled");
            }
		}

		public virtual void UICultureChanged(CultureInfo culture)
		{
			// By default, a culture change leads to a full RefreshControls.
			RefreshControls();
		}

		public virtual void ThemeChanged(ITheme visualTheme)
		{
			// Only stores the theme for the Theme property; nothing is redrawn here.
			this.theme = visualTheme;
		}
		#endregion



		#region IDialogPage Members
		public virtual string PageName
		{
			get { return Name; }
		}
		public virtual string Title
		{
			get { return PageName; }
		}

		public virtual void ShowPage(string bookmark)
		{
			Visible = true;
		}

		public virtual IPageStatus Status
		{
			get { return null; }
		}

		public virtual bool HidePage()
		{
			Visible = false;

			return true;
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual ISelectionProvider SelectionProvider
		{
			get { return selectionProvider; }
            set {
                // A null assignment becomes a fresh proxy, so SelectionProvider never returns null
                // and the null checks below always pass.
                if (value == null) value = new SelectionProviderProxy();
                if (selectionProvider != null) selectionProvider.SelectedItemsChanged -= new EventHandler(HandleSelectionProviderSelectedItemsChanged);
                selectionProvider = value;
                if (selectionProvider != null) selectionProvider.SelectedItemsChanged += new EventHandler(HandleSelectionProviderSelectedItemsChanged);
                // Runs after the swap and the resubscription, so overrides read the new provider.
                OnSelectionProviderChanged();
            }
        }

		public virtual Control CreatePageControl()
		{
			return this;
		}

		#endregion
        #region INotifyPropertyChanged Members
        
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

		protected ITheme Theme
		{
			get
			{
				return theme;
			}
        }
		protected DravoVanSoftware.Common.Data.Measurement.Length.Units DistanceUnits
		{
			get
			{
				// Defaults used while no application is set: miles for distance and elevation,
				// pounds, calories, Celsius and percent of maximum heart rate.
				if (application == null) return DravoVanSoftware.Common.Data.Measurement.Length.Units.Mile;
				return application.SystemPreferences.DistanceUnits;
			}
        }
		protected DravoVanSoftware.Common.Data.Measurement.Length.Units ElevationUnits
		{
			get
			{
				if (application == null) return DravoVanSoftware.Common.Data.Measurement.Length.Units.Mile;
				return application.SystemPreferences.ElevationUnits;
			}
        }
		protected DravoVanSoftware.Common.Data.Measurement.Weight.Units WeightUnits
		{
			get
			{
				if (application == null) return DravoVanSoftware.Common.Data.Measurement.Weight.Units.Pound;
				return application.SystemPreferences.WeightUnits;
			}
        }
		protected DravoVanSoftware.Common.Data.Measurement.Energy.Units EnergyUnits
		{
			get
			{
				if (application == null) return DravoVanSoftware.Common.Data.Measurement.Energy.Units.Calories;
				return application.SystemPreferences.EnergyUnits;
			}
        }
        protected DravoVanSoftware.Common.Data.Measurement.Temperature.Units TemperatureUnits
        {
            get
            {
                if (application == null) return DravoVanSoftware.Common.Data.Measurement.Temperature.Units.Celsius;
                return application.SystemPreferences.TemperatureUnits;
            }
        }
        protected DravoVanSoftware.Common.Data.Fitness.HeartRate.PercentTypes HeartRatePercentType
		{
			get
			{
				if (application == null) return DravoVanSoftware.Common.Data.Fitness.HeartRate.PercentTypes.PercentMax;
				return application.SystemPreferences.AnalysisSettings.HeartRatePercentType;
			}
        }
        
		protected DravoVanSoftware.Common.Data.Fitness.ILogbook Logbook
		{
			get
			{
				if (application == null) return null;
				return application.Logbook;
			}
        }
		protected IEnumerable<IActivityCategory> ActivityCategories
		{
			get
			{
				// Returns an empty list instead of null, so callers can loop over the result
				// without a check.
				if (Logbook == null) return new List<IActivityCategory>();
				return Logbook.ActivityCategories;
			}
        }

		protected virtual void OnApplicationChanged()
		{}
		/// <summary>
		/// Only the "Logbook" property name is acted on; other names are ignored unless an override
		/// handles them.
		/// </summary>
		protected virtual void OnApplicationPropertyChanged(string propertyName)
		{
			if (propertyName == "Logbook")
			{
				OnLogbookChanged();
			}
		}
		protected virtual void OnSystemPreferencesPropertyChanged(string propertyName)
		{}
		protected virtual void OnLogbookChanged()
		{}
		protected virtual void OnSelectionProviderChanged()
		{
			RefreshControls();
		}
		protected virtual void OnSelectedItemsChanged()
		{
			RefreshControls();
		}
		
		protected virtual void RefreshControls()
		{

		}
		protected void FirePropertyChanged(string propertyName)
		{
			// A null event means nobody has subscribed, and invoking it in that state would throw.
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		private void HandleApplicationPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			OnApplicationPropertyChanged(e.PropertyName);
		}

		private void HandleSystemPreferencesPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			OnSystemPreferencesPropertyChanged(e.PropertyName);
		}

		/// <summary>
		/// Passes the provider's event on to the overridable hook, which refreshes the controls by
		/// default.
		/// </summary>
		private void HandleSelectionProviderSelectedItemsChanged(object sender, EventArgs e)
		{
			OnSelectedItemsChanged();
		}
	}
}
