/*
 * Holds the user's animation settings as serialized to JSON: the target source, the selected
 * phase, defaults for length and steps, and the list of saved phases. CreateDefaultSettings is the
 * usual starting point; a plain constructor call instead leaves every string null and
 * ResetDefaults false.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace LORDELIN.Shared
{ 
    public class AnimationUserSettings
    { 
        [JsonProperty(PropertyName = "version")]
        public string Version{ get; set; }

        [JsonProperty(PropertyName = "sourceName")]
        public string SourceName { get; set; }
       
        [JsonProperty(PropertyName = "selectedPhase")]
        public string SelectedPhase{ get; set; }

        [JsonProperty(PropertyName = "phaseName")]
        public string PhaseName { get; set; }
       
        [JsonProperty(PropertyName = "animationLength")]
        public string AnimationLength{ get; set; }
       
        [JsonProperty(PropertyName = "steps")]
        public string Steps{ get; set; }

        [JsonProperty(PropertyName = "resetDefaults")]
        public bool ResetDefaults{ get; set; }

        /// <summary>
        /// A public field rather than a property; the JsonProperty attribute still maps it to the
        /// "animationPhases" key.
        /// </summary>
        [JsonProperty(PropertyName = "animationPhases")]
        public List<AnimationPhaseSettings> AnimationPhases;

        
        /// <summary>
        /// AnimationPhases starts as null, not empty, so callers must null-check it before adding
        /// or iterating.
        /// </summary>
        public static AnimationUserSettings CreateDefaultSettings()
		{
            // Length and steps reuse the phase defaults, giving "1000" and "100", so a fresh user
            // setting matches a freshly constructed phase.
            return new AnimationUserSettings()
            {
                Version = Constants.CURRENT_VERSION,
                SourceName = string.Empty,
                AnimationPhases = null,
                SelectedPhase = string.Empty,
                AnimationLength = AnimationPhaseSettings.DEFAULT_ANIMATION_LENGTH_MS.ToString(),
                Steps = AnimationPhaseSettings.DEFAULT_STEPS_NUM.ToString(),
                ResetDefaults = true,
                PhaseName = string.Empty
            };
		}
    }
}
