// Stand-ins for the MvvmCross File and Json plugins: text files under a base folder (the current
// folder, which the platform head sets to the app's folder, when the base is empty) and a JSON
// converter over Newtonsoft.Json.
using System.IO;
using Newtonsoft.Json;

namespace MvvmCross.Base
{
    public interface IMvxJsonConverter
    {
        string SerializeObject(object toSerialise);

        T DeserializeObject<T>(string inputText);
    }
}

namespace MvvmCross.Plugin.Json
{
    public class MvxJsonConverter : MvvmCross.Base.IMvxJsonConverter
    {
        public string SerializeObject(object toSerialise) => JsonConvert.SerializeObject(toSerialise);

        public T DeserializeObject<T>(string inputText) => JsonConvert.DeserializeObject<T>(inputText);
    }
}

namespace MvvmCross.Plugin.File
{
    public interface IMvxFileStore
    {
        bool Exists(string path);

        bool TryReadTextFile(string path, out string contents);

        void WriteFile(string path, string contents);

        bool DeleteFile(string path);
    }

    public class MvxIoFileStoreBase : IMvxFileStore
    {
        private readonly string _basePath;

        /// <summary>
        /// appendDefaultPath is ignored here, so every path is joined to the base folder; in
        /// MvvmCross a false value makes the store use paths as given, without the base path.
        /// </summary>
        public MvxIoFileStoreBase(bool appendDefaultPath, string basePath)
        {
            _basePath = basePath;
        }

        public bool Exists(string path) => System.IO.File.Exists(FullPath(path));

        public bool TryReadTextFile(string path, out string contents)
        {
            contents = null;
            if (!Exists(path))
                return false;
            contents = System.IO.File.ReadAllText(FullPath(path));
            return true;
        }

        public void WriteFile(string path, string contents) => System.IO.File.WriteAllText(FullPath(path), contents);

        public bool DeleteFile(string path)
        {
            if (!Exists(path))
                return false;
            System.IO.File.Delete(FullPath(path));
            return true;
        }

        private string FullPath(string path) => Path.Combine(Path.GetFullPath(string.IsNullOrEmpty(_basePath) ? "." : _basePath), path);
    }
}
