/*
 * Provides an in-memory IDataStore of Item objects seeded with five fixed entries. Each entry gets
 * a fresh Guid string as its Id, so the ids differ every time the store is constructed. Adds and
 * lookups run synchronously on the list and are wrapped in completed tasks.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;

using JalneVia.Models;

namespace JalneVia.Services
{
    public class MockDataStore : IDataStore<Item>
    {
        /// <summary>
        /// Lives only as long as this instance, so added items are lost when it is discarded.
        /// </summary>
        List<Item> items;

        public MockDataStore()
        {
            items = new List<Item>()
            {
                new Item { Id = Guid.NewGuid().ToString(), Text = "Game", Description="This is an item description."},
                new Item { Id = Guid.NewGuid().ToString(), Text = "Erótico", Description="This is an item description."},
                new Item { Id = Guid.NewGuid().ToString(), Text = "Yo nunca", Description="This is an item description."},
                new Item { Id = Guid.NewGuid().ToString(), Text = "Verdad", Description="This is an item description."},
                new Item { Id = Guid.NewGuid().ToString(), Text = "Prenda", Description="This is an item description."}

            };
        }

        public async Task<bool> AddItemAsync(Item item)
        {
            items.Add(item);

            return await Task.FromResult(true);
        }

        public async Task<Item> GetItemAsync(string id)
        {
            // Returns null when no item has the given id.
            return await Task.FromResult(items.FirstOrDefault(s => s.Id == id));
        }

        public async Task<IEnumerable<Item>> GetItemsAsync(bool forceRefresh = false)
        {
            // forceRefresh is ignored, and the live list itself is returned, so a caller holding
            // it also sees items added later.
            return await Task.FromResult(items);
        }
    }
}
