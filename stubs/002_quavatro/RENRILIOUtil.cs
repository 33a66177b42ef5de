// Stand-in: the cluster node's replication library (RENRILIOUtil.SetupNode and NodeHelper's
// result codes). It works on the state file that StubState.cs describes.
namespace quavatro {
	using System;
	using System.Collections.Generic;

	public static class NodeHelper {
		public const int ERR_SUCCESS = 0;
		public const int ERR_ACCESS_DENIED = 5;
	} // NodeHelper

	/// <summary>
	/// Carries out a node action; the codes are CredentialUpdateDaemon's constants.
	/// </summary>
	public static class RENRILIOUtil {
		#region Node actions
		public static int SetupNode(int action) {
			Dictionary<String, String[]> state = StubState.Load();
			String[] node = state["node"];
			String[] virtualAccount = state["virtual"];
			switch ( action ) {
				case 4194304: // NODE_QUERY_ACTIVE
					return state["active"][0] == "1" ? 28674 : 28675;
				case 4096: // NODE_INSTALL_CERTHELLO
					return NodeHelper.ERR_SUCCESS;
				case 8388608: // NODE_CMP_EPB
					return node[1] == virtualAccount[1] ? 28673 : 28672;
				case 2097152: // NODE_SET_ACTIVE
					state["active"][0] = "1";
					break;
				case 8192: // NODE_SETTO_VA_PASSWORD
					SetPassword(node, virtualAccount[1]);
					break;
				case 16384: // NODE_CHANGETO_VA_PASSWORD
				case 131072: // NODE_LOCAL_PWD_TO_VA
					SetPassword(virtualAccount, node[1]);
					break;
				case 262144: // NODE_LOCAL_PWD_TO_EPB
					state["epb"][0] = node[1];
					break;
				case 32768: // NODE_RESET_NODE
					SetPassword(node, Guid.NewGuid().ToString("N"));
					break;
				default: // an action the daemon never asks for
					return 87; // ERROR_INVALID_PARAMETER
			}
			return StubState.Save(state) ? NodeHelper.ERR_SUCCESS : NodeHelper.ERR_ACCESS_DENIED;
		}

		/// <summary>
		/// Gives the account (name, password, last set) the password, set now.
		/// </summary>
		private static void SetPassword(String[] account, String password) {
			account[1] = password;
			account[2] = DateTime.Now.ToString("s");
		}
		#endregion
	} // RENRILIOUtil
} // namespace quavatro
