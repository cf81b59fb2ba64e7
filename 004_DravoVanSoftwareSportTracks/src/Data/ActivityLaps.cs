/*
 * Holds an activity's laps and keeps the owning activity informed of changes. The laps live in an
 * observable collection whose change events are passed on to CollectionChanged subscribers. Every
 * lap added or inserted gets a PropertyChanged handler, so editing any lap's properties calls
 * owner.OnLapsChanged. Clear and Remove detach that handler again, keeping subscriptions in step
 * with the list's contents.
 */
using System;
using System.Collections.Generic;
using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data;

namespace DravoVanSoftware.SportTracks.Data
{
	class ActivityLaps : IActivityLaps
	{
		private NotifyCollectionChangedEventHandler<ILapInfo> _CollectionChanged;

		Activity owner;
		ObservableCollection<ILapInfo> laps = new ObservableCollection<ILapInfo>();
		public ActivityLaps(Activity owner)
		{
			this.owner = owner;
			// The inner collection's events are forwarded through OnLapsCollectionChanged, so
			// subscribers receive the inner collection as sender, not this object.
			laps.CollectionChanged += new NotifyCollectionChangedEventHandler<ILapInfo>(OnLapsCollectionChanged);
		}
		public IEnumerator<ILapInfo> GetEnumerator()
		{
			return laps.GetEnumerator();
		}
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return laps.GetEnumerator();
		}
		public void Clear()
		{
			// Handlers are detached before clearing so laps that are dropped no longer notify the
			// owner.
			foreach (ILapInfo lap in laps)
				lap.PropertyChanged -= OnLapPropertyChanged;
			laps.Clear();
		}
		public int Count { get { return laps.Count; } }
		public ILapInfo this[int index] { get { return laps[index]; } }
		public ILapInfo Add(DateTime lapStart, TimeSpan duration)
		{
			// Start times are stored in UTC, so a local start passed in is converted first.
			ILapInfo lap = new LapInfo(lapStart.ToUniversalTime(), duration);
			lap.PropertyChanged += OnLapPropertyChanged;
			laps.Add(lap);
			return lap;
		}
		public ILapInfo Insert(int index, DateTime lapStart, TimeSpan duration)
		{
			ILapInfo lap = new LapInfo(lapStart.ToUniversalTime(), duration);
			lap.PropertyChanged += OnLapPropertyChanged;
			laps.Insert(index, lap);
			return lap;
		}
		public bool Remove(ILapInfo lap)
		{
			// The handler is detached whether or not the lap is actually in the list.
			lap.PropertyChanged -= OnLapPropertyChanged;
			return laps.Remove(lap);
		}
        public event NotifyCollectionChangedEventHandler<ILapInfo> CollectionChanged
        {
			// Explicit accessors combine into the private delegate that OnLapsCollectionChanged
			// invokes.
			add { _CollectionChanged = (NotifyCollectionChangedEventHandler<ILapInfo>)System.Delegate.Combine(_CollectionChanged, value); }
			remove { _CollectionChanged = (NotifyCollectionChangedEventHandler<ILapInfo>)System.Delegate.Remove(_CollectionChanged, value); }
        }


		/// <summary>
		/// Internal overloads take an existing lap and, unlike the public ones, do not convert its
		/// start time.
		/// </summary>
		internal void Insert(int index, ILapInfo lap)
		{
			lap.PropertyChanged += OnLapPropertyChanged;
			laps.Insert(index, lap);
		}
		internal void Add(ILapInfo lap)
		{
			lap.PropertyChanged += OnLapPropertyChanged;
			laps.Add(lap);
		}
		void OnLapsCollectionChanged(object sender, NotifyCollectionChangedEventArgs<ILapInfo> e)
		{
			if (_CollectionChanged != null) _CollectionChanged(sender, e);
		}
		void OnLapPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			// Nothing is raised when the collection has no owner.
			if (owner != null)
				owner.OnLapsChanged();
		}
	}
}
