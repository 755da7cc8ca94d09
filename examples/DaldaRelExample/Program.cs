/*
 * Drives the camera library from the console. DmvcmSystem owns discovery and the Device list, each
 * device exposes parameters by name and by category, and images arrive through OnImageAcquired.
 */
using System;
using System.Threading;
using DaldaRel;

// Finds the cameras, opens the first, prints its parameter tree with values, sets the width,
// acquires a few frames and prints their size.
class Program
{
    /// <summary>
    /// Recurses into subcategories, adding two spaces per level. A parameter that cannot be read
    /// shows a placeholder instead of its value.
    /// </summary>
    static void Print(IGenCategory category, string indent)
    {
        Console.WriteLine(indent + category.DisplayName);
        foreach (var parameter in category.Parameters.Values)
            Console.WriteLine(indent + "  " + parameter.DisplayName + " = " + (parameter.IsReadable ? parameter.ToString() : "(not readable)"));
        foreach (var sub in category.Categories.Values)
            Print(sub, indent + "  ");
    }

    static int Main()
    {
        using (var system = new DmvcmSystem())
        {
            system.DeviceFind();
            Console.WriteLine(system.Device.Count + " cameras found");
            // Exit code 1 means no camera was found.
            if (system.Device.Count == 0) return 1;
            foreach (var found in system.Device)
                Console.WriteLine("  " + found.DeviceInfo.CameraInfo.ModelName + " " + found.DeviceInfo.CameraInfo.MAC + " " + found.DeviceInfo.CameraInfo.IP);

            var camera = system.Device[0];
            camera.Open();
            Print(camera.Parameters.Categories["Root"], "");

            camera.Parameters["Width"].FromString("320");
            Console.WriteLine("Width set to " + camera.Parameters["Width"]);

            // Counts down three frames. Once the count reaches zero, later frames are ignored,
            // because Signal on a set CountdownEvent throws.
            var frames = new CountdownEvent(3);
            camera.OnImageAcquired += (sender, e) =>
            {
                if (frames.IsSet) return;
                Console.WriteLine("frame: " + e.Width + " x " + e.Height + ", " + e.Buffer.Length + " bytes");
                frames.Signal();
            };
            camera.AcquisitionStart();
            // Waits at most five seconds and goes on whether or not three frames came.
            frames.Wait(5000);
            camera.AcquisitionStop();
            // Devices are disposed inside the using block, before the system itself.
            foreach (var found in system.Device) found.Dispose();
        }
        return 0;
    }
}
