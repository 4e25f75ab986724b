// Part of the replacement of the obs-websocket-dotnet client package (see OBSWebsocket.cs).
using Newtonsoft.Json;

namespace OBSWebsocketDotNet.Types
{
    /// <summary>
    /// Settings of a media source (input kind ffmpeg_source). JObject.FromObject gives the keys
    /// that OBS stores; InputName only says which input they belong to.
    /// </summary>
    public class InputFFMpegSettings
    {
        [JsonIgnore]
        public string InputName { get; set; }

        [JsonProperty(PropertyName = "is_local_file")]
        public bool IsLocalFile { get; set; }

        [JsonProperty(PropertyName = "local_file")]
        public string LocalFile { get; set; }

        [JsonProperty(PropertyName = "speed_percent")]
        public int SpeedPercent { get; set; }

        public static InputFFMpegSettings FromInputSettings(InputSettings inputSettings)
        {
            var settings = inputSettings.Settings.ToObject<InputFFMpegSettings>();
            settings.InputName = inputSettings.InputName;
            return settings;
        }
    }
}
