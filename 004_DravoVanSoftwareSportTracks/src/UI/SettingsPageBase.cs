/*
 * A UserControl base that supplies default members for settings pages. A derived page fills
 * ModelAccessors, AllLabelControls and AllDataControls. ShowPage and UICultureChanged both call
 * RefreshControls, which pushes model values into every listed accessor's control. ThemeChanged
 * stores the theme and applies it to the label and data lists. PropertyChanged keeps its handlers
 * in a private delegate so that OnPropertyChanged can raise it.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.SportTracks.Controller;
using DravoVanSoftware.SportTracks.Util;

namespace DravoVanSoftware.SportTracks.UI
{
	/// <summary>
	/// Common base class for implementation of ISettingsPage for UserControl.
	/// </summary>
	internal class SettingsPageBase : UserControl
	{
		IList<ISettingsPage> subPages = new List<ISettingsPage>();
		IList<IControlModelAccessor> modelAccessors = new List<IControlModelAccessor>();
		IList<Label> allLabelControls = new List<Label>();
		IList<Control> allDataControls = new List<Control>();
		/// <summary>
		/// Null until ThemeChanged is first called, so Theme can return null before then.
		/// </summary>
		ITheme theme;
		PropertyChangedEventHandler propertyChanged;

		public virtual Control CreatePageControl()
		{
			return this;
		}

		public virtual IList<ISettingsPage> SubPages
		{
			get { return this.subPages; }
		}

		public virtual void ShowPage(string bookmark)
		{
			RefreshControls();
		}
		
		public virtual bool HidePage()
		{
			return true;
		}

		public virtual IPageStatus Status 
		{ 
			// No status by default; DataFilesPage overrides this and returns null only when its
			// input passes all of its checks.
			get { return null; }
		}

		public virtual string PageName
		{
			get { return ""; }
		}

		public virtual string Title
		{
			get { return this.PageName; }
		}

		public virtual void ThemeChanged(ITheme visualTheme)
		{
			theme = visualTheme;
			// Only controls in the lists at the time of this call are themed; lists replaced later
			// through the setters wait for the next call.
			ControlUtils.ThemeChanged(visualTheme, this.allLabelControls);
			ControlUtils.ThemeChanged(visualTheme, this.allDataControls);
		}

		public virtual void UICultureChanged(CultureInfo culture)
		{
			RefreshControls();
		}

		/// <summary>
		/// Explicit accessors store handlers in the private field, because OnPropertyChanged needs
		/// a delegate it can invoke.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged
		{
			add { this.propertyChanged += value; }
			remove { this.propertyChanged -= value; }
		}

		protected ITheme Theme
		{
			get { return theme; }
		}

		protected IList<IControlModelAccessor> ModelAccessors
		{
			get { return this.modelAccessors; }
			set { this.modelAccessors = value; }
		}

		protected IList<Label> AllLabelControls
		{
			get { return this.allLabelControls; }
			set { this.allLabelControls = value; }
		}

		protected IList<Control> AllDataControls
		{
			get { return this.allDataControls; }
			set { this.allDataControls = value; }
		}

		protected virtual void RefreshControls()
		{
			ControlModelAccessors.UpdateControls(this.modelAccessors);
		}

		protected virtual void OnPropertyChanged(string propertyName)
		{
			// The field is null when no handler is attached.
			if (this.propertyChanged != null)
			{
				this.propertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
}
