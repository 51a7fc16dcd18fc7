// Stand-in for XNA 4's Microsoft.Xna.Framework.Storage.StorageContainer, which MonoGame lacks:
// a folder of save files under the user's local application data.
using System;
using System.IO;

namespace Microsoft.Xna.Framework.Storage
{
    public sealed class StorageContainer : IDisposable
    {
        readonly string folder;

        public StorageContainer(string folder)
        {
            this.folder = folder;
            Directory.CreateDirectory(folder);
        }

        public Stream OpenFile(string file, FileMode fileMode)
        {
            return File.Open(Path.Combine(folder, file), fileMode);
        }

        public Stream OpenFile(string file, FileMode fileMode, FileAccess fileAccess)
        {
            return File.Open(Path.Combine(folder, file), fileMode, fileAccess);
        }

        public void DeleteFile(string file)
        {
            File.Delete(Path.Combine(folder, file));
        }

        public void Dispose()
        {
        }
    }
}
