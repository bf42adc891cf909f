using Yargis.Components;
using XEL;

namespace Yargis
{
    /// <summary>
    /// Defines how an object is displayed in the hangar.
    /// </summary>
    [ComponentDescriptor(ComponentCategory = ComponentCategory.Graphics,
        FriendlyName = "Viewing Options",
        Description = "Defines how an object is displayed in the hangar and HUD.")]
    public class ViewingOptions : EntityComponent
    {
        #region Constructors

        public ViewingOptions()
            : this(Info3D.Zero)
        {
            
        }
        public ViewingOptions(Info3D adjust)
            : base(CompNames.VIEW_OPTIONS)
        {
            this.Adjust = adjust;
        }
        public ViewingOptions(ViewingOptions toCopy)
            : base(toCopy)
        {
            // Info3D is copied by assignment; whether the copy shares state with the original
            // depends on whether Info3D is a value type.
            this.Adjust = toCopy.Adjust;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Distance to move the entity by so that it's in the middle of the screen when in free-look hangar mode.
        /// </summary>
        public Info3D Adjust
        { get; set; }

        #endregion

        #region Methods

        public override IEntityComponent Copy()
        {
            return new ViewingOptions(this);
        }

        #endregion
    }
}
