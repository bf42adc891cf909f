using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Yargis
{
	/// <summary>Renders 3d models with various lighting effects.</summary>
	public class RecolorModelEffect : Effect, IEffectFog, IEffectLights, IEffectMatrices
	{
		/// <summary>
		/// Handles are looked up once in CacheEffectParameters. Properties such as SpecularColor,
		/// FogColor and Texture read and write them directly.
		/// </summary>
		EffectParameter textureParam;
		EffectParameter diffuseColorParam;
		EffectParameter emissiveColorParam;
		EffectParameter specularColorParam;
		EffectParameter specularPowerParam;
		EffectParameter eyePositionParam;
		EffectParameter fogColorParam;
		EffectParameter fogVectorParam;
		EffectParameter worldParam;
		EffectParameter worldInverseTransposeParam;
		EffectParameter worldViewProjParam;
		EffectParameter shaderIndexParam;
		EffectParameter colorizeParam;
		EffectParameter colorizeEnabledParam;
		EffectParameter hueParam;
		
		/// <summary>
		/// These values live on the C# side. OnApply uploads them only when their dirty flag is
		/// set.
		/// </summary>
		bool lightingEnabled;
		bool preferPerPixelLighting;
		bool oneLight;
		bool vertexColorEnabled;
		bool textureEnabled;
		
		/// <summary>
		/// Filled in by OptionsGraphics.UpdateCamera through its ref parameter.
		/// </summary>
		Matrix worldView;
		
		Matrix world = Matrix.Identity;
		Matrix view = Matrix.Identity;
		Matrix projection = Matrix.Identity;
		
		Vector3 diffuseColor = Vector3.One;
		Vector3 emissiveColor = Vector3.Zero;
		Vector3 ambientLightColor = Vector3.Zero;
		float alpha = 1;
		Vector3 colorize = Vector3.Zero;
		bool colorizeEnabled = false;
		float hueShift;

		DirectionalLight light0;
		DirectionalLight light1;
		DirectionalLight light2;

		bool fogEnabled;
		float fogStart;
		float fogEnd = 1;

		/// <summary>
		/// Starts as All, so the first Apply uploads every derived value.
		/// </summary>
		EffectDirtyFlags dirtyFlags = EffectDirtyFlags.All;

		/// <summary>
		/// Creates a new effect.
		/// </summary>
		/// <param name="device">The graphics device.</param>
		/// <param name="effectCode">The compiled effect code data.</param>
		public RecolorModelEffect(GraphicsDevice device, byte[] effectCode)
		: base(device, effectCode)
		{
			// Must run before the lines below, since DirectionalLight0 and SpecularColor use the
			// handles and lights it creates.
			CacheEffectParameters(null);
			
			// Default light
			DirectionalLight0.Enabled = true;

			// Specular values go straight to the parameters and set no dirty flag.
			SpecularColor = Vector3.One;
			SpecularPower = 16;
		}

		/// <summary>
		/// Creates a new instance of a model effect.
		/// </summary>
		/// <param name="toCopy">The effect to copy.</param>
		public RecolorModelEffect(Effect toCopy)
			: base(toCopy)
		{
			CacheEffectParameters(null);
			
			// Default light
			DirectionalLight0.Enabled = true;

			SpecularColor = Vector3.One;
			SpecularPower = 16;
		}

		/// <summary>
		/// Creates a new ModelEffect by cloning parameter settings from an existing instance.
		/// </summary>
		/// <param name="cloneSource">The source to clone from.</param>
		protected RecolorModelEffect(RecolorModelEffect cloneSource)
			: base(cloneSource)
		{
			// Passing the source makes the new lights copy its light settings. The other values
			// are copied field by field below.
			CacheEffectParameters(cloneSource);
			
			lightingEnabled = cloneSource.lightingEnabled;
			preferPerPixelLighting = cloneSource.preferPerPixelLighting;
			fogEnabled = cloneSource.fogEnabled;
			vertexColorEnabled = cloneSource.vertexColorEnabled;
			textureEnabled = cloneSource.textureEnabled;
			
			world = cloneSource.world;
			view = cloneSource.view;
			projection = cloneSource.projection;
			
			diffuseColor = cloneSource.diffuseColor;
			emissiveColor = cloneSource.emissiveColor;
			ambientLightColor = cloneSource.ambientLightColor;
			alpha = cloneSource.alpha;
			colorize = cloneSource.colorize;
			colorizeEnabled = cloneSource.colorizeEnabled;
			hueShift = cloneSource.hueShift;
			
			fogStart = cloneSource.fogStart;
			fogEnd = cloneSource.fogEnd;
		}


		/// <summary>
		/// Gets or sets the world matrix.
		/// </summary>
		public Matrix World
		{
			get { return world; }
			// Fog also depends on the world matrix, so changing World marks fog for recomputation
			// as well as the transforms.
			set { world = value; dirtyFlags |= EffectDirtyFlags.World | EffectDirtyFlags.WorldViewProj | EffectDirtyFlags.Fog; }
		}


		/// <summary>
		/// Gets or sets the view matrix.
		/// </summary>
		public Matrix View
		{
			get { return view; }
			// The eye position is taken from the view, so it is marked dirty too.
			set { view = value; dirtyFlags |= EffectDirtyFlags.WorldViewProj | EffectDirtyFlags.EyePosition | EffectDirtyFlags.Fog; }
		}


		/// <summary>
		/// Gets or sets the projection matrix.
		/// </summary>
		public Matrix Projection
		{
			get { return projection; }
			set { projection = value; dirtyFlags |= EffectDirtyFlags.WorldViewProj; }
		}


		/// <summary>
		/// Gets or sets the material diffuse color (range 0 to 1).
		/// </summary>
		public Vector3 DiffuseColor
		{
			get { return diffuseColor; }
			set { diffuseColor = value; dirtyFlags |= EffectDirtyFlags.MaterialColor; }
		}


		/// <summary>
		/// Gets or sets the material emissive color (range 0 to 1).
		/// </summary>
		public Vector3 EmissiveColor
		{
			get { return emissiveColor; }
			set { emissiveColor = value; dirtyFlags |= EffectDirtyFlags.MaterialColor; }
		}


		/// <summary>
		/// Gets or sets the material specular color (range 0 to 1).
		/// </summary>
		public Vector3 SpecularColor
		{
			// There is no C# copy of this value; it is read back from the parameter.
			get { return specularColorParam.GetValueVector3(); }
			set { specularColorParam.SetValue(value); }
		}


		/// <summary>
		/// Gets or sets the material specular power.
		/// </summary>
		public float SpecularPower
		{
			get { return specularPowerParam.GetValueSingle(); }
			set { specularPowerParam.SetValue(value); }
		}
		
		/// <summary>
		/// Gets or sets the material alpha.
		/// </summary>
		public float Alpha
		{
			get { return alpha; }
			set { alpha = value; dirtyFlags |= EffectDirtyFlags.MaterialColor; }
		}

		/// <summary>
		/// Gets or sets the colorize color.
		/// </summary>
		public Vector3 Colorize
		{
			get { return colorize; }
			set { colorize = value; dirtyFlags |= EffectDirtyFlags.MaterialColor; }
		}
		public bool ColorizeEnabled
		{
			get { return colorizeEnabled; }
			set { colorizeEnabled = value; dirtyFlags |= EffectDirtyFlags.MaterialColor; }
		}
		public float HueShift
		{
			get { return hueShift; }
			set { hueShift = value; dirtyFlags |= EffectDirtyFlags.MaterialColor; }
		}

		/// <summary>
		/// Gets or sets whether the model is lit during rendering.
		/// </summary>
		public bool LightingEnabled
		{
			get { return lightingEnabled; }
			set
			{
				// Flags are raised only on a real change, so setting the same value again does not
				// force a shader index rebuild.
				if (lightingEnabled != value)
				{
					lightingEnabled = value;
					// UpdateMaterialColor takes lightingEnabled into account, so the material
					// colors must be recomputed along with the shader index.
					dirtyFlags |= EffectDirtyFlags.MaterialColor | EffectDirtyFlags.ShaderIndex;
				}
			}
		}

		/// <summary>
		/// Gets or sets whether per-pixel lighting should be preferred to per-vertex lighting.
		/// </summary>
		public bool PreferPerPixelLighting
		{
			get { return preferPerPixelLighting; }
			set
			{
				if (preferPerPixelLighting != value)
				{
					preferPerPixelLighting = value;
					dirtyFlags |= EffectDirtyFlags.ShaderIndex;
				}
			}
		}


		/// <summary>
		/// Gets or sets the ambient light color (range 0 to 1).
		/// </summary>
		public Vector3 AmbientLightColor
		{
			get { return ambientLightColor; }
			set { ambientLightColor = value; dirtyFlags |= EffectDirtyFlags.MaterialColor; }
		}


		/// <summary>
		/// Gets or sets the first directional light (always on).
		/// </summary>
		public DirectionalLight DirectionalLight0
		{
			// The light objects are created in CacheEffectParameters. Only their settings change,
			// never the instances.
			get { return light0; }
		}


		/// <summary>
		/// Gets or sets the second directional light (off by default).
		/// </summary>
		public DirectionalLight DirectionalLight1
		{
			get { return light1; }
		}


		/// <summary>
		/// Gets or sets the third directional light (off by default).
		/// </summary>
		public DirectionalLight DirectionalLight2
		{
			get { return light2; }
		}


		/// <summary>
		/// Gets or sets whether fog is enabled.
		/// </summary>
		public bool FogEnabled
		{
			get { return fogEnabled; }
			set
			{
				if (fogEnabled != value)
				{
					fogEnabled = value;
					
					dirtyFlags |= EffectDirtyFlags.FogEnable | EffectDirtyFlags.ShaderIndex;
				}
			}
		}


		/// <summary>
		/// Gets or sets the fog start distance.
		/// </summary>
		public float FogStart
		{
			get { return fogStart; }
			set { fogStart = value; dirtyFlags |= EffectDirtyFlags.Fog; }
		}


		/// <summary>
		/// Gets or sets the fog end distance.
		/// </summary>
		public float FogEnd
		{
			get { return fogEnd; }
			set { fogEnd = value; dirtyFlags |= EffectDirtyFlags.Fog; }
		}


		/// <summary>
		/// Gets or sets the fog color.
		/// </summary>
		public Vector3 FogColor
		{
			get { return fogColorParam.GetValueVector3(); }
			set { fogColorParam.SetValue(value); }
		}

		/// <summary>
		/// Gets or sets whether texturing is enabled.
		/// </summary>
		public bool TextureEnabled
		{
			get { return textureEnabled; }
			set
			{
				if (textureEnabled != value)
				{
					textureEnabled = value;
					dirtyFlags |= EffectDirtyFlags.ShaderIndex;
				}
			}
		}

		/// <summary>
		/// Gets or sets the current texture.
		/// </summary>
		public Texture2D Texture
		{
			get { return textureParam.GetValueTexture2D(); }
			set { textureParam.SetValue(value); }
		}

		/// <summary>
		/// Gets or sets whether vertex color is enabled.
		/// </summary>
		public bool VertexColorEnabled
		{
			get { return vertexColorEnabled; }
			set
			{
				if (vertexColorEnabled != value)
				{
					vertexColorEnabled = value;
					dirtyFlags |= EffectDirtyFlags.ShaderIndex;
				}
			}
		}

		#region Effect functions
		
		/// <summary>
		/// Creates a clone of the current effect.
		/// </summary>
		public override Effect Clone()
		{
		    return new RecolorModelEffect(this);
		}

		
		/// <summary>
		/// Lets the effect use its default lighting settings.
		/// </summary>
		public void EnableDefaultLighting()
		{
			LightingEnabled = true;

			// The helper configures all three lights and returns the ambient color to use.
			AmbientLightColor = GUI.Screens.OptionsGraphics.SetupLights(light0, light1, light2);
		}


		/// <summary>
		/// Looks up and caches the effect parameters and directional lights.
		/// </summary>
		/// <param name="cloneSource">The effect to copy light settings from, or null.</param>
		void CacheEffectParameters(RecolorModelEffect cloneSource)
		{
			textureParam = Parameters[""];
			diffuseColorParam = Parameters[""];
			emissiveColorParam = Parameters[""];
			specularColorParam = Parameters[""];
			specularPowerParam = Parameters[""];
			eyePositionParam = Parameters[""];
			fogColorParam = Parameters[""];
			fogVectorParam = Parameters[""];
			worldParam = Parameters[""];
			worldInverseTransposeParam = Parameters[""];
			worldViewProjParam = Parameters[""];
			shaderIndexParam = Parameters[""];
			colorizeParam = Parameters[""];
			colorizeEnabledParam = Parameters[""];
			hueParam = Parameters[""];

			light0 = new DirectionalLight(Parameters[""], Parameters[""], Parameters[""],
				cloneSource != null ? cloneSource.light0 : null);
			light1 = new DirectionalLight(Parameters[""], Parameters[""], Parameters[""],
				cloneSource != null ? cloneSource.light1 : null);
			light2 = new DirectionalLight(Parameters[""], Parameters[""], Parameters[""],
				cloneSource != null ? cloneSource.light2 : null);
		}
		
		
		/// <summary>
		/// Lazily computes derived parameter values immediately before applying the effect.
		/// </summary>
		protected override void OnApply()
		{
			// Recompute the world+view+projection matrix or fog vector?
			dirtyFlags = GUI.Screens.OptionsGraphics.UpdateCamera(dirtyFlags, ref world, ref view, ref projection, ref worldView, fogEnabled, fogStart, fogEnd, worldViewProjParam, fogVectorParam);

			// Recompute the diffuse/emissive/alpha material color parameters?
			if ((dirtyFlags & EffectDirtyFlags.MaterialColor) != 0)
			{
				GUI.Screens.OptionsGraphics.SetLightingEffect(lightingEnabled, alpha, ref diffuseColor, ref emissiveColor, ref ambientLightColor, diffuseColorParam, emissiveColorParam);

				// The colorize color is uploaded only while enabled. When disabled, the parameter
				// keeps whatever was last sent.
				colorizeEnabledParam.SetValue(colorizeEnabled);
				if (colorizeEnabled)
					colorizeParam.SetValue(colorize);

                hueParam.SetValue(hueShift / 1f);

				// We've updated the shader constants, so don't need to do so again.
				dirtyFlags &= ~EffectDirtyFlags.MaterialColor;
			}
			
			// Light enable states set no dirty flag, so the one-light check runs on every Apply
			// while lighting is on.
			if (lightingEnabled)
			{                    
				dirtyFlags = GUI.Screens.OptionsGraphics.UpdateMaterials(dirtyFlags, ref world, ref view, worldParam, worldInverseTransposeParam, eyePositionParam);

                // Check if post-process lighting is possible.
                bool newOneLight = !DirectionalLight1.Enabled && !DirectionalLight2.Enabled;
                
                if (oneLight != newOneLight)
                {
                    oneLight = newOneLight;
                    dirtyFlags |= EffectDirtyFlags.ShaderIndex;
                }
            }
			
			// Recompute the shader index?
			if ((dirtyFlags & EffectDirtyFlags.ShaderIndex) != 0)
			{
				// The index is built as: fog off +1, vertex color +2, texture +4, then lighting
				// adds 24 for per-pixel, 16 for one light or 8 otherwise. For example, fog on with
				// a texture and a single light gives 4 + 16 = 20.
				int shaderIndex = 0;

				if (!fogEnabled)
					shaderIndex++;

				if (vertexColorEnabled)
					shaderIndex += 2;

				if (textureEnabled)
				    shaderIndex += 4;

				if (lightingEnabled)
				{
					if (preferPerPixelLighting)
						shaderIndex += 24;
					else if (oneLight)
						shaderIndex += 16;
					else
						shaderIndex += 8;
				}

				shaderIndexParam.SetValue(shaderIndex);

				// Cleared only after the upload, so the next Apply skips the rebuild until a
				// setter flags it again.
				dirtyFlags &= ~EffectDirtyFlags.ShaderIndex;
			}
		}
		
		
		#endregion
	}
}
