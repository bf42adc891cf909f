using System;
using PlazSharp.Network.Server;

namespace Yargis.Network
{
	/// <summary>
	/// Hook that sees every message in both directions. The Preprocess methods can block a message;
	/// the Postprocess methods only observe.
	/// </summary>
	public interface INetworkMod
	{
		string Name { get; }

		/// <summary>
		/// Messages bound for the server
		/// </summary>
		/// <param name="tcp"></param>
		/// <param name="cmd"></param>
		/// <param name="msg"></param>
		/// <returns>True if the message should be sent</returns>
		bool PreprocessClientMessage(bool tcp, Command cmd, string[] msg);

		/// <summary>
		/// Messages bound for the client
		/// </summary>
		/// <param name="client"></param>
		/// <param name="tcp"></param>
		/// <param name="cmd"></param>
		/// <param name="msg"></param>
		/// <returns>True if the message should be sent</returns>
		bool PreprocessServerMessage(IServerConnection client, bool tcp,
			Yargis.Network.Command cmd, string[] msg);

		/// <summary>
		/// Runs for client-side messages after preprocessing. It has no return value and cannot
		/// stop a message.
		/// </summary>
		void PostprocessClientMessage(bool tcp, Command cmd, string[] msg);
		void PostprocessServerMessage(IServerConnection client, bool tcp,
			Command cmd, string[] msg);
	}

	/// <summary>
	/// Storage for bans, used by the admin ban commands.
	/// </summary>
	public interface IBanProvider
	{
		void BanIP(string player, string ip, string reason, TimeSpan banLength);
		void BanName(string name, string reason, TimeSpan banLength);
		/// <summary>
		/// Returns a string rather than a bool, so a caller gets text back about the ban instead of
		/// just a yes or no.
		/// </summary>
		string IsIPBanned(string ip);
		string IsNameBanned(string name);
	}
}
