namespace quavatro {
	using System.ServiceProcess;

	/// <summary>
	/// The NT Service that runs the CredentialUpdateDaemon.
	/// </summary>
	public class QuavatroService : ServiceBase {
		private CredentialUpdateDaemon m_daemon;

		public static void Main() {
			ServiceBase.Run(new QuavatroService());
		}

		/// <summary>
		/// mono-service reports a failed start only to syslog, so the reason goes to the event log too.
		/// </summary>
		protected override void OnStart(string[] args) {
			m_daemon = new CredentialUpdateDaemon();
			try {
				m_daemon.Initialize(CredentialUpdateDaemon.CredentialType.LocalSystem);
			} catch ( QuavaTroException e ) {
				quavatro.LogUnknownError("QuavatroService", "Start", e.Message);
				throw;
			}
		}
	} // QuavatroService
} // namespace quavatro
