/*
 * Tray icon states; None is -1, so Count equals six.
 */
namespace EtiVo.Control
{
    enum TrayIcons
    {
        None = -1,  

        Running = 0,
        Stopped = 1,
        Loading1  = 2,
        Loading2  = 3,
        Loading3  = 4,
        Unknown = 5,
        Count
    }
}
