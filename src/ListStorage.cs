/*
 * Stores collections as indented XML files in the application's isolated storage, using the key
 * directly as the file name. SaveData replaces any existing file before serializing. LoadData
 * reads it back with XmlSerializer, so T must match the type used when saving and be serializable
 * by XmlSerializer.
 */
using System;
using System.Collections.ObjectModel;
using System.IO.IsolatedStorage;
using System.Xml.Serialization;
using System.IO;
using System.Xml;


namespace BelviLin.Common
{
    public class ListStorage : IListStorage
    {
        public void SaveData<T>(string key, ObservableCollection<T> data)
        {
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;

            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                // Deleting first lets CreateNew succeed, because CreateNew fails when the file
                // already exists.
                if (store.FileExists(key))
                    store.DeleteFile(key);

                using (IsolatedStorageFileStream stream = store.OpenFile(key, FileMode.CreateNew))
                {
                    XmlSerializer serial = new XmlSerializer(typeof(ObservableCollection<T>));
                    using (XmlWriter writer = XmlWriter.Create(stream, settings))
                    {
                        // Disposing the writer before the stream flushes all XML into the file.
                        serial.Serialize(writer, data);
                    }
                }
            }
        }

        public ObservableCollection<T> LoadData<T>(string key)
        {

            try
            {
                using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    if (store.FileExists(key) == false)
                    {
                        // A missing file yields null rather than an empty collection, so callers
                        // must check for null.
                        return null; //nothing to load
                    }

                    using (IsolatedStorageFileStream stream = store.OpenFile(key, FileMode.Open))
                    {
                        XmlSerializer serializer = new XmlSerializer(typeof(ObservableCollection<T>));
                        return (ObservableCollection<T>)serializer.Deserialize(stream);
                    }
                }
            }
            catch (Exception err)
            {
                throw err;
            }

        }

    }

}
