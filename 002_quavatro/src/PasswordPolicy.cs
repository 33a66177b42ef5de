namespace quavatro {
	using System;
	using Microsoft.Win32;

	/// <summary>
	/// The password state of one account, read from the domain's account database.
	/// </summary>
	public class PasswordPolicy {
		private const String NetlogonKey = @"SYSTEM\CurrentControlSet\Services\Netlogon\Parameters";

		#region Fields
		/// <summary>
		/// False when the account is not found.
		/// </summary>
		public bool m_initialized;
		public DateTime m_passwordLastSet;
		/// <summary>
		/// The password's age as a percent of the domain's maximum password age.
		/// </summary>
		public int m_passwordPercentUsed;
		/// <summary>
		/// The password's age has reached the domain's minimum password age.
		/// </summary>
		public bool m_CanChangeNow;
		/// <summary>
		/// The machine does not rotate its own password (DisablePasswordChange is 1), so this service does.
		/// </summary>
		public bool m_passwordWeOwnRotation;
		#endregion

		public PasswordPolicy(String accountName) {
			DateTime? lastSet = AccountDatabase.PasswordLastSet(accountName);
			if ( lastSet == null )
				return;
			m_passwordLastSet = lastSet.Value;
			TimeSpan age = DateTime.Now - m_passwordLastSet;
			m_passwordPercentUsed = (int) (age.Ticks * 100 / AccountDatabase.MaxPasswordAge().Ticks);
			m_CanChangeNow = age >= AccountDatabase.MinPasswordAge();
			using ( RegistryKey key = Registry.LocalMachine.OpenSubKey(NetlogonKey) ) {
				m_passwordWeOwnRotation = key != null && 1.Equals(key.GetValue("DisablePasswordChange"));
			}
			m_initialized = true;
		}
	} // PasswordPolicy
} // namespace quavatro
