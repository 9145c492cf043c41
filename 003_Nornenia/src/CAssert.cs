/*
 * Only in DEBUG builds, and only when the process is not user-interactive, a failed check logs the
 * message and a stack trace with file and line information as fatal, then breaks into any attached
 * debugger.
 */
#region Using directives

using System;
using System.Diagnostics;
using System.Security;
using log4net;
using log4net.Core;

#endregion

namespace Nornenia {
	static class CAssert {
		[Conditional("DEBUG")]
		public static void Assert(bool isTrue, string msgIfFail, ILog log) {
			if (!isTrue) {
				if (!Environment.UserInteractive) { // server? service?
					string msg = Cres._R2 + msgIfFail;
					string msgStack = new StackTrace(true).ToString();
					if (log == null) {
						log = LogManager.GetLogger(Cres._R3);
					}
					log.Fatal(msg, null);
					log.Fatal(msgStack, null);
					if (Debugger.IsAttached) {
						Debugger.Break();
					}
				}
			}
		}
	}
}
