using System;
using System.Globalization;
using System.Runtime.CompilerServices;
using ZedGraph;

namespace DravoVanSoftware.SportTracks.UI.Controls.Chart
{
    /// <summary>
    /// Label settings that ZedGraph scales lack: a minimum number of decimals and a time axis whose
    /// values are seconds (shown as h:mm:ss). Kept beside the axis and applied through its
    /// ScaleFormatEvent.
    /// </summary>
    public static class AxisLabelFormats
    {
        private class Settings
        {
            public int MinimumDecimals = -1;
            public bool Time;
            public bool Hooked;
            public bool CheckZeroLever = true;
        }

        private static readonly ConditionalWeakTable<Axis, Settings> settings = new ConditionalWeakTable<Axis, Settings>();

        private static Settings For(Axis axis)
        {
            Settings s = settings.GetValue(axis, a => new Settings());
            if (!s.Hooked)
            {
                s.Hooked = true;
                axis.ScaleFormatEvent += FormatLabel;
            }
            return s;
        }

        /// <summary>
        /// Shows the axis values, in seconds, as elapsed time (h:mm:ss, or m:ss below an hour).
        /// </summary>
        public static void SetTimeAxis(this Axis axis)
        {
            axis.Type = AxisType.Linear;
            // Seconds are shown as h:mm:ss, never scaled by a power of ten.
            axis.Scale.MagAuto = false;
            axis.Scale.Mag = 0;
            For(axis).Time = true;
        }

        /// <summary>
        /// Labels show at least this many decimals.
        /// </summary>
        public static void SetMinimumDecimals(this Axis axis, int decimals)
        {
            For(axis).MinimumDecimals = decimals;
        }

        /// <summary>
        /// With false, fitting the axis to its data never stretches it down (or up) to zero.
        /// </summary>
        public static void SetCheckZeroLever(this Axis axis, bool check)
        {
            For(axis).CheckZeroLever = check;
        }

        /// <summary>
        /// Whether fitting the axis may stretch it to zero (true unless SetCheckZeroLever(false)).
        /// </summary>
        public static bool GetCheckZeroLever(this Axis axis)
        {
            Settings s;
            return !settings.TryGetValue(axis, out s) || s.CheckZeroLever;
        }

        /// <summary>
        /// Clears what SetTimeAxis, SetMinimumDecimals and SetCheckZeroLever set, before the axis is set up again.
        /// </summary>
        public static void ResetLabelFormat(this Axis axis)
        {
            Settings s = For(axis);
            if (s.Time)
                axis.Scale.MagAuto = true;
            s.Time = false;
            s.MinimumDecimals = -1;
            s.CheckZeroLever = true;
        }

        /// <summary>
        /// A value labelled as the axis labels its ticks, with at least minDecimals decimals.
        /// </summary>
        public static string MakeLabel(this Scale scale, GraphPane pane, int index, double value, int minDecimals)
        {
            foreach (Axis axis in new Axis[] { pane.XAxis, pane.X2Axis })
                if (axis.Scale == scale)
                    return MakeLabel(axis, value, minDecimals);
            foreach (Axis axis in pane.YAxisList)
                if (axis.Scale == scale)
                    return MakeLabel(axis, value, minDecimals);
            foreach (Axis axis in pane.Y2AxisList)
                if (axis.Scale == scale)
                    return MakeLabel(axis, value, minDecimals);
            return FormatNumber(value, minDecimals);
        }

        private static string MakeLabel(Axis axis, double value, int minDecimals)
        {
            Settings s;
            if (settings.TryGetValue(axis, out s))
            {
                if (s.Time)
                    return FormatTime(value);
                minDecimals = Math.Max(minDecimals, s.MinimumDecimals);
            }
            return FormatNumber(value, minDecimals);
        }

        private static string FormatLabel(GraphPane pane, Axis axis, double value, int index)
        {
            Settings s;
            if (!settings.TryGetValue(axis, out s))
                return null;
            if (s.Time)
                return FormatTime(value);
            if (s.MinimumDecimals >= 0)
            {
                // The tick step decides how many decimals are needed; never fewer than the minimum.
                int stepDecimals = 0;
                double step = axis.Scale.MajorStep;
                while (stepDecimals < 6 && step > 0 && Math.Abs(step * Math.Pow(10, stepDecimals) - Math.Round(step * Math.Pow(10, stepDecimals))) > 1e-6)
                    stepDecimals++;
                return FormatNumber(value, Math.Max(stepDecimals, s.MinimumDecimals));
            }
            return null;
        }

        private static string FormatNumber(double value, int decimals)
        {
            return value.ToString("N" + Math.Max(0, decimals).ToString(CultureInfo.InvariantCulture), CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Seconds as h:mm:ss, or m:ss below an hour; negative values get a minus sign.
        /// </summary>
        public static string FormatTime(double seconds)
        {
            if (double.IsNaN(seconds) || double.IsInfinity(seconds))
                return "";
            string sign = seconds < 0 ? "-" : "";
            TimeSpan t = TimeSpan.FromSeconds(Math.Round(Math.Abs(seconds)));
            int hours = (int)t.TotalHours;
            if (hours > 0)
                return string.Format(CultureInfo.InvariantCulture, "{0}{1}:{2:00}:{3:00}", sign, hours, t.Minutes, t.Seconds);
            return string.Format(CultureInfo.InvariantCulture, "{0}{1}:{2:00}", sign, t.Minutes, t.Seconds);
        }
    }
}
