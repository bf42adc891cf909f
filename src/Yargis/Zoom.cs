/*
 * Drives the camera for a game session. HandleZoom collects the focus entities with
 * GetZoomObjects, which gathers them by ID, by template and by human player ship, each passed
 * through the network filter. ComputeCameraLocation returns their mean position in XYZ and the
 * farthest distance from it in W. HandleZoom then replaces NaN results, decides whether automatic
 * zoom applies, and either derives Z from that spread with CalculatePerfectZoom or keeps the
 * current Z, writing the result into session.CurrentCameraLocation. ManualZoomChange moves Z
 * directly instead, clamped to the level's limits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Yargis.Components;

namespace Yargis
{
    // Helper class to manage level zoom
    public static class Zoom
    {
        #region Public API
        public static void HandleZoom(GameSession session)
        {
            // Calc objects focused on
            var objects = GetZoomObjects(session, session.Level.zoomFocusObjectIDs, session.Level.zoomFocusTemplates, session.Level.zoomFocusPlayerShips);
            // Calculate the new positions
            Vector4 newPosition = ComputeCameraLocation(objects);
            // Occasionally, this returns NaN so try to fix it
            if (Extensions.HasNaN(newPosition))
            {
                // An empty focus list, or one where no entity has a usable location, divides by a
                // count of zero and yields NaN XYZ. In that case the camera keeps its current X, Y
                // and Z, and W becomes the current Z only if W is NaN too.
                if (!float.IsNaN(newPosition.W))
                    newPosition = new Vector4(session.CurrentCameraLocation, newPosition.W);
                else
                    newPosition =  new Vector4(session.CurrentCameraLocation, session.CurrentCameraLocation.Z);
            }
            float spread = newPosition.W;
            // Count the number of human ships
            int humanShips = 0;
            // Counts focus entities that are the current ship of a human-controlled owner.
            for (int i = 0; i < objects.Count; i++)
            {
                if (objects[i].HasOwner)
                {
                    if (objects[i].Owner.PlayerType.IsHuman() && objects[i].Owner.CurrentShipInSession == objects[i])
                        humanShips++;
                }
            }
            // Automatic zoom applies only when not overridden by the network or the level
            if ((!Global.Network.IsClient || Global.Settings.NetZoomOverride == -1)
                && humanShips != 1 && objects.Count != 0 && !(session.Level.zoomOverride > 0))
            {
                // With spread 100 and padding 240, the zoom is tan(67.5°) × 340 ≈ 2.414 × 340 ≈
                // 820.8, raised to zoomMin if that is higher.
                const float viewAngle = 45f;
                // Calculate the zoom distance
                newPosition.Z = CalculatePerfectZoom(viewAngle, session.Level.zoomMin, session.Level.zoomMax, spread, 240f);
            }
            else
            { // Keep the current zoom
                // Reached with exactly one focused human ship, an empty focus list, a positive
                // level zoomOverride, or on a network client whose NetZoomOverride is not -1. X
                // and Y still follow the focus center.
                newPosition.Z = session.CurrentCameraLocation.Z;
            }
            // Update the camera
            session.CurrentCameraLocation = new Vector3(newPosition.X, newPosition.Y, newPosition.Z);
        }

        private static bool FilterNetLocation(Entity e)
        { // Network zoom only focuses on local entities
            // Every entity passes unless this is a network client with NetZoomFocusLocal set; in
            // that case only Local entities pass.
            return !Global.Network.IsClient || !Global.Settings.NetZoomFocusLocal
                || e.NetLocation == NetLocation.Local;
        }
        
        // Gets the zoom objects
        public static List<Entity> GetZoomObjects(GameSession session, List<Guid> objs, List<string> types, bool playerShips)
        {
            List<Entity> objects = new List<Entity>();
            // Reserves room for the ID list and the player count. Template matches are not counted
            // in this reservation.
            objects.Capacity = Math.Max(objects.Capacity,
                (playerShips  ? session.Players.Count : 0) + (objs != null ? objs.Count : 0));
            // Retreive objects by object id
            if (objs != null)
            {
                for (int i = 0; i < objs.Count; i++)
                {
                    for (int j = 0; j < session.Objects.Count; j++)
                    {
                        // The ID search does not check status. An entity matched by several IDs,
                        // or also by template or as a player ship, is added each time, and so
                        // weighs more in the average.
                        if (objs[i] == session.Objects[j].ID && FilterNetLocation(session.Objects[j]))
                            objects.Add(session.Objects[j]);
                    }
                }
            }
            // Retreive objects by template
            if (types != null)
            {
                for (int i = 0; i < types.Count; i++)
                {
                    for (int j = 0; j < session.Objects.Count; j++)
                    {
                        if (types[i] == session.Objects[j].TemplateName && session.Objects[j].status == EntityStatus.alive
                            && FilterNetLocation(session.Objects[j]))
                            objects.Add(session.Objects[j]);
                    }
                }
            }
            // Retreive playerShips
            if (playerShips)
            {
                for (int i = 0; i < session.Players.Count; i++)
                {
                    Player p = session.Players[i];
                    if (p.PlayerType.IsHuman() && p.CurrentShipInSession != null
                        && p.CurrentShipInSession.status == EntityStatus.alive &&
                        FilterNetLocation(p.CurrentShipInSession))
                        objects.Add(p.CurrentShipInSession);
                }
            }
            return objects;
        }

        // Calculates the zoom distance
        public static float CalculatePerfectZoom(float fieldOfView, float? minZ, float? maxZ, float MaxDist, float paddingDistance)
        {
            // Subtracting 90 from 180 because we have a 90 degree downward angle to the screen
            float SideAngle = 90 - (fieldOfView / 2);
            // The camera looks straight down, so the complement of half the view angle gives the
            // height at which the spread plus padding fills half the view.
            float distZ = (float)Math.Tan(MathHelper.ToRadians(SideAngle)) * (MaxDist + paddingDistance);
            // Do clamping
            if (minZ.HasValue && minZ.Value >= 0 && distZ < minZ.GetValueOrDefault() && minZ.HasValue)
            {
                // Only a lower bound is applied, and only when minZ is set and non-negative. For
                // example, 820.8 with minZ 1000 becomes 1000.
                distZ = minZ.Value;
            }
            return distZ;
        }

        // Performs the reverse of auto-zoom into a manual-zoom
        public static void ManualZoomChange(float amountToChangeZoom, GameSession session)
        {
            // The level can lock zoom, in which case user input has no effect.
            if (session.Level.zoomPreventUserChange)
                return;

            float newZ = session.CurrentCameraLocation.Z + amountToChangeZoom;
            // Each bound applies only when it is set and non-negative. Starting at 800, a change
            // of +300 with zoomMax 1000 gives 1000.
            if (session.Level.zoomMax != null && session.Level.zoomMax >= 0 && newZ > session.Level.zoomMax) newZ = (float)session.Level.zoomMax;
            if (session.Level.zoomMin != null && session.Level.zoomMin >= 0 && newZ < session.Level.zoomMin) newZ = (float)session.Level.zoomMin;

            session.CurrentCameraLocation = new Vector3(session.CurrentCameraLocation.X,
                session.CurrentCameraLocation.Y, newZ);
        }

        // Calculates the camera position and zoom for the given set of Entities
        public static Vector4 ComputeCameraLocation(List<Entity> focus)
        {
            Vector3 avgPos = Vector3.Zero;
            float maxDist = 0;
            int count = 0;
            // Calculate center Vector3
            for (int i = 0; i < focus.Count; i++)
            {
                // Entities without a WorldComponent add nothing to either the center or the
                // spread.
                var world = focus[i].GetComp<Components.WorldComponent>();
                if (world != null)
                {
                    Vector3 loc = world.Location;
                    if (loc.HasNaN() == false)
                    {
                        avgPos += loc;
                        count++; // Account for only valid objects
                    }
                }
            }
            // A count of zero turns every component into NaN, which HandleZoom detects and
            // replaces.
            avgPos /= count;
            // Calculate Maximum Vector3 variance
            for (int i = 0; i < focus.Count; i++)
            {
                // This pass also visits entities with NaN locations, but their NaN distance never
                // compares greater, so maxDist keeps a real value.
                var world = focus[i].GetComp<Components.WorldComponent>();
                if (world != null)
                {
                    float distSq = Vector3.DistanceSquared(world.Location, avgPos);
                    if (distSq > maxDist)
                        maxDist = distSq;
                }
            }
            // Squared distances are compared and the root is taken once. For entities at (0,0,0)
            // and (200,0,0), the center is (100,0,0) and W is 100.
            maxDist = (float)Math.Sqrt(maxDist);

            return new Vector4(avgPos, maxDist);
        }
        #endregion
    }
}
