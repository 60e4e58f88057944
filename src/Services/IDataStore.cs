/*
 * An async item store: add an item, fetch one by string id, or list all, optionally forcing a
 * refresh.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace JalneVia.Services
{
    public interface IDataStore<T>
    {
        Task<bool> AddItemAsync(T item);

        Task<T> GetItemAsync(string id);

        Task<IEnumerable<T>> GetItemsAsync(bool forceRefresh = false);
    }
}
