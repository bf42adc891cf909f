using System;
using System.Collections.Generic;
using System.Linq;

using XEL;

using DPSF.ParticleSystems;

using Yargis;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace DPSF
{
  public static class PHelp
  {
    /// <summary>
    /// Rejection sampling over the square gives an even spread over the disc; about 79% of tries
    /// are kept. radius &lt;= 0 never ends the loop.
    /// </summary>
    public static Vector3 GetRandomCoorsInsideCircle(RandomNumbers RandomNumber, float radius)
    {
      float x1, y1;

      do
      {
        x1 = RandomNumber.Between(-radius, radius);
        y1 = RandomNumber.Between(-radius, radius);
      } while (Math.Sqrt(x1 * x1 + y1 * y1) >= radius);

      return new Vector3(x1, y1, 0);
    }

    /// <summary>
    /// Removes the options before the emitter, matching the order they were added in.
    /// </summary>
    public static void RemoveEmitterAndOptions(this IMultipleEmitterPS ps, int emitterID)
    {
      ps.RemoveOptions(emitterID);
      ps.RemoveEmitter(emitterID);
    }

    /// <summary>
    /// Ties the particle to the current emitter and its options; the cast throws if the options are
    /// not OptionsType.
    /// </summary>
    public static OptionsType SetUpParticle<OptionsType>(this IMultipleEmitterPS ps, EmitterReferencedParticle p) where OptionsType : IEmitterOptions
    {
      p.Emitter = ps.Emitter;
      p.Options = ps.GetOptions(p.Emitter);

      p.Steadiness = 1;

      return (OptionsType)p.Options;
    }
    public static void SetRandomLerpColorsOnParticle(this EmitterReferencedParticle p, Color c1, Color c2)
    {
      DPSFDefaultBaseParticle dp = p as DPSFDefaultBaseParticle;
      dp.Color = dp.StartColor = Rand.Color(c1, c2);
      dp.EndColor = Rand.Color(c1, c2);
    }

    /// <summary>
    /// For particles made near the origin; shifts them to the emitter once and keeps no link after
    /// that.
    /// </summary>
    public static void FinishInitializingEmitterOffsetParticle(this IMultipleEmitterPS ps, EmitterReferencedParticle p)
    {
      DPSFDefaultBaseParticle dp = p as DPSFDefaultBaseParticle;
      dp.Visible = true;
      dp.Position += p.Emitter.PositionData.Position;
    }

    /// <summary>
    /// Saves the local offset so later updates can follow the emitter, then subtracts the emitter's
    /// Movement from the world position; a Movement that is not a number (no last location yet) is
    /// skipped, as KeepSteadyMovementBased does.
    /// </summary>
    public static void FinishInitializingEmitterFollowingParticle(this IMultipleEmitterPS ps, EmitterReferencedParticle p)
    {
      DPSFDefaultBaseParticle dp = p as DPSFDefaultBaseParticle;
      dp.Visible = true;

      p.VectorFromEmitter = dp.Position;
      dp.Position += p.Emitter.PositionData.Position;
      Vector3 movement = (p.Emitter as OptionsParticleEmitter).Movement;
      if (!movement.HasNaN())
        dp.Position -= movement;
    }

    /// <summary>
    /// With no options the particle is hidden and set to end of life so the system drops it; true
    /// tells the caller to stop.
    /// </summary>
    public static bool EndOptionlessParticle(this IMultipleEmitterPS ps, DPSFDefaultBaseParticle p, IEmitterOptions options)
    {
      if (options == null)
      {
        p.Visible = false;
        p.NormalizedElapsedTime = 1;

        return true;
      }

      return false;
    }

    /// <summary>
    /// Links both ways, options to emitter and system, registers them by ID and makes the emitter
    /// current.
    /// </summary>
    public static OptionsParticleEmitter DefaultSetUpEmitter(this IMultipleEmitterPS ps, IEmitterOptions options)
    {
      OptionsParticleEmitter e = new OptionsParticleEmitter(options);
      options.Emitter = e;
      options.System = ps;
      ps.Options.Add(e.ID, options);

      ps.Emitter = e;

      return e;
    }

    #region Texture Coord Functions
    /// <summary>
    /// Get all texture coords based on size of specimen.
    /// </summary>
    /// <param name="rows">Number of rows in texture.</param>
    /// <param name="cols">Number of columns in texture.</param>
    /// <param name="w">Width of one specimen.</param>
    /// <param name="h">Height of one specimen.</param>
    /// <returns>Rectangle array of texture coords.</returns>
    public static Rectangle[] GetTexCoordsGrid(int rows, int cols, int w, int h)
    {
      if (rows < 1 || cols < 1 || w < 1 || h < 1)
        throw new InvalidOperationException("Invalid negative arguments in GetTexCoordsGrid.");

      Rectangle[] rects = new Rectangle[rows * cols];

      // Array index
      int n = 0;
      // row counts rows and moves along Y, and col counts columns and moves along X; with rows=2,
      // cols=3 the array has 6 cells ordered by X first.
      for (int row = 0; row < rows; row++)
      {
        for (int col = 0; col < cols; col++)
        {
          rects[n++] = new Rectangle(col * w, row * h, w, h);
        }
      }

      return rects;
    }

    /// <summary>
    /// Get random coord in rows and cols of specimen size.
    /// </summary>
    /// <param name="rows">Number of rows in texture.</param>
    /// <param name="cols">Number of columns in texture.</param>
    /// <param name="w">Width of one specimen.</param>
    /// <param name="h">Height of one specimen.</param>
    /// <returns>Randomly chosen texture coord.</returns>
    public static Rectangle RandomTexCoordsGrid(int rows, int cols, int w, int h)
    {
      var arr = GetTexCoordsGrid(rows, cols, w, h);

      // Builds the whole grid on every call just to pick one cell.
      return arr[Rand.Index(arr)];
    }

    #endregion
    #region Use Texture Functions
    /// <summary>
    /// Generates an array of pixels based on a texture's color. Should be used with a texture generating a mask.
    /// </summary>
    /// <param name="tex">Texture to read color from.</param>
    /// <param name="tolerance">Any color value &lt;= tolerance will be interpretted as black, and thus included in the masked pixels.
    /// Any above will not be.</param>
    /// <returns>An array of Vector2 values lerped to -1 to 1 that represent points of black in the texture.</returns>
    public static Vector2[] GetPixelCoordMask(Texture2D tex, int tolerance, bool captureAbove)
    {
      int x, y, width, height;
      var pixels = new List<Vector2>();

      width = tex.Width;
      height = tex.Height;

      // Reads the texture as Color, so the texture format must match Color or GetData throws.
      var colors = new Color[width * height];
      tex.GetData(colors);

      for (x = 0; x < width; x++)
      {
        for (y = 0; y < height; y++)
        {
          var pixelcolor = colors[x + y * width];

          // Only the red channel is tested; captureAbove chooses >= or <= against tolerance.
          if (captureAbove ? pixelcolor.R >= tolerance : pixelcolor.R <= tolerance)
          {
            // X runs from -1 up to just below 1, and Y is flipped so the top row is 1: x=0 gives
            // -1, x=width/2 gives 0.
            var fx = MathHelper.Lerp(-1, 1, (float)x / (float)width);
            var fy = MathHelper.Lerp(1, -1, (float)y / (float)height);

            Vector2 point = new Vector2(fx, fy);

            pixels.Add(point);
          }
        }
      }

      return pixels.ToArray();
    }
    #endregion
    #region Sin Functions

    public static float Sin(double time, double speed, double offset)
    {
      return PHelp.Sin(time * speed + offset);
    }

    public static float Sin(double time, double speed)
    {
      return PHelp.Sin(time * speed);
    }

    /// <summary>
    /// Squared sine stays between 0 and 1 and repeats every pi, so it can be used directly as a
    /// lerp amount.
    /// </summary>
    public static float Sin(double sinParam)
    {
      return (float)(Math.Pow(Math.Sin(sinParam), 2));
    }

    public static float SinLerp(double min, double max, double sinParam)
    {
      return MathHelper.Lerp((float)min, (float)max, Sin(sinParam));
    }
    public static float SinLerp(double min, double max, double sinParam, double speed, double offset)
    {
      return MathHelper.Lerp((float)min, (float)max, Sin(sinParam, speed, offset));
    }

    #endregion

    #region Update Particle Functions
    public static void UpdateParticleWithSlowFadeInAndOut(DPSFDefaultBaseParticle p, float time)
    {
      Color c = p.Color;

      // Alpha rises smoothly over the first half of the lifetime and falls over the second: 0.25
      // gives 127, 0.5 gives 255.
      if (p.NormalizedElapsedTime < 0.5f)
        c.A = (Byte)MathHelper.SmoothStep(0, 255, p.NormalizedElapsedTime * 2);
      else
        c.A = (Byte)MathHelper.SmoothStep(255, 0, (p.NormalizedElapsedTime - 0.5f) * 2);

      p.Color = c;
    }
    #endregion
  }
}
