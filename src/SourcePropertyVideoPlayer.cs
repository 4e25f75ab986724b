/*
 * Holds video playback settings for an input in a scene, mapped to JSON keys: file, speed percent,
 * mute, and start delay and replay hiding times in seconds.
 */
using Newtonsoft.Json;

namespace LORDELIN.Shared
{
    public class SourcePropertyVideoPlayer
    {
        [JsonProperty(PropertyName = "videoFileName")]
        public string VideoFileName{ get; set; }
        [JsonProperty(PropertyName = "hideReplaySeconds")]
        public int HideReplaySeconds{ get; set; }
        /// <summary>
        /// With NullValueHandling.Ignore, a JSON null here is skipped on reading, so the int stays
        /// 0 instead of failing.
        /// </summary>
        [JsonProperty(PropertyName = "delayPlayStartSeconds",NullValueHandling = NullValueHandling.Ignore)]
        public int DelayPlayStartSeconds{ get; set; }
        [JsonProperty(PropertyName = "sceneName")]
        public string SceneName{ get; set; }
        [JsonProperty(PropertyName = "inputName")]
        public string InputName{ get; set; }
        [JsonProperty(PropertyName = "muteSound")]
        public bool MuteSound { get; set; }
        [JsonProperty(PropertyName = "playSpeed")]
        public int PlaySpeedPercent { get; set; }
    }
}
