/*
 * Link and device session states; numbers are explicit and not consecutive, e.g. sendingFirmware
 * 10, demoMode 99.
 */
namespace LanreTra.UserData
{
    public enum SessionState
    {
        noLink = 0,
        noDevice = 1,
        idle = 2,
        reqSettings = 3,
        sendingSettings = 4,
        reqLog = 5,
        clearingLoggedData = 6,
        sendingFirmware = 10,
        fileOp = 30,
        updatingLink = 50,
        demoMode = 99
    }
}
