#region

using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using Newtonsoft.Json;
using PlazSharp.Serialization;

#endregion

namespace Yargis.Wrappers
{
    /// <summary>
    ///     The StorageDeviceManager encapsulates the logic for managing storage devices.  This includes device selection
    ///     and opening the storage container.
    /// </summary>
    internal sealed class StorageDeviceManager
    {
        protected IAsyncResult result;
        private PlayerIndex playerIndex;
        private PromptState state;
        private StorageContainer storageContainer;
        private StorageDevice storageDevice;


        /// <summary>
        ///     Constructs a new storage device manager.
        /// </summary>
        public StorageDeviceManager()
        {
        }

        /// <summary>
        ///     Gets the PlayerIndex that will show the StorageDeviceSelector the next time it is shown.
        /// </summary>
        public PlayerIndex PromptPlayerIndex
        {
            get { return playerIndex; }
            set { playerIndex = value; }
        }

        /// <summary>
        ///     Gets the current state of the prompt for device selection.
        /// </summary>
        public PromptState State
        {
            get { return state; }
            protected set { state = value; }
        }

        /// <summary>
        ///     Gets the opened StorageContainer.
        /// </summary>
        public StorageContainer Container
        {
            get { return storageContainer; }
            protected set { storageContainer = value; }
        }

        /// <summary>
        ///     Gets the selected StorageDevice.
        /// </summary>
        public StorageDevice Device
        {
            get { return storageDevice; }
            protected set { storageDevice = value; }
        }

        /// <summary>
        ///     Gets a bool indicating if the device is ready.
        /// </summary>
        public bool DeviceIsReady
        {
            // Both a container and the DeviceReady state are required. ClearDevice nulls the
            // container and resets the state together.
            get { return Container != null && State == PromptState.DeviceReady; }
        }


        /// <summary>
        ///     Gets a bool indicating if we need to prompt the user for a device.  We need to do this if there if we don't have a
        ///     current StorageContainer and we aren't already prompting.
        /// </summary>
        public bool NeedToPromptForDevice
        {
            get { return Container == null && State == PromptState.NotPrompting; }
        }


        /// <summary>
        ///     Updates the currently selected device, either directly or on a separate thread.
        /// </summary>
        public void PossiblyUpdateStorageDevice(bool multi)
        {
            // When multi is true the loop below runs on another thread. The fields it writes are
            // not synchronised.
            Threads.RunOrThread(multi, "StorageDeviceManager.Update", UpdateStorageDevice);
        }

        /// <summary>
        ///     Updates the storage device.  If a prompt is needed, the provider state is advanced until the device is ready.
        /// </summary>
        public void UpdateStorageDevice()
        {
            // Loops until the device is ready. The loop busy-spins while the selector or the open
            // is pending, and it never exits if the user cancels the selector.
            if (updatePromptState())
            {
                do
                {
                    updateProviderState();
                } while (!DeviceIsReady);
            }
        }

        /// <summary>
        ///     This method updates the storage device prompt state machine.
        /// </summary>
        protected bool updatePromptState()
        {
            if (NeedToPromptForDevice)
            {
                State = PromptState.ShowPrompt;
                return true;
            }

            return false;
        }

        /// <summary>
        ///     Performs the actions of the current provider state.
        /// </summary>
        protected void updateProviderState()
        {
            switch (State)
            {
                case PromptState.ShowPrompt:
                    // The result is kept in a field so the Prompting and Opening steps can poll it
                    // on later passes.
                    result = StorageDevice.BeginShowSelector(null, null);
                    State = PromptState.Prompting;
                    break;

                case PromptState.Prompting:
                    if (result.IsCompleted)
                    {
                        // EndShowSelector can give a null device, for example on cancel. The Open
                        // step checks for that and returns to ShowPrompt.
                        Device = StorageDevice.EndShowSelector(result);
                        State = PromptState.Open;
                    }
                    break;

                case PromptState.Open:
                    if (storageDevice == null || !storageDevice.IsConnected)
                    {
                        State = PromptState.ShowPrompt;
                        break;
                    }

                    // Every save goes into the single container named "SaveData".
                    result = Device.BeginOpenContainer("SaveData", null, null);
                    State = PromptState.Opening;
                    break;

                case PromptState.Opening:
                    if (result.IsCompleted)
                    {
                        Container = Device.EndOpenContainer(result);
                        State = PromptState.DeviceReady;
                    }
                    break;
            }
        }

        /// <summary>
        ///     Clears data in the currently selected device.
        /// </summary>
        public void ClearDevice()
        {
            if (Container != null)
            {
                Container.Dispose();
                Container = null; // close our open container
            }
            // Returning to NotPrompting with no container makes NeedToPromptForDevice true, so the
            // next update shows the selector again.
            State = PromptState.NotPrompting; // force us to prompt again
        }

        public bool FileExists(string file)
        {
            return DeviceIsReady && Container.FileExists(file);
        }

        /// <summary>
        /// Returns false if the device is not ready or an IOException occurs. Other exceptions
        /// propagate. CreateFile replaces an existing file with the same name.
        /// </summary>
        public bool SaveAsJSONToFile(object obj, string file)
        {
            if (DeviceIsReady)
            {
                try
                {
                    using (Stream stream = Container.CreateFile(file))
                    {
                        JSON.SerializeToStream(obj, stream, false);
                    }
                    return true;
                }
                catch (IOException) { }
            }

            return false;
        }

        public T ReadFromJSONFile<T>(String file)
        {
            return (T)ReadFromJSONFile(file, typeof(T));
        }

        /// <summary>
        /// Returns null if the device is not ready, the file is missing, or the JSON is malformed.
        /// The generic overload then casts that null, which throws for value types.
        /// </summary>
        public Object ReadFromJSONFile(String file, Type t)
        {
            Object obj = null;
            if (DeviceIsReady && Container.FileExists(file))
            {
                using (Stream stream = Container.OpenFile(file, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    try
                    {
                        obj = JSON.DeserializeStream(stream, t);
                    }
                    catch (JsonException) { }
                }
            }

            return obj;
        }

        public void DeleteFile(String file)
        {
            if (DeviceIsReady && Container.FileExists(file))
            {
                Container.DeleteFile(file);
            }
        }
    }
}
