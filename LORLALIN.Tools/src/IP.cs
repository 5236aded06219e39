using System.Linq;
using System.Net;
using System.Net.Sockets;

namespace LORLALIN.Tools
{
    public static class IP
    {
        /// <summary>
        /// The first IPv4 address that the host's own name resolves to.
        /// </summary>
        public static string GetLANv4()
        {
            return Dns.GetHostEntry(Dns.GetHostName()).AddressList.First(x => x.AddressFamily == AddressFamily.InterNetwork).ToString();
        }
    }
}
