/*
 * Tests the animation settings path. JSON user settings are deserialized into
 * AnimationUserSettings, converted by AnimationManager into timed phases with per-step increments,
 * and serialized back. Further tests cover property defaults, enum descriptions and the mapping
 * from virtual-key codes to OBS key names.
 */
using LORDELIN.Shared;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace LORDELIN.Shared.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void ConvertUserSettingsToAnimations_TurnsPhasesIntoStepsAndSkipsInvalidOnes()
        {
            var settings = JsonConvert.DeserializeObject<AnimationUserSettings>(@"{
                ""sourceName"": ""Logo"",
                ""animationPhases"": [
                    { ""animationLength"": ""1000"", ""steps"": ""4"", ""hideSourceAtEnd"": true,
                      ""animationActions"": [ { ""propertyName"": 0, ""startValue"": 0, ""endValue"": 100 },
                                              { ""propertyName"": 10, ""startValue"": 100, ""endValue"": 20 } ] },
                    { ""steps"": ""many"", ""animationActions"": [] },
                    { ""animationActions"": [ { ""propertyName"": 8, ""startValue"": 0, ""endValue"": 360 } ] }
                ]
            }");

            var phases = AnimationManager.Instance.ConvertUserSettingsToAnimations(settings);

            // Only two phases remain because the second phase's steps value "many" is not a number
            // and that phase is skipped.
            Assert.Equal(2, phases.Count);
            // 1000 ms spread over 4 steps gives 250 ms per step.
            Assert.Equal(250, phases[0].SingleStepLengthMS);
            Assert.Equal(4, phases[0].Steps);
            Assert.True(phases[0].HideSourceAtEnd);
            // Expected true even though the JSON never sets it.
            Assert.True(phases[0].ResetDefaults);
            Assert.Equal("Logo", phases[0].SourceName);
            // Increment is (end - start) / steps: (100 - 0) / 4 = 25 and (20 - 100) / 4 = -20.
            Assert.Equal(new[] { 25d, -20d }, phases[0].AnimationActions.ConvertAll(a => a.Increment));
            // The third phase keeps the constructor's defaults: 100 steps over 1000 ms.
            Assert.Equal(10, phases[1].SingleStepLengthMS);
            // (360 - 0) / 100 = 3.6, compared to six decimal places to absorb floating-point
            // error.
            Assert.Equal(3.6, phases[1].AnimationActions[0].Increment, 6);
            // Serializing back adds a display field for each action, formatted as the property
            // description followed by start->end.
            var written = JObject.Parse(JsonConvert.SerializeObject(settings));
            Assert.Equal("X Position: 0->100", (string)written["animationPhases"][0]["animationActions"][0]["display"]);
        }

        [Fact]
        public void ConvertUserSettingsToAnimations_ReturnsNullForNoPhases()
        {
            Assert.Null(AnimationManager.Instance.ConvertUserSettingsToAnimations(null));
            // Default settings are expected to hold no phases, so they also give null rather than
            // an empty list.
            Assert.Null(AnimationManager.Instance.ConvertUserSettingsToAnimations(AnimationUserSettings.CreateDefaultSettings()));
        }

        [Fact]
        public void GetPropertyDefaultValue_GivesEachPropertysDefault()
        {
            Assert.Equal("1", AnimationManager.Instance.GetPropertyDefaultValue(AnimationProperties.WIDTH));
            Assert.Equal("100", AnimationManager.Instance.GetPropertyDefaultValue(AnimationProperties.OPACITY));
            Assert.Equal("#ffffff", AnimationManager.Instance.GetPropertyDefaultValue(AnimationProperties.FILTER_COLOR));
        }

        [Fact]
        public void GetDescription_GivesTheDescriptionOrTheValue()
        {
            Assert.Equal("X Position", AnimationProperties.POSITION_X.GetDescription());
            Assert.Equal("Filter Color", AnimationProperties.FILTER_COLOR.GetDescription());
            // An undefined enum value has no description, so its number is returned as text.
            Assert.Equal("99", ((AnimationProperties)99).GetDescription());
        }

        [Fact]
        public void ToOBSKey_MapsKnownCodesAndGivesEmptyForOthers()
        {
            Assert.Equal("OBS_KEY_A", VirtualKeyCode.VK_A.ToOBSKey());
            Assert.Equal("OBS_KEY_NUMPLUS", ((VirtualKeyCode)0x6B).ToOBSKey());
            Assert.Equal("OBS_KEY_MOUSE1", VirtualKeyCode.LBUTTON.ToOBSKey());
            // A code with no mapping gives an empty string rather than null.
            Assert.Equal("", ((VirtualKeyCode)0x07).ToOBSKey());
        }
    }
}
