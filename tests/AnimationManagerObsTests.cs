using LORDELIN.Shared;
using Newtonsoft.Json.Linq;
using ObsStudio;
using OBSWebsocketDotNet;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Xunit;

namespace LORDELIN.Shared.Tests
{
    /// <summary>
    /// Each test runs the OBS Studio stand-in in-process on a free port, with a fresh copy of its
    /// scene, and reaches it through the obs-websocket client as a plug-in reaches OBS.
    /// </summary>
    public class AnimationManagerObsTests : IDisposable
    {
        private readonly ObsStudioStandIn obsStudio;
        private readonly OBSWebsocket obs = new OBSWebsocket();

        public AnimationManagerObsTests()
        {
            var freePort = new TcpListener(IPAddress.Loopback, 0);
            freePort.Start();
            int port = ((IPEndPoint)freePort.LocalEndpoint).Port;
            freePort.Stop();
            obsStudio = new ObsStudioStandIn(Path.Combine(AppContext.BaseDirectory, "scene.json"), port);
            obsStudio.Start();
            obs.Connect($"ws://127.0.0.1:{port}", null);
        }

        public void Dispose()
        {
            obs.Disconnect();
            obsStudio.Stop();
        }

        private JToken SceneItem(string sourceName) => obsStudio.State["scenes"]["Scene"].First(i => (string)i["sourceName"] == sourceName);

        private static List<SourcePropertyAnimation> Phase(string sourceName, int steps, AnimationProperties property, double startValue, double endValue)
        {
            var settings = AnimationUserSettings.CreateDefaultSettings();
            settings.SourceName = sourceName;
            // The length is five per step, written as text: 4 steps give AnimationLength "20" and
            // Steps "4".
            var phase = new AnimationPhaseSettings { AnimationLength = (steps * 5).ToString(), Steps = steps.ToString() };
            phase.AnimationActions = new List<PropertyAnimationConfiguration> { new PropertyAnimationConfiguration(property, startValue, endValue) };
            settings.AnimationPhases = new List<AnimationPhaseSettings> { phase };
            return AnimationManager.Instance.ConvertUserSettingsToAnimations(settings);
        }

        [Fact]
        public async Task HandleAnimation_MovesAVisibleSourceAndResetsItsWidth()
        {
            await AnimationManager.Instance.HandleAnimation(obs, Phase("Logo", 4, AnimationProperties.POSITION_X, 0, 100), 0);

            var transform = SceneItem("Logo")["transform"];
            Assert.Equal(100d, (double)transform["positionX"]);
            // Resetting defaults gives the source its default width, not none.
            Assert.Equal(1d, (double)transform["scaleX"]);
            Assert.Equal(400d, (double)transform["width"]);
            Assert.True((bool)SceneItem("Logo")["enabled"]);
        }

        [Fact]
        public async Task HandleAnimation_RepeatsAHeightAnimationTheSameWay()
        {
            await AnimationManager.Instance.HandleAnimation(obs, Phase("Logo", 2, AnimationProperties.HEIGHT, 200, 100), 1);

            Assert.Equal(100d, (double)SceneItem("Logo")["transform"]["height"], 6);
        }

        [Fact]
        public async Task HandleAnimation_FadesAHiddenSourceInThroughTheColourFilter()
        {
            await AnimationManager.Instance.HandleAnimation(obs, Phase("Banner", 4, AnimationProperties.OPACITY, 0, 80), 0);

            // Assert.Single requires the colour filter to be the Banner's only filter after the
            // fade.
            var filter = Assert.Single(obsStudio.State["filters"]["Banner"]);
            Assert.Equal("color_filter", (string)filter["filterKind"]);
            Assert.Equal(80, (int)filter["filterSettings"]["opacity"]);
            Assert.True((bool)SceneItem("Banner")["enabled"]);
        }

        [Fact]
        public async Task HandleMediaPlayer_PlaysAnExistingFileInAMediaSource()
        {
            // GetTempFileName creates an empty file, so the path exists; the finally block deletes
            // it even when an assertion fails.
            var videoFile = Path.GetTempFileName();
            try
            {
                var player = new SourcePropertyVideoPlayer { SceneName = "Scene", InputName = "Replay", VideoFileName = videoFile, MuteSound = true, PlaySpeedPercent = 50 };
                Assert.True(await AnimationManager.Instance.HandleMediaPlayer(obs, player));

                var replay = obsStudio.State["inputs"]["Replay"];
                Assert.Equal(videoFile, (string)replay["inputSettings"]["local_file"]);
                Assert.Equal(50, (int)replay["inputSettings"]["speed_percent"]);
                Assert.True((bool)replay["muted"]);
                Assert.True((bool)SceneItem("Replay")["enabled"]);

                player.InputName = "Logo";
                // Both the Logo input and a path that doesn't exist must make the call return
                // false.
                Assert.False(await AnimationManager.Instance.HandleMediaPlayer(obs, player));
                player.InputName = "Replay";
                player.VideoFileName = videoFile + ".missing";
                Assert.False(await AnimationManager.Instance.HandleMediaPlayer(obs, player));
            }
            finally
            {
                File.Delete(videoFile);
            }
        }

        [Fact]
        public void GetSceneItemProperties_ReportsPixelSizesOrWhyNot()
        {
            var properties = AnimationManager.Instance.GetSceneItemProperties(obs, null, "Logo", out var errorMessage);

            Assert.Null(errorMessage);
            Assert.Equal(200d, properties.Single(p => p.PropertyName == AnimationProperties.HEIGHT).StartValue);
            Assert.Equal(400d, properties.Single(p => p.PropertyName == AnimationProperties.WIDTH).StartValue);

            // An empty source name, a hidden item and an item that isn't in the scene each give
            // null plus a message; the last one comes from a request that OBS refuses.
            Assert.Null(AnimationManager.Instance.GetSceneItemProperties(obs, "Scene", "", out errorMessage));
            Assert.Equal("Source Name is empty", errorMessage);
            Assert.Null(AnimationManager.Instance.GetSceneItemProperties(obs, "Scene", "Banner", out errorMessage));
            Assert.Equal("Source must be enabled (visible)", errorMessage);
            Assert.Null(AnimationManager.Instance.GetSceneItemProperties(obs, "Scene", "Nowhere", out errorMessage));
            Assert.StartsWith("ERROR:", errorMessage);
        }
    }
}
