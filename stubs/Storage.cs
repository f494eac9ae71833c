// Stand-in for XNA Framework 3.1 (see README): the storage device selector completes at once, and
// a container is a folder under the user's home, SavedGames/<title>.
using System;
using System.IO;
using System.Threading;
using Microsoft.Xna.Framework.Storage;

namespace Microsoft.Xna.Framework.Storage
{
    public class StorageContainer : IDisposable
    {
        public string Path { get; private set; }

        internal StorageContainer(string path)
        {
            Path = path;
            Directory.CreateDirectory(path);
        }

        public void Dispose() { }
    }

    public class StorageDevice
    {
        public StorageContainer OpenContainer(string titleName)
        {
            string home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
            return new StorageContainer(System.IO.Path.Combine(home, "SavedGames", titleName));
        }
    }
}

namespace Microsoft.Xna.Framework.GamerServices
{
    public static class Guide
    {
        sealed class Completed : IAsyncResult
        {
            public object AsyncState { get; set; }
            public WaitHandle AsyncWaitHandle { get { return new ManualResetEvent(true); } }
            public bool CompletedSynchronously { get { return true; } }
            public bool IsCompleted { get { return true; } }
        }

        /// <summary>
        /// The callback runs inside this call before it returns, while XNA calls it later, once a
        /// device is chosen.
        /// </summary>
        public static IAsyncResult BeginShowStorageDeviceSelector(AsyncCallback callback, object state)
        {
            IAsyncResult result = new Completed { AsyncState = state };
            if (callback != null)
                callback(result);
            return result;
        }

        public static StorageDevice EndShowStorageDeviceSelector(IAsyncResult result)
        {
            return new StorageDevice();
        }
    }
}
