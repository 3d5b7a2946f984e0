using Dalmeren.Gis.Models;
using System;

namespace TaxiApp.Models
{
    /// <summary>
    /// Template Pattern with caller -> decorator -> callee
    /// - Problem is copy constructor doesn't work well with back-end serializer
    /// - Remember to return expected object in caller, either ptr or clone
    /// - Remember to update when Order flags change
    /// - Remember to update when elements change
    /// - Remember to maintain constructor and getters
    /// </summary>
    public abstract class OrderModelDecorator : IOrderModel
    {
        /// <summary>
        /// Wrapped order; every property reads and writes through to it, so no copy is made.
        /// </summary>
        private IOrderModel orderModel;

        /// <summary>
        /// The wrapped order must not be null, or the first property access throws.
        /// </summary>
        protected OrderModelDecorator(IOrderModel orderModel)
        {
            this.orderModel = orderModel;
        }
        /// <summary>
        /// Any member added to IOrderModel needs a matching forwarder here, or the class will not
        /// compile.
        /// </summary>
        public long Id { get => orderModel.Id; set => orderModel.Id = value; }
        public string Did { get => orderModel.Did; set => orderModel.Did = value; }
        public bool Active { get => orderModel.Active; set => orderModel.Active = value; }
        public long FlagsDispatchit { get => orderModel.FlagsDispatchit; set => orderModel.FlagsDispatchit = value; }
        public GeoPoiAddress Address { get => orderModel.Address; set => orderModel.Address = value; }
        public string Note { get => orderModel.Note; set => orderModel.Note = value; }
        public DateTime BookedTime { get => orderModel.BookedTime; set => orderModel.BookedTime = value; }
        public int Vehicle { get => orderModel.Vehicle; set => orderModel.Vehicle = value; }
        public GeoPosition VehicleGeoPosition { get => orderModel.VehicleGeoPosition; set => orderModel.VehicleGeoPosition = value; }
    }
}
