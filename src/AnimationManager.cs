/*
 * Animates an OBS scene item by repeatedly rewriting its transform and color-filter values over an
 * OBSWebsocket connection, and swaps a local video file into a media source.
 * ConvertUserSettingsToAnimations turns user phases (total length, step count, start and end
 * values) into per-step increments, which HandleAnimation then applies on a background task, one
 * phase after another, with a timed delay between steps. Transform values travel as a JObject read
 * from OBS, edited in place and sent back, while filter properties are written into a color filter
 * that this class creates on the source under a prefixed name. Two dictionaries filled once in the
 * private constructor map each AnimationProperties value to its JSON key and default string, and a
 * concurrent cache maps scene plus source name to the scene item id. GetSceneItemProperties reads
 * the same keys back, in the units the user enters.
 */
using Newtonsoft.Json.Linq;
using OBSWebsocketDotNet;
using OBSWebsocketDotNet.Types;
using LORDELIN.Shared.Logging;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace LORDELIN.Shared
{
    /// <summary>
    /// Singleton reached only through Instance; all state lives in the two lookup dictionaries and
    /// the item id cache, so one instance serves every OBS connection passed into its methods.
    /// </summary>
    public class AnimationManager
    {
        /// <summary>
        /// Filter kind used both for the filter this class creates and for finding any existing
        /// color filter by kind in GetSceneItemProperties.
        /// </summary>
        private const string COLOR_FILTER_TYPE = "color_filter";
        /// <summary>
        /// HandleMediaPlayer refuses to rewrite an input whose reported kind differs from this
        /// value.
        /// </summary>
        private const string MEDIA_PLAYER_INPUT_TYPE = "ffmpeg_source";
        /// <summary>
        /// Combined with the filter kind this names the created filter, for example
        /// "OBS_TOOLS-color_filter"; GetPluginFilter and RemovePluginFilter match on that full
        /// name, not on the kind.
        /// </summary>
        private const string FILTER_PREFIX = "OBS_TOOLS-";
        /// <summary>
        /// Key set to true on the local transform JObject once the item has been enabled, so every
        /// later send of that object carries the visible state.
        /// </summary>
        private const string SOURCE_VISIBLE_FIELD = "visible";
        private static AnimationManager instance = null;
        private static readonly object objLock = new object();

        /// <summary>
        /// Double-checked locking: the first test skips the lock once the instance exists, and the
        /// second test inside the lock stops two threads that both saw null from building two
        /// instances.
        /// </summary>
        public static AnimationManager Instance
        {
            get
            {
                if (instance != null)
                {
                    return instance;
                }

                lock (objLock)
                {
                    if (instance == null)
                    {
                        instance = new AnimationManager();
                    }
                    return instance;
                }
            }
        }

        /// <summary>
        /// Filled once by PopulateAnimationPropertiesDictionaries; callers read it with the
        /// indexer, so a property value that fell to that switch's default branch has no entry and
        /// a lookup for it throws KeyNotFoundException.
        /// </summary>
        private readonly Dictionary<AnimationProperties, string> dictPropertyNameToJSONToken = new Dictionary<AnimationProperties, string>();
        /// <summary>
        /// Default value strings per property, read only through GetPropertyDefaultValue.
        /// </summary>
        private readonly Dictionary<AnimationProperties, string> dictPropertyNameDefaultValue = new Dictionary<AnimationProperties, string>();
        /// <summary>
        /// Concurrent because each HandleAnimation call runs on its own thread-pool task and
        /// several calls can share this singleton. The key is the scene name followed directly by
        /// the source name, and entries are never removed.
        /// </summary>
        private readonly ConcurrentDictionary<string, int> dictSceneSourceItemId = new ConcurrentDictionary<string, int>();

        /// <summary>
        /// The constructor is private so Instance is the only way to obtain the object; the
        /// dictionaries are ready before Instance returns.
        /// </summary>
        private AnimationManager()
        {
            PopulateAnimationPropertiesDictionaries();
        }

        /// <summary>
        /// The returned task completes when every repeat has finished or an early return stops the
        /// run; failures are logged, never thrown to the caller. The do-while increments first and
        /// tests repeatCounter &lt;= repeatAmount, so the phases run repeatAmount + 1 times: 0
        /// gives one pass, 2 gives three, and a negative value still gives one.
        /// </summary>
        public Task HandleAnimation(OBSWebsocket obs, List<SourcePropertyAnimation> animationPhases, int repeatAmount)
        {
            return Task.Run(async () =>
            {
                // Counts completed passes of the do-while; only the loop condition reads it.
                int repeatCounter = 0;

                // The program scene is read once, so every phase and repeat targets that scene
                // even if the program scene changes while the animation runs.
                var sceneName = obs.GetCurrentProgramScene();
                if (string.IsNullOrEmpty(sceneName))
                {
                    Logger.Instance.LogMessage(TracingLevel.ERROR, "AnimationManager HandleAnimation: Could not fetch current scene name");
                    // Returning inside the lambda completes the task normally; the caller sees no
                    // error beyond the log entry.
                    return;
                }

                do
                {
                    repeatCounter++;
                    // Index of the current phase within this pass, used only in log messages
                    // including the one written by the catch below.
                    var phaseCounter = 0;

                    // The filter reference is shared across the phases of one pass, so a later
                    // phase reuses the filter an earlier phase created unless ResetDefaults or
                    // RemoveFilterAtEnd cleared it; it is reset again after every pass.
                    FilterSettings filter = null;
                    try
                    {
                        // One stopwatch restarted at the start of each phase; step deadlines below
                        // are measured from that restart.
                        var stPhase = new System.Diagnostics.Stopwatch();
                        foreach (var currentPhaseSettings in animationPhases)
                        {
                            stPhase.Restart();
                            var sourceName = currentPhaseSettings.SourceName;
                            JObject sourceSettings;
                            // Uses the cached item id, so only the first phase for a given scene
                            // and source costs a round trip to OBS.
                            var itemId = GetSourceItemId(obs, sceneName, sourceName);
                            var sourceIsVisible = obs.GetSceneItemEnabled(sceneName, itemId);
                            if (sourceIsVisible)
                            {
                                // The raw response is re-parsed from its "sceneItemTransform"
                                // member into a standalone JObject that is edited locally and sent
                                // back whole with SetSceneItemTransform.
                                sourceSettings = JObject.Parse(obs.GetSceneItemTransformRaw(sceneName, itemId)["sceneItemTransform"].ToString());
                            }
                            else
                            {
                                // For a hidden item the transform is read by briefly showing it: a
                                // fresh filter created here is set to opacity 0 before the item is
                                // enabled, so the brief enable happens at zero opacity, and the
                                // item is hidden and the filter removed right after the read.
                                Logger.Instance.LogMessage(TracingLevel.INFO, "Source is not visible");
                                // Fetch default settings from OBS
                                // First, create a filter and fetch the values from there so that we can alter the hidden source
                                RemovePluginFilter(obs, sourceName, COLOR_FILTER_TYPE);
                                // Separates removing any leftover prefixed filter from creating a
                                // new one under the same name.
                                await Task.Delay(10);
                                // If CreatePluginFilter returns null, reading newFilter.Name
                                // throws and the catch at the end of the pass logs it and moves on
                                // to the next repeat.
                                FilterSettings newFilter = await CreatePluginFilter(obs, sourceName, COLOR_FILTER_TYPE);
                                SetColorFilterValue(newFilter, AnimationProperties.OPACITY, 0);
                                // The zero opacity is pushed to OBS here; SetColorFilterValue only
                                // changes the local settings object.
                                obs.SetSourceFilterSettings(sourceName, newFilter.Name, newFilter.Settings, false);

                                // Show the source and get the settings
                                obs.SetSceneItemEnabled(sceneName, itemId, true);
                                // Gives OBS 15 ms to apply the enable before the transform is
                                // read.
                                await Task.Delay(15);
                                sourceSettings = JObject.Parse(obs.GetSceneItemTransformRaw(sceneName, itemId)["sceneItemTransform"].ToString());
                                obs.SetSceneItemEnabled(sceneName, itemId, false);
                                RemovePluginFilter(obs, sourceName, COLOR_FILTER_TYPE);
                            }
                            // Any return inside the phase loop ends the whole task, including the
                            // repeats that have not run yet.
                            if (sourceSettings == null)
                            {
                                Logger.Instance.LogMessage(TracingLevel.ERROR, "HandleSourcePropertyAnimation: GetSceneItemProperties returned null");
                                return;
                            }

                            // Source size matters only when HEIGHT or WIDTH is animated, because
                            // RecalculateHeightWidthValues divides by sourceWidth or sourceHeight
                            // and needs both to be positive.
                            if (currentPhaseSettings.AnimationActions.Any(a => a.PropertyName == AnimationProperties.HEIGHT || a.PropertyName == AnimationProperties.WIDTH))
                            {
                                if (!IsValidSourceSettings(sourceSettings))
                                {
                                    bool isValid = false;
                                    // Retries four times with waits of 50, 100, 150 and 200 ms, so
                                    // OBS gets about 500 ms in total to report a non-zero size
                                    // before the animation stops.
                                    for (int delayFactor = 1; delayFactor <= 4; delayFactor++)
                                    {
                                        await Task.Delay(50 * delayFactor);
                                        sourceSettings = JObject.Parse(obs.GetSceneItemTransformRaw(sceneName, itemId)["sceneItemTransform"].ToString());
                                        if (IsValidSourceSettings(sourceSettings))
                                        {
                                            isValid = true;
                                            break;
                                        }
                                    }

                                    if (!isValid)
                                    {
                                        Logger.Instance.LogMessage(TracingLevel.ERROR, "HandleSourcePropertyAnimation: Invalid source settings from OBS. Stopping animation");
                                        // Stops the entire animation rather than skipping this
                                        // phase.
                                        return;
                                    }
                                }
                            }
                            // Adds an "item" key holding the source name to the transform object
                            // that is sent back on every step.
                            sourceSettings["item"] = sourceName;

                            // ResetDefaults optionally hides the item, resets crop, rotation and
                            // horizontal scale in the local transform, and removes the prefixed
                            // filter; clearing the reference makes a filter property in this phase
                            // create a new filter.
                            if (currentPhaseSettings.ResetDefaults)
                            {
                                // Set defaults
                                if (currentPhaseSettings.HideSourceAtStart)
                                {
                                    obs.SetSceneItemEnabled(sceneName, itemId, false);
                                }
                                SetDefaultValues(sourceSettings);
                                RemovePluginFilter(obs, sourceName, COLOR_FILTER_TYPE);
                                filter = null;
                            }

                            // HEIGHT and WIDTH are converted to scale below, so every pass converts its own copy
                            var animationActions = currentPhaseSettings.AnimationActions.Select(a => new SourcePropertyAnimationConfiguration { PropertyName = a.PropertyName, StartValue = a.StartValue, Increment = a.Increment }).ToList();
                            // set starting values
                            foreach (var animationAction in animationActions)
                            {
                                // HEIGHT and WIDTH arrive in pixels and are rewritten here into
                                // scale factors relative to the source size, before the integer
                                // check and before the start value is set.
                                if (animationAction.PropertyName == AnimationProperties.HEIGHT ||
                                    animationAction.PropertyName == AnimationProperties.WIDTH)
                                {
                                    RecalculateHeightWidthValues(sourceSettings, animationAction, currentPhaseSettings.Steps);
                                }

                                // Only logs a warning; the animation continues with the fractional
                                // increment.
                                CheckIfValidIntegerValue(animationAction, currentPhaseSettings.Steps);

                                // IsFilterProperty decides whether the value goes into the color
                                // filter settings or the transform JObject, and the step loop uses
                                // the same test.
                                if (IsFilterProperty(animationAction.PropertyName))
                                {
                                    // The filter is created lazily, at the first filter property
                                    // of a phase, and reused for the rest of the pass.
                                    if (filter == null)
                                    {
                                        // Filter does not exist yet - create it and then set the value
                                        Logger.Instance.LogMessage(TracingLevel.INFO, "Creating filter");
                                        filter = await CreatePluginFilter(obs, sourceName, COLOR_FILTER_TYPE);

                                        if (filter == null)
                                        {
                                            Logger.Instance.LogMessage(TracingLevel.ERROR, "CreateFilter failed - Filter is null!");
                                            // A failed filter creation ends the whole task, like
                                            // the other early returns.
                                            return;
                                        }
                                    }

                                    // Start values are written only into the local filter
                                    // settings; they reach OBS with the first step's
                                    // SetSourceFilterSettings, so with Steps of 0 they are never
                                    // sent.
                                    SetColorFilterValue(filter, animationAction.PropertyName, animationAction.StartValue);
                                }
                                else
                                {
                                    SetPropertyInitialValue(sourceSettings, animationAction.PropertyName, animationAction.StartValue);
                                }
                            }

                            // The starting transform is sent before the item is enabled, so the
                            // item appears already at its start values.
                            obs.SetSceneItemTransform(sceneName, itemId, sourceSettings);
                            obs.SetSceneItemEnabled(sceneName, itemId, true);
                            sourceSettings[SOURCE_VISIBLE_FIELD] = true;

                            // Each step reads the current value back from the local JSON and adds
                            // the increment. Integer properties are truncated on every write, so
                            // opacity starting at 0 with increment 0.5 becomes (int)0.5 = 0 each
                            // step and never moves, which is the case CheckIfValidIntegerValue
                            // warns about.
                            var counter = 0;
                            while (counter < currentPhaseSettings.Steps)
                            {
                                counter++;

                                foreach (var animation in animationActions)
                                {
                                    if (IsFilterProperty(animation.PropertyName))
                                    {
                                        // A missing or non-numeric filter value is logged and that
                                        // property is skipped for this step only; the other
                                        // properties still advance.
                                        if (TryGetJObjectDoubleValue(filter.Settings, dictPropertyNameToJSONToken[animation.PropertyName], out double currentValue))
                                        {
                                            SetColorFilterValue(filter, animation.PropertyName, currentValue + animation.Increment);
                                        }
                                    }
                                    else
                                    {
                                        // Same read-add-write cycle for transform properties; the
                                        // value comes from the local JObject, not from a fresh OBS
                                        // read.
                                        if (TryGetJObjectDoubleValue(sourceSettings, dictPropertyNameToJSONToken[animation.PropertyName], out double currentValue))
                                        {
                                            SetPropertyIncrementalValue(sourceSettings, animation.PropertyName, currentValue + animation.Increment);
                                        }
                                    }
                                }
                                // The whole transform is resent every step, even when only filter
                                // properties are animated.
                                obs.SetSceneItemTransform(sceneName, itemId, sourceSettings);

                                // Filter settings are pushed only when a filter exists in this
                                // pass.
                                if (filter != null)
                                {
                                    obs.SetSourceFilterSettings(sourceName, filter.Name, filter.Settings, false);
                                }

                                // Step n is due n * SingleStepLengthMS after the phase started,
                                // and only the remaining time is awaited, so request latency does
                                // not build up. With 20 ms steps the third step is due at 60 ms:
                                // 52 ms elapsed waits 8 ms, and 70 ms elapsed goes on at once.
                                var delay = currentPhaseSettings.SingleStepLengthMS * counter;
                                long currentTimeDelta = stPhase.ElapsedMilliseconds;

                                // Do not delay if we are behind schedule
                                if (delay > currentTimeDelta)
                                {
                                    await Task.Delay((int)(delay - currentTimeDelta));
                                }
                            }

                            // Hiding happens after the last step, leaving the transform and filter
                            // at their final values.
                            if (currentPhaseSettings.HideSourceAtEnd)
                            {
                                obs.SetSceneItemEnabled(sceneName, itemId, false);
                            }

                            // Removing and forgetting the filter makes the next phase that
                            // animates a filter property create a fresh one with default settings.
                            if (currentPhaseSettings.RemoveFilterAtEnd)
                            {
                                RemovePluginFilter(obs, sourceName, COLOR_FILTER_TYPE);
                                filter = null;
                            }

                            stPhase.Stop();
                            // Logs planned versus measured duration; the planned time uses the
                            // floored step length, so it can be slightly below the user's
                            // requested length.
                            Logger.Instance.LogMessage(TracingLevel.DEBUG, $"HandleSourcePropertyAnimation completed phase {phaseCounter}! Expected time: {currentPhaseSettings.SingleStepLengthMS * currentPhaseSettings.Steps} ms Actual Time: {stPhase.ElapsedMilliseconds} ms");
                            phaseCounter++;
                        }
                    }
                    catch (Exception e)
                    {
                        // The catch sits inside the do-while, so an exception ends only the
                        // current pass and the next repeat starts from the first phase again.
                        Logger.Instance.LogMessage(TracingLevel.ERROR, $"HandleSourcePropertyAnimation: Exception in phase {phaseCounter} {e}");
                    }

                    // Clears the reference between passes, so each pass either finds no filter or
                    // creates its own.
                    filter = null;
                }
                while (repeatCounter <= repeatAmount);
            });
        }

        /// <summary>
        /// Returns true once the new file is set and the item re-enabled, and false when a check
        /// fails, the input kind is wrong, OBS is disconnected or a call throws. The work blocks a
        /// thread-pool thread for DelayPlayStartSeconds plus 200 ms.
        /// </summary>
        public Task<bool> HandleMediaPlayer(OBSWebsocket obs, SourcePropertyVideoPlayer settings)
        {
            return Task.Run(() =>
            {
                // Scene and input names are required because both the item id lookup and the
                // enable calls use them.
                if (string.IsNullOrEmpty(settings.SceneName))
                {
                    Logger.Instance.LogMessage(TracingLevel.ERROR, "HandleMediaPlayer for file " + settings.VideoFileName + " failed. Missing scene name");
                    return false;
                }

                if (string.IsNullOrEmpty(settings.InputName))
                {
                    Logger.Instance.LogMessage(TracingLevel.ERROR, "HandleMediaPlayer for file " + settings.VideoFileName + " failed. Missing input name");
                    return false;
                }

                // The path is checked on the machine running this code, not on the OBS host.
                if (!System.IO.File.Exists(settings.VideoFileName))
                {
                    Logger.Instance.LogMessage(TracingLevel.ERROR, "HandleMediaPlayer for file " + settings.VideoFileName + " failed. File does not exist");
                    return false;
                }

                if (obs.IsConnected)
                {
                    // Need to manually set the source because the SetInputSettings api has a bug which 
                    // clears out settings that it was not made to handle
                    try
                    {
                        // Validate the input is the right kind
                        var currentSettings = obs.GetInputSettings(settings.InputName);

                        // Only an input of the ffmpeg_source kind is accepted, because its
                        // settings are rebuilt as InputFFMpegSettings below.
                        if (currentSettings.InputKind != MEDIA_PLAYER_INPUT_TYPE)
                        {
                            Logger.Instance.LogMessage(TracingLevel.ERROR, "HandleMediaPlayer called for invalid kind. Found: " + currentSettings.InputKind + " expected " + MEDIA_PLAYER_INPUT_TYPE);
                            return false;
                        }

                        // This item id is queried directly each call and does not go through the
                        // GetSourceItemId cache.
                        var itemId = obs.GetSceneItemId(settings.SceneName, settings.InputName, 0);
                        // Waits before anything changes, so muting, hiding and the file swap all
                        // happen after the requested start delay.
                        System.Threading.Thread.Sleep(settings.DelayPlayStartSeconds * 1000);
                       
                        obs.SetInputMute(settings.InputName, settings.MuteSound);
                      
                        // The item stays disabled while its settings change and is enabled again
                        // 200 ms later.
                        obs.SetSceneItemEnabled(settings.SceneName, itemId, false);
                        // Starting from the current settings keeps every field except the
                        // local-file flag, file path and speed unchanged when the whole object is
                        // sent back.
                        InputFFMpegSettings newSettings = InputFFMpegSettings.FromInputSettings(currentSettings);
                        newSettings.IsLocalFile = true;
                        newSettings.LocalFile = settings.VideoFileName;
                        newSettings.SpeedPercent = settings.PlaySpeedPercent;

                        obs.SetInputSettings(newSettings.InputName, JObject.FromObject(newSettings), true);

                        System.Threading.Thread.Sleep(200);
                        obs.SetSceneItemEnabled(settings.SceneName, itemId, true);

                        // The auto-hide runs as a detached task, so this method returns true at
                        // once and never observes that task's outcome or exceptions.
                        if (settings.HideReplaySeconds > 0 )
                        {
                            
                            Task.Run(() => { 
                                System.Threading.Thread.Sleep(settings.HideReplaySeconds*1000);
                                obs.SetSceneItemEnabled(settings.SceneName, itemId, false);
                                Logger.Instance.LogMessage(TracingLevel.INFO, $"HandleMediaPlayer AutoHid input {settings.InputName} after {settings.HideReplaySeconds} seconds");
                            });
                        }

                        return true;
                    }
                    catch (Exception e)
                    {
                        Logger.Instance.LogMessage(TracingLevel.ERROR, $"HandleMediaPlayer for file {settings.VideoFileName} failed. Exception: {e}");
                    }
                }
                else
                {
                    Logger.Instance.LogMessage(TracingLevel.ERROR, "HandleMediaPlayer for file " + settings.VideoFileName + " failed. OBS is not connected");
                }

                // Reached after a caught exception or when OBS was not connected.
                return false;
            });
        }

        /// <summary>
        /// Converts user settings input into a collection of source property animations
        /// </summary>
        /// <param name="userSettings"></param>
        /// <returns></returns>
        public List<SourcePropertyAnimation> ConvertUserSettingsToAnimations(AnimationUserSettings userSettings)
        {
            // Callers must tell the null result (null input or an exception) apart from an empty
            // list, which means every phase was skipped.
            if (userSettings == null)
            {
                Logger.Instance.LogMessage(TracingLevel.WARN, "ConvertUserSettingsToAnimations: userSettings is null");
                return null;
            }

            var animationPhases = new List<SourcePropertyAnimation>();

            try
            {
                // A null AnimationPhases throws here, and the catch below turns that into a null
                // result.
                for (var animationPhaseCounter = 0; animationPhaseCounter < userSettings.AnimationPhases.Count; animationPhaseCounter++)
                {
                    // Each bad phase is logged and skipped on its own, so the returned list can
                    // hold fewer phases than the user settings.
                    var userAnimationSettings = userSettings.AnimationPhases[animationPhaseCounter];

                    if (userAnimationSettings == null)
                    {
                        Logger.Instance.LogMessage(TracingLevel.WARN, $"AnimationPhase {animationPhaseCounter} is null - ignoring");
                        continue;
                    }
                    if (userAnimationSettings.AnimationActions == null)
                    {
                        Logger.Instance.LogMessage(TracingLevel.WARN, $"Animation actions for AnimationPhase {animationPhaseCounter} are null - ignoring");
                        continue;
                    }
                    // AnimationLength is the total phase length in milliseconds and Steps the
                    // number of increments; both are strings that must parse.
                    if (!double.TryParse(userAnimationSettings.AnimationLength, out var totalAnimationLengthMS))
                    {

                        Logger.Instance.LogMessage(TracingLevel.WARN, $"Invalid value {userAnimationSettings.AnimationLength} for animation length on AnimationPhase {animationPhaseCounter} - skipping");
                        continue;
                    }
                    if (!int.TryParse(userAnimationSettings.Steps, out var numberSteps))
                    {
                        Logger.Instance.LogMessage(TracingLevel.WARN, $"Invalid value {userAnimationSettings.Steps} for animation steps on AnimationPhase {animationPhaseCounter} - skipping");
                        continue;
                    }

                    // Every phase gets the single SourceName from userSettings. The step length is
                    // floored: 1000 ms over 3 steps gives 333 ms per step, so the scheduled total
                    // is 999 ms.
                    var phaseSettings = new SourcePropertyAnimation()
                    {
                        SourceName = userSettings.SourceName,
                        SingleStepLengthMS = (int)Math.Floor((totalAnimationLengthMS / numberSteps)),
                        Steps = numberSteps,
                        HideSourceAtStart = userAnimationSettings.HideSourceAtStart,
                        HideSourceAtEnd = userAnimationSettings.HideSourceAtEnd,
                        RemoveFilterAtEnd = userAnimationSettings.RemoveFilterAtEnd,
                        ResetDefaults = userAnimationSettings.ResetDefaults
                    };

                    phaseSettings.AnimationActions = new List<SourcePropertyAnimationConfiguration>();

                    foreach (var userAction in userAnimationSettings.AnimationActions)
                    {
                        // The increment spreads the start-to-end distance evenly over the steps:
                        // start 0, end 100 and 4 steps give 25 per step, reaching 100 after the
                        // fourth step.
                        var animationAction = new SourcePropertyAnimationConfiguration()
                        {
                            PropertyName = userAction.PropertyName,
                            StartValue = userAction.StartValue,
                            Increment = ((userAction.EndValue - userAction.StartValue) / numberSteps)
                        };

                        phaseSettings.AnimationActions.Add(animationAction);
                    }

                    animationPhases.Add(phaseSettings);
                }
            }
            catch (Exception ex)
            {
                // Any exception discards the phases built so far and returns null.
                Logger.Instance.LogMessage(TracingLevel.ERROR, $"ConvertUserSettingsToAnimations exception: {ex}");
                return null;
            }

            return animationPhases;
        }

        /// <summary>
        /// Fetches the current source animation properties
        /// </summary>
        /// <param name="sourceName">Name of the source to query</param>
        /// <returns>List of the source's current property values</returns>
        public List<SourcePropertyAnimationConfiguration> GetSceneItemProperties(OBSWebsocket obs, string sceneName, string sourceName, out string errorMessage)
        {
            // Returns null with errorMessage set for an empty source name, a hidden item or an
            // exception; otherwise one entry per readable property with values rounded to two
            // decimals, HEIGHT and WIDTH in pixels.
            errorMessage = null;

            try
            {
                // An empty scene name falls back to the current program scene.
                if (string.IsNullOrEmpty(sceneName))
                {
                    // Grab the current scene
                    sceneName = obs.GetCurrentProgramScene();
                }

                if (string.IsNullOrEmpty(sourceName))
                {
                    errorMessage = "Source Name is empty";
                    return null;
                }

                var itemId = GetSourceItemId(obs, sceneName, sourceName);
                // Unlike HandleAnimation, this method does not briefly show a hidden item to read
                // it; it reports an error instead.
                if (!obs.GetSceneItemEnabled(sceneName, itemId))
                {
                    errorMessage = "Source must be enabled (visible)";
                    return null;
                }

                // Same re-parse of the "sceneItemTransform" member that HandleAnimation uses, so
                // the token names in the dictionary apply here as well.
                JObject sourceSettings = JObject.Parse(obs.GetSceneItemTransformRaw(sceneName, itemId)["sceneItemTransform"].ToString());
                if (sourceSettings == null)
                {
                    errorMessage = "Source does not exist: " + sourceName;
                    return null;
                }

                // Searches by kind rather than by the prefixed name, so a color filter the user
                // added themselves also supplies values.
                var colorFilter = GetSourceFilterByFilterType(obs, sourceName, COLOR_FILTER_TYPE);

                var propertyList = new List<SourcePropertyAnimationConfiguration>();
                // Walks every AnimationProperties value; filter properties are skipped silently
                // when the source has no color filter.
                foreach (AnimationProperties property in Enum.GetValues(typeof(AnimationProperties)))
                {
                    var settingsValue = sourceSettings;
                    if (IsFilterProperty(property))
                    {
                        if (colorFilter == null)
                        {
                            continue;
                        }

                        settingsValue = colorFilter.Settings;
                    }

                    // Any value that is missing or does not parse as a double is logged as a
                    // warning and left out of the result.
                    if (TryGetJObjectDoubleValue(settingsValue, dictPropertyNameToJSONToken[property], out var valueAsDouble))
                    {
                        // Converts scale back to pixels, the inverse of
                        // RecalculateHeightWidthValues: scaleX 0.5 with sourceWidth 1920 reports
                        // 960.
                        if (property == AnimationProperties.HEIGHT ||
                           property == AnimationProperties.WIDTH)
                        {
                            // HEIGHT and WIDTH are not filter properties, so settingsValue here is
                            // the transform that holds sourceWidth and sourceHeight.
                            double sourceHeightWidthValue = GetSourceHeightWidthValue(settingsValue, property);
                            valueAsDouble = valueAsDouble * sourceHeightWidthValue;
                        }
                        // The result carries only PropertyName and StartValue; Increment keeps its
                        // default.
                        propertyList.Add(new SourcePropertyAnimationConfiguration()
                        {
                            PropertyName = property,
                            StartValue = Math.Round(valueAsDouble, 2),
                        });
                    }
                    else
                    {
                        Logger.Instance.LogMessage(TracingLevel.WARN, $"GetSourceProperties failed to retrieve value for property {property}");
                    }
                }

                return propertyList;
            }
            catch (Exception e)
            {
                Logger.Instance.LogMessage(TracingLevel.WARN, $"GetSourceProperties exception for source {sourceName} {e}");

                errorMessage = "ERROR: " + e.Message;
            }

            return null;
        }

        /// <summary>
        /// Returns null for any property that has no entry in the defaults dictionary.
        /// </summary>
        public string GetPropertyDefaultValue(AnimationProperties propertyName)
        {
            if (dictPropertyNameDefaultValue != null &&
                dictPropertyNameDefaultValue.ContainsKey(propertyName))
            {
                return dictPropertyNameDefaultValue[propertyName];
            }

            return null;
        }
        /// <summary>
        /// Writes a start value into the transform JObject, choosing the write by property type:
        /// crop values truncated to integers, alignment validated first, rotation wrapped into a
        /// single turn, the rest stored as doubles.
        /// </summary>
        private void SetPropertyInitialValue(JObject sourceSettings, AnimationProperties propertyName, double value)
        {
            switch (propertyName)
            {
                case AnimationProperties.CROP_BOTTOM:
                case AnimationProperties.CROP_LEFT:
                case AnimationProperties.CROP_RIGHT:
                case AnimationProperties.CROP_TOP:
                    SetIntegerValue(sourceSettings, dictPropertyNameToJSONToken[propertyName], value);
                    break;
                case AnimationProperties.ALIGNMENT:
                    ValidateAndSetAlignmentValue(sourceSettings, propertyName, value);
                    break;
                case AnimationProperties.HEIGHT:
                case AnimationProperties.WIDTH:
                    ModifyJObjectToken(sourceSettings, dictPropertyNameToJSONToken[propertyName], value);
                    break;
                case AnimationProperties.ROTATION:
                    // ROTATION is in degrees
                    value = value % 360;
                    ModifyJObjectToken(sourceSettings, dictPropertyNameToJSONToken[propertyName], value);
                    break;
                default:
                    ModifyJObjectToken(sourceSettings, dictPropertyNameToJSONToken[propertyName], value);
                    break;
            }
        }

        /// <summary>
        /// Same type handling as SetPropertyInitialValue for the per-step write; HEIGHT and WIDTH
        /// have no case here and take the default double write.
        /// </summary>
        private void SetPropertyIncrementalValue(JObject sourceSettings, AnimationProperties propertyName, double incrementalValue)
        {
            switch (propertyName)
            {
                case AnimationProperties.CROP_BOTTOM:
                case AnimationProperties.CROP_LEFT:
                case AnimationProperties.CROP_RIGHT:
                case AnimationProperties.CROP_TOP:
                    SetIntegerValue(sourceSettings, dictPropertyNameToJSONToken[propertyName], incrementalValue);
                    break;
                case AnimationProperties.ALIGNMENT:
                    ValidateAndSetAlignmentValue(sourceSettings, propertyName, incrementalValue);
                    break;
                case AnimationProperties.ROTATION:
                    // ROTATION is in degrees
                    incrementalValue = incrementalValue % 360;
                    ModifyJObjectToken(sourceSettings, dictPropertyNameToJSONToken[propertyName], incrementalValue);
                    break;
                default:
                    ModifyJObjectToken(sourceSettings, dictPropertyNameToJSONToken[propertyName], incrementalValue);
                    break;
            }
        }

        /// <summary>
        /// Edits only the local filter settings object; the caller pushes them to OBS. Opacity is
        /// truncated to an integer and every other filter property, including FILTER_COLOR, is
        /// stored as a double.
        /// </summary>
        private void SetColorFilterValue(FilterSettings filter, AnimationProperties propertyName, double incrementalValue)
        {
            if (filter == null)
            {
                Logger.Instance.LogMessage(TracingLevel.ERROR, "SetColorFilterValue: Filter is null!");
                return;
            }
            if (propertyName == AnimationProperties.OPACITY)
            {
                SetIntegerValue(filter.Settings, dictPropertyNameToJSONToken[propertyName], incrementalValue);
            }
            else
            {
                ModifyJObjectToken(filter.Settings, dictPropertyNameToJSONToken[propertyName], incrementalValue);
            }
        }

        /// <summary>
        /// Resets crop to 0, rotation to 0 and horizontal scale to 1; vertical scale and position
        /// are left as they were.
        /// </summary>
        private void SetDefaultValues(JObject sourceSettings)
        {
            SetNonSupportedDefaultValues(sourceSettings);

            SetPropertyInitialValue(sourceSettings, AnimationProperties.CROP_BOTTOM, 0);
            SetPropertyInitialValue(sourceSettings, AnimationProperties.CROP_LEFT, 0);
            SetPropertyInitialValue(sourceSettings, AnimationProperties.CROP_TOP, 0);
            SetPropertyInitialValue(sourceSettings, AnimationProperties.CROP_RIGHT, 0);
            SetPropertyInitialValue(sourceSettings, AnimationProperties.ROTATION, 0);
            SetPropertyInitialValue(sourceSettings, AnimationProperties.WIDTH, 1);
        }

        /// <summary>
        /// Certain sources (such as video devices) have a NoneSourceBoundsType incompatible with the settings requested via SourceProperties.
        /// This method will attempt to convert them to a valid BoundsType.
        /// </summary>
        /// <param name="sourceSettings">JObject representation of the current source settings</param>
        private void SetNonSupportedDefaultValues(JObject sourceSettings)
        {
            // A boundsType that is already present is kept unchanged; a missing one gets the enum
            // member's name as its string value.
            if (!sourceSettings.ContainsKey("boundsType"))
            {
                // Default to the max-only bounds type
                sourceSettings["boundsType"] = SceneItemBoundsType.OBS_BOUNDS_MAX_ONLY.ToString();
            }

            // If boundsWidth is 0 or does not exist, set the height and width to a non-zero value
            if (!sourceSettings.ContainsKey("boundsWidth") || sourceSettings["boundsWidth"].Value<double>() < 1)
            {
                // Both bounds sizes are set together when the width is missing or below 1,
                // whatever boundsHeight held before.
                sourceSettings["boundsWidth"] = 1d;
                sourceSettings["boundsHeight"] = 1d;
            }
        }

        /// <summary>
        /// The cast truncates toward zero: 2.9 is stored as 2 and -2.9 as -2, and the int overload
        /// stores a JSON integer rather than a float.
        /// </summary>
        private void SetIntegerValue(JObject sourceSettings, string propertyName, double initialValue)
        {
            ModifyJObjectToken(sourceSettings, propertyName, (int)initialValue);
        }

        /// <summary>
        /// Enum.TryParse accepts any integral numeric string, so this check rejects fractional
        /// values such as 5.5 whose text has a decimal point, while whole numbers pass.
        /// </summary>
        private void ValidateAndSetAlignmentValue(JObject sourceSettings, AnimationProperties propertyName, double initialValue)
        {
            if (!Enum.TryParse<AnimationAlignment>(initialValue.ToString(), out _))
            {
                Logger.Instance.LogMessage(TracingLevel.ERROR, $"Failed to Validate Alignment Value of {initialValue}");
                return;
            }

            SetIntegerValue(sourceSettings, dictPropertyNameToJSONToken[propertyName], initialValue);
        }

        /// <summary>
        /// Splits the path at its last dot, resolves the parent with SelectToken and sets the final
        /// key, creating it when absent. Every token in PopulateAnimationPropertiesDictionaries has
        /// no dot, so those writes take the root branch; a missing parent is only logged and the
        /// object stays unchanged.
        /// </summary>
        private void ModifyJObjectToken(JObject obj, string tokenPath, double value)
        {
            // index of last delimiter, search from end to start
            int lastDelimiterIndex = tokenPath.LastIndexOf('.');
            if (lastDelimiterIndex < 0)
            {
                // Property directly under root
                obj[tokenPath] = value;
                return;
            }

            // Set the property
            string parentTokenPath = tokenPath.Substring(0, lastDelimiterIndex);
            JToken parentToken = obj.SelectToken(parentTokenPath);
            if (parentToken != null)
            {
                var actualToken = tokenPath.Substring(lastDelimiterIndex + 1);
                parentToken[actualToken] = value;
            }
            else
            {
                Logger.Instance.LogMessage(TracingLevel.ERROR, $"GetJObjectToken: Failed to find token: {tokenPath}");
            }
        }

        /// <summary>
        /// Integer twin of the overload above, picked by SetIntegerValue's cast so the stored JSON
        /// value is an integer.
        /// </summary>
        private void ModifyJObjectToken(JObject obj, string tokenPath, int value)
        {
            // index of last delimiter, search from end to start
            int lastDelimiterIndex = tokenPath.LastIndexOf('.');
            if (lastDelimiterIndex < 0)
            {
                // Property directly under root
                obj[tokenPath] = value;
                return;
            }

            // Set the property
            string parentTokenPath = tokenPath.Substring(0, lastDelimiterIndex);
            JToken parentToken = obj.SelectToken(parentTokenPath);
            if (parentToken != null)
            {
                var actualToken = tokenPath.Substring(lastDelimiterIndex + 1);
                parentToken[actualToken] = value;
            }
            else
            {
                Logger.Instance.LogMessage(TracingLevel.ERROR, $"GetJObjectToken: Failed to find token: {tokenPath}");
            }
        }

        /// <summary>
        /// Yields 0 and false when the token is missing, empty or not numeric; callers then skip
        /// the property instead of writing 0.
        /// </summary>
        private bool TryGetJObjectDoubleValue(JObject obj, string tokenPath, out double valueAsDouble)
        {
            valueAsDouble = 0;
            var value = GetJObjectTokenValue(obj, tokenPath);
            if (string.IsNullOrEmpty(value))
            {
                Logger.Instance.LogMessage(TracingLevel.ERROR, $"Could not find token: {tokenPath}");
                return false;
            }

            return double.TryParse(value, out valueAsDouble);
        }
        /// <summary>
        /// Returns the token's text or null. A missing root key makes obj[tokenPath] null, so
        /// ToString throws and the catch logs and returns null; a missing parent on a dotted path
        /// returns null without a log entry.
        /// </summary>
        private string GetJObjectTokenValue(JObject obj, string tokenPath)
        {
            try
            {
                // index of last delimiter, search from end to start
                int lastDelimiterIndex = tokenPath.LastIndexOf('.');
                if (lastDelimiterIndex < 0)
                {
                    // Property directly under root
                    return obj[tokenPath].ToString();
                }

                // Get the root, get the the property
                string parentTokenPath = tokenPath.Substring(0, lastDelimiterIndex);
                JToken parentToken = obj.SelectToken(parentTokenPath);
                if (parentToken != null)
                {
                    var actualToken = tokenPath.Substring(lastDelimiterIndex + 1);
                    return parentToken[actualToken].ToString();
                }
            }
            catch (Exception e)
            {
                Logger.Instance.LogMessage(TracingLevel.ERROR, $"GetJObjectToken: Failed to find token: {tokenPath} {e}");
            }

            return null;
        }

        /// <summary>
        /// Reads the unscaled pixel size from sourceHeight or sourceWidth and returns 0 when the
        /// value is missing or not numeric, or when the property is neither HEIGHT nor WIDTH.
        /// </summary>
        private double GetSourceHeightWidthValue(JObject sourceSettings, AnimationProperties animationProperty)
        {
            string rawSizeProperty = string.Empty;
            string defaultValueNotFound = string.Empty;
            if (animationProperty == AnimationProperties.HEIGHT)
            {
                rawSizeProperty = GetJObjectTokenValue(sourceSettings, "sourceHeight");
            }
            else if (animationProperty == AnimationProperties.WIDTH)
            {
                rawSizeProperty = GetJObjectTokenValue(sourceSettings, "sourceWidth");
            }

            if (!double.TryParse(rawSizeProperty, out var valueAsDouble))
            {
                Logger.Instance.LogMessage(TracingLevel.ERROR, $"AnimationManager GetSourceHeightWidthValue: Error converting values to double: " + rawSizeProperty + " " + defaultValueNotFound);
                return 0;
            }
            return valueAsDouble;
        }

        /// <summary>
        /// Both sizes must be above zero; HandleAnimation retries the OBS read while this returns
        /// false.
        /// </summary>
        private bool IsValidSourceSettings(JObject sourceSettings)
        {
            var height = GetSourceHeightWidthValue(sourceSettings, AnimationProperties.HEIGHT);
            var width = GetSourceHeightWidthValue(sourceSettings, AnimationProperties.WIDTH);
            if (height <= 0 || width <= 0)
            {
                Logger.Instance.LogMessage(TracingLevel.ERROR, $"AnimationManager failed to receive valid source information from OBS");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Rewrites a pixel-based configuration in place as scale factors for the given step count;
        /// the result only holds for that same number of steps.
        /// </summary>
        private void RecalculateHeightWidthValues(JObject sourceSettings, SourcePropertyAnimationConfiguration animationConfiguration, int numberOfSteps)
        {
            var sourceSize = GetSourceHeightWidthValue(sourceSettings, animationConfiguration.PropertyName);

            // With no size the configuration is left unchanged and its pixel numbers are used as
            // scale values.
            if (sourceSize == 0)
            {
                Logger.Instance.LogMessage(TracingLevel.ERROR, "AnimationManager RecalculateHeightWidthValues: Could not retrieve Source Height/Width");
                return;
            }

            // user input is on a scale of 0 - 1. Convert to actual source values
            var initialValue = animationConfiguration.StartValue;
            // Example: sourceWidth 1920, start 960, increment 96 and 10 steps give a final 1920,
            // scaled start 0.5, scaled final 1.0 and a new increment of 0.05.
            var finalValue = (animationConfiguration.Increment * numberOfSteps) + animationConfiguration.StartValue;
            var scaledInitialValue = initialValue / sourceSize;
            var scaledFinalValue = finalValue / sourceSize;

            animationConfiguration.StartValue = scaledInitialValue;
            animationConfiguration.Increment = (scaledFinalValue - scaledInitialValue) / numberOfSteps;
        }

        /// <summary>
        /// Builds one JSON key and one default string per known property; any other enum value is
        /// only logged and gets no entry in either dictionary.
        /// </summary>
        private void PopulateAnimationPropertiesDictionaries()
        {
            foreach (AnimationProperties property in Enum.GetValues(typeof(AnimationProperties)))
            {
                switch (property)
                {
                    case AnimationProperties.POSITION_X:
                        dictPropertyNameToJSONToken[property] = "positionX";
                        dictPropertyNameDefaultValue[property] = "0";
                        break;
                    case AnimationProperties.POSITION_Y:
                        dictPropertyNameToJSONToken[property] = "positionY";
                        dictPropertyNameDefaultValue[property] = "0";
                        break;
                    case AnimationProperties.HEIGHT:
                        dictPropertyNameToJSONToken[property] = "scaleY";
                        dictPropertyNameDefaultValue[property] = "1";
                        break;
                    case AnimationProperties.WIDTH:
                        dictPropertyNameToJSONToken[property] = "scaleX";
                        dictPropertyNameDefaultValue[property] = "1";
                        break;
                    case AnimationProperties.CROP_BOTTOM:
                        dictPropertyNameToJSONToken[property] = "cropBottom";
                        dictPropertyNameDefaultValue[property] = "0";
                        break;
                    case AnimationProperties.CROP_LEFT:
                        dictPropertyNameToJSONToken[property] = "cropLeft";
                        dictPropertyNameDefaultValue[property] = "0";
                        break;
                    case AnimationProperties.CROP_RIGHT:
                        dictPropertyNameToJSONToken[property] = "cropRight";
                        dictPropertyNameDefaultValue[property] = "0";
                        break;
                    case AnimationProperties.CROP_TOP:
                        dictPropertyNameToJSONToken[property] = "cropTop";
                        dictPropertyNameDefaultValue[property] = "0";
                        break;
                    case AnimationProperties.ROTATION:
                        dictPropertyNameToJSONToken[property] = "rotation";
                        dictPropertyNameDefaultValue[property] = "0";
                        break;
                    case AnimationProperties.ALIGNMENT:
                        dictPropertyNameToJSONToken[property] = "alignment";
                        dictPropertyNameDefaultValue[property] = "5";
                        break;
                    case AnimationProperties.BRIGHTNESS:
                        dictPropertyNameToJSONToken[property] = "brightness";
                        dictPropertyNameDefaultValue[property] = "0";
                        break;
                    case AnimationProperties.CONTRAST:
                        dictPropertyNameToJSONToken[property] = "contrast";
                        dictPropertyNameDefaultValue[property] = "0";
                        break;
                    case AnimationProperties.GAMMA:
                        dictPropertyNameToJSONToken[property] = "gamma";
                        dictPropertyNameDefaultValue[property] = "0";
                        break;
                    case AnimationProperties.HUE:
                        dictPropertyNameToJSONToken[property] = "hue_shift";
                        dictPropertyNameDefaultValue[property] = "0";
                        break;
                    case AnimationProperties.OPACITY:
                        dictPropertyNameToJSONToken[property] = "opacity";
                        dictPropertyNameDefaultValue[property] = "100";
                        break;
                    case AnimationProperties.SATURATION:
                        dictPropertyNameToJSONToken[property] = "saturation";
                        dictPropertyNameDefaultValue[property] = "0";
                        break;
                    case AnimationProperties.FILTER_COLOR:
                        dictPropertyNameToJSONToken[property] = "color";
                        dictPropertyNameDefaultValue[property] = "#ffffff";
                        break;
                    default:
                        Logger.Instance.LogMessage(TracingLevel.WARN, $"AnimationManager PopulateAnimationPropertiesDictionary: Invalid property {property}");
                        break;
                }
            }
        }

        /// <summary>
        /// Creates the prefixed filter with empty settings, waits 100 ms and looks it up by name. A
        /// creation exception is logged but the lookup still runs, so an already existing filter of
        /// that name is returned; null comes back when the lookup finds nothing or throws.
        /// </summary>
        private Task<FilterSettings> CreatePluginFilter(OBSWebsocket obs, string sourceName, string filterType)
        {
            return Task.Run(async () =>
            {
                try
                {
                    obs.CreateSourceFilter(sourceName, FILTER_PREFIX + filterType, filterType, new JObject());
                    await Task.Delay(100);
                }
                catch (Exception e)
                {
                    Logger.Instance.LogMessage(TracingLevel.ERROR, $"AnimationManager CreateFilter exception for {sourceName} with filter: {filterType} {e}");
                }

                return GetPluginFilter(obs, sourceName, filterType);
            });
        }

        /// <summary>
        /// No try/catch here, so an exception from OBS reaches the caller; inside HandleAnimation
        /// that is the per-pass catch.
        /// </summary>
        private void RemovePluginFilter(OBSWebsocket obs, string sourceName, string filterType)
        {
            obs.RemoveSourceFilter(sourceName, FILTER_PREFIX + filterType);
        }

        /// <summary>
        /// Matches on the full prefixed name, so only the filter this class creates is found;
        /// returns null when absent or on an exception.
        /// </summary>
        private FilterSettings GetPluginFilter(OBSWebsocket obs, string sourceName, string filterType)
        {
            try
            {
                // Check if filter exists
                return obs.GetSourceFilterList(sourceName).Where(f => f.Name == FILTER_PREFIX + filterType).FirstOrDefault();
            }
            catch (Exception e)
            {
                Logger.Instance.LogMessage(TracingLevel.ERROR, $"AnimationManager GetPluginFilter exception for {sourceName} with filter: {filterType} {e}");
            }

            return null;
        }
        /// <summary>
        /// Matches on filter kind and returns the first one in the list OBS reports, whatever its
        /// name.
        /// </summary>
        private FilterSettings GetSourceFilterByFilterType(OBSWebsocket obs, string sourceName, string filterType)
        {
            try
            {
                return obs.GetSourceFilterList(sourceName).Where(f => f.Kind == filterType).FirstOrDefault();
            }
            catch (Exception e)
            {
                Logger.Instance.LogMessage(TracingLevel.ERROR, $"AnimationManager GetSourceFilterByFilterType exception for {sourceName} with filter: {filterType} {e}");
            }

            return null;
        }

        // Rather than look up the filter, use a shortcut because the filter cannot actually be changed
        private bool IsFilterProperty(AnimationProperties propertyName)
        {
            // Exactly these seven properties live in the color filter; everything else is a
            // transform key, and this list has to agree with the keys in
            // PopulateAnimationPropertiesDictionaries.
            return (propertyName == AnimationProperties.BRIGHTNESS ||
                propertyName == AnimationProperties.CONTRAST ||
                propertyName == AnimationProperties.FILTER_COLOR ||
                propertyName == AnimationProperties.GAMMA ||
                propertyName == AnimationProperties.HUE ||
                propertyName == AnimationProperties.OPACITY ||
                propertyName == AnimationProperties.SATURATION);
        }

        // Logs a warning when properties will not be set properly because they are of integer type and
        // the increment/steps combination will set a fractional value for the properties
        private void CheckIfValidIntegerValue(SourcePropertyAnimationConfiguration animation, int steps)
        {
            // Covers opacity and the four crop values, the integer properties written by
            // SetIntegerValue apart from alignment.
            if (animation.PropertyName == AnimationProperties.OPACITY ||
                animation.PropertyName == AnimationProperties.CROP_BOTTOM ||
                animation.PropertyName == AnimationProperties.CROP_TOP ||
                animation.PropertyName == AnimationProperties.CROP_LEFT ||
                animation.PropertyName == AnimationProperties.CROP_RIGHT)
            {
                if (animation.Increment % 1 != 0)
                {
                    // Suggests a step count that gives a whole increment: start 0, increment 2.5
                    // and 10 steps give end 25, whole increment 2 and 12 suggested steps. An
                    // increment below 1, such as 0.4, uses 1 instead, suggesting 4 steps.
                    int adjustedEndValue = (int)((animation.Increment * steps) + animation.StartValue);
                    int absoluteIncrementValue = (int)animation.Increment;
                    if (absoluteIncrementValue == 0)
                    {
                        absoluteIncrementValue = 1;
                    }
                    int adjustedSteps = (int)(adjustedEndValue - animation.StartValue) / absoluteIncrementValue;

                    Logger.Instance.LogMessage(TracingLevel.WARN, $"Warning! Property {animation.PropertyName} is of integer type but increment is not a whole number: {animation.Increment}. Change number of steps to {adjustedSteps}");
                }
            }
        }

        // Scene Item Id's will never change unless relevant user action is taken - cache for performance
        private int GetSourceItemId(OBSWebsocket obs, string sceneName, string sourceName)
        {
            // Look-up and insert are separate calls, so two threads may both query OBS for the
            // same key; the later write simply stores its id again.
            string key = sceneName + sourceName;
            if (dictSceneSourceItemId.ContainsKey(key))
            {
                return dictSceneSourceItemId[key];
            }

            // The third argument is passed as 0, the same value HandleMediaPlayer uses.
            var itemId = obs.GetSceneItemId(sceneName, sourceName, 0);
            dictSceneSourceItemId[key] = itemId;

            return itemId;
        }
    }
}
