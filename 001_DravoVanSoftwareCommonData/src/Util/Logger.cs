using System;
using System.Globalization;
using System.IO;

namespace DravoVanSoftware.Common.Data
{
	/// <summary>
	/// Writes error entries to the program's log file. Each entry is one block: time, level,
	/// the logging type, the message and the exception text. Until LogFilePath is set, or when
	/// the file cannot be written, entries go to System.Diagnostics.Trace instead.
	/// </summary>
	public class Logger
	{
		private static readonly object fileLock = new object();
		private static string logFilePath;

		private readonly Type type;

		private Logger(Type type)
		{
			this.type = type;
		}

		/// <summary>
		/// Full path of the log file; entries are appended to it.
		/// </summary>
		public static string LogFilePath
		{
			get { return logFilePath; }
			set { logFilePath = value; }
		}

		/// <summary>
		/// A logger whose entries name the given type.
		/// </summary>
		public static Logger GetLogger(Type type)
		{
			return new Logger(type);
		}

		public void Error(Exception exception)
		{
			Write("ERROR", exception != null ? exception.Message : "", exception);
		}

		public void Error(string message, Exception exception)
		{
			Write("ERROR", message, exception);
		}

		private void Write(string level, string message, Exception exception)
		{
			string entry = string.Format(CultureInfo.InvariantCulture, "{0:yyyy-MM-dd HH:mm:ss.fff} {1} {2}: {3}{4}",
				DateTime.Now, level, type != null ? type.FullName : "", message,
				exception != null ? Environment.NewLine + exception : "") + Environment.NewLine;
			string path = logFilePath;
			if (!string.IsNullOrEmpty(path))
			{
				try
				{
					lock (fileLock)
						File.AppendAllText(path, entry);
					return;
				}
				catch (IOException)
				{
				}
				catch (UnauthorizedAccessException)
				{
				}
			}
			System.Diagnostics.Trace.Write(entry);
		}
	}
}
