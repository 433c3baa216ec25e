// Stand-in for the maker's networking library (RaltaLia.Net), written from its callers.
using System;

namespace RaltaLia.Net
{
    public static class LVTcpBase
    {
        /// <summary>The port of a URI such as tcp://localhost:9165/LVDacEmsAcq.rem.</summary>
        public static int ParseURIPort(string uri)
        {
            return new Uri(uri).Port;
        }
    }
}
