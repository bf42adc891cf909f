// The game's own dirty-state flags for its effect classes (RecolorModelEffect and the helpers in OptionsGraphics).
using System;

namespace Yargis
{
    /// <summary>
    /// Which derived effect parameters must be computed again before the next Apply.
    /// A setter sets its flag; OnApply uploads the value and clears the flag.
    /// </summary>
    [Flags]
    internal enum EffectDirtyFlags
    {
        WorldViewProj = 1,
        World = 2,
        EyePosition = 4,
        MaterialColor = 8,
        Fog = 16,
        FogEnable = 32,
        ShaderIndex = 64,
        All = -1
    }
}
