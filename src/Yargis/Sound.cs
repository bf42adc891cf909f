using System;

using Microsoft.Xna.Framework.Audio;

using XEL;

namespace Yargis
{
    /// <summary>
    /// Adapter between new style sounds and environment's sound constructs.
    /// </summary>
    public static class Sound
    {
        /// <summary>
        /// Play a specific sound from an effect tag.
        /// </summary>
        /// <param name="sound">Tag to be played.</param>
        public static void PlaySound(SoundTag sound)
        {
            // With no audio engine, all playback here is silently skipped.
            if (IsAudioEnabled())
            {
                // GetCueUnique gives a separate cue for each call, so overlapping plays of the
                // same sound do not cut each other off.
                Cue c = Global.Game.SoundBank.GetCueUnique(sound.ToCueName());
                c.Play();
            }
        }

        /// <summary>
        /// Play chat test sound.
        /// </summary>
        public static void PlayMessageTestSound()
        {
            if (IsAudioEnabled())
            {
                Cue c = Global.Game.SoundBank.GetCueUnique("MessagesTest");
                c.Play();
            }
        }
        /// <summary>
        /// Play user interface test sound.
        /// </summary>
        public static void PlayInterfaceTestSound()
        {
            if (IsAudioEnabled())
            {
                Cue c = Global.Game.SoundBank.GetCueUnique("InterfaceTest");
                c.Play();
            }
        }
        /// <summary>
        /// Play game test sound.
        /// </summary>
        public static void PlayGameTestSound()
        {
            if (IsAudioEnabled())
            {
                Cue c = Global.Game.SoundBank.GetCueUnique("GameTest");
                c.Play();
            }
        }

        /// <summary>
        /// Is audio engine running?
        /// </summary>
        /// <returns>True if the audio engine exists.</returns>
        public static bool IsAudioEnabled() { return Global.Game.AudioEngine != null; }
        /// <summary>
        /// Is music running?
        /// </summary>
        /// <returns>True if music exists.</returns>
        public static bool IsMusicEnabled() { return Global.Game.Music != null; }

        /// <summary>
        /// Check if user requests audio mode to be toggled, Ctrl+M.
        /// </summary>
        public static void CheckMuteKey()
        {
            // Settings are changed in place, so the new volumes are what later saves and the
            // settings screen read.
            GameSettings s = Global.Settings;

            // Needs Ctrl held and M newly pressed, so holding the keys toggles once rather than
            // every frame.
            if (s.InputCtrlMMute && XEL.Xel.Input.Keyboard.Current.Ctrl && XEL.Xel.Input.Keyboard.WasPressed(Microsoft.Xna.Framework.Input.Keys.M))
            {
                // The mute check looks only at game, music and interface. Messages volume is not
                // checked, but it is set in both branches.
                if (s.SoundGameVolume == 0 && s.SoundMusicVolume == 0 && s.SoundInterfaceVolume == 0f)
                {
                    // Unmuting restores the defaults from a new GameSettings, not the volumes in
                    // use before muting.
                    GameSettings defaults = new GameSettings();
                    s.SoundGameVolume = defaults.SoundGameVolume;
                    s.SoundMusicVolume = defaults.SoundMusicVolume;
                    s.SoundInterfaceVolume = defaults.SoundInterfaceVolume;
                    s.SoundMessagesVolume = defaults.SoundMessagesVolume;
                }
                else
                {
                    s.SoundGameVolume = 0;
                    s.SoundMusicVolume = 0;
                    s.SoundInterfaceVolume = 0;
                    s.SoundMessagesVolume = 0;
                }
                
                // The settings screen is told about the change so its controls show the new
                // volumes.
                if (Global.GUI.Screen is GUI.Screens.Settings)
                {
                    GUI.Screens.Settings ss = (Global.GUI.Screen as GUI.Screens.Settings);
                    ss.SoundVolumeChanged();
                }
                // The volume settings alone do not change playback. This pushes them into the
                // audio categories and the music.
                ApplySoundVolumes();
            }
        }

        /// <summary>
        /// Apply sound categories and music volumes.
        /// </summary>
        public static void ApplySoundVolumes()
        {
            if (IsAudioEnabled())
            {
                // The category names must match those defined in the audio engine's project. Each
                // setting controls one category.
                AudioCategory game = Global.Game.AudioEngine.GetCategory("Game");
                AudioCategory gui = Global.Game.AudioEngine.GetCategory("Interface");
                AudioCategory messages = Global.Game.AudioEngine.GetCategory("Messages");

                game.SetVolume(Global.Settings.SoundGameVolume);
                gui.SetVolume(Global.Settings.SoundInterfaceVolume);
                messages.SetVolume(Global.Settings.SoundMessagesVolume);
            }

            // Music is handled separately from the categories and is updated even when the audio
            // engine is missing.
            if(IsMusicEnabled())
                Global.Game.Music.Volume = Global.Settings.SoundMusicVolume;
        }
    }
    
    /// <summary>
    /// Adapter for sound buckets' tags and the soundbank names.
    /// </summary>
    public static class SoundTagExt
    {
        /// <summary>
        /// Convert tag to soundbank key.
        /// </summary>
        /// <param name="tag">Sound bucket's tag value.</param>
        /// <returns>Soundbank's cue name.</returns>
        public static string ToCueName(this SoundTag tag)
        {
            switch (tag)
            {
                case SoundTag.ButtonPress:
                    return "GameButtonPress";
                case SoundTag.PlayerSpawn:
                    return "GameBubbleIgnite";
                case SoundTag.RoundStart:
                    // On a roll above 95 a different cue replaces the usual round start.
                    if (XEL.Rand.Int(100) > 95)
                        return "GameNBA2K";
                    else
                        return "GameRoundStart";
                case SoundTag.RoundEnd:
                    return "GameVictorySong";
                // Tags not listed fall back to the button press cue rather than failing.
                default:
                    return "GameButtonPress";
            }
        }
    }
}
