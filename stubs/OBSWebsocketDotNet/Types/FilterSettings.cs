// Part of the replacement of the obs-websocket-dotnet client package (see OBSWebsocket.cs).
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace OBSWebsocketDotNet.Types
{
    /// <summary>
    /// One entry of GetSourceFilterList.
    /// </summary>
    public class FilterSettings
    {
        [JsonProperty(PropertyName = "filterName")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "filterKind")]
        public string Kind { get; set; }

        [JsonProperty(PropertyName = "filterSettings")]
        public JObject Settings { get; set; }
    }
}
