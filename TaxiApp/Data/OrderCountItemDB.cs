/*
 * Keeps per-address order counts in a local SQLite database reached through DependencyService,
 * with lookups by ID, by exact address and by highest count. UpdateItemCount checks the address
 * and position, finds the row matching all four address fields or builds a new one with ID and
 * count at zero, refreshes its coordinates, adds one to the count and passes it to SaveItem.
 * SaveItem updates or inserts depending on whether ID is zero. Each database call after
 * construction runs under one static lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalmeren.Gis.Adapters;
using Dalmeren.Gis.Models;
using TaxiApp.Interfaces;
using TaxiApp.Models;
using Xamarin.Forms;

namespace TaxiApp.Data
{
    internal class OrderCountItemDB
    {
        /// <summary>
        /// Static, so the lock is shared by every instance and each query or write on the
        /// connection is serialized.
        /// </summary>
        static readonly object locker = new object();

        static OrderCountItemDB instance;

        public static OrderCountItemDB Instance
        {
            get
            {
                // The shared object is created on first access and reused afterwards.
                if (instance == null)
                {
                    instance = new OrderCountItemDB();
                }
                return instance;
            }
        }

        readonly SQLite.SQLiteConnection database;

        public OrderCountItemDB()
        {
            // Opens the OrderCount.db3 connection through the platform ISQLite service;
            // CreateTable makes the table if it does not exist yet.
            database = DependencyService.Get<ISQLite>().GetConnection("OrderCount.db3");
            database.CreateTable<OrderCountItem>();
        }

        public IEnumerable<OrderCountItem> GetItems()
        {
            lock (locker)
            {
                // ToList runs the query while the lock is still held, rather than later when the
                // caller enumerates.
                return (from i in database.Table<OrderCountItem>() select i).ToList();
            }
        }

        public IEnumerable<OrderCountItem> GetTopItems()
        {
            lock (locker)
            {
                // Returns up to ten rows with the highest OrderCount, fewer if the table holds
                // fewer.
                return database.Query<OrderCountItem>("SELECT * FROM [OrderCountItem] ORDER BY [OrderCount] DESC LIMIT 10");
            }
        }

        public OrderCountItem GetItem(long id)
        {
            lock (locker)
            {
                return database.Table<OrderCountItem>().FirstOrDefault(x => x.ID == id);
            }
        }

        public OrderCountItem GetItemSameAddress(OrderCountItem item)
        {
            if (item == null)
            {
                return null;
            }
            return GetItem(item.Street, item.HouseNumber, item.PostalCode, item.City);
        }

        public OrderCountItem GetItem(string street, string houseNumber, string postalCode, string city)
        {
            lock (locker)
            {
                var query = "SELECT * FROM [OrderCountItem] WHERE [Street]=? AND [HouseNumber]=? AND [PostalCode]=? AND [City]=?";
                var list = database.Query<OrderCountItem>(query, street, houseNumber, postalCode, city);
                // Matches on all four fields exactly; returns the first row if several match and
                // null if none do.
                return ((list == null) || (list.Count == 0)) ? null : list[0];
            }
        }

        public void UpdateItemCount(
            string street,
            string houseNumber,
            string postalCode,
            string city,
            GeoPosition geoPosition)
        {
            // A blank field or an invalid position leaves the database untouched.
            if (String.IsNullOrWhiteSpace(street) ||
                String.IsNullOrWhiteSpace(houseNumber) ||
                String.IsNullOrWhiteSpace(postalCode) ||
                String.IsNullOrWhiteSpace(city) ||
                !GeoPositionAdapter.ValidPosition(geoPosition))
            {
                return;
            }

            // For a new address the count goes from 0 to 1 and the row is inserted; an existing
            // row with count 4 becomes 5 and is updated.
            var item = GetItem(street, houseNumber, postalCode, city) ?? new OrderCountItem()
            {
                ID = 0,
                OrderCount = 0,
                Street = street,
                HouseNumber = houseNumber,
                PostalCode = postalCode,
                City = city
            };
            item.Latitude = geoPosition.Latitude;
            item.Longitude = geoPosition.Longitude;
            item.OrderCount++;

            SaveItem(item);
        }

        public long SaveItem(OrderCountItem item)
        {
            lock (locker)
            {
                // An ID of zero marks an item that has never been stored.
                if (item.ID != 0)
                {
                    database.Update(item);
                    return item.ID;
                }
                else
                {
                    // Insert sets the new row's ID on the item.
                    database.Insert(item);
                    return item.ID;
                }
            }
        }

        public long DeleteItem(long id)
        {
            lock (locker)
            {
                // Returns the row count reported by Delete, which is 0 when no row has that ID.
                return database.Delete<OrderCountItem>(id);
            }
        }
    }
}
