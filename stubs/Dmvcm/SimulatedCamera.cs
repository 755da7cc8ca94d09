// Stand-in for the camera hardware beneath the native camera SDK: two plain simulated GigE
// cameras, each with a small node map, synthetic Mono8 frames and a plug that tests can pull.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Threading;
using Jalmebex;
using Jalmebex.GenICam;

namespace Dmvcm
{
    /// <summary>
    /// The test hook of the stand-in: pulls a camera's plug (which tells every device object of it
    /// that the connection is lost) or puts it back.
    /// </summary>
    public static class SimulatedCameras
    {
        public static void SetPlugged(string mac, bool plugged)
        {
            Camera.All.First(c => c.Mac.Equals(PhysicalAddress.Parse(mac))).SetPlugged(plugged);
        }
    }

    internal static unsafe class Native
    {
        public static void* Handle(object o)
        {
            return (void*)GCHandle.ToIntPtr(GCHandle.Alloc(o));
        }

        public static T Target<T>(void* handle)
        {
            return (T)GCHandle.FromIntPtr((IntPtr)handle).Target;
        }

        public static void Free(void* handle)
        {
            GCHandle.FromIntPtr((IntPtr)handle).Free();
        }

        public static void Copy(string s, char* to, int size)
        {
            int n = Math.Min(s.Length, size - 1);
            for (int i = 0; i < n; i++) to[i] = s[i];
            to[n] = '\0';
        }
    }

    /// <summary>One device object that discovery handed out for a camera.</summary>
    internal sealed class Device
    {
        public readonly Camera Camera;
        public IntPtr Handle, OnImage, OnLost;

        public Device(Camera camera)
        {
            Camera = camera;
        }
    }

    internal sealed unsafe class Node
    {
        public const int Beginner = 0, Expert = 1, Guru = 2, Invisible = 3;
        public const int Linear = 0, HexNumber = 4;
        public const int NoIncrement = 0, FixedIncrement = 1;

        public readonly GenParameterType Type;
        public readonly string Name;
        public readonly int Visibility;
        public readonly Camera Camera;
        public readonly IntPtr Handle;
        public bool Available = true, Writable = true;
        public long Value, Min, Inc = 1, MaxLength;
        public Func<long> Max = () => long.MaxValue;
        public double Float, FloatMin, FloatMax;
        public string Text, Unit = "";
        public int Representation = Linear;
        public Node[] Children = new Node[0], Dependents = new Node[0];
        public Action Run;
        readonly List<IntPtr> callbacks = new List<IntPtr>();
        IntPtr text;

        public Node(Camera camera, GenParameterType type, string name, int visibility)
        {
            Camera = camera;
            Type = type;
            Name = name;
            Visibility = visibility;
            Handle = (IntPtr)Native.Handle(this);
        }

        public bool IsWritable { get { return Available && Writable && Camera.Plugged; } }

        public Node Entry { get { return Children.First(e => e.Value == Value); } }

        /// <summary>Hands out s as a native string that stays valid until this node hands out the next.</summary>
        public char* ToNative(string s)
        {
            lock (this)
            {
                Marshal.FreeHGlobal(text);
                text = Marshal.StringToHGlobalUni(s);
                return (char*)text;
            }
        }

        public void Register(IntPtr callback, bool add)
        {
            lock (callbacks)
            {
                if (add) callbacks.Add(callback); else callbacks.Remove(callback);
            }
        }

        /// <summary>Checks access and the value, changes it, then calls this node's and its dependents' callbacks.</summary>
        public void Set(bool valid, Action change)
        {
            if (!IsWritable) throw new InvalidOperationException(Name + " is not writable");
            if (!valid) throw new ArgumentOutOfRangeException(Name);
            change();
            foreach (var node in Dependents.Prepend(this)) node.Updated();
        }

        void Updated()
        {
            IntPtr[] targets;
            lock (callbacks) targets = callbacks.ToArray();
            var e = new ParameterUpdateEventArgs { Parameter = (IGenParameter*)Handle };
            foreach (var callback in targets)
                ((delegate* unmanaged[Cdecl]<void*, ParameterUpdateEventArgs*, void>)callback)((void*)Handle, &e);
        }

        public void FromString(string s)
        {
            switch (Type)
            {
                case GenParameterType.Integer:
                    long v = s.StartsWith("0x", StringComparison.OrdinalIgnoreCase)
                        ? long.Parse(s.Substring(2), NumberStyles.HexNumber) : long.Parse(s, CultureInfo.InvariantCulture);
                    Set(v >= Min && v <= Max() && (v - Min) % Inc == 0, () => Value = v);
                    break;
                case GenParameterType.Float:
                    double d = double.Parse(s, CultureInfo.InvariantCulture);
                    Set(d >= FloatMin && d <= FloatMax, () => Float = d);
                    break;
                case GenParameterType.Boolean:
                    bool b = bool.Parse(s);
                    Set(true, () => Value = b ? 1 : 0);
                    break;
                case GenParameterType.Enum:
                    var entry = Children.FirstOrDefault(e => e.Text == s);
                    Set(entry != null && entry.Available, () => Value = entry.Value);
                    break;
                case GenParameterType.String:
                    Set(s.Length <= MaxLength, () => Text = s);
                    break;
                default:
                    throw new InvalidOperationException(Name + " has no value");
            }
        }

        public override string ToString()
        {
            switch (Type)
            {
                case GenParameterType.Integer: return Value.ToString(CultureInfo.InvariantCulture);
                case GenParameterType.Float: return Float.ToString(CultureInfo.InvariantCulture);
                case GenParameterType.Boolean: return (Value != 0).ToString();
                case GenParameterType.Enum: return Entry.Text;
                case GenParameterType.String: return Text;
                default: return "";
            }
        }
    }

    internal sealed unsafe class Camera
    {
        const int SensorWidth = 640, SensorHeight = 480;

        /// <summary>
        /// In this stub, discovery always finds these same two cameras at fixed MAC and IP
        /// addresses, whatever is really connected.
        /// </summary>
        public static readonly Camera[] All =
        {
            new Camera("02-00-00-00-00-01", "192.168.0.11", "SIM0001", "left"),
            new Camera("02-00-00-00-00-02", "192.168.0.12", "SIM0002", "right")
        };

        public readonly PhysicalAddress Mac;
        public readonly IPAddress Ip;
        public readonly string Serial;
        public readonly IntPtr Handle;
        public bool Plugged = true;
        public Device Owner;
        public readonly List<Device> Devices = new List<Device>();
        /// <summary>The node map in its native order: every node but the enum entries.</summary>
        public readonly List<Node> Nodes = new List<Node>();
        readonly Node width, height, exposureTime, model, userId, mode;
        volatile bool streaming;
        Thread stream;

        Camera(string mac, string ip, string serial, string userName)
        {
            Mac = PhysicalAddress.Parse(mac);
            Ip = IPAddress.Parse(ip);
            Serial = serial;
            Handle = (IntPtr)Native.Handle(this);

            width = Add(GenParameterType.Integer, "Width", Node.Beginner, n => { n.Value = SensorWidth; n.Min = 8; n.Inc = 8; });
            height = Add(GenParameterType.Integer, "Height", Node.Beginner, n => { n.Value = SensorHeight; n.Min = 8; n.Inc = 8; n.Max = () => SensorHeight; });
            var offsetX = Add(GenParameterType.Integer, "OffsetX", Node.Expert, n => { n.Inc = 8; n.Max = () => SensorWidth - width.Value; n.Dependents = new[] { width }; });
            width.Max = () => SensorWidth - offsetX.Value;
            width.Dependents = new[] { offsetX };
            var pixelFormat = Add(GenParameterType.Enum, "PixelFormat", Node.Beginner, n => n.Value = 0x01080001);
            pixelFormat.Children = new[] { Entry(pixelFormat, "Mono8", 0x01080001, true), Entry(pixelFormat, "Mono16", 0x01100007, false) };
            var reverseX = Add(GenParameterType.Boolean, "ReverseX", Node.Expert, n => { });
            var imageFormat = Category("ImageFormatControl", Node.Beginner, width, height, offsetX, pixelFormat, reverseX);

            mode = Add(GenParameterType.Enum, "AcquisitionMode", Node.Beginner, n => { });
            mode.Children = new[] { Entry(mode, "Continuous", 0, true), Entry(mode, "SingleFrame", 1, true) };
            var start = Add(GenParameterType.Command, "AcquisitionStart", Node.Beginner, n => n.Run = Start);
            var stop = Add(GenParameterType.Command, "AcquisitionStop", Node.Beginner, n => n.Run = Stop);
            exposureTime = Add(GenParameterType.Float, "ExposureTime", Node.Beginner, n => { n.Float = 10000; n.FloatMin = 10; n.FloatMax = 1000000; n.Unit = "us"; });
            var gain = Add(GenParameterType.Float, "Gain", Node.Expert, n => { n.FloatMax = 24; n.Unit = "dB"; });
            var frameCount = Add(GenParameterType.Integer, "AcquisitionFrameCount", Node.Guru, n => { n.Value = 1; n.Min = 1; });
            var acquisition = Category("AcquisitionControl", Node.Beginner, mode, start, stop, exposureTime, gain, frameCount);

            model = Add(GenParameterType.String, "DeviceModelName", Node.Beginner, n => { n.Text = "SimCam 640"; n.MaxLength = 31; n.Writable = false; });
            userId = Add(GenParameterType.String, "DeviceUserID", Node.Beginner, n => { n.Text = userName; n.MaxLength = 16; });
            var device = Category("DeviceControl", Node.Beginner, model, userId);

            var address = BitConverter.ToUInt32(Ip.GetAddressBytes().Reverse().ToArray(), 0);
            var ipAddress = Add(GenParameterType.Integer, "GevCurrentIPAddress", Node.Guru, n => { n.Value = address; n.Max = () => uint.MaxValue; n.Representation = Node.HexNumber; n.Writable = false; });
            var mask = Add(GenParameterType.Integer, "GevCurrentSubnetMask", Node.Guru, n => { n.Value = 0xFFFFFF00; n.Max = () => uint.MaxValue; n.Representation = Node.HexNumber; n.Writable = false; });
            var packetSize = Add(GenParameterType.Integer, "GevSCPSPacketSize", Node.Invisible, n => { n.Value = 1500; n.Min = 576; n.Max = () => 9000; n.Unit = "B"; });
            var transport = Category("TransportLayerControl", Node.Guru, ipAddress, mask, packetSize);

            Category("Root", Node.Beginner, imageFormat, acquisition, device, transport);
        }

        Node Add(GenParameterType type, string name, int visibility, Action<Node> set)
        {
            var node = new Node(this, type, name, visibility);
            set(node);
            Nodes.Add(node);
            return node;
        }

        Node Entry(Node owner, string symbol, long value, bool available)
        {
            return new Node(this, GenParameterType.EnumEntry, owner.Name + "_" + symbol, Node.Beginner)
                { Text = symbol, Value = value, Available = available, Writable = false };
        }

        Node Category(string name, int visibility, params Node[] children)
        {
            return Add(GenParameterType.Category, name, visibility, n => { n.Children = children; n.Writable = false; });
        }

        public void Describe(CameraInfo* info)
        {
            Marshal.Copy(Mac.GetAddressBytes(), 0, (IntPtr)info->MAC, 6);
            Marshal.Copy(Ip.GetAddressBytes(), 0, (IntPtr)info->IP, 4);
            Native.Copy(model.Text, info->ModelName, 32);
            Native.Copy(Serial, info->SerialNumber, 32);
            Native.Copy(userId.Text, info->UserDefinedName, 32);
        }

        public void SetPlugged(bool plugged)
        {
            // Unplugging only clears this flag, stops streaming and calls each device's lost
            // callback; no real link is involved.
            Plugged = plugged;
            if (plugged) return;
            Stop();
            Device[] lost;
            lock (Devices) lost = Devices.ToArray();
            foreach (var device in lost)
                if (device.OnLost != IntPtr.Zero)
                    ((delegate* unmanaged[Cdecl]<void*, void>)device.OnLost)((void*)device.Handle);
        }

        public bool IsStreaming { get { return streaming; } }

        public void Start()
        {
            if (streaming) return;
            streaming = true;
            stream = new Thread(Stream) { IsBackground = true };
            stream.Start();
        }

        public void Stop()
        {
            streaming = false;
            var running = stream;
            if (running != null && running != Thread.CurrentThread) running.Join();
        }

        /// <summary>Sends a frame of the current size to the owner once per exposure time; in SingleFrame
        /// mode one frame, and then acquisition ends.</summary>
        void Stream()
        {
            for (int frame = 0; streaming; frame++)
            {
                int w = (int)width.Value, h = (int)height.Value;
                var pixels = new byte[w * h];
                for (int y = 0; y < h; y++)
                    for (int x = 0; x < w; x++)
                        pixels[y * w + x] = (byte)(x + y + frame);
                var owner = Owner;
                if (owner != null && owner.OnImage != IntPtr.Zero)
                    fixed (byte* buffer = pixels)
                    {
                        var image = new DmvcmImage { Width = w, Height = h, Buffer = buffer };
                        ((delegate* unmanaged[Cdecl]<void*, DmvcmImage*, void>)owner.OnImage)((void*)owner.Handle, &image);
                    }
                if (mode.Value == 1)
                {
                    streaming = false;
                    break;
                }
                Thread.Sleep((int)Math.Max(1, exposureTime.Float / 1000));
            }
        }
    }
}
