/*
 * ClearAll returns at once on null, otherwise clears the BaseRequest fields through
 * BaseRequestExtension. It then swaps route points and qualities for new empty lists and the
 * account for a new empty AccountModel, so later code can add to them without null checks. Name,
 * address and note become null.
 */
using Dalmeren.Gis.Models;

using System.Collections.Generic;

namespace TaxiApp.Extensions
{
    public static class VipOrderInsertRequestExtension
    {
        public static void ClearAll(this TaxiApp.Models.VipOrderInsertRequest vipOrderInsertRequest)
        {
            if (vipOrderInsertRequest == null) { return; }
            BaseRequestExtension.ClearAll(vipOrderInsertRequest);
            vipOrderInsertRequest.OrderRoutePoints = new List<GeoPoiAddress>();
            vipOrderInsertRequest.CustomerName = null;
            vipOrderInsertRequest.CustomerAddress = null;
            vipOrderInsertRequest.Note = null;
            vipOrderInsertRequest.Qualities = new List<Models.SettingsOrderingQuality>();
            vipOrderInsertRequest.Account = new Models.AccountModel();
        }
    }
}
