// Stand-in: the domain's account database, which PasswordPolicy reads.
// It reads the state file that StubState.cs describes.
namespace quavatro {
	using System;

	/// <summary>
	/// The accounts' password last-set times and the domain's password ages.
	/// </summary>
	public static class AccountDatabase {
		#region Accounts and domain policy
		/// <summary>
		/// When the account's password was last set; null when there is no such account.
		/// </summary>
		public static DateTime? PasswordLastSet(String accountName) {
			foreach ( String[] account in StubState.Load().Values ) {
				if ( account.Length == 3 && account[0] == accountName )
					return DateTime.Parse(account[2]);
			}
			return null;
		}

		public static TimeSpan MaxPasswordAge() {
			return TimeSpan.FromDays(int.Parse(StubState.Load()["maxage"][0]));
		}

		public static TimeSpan MinPasswordAge() {
			return TimeSpan.FromDays(int.Parse(StubState.Load()["minage"][0]));
		}
		#endregion
	} // AccountDatabase
} // namespace quavatro
