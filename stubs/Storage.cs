// Working replacement for XNA's Microsoft.Xna.Framework.Storage: containers are folders on disk.
using System;
using System.IO;
using System.Threading.Tasks;

namespace Microsoft.Xna.Framework.Storage
{
    public sealed class StorageDevice
    {
        StorageDevice()
        {
        }

        // Save folder: $SHUGGY_SAVE_DIR if set, else <LocalApplicationData>/Shuggy.
        static string Root
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("SHUGGY_SAVE_DIR");
                if (string.IsNullOrEmpty(dir))
                    dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Shuggy");
                return dir;
            }
        }

        public bool IsConnected
        {
            // Fixed at true, unlike XNA, which reports whether the device is still attached.
            get { return true; }
        }

        // No removable devices here, so this is never raised.
        public static event EventHandler<EventArgs> DeviceChanged
        {
            add { }
            remove { }
        }

        // The selector is never shown: it completes at once with the one device.
        public static IAsyncResult BeginShowSelector(PlayerIndex player, AsyncCallback callback, object state)
        {
            // The callback runs on the calling thread before this returns, not later on another
            // thread as in XNA.
            return Completed(new StorageDevice(), callback, state);
        }

        public static StorageDevice EndShowSelector(IAsyncResult result)
        {
            return ((Task<StorageDevice>)result).Result;
        }

        public IAsyncResult BeginOpenContainer(string displayName, AsyncCallback callback, object state)
        {
            return Completed(new StorageContainer(Path.Combine(Root, displayName)), callback, state);
        }

        public StorageContainer EndOpenContainer(IAsyncResult result)
        {
            return ((Task<StorageContainer>)result).Result;
        }

        public void DeleteContainer(string titleName)
        {
            string dir = Path.Combine(Root, titleName);
            // A missing folder is skipped without an error, and the deletion takes every file in
            // the folder with it.
            if (Directory.Exists(dir))
                Directory.Delete(dir, true);
        }

        static IAsyncResult Completed<T>(T value, AsyncCallback callback, object state)
        {
            TaskCompletionSource<T> tcs = new TaskCompletionSource<T>(state);
            tcs.SetResult(value);
            if (callback != null)
                callback(tcs.Task);
            return tcs.Task;
        }
    }

    public sealed class StorageContainer : IDisposable
    {
        string dir;

        internal StorageContainer(string dir)
        {
            this.dir = dir;
            Directory.CreateDirectory(dir);
        }

        public bool FileExists(string file)
        {
            return File.Exists(Path.Combine(dir, file));
        }

        public Stream OpenFile(string file, FileMode mode, FileAccess access, FileShare share)
        {
            return new FileStream(Path.Combine(dir, file), mode, access, share);
        }

        public Stream CreateFile(string file)
        {
            return File.Create(Path.Combine(dir, file));
        }

        public void DeleteFile(string file)
        {
            File.Delete(Path.Combine(dir, file));
        }

        // Files are written straight to disk, so there is nothing to commit.
        public void Dispose()
        {
        }
    }
}
