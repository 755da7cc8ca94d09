/*
 * Turns a native camera record from discovery into managed values: the hardware and IPv4 addresses
 * are copied out as bytes and the names as strings, so nothing points back into native memory.
 */
namespace DaldaRel {

    using System.Net;
    using System.Net.NetworkInformation;
    using System.Runtime.InteropServices;

    // What discovery learnt of a device, copied so that it stays readable after the connection is lost.
    public class DeviceInfo {

        public DeviceInfo(CameraInfo cameraInfo) {
            CameraInfo = cameraInfo;
        }

        public CameraInfo CameraInfo { get; }
    }

    unsafe public class CameraInfo {

        public CameraInfo(Dmvcm.CameraInfo* info) {
            // Six bytes make the hardware address and four make an IPv4 address; each name is read
            // up to its terminating null character.
            var mac = new byte[6];
            var ip = new byte[4];
            Marshal.Copy((System.IntPtr)info->MAC, mac, 0, mac.Length);
            Marshal.Copy((System.IntPtr)info->IP, ip, 0, ip.Length);
            MAC = new PhysicalAddress(mac);
            IP = new IPAddress(ip);
            ModelName = new string(info->ModelName);
            SerialNumber = new string(info->SerialNumber);
            UserDefinedName = new string(info->UserDefinedName);
        }

        public PhysicalAddress MAC { get; }
        public IPAddress IP { get; }
        public string ModelName { get; }
        public string SerialNumber { get; }
        public string UserDefinedName { get; }
    }

}
