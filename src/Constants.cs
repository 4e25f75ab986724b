/*
 * Holds the version string stamped into freshly created default user settings.
 */
namespace LORDELIN.Shared
{
    public static class Constants
    {
        public const string CURRENT_VERSION = "1.0";
    }
}
