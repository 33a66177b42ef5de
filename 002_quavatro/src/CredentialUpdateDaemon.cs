namespace quavatro {
	using System;
	using System.Timers;
	using Microsoft.Win32;

	/// <summary>
	/// Provides an NT Service that will update the host then VA accounts at a specific time.
	/// </summary> 
	public class CredentialUpdateDaemon {
		///////////////////////////
		// Constants
		///////////////////////////
		private const int VA_CHANGE_PASSWORD = 64;
		private const int VA_VERIFY_ACCOUNT = 128;

		/// <summary>
		/// The node action codes are distinct powers of two, for example 4096 = 2^12 and 65536 =
		/// 2^16. Each one is passed alone to RENRILIOUtil.SetupNode.
		/// </summary>
		private const int NODE_INSTALL_CERTHELLO = 4096;
		private const int NODE_CHANGE_PASSWORD = 65536;
		private const int NODE_SETTO_VA_PASSWORD = 8192;
		private const int NODE_CHANGETO_VA_PASSWORD = 16384;
		private const int NODE_LOCAL_PWD_TO_VA = 131072;
		private const int NODE_LOCAL_PWD_TO_EPB = 262144;
		private const int NODE_SET_ACTIVE = 2097152;
		private const int NODE_QUERY_ACTIVE = 4194304;
		private const int NODE_CMP_EPB = 8388608;
		private const int NODE_RESET_NODE = 32768;

		/// <summary>
		/// These are result values returned by SetupNode for NODE_CMP_EPB, not actions. They must
		/// not overlap with the action codes or with the values checked as errors.
		/// </summary>
		private const int NODE_EPB_CRED_DIFF = 28672;
		private const int NODE_EPB_CRED_EQUAL = 28673;

		/// <summary>
		/// These are result values returned by SetupNode for NODE_QUERY_ACTIVE.
		/// </summary>
		private const int NODE_ACTIVE_NODE = 28674;
		private const int NODE_NOT_ACTIVE_NODE = 28675;

		private const int ERROR_ILL_FORMED_PASSWORD = 1324;
		private const int ERROR_PASSWORD_RESTRICTION = 1325;
		private const int ERROR_LOGON_FAILURE = 1326;
		private const int ERROR_PASSWORD_EXPIRED = 1330;

		private const long ThreeHours = 1000L * 60L * 60L * 3L;
		private const long TenMinutesMs = 1000L * 60L * 10L;
		private const long FifteenMinutesMs = 1000L * 60L * 15L;
		private const long FiveMinutesMs = 1000L * 60L * 5L;
		private const long ThreeMinutesMs = 1000L * 60L * 3L;

		////////////////////////////////
		// Registry Values
		////////////////////////////////
		private const String VARegKey = @"SYSTEM\CurrentControlSet\Services\RepliStorControl\Parameters";
		private const String VAAccountVal = @"Exchange Virtual Server";
		private const String VAAccountDomainVal = @"Exchange Virtual Server Domain";
		private const String CalralixComputerNameVal = "ComputerName";
		private const String NodeNameKey = @"SYSTEM\CurrentControlSet\Control\ComputerName\ComputerName";
		private const String NodeNameValue = "ComputerName";

		// RENRILIO 1.0 uses the "This Server entry to add the cluster name in the cluster environment
		// Get the local server name
		//
		private const String ISServerName = @"SYSTEM\CurrentControlSet\Services\MSExchangeIS\ParametersSystem";
		private const String ISServerNameVal = @"This Server";

		///////////////////////////
		// Class Instance Members
		///////////////////////////
		public enum CredentialType {
			VirtualAccount = 0,
			LocalSystem = 1
		}
		private int m_PwdAgeThreshold;
		private CredentialType m_type;
		private String m_accountName;
		private String m_accountVirtualName;
		private PasswordPolicy m_passwordLocalPolicy;
		private PasswordPolicy m_passwordVirtualPolicy;
		private System.Timers.Timer m_credentialTimer;

		/// <summary>
		/// This is set only in Initialize, from NODE_QUERY_ACTIVE. It decides whether a mismatch is
		/// resolved by forcing the local password onto the virtual account.
		/// </summary>
		public bool m_ActiveNode;

		//////////////////////////////
		// Private Methods
		//////////////////////////////
		private void GetNextPasswordUpdate(int iRet)
		{
			System.String sTestVar;
			sTestVar = System.String.Format("GetNextPasswordUpdate() {0}", m_accountName);
			quavatro.LogDebugInfo(sTestVar);

		}
		/// <summary>
		/// RotateCredentialOnDiff: 
		/// 
		/// This function is called when it is determined that the values of the local
		/// password and the virtual account passwords do not match.  
		/// 
		/// 1) If this server is the active node, then the virtual account
		/// credentials get changed.
		/// 2) Otherwise, compare the time of password changes of both the virtual account
		/// and the local machine.  All nodes should have the same data in the EPB; we
		/// just have to pick the most recent change.
		/// </summary>
		public void RotateCredentialOnDiff()
		{
			int iRet = 0;
			String sTestVar;

			sTestVar = System.String.Format("CredentialUpdateDaemon::RotateCredentialOnDiff() {0} Entering function.", m_accountName);
			quavatro.LogDebugInfo(sTestVar);

			int action = 0;

			//
			//	If CanChangeNow is false for both machines, and we are not the owner, we have to use
			//	the password we already got from the registry earlier because they have the latest.
			//
			if (( m_passwordLocalPolicy.m_CanChangeNow == true ) && (m_passwordVirtualPolicy.m_CanChangeNow == true ) && ( m_passwordLocalPolicy.m_passwordWeOwnRotation == true ) ){
				if ( m_passwordLocalPolicy.m_passwordPercentUsed >= m_PwdAgeThreshold ||
					m_passwordVirtualPolicy.m_passwordPercentUsed >= m_PwdAgeThreshold ){
					action = 1;
				}
			}

			// The active node always pushes its local password to the virtual account, whatever
			// the last-set times say.
			if ( m_ActiveNode )
			{
				action = 4;

				// dwLocal2VA
				sTestVar = System.String.Format("CredentialUpdateDaemon::RotateCredential() {0} dwLocal2VA since we are the active node.", m_accountName);
				quavatro.LogDebugInfo(sTestVar);
			}
			else
			{
				// which pwd to use?
				if ( m_passwordLocalPolicy.m_passwordLastSet.CompareTo(m_passwordVirtualPolicy.m_passwordLastSet) >= 0  )
				{
					action = 4;

					// dwLocal2VA
					sTestVar = System.String.Format("CredentialUpdateDaemon::RotateCredential() {0} dwLocal2VA.", m_accountName);
					quavatro.LogDebugInfo(sTestVar);

				}
				else
				{
					action = 2;
					// dwVA2Local
					sTestVar = System.String.Format("CredentialUpdateDaemon::RotateCredential() {0} dwVA2Local.", m_accountName);
					quavatro.LogDebugInfo(sTestVar);
				}
			}

			switch ( action )
			{
				// Action 2 copies the virtual account password to the local node; the local
				// password is not saved to the EPB on this path.
				case 2: // pwd=virtual

					quavatro.LogDebugInfo("RotateCredentialOnDiff: calling SetupNode- NODE_SETTO_VA_PASSWORD");
					iRet = RENRILIOUtil.SetupNode(NODE_SETTO_VA_PASSWORD);

					switch ( iRet )
					{

						case (int) NodeHelper.ERR_SUCCESS: // success
							// The password change happened. Log the event
							quavatro.LogPasswordChangeEvent(iRet, m_accountName);
							break;

						case (int) NodeHelper.ERR_ACCESS_DENIED:
							quavatro.LogUnknownError("SetupLocalNode", "Virtual Account To Local Credentials",
								"ACCESS_DENIED changing local credentials. "+
								"Please run setpermission.exe to make sure the local host and Virtual Accounts "+
								"have the proper permissions.");
							break;

						default:
							quavatro.LogUnknownError("SetupLocalNode", "Virtual Account To Local Credentials",
								"Unknown failure changing local credentials.");
							// Exit silently. The machine status will indicate to the operator
							// that there is a problem.
							break;
					}
					break;

				// Action 4 makes the virtual account use the local password and then saves it to
				// the EPB.
				case 4: // pwd=virtual

					quavatro.LogDebugInfo("RotateCredentialOnDiff: calling SetupNode- NODE_CHANGETO_VA_PASSWORD");
					iRet = RENRILIOUtil.SetupNode(NODE_CHANGETO_VA_PASSWORD);

					switch ( iRet )
					{

						case (int) NodeHelper.ERR_SUCCESS: // success
							// The password change happened. Log the event
							quavatro.LogPasswordChangeEvent(iRet, m_accountVirtualName);

							//
							//	makes u go thru the password change process completely.
							//
							iRet = RENRILIOUtil.SetupNode(NODE_LOCAL_PWD_TO_EPB);

							// Any positive return is treated as failure; zero or a negative value
							// is not reported.
							if ( iRet > 0 ){
								quavatro.LogUnknownError("SetupLocalNode", "Local Credentials to could not be written to the local Datasource.",
										"Unknown failure saving credentials.");
							}

							break;

						case (int) NodeHelper.ERR_ACCESS_DENIED:
							quavatro.LogUnknownError("SetupLocalNode", "Local Credentials To Virtual Account",
								"ACCESS_DENIED changing virtual credentials. "+
								"Please run setpermission.exe to make sure the local host and Virtual Accounts "+
								"have the proper permissions.");
							break;
						default:
							quavatro.LogUnknownError("SetupLocalNode", "Local Credentials To Virtual Account",
								"Unknown failure changing virtual credentials.");
							// Exit silently. The machine status will indicate to the operator
							// that there is a problem.
							break;
					}

					break;

				default: // Reset
					sTestVar = System.String.Format("CredentialUpdateDaemon::RotateCredential() {0} Reseting node.", m_accountName);
					quavatro.LogDebugInfo(sTestVar);

					quavatro.LogDebugInfo(sTestVar);
					iRet = RENRILIOUtil.SetupNode(NODE_RESET_NODE);
					
					// Check for success code
					if ( iRet > 0 ){
						quavatro.LogUnknownError("SetupLocalNode", "Reseting local node credentials.",
								"Unknown failure changing credentials.");
						break;
					}

					// Log success
					quavatro.LogPasswordChangeEvent(iRet, m_accountName);


					iRet = RENRILIOUtil.SetupNode(NODE_LOCAL_PWD_TO_VA);
					if ( iRet > 0 ){
						quavatro.LogUnknownError("SetupLocalNode", "Local Credentials to Virtual Account",
								"Unknown failure changing credentials.");
						break;
					}

					// Log success
					quavatro.LogPasswordChangeEvent(iRet, m_accountVirtualName);

					iRet = RENRILIOUtil.SetupNode(NODE_LOCAL_PWD_TO_EPB);
					
					if ( iRet > 0 ){
						quavatro.LogUnknownError("SetupLocalNode", "Local Credentials to could not be written to the local Datasource.",
								"Unknown failure saving credentials.");
						break;
					}

					break;
			}
		}

		/// <summary>
		/// RotateCredentialOnAge: 
		/// This method is only called when both the virtual account and host account are
		/// determined to have the same password.
		/// </summary>
		public void RotateCredentialOnAge()
		{
			int iRet = 0;
			String sTestVar;

			sTestVar = System.String.Format("CredentialUpdateDaemon::RotateCredentialOnAge() {0} Entering function.", m_accountName);
			quavatro.LogDebugInfo(sTestVar);

			int action = 0;
			//
			//	leave now if none of the accounts are ready to be rotated
			//
			if ( (m_passwordLocalPolicy.m_passwordPercentUsed < m_PwdAgeThreshold) &&
				(m_passwordVirtualPolicy.m_passwordPercentUsed < m_PwdAgeThreshold) ){
				return;
			}

			if ( m_passwordLocalPolicy.m_passwordPercentUsed >= m_PwdAgeThreshold && m_passwordLocalPolicy.m_CanChangeNow ){
				action = 2;
			}
			// This check comes after the local one, so when both passwords are due and changeable
			// the virtual branch (action 4) wins.
			if ( m_passwordVirtualPolicy.m_passwordPercentUsed >= m_PwdAgeThreshold && m_passwordVirtualPolicy.m_CanChangeNow ){
				action = 4;
			}

			// action stays 0 when a password is due but neither policy allows a change now. That
			// falls to the default branch, which resets the node.
			switch ( action )
			{
				// NODE_CHANGETO_VA_PASSWORD is used here without a following EPB write, unlike the
				// action 4 path below.
				case 2: // Change the Virtual Account Credentials to the Local
					iRet = RENRILIOUtil.SetupNode(NODE_CHANGETO_VA_PASSWORD);

					if ( iRet > 0 ){
						quavatro.LogUnknownError("SetupLocalNode", "Virtual Account To Local Credentials",
								"Unknown failure changing credentials.");
					}else{
						// Log success
						quavatro.LogPasswordChangeEvent(iRet, m_accountName);
					}

					sTestVar = System.String.Format("CredentialUpdateDaemon::RotateCredentialOnAge() {0} dwVA2Local.", m_accountName);
					quavatro.LogDebugInfo(sTestVar);

					break;

				case 4: // Change the Local Credentials to the Virtual


					// If the push to the virtual account fails, the EPB write is skipped and the
					// stored copy keeps the previous password.
					iRet = RENRILIOUtil.SetupNode(NODE_LOCAL_PWD_TO_VA);
					if ( iRet > 0 ){
						quavatro.LogUnknownError("SetupLocalNode", "Local Credentials to Virtual Account Failed",
								"Unknown failure changing credentials.");
					}else{
						// Log success
						quavatro.LogPasswordChangeEvent(iRet, m_accountVirtualName);

						iRet = RENRILIOUtil.SetupNode(NODE_LOCAL_PWD_TO_EPB);
						if ( iRet > 0 ){
							quavatro.LogUnknownError("SetupLocalNode", "Local Credentials to could not be written to the local Datasource.",
									"Unknown failure saving credentials.");
						}
					}
					sTestVar = System.String.Format("CredentialUpdateDaemon::RotateCredentialOnAge() {0} dwLocal2VA.", m_accountName);
					quavatro.LogDebugInfo(sTestVar);


					break;

				default: // reset
					sTestVar = System.String.Format("CredentialUpdateDaemon::RotateCredential() {0} Reseting node.",
						m_accountName);
					quavatro.LogDebugInfo(sTestVar);

					iRet = RENRILIOUtil.SetupNode(NODE_RESET_NODE);

					//
					// Check for success code
					//
					if ( iRet > 0 ){
						quavatro.LogUnknownError("SetupLocalNode", 
							"Reseting local node credentials.",
							"Unknown failure changing credentials.");
					}else{
						// Log success
						quavatro.LogPasswordChangeEvent(iRet, m_accountName);


						// These steps are nested so each runs only after the one before it
						// succeeded: reset the node, push the local password to the virtual
						// account, then save it to the EPB.
						iRet = RENRILIOUtil.SetupNode(NODE_LOCAL_PWD_TO_VA);
						if ( iRet > 0 ){
							quavatro.LogUnknownError("SetupLocalNode", "Local Credentials to Virtual Account",
									"Unknown failure changing credentials.");
						}else{
							//	Log success
							quavatro.LogPasswordChangeEvent(iRet, m_accountVirtualName);

							iRet = RENRILIOUtil.SetupNode(NODE_LOCAL_PWD_TO_EPB);
							if ( iRet > 0 ){
								quavatro.LogUnknownError("SetupLocalNode", "Local Credentials to could not be written to the local Datasource.",
										"Unknown failure saving credentials.");
							}
						}
					}

					sTestVar = System.String.Format("CredentialUpdateDaemon::RotateCredentialOnAge() {0} Reseting node.", m_accountName);
					quavatro.LogDebugInfo(sTestVar);

					break;
			} // switch
		}
 
		private void UpdateCredentialProc()
		{
			int iRet;
			String sTestVar;

			sTestVar = System.String.Format("CredentialUpdateDaemon::UpdateCredentialProc() {0} Entering function.", m_accountName);
			quavatro.LogDebugInfo(sTestVar);

			// Only the LocalSystem instance does the comparison and rotation; a VirtualAccount
			// instance returns here on every tick, so the virtual account is only ever changed
			// through the node actions below.
			if ( m_type == CredentialType.VirtualAccount )
				return;

			//
			//	Compare credentials in the EPB merely to see if they are equal.
			//
			iRet = RENRILIOUtil.SetupNode(NODE_CMP_EPB);

			sTestVar = System.String.Format(" UpdateCredentialProc: SetupNode NODE_CMP_EPB returned {0}  ", iRet);
			switch ( iRet )
			{
				case NODE_EPB_CRED_DIFF:  // must resolve differences
					sTestVar =
						"The credentials between the Virtual Computer " +  m_accountVirtualName +
							" and " + m_accountName + " are not synchronized.";
					quavatro.LogDebugInfo(sTestVar);
					quavatro.LogDebugAudit(1, sTestVar);
					RotateCredentialOnDiff();
					break;

				case NODE_EPB_CRED_EQUAL:  // already resolved
					sTestVar =
						"The credentials between the Virtual Computer " +  m_accountVirtualName +
							" and " + m_accountName + " are synchronized.";
					quavatro.LogDebugInfo(sTestVar);
					quavatro.LogDebugAudit(0, sTestVar);

					// Now check to see if we need to set ourself to active node.
					if ( !m_ActiveNode )
					{
						RENRILIOUtil.SetupNode(NODE_SET_ACTIVE);
					}


					//
					//	We only want to rotate the credentials if one of them is near expiration.
					//
					if ( m_passwordLocalPolicy.m_passwordWeOwnRotation == true ) {
						// With the threshold at 100, this is true once either password has used
						// its whole allowed age, for example a percent used of 100 or more.
						if ( m_passwordLocalPolicy.m_passwordPercentUsed >= m_PwdAgeThreshold ||
							m_passwordVirtualPolicy.m_passwordPercentUsed >= m_PwdAgeThreshold ){

							RotateCredentialOnAge();
						}
					}

				break;

				// Other results are only logged, and the next timer tick tries again.
				default: // just vanish, emcexch should have already written an eventlog entry.
					sTestVar = System.String.Format("CredentialUpdateDaemon::UpdateCredential() {0} returned from SetupNode().", iRet);
					quavatro.LogDebugInfo(sTestVar);
				break;
			}
		}

		//////////////////////////////
		// Public Methods
		//////////////////////////////

		/// <summary>
		/// Event that is fired when the credentials need to be checked.
		/// </summary>
		public void UpdateCredential(Object source, ElapsedEventArgs e) 
		{
			// This runs on each timer tick with the same state that Initialize set up.
			UpdateCredentialProc();
		}

		public void Initialize(CredentialType type)
		{
			m_type = type;
			RegistryKey devKey;
			Object regValue;

			String sTestVar;

			sTestVar = System.String.Format("CredentialUpdateDaemon::Initialize() {0} Entering function.", m_accountName);
			quavatro.LogDebugInfo(sTestVar);

			// The threshold is compared with m_passwordPercentUsed, so 100 means a password is
			// rotated only once it has used all of its allowed age.
			m_PwdAgeThreshold = 100;
			// Should determine which node we are.
			//
			quavatro.LogDebugInfo("Initialize: calling SetupNode NODE_QUERY_ACTIVE ");
			// The active state must be known before the first UpdateCredentialProc below, because
			// RotateCredentialOnDiff chooses its direction from m_ActiveNode.
			int iRet = RENRILIOUtil.SetupNode(NODE_QUERY_ACTIVE);

			switch ( iRet )
			{
				case NODE_ACTIVE_NODE:
					quavatro.LogDebugInfo("This is the active node.");
					m_ActiveNode = true;
					break;

				case NODE_NOT_ACTIVE_NODE:
					quavatro.LogDebugInfo("This is NOT the active node.");
					m_ActiveNode = false;
					break;

				// If the query gives an unexpected value, the node is treated as not active. It
				// then picks the newer password instead of always forcing its own.
				default:
					quavatro.LogDebugInfo("Could not determine the active node.");
					m_ActiveNode = false;
					break;
			}

			// install the exchange server certificates for certificate hello
			//
			iRet = RENRILIOUtil.SetupNode(NODE_INSTALL_CERTHELLO);
			sTestVar = System.String.Format("Initialize: calling SetupNode NODE_INSTALL_CERTHELLO returned {0} ", iRet);
			quavatro.LogDebugInfo(sTestVar);

			//
			// Get the names of the accounts that we are working with.
			//
			devKey = Registry.LocalMachine.OpenSubKey( VARegKey );
			// OpenSubKey returns null when the key is missing, and startup stops with a fatal
			// exception instead of running without account names.
			if ( devKey == null )
			{
				throw new QuavaTroException(QuavaTroException.ExceptionLevel.EX_FATAL,
					@"Cannot open the registry key SYSTEM\CurrentControlSet\Services\RepliStorControl\Parameters. "+
					"Please review your installation described in the Exchange 2003 Module 2.0 installation guide.");
			}
			regValue = devKey.GetValue( VAAccountVal );
			if ( regValue == null )
			{
				devKey.Close();
				throw new QuavaTroException(QuavaTroException.ExceptionLevel.EX_FATAL,
					"Cannot open the following registry key: \n" +
					@"\SYSTEM\CurrentControlSet\Services\RepliStorControl\Parameters\Exchange Virtual Server" + "\n" +
					"Please review your installation described in the Exchange 2003 Module 2.0 installation guide.");
			}
			m_accountVirtualName = regValue.ToString();

			// Only the presence of the domain value is required; its contents are not kept.
			regValue = devKey.GetValue( VAAccountDomainVal );
			if ( regValue == null )
			{
				devKey.Close();
				throw new QuavaTroException(QuavaTroException.ExceptionLevel.EX_FATAL,
					"Cannot open the following registry key: \n" +
					@"\SYSTEM\CurrentControlSet\Services\RepliStorControl\Parameters\Exchange Virtual Server Domain" + "\n" +
					"Please review your installation described in the Exchange 2003 Module 2.0 installation guide.");
			}
			devKey.Close();

			devKey = Registry.LocalMachine.OpenSubKey( NodeNameKey );
			if ( devKey == null )
			{
				throw new QuavaTroException(QuavaTroException.ExceptionLevel.EX_FATAL,
					@"Cannot open the registry key SYSTEM\CurrentControlSet\Control\ComputerName\ComputerName. "+
					"Please review your system configuration.");
			}
			regValue = devKey.GetValue( NodeNameValue );
			if ( regValue == null )
			{
				devKey.Close();
				throw new QuavaTroException(QuavaTroException.ExceptionLevel.EX_FATAL,
					"Cannot open the following registry key: \n" +
					@"\SYSTEM\CurrentControlSet\Control\ComputerName\ComputerName\ComputerName" + "\n" +
					"Please review your installation described in the Exchange 2003 Module 2.0 installation guide.");
			}
			m_accountName = regValue.ToString();
			devKey.Close();

			// Both policies are built after both names are read, because each PasswordPolicy is
			// created from an account name.
			m_passwordLocalPolicy = new PasswordPolicy( m_accountName );
			m_passwordVirtualPolicy = new PasswordPolicy( m_accountVirtualName );

			// The check at startup runs only when both policies report they are initialized. The
			// timer below is still started either way.
			if ( m_passwordLocalPolicy.m_initialized && m_passwordVirtualPolicy.m_initialized ) {
				UpdateCredentialProc();
			}

			m_credentialTimer = new System.Timers.Timer( FifteenMinutesMs ); // 15 minutes
			// BeginInit and EndInit group the property settings, so the handler is attached and
			// AutoReset is set before the timer is fully set up.
			m_credentialTimer.BeginInit();
			m_credentialTimer.Elapsed += new ElapsedEventHandler(this.UpdateCredential);
						m_credentialTimer.Enabled = true;
			// With AutoReset true, Elapsed fires every interval until the timer is disabled.
			// Elapsed is raised on a thread pool thread, so a pass that runs longer than fifteen
			// minutes can overlap the next one.
			m_credentialTimer.AutoReset = true;
			m_credentialTimer.EndInit();

		}
	} // CredentialUpdateDaemon
} // namespace quavatro
