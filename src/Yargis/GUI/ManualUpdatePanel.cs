/*
 * Keeps a cached panel from redoing its work every frame. Style stages, painting state and
 * children are updated only when NeedsUpdate is set. The cache is repainted only after such an
 * update or when it is no longer valid. Both flags start true, so the first frame does a full
 * update and paint.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using XEL;
using XEL.GUI;

namespace Yargis.GUI
{
    public class ManualUpdatePanel : CachedDrawPanel
    {
        /// <summary>
        /// Set when an update ran and cleared by the next debug draw. That draw tints the panel
        /// with the repaint color on such frames and with faded blue otherwise.
        /// </summary>
        bool DEBUG_isUpdated;
        public ManualUpdatePanel() : base() 
        {
            NeedsUpdate = true;
            NeedsPaint = true;
        }
        bool needsUpdate;
        public bool NeedsUpdate { get { return needsUpdate; } set { needsUpdate = value; } }
        bool needsPaint;
        public bool NeedsPaint { get { return needsPaint; } set { needsPaint = value; } }
        public override void Update(float timeInSec)
        {
            Control.GUI.Performance.monitors["GUI"].Start();
            Control.GUI.Performance.monitors["GUI.Invoke_Update"].Start();
            // The Update event fires every frame, even when the rest is skipped. A handler that
            // sets NeedsUpdate gets the full update within this same call, because the flag is
            // checked afterwards.
            Events.Invoke("Update", this);
            Control.GUI.Performance.monitors["GUI.Invoke_Update"].Stop();
            if (NeedsUpdate)
            {
                Control.GUI.Performance.monitors["GUI.UpdateStyle"].Start();
                UpdateStyleStages();
                Control.GUI.Performance.monitors["GUI.UpdateStyle"].Stop();
                Control.GUI.Performance.monitors["GUI.UpdatePainting"].Start();
                Painting.Update();
                Control.GUI.Performance.monitors["GUI.UpdatePainting"].Stop();
                for (int i = 0; i < Children.Count; i++)
                {
                    Children[i].Update(timeInSec);
                }
                NeedsUpdate = false;
                // Each update schedules a repaint, and Paint consumes it by clearing the flag.
                NeedsPaint = true;
                DEBUG_isUpdated = true;
            }
            Control.GUI.Performance.monitors["GUI"].Stop();
        }
        public override void Paint()
        {
            if (NeedsPaint || !Cache.IsValid)
            {
                base.Paint();
                NeedsPaint = false;
            }
        }
        public override void Draw(ScalarRectangle? clipRect)
        {
            base.Draw(clipRect);

            if (Global.Game.DebugFlags[DebugFlag.DrawHUDUpdates])
            {
                Xel.Graphics.SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);
                if (DEBUG_isUpdated)
                {
                    Xel.Graphics.DrawSprite(Xel.Graphics.BlankPixel, (Rectangle)DisplayRectangle, XEL.GUI.Debug.Draw.RePaintColor.ToXNA());
                    DEBUG_isUpdated = false;
                }
                else
                {
                    Xel.Graphics.DrawSprite(Xel.Graphics.BlankPixel, (Rectangle)DisplayRectangle, HSL.Blue.Fade(-0.5f).ToXNA());
                }
                Xel.Graphics.SpriteBatch.End();
            }
        }
    }
}
