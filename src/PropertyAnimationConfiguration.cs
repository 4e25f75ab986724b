/*
 * Holds one property's start and end values for an animation phase, with a read-only label for
 * display.
 */
using Newtonsoft.Json;

namespace LORDELIN.Shared
{
    public class PropertyAnimationConfiguration
    {

        [JsonProperty(PropertyName = "propertyName")]
        public AnimationProperties PropertyName{ get; set; }

        [JsonProperty(PropertyName = "startValue")]
        public double StartValue{ get; set; }

        [JsonProperty(PropertyName = "endValue")]
        public double EndValue{ get; set; }

        [JsonProperty(PropertyName = "display")]
        public string Display => $"{PropertyName.GetDescription()}: {StartValue}->{EndValue}";

        public PropertyAnimationConfiguration( AnimationProperties propertyName, double startValue, double endValue)
        {
            PropertyName = propertyName;
            StartValue = startValue;
            EndValue = endValue;
        }
    }
}
