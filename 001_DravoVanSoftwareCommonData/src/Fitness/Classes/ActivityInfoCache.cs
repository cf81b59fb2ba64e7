using System.Collections.Generic;
using System.ComponentModel;

namespace DravoVanSoftware.Common.Data.Fitness
{
	/// <summary>
	/// Keeps one ActivityInfo per activity, made with the current analysis settings. An info is
	/// dropped when its activity reports a property change or ClearInfo is called for it, and
	/// all are dropped when the settings change.
	/// </summary>
	public class ActivityInfoCache
	{
		private static readonly ActivityInfoCache instance = new ActivityInfoCache();

		private readonly object sync = new object();
		private readonly Dictionary<IActivity, ActivityInfo> infos = new Dictionary<IActivity, ActivityInfo>();
		private IAnalysisSettings options;

		private ActivityInfoCache()
		{
		}

		public static ActivityInfoCache Instance
		{
			get { return instance; }
		}

		/// <summary>
		/// The analysis settings new infos are made with; setting them drops every info.
		/// </summary>
		public IAnalysisSettings Options
		{
			get { return options; }
			set
			{
				lock (sync)
				{
					options = value;
					ClearAllInfo();
				}
			}
		}

		/// <summary>
		/// The activity's info, made on first request.
		/// </summary>
		public ActivityInfo GetInfo(IActivity activity)
		{
			lock (sync)
			{
				ActivityInfo info;
				if (!infos.TryGetValue(activity, out info))
				{
					info = new ActivityInfo(activity, options);
					infos.Add(activity, info);
					INotifyPropertyChanged notifier = activity as INotifyPropertyChanged;
					if (notifier != null)
						notifier.PropertyChanged += OnActivityPropertyChanged;
				}
				return info;
			}
		}

		public void ClearInfo(IActivity activity)
		{
			if (activity == null)
				return;
			lock (sync)
			{
				if (infos.Remove(activity))
				{
					INotifyPropertyChanged notifier = activity as INotifyPropertyChanged;
					if (notifier != null)
						notifier.PropertyChanged -= OnActivityPropertyChanged;
				}
			}
		}

		public void ClearAllInfo()
		{
			lock (sync)
			{
				foreach (IActivity activity in new List<IActivity>(infos.Keys))
					ClearInfo(activity);
			}
		}

		private void OnActivityPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			ClearInfo(sender as IActivity);
		}
	}
}
