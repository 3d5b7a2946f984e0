/*
 * SQLite table row that stores one address, its coordinates and a count of orders for that
 * address.
 */
using SQLite;

namespace TaxiApp.Models
{
    internal class OrderCountItem
    {
        /// <summary>
        /// The database fills in ID on insert because the column is marked AutoIncrement.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public long ID { get; set; }
        public int OrderCount { get; set; }
        public string Street { get; set; }
        public string HouseNumber { get; set; }
        public string PostalCode { get; set; }
        public string City { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }
}
