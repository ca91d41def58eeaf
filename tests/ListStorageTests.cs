/*
 * Checks that ListStorage gives null for a key never saved, gives back a saved collection in
 * order, and replaces rather than appends when the same key is saved again.
 */
using System.Collections.ObjectModel;
using Xunit;

namespace BelviLin.Common.Tests
{
    public class ListStorageTests
    {
        [Fact]
        public void SavedCollectionLoadsBackAndIsReplacedBySavingAgain()
        {
            IListStorage storage = new ListStorage();
            string key = "saved-list";

            Assert.Null(storage.LoadData<string>("never-saved"));

            storage.SaveData(key, new ObservableCollection<string> { "first", "second", "third" });
            Assert.Equal(new[] { "first", "second", "third" }, storage.LoadData<string>(key));

            storage.SaveData(key, new ObservableCollection<string> { "only" });
            Assert.Equal(new[] { "only" }, storage.LoadData<string>(key));
        }
    }
}
