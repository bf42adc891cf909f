/*
 * Sets up JSON support for MonoGame/XNA value types and maps serialized assembly names at run
 * time. Register must run before serialization that depends on it. Ship is a typed view over an
 * Entity that finds its slot and AI components by name.
 */
using br=Yargis.ByteReplace;
using System;
using System.ComponentModel;
using Microsoft.Xna.Framework;
using Newtonsoft.Json;
using Yargis;
using Yargis.Components;

namespace Yargis
{
	public static class SerializationSupport
	{
		public static void Register()
		{
			// The attribute is attached through TypeDescriptor at run time because these framework
			// types cannot be annotated in source.
			TypeDescriptor.AddAttributes(typeof(Vector2), new JsonNoToStringAttribute());
			TypeDescriptor.AddAttributes(typeof(Vector3), new JsonNoToStringAttribute());
			TypeDescriptor.AddAttributes(typeof(Vector4), new JsonNoToStringAttribute());
			TypeDescriptor.AddAttributes(typeof(Quaternion), new JsonNoToStringAttribute());
			TypeDescriptor.AddAttributes(typeof(Point), new JsonNoToStringAttribute());
			TypeDescriptor.AddAttributes(typeof(Color), new JsonNoToStringAttribute());
			TypeDescriptor.AddAttributes(typeof(Rectangle), new JsonNoToStringAttribute());
			TypeDescriptor.AddAttributes(typeof(BoundingBox), new JsonNoToStringAttribute());
			TypeDescriptor.AddAttributes(typeof(BoundingSphere), new JsonNoToStringAttribute());
			TypeDescriptor.AddAttributes(typeof(Matrix), new JsonNoToStringAttribute());
			TypeDescriptor.AddAttributes(typeof(Plane), new JsonNoToStringAttribute());
			TypeDescriptor.AddAttributes(typeof(Ray), new JsonNoToStringAttribute());
			// From here on, AssemblyReplace sends assembly names to ReplaceAssemblyName.
			AssemblyReplace.Hook = ReplaceAssemblyName;
		}

		/// <summary>
		/// Only assemblyName is changed. typeName is left as it is.
		/// </summary>
		private static void ReplaceAssemblyName(ref string typeName, ref string assemblyName)
		{
			string[] array = assemblyName.Split(new char[] { ',' }, 2);
			if (array[0] == br.vc(1083427329))
			{
				// Swaps only the simple name and keeps the version, culture and token text that
				// follows it.
				assemblyName = br.vc(1083427379) + array[1];
			}
			else if (array[0] == br.vc(1083427374))
			{
				// Replaces the whole name, including the version, with the full name of the
				// assembly that defines Vector3.
				assemblyName = typeof(Vector3).Assembly.FullName;
			}
		}
	}
	public class Ship : DefaultEntity
	{
		public SlotManager Slots
		{
			get
			{
				// The component is looked up again on every access and not cached.
				return base.Object.GetComp<SlotManager>(CompNames.SLOT_MANAGER);
			}
		}

		public AIComponent AI
		{
			get
			{
				return base.Object.GetComp<AIComponent>(CompNames.AI);
			}
		}

		public Ship(Entity e)
			: base(e)
		{
		}

		public static implicit operator Entity(Ship wrap)
		{
			return wrap.Object;
		}

		/// <summary>
		/// Each conversion allocates a new wrapper around the same Entity.
		/// </summary>
		public static implicit operator Ship(Entity obj)
		{
			return new Ship(obj);
		}
	}
}
