// Stand-in for XNA Game Studio 3.1: the storage device (StorageDevice, StorageContainer), a folder per
// container under $XNA_STORAGE_ROOT, else under SavedGames in the current working folder.
using System;
using System.IO;

namespace Microsoft.Xna.Framework.Storage
{
    public sealed class StorageDevice
    {
        internal static readonly StorageDevice TheDevice = new StorageDevice();

        private StorageDevice() { }

        public bool IsConnected { get { return true; } }

        /// <summary>The folder &lt;root&gt;/&lt;titleName&gt;, created when missing.</summary>
        public StorageContainer OpenContainer(string titleName)
        {
            string root = Environment.GetEnvironmentVariable("XNA_STORAGE_ROOT");
            if (string.IsNullOrEmpty(root)) root = Path.Combine(Directory.GetCurrentDirectory(), "SavedGames");
            string path = Path.Combine(root, titleName);
            Directory.CreateDirectory(path);
            return new StorageContainer(path);
        }
    }

    public sealed class StorageContainer : IDisposable
    {
        internal StorageContainer(string path) { Path = path; }

        public string Path { get; private set; }

        public void Dispose() { }
    }
}
