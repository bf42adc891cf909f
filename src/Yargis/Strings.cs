// The game's own name strings of particle templates and GUI code.
namespace Yargis
{
    public static class Strings
    {
        /// <summary>Name of a particle template made without a name.</summary>
        public const string DefaultTemplateName = "Default";
        /// <summary>The static property of a particle system type that gives its default emitter options.</summary>
        public const string LoadDefaultOptionsPropertyName = "OptionsType";
        public const string EVENT_ON_UPDATE = "OnUpdate";
        /// <summary>Style value marking a key button that is waiting for a key while pressed again.</summary>
        public const string STR_INTERNAL_IS_COMPARING = "internal-is-comparing";
        /// <summary>Message of an error that should never happen, e.g. a selection point index that does not exist.</summary>
        public const string BIGERROR = "Unexpected error: this should never happen.";
    }
}
