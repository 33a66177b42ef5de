namespace quavatro {
	using System;

	/// <summary>
	/// Stops the service when its setup is missing; the message names what is missing.
	/// </summary>
	public class QuavaTroException : Exception {
		public enum ExceptionLevel {
			EX_FATAL
		}

		public QuavaTroException(ExceptionLevel level, String message) : base(message) {
		}
	} // QuavaTroException
} // namespace quavatro
