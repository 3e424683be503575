using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using PCB_Client.Helpers;
using Xunit;

namespace PCB_Client.Tests
{
    /// <summary>
    /// Jobs 1-14, 41 and 48 through NetClientAccessor, created and called as RealTimeViewModel
    /// does, and CamSearchHelper, against the camera stand-ins (stubs/native).
    /// </summary>
    [Collection("camera")]
    public class DeviceTests : IDisposable
    {
        /// <summary>
        /// The accessor is given this object, so changing Url later, as
        /// NoCameraAnswersAnotherAddress does, changes the address StartIrVideo is expected to use.
        /// </summary>
        private readonly DeviceModel device = new DeviceModel { Url = "127.0.0.1", Port = 3000 };
        private readonly NetClientAccessor accessor;
        /// <summary>
        /// Filled from the callback thread; BlockingCollection lets Message wait with a timeout
        /// instead of polling.
        /// </summary>
        private readonly BlockingCollection<int[]> irMessages = new BlockingCollection<int[]>();
        /// <summary>
        /// Guards y, u, v and frames, and is the monitor NextFrame waits on and IrShow pulses.
        /// </summary>
        private readonly object frameLock = new object();
        private byte[] y, u, v;
        private float[] temps;
        private int frames;

        public DeviceTests()
        {
            // The network library is started before any accessor is built.
            NetClientAccessor.NetClientStartup();
            // Only the second callback, the IR stream's message callback, records anything. Frames
            // go to IrShow and temperatures to Temperature.
            accessor = new NetClientAccessor(device, (h, w, l, c) => { }, (h, w, l, c) => irMessages.Add(new[] { h, w, l }),
                (h, ch, buf, size, data) => { }, (py, pu, pv, sy, suv, w, h, c) => { }, IrShow, Temperature);
        }

        public void Dispose()
        {
            // Stops the stream first, then closes the command channel; tests that never opened the
            // channel still go through both calls.
            accessor.StopIrVideo();
            accessor.ClientMessageClose();
        }

        /// <summary>
        /// Copies width×height bytes of Y and a quarter of that for each of U and V, ignoring the
        /// strides. This relies on packed 4:2:0 planes: 640×480 gives 307200 bytes and 76800 bytes
        /// per chroma plane.
        /// </summary>
        private void IrShow(IntPtr py, IntPtr pu, IntPtr pv, int stridey, int strideuv, int width, int height, IntPtr context)
        {
            lock (frameLock)
            {
                // New arrays are allocated for each frame, so an array already returned by
                // NextFrame is never overwritten.
                y = new byte[width * height];
                u = new byte[width * height / 4];
                v = new byte[width * height / 4];
                Marshal.Copy(py, y, 0, y.Length);
                Marshal.Copy(pu, u, 0, u.Length);
                Marshal.Copy(pv, v, 0, v.Length);
                frames++;
                // Wakes any NextFrame call waiting for the frame count to rise.
                Monitor.PulseAll(frameLock);
            }
        }

        /// <summary>
        /// Replaces the whole array at once, so a reader sees either the previous grid or the new
        /// one, never a mix.
        /// </summary>
        private void Temperature(IntPtr fTemperature, uint width, uint height, IntPtr context)
        {
            var t = new float[width * height];
            Marshal.Copy(fTemperature, t, 0, t.Length);
            temps = t;
        }

        private int[] Message()
        {
            // Waits up to 10 seconds and fails the test with "no message" if nothing arrives.
            Assert.True(irMessages.TryTake(out int[] m, 10000), "no message");
            return m;
        }

        /// <summary>Starts the IR stream and, on "connected", sets up its callbacks as StartIrShow does.</summary>
        private int ConnectIr()
        {
            // Retries for about 10 seconds (50 × 200 ms) while the camera does not accept the
            // stream yet.
            for (int i = 0; i < 50 && !accessor.StartIrVideo(); i++)
            {
                Thread.Sleep(200);
            }
            int[] m = Message();
            // The message after the handle must be w = 1 and l = 0, which this test treats as
            // "connected".
            Assert.Equal(new[] { 1, 0 }, m.Skip(1));
            // IrConnected is set before the callbacks are attached to the handle from the
            // connected message.
            accessor.IrConnected = true;
            accessor.SetIrShow(m[0]);
            accessor.SetTempShow(m[0]);
            return m[0];
        }

        /// <summary>Opens the command channel, which ClientMessageOpen does in the background.</summary>
        private void OpenChannel()
        {
            accessor.ClientMessageOpen();
            var mode = new VSNETGAINMODE();
            // GetGainMode is used only as a probe, retried for up to 5 seconds (100 × 50 ms).
            // Nothing is asserted here; tests that need the channel assert on their own calls.
            for (int i = 0; i < 100 && !accessor.GetGainMode(ref mode); i++)
            {
                Thread.Sleep(50);
            }
        }

        /// <summary>A frame rendered after the settings made so far.</summary>
        private byte[] NextFrame()
        {
            lock (frameLock)
            {
                // Waits for two more frames rather than one, because the next frame may already
                // have been rendered before the last setting. For example, with frames = 7 it
                // returns once frames reaches 9.
                int wanted = frames + 2;
                while (frames < wanted)
                {
                    // Monitor.Wait releases the lock while waiting; each wait may take up to 5
                    // seconds before the test fails.
                    Assert.True(Monitor.Wait(frameLock, 5000), "no frame");
                }
                return y;
            }
        }

        private static byte At(byte[] frame, int x, int row)
        {
            // Row-major lookup with a width of 640: (160, 200) is index 200 × 640 + 160 = 128160.
            return frame[row * 640 + x];
        }

        [Fact]
        public void LiveFramesTemperaturesAndMacArrive()
        {
            ConnectIr();
            OpenChannel();

            // Checks the frame and the temperature grid are both 640×480. The hottest point must
            // read 80–92 C and the coldest 5–15 C.
            Assert.Equal(640 * 480, NextFrame().Length);
            Assert.Equal(640 * 480, temps.Length);
            Assert.InRange(temps.Max(), 80f, 92f);
            Assert.InRange(temps.Min(), 5f, 15f);
            var whole = new WHOLEPARAM();
            Assert.True(accessor.GetWholeParam(ref whole));
            // The six address bytes are joined with "-" and must match the address the search test
            // also expects.
            Assert.Equal("00-1A-2B-3C-4D-5E", SystemHelper.byte6ToMac(whole.m_phyAddr, "-"));
        }

        [Fact]
        public void FirmwareUpgradeRestartsTheCameraAndItConnectsAgain()
        {
            ConnectIr();
            string firmware = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".itm");
            File.WriteAllBytes(firmware, new byte[64 * 1024]);

            // as UpgradeWindow starts it on the device's address and port
            IntPtr upgrade = NetClientSdkDll.VSNET_ClientUpdateStart(device.Url, "888888", "888888", firmware, IntPtr.Zero, device.Port, "video server");
            Assert.NotEqual(IntPtr.Zero, upgrade);
            Assert.Equal(new[] { 1, 1 }, Message().Skip(1));
            NetClientSdkDll.VSNET_ClientUpdateStop(upgrade);
            accessor.StopIrVideo();
            ConnectIr();
            NextFrame();
        }

        [Fact]
        public void GainModeAndFfc()
        {
            ConnectIr();
            OpenChannel();

            // Writes gain type 1 with mode 2, then reads it back to confirm the mode was stored.
            Assert.True(accessor.SetGainMode(new VSNETGAINMODE { m_gaintype = 1, m_gainmode = 2 }));
            var mode = new VSNETGAINMODE();
            Assert.True(accessor.GetGainMode(ref mode));
            Assert.Equal(2, mode.m_gainmode);
            Assert.True(accessor.SetFFC());
        }

        [Fact]
        public void ManualSpanSetsTheRangeOfTheImage()
        {
            ConnectIr();
            accessor.SetColorPalette(0);

            // With a 30 C top of span, the hot areas saturate and more than 1000 pixels reach 255.
            // With a 200 C top, about 86 C maps to 86/200 × 255 ≈ 110 if the mapping is linear,
            // which fits the 100–120 check.
            Assert.True(accessor.SetAGCParam(false, 30, 0));
            Assert.True(NextFrame().Count(b => b == 255) > 1000);
            Assert.True(accessor.SetAGCParam(false, 200, 0));
            Assert.InRange(NextFrame().Max(), (byte)100, (byte)120);
        }

        [Fact]
        public void PaletteColoursTheImage()
        {
            ConnectIr();

            Assert.True(accessor.SetColorPalette(0));
            NextFrame();
            // Palette 0 must leave every chroma byte at 128, the neutral value, so the image is
            // grey; palette 2 must change at least one U byte.
            Assert.True(u.All(b => b == 128) && v.All(b => b == 128));
            Assert.True(accessor.SetColorPalette(2));
            NextFrame();
            Assert.Contains(u, b => b != 128);
        }

        [Fact]
        public void ImageModeSwitchesBetweenVisibleAndInfrared()
        {
            ConnectIr();

            Assert.True(accessor.SetFusionPattern(1));
            // Pattern 1 must give a frame with exactly two luminance values, 90 and 230; pattern 0
            // must give more than 20 distinct values.
            Assert.Equal(new byte[] { 90, 230 }, NextFrame().Distinct().OrderBy(b => b));
            Assert.True(accessor.SetFusionPattern(0));
            Assert.True(NextFrame().Distinct().Count() > 20);
        }

        /// <summary>Fusion on, white-hot, span 0-200 C: only the visible outline can reach 255.</summary>
        private void FusionView()
        {
            ConnectIr();
            accessor.SetColorPalette(0);
            accessor.SetAGCParam(false, 200, 0);
            accessor.SetFusionPattern(0);
            Assert.True(accessor.SetFuseEnable(true));
        }

        [Fact]
        public void FusionStrengthBlendsTheVisibleOutline()
        {
            FusionView();
            accessor.SetXFuseOffset(0);
            accessor.SetYFuseOffset(0);

            Assert.True(accessor.SetMsxStrength(100));
            // At strength 100 the outline pixel at (160, 200) is white; at strength 0 it must
            // equal its neighbour at x = 161, so no outline shows.
            Assert.Equal(255, At(NextFrame(), 160, 200));
            Assert.True(accessor.SetMsxStrength(0));
            byte[] frame = NextFrame();
            Assert.Equal(At(frame, 161, 200), At(frame, 160, 200));
        }

        [Fact]
        public void FusionOffsetMovesTheVisibleOutline()
        {
            FusionView();
            accessor.SetMsxStrength(100);

            Assert.True(accessor.SetXFuseOffset(5));
            Assert.True(accessor.SetYFuseOffset(3));
            byte[] frame = NextFrame();
            // The 5-pixel horizontal offset moves the outline from x = 160 to x = 165.
            Assert.Equal(255, At(frame, 165, 200));
            Assert.NotEqual(255, At(frame, 160, 200));
            // The vertical offset goes to the camera negated: the top edge moves up.
            Assert.Equal(255, At(frame, 300, 117));
        }

        [Fact]
        public void CaptureWritesARadiometricPhoto()
        {
            ConnectIr();
            NextFrame();
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".JPG");

            Assert.True(accessor.ClientCapture(file));
            byte[] bytes = File.ReadAllBytes(file);
            // the picture as a BMP, then the radiometric blocks
            Assert.Equal("BM", Encoding.ASCII.GetString(bytes, 0, 2));
            // The picture is a 54-byte BMP header plus 640 × 480 × 3 pixel bytes, so the
            // radiometric tag starts at byte 921654.
            Assert.Equal("PCBIRPHO", Encoding.ASCII.GetString(bytes, 54 + 640 * 480 * 3, 8));
            Assert.True(bytes.Length > 640 * 480 * 2);
        }

        [Fact]
        public void RecordingWritesTheFramesUntilTheStreamStops()
        {
            ConnectIr();
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".tmp");

            Assert.True(accessor.StartRecord(file, 9));
            Thread.Sleep(800);
            accessor.StopIrVideo();
            byte[] bytes = File.ReadAllBytes(file);
            // The file starts with a 24-byte header whose frame count is at offset 20. Each frame
            // is 640 × 480 × 3 / 2 = 460800 bytes of 4:2:0 YUV, so 3 frames make 1382424 bytes.
            int count = BitConverter.ToInt32(bytes, 20);
            Assert.Equal("PCBREC01", Encoding.ASCII.GetString(bytes, 0, 8));
            // About 0.8 seconds of recording must hold between 3 and 20 frames.
            Assert.InRange(count, 3, 20);
            Assert.Equal(24 + count * 640 * 480 * 3 / 2, bytes.Length);
        }

        [Fact]
        public void AlarmLed()
        {
            ConnectIr();
            OpenChannel();

            Assert.True(accessor.SetAlarmLED(true));
            Assert.True(accessor.SetAlarmLED(false));
        }

        [Fact]
        public void WithoutStreamOrChannelNothingIsSent()
        {
            ConnectIr();
            OpenChannel();
            // With both the stream and the channel closed, every call below must return false.
            accessor.StopIrVideo();
            accessor.ClientMessageClose();

            Assert.False(accessor.SetColorPalette(0));
            Assert.False(accessor.SetAGCParam(false, 30, 0));
            Assert.False(accessor.ClientCapture(Path.Combine(Path.GetTempPath(), "none.JPG")));
            Assert.False(accessor.StartRecord(Path.Combine(Path.GetTempPath(), "none.tmp")));
            Assert.False(accessor.SetAlarmLED(true));
        }

        [Fact]
        public void NoCameraAnswersAnotherAddress()
        {
            device.Url = "127.0.0.2";

            Assert.False(accessor.StartIrVideo());
        }

        /// <summary>Searches as ConfigurationViewModel does.</summary>
        [Fact]
        public void SearchFindsTheCamera()
        {
            // A concurrent bag is used because the search callback may run on another thread.
            var found = new ConcurrentBag<string>();
            Assert.True(CamSearchHelper.CAMSEAR_Startup());
            // The callback reads the six address bytes from the pointer and formats them as hex
            // pairs. The search must find exactly one camera.
            Assert.True(CamSearchHelper.CAMSEAR_Searchcam(1500, (type, name, url, mac, webport, port, mask, gateway, multi, dns, multiport, ch) =>
                found.Add(url + " " + string.Join("-", Enumerable.Range(0, 6).Select(i => Marshal.ReadByte(mac + i).ToString("X2")))), null));
            CamSearchHelper.CAMSEAR_Cleanup();
            Assert.Equal(new[] { "127.0.0.1 00-1A-2B-3C-4D-5E" }, found.ToArray());

            // Probing the camera leaves no channel open: more probes than it has channels all pass.
            Assert.All(Enumerable.Range(0, 70), i => Assert.True(NetClientAccessor.NetClientTestNet("127.0.0.1", 3000)));
        }
    }
}
