// Stand-in for the taxi backend, which can't be had here: phone validations, orders and VIP orders,
// kept in memory.
using Dalmeren.Gis.Adapters;
using Dalmeren.Gis.Extensions;
using Dalmeren.Gis.Models;
using System.Security.Cryptography;
using TaxiApp.Models;

namespace Backend
{
    public class Orders
    {
        private readonly Data data;
        private readonly object sync = new object();
        private readonly Dictionary<string, string> smsCodes = new Dictionary<string, string>();
        private readonly HashSet<(string Phone, string Code)> validations = new HashSet<(string, string)>();
        private readonly List<(string Phone, OrderModel Order)> orders = new List<(string, OrderModel)>();
        private readonly List<(string Phone, VipOrderModel Order)> vipOrders = new List<(string, VipOrderModel)>();
        private long lastId;

        public Orders(Data data)
        {
            this.data = data;
        }

        private SettingsOrderingModel Ordering => data.Settings.Ordering;

        /// <summary>
        /// Makes a code for the number and "sends" it: the SMS is written on the console.
        /// </summary>
        public string SendSmsCode(string phone)
        {
            var code = RandomNumberGenerator.GetInt32(1000, 10000).ToString();
            lock (sync)
            {
                smsCodes[phone] = code;
            }
            Console.Out.WriteLine($"SMS to {phone}: {code}");
            Console.Out.Flush();
            return code;
        }

        /// <summary>
        /// A number that was sent a code takes the device's code; from then on the pair is its basic auth.
        /// </summary>
        public bool Validate(string phone, string deviceCode)
        {
            lock (sync)
            {
                if (string.IsNullOrWhiteSpace(deviceCode) || !smsCodes.Remove(phone))
                {
                    return false;
                }
                validations.Add((phone, deviceCode.TrimEnd(' ')));
                return true;
            }
        }

        public bool IsValidated(string phone, string deviceCode)
        {
            lock (sync)
            {
                return validations.Contains((phone, deviceCode));
            }
        }

        public int PriceCents(IList<GeoPoiAddress> route)
        {
            double meters = 0;
            for (int i = 1; i < route.Count; i++)
            {
                meters += GeoPositionAdapter.GetAirDistanceMeters(route[i - 1].BuildingPosition, route[i].BuildingPosition);
            }
            // Whole kroner.
            return (int)Math.Round((data.Settings.StartPriceCents + meters / 1000 * data.Settings.KmPriceCents) / 100) * 100;
        }

        /// <summary>
        /// The route points resolved to known positions; the error text when one can't be resolved.
        /// </summary>
        public List<GeoPoiAddress> ResolveRoute(IEnumerable<GeoPoiAddress> points, out string error)
        {
            var route = new List<GeoPoiAddress>();
            error = null;
            foreach (var point in points ?? Enumerable.Empty<GeoPoiAddress>())
            {
                var resolved = data.Resolve(point);
                if (resolved == null)
                {
                    error = $"Adressen \"{AddressToStringAdapter.ToString(point)}\" kan ikke findes.";
                    return null;
                }
                route.Add(resolved);
            }
            if (route.Count == 0)
            {
                error = "Angiv en startadresse.";
                return null;
            }
            return route;
        }

        private static bool KnownQualities(IEnumerable<SettingsOrderingQuality> chosen, IEnumerable<SettingsOrderingQuality> offered) =>
            (chosen ?? Enumerable.Empty<SettingsOrderingQuality>()).All(q => q != null && (offered ?? Enumerable.Empty<SettingsOrderingQuality>()).Any(o => o.Id == q.Id));

        private VehicleData NearestFreeVehicle(GeoPosition position)
        {
            var busy = orders.Where(o => o.Order.Active && o.Order.Vehicle > 0).Select(o => o.Order.Vehicle).ToHashSet();
            return data.Vehicles
                .Where(v => !busy.Contains(v.Number))
                .OrderBy(v => GeoPositionAdapter.GetAirDistanceMeters(position, v.Position))
                .FirstOrDefault();
        }

        public OrderInsertResponse Insert(string phone, OrderInsertRequest request)
        {
            var response = new OrderInsertResponse();
            var route = ResolveRoute(request.OrderRoutePoints, out string error);
            if (route == null)
            {
                response.ResponseMessage = error;
                return response;
            }
            if (!KnownQualities(request.Qualities, Ordering.Qualities))
            {
                response.ResponseMessage = "Ukendt tilvalg.";
                return response;
            }
            if (request.PreBookingSelected)
            {
                // The app limits the date, not the time of day, so the latest time is a day later.
                var earliest = DateTime.Now.AddSeconds(Ordering.PreBookingMinSecs).AddMinutes(-15);
                var latest = DateTime.Now.AddSeconds(Ordering.PreBookingMaxSecs).AddDays(1);
                if (!Ordering.PreBookingEnable || request.PreBookingTime < earliest || request.PreBookingTime > latest)
                {
                    response.ResponseMessage = "Tidspunktet for forudbestillingen er ikke tilladt.";
                    return response;
                }
            }

            lock (sync)
            {
                var vehicle = request.PreBookingSelected ? null : NearestFreeVehicle(route[0].BuildingPosition);
                if (request.SupportDoubleConfirmation && Ordering.SupportDoubleConfirmation && !request.DoubleConfirmed)
                {
                    string when = request.PreBookingSelected
                        ? $"Forudbestilling til {request.PreBookingTime:dd-MM-yyyy 'kl.' HH:mm}."
                        : vehicle != null
                            ? $"Vogn #{vehicle.Number} kan hente Dem ({GeoPositionAdapter.GetAirDistanceMeters(route[0].BuildingPosition, vehicle.Position) / 1000:F1} km væk)."
                            : "Ingen ledig vogn lige nu; bestillingen venter på den første ledige.";
                    string price = route.Count > 1 ? $" Pris ca. {PriceCents(route) / 100} kr." : "";
                    response.ResponseMessage = $"{when}{price} Vil De bestille?";
                    response.DoubleConfirmationRequired = true;
                    response.DoubleConfirmBtnAccept = "Bestil";
                    response.DoubleConfirmBtnCancel = "Fortryd";
                    return response;
                }

                var order = new OrderModel
                {
                    Id = ++lastId,
                    Active = true,
                    FlagsDispatchit = (long)OrderFlags.Created,
                    Address = route[0],
                    Note = Ordering.NoteEnable ? request.Note : null,
                    // An immediate order has no booked time, which the app reads as not pre-booked.
                    BookedTime = request.PreBookingSelected ? request.PreBookingTime : default,
                };
                if (vehicle != null)
                {
                    order.FlagsDispatchit |= (long)OrderFlags.Accepted;
                    order.Vehicle = vehicle.Number;
                    order.VehicleGeoPosition = new GeoPosition { Latitude = vehicle.Position.Latitude, Longitude = vehicle.Position.Longitude, PrecisionMeters = 10 };
                }
                orders.Add((phone, order));
                // The dispatch sees the whole order: route, options, note and time.
                Console.Out.WriteLine($"Order {order.Id} for {phone}: {string.Join(" -> ", route.Select(AddressToStringAdapter.ToString))}" +
                    $"; options: {string.Join(",", (request.Qualities ?? new List<SettingsOrderingQuality>()).Select(q => q.Name))}" +
                    $"; note: {order.Note}; time: {(request.PreBookingSelected ? request.PreBookingTime.ToString("yyyy-MM-dd HH:mm") : "now")}");
                Console.Out.Flush();
                response.Success = true;
                response.ResponseMessage = vehicle != null ? $"Vogn #{vehicle.Number} er på vej."
                    : request.PreBookingSelected ? "Forudbestilling modtaget." : "Afventer ledig vogn.";
                return response;
            }
        }

        public List<OrderModel> List(string phone)
        {
            lock (sync)
            {
                return orders.Where(o => o.Phone == phone).Select(o => o.Order).ToList();
            }
        }

        public bool Cancel(string phone, long id)
        {
            lock (sync)
            {
                var order = orders.FirstOrDefault(o => o.Phone == phone && o.Order.Id == id && o.Order.Active).Order;
                if (order == null)
                {
                    return false;
                }
                order.Active = false;
                order.FlagsDispatchit |= (long)OrderFlags.CustomerCanceled;
                return true;
            }
        }

        public VipOrderInsertResponse InsertVip(VipData vip, VipOrderInsertRequest request)
        {
            var response = new VipOrderInsertResponse();
            var account = request.Account;
            bool hasAccount = !string.IsNullOrWhiteSpace(account?.AccountNumber);
            if (vip.RequireOrderAccount && !hasAccount)
            {
                response.ResponseMessage = "Angiv konto.";
                return response;
            }
            if (hasAccount && !(vip.Accounts ?? new List<AccountModel>()).Any(a => a.AccountNumber == account.AccountNumber))
            {
                response.ResponseMessage = "Ukendt konto.";
                return response;
            }
            if (!KnownQualities(request.Qualities, vip.Qualities))
            {
                response.ResponseMessage = "Ukendt tilvalg.";
                return response;
            }
            // The pickup is always the customer's own address; the second route point is the destination.
            var pickup = data.Find(vip);
            var destinationPoint = request.OrderRoutePoints?.Skip(1).FirstOrDefault();
            GeoPoiAddress destination = null;
            if (vip.EnableDestinationAddress && destinationPoint.IsAddressTextValid())
            {
                destination = data.Resolve(destinationPoint);
                if (destination == null)
                {
                    response.ResponseMessage = "Ugyldig slutadresse.";
                    return response;
                }
            }

            var info = new List<string>();
            if (destination != null)
            {
                info.Add($"Til {AddressToStringAdapter.ToStreetString(destination)}");
            }
            if (hasAccount)
            {
                info.Add($"Konto {(vip.Accounts.First(a => a.AccountNumber == account.AccountNumber).AccountName)}");
            }
            if (request.Qualities?.Count > 0)
            {
                info.Add(string.Join(", ", request.Qualities.Select(q => vip.Qualities.First(o => o.Id == q.Id).Name)));
            }
            string note = vip.EnableNote && !string.IsNullOrWhiteSpace(request.Note) ? request.Note.Trim() : null;
            if (note != null)
            {
                info.Add(note);
            }

            if (info.Count == 0)
            {
                info.Add($"Fra {AddressToStringAdapter.ToStreetString(pickup)}");
            }

            lock (sync)
            {
                var now = DateTime.Now;
                vipOrders.Add((vip.PhoneNumber, new VipOrderModel
                {
                    Id = ++lastId,
                    Active = true,
                    FlagsDispatchit = (long)OrderFlags.Created,
                    CustomerAddress = AddressToStringAdapter.ToStreetString(pickup),
                    CustomerGeoPosition = pickup.BuildingPosition,
                    Note = note,
                    BookedTime = now,
                    VipOrderState = VipOrderState.SearchingForVehicle,
                    ShowLineTime = $"Bestilt {now:dd-MM HH:mm}",
                    ShowLineVehicle = "Søger ledig vogn",
                    ShowLineInfo = string.Join(" - ", info),
                }));
                response.Success = true;
                response.ResponseMessage = "Bestillingen er modtaget.";
                return response;
            }
        }

        public List<VipOrderModel> ListVip(string phone)
        {
            lock (sync)
            {
                return vipOrders.Where(o => o.Phone == phone).Select(o => o.Order).OrderByDescending(o => o.Id).ToList();
            }
        }

        /// <summary>
        /// Cancels the order while it can still be cancelled; null when it is unknown or can't be.
        /// </summary>
        public VipOrderModel CancelVip(string phone, long id)
        {
            lock (sync)
            {
                var order = vipOrders.FirstOrDefault(o => o.Phone == phone && o.Order.Id == id).Order;
                if (order == null || order.VipOrderState == VipOrderState.OrderProcessed || order.VipOrderState == VipOrderState.OrderCanceled)
                {
                    return null;
                }
                order.Active = false;
                order.FlagsDispatchit |= (long)OrderFlags.CustomerCanceled;
                order.VipOrderState = VipOrderState.OrderCanceled;
                order.ShowLineVehicle = "Annulleret";
                return order;
            }
        }
    }
}
