/*
 * Serves as the base for movement controllers attached to an entity that must be a Ship. Setting
 * Owner rebuilds the World component reference. The Move helpers pass commands to GameplayHelp and
 * record each action in the Debug fields, which CommonUpdate clears at the start of every tick.
 */
using System.ComponentModel;
using Yargis.Components;

namespace Yargis.AI
{
	public abstract class Steering : ICopyable<Steering>
	{
		protected ComponentReferencer<WorldComponent> World;

		Entity _Owner;
		[Browsable(false)]
		public Entity Owner
		{
			get { return _Owner; }
			// World is rebuilt on every assignment, so Owner must be set before any subclass reads
			// World.
			set
			{
				_Owner = value;
				World = new ComponentReferencer<WorldComponent>(CompNames.WORLD, Owner);
			}
		}
		bool _ControllingRotation;
		public bool ControllingRotation
		{
			get { return _ControllingRotation; }
			set { _ControllingRotation = value; }
		}

		// debug/editor only
		protected internal bool Debug_MovedForward;
		protected internal bool Debug_MovedBackward;
		protected internal bool Debug_MovedLeft;
		protected internal bool Debug_MovedRight;
		protected internal bool Debug_Boosted;
		protected internal float Debug_Braked;

		protected Steering()
		{

		}

		/// <summary>
		/// Copies nothing, so Owner and ControllingRotation have to be set again on the copy.
		/// </summary>
		protected Steering(Steering toCopy)
		{

		}

		/// <summary>
		/// Call this first in HandleSteering, so the Debug fields describe only the current tick.
		/// </summary>
		protected void CommonUpdate()
		{
			Debug_MovedForward = false;
			Debug_MovedBackward = false;
			Debug_MovedLeft = false;
			Debug_MovedRight = false;
			Debug_Boosted = false;
			Debug_Braked = 0f;
		}

		protected void MoveBrake()
		{
			GameplayHelp.ShipBrake((Ship)Owner);
			// Full braking is recorded as 1, and the other overload records the given intensity.
			Debug_Braked = 1f;
		}

		protected void MoveBrake(float intensity)
		{
			GameplayHelp.ShipBrake((Ship)Owner, intensity);
			Debug_Braked = intensity;
		}

		protected void MoveLeft()
		{
			GameplayHelp.ShipStrafe((Ship)Owner, true);
			Debug_MovedLeft = true;
		}

		protected void MoveLeft(float intensity)
		{
			GameplayHelp.ShipStrafe((Ship)Owner, true, intensity);
			Debug_MovedLeft = true;
		}

		protected void MoveRight()
		{
			GameplayHelp.ShipStrafe((Ship)Owner, false);
			Debug_MovedRight = true;
		}

		protected void MoveRight(float intensity)
		{
			GameplayHelp.ShipStrafe((Ship)Owner, false, intensity);
			Debug_MovedRight = true;
		}

		protected void MoveForward()
		{
			GameplayHelp.ShipMove((Ship)Owner, true);
			Debug_MovedForward = true;
		}

		protected void MoveForward(float intensity)
		{
			GameplayHelp.ShipMove((Ship)Owner, true, intensity);
			Debug_MovedForward = true;
		}

		protected void MoveBackward()
		{
			GameplayHelp.ShipMove((Ship)Owner, false);
			Debug_MovedBackward = true;
		}

		protected void MoveBackward(float intensity)
		{
			GameplayHelp.ShipMove((Ship)Owner, false, intensity);
			Debug_MovedBackward = true;
		}

		protected void MoveBoost()
		{
			GameplayHelp.ShipBoost((Ship)Owner);
			Debug_Boosted = true;
		}

		public abstract void HandleSteering();

		public abstract Steering Copy();
	}
}
