/*
 * Point of interest record: id, update timestamp, geocoded address and a search name string.
 */
using Dalmeren.Gis.Models;
using System;

namespace TaxiApp.Models
{
    public class PoiModel
    {
        public long Id { get; set; }
        public DateTime UpdatedTs { get; set; }
        public GeoPoiAddress Address { get; set; }
        public string SrchName { get; set; }
    }
}
