using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Security.Tests {
	/// <summary>
	/// Runs the built EventLogSourceTool.exe under Mono with its file-backed event log in a
	/// temporary folder, and reads that log back.
	/// </summary>
	public class EventLogSourceToolTests {
		const string Source = "ToolTestSource";
		string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

		public EventLogSourceToolTests() {
			// For EventLog reads in this process; Run hands the same log to the tool.
			Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + folder);
		}
		int Run(params string[] args) {
			string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "EventLogSourceTool.exe");
			// Each argument quoted so "some text" arrives as one.
			ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + exe + "\" " + string.Join(" ", args.Select(a => "\"" + a + "\"")));
			info.UseShellExecute = false;
			info.EnvironmentVariables["MONO_EVENTLOG_TYPE"] = "local:" + folder;
			using (Process process = Process.Start(info)) {
				// Waiting lets the tool finish writing before the log is read.
				process.WaitForExit();
				return process.ExitCode;
			}
		}
		EventLogEntry[] Entries() {
			return new EventLog("Application").Entries.Cast<EventLogEntry>().Where(e => e.Source == Source).ToArray();
		}

		[Fact]
		public void CreateRegistersTheSourceAndDeleteRemovesIt() {
			Run(Source, "-Create");
			Assert.True(EventLog.SourceExists(Source));
			// A second create must leave the source registered.
			Run(Source, "-Create");
			Assert.True(EventLog.SourceExists(Source));
			Run(Source, "-Delete");
			Assert.False(EventLog.SourceExists(Source));
		}
		[Fact]
		public void InfoAndErrorWriteEntriesWithTheirIdAndMessage() {
			Run(Source, "-Create");
			Run(Source, "-Info", "7", "some text");
			Run(Source, "-Error", "9", "other");
			EventLogEntry[] entries = Entries();
			Assert.Equal(2, entries.Length);
			Assert.Equal(EventLogEntryType.Information, entries[0].EntryType);
			Assert.Equal(7, entries[0].InstanceId);
			Assert.Equal("some text", entries[0].Message);
			Assert.Equal(EventLogEntryType.Error, entries[1].EntryType);
			Assert.Equal(9, entries[1].InstanceId);
			Assert.Equal("other", entries[1].Message);
		}
		[Fact]
		public void ANonNumericIdOrAMissingMessageWritesNothingAndFails() {
			Assert.Equal(0, Run(Source, "-Create"));
			Assert.Equal(1, Run(Source, "-Info", "seven", "some text"));
			Assert.Equal(1, Run(Source, "-Error", "9"));
			Assert.Equal(1, Run(Source));
			Assert.Empty(Entries());
		}
	}
}
