// Replacement of the obs-websocket-dotnet client package, which no registry here serves: the
// members that LORDELIN.Shared calls, plus Connect, speaking obs-websocket 5 (RPC version 1) over
// System.Net.WebSockets.ClientWebSocket.
using Newtonsoft.Json.Linq;
using OBSWebsocketDotNet.Types;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace OBSWebsocketDotNet
{
    public class OBSWebsocket
    {
        private ClientWebSocket socket;
        private readonly SemaphoreSlim sendLock = new SemaphoreSlim(1, 1);
        private readonly ConcurrentDictionary<string, TaskCompletionSource<JObject>> pendingRequests = new ConcurrentDictionary<string, TaskCompletionSource<JObject>>();

        public bool IsConnected => socket != null && socket.State == WebSocketState.Open;

        /// <summary>
        /// Connects, identifies and returns once the server has answered Identify. Throws when it
        /// cannot connect or the server refuses. The password is not used: a server that asks for
        /// one is refused.
        /// </summary>
        public void Connect(string url, string password)
        {
            socket = new ClientWebSocket();
            socket.ConnectAsync(new Uri(url), CancellationToken.None).GetAwaiter().GetResult();

            var hello = ReceiveMessage().GetAwaiter().GetResult();
            if (hello?["d"]?["authentication"] != null)
            {
                throw new NotSupportedException("OBS asks for a password; this replacement does not authenticate");
            }
            SendMessage(new JObject { ["op"] = 1, ["d"] = new JObject { ["rpcVersion"] = 1 } }).GetAwaiter().GetResult();

            var identified = ReceiveMessage().GetAwaiter().GetResult();
            if (identified?["op"]?.Value<int>() != 2)
            {
                throw new InvalidOperationException("OBS did not identify the connection");
            }
            Task.Run(ReceiveLoop);
        }

        public void Disconnect()
        {
            socket?.CloseAsync(WebSocketCloseStatus.NormalClosure, null, CancellationToken.None).GetAwaiter().GetResult();
        }

        public string GetCurrentProgramScene()
        {
            return (string)SendRequest("GetCurrentProgramScene")["currentProgramSceneName"];
        }

        public int GetSceneItemId(string sceneName, string sourceName, int searchOffset)
        {
            return (int)SendRequest("GetSceneItemId", new JObject { ["sceneName"] = sceneName, ["sourceName"] = sourceName, ["searchOffset"] = searchOffset })["sceneItemId"];
        }

        public bool GetSceneItemEnabled(string sceneName, int sceneItemId)
        {
            return (bool)SendRequest("GetSceneItemEnabled", SceneItem(sceneName, sceneItemId))["sceneItemEnabled"];
        }

        public void SetSceneItemEnabled(string sceneName, int sceneItemId, bool sceneItemEnabled)
        {
            var requestData = SceneItem(sceneName, sceneItemId);
            requestData["sceneItemEnabled"] = sceneItemEnabled;
            SendRequest("SetSceneItemEnabled", requestData);
        }

        /// <summary>
        /// The response data as it comes: the transform is under "sceneItemTransform".
        /// </summary>
        public JObject GetSceneItemTransformRaw(string sceneName, int sceneItemId)
        {
            return SendRequest("GetSceneItemTransform", SceneItem(sceneName, sceneItemId));
        }

        public void SetSceneItemTransform(string sceneName, int sceneItemId, JObject sceneItemTransform)
        {
            var requestData = SceneItem(sceneName, sceneItemId);
            requestData["sceneItemTransform"] = sceneItemTransform;
            SendRequest("SetSceneItemTransform", requestData);
        }

        public void CreateSourceFilter(string sourceName, string filterName, string filterKind, JObject filterSettings)
        {
            SendRequest("CreateSourceFilter", new JObject { ["sourceName"] = sourceName, ["filterName"] = filterName, ["filterKind"] = filterKind, ["filterSettings"] = filterSettings });
        }

        /// <summary>
        /// Returns false rather than throwing when OBS refuses, e.g. for a filter that does not exist.
        /// </summary>
        public bool RemoveSourceFilter(string sourceName, string filterName)
        {
            try
            {
                SendRequest("RemoveSourceFilter", new JObject { ["sourceName"] = sourceName, ["filterName"] = filterName });
                return true;
            }
            catch (InvalidOperationException)
            {
                return false;
            }
        }

        public List<FilterSettings> GetSourceFilterList(string sourceName)
        {
            return SendRequest("GetSourceFilterList", new JObject { ["sourceName"] = sourceName })["filters"].ToObject<List<FilterSettings>>();
        }

        public void SetSourceFilterSettings(string sourceName, string filterName, JObject filterSettings, bool overlay)
        {
            SendRequest("SetSourceFilterSettings", new JObject { ["sourceName"] = sourceName, ["filterName"] = filterName, ["filterSettings"] = filterSettings, ["overlay"] = overlay });
        }

        public InputSettings GetInputSettings(string inputName)
        {
            var responseData = SendRequest("GetInputSettings", new JObject { ["inputName"] = inputName });
            return new InputSettings
            {
                InputName = inputName,
                InputKind = (string)responseData["inputKind"],
                Settings = (JObject)responseData["inputSettings"]
            };
        }

        public void SetInputSettings(string inputName, JObject inputSettings, bool overlay)
        {
            SendRequest("SetInputSettings", new JObject { ["inputName"] = inputName, ["inputSettings"] = inputSettings, ["overlay"] = overlay });
        }

        public void SetInputMute(string inputName, bool inputMuted)
        {
            SendRequest("SetInputMute", new JObject { ["inputName"] = inputName, ["inputMuted"] = inputMuted });
        }

        private static JObject SceneItem(string sceneName, int sceneItemId)
        {
            return new JObject { ["sceneName"] = sceneName, ["sceneItemId"] = sceneItemId };
        }

        /// <summary>
        /// Sends one request and waits for the response with the same requestId. Throws
        /// InvalidOperationException when OBS answers that the request failed.
        /// </summary>
        private JObject SendRequest(string requestType, JObject requestData = null)
        {
            var requestId = Guid.NewGuid().ToString();
            var response = new TaskCompletionSource<JObject>(TaskCreationOptions.RunContinuationsAsynchronously);
            pendingRequests[requestId] = response;
            var request = new JObject { ["requestType"] = requestType, ["requestId"] = requestId };
            if (requestData != null)
            {
                request["requestData"] = requestData;
            }

            try
            {
                SendMessage(new JObject { ["op"] = 6, ["d"] = request }).GetAwaiter().GetResult();
                // This waits with no time limit, whereas the library gives up on a response after
                // its WSTimeout.
                var data = response.Task.GetAwaiter().GetResult();
                var status = data["requestStatus"];
                if (!(bool)status["result"])
                {
                    // OBS's failure status becomes an InvalidOperationException here, where the
                    // library throws ErrorResponseException.
                    throw new InvalidOperationException($"{requestType} failed with code {status["code"]}: {status["comment"]}");
                }
                return data["responseData"] as JObject ?? new JObject();
            }
            finally
            {
                pendingRequests.TryRemove(requestId, out _);
            }
        }

        private async Task ReceiveLoop()
        {
            try
            {
                JObject message;
                while ((message = await ReceiveMessage()) != null)
                {
                    if (message["op"].Value<int>() == 7 && pendingRequests.TryGetValue((string)message["d"]["requestId"], out var response))
                    {
                        response.TrySetResult((JObject)message["d"]);
                    }
                }
            }
            catch (Exception)
            {
                // The connection is gone; the requests still waiting fail below.
            }

            foreach (var response in pendingRequests.Values)
            {
                response.TrySetException(new WebSocketException("The connection to OBS was closed"));
            }
        }

        private async Task SendMessage(JObject message)
        {
            var bytes = Encoding.UTF8.GetBytes(message.ToString(Newtonsoft.Json.Formatting.None));
            await sendLock.WaitAsync();
            try
            {
                await socket.SendAsync(new ArraySegment<byte>(bytes), WebSocketMessageType.Text, true, CancellationToken.None);
            }
            finally
            {
                sendLock.Release();
            }
        }

        /// <summary>
        /// Reads one whole text message; null once the server closes the connection.
        /// </summary>
        private async Task<JObject> ReceiveMessage()
        {
            var buffer = new byte[8192];
            using (var message = new MemoryStream())
            {
                WebSocketReceiveResult result;
                do
                {
                    result = await socket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
                    if (result.MessageType == WebSocketMessageType.Close)
                    {
                        return null;
                    }
                    message.Write(buffer, 0, result.Count);
                }
                while (!result.EndOfMessage);
                return JObject.Parse(Encoding.UTF8.GetString(message.ToArray()));
            }
        }
    }
}
