/*
 * Describes a wall by two endpoints, P1 and P2, plus Width and Depth, and derives its center,
 * length and Z angle from those points. UpdateWorld writes these values into the owner's
 * WorldComponent as location, rotation and scale (Length, Width, Depth). The editor gets three
 * handles, at P1, the center and P2; dragging one changes the points and then refreshes the world.
 * OnOwnerChanged rebinds the component references by name. Until it runs, World is null and
 * UpdateWorld does nothing.
 */
using System;
using System.Collections.Generic;
using XEL;
using Microsoft.Xna.Framework;
using System.Runtime.Serialization;
using Melnovia.Components;

namespace Yargis.Components
{
    [ComponentDescriptor(ComponentCategory.Gameplay, "Wall Manager",
    "Manages the endpoint locations of a wall.")]
    public class WallManager : EntityComponent, ICopyable<IEntityComponent>, IEditorSelectable, IScalableComponent
    {
        /// <summary>
        /// Handles are square, with each side Width times this value. With the default Width of 50,
        /// each handle is 75 by 75.
        /// </summary>
        public static readonly float SELECTION_ADJUSTMENT = 1.5f;

        public WallManager()
            : base(CompNames.WALL)
        {
            // The default points give a center of (0,125,0) and a length of sqrt(400²+250²), about
            // 471.7. No world update happens here, because World is not bound until an owner is
            // set.
            P1 = Vector3.Left * 200;
            P2 = Vector3.Right * 200 + Vector3.Up*250;
            Width =  50;
            Depth = 200;
        }

        public WallManager(WallManager toCopy)
            : base(toCopy)
        {
            // Only the points and dimensions are copied. The component references are rebuilt when
            // the copy receives an owner.
            CopyFrom(toCopy);
        }

        #region Components

        [IgnoreDataMember]
        public ComponentReferencer<WorldComponent> World { get; protected set; }

        [IgnoreDataMember]
        public ComponentReferencer<Primitive3D> Renderer { get; protected set; }

        [IgnoreDataMember]
        public ComponentReferencer<PrimitiveCollisionComponent> Collision { get; protected set; }
        
        #endregion


        public Vector3 P1 { get; set; }
        public Vector3 P2 { get; set; }

        public Vector3 Center
        {
            get { return (P1+P2)/2; }
            set
            {
                // Both endpoints shift by the same offset, so length and angle stay the same. For
                // example, moving the center from (0,125,0) to (100,125,0) adds 100 to the X of
                // both points.
                Vector3 diff = value - Center;
                P1 += diff;
                P2 += diff;
                UpdateWorld();
            }
        }

        public float Length
        {
            get { return Vector3.Distance(P1, P2); }
            set
            {
                // Each endpoint keeps its direction from the center and is placed value/2 away
                // from it. A negative value therefore puts each point on the opposite side of the
                // center.
                Vector3 center = Center;
                Vector3 start = P1-center;
                Vector3 end = P2-center;
                start = start.NormalizeSafely() * (value / 2);
                end = end.NormalizeSafely() * (value / 2);
                P1 = center + start;
                P2 = center + end;
                UpdateWorld();
            }
        }

        /// <summary>
        /// retreives the angle between the center and the P2 point, in radians
        /// </summary>
        public float Angle
        {
            get
            {
                // Acos of the dot product with +X gives an unsigned angle from 0 to π. This works
                // because SetSelectionPoint keeps P2 at or above P1 in Y. For the default points,
                // P2 - Center is (200,125,0), which gives about 0.559 radians.
                return (float) Math.Acos( Vector3.Dot(Vector3.Right, Vector3.Normalize(P2 - Center)) );
            }
        }

        /// <summary>
        /// Gets or sets the distance between the two points along 'forward'
        /// </summary>
        public float Width { get; set; }
        /// <summary>
        /// Gets or sets the distance between the two points along 'up'
        /// </summary>
        public float Depth { get; set; }

        public override IEntityComponent Copy()
        {
            return new WallManager(this);
        }

        public void CopyFrom(WallManager toCopy)
        {
            P1 = toCopy.P1;
            P2 = toCopy.P2;

            Width = toCopy.Width;
            Depth = toCopy.Depth;
        }

        protected override void OnOwnerChanged()
        {
            base.OnOwnerChanged();
            World = new ComponentReferencer<WorldComponent>(CompNames.WORLD, Owner);
            Renderer = new ComponentReferencer<Primitive3D>(CompNames.TRAIL, Owner);
            Collision = new ComponentReferencer<PrimitiveCollisionComponent>(CompNames.SPHERE, Owner);
        }


        public void UpdateWorld()
        {
            if (World != null && World.Value != null)
            {
                // The World value is read, edited and then assigned back through the World setter
                // so that the edits reach the WorldComponent.
                var world = World.Value.World;
                world.Location = Center;
                world.Orientation = Matrix.CreateRotationZ(Angle).ToQuaternion();
                world.Scale = new Vector3(Length, Width, Depth);
                World.Value.World = world;
            }
        }

        public void UpdateFromWorld()
        {
            if (World != null && World.Value != null)
            {
                var world = World.Value.World;
                // Only the location is read. The Center setter then calls UpdateWorld, which
                // rewrites the orientation and scale from the endpoints.
                Center = world.Location;
            }
        }


        public List<SelectionPoint> GetSelectionPoints()
        {
            List<SelectionPoint> points = new List<SelectionPoint>();
            Vector2 dim = new Vector2(Width*SELECTION_ADJUSTMENT, Width*SELECTION_ADJUSTMENT);
            points.Add(new SelectionPoint(P1, dim, false, false));
            points.Add(new SelectionPoint(Center, dim, false, true));
            points.Add(new SelectionPoint(P2, dim, false, false));
            return points;
        }

        /// <summary>
        /// Indices 0, 1 and 2 match the order returned by GetSelectionPoints. An endpoint dragged
        /// past the other in Y swaps the two points and updates which, so the rest of the drag
        /// keeps moving the same handle and P1.Y stays at or below P2.Y.
        /// </summary>
        public void SetSelectionPoint(ref int which, Vector3 where)
        {
            switch ( which )
            {
                case 0:
                    P1 = where;
                    if (P1.Y > P2.Y)
                    { // flip
                        which = 2;
                        Vector3 temp = P1;
                        P1 = P2;
                        P2 = temp;
                    }
                    break;
                case 1:
                    Center = where; 
                    break;
                case 2:
                    P2 = where;
                    if (P1.Y > P2.Y)
                    { // flip
                        which = 0;
                        Vector3 temp = P1;
                        P1 = P2;
                        P2 = temp;
                    }
                    break;
                default:
                    throw new ArgumentOutOfRangeException("which", "Unknown selection point.");
            }
            UpdateWorld();
        }
        public void ApplyScale(float scaleFactor)
        {
            // flip position, too
            if (scaleFactor < 0)
            {
                Vector3 temp = P1;
                P1 = P2;
                P2 = temp;
            }
            // First the center is synced from the world location, then the length is scaled. With
            // a factor of -2, the swap followed by a negative length places each point 471.7 from
            // the center on its original side, so the wall doubles without flipping.
            UpdateFromWorld();
            Length *= scaleFactor;
        }

        /// <summary>
        /// Gets the order of scaling
        /// </summary>
        /// <returns></returns>
        public int GetScaleOrdering()
        {
            return 10; // farther down as it uses world.
        }
    }
}
