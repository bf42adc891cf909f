using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Yargis
{
    /// <summary>
    /// Suggested debug switches to use with a DebugSwitcher. These are only suggested ones.
    /// </summary>
    public static class DebugFlag
    {
        /// <summary>
        /// If the debug switcher examines it, the FPS will be shown on the screen.
        /// </summary>
        public static readonly int DisplayFPS = 0;
        /// <summary>
        /// Flag values index DebugSwitcher's 48 slots; F1–F12 toggle 0–11, Shift adds 12, and Ctrl
        /// adds 24.
        /// </summary>
        public static readonly int DisplayNetworkDiagnostics = 1;
        /// <summary>
        /// Whether to disable collisions for objects without a PhysicsComponent.
        /// </summary>
        public static readonly int NoCollisions = 2;
        public static readonly int DisplaySessionDiagnostics = 3;
        /// <summary>
        /// Whether to disable gravity for player objects.
        /// </summary>
        public static readonly int NoGravity = 27;
        /// <summary>
        /// Whether to display each team's collision grid.
        /// </summary>
        public static readonly int DrawCollisionGrid = 5;
        public static readonly int DrawCollisionDetailsText = 6;
        public static readonly int DrawSelectionPoints = 7;
        public static readonly int DrawVelocityVectors = 8;
        public static readonly int ParticleEmittersList = 9;
        public static readonly int DisableUIDraw = 10;
        public static readonly int ShowUIList = 12;
        public static readonly int NoParticlesInSession = 13;
        public static readonly int DisplayObjectList = 14;
        public static readonly int NoUIUpdates = 15;
        public static readonly int DisplayDrawCounts = 17;
        public static readonly int FirstPersonMode = 18;
        public static readonly int HurlMode = 19;
        public static readonly int VisiblePerTickVelocity = 20;
        public static readonly int DrawCulledItemFlag = 21;
        public static readonly int CullEverything = 22;
        /// <summary>
        /// Index 24 is Ctrl+F1; DebugSwitcher turns it straight back off after acting on it.
        /// </summary>
        public static readonly int ToggleDebugShown = 24;
        public static readonly int ToggleGUIDebugShown = 25;
        /// <summary>
        /// Indexes 36 and up are beyond the keyboard range, which reaches at most 35, so they can
        /// only be set in code.
        /// </summary>
        public static readonly int ShowNetSmoothing = 26;
        /// <summary>
        /// Whether player characters are made immune to damage.
        /// </summary>
        public static readonly int Invincibility = 29;
        public static readonly int DrawHUDUpdates = 30;
        public static readonly int NoSessionUpdates = 31;
        public static readonly int ParticleDebugView = 32;
        public static readonly int NoNewParticleEffects = 33;
        public static readonly int DisplayMemory = 34;
        public static readonly int DrawAnimation = 36;
        public static readonly int Draw3DCollisionGrid = 37;
        public static readonly int NoHUD = 38;
        public static readonly int HideObjectives = 39;
        public static readonly int DisplayMusic = 40;
        public static readonly int DrawAIWalk = 41;
        public static readonly int AddAIToPlayer = 42;
        public static readonly int DrawCollisionsReal = 43;
        public static readonly int DrawZFighter = 44;
        public static readonly int PerformanceLog = 45;
        public static readonly int ParticleOptionsList = 46;
    }
}
