namespace DaldaRel {

    using System;
    using System.Runtime.InteropServices;

    unsafe public class DmvcmDevice : IDisposable {

        // Native code calls these through function pointers, so Cdecl must match its calls.
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        delegate void ImageDelegate(void* sender, Dmvcm.DmvcmImage* image);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        delegate void ConnectionLostDelegate(void* sender);

        // Fields
        Dmvcm.DmvcmDevice* ptr;
        // Kept alive for as long as native code holds their function pointers.
        ImageDelegate imageDelegate;
        ConnectionLostDelegate connectionLostDelegate;
        JalmebexGenCollection parameters;

        // Constructors
        public DmvcmDevice(Dmvcm.DmvcmDevice* _Device) {
            ptr = _Device;
            Dmvcm.CameraInfo info;
            Module1.bqk(ptr, &info);
            DeviceInfo = new DeviceInfo(new CameraInfo(&info));
            imageDelegate = RaiseImageAcquired;
            connectionLostDelegate = RaiseConnectionLost;
            Module1.bqr(ptr,
                (void*)Marshal.GetFunctionPointerForDelegate(imageDelegate),
                (void*)Marshal.GetFunctionPointerForDelegate(connectionLostDelegate));
        }

        // Events
        // Raised on the acquisition thread for every frame.
        public event EventHandler<ImageAcquiredEventArgs> OnImageAcquired;
        public event EventHandler<ConnectionLostEventArgs> OnConnectionLost;

        // Properties
        public DeviceInfo DeviceInfo { get; }

        // The parameters of the open device; null while it is closed.
        public IGenCollection Parameters {
            get {
                return parameters;
            }
        }

        public bool IsAcquiring {
            [return: MarshalAs(UnmanagedType.U1)]
            get {
                return Module1.bqq(ptr);
            }
        }

        // Methods
        public void Open() {
            DmvcmStatus.Check(Module1.bql(ptr));
            parameters = new JalmebexGenCollection(Module1.bqn(ptr));
        }

        // Stops acquisition and releases the parameters; closing a closed device does nothing.
        public void Close() {
            parameters?.Dispose();
            parameters = null;
            DmvcmStatus.Check(Module1.bqm(ptr));
        }

        public void AcquisitionStart() {
            DmvcmStatus.Check(Module1.bqo(ptr));
        }

        public void AcquisitionStop() {
            DmvcmStatus.Check(Module1.bqp(ptr));
        }

        void RaiseImageAcquired(void* sender, Dmvcm.DmvcmImage* image) {
            var buffer = new byte[image->Width * image->Height];
            Marshal.Copy((IntPtr)image->Buffer, buffer, 0, buffer.Length);
            OnImageAcquired?.Invoke(this, new ImageAcquiredEventArgs(image->Width, image->Height, buffer));
        }

        void RaiseConnectionLost(void* sender) {
            OnConnectionLost?.Invoke(this, new ConnectionLostEventArgs());
        }

        // A device nobody disposed is released here, so native code no longer calls its delegates.
        ~DmvcmDevice() {
            if (ptr != null) {
                Module1.bqs(ptr);
            }
        }

        public void Dispose() {
            if (ptr != null) {
                Close();
                Module1.bqs(ptr);
                ptr = null;
            }
            GC.SuppressFinalize(this);
        }
    }

}
