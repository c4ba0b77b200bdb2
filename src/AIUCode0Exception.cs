using System;

namespace IXMENEX
{
    // Thrown when an AIU test start finds the unit's status still 0 (no handshake yet).
    class AIUCode0Exception : ApplicationException
    {
        public AIUCode0Exception() : base("AIU reported status 0 at test start.") { }
    }
}
