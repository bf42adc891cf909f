/*
 * Draws an entity as a bubble sprite over its parent on screen. Update renders the owner once into
 * a 64x64 render target, and renders again only when the target is missing, disposed or has lost
 * its content. Draw projects the parent's world position to the screen. It then draws a frame
 * sprite, the cached render and a team-tinted frame there in one 2D batch. Destroy disposes the
 * render target. The frame textures are loaded only when graphics are enabled.
 */
using System.ComponentModel;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using XEL;

namespace Yargis.Components
{
    [ComponentDescriptor(ComponentCategory = ComponentCategory.Graphics,
        FriendlyName = "Item Bubble",
        Description = "Renders the object in an item bubble for its owner.")]
    [EditorForceUpdate]
    public class ItemBubbleComponent : DrawableEntityComponent
    {
        private Texture2D TexItemFrame;
        /// <summary>
        /// Created in Update and released in Destroy; Draw skips it while it is missing or
        /// unusable.
        /// </summary>
        private RenderTarget2D Render;
        private Texture2D TexTeamFrame;
        /// <summary>
        /// Bound by name to the sphere component and moved to the current parent in Draw, so the
        /// bubble height follows the parent's radius.
        /// </summary>
        protected ComponentReferencer<SphereCollisionComponent> ParentSphere =
            new ComponentReferencer<SphereCollisionComponent>(CompNames.SPHERE);

        public ItemBubbleComponent()
        {
            this.LoadContent();

            Visible = true;
            Adjust = Info3D.Zero;
            Alpha = 1f;
        }

        public ItemBubbleComponent(ItemBubbleComponent toCopy)
            : base(toCopy)
        {
            LoadContent();

            Visible = toCopy.Visible;
            Adjust = new Info3D(toCopy.Adjust);
            Alpha = toCopy.Alpha;
        }

        public override RenderSettings SettingsforType
        {
            get { return RenderSettings.Quad; }
        }

        [ReadOnly(true)]
        public override bool DrawAsPart
        {
            get
            {
                return true;
            }
            set
            {
            }
        }

        private void LoadContent()
        {
            if (Global.NoGraphics)
            {
                return;
            }

            TexItemFrame = Xel.Assets.Sprites["Sprites.ItemBubble"];
            TexTeamFrame = Xel.Assets.Sprites["Sprites.TeamBubble1"];
        }

        public override void Update()
        {
            base.Update();

            if (Global.NoGraphics)
            {
                return;
            }

            if (Owner != null)
            {
                // Rendered only when the target is unusable, so later changes to how the owner
                // looks are not re-captured.
                if (Render == null || Render.IsDisposed || Render.IsContentLost)
                {
                    Render = GraphicsExtensions.DrawToTexture(
                        Global.Game.GraphicsDevice, Render, 64, 64, () =>
                        {
                            // The camera sits 160 units back along Vector3.Backward, looks forward
                            // and matches the 64x64 target size.
                            Camera camera = new Camera
                            {
                                Up = Vector3.Up,
                                Forward = Vector3.Forward,
                                Position = Vector3.Backward * 10 * 16f,
                                Width = 64,
                                Height = 64
                            };

                            Owner.Draw(Adjust, camera.View, camera.Projection);
                        });
                }
            }
        }

        public override void Draw(Info3D world, Matrix view, Matrix projection)
        {
            var graphics = Global.Game.GraphicsDevice;

            var settings = Settings;
            settings.Update(graphics);

            world = world.Adjust(Adjust);
            // Used as the height passed to the projection when the parent has no sphere collision
            // component.
            var uplength = 100.0f;
            // If the owner has moved to another parent, the referencer is rebuilt so the radius
            // comes from the current parent.
            if (ParentSphere.Owner != Owner.Parent)
            {
                ParentSphere = new ComponentReferencer<SphereCollisionComponent>(
                    CompNames.SPHERE, Owner.Parent);
            }

            if (ParentSphere.HasValue)
            {
                uplength = ParentSphere.Value.Radius;
            }

            var points = Draw3D.ObjectLocationOnScreen(graphics.Viewport,
                Global.Camera, world.Location, uplength);

            // X comes from the third projected point, and Y is the midpoint of the first two. For
            // example, Y values of 100 and 140 give 120.
            var center = new Vector2(points[2].X, 
                (points[0].Y + points[1].Y) / 2.0f);

            var lightg = Color.LightSlateGray;

            Xel.Graphics.Begin2D();
            Xel.Graphics.DrawSprite(TexItemFrame, center, lightg);
            if (Render != null && !Render.IsDisposed && !Render.IsContentLost)
            {
                // The cached render is drawn 36 pixels to the right of the frame centre.
                Xel.Graphics.DrawSprite(Render, center + new Vector2(36, 0));
            }
            // The team colour is averaged with gray before it tints the second frame.
            Xel.Graphics.DrawSprite(TexTeamFrame, center,
                ColorHelp.Average(TeamColorHelp.ColorForTeam(Owner.Parent.Team), Color.Gray));
            Xel.Graphics.End2D();

            // Adds 3 to the sprite tally on every call.
            DrawCounts.SpriteCount += 3;
        }

        public override void Destroy()
        {
            base.Destroy();
            if (Render != null)
            {
                Render.Dispose();
                Render = null;
            }
        }

        public override IEntityComponent Copy()
        {
            return new ItemBubbleComponent(this);
        }
    }
}
