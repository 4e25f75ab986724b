// Part of the replacement of the obs-websocket-dotnet client package (see OBSWebsocket.cs).
namespace OBSWebsocketDotNet.Types
{
    /// <summary>
    /// Bounds types of a scene item; each name is the text OBS uses for it.
    /// </summary>
    public enum SceneItemBoundsType
    {
        OBS_BOUNDS_MAX_ONLY
    }
}
