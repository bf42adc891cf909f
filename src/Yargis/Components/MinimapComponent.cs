using Microsoft.Xna.Framework;
using System.ComponentModel;

using XEL;

namespace Yargis.Components
{
    /// <summary>
    /// All overrides are optional: null Size or Color means the minimap's own default is used, and
    /// Suppress hides the object entirely.
    /// </summary>
    [ComponentDescriptor(ComponentCategory = ComponentCategory.Graphics, FriendlyName = "Minimap Options", Description = "Changes how an object is shown on the minimap.")]
    public class MinimapComponent : EntityComponent
    {
        /// <summary>
        /// If set to true, this object will not be drawn on the minimap.
        /// </summary>
        [Description("If true, this object is not displayed on the minimap at all."), DefaultValue(false)]
        public bool Suppress { get; set; }

        /// <summary>
        /// Overrides the size of the minimap point.
        /// </summary>
        [DefaultValue(null), Description("Overrides the size of the minimap object.")]
        public float? Size { get; set; }

        /// <summary>
        /// Overrides the color of the minimap point.
        /// </summary>
        [Description("Overrides the color of the minimap object."), DefaultValue(null)]
        public Color? Color { get; set; }

        public MinimapComponent()
            : base(CompNames.MINIMAP)
        {
            // These values match the DefaultValue attributes, so a new component changes nothing
            // on the minimap until a field is set.
            Suppress = false;
            Size = null;
            Color = null;
        }

        public MinimapComponent(MinimapComponent toCopy)
            : base(toCopy)
        {
            // Size and Color are nullable value types, so the copy holds its own values and does
            // not share them with the original.
            Suppress = toCopy.Suppress;
            Size = toCopy.Size;
            Color = toCopy.Color;
        }

        public override IEntityComponent Copy()
        {
            return new MinimapComponent(this);
        }
    }
}
