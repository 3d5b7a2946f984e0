// Stand-in for the taxi backend, which can't be had here: the routes the TaxiApp calls, answered from
// the data files in stubs/Backend/data, with orders kept in memory.
// Start: dotnet run --project stubs/Backend -- --urls http://127.0.0.1:5080
using Backend;
using Dalmeren.Cryptography.Adapters;
using Dalmeren.Gis.Models;
using Newtonsoft.Json;
using System.Globalization;
using System.Text;
using TaxiApp.Models;

var builder = WebApplication.CreateBuilder(args);
builder.Logging.SetMinimumLevel(LogLevel.Warning).AddFilter("Microsoft.Hosting.Lifetime", LogLevel.Information);
var app = builder.Build();

var data = new Data(builder.Configuration["DataDir"] ?? Path.Combine(AppContext.BaseDirectory, "data"));
var orders = new Orders(data);

static IResult Json(object value) => Results.Content(JsonConvert.SerializeObject(value), "application/json");

static async Task<T> ReadJson<T>(HttpRequest request) where T : class
{
    try
    {
        return JsonConvert.DeserializeObject<T>(await new StreamReader(request.Body).ReadToEndAsync());
    }
    catch (Exception)
    {
        return null;
    }
}

// Body and answer are JSON strings holding the AES encrypted JSON of the models. A body that can't be
// decrypted with the key gets 400, since its sender couldn't read an answer encrypted with that key.
Delegate Encrypted<TRequest>(byte[] key, Func<TRequest, HttpContext, object> handle) where TRequest : class =>
    async (HttpContext context) =>
    {
        TRequest request;
        try
        {
            var cipherText = await ReadJson<string>(context.Request);
            request = DecryptJsonAdapter.Get<TRequest>(key, cipherText);
        }
        catch (Exception)
        {
            request = null;
        }
        return request == null ? Results.BadRequest() : Json(EncryptJsonAdapter.Get(key, handle(request, context)));
    };

static string BaseUrl(HttpRequest request) => $"{request.Scheme}://{request.Host}{request.PathBase}";

const string ValidationPath = "/api/app/ValidationAwait";

app.MapPost("/api/Config/TaxiAppSettings", Encrypted<TaxiAppSettingRequest>(DefaultGlobalSettingsModel.EncryptionKey, (request, context) =>
{
    var url = BaseUrl(context.Request);
    var settings = data.Settings;
    var response = new TaxiAppSettingResponse { Success = true };
    response.TaxiAppSettings.Company = settings.Company;
    response.TaxiAppSettings.Ordering = settings.Ordering;
    response.TaxiAppSettings.FlagsA = settings.FlagsA;
    response.TaxiAppSettings.Backend = new SettingsBackendModel
    {
        DefaultUrl = url,
        DefaultKey = data.DefaultKey,
        ValidationUrl = url + ValidationPath,
        ValidationKey = data.ValidationKey,
        GisUrl = url,
        GisKey = settings.GisKey,
    };
    var vip = data.Vip(request.PhoneNumber);
    if (vip != null)
    {
        var address = data.Find(vip);
        response.TaxiAppSettings.Vip = new SettingsVipModel
        {
            Enable = true,
            CustomerName = vip.CustomerName,
            CustomerAddress = Dalmeren.Gis.Adapters.AddressToStringAdapter.ToStreetString(address),
            CustomerGeoPosition = address.BuildingPosition,
            Accounts = vip.Accounts,
            Qualities = vip.Qualities,
            EnableDestinationAddress = vip.EnableDestinationAddress,
            EnableNote = vip.EnableNote,
            RequireOrderAccount = vip.RequireOrderAccount,
        };
    }
    return response;
}));

app.MapPost("/api/app/ValidationApp", async (HttpContext context) =>
{
    var request = await ReadJson<AppValidationRequest>(context.Request);
    var phone = Phone.Normalize(request?.PhoneNumber);
    if (request?.ApiKey != data.Settings.AppApiKey || phone == null)
    {
        return Results.BadRequest();
    }
    return Json(new AppValidationResponse { ApiKey = request.ApiKey, PhoneNumber = phone, ValidationCode = orders.SendSmsCode(phone) });
});

app.MapPost(ValidationPath, Encrypted<ValidationAwaitRequest>(data.ValidationKey, (request, context) =>
{
    var phone = Phone.Normalize(request.PhoneNumber);
    bool success = phone != null && orders.Validate(phone, request.ValidationCode);
    return new ValidationAwaitResponse
    {
        Success = success,
        ValidationCode = success ? request.ValidationCode.TrimEnd(' ') : null,
        ValidationPhoneNumber = success ? phone : null,
    };
}));

app.MapPost("/api/Orders/List", Encrypted<OrderListRequest>(data.DefaultKey, (request, context) =>
{
    var phone = Phone.Normalize(request.PhoneNumber);
    return new OrderListResponse { Success = phone != null, Orders = phone != null ? orders.List(phone) : null };
}));

app.MapPost("/api/Orders/Insert", Encrypted<OrderInsertRequest>(data.DefaultKey, (request, context) =>
{
    var phone = Phone.Normalize(request.PhoneNumber);
    return phone != null ? orders.Insert(phone, request) : new OrderInsertResponse { ResponseMessage = "Appen er ikke aktiveret." };
}));

app.MapPost("/api/Orders/Cancel", Encrypted<OrderCancelRequest>(data.DefaultKey, (request, context) =>
{
    var phone = Phone.Normalize(request.PhoneNumber);
    return new OrderCancelResponse { Success = phone != null && orders.Cancel(phone, request.CancelId) };
}));

app.MapPost("/api/app/CalculatePrice", Encrypted<OrderInsertRequest>(data.DefaultKey, (request, context) =>
{
    var route = orders.ResolveRoute(request.OrderRoutePoints, out string error);
    var response = new _ResponseOrderPrice { Success = true, OrderRoutePoints = route ?? new List<GeoPoiAddress>() };
    if (route?.Count > 1)
    {
        response.IsPriceCalculated = true;
        response.PriceCalculatedCents = orders.PriceCents(route);
    }
    else
    {
        response.PriceCalculationErrorMessage = error ?? "Prisen kræver en slutadresse.";
    }
    return response;
}));

app.MapGet("/api/app/AddressPoi", () => Json(new PoiListResponse { Pois = data.Pois }));

// GIS: plain JSON, the key in the path.
app.MapGet("/api/gis/ReverseGeocodeAddress/{key}/{lat}/{lon}/{radius}", (string key, string lat, string lon, string radius) =>
{
    static bool Number(string text, out double value) => double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
    if (key != data.Settings.GisKey)
    {
        return Results.Unauthorized();
    }
    bool valid = Number(lat, out double latitude) & Number(lon, out double longitude) & Number(radius, out double meters);
    var position = new GeoPosition { Latitude = latitude, Longitude = longitude };
    return valid && double.IsFinite(latitude + longitude) && Dalmeren.Gis.Adapters.GeoPositionAdapter.ValidPosition(position) && meters >= 0
        ? Json(data.ReverseGeocode(position, Math.Min(meters, 5000)))
        : Results.BadRequest();
});

app.MapGet("/api/gis/SearchAddress/{key}/{text}", (string key, string text) =>
    key != data.Settings.GisKey ? Results.Unauthorized() : Json(data.Search(text)));

app.MapPost("/api/gis/VerifyAddress/{key}", async (string key, HttpContext context) =>
{
    if (key != data.Settings.GisKey)
    {
        return Results.Unauthorized();
    }
    var address = await ReadJson<GeoPoiAddress>(context.Request);
    return address == null ? Results.BadRequest() : Json(data.Verify(address));
});

// VIP: basic auth with the validated phone number and the device's code, the ApiKey header holding
// the base64 of the default key, for a phone number that is a VIP customer.
VipData VipAuth(HttpRequest request)
{
    var header = request.Headers.Authorization.ToString();
    if (request.Headers["ApiKey"] != Convert.ToBase64String(data.DefaultKey) || !header.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
    {
        return null;
    }
    try
    {
        var credentials = Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(6).Trim()));
        int colon = credentials.IndexOf(':');
        var phone = Phone.Normalize(colon > 0 ? credentials.Substring(0, colon) : null);
        return phone != null && orders.IsValidated(phone, credentials.Substring(colon + 1)) ? data.Vip(phone) : null;
    }
    catch (FormatException)
    {
        return null;
    }
}

app.MapGet("/api/Orders/Vip", (HttpContext context) =>
{
    var vip = VipAuth(context.Request);
    return vip == null ? Results.Unauthorized() : Json(orders.ListVip(vip.PhoneNumber));
});

app.MapPut("/api/Orders/Vip", async (HttpContext context) =>
{
    var vip = VipAuth(context.Request);
    if (vip == null)
    {
        return Results.Unauthorized();
    }
    var request = await ReadJson<VipOrderInsertRequest>(context.Request);
    return request == null ? Results.BadRequest() : Json(orders.InsertVip(vip, request));
});

app.MapDelete("/api/Orders/Vip/{id}", (HttpContext context, long id) =>
{
    var vip = VipAuth(context.Request);
    if (vip == null)
    {
        return Results.Unauthorized();
    }
    var order = orders.CancelVip(vip.PhoneNumber, id);
    return order == null ? Results.NotFound() : Json(order);
});

app.Run();
