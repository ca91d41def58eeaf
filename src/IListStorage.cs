/*
 * Contract for saving and loading an ObservableCollection under a string key.
 */
using System.Collections.ObjectModel;

namespace BelviLin.Common
{
   public interface IListStorage
    {
        void SaveData<T>(string key, ObservableCollection<T> data);

        ObservableCollection<T> LoadData<T>(string key);
    }
}
