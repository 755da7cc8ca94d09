using DaldaRel;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace DeltaViewer.ViewModel
{
    /// <summary>
    /// One camera of the device list: opens and closes it, starts and stops acquisition, holds the
    /// latest frame and saves frames as the shared image save configuration says.
    /// </summary>
    class CameraDevice : ObservableObject, IDisposable
    {
        readonly CommonConfiguration configuration;
        BitmapSource image;
        int framesSinceSave;
        DateTime lastSaved;

        public CameraDevice(DmvcmDevice device, CommonConfiguration configuration)
        {
            this.Device = device;
            this.configuration = configuration;
            this.Device.OnImageAcquired += ImageAcquired;
        }

        public DmvcmDevice Device { get; }

        /// <summary>
        /// The parameter tree at the current visibility, built on each read; empty while the device
        /// is closed.
        /// </summary>
        public ObservableCollection<Node> Nodes
        {
            get
            {
                if (Device.Parameters == null) return new ObservableCollection<Node>();
                return new ObservableCollection<Node>(CategoryNode.EnumerateNodes(Device.Parameters.Categories["Root"], configuration.CurrentVisibility.ToGenVisibility()));
            }
        }

        public ICommand Open
        {
            get { return Warning("open", () => { Device.Open(); RaisePropertyChangedEvent("OpenClose"); }); }
        }

        /// <summary>
        /// Closing also ends acquisition, so both notices are raised.
        /// </summary>
        public ICommand Close
        {
            get { return Warning("close", () => { Device.Close(); RaisePropertyChangedEvent("OpenClose"); RaisePropertyChangedEvent("PlayStop"); }); }
        }

        /// <summary>
        /// Starts acquisition.
        /// </summary>
        public ICommand Resume
        {
            get { return Warning("play", () => { Device.AcquisitionStart(); RaisePropertyChangedEvent("PlayStop"); }); }
        }

        public ICommand Stop
        {
            get { return Warning("stop", () => { Device.AcquisitionStop(); RaisePropertyChangedEvent("PlayStop"); }); }
        }

        /// <summary>
        /// A command whose refused SDK call is shown as a warning, as the parameter nodes show theirs.
        /// </summary>
        ICommand Warning(string action, Action run)
        {
            return new DelegateCommand(() =>
            {
                try
                {
                    run();
                }
                catch (DmvcmException ex)
                {
                    Application.Current.Dispatcher.BeginInvoke(new Action(() => { throw new InvalidOperationException($"cannot {action} {this}: {ex.Message}") { Data = { { "Warn", null } } }; }));
                }
            });
        }

        /// <summary>
        /// The latest frame; null until the first one comes.
        /// </summary>
        public BitmapSource Image
        {
            get { return image; }
            private set { image = value; RaisePropertyChangedEvent(nameof(Image)); }
        }

        /// <summary>
        /// Writes the latest frame into the save directory, as PNG or, with MainWindow.SaveRaw, as its
        /// raw Mono8 bytes; false when no frame has come yet or the file cannot be written.
        /// </summary>
        public bool SaveImage()
        {
            var frame = Image;
            if (frame == null) return false;
            var path = Path.Combine(configuration.ImageSaveConfig.Directory, $"{Device.DeviceInfo.CameraInfo.SerialNumber}_{DateTime.Now:yyyyMMdd_HHmmss_fff}");
            try
            {
                if (MainWindow.SaveRaw)
                {
                    var bytes = new byte[frame.PixelWidth * frame.PixelHeight];
                    frame.CopyPixels(bytes, frame.PixelWidth, 0);
                    File.WriteAllBytes(path + ".raw", bytes);
                }
                else
                {
                    var encoder = new PngBitmapEncoder();
                    encoder.Frames.Add(BitmapFrame.Create(frame));
                    using (var stream = File.Create(path + ".png")) encoder.Save(stream);
                }
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Runs on the acquisition thread for every frame.
        /// </summary>
        private void ImageAcquired(object sender, ImageAcquiredEventArgs e)
        {
            var frame = BitmapSource.Create(e.Width, e.Height, 96, 96, PixelFormats.Gray8, null, e.Buffer, e.Width);
            // Frozen, so the view's thread can draw what this thread made.
            frame.Freeze();
            Image = frame;
            SaveAutomatically();
        }

        /// <summary>
        /// ByCount saves one frame every Parameter frames, ByTime the first frame once Parameter
        /// milliseconds have passed since the last save; Manual saves nothing here.
        /// </summary>
        private void SaveAutomatically()
        {
            var mode = configuration.ImageSaveConfig.SelectingMode as IntParamImageSaveModeItem;
            if (mode == null) return;
            if (mode.Item == ImageSaveMode.ByCount ? ++framesSinceSave < mode.Parameter : (DateTime.Now - lastSaved).TotalMilliseconds < mode.Parameter) return;
            framesSinceSave = 0;
            lastSaved = DateTime.Now;
            SaveImage();
        }

        public void Dispose()
        {
            Device.OnImageAcquired -= ImageAcquired;
            Device.Dispose();
        }

        /// <summary>
        /// The text of the device list.
        /// </summary>
        public override string ToString()
        {
            var info = Device.DeviceInfo.CameraInfo;
            return $"{info.UserDefinedName} - {info.ModelName} ({info.SerialNumber}, {info.IP})";
        }
    }
}
