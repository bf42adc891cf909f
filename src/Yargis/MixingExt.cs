/*
 * Maps each Mixing channel to its volume setting in Global.Settings. Game, Music, Interface and
 * Message each read their own setting.
 */
namespace Yargis
{
    public static class MixingExt
    {
        public static float GetVolume(this Mixing mixing)
        {
			switch (mixing)
			{
				case Mixing.Game:
					return Global.Settings.SoundGameVolume;
				case Mixing.Music:
					return Global.Settings.SoundMusicVolume;
				case Mixing.Interface:
					return Global.Settings.SoundInterfaceVolume;
				case Mixing.Message:
					return Global.Settings.SoundMessagesVolume;
			}
			// Any value outside the four listed cases falls back to the game volume.
			return Global.Settings.SoundGameVolume;
        }
    }
}
