// The steps of the game's storage device prompt (StorageDeviceManager).
namespace Yargis.Wrappers
{
    internal enum PromptState
    {
        /// <summary>No prompt is shown and none is needed yet.</summary>
        NotPrompting,
        /// <summary>The device selector is to be shown.</summary>
        ShowPrompt,
        /// <summary>The device selector is open.</summary>
        Prompting,
        /// <summary>A device was chosen; its container is to be opened.</summary>
        Open,
        /// <summary>The container is being opened.</summary>
        Opening,
        /// <summary>The container is open and ready.</summary>
        DeviceReady,
    }
}
