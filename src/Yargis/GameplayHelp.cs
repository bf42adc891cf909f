using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using XEL;
using XEL.Input;
using Yargis.Components;
using DPSF.ParticleSystems;

namespace Yargis
{
    /// <summary>
    /// Holds helper functions for gameplay logistics
    /// </summary>
    public static class GameplayHelp
    {
        /// <summary>
        /// All rates are in radians per second; TURN_RATE is one full turn per second.
        /// </summary>
        public const float TURN_RATE = MathHelper.TwoPi;
        public const float MOUSE_TURN_RATE = 6f;
        public const float KEYBOARD_TURN_RATE = 3f;
        public const float GAMEPAD_TURN_RATE = 4f;
        /// <summary>
        /// Fraction of current speed used by ShipBrake before the intensity and low-speed changes.
        /// </summary>
        public const float BRAKE_RATE = 0.05f;

        /// <summary>
        /// Moves the specified entity
        /// </summary>
        /// <param name="ship">the entity to move</param>
        /// <param name="forward">whether to move forward or backward</param>
        public static void ShipMove(Ship ship, bool forward)
        {
            ShipMove(ship, forward, 1f);
        }

        /// <summary>
        /// Moves the specified entity, giving it a certain maximum intensity between 0 and 1.
        /// </summary>
        public static void ShipMove(Ship ship, bool forward, float intensity)
        {
            // Dead or disabled ships and ships with no speed component ignore movement input, and
            // their trails are left alone.
            if (ship.status == EntityStatus.alive && ship.Speed != null)
            {
                ship.Speed.Accelerate(forward, intensity);

                //start engine trail
                for (int i = 0; i < ship.Components.Count; i++)
                {
                    ParticleEffect pfx;
                    pfx = ship.Components[i] as ParticleEffect;
                    if (pfx != null && pfx.Name == CompNames.TRAIL)
                    {
                        // Only trail effects backed by an engine-trail system with options are
                        // switched on; any other effect named as a trail is skipped.
                        if (!(pfx.Options == null || !(pfx.System is EngineTrailPS)))
                        {
                            (pfx.Options as EngineTrailPSOptions).State = EngineState.Active;
                        }
                    }
                }
            }
        }

        public static void ShipMoveInDirection(Ship ship, Vector3 direction, float intensity)
        {
            if (ship.status == EntityStatus.alive && ship.Speed != null)
            {
                ship.Speed.AccelerateInDirection(direction, intensity);

                //start engine trail
                for (int i = 0; i < ship.Components.Count; i++)
                {
                    ParticleEffect pfx;
                    pfx = ship.Components[i] as ParticleEffect;
                    if (pfx != null && pfx.Name == CompNames.TRAIL)
                    {
                        if (!(pfx.Options == null || !(pfx.System is EngineTrailPS)))
                        {
                            (pfx.Options as EngineTrailPSOptions).State = EngineState.Active;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Boosts the specified entity
        /// </summary>
        public static void ShipBoost(Ship ship)
        {
            // A ship without a Booster component silently ignores boost.
            if (ship.status == EntityStatus.alive)
            {
                var boost = ship.Components.Get<Booster>();
                if (boost != null)
                {
                    boost.Boost();
                }
            }
        }

        /// <summary>
        /// Strafes the specified entity
        /// </summary>
        public static void ShipStrafe(Ship ship, bool left)
        {
            ShipStrafe(ship, left, 1f);
        }

        /// <summary>
        /// Strafes the specified entity, giving it a certain maximum intensity between 0 and 1.
        /// </summary>
        public static void ShipStrafe(Ship ship, bool left, float intensity)
        {
            if (ship.status == EntityStatus.alive && ship.Speed != null)
            {
                ship.Speed.Strafe(left, intensity);

                //start engine trail
                for (int i = 0; i < ship.Components.Count; i++)
                {
                    ParticleEffect pfx;
                    pfx = ship.Components[i] as ParticleEffect;
                    if (pfx != null && pfx.Name == CompNames.TRAIL)
                    {
                        if (!(pfx.Options == null || !(pfx.System is EngineTrailPS)))
                        {
                            (pfx.Options as EngineTrailPSOptions).State = EngineState.Active;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rotates the given entity clockwise or counter-clockwise at the specified rate.
        /// </summary>
        /// <param name="right">if set to <c>true</c>, rotates the entity clockwise.</param>
        /// <param name="rate">the number of radians per second to rotate.</param>
        public static void ShipTurn(Ship ship, bool right, float rate)
        {
            ShipTurn(ship, right, rate, 1f);
        }

        /// <summary>
        /// Rotates the given entity clockwise or counter-clockwise at the specified rate.
        /// </summary>
        /// <param name="right">if set to <c>true</c>, rotates the entity clockwise.</param>
        /// <param name="rate">the number of radians per second to rotate.</param>
        public static void ShipTurn(Ship ship, bool right, float rate, float intensity)
        {
            // An optional per-ship multiplier scales the base rate. It is read even when the ship
            // is not in the normal state, but then it has no effect.
            var rateComp = ship.GetComp<ValueComponent<float>>(CompNames.TURN_RATE);
            if (rateComp != null) rate *= rateComp.Value;
            if (ship.status == EntityStatus.alive)
            {
                // Right turns use a negative angle about Z, which is clockwise. Example: rate 3,
                // intensity 1, DeltaTime 0.016 gives about 0.048 rad per frame.
                ship.World.Orientation = ship.World.Orientation * Matrix.CreateRotationZ((right ? -1 : 1) * Xel.DeltaTime * rate * intensity).ToQuaternion();
            }
        }

        /// <summary>
        /// Brakes the specified entity
        /// </summary>
        public static void ShipBrake(Ship ship)
        {
            ShipBrake(ship, 1f);
        }

        /// <summary>
        /// Brakes the specified entity, giving it a certain maximum intensity between 0 and 1.
        /// </summary>
        public static void ShipBrake(Ship ship, float intensity)
        {
            if (ship.status == EntityStatus.alive && ship.Speed != null)
            {
                // Example at full intensity with speed 200: decr1 = 10, finalDecr = 190, decr1 =
                // 10 again, and the new speed is 200 + (10 - 200) * DeltaTime. Lower intensity
                // raises decr1 and so brakes less.
                float cur = ship.Speed.Current; // c is current speed
                float decr1 = cur * BRAKE_RATE; // first decrement calculation
                float finalDecr = cur - decr1;  // first final decrement
                finalDecr *= intensity;         // handle change via intensity
                decr1 = cur - finalDecr;        // store new decrement calculation
                // Below 100 the target speed is divided by ten, so the ship drops toward a speed
                // near 0 faster.
                if(cur < 100) decr1 /= 10;      // slow down at lower speeds. Stop at 0.
                // The speed moves toward decr1 by a DeltaTime fraction each frame; with DeltaTime
                // above 1 it would overshoot past decr1.
                float finalDecr2 = cur + (decr1 - cur) * Xel.DeltaTime;
                ship.Speed.Current = finalDecr2;
            }
        }

        /// <summary>
        /// Activates the slot of the fired entity
        /// </summary>
        /// <param name="ship">The entity that has all of these slots</param>
        /// <param name="slotNo">1-4 indicating which slot to fire</param>
        /// <param name="action">the input action that was pressed</param>
        public static void ActivateSlot(Ship ship, int slotNo, InputAction action)
        { 
            // slotNo indexes Slots.Action directly, so it must be a valid index there. Empty or
            // locked slots do nothing.
            if (ship.Object != null && ship.Slots != null)
            {
                Slot slot = ship.Slots.Action[slotNo];
                if (slot != null && slot.IsFilled && !slot.Locked)
                {
                    InputDirector proc = slot.Link.Components.Get<InputDirector>(CompNames.INPUT_PROCESSOR);
                    if (proc != null)
                    {
                        proc.Fire(action);
                    }
                }
            }
        }

        /// <summary>
        /// Unlike ActivateSlot, this skips the ship.Object check and raises both the constant and
        /// the press-or-release triggers, as though the input were held and toggled in the same
        /// frame.
        /// </summary>
        public static void ActivateSlotOverride(Ship ship, int slotNo)
        {
            SlotManager slots = ship.Slots;
            if (slots != null)
            {
                Slot slot = slots.Action[slotNo];
                if (slot != null && slot.IsFilled && !slot.Locked)
                {
                    InputDirector proc = slot.Link.Components.Get<InputDirector>(CompNames.INPUT_PROCESSOR);
                    if (proc != null)
                    {
                        // The constant trigger fires before the press-or-release trigger.
                        proc.FireTrigger(InputChange.Constant);
                        proc.FireTrigger(InputChange.PressOrRelease);
                    }
                }
            }
        }

        /// <summary>
        /// Transfers power from one entity to another
        /// </summary>
        /// <param name="source">the entity to take power from</param>
        /// <param name="recipient">the entity who needs power</param>
        /// <param name="amountRequested">the amount requested</param>
        /// <returns>the amount actually transferred</returns>
        public static float TransferPower(CurrentMaxComponent source, CurrentMaxComponent recipient, float amountRequested)
        {
            // The amount is clamped first to what the source holds and then to the room the
            // recipient has left, so power is never created or lost. Example: requesting 50 from a
            // source holding 30 into a recipient with 20 room moves 20.
            if (source.Current < amountRequested) amountRequested = source.Current;
            if (recipient.DifferenceFromMax < amountRequested) amountRequested = recipient.DifferenceFromMax;
            source.Current -= amountRequested;
            recipient.Current += amountRequested;
            return amountRequested;
        }

        /// <summary>
        /// Takes power from the specified entity
        /// </summary>
        public static float TakePower(CurrentMaxComponent source, float amountRequested)
        {
            // Never takes more than the source holds, so Current does not go below 0 for a
            // non-negative request.
            if (source.Current < amountRequested) amountRequested = source.Current;
            source.Current -= amountRequested;
            return amountRequested;
        }

        /// <summary>
        /// Sets a projectile's firing speed based off of the position of the source object (usually a Ship).
        /// </summary>
        public static void SetFiringSpeed(WorldComponent shipWorld, WorldComponent projWorld, float fireSpeed)
        {
            SetFiringSpeed(shipWorld, projWorld, fireSpeed, Vector3.Zero, Vector3.Zero);
        }

        /// <summary>
        /// Sets a projectile's firing speed based on the position of the source object (usually a Ship) including offsets.
        /// </summary>
        public static void SetFiringSpeed(WorldComponent shipWorld, WorldComponent projWorld, float fireSpeed, Vector3 rotOffset, Vector3 posOffset)
        {
            if (shipWorld != null && projWorld != null)
            {
                // The projectile starts with the ship's full world transform, then gets its own
                // velocity.
                projWorld.World.CopyFrom(shipWorld.World);

                // projectile velocity
                projWorld.Velocity = projWorld.Matrix.Right * fireSpeed; // set velocity to this as a starting point

                // add ship speed x/y only - remove for true z control
                projWorld.Velocity += shipWorld.BulletVelocity;

                // correct for speed loss if the ship doesn't go perpendicular
                projWorld.Velocity = projWorld.Matrix.Right * projWorld.Speed;

                // don't return any less than requested speed, for weapons consistency
                if (projWorld.Speed < fireSpeed)
                {
                    // A ship moving against the shot would slow it, so speed is raised back to
                    // fireSpeed. A zero velocity would make Normalize give NaN.
                    projWorld.Velocity = Vector3.Normalize(projWorld.Velocity) * (fireSpeed);
                }

                // ShipPosition is itself offset from the ship's center
                projWorld.Location += Vector3.Transform(posOffset, shipWorld.Orientation);
                
                // The rotation offset, in degrees, turns only the velocity, not the projectile's
                // orientation.
                projWorld.Velocity = Vector3.Transform(projWorld.Velocity, rotOffset.ToQuaternionFromDegrees());
            }
        }
        
        /// <summary>
        /// Finds the nearest enemy that is both a ship and on a different team.
        /// </summary>
        public static Entity FindNearestEnemyShip(Entity startObj, EntityList objects)
        {
            // Targets only live enemy ships on real teams, skipping ships owned by observers.
            // startObj must be a DefaultEntity or the cast throws.
            return FindNearest((DefaultEntity)startObj, objects.Where(_ => _.type == typeEnum.ship && _.Team != startObj.Team
                && _.status == EntityStatus.alive && _.Team >= Teams.LOWEST_NON_TEAM
                && (_.Owner == null || _.Owner.PlayerType != PlayerType.Observer)));
        }

        /// <summary>
        /// Finds the nearest enemy that is either a ship or a wall on a different team.
        /// </summary>
        public static Entity FindNearestEnemy(Entity startObj, EntityList objects)
        {
            // Targets ships, destroyable walls and trap mines; unlike FindNearestEnemyShip, owner
            // type is not checked.
            return FindNearest((DefaultEntity)startObj, objects.Where(_ => (_.Category == CategoryEnum.ship || _.type == typeEnum.destroyableWall
                                                        || _.type == typeEnum.trapMine)
                                                        && _.Team != startObj.Team
                                                        && _.status == EntityStatus.alive && _.Team >= Teams.LOWEST_NON_TEAM));
        }

        /// <summary>
        /// Finds the nearest power-up on any team.
        /// </summary>
        public static Entity FindNearestPowerUp(DefaultEntity startObj, EntityList objects)
        {
            return FindNearest(startObj, objects.GetAllByCategory(CategoryEnum.Item));
        }

        /// <summary>
        /// Finds the nearest object.
        /// </summary>
        public static Entity FindNearest(DefaultEntity startObj, IEnumerable<Entity> objects)
        {
            // the ship we're focusing on
            WorldComponent ship = startObj.World;
            // Returns null when the start has no world; it also returns null when no candidate
            // qualifies.
            if(ship == null) return null;

            float nearestDistance = float.MaxValue;     // return value
            Entity target = null;                       // return value
            Vector3 startPosition = ship.Location;    // position of the master
            float distanceSquared = 0f;
            DefaultEntity curObj;               // the current object being checked
            WorldComponent curWorld;            // the location of the object

            foreach (Entity obj in objects)
            {
                // Every candidate must be a DefaultEntity or the cast throws. The start object
                // itself is not excluded, so if it is in the list it can be the result.
                curObj = (DefaultEntity)obj;
                curWorld = curObj.World;
                if (curObj.status == EntityStatus.alive && curWorld != null)
                {
                    // location of object data
                    Vector3 tempLocation = curWorld.Location;

                    // find distance + sets the return value to the closest object
                    distanceSquared = Vector3.DistanceSquared(startPosition, tempLocation);

                    if (distanceSquared < nearestDistance)
                    {
                        nearestDistance = distanceSquared;
                        target = curObj;
                    }
                }
            }

            return target;
        }
    }
}
