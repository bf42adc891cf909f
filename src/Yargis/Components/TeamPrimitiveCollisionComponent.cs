using System.Linq;
using System.ComponentModel;
using System.Xml.Serialization;
using Melnovia.Components;

namespace Yargis.Components
{
    /// <summary>
    /// A phantom border arranged from cubic prisms, as defined from source xml.
    /// </summary>
    [ComponentDescriptor(
        ComponentCategory = ComponentCategory.Collision,
        FriendlyName = "Team Collision Volume",
        Description = "Defines an bounding volume made from custom geometry.")]
    [EditorForceUpdate]
    public class TeamPrimitiveCollisionComponent : PrimitiveCollisionComponent
    {
        /// <summary>
        /// Default constructor.
        /// </summary>
        public TeamPrimitiveCollisionComponent()
        {
            ExcludeTeam = false;
            ApplyColor = true;
        }

        /// <summary>
        /// Copy constructor.
        /// </summary>
        /// <param name="toCopy"></param>
        public TeamPrimitiveCollisionComponent(TeamPrimitiveCollisionComponent toCopy)
            : base(toCopy)
        {
            ExcludeTeam = toCopy.ExcludeTeam;
            ApplyColor = toCopy.ApplyColor;
        }

        /// <summary>
        /// If true, the filtering is reversed, and only hits given entities on the specified team.
        /// </summary>
        [Description("If true, the filtering is reversed and only this team is blocked.")]
        [DefaultValue(false)]
        public bool ExcludeTeam 
        {
            get { return _excludeTeam; }
            set { _excludeTeam = value; }
        }
        bool _excludeTeam = false; //default value for if controllers dont nicely create it

        /// <summary>
        /// If true, the owner's team color overwrites the primitive's color.
        /// </summary>
        [Category("Graphics")]
        [DefaultValue(true)]
        [Description("If true, the team's color will overwrite the primitive's color.")]
        public bool ApplyColor
        {
            get { return applyColor; }
            set { applyColor = value; }
        }
        /// <summary>
        /// The field starts false but both constructors set ApplyColor to true.
        /// </summary>
        bool applyColor = false; //default value for if controllers dont nicely create it

        /// <summary>
        /// Perform a deep copy of the component.
        /// </summary>
        /// <returns>The copy.</returns>
        public override IEntityComponent Copy()
        {
            return new TeamPrimitiveCollisionComponent(this);
        }

        public override void Update()
        {
            base.Update();

            //if we're here, we can apply the team color
            //but only if we have a source designated. otherwise we will mess endscreen lines up
            if (ApplyColor && this.Source != null && this.Source.HasValue && Owner.Team != 0)
            {
                var c = TeamColorHelp.ColorForTeam(Owner.Team);
                // Compared first so the color is written only when the team color actually
                // differs.
                if (Source.Value.Color != c)
                {
                    Source.Value.Color = c;
                }
            }
        }

        /// <summary>
        /// Begin by checking if the objects are in the same team / eh
        /// </summary>
        /// <param name="col"></param>
        /// <returns></returns>
        public override float? Intersects(CollisionComponent col)
        {

            // avoid bothering with team components if we do not have an owner
            if (col.Owner == null)
            {
                return base.Intersects(col);
            }
            // By default only other teams collide; with ExcludeTeam only the same team collides. A
            // null result means no hit.
            if ((ExcludeTeam && col.Owner.Team == Owner.Team) ||
                (!ExcludeTeam && col.Owner.Team != Owner.Team))
            {
                return base.Intersects(col);
            }
            return null;
        }
    }
}
