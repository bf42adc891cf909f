namespace Yargis.Network
{
	/// <summary>
	/// A command key.  This goes in the first
	/// number in the message
	/// </summary>
	public enum Command
	{
		#region Pre-Game Messages

		/// <summary>
		///		<para>The client tells the server that it wants to
		///		log in.</para>
		///		<para>This is sent to the server as
		///		[LOGIN] (name) (version) (ids)</para>
		///		<para>"name" is the name of the player, and
		///		"version" is the release version of the game
		///		this player's game is running, and "ids" is the
		///		list of multiplayer-usable player IDs that this
		///		player has.</para>
		///		<para>Valid Receivers: Server</para>
		/// </summary>
		LOGIN = 1,
		/// <summary>
		///		<para>The server tells the client "yes,
		///		you can log in", plus other introductory
		///		information (like level files and client id).</para>
		///		<para>This is sent to the client as
		///		[LOGINOK] (levels) (id)</para>
		///		<para>"levels" is the list of valid level
		///		filenames that this server contains--the client
		///		has to tell the server which level it wants
		///		to play AFTER logging in, but the client can't
		///		give this command if it doesn't know the valid
		///		files on the server, hence this list. 
		///		"id" is the client-id given for this player.</para>
		///		<para>Valid Receivers: Client</para>
		/// </summary>
		LOGINOK = 2,
		/// <summary>
		///		<para>Once logged in, a player must first assure the
		///		server that it received the Login OK message and sent the ID
		///		via UDP.</para>
		///		<para>This is sent to the server as [UDPCONNECTED].</para>
		///		<para>Valid Receivers: Server</para>
		/// </summary>
		UDPCONNECTED = 3,
		/// <summary>
		/// <para>Clients and servers can send this to eachother to force
		/// disconnect the other person.</para>
		/// <para>This is sent to the server as [DISCONNECT] (reason).
		/// To the client, it is sent as [KICK] (reason)</para>
		/// <para>"reason" is the reason for the disconnect--for
		/// clients, it is usually shown as a message when the
		/// player re-appears at the main menu.</para>
		/// <para>Valid Receivers: Client &amp; Server</para>
		/// </summary>
		DISCONNECT = 4,
		/// <summary>
		/// <para>Alternate message key for KICK/DISCONNECT.</para>
		/// </summary>
		KICK = 5,
		/// <summary>
		/// <para>Carries a chat message.</para>
		/// </summary>
		CHAT = 6,
		/// <summary>
		/// <para>Sent to the server, points the message back to the
		/// sender.</para>
		/// <para>This is sent to the server as [PING] (value).</para>
		/// <para>Valid Receivers: Server</para>
		/// </summary>
		PING = 7,
		/// <summary>
		/// <para>Return command for PING</para>
		/// </summary>
		PONG = 8,
		/// <summary>
		/// <para>Alter how often entity updates can be sent between
		/// server and client.</para>
		/// <para>Valid Receivers: Server &amp; Client</para>
		/// </summary>
		SETSYNCRATE = 9,
		#endregion
		#region Player Management Messages

		/// <summary>
		///		<para>Tells the server to create a new player to associate with
		///		this client.</para>
		///		<para>This is done before starting a session.</para>
		///		<para>This is sent to the server as
		///		[PLAYERSEND] (client-ID) (ID)</para>
		///		<para>"client-ID": Client-ID from LOGINOK</para>
		///		<para>"ID": ID of the player, based on ids supported
		///		(and checksum'd)</para>
		/// </summary>
		PLAYERSEND = 50,
		/// <summary>
		/// <para>Requests to rename a player</para>
		/// <para>Valid Receivers: Clients &amp; Server</para>
		/// </summary>
		PLAYERRENAME = 51,
		/// <summary>
		///		<para>Requests the server to start a session
		///		from a session file and a player ID.</para>
		///		<para>This is sent to the server as
		///		[STARTSESSIONSEND] (sessionName) (playerID)</para>
		///		<para>"sessionName" is the virtual file name
		///		of the session this client wants to start.</para>
		///		<para>"playerID" is the ID of the player
		///		that this client wants to play as.</para>
		///		<para>Valid Receivers: Server</para>
		/// </summary>
		STARTSESSIONSEND = 52,
		/// <summary>
		/// Creates a session on both client and server.  Client-side only.
		/// </summary>
		SESSIONSEND = 53,
		/// <summary>
		/// Tells all clients to go to multiplayer menu
		/// </summary>
		GOTOMULTIPLAYER = 54,
		/// <summary>
		/// Server tells all clients that a player has joined
		/// </summary>
		PLAYERJOIN = 55,
		/// <summary>
		/// Server tells clients how to find out what all the player options are, then
		/// tells them again when they change
		/// </summary>
		PLAYEROPTIONS = 56,
		/// <summary>
		/// Server makes a level select message mandatory or denies it occurred
		/// </summary>
		LEVELSELECT = 57,
		/// <summary>
		/// Server makes known what settings are available for the level
		/// </summary>
		LEVELOPTIONS = 58,
		/// <summary>
		/// Client ack for level options
		/// </summary>
		LEVELREQUEST = 59,
		/// <summary>
		/// The numbers are the first field of every message, so changing one breaks contact with
		/// any peer built with the old value. Groups start at fixed bases: pre-game from 1, player
		/// management from 50, in-game from 100, and remote admin from 200. WEAPONFIRE2,
		/// AWARDPLAYER and SCOREBOARDUPDATE have no explicit value, so they take 119, 120 and 121
		/// by following SETLOGICVALUE at 118. Adding a member before them in the in-game block
		/// would renumber all three. The in-game block must also stay below 200, or it would
		/// collide with ADMINLOGIN. GAMESTARTING keeps 100 even though it is obsolete, so that
		/// number is not reused for a different meaning.
		/// </summary>
		LEVELSEND = 60,
		#endregion
		#region In-Game Messages

		/// <summary>
		/// <para>Obsolete.</para>
		/// </summary>
		[System.Obsolete("No longer used.")]
		GAMESTARTING = 100,
		/// <summary>
		///		<para>Server tells a client to start a session as a particular player</para>
		///		<para>This is sent to the client as
		///		[STARTSESSION] (player) (initialId)</para>
		///		<para>"player" is the JSONed string representation of the
		///		player, it should serialize to the same ID supplied earlier.</para>
		///		<para>"initialId" is the ID to start at for the server.</para>
		/// </summary>
		STARTSESSION = 101,
		/// <summary>
		///		<para>Server tells clients about an updated entity</para>
		///		<para>This is sent to all clients as
		///		[ENTITYUPDATE] (gameTime) (interpolateOperation) (entityCount) {[ID (IDNumber)][D (BinaryData)]}...</para>
		///		<para>Valid Receivers: Client</para>
		/// </summary>
		ENTITYUPDATE = 102,
		/// <summary>
		/// <para>Player spawned...auto-respawns, too</para>
		/// <para>Messages: To client, to server about a spawn</para>
		/// </summary>
		PLAYERSPAWN = 103,
		/// <summary>
		///		<para>Used to fire a gun.  Can be either a client->server
		///		message or vice versa.</para>
		///		<para>For client->server messages:</para>
		///		<para>[WEAPONFIRE] (weaponFireData)</para>
		///		<para>weaponFireData is the JSON-stringified representation of the fired weapon's data</para>
		///		<para>For server->client:</para>
		///		<para>[WEAPONFIRE] (playerID) (weaponFireData)</para>
		///		<para>playerID is weaponFireData.FireFromEntityOriginID, and doesn't need to be parsed</para>
		///		<para>Valid Receivers: Client and Server</para>
		/// </summary>
		WEAPONFIRE = 104,
		/// <summary>
		/// <para>Used to toggle a specific component on or off in an entity</para>
		/// <para>For client->server messages:</para>
		/// <para>[COMPONENTCHANGE] (entityID) (value) &lt;OPTIONAL[index]&gt;</para>
		/// <para>For server->client messages:</para>
		/// <para>[COMPONENTCHANGE] (playerID) (entityID) (value) &lt;OPTIONAL[index]&gt;</para>
		/// <para>Valid Receivers: Client and Server</para>
		/// </summary>
		COMPONENTCHANGE = 105,
		/// <summary>
		/// <para>Kills a specific entity, on the server</para>
		/// <para>Command comes first to orphaned entities (projectiles, etc) but can come at any time</para>
		/// <para>For client->server messages:</para>
		/// <para>[ENTITYDEATH] (entityID) &lt;OPTIONAL[true/false for orphan entities]&gt;</para>
		/// <para>For server->client messages:</para>
		/// <para>[ENTITYDEATH] (playerID) (entityID) &lt;OPTIONAL[true/false for orphan entities]&gt;</para>
		/// <para>Valid Receivers: Client &amp; Server</para>
		/// </summary>
		ENTITYDEATH = 106,
		/// <summary>
		/// <para>Encodes a Start Round message, from server to client</para>
		/// </summary>
		STARTROUND = 107,
		/// <summary>
		/// <para>Encodes an End Round message, from server to client</para>
		/// </summary>
		ENDROUND = 108,
		/// <summary>
		/// <para>Encodes an End Session Message, from server to client</para>
		/// </summary>
		ENDSESSION = 109,
		/// <summary>
		/// <para>Encodes a Score Change message for point levels</para>
		/// </summary>
		SCORECHANGE = 110,
		/// <summary>
		/// <para>encodes a pickup message</para>
		/// </summary>
		PICKUP = 111,
		/// <summary>
		/// <para>encodes a slot activation</para>
		/// </summary>
		SLOTACTIVATE = 112,
		/// <summary>
		/// <para>encodes a new entity by a server to a client</para>
		/// </summary>
		NEWENTITY = 113,
		/// <summary>
		///		<para>Encodes a timed center text message, from server to all clients.</para>
		///		<para>Valid Receivers: Client</para>
		/// </summary>
		DRAWTIMEDCENTERTEXT = 114,
		/// <summary>
		/// <para>Encodes a player or entity teleport message</para>
		/// </summary>
		ENTITYTELEPORT = 115,
		/// <summary>
		///		<para>Server tells client to make a new pickup entity for them</para>
		///		<para>Valid Receivers: Client</para>
		/// </summary>
		PICKUPCREATE = 116,
		/// <summary>
		/// Server tells the clients to set the time limit directly instead of changing it
		/// </summary>
		SETTIMELIMIT = 117,
		/// <summary>
		/// Server tells the client to set the logic value on a specific entity
		/// </summary>
		SETLOGICVALUE = 118,
		/// <summary>
		/// <para>Used to fire a gun.  Can be either a client->server
		///		message or vice versa.</para>
		///		<para>For client->server messages:</para>
		///		<para>[WEAPONFIRE2] (weaponFireData)</para>
		///		<para>weaponFireData is the JSON-stringified representation of the fired weapon's data</para>
		///		<para>For server->client:</para>
		///		<para>[WEAPONFIRE2] (playerID) (weaponFireData)</para>
		///		<para>playerID is weaponFireData.FireFromEntityOriginID, and doesn't need to be parsed</para>
		///		<para>Valid Receivers: Client and Server</para>
		/// </summary>
		WEAPONFIRE2,
		/// <summary>
		/// Sent by the scorekeeper/Awards component to a client, to point out a victory
		/// </summary>
		AWARDPLAYER,
		/// <summary>
		/// Sent by the scorekeeper object to clients, to let them know the scores changed
		/// </summary>
		SCOREBOARDUPDATE,
		#endregion
		#region Remote Admin Messages

		/// <summary>
		///		Used for remote admin login.
		/// </summary>
		ADMINLOGIN = 200,
		/// <summary>
		///		Telling remote admin logins they're valid
		/// </summary>
		ADMINOK = 201,
		/// <summary>
		///		Telling remote admin logins they're wrong
		/// </summary>
		ADMINDENIED = 202,
		/// <summary>
		///		For a command from the admin to the server
		/// </summary>
		ADMINREMOTE = 203,
		/// <summary>
		///		For a message from the admin to the clients
		/// </summary>
		ADMINMESSAGE = 204,
		/// <summary>
		///		For a command to change the level from the admin to the server.
		/// </summary>
		ADMINCHANGELEVEL = 205,
		/// <summary>
		///		Sends a list of banned IPs from the server to the admin.
		/// </summary>
		ADMINLISTIPS = 206,
		/// <summary>
		///		Commands the server to ban an IP.
		/// </summary>
		ADMINBANIP = 207,
		/// <summary>
		///		Commands the server to reload its bans from disk.
		/// </summary>
		ADMINRELOADBANS = 208
		#endregion
	}
}
