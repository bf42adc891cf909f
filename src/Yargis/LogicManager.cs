using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using DPSF;
using XEL;
using System.Xml.Serialization;

namespace Yargis
{
	/// <summary>
	/// Handles flow-control in game.
	/// This is the central point which Lua scripts can affect to modify game code.
	/// </summary>
	public class LogicManager : Updater
	{
		/// <summary>
		/// Keys use the default comparer, so names are case-sensitive and a null name throws.
		/// </summary>
		private Dictionary<string, object> variables;

		public LogicManager()
		{
			Variables = new Dictionary<string, object>();
		}

		/// <summary>
		/// The variables that are stored by this LogicManager.
		/// </summary>
		public Dictionary<string, object> Variables
		{
			get { return variables; }
			// Replacing the whole dictionary with null makes every method below throw.
			set { variables = value; }
		}

		/// <summary>
		/// Returns true when the variable with the specified key name is set.
		/// </summary>
		/// <param name="name"></param>
		/// <returns></returns>
		public bool Contains(string name)
		{
			return Variables.ContainsKey(name);
		}

		/// <summary>
		/// Retrieves the value of the variable denoted by name.
		/// Null if it wasn't set.
		/// </summary>
		/// <param name="name"></param>
		/// <returns></returns>
		public object Get(string name)
		{
			// A missing name and a stored null both return null; use Contains to tell them apart.
			if (!Contains(name))
				return null;

			return Variables[name];
		}

		/// <summary>
		/// Retrieves the value of the variable denoted by name.
		/// Default value if it wasn't set before.
		/// </summary>
		/// <param name="name"></param>
		/// <returns></returns>
		public object GetDefault(string name, object def)
		{
			// A stored null is returned as null, not replaced by def.
			if (!Contains(name))
				return def;

			return Variables[name];
		}

		/// <summary>
		/// Sets the variable with key name to the specified value.
		/// </summary>
		/// <param name="name"></param>
		/// <returns></returns>
		public void Set(string name, object obj)
		{
			// Overwrites any earlier value. Storing null keeps the name set, so Contains stays
			// true.
			Variables[name] = obj;
		}

		/// <summary>
		/// Clears the value of variable name.
		/// </summary>
		/// <param name="name"></param>
		/// <returns></returns>
		public object Clear(string name)
		{
			// Returns the removed value, or null if the name was not set.
			if (Variables.ContainsKey(name))
			{
				object obj = Variables[name];
				Variables.Remove(name);

				return obj;
			}
			else
			{
				return null;
			}
		}
	}
}
