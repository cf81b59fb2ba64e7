/*
 * Lets a settings page be shown as a view by wrapping it. The dialog and settings members pass
 * straight through to the wrapped page. The view-only members return fixed values: no subtitle, no
 * actions, and no subtitle hyperlink. The page's PropertyChanged events are raised again with the
 * adapter as sender, so listeners only ever deal with the adapter.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Fitness;

namespace DravoVanSoftware.SportTracks.UI.Controls
{
	/// <summary>
	/// Use this when you want make a sub-page into a view page.
	/// </summary>
	class ViewSettingsPageAdapter : IView, ISettingsPage, IDialogPage, INotifyPropertyChanged
	{
		IApplication application;
		ISettingsPage page;
		public ViewSettingsPageAdapter(IApplication application, ISettingsPage page)
		{
			this.application = application;
			this.page = page;
			// The subscription is made here so that every change the wrapped page reports reaches
			// the adapter's own listeners; a null page throws at this line.
			page.PropertyChanged += new PropertyChangedEventHandler(page_PropertyChanged);
		}

		public override string ToString()
		{
			// ToString and TasksHeading both return the page name, so a list entry and the task
			// heading show the same text.
			return PageName;
		}

		#region IView Members

		public string Title
		{
			get { return page.Title; }
		}

		public string SubTitle
		{
			get { return null; }
		}

		public string TasksHeading
		{
			get { return PageName; }
		}

		public System.Collections.Generic.IList<IAction> Actions
		{
			// A new empty list is built on each call, so callers that add to it never change what
			// the adapter returns next time.
			get { return new List<IAction>(); }
		}

		public bool SubTitleHyperlink
		{
			get { return false; }
		}

		public void SubTitleClicked(Rectangle subTitleRect)
		{
		}

		#endregion

		#region IDialogPage Members

		public Control CreatePageControl()
		{
			return page.CreatePageControl();
		}

		public void ShowPage(string bookmark)
		{
			page.ShowPage(bookmark);
		}

		public bool HidePage()
		{
			return page.HidePage();
		}

		public void ThemeChanged(ITheme visualTheme)
		{
			page.ThemeChanged(visualTheme);
		}

		public void UICultureChanged(CultureInfo culture)
		{
			page.UICultureChanged(culture);
		}
		#endregion

		#region INotifyPropertyChanged Members

		public event PropertyChangedEventHandler PropertyChanged;

		#endregion

		#region ISettingsPage Members

		public Guid Id
		{
			get { return page.Id; }
		}

		public IList<ISettingsPage> SubPages
		{
			get { return page.SubPages; }
		}

		public string PageName
		{
			get { return page.PageName; }
		}

		public IPageStatus Status
		{
			get { return page.Status; }
		}

		#endregion

		void page_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// With no subscribers the event is dropped.
			if (PropertyChanged != null)
			{
				// The original event args are forwarded unchanged; only the sender is replaced by
				// the adapter.
				PropertyChanged(this, e);
			}
		}
	}
}
