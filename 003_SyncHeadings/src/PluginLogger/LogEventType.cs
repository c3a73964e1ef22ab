/*
 * Lists the event categories that logging calls store in each entry's EventType property, mostly
 * as success and failure pairs.
 */
namespace PluginLogger
{
    public enum LogEventType
    {
        Information,
        Login,
        LoginFailed,
        ObjectUpdate,
        ObjectUpdateFailed,
        OperationCancelled,
        OperationFailed,
        OperationSuccess,
        ReadResource,
        ReadResourceFailed,
        ReadSetting,
        ReadSettingFailed,
    }
}
