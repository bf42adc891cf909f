using System.Collections.Generic;
using NLua;
namespace Yargis
{
	// A mod that has permanent affects on gameplay
	public abstract class YargisMod : IYargisMod
	{
		// The uniquely identifiable name of the mod
		public abstract string Name {get;}
		// The long form description of what the mod does
		public abstract string Description {get;}
		
		#region Ctors
		// Initializes mods to defaults
		protected YargisMod()
		{
			
		}
		#endregion
		#region IYargisMod Members
		// Method called to load the mod
		public virtual void Load()
		{
			
		}
		// Loads mod up to Lua
		public virtual void LoadLua(Lua lua)
		{
			
		}
		// Called to update the mod
		public virtual void Update()
		{
			
		}
		// Called to draw the mod
		public virtual void Draw()
		{
			
		}
		// Returns a collection of model paths to be preloaded before level start
		public virtual IEnumerable<string> GetModelList()
		{
			// Returns a fresh empty list so callers may enumerate or add to it without a null
			// check; override to preload models before the level starts.
			return new List<string>();
		}
		#endregion
	}
}
