/*
 * PhotoFixture captures one radiometric photo, which all PhotoTests share. It connects to the
 * camera, waits for the "connected" message, and calls ClientCapture. Open and Close bracket every
 * use of the analysis SDK: Open validates and reads the file and returns the handle of frame 0,
 * and Close destroys the file handle. Get and Set pass structures through IR_SDK_DataOption, with
 * direction 0 reading and 1 writing. Temperatures and Picture fill managed buffers for the checks.
 * Tests cover temperatures in kelvin, converting raw values back to temperatures, saving a note
 * and span into a copy, rendering palettes and hot fusion, and rejecting files that are not
 * photos.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using Xunit;

namespace PCB_Client.Tests
{
    /// <summary>
    /// Captures one photo with the camera stand-in, as the live view does.
    /// </summary>
    public sealed class PhotoFixture
    {
        /// <summary>
        /// Inside PhotoFixture the name File refers to this field, not System.IO.File.
        /// </summary>
        public readonly string File = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".JPG");

        public PhotoFixture()
        {
            var connected = new ManualResetEventSlim();
            // Sets the event on the message the device tests also treat as connected: w = 1 and l
            // = 0.
            MessageCallBack ir = (h, w, l, c) => { if (w == 1 && l == 0) connected.Set(); };
            var accessor = new NetClientAccessor(new DeviceModel { Url = "127.0.0.1", Port = 3000 }, (h, w, l, c) => { }, ir,
                (h, ch, buf, size, data) => { }, (y, u, v, sy, suv, w, h, c) => { }, (y, u, v, sy, suv, w, h, c) => { }, (t, w, h, c) => { });
            for (int i = 0; i < 50 && !accessor.StartIrVideo(); i++)
            {
                Thread.Sleep(200);
            }
            Assert.True(connected.Wait(10000));
            // Gives the stream a moment to deliver frames before capturing, as the device capture
            // test waits for a frame first.
            Thread.Sleep(300);
            Assert.True(accessor.ClientCapture(File));
            accessor.StopIrVideo();
            // Keeps the callback delegate reachable until here, so the garbage collector cannot
            // reclaim it while native code may still call it.
            GC.KeepAlive(ir);
        }
    }

    /// <summary>
    /// Jobs 20 and 23, and the palette, span and fusion of the photo view (7, 4, 8), through the
    /// program's IrAnalysisSDK declarations (LCRSdkDll) called as LCRSdkWapper calls them. Under
    /// Mono LCRSdkWapper itself cannot be loaded: it has a field of a PresentationCore type.
    /// </summary>
    [Collection("camera")]
    public class PhotoTests : IClassFixture<PhotoFixture>
    {
        private const int W = 640, H = 480;
        private readonly string photo;

        public PhotoTests(PhotoFixture fixture)
        {
            photo = fixture.File;
        }

        /// <summary>Opens a file and selects frame 0, as LoadLcrFile does; returns the frame handle.</summary>
        private static IntPtr Open(string file, out IntPtr fileHandle)
        {
            fileHandle = IntPtr.Zero;
            // The photo must pass validation, read with status 0, and contain exactly one frame.
            Assert.True(LCRSdkDll.IR_SDK_FileFormatValid(file) > 0);
            Assert.Equal(0, LCRSdkDll.IR_SDK_Read(file, ref fileHandle));
            var seq = new IR_SEQUENCE_INFO();
            Assert.Equal(0, LCRSdkDll.IR_SDK_IrSequenceInfo(fileHandle, ref seq));
            Assert.Equal(1, seq.frame_count);
            IntPtr frame = LCRSdkDll.IR_SDK_IrSequenceHandle(fileHandle, 0);
            Assert.NotEqual(IntPtr.Zero, frame);
            return frame;
        }

        private static void Close(IntPtr fileHandle)
        {
            // Destroying takes the handle by reference and must reset it to zero.
            Assert.Equal(0, LCRSdkDll.IR_SDK_Detory(ref fileHandle));
            Assert.Equal(IntPtr.Zero, fileHandle);
        }

        /// <summary>As GetLcrDataOption.</summary>
        private static T Get<T>(IntPtr frame, SDK_DATA_TYPE type)
        {
            var data = new SDK_DATA { enType = type };
            // Direction 0 reads: the SDK fills pvData with a pointer to its structure, which is
            // copied out by PtrToStructure.
            Assert.Equal(0, LCRSdkDll.IR_SDK_DataOption(frame, ref data, 0));
            Assert.Equal(type, data.enType);
            return (T)Marshal.PtrToStructure(data.pvData, typeof(T));
        }

        /// <summary>As SetLcrDataOption.</summary>
        private static void Set<T>(IntPtr frame, SDK_DATA_TYPE type, T value)
        {
            // The value is copied into unmanaged memory for the write call and freed right after
            // it returns.
            IntPtr buf = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(T)));
            Marshal.StructureToPtr(value, buf, false);
            var data = new SDK_DATA { enType = type, pvData = buf };
            Assert.Equal(0, LCRSdkDll.IR_SDK_DataOption(frame, ref data, 1));
            Marshal.FreeHGlobal(buf);
        }

        private static float[] Temperatures(IntPtr frame)
        {
            var temps = new float[W * H];
            // The buffer length passed is W × H; the last test shows that a smaller length fails.
            Assert.Equal(0, LCRSdkDll.IR_SDK_GetTemp(frame, (uint)temps.Length, temps));
            return temps;
        }

        /// <summary>An image of the photo's size from one of the picture calls.</summary>
        private static byte[] Picture(Func<SDK_EXT_IMG, SDK_EXT_IMG> draw)
        {
            var image = new byte[W * H * 3];
            // Pinned so the address passed to the SDK stays fixed until the draw call returns; the
            // stride is W × 3 = 1920 bytes.
            var handle = GCHandle.Alloc(image, GCHandleType.Pinned);
            draw(new SDK_EXT_IMG { usWidth = W, usHeight = H, usStride = W * 3, pucData = handle.AddrOfPinnedObject() });
            handle.Free();
            return image;
        }

        [Fact]
        public void OpenAPhotoAndReadItsTemperatures()
        {
            IntPtr frame = Open(photo, out IntPtr file);
            var ir = Get<SDK_IR_IMG>(frame, SDK_DATA_TYPE.SDK_DATAID_IR_IMG);
            Assert.Equal((W, H), (ir.usWidth, ir.usHeight));
            float[] temps = Temperatures(frame);
            // the SDK works in kelvin
            Assert.InRange(temps.Max(), 353.15f, 365.15f);
            Assert.InRange(temps.Min(), 278.15f, 288.15f);

            // GetIrRaw, then GetTemperatureFromRaw with the photo's own conditions and with others.
            var raws = new ushort[W * H];
            var rawHandle = GCHandle.Alloc(raws, GCHandleType.Pinned);
            // Points the image structure at the pinned ushort buffer so GetRawData fills it with
            // raw values.
            ir.pusData = rawHandle.AddrOfPinnedObject();
            Assert.Equal(0, LCRSdkDll.IR_SDK_GetRawData(frame, ref ir));
            var pixel = new SDK_PIXEL { width = W, height = H, data = rawHandle.AddrOfPinnedObject() };
            var env = Get<SDK_ENV_INFO>(frame, SDK_DATA_TYPE.SDK_DATAID_ENV_INFO);
            // Reflected temperature and window reflectance are derived from the photo's own window
            // values, so the first conversion should reproduce the stored temperatures.
            env.fReflTemp = env.fWinTemp;
            env.fWinRefl = 1.0f - env.fWinTrans;
            var same = new float[W * H];
            Assert.Equal(0, LCRSdkDll.IR_SDK_GetTempFromPixel(frame, ref pixel, ref env, same));
            // At emissivity 0.5 the same raw value must be read as more than 10 K hotter at the
            // hottest pixel.
            env.fEmissivity = 0.5f;
            var lowEmissivity = new float[W * H];
            Assert.Equal(0, LCRSdkDll.IR_SDK_GetTempFromPixel(frame, ref pixel, ref env, lowEmissivity));
            rawHandle.Free();

            int hottest = Array.IndexOf(temps, temps.Max());
            // Compares to 2 decimal places.
            Assert.Equal(temps[hottest], same[hottest], 2);
            Assert.True(lowEmissivity[hottest] > temps[hottest] + 10);
            Close(file);
        }

        [Fact]
        public void NotesAndAnalysisAreSavedIntoThePhoto()
        {
            IntPtr frame = Open(photo, out IntPtr file);
            byte[] note = Encoding.UTF8.GetBytes("Solder joint U3 runs hot");
            var noteHandle = GCHandle.Alloc(note, GCHandleType.Pinned);
            Set(frame, SDK_DATA_TYPE.SDK_DATAID_TXTCMT, new SDK_TXTCMT { uiLen = (uint)note.Length, pcTxtCmt = noteHandle.AddrOfPinnedObject() });
            // The pinned note is freed right after Set, yet the test still expects the text after
            // Write and reopening.
            noteHandle.Free();
            // Stores a 20–60 C span, written in kelvin.
            Set(frame, SDK_DATA_TYPE.SDK_DATAID_AGC, new SDK_AGC { mintemp = 293.15f, maxtemp = 333.15f, isAuto = 0 });
            string saved = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".JPG");
            // Writes to a new file, leaving the shared photo unchanged for the other tests.
            Assert.Equal(0, LCRSdkDll.IR_SDK_Write(frame, saved));
            Close(file);

            frame = Open(saved, out file);
            var txt = Get<SDK_TXTCMT>(frame, SDK_DATA_TYPE.SDK_DATAID_TXTCMT);
            var text = new byte[txt.uiLen];
            Marshal.Copy(txt.pcTxtCmt, text, 0, text.Length);
            Assert.Equal("Solder joint U3 runs hot", Encoding.UTF8.GetString(text));
            Assert.Equal(333.15f, Get<SDK_AGC>(frame, SDK_DATA_TYPE.SDK_DATAID_AGC).maxtemp);
            // Reopens the original photo so the copy's temperatures can be compared with it; both
            // handles are closed afterwards.
            Assert.Equal(Temperatures(Open(photo, out IntPtr original)), Temperatures(frame));
            Close(original);
            Close(file);
        }

        [Fact]
        public void PaletteSpanAndFusionOfThePhoto()
        {
            IntPtr frame = Open(photo, out IntPtr file);
            float[] temps = Temperatures(frame);
            int hottest = Array.IndexOf(temps, temps.Max()), coldest = Array.IndexOf(temps, temps.Min());
            // Renders the frame with whatever palette and span are currently set.
            Func<byte[]> irImage = () => Picture(img => { Assert.Equal(0, LCRSdkDll.IR_SDK_GetIRImage(frame, ref img)); return img; });

            Set(frame, SDK_DATA_TYPE.SDK_DATAID_PALETTE, new SDK_PALETTE { bMode = 0 });
            Set(frame, SDK_DATA_TYPE.SDK_DATAID_AGC, new SDK_AGC { mintemp = 273.15f, maxtemp = 303.15f, isAuto = 0 });
            byte[] grey = irImage();
            // Palette 0 must give equal channels at every pixel, and the 0–30 C span must saturate
            // more than 3000 pixels.
            Assert.True(Enumerable.Range(0, W * H).All(i => grey[i * 3] == grey[i * 3 + 1] && grey[i * 3] == grey[i * 3 + 2]));
            Assert.True(grey.Count(b => b == 255) > 3000);
            Set(frame, SDK_DATA_TYPE.SDK_DATAID_PALETTE, new SDK_PALETTE { bMode = 3 });
            byte[] rainbow = irImage();
            // Palette 3 must give at least one pixel whose first and third channel bytes differ.
            Assert.Contains(Enumerable.Range(0, W * H), i => rainbow[i * 3] != rainbow[i * 3 + 2]);

            // Hot fusion as GetHotFusionImage(0, limit) through ILCRAccess: IR above 50 C, the span's lower bound as the program gives it, visible below.
            var threshold = new TEMP_SPAN_THRESHOLD { lower_limit = 0, upper_limit = 50, thres_type = TS_THRESHOLD_TYPE.THRES_TYPE_ABOVE };
            byte[] hot = Picture(img => { Assert.Equal(0, LCRSdkDll.IR_SDK_ImageHotFusion(frame, ref threshold, IntPtr.Zero, ref img)); return img; });
            // The coldest pixel must come out as 90, 90, 90. The hottest must match the palette 3
            // rendering, since palette 3 is still set.
            Assert.Equal(new byte[] { 90, 90, 90 }, hot.Skip(coldest * 3).Take(3));
            Assert.Equal(rainbow.Skip(hottest * 3).Take(3), hot.Skip(hottest * 3).Take(3));
            uint visW = 0, visH = 0;
            // The visible image must be 640×480, the same size as the IR frame.
            Assert.Equal(0, LCRSdkDll.IR_SDK_GetVISImageSize(frame, ref visW, ref visH));
            Assert.Equal((640u, 480u), (visW, visH));
            // Only the status of NewImage is checked.
            Picture(img => { Assert.Equal(0, LCRSdkDll.IR_SDK_NewImage(frame, ref img)); return img; });
            Close(file);
        }

        [Fact]
        public void NotAPhotoOrNoFileDoesNotOpen()
        {
            string text = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".JPG");
            File.WriteAllText(text, "not a radiometric photo");
            string missing = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".JPG");
            IntPtr handle = IntPtr.Zero;

            // Plain text gives 0 from validation and a missing file gives 0 or less; reading
            // either must fail.
            Assert.Equal(0, LCRSdkDll.IR_SDK_FileFormatValid(text));
            Assert.NotEqual(0, LCRSdkDll.IR_SDK_Read(text, ref handle));
            Assert.True(LCRSdkDll.IR_SDK_FileFormatValid(missing) <= 0);
            Assert.NotEqual(0, LCRSdkDll.IR_SDK_Read(missing, ref handle));

            IntPtr frame = Open(photo, out IntPtr file);
            var data = new SDK_DATA { enType = SDK_DATA_TYPE.SDK_DATAID_TXTCMT };
            // Reading a text note from the captured photo must fail. GetTemp with a length of 100,
            // below W × H, must also fail.
            Assert.NotEqual(0, LCRSdkDll.IR_SDK_DataOption(frame, ref data, 0));
            Assert.NotEqual(0, LCRSdkDll.IR_SDK_GetTemp(frame, 100, new float[100]));
            Close(file);
        }
    }
}
