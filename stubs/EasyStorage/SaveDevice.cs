// Stands in for EasyStorage, the XNA 4.0 save-device library (no registry serves it).
// Desktop behaviour: a device is ready one Update after PromptForDevice, with no user
// interaction, and Save/Load work synchronously on real files in a folder under the user's
// local application data. Load of a missing file throws FileNotFoundException.
#region Using Statements
using System;
using System.IO;
using Microsoft.Xna.Framework;
#endregion

namespace EasyStorage
{
    /// <summary>
    /// Works on the stream of a file that is saved or loaded.
    /// </summary>
    public delegate void FileAction(Stream stream);

    /// <summary>
    /// Languages for the library's messages.
    /// </summary>
    public enum Language
    {
        English
    }

    /// <summary>
    /// What happens after a device event.
    /// </summary>
    public enum SaveDeviceEventResponse
    {
        Nothing,
        Force
    }

    /// <summary>
    /// Arguments of a device event; the handler sets the response.
    /// </summary>
    public sealed class SaveDeviceEventArgs : EventArgs
    {
        public SaveDeviceEventResponse Response { get; set; }
    }

    /// <summary>
    /// Global settings of the library.
    /// </summary>
    public static class EasyStorageSettings
    {
        /// <summary>
        /// Sets the languages of the library's messages. There are no messages here.
        /// </summary>
        public static void SetSupportedLanguages(params Language[] languages)
        {
        }
    }

    /// <summary>
    /// A place to save files in: a folder on disk.
    /// </summary>
    public abstract class SaveDevice
    {
        #region Fields
        private const string folderName_ = "SavedGames";
        private bool selectPending_;
        #endregion

        #region Events
        /// <summary>Raised when a device was selected and is ready.</summary>
        public event EventHandler<EventArgs> DeviceSelected;
        /// <summary>Never raised: there is no device selector.</summary>
        public event EventHandler<SaveDeviceEventArgs> DeviceSelectorCanceled;
        /// <summary>Never raised: the folder cannot be disconnected.</summary>
        public event EventHandler<SaveDeviceEventArgs> DeviceDisconnected;
        #endregion

        #region Properties
        /// <summary>
        /// Whether a device was selected and files can be saved and loaded.
        /// </summary>
        public bool IsReady { get; private set; }
        #endregion

        #region Methods
        /// <summary>
        /// Asks for a device. The next Update selects the folder without asking anyone.
        /// </summary>
        public void PromptForDevice()
        {
            selectPending_ = true;
        }

        /// <summary>
        /// Completes a pending device selection.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            if (!selectPending_)
                return;
            selectPending_ = false;
            IsReady = true;
            if (DeviceSelected != null)
                DeviceSelected(this, EventArgs.Empty);
        }

        /// <summary>
        /// Creates or overwrites the file and lets the action write into it.
        /// </summary>
        public void Save(string containerName, string fileName, FileAction saveAction)
        {
            string path = GetPath(containerName, fileName);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (FileStream stream = File.Create(path))
            {
                saveAction(stream);
            }
        }

        /// <summary>
        /// Opens the file and lets the action read it.
        /// </summary>
        /// <exception cref="FileNotFoundException">The file does not exist</exception>
        public void Load(string containerName, string fileName, FileAction loadAction)
        {
            string path = GetPath(containerName, fileName);
            if (!File.Exists(path))
                throw new FileNotFoundException("No saved file " + fileName + " in " + containerName, path);
            using (FileStream stream = File.OpenRead(path))
            {
                loadAction(stream);
            }
        }

        private static string GetPath(string containerName, string fileName)
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData,
                Environment.SpecialFolderOption.Create),
                folderName_, containerName, fileName);
        }
        #endregion
    }

    /// <summary>
    /// The device shared by all players.
    /// </summary>
    public sealed class SharedSaveDevice : SaveDevice
    {
    }

    /// <summary>
    /// The device of one player. It uses the same folder as the shared device.
    /// </summary>
    public sealed class PlayerSaveDevice : SaveDevice
    {
        /// <summary>
        /// Creates the device of the player.
        /// </summary>
        public PlayerSaveDevice(PlayerIndex player)
        {
            Player = player;
        }

        /// <summary>
        /// The player the device belongs to.
        /// </summary>
        public PlayerIndex Player { get; private set; }
    }
}
