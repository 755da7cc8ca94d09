// Stand-in for the native camera SDK's flat functions beneath DaldaRel: statuses (bhm to
// bhr, brt) and the system and device calls (bqg to bqs), run on the simulated cameras.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Dmvcm;

public static unsafe partial class Module1
{
    // Status codes: success, pending, then the failures.
    const int Success = 0, Pending = 1, NotConnected = 2, NotOpen = 3;

    static DmvcmStatus* Status(int code, string description)
    {
        var status = (DmvcmStatus*)Marshal.AllocHGlobal(sizeof(DmvcmStatus));
        status->Code = code;
        status->Description.Chars = (char*)Marshal.StringToHGlobalUni(description);
        return status;
    }

    /// <summary>The status's code.</summary>
    public static void* bhm(DmvcmStatus* status)
    {
        return &status->Code;
    }

    /// <summary>Releases a status.</summary>
    public static void bhn(DmvcmStatus* status)
    {
        Marshal.FreeHGlobal((IntPtr)status->Description.Chars);
        Marshal.FreeHGlobal((IntPtr)status);
    }

    /// <summary>The status's description.</summary>
    public static void* bho(DmvcmStatus* status)
    {
        return &status->Description;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public static bool bhp(DmvcmStatus* status)
    {
        return status->Code == Success;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public static bool bhq(DmvcmStatus* status)
    {
        return status->Code > Pending;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public static bool bhr(DmvcmStatus* status)
    {
        return status->Code == Pending;
    }

    /// <summary>The characters of a native string.</summary>
    public static char* brt(readonly_string* s)
    {
        return s->Chars;
    }

    /// <summary>Creates a system.</summary>
    public static DmvcmSystem* bqg()
    {
        return (DmvcmSystem*)Native.Handle(new List<Camera>());
    }

    /// <summary>Searches the network; returns how many cameras answered.</summary>
    public static int bqh(DmvcmSystem* system)
    {
        var found = Native.Target<List<Camera>>(system);
        found.Clear();
        found.AddRange(Camera.All.Where(c => c.Plugged));
        return found.Count;
    }

    /// <summary>A new device object for the index-th camera found.</summary>
    public static DmvcmDevice* bqi(DmvcmSystem* system, int index)
    {
        var device = new Device(Native.Target<List<Camera>>(system)[index]);
        device.Handle = (IntPtr)Native.Handle(device);
        lock (device.Camera.Devices) device.Camera.Devices.Add(device);
        return (DmvcmDevice*)device.Handle;
    }

    /// <summary>Releases a system.</summary>
    public static void bqj(DmvcmSystem* system)
    {
        Native.Free(system);
    }

    /// <summary>Fills in what discovery learnt of the device's camera.</summary>
    public static void bqk(DmvcmDevice* device, CameraInfo* info)
    {
        Native.Target<Device>(device).Camera.Describe(info);
    }

    /// <summary>Opens the device.</summary>
    public static DmvcmStatus* bql(DmvcmDevice* device)
    {
        var d = Native.Target<Device>(device);
        if (!d.Camera.Plugged) return Status(NotConnected, "the camera does not answer");
        d.Camera.Owner = d;
        return Status(Success, "");
    }

    /// <summary>Closes the device; closing a closed device does nothing.</summary>
    public static DmvcmStatus* bqm(DmvcmDevice* device)
    {
        var d = Native.Target<Device>(device);
        if (d.Camera.Owner == d)
        {
            d.Camera.Stop();
            d.Camera.Owner = null;
        }
        return Status(Success, "");
    }

    /// <summary>The node map of the open device's camera.</summary>
    public static Jalmebex.GenICam.IGenCollection* bqn(DmvcmDevice* device)
    {
        return (Jalmebex.GenICam.IGenCollection*)Native.Target<Device>(device).Camera.Handle;
    }

    /// <summary>Starts acquisition.</summary>
    public static DmvcmStatus* bqo(DmvcmDevice* device)
    {
        var d = Native.Target<Device>(device);
        if (!d.Camera.Plugged) return Status(NotConnected, "the camera does not answer");
        if (d.Camera.Owner != d) return Status(NotOpen, "the device is not open");
        d.Camera.Start();
        return Status(Success, "");
    }

    /// <summary>Stops acquisition.</summary>
    public static DmvcmStatus* bqp(DmvcmDevice* device)
    {
        var d = Native.Target<Device>(device);
        if (d.Camera.Owner != d) return Status(NotOpen, "the device is not open");
        d.Camera.Stop();
        return Status(Success, "");
    }

    /// <summary>Whether the device's camera is sending frames to it.</summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public static bool bqq(DmvcmDevice* device)
    {
        var d = Native.Target<Device>(device);
        return d.Camera.Owner == d && d.Camera.IsStreaming;
    }

    /// <summary>Registers the device's frame and connection-lost callbacks.</summary>
    public static void bqr(DmvcmDevice* device, void* onImage, void* onLost)
    {
        var d = Native.Target<Device>(device);
        d.OnImage = (IntPtr)onImage;
        d.OnLost = (IntPtr)onLost;
    }

    /// <summary>Releases a device object, closing it first.</summary>
    public static void bqs(DmvcmDevice* device)
    {
        var d = Native.Target<Device>(device);
        bhn(bqm(device));
        lock (d.Camera.Devices) d.Camera.Devices.Remove(d);
        Native.Free(device);
    }
}
