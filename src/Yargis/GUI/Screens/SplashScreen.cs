/*
 * Shows one sprite centred at 85% of a screen-fitted size, fades it from black to full brightness
 * and back on a wall-clock timeline, then runs a continuation passed in by the caller. The timer
 * and a left click both exit through BackButton_OnLeftClick, which undoes the hidden mouse and
 * zero bloom set in the constructor before calling next. CreateSplashScreenSequence chains two
 * such screens, and the last one picks the first menu.
 */
using System;

using Microsoft.Xna.Framework;

using XEL;
using XEL.GUI;
using XEL.GUI.Controls;
using Yargis.GUI;

namespace Yargis.GUI.Screens
{
    public class SplashScreen : BaseScreen
    {
        /// <summary>
        /// Phases run back to back: 0.25 s black, 1.0 s fade in, 0.75 s full, 1.75 s fade out, 0.25
        /// s black, so the screen exits 4.0 s after its first Update.
        /// </summary>
        private TimeSpan FadeInDelay = TimeSpan.FromSeconds( 0.25 );
        private TimeSpan FadeIn = TimeSpan.FromSeconds( 1.0 );
        private TimeSpan ImmersionTime = TimeSpan.FromSeconds( 0.75 );
        private TimeSpan FadeOut = TimeSpan.FromSeconds( 1.75 );
        private TimeSpan FadeOutEnd = TimeSpan.FromSeconds( 0.25 );

        DateTime start;
        Action next;
        float alpha = 0f;
        Microsoft.Xna.Framework.Graphics.Texture2D backgroundTexture;
        Vector2 offset;
        Vector2 size;

        public SplashScreen( string sprite, Action next )
            : base()
        {
            backgroundTexture = Xel.Assets.Sprites[ sprite ];
            this.next = next;
            // MinValue marks the clock as not started; Update starts it on its first call.
            start = DateTime.MinValue;

            size = GUIHelp.SizeToFit( new Vector2( backgroundTexture.Width, backgroundTexture.Height ), GUIManager.ScreenSize );
            size *= 0.85f; // this doesn't fill up the screen normally. It would be better that the logo does this intrinsically.
            // Centres the scaled image: each offset is half the leftover screen space on that
            // axis.
            offset = ( ( new Vector2( GUIManager.ScreenWidth, GUIManager.ScreenHeight ) - size ) / 2f );

            // Joining the cancel group and hooking left click let the player skip through the same
            // exit path the timer uses.
            this.Group = Button.CANCEL_BUTTON_GROUP;
            Events.OnLeftClick += BackButton_OnLeftClick;

            Xel.Graphics.ShowGameMouse = false;
            
            // Bloom is switched off for the splash; BackButton_OnLeftClick restores it from
            // settings.
            var postProcessingChain = Global.Game.guiChain;
            if( postProcessingChain != null )
                postProcessingChain.BloomEffectIndex = 0;
        }

        public override void Draw()
        {
            base.Draw();
            Xel.Graphics.Begin2D();
            // Alpha, eased by SmoothStep, drives only the lightness of a grey tint (hue and
            // saturation 0), so the sprite goes from black to its own colours.
            Xel.Graphics.DrawSprite( backgroundTexture, new Rectangle( (int)offset.X, (int)offset.Y, (int)size.X, (int)size.Y ), new XEL.HSL( 0f, 0f, MathHelper.SmoothStep( 0f, 1f, alpha ) ).ToXNA() );
            Xel.Graphics.End2D();
        }

        public override void Update( float timeInSec )
        {
            base.Update( timeInSec );

            if( start == DateTime.MinValue )
                start = DateTime.Now;
            TimeSpan diff = DateTime.Now - start;
            float diffTicks = diff.Ticks;
            if( diff < FadeInDelay )
                alpha = 0f;
            else if( diff < FadeInDelay + FadeIn )
            {
                diffTicks -= FadeInDelay.Ticks;
                // Example: at 0.75 s elapsed, 0.75 − 0.25 = 0.5 s into the 1.0 s fade gives alpha
                // 0.5.
                alpha = diffTicks / FadeIn.Ticks;
            }
            else if( diff < FadeInDelay + FadeIn + ImmersionTime )
                alpha = 1f;
            else if( diff < FadeInDelay + FadeIn + ImmersionTime + FadeOut )
            {
                diffTicks -= ( FadeInDelay + FadeIn + ImmersionTime ).Ticks;
                // Example: at 2.875 s elapsed, 0.875 s into the 1.75 s fade-out gives alpha 1 −
                // 0.5 = 0.5.
                alpha = 1f - diffTicks / FadeOut.Ticks;
            }
            else if( diff < FadeInDelay + FadeIn + ImmersionTime + FadeOut + FadeOutEnd )
                alpha = 0f;
            else BackButton_OnLeftClick( this );
        }
        static Action doTwoLogos;
        static Action doOneLogo;

        void BackButton_OnLeftClick( Control sender )
        {
            var postProcessingChain = Global.Game.guiChain;
            if( postProcessingChain != null )
                postProcessingChain.BloomEffectIndex = Global.Settings.GraphicsPostProcessGUI;

            // The cursor comes back unless UIAndroid is set and UIAndroidShowCursor is not.
            Xel.Graphics.ShowGameMouse = !Global.Settings.UIAndroid || Global.Settings.UIAndroidShowCursor; // <!> dirty (should use one singleton to show mouse)
            if( next != null )
                next();
        }

        public static Screen CreateSplashScreenSequence()
        {
            return new SplashScreen( "hbr_logo", () =>
            {
                GUI.Screen = new SplashScreen( "yr_logo", () =>
                {
                    GUI.Screen = EndSplashScreenSequence();
                });
            });
        }

        public static Screen EndSplashScreenSequence()
        {
            // WorkInProgress replaces the main menu only on a first run with showFirstRunBox set.
            if( Global.Settings.IsFirstRun() && Global.Settings.showFirstRunBox )
                return new WorkInProgress();
            else
                return new MainMenu();
        }
    }
}
