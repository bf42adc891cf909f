using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using XEL;
using XEL.IO;
using System.IO;
using System.Runtime.Serialization;
using NLua;
using Newtonsoft.Json;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;

namespace Yargis.Components
{
	/// <summary>
	/// A sprite is a 2D image that renders onto a flat surface in 3D space via a textured quad.
	/// </summary>
	[ComponentDescriptor(
		ComponentCategory = ComponentCategory.Graphics,
		FriendlyName = "Sprite",
		Description="Renders a 2D image onto a flat surface in 3D space via textured quad.")]
	public class SpriteComponent : DrawableEntityComponent
	{

		// vertex and index arrays, to define our quad
		public static readonly short[] Indices = new short[] {
			0, 1, 2,
			2, 3, 0
		};

		/// <summary>
		/// Corners run counter-clockwise from bottom-left, giving a 2x2 quad centered on the
		/// origin, so one world unit of scale covers two units of space. Texture coordinates map
		/// (0,0) to the bottom-left corner.
		/// </summary>
		public static readonly VertexPositionTexture[] Vertices =
		{
			new VertexPositionTexture(new Vector3(-1, -1, 0), new Vector2(0, 0)),
			new VertexPositionTexture(new Vector3(-1, 1, 0), new Vector2(0, 1)),
			new VertexPositionTexture(new Vector3(1, 1, 0), new Vector2(1, 1)),
			new VertexPositionTexture(new Vector3(1, -1, 0), new Vector2(1, 0))
		};

		/// <summary>
		/// Native XNA texture.
		/// </summary>
		[IgnoreDataMember]
		public Texture2D Texture;

		/// <summary>
		/// Optionally defines the angle to rotate the hue of the texture.
		/// </summary>
		[Browsable(false)]
		[DefaultValue(0f)]
		[Category("Recoloring")]
		public float HueShift
		{
			get { return _hueShift; }
			// Stored wrapped into the 0 to 360 range, so for example 370 is stored as 10 and -30
			// as 330.
			set { _hueShift = XELMath.Wrap(value, 0, 360); }
		}
		float _hueShift = 0f;

		/// <summary>
		/// Optionally overrides all pixel color in the source texture.
		/// </summary>
		[Category("Recoloring")]
		public IColor OverrideColor
		{
			get { return overrideColor; }
			set { overrideColor = value; }
		}
		IColor overrideColor = null;

		/// <summary>
		/// If enabled, overrides all pixel colors in the source texture.
		/// </summary>
		[Category("Recoloring")]
		[IgnoreDataMember]
		[DefaultValue(false)]
		public bool UseOverrideColor
		{
			// The flag is derived from OverrideColor rather than stored, so it is never serialized
			// on its own; a null color means "off".
			get { return !Object.Equals(OverrideColor, null); }
			set 
			{
				if (!value)
				{
					OverrideColor = null;
				}
				else
				{
					if (Object.Equals(OverrideColor, null))
					{
						// Switching on keeps any color already set and only falls back to blue
						// when there is none.
						OverrideColor = HSL.Blue;
					}
				}
			}
		}

		// flag if we're recoloring colors
		private bool RecolorShaderAvailable()
		{
			// The shared recolor effect is used only when recoloring is requested and the effect
			// is loaded and not disposed; otherwise drawing falls back to the per-instance
			// BasicEffect.
			if (UseOverrideColor || HueShift != 0)
			{ 
				if (colorEffect != null)
				{
					if (!colorEffect.IsDisposed)
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// An editor-list of all loaded sprite names.
		/// </summary>
		public static List<string> SpriteNames
		{
			get
			{
				var all = Xel.Assets.Sprites.Keys.ToList();
				all.Sort();
				return all;
			}
		}

		/// <summary>
		/// Loads all sprite assets.
		/// </summary>
		public static void LoadAllSprites()
		{
			// The recolor effect is static and shared by every sprite, so it must be loaded here
			// before any sprite can recolor.
			colorEffect = new RecolorModelEffect(Xel.Assets.Content.Load<Effect>("shaders/colorshader"));
			colorEffect.Name = "RecolorModel";
			Xel.Assets.Sprites = MiscUtils.LoadFileTreePreservePath<Texture2D>(Xel.Assets.Content, Global.Game, "sprites");
		}

		/// <summary>
		/// Default constructor.
		/// </summary>
		public SpriteComponent()
			: base("sprite")
		{
			// -1 means "use the texture's own size", which SetSize resolves once a texture exists.
			this.Width = this.Height = -1;
		}

		/// <summary>
		/// Copy constructor.
		/// </summary>
		/// <param name="toCopy">The sprite component to copy.</param>
		public SpriteComponent(SpriteComponent toCopy)
			: this(toCopy, false)
		{ }

		/// <summary>
		/// Copy constructor.
		/// </summary>
		/// <param name="toCopy">The sprite component to copy.</param>
		/// <param name="shallow">Whether to make as shallow a copy as possible.</param>
		public SpriteComponent(SpriteComponent toCopy, bool shallow)
			: base(toCopy)
		{
			AssetName = toCopy.AssetName;
			Width = toCopy.Width;
			Height = toCopy.Height;
			FaceCamera = toCopy.FaceCamera;
			scaleType = toCopy.scaleType;
			loadType = toCopy.loadType;
			TextureData = toCopy.TextureData;
			OverrideColor = toCopy.OverrideColor;
			HueShift = toCopy.HueShift;

			// A shallow copy shares the source's Texture object; a deep copy rebuilds its own
			// texture from AssetName or TextureData.
			if (shallow)
			{
				this.Texture = toCopy.Texture;
				SetSize(Width, Height);
			}
			else
			{
				if (loadType == ContentSourceType.Literal && TextureData == null)
				{
					toCopy.OnSerialize();
					TextureData = toCopy.TextureData;
				}
				OnDeserialize();
			}
		}

		/// <summary>
		/// Creates a new sprite.
		/// </summary>
		/// <param name="theTexture">The texture to use.</param>
		/// <param name="name">Name of the sprite.</param>
		public SpriteComponent(Texture2D theTexture, string name)
			: this(theTexture, name, -1, -1)
		{ }

		/// <summary>
		/// Creates a new sprite.
		/// </summary>
		/// <param name="theTexture">The texture to use.</param>
		/// <param name="name">Name of the sprite.</param>
		/// <param name="w">Width to scale to.</param>
		/// <param name="h">Height to scale to.</param>
		public SpriteComponent(Texture2D theTexture, string name, int w, int h)
			: this()
		{
			Name = name;
			Texture = theTexture;
			loadType = ContentSourceType.Literal;
			SetSize(w, h);
		}

		/// <summary>
		/// Creates a new sprite from the built-in sprite repository.
		/// </summary>
		/// <param name="name">Name of the sprite.</param>
		public SpriteComponent(string name)
			: this(name, -1, -1)
		{ }

		/// <summary>
		/// Creates a new sprite from the built-in sprite repository.
		/// </summary>
		/// <param name="spritesKeyName">Name/key/file path to the sprite to load.</param>
		/// <param name="w">Width to scale to.</param>
		/// <param name="h">Height to scale to.</param>
		public SpriteComponent(string spritesKeyName, float w, float h)
			: this()
		{
			// Only sprites created by key scale by aspect ratio; other constructors keep the
			// default scale type.
			scaleType = TextureScaleType.TextureAspectRatio;
			// Throws KeyNotFoundException if the key is not among the loaded sprites.
			Texture = Xel.Assets.Sprites[spritesKeyName];
			AssetName = spritesKeyName;
			SetSize(w, h);
		}

		/// <summary>
		/// Overrides the shader being used display the sprite.
		/// </summary>
		private static RecolorModelEffect colorEffect = null;

		/// <summary>
		/// Defines how the sprite will load its texture.
		/// </summary>
		public ContentSourceType loadType;

		public override RenderSettings SettingsforType
		{
			get 
			{ 
				return RenderSettings.Quad; 
			}
		}

		private BasicEffect drawingEffect;
		private string _assetName;

		[EditorSpriteList()]
		public string AssetName
		{
			get { return _assetName; }
			set { _assetName = value; }
		}

		/// <summary>
		/// Exports the dynamic texture as a serialized data stream.
		/// </summary>
		[Description("Export custom sprite.")]
		[IgnoreDataMember]
		[Category("Export")]
		public EditorExport Export
		{
			get
			{
				if (loadType == ContentSourceType.Literal)
				{
					if (TextureData == null)
					{
						// Custom textures are encoded to base64 only when first exported, so
						// TextureData may be null until then.
						OnSerialize();
					}
				}
				return new EditorExport(TextureData, "Sprite.JSON", "Save Sprite As");
			}
			set
			{
			}
		}

		/// <summary>
		/// Serialized custom texture data.
		/// </summary>
		[DefaultValue(null)]
		public string TextureData = null;

		/// <summary>
		/// Grabs or sets a custom sprite texture from a file on disk.
		/// </summary>
		[IgnoreDataMember]
		[EditorSpriteCustom()]
		[DefaultValue("Load sprite from file...")]
		public string File
		{
			get 
			{
				if (loadType == ContentSourceType.Literal)
				{
					if (TextureData == null)
					{
						OnSerialize();
					}
					// Length here is the number of base64 characters, which the label reports as
					// bytes.
					return "[Custom texture: " + TextureData.Length + " bytes]";
				}
				return "Load sprite from file...";
			}
			set
			{
				if (!String.IsNullOrEmpty(value))
				{
					// Expected format is "name,base64data"; a value without a comma leaves parts
					// with one element and parts[1] throws.
					var parts = value.Split(new char[] { ',' }, 2);
					Name = parts[0];
					TextureData = parts[1];
					this.loadType = ContentSourceType.Literal;
					Texture = null;
					// Resets to the image's own size, but the texture is only decoded later by
					// OnDeserialize, so a -1 stays here while Texture is still null.
					SetSize(-1, -1);
				}
			}
		}

		/// <summary>
		/// If true, the sprite will always face the camera.
		/// </summary>
		[Description("If true, the sprite will always face the camera.")]
		[DefaultValue(false)]
		public bool FaceCamera
		{
			get { return faceCamera; }
			set { faceCamera = value; }
		}
		private bool faceCamera = false;

		/// <summary>
		/// Scaling width.
		/// </summary>
		[Category("Size")]
		[Description("Width to scale the sprite to. Enter -1 for the sprite's default width.")]
		public float Width
		{
			get { return _width; }
			set { _width = value; }
		}

		private float _width;

		/// <summary>
		/// Scaling height.
		/// </summary>
		[Description("Height to scale the sprite to. Enter -1 for the sprite's default height.")]
		[Category("Size")]
		public float Height
		{
			get { return _height; }
			set { _height = value; }
		}

		private float _height;

		/// <summary>
		/// Determines how to scale the image in world space.
		/// </summary>
		[Category("Size")]
		public TextureScaleType scaleType
		{
			get { return _scaleType; }
			set { _scaleType = value; }
		}
		private TextureScaleType _scaleType;


		/// <summary>
		/// Deep copies the component.
		/// </summary>
		/// <returns>The new sprite.</returns>
		public override IEntityComponent Copy()
		{
			return new SpriteComponent(this);
		}

		/// <summary>
		/// Disposes of the XNA texture and rendering effect.
		/// </summary>
		/// <param name="disposing">Whether to free managed resources.</param>
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			if (drawingEffect != null)
			{
				drawingEffect.Dispose();
				drawingEffect = null;
			}
		}

		/// <summary>
		/// Generates the XNA texture from the stored content in the complex JSON object structure.
		/// </summary>
		public override void OnDeserialize()
		{
			// Without a graphics device no texture can be created, so Texture stays null in that
			// mode.
			if (Global.NoGraphics)
			{
				return;
			}

			switch (loadType)
			{
				case ContentSourceType.Content:
					if (!String.IsNullOrEmpty(AssetName) && Xel.Assets.Sprites.ContainsKey(AssetName))
					{
						Texture = Xel.Assets.Sprites[AssetName];
					}
					break;
				case ContentSourceType.Literal:
					{
						if (!String.IsNullOrEmpty(TextureData))
						{
							using (var ms = new MemoryStream(Convert.FromBase64String(TextureData)))
							{
								Texture = Texture2D.FromStream(Global.Game.GraphicsDevice, ms);
							}
						}
					}
					break;
				case ContentSourceType.Path:
				default:
					// Path and unknown load types throw instead of leaving the sprite blank.
					throw new InvalidOperationException("Sprite component does not yet support loading from resource type " + loadType);
			}
			// Run after loading so any -1 size is replaced by the size of the new texture.
			SetSize(Width, Height);
		}

		/// <summary>
		/// Store the texture as a base64 data stream.
		/// </summary>
		public override void OnSerialize()
		{
			if (loadType == ContentSourceType.Literal)
			{
				if (Texture != null && !Texture.IsDisposed)
				{
					// Cleared first so a failed PNG encode does not leave stale data from an
					// earlier texture.
					TextureData = null;
					using (var ms = new MemoryStream())
					{
						this.Texture.SaveAsPng(ms, this.Texture.Width, this.Texture.Height);
						TextureData = Convert.ToBase64String(ms.ToArray());
					}
				}
			}
			else
			{
				// Content-loaded sprites are restored by AssetName, so no image data is stored for
				// them.
				TextureData = null;
			}
		}


		/// <summary>
		/// Loads a directly provided texture.
		/// </summary>
		/// <param name="tex">Texture to load.</param>
		/// <param name="name">Name for the texture.</param>
		public void LoadResource(Texture2D tex, string name)
		{
			AssetName = name;
			Texture = tex;
		}


		/// <summary>
		/// Loads a texture from a dictionary.
		/// </summary>
		/// <param name="sprites">Dictionary of textures.</param>
		/// <param name="name">Name/key of the texture to load.</param>
		public void LoadResource(Dictionary<string, Texture2D> sprites, string name)
		{
			AssetName = name;
			Texture = sprites[name];
		}

		/// <summary>
		/// Loads a texture.
		/// </summary>
		/// <param name="source">Source/provider of the texture.</param>
		/// <param name="name">Name/key of the texture to load.</param>
		public void LoadResource(object source, string name)
		{
			AssetName = name;
			// Any other source type leaves the texture unchanged while AssetName is still updated.
			if (source is Game)
			{
				Texture = ((Game)source).Content.Load<Texture2D>(name);
			}
			else if(source is ContentManager)
			{
				Texture = ((ContentManager)source).Load<Texture2D>(name);
			}
			else if(source is AssetManager)
			{
				Texture = ((AssetManager)source).Load<Texture2D>(name);
			}
		}

		/// <summary>
		/// Sets the size of the displayed quad (in pixels).
		/// </summary>
		/// <param name="w">Width in pixels.</param>
		/// <param name="h">Height in pixels.</param>
		public void SetSize(float w, float h)
		{
			//replace -1s with default image size
			if (Texture != null)
			{
				if (w == -1)
				{
					// Only the exact value -1 is replaced; other negative or zero sizes pass
					// through as given.
					w = Texture.Bounds.Width;
				}
				if (h == -1)
				{
					h = Texture.Bounds.Height;
				}
			}
			//set properties
			this.Width = w;
			this.Height = h;
		}

		/// <summary>
		/// Provides the full world matrix to apply, taking into account the setup of the GUI quad.
		/// </summary>
		/// <param name="objectWorld">The object's location and orientation.</param>
		/// <returns>World matrix to apply.</returns>
		public Info3D GetWorld(Info3D objectWorld)
		{
			//move the quad into place
			Vector2 size = new Vector2(Width, Height);
			if (scaleType == TextureScaleType.TextureAspectRatio)
			{
				// Aspect-ratio mode keeps only the direction of (Width, Height); for example
				// 200x100 becomes about (0.894, 0.447), so the object's scale sets the actual
				// size.
				size = Vector2.Normalize(size);
			}
			else if (scaleType == TextureScaleType.Custom)
			{
				// Custom mode ignores Width and Height completely and uses the object's scale
				// alone.
				size = Vector2.One;
			}
			objectWorld.scale *= new Vector3(size, 1);

			Info3D world = objectWorld.Adjust(Adjust);
			// The 180 degree turn about X flips the quad so the texture's v axis runs the way the
			// texture is meant to be seen.
			world.Orientation *= MathExtensions.ToQuaternion(new Vector3(MathHelper.ToRadians(180), 0, 0));

			if (Owner != null)
			{
				// Added offset keeps coplanar sprites on the same owner from flickering against
				// each other.
				world += Owner.ZFighterAdjust;
			}

			return world;
		}

		/// <summary>
		/// Renders the textured quad to the display.
		/// </summary>
		/// <param name="world">The view object coordinate location at time of drawing.</param>
		/// <param name="v">The view.</param>
		/// <param name="p">The projection.</param>
		public override void Draw(Info3D world, Matrix v, Matrix p)
		{
			//[re]load the texture if not initialized; or the graphics card was reset/lost.
			if (Texture == null || Texture.IsDisposed || Texture.GraphicsDevice.IsDisposed)
			{
				// Covers a texture never loaded or lost with a disposed device, by rebuilding it
				// from its stored source.
				OnDeserialize();
			}

			GraphicsDevice gd = Global.Game.GraphicsDevice;
			RenderSettings settings = this.Settings;
			settings.Update(gd);

			//initialize the effect, if not retained during device reset or otherwise
			if (drawingEffect == null || drawingEffect.GraphicsDevice != gd)
			{
				// Effects belong to one device, so a new one is made after the device has been
				// replaced.
				drawingEffect = new BasicEffect(gd);
			}

			//apply the quad stuff
			Info3D w = new Info3D(world);

			//face the quad towards the camera?
			if (FaceCamera)
			{
				// The owner's and the Adjust spin about Z are kept and applied on top of the
				// billboard, so a rotated sprite still turns while facing the camera.
				Quaternion addRotation = MathExtensions.ToQuaternion(Matrix.CreateRotationZ(MathExtensions.ToVector3(w.Orientation).Z + MathExtensions.ToVector3(Adjust.Orientation).Z));
				w.Orientation = MathExtensions.ToQuaternion(Matrix.CreateBillboard(w.Location, Global.Session.Camera.Position, Global.Session.Camera.Up, Global.Session.Camera.Forward)) * addRotation;
			}


			Effect renderWith;
			if (RecolorShaderAvailable())
			{
				colorEffect.World = GetWorld(w).Matrix;
				colorEffect.View = v;
				colorEffect.Projection = p;
				colorEffect.Alpha = Alpha;
				colorEffect.TextureEnabled = true;
				colorEffect.Texture = Texture;
				if (UseOverrideColor)
				{
					colorEffect.Colorize = OverrideColor.ToXNA().ToVector3();
					colorEffect.ColorizeEnabled = true;
				}
				else
				{
					colorEffect.ColorizeEnabled = false;
				}
				colorEffect.HueShift = HueShift;
				renderWith = colorEffect;
			}
			else
			{
				drawingEffect.World = GetWorld(w).Matrix;
				drawingEffect.View = v;
				drawingEffect.Projection = p;
				drawingEffect.Alpha = Alpha;
				drawingEffect.TextureEnabled = true;
				drawingEffect.Texture = Texture;
				renderWith = drawingEffect;
			}

			if (gd.GraphicsProfile == GraphicsProfile.HiDef)
			{
				// Wrap sampling is only set on HiDef.
				gd.SamplerStates[0] = SamplerState.LinearWrap;
			}

			// Culling is disabled because the quad is flipped and billboarded, so its winding can
			// face either way.
			gd.RasterizerState = RasterizerState.CullNone;
			
			//draw
			try
			{
				// Exceptions from drawing are swallowed, so a failed draw skips the sprite for
				// this frame and the sprite count still goes up.
				for (int i = 0; i < renderWith.CurrentTechnique.Passes.Count; i++)
				{
					renderWith.CurrentTechnique.Passes[i].Apply();
					renderWith.GraphicsDevice.DrawUserIndexedPrimitives<VertexPositionTexture>(
							PrimitiveType.TriangleList,
							Vertices, 0, 4,
							Indices, 0, 2);
				}
			}
			catch { }

			DrawCounts.SpriteCount++;
		}
	}
}
