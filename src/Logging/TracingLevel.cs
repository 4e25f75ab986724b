/*
 * Severity levels, which Logger.LogMessage prints by name.
 */
namespace LORDELIN.Shared.Logging
{
    public enum TracingLevel
    {
        DEBUG,
        INFO,
        WARN,
        ERROR
    }
}
