/*
 * Draws debug lines for one AI component's path finding, first each visited area of its
 * time-sliced search and then the steering path. Visited areas on the component's current path are
 * shaded from green to light green by cost. Other visited areas are shaded from white to black.
 * Steering path areas are hot pink, with the next node in cornflower blue. Nothing is drawn
 * without a session and a camera. With culling on, only areas whose box meets the camera frustum
 * are drawn.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using XEL;
using Yargis.AI;
using Yargis.Components;

namespace Yargis
{
    internal static class PathFindingDebugDraw
    {
        public static void Draw(EnhancedAIComponent component)
        {
            if (Global.Session == null || Global.Session.Camera == null)
            {
                return;
            }
            if (component != null)
            {
                TimeSlicedAStarSearch search = component.EntitySearch;
                PathFindingNode bestNode = component.CurrentPath;
                if (search != null)
                {
                    foreach (var area in search.VisitedSet.Keys)
                    {
                        if (!Global.Settings.GraphicsPerformCulling || Global.Session.Camera.Frustum.Intersects(area.Box))
                        {
                            var color = Color.Red;
                            PathFindingNode node;
                            // Path shading runs over costs 0 to 64, so a node at cost 32 sits
                            // halfway between green and light green; visited-only shading runs
                            // over costs 0 to 255.
                            if (bestNode != null && bestNode.PathContains(area, out node))
                            {
                                color = Color.Lerp(Color.Green, Color.LightGreen, node.Cost / 64f);
                            }
                            else if (search.VisitedSet.TryGetValue(area, out node))
                            {
                                color = Color.Lerp(Color.White, Color.Black, node.Cost / 255f);
                            }
                            // Red serves only as a marker for an area that got no shade, and such
                            // an area draws nothing.
                            if (color != Color.Red)
                            {
                                Draw3D.DrawLine3D(Global.Session.Camera, Global.Game.GraphicsDevice, color, area.Box.Min.ToVector2().ToVector3(),
                                    area.Box.Max.ToVector2().ToVector3());
                            }
                        }
                    }
                }
                PathNavSteering steering = component.Steering;
                if (steering != null)
                {
                    // Follows Parent links from the steering path's end node back to its root,
                    // whose Parent is null.
                    for (PathFindingNode node = steering.CurrentPath; node != null; node = node.Parent)
                    {
                        if (!Global.Settings.GraphicsPerformCulling || Global.Session.Camera.Frustum.Intersects(node.Area.Box))
                        {
                            Color color = Color.HotPink;
                            if (node == steering.NextNode)
                            {
                                color = Color.CornflowerBlue;
                            }
                            Draw3D.DrawLine3D(Global.Session.Camera, Global.Game.GraphicsDevice, color,
                                node.Area.Box.Min.ToVector2().ToVector3(), node.Area.Box.Max.ToVector2().ToVector3());
                        }
                    }
                }
            }
        }
    }
}
