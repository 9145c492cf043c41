/*
 * Times an action with a Stopwatch and logs it through log4net: the start at debug level and, on
 * Stop or Dispose, the elapsed time at info level. Each timed instance gets a hex id from a shared
 * counter and a one-line description built as an XML fragment from the info text and its
 * arguments. When neither level is enabled, no fields are set, so Stop and Dispose do nothing and
 * ToString returns a fixed text. SwLog holds a logger whose name gets a resource prefix.
 */
#region Using directives

using System;

using System.Text;
using System.IO;
using System.Diagnostics;
using System.Xml;
using System.Threading;

using log4net;

#endregion

namespace Nornenia {
	/// <summary>
	/// this class is used to log the time an action takes.
	/// The start is logged with log4net at debug level, the elapsed time at info level.
	/// </summary>
	public class NorneniaStopWatch : IDisposable {
		/// <summary>
		/// Seeded with the process id shifted into the upper 32 bits, so ids stay distinct across
		/// processes; with process id 0x1A4 the first id is 0x1A400000001, printed as
		/// "1a400000001".
		/// </summary>
		static long s_id;

		/// <summary>
		/// Fragment conformance allows several top-level elements, and the empty newline and indent
		/// settings keep the whole description on one line.
		/// </summary>
		static readonly XmlWriterSettings s_xmlSettings = new XmlWriterSettings() {
			ConformanceLevel = ConformanceLevel.Fragment,
			NewLineChars = "",
			Indent = false,
			IndentChars = "",
			NewLineHandling = NewLineHandling.None
		};

		/// <summary>
		/// Elapsed milliseconds are left-padded to this width, so 42 becomes "    42".
		/// </summary>
		const int timeLen = 6;
		const int infoLen = 25;
		/// <summary>
		/// Width of the blank run the start line passes where the stop line passes the padded time.
		/// </summary>
		const int noTimeLen = 19;

		private ILog log;
		private readonly Stopwatch watch;
		private readonly long id;
		private readonly string info;

		static NorneniaStopWatch() {
			s_id = (long)Process.GetCurrentProcess().Id << 32;
		}

		private NorneniaStopWatch(SwLog swLog, bool checkDone, string infoLog, params object[] arguments) {
			if (checkDone || swLog.Enabled()) {
				this.log = swLog.log;
				this.info = BuildString(infoLog, arguments).ToString();
				this.id = Interlocked.Increment(ref s_id);
				this.watch = Stopwatch.StartNew();
			}
		}

		private NorneniaStopWatch(ILog log4net, bool checkDone, string infoLog, params object[] arguments) {
			// The checkDone flag skips the level check when the caller has already made it.
			if (checkDone || log4net.IsInfoEnabled || log4net.IsDebugEnabled) {
				this.log = log4net;
				this.info = BuildString(infoLog, arguments).ToString();
				this.id = Interlocked.Increment(ref s_id);
				this.watch = Stopwatch.StartNew();
				LogStart();
			}
		}

		/// <summary>
		/// start the time tracking , logging will only be done if the debug or info log level is enabled for the given log.
		/// </summary>
		/// <param name="log">the log used for logging</param>
		/// <param name="info">the additional message for the logging entry</param>
		public NorneniaStopWatch(SwLog log, string info, params object[] arguments) : this(log.log, false, info, arguments) {
		}

		public NorneniaStopWatch(SwLog log, string info, object arg1) : this(log.log, false, info, new[] { arg1 }) {
		}

		public NorneniaStopWatch(SwLog log, string info, object arg1, object arg2) : this(log.log, false, info, new[] { arg1, arg2 }) {
		}

		public NorneniaStopWatch(SwLog log, string info, object arg1, object arg2, object arg3) : this(log.log, false, info, new[] { arg1, arg2, arg3 }) {
		}

		public NorneniaStopWatch(SwLog log, string info) : this(log.log, false, info) {
		}

		public NorneniaStopWatch(string name, string info, params object[] arguments) : this(GetLog(name), false, info, arguments) {
		}

		public NorneniaStopWatch(string name, string info) : this(GetLog(name), false, info) {
		}

		/// <summary>
		/// The logger is looked up again under the prefixed name, so its levels come from that
		/// prefixed logger, not from the one passed in.
		/// </summary>
		public NorneniaStopWatch(ILog log, string info, params object[] arguments) : this(GetLog(log.Logger.Name), false, info, arguments) {
		}

		public NorneniaStopWatch(ILog log, string info) : this(log, info, null) {
		}

		private static ILog GetLog(string nameOfCaller) {
			return LogManager.GetLogger(Resourcen.NorneniaStopWatch_R1 + nameOfCaller);
		}

		private static StringBuilder BuildString(string info, object[] args) {
			StringBuilder sb = new StringBuilder();
			using (XmlWriter xml = XmlWriter.Create(sb, s_xmlSettings)) {
				// Short info text is padded right to 25 characters, so "load" is followed by 21
				// spaces; a null argument is written as an empty element.
				if (info.Length < infoLen)
					info = info.PadRight(infoLen);
				xml.WriteElementString(Resourcen.NorneniaStopWatch_R2, info);
				if (args != null) {
					foreach (object arg in args) {
						xml.WriteElementString(Resourcen.NorneniaStopWatch_R3, arg == null ? string.Empty : arg.ToString());
					}
				}
			}
			return sb;
		}

		public static NorneniaStopWatch Create(SwLog log, string info, params object[] arguments) {
			// Returns null when logging is off, so callers get no instance to dispose.
			if (!log.Enabled()) {
				return null;
			}
			return new NorneniaStopWatch(log.log, true, info, arguments);
		}

		public long ElapsedMilliseconds {
			// Returns -1 when the watch was never started; after Stop the value stays fixed.
			get { return watch != null ? watch.ElapsedMilliseconds : -1; }
		}

		public override string ToString() {
			if (log != null) {
				return string.Format(Resourcen.NorneniaStopWatch_R4, watch.ElapsedMilliseconds.ToString().PadLeft(timeLen),
					id.ToString("x"), info);
			} else {
				return Resourcen.NorneniaStopWatch_R5;
			}
		}

		public void Stop() {
			if (log != null) {
				LogStop();
				// Clearing log makes later Stop or Dispose calls do nothing, so the time is logged
				// once.
				log = null;
			}
		}

		public void Dispose() {
			if (log != null) {
				LogStop();
				log = null;
				GC.SuppressFinalize(this);
			}
		}

		private void LogStart() {
			log.DebugFormat(Resourcen.NorneniaStopWatch_R6, new string(' ', noTimeLen), id.ToString("x"), info);
		}

		/// <summary>
		/// LogStop runs before log is cleared, because ToString only builds the timed text while
		/// log is set.
		/// </summary>
		private void LogStop() {
			watch.Stop();
			log.InfoFormat(Resourcen.NorneniaStopWatch_R7, ToString());
		}

		~NorneniaStopWatch() {
		}

		public class SwLog {
			public SwLog(ILog defaultLog) {
				this.log = NorneniaStopWatch.GetLog(defaultLog.Logger.Name);
			}

			public SwLog(string className) {
				this.log = NorneniaStopWatch.GetLog(className);
			}

			public SwLog(System.Type declaringType) {
				this.log = NorneniaStopWatch.GetLog(declaringType.FullName);
			}

			private SwLog(ILog defaultLog, bool addPrefix) {
				// Without the prefix the given logger is used as is.
				this.log = (addPrefix) ? NorneniaStopWatch.GetLog(defaultLog.Logger.Name) : defaultLog;
			}

			public override string ToString() {
				return this.log.Logger.Name;
			}

			public bool IsEnabledStart() {
				return this.log.IsDebugEnabled;
			}

			public bool EnabledStop() {
				return this.log.IsInfoEnabled;
			}


			public bool Enabled() {
				return this.log.IsInfoEnabled || this.log.IsDebugEnabled;
			}

			internal protected readonly ILog log;

			public static SwLog Create(ILog log, bool addPrefix) {
				return new SwLog(log, addPrefix);
			}
		}
	}
}
