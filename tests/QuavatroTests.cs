/*
 * Runs CredentialUpdateDaemon end to end. Each test writes the account state with passwords and
 * ages, starts the daemon through Initialize, then reads the state file and the Application event
 * log back to see which side's password won. The constructor gives each test instance its own
 * folder for the log and the state. It also rewrites the registry values the daemon reads: the
 * virtual server name, the domain, the computer name and the Netlogon DisablePasswordChange flag.
 * Only the registry folder is shared by the whole class, so values a test deletes or changes stay
 * in place until the next constructor rewrites them.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using quavatro;
using Xunit;

namespace Security.Tests {
	/// <summary>
	/// Runs CredentialUpdateDaemon as QuavatroService does, with Mono's registry, its file-backed
	/// event log and the stand-ins' state file in temporary folders.
	/// </summary>
	public class QuavatroTests {
		const string Parameters = @"SYSTEM\CurrentControlSet\Services\RepliStorControl\Parameters";
		const string ComputerName = @"SYSTEM\CurrentControlSet\Control\ComputerName\ComputerName";
		/// <summary>
		/// Static, so every test in the class uses the same registry folder, while the instance
		/// field below gives each test a fresh folder.
		/// </summary>
		static string registry = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
		string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

		/// <summary>
		/// A static constructor runs before the first instance constructor, so the variable is
		/// already set when SetValue first touches Registry.LocalMachine.
		/// </summary>
		static QuavatroTests() {
			// Mono reads MONO_REGISTRY_PATH once, at the first registry use.
			Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", registry);
		}
		public QuavatroTests() {
			Directory.CreateDirectory(folder);
			// The local event log is pointed at this test's folder, so Log only sees entries
			// written during this test.
			Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + folder);
			// The daemon's changes show up in this file, which is the one State writes and Read
			// parses.
			Environment.SetEnvironmentVariable("QUAVATRO_STATE", Path.Combine(folder, "state"));
			SetValue(Parameters, "Exchange Virtual Server", "EVS1");
			SetValue(Parameters, "Exchange Virtual Server Domain", "DOMAIN");
			SetValue(ComputerName, "ComputerName", "NODE1");
			// Writing 1 on every construction undoes the 0 that the equal-passwords test stores in
			// the shared registry.
			SetValue(@"SYSTEM\CurrentControlSet\Services\Netlogon\Parameters", "DisablePasswordChange", 1);
		}
		/// <summary>
		/// CreateSubKey opens the key for writing or creates it; an int such as the Netlogon flag
		/// is stored as a DWORD.
		/// </summary>
		static void SetValue(string key, string name, object value) {
			using (RegistryKey k = Registry.LocalMachine.CreateSubKey(key))
				k.SetValue(name, value);
		}
		/// <summary>
		/// Writes the state: each account's password and age in days, and the domain's ages 42 and minAge.
		/// </summary>
		void State(bool active, string nodePassword, int nodeAge, string virtualPassword, int virtualAge, int minAge = 1) {
			// Each line is words separated by single spaces; account lines are kind, name,
			// password and an "s"-format timestamp, so nodeAge 20 writes the time twenty days ago.
			File.WriteAllLines(Path.Combine(folder, "state"), new[] {
				"node NODE1 " + nodePassword + " " + DateTime.Now.AddDays(-nodeAge).ToString("s"),
				"virtual EVS1 " + virtualPassword + " " + DateTime.Now.AddDays(-virtualAge).ToString("s"),
				"epb old", "active " + (active ? 1 : 0), "maxage 42", "minage " + minAge });
		}
		/// <summary>
		/// The state line starting with key, split into words.
		/// </summary>
		string[] Read(string key) {
			// First throws if no line starts with key; for account lines word 2 is the password
			// and word 3 the timestamp, for epb and active word 1 is the value.
			return File.ReadAllLines(Path.Combine(folder, "state")).Select(l => l.Split(' ')).First(w => w[0] == key);
		}
		bool SetNow(string key) {
			// True only when the daemon rewrote the account during the test, because State never
			// writes a timestamp less than about a day old; an account written with age 10 gives
			// false.
			return DateTime.Parse(Read(key)[3]) > DateTime.Now.AddMinutes(-1);
		}
		/// <summary>
		/// The tests read the state as soon as this returns, so they rely on Initialize finishing
		/// its first check before returning.
		/// </summary>
		static CredentialUpdateDaemon Start() {
			CredentialUpdateDaemon daemon = new CredentialUpdateDaemon();
			daemon.Initialize(CredentialUpdateDaemon.CredentialType.LocalSystem);
			return daemon;
		}
		string[] Log() {
			// Entries become "EntryType: Message", for example "Information: This is the active
			// node.", which is the form the assertions compare against.
			return new EventLog("Application").Entries.Cast<EventLogEntry>().Where(e => e.Source == "quavatro")
				.Select(e => e.EntryType + ": " + e.Message).ToArray();
		}

		[Fact]
		public void StartOnTheActiveNodePushesItsPasswordToTheVirtualAccountAndTheEpb() {
			// Active node, node password 20 days old and virtual 10: the active node wins even
			// though the virtual password is newer.
			State(true, "nodepass", 20, "virtualpass", 10);
			Start();
			Assert.Equal("nodepass", Read("virtual")[2]);
			Assert.True(SetNow("virtual"));
			Assert.Equal("nodepass", Read("epb")[1]);
			Assert.Equal("nodepass", Read("node")[2]);
			string[] log = Log();
			Assert.Contains("Information: This is the active node.", log);
			Assert.Contains("Information: Initialize: calling SetupNode NODE_INSTALL_CERTHELLO returned 0 ", log);
			// The failure audit is logged because the two passwords differed when the daemon
			// started.
			Assert.Contains("FailureAudit: The credentials between the Virtual Computer EVS1 and NODE1 are not synchronized.", log);
			Assert.Contains("Information: The password of EVS1 was changed (result 0).", log);
		}
		[Fact]
		public void ANodeThatIsNotActiveTakesTheNewerVirtualPassword() {
			// Not active and the virtual password is newer (10 days against 20), so the node
			// copies it and the epb keeps "old".
			State(false, "nodepass", 20, "virtualpass", 10);
			Start();
			Assert.Equal("virtualpass", Read("node")[2]);
			Assert.True(SetNow("node"));
			Assert.Equal("old", Read("epb")[1]);
			Assert.Contains("Information: This is NOT the active node.", Log());
		}
		[Fact]
		public void ANodeThatIsNotActiveGivesItsNewerPasswordToTheVirtualAccountAndTheEpb() {
			// Ages swapped: the node's password is newer, so it goes to both the virtual account
			// and the epb.
			State(false, "nodepass", 10, "virtualpass", 20);
			Start();
			Assert.Equal("nodepass", Read("virtual")[2]);
			Assert.Equal("nodepass", Read("epb")[1]);
		}
		[Fact]
		public void EqualPasswordsMakeTheNodeActiveAndAreNotRotatedWhenTheMachineOwnsRotation() {
			// With rotation left to the machine, the node password is 50 days old against maxage
			// 42 and is still not rotated.
			SetValue(@"SYSTEM\CurrentControlSet\Services\Netlogon\Parameters", "DisablePasswordChange", 0);
			State(false, "same", 50, "same", 10);
			Start();
			Assert.Equal("1", Read("active")[1]);
			Assert.False(SetNow("node") || SetNow("virtual"));
			Assert.Contains("SuccessAudit: The credentials between the Virtual Computer EVS1 and NODE1 are synchronized.", Log());
		}
		[Fact]
		public void ADueLocalPasswordIsGivenToTheVirtualAccountWithoutTheEpb() {
			// Active with the flag at 1: the node password is 50 days old, past maxage 42, so the
			// virtual account is rewritten while the node's own timestamp stays.
			State(true, "same", 50, "same", 10);
			Start();
			Assert.True(SetNow("virtual"));
			Assert.False(SetNow("node"));
			Assert.Equal("old", Read("epb")[1]);
		}
		[Fact]
		public void ADueVirtualPasswordGetsTheLocalOneAndTheEpbToo() {
			// Here the virtual password is the one past maxage, and this time the epb is rewritten
			// too.
			State(true, "same", 10, "same", 50);
			Start();
			Assert.True(SetNow("virtual"));
			Assert.Equal("same", Read("epb")[1]);
		}
		[Fact]
		public void ADuePasswordThatNeitherMayChangeNowResetsTheNode() {
			// minAge 60 exceeds both ages (50 and 10), so neither may change now although the node
			// is past maxage 42, and a fresh password is written to all three.
			State(true, "same", 50, "same", 10, 60);
			Start();
			string password = Read("node")[2];
			Assert.NotEqual("same", password);
			Assert.Equal(password, Read("virtual")[2]);
			Assert.Equal(password, Read("epb")[1]);
			Assert.Contains("Information: CredentialUpdateDaemon::RotateCredential() NODE1 Reseting node.", Log());
		}
		[Fact]
		public void EveryTimerTickRunsTheSameCheck() {
			State(true, "same", 10, "same", 10);
			CredentialUpdateDaemon daemon = Start();
			// The virtual password is altered in the file behind the running daemon.
			File.WriteAllLines(Path.Combine(folder, "state"), File.ReadAllLines(Path.Combine(folder, "state")).Select(l => l.Replace("EVS1 same", "EVS1 changed")));
			// UpdateCredential is called the way a timer would call it, with a null sender and
			// null arguments.
			daemon.UpdateCredential(null, null);
			Assert.Equal("same", Read("virtual")[2]);
			Assert.Equal("same", Read("epb")[1]);
		}
		[Fact]
		public void AMissingRegistryValueStopsTheStartWithAQuavaTroException() {
			State(true, "same", 10, "same", 10);
			// With the domain value gone, Start must fail before touching any account.
			using (RegistryKey k = Registry.LocalMachine.OpenSubKey(Parameters, true))
				k.DeleteValue("Exchange Virtual Server Domain");
			QuavaTroException e = Assert.Throws<QuavaTroException>(() => Start());
			Assert.Contains(@"RepliStorControl\Parameters\Exchange Virtual Server Domain", e.Message);
			// The domain is restored first, so the second failure can only come from the missing
			// ComputerName.
			SetValue(Parameters, "Exchange Virtual Server Domain", "DOMAIN");
			using (RegistryKey k = Registry.LocalMachine.OpenSubKey(ComputerName, true))
				k.DeleteValue("ComputerName");
			e = Assert.Throws<QuavaTroException>(() => Start());
			Assert.Contains(@"ComputerName\ComputerName\ComputerName", e.Message);
		}
	}
}
