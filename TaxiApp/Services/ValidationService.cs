/*
 * Validates the app against a server and keeps the outcome in Xamarin.Essentials Preferences.
 * ValidateAsync sends a code built from the office id and a fresh GUID through an AES-encrypted
 * JSON client. On success it stores the returned phone number and code, with an expiry one year
 * ahead. IsValidated reads those preferences back. VipOrdersProxy sends the same stored phone
 * number and code as basic-auth credentials.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using Dalmeren.Base;
using Dalmeren.SerilogExtensions;
using TaxiApp.Builder;
using TaxiApp.Models;
using Xamarin.Essentials;
using Dalmeren.Web.WebService;

namespace TaxiApp.Services
{
    internal class ValidationService
    {
        private const int PhoneNumberLengthMin = 6;

        private const int ValidationPeriodMaxSec = 60 * 60 * 24 * 365; // one year


        /// <summary>
        /// True only while the stored phone number has at least 6 characters and the stored expiry
        /// lies in the future. With nothing stored, the empty-string and DateTime.MinValue defaults
        /// make it false.
        /// </summary>
        public static bool IsValidated =>
            Preferences.Get("ValidationPhoneNumber", "").Length >= PhoneNumberLengthMin
            && Preferences.Get("ValidationExpires", DateTime.MinValue) > DateTime.Now;


        public static async Task<Result<ValidationAwaitResponse>> ValidateAsync(string officeId, string recipient,
            string validationUrl, byte[] validationKey)
        {
            var result = new Result<ValidationAwaitResponse>();

            try
            {
                var guid = Guid.NewGuid().ToString();
                // Example: officeId "AB" has UTF-8 bytes 41 42, so the code is "4142:" followed by
                // the new GUID.
                var code = BitConverter.ToString(Encoding.UTF8.GetBytes(officeId)).Replace("-", "") + ":" + guid;

                var client = new ClientJsonAesEncrypted
                {
                    EncryptionKey = validationKey
                };

                var request = new ValidationAwaitRequest { ValidationCode = code };
                BaseRequestBuilder.Build(request);

                var response = await client.PostAsync<ValidationAwaitResponse>(validationUrl, request);

                // Any rejection is thrown into the catch, so the method returns the result with
                // Success still false.
                if (response == null || !response.Success || response.ValidationPhoneNumber?.Length < PhoneNumberLengthMin)
                {
                    throw new Exception("Invalid response");
                }

                // These four preferences are written only after a valid response. IsValidated
                // checks the phone number and expiry, and VipOrdersProxy uses the phone number and
                // code.
                Preferences.Set("ValidationPhoneNumber", response.ValidationPhoneNumber);
                Preferences.Set("ValidationCode", response.ValidationCode.TrimEnd(' '));
                Preferences.Set("ValidationTimestamp", DateTime.Now);
                Preferences.Set("ValidationExpires", DateTime.Now + TimeSpan.FromSeconds(ValidationPeriodMaxSec));

                result.Value = response;
                result.Success = true;

                Serilog.Log.Logger.Here().Information("ValidationService Succeeded");

                return result;
            }
            catch (Exception exception)
            {
                Serilog.Log.Logger.Here().Warning(exception, "ValidationService Failed");
                // On failure nothing is written, so an earlier validation stays in effect until
                // its own expiry.
                return result;
            }
        }
    }
}
