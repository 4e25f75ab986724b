/*
 * Holds a ready-to-run animation for one source: step timing and count as integers, visibility and
 * filter flags, and per-property start values with increments.
 */
using System.Collections.Generic;

namespace LORDELIN.Shared
{
    public class SourcePropertyAnimation
    {
        public int SingleStepLengthMS{ get; set; }
        public int Steps { get; set; }
        public string SourceName { get; set; }
        public bool HideSourceAtStart { get; set; }
        public bool HideSourceAtEnd { get; set; }
        public bool RemoveFilterAtEnd { get; set; }
        public bool ResetDefaults { get; set; }
        public List<SourcePropertyAnimationConfiguration> AnimationActions { get; set; }

    }
}
