// Small working replacement for EasyStorage's SharedSaveDevice (an XNA 3.1 storage library that is
// not available). The "storage device" is a per-user folder named after the container, under
// LocalApplicationData, which follows $XDG_DATA_HOME (~/.local/share by default; tests set it).
// Saves and loads run synchronously on real files.
using System;
using System.IO;
using Microsoft.Xna.Framework;

namespace EasyStorage
{
    public delegate void SaveAction(StreamWriter writer);

    public delegate void LoadAction(StreamReader reader);

    public enum SaveDeviceEventResponse
    {
        Force
    }

    public class SaveDeviceEventArgs : EventArgs
    {
        public SaveDeviceEventResponse Response { get; set; }

        public PlayerIndex PlayerToPrompt { get; set; }
    }

    public class SharedSaveDevice : IGameComponent
    {
        readonly string _containerName;
        string _folder;

        /// <summary>Raised once PromptForDevice has chosen the save folder.</summary>
        public event EventHandler DeviceSelected;

        /// <summary>A folder cannot be cancelled or disconnected, so these are never raised.</summary>
        public event EventHandler<SaveDeviceEventArgs> DeviceSelectorCanceled;
        public event EventHandler<SaveDeviceEventArgs> DeviceDisconnected;

        public SharedSaveDevice(string containerName)
        {
            _containerName = containerName;
        }

        public bool HasValidStorageDevice
        {
            get { return _folder != null; }
        }

        public void Initialize()
        {
        }

        /// <summary>
        /// Chooses the save folder, creating it if needed, and raises DeviceSelected on the
        /// caller's (the game's) thread.
        /// </summary>
        public void PromptForDevice()
        {
            string root = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create);

            _folder = Path.Combine(root, _containerName);
            Directory.CreateDirectory(_folder);

            if (DeviceSelected != null)
                DeviceSelected(this, EventArgs.Empty);
        }

        public bool FileExists(string fileName)
        {
            return File.Exists(PathOf(fileName));
        }

        public void Delete(string fileName)
        {
            File.Delete(PathOf(fileName));
        }

        /// <summary>Replaces the file with what the action writes.</summary>
        public void Save(string fileName, SaveAction saveAction)
        {
            using (StreamWriter writer = new StreamWriter(PathOf(fileName), false))
                saveAction(writer);
        }

        public void Load(string fileName, LoadAction loadAction)
        {
            using (StreamReader reader = new StreamReader(PathOf(fileName)))
                loadAction(reader);
        }

        string PathOf(string fileName)
        {
            return Path.Combine(_folder, fileName);
        }
    }
}
