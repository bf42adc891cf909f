/*
 * A component that calls a named method on a shared particle system when its entity is instanced.
 * It stores the system type, the method name and any extra arguments. GetSystem looks the system
 * up in Global.Particles by type. Activate finds the method by reflection and passes the entity's
 * world location as the first argument, a Vector3, ahead of the extras. Activation is queued
 * through the game invoker rather than run right away.
 */
using System;
using System.Reflection;
using System.ComponentModel;
using Yargis.Components;
using Microsoft.Xna.Framework;
using DPSF;

using br=Yargis.ByteReplace;

namespace Yargis
{
	[ComponentDescriptor(ComponentCategory = ComponentCategory.Graphics, FriendlyName = "Particle Activator", Description = "Stores data needed to activate a particle effect not tied to any particular object.")]
	public class ParticleActivator : DPSFComponent<IDPSFParticleSystem>
	{
		public ParticleActivator() : base()
		{
		}

		public ParticleActivator(Type psType, String method, params object[] parameters)
			: this()
		{
			SystemType = psType;
			MethodName = method;
			Parameters = parameters;
			GetSystem();
		}

		public ParticleActivator(ParticleActivator toCopy) : base(toCopy)
		{
			SystemType = toCopy.SystemType;
			MethodName = toCopy.MethodName;
			// The parameter array is shared with the source component, not cloned.
			Parameters = toCopy.Parameters;
			GetSystem();
		}

		private Type systemType;
		[Browsable(false)]
		public Type SystemType
		{
			get { return systemType; }
			set { systemType = value; }
		}

		[System.Runtime.Serialization.IgnoreDataMember]
		[EditorParticleList]
		public String Type
		{
			get 
			{
				if(SystemType == null)
					return br.vc(1083421099);
				return SystemType.ToString();
			}
			set
			{
				// The type name is looked up case-insensitively in the assembly that defines
				// ParticleTemplate. An unknown name sets SystemType to null instead of throwing.
				Type t = typeof(ParticleTemplate);
				SystemType = Assembly.GetAssembly(t).GetType(value, false, true);
			}
		}

		private String methodName;
		public String MethodName
		{
			get { return methodName; }
			set { methodName = value; }
		}

		/// <summary>
		/// Starts as an empty array, so GetParameters and GetParameterTypes work when there are no
		/// extras.
		/// </summary>
		private Object[] parameters = new Object[0];
		public Object[] Parameters
		{
			get { return parameters; }
			set { parameters = value; }
		}

		/// <summary>
		/// Stores the resolved system in System and returns it; both are null when there is no
		/// particle registry.
		/// </summary>
		public IDPSFParticleSystem GetSystem()
		{
			if(Global.Particles == null)
			{
				return System = null;
			}
			return System = Global.Particles[SystemType];
		}
		
		public void Activate()
		{
			if(System != null)
			{
				// The lookup needs the exact signature built by GetParameterTypes. If no system or
				// no matching method is found, nothing happens.
				MethodInfo info = SystemType.GetMethod(MethodName, GetParameterTypes());
				if(info != null)
				{
					info.Invoke(System, GetParameters());
				}
			}
		}

		Object[] GetParameters()
		{
			Object[] ret = new Object[Parameters.Length+1];
			ret[0] = World.Value.Location;
			for(int i=0; i<Parameters.Length; i++)
				ret[i+1] = Parameters[i];
			return ret;
		}

		/// <summary>
		/// Builds the signature that matches GetParameters: a Vector3 first, then the runtime type
		/// of each extra argument. One int extra gives (Vector3, Int32).
		/// </summary>
		Type[] GetParameterTypes()
		{
			Type[] ret = new Type[Parameters.Length+1];
			ret[0] = typeof(Vector3);
			for(int i=0; i<Parameters.Length; i++)
				ret[i+1] = Parameters[i].GetType();
			return ret;
		}
		
		public override void OnInstance()
		{
			base.OnInstance();
			// Activation is deferred through the game invoker instead of running during
			// instancing.
			Yargis.Global.Game.Invoker.Invoke(Activate);
		}

	    public override IEntityComponent Copy()
        {
            return new ParticleActivator(this);
        }
    }
}
