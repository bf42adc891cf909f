using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Yargis.Network;

namespace Yargis
{
    public static class ModLoader
    {
		public static List<Assembly> SearchAssemblies { get; private set; }

        /// <summary>
        /// Retrieves all the modding assemblies and returns them.
        /// </summary>
        public static List<IYargisMod> LoadMods()
		{
			try
			{
				// Every call replaces the list, so this and LoadModAssemblies each discard
				// assemblies gathered by the other.
				SearchAssemblies = new List<Assembly>();

				List<IYargisMod> mods = new List<IYargisMod>();

				var di = new DirectoryInfo("Mods");
				if (!di.Exists)
				{
					return mods;
				}

				foreach (var fi in di.GetFiles())
				{
					// Each file has its own try, so a DLL that fails to load or to list its types
					// is skipped and the rest still load.
					try
					{
						if (fi.Extension.Equals(".dll", StringComparison.OrdinalIgnoreCase))
						{
							Assembly assembly = Assembly.LoadFrom(fi.FullName);
							var types = assembly.GetTypes();

							foreach (var type in types)
							{
                                // One instance per type, so a type implementing several mod
                                // interfaces is registered as the same object everywhere.
                                object instance = null;
                                if (type.IsAbstract || type.IsInterface)
                                    continue;
								//Add Yargis Mods
								if (typeof(IYargisMod).IsAssignableFrom(type))
								{
                                    if (instance == null)
										instance = Activator.CreateInstance(type);
									var mod = instance as IYargisMod;
									mods.Add(mod);
								}

                                //Add network mods
                                if (typeof(INetworkMod).IsAssignableFrom(type))
                                {
									if (instance == null)
										instance = Activator.CreateInstance(type);
                                    INetworkMod mod = instance as INetworkMod;
                                    NetworkModSupport.RegisterMod(mod);
                                }

                                //Add session mods (any network mods that inherit this interface
                                //will be used to customize the session itself rather than the game)
                                if (typeof(ISessionMod).IsAssignableFrom(type))
                                {
									if (instance == null)
										instance = Activator.CreateInstance(type);
                                    ISessionMod mod = instance as ISessionMod;
                                    SessionModSupport.RegisterMod(mod);
                                }
							}

							// Reached only when every type was handled. If a constructor throws,
							// types earlier in the assembly stay registered, but the assembly is
							// not searchable.
							SearchAssemblies.Add(assembly);
						}
					}
					catch { }
				}

				return mods;
			}
			catch
			{
				return new List<IYargisMod>();
			}
        }

		public static void LoadModAssemblies()
		{
			try
			{
				SearchAssemblies = new List<Assembly>();

				var di = new DirectoryInfo("Mods");
				if (!di.Exists)
				{
					return;
				}

				foreach (var fi in di.GetFiles())
				{
					try
					{
						if (fi.Extension.Equals(".dll", StringComparison.OrdinalIgnoreCase))
						{
							Assembly assembly = Assembly.LoadFrom(fi.FullName);
							// GetTypes throws for assemblies whose types cannot load, keeping them
							// out of SearchAssemblies.
							var types = assembly.GetTypes();

							SearchAssemblies.Add(assembly);
						}
					}
					catch { }
				}
			}
			catch
			{
			}
		}

        /// <summary>
        /// We load in two stages so that we can be guaranteed that all the mods are loaded and added
        /// into the game lists, allowing mods to get certain types in their respective "Load" functions.
        /// </summary>
        public static void FinishLoadingMods(List<IYargisMod> mods)
        {
            // Load runs in list order, only after every mod has been created and registered.
            for (int i = 0; i < mods.Count; i++)
                mods[i].Load();
        }
    }
}
