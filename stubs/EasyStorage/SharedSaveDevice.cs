// Replacement for the EasyStorage library, written from its callers: it really reads and
// writes files, one folder per container, under the user's local application-data folder
// (on Linux $XDG_DATA_HOME, else ~/.local/share). There is no device to choose, so a prompt
// makes it ready at once.
using System;
using System.IO;
using System.Threading;
using Microsoft.Xna.Framework;

namespace EasyStorage
{
    public enum Language
    {
        English
    }

    public static class EasyStorageSettings
    {
        private static Language[] supportedLanguages;

        public static void SetSupportedLanguages(params Language[] languages)
        {
            supportedLanguages = languages;
        }
    }

    public enum SaveDeviceEventResponse
    {
        Nothing,
        Prompt,
        Force
    }

    public class SaveDeviceEventArgs : EventArgs
    {
        public SaveDeviceEventResponse Response { get; set; }
    }

    public class FileActionCompletedEventArgs : EventArgs
    {
        public FileActionCompletedEventArgs(Exception error)
        {
            Error = error;
        }

        public Exception Error { get; private set; }
    }

    public delegate void FileAction(Stream stream);

    public delegate void SaveCompletedEventHandler(object sender, FileActionCompletedEventArgs args);

    public class SharedSaveDevice : GameComponent
    {
        /// <summary>
        /// Nothing in this stub raises DeviceSelectorCanceled or DeviceDisconnected, which
        /// EasyStorage raises when the player cancels the device selector or the storage device is
        /// removed.
        /// </summary>
        public event EventHandler<SaveDeviceEventArgs> DeviceSelectorCanceled;
        public event EventHandler<SaveDeviceEventArgs> DeviceDisconnected;
        public event SaveCompletedEventHandler SaveCompleted;

        public SharedSaveDevice()
            : base(null)
        {
        }

        public bool IsReady { get; private set; }

        public void PromptForDevice()
        {
            IsReady = true;
        }

        private static string PathOf(string containerName, string fileName)
        {
            string root = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create);
            return Path.Combine(root, containerName, fileName);
        }

        public bool FileExists(string containerName, string fileName)
        {
            return File.Exists(PathOf(containerName, fileName));
        }

        public void Save(string containerName, string fileName, FileAction saveAction)
        {
            string path = PathOf(containerName, fileName);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (FileStream stream = File.Create(path))
            {
                saveAction(stream);
            }
        }

        public void Load(string containerName, string fileName, FileAction loadAction)
        {
            using (FileStream stream = File.OpenRead(PathOf(containerName, fileName)))
            {
                loadAction(stream);
            }
        }

        public void SaveAsync(string containerName, string fileName, FileAction saveAction)
        {
            ThreadPool.QueueUserWorkItem(delegate
            {
                Exception error = null;
                try
                {
                    Save(containerName, fileName, saveAction);
                }
                catch (Exception e)
                {
                    error = e;
                }
                if (SaveCompleted != null)
                    SaveCompleted(this, new FileActionCompletedEventArgs(error));
            });
        }

        public void LoadAsync(string containerName, string fileName, FileAction loadAction)
        {
            ThreadPool.QueueUserWorkItem(delegate
            {
                try
                {
                    Load(containerName, fileName, loadAction);
                }
                catch (Exception)
                {
                }
            });
        }
    }
}
