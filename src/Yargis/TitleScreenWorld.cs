/*
 * Builds the title screen session. SwitchToTitleScreen makes a new TitleScreenSession the current
 * session. It then tries to load a random single-player level whose display name begins with
 * "Title Screen". If loading is skipped, no level matches, or the load throws, it calls
 * GenerateTitleScreen instead, which builds a level from the logo entity and a glowing particle
 * ball. LogoEntity reads the session's IntroAnimationShown flag, so that flag must be set before
 * the level is generated.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using DPSF.ParticleSystems;
using XEL;

using Yargis.Components;
using Yargis.GUI.Screens;

namespace Yargis
{
    /// <summary>
    /// Defines objects that make up the title screen world.
    /// </summary>
    public static class TitleScreenWorld
    {
        /// <summary>
        /// Switches the current session to a title screen session, generating the proper level if necessary.
        /// </summary>
        /// <param name="introShown">True if the intro animation and sound have already been shown, false to show it.</param>
        /// <returns>The set up TitleScreenSession.</returns>
        public static TitleScreenSession SwitchToTitleScreen(bool introShown, bool forceNoLoad)
        {
            TitleScreenSession session;
            // The session becomes current first; its Level is filled afterwards, either by the
            // load below or by GenerateTitleScreen.
            GameSession.Switch(session = new TitleScreenSession());

            // Set before GenerateTitleScreen can run, because LogoEntity checks it to choose
            // between scheduling the intro music and flaring the logo at once.
            session.IntroAnimationShown = introShown;

            bool loaded = false;
            if (!forceNoLoad)
            {
                List<LoadableFile> openings = new List<LoadableFile>();
                foreach (var lev in Global.Game.SinglePlayerLevelList.Levels)
                {
                    // The prefix match ignores case, and several matches let the chosen screen
                    // vary between runs.
                    if (lev.DisplayName.StartsWith("Title Screen", StringComparison.OrdinalIgnoreCase))
                        openings.Add(lev);
                }
                if (openings.Count > 0)
                {
                    LoadableFile open = openings[Rand.Index(openings)];
                    try
                    {
                        session.Level = Level.LoadDeserializeAndUpdate(open, Global.Game.SinglePlayerLevelList);
                        session.LoadedLevel = open;
                        loaded = true;
                    }
                    catch
                    {
                        // Any load failure is swallowed and leads to the generated screen; Level
                        // and LoadedLevel stay unassigned when the load itself threw.
                        loaded = false;
                    }
                }
            }

            // Reached with loaded still false when forceNoLoad is set, when no level matched, or
            // when loading threw.
            if (!loaded || forceNoLoad)
                GenerateTitleScreen(session);

            return session;
        }

        /// <summary>
        /// Generates the logo.
        /// </summary>
        private static Entity LogoEntity(GameSession s)
        {
            // The same string is passed to AlphaAnimation.FadeIn below to pick the component it
            // fades, so the two must stay equal.
            SpriteComponent logo = new SpriteComponent("yargis-logo") { Name = "yargis-logo" };
            logo.Adjust = Info3D.FromScale(230f);
            logo.Alpha = 0f;

            // The world transform with no extra offset gives the logo's scale, which both particle
            // systems take so their flares match the logo's size.
            var world = logo.GetWorld(Info3D.Zero);

            // Both templates start Dead, so nothing shows until they are flared, as
            // FlareAllTemplates does below when the intro was already shown.
            ParticleTemplate logoFlare = new ParticleTemplate(typeof(LogoPS), new LogoOptions()
            {
                Scale = new Vector2(world.Scale.X, world.Scale.Y),
                State = LogoPSState.Dead,
            })
            {
                Name = "title-logo-light-flare"
            };
            ParticleTemplate logoBurst = new ParticleTemplate(typeof(LogoBurstPS), new LogoBurstOptions()
            {
                Scale = new Vector2(world.Scale.X, world.Scale.Y),
                State = LogoPSState.Dead,
            })
            {
                Name = "title-burst-light-flare"
            };
            // Keyframes bring the logo along Z from -1200 to 120, back to 60, then shift it to
            // (-75, 140, 60); each Add pairs a frame with a time value.
            WorldAnimation animation = new WorldAnimation();
            animation.Animation.Add(
                new AnimationFrame(new Vector3(0f, 0f, -1200f), Vector3.Zero, Vector3.One),
                3f);
            animation.Animation.Add(
                new AnimationFrame(new Vector3(0f, 0f, -400f), Vector3.Zero, Vector3.One),
                3f);
            animation.Animation.Add(
                new AnimationFrame(new Vector3(0f, 0f, 60f), Vector3.Zero, Vector3.One),
                2f);
            animation.Animation.Add(
                new AnimationFrame(new Vector3(0f, 0f, 120f), Vector3.Zero, Vector3.One),
                2f);
            animation.Animation.Add(
                new AnimationFrame(new Vector3(-75f, 140f, 60f), Vector3.Zero, Vector3.One),
                2f);

            Entity logoE = new Entity("title-logo",
                CategoryEnum.graphics, typeEnum.freeQuad,
                CompFactory.World(), logoFlare, logoBurst, logo, animation,
                AlphaAnimation.FadeIn(3.5f, "yargis-logo", 3f));

            // A session that is not a TitleScreenSession, or whose intro has not run, gets the
            // intro music callback queued through its Invoker. Otherwise the flares fire at once,
            // so the logo shows without replaying the intro.
            var titleScreen = s as TitleScreenSession;
            if (titleScreen == null || !titleScreen.IntroAnimationShown)
                s.Invoker.Invoke(() => LuaGamePlay.GameTimedCallback(null, "StartIntroMusic", 2000f, 1));
            else
                LuaGamePlay.FlareAllTemplates(logoE);
            return logoE;
        }
        private static Entity PlanetsEntity()
        {
            ModelComponent planets = new ModelComponent("yargis-title-planets") { Name = "title-planets" };
            planets.Adjust = Info3D.FromScale(0.1f);
            // The outer and inner models spin about the up axis at different rates (Up / 5 against
            // Up / 8), so the two layers turn relative to each other.
            planets.Adjust.rotationSpeed = Vector3.Up / 5f;
            planets.SettingsCustom = planets.Settings;
            planets.Settings.Blend = BlendStateEnum.Alpha;
            planets.Settings.Depth = DepthStencilEnum.DepthRead;
            planets.Alpha = 1f;

            ModelComponent inPlanet = new ModelComponent("yargis-title-planets-inner") { Name = "title-planets-inner" };
            inPlanet.Adjust = Info3D.FromScale(0.1f);
            inPlanet.Adjust.rotationSpeed = Vector3.Up / 8f;
            inPlanet.SettingsCustom = inPlanet.Settings;
            inPlanet.Settings.Blend = BlendStateEnum.Alpha;
            inPlanet.Settings.Depth = DepthStencilEnum.DepthRead;
            inPlanet.Alpha = 1f;

            WorldAnimation animation = new WorldAnimation();
            animation.Animation.Add(
                new AnimationFrame(new Vector3(-1000f, -1000f, -1000f), Vector3.Zero, Vector3.One),
                15f);
            animation.Animation.Add(
                new AnimationFrame(new Vector3(-100f, -100f, 20f), Vector3.Zero, Vector3.One),
                2f);

            // Each FadeIn targets its model through that model's Name property, so a renamed
            // component keeps its fade.
            Entity planetE = new Entity("yargis-title-planets",
                CompFactory.World(), CompFactory.Mass(4.1e20), planets, inPlanet, animation,
                AlphaAnimation.FadeIn(4f, planets.Name, 2f),
                AlphaAnimation.FadeIn(4f, inPlanet.Name, 2f));
            return planetE;
        }

        /// <summary>
        /// Generates a title screen level.
        /// </summary>
        public static void GenerateTitleScreen(GameSession s)
        {
            // Replaces any level the session held; zoom is fixed at 600 and the view starts 600
            // out on the Z axis.
            Level l = s.Level = new Level();
            l.zoomOverride = 600;
            l.zoomStartLocation = new Vector3(0f, 0f, 600f);
            l.SinglePlayer = true;

            // The session is passed so the logo can read IntroAnimationShown and use the session's
            // Invoker.
            l.Objects.Add(LogoEntity(s));

            Entity backParticles = new Entity(
                "title-ball",
                CompFactory.World(),
                new ParticleTemplate(typeof(GlowingBallPS),
                    new GlowingBallOptions()
                        {
                            Radius = 250f,
                            Density = 100f,
                        }));
            l.Objects.Add(backParticles);
        }
    }
}
