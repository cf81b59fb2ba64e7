/*
 * Keeps a lap's swim pool lengths in an observable list and provides static helpers that summarise
 * any list of lengths. Each length added through Add or Insert has its PropertyChanged hooked, and
 * Clear and Remove unhook it, so an edit to any listed length calls the owning lap's
 * OnPoolLengthsChanged. Changes to the list itself are re-raised through CollectionChanged. The
 * static helpers count only lengths with a non-zero stroke count as swims and return NaN when
 * there are none.
 */
using System;
using System.Collections.Generic;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Data.Fitness;
using System.Collections;
using System.ComponentModel;

namespace DravoVanSoftware.SportTracks.Data {
	internal class LapPoolLengths : ILapPoolLengths {
		/// <summary>
		/// Lap told of length edits; may be null, in which case edits are not reported.
		/// </summary>
		private LapInfo owner;
		private ObservableCollection<IPoolLengthInfo> lengths = new ObservableCollection<IPoolLengthInfo>();

		public LapPoolLengths(LapInfo owner) {
			this.owner = owner;
			// Hooked once here so every later add, insert, remove or clear of the list is
			// forwarded for the life of this object.
			lengths.CollectionChanged += new NotifyCollectionChangedEventHandler<IPoolLengthInfo>(OnLengthsCollectionChanged);
		}

		public IEnumerator<IPoolLengthInfo> GetEnumerator() {
			return lengths.GetEnumerator();
		}
		IEnumerator IEnumerable.GetEnumerator() {
			return lengths.GetEnumerator();
		}

		public void Clear() {
			// Each length is unhooked before the list is emptied so a removed length can no longer
			// notify the owner; the unsubscribe matches because delegates to the same instance
			// method compare equal.
			foreach(IPoolLengthInfo rli in lengths)
				((INotifyPropertyChanged)rli).PropertyChanged -= new PropertyChangedEventHandler(OnLengthPropertyChanged);
			lengths.Clear();
		}
		public int Count { get { return lengths.Count; } }
		public IPoolLengthInfo this[int index] {
			get { return lengths[index]; }
		}
		public IPoolLengthInfo Add(DateTime startTime, TimeSpan duration) {
			// The start time is stored in UTC; the import overloads below take ready-made lengths
			// and do no such conversion.
			IPoolLengthInfo info = new PoolLengthInfo(startTime.ToUniversalTime(), duration);
			((INotifyPropertyChanged)info).PropertyChanged += new PropertyChangedEventHandler(OnLengthPropertyChanged);
			lengths.Add(info);
			return info;
		}
		public IPoolLengthInfo Insert(int index, DateTime startTime, TimeSpan duration) {
			IPoolLengthInfo info = new PoolLengthInfo(startTime.ToUniversalTime(), duration);
			((INotifyPropertyChanged)info).PropertyChanged += new PropertyChangedEventHandler(OnLengthPropertyChanged);
			lengths.Insert(index, info);
			return info;
		}
		public bool Remove(IPoolLengthInfo length) {
			((INotifyPropertyChanged)length).PropertyChanged -= new PropertyChangedEventHandler(OnLengthPropertyChanged);
			return lengths.Remove(length);
		}

		public event NotifyCollectionChangedEventHandler<IPoolLengthInfo> CollectionChanged;

		#region for importing
		/// <summary>
		/// Lengths passed here must implement INotifyPropertyChanged, or the cast throws before
		/// anything is inserted.
		/// </summary>
		internal void Insert(int index, IPoolLengthInfo length) {
			((INotifyPropertyChanged)length).PropertyChanged += new PropertyChangedEventHandler(OnLengthPropertyChanged);
			lengths.Insert(index, length);
		}
		internal void Add(IPoolLengthInfo length) {
			((INotifyPropertyChanged)length).PropertyChanged += new PropertyChangedEventHandler(OnLengthPropertyChanged);
			lengths.Add(length);
		}
		#endregion

		private void OnLengthsCollectionChanged(object sender, NotifyCollectionChangedEventArgs<IPoolLengthInfo> e) {
			// The sender passed on is the inner collection, not this wrapper.
			if(null != CollectionChanged)
				CollectionChanged(sender, e);
		}
		private void OnLengthPropertyChanged(object sender, PropertyChangedEventArgs e) {
			if(null != owner)
				owner.OnPoolLengthsChanged();
		}

		#region static methods
		/// <summary>
		/// Counts lengths with a positive stroke count, e.g. strokes 18, 0, 20 give 2.
		/// </summary>
		public static int SwimLengths(IList<IPoolLengthInfo> lengths) {
			int numSwims = 0;
			foreach(IPoolLengthInfo lengthInfo in lengths) {
				if(lengthInfo.StrokeCount > 0)
					numSwims++;
			}
			return numSwims;
		}
		public static int TotalStrokes(IList<IPoolLengthInfo> lengths) {
			int totalStrokes = 0;
			foreach(IPoolLengthInfo lengthInfo in lengths) {
				totalStrokes += lengthInfo.StrokeCount;
			}
			return totalStrokes;
		}
		/// <summary>
		/// Zero-stroke lengths are ignored: strokes 18, 0, 20 give 38 / 2 = 19.0; the result is
		/// rounded to one decimal.
		/// </summary>
		public static double AverageStrokesPerLength(IList<IPoolLengthInfo> lengths) {
			double totalStrokes = 0;
			double totalSwims = 0;
			foreach(IPoolLengthInfo lengthInfo in lengths) {
				if(lengthInfo.StrokeCount != 0) {
					totalStrokes += lengthInfo.StrokeCount;
					totalSwims++;
				}
			}
			if(totalSwims == 0)
				return double.NaN;
			return Math.Round(totalStrokes / totalSwims, 1);
		}
		/// <summary>
		/// A stroke type is returned only if every counted length agrees; e.g. Freestyle, Unknown,
		/// Freestyle gives Freestyle, while Freestyle then Backstroke returns Mixed at once.
		/// </summary>
		public static SwimStroke.Type StrokeType(IList<IPoolLengthInfo> lengths) {
			if(lengths.Count == 0)
				return SwimStroke.Type.Unknown;
			SwimStroke.Type? type = null;
			foreach(IPoolLengthInfo lengthInfo in lengths) {
				if(lengthInfo.StrokeCount == 0) continue;
				if(!type.HasValue)
					type = lengthInfo.StrokeType;
				// Unknown lengths never cause Mixed, so a missing stroke type does not break a run
				// of one stroke.
				if(lengthInfo.StrokeType != SwimStroke.Type.Unknown && lengthInfo.StrokeType != type)
					return SwimStroke.Type.Mixed;
			}
			if(type.HasValue)
				return type.Value;
			return SwimStroke.Type.Unknown;
		}
		/// <summary>
		/// SWOLF per length is strokes plus seconds: 18 strokes in 22.4 s gives 40.4 and 20 in 24 s
		/// gives 44, averaging 42.2.
		/// </summary>
		public static double AverageSWOLF(IList<IPoolLengthInfo> lengths) {
			double totalSWOLF = 0;
			double totalSwims = 0;
			foreach(IPoolLengthInfo lengthInfo in lengths) {
				if(lengthInfo.StrokeCount != 0) {
					totalSWOLF += lengthInfo.StrokeCount + lengthInfo.TotalTime.TotalSeconds;
					totalSwims++;
				}
			}
			if(totalSwims == 0)
				return double.NaN;
			return Math.Round(totalSWOLF / totalSwims, 1);
		}
		public static double AverageEfficiency(IList<IPoolLengthInfo> lengths) {
			double totalEfficiency = 0;
			double totalSwims = 0;
			foreach(IPoolLengthInfo lengthInfo in lengths) {
				if(lengthInfo.StrokeCount != 0) {
					// Scales each length's SWOLF to a 25 m length: a 25 m length keeps its SWOLF,
					// while 40 strokes over 50 m in 50 s gives 90 × 0.5 = 45.
					totalEfficiency += (lengthInfo.StrokeCount + lengthInfo.TotalTime.TotalSeconds)*(25f/lengthInfo.TotalDistanceMeters);
					totalSwims++;
				}
			}
			if(totalSwims == 0)
				return double.NaN;
			return Math.Round(totalEfficiency / totalSwims, 1);
		}
		public static double StrokeRate(IList<IPoolLengthInfo> lengths) // in strokes/sec
		{
			double totalSwims = 0;
			double totalStrokes = 0;
			double totalSeconds = 0;
			foreach(IPoolLengthInfo lengthInfo in lengths) {
				if(lengthInfo.StrokeCount != 0) {
					totalStrokes += lengthInfo.StrokeCount;
					totalSeconds += lengthInfo.TotalTime.TotalSeconds;
					totalSwims++;
				}
			}
			if(totalSwims == 0)
				return double.NaN;
			// Counted lengths may have zero time, which would divide by zero, so NaN is returned.
			if(totalSeconds == 0)
				return double.NaN;
			// Pooled over all counted lengths, not averaged per length: 36 strokes in 48 s gives
			// 0.75.
			return Math.Round(totalStrokes / totalSeconds, 2);
		}

		private static double StrokeDistanceMeters(IList<IPoolLengthInfo> lengths) {
			double totalSwims = 0;
			double totalStrokes = 0;
			double totalMeters = 0;
			foreach(IPoolLengthInfo lengthInfo in lengths) {
				if(lengthInfo.StrokeCount != 0) {
					totalStrokes += lengthInfo.StrokeCount;
					totalMeters += lengthInfo.TotalDistanceMeters;
					totalSwims++;
				}
			}
			if(totalSwims == 0)
				return double.NaN;
			if(totalStrokes == 0)
				return double.NaN;
			// Metres per stroke over the counted lengths, e.g. 50 m over 40 strokes gives 1.3
			// after rounding to one decimal (1.25 rounds to even).
			return Math.Round(totalMeters / totalStrokes, 1);
		}
		#endregion
	}
}
