// Stand-in for the phone platform's System.IO.IsolatedStorage.IsolatedStorageSettings: the
// application's key and value settings, kept in a file of the application's isolated store so
// that they survive a restart.
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace System.IO.IsolatedStorage
{
    public class IsolatedStorageSettings
    {
        private const string FileName = "__ApplicationSettings";
        private static IsolatedStorageSettings _applicationSettings;
        private readonly Dictionary<string, object> _values;
        private readonly DataContractSerializer _serializer = new DataContractSerializer(typeof(Dictionary<string, object>));

        private IsolatedStorageSettings()
        {
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (store.FileExists(FileName) == false)
                {
                    this._values = new Dictionary<string, object>();
                    return;
                }

                using (IsolatedStorageFileStream stream = store.OpenFile(FileName, FileMode.Open))
                {
                    this._values = (Dictionary<string, object>)this._serializer.ReadObject(stream);
                }
            }
        }

        public static IsolatedStorageSettings ApplicationSettings
        {
            get
            {
                if (_applicationSettings == null)
                    _applicationSettings = new IsolatedStorageSettings();
                return _applicationSettings;
            }
        }

        public bool TryGetValue<T>(string key, out T value)
        {
            object stored;
            if (this._values.TryGetValue(key, out stored))
            {
                value = (T)stored;
                return true;
            }

            value = default(T);
            return false;
        }

        public void Add(string key, object value)
        {
            this._values.Add(key, value);
        }

        /// <summary>
        /// Only an explicit Save writes the file here, whereas the platform class also saves itself
        /// when the application closes.
        /// </summary>
        public void Save()
        {
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            using (IsolatedStorageFileStream stream = store.OpenFile(FileName, FileMode.Create))
            {
                this._serializer.WriteObject(stream, this._values);
            }
        }
    }
}
