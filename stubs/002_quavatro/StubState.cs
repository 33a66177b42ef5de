// Stand-in: the state that the stand-ins for the cluster node's replication library
// (RENRILIOUtil.cs) and the domain's account database (AccountDatabase.cs) share.
// A plain-text file named by the environment variable QUAVATRO_STATE, a line per entry:
//   node <account> <password> <last set>     the node's account (the registry's ComputerName)
//   virtual <account> <password> <last set>  the virtual server's account ("Exchange Virtual Server")
//   epb <password>                           the password stored in the EPB
//   active 1|0                               whether this node is active
//   maxage <days>, minage <days>             the domain's maximum and minimum password age
namespace quavatro {
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;

	/// <summary>
	/// Reads and writes the state file, each line keyed by its first word.
	/// </summary>
	public static class StubState {
		#region State file
		private static String Path() {
			return Environment.GetEnvironmentVariable("QUAVATRO_STATE");
		}

		public static Dictionary<String, String[]> Load() {
			return File.ReadAllLines(Path()).Select(l => l.Split(' ')).ToDictionary(w => w[0], w => w.Skip(1).ToArray());
		}

		/// <summary>
		/// False when the file can't be written.
		/// </summary>
		public static bool Save(Dictionary<String, String[]> state) {
			try {
				File.WriteAllLines(Path(), state.Select(e => e.Key + " " + String.Join(" ", e.Value)));
				return true;
			} catch ( Exception ) {
				return false;
			}
		}
		#endregion
	} // StubState
} // namespace quavatro
