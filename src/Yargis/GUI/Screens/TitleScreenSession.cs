/*
 * A GameSession for the title screen: each frame it draws particles and then scene objects, timing
 * each under performance monitors 4 and 5, and it can fast-forward every animation component to
 * its final state.
 */
using Yargis;
using Yargis.Components;

using Microsoft.Xna.Framework;
using XEL;

namespace Yargis.GUI.Screens
{
    public class TitleScreenSession : GameSession
    {
        private bool introAnimationShown = false;

        public TitleScreenSession()
            : base()
        {
            // nothing
        }

        public static bool IsTitleScreen
        {
            get
            {
                // True whenever the global session is of this type, whichever instance it is.
                return ( Global.Session is TitleScreenSession );
            }
        }

        public bool IntroAnimationShown
        {
            get { return introAnimationShown; }
            // Only stored here; nothing in this class reads it.
            set { introAnimationShown = value; }
        }

        public override void Draw()
        {
            // An inactive session draws nothing, not even the mod notification.
            if( !IsActive )
                return;

            Camera.SetSize( Global.Game.GraphicsDevice.Viewport );

            Global.Perf.monitors[ 4 ].Start();
            // Particles are skipped when none exist or the debug flag disables them, but monitor 4
            // still starts and stops.
            if( Global.Particles != null && !Global.Game.DebugFlags[ DebugFlag.NoParticlesInSession ] )
            {
                Global.Particles.SetCameraPositionForAllParticleSystems( Camera.Position );
                MiscUtils.SetViewProjectionMatricesForAllParticleSystems( Global.Particles, Camera.View, Camera.Projection );
                Global.Particles.DrawAllParticleSystems();
                if( Global.Game.DebugFlags[ DebugFlag.ParticleDebugView ] )
                    DrawParticleDebug();
            }
            Global.Perf.monitors[ 4 ].Stop();

            Global.Perf.monitors[ 5 ].Start();
            Objects.Draw();
            Global.Perf.monitors[ 5 ].Stop();

            SessionModSupport.NotifySessionDraw();
        }

        public void SkipToEnd()
        {
            // Visits every component of every object; components that aren't IAnimationComponent
            // are left alone.
            for( int oIndex = 0; oIndex < Objects.Count; ++oIndex )
                for( int cIndex = 0; cIndex < Objects[ oIndex ].Components.Count; ++cIndex )
                    if( Objects[ oIndex ].Components[ cIndex ] is IAnimationComponent )
                        ( Objects[ oIndex ].Components[ cIndex ] as IAnimationComponent ).SkipToEnd();
        }
    }
}
