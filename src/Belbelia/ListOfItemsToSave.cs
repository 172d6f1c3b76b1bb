/*
 * Wraps PlayerPrefsItemModel entries in a serializable class so the list can be serialized as one
 * object.
 */
using System.Collections.Generic;

namespace Belbelia
{
    [System.Serializable]
    public class ListOfItemsToSave
    {
        public List<PlayerPrefsItemModel> items = new List<PlayerPrefsItemModel>();

        public void Add(PlayerPrefsItemModel item)
        {
            items.Add(item);
        }

        public List<PlayerPrefsItemModel> GetItems()
        {
            // Returns the list itself, not a copy.
            return items;
        }
    }
}
