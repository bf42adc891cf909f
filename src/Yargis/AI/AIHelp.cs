using Microsoft.Xna.Framework;
using Yargis.Components;

namespace Yargis.AI
{
	/// <summary>
	/// Debug drawing of the AI, shown with the DrawAIWalk flag.
	/// </summary>
	public static class AIHelp
	{
		/// <summary>
		/// Draws in the session's camera the path the AI's steering follows, node to node up to its
		/// head (the destination), a line and a cross to the node it steers for, and a line to its
		/// target.
		/// </summary>
		public static void DrawDebugAI(EnhancedAIComponent ai)
		{
			var camera = Global.Session.Camera;
			var device = Global.Game.GraphicsDevice;
			Vector3 location = ai.Owner.GetComp<WorldComponent>().Location;

			for (PathFindingNode node = ai.Steering.CurrentPath; node != null && node.Parent != null; node = node.Parent)
				Draw3D.DrawLine3D(camera, device, Color.Yellow, node.Parent.Area.Location, node.Area.Location);

			if (ai.Steering.NextNode != null)
			{
				Draw3D.DrawLine3D(camera, device, Color.LimeGreen, location, ai.Steering.NextNode.Area.Location);
				Draw3D.DrawCross3D(camera, device, Color.LimeGreen, ai.Steering.NextNode.Area.Location, 50f);
			}

			if (ai.TargetLocation != null)
				Draw3D.DrawLine3D(camera, device, Color.Red, location, ai.TargetLocation.Value);
		}
	}
}
