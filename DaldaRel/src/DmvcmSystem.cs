namespace DaldaRel {

    using System;
    using System.Collections.Generic;

    unsafe public class DmvcmSystem : IDisposable {

        // Fields
        Dmvcm.DmvcmSystem* ptr = Module1.bqg();
        List<DmvcmDevice> devices = new List<DmvcmDevice>();

        // Properties
        // The cameras the last DeviceFind found.
        public List<DmvcmDevice> Device {
            get {
                return devices;
            }
        }

        // Methods
        // Searches again and makes a new device object for every camera that answers; the objects
        // found before are left to whoever holds them.
        public void DeviceFind() {
            var found = new List<DmvcmDevice>();
            int count = Module1.bqh(ptr);
            for (int i = 0; i < count; i++) {
                found.Add(new DmvcmDevice(Module1.bqi(ptr, i)));
            }
            devices = found;
        }

        public void Dispose() {
            if (ptr != null) {
                Module1.bqj(ptr);
                ptr = null;
            }
        }
    }

}
