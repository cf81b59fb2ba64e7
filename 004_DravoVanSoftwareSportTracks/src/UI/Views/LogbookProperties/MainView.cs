/*
 * Logbook properties view that creates one MainWindow on demand as its page control and shows that
 * window's current page name as the subtitle.
 */
using DravoVanSoftware.Common.Data.GPS;
using DravoVanSoftware.Common.Visuals;

namespace DravoVanSoftware.SportTracks.UI.Views.LogbookProperties
{
	internal class MainView : MainViewBase, IView, IDialogPage
	{
		private MainWindow myMainWindow = null;

		public MainView()
			: base(StandardViewIds.LogbookProperties)
		{
		}

		public override string Title
		{
			get { return Properties.Resources.UI_Views_LogbookProperties_MainView_Title; }
		}

		public override string PageName
		{
			get { return Properties.Resources.Actions_OtherTasks_Logbook_Title; }
		}

		/// <summary>
		/// Shows current page name
		/// </summary>
		public override string SubTitle
		{
			// Empty until the page control has been created.
			get { return (myMainWindow != null) ? myMainWindow.PageName : ""; }
		}
		public System.Windows.Forms.Control CreatePageControl()
		{
			if (myMainWindow == null)
			{
				// Created on the first call and reused afterwards; each page change raises
				// SubTitle so listeners read the new page name.
				myMainWindow = new MainWindow();
				myMainWindow.OwningView = this;
				myMainWindow.CurrentPageChanged += delegate
				{
					// Update SubTitle
					OnPropertyChanged("SubTitle");
				};
				this.MainWindow = myMainWindow;
			}
			return myMainWindow;
		}
	}
}
