// Part of the replacement of the obs-websocket-dotnet client package (see OBSWebsocket.cs).
using Newtonsoft.Json.Linq;

namespace OBSWebsocketDotNet.Types
{
    public class InputSettings
    {
        public string InputName { get; set; }
        public string InputKind { get; set; }
        public JObject Settings { get; set; }
    }
}
