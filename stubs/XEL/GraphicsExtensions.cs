// Stand-in for XEL's graphics helpers (the engine library XEL can't be had): render-to-texture, model
// measuring, effect and sound helpers on XNA types. The draw calls they make go to the XNA stand-in.
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;

namespace XEL
{
    public static class GraphicsExtensions
    {
        /// <summary>
        /// Runs draw with a render target of the given size bound (target, or a new one when it is
        /// missing, disposed or of another size), cleared to transparent; returns the target.
        /// </summary>
        public static RenderTarget2D DrawToTexture(this GraphicsDevice device, RenderTarget2D target, int width, int height, Action draw)
        {
            return DrawToTexture(device, target, width, height, Color.Transparent, draw, false);
        }

        /// <summary>As above, cleared to clear; with keepContent the target is not cleared.</summary>
        public static RenderTarget2D DrawToTexture(this GraphicsDevice device, RenderTarget2D target, int width, int height, Color clear, Action draw, bool keepContent)
        {
            if (target == null || target.IsDisposed || target.Width != width || target.Height != height)
            {
                if (target != null && !target.IsDisposed)
                {
                    target.Dispose();
                }
                target = new RenderTarget2D(device, width, height);
                keepContent = false;
            }
            device.SetRenderTarget(target);
            if (!keepContent)
            {
                device.Clear(clear);
            }
            draw();
            device.SetRenderTarget(null);
            return target;
        }

        /// <summary>A sphere holding every mesh of the model, in the model's own space.</summary>
        public static BoundingSphere MeasureModel(Model model)
        {
            var transforms = new Matrix[model.Bones.Count];
            model.CopyAbsoluteBoneTransformsTo(transforms);
            BoundingSphere result = new BoundingSphere();
            bool first = true;
            foreach (ModelMesh mesh in model.Meshes)
            {
                BoundingSphere sphere = mesh.BoundingSphere.Transform(transforms[mesh.ParentBone.Index]);
                result = first ? sphere : BoundingSphere.CreateMerged(result, sphere);
                first = false;
            }
            return result;
        }

        public static void ForEachMeshPart(this Model model, Action<ModelMeshPart> action)
        {
            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (ModelMeshPart part in mesh.MeshParts)
                {
                    action(part);
                }
            }
        }

        public static void SetViewProjection(this BasicEffect effect, Camera camera)
        {
            effect.View = camera.View;
            effect.Projection = camera.Projection;
        }

        /// <summary>Applies the first pass of the current technique.</summary>
        public static void ApplyDefaultPass(this Effect effect)
        {
            effect.CurrentTechnique.Passes[0].Apply();
        }

        /// <summary>A new cue of the given name (each call its own instance).</summary>
        public static Cue GetCueUnique(this SoundBank bank, string name)
        {
            return bank.GetCue(name);
        }
    }

    public static class Draw3D
    {
        /// <summary>A textured, coloured unit quad placed by world; the stand-in draws nothing.</summary>
        public static void TexturedQuad(Color color, Texture2D texture, Matrix world, Matrix view, Matrix projection) { }
    }

    /// <summary>Settings of one bloom look.</summary>
    public class BloomSettings
    {
        public BloomSettings(string name, float bloomThreshold, float blurAmount, float bloomIntensity, float baseIntensity,
            float bloomSaturation, float baseSaturation)
        {
            Name = name;
            BloomThreshold = bloomThreshold;
            BlurAmount = blurAmount;
            BloomIntensity = bloomIntensity;
            BaseIntensity = baseIntensity;
            BloomSaturation = bloomSaturation;
            BaseSaturation = baseSaturation;
        }

        public string Name { get; private set; }
        /// <summary>Brightness (0..1) above which a pixel blooms.</summary>
        public float BloomThreshold { get; private set; }
        public float BlurAmount { get; private set; }
        public float BloomIntensity { get; private set; }
        public float BaseIntensity { get; private set; }
        public float BloomSaturation { get; private set; }
        public float BaseSaturation { get; private set; }

        public static BloomSettings[] PresetSettings =
        {
            new BloomSettings("Default", 0.25f, 4, 1.25f, 1, 1, 1),
            new BloomSettings("Soft", 0, 3, 1, 1, 1, 1),
            new BloomSettings("Desaturated", 0.5f, 8, 2, 1, 0, 1),
            new BloomSettings("Saturated", 0.25f, 4, 2, 1, 2, 0),
            new BloomSettings("Blurry", 0, 2, 1, 0.1f, 1, 1),
            new BloomSettings("Subtle", 0.5f, 2, 1, 1, 1, 1),
        };
    }
}
