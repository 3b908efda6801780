namespace BraleVex.CommonLib
{
    /// <summary>
    /// 错误码. Each value is the number of its message key "Exception_&lt;value&gt;" in the
    /// localization resource, and is sent as it is to the monitor.
    /// </summary>
    public enum ErrorCodes
    {
        ClientNotFoundCanNotConnect = 30011,
        ProjectPathInvalid = 31000,
        ExecutorFileNotExist = 32001,
        WorkerNotActiveYet = 33001,
        DisconnectWithConsole = 33002,
        InvalidLicense = 33004,
        UnKnow = 33999,
    }
}
