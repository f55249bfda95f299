// Stand-in for the dongle vendor's .NET wrapper (Superpro), a driver for a hardware key that can't
// be had here: only the members the Sentinel provider calls. The driver starts, but no key is ever
// attached, so every call that needs a key answers with a non-zero status and leaves its outputs
// untouched. It never reports a key.
namespace Dranoro.Supervisor.Core.Licensing.Sentinel.SuperPro
{
    public class Superpro
    {
        public const ushort SPRO_APIPACKET_SIZE = 1024;

        private const ushort Success = 0;
        private const ushort NoKeyAttached = 1;

        public ushort RNBOsproFormatPacket(ushort packetSize)
        {
            return Success;
        }

        public ushort RNBOsproInitialize()
        {
            return Success;
        }

        public ushort RNBOsproSetContactServer(string serverName)
        {
            return Success;
        }

        public ushort RNBOsproFindFirstUnit(ushort developerId)
        {
            return NoKeyAttached;
        }

        public ushort RNBOsproRead(ushort address, ref ushort data)
        {
            return NoKeyAttached;
        }

        public ushort RNBOsproQuery(ushort address, byte[] query, byte[] response, ref uint response32, ushort length)
        {
            return NoKeyAttached;
        }

        public ushort RNBOsproGetKeyInfoEx(ushort developerId, ushort keyClass, ushort keyIndex, byte[] info, ushort infoLength)
        {
            return NoKeyAttached;
        }

        public class NSPRO_MONITOR_INFO_EX
        {
            public int size;
            public KeyMonitorInfo sproKeyMonitorInfo = new KeyMonitorInfo();

            public void GetKeyInfo(byte[] info)
            {
            }

            public class KeyMonitorInfo
            {
                public uint serialNum;
            }
        }
    }
}
