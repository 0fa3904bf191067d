using System.Net.Sockets;
using System.Web;
using System.Windows.Forms;

namespace EtiVo.Service.Api
{
    // The possible states of the service on the local machine.
    public enum ServiceStatus
    {
        /// <summary>
        /// The numbers are fixed so that the meaning of a state does not depend on the order of the
        /// members.
        /// </summary>
        Uninstalled = 0,

        Stopped = 1,

        Running = 2
    }
}
