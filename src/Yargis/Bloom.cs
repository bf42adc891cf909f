using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using XEL;

namespace Yargis
{
	/// <summary>
    /// Helper class for applying bloom postprocessing.
    /// </summary>
    public class Bloom : IDisposable
    {
		#region Enum IntermediateBuffer
		/// <summary>
		/// The member order must follow the pipeline order, because DrawFullscreenQuad compares
		/// showBuffer with the current pass using less-than.
		/// </summary>
		public enum IntermediateBuffer
        {
            PreBloom,
            BlurredHorizontally,
            BlurredBothWays,
            FinalResult,
        }
		#endregion

		#region Variables
		private int width, height;

        /// <summary>
        /// Starts dirty so the first Go allocates the render targets.
        /// </summary>
        private bool isDirty = true;

        private BloomSettings settings = BloomSettings.PresetSettings[0];
        private IntermediateBuffer showBuffer = IntermediateBuffer.FinalResult;


        private Effect bloomExtractEffect;
        private Effect bloomCombineEffect;
        private Effect gaussianBlurEffect;

        private RenderTarget2D renderTarget1;
        private RenderTarget2D renderTarget2;

		private float[] sampleWeights;
        private Vector2[] sampleOffsets;
		#endregion

		#region Constructor
        /// <summary>
        /// Loads effects only. Render targets are created lazily by the first Go.
        /// </summary>
        public Bloom(int width, int height, int effectIdx)
        {
            ApplyNewSettings(width, height, effectIdx);
        }
		#endregion

		#region Properties
		public BloomSettings Settings
        {
            get { return settings; }
            set { settings = value; }
        }
        public IntermediateBuffer ShowBuffer
        {
            get { return showBuffer; }
            set { showBuffer = value; }
        }
		#endregion

		/// <summary>
        /// Load your graphics content.
        /// </summary>
        public void ApplyNewSettings(int width, int height, int effectIdx)
        {
            bloomExtractEffect = Xel.Assets.Load<Effect>("Shaders/BloomExtract");
            bloomCombineEffect = Xel.Assets.Load<Effect>("Shaders/BloomCombine");
            gaussianBlurEffect = Xel.Assets.Load<Effect>("Shaders/GaussianBlur");

            this.width = width;
            this.height = height;

            ApplyNewEffectSettings(effectIdx);

            // A size change marks the targets dirty so Go reallocates them.
            isDirty = true;
        }
        public void ApplyNewEffectSettings(int effectIdx)
        {
            // effectIdx is 1-based, and 0 or any out-of-range value falls back to preset 0. With
            // three presets, 3 selects index 2 and 4 selects index 0.
            if (effectIdx > 0 && effectIdx <= BloomSettings.PresetSettings.Length)
                Settings = BloomSettings.PresetSettings[effectIdx - 1];
            else Settings = BloomSettings.PresetSettings[0];
        }

        private void CreateRenderTargets()
        {
            // Dispose of existing targets, if they were already allocated.
            if (renderTarget1 != null) renderTarget1.Dispose();
			if (renderTarget2 != null) renderTarget2.Dispose();

			// Look up the resolution and format of our main backbuffer.
			int bbWidth = width;
			int bbHeight = height;
			
			const SurfaceFormat bbFormat = SurfaceFormat.Color;

            // Create a texture for rendering the main scene, prior to applying bloom.
            renderTarget1 = new RenderTarget2D(Xel.Graphics.Device, bbWidth / 2, bbHeight / 2, false, bbFormat, DepthFormat.None);
			renderTarget2 = new RenderTarget2D(Xel.Graphics.Device, bbWidth / 2, bbHeight / 2, false, bbFormat, DepthFormat.None);

            isDirty = false;
        }


        /// <summary>
        /// Unload your graphics content.
        /// </summary>
        public void Dispose()
        {
            if (renderTarget1 != null)
                renderTarget1.Dispose();
            if (renderTarget2 != null)
                renderTarget2.Dispose();
            // Leaving the object dirty lets a later Go recreate the targets, so the instance can
            // be reused after Dispose. Only the render targets are released here.
            isDirty = true;
        }


        /// <summary>
        /// Perform the bloom operation.
        /// </summary>
        public void Go(RenderTarget2D source, RenderTarget2D target)
        {
            // Reallocate when dirty, when content was lost, when disposed, or when the size no
            // longer matches half the configured size.
            if (isDirty ||
                (renderTarget1 != null && (renderTarget1.IsContentLost || renderTarget1.IsDisposed || (renderTarget1.Width != width / 2 || renderTarget1.Height != height / 2)) ||
				(renderTarget2 != null && (renderTarget2.IsContentLost || renderTarget2.IsDisposed || renderTarget2.Width != width / 2 || renderTarget2.Height != height / 2))))
            {
                CreateRenderTargets();
            }
            GraphicsDevice device = Xel.Graphics.Device;

            // Slot 1 carries the original scene for the combine pass (set below).
            // SpriteBatch.Begin only configures slot 0.
            device.SamplerStates[1] = SamplerState.LinearClamp;

			bloomExtractEffect.Parameters["Threshold"].SetValue(Settings.BloomThreshold);
			DrawFullscreenQuad(source, renderTarget1, bloomExtractEffect, IntermediateBuffer.PreBloom);

            // One texel step horizontally. At a width of 640 this is 1/640.
            SetBlurEffectParameters(1.0f / (float)renderTarget1.Width, 0);
			DrawFullscreenQuad(renderTarget1, renderTarget2, gaussianBlurEffect, IntermediateBuffer.BlurredHorizontally);

            SetBlurEffectParameters(0, 1.0f / (float)renderTarget1.Height);
			// The passes ping-pong between the two targets, so the fully blurred image ends up
			// back in renderTarget1.
			DrawFullscreenQuad(renderTarget2, renderTarget1, gaussianBlurEffect, IntermediateBuffer.BlurredBothWays);

			// Set before reading the viewport, because SetRenderTarget resets the viewport to the
			// target's size (the back buffer when null).
			device.SetRenderTarget(target);

			EffectParameterCollection parameters = bloomCombineEffect.Parameters;

			parameters["BloomIntensity"].SetValue(Settings.BloomIntensity);
			parameters["BaseIntensity"].SetValue(Settings.BaseIntensity);
			parameters["BloomSaturation"].SetValue(Settings.BloomSaturation);
			parameters["BaseSaturation"].SetValue(Settings.BaseSaturation);
			device.Textures[1] = source;

			Viewport viewport = device.Viewport;

            DrawFullscreenQuad(renderTarget1, viewport.Width, viewport.Height, bloomCombineEffect, IntermediateBuffer.FinalResult);
        }

        void DrawFullscreenQuad(Texture2D texture, RenderTarget2D renderTarget, Effect effect, IntermediateBuffer currentBuffer)
        {
            Xel.Graphics.Device.SetRenderTarget(renderTarget);
            DrawFullscreenQuad(texture, renderTarget.Width, renderTarget.Height, effect, currentBuffer);
        }
        void DrawFullscreenQuad(Texture2D texture, int width, int height, Effect effect, IntermediateBuffer currentBuffer)
        {
			// If the user is viewing an intermediate buffer, we must
			// skip any postprocessing effects, because we want to see
			// the actual contents of the buffer, not the modified version.

			if (showBuffer < currentBuffer)
            {
                effect = null;
            }
            // Opaque blending overwrites the destination instead of mixing with it.
            Xel.Graphics.SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Opaque, null, null, null, effect);
            Xel.Graphics.SpriteBatch.Draw(texture, new Rectangle(0, 0, width, height), Color.White);
            Xel.Graphics.SpriteBatch.End();
        }
        void SetBlurEffectParameters(float dx, float dy)
        {
            EffectParameter weightsParameter, offsetsParameter;

            weightsParameter = gaussianBlurEffect.Parameters["SampleWeights"];
            offsetsParameter = gaussianBlurEffect.Parameters["SampleOffsets"];

            // The shader array length must be odd: one centre tap plus sampleCount / 2 pairs. With
            // 15 samples that is 7 pairs filling indices 1 to 14. An even length would write one
            // past the end.
            int sampleCount = weightsParameter.Elements.Count;

            // Reallocate in the possibly weird case that it's changed.
            if (sampleWeights == null || sampleWeights.Length != sampleCount)
            {
                sampleWeights = new float[sampleCount]; sampleOffsets = new Vector2[sampleCount];
            }

            // The first sample always has a zero offset.
            sampleWeights[0] = ComputeGaussian(0);
            sampleOffsets[0] = new Vector2(0);

            // Maintain a sum of all the weighting values.
            float totalWeights = sampleWeights[0];

            // Add pairs of additional sample taps, positioned
            // along a line in both directions from the center.
            for (int i = 0; i < sampleCount / 2; i++)
            {
                // Store weights for the positive and negative taps.
                float weight = ComputeGaussian(i + 1);

				sampleWeights[i * 2 + 1] = weight;
                sampleWeights[i * 2 + 2] = weight;

				totalWeights += weight * 2;

				// To get the maximum amount of blurring from a limited number of
				// pixel shader samples, we take advantage of the bilinear filtering
				// hardware inside the texture fetch unit. If we position our texture
				// coordinates exactly halfway between two texels, the filtering unit
				// will average them for us, giving two samples for the price of one.
				// This allows us to step in units of two texels per sample, rather
				// than just one at a time. The 1.5 offset kicks things off by
				// positioning us nicely in between two texels.
				float sampleOffset = i * 2 + 1.5f;

				Vector2 delta = new Vector2(dx, dy) * sampleOffset;

				// Store texture coordinate offsets for the positive and negative taps.
				sampleOffsets[i * 2 + 1] = delta;
                sampleOffsets[i * 2 + 2] = -delta;
            }

			// Normalize the list of sample weightings, so they will always sum to one.
			for (int i = 0; i < sampleWeights.Length; i++)
            {
                // For example, raw weights 1, 0.5, 0.5 have a total of 2, so they become 0.5,
                // 0.25, 0.25.
                sampleWeights[i] /= totalWeights;
            }

			// Tell the effect about our new filter settings.
            weightsParameter.SetValue(sampleWeights);
            offsetsParameter.SetValue(sampleOffsets);
        }
        float ComputeGaussian(float n)
        {
            float blurAmount = Settings.BlurAmount;

            // The leading factor is the same for every tap and cancels in the normalization, so
            // only the exponent shapes the weights. BlurAmount must be non-zero, or the centre
            // weight becomes NaN. With BlurAmount 4, taps 1 and 2 get exp(-1/32) ≈ 0.97 and
            // exp(-4/32) ≈ 0.88 of the centre weight.
            return (float)(1.0 / Math.Sqrt(2 * Math.PI * blurAmount) *
                           Math.Exp(-(n * n) / (2 * blurAmount * blurAmount)));
        }
    }
}
