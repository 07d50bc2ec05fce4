/*
 * Holds a controller id string and an unsigned 32-bit portMap value.
 */
using System;

namespace Thunderbolt.Model
{
    public class NotSupportedNetworkProtocol
    {
        public string ControllerId { get; set; }
        public UInt32 portMap { get; set; }
    }
}
