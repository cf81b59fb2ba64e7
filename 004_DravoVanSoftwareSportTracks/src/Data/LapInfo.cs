/*
 * Holds the values of one lap of an activity and of one pool-swim length, and each raises
 * PropertyChanged with the property's name after every write. Unlike the options and settings
 * classes, these setters raise the event even when the new value equals the old one. A LapInfo
 * builds its LapPoolLengths once, in its constructor, and hands it the lap itself, so that object
 * can call back through OnPoolLengthsChanged and the lap's listeners see length changes as a
 * "PoolLengths" change. PoolLengthInfo stands alone: nothing here ties it to a lap, and its
 * listeners are its own.
 */
using System;
using System.ComponentModel;

using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Data.Measurement;

namespace DravoVanSoftware.SportTracks.Data
{
    /// <summary>
    /// One lap of an activity. Values not recorded are NaN (the lap distance is NaN until entered
    /// or computed from the track).
    /// </summary>
    internal class LapInfo : ILapInfo
    {
        /// <summary>
        /// Start and total time have no default of their own; they come only from the constructor
        /// or the setters.
        /// </summary>
        private DateTime startTime;
        private TimeSpan totalTime;
        /// <summary>
        /// All nine float values start as NaN, meaning not recorded; test them with float.IsNaN,
        /// since NaN == NaN is false and a plain comparison never matches.
        /// </summary>
        private float totalDistanceMeters = float.NaN;
        private float elevationChangeMeters = float.NaN;
        private float totalCalories = float.NaN;
        private float averageHeartRatePerMinute = float.NaN;
        private float maximumHeartRatePerMinute = float.NaN;
        private float averageCadencePerMinute = float.NaN;
        private float maximumCadencePerMinute = float.NaN;
        private float averagePowerWatts = float.NaN;
        private float maximumPowerWatts = float.NaN;
        /// <summary>
        /// A lap is not a rest lap until this is set.
        /// </summary>
        private bool rest;
        private string notes = "";
        /// <summary>
        /// Created once per lap and never replaced, so PoolLengths returns the same object for the
        /// lap's whole life.
        /// </summary>
        private LapPoolLengths poolLengths;

        public LapInfo(DateTime startTime, TimeSpan totalTime)
        {
            this.startTime = startTime;
            this.totalTime = totalTime;
            // Passing this gives the lengths a reference back to their lap, which they use to
            // report changes.
            this.poolLengths = new LapPoolLengths(this);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public DateTime StartTime
        {
            get { return startTime; }
            set { startTime = value; OnPropertyChanged("StartTime"); }
        }

        public TimeSpan TotalTime
        {
            get { return totalTime; }
            set { totalTime = value; OnPropertyChanged("TotalTime"); }
        }

        public float TotalDistanceMeters
        {
            get { return totalDistanceMeters; }
            set { totalDistanceMeters = value; OnPropertyChanged("TotalDistanceMeters"); }
        }

        public float ElevationChangeMeters
        {
            get { return elevationChangeMeters; }
            set { elevationChangeMeters = value; OnPropertyChanged("ElevationChangeMeters"); }
        }

        public float TotalCalories
        {
            get { return totalCalories; }
            set { totalCalories = value; OnPropertyChanged("TotalCalories"); }
        }

        public float AverageHeartRatePerMinute
        {
            get { return averageHeartRatePerMinute; }
            set { averageHeartRatePerMinute = value; OnPropertyChanged("AverageHeartRatePerMinute"); }
        }

        public float MaximumHeartRatePerMinute
        {
            get { return maximumHeartRatePerMinute; }
            set { maximumHeartRatePerMinute = value; OnPropertyChanged("MaximumHeartRatePerMinute"); }
        }

        public float AverageCadencePerMinute
        {
            get { return averageCadencePerMinute; }
            set { averageCadencePerMinute = value; OnPropertyChanged("AverageCadencePerMinute"); }
        }

        public float MaximumCadencePerMinute
        {
            get { return maximumCadencePerMinute; }
            set { maximumCadencePerMinute = value; OnPropertyChanged("MaximumCadencePerMinute"); }
        }

        public float AveragePowerWatts
        {
            get { return averagePowerWatts; }
            set { averagePowerWatts = value; OnPropertyChanged("AveragePowerWatts"); }
        }

        public float MaximumPowerWatts
        {
            get { return maximumPowerWatts; }
            set { maximumPowerWatts = value; OnPropertyChanged("MaximumPowerWatts"); }
        }

        public bool Rest
        {
            get { return rest; }
            set { rest = value; OnPropertyChanged("Rest"); }
        }

        public string Notes
        {
            get { return notes; }
            // A null note is stored as "", so Notes never returns null.
            set { notes = value ?? ""; OnPropertyChanged("Notes"); }
        }

        public ILapPoolLengths PoolLengths
        {
            get { return poolLengths; }
        }

        /// <summary>
        /// Called by the pool lengths when a length changes, so the lap reports itself changed.
        /// </summary>
        internal void OnPoolLengthsChanged()
        {
            OnPropertyChanged("PoolLengths");
        }

        /// <summary>
        /// With no subscribers the write is silent; otherwise the lap itself is the sender.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// One length of a pool swim inside a lap.
    /// </summary>
    internal class PoolLengthInfo : IPoolLengthInfo, INotifyPropertyChanged
    {
        private DateTime startTime;
        private TimeSpan totalTime;
        /// <summary>
        /// Unlike a lap's distance, a length's distance starts at 0, not NaN, and so does its
        /// stroke count.
        /// </summary>
        private float totalDistanceMeters;
        /// <summary>
        /// Starts as Meter; the stroke type starts as the enum's zero value.
        /// </summary>
        private Length.Units distanceUnits = Length.Units.Meter;
        private int strokeCount;
        private SwimStroke.Type strokeType;

        public PoolLengthInfo(DateTime startTime, TimeSpan totalTime)
        {
            this.startTime = startTime;
            this.totalTime = totalTime;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public DateTime StartTime
        {
            get { return startTime; }
            set { startTime = value; OnPropertyChanged("StartTime"); }
        }

        public TimeSpan TotalTime
        {
            get { return totalTime; }
            set { totalTime = value; OnPropertyChanged("TotalTime"); }
        }

        public float TotalDistanceMeters
        {
            get { return totalDistanceMeters; }
            set { totalDistanceMeters = value; OnPropertyChanged("TotalDistanceMeters"); }
        }

        public Length.Units DistanceUnits
        {
            get { return distanceUnits; }
            set { distanceUnits = value; OnPropertyChanged("DistanceUnits"); }
        }

        public int StrokeCount
        {
            get { return strokeCount; }
            set { strokeCount = value; OnPropertyChanged("StrokeCount"); }
        }

        public SwimStroke.Type StrokeType
        {
            get { return strokeType; }
            set { strokeType = value; OnPropertyChanged("StrokeType"); }
        }

        /// <summary>
        /// A separate raiser from the lap's; a change to a length reaches the lap's listeners only
        /// if something forwards it.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
