using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Yargis.Components;

namespace Yargis
{
    public class Physics
    {
        #region Yargis 4.0
        /// <summary>
        /// Indication of an iteration (pass) performed in collision detection.
        /// </summary>
        public int CurrentPass { get; private set; }

        /// <summary>
        /// Collisions detected by collision components, which need to be re-processed to deal with tile borders.
        /// </summary>
        private HashSet<CollisionComponent> reprocess;

        private HashSet<CollisionComponent> reprocessTemp = new HashSet<CollisionComponent>();

        /// <summary>
        /// The list of entities to examine, which may have been changed by a collision-related action.
        /// </summary>
        private HashSet<Entity> rePoll;

        /// <summary>
        /// A collection of collision component pairs that may need to be evaluated.
        /// </summary>
        private HashSet<Pair<CollisionComponent, CollisionComponent>> flagged;

        /// <summary>
        /// A collection of collisions measured by a particular delegate.
        /// </summary>
        private TupleList<float, Pair<CollisionComponent, CollisionComponent>> collisionTimes;

        /// <summary>
        /// A collection of collision component pairs that have been discarded for collision.
        /// </summary>
        private HashSet<Pair<CollisionComponent, CollisionComponent>> discarded;

        /// <summary>
        /// The collection of objects that accept gravity.
        /// </summary>
        public List<MassComponent> GravityAcceptingObjs { get; private set; }

        /// <summary>
        /// The collection of objects that produce gravity.
        /// </summary>
        public List<MassComponent> GravityProducingObjs { get; private set; }

        /// <summary>
        /// The grid used for entities that can move.
        /// </summary>
        public GridMap Grid { get; private set; }

        /// <summary>
        /// Initializes collision processing for the given level.
        /// </summary>
        /// <param name="level">The level to init collisions for.</param>
        public Physics(Level level)
        {
            // Grid bounds come from the level borders and have zero depth, so the grid is flat in
            // the XY plane.
            Grid = new GridMap(new Microsoft.Xna.Framework.BoundingBox(new Microsoft.Xna.Framework.Vector3(level.Borders.left, level.Borders.top, 0.0f), new Microsoft.Xna.Framework.Vector3(level.Borders.right, level.Borders.bottom, 0.0f)), level.GridWidth, level.GridHeight);
            reprocess = new HashSet<CollisionComponent>();
            rePoll = new HashSet<Entity>();
            GravityAcceptingObjs = new List<MassComponent>();
            GravityProducingObjs = new List<MassComponent>();
            flagged = new HashSet<Pair<CollisionComponent, CollisionComponent>>();
            collisionTimes = new TupleList<float, Pair<CollisionComponent, CollisionComponent>>(); 
            discarded = new HashSet<Pair<CollisionComponent, CollisionComponent>>();
            // Set to -1 to mark that no collision pass has run yet.
            CurrentPass = -1;
        }

        /// <summary>
        /// Calls the Apply() function of all applicable MassComponents.
        /// </summary>
        public void DoGravity()
        {
            for (int i = 0; i < GravityProducingObjs.Count; i++)
            {
                // This timer spans the whole parallel loop for each producer.
                Global.Perf.monitors["Gravity"].Start();
                MassComponent producer = GravityProducingObjs[i];
                // Apply runs on many threads at once, so it must be safe to call concurrently with
                // the same producer against different receivers.
                System.Threading.Tasks.Parallel.ForEach<MassComponent>(GravityAcceptingObjs, receiver =>
                    {
                        // An object that both produces and receives gravity is never pulled by
                        // itself.
                        if (producer == receiver)
                            return;
                        producer.Apply(receiver);
                    });
                Global.Perf.monitors["Gravity"].Stop();
            }
        }

        /// <summary>
        /// Informs the collision system that two entities may be in collision.
        /// </summary>
        /// <param name="collision">The entity whose collision components are reprocessed.</param>
        /// <param name="collidedWith">The entity it collided with, to be polled again.</param>
        public void AddAllToReprocessList(Entity collision, Entity collidedWith)
        {
            ComponentManager m = collision.Components;
            for (int i = 0; i < m.Count; i++)
            {
                CollisionComponent comp = m[i] as CollisionComponent;
                if (comp != null)
                    reprocess.Add(comp);
            }
            // collidedWith may be null; in that case only the components of collision are queued
            // for reprocessing.
            if (collidedWith != null)
                rePoll.Add(collidedWith);
        }

        /// <summary>
        /// Precomputes the collision classes of the entities in the session so that no class computation need occur
        /// during the gameplay loop.
        /// </summary>
        public static void PrecomputeCollisionClasses(EntityList ents)
        {
            if (!Global.Settings.PhysicsUseClasses)
                return;

            for (int i = 0; i < ents.Count; i++)
            {
                // Get the current entity and filters.
                Entity entA = ents[i];
                EntitySelector entACollisions = new EntitySelector();
                // An entity with any active collision component that has no filter gets no class,
                // because it may collide with anything.
                bool hasFilters = true;
                for (int j = 0; j < entA.Components.Count; j++)
                {
                    CollisionComponent collA = entA.Components[j] as CollisionComponent;
                    if (collA == null || !collA.PerformCollisions)
                        continue;
                    if (collA.Filter == null)
                    {
                        hasFilters = false;
                        break;
                    }
                    collA.Filter.User = entA;
                    entACollisions = EntitySelector.Union(entACollisions, collA.Filter);
                }
                if (hasFilters)
                {
                    // Check against all other classes.
                    int otherClass = 1;
                    // Tries classes 1, 2, and so on up to the entity count, and stops after the
                    // first class with no conflict; the for-increment runs once more after that,
                    // and the decrement below undoes it.
                    for (bool valid = false; otherClass <= ents.Count && !valid; otherClass++)
                    {
                        valid = true;
                        for (int j = 0; j < ents.Count; j++)
                        {
                            // Skip entities of other classes and pairs of immovable objects, found as a choke point.
                            Entity entB = ents[j];
                            // Pairs that are both immovable never collide, so they cannot rule out
                            // a shared class.
                            if (entB.CollisionClass != otherClass || (entB.CollisionImmovable && entA.CollisionImmovable))
                                continue;

                            // Get B's filters.
                            EntitySelector entBCollisions = new EntitySelector();
                            for (int k = 0; k < entB.Components.Count; k++)
                            {
                                CollisionComponent collB = entB.Components[k] as CollisionComponent;
                                if (collB == null || !collB.PerformCollisions)
                                    continue;
                                // B's filter is evaluated with B as its own user, as
                                // ComputeCollisionClass does.
                                collB.Filter.User = entB;
                                entBCollisions = EntitySelector.Union(entBCollisions, collB.Filter);
                            }
                            
                            // If the class matches any of A or B's filters, we don't have that class.
                            if (entACollisions.Matches(entB) || entBCollisions.Matches(entA))
                            {
                                valid = false;
                                break;
                            }
                        }
                    }
                    // Take a backstep.
                    otherClass--;
                    entA.CollisionClass = otherClass;
                }
            }
        }

        /// <summary>
        /// Computes the collision class of the given entities so that no class computation need occur
        /// during the gameplay loop.  [Warning: Always call this function when the number of entities
        /// changes.]
        /// </summary>
        /// <param name="entA">The object to compute for.</param>
        /// <param name="collA">The collision component of the object.</param>
        /// <param name="ents">The entities to compare against.</param>
        public static void ComputeCollisionClass(Entity entA, CollisionComponent collA, EntityList ents)
        {
            if (!Global.Settings.PhysicsUseClasses)
                return;
            // Without a filter the entity keeps whatever class it already has.
            if (collA.Filter == null)
                return;

            Global.Perf.monitors["ComputeCollisionClass"].Start();

            collA.Filter.User = entA;

            int otherClass = 1;
            for (bool valid = false; otherClass <= ents.Count && !valid; otherClass++)
            {
                valid = true;
                for (int j = 0; j < ents.Count; j++)
                {
                    Entity entB = ents[j];
                    if (entB.CollisionClass != otherClass)
                        continue;
                    
                    CollisionComponent collB = entB.GetComp<CollisionComponent>();
                    // Assumes every entity that already holds this class has a CollisionComponent
                    // with a non-null filter.
                    collB.Filter.User = entB;
                    if (collA.Filter.Matches(entB) || collB.Filter.Matches(entA))
                    {
                        valid = false;
                        break;
                    }
                }
            }

            // Take a back-step.
            otherClass--;

            entA.CollisionClass = otherClass;

            Global.Perf.monitors["ComputeCollisionClass"].Stop();
        }

        /// <summary>
        /// Detects and resolves collisions over repeated passes, processing flagged pairs in order of collision time.
        /// </summary>
        public void CollideAll3()
        {
            for (CurrentPass = 0; CurrentPass < Global.Settings.PhysicsMaxPasses; CurrentPass++)
            {
                // From pass 1 on, stops early once no components are waiting to be reprocessed.
                if (CurrentPass > 0 && reprocess.Count == 0)
                    break;

                Global.Perf.monitors["Collision"].Start();
                reprocessTemp.Clear();

                // Takes a snapshot of this pass's reprocess set and clears the live one, so
                // collisions during this pass queue work for the next pass only.
                reprocessTemp.UnionWith(reprocess);
                reprocess.Clear();
                rePoll.Clear();
                flagged.Clear();
                collisionTimes.Clear();
                discarded.Clear();

                // Pass 0 registers every session object in the grid; later passes register only
                // the reprocessed components.
                if (CurrentPass == 0)
                    Grid.RegisterEntities(Global.Session.Objects);
                else
                    Grid.RegisterComponents(reprocessTemp);
                var relevantSpaces = Grid.RelevantSpaces;

                // Flag all collision candidates in relevant spaces at this point.
                System.Threading.Tasks.Parallel.ForEach<GridArea>(relevantSpaces, CollideRepresentative);

                // Also flag any immovable entities that are out of the grid's bounds.
                for (int k = 0; k < Grid.OutOfBounds.Occupants.Count; k++)
                {
                    CollisionComponent collA = Grid.OutOfBounds.Occupants[k];
                    if (CurrentPass > 0 && collA.IgnoreWhenReprocessing)
                        continue;

                    if (collA.Filter != null)
                        collA.Filter.User = collA.Owner;

                    // On pass 0, or when this out-of-bounds component is itself queued, it is
                    // tested against every component; otherwise it is tested only against queued
                    // components.
                    if (CurrentPass == 0 || reprocessTemp.Contains(collA))
                    {
                        // Check against every other entity (since we're immovable)
                        for (int i = 0; i < Global.Session.Objects.Count; i++)
                        {
                            for (int j = 0; j < Global.Session.Objects[i].Components.Count; j++)
                            {
                                CollisionComponent collB = Global.Session.Objects[i].Components[j] as CollisionComponent;
                                if (collB != null)
                                    FlagCollisionCandidates(collA, collB);
                            }
                        }
                    }
                    else
                    {
                        for (int i = 0; i < Global.Session.Objects.Count; i++)
                        {
                            for (int j = 0; j < Global.Session.Objects[i].Components.Count; j++)
                            {
                                CollisionComponent collB = Global.Session.Objects[i].Components[j] as CollisionComponent;
                                if (collB != null && reprocessTemp.Contains(collB))
                                    FlagCollisionCandidates(collA, collB);
                            }
                        }
                    }
                }

                // Go through the flagged pairs in sorted order (by collision time).
                for (int i = 0; i < collisionTimes.Count; i++)
                {
                    // Get the collision data.
                    var data = collisionTimes[i];
                    Global.Perf.monitors["CollideWith"].Start();
                    if (data.Item1 == float.MaxValue)
                    {
                        Global.Perf.monitors["CollideWithMaxValue"].Start();
                        Global.Perf.monitors["CollideWithMaxValue"].Stop();
                    }
                    CollisionComponent collA = data.Item2.Item1;
                    CollisionComponent collB = data.Item2.Item2;

                    // Get the associated entities again to make sure that the entities are still in play.
                    Entity entA = collA.Owner;
                    Entity entB = collB.Owner;
                    // Skips a pair when either owner has left play or either component was queued
                    // earlier in this pass, because its stored time would be out of date.
                    if (Global.Objects.Contains(entA) && Global.Objects.Contains(entB) && !reprocess.Contains(collA) && !reprocess.Contains(collB))
                    {
                        collA.CollideWith(collB);
                    }
                    Global.Perf.monitors["CollideWith"].Stop();
                }
                Global.Perf.monitors["Collision"].Stop();
            }

            // Check whether we assumed there would be no more collisions for the tile border tests and there were still collisions.
            if (CurrentPass == Global.Settings.PhysicsMaxPasses)
            {
                Console.WriteLine("---WARNING--- Collision re-passing is too shallow for this many objects in collision.");
                foreach (var comp in reprocess)
                {
                    Console.WriteLine("--Collision component, owner: {0}, {1}", comp, comp.Owner);
                }
                Console.WriteLine("--Entity reprocess list:");
                foreach (var entity in rePoll)
                {
                    Console.WriteLine("--Entity {0}", entity);
                }
            }

            // Work still queued at the end is dropped, so the next frame starts with nothing to
            // reprocess.
            reprocess.Clear();
        }

        /// <summary>
        /// Efficient function to flag any entities that may be colliding.
        /// </summary>
        /// <param name="a">The first collision component to evaluate.</param>
        /// <param name="b">The second collision component to evaluate.</param>
        private bool FlagCollisionCandidates(CollisionComponent a, CollisionComponent b)
        {
            // Check for identical entities.  Also check for unapproved filters (so small filters aren't completely evaluated).
            Entity entA = a.Owner;
            Entity entB = b.Owner;

            // Shouldn't collid if both entities have the same non-zero class.
            if (entA.CollisionClass != 0 && entA.CollisionClass == entB.CollisionClass)
                return false;

            // Shouldn't collid if both entities are immovable.
            if (entA.CollisionImmovable && entB.CollisionImmovable)
                return false;

            bool flaggedCollision = false;

            // Record the time of collision.
            if (entA != entB)
            {
                // Don't reexamine the entity if it's already been destroyed for this pass.
                if (CurrentPass == 0 || !b.IgnoreWhenReprocessing)
                {
                    // Either (either component's filter is invalid, or that entity matches that filter).
                    if (a.Filter == null || (a.Filter.Matches(entB)))
                    {
                        // Pairs are ordered, so (a, b) and (b, a) are flagged, timed and discarded
                        // on their own.
                        var p = new Pair<CollisionComponent, CollisionComponent>(a, b);
                        bool isDiscarded;
                        lock (discarded)
                        {
                            isDiscarded = discarded.Contains(p);
                        }

                        if (!isDiscarded)
                        {
                            // The check and the later add happen under separate locks, so two
                            // threads may both pass the check and time the pair; only the one
                            // that adds it to the set puts it in the tree.
                            bool isFlagged;
                            lock (flagged)
                            {
                                isFlagged = flagged.Contains(p);
                            }
                            if (!isFlagged)
                            {
                                // Time of collision.
                                float? collisionTime = a.Intersects(b);

                                // If a collision is possible, add to the list (should be inserted in sorted time order).
                                if (collisionTime != null)
                                {
                                    lock (flagged)
                                    {
                                        // Inserted under the flagged lock so the set and the time
                                        // tree change together.
                                        if (flagged.Add(p))
                                            collisionTimes.Add(collisionTime.Value, p);
                                    }
                                    flaggedCollision = true;
                                }
                                // Otherwise, record the check as discarded so it won't get analyzed again.
                                else
                                {
                                    lock (discarded)
                                    {
                                        discarded.Add(p);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return flaggedCollision;
        }

        /// <summary>
        /// A helper function.  Flags collision candidates among the objects contained in the given grid space.
        /// </summary>
        /// <param name="area">The grid area to check.</param>
        private void CollideRepresentative(GridArea area)
        {
            {
                for (int p = 0; p < area.Occupants.Count; p++)
                {
                    var collA = area.Occupants[p];
                    if (CurrentPass > 0 && collA.IgnoreWhenReprocessing)
                        continue;

                    // Queued components, or all components on pass 0, are tested against every
                    // occupant of the cell and every out-of-bounds occupant; the others only
                    // against queued ones.
                    if (CurrentPass == 0 || reprocessTemp.Contains(collA))
                    {
                        for (int q = 0; q < area.Occupants.Count; q++)
                        {
                            var collB = area.Occupants[q];
                            FlagCollisionCandidates(collA, collB);
                        }
                        for (int q = 0; q < Grid.OutOfBounds.Occupants.Count; q++)
                        {
                            var collB = Grid.OutOfBounds.Occupants[q];
                            FlagCollisionCandidates(collA, collB);
                        }
                    }
                    else
                    {
                        for (int q = 0; q < area.Occupants.Count; q++)
                        {
                            if (reprocessTemp.Contains(area.Occupants[q]))
                                FlagCollisionCandidates(collA, area.Occupants[q]);
                        }
                        for (int q = 0; q < Grid.OutOfBounds.Occupants.Count; q++)
                        {
                            if (reprocessTemp.Contains(Grid.OutOfBounds.Occupants[q]))
                                FlagCollisionCandidates(collA, Grid.OutOfBounds.Occupants[q]);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Determines whether the given entity is colliding at the current moment.
        /// </summary>
        public bool IsColliding2(Entity entA)
        {
            // We're colliding right now if this entity's AABB intersects another entity's AABB.
            for (int i = 0; i < entA.Components.Count; i++)
            {
                CollisionComponent collA = entA.Components[i] as CollisionComponent;
                if (collA == null)
                    continue;

                bool wasColliding = false;

                // Only check one space for out-of-bound collisions.
                if (Grid.OutOfBounds.Occupants.Contains(collA))
                {
                    // An out-of-bounds component is tested against every relevant space, not only
                    // spaces that hold it.
                    wasColliding = true;
                }

                // Loop through relevant spaces.
                for (int i2 = 0; i2 < Grid.RelevantSpaces.Count; i2++)
                {
                    IGridArea currentArea = Grid.RelevantSpaces[i2];

                    // If the area contains entA's component...
                    if (wasColliding || currentArea.Occupants.Contains(collA))
                    {
                        // Loop through all other entities to see if we're colliding with anything.
                        for (int j = 0; j < currentArea.Occupants.Count; j++)
                        {
                            CollisionComponent compTested = currentArea.Occupants[j];
                            // Components of the same entity never count as a collision.
                            if (entA == compTested.Owner)
                                continue;
                            if (collA.Intersects(compTested) != null)
                                return true;
                        }
                    }
                }

                // Check out-of-bound collisions.
                for (int i2 = 0; i2 < Grid.OutOfBounds.Occupants.Count; i2++)
                {
                    CollisionComponent compTested = Grid.OutOfBounds.Occupants[i2];
                    if (entA == compTested.Owner)
                        continue;
                    if (collA.Intersects(compTested) != null)
                        return true;
                }
            }

            return false;
        }
        #endregion
    }
}
