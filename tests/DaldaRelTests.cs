/*
 * Runs the DaldaRel camera wrapper against simulated cameras. Each test gets a new DmvcmSystem:
 * the constructor runs discovery and opens the first device, Parameters reaches that device's
 * parameter collection, and Dispose frees every listed device before the system. The tests cover
 * discovery, the category tree, typed parameter writes and the writes that are refused, enum
 * entries, commands, update events, frame delivery, unplugging through Dmvcm.SimulatedCameras and
 * failed status codes. Tests that change the acquisition mode or the plug state put them back in
 * finally blocks.
 */
using System;
using System.Collections.Concurrent;
using DaldaRel;
using Xunit;

namespace Tests
{
    public class DaldaRelTests : IDisposable
    {
        private readonly DmvcmSystem system = new DmvcmSystem();
        private readonly DmvcmDevice camera;

        /// <summary>
        /// DeviceFind must run before Device is indexed. Only Device[0] is opened here. Device[1]
        /// stays closed unless a test opens it, and AFailedStatusThrowsItsCodeAndDescription
        /// depends on that.
        /// </summary>
        public DaldaRelTests()
        {
            system.DeviceFind();
            camera = system.Device[0];
            camera.Open();
        }

        public void Dispose()
        {
            // Only the devices in the current list are disposed, so a test that runs discovery
            // again must dispose the earlier objects itself.
            foreach (var device in system.Device) device.Dispose();
            system.Dispose();
        }

        /// <summary>
        /// Read from camera on each use rather than stored.
        /// </summary>
        private IGenCollection Parameters { get { return camera.Parameters; } }

        [Fact]
        public void DiscoveryFindsBothCamerasAsNewObjectsWithTheirInfo()
        {
            // The model name of the second camera must equal the DeviceModelName read from the
            // first, opened camera.
            Assert.Equal(2, system.Device.Count);
            var info = system.Device[1].DeviceInfo.CameraInfo;
            Assert.Equal("020000000002", info.MAC.ToString());
            Assert.Equal("192.168.0.12", info.IP.ToString());
            Assert.Equal("SIM0002", info.SerialNumber);
            Assert.Equal(Parameters.Strings["DeviceModelName"].Value, info.ModelName);

            // A second discovery builds new device objects instead of reusing the old ones, so the
            // old list is kept here and disposed by hand.
            var before = system.Device;
            system.DeviceFind();
            Assert.NotSame(before[1], system.Device[1]);
            foreach (var device in before) device.Dispose();
        }

        [Fact]
        public void TheTreeHangsUnderOneRootAndSharesTheCollectionsParameters()
        {
            // Root holds only subcategories. A parameter reached through a category is the same
            // object as the one reached through the flat collection or through a typed view such
            // as Enums.
            var root = Parameters.Categories["Root"];
            Assert.Empty(root.Parameters);
            var imageFormat = root.Categories["ImageFormatControl"];
            Assert.Same(Parameters["Width"], imageFormat.Parameters["Width"]);
            Assert.Same(Parameters.Enums["PixelFormat"], imageFormat.Parameters["PixelFormat"]);
        }

        [Fact]
        public void EachKindIsReadAndWrittenAndBadWritesAreRefused()
        {
            // Integer strings may be hexadecimal, so "0x100" gives 256. "6400" lies outside the
            // allowed range and throws, and the value stays at 256.
            var width = Parameters.Integers["Width"];
            width.FromString("320");
            Assert.Equal("320", width.ToString());
            width.FromString("0x100");
            Assert.Equal(256, width.ValueInt64);
            Assert.ThrowsAny<Exception>(() => width.FromString("6400"));
            Assert.Equal(256, width.ValueInt64);

            var exposure = Parameters.Floats["ExposureTime"];
            exposure.FromString("2500.5");
            Assert.Equal(2500.5, exposure.ValueDouble);
            Assert.Equal("us", exposure.Unit);

            var reverse = Parameters.Booleans["ReverseX"];
            reverse.Value = !reverse.Value;
            reverse.FromString("True");
            Assert.True(reverse.Value);

            var pixelFormat = Parameters.Enums["PixelFormat"];
            pixelFormat.ValueString = "Mono8";
            Assert.Equal("Mono8", pixelFormat.ToString());
            // Mono16 exists as a PixelFormat entry but is not available (see
            // EnumEntriesAreFoundByValue), so setting it throws.
            Assert.ThrowsAny<Exception>(() => pixelFormat.ValueString = "Mono16");

            var userId = Parameters.Strings["DeviceUserID"];
            userId.Value = "bench";
            Assert.Equal("bench", userId.Value);
            // DeviceModelName is read-only: IsWritable is false and a write throws.
            var model = Parameters.Strings["DeviceModelName"];
            Assert.False(model.IsWritable);
            Assert.ThrowsAny<Exception>(() => model.Value = "other");

            // Representation only changes how the integer is shown; ValueInt64 is still the plain
            // number.
            var ip = Parameters.Integers["GevCurrentIPAddress"];
            Assert.Equal(JalmebexGenRepresentation.HexNumber, ip.Representation);
            Assert.Equal(0xC0A8000B, ip.ValueInt64);
        }

        [Fact]
        public void EnumEntriesAreFoundByValue()
        {
            var pixelFormat = Parameters.Enums["PixelFormat"];
            var current = pixelFormat.GetEntryByValue(pixelFormat.ValueInt64);
            Assert.Equal(pixelFormat.ValueString, current.ValueString);
            Assert.True(current.IsAvailable);
            // An entry can be listed while its IsAvailable is false. A value with no entry throws
            // exactly Exception, because Assert.Throws does not accept subclasses.
            var mono16 = pixelFormat.GetEntryByValue(0x01100007L);
            Assert.Equal("Mono16", mono16.DisplayName);
            Assert.False(mono16.IsAvailable);
            Assert.Throws<Exception>(() => pixelFormat.GetEntryByValue(7L));
        }

        [Fact]
        public void CommandsStartAndStopAcquisition()
        {
            // The command works on the same acquisition state that camera.IsAcquiring reports, and
            // IsDone is already true when Execute returns.
            var start = Parameters.Commands["AcquisitionStart"];
            start.Execute();
            Assert.True(start.IsDone);
            Assert.True(camera.IsAcquiring);
            Parameters.Commands["AcquisitionStop"].Execute();
            Assert.False(camera.IsAcquiring);
        }

        [Fact]
        public void AWriteRaisesTheUpdateOfTheNodeItChangesUntilClose()
        {
            // OffsetX and Width are set first so that the test starts from a known window.
            var width = Parameters.Integers["Width"];
            var offsetX = Parameters.Integers["OffsetX"];
            offsetX.FromString("0");
            width.FromString("640");
            IParameter updated = null;
            offsetX.OnParameterUpdated += (s, e) => updated = e.Parameter;
            // Narrowing Width raises the update of OffsetX, whose range depends on Width. Width
            // 640 was accepted at offset 0, so shrinking it to 600 leaves an OffsetX maximum of
            // 640 - 600 = 40.
            width.FromString("600");
            Assert.Same(offsetX, updated);
            Assert.Equal(40, offsetX.Max);

            // The handler attached before Close is not called after the device is reopened, even
            // though Width changes the range of OffsetX again.
            updated = null;
            camera.Close();
            camera.Open();
            Parameters.Integers["Width"].FromString("640");
            Assert.Null(updated);
        }

        [Fact]
        public void AcquisitionDeliversChangingFramesOfTheSetSize()
        {
            // The window is set to 64 x 48 with a 1000 us exposure, and OffsetX 0 comes first so
            // the window starts at a known place.
            Parameters.Integers["OffsetX"].FromString("0");
            Parameters.Integers["Width"].FromString("64");
            Parameters.Integers["Height"].FromString("48");
            Parameters.Floats["ExposureTime"].FromString("1000");
            // BlockingCollection lets the test wait up to 5 seconds for each frame raised by
            // OnImageAcquired.
            var frames = new BlockingCollection<ImageAcquiredEventArgs>();
            camera.OnImageAcquired += (s, e) => frames.Add(e);
            camera.AcquisitionStart();
            Assert.True(frames.TryTake(out var first, 5000));
            Assert.True(frames.TryTake(out var second, 5000));
            camera.AcquisitionStop();
            Assert.False(camera.IsAcquiring);
            Assert.Equal(64, first.Width);
            Assert.Equal(48, first.Height);
            // A buffer of 64 * 48 = 3072 bytes holds one byte per pixel. Two frames in a row must
            // differ.
            Assert.Equal(64 * 48, first.Buffer.Length);
            Assert.NotEqual(first.Buffer, second.Buffer);
        }

        [Fact]
        public void SingleFrameModeDeliversOneFramePerStart()
        {
            var mode = Parameters.Enums["AcquisitionMode"];
            Parameters.Floats["ExposureTime"].FromString("1000");
            var frames = new BlockingCollection<ImageAcquiredEventArgs>();
            camera.OnImageAcquired += (s, e) => frames.Add(e);
            mode.ValueString = "SingleFrame";
            try
            {
                Assert.Equal("SingleFrame", mode.ValueString);
                camera.AcquisitionStart();
                Assert.True(frames.TryTake(out _, 5000));
                // No second frame arrives within 300 ms, because acquisition ends by itself after
                // one frame. The next AcquisitionStart gives another frame.
                Assert.False(frames.TryTake(out _, 300));
                Assert.False(camera.IsAcquiring);
                camera.AcquisitionStart();
                Assert.True(frames.TryTake(out _, 5000));
            }
            finally
            {
                // Stopping and going back to Continuous mode runs even when an assert fails.
                camera.AcquisitionStop();
                mode.ValueString = "Continuous";
            }
        }

        [Fact]
        public void UnplugRaisesConnectionLostAndTheInfoStaysReadable()
        {
            // The second camera is opened and acquiring before the simulator unplugs it by its
            // MAC.
            var other = system.Device[1];
            var mac = other.DeviceInfo.CameraInfo.MAC.ToString();
            object lost = null;
            other.OnConnectionLost += (s, e) => lost = s;
            other.Open();
            other.AcquisitionStart();
            Dmvcm.SimulatedCameras.SetPlugged(mac, false);
            try
            {
                // The handler is checked right after SetPlugged returns, so ConnectionLost has
                // been raised by then, with the device as sender. Acquisition has stopped, and the
                // stored info can still be read.
                Assert.Same(other, lost);
                Assert.False(other.IsAcquiring);
                Assert.Equal(mac, other.DeviceInfo.CameraInfo.MAC.ToString());
            }
            finally
            {
                // Plugging the camera back in restores the state of the static simulator for later
                // tests.
                Dmvcm.SimulatedCameras.SetPlugged(mac, true);
            }
        }

        [Fact]
        public void AFailedStatusThrowsItsCodeAndDescription()
        {
            // Device[1] is never opened, so AcquisitionStart fails with NotOpen. It is thrown as a
            // DmvcmException that carries this code and a non-empty message.
            var closed = system.Device[1];
            var failure = Assert.Throws<DmvcmException>(() => closed.AcquisitionStart());
            Assert.Equal(DmvcmStatusCode.NotOpen, failure.Code);
            Assert.NotEmpty(failure.Message);
        }
    }
}
