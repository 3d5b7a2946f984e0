// Stands in for the Android platform's IDeserializer, which Application uses to keep its Properties.
// The app keeps its settings through Xamarin.Essentials instead, so Properties live only in memory.
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    public sealed class PropertiesDeserializer : IDeserializer
    {
        public Task<IDictionary<string, object>> DeserializePropertiesAsync() =>
            Task.FromResult<IDictionary<string, object>>(new Dictionary<string, object>());

        public Task SerializePropertiesAsync(IDictionary<string, object> properties) => Task.CompletedTask;
    }
}
