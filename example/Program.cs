/*
 * Runs one AnimationManager job per command, picked by the first argument, and turns the outcome
 * into an exit code: 0 on success, 1 when properties can't be read, and 2 for an unknown command
 * or a missing argument. Each command that needs OBS opens its own connection through Connect. The
 * animate path goes from the settings file to converted phases, then to playback that blocks, then
 * to a dump of the animated source's properties, so the values printed are the ones left after the
 * last phase.
 */
using Newtonsoft.Json;
using OBSWebsocketDotNet;
using System;
using System.IO;
using System.Linq;
using System.Threading;

namespace LORDELIN.Shared.Example
{
    /// <summary>
    /// Does a plug-in's part from the command line: each command runs one of the library's jobs.
    /// OBS is reached at OBS_URL (default ws://localhost:4455).
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            // FirstOrDefault gives null when there are no arguments, and null matches no case.
            // Each when guard also sends a command that lacks its argument to the usage text.
            switch (args.FirstOrDefault())
            {
                case "animate" when args.Length >= 2:
                    var settings = AnimationUserSettings.CreateDefaultSettings();
                    // PopulateObject writes only the keys the file contains onto the defaults, so
                    // any setting the file leaves out keeps its default.
                    JsonConvert.PopulateObject(File.ReadAllText(args[1]), settings);
                    foreach (var action in settings.AnimationPhases.SelectMany(p => p.AnimationActions))
                    {
                        Console.WriteLine(action.Display);
                    }
                    var phases = AnimationManager.Instance.ConvertUserSettingsToAnimations(settings);
                    foreach (var phase in phases)
                    {
                        Console.WriteLine($"phase: {phase.Steps} steps of {phase.SingleStepLengthMS} ms");
                    }
                    var obs = Connect();
                    // The optional third argument is the repeat count, 0 when absent. Wait blocks
                    // until the whole animation has run, so the dump that follows reads the final
                    // state.
                    AnimationManager.Instance.HandleAnimation(obs, phases, args.Length > 2 ? int.Parse(args[2]) : 0).Wait();
                    return PrintProperties(obs, settings.SourceName, null);
                case "properties" when args.Length >= 2:
                    return PrintProperties(Connect(), args[1], args.Length > 2 ? args[2] : null);
                case "play" when args.Length >= 2:
                    var player = JsonConvert.DeserializeObject<SourcePropertyVideoPlayer>(File.ReadAllText(args[1]));
                    Console.WriteLine(AnimationManager.Instance.HandleMediaPlayer(Connect(), player).Result);
                    // A plug-in stays loaded; the example waits for the video to be hidden again.
                    Thread.Sleep(player.HideReplaySeconds * 1000 + 500);
                    return 0;
                case "key" when args.Length >= 2:
                    // Enum.Parse matches member names case-sensitively and throws
                    // ArgumentException for an unknown name instead of printing the usage text.
                    Console.WriteLine(((VirtualKeyCode)Enum.Parse(typeof(VirtualKeyCode), args[1])).ToOBSKey());
                    return 0;
                case "window":
                    Console.WriteLine(HelperUtils.GetForegroundWindowCaptureString());
                    return 0;
                default:
                    Console.Error.WriteLine("usage: example animate <settings.json> [repeat] | properties <source> [scene] | play <player.json> | key <VirtualKeyCode name> | window");
                    return 2;
            }
        }

        private static OBSWebsocket Connect()
        {
            var obs = new OBSWebsocket();
            obs.Connect(Environment.GetEnvironmentVariable("OBS_URL") ?? "ws://localhost:4455", null);
            return obs;
        }

        private static int PrintProperties(OBSWebsocket obs, string sourceName, string sceneName)
        {
            // A null result means failure, and errorMessage then holds the reason that is printed
            // before exit code 1.
            var properties = AnimationManager.Instance.GetSceneItemProperties(obs, sceneName, sourceName, out var errorMessage);
            if (properties == null)
            {
                Console.WriteLine(errorMessage);
                return 1;
            }
            foreach (var property in properties)
            {
                Console.WriteLine($"{property.PropertyName.GetDescription()}: {property.StartValue} (default {AnimationManager.Instance.GetPropertyDefaultValue(property.PropertyName)})");
            }
            return 0;
        }
    }
}
