/*
 * Holds one named animation phase as read from and written to JSON: the per-property start and end
 * values, the phase length and step count kept as strings, and flags for hiding the source and
 * removing the filter at the start or end.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace LORDELIN.Shared
{
	public class AnimationPhaseSettings
	{
		public const int DEFAULT_STEPS_NUM = 100;
		public const int DEFAULT_ANIMATION_LENGTH_MS = 1000;

		[JsonProperty(PropertyName = "animationActions")]
		public List<PropertyAnimationConfiguration> AnimationActions { get; set; }

		[JsonProperty(PropertyName = "phaseName")]
		public string PhaseName { get; set; }

		[JsonProperty(PropertyName = "animationLength")]
		public string AnimationLength { get; set; }

		[JsonProperty(PropertyName = "steps")]
		public string Steps { get; set; }

		[JsonProperty(PropertyName = "resetDefaults")]
		public bool ResetDefaults{ get; set; }

		[JsonProperty(PropertyName = "hideSourceAtStart")]
		public bool HideSourceAtStart { get; set; }

		[JsonProperty(PropertyName = "hideSourceAtEnd")]
		public bool HideSourceAtEnd { get; set; }

		[JsonProperty(PropertyName = "removeFilterAtEnd")]
		public bool RemoveFilterAtEnd { get; set; }

		/// <summary>
		/// Json.NET builds instances through this constructor, so keys missing from the JSON keep
		/// these defaults.
		/// </summary>
		public AnimationPhaseSettings()
		{
			AnimationLength = DEFAULT_ANIMATION_LENGTH_MS.ToString();
			Steps = DEFAULT_STEPS_NUM.ToString();
			ResetDefaults = true;
		}
	}
}
