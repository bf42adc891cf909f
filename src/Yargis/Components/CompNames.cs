/*
 * Names the components an entity can hold, so code can find a component by name, as the collision
 * and AI components do when they look up the "Transform" component through CompNames.WORLD. A name
 * given to a component's constructor is the name other components use to reach it, so changing a
 * string here changes which component those lookups find. Nothing is computed here; each value is
 * a fixed string.
 */
#region Using statements

using System;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

#endregion

namespace Yargis.Components
{
    /// <summary>
    /// Fields are static readonly strings rather than constants.
    /// </summary>
    public static class CompNames
    {
        #region Names

        public static readonly string AUDIO = "Audio - Sound";

        public static readonly string MUSIC = "Audio - Music";

        public static readonly string EMITTER = "Graphics - Emitter";

        /// <summary>
        /// Default name of ComponentDeleter.
        /// </summary>
        public static readonly string DEATH = "Deleter";

        /// <summary>
        /// Used by the collision, bounds and AI components to reach the entity's position,
        /// orientation and velocity.
        /// </summary>
        public static readonly string WORLD = "Transform";

        public static readonly string SPEED = "Speed";

        public static readonly string FORCE = "Force";

        public static readonly string MASS = "Mass";

        public static readonly string HP = "Health";

        public static readonly string HP_GENERATION = "Health Generator";

        public static readonly string DAMAGE = "Damage";

        public static readonly string BOOSTER = "Booster";

        public static readonly string POWER = "Power";

        public static readonly string POWER_GENERATION = "Power Generator";

        public static readonly string POWER_USAGE = "Power Usage";

        public static readonly string GUARD = "Guard";

        public static readonly string SLOT_MANAGER = "Action Slot Manager";

        /// <summary>
        /// Name taken by BozoAIComponent.
        /// </summary>
        public static readonly string AI = "AI - Acceleration";

        public static readonly string AI_TARGET = "AI - Target";

        public static readonly string AI_WALK_HINT = "AI - Walk Hint";

        public static readonly string AI_USAGE_HINT = "AI - Use Hint";

        public static readonly string INPUT_PROCESSOR = "Input Processor";

        public static readonly string VIEW_OPTIONS = "View Options";

        public static readonly string UNLOCKABLE = "Unlockable";

        public static readonly string SPHERE = "Sphere Collision";

        /// <summary>
        /// Shared by BoxCollisionComponent and BuiltInPrimitiveCollisionComponent, so either one
        /// answers a lookup by this name.
        /// </summary>
        public static readonly string BOX = "Custom Collision Box";

        public static readonly string WALL = "Collision - Wall Slide";

        public static readonly string SPAWN_AS_ITEM = "Spawn Jetpack";

        public static readonly string HEAT = "Heat";

        public static readonly string COOLDOWN = "Heat Generation and Cooldown";

        public static readonly string WEAPON_FIRE = "Weapon - Fire";

        public static readonly string SLOT_ACTIVATE = "Slot Activation";

        public static readonly string FRICTION = "Friction";

        public static readonly string SPAWN = "Spawn Projectile";

        public static readonly string TURN_RATE = "Turn Rate";

        public static readonly string TRAIL = "Trail";

        public static readonly string MODEL = "Graphics - Model";

        public static readonly string HUD = "Graphics - HUD";

        public static readonly string MINIMAP = "Graphics - Minimap";

        public static readonly string EDITOROVERLAY = "Graphics - Editor Overlay";

        public static readonly string EFFECT = "Effect";

        public static readonly string SCRIPT = "Script";

        /// <summary>Prefix of an armor's defense value component: Defense + HP is "Defense Health".</summary>
        public static readonly string Defense = "Defense ";

        #endregion
    }
}
