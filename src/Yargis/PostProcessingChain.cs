/*
 * Applies screen effects to a rendered frame through a mode counter that enforces call order.
 * LoadContent or ApplyNewSettings sets mode 0. DrawStart renders the scene into an offscreen
 * target and sets 1. Process runs the optional retro filter, bloom and SMAA stages, passing the
 * image back and forth between two targets, and sets 2. DrawToScreen draws the result and returns
 * to 0. Calls out of this order throw InvalidOperationException.
 */
using System;
using XEL;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;



using Xel = XEL.Xel;

using Microsoft.Xna.Framework.Graphics;

namespace Yargis
{
    public class PostProcessingChain : IDisposable
    {
		/// <summary>
		/// SMAA input selector: 0 or less disables SMAA, 1 and unknown values use depth, 2 luma, 3
		/// color.
		/// </summary>
		int smaaInput;
		/// <summary>
		/// Created only for HiDef in LoadContent; when null, Process skips the SMAA stage.
		/// </summary>
		SMAA smaa;
		/// <summary>
		/// Bloom setting; 0 or less skips the bloom stage in Process.
		/// </summary>
		int bloomEffectIndex;
		Bloom bloom;
        Effect retroFilter;
        RenderTarget2D renderTarget;
        RenderTarget2D swapTarget;

        /// <summary>
        /// Refers to whichever working target held the last stage's result, for DrawToScreen.
        /// </summary>
        RenderTarget2D output;

        /// <summary>
        /// Hue cycled in HurlMode, advanced by 0.2 on each processed frame.
        /// </summary>
        IColor retroColor = new XEL.HSL(0, 1, 0.5f);

        int renderMode = -1;
        // -1 started up, 0 initial, 1 got, 2 poked

        public int SMAAInput
        {
            get { return smaaInput; }
            set { smaaInput = value; }
        }

        public int BloomEffectIndex
        {
            get { return bloomEffectIndex; }
            // Pushes the value into an existing Bloom at once; before LoadContent only the field
            // changes.
            set
            {
                bloomEffectIndex = value;

                if (bloom != null)
                {
                    bloom.ApplyNewEffectSettings(value);
                }
            }
        }

        public void Dispose()
        {
            if (smaa != null)
                smaa.Dispose();
            if (bloom != null)
                bloom.Dispose();
            if (retroFilter != null)
                retroFilter.Dispose();
            if (renderTarget != null)
                renderTarget.Dispose();
            if (swapTarget != null)
                swapTarget.Dispose();
        }
        /// <summary>
        /// Creates SMAA only when isHidef, builds Bloom, loads the retro filter with grayscale on,
        /// and enters mode 0 so DrawStart may run.
        /// </summary>
        public void LoadContent(int width, int height, bool isHidef, int smaaInput, SMAA.Preset smaaPreset, int bloomEffectIdx)
        {
            if (isHidef)
            {
                smaa = new SMAA(width, height, smaaPreset);
                smaa.ApplyNewSettings(width, height, smaaPreset);
            }
            this.smaaInput = smaaInput;

            bloom = new Bloom(width, height, bloomEffectIdx);
            bloom.ApplyNewSettings(width, height, bloomEffectIdx);

            bloomEffectIndex = bloomEffectIdx;

            retroFilter = Xel.Assets.Load<Effect>("Filters/retrocolor");
            retroFilter.Name = "Retro Filter";
            retroFilter.Parameters["bSetGrayscale"].SetValue(true);

            this.renderMode = 0;
        }

        /// <summary>
        /// Disposes both targets and resizes existing SMAA and Bloom objects without creating
        /// absent ones; Process rebuilds the swap target because it then reports IsDisposed. Mode 0
        /// abandons any frame in progress.
        /// </summary>
        public void ApplyNewSettings(int width, int height, int smaaInput, SMAA.Preset smaaPreset, int bloomEffectIdx)
        {
            if (renderTarget != null)
                renderTarget.Dispose();
            if (swapTarget != null)
                swapTarget.Dispose();

            if (smaa != null)
            {
                smaa.ApplyNewSettings(width, height, smaaPreset);
            }
            this.smaaInput = smaaInput;

            if (bloom != null)
            {
                bloom.ApplyNewSettings(width, height, bloomEffectIdx);
            }
            bloomEffectIndex = bloomEffectIdx;

            this.renderMode = 0;
        }

        public void DrawStart(Action drawAction)
        {
            // Needs mode 0, i.e. content loaded or the last frame drawn to screen; calling it
            // twice in a row throws.
            if (renderMode != 0)
            {
                throw new InvalidOperationException("Should render geomentry to post-processing chain before starting it");
            }

            GraphicsDevice gd = Xel.Graphics.Device;

            // Renders drawAction into renderTarget at viewport size over a transparent clear.
            renderTarget = gd.DrawToTexture(renderTarget, gd.Viewport.Width, gd.Viewport.Height, Color.Transparent, drawAction, false);

            renderMode = 1;
        }

        public void Process()
        {
            if (renderMode != 1)
            {
                throw new InvalidOperationException("WHY YOU SHOUTING AT ME ALL OF A SUDDEN??!!");
            }

            RenderTarget2D output;

            GraphicsDevice gd = Xel.Graphics.Device;

            RenderTarget2D workTarget = renderTarget;
            output = swapTarget;

            // The swap target is rebuilt when absent, disposed, content-lost or sized differently
            // from the scene target, e.g. after a resolution change.
            if (output == null || output.IsDisposed || output.IsContentLost
                || output.Width != workTarget.Width
                || output.Height != workTarget.Height)
            {
                if (swapTarget != null)
                    swapTarget.Dispose();

                swapTarget = new RenderTarget2D(gd, workTarget.Width, workTarget.Height);
                output = swapTarget;
            }

            RenderTarget2D tempTarget;

            // Each stage writes from workTarget into output, then the two swap, so workTarget
            // always holds the latest image and the other target is free for the next stage.
            if (Global.Game.DebugFlags.Get(DebugFlag.HurlMode))
            {
                retroColor = retroColor.Spin(0.2f);
                output = gd.DrawToTexture(output, gd.Viewport.Width, gd.Viewport.Height, Color.Transparent, () =>
                {
                    retroFilter.Parameters["vCyclicColor"].SetValue(retroColor.ToXNA().ToVector4());
                    Xel.Graphics.SpriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, SamplerState.LinearClamp, DepthStencilState.Default, RasterizerState.CullNone, retroFilter);
                    Xel.Graphics.SpriteBatch.Draw(workTarget, Vector2.Zero, Color.White);
                    Xel.Graphics.SpriteBatch.End();
                }, false);
                tempTarget = workTarget;
                workTarget = output;
                output = tempTarget;
            }

            if (bloomEffectIndex > 0 && bloom != null)
            {
                bloom.Go(workTarget, output);
                tempTarget = workTarget;
                workTarget = output;
                output = tempTarget;
            }

            if (smaaInput > 0 && smaa != null)
            {
                SMAA.Input trueSMAAInput;

                switch (smaaInput)
                {
                    case 1:
                    default:
                        trueSMAAInput = SMAA.Input.DEPTH;
                        break;
                    case 2:
                        trueSMAAInput = SMAA.Input.LUMA;
                        break;
                    case 3:
                        trueSMAAInput = SMAA.Input.COLOR;
                        break;
                }

                // The working image is both the color and the edge-detection source.
                smaa.Go(workTarget, workTarget, output, trueSMAAInput);
                tempTarget = workTarget;
                workTarget = output;
                output = tempTarget;
            }

            // With no stage enabled this is still the unprocessed scene.
            this.output = workTarget;

            this.renderMode = 2;
        }

        public void DrawToScreen()
        {
            if (renderMode != 2)
            {
                throw new InvalidOperationException("Do not call DrawToScreen immediately after targeting the Chain");
            }

            // Uses the caller's SpriteBatch, which must already be between Begin and End; this
            // method does not begin it.
            Xel.Graphics.SpriteBatch.Draw(output, Vector2.Zero, Color.White);

            // Returns to mode 0 so the next frame can start.
            renderMode = 0;
        }
    }
}
