// Stand-in for OBS Studio, a host program that can't be had here. It renders nothing: it is a
// WebSocket server on 127.0.0.1 that speaks obs-websocket 5 (RPC version 1), keeps the scenes,
// scene items, filters and inputs of a JSON file in memory, answers the requests that
// LORDELIN.Shared sends from that state and prints one line for each request it receives.
// Usage: obs-studio [port (4455)] [scene file (scene.json beside the program)]
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace ObsStudio
{
    public class ObsStudioStandIn
    {
        private const int SUCCESS = 100;
        private const int UNKNOWN_REQUEST_TYPE = 204;
        private const int MISSING_REQUEST_FIELD = 300;
        private const int RESOURCE_NOT_FOUND = 600;
        private const int RESOURCE_ALREADY_EXISTS = 601;
        private static readonly string[] SETTABLE_TRANSFORM_FIELDS = { "positionX", "positionY", "rotation", "scaleX", "scaleY", "alignment", "boundsType", "boundsAlignment", "boundsWidth", "boundsHeight", "cropLeft", "cropRight", "cropTop", "cropBottom" };
        private static readonly JObject DEFAULT_TRANSFORM = new JObject
        {
            ["positionX"] = 0d, ["positionY"] = 0d, ["rotation"] = 0d, ["scaleX"] = 1d, ["scaleY"] = 1d,
            ["alignment"] = 5, ["boundsType"] = "OBS_BOUNDS_NONE", ["boundsAlignment"] = 0, ["boundsWidth"] = 0d, ["boundsHeight"] = 0d,
            ["cropLeft"] = 0, ["cropRight"] = 0, ["cropTop"] = 0, ["cropBottom"] = 0
        };

        private readonly HttpListener listener = new HttpListener();
        private readonly object stateLock = new object();

        /// <summary>
        /// The whole state: currentProgramScene, scenes (name: items), filters (source name:
        /// filters) and inputs (name: inputKind, inputSettings, muted).
        /// </summary>
        public JObject State { get; }

        public ObsStudioStandIn(string stateFile, int port)
        {
            State = JObject.Parse(File.ReadAllText(stateFile));
            foreach (var item in State["scenes"].Children<JProperty>().SelectMany(s => s.Value))
            {
                var transform = (JObject)DEFAULT_TRANSFORM.DeepClone();
                transform.Merge(item["transform"]);
                UpdateSize(transform);
                item["transform"] = transform;
            }
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Prefixes.Add($"http://localhost:{port}/");
        }

        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 4455;
            string stateFile = args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "scene.json");
            new ObsStudioStandIn(stateFile, port).Start();
            Console.WriteLine($"OBS Studio stand-in listening on ws://127.0.0.1:{port} with {stateFile}");
            Thread.Sleep(Timeout.Infinite);
        }

        public void Start()
        {
            listener.Start();
            Task.Run(AcceptConnections);
        }

        public void Stop()
        {
            listener.Close();
        }

        private async Task AcceptConnections()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync();
                }
                catch (Exception) when (!listener.IsListening)
                {
                    return;
                }

                if (!context.Request.IsWebSocketRequest)
                {
                    context.Response.StatusCode = 400;
                    context.Response.Close();
                    continue;
                }
                var webSocketContext = await context.AcceptWebSocketAsync(null);
                _ = Task.Run(() => Serve(webSocketContext.WebSocket));
            }
        }

        private async Task Serve(WebSocket socket)
        {
            try
            {
                // Hello never carries an authentication challenge, whereas OBS sends one when its
                // server has a password set.
                await Send(socket, 0, new JObject { ["obsWebSocketVersion"] = "5.0.0", ["rpcVersion"] = 1 });
                JObject message;
                while ((message = await Receive(socket)) != null)
                {
                    var data = (JObject)message["d"];
                    switch ((int)message["op"])
                    {
                        case 1:
                            // The Identify data is not checked at all, whereas OBS closes a
                            // connection that asks for an RPC version it doesn't support.
                            await Send(socket, 2, new JObject { ["negotiatedRpcVersion"] = 1 });
                            break;
                        case 6:
                            await Send(socket, 7, Answer(data));
                            break;
                    }
                }
            }
            catch (WebSocketException)
            {
                // The client went away.
            }
        }

        private JObject Answer(JObject request)
        {
            var requestType = (string)request["requestType"];
            var requestData = request["requestData"] as JObject ?? new JObject();
            Console.WriteLine($"{requestType} {requestData.ToString(Formatting.None)}");

            var response = new JObject { ["requestType"] = requestType, ["requestId"] = request["requestId"] };
            try
            {
                JObject responseData;
                lock (stateLock)
                {
                    responseData = Handle(requestType, requestData);
                }
                response["requestStatus"] = new JObject { ["result"] = true, ["code"] = SUCCESS };
                if (responseData != null)
                {
                    response["responseData"] = responseData;
                }
            }
            catch (RequestFailedException e)
            {
                response["requestStatus"] = new JObject { ["result"] = false, ["code"] = e.Code, ["comment"] = e.Message };
            }
            return response;
        }

        private JObject Handle(string requestType, JObject data)
        {
            switch (requestType)
            {
                case "GetCurrentProgramScene":
                    return new JObject { ["sceneName"] = State["currentProgramScene"], ["currentProgramSceneName"] = State["currentProgramScene"] };
                case "GetSceneItemId":
                    var sourceName = (string)Field(data, "sourceName");
                    // This takes the first item with that source name and ignores searchOffset,
                    // whereas OBS uses the offset to choose among items that share the same source
                    // name.
                    var sceneItem = Scene(data).FirstOrDefault(i => (string)i["sourceName"] == sourceName)
                        ?? throw new RequestFailedException(RESOURCE_NOT_FOUND, $"No scene items were found in the specified scene by that name or offset: {sourceName}");
                    return new JObject { ["sceneItemId"] = sceneItem["sceneItemId"] };
                case "GetSceneItemEnabled":
                    return new JObject { ["sceneItemEnabled"] = SceneItem(data)["enabled"] };
                case "SetSceneItemEnabled":
                    SceneItem(data)["enabled"] = (bool)Field(data, "sceneItemEnabled");
                    return null;
                case "GetSceneItemTransform":
                    return new JObject { ["sceneItemTransform"] = SceneItem(data)["transform"].DeepClone() };
                case "SetSceneItemTransform":
                    var transform = (JObject)SceneItem(data)["transform"];
                    foreach (var field in ((JObject)Field(data, "sceneItemTransform")).Properties().Where(p => SETTABLE_TRANSFORM_FIELDS.Contains(p.Name)))
                    {
                        transform[field.Name] = field.Name.StartsWith("crop") ? (int)(double)field.Value : field.Value;
                    }
                    UpdateSize(transform);
                    return null;
                case "CreateSourceFilter":
                    var filterName = (string)Field(data, "filterName");
                    var filters = Filters(data);
                    if (filters.Any(f => (string)f["filterName"] == filterName))
                    {
                        throw new RequestFailedException(RESOURCE_ALREADY_EXISTS, $"A filter already exists by that name: {filterName}");
                    }
                    filters.Add(new JObject
                    {
                        ["filterName"] = filterName,
                        ["filterKind"] = Field(data, "filterKind"),
                        ["filterEnabled"] = true,
                        ["filterSettings"] = data["filterSettings"] ?? new JObject()
                    });
                    return null;
                case "RemoveSourceFilter":
                    Filter(data).Remove();
                    return null;
                case "GetSourceFilterList":
                    var filterList = (JArray)Filters(data).DeepClone();
                    for (int filterIndex = 0; filterIndex < filterList.Count; filterIndex++)
                    {
                        filterList[filterIndex]["filterIndex"] = filterIndex;
                    }
                    return new JObject { ["filters"] = filterList };
                case "SetSourceFilterSettings":
                    SetSettings(Filter(data), "filterSettings", data);
                    return null;
                case "GetInputSettings":
                    var input = Input(data);
                    return new JObject { ["inputSettings"] = input["inputSettings"].DeepClone(), ["inputKind"] = input["inputKind"] };
                case "SetInputSettings":
                    SetSettings(Input(data), "inputSettings", data);
                    return null;
                case "SetInputMute":
                    Input(data)["muted"] = (bool)Field(data, "inputMuted");
                    return null;
                default:
                    throw new RequestFailedException(UNKNOWN_REQUEST_TYPE, $"Your request type is not valid: {requestType}");
            }
        }

        private static void UpdateSize(JObject transform)
        {
            transform["width"] = (double)transform["sourceWidth"] * (double)transform["scaleX"];
            transform["height"] = (double)transform["sourceHeight"] * (double)transform["scaleY"];
        }

        /// <summary>
        /// overlay true lays the given settings over the stored ones; false replaces them.
        /// </summary>
        private static void SetSettings(JToken owner, string settingsKey, JObject data)
        {
            var settings = (JObject)Field(data, settingsKey).DeepClone();
            if ((bool?)data["overlay"] ?? true)
            {
                ((JObject)owner[settingsKey]).Merge(settings);
            }
            else
            {
                owner[settingsKey] = settings;
            }
        }

        private static JToken Field(JObject data, string name)
        {
            return data[name] ?? throw new RequestFailedException(MISSING_REQUEST_FIELD, $"Your request is missing the field {name}");
        }

        private JArray Scene(JObject data)
        {
            var sceneName = (string)Field(data, "sceneName");
            return State["scenes"][sceneName] as JArray ?? throw new RequestFailedException(RESOURCE_NOT_FOUND, $"No source was found by the name of {sceneName}");
        }

        private JToken SceneItem(JObject data)
        {
            var sceneItemId = (int)Field(data, "sceneItemId");
            return Scene(data).FirstOrDefault(i => (int)i["sceneItemId"] == sceneItemId)
                ?? throw new RequestFailedException(RESOURCE_NOT_FOUND, $"No scene items were found in scene {data["sceneName"]} with the ID {sceneItemId}");
        }

        private JToken Input(JObject data)
        {
            var inputName = (string)Field(data, "inputName");
            return State["inputs"][inputName] ?? throw new RequestFailedException(RESOURCE_NOT_FOUND, $"No source was found by the name of {inputName}");
        }

        /// <summary>
        /// The filters of a source, which is an input or a scene.
        /// </summary>
        private JArray Filters(JObject data)
        {
            var sourceName = (string)Field(data, "sourceName");
            if (State["inputs"][sourceName] == null && State["scenes"][sourceName] == null)
            {
                throw new RequestFailedException(RESOURCE_NOT_FOUND, $"No source was found by the name of {sourceName}");
            }
            var filters = (JObject)State["filters"];
            return (JArray)(filters[sourceName] ?? (filters[sourceName] = new JArray()));
        }

        private JToken Filter(JObject data)
        {
            var filterName = (string)Field(data, "filterName");
            return Filters(data).FirstOrDefault(f => (string)f["filterName"] == filterName)
                ?? throw new RequestFailedException(RESOURCE_NOT_FOUND, $"No filter was found in the source {data["sourceName"]} with that name: {filterName}");
        }

        private static async Task Send(WebSocket socket, int op, JObject data)
        {
            var message = new JObject { ["op"] = op, ["d"] = data };
            await socket.SendAsync(Encoding.UTF8.GetBytes(message.ToString(Formatting.None)), WebSocketMessageType.Text, true, CancellationToken.None);
        }

        /// <summary>
        /// Reads one whole text message; null once the client closes the connection.
        /// </summary>
        private static async Task<JObject> Receive(WebSocket socket)
        {
            var buffer = new byte[8192];
            using var message = new MemoryStream();
            WebSocketReceiveResult result;
            do
            {
                result = await socket.ReceiveAsync(buffer, CancellationToken.None);
                if (result.MessageType == WebSocketMessageType.Close)
                {
                    await socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, null, CancellationToken.None);
                    return null;
                }
                message.Write(buffer, 0, result.Count);
            }
            while (!result.EndOfMessage);
            return JObject.Parse(Encoding.UTF8.GetString(message.ToArray()));
        }

        private class RequestFailedException : Exception
        {
            public int Code { get; }

            public RequestFailedException(int code, string comment) : base(comment)
            {
                Code = code;
            }
        }
    }
}
