/*
 * Shows one large line of text across the screen and clears it after a set time. SetText replaces
 * any pending timer with a one-shot System.Threading.Timer. Its callback runs on a pool thread, so
 * TimerClear passes the clearing to the game's invoker, where TimerClearOnGame drops the text and
 * the timer. Draw renders the text each frame, aligned vertically by the CenterTextLocation
 * extension.
 */
using System;
using System.Threading;
using Microsoft.Xna.Framework;
using XEL;
using XEL.GUI;
using XEL.GUI.Layers;

namespace Yargis
{
    public class CenterText
    {
        CenterTextLocation loc;
        string centText;
        Timer clearTimer;

        public CenterText() { }

        public void Clear()
        {
            SetText(null, TimeSpan.Zero);
        }
        public void SetText(string text, TimeSpan length)
        {
            SetText(text, length, CenterTextLocation.Default);
        }
        public virtual void SetText(string text, TimeSpan length, CenterTextLocation loc)
        { // so now we have to change a timer.
            // With no GUI screen the call does nothing, so any previous text and timer stay as
            // they were.
            if (Global.GUI.Screen == null)
                return;
            if (clearTimer != null)
            {
                // Disposing the old timer first stops an earlier, shorter duration from clearing
                // the new text too soon.
                clearTimer.Dispose(); // kill timer
                clearTimer = null;
            }
            this.loc = loc;
            centText = text;
            // Null or whitespace text, as Clear passes, starts no timer. The infinite period makes
            // the timer fire once, after length.
            if (!string.IsNullOrWhiteSpace(centText))
                clearTimer = new Timer(TimerClear, null, length, Timeout.InfiniteTimeSpan); // sure it can only happen one time.
        }
        public void Draw()
        {
            // The text is placed in a band from 10% to 90% of the screen height.
            if (!string.IsNullOrWhiteSpace(centText))
                TextLayer.DrawText(Xel.Assets.Fonts[new FontDescriptor("Bauhaus 93.ttf", 48, FontStyle.Regular)], centText, HSL.White, new Rectangle(0, (int)(Xel.Graphics.ScreenHeight * .1f), (int)Xel.Graphics.ScreenWidth, (int)(Xel.Graphics.ScreenHeight * .8f)), HorizontalAlign.Center, loc.ToVerticalAlign(), true, new TextShadow(1f, 1f, HSL.Black), 1f);
        }
        private void TimerClear(object state)
        {
            Global.Game.Invoker.Invoke(new Action(TimerClearOnGame));
        }
        private void TimerClearOnGame()
        {
            centText = null;
            if (clearTimer != null)
                clearTimer.Dispose();
            clearTimer = null; // no more events
        }
    }
    public static class CenterTextLocationExt
    {
        public static VerticalAlign ToVerticalAlign(this CenterTextLocation loc)
        {
            switch (loc)
            {
                case CenterTextLocation.Bottom:
                    return VerticalAlign.Bottom;
                case CenterTextLocation.Center:
                    return VerticalAlign.Center;
                case CenterTextLocation.Top:
                    return VerticalAlign.Top;
                default:
                    // Any value not listed above, Default included, is centered vertically.
                    return VerticalAlign.Center;
            }
        }
    }
}
