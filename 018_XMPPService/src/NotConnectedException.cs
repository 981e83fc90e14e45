/*
 * A bare exception type that carries no message or data of its own.
 */
using System;

namespace XMPPService
{
    public class NotConnectedException : Exception
    {
        public NotConnectedException () {
        }
    }
}
