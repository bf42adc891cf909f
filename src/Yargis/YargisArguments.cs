/*
 * Turns the command-line tokens given to the base ArgumentData into flags and nullable overrides,
 * which the rest of the game reads through properties. The constructor walks the base class's args
 * array once. Options that take a value read the next token and skip past it. A failure on one
 * token is swallowed and parsing goes on. ApplyLoadOverrides and ApplyGraphicsOverrides later copy
 * only the values that were actually given into Global.Game.Settings, so that object must exist
 * before they are called. ProcessNativeInstructions sets up a console and may end the process for
 * one-shot maintenance switches.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Microsoft.Xna.Framework.Graphics;

namespace Yargis
{
	public class YargisArguments : ArgumentData
	{
		// Custom
		private int? graphicWidthNull;
		/// <summary>
		/// Each nullable field stays null unless its option parsed successfully, and
		/// ApplyGraphicsOverrides then leaves the matching setting alone.
		/// </summary>
		private int? graphicHeightNull;
		private SurfaceFormat? graphicFormatNull;
		private bool? graphicFullscreenNull;
		private bool? graphicShowAllNull;
		private bool? graphicNoVsyncNull;

		/// <summary>
		/// Filled by either serverurl or serverhost/serverport; a non-blank host is what makes
		/// ShouldAutoConnect return true.
		/// </summary>
		internal string serverHost;
		internal string serverPassword;
		internal int? serverPort;

		// YargisGame reads the auto-connect values under these names.
		internal string Connect { get { return serverHost; } set { serverHost = value; } }
		/// <summary>
		/// Read-only views; the password can only come from the user-info part of a serverurl.
		/// </summary>
		internal string AutoPass { get { return serverPassword; } }
		internal int? AutoPort { get { return serverPort; } }

		// No-Switches

		private bool noLoad;
		private bool noSave;
		private bool noUpdate;
		private bool noSplash;
		private bool reach;
		private bool overrideInstance;
		private bool releaseInstance;

		// Zungswitches

		private bool firewallAdd;
		private bool firewallRemove;
		private bool gameUxAdd;
		private bool gameUxRemove;
		private bool vramPrint;
		private bool noVramCheck;
		private bool allocConsole;
		private bool attachConsole;

		// GC

		private System.Runtime.GCLatencyMode? 	gcLatency;
		private GCSwitchMode?					gcSwitchMode;

		// Debugging

		private bool dmpException;
		private bool logException;
		private bool logNetwork;

		/// <summary>
		/// An empty array leaves every flag false and every override null.
		/// </summary>
		public YargisArguments() : this(new string[0])
		{

		}

		public YargisArguments(string[] _args) : base(_args)
		{
			// Value-taking branches increment x themselves so the value token is not examined
			// again as an option.
			for (int x = 0; x < args.Length; x++)
			{
				// A missing value (args[x + 1] past the end) or an unparsable one throws before
				// x++ runs, and the empty catch drops it. With "-width abc -height 600", width
				// stays null, "abc" is then tested as an option and matches nothing, and height
				// becomes 600.
				try
				{
					if (IsArg(args[x], "width"))
					{
						graphicWidthNull = Convert.ToInt32(args[x + 1]);
						x++;
					}

					else if (IsArg(args[x], "height"))
					{
						graphicHeightNull = Convert.ToInt32(args[x + 1]);
						x++;
					}

					else if (IsArg(args[x], "format"))
					{
						// The surface format name is matched case-insensitively against the
						// SurfaceFormat enum.
						graphicFormatNull = (SurfaceFormat)Enum.Parse(typeof(SurfaceFormat), args[x + 1], true);
						x++;
					}

					else if (IsArg(args[x], "fullscreen"))
					{
						// Fullscreen and windowed write the same field, so whichever appears last
						// on the command line wins.
						graphicFullscreenNull = true;
					}

					else if (IsArg(args[x], "windowed") || IsArg(args[x], "window"))
					{
						graphicFullscreenNull = false;
					}

					else if (IsArg(args[x], "allres"))
					{
						graphicShowAllNull = true;
					}

					else if (IsArg(args[x], "reach"))
					{
						reach = true;
					}

					else if (IsArg(args[x], "novsync"))
					{
						graphicNoVsyncNull = true;
					}

					else if (IsArg(args[x], "noload"))
					{
						noLoad = true;
					}

					else if (IsArg(args[x], "nosave"))
					{
						noSave = true;
					}

					else if (IsArg(args[x], "noupdate"))
					{
						noUpdate = true;
					}

					else if (IsArg(args[x], "nosplash"))
					{
						noSplash = true;
					}

					else if (IsArg(args[x], "lang"))
					{
						// GetCultureInfo throws for an unknown culture name, which the outer catch
						// swallows, leaving GlobalCulture as it was.
						Threads.GlobalCulture = CultureInfo.GetCultureInfo(args[x + 1]);
						x++;
					}

					else if (IsArg(args[x], "nolang"))
					{
						Threads.GlobalCulture = null;
					}

					else if (IsArg(args[x], "overrideinstance"))
					{
						overrideInstance = true;
					}

					else if (IsArg(args[x], "releaseinstance"))
					{
						releaseInstance = true;
					}

					// *** Zungswitches Start ***

					else if (IsArg(args[x], "serverurl"))
					{
						try
						{
							string url = args[x + 1];
							x++;

							Uri uri = new Uri(url);

							if (uri.Scheme == "gameserver")
							{
								serverHost = uri.Host;

								// Without an explicit port, serverPort keeps whatever it already
								// held, which may be null.
								if (!uri.IsDefaultPort)
								{
									serverPort = uri.Port;
								}

								if (!string.IsNullOrEmpty(uri.UserInfo))
								{
									string[] userInfo = uri.UserInfo.Split(':');

									// User info without a colon has no second element. The
									// IndexOutOfRange goes to the catch below, which clears host,
									// port and password together.
									serverPassword = userInfo[1];
								}
							}
						}
						catch
						{
							Console.Error.WriteLine("Invalid $URL for SERVERURL command line argument");

							serverHost = null;
							serverPort = null;
							serverPassword = null;
						}

						// Breaks out of the for loop whether or not the URL parsed, so no token
						// after the serverurl value is processed.
						break;
					}
					else if (IsArg(args[x], "serverhost"))
					{
						serverHost = args[x + 1];
						x++;
					}
					else if (IsArg(args[x], "serverport"))
					{
						// int.Parse throws on a non-numeric port; the outer catch keeps any
						// earlier serverPort.
						serverPort = int.Parse(args[x + 1]);
						x++;
					}
					else if (IsArg(args[x], "firewalladd"))
					{
						firewallAdd = true;
					}
					else if (IsArg(args[x], "firewallremove"))
					{
						firewallRemove = true;
					}

					else if (IsArg(args[x], "gameuxadd"))
					{
						gameUxAdd = true;
					}

					else if (IsArg(args[x], "gameuxremove"))
					{
						gameUxRemove = true;
					}

					// vramprint

					else if (IsArg(args[x], "vramprint"))
					{
						vramPrint = true;
					}

					// novramcheck

					else if (IsArg(args[x], "novramcheck"))
					{
						noVramCheck = true;
					}

					else if (IsArg(args[x], "alloc"))
					{
						allocConsole = true;
					}
					else if (IsArg(args[x], "attach"))
					{
						attachConsole = true;
					}

					else if (IsArg(args[x], "gclat"))
					{
						// The value must name a System.Runtime.GCLatencyMode member, matched
						// ignoring case.
						gcLatency = (System.Runtime.GCLatencyMode)Enum.Parse(typeof(System.Runtime.GCLatencyMode), args[x + 1], true);
						x++;
					}

					// gcswitch

					else if (IsArg(args[x], "gcswitch"))
					{
						// Same parsing rule as gclat, against the GCSwitchMode enum.
						gcSwitchMode = (GCSwitchMode)Enum.Parse(typeof(GCSwitchMode), args[x + 1], true);
						x++;
					}

					// *** Zungswitches Ende ***

					// Debugging

					else if (IsArg(args[x], "dmpex"))
					{
						dmpException = true;
					}

					else if (IsArg(args[x], "logex"))
					{
						logException = true;
					}

					else if (IsArg(args[x], "lognet"))
					{
						logNetwork = true;
					}
				}
				catch
				{

				}
			}
		}

		// No-Switches

		public bool NoLoad
		{
			get
			{
				return noLoad;
			}
			private set
			{
				noLoad = value;
			}
		}

		public bool NoSave
		{
			get
			{
				return noSave;
			}
			private set
			{
				noSave = value;
			}
		}

		public bool NoUpdate
		{
			get
			{
				return noUpdate;
			}
			private set
			{
				noUpdate = value;
			}
		}

		public bool NoSplash
		{
			get
			{
				return noSplash;
			}
			private set
			{
				noSplash = value;
			}
		}

		public bool Reach
		{
			get
			{
				return reach;
			}
			private set
			{
				reach = value;
			}
		}

		public bool OverrideInstance
		{
			get
			{
				return overrideInstance;
			}
			private set
			{
				overrideInstance = value;
			}
		}

		public bool ReleaseInstance
		{
			get
			{
				return releaseInstance;
			}
			private set
			{
				releaseInstance = value;
			}
		}

		// Zungswitches

		public bool AddFirewall
		{
			get
			{
				return firewallAdd;
			}
			private set
			{
				firewallAdd = value;
			}
		}

		public bool RemoveFirewall
		{
			get
			{
				return firewallRemove;
			}
			private set
			{
				firewallRemove = value;
			}
		}

		public bool AddGameUx
		{
			get
			{
				return gameUxAdd;
			}
			private set
			{
				gameUxAdd = value;
			}
		}

		public bool RemoveGameUx
		{
			get
			{
				return gameUxRemove;
			}
			private set
			{
				gameUxRemove = value;
			}
		}

		public bool PrintVram
		{
			get
			{
				return vramPrint;
			}
			private set
			{
				vramPrint = value;
			}
		}

		public bool NoVramCheck
		{
			get
			{
				return noVramCheck;
			}
			private set
			{
				noVramCheck = value;
			}
		}

		public bool AllocConsole
		{
			get
			{
				return allocConsole;
			}
			private set
			{
				allocConsole = value;
			}
		}

		public bool AttachConsole
		{
			get
			{
				return attachConsole;
			}
			private set
			{
				attachConsole = value;
			}
		}

		/// <summary>
		/// Null when gclat was absent or its value failed to parse.
		/// </summary>
		public System.Runtime.GCLatencyMode? GCLatency
		{
			get
			{
				return gcLatency;
			}
			private set
			{
				gcLatency = value;
			}
		}

		public GCSwitchMode? GCSwitchMode
		{
			get
			{
				return gcSwitchMode;
			}
			private set
			{
				gcSwitchMode = value;
			}
		}

		// Debugging

		public bool DumpExceptions
		{
			get
			{
				return dmpException;
			}
			private set
			{
				dmpException = value;
			}
		}

		public bool LogExceptions
		{
			get
			{
				return logException;
			}
			private set
			{
				logException = value;
			}
		}

		public bool LogNetwork
		{
			get
			{
				return logNetwork;
			}
			private set
			{
				logNetwork = value;
			}
		}

		public bool ShouldAutoConnect()
		{
			// A whitespace-only host counts as absent.
			return !String.IsNullOrWhiteSpace(serverHost);
		}

		/// <summary>
		/// These overrides can only switch storage loading or saving off. Without noload/nosave the
		/// stored settings are kept.
		/// </summary>
		public void ApplyLoadOverrides()
		{
			// Overrides
			if (NoLoad)
			{
				Global.Game.Settings.loadStorage = false;
			}

			if (NoSave)
			{
				Global.Game.Settings.saveStorage = false;
			}
		}

		public void ApplyGraphicsOverrides()
		{
			if (graphicWidthNull != null)
			{
				Global.Game.Settings.GraphicsWidth = (int)graphicWidthNull;
			}

			if (graphicHeightNull != null)
			{
				Global.Game.Settings.GraphicsHeight = (int)graphicHeightNull;
			}

			if (graphicFormatNull != null)
			{
				Global.Game.Settings.GraphicsFormat = (SurfaceFormat)graphicFormatNull;
			}

			if (graphicFullscreenNull != null)
			{
				Global.Game.Settings.GraphicsFullScreen = (bool)graphicFullscreenNull;
			}

			if (graphicShowAllNull != null)
			{
				Global.Game.Settings.GraphicsShowAllResolutions = (bool)graphicShowAllNull;
			}

			// Only the presence of novsync is checked; the field is never set to false, so VSync
			// is only ever forced off here.
			if (graphicNoVsyncNull != null)
			{
				Global.Game.Settings.GraphicsVSync = false;
			}
		}

		public void ProcessNativeInstructions()
		{
			// Alloc takes precedence; attach is tried only when alloc was not requested. Native
			// failures are ignored.
			if (AllocConsole)
			{
				try
				{
					NativeMethods.AllocConsole();
				}
				catch
				{

				}
			}
			else if (AttachConsole)
			{
				try
				{
					// -1 asks Windows to attach to the parent process's console.
					NativeMethods.AttachConsole(-1);
				}
				catch
				{

				}
			}

			// Native Processing

			if (AddFirewall)
			{
				// At most one maintenance action runs, chosen in this order. The process exits
				// with that action's return value as its exit code, so nothing after this call
				// runs. Without any of these switches the method returns normally.
				Environment.Exit(Firewall.Add());
			}
			else if (RemoveFirewall)
			{
				Environment.Exit(Firewall.Remove());
			}
			else if (PrintVram)
			{
				Environment.Exit(VideoMemoryDetection.TryPrintVideoMemory());
			}
			else if (AddGameUx)
			{
				Environment.Exit(GameUx.Add());
			}
			else if (RemoveGameUx)
			{
				Environment.Exit(GameUx.Remove());
			}
		}
	}
}
