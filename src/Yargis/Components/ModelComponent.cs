using System;
using System.Collections.Generic;
using System.Linq;
using XEL;
using System.ComponentModel;
using Newtonsoft.Json;
using Microsoft.Xna.Framework.Graphics;
using System.IO;
using System.Runtime.Serialization;
using Microsoft.Xna.Framework;

namespace Yargis.Components
{
    /// <summary>
    /// Represents a 3D model that will be rendered.
    /// </summary>
    [ComponentDescriptor(ComponentCategory = ComponentCategory.Graphics, FriendlyName = "3D Model", Description = "Renders a 3D model.")]
    public class ModelComponent : DrawableEntityComponent
    {
        /// <summary>
        /// Models are shared by normalised asset name across every component, so a loaded mesh's
        /// effects are shared too; Draw therefore restores what it changes.
        /// </summary>
        static Dictionary<string, Model> sharedModels = new Dictionary<string, Model>();

        static RecolorModelEffect recolor;

        /// <summary>
        /// One copy of recolor for each original effect, so parts drawn together each keep their
        /// own texture.
        /// </summary>
        static Dictionary<BasicEffect, RecolorModelEffect> partRecolors = new Dictionary<BasicEffect, RecolorModelEffect>();

        float hueShift;

        #region Properties

        #region model
        [IgnoreDataMember, Browsable(false)]
        public Model Model { get; set; }

        /// <summary>
        /// The name of the 3D model to render.
        /// </summary>
        [EditorModelList]
        public string AssetName { get; set; }

        #endregion

        #region texture
        /// <summary>
        /// The hue shift to apply to the model, if not rendering an override texture.
        /// </summary>
        [DefaultValue(0f), Category("Recoloring"), Browsable(false)]
        public float HueShift
        {
            get { return hueShift; }
            // The value wraps into 0 to 360, so for example 370 is stored as 10 and -30 as 330.
            set { hueShift = value.Wrap(0, 360); }
        }

        /// <summary>
        /// The color to recolor the model to, if not rendering an override texture.
        /// </summary>
        [Category("Recoloring")]
        public IColor OverrideColor { get; set; }

        /// <summary>
        /// If false, disables recoloring.
        /// </summary>
        [IgnoreDataMember]
        [DefaultValue(false), Category("Recoloring")]
        public bool UseOverrideColor
        {
            // Recolouring is enabled exactly when a colour exists; setting true with no colour
            // picks blue, and setting false clears the colour.
            get { return OverrideColor != null; }
            set
            {
                if (value)
                {
                    if (OverrideColor == null)
                        OverrideColor = HSL.Blue;
                }
                else
                    OverrideColor = null;
            }
        }

        private bool PrepareAlteredModelRendering()
        {
            // The recolour path needs a live shared effect; without one the model falls back to
            // plain drawing.
            return (UseOverrideColor || HueShift != 0)
                && recolor != null && !recolor.IsDisposed;
        }

        #endregion

        #region override textures

        /// <summary>
        /// Use this to remove the override texture. To add an override texture, use OverrideTextureAssetName or OverrideTextureFile
        /// </summary>
        [Category("Override Texture"), DefaultValue(false), IgnoreDataMember]
        [Description("Use this to remove the override texture. To add an override texture, use OverrideTextureAssetName or OverrideTextureFile")]
        public bool UseOverrideTexture
        {
            // An override exists only when the field that matches the load type is non-empty.
            get { return (OverrideLoadType == ContentSourceType.Content && !string.IsNullOrEmpty(OverrideTextureAssetName)) || (OverrideLoadType == ContentSourceType.Literal && !string.IsNullOrEmpty(OverrideTextureData)); }
            set
            {
                if (!value)
                {
                    OverrideTextureAssetName = string.Empty;
                    OverrideTextureData = null;
                    OverrideLoadType = ContentSourceType.Content;
                }
            }
        }

        /// <summary>
        /// Override texture name.
        /// </summary>
        [EditorSpriteList, Category("Override Texture")]
        public string OverrideTextureAssetName { get; set; }

        /// <summary>
        /// The override texture itself. This will be ignored in editor as it is not serializable to JSON.
        /// </summary>
        [IgnoreDataMember]
        public Texture2D OverrideTexture;

        /// <summary>
        /// The override texture as loaded from file, Base64 encoded. See System.Convert.ToBase64String for encoding, and OnDeserialize() for usage.
        /// </summary>
        [DefaultValue(null)]
        public string OverrideTextureData;

        /// <summary>
        /// How is the override texture loaded. See OverrideTextureData for literal loading.
        /// </summary>
        [Category("Override Texture"), Browsable(false)]
        public ContentSourceType OverrideLoadType { get; set; }

        /// <summary>
        /// Export custom texture data.
        /// </summary>
        [IgnoreDataMember, Category("Override Texture"), Description("Export custom texture.")]
        public EditorExport Export
        {
            get
            {
                if (OverrideLoadType == ContentSourceType.Literal && OverrideTextureData == null)
                    OnSerialize();
                return new EditorExport(OverrideTextureData, "Texture Data", "texture.json");
            }
            set { } // For the refresh. Ugly? Yeah BLAME DATA BINDING!
        }

        /// <summary>
        /// Loads the texture from file, with "path,encodedtexture" notation.
        /// </summary>
        [EditorSpriteCustom, DefaultValue("Load sprite from file..."), IgnoreDataMember, Category("Override Texture")]
        public string OverrideTextureFile
        {
            get
            {
                if (OverrideLoadType != ContentSourceType.Literal)
                    return "Load sprite from file...";
                if (OverrideTextureData == null)
                    OnSerialize();
                // In literal mode the texture data is regenerated from the loaded texture when it
                // is missing, before its length is reported.
                return "(sprite loaded from file, " + OverrideTextureData.Length + " characters of texture data)";
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                    return;
                // The value is split at the first comma only, so the Base64 payload may itself
                // contain commas. A value with no comma leaves split[1] out of range.
                string[] split = value.Split(new[] { ',' }, 2);
                OverrideTextureAssetName = split[0];
                OverrideTextureData = split[1];
                OverrideLoadType = ContentSourceType.Literal;
                OnDeserialize();
            }
        }
        #endregion

        #endregion

        #region Constructors

        public ModelComponent() : base(CompNames.MODEL)
        {
        }

        public ModelComponent(ModelComponent toCopy)
            : base(toCopy)
        {
            Model = toCopy.Model;
            AssetName = toCopy.AssetName;
            OverrideTextureAssetName = toCopy.OverrideTextureAssetName;
            OverrideLoadType = toCopy.OverrideLoadType;
            OverrideTextureData = toCopy.OverrideTextureData;
            OverrideColor = toCopy.OverrideColor;
            HueShift = toCopy.HueShift;
            // The copy rebuilds its own texture and model binding, so it never shares the
            // original's OverrideTexture.
            OnDeserialize();
        }

        /// <summary>
        /// Builds a model using the asset name provided, defaults to Content.Load path.
        /// </summary>
        /// <param name="asset">Asset name / file name / file path</param>
        public ModelComponent(string asset) : this()
        {
            //Load the model
            AssetName = asset;
            Reload();
        }

        /// <summary>
        /// Builds a model using the asset name provided.
        /// </summary>
        /// <param name="asset">Asset name / file name / file path</param>
        public ModelComponent(string asset, ContentSourceType source) : this()
        {
            AssetName = asset;
            Reload();
        }

        #endregion

        public static List<string> ModelNames
        {
            get
            {
                List<string> result = sharedModels.Keys.ToList();
                // A fresh sorted list is returned, so callers cannot change the cache keys.
                result.Sort();
                return result;
            }
        }

        private static void LightModelEffects(ModelMeshPart part)
        {
            var effect = part.Effect as BasicEffect;
            if (effect != null)
            {
                effect.EnableDefaultLighting();
                effect.AmbientLightColor = new Vector3(0.2f, 0.2f, 0.2f);
                effect.EmissiveColor = new Vector3(0.2f, 0.2f, 0.2f);
            }
        }
        private static void RecolorModelEffects(RecolorModelEffect recolor)
        {
            recolor.EnableDefaultLighting();
            recolor.AmbientLightColor = new Vector3(0.2f, 0.2f, 0.2f);
            recolor.EmissiveColor = new Vector3(0.2f, 0.2f, 0.2f);
            recolor.DiffuseColor = new Vector3(150f / 255f, 150f / 255f, 150f / 255f);
            recolor.SpecularPower = 2;
        }

        static int _globalModelSetVersion = 0;
        /// <summary>
        /// Used to make sure Model can be set without affecting various cloned ModelComponents
        /// </summary>
        protected static int GlobalModelSetVersion { get { return _globalModelSetVersion; } private set { _globalModelSetVersion = value; } }

        /// <summary>
        /// Model set version for this model component instance. Alter Model only without altering this copy of Model without changing ModelSetVersion.
        /// </summary>
        protected int ModelSetVersion { get; private set; }

        /// <summary>
        ///     Loads all the models used in the game
        /// </summary>
        public static void LoadAllModels()
        {
            // Bumping the version makes every existing component reload its model on its next
            // draw, because the dictionary below is replaced.
            GlobalModelSetVersion++;
            
            recolor = new RecolorModelEffect(XEL.Xel.Assets.Content.Load<Effect>("RecolorShader"));
            recolor.Name = "Yargis.Components.ModelComponent.recolor";
            RecolorModelEffects(recolor);
            partRecolors.Clear();

            //load in the names of all models
            List<string> memberNames = XEL.Xel.Assets.Content.Load<List<string>>("Models/model-names");

            for (int i = 0; i < Global.Game.Mods.Count; i++)
                memberNames.AddRange(Global.Game.Mods[i].GetModelList());

            //create a dictionary with the same number of elements as names, to fill with model names and references
            XEL.Xel.Assets.Models = sharedModels = new Dictionary<string, Model>(memberNames.Count);

            //cycle through and load both into the dictionary.
            for (int i = 0; i < memberNames.Count; i++)
            {
                string key;
                string modelFileString = memberNames[i];

                // Keys are stored with normalised slashes, but loading still uses the raw name.
                key = MiscUtils.ConvertFileNameSlashes(modelFileString);
                try
                {
                    var model = XEL.Xel.Assets.Content.Load<Model>(modelFileString);
                    model.ForEachMeshPart(LightModelEffects);
                    sharedModels.Add(key, model);
                }
                catch { }
            }
        }

        private void Reload()
        {
            // The version is recorded even without graphics, so Draw does not retry the reload on
            // every frame.
            ModelSetVersion = GlobalModelSetVersion;
            if (Global.NoGraphics) return;
            Model model = null;
            if (!string.IsNullOrEmpty(AssetName))
            {
                string fileName = MiscUtils.ConvertFileNameSlashes(AssetName);
                // The lookup is a linear, case-insensitive scan, because dictionary keys are
                // compared case-sensitively.
                foreach (var shared in sharedModels)
                {
                    if (shared.Key.Equals(fileName, StringComparison.OrdinalIgnoreCase))
                    {
                        model = shared.Value;
                        break;
                    }
                }
                if (model == null)
                {
                    try
                    {
                        model = XEL.Xel.Assets.Content.Load<Model>(fileName);
                        sharedModels.Add(fileName, model);
                    }
                    catch { }
                }
            }
            Model = model;
        }

        private static void StoreOriginalEffect(ModelMeshPart part)
        {
            // The original BasicEffect is stashed in Tag while the shared recolour effect takes
            // the part's place.
            if (part.Effect is BasicEffect) part.Tag = part.Effect;
        }

        /// <summary>
        /// This restores a part swapped by a previous recoloured draw, so the plain paths never
        /// render with the recolour effect.
        /// </summary>
        private static BasicEffect GetOriginalEffect(ModelMeshPart part)
        {
            var basicEffect = part.Effect as BasicEffect;
            if (basicEffect == null)
            {
                basicEffect = part.Tag as BasicEffect;
                if (basicEffect != null)
                {
                    part.Effect = basicEffect;
                    part.Tag = null;
                }
            }
            return basicEffect;
        }

        private static void CountPrimitives(ModelMeshPart part)
        {
            DrawCounts.PolygonCount += part.PrimitiveCount;
        }
        
        /// <summary>
        /// Draws the model in 3D space
        /// </summary>
        /// <param name="w">World transformation info</param>
        /// <param name="v">View transformation matrix</param>
        /// <param name="p">Projection transformation matrix</param>
        public override void Draw(Info3D w, Matrix v, Matrix p)
        {
            // Reloading after a global model reload keeps this component from drawing a stale
            // Model.
            if (ModelSetVersion != GlobalModelSetVersion)
                OnDeserialize();
            if (Model == null) return;
            
            w = w.Adjust(Adjust);
            if (Owner != null) w += Owner.ZFighterAdjust;

            Settings.Update(XEL.Xel.Graphics.Device);

            XEL.Xel.Graphics.Device.SamplerStates[0] = SamplerState.LinearClamp;
            List<KVPair<BasicEffect, Texture2D>> overriden = null;
            try
            {
                if (PrepareAlteredModelRendering())
                {
                    Model.ForEachMeshPart(RecolorOriginalEffect);
                }
                else if (OverrideTexture != null)
                {
                    overriden = new List<KVPair<BasicEffect, Texture2D>>();
                    Model.ForEachMeshPart(part =>
                    {
                        var effect = GetOriginalEffect(part);
                        if (effect != null)
                        {
                            // Only textures actually replaced are recorded, so the finally block
                            // restores exactly those.
                            if (!ReferenceEquals(effect.Texture, OverrideTexture))
                            {
                                overriden.Add(new KVPair<BasicEffect, Texture2D>(effect, effect.Texture));
                                effect.Texture = OverrideTexture;
                            }
                            effect.Alpha = Alpha;
                        }
                        CountPrimitives(part);
                    });
                }
                else
                {
                    Model.ForEachMeshPart(part =>
                    {
                        var effect = GetOriginalEffect(part);
                        if (effect != null)
                        {
                            effect.Alpha = Alpha;
                        }
                        CountPrimitives(part);
                    });
                }
                Model.Draw(w.Matrix, v, p);
            }
            finally
            {
                // Shared effects must get their original textures back, or other components using
                // the same model would show this override.
                if (overriden != null)
                    for (int i = overriden.Count - 1; i >= 0; --i)
                        overriden[i].Key.Texture = overriden[i].Value;
            }
        }

        /// <summary>
        /// The recolour effect's copy for the part's original effect is set up just before drawing,
        /// so its parameters reflect only this component.
        /// </summary>
        private void RecolorOriginalEffect(ModelMeshPart part)
        {
            BasicEffect originalEffect = GetOriginalEffect(part);

            if (originalEffect != null)
            {
                StoreOriginalEffect(part);
                // The part keeps the recolour effect after drawing; the next plain draw swaps the
                // original back through GetOriginalEffect.
                RecolorModelEffect partRecolor;
                if (!partRecolors.TryGetValue(originalEffect, out partRecolor))
                    partRecolors[originalEffect] = partRecolor = (RecolorModelEffect)recolor.Clone();
                part.Effect = partRecolor;

                if (UseOverrideColor)
                {
                    partRecolor.ColorizeEnabled = true;
                    partRecolor.Colorize = OverrideColor.ToXNA().ToVector3();
                }
                else
                    partRecolor.ColorizeEnabled = false;

                partRecolor.HueShift = HueShift;
                partRecolor.Alpha = Alpha;

                if (OverrideTexture != null)
                {
                    partRecolor.Texture = OverrideTexture;
                    partRecolor.TextureEnabled = true;
                }
                else
                {
                    partRecolor.Texture = originalEffect.Texture;
                    partRecolor.TextureEnabled = originalEffect.TextureEnabled;
                }
            }
            CountPrimitives(part);
        }

        public override RenderSettings SettingsforType
        {
            get { return RenderSettings.Model.Copy; }
        }

        public override IEntityComponent Copy()
        {
            return new ModelComponent(this);
        }

        public override void OnDeserialize()
        {
            if (Global.NoGraphics) return;
            base.OnDeserialize();
            Reload();
            // The texture is cleared first so that a changed load type never keeps a stale
            // texture.
            OverrideTexture = null;
            switch (OverrideLoadType)
            {
                case ContentSourceType.Content:
                    if (!string.IsNullOrEmpty(OverrideTextureAssetName))
                        OverrideTexture = XEL.Xel.Assets.Sprites[OverrideTextureAssetName];
                    break;
                case ContentSourceType.Literal:
                    if (!string.IsNullOrEmpty(OverrideTextureData))
                    {
                        using (MemoryStream stream = new MemoryStream(Convert.FromBase64String(OverrideTextureData)))
                            OverrideTexture = Texture2D.FromStream(Global.Game.GraphicsDevice, stream);
                    }
                    break;
                default:
                    // Any new load type must be handled here, or deserialising it will throw.
                    throw new InvalidOperationException("Unknown load type: " + OverrideLoadType);
            }
        }

        public override void OnSerialize()
        {
            if (OverrideLoadType == ContentSourceType.Literal)
            {
                if (OverrideTexture != null && !OverrideTexture.IsDisposed)
                {
                    // Clearing first means a failed PNG encode leaves no stale data behind.
                    OverrideTextureData = null;
                    using (MemoryStream stream = new MemoryStream())
                    {
                        OverrideTexture.SaveAsPng(stream, OverrideTexture.Width, OverrideTexture.Height);
                        OverrideTextureData = Convert.ToBase64String(stream.ToArray());
                    }
                }
            }
            else // Release the memory
                OverrideTextureData = null;
        }
    }
}
