/*
 * Drives one address step of the taxi ordering flow. Page number 1 or lower collects the start
 * address together with the note, options and pre-booking; page 2 collects the destination. The
 * address can come from a GPS reverse-geocode lookup, the address search page, favorites, POIs or
 * list pickers. Pages pushed for a choice leave their result in shared singletons or in ListPage,
 * and OnViewAppearing reads it back when this page shows again. Every change to an order field
 * reruns VerifyOrderComplete, whose OrderComplete gates confirmation. Confirming trims the shared
 * OrderInsertRequestSingleton route to the points of earlier pages, appends this page's address,
 * then opens the destination page or the confirmation page.
 */
using Acr.UserDialogs;
using Dalmeren.Base.Adapters;
using Dalmeren.Base.Extensions;
using Dalmeren.Gis.Adapters;
using Dalmeren.Gis.Models;
using Dalmeren.SerilogExtensions;
using Dalmeren.Web.WebService;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using TaxiApp.Models;
using TaxiApp.Services;
using TaxiApp.Views;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace TaxiApp.ViewModels
{
    /// <summary>
    /// Every command returns early while _Navigation from BaseViewModel is null, because each one
    /// either pushes or pops a page.
    /// </summary>
    class OrderingViewModel : BaseViewModel
    {
        /// <summary>
        /// Records which picker page this view model pushed last. When the user comes back,
        /// OnViewAppearing uses it to decide which field ListPage.Instance.SelectedText or the
        /// option selection belongs to, then resets it to InputNone.
        /// </summary>
        enum InputState
        {
            InputNone,
            InputStreet,
            InputPostcode,
            InputCity,
            InputOptions
        }

        /// <summary>
        /// Position of this page in the route, set from the constructor. It picks the top image,
        /// decides IsFirstAddress in OnViewAppearing and tells HandleRequestNewOrder how many
        /// earlier route points to keep.
        /// </summary>
        int orderingPageNumber;
        int OrderingPageNumber
        {
            get => orderingPageNumber;
            set
            {
                if (orderingPageNumber != value)
                {
                    orderingPageNumber = value;
                    // TopImageSource is derived from the page number, so its change is raised here
                    // as well.
                    OnPropertyChanged(nameof(TopImageSource));
                    OnPropertyChanged(nameof(OrderingPageNumber));
                }
            }
        }

        /// <summary>
        /// Alternatives from the last GPS reverse-geocode lookup. The postcode list and the city
        /// list are built from the same distinct postcode/city pairs, so entries at equal indexes
        /// belong together. Streets are kept in the order returned. ClearAddresses empties all
        /// three lists.
        /// </summary>
        List<string> listAddressStreets = new List<string>();
        List<string> listAddressPostcodes = new List<string>();
        List<string> listAddressCities = new List<string>();
        InputState inputState;

        /// <summary>
        /// These start at construction time; StartNewOrderCommand replaces them with values
        /// relative to the current time and the settings.
        /// </summary>
        DateTime _PreBookingTime = DateTime.Now;
        TimeSpan _PreBookingTimeOfDay = DateTime.Now.TimeOfDay;
        DateTime _PreBookingMinTime = DateTime.Now;
        DateTime _PreBookingMaxTime = DateTime.Now;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="orderingPageNumber">1 = first adress 2 = last address (destination)</param>
        public OrderingViewModel(int orderingPageNumber) : base()
        {
            OrderingPageNumber = orderingPageNumber;
        }

        string _Title;
        public string Title 
        { 
            get => _Title;
            set
            {
                if (string.Equals(_Title, value, StringComparison.Ordinal))
                {
                    return;
                }
                _Title = value;
                OnPropertyChanged(nameof(Title));
            }
        }

        bool _IsFirstAddress;
        public bool IsFirstAddress 
        { 
            get => _IsFirstAddress;
            set
            {
                if (_IsFirstAddress == value)
                {
                    return;
                }
                _IsFirstAddress = value;
                OnPropertyChanged(nameof(IsFirstAddress));
            }
        }
        
        bool _SearchAddressEnable;
        public bool SearchAddressEnable
        { 
            get => _SearchAddressEnable;
            set
            {
                if (_SearchAddressEnable == value)
                {
                    return;
                }
                _SearchAddressEnable = value;
                OnPropertyChanged(nameof(SearchAddressEnable));
            }
        }

        bool _FavoritesLookupEnable;
        public bool FavoritesLookupEnable 
        {
            get => _FavoritesLookupEnable;
            set
            {
                if (_FavoritesLookupEnable == value)
                {
                    return;
                }
                _FavoritesLookupEnable = value;
                OnPropertyChanged(nameof(FavoritesLookupEnable));
            }
        }

        bool _PoiLookupEnable;
        public bool PoiLookupEnable 
        { 
            get => _PoiLookupEnable;
            set
            {
                if (_PoiLookupEnable == value)
                {
                    return;
                }
                _PoiLookupEnable = value;
                OnPropertyChanged(nameof(PoiLookupEnable));
            }
        }
        
        bool _NoteEnable;
        public bool NoteEnable 
        { 
            get => _NoteEnable;
            set
            {
                if (_NoteEnable == value)
                {
                    return;
                }
                _NoteEnable = value;
                OnPropertyChanged(nameof(NoteEnable));
            }
        }

        bool _OptionsEnable;
        public bool OptionsEnable 
        { 
            get => _OptionsEnable;
            set
            {
                if (_OptionsEnable == value)
                {
                    return;
                }
                _OptionsEnable = value;
                OnPropertyChanged(nameof(OptionsEnable));
            }
        }

        bool _PreBookingEnable;
        public bool PreBookingEnable 
        { 
            get => _PreBookingEnable;
            set
            {
                if (_PreBookingEnable == value)
                {
                    return;
                }
                _PreBookingEnable = value;
                OnPropertyChanged(nameof(PreBookingEnable));
            }
        }

        bool _PreBookingSelected;
        public bool PreBookingSelected 
        { 
            get => _PreBookingSelected;
            set
            {
                if (_PreBookingSelected == value)
                {
                    return;
                }
                _PreBookingSelected = value;
                OnPropertyChanged(nameof(PreBookingSelected));
            }
        }

        /// <summary>
        /// Only the date part of this value is used when the order is stored. The time comes from
        /// PreBookingTimeOfDay, so the two can be edited separately.
        /// </summary>
        public DateTime PreBookingTime
        {
            get => _PreBookingTime;
            set
            {
                if (_PreBookingTime == value)
                {
                    return;
                }
                _PreBookingTime = value;
                OnPropertyChanged(nameof(PreBookingTime));
            }
        }

        public TimeSpan PreBookingTimeOfDay 
        {
            get => _PreBookingTimeOfDay;
            set
            {
                if (_PreBookingTimeOfDay == value)
                {
                    return;
                }
                _PreBookingTimeOfDay = value;
                OnPropertyChanged(nameof(PreBookingTimeOfDay));
            }
        }

        public DateTime PreBookingMinTime 
        {
            get => _PreBookingMinTime;
            set
            {
                if (_PreBookingMinTime == value)
                {
                    return;
                }
                _PreBookingMinTime = value;
                OnPropertyChanged(nameof(PreBookingMinTime));
            }
        }

        public DateTime PreBookingMaxTime 
        {
            get => _PreBookingMaxTime;
            set
            {
                if (_PreBookingMaxTime == value)
                {
                    return;
                }
                _PreBookingMaxTime = value;
                OnPropertyChanged(nameof(PreBookingMaxTime));
            }
        }

        string _PostHint;
        public string PostHint 
        {
            get => _PostHint;
            set
            {
                if (string.Equals(_PostHint, value, StringComparison.Ordinal))
                {
                    return;
                }
                
                _PostHint = value;
                OnPropertyChanged(nameof(PostHint));
            }
        }

        public string TopImageSource 
        {
            get
            {
                // Page 2 shows the B marker; any other page number shows the A marker.
                return OrderingPageNumber != 2 ? "gps_ab_a.png" : "gps_ab_b.png"; 
            }
        }

        #region Order data
        string _OrderNote;
        /// <summary>
        /// Each order field setter reruns VerifyOrderComplete after a real change. This keeps
        /// OrderComplete and OrderCompleteExceptHouseNumber current on every edit, including the
        /// field-by-field writes made by the lookups.
        /// </summary>
        public string OrderNote
        {
            get => _OrderNote;
            set
            {
                if (_OrderNote != value)
                {
                    _OrderNote = value;
                    OnPropertyChanged(nameof(OrderNote));
                    VerifyOrderComplete();
                }
            }
        }

        string _OrderPoiName;
        public string OrderPoiName
        {
            get => _OrderPoiName;
            set
            {
                if (_OrderPoiName != value)
                {
                    _OrderPoiName = value;
                    OnPropertyChanged(nameof(OrderPoiName));
                    VerifyOrderComplete();
                }
            }
        }

        string _OrderStreet;
        public string OrderStreet
        {
            get => _OrderStreet;
            set
            {
                if (_OrderStreet != value)
                {
                    _OrderStreet = value;
                    OnPropertyChanged(nameof(OrderStreet));
                    VerifyOrderComplete();
                }
            }
        }

        string _OrderHouseNumber;
        public string OrderHouseNumber
        {
            get => _OrderHouseNumber;
            set
            {
                if (_OrderHouseNumber != value)
                {
                    _OrderHouseNumber = value;
                    OnPropertyChanged(nameof(OrderHouseNumber));
                    VerifyOrderComplete();
                }
            }
        }

        string _OrderPostalCode;
        public string OrderPostalCode
        {
            get => _OrderPostalCode;
            set
            {
                if (_OrderPostalCode != value)
                {
                    _OrderPostalCode = value;
                    OnPropertyChanged(nameof(OrderPostalCode));
                    VerifyOrderComplete();
                }
            }
        }

        string _OrderCity;
        public string OrderCity
        {
            get => _OrderCity;
            set
            {
                if (_OrderCity != value)
                {
                    _OrderCity = value;
                    OnPropertyChanged(nameof(OrderCity));
                    VerifyOrderComplete();
                }
            }
        }

        string _OrderOptions;
        public string OrderOptions
        {
            get => _OrderOptions;
            set
            {
                if (_OrderOptions != value)
                {
                    _OrderOptions = value;
                    OnPropertyChanged(nameof(OrderOptions));
                    VerifyOrderComplete();
                }
            }
        }

        /// <summary>
        /// Holds the latest GPS reading. Only its coordinates and accuracy are copied into
        /// NewOrder.Instance.
        /// </summary>
        Location _OrderGpsLocation;

        bool _OrderComplete;
        public bool OrderComplete
        {
            get => _OrderComplete;
            set
            {
                if (_OrderComplete == value)
                {
                    return;
                }
                _OrderComplete = value;
                OnPropertyChanged(nameof(OrderComplete));
            }
        }

        bool _OrderCompleteExceptHouseNumber;
        public bool OrderCompleteExceptHouseNumber
        {
            get => _OrderCompleteExceptHouseNumber;
            set
            {
                if (_OrderCompleteExceptHouseNumber == value)
                {
                    return;
                }
                _OrderCompleteExceptHouseNumber = value;
                OnPropertyChanged(nameof(OrderCompleteExceptHouseNumber));
            }
        }

        /// <summary>
        /// A destination page is complete at once unless the settings set TillAddressRequired to
        /// true; a missing setting counts as not required. Otherwise, and always on the start page,
        /// street, house number, postal code and city must all be non-empty, with null treated like
        /// empty. Note, POI name and options never count. Example: a start page with street, postal
        /// code and city but no house number gives OrderComplete false and
        /// OrderCompleteExceptHouseNumber true. An address search result leaves exactly that state.
        /// </summary>
        void VerifyOrderComplete()
        {
            OrderComplete = (!IsFirstAddress && TaxiAppSettingsService.TaxiAppSettings?.Ordering?.TillAddressRequired != true) ||
                                              ((OrderStreet != null && OrderStreet.Length > 0) &&
                                              (OrderHouseNumber != null && OrderHouseNumber.Length > 0) &&
                                              (OrderPostalCode != null && OrderPostalCode.Length > 0) &&
                                              (OrderCity != null && OrderCity.Length > 0));

            // True only when the house number is the one field missing. A fully filled address
            // gives false here.
            OrderCompleteExceptHouseNumber = (OrderStreet != null && OrderStreet.Length > 0) &&
                                             (OrderHouseNumber == null || OrderHouseNumber.Length == 0) &&
                                             (OrderPostalCode != null && OrderPostalCode.Length > 0) &&
                                             (OrderCity != null && OrderCity.Length > 0);
        }

        #endregion
        /// <summary>
        /// Empties the address fields and the GPS alternatives. The coordinates already stored in
        /// NewOrder.Instance are not touched here.
        /// </summary>
        void ClearAddresses()
        {
            OrderNote = "";
            OrderPoiName = "";
            OrderStreet = "";
            OrderHouseNumber = "";
            OrderPostalCode = "";
            OrderCity = "";
            listAddressStreets.Clear();
            listAddressPostcodes.Clear();
            listAddressCities.Clear();
        }

        #region Commands
        /// <summary>
        /// These commands are expression-bodied properties, so each read builds a new Command. This
        /// one opens the address search page and passes SearchAddressSelectedCommand as the
        /// callback for the picked match. It does nothing while SearchAddressEnable is false.
        /// </summary>
        public ICommand SearchAddressCommand => new Command(async () =>
        {
            if (_Navigation == null)
            {
                return;
            }

            if (SearchAddressEnable == false)
            {
                return;
            }
            await _Navigation.PushAsync(new SearchAddressPage(new SearchAddressViewModel(SearchAddressSelectedCommand)));
        });

        /// <summary>
        /// Callback from the search page. A GeoPoiAddressMatch replaces the address with its
        /// street, postal code and city and empties the GPS alternatives; any other argument
        /// changes nothing. Either way the search page is popped.
        /// </summary>
        public ICommand SearchAddressSelectedCommand => new Command<object>(async (args) =>
        {
            if (_Navigation == null)
            {
                return;
            }

            if (args is GeoPoiAddressMatch geoPoiAddressMatch)
            {
                ClearAddresses();
                // The house number is still to come, so the position is found by verification.
                NewOrder.Instance.pos_latitude = 0;
                NewOrder.Instance.pos_longitude = 0;
                OrderStreet = geoPoiAddressMatch.StreetName;
                OrderHouseNumber = "";
                OrderPostalCode = geoPoiAddressMatch.PostalCode;
                OrderCity = geoPoiAddressMatch.CityName;
            }
            await _Navigation.PopAsync(true);
        });

        /// <summary>
        /// The favorites and POI pages are shared instances. Their choice comes back through
        /// FavoritesViewModel.Instance or PoisViewModel.Instance and is applied in OnViewAppearing.
        /// </summary>
        public ICommand BeginAddressFavoritesLookupCommand => new Command(async () =>
        {
            if (_Navigation == null)
            {
                return;
            }
            await _Navigation.PushAsync(FavoritesPage.Instance);
        });

        public ICommand BeginAddressPoiLookupCommand => new Command(async () =>
        {
            if (_Navigation == null)
            {
                return;
            }
            await _Navigation.PushAsync(PoisPage.Instance);
        });

        /// <summary>
        /// Fills the address from the phone's position. It takes a medium-accuracy location
        /// reading, then sends a reverse-geocode request to the GIS backend. The verified address
        /// fills the fields and the alternatives fill the picker lists.
        /// </summary>
        public ICommand BeginAddressGpsLookupCommand => new Command(async () =>
        {
            if (_Navigation == null)
            {
                return;
            }

            // Also serves as the index of the error text. It stays 0 until the location is read
            // and becomes 1 afterwards, so any exception raised during the address lookup shows
            // the second message.
            int gpsLookupFailed = 0;
            UserDialogs.Instance.ShowLoading("GPS-position", MaskType.Black);
            try
            {
                _OrderGpsLocation = await Geolocation.GetLocationAsync(new GeolocationRequest(GeolocationAccuracy.Medium));
                if (_OrderGpsLocation == null)
                {
                    // A null reading is turned into an exception so it follows the same path as
                    // other GPS failures and shows message 0.
                    throw new Exception("Can't get location (GPS)");
                }

                ++gpsLookupFailed;
                UserDialogs.Instance.ShowLoading("Adresseopslag", MaskType.Black);

                var client = new ClientJson();

                // GisUrl falls back to DefaultUrl when it is missing. The coordinates are
                // formatted with the current culture, so a comma decimal separator is replaced by
                // a point; for example 55,68 becomes 55.68 in the request path.
                string getAlternativeAddressesCommand = string.Format("{0}/api/gis/ReverseGeocodeAddress/{1}/{2}/{3}/200",
                    TaxiAppSettingsService.TaxiAppSettings?.Backend?.GisUrl ?? TaxiAppSettingsService.TaxiAppSettings?.Backend?.DefaultUrl,
                    TaxiAppSettingsService.TaxiAppSettings?.Backend?.GisKey,
                    _OrderGpsLocation.Latitude.ToString().Replace(",", "."),
                    _OrderGpsLocation.Longitude.ToString().Replace(",", "."));
                // Any exception from here on shows message 1, including the one raised when a null
                // response reaches the next line.
                var verifiedAddresses = await client.GetAsync<VerifiedAddresses>(getAlternativeAddressesCommand);

                listAddressStreets = verifiedAddresses.AlternativeAddresses.Select(x => x.StreetName).ToList();
                // Distinct on the anonymous type compares postal code and city together, so each
                // pair appears once and the two lists below stay index-aligned. Example: pairs
                // (A,X), (A,X), (B,Y) give postcodes [A,B] and cities [X,Y].
                var geoPostCodes = verifiedAddresses.AlternativeAddresses.Select(x => new { x.PostalCode, x.CityName }).Distinct();
                listAddressPostcodes = geoPostCodes.Select(x => x.PostalCode).ToList();
                listAddressCities = geoPostCodes.Select(x => x.CityName).ToList();

                OrderPoiName = string.Empty;
                // The GPS position becomes the route point position, so confirming can use it
                // directly when GeoPositionAdapter accepts it. A missing accuracy is stored as 0,
                // and a fractional accuracy is truncated.
                NewOrder.Instance.pos_latitude = _OrderGpsLocation.Latitude;
                NewOrder.Instance.pos_longitude = _OrderGpsLocation.Longitude;
                NewOrder.Instance.pos_accuracy = (int)(_OrderGpsLocation.Accuracy ?? 0);
                // A missing VerifiedAddress leaves all four fields null, which VerifyOrderComplete
                // treats like empty strings.
                OrderStreet = verifiedAddresses?.VerifiedAddress?.StreetName;
                OrderHouseNumber = verifiedAddresses?.VerifiedAddress?.HouseNumber;
                OrderPostalCode = verifiedAddresses?.VerifiedAddress?.PostalCode;
                OrderCity = verifiedAddresses?.VerifiedAddress?.CityName;

                UserDialogs.Instance.HideLoading();
            }
            catch (Exception e)
            {
                Log.Logger.Here().Information(e, "Ordering failed: {state}", gpsLookupFailed);
                string[] messages = new string[] { "Telefonens GPS er ikke nøjagtig. Prøv evt. at stille Dem udenfor og forsøg igen!",
                                                   "Fejl i adresseopslag. Prøv igen!" };
                UserDialogs.Instance.HideLoading();
                string message = messages[gpsLookupFailed];
                UserDialogs.Instance.Alert(message, "Fejl");
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
            }
        });

        public ICommand BeginPoiNameSelectionCommand => new Command(async () =>
        {
            if (_Navigation == null)
            {
                return;
            }
            if (listAddressCities.Count <= 1)
            {
                return;
            }
            ListPage.Instance.Title = "By";
            ListPage.Instance.DataSource = listAddressCities;
            inputState = InputState.InputCity;
            await _Navigation.PushAsync(ListPage.Instance);
        });

        /// <summary>
        /// With exactly one street known there is nothing to choose, so the tap is ignored. With
        /// none, for example before any GPS lookup or after a search selection cleared the list,
        /// the tap opens the address search instead, if its CanExecute allows. Two or more streets
        /// open the list picker.
        /// </summary>
        public ICommand BeginStreetSelectionCommand => new Command(async () =>
        {
            if (_Navigation == null)
            {
                return;
            }
            if (listAddressStreets.Count == 1)
            {
                return;
            }

            if (listAddressStreets.Count <= 0)
            {
                if (SearchAddressCommand.CanExecute(null))
                {
                    SearchAddressCommand.Execute(null);
                }
                return;
            }

            ListPage.Instance.Title = "Gade";
            ListPage.Instance.DataSource = listAddressStreets;
            inputState = InputState.InputStreet;
            await _Navigation.PushAsync(ListPage.Instance);
        });

        /// <summary>
        /// Opens only with at least two postcodes. The pick is applied in OnViewAppearing, which
        /// also sets the matching city.
        /// </summary>
        public ICommand BeginPostalCodeSelectionCommand => new Command(async () =>
        {
            if (_Navigation == null)
            {
                return;
            }

            if (listAddressPostcodes.Count <= 1)
            {
                return;
            }
            ListPage.Instance.Title = "Post.nr";
            ListPage.Instance.DataSource = listAddressPostcodes;
            inputState = InputState.InputPostcode;
            await _Navigation.PushAsync(ListPage.Instance);
        });

        public ICommand BeginOptionsSelectionCommand => new Command(async () =>
        {
            if (_Navigation == null)
            {
                return;
            }

            // Options are offered only when the settings list at least one quality. The chosen
            // qualities come back through OrderingOptionsViewModel.Instance.
            if ((TaxiAppSettingsService.TaxiAppSettings?.Ordering?.Qualities?.Count ?? 0) == 0)
            {
                return;
            }

            OrderingOptionsPage.Instance.Title = "Tilvalg";
            inputState = InputState.InputOptions;
            await _Navigation.PushAsync(OrderingOptionsPage.Instance);
        });

        public ICommand BeginCitySelectionCommand => new Command(async () =>
        {
            if (_Navigation == null)
            {
                return;
            }
            if (listAddressCities.Count <= 1)
            {
                return;
            }
            ListPage.Instance.Title = "By";
            ListPage.Instance.DataSource = listAddressCities;
            inputState = InputState.InputCity;
            await _Navigation.PushAsync(ListPage.Instance);
        });

        public ICommand BeginOrderConfirmCommand => new Command(async () =>
        {
            if (_Navigation == null)
            {
                return;
            }
            if (OrderComplete == false)
            {
                return;
            }

            // The route is trimmed first, so a page confirmed a second time after the user came
            // back to it replaces its own point instead of adding another.
            HandleRequestNewOrder();

            // This page's address becomes its route point, with the position it was picked with;
            // an address typed after a search gets its position from the verification. A
            // destination left empty adds no route point.
            if (!string.IsNullOrEmpty(OrderStreet))
            {
                var address = new GeoPoiAddress
                {
                    PoiName = OrderPoiName,
                    StreetName = OrderStreet,
                    HouseNumber = OrderHouseNumber,
                    PostalCode = OrderPostalCode,
                    CityName = OrderCity
                };
                var position = new GeoPosition { Latitude = NewOrder.Instance.pos_latitude, Longitude = NewOrder.Instance.pos_longitude, PrecisionMeters = NewOrder.Instance.pos_accuracy };
                if (GeoPositionAdapter.ValidPosition(position))
                {
                    address.BuildingPosition = position;
                    address.WaypointPosition = position;
                }
                else
                {
                    await VerificationProxy.Instance.UpdateVerifiedAdressAsync(address);
                }
                // Concat builds a new list rather than adding in place. After the trim above, this
                // address lands at index page number minus one.
                OrderInsertRequestSingleton.Instance.OrderRoutePoints = OrderInsertRequestSingleton.Instance.OrderRoutePoints.Concat(new[] { address }).ToList();
            }

            // Pre-booking, time and note belong to the whole order, so only the start page writes
            // them. The stored time joins the date of PreBookingTime with PreBookingTimeOfDay: a
            // date at midnight plus 14:00 gives that date at 14:00.
            if (IsFirstAddress)
            {
                OrderInsertRequestSingleton.Instance.PreBookingSelected = PreBookingSelected;
                OrderInsertRequestSingleton.Instance.PreBookingTime = PreBookingTime.Date + PreBookingTimeOfDay;
                OrderInsertRequestSingleton.Instance.Note = OrderNote;

                // When a destination step is enabled, the start page opens page 2 and stops here.
                // Otherwise, and always from page 2, the flow goes on to the confirmation page.
                if (TaxiAppSettingsService.TaxiAppSettings?.Ordering?.TillAddressEnable == true)
                {
                    await _Navigation.PushAsync(new OrderingPage(new OrderingViewModel(2)));
                    return;
                }
            }
            await _Navigation.PushAsync(new ConfirmOrderPage(new ConfirmOrderViewModel()));
        });

        /// <summary>
        /// Resets the address and pre-booking fields for a fresh order; the GPS alternatives and
        /// the route are left as they are.
        /// </summary>
        public ICommand StartNewOrderCommand => new Command(() =>
        {
            OrderNote = string.Empty;
            OrderPoiName = string.Empty;
            OrderStreet = string.Empty;
            OrderHouseNumber = string.Empty;
            OrderPostalCode = string.Empty;
            OrderCity = string.Empty;

            PreBookingSelected = false;
            // The default pre-booking moment is four hours ahead, passed through
            // GetMinutesStripped and split into its date and its time of day.
            PreBookingTime = (DateTime.Now + TimeSpan.FromHours(4.0)).GetMinutesStripped().Date;
            PreBookingTimeOfDay = (DateTime.Now + TimeSpan.FromHours(4.0)).GetMinutesStripped().TimeOfDay;
            // The allowed window runs from now plus PreBookingMinSecs to now plus
            // PreBookingMaxSecs. When a setting is missing, that bound is simply now.
            PreBookingMinTime = DateTime.Now + TimeSpan.FromSeconds(TaxiAppSettingsService.TaxiAppSettings?.Ordering?.PreBookingMinSecs ?? 0);
            PreBookingMaxTime = DateTime.Now + TimeSpan.FromSeconds(TaxiAppSettingsService.TaxiAppSettings?.Ordering?.PreBookingMaxSecs ?? 0);
        });

        #endregion

        /// <summary>
        /// Runs each time the page shows. It first sets the page flags from the settings, then
        /// trims the route, then applies whatever a picker page left behind.
        /// </summary>
        public override void OnViewAppearing()
        {
            base.OnViewAppearing();
            
            // Page numbers of 1 or lower count as the start address.
            IsFirstAddress = OrderingPageNumber <= 1;
            Title = IsFirstAddress ? "Start-adresse" : "Slut-adresse";
            // On the destination page, address search is always on, and favorites, POIs, note and
            // options are off whatever the settings say. On the start page, a missing setting
            // switches its feature off.
            SearchAddressEnable = IsFirstAddress ? (TaxiAppSettingsService.TaxiAppSettings?.Ordering?.SearchAddressEnable ?? false) : true;
            FavoritesLookupEnable = (IsFirstAddress ? TaxiAppSettingsService.TaxiAppSettings?.Ordering?.FavoritesLookupEnable : null) ?? false;
            PoiLookupEnable = (IsFirstAddress ? TaxiAppSettingsService.TaxiAppSettings?.Ordering?.PoiLookupEnable : null) ?? false;
            // Pre-booking also needs the page number to be exactly 1, so a page number of 0 gives
            // a start page without pre-booking.
            PreBookingEnable = IsFirstAddress && (TaxiAppSettingsService.TaxiAppSettings?.Ordering?.PreBookingEnable ?? false) && (OrderingPageNumber == 1);
            NoteEnable = (IsFirstAddress ? TaxiAppSettingsService.TaxiAppSettings?.Ordering?.NoteEnable : null) ?? false;
            OptionsEnable = IsFirstAddress && (TaxiAppSettingsService.TaxiAppSettings?.Ordering?.Qualities?.Count ?? 0) > 0;
            PostHint = IsFirstAddress ? null : TaxiAppSettingsService.TaxiAppSettings?.Ordering?.TillAddressPostHint;

            // Recomputes completeness now that IsFirstAddress is known, because the field setters
            // ran with the earlier value.
            VerifyOrderComplete();
            HandleRequestNewOrder();

            #region HandleReturnedOrderData
            // Only one returned result is applied per appearance, checked in this order: a
            // favorite, a POI, then the list or options picker recorded in inputState. Each shared
            // selection is cleared after use so it is not applied again on the next appearance.
            if (FavoritesViewModel.Instance.SelectedOrderCountItem != null)
            {
                NewOrder.Instance.pos_latitude = FavoritesViewModel.Instance.SelectedOrderCountItem.Latitude;
                NewOrder.Instance.pos_longitude = FavoritesViewModel.Instance.SelectedOrderCountItem.Longitude;
                OrderPoiName = string.Empty;
                OrderStreet = FavoritesViewModel.Instance.SelectedOrderCountItem.Street;
                OrderHouseNumber = FavoritesViewModel.Instance.SelectedOrderCountItem.HouseNumber;
                OrderPostalCode = FavoritesViewModel.Instance.SelectedOrderCountItem.PostalCode;
                OrderCity = FavoritesViewModel.Instance.SelectedOrderCountItem.City;
                FavoritesViewModel.Instance.SelectedOrderCountItem = null;
            }
            else if (PoisViewModel.Instance.SelectedPoiItem != null)
            {
                // A POI without a waypoint position stores 0 for both coordinates, the same values
                // an address search leaves behind.
                NewOrder.Instance.pos_latitude = PoisViewModel.Instance.SelectedPoiItem.Address?.WaypointPosition?.Latitude ?? 0.0;
                NewOrder.Instance.pos_longitude = PoisViewModel.Instance.SelectedPoiItem.Address?.WaypointPosition?.Longitude ?? 0.0;
                OrderPoiName = PoisViewModel.Instance.SelectedPoiItem.Address?.PoiName;
                OrderStreet = PoisViewModel.Instance.SelectedPoiItem.Address?.StreetName;
                OrderHouseNumber = PoisViewModel.Instance.SelectedPoiItem.Address?.HouseNumber;
                OrderPostalCode = PoisViewModel.Instance.SelectedPoiItem.Address?.PostalCode;
                OrderCity = PoisViewModel.Instance.SelectedPoiItem.Address?.CityName;
                PoisViewModel.Instance.SelectedPoiItem = null;
            }
            else if (inputState == InputState.InputStreet)
            {
                inputState = InputState.InputNone;
                OrderStreet = ListPage.Instance.SelectedText;
            }
            else if (inputState == InputState.InputPostcode)
            {
                inputState = InputState.InputNone;
                OrderPostalCode = ListPage.Instance.SelectedText;
                // The picked postcode selects the city at the same index, relying on both lists
                // being built from the same pairs. Only the first equal entry is used. A postcode
                // not found in the list leaves the city unchanged.
                for (int i = 0; i < listAddressPostcodes.Count; ++i)
                {
                    if (listAddressPostcodes[i].Equals(OrderPostalCode))
                    {
                        if (i < listAddressCities.Count)
                        {
                            OrderCity = listAddressCities[i];
                        }
                        break;
                    }
                }
            }
            else if (inputState == InputState.InputCity)
            {
                inputState = InputState.InputNone;
                OrderCity = ListPage.Instance.SelectedText;
                // Mirrors the postcode case: the first list entry equal to the picked city
                // supplies the postcode at the same index.
                for (int i = 0; i < listAddressCities.Count; ++i)
                {
                    if (listAddressCities[i].Equals(OrderCity))
                    {
                        if (i < listAddressPostcodes.Count)
                        {
                            OrderPostalCode = listAddressPostcodes[i];
                        }
                        break;
                    }
                }
            }
            else if (inputState == InputState.InputOptions)
            {
                inputState = InputState.InputNone;
                // The qualities are stored on the request directly and shown as a comma-joined
                // list of their names. A null selection shows an empty string.
                OrderInsertRequestSingleton.Instance.Qualities = OrderingOptionsViewModel.Instance.SelectedQualities;
                OrderOptions = string.Join(",", OrderInsertRequestSingleton.Instance.Qualities?.Select(q => q?.Name)?.ToList() ?? Enumerable.Empty<string>());
            }
            #endregion HandleReturnedOrderData
        }
        
        /// <summary>
        /// Keeps only the route points of earlier pages: page n keeps the first n-1 points once the
        /// route holds n or more. Example: on page 2 with points [start, old destination], Take(1)
        /// leaves [start]; on page 1 with one point, the route becomes empty. With fewer points
        /// than the page number, the route is left as it is.
        /// </summary>
        void HandleRequestNewOrder()
        {
            if (OrderInsertRequestSingleton.Instance.OrderRoutePoints.Count() >= orderingPageNumber)
            {
                 OrderInsertRequestSingleton.Instance.OrderRoutePoints = OrderInsertRequestSingleton.Instance.OrderRoutePoints.Take(orderingPageNumber - 1);
            }
        }
    }
}
