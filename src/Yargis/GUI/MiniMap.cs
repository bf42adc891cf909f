/*
 * Draws a top-down map of the game objects on a canvas. Each frame, Update places the map camera
 * above the main camera at a height set by the zoom buttons. Each paint, DrawMap walks
 * Global.Objects and calls DrawObject on each one. DrawObject picks a reusable Blip by the
 * object's category and collision component, fills in its scale, rotation, position and color, and
 * draws it at once. A MinimapComponent can hide an object or override its color, and for ships and
 * colliding spheres it can also override the size.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using XEL;
using XEL.GUI;
using Yargis.Components;
using Melnovia.Components;
using XEL.GUI.Controls;

namespace Yargis.GUI
{
    public class MiniMap : Canvas
    {
        /// <summary>
        /// Draws one textured quad. The four instances are reused for every object, and each
        /// drawing branch sets all four fields before drawing, so nothing carries over between
        /// objects.
        /// </summary>
        class Blip
        {
            public Blip(XEL.Graphics.TextureSource tex)
            {
                Tex = tex;
            }
            public XEL.Graphics.TextureSource Tex;
            public float Rotation;
            public IColor Color;
            public Vector2 Scale;
            public Vector3 Position;
            public void Draw(XEL.Camera cam)
            {
                if (Tex.Texture != null)
                {
                    // The quad is scaled, then rotated about Z, then moved, so its size is in
                    // world units. A ship with a sphere of radius 90 becomes a 180 by 180 quad,
                    // turned by the ship's Z rotation.
                    Matrix m = Matrix.CreateScale(Scale.X, Scale.Y, 1) * Matrix.CreateRotationZ(Rotation) * Matrix.CreateTranslation(Position);
                    Texture2D texture = Tex.Texture;
                    XEL.Draw3D.TexturedQuad(Color.ToXNA(), texture, m, cam.View, cam.Projection);
                }
            }
        }
        bool updated;
        Blip playerBlip;
        Blip shipBlip;
        Blip doodadBlip;
        Blip objectBlip;
        public MiniMap() : base()
        {
            // The blank-pixel texture gives a plain filled rectangle, used for zones, built-in
            // primitives and walls.
            playerBlip = new Blip(XEL.Graphics.TextureSource.FromBlankPixel());
            shipBlip = new Blip("bg.img.miniMap.playerBlip");
            doodadBlip = new Blip("bg.img.miniMap.doodadBlip");
            objectBlip = new Blip("bg.img.miniMap.objectBlip");
            CamHeight = 5000;
            CreateButtons();
            DrawAction += delegate(Matrix v, Matrix p, Matrix o) { DrawMap(Global.Objects); };
            if (Global.Camera != null)
            {
                this.Camera.Near = Global.Camera.Near;
                this.Camera.Far = Global.Camera.Far;
            }
            updated = false;
        }
        float camHeight;
        public float CamHeight { get { return camHeight; } protected set { camHeight = value; } }
        void CreateButtons()
        {
            Button zoomIn = new Button()
            {
                Name = "ZoomIn",
                Text = "+"
            };
            zoomIn.Style.Location = new Scalar2(5, 5);
            zoomIn.Style.Size = new Scalar2(20, 20);
            zoomIn.Events.OnLeftClick += delegate(Control c) 
            {
                ZoomIn();
            };
            this.Add(zoomIn);
            Button zoomOut = new Button()
            {
                Name = "ZoomOut",
                Text = "-"
            };
            // Placed 5 to the right of the zoom-in button's top-right corner. Location (5,5) plus
            // width 20 gives (25,5), so zoom-out starts at (30,5).
            zoomOut.Style.Location = zoomIn.Style.Rectangle.TopRight + new Scalar2(5, 0);
            zoomOut.Style.Size = new Scalar2(20, 20);
            zoomOut.Events.OnLeftClick += 
                delegate(Control c)
                {
                    ZoomOut();
                };
            this.Add(zoomOut);
        }
        public void ZoomIn()
        {
            // Each step multiplies by 0.8 and is refused if the result would be 300 or below. From
            // the starting 5000 the steps go 4000, 3200, 2560 and so on.
            if (CamHeight * .8f > 300) CamHeight *= .8f;
        }
        public void ZoomOut()
        {
            // Uses the inverse factor, 1.25, and is refused at 12000 or more. From 5000 the steps
            // are 6250, 7812.5 and 9765.6, and the next one, about 12207, is refused.
            if (CamHeight * 1.25f < 12000) CamHeight *= 1.25f;
        }
        public override void Update(float timeInSec)
        {
            // While the session is paused, Update does nothing once the map has been updated once.
            // A map created during a pause still gets one setup pass, then stays still until play
            // resumes.
            if (!Global.Session.Paused || !updated)
            {
                base.Update(timeInSec);
                NeedRePaint = true;
                if (Global.Camera != null)
                {
                    // The height is nine tenths of CamHeight plus a tenth of four times the main
                    // camera's height. CamHeight 5000 with the main camera at 1000 gives 4500 +
                    // 400 = 4900.
                    Vector3 cameraPosition = new Vector3(Global.Camera.Position.ToVector2(), MathHelper.Lerp(CamHeight, Global.Camera.Position.Z * 4, 0.1f));
                    Camera.Position = cameraPosition;
                    // Near and far clip sit at 60% and 140% of that height, which is 2940 and 6860
                    // in the example, so only that depth band is drawn.
                    Camera.Near = cameraPosition.Z - cameraPosition.Z * .4f;
                    Camera.Far = cameraPosition.Z + cameraPosition.Z * .4f;
                    // The map camera leans 15% of the way toward the main camera's forward and up
                    // vectors and is renormalized, so the map tilts slightly with the view.
                    Camera.Forward = Vector3.Normalize(Vector3.Lerp(Vector3.Forward, Global.Camera.Forward, 0.15f));
                    Camera.Up = Vector3.Normalize(Vector3.Lerp(Vector3.Up, Global.Camera.Up, 0.15f));
                }
                updated = true;
            }
        }
        public void DrawMap(List<Entity> objects)
        {
            // The projection is resized to the current display rectangle before drawing, and alpha
            // blending lets the faded blip colors show through.
            Camera.SetSize(DisplayRectangle.Width, DisplayRectangle.Height);
            Xel.Graphics.Device.BlendState = BlendState.AlphaBlend;
            for (int i = 0; i < objects.Count; i++)
            {
                DrawObject(objects[i]);
            }
        }
        public void DrawObject(Entity obj)
        {
            Blip blip;
            MinimapComponent subj = null;
            WorldComponent worldC = null;
            CollisionComponent col = null;
            SphereCollisionComponent sphere = null;
            BuiltInPrimitiveCollisionComponent builtIn = null;
            WallManager wall = null;
            // One pass collects the components, and a suppressed MinimapComponent ends the method
            // as soon as it is found.
            for (int i = 0; i < obj.Components.Count; i++)
            {
                if (obj.Components[i] is MinimapComponent)
                {
                    subj = obj.Components[i] as MinimapComponent;
                    if (subj.Suppress) return;
                }
                else if (obj.Components[i] is WorldComponent)
                {
                    worldC = obj.Components[i] as WorldComponent;
                }
                else if (obj.Components[i] is CollisionComponent)
                {
                    col = obj.Components[i] as CollisionComponent;
                    if (col is SphereCollisionComponent) sphere = col as SphereCollisionComponent;
                    else if (col is BuiltInPrimitiveCollisionComponent) builtIn = col as BuiltInPrimitiveCollisionComponent;
                }
                else if (obj.Components[i] is WallManager)
                {
                    wall = obj.Components[i] as WallManager;
                }
            }
            // An object without a WorldComponent has no world position and is not drawn.
            if (worldC == null)
            {
                return;
            }
            if (obj.Category == CategoryEnum.Zone)
            {
                blip = playerBlip;
                // A zone without a Primitive3D draws nothing. Otherwise the quad is half the
                // primitive's X and Y scale.
                Primitive3D pr = obj.GetComp<Primitive3D>();
                if (pr != null)
                {
                    blip.Scale = new Vector2(pr.Adjust.Scale.X, pr.Adjust.Scale.Y) * 0.5f;
                    blip.Rotation = worldC.World.Rotation.Z;
                    blip.Position = worldC.World.Location;
                    blip.Color = ColorHelp.ToRGB(ColorHelp.Add(pr.Color, 0.3f)).Fade(-0.3f);

                    if (subj != null && subj.Color != null) blip.Color = ColorHelp.ToRGB(subj.Color.Value);
                    blip.Draw(Camera);
                    return;
                }
            }
            else if (obj.Category == CategoryEnum.Item)
            {
                blip = doodadBlip;
                // An item is drawn at its sphere's diameter, so radius 40 gives 80. Without a
                // sphere it is drawn 90 wide.
                if (sphere != null) blip.Scale = sphere.Radius * 2 * Vector2.One;
                else blip.Scale = 90 * Vector2.One;
                blip.Rotation = 0;
                blip.Position = worldC.World.Location;
                blip.Color = HSL.White.Fade(-0.4f);

                if (subj != null && subj.Color != null) blip.Color = ColorHelp.ToRGB(subj.Color.Value);
                blip.Draw(Camera);
                return;
            }
            else if (obj.Category == CategoryEnum.ship)
            {
                blip = shipBlip;
                float rad = 90;
                if (sphere != null) rad = sphere.Radius;
                // Ship size starts at 90, then takes the sphere radius, then the MinimapComponent
                // size, with the last one present winning. The quad is twice that size.
                if (subj != null && subj.Size != null) rad = subj.Size.Value;
                blip.Scale = Vector2.One * rad * 2;
                blip.Rotation = worldC.World.Rotation.Z;
                blip.Position = worldC.World.Location;
                blip.Color = ColorHelp.ToHSL(TeamColorHelp.ColorForTeam(obj.Team)).Saturate(0.2f).Lighten(0.1f);

                if (subj != null && subj.Color != null) blip.Color = ColorHelp.ToRGB(subj.Color.Value);
                blip.Draw(Camera);
                return;
            }
            else
            {
                // Other categories are drawn only when they collide. A sphere that does not
                // collide hides the object even if it also has a built-in primitive or a wall
                // manager.
                if (sphere != null)
                {
                    if (sphere.PerformCollisions)
                    {
                        blip = objectBlip;
                        float rad = sphere.Radius;
                        if (subj != null && subj.Size != null) rad = subj.Size.Value;
                        // Scaled by 1.4 times the radius, not the diameter, so radius 50 gives a
                        // 70 by 70 quad.
                        blip.Scale = Vector2.One * rad * 1.4f;
                        blip.Rotation = worldC.World.Rotation.Z;
                        blip.Position = worldC.World.Location;
                        blip.Color = HSL.White.Fade(-0.4f);
                        if (obj.Category == CategoryEnum.spaceBody) blip.Color = ColorHelp.ToRGB(Microsoft.Xna.Framework.Color.SandyBrown);
                        if (subj != null && subj.Color != null) blip.Color = ColorHelp.ToRGB(subj.Color.Value);
                        blip.Draw(Camera);
                        return;
                    }
                }
                else if (builtIn != null)
                {
                    if (builtIn.PerformCollisions)
                    {
                        var adj = worldC.World.Adjust(builtIn.Adjust);
                        blip = playerBlip;
                        blip.Scale = new Vector2(adj.Scale.X, adj.Scale.Y);
                        blip.Rotation = adj.Rotation.Z;
                        blip.Position = adj.Location;
                        blip.Color = HSL.White.Fade(-0.4f);
                        if (subj != null && subj.Color != null) blip.Color = ColorHelp.ToRGB(subj.Color.Value);
                        blip.Draw(Camera);
                        return;
                    }
                }
                else if (wall != null)
                {
                    blip = playerBlip;
                    // Walls are drawn at half their X scale and full Y scale, and are drawn
                    // without any collision check.
                    blip.Scale = new Vector2(worldC.Scale.X / 2, worldC.Scale.Y);
                    blip.Rotation = worldC.World.Rotation.Z;
                    blip.Position = worldC.World.Location;
                    blip.Color = HSL.White.Fade(-0.4f);
                    if (subj != null && subj.Color != null) blip.Color = ColorHelp.ToRGB(subj.Color.Value);
                    blip.Draw(Camera);
                }
            }
        }
    }
}
