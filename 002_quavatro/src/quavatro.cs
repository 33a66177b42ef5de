namespace quavatro {
	using System;
	using System.Diagnostics;

	/// <summary>
	/// Writes the service's entries to the Application event log under the source "quavatro".
	/// </summary>
	public static class quavatro {
		private const String Source = "quavatro";

		#region Entries
		/// <summary>
		/// A step the service takes.
		/// </summary>
		public static void LogDebugInfo(String message) {
			EventLog.WriteEntry(Source, message, EventLogEntryType.Information);
		}

		/// <summary>
		/// The result of a comparison: 0 is synchronized (a success audit), 1 is not (a failure audit).
		/// </summary>
		public static void LogDebugAudit(int result, String message) {
			EventLog.WriteEntry(Source, message, result == 0 ? EventLogEntryType.SuccessAudit : EventLogEntryType.FailureAudit);
		}

		/// <summary>
		/// A password change of the account, with the result SetupNode gave.
		/// </summary>
		public static void LogPasswordChangeEvent(int result, String account) {
			EventLog.WriteEntry(Source, String.Format("The password of {0} was changed (result {1}).", account, result), EventLogEntryType.Information);
		}

		/// <summary>
		/// A failure of a step.
		/// </summary>
		public static void LogUnknownError(String function, String step, String message) {
			EventLog.WriteEntry(Source, String.Format("{0}: {1}: {2}", function, step, message), EventLogEntryType.Error);
		}
		#endregion
	} // quavatro
} // namespace quavatro
