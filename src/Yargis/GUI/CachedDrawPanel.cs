/*
 * Draws the panel and its children once into an off-screen texture held in a PaintingCache, then
 * on each Draw blits that texture instead of repainting. Draw shows nothing until Paint has filled
 * the cache and Cache.IsValid reports true.
 */
using XEL;
using XEL.GUI.Layers;
using Microsoft.Xna.Framework.Graphics;
using XEL.GUI;
using XEL.GUI.Controls;

namespace Yargis.GUI
{
    public class CachedDrawPanel : Panel
    {
        protected PaintingCache Cache;

        public CachedDrawPanel() : base() {
            Cache = new PaintingCache();
        }

        public override void Paint() {
            ScalarRectangle rect = DisplayRectangle;
            // A zero or negative size skips painting altogether, leaving the previous texture and
            // the NeedsPaint flag as they were.
            if (rect.Width > 0 && rect.Height > 0)
            {
                base.Paint();
                GraphicsDevice gd = XEL.Xel.Graphics.Device;
                Cache.Texture = GraphicsExtensions.DrawToTexture(gd, Cache.Target, (int)rect.Width, (int)rect.Height, () =>
                {
                    XEL.GUI.Control.GUI.Performance.monitors["Texture Painting"].Start();
                    // The panel is painted at the texture's origin, because Draw later places the
                    // whole texture at the on-screen DisplayRectangle.
                    XEL.GUI.ScalarRectangle target = new XEL.GUI.ScalarRectangle(0, 0, rect.Width, rect.Height);
                    DrawPaint(null, target);
                    XEL.GUI.Control.GUI.Performance.monitors["Texture Painting"].Stop();
                    // Children are drawn after the monitor stops, so their cost is left out of the
                    // "Texture Painting" timing.
                    DrawChildren();
                });
                Cache.NeedsPaint = false;
            }
        }

        public override void Draw(ScalarRectangle? clipRect)
        {
            if (Visible)
            {
                ScalarRectangle r = DisplayRectangle;
                if (r.Width > 0 && r.Height > 0 && Cache.IsValid)
                {
                    // The cached texture gets its own alpha-blended SpriteBatch pass, opened and
                    // closed around this single draw.
                    Xel.Graphics.SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);
                    Cache.Draw(r);
                    Xel.Graphics.SpriteBatch.End();
                }
            }
        }

        public override void Destroy()
        {
            base.Destroy();
            // The cache is disposed only after the base teardown has run.
            Cache.Dispose();
        }
    }
}
