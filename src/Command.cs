/*
 * Numeric operation codes, stored as uint, for the analytics protocol.
 */
namespace AppAnalytics
{
    enum Command : uint
    {
        CheckIn = 0x1,
        WriteLog = 0x2,

        Connect = 0x100001,
        Disconnect = 0x100002,
        SendData = 0x100003,
        ReceiveData = 0x100004
    }
}
