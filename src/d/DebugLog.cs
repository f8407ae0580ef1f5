/*
 * Static logger. Each Log call appends the full text to a per-day file and, when isEnabled is set,
 * also stores each line in a capped in-memory list. The tagged helpers format "tag: message" and
 * pass it on only when their bit is set in actionMask. All writing happens under a lock on
 * cachedLogs, so the shared StreamWriter is used by one caller at a time. Initialize creates the
 * folder and Destroy closes the writer; the next write reopens it.
 */
namespace d
{
    public static class DebugLog
    {
		// The maximum number of cached debug log
		private const int DebugLogMaxCount = 13;

		// Current is enable logging
		public static bool isEnabled = false;

		// The debug action mask
		public static d.A actionMask = d.A.B | d.A.b;
	
		// The cached debug log list
		public static System.Collections.Generic.List<d.a> cachedLogs = new System.Collections.Generic.List<d.a>();

		private static string s_baseLogFolder = UnityEngine.Application.persistentDataPath + ta.aax.ry();
		private static string s_curLogFileName = string.Empty;
		private static System.IO.StreamWriter s_curWriter = null;
		/// <summary>
		/// Becomes false only when folder creation fails; after that, writerLog writes nothing.
		/// </summary>
		private static bool s_baseLogValid = true;


		// Current writer filepath
		public static string filePath()
		{
			// The file name is the folder string followed by an 8-digit year-month-day stamp and
			// ".log".
			return s_baseLogFolder + currentTime() + ".log";
		}

		// Current writer datetime
		public static string currentTime()
		{
			return System.DateTime.Now.ToString("yyyyMMdd");
		}

		// Initialize
		public static void Initialize()
		{
			// New folder
			if (!System.IO.Directory.Exists(s_baseLogFolder))
			{
				try
				{
					System.IO.Directory.CreateDirectory(s_baseLogFolder);
				}
				catch (System.Exception ex)
				{
					s_baseLogValid = false;
					UnityEngine.Debug.LogWarning("Create logging folder failed: " + ex.Message);
				}
			}

			// Log
			Log(d.A.a, System.DateTime.Now.ToString("hh:mm:ss") + " Created Log Foder: " + s_baseLogFolder);
		}

		// Write logging to file
		private static void writerLog(ref string logging)
		{
			// Invalid
			if (!s_baseLogValid)
			{
				return;
			}

			try
			{
				// Check file
				string tmpLogFileName = currentTime();
				// When the day stamp changes, the old writer is closed so the next line opens the
				// new day's file.
				if (!s_curLogFileName.Equals(tmpLogFileName))
				{
					s_curLogFileName = tmpLogFileName;
					if (s_curWriter != null)
					{
						s_curWriter.Close();
						s_curWriter = null;
					}
				}

				// Writer
				if (s_curWriter == null)
				{
					s_curWriter = System.IO.File.AppendText(filePath());
				}
				s_curWriter.WriteLine(logging);
				// Flushing after each line puts it on disk at once, without waiting for Destroy.
				s_curWriter.Flush();
			}
			catch (System.Exception)
			{
			}
		}


		// Destroy
		public static void Destroy()
		{
			// Takes the same lock as Log, so closing cannot overlap a write.
			lock (cachedLogs)
			{
				// Writer
				if (s_curWriter != null)
				{
					s_curWriter.Close();
					s_curWriter = null;
				}
			}
		}

		// Log
		public static void Log(d.A action, string logging)
		{
			// Lock
			lock (cachedLogs)
			{
				// GM log cache
				if (isEnabled)
				{
					// Each text line becomes its own cache entry, e.g. "a\nb" gives two entries.
					// The file still receives the text unsplit.
					string[] tmpLoggingArray = logging.Split('\n');
					foreach (string item in tmpLoggingArray)
					{
						d.a tmpNewLogging = new d.a();
						tmpNewLogging.A = action;
						tmpNewLogging.amk = item;
						cachedLogs.Add(tmpNewLogging);
						if (cachedLogs.Count > DebugLogMaxCount)
						{
							cachedLogs.RemoveAt(0);
						}
					}
				}

				// Writer
				writerLog(ref logging);
			}
		}

		// Shared log
		public static void Log(D.z tag, object log)
		{
			if ((actionMask & d.A.a) == d.A.a)
			{
				Log(d.A.a, string.Format("{0}: {1}", tag, log));
			}
		}

		public static void Warn(D.z tag, object log)
		{
			if ((actionMask & d.A.B) == d.A.B)
			{
				Log(d.A.B, string.Format("{0}: {1}", tag, log));
			}
		}

		public static void Error(D.z tag, object log)
		{
			if ((actionMask & d.A.b) == d.A.b)
			{
				Log(d.A.b, string.Format("{0}: {1}", tag, log));
			}
		}
	}
}
