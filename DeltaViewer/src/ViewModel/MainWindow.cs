/*
 * This view model lists the connected cameras, tracks which one is selected and exposes that
 * camera's Nodes for binding. UpdateDevices runs from the constructor, from the DeviceFind command
 * and from the reconnect loop. It asks the DmvcmSystem to search again, disposes the old wrappers
 * and builds a fresh CameraDevice for each camera, all sharing one CommonConfiguration. Change
 * events from each camera are passed on as Nodes or IsNotAcquiring changes. When a connection
 * drops, the camera is either removed on the UI thread or, in an AutoReconnect process, searched
 * for again by MAC until it reopens.
 */
using DaldaRel;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Input;

namespace DeltaViewer.ViewModel
{
    class MainWindow : ObservableObject, IDisposable
    {
        /// <summary>
        /// Static, so every instance reads the same flag, but only the instance whose SaveRawImage
        /// setter ran raises the change.
        /// </summary>
        public static bool SaveRaw = false;
        /// <summary>
        /// Read once from the process name when the instance is created.
        /// </summary>
        public bool IsTestApplication { get; } = Process.GetCurrentProcess().ProcessName.Contains("IoTester");
        public bool SaveRawImage { get { return SaveRaw; } set { SaveRaw = value; RaisePropertyChangedEvent("SaveRawImage"); } }
        public IEnumerable<ParameterVisibility> Visibilities
        {
            // Enum.GetValues lists values by underlying value, so Skip(1) leaves out the lowest
            // one.
            get { return Enum.GetValues(typeof(ParameterVisibility)).Cast<ParameterVisibility>().Skip(1); }
        }
        public ParameterVisibility CurrentVisibility
        {
            get { return commonConfiguration.CurrentVisibility; }
            // Only Nodes is raised, not CurrentVisibility, so views bound to the node list re-read
            // it after the setting changes.
            set { commonConfiguration.CurrentVisibility = value; RaisePropertyChangedEvent("Nodes"); }
        }
        /// <summary>
        /// Null while no device is selected, for example when no camera was found.
        /// </summary>
        public ObservableCollection<Node> Nodes { get { return SelectingDevice?.Nodes; } }
        private ObservableCollection<CameraDevice> devices;
        public ObservableCollection<CameraDevice> Devices
        {
            get { return devices; }
            private
            set
            {
                devices = value;
                RaisePropertyChangedEvent("Devices");
            }
        }
        DmvcmSystem cameraSystem = new DmvcmSystem();
        CameraDevice selectingDevice;
        public CameraDevice SelectingDevice
        {
            get { return selectingDevice; }
            set
            {
                selectingDevice = value;
                RaisePropertyChangedEvent("SelectingDevice");
                // Nodes is derived from the selection, so it must be raised as well.
                RaisePropertyChangedEvent("Nodes");
            }
        }

        public bool IsNotAcquiring
        {
            get
            {
                // Returns true for an empty list and false as soon as any camera reports that it
                // is acquiring.
                foreach (var device in Devices) if (device.Device.IsAcquiring) return false;
                return true;
            }
        }

        CommonConfiguration commonConfiguration = new CommonConfiguration();

        public delegate void OpenImageSaveConfigWindowHandler(ImageSaveConfigData viewModel);
        OpenImageSaveConfigWindowHandler openImageSaveConfigWindow;
        EventHandler imageSaved;

        /// <summary>
        /// Discovery runs here, so Devices is filled and the first camera selected before the
        /// window binds.
        /// </summary>
        public MainWindow(OpenImageSaveConfigWindowHandler openImageSaveConfigWindow, EventHandler imageSaved) : base()
        {
            this.openImageSaveConfigWindow = openImageSaveConfigWindow;
            this.imageSaved = imageSaved;
            UpdateDevices();
        }

        /// <summary>
        /// Static and read once per process; it picks which branch ConnectionLost takes.
        /// </summary>
        public static bool WillAutoReconnect { get; } = Process.GetCurrentProcess().ProcessName.Contains("AutoReconnect");

        public ICommand DeviceFind
        {
            get
            {
                // Each read builds a new command object.
                return new DelegateCommand(UpdateDevices);
            }
        }

        /// <summary>
        /// True only while the shared save config is in Manual mode.
        /// </summary>
        public bool Savable { get { return commonConfiguration.ImageSaveConfig.SelectingMode.Item == ImageSaveMode.Manual; } }

        public virtual ICommand SaveImage
        {
            get
            {
                // The imageSaved callback runs only if a camera is selected and its SaveImage
                // returned true.
                return new DelegateCommand(() => { if (SelectingDevice != null && SelectingDevice.SaveImage()) imageSaved(this, EventArgs.Empty); });
            }
        }

        public ICommand ImageSaveConfig
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    openImageSaveConfigWindow(commonConfiguration.ImageSaveConfig);
                    // Raised after the callback returns, so bindings re-read a save mode that the
                    // config window may have changed.
                    RaisePropertyChangedEvent("Savable");
                });
            }
        }

        #region IDisposable Support
        private bool disposedValue = false; // 重複する呼び出しを検出するには

        /// <summary>
        /// With disposing true, the camera wrappers are disposed before the system that found them;
        /// the finalizer path only sets the flag.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    foreach (var device in Devices) device.Dispose();
                    cameraSystem.Dispose();
                }

                disposedValue = true;
            }
        }

        // Finalizer をオーバーライドします。
        ~MainWindow()
        {
            // このコードを変更しないでください。クリーンアップ コードを上の Dispose(bool disposing) に記述します。
            Dispose(false);
        }

        // このコードは、破棄可能なパターンを正しく実装できるように追加されました。
        public void Dispose()
        {
            // このコードを変更しないでください。クリーンアップ コードを上の Dispose(bool disposing) に記述します。
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion

        /// <summary>
        /// Clearing the selection first raises Nodes, so bindings let go of the old camera's nodes
        /// before its wrapper is disposed.
        /// </summary>
        void UpdateDevices()
        {
            SelectingDevice = null;

            cameraSystem.DeviceFind();

            if (Devices != null)
            {
                foreach (var device in Devices)
                {
                    device.Dispose();
                }
            }
            // The whole collection is replaced rather than cleared, so the setter raises Devices.
            Devices = new ObservableCollection<CameraDevice>();
            foreach (var device in cameraSystem.Device)
            {
                var camera = new CameraDevice(device, commonConfiguration);
                Devices.Add(camera);
                device.OnConnectionLost += ConnectionLost;
                camera.PropertyChanged += CameraPropertyChanged;
            }
            // With three cameras found, Devices[0] becomes selected; with none, SelectingDevice
            // stays null and Nodes is null.
            if (Devices.Count > 0) SelectingDevice = Devices[0];
        }

        private void CameraPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                // Opening or closing a camera changes both its node list and whether it can be
                // acquiring.
                case "OpenClose":
                    RaisePropertyChangedEvent("Nodes");
                    RaisePropertyChangedEvent("IsNotAcquiring");
                    break;
                case "PlayStop":
                    RaisePropertyChangedEvent("IsNotAcquiring");
                    break;
            }
        }

        void ConnectionLost(object sender, ConnectionLostEventArgs e)
        {
            // Without auto-reconnect, the lost camera is dropped from the list.
            if (!WillAutoReconnect)
            {
                foreach (var device in Devices)
                    if (device.Device == (sender as DmvcmDevice))
                    {
                        // With no application left, no dispatcher exists to run the removal, so it
                        // returns.
                        var app = Application.Current; if (app == null) return;
                        app.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            // Disposed here, since MainWindow.Dispose sees only the listed devices.
                            Devices.Remove(device);
                            device.Dispose();
                            RaisePropertyChangedEvent("Devices");
                            RaisePropertyChangedEvent("IsNotAcquiring");
                        }));
                        // The removal runs later on the dispatcher, so this loop never changes
                        // Devices while enumerating it.
                        break;
                    }
            }
            else
            {
                // The MAC is taken as a string now, because UpdateDevices replaces every wrapper,
                // so later attempts can match the camera only by comparing this string.
                var lostMac = (sender as DmvcmDevice).DeviceInfo.CameraInfo.MAC.ToString();
                System.Threading.Tasks.Task.Run(() =>
                {
                    // Waits 23 seconds on a worker thread before the first attempt. The retry loop
                    // stays on this thread and marshals each attempt to the UI thread, where
                    // Devices is rebound, so the window keeps answering between attempts.
                    System.Threading.Thread.Sleep(23000);
                    // Appends to connection_lost.txt in the working directory, writing one
                    // timestamp per lost connection.
                    using (StreamWriter writer = new StreamWriter("connection_lost.txt", true))
                    {
                        writer.WriteLine(DateTime.Now);
                        writer.Flush();
                        // Repeats every 2 seconds until a camera with the same MAC is found and
                        // opened, or no application is left; any exception just starts the next
                        // attempt.
                        while (true)
                        {
                            writer.WriteLine("try update devices");
                            writer.Flush();
                            // Invoke blocks this worker until the delegate has run on the UI
                            // thread; the result is null when Application.Current is null.
                            var opened = Application.Current?.Dispatcher.Invoke(new Func<string, bool>((mac) =>
                            {
                                try
                                {
                                    UpdateDevices();
                                    var device = Devices.Where((dev) => { return dev.Device.DeviceInfo.CameraInfo.MAC.ToString() == mac; }).FirstOrDefault();
                                    if (device != null)
                                    {
                                        SelectingDevice = device;
                                        // If Open throws, the outer catch returns false and the
                                        // loop tries again; a failing Resume is ignored and still
                                        // counts as reopened.
                                        device.Open.Execute(null);
                                        try
                                        {
                                            device.Resume.Execute(null);
                                        }
                                        catch (Exception)
                                        {
                                        }
                                        return true;
                                    }
                                }
                                catch (Exception)
                                {
                                }
                                return false;
                            }), lostMac);
                            // Trace: true breaks, null breaks, and only false sleeps 2 seconds and
                            // retries.
                            if (!(opened is false)) break;
                            System.Threading.Thread.Sleep(2000);
                        }
                    }
                });
            }
        }
    }
}
