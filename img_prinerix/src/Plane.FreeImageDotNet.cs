/*
 * Converts encoded image bytes held in a bString into Plane pixel buffers and back. FreeImage is
 * used through the 32-bit or 64-bit wrapper that matches the process, and System.Drawing is an
 * option for loading only. Loading decodes the byte slice, copies each native scanline into a
 * managed array with the row order reversed, and picks the element type, sample count and
 * channel-offset table from the decoded image type. Saving builds a FreeImage bitmap from the
 * Plane, which mirrors the load-side row order and sign handling, then encodes it as JPEG 2000 or
 * JPEG. Failures return null, and strErrOut carries text when there is any.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using buf_prinerix;
using img_prinerix.Properties;

namespace img_prinerix
{
    /// <summary>
    /// 任意の一枚の画像を表す。
    /// </summary>
    public partial class Plane
    {
        #region 各種規約

        /// <summary>
        /// 引数 bstrArg のバイナリを、
        /// Plane のインスタンスに変換します。
        /// FreeImage を使用し、遅延はありません。
        /// </summary>
        /// <param name="bstrArg">
        /// この引数に渡されたバイナリは、
        /// Plane のインスタンスに変換されます。
        /// </param>
        /// <param name="strErrOut">エラー発生時は、エラーメッセージ。</param>
        /// <param name="isSignedArg">符号付である場合は真。</param>
        /// <returns>Plane のインスタンス。</returns>
        private static Plane calcPlaneFromBstrByFreeImage32(
            bString bstrArg,
            bool isSignedArg,
            double dRsArg,
            double dRiArg,
            out string strErrOut)
        {
            // A null bString returns null with strErrOut still null. An unsupported pixel type,
            // which reaches the final return, also leaves strErrOut null, so a null message does
            // not by itself mean success.
            strErrOut = null;
            if (null == bstrArg)
            {
                return null;
            }

            // Declared outside the try so the finally block can dispose it on every exit,
            // including the returns inside the switch and the catch path. Each Plane gets managed
            // arrays filled by Marshal.Copy, so disposing the native bitmap afterwards leaves the
            // Plane's data intact.
            FreeImageAPI32.FreeImageBitmap filocBmp = null;
            try
            {
                // Checked before any decoding so a missing native library is reported through
                // strErrOut as a fixed text, not as an exception message.
                if (!(FreeImageAPI32.FreeImage.IsAvailable()))
                {
                    strErrOut = "FreeImage (32bit) is not available.";
                    return null;
                }

                // Only the lLen bytes that start at index lStart of abyData are exposed to the
                // decoder. Both longs are cast to int, so the slice must lie within int range. A
                // value that does not fit makes MemoryStream throw, and the catch turns that into
                // an error message.
                MemoryStream fsLoc = new MemoryStream(
                    bstrArg.abyData,
                    (int)bstrArg.lStart,
                    (int)bstrArg.lLen);
                // A stream the decoder cannot read makes this constructor throw, and the catch
                // below reports it.
                filocBmp = new FreeImageAPI32.FreeImageBitmap(fsLoc);

                // Read once and used by every branch. Arrays are sized width × height × samples,
                // and exactly width × samples elements are copied per row, so any padding that
                // follows the pixels in a native scanline is left behind.
                int iPxWidTmp = filocBmp.Width;
                int iPxHeiTmp = filocBmp.Height;

                // FIT_BITMAP is further split by bits per pixel. Any image type without a case
                // here skips the switch and ends at the final return null.
                switch (filocBmp.ImageType)
                {
                    case FreeImageAPI32.FREE_IMAGE_TYPE.FIT_BITMAP:
                        switch (filocBmp.ColorDepth)
                        {
                            // Raw 8-bit values are copied as they are, with no palette lookup, so
                            // a palettized image yields its index values. isSignedArg is not
                            // consulted for this depth.
                            case (8/*白黒などチャンネルが1枚の画像*/):
                                // One byte per pixel, one channel. For example, a 640 × 480 image
                                // needs 307200 elements.
                                byte[] aLoc8 = new byte[iPxWidTmp * iPxHeiTmp];
                                for (int iy = 0; iy < iPxHeiTmp; iy++)
                                {
                                    // Native scanline iy is written to destination row height − iy
                                    // − 1, so the first scanline lands in the last row. With
                                    // height 4: iy 0 goes to offset 3·width, and iy 3 goes to
                                    // offset 0. Every branch below and the save path in
                                    // calcFiBmpOfPl32 use the same mapping, so a save followed by
                                    // a load keeps the row order.
                                    IntPtr ip = filocBmp.GetScanlinePointer(iy);
                                    // This Marshal.Copy overload copies native memory into the
                                    // managed array, reading width elements from the scanline
                                    // start.
                                    System.Runtime.InteropServices.Marshal.Copy(
                                        ip,
                                        aLoc8,
                                        iPxWidTmp * (iPxHeiTmp - iy - 1),
                                        iPxWidTmp);
                                }
                                // Arguments in order: data, height, width, samples per pixel,
                                // dRsArg, dRiArg, channel-offset table. aiOffByRgb000 is the table
                                // used for every non-colour layout in this file.
                                return new Plane
                                    (
                                        aLoc8,
                                        iPxHeiTmp,
                                        iPxWidTmp,
                                        1,
                                        dRsArg,
                                        dRiArg,
                                        aiOffByRgb000);

                            // 16-bit single-channel data is read into short[] so the bits are
                            // copied unchanged. Marshal.Copy offers a short[] overload but no
                            // ushort[] one.
                            case (16/*白黒などチャンネルが1枚の画像*/):
                                short[] aLoc16 = new short[iPxWidTmp * iPxHeiTmp];
                                for (int iy = 0; iy < iPxHeiTmp; iy++)
                                {
                                    IntPtr ip = filocBmp.GetScanlinePointer(iy);
                                    System.Runtime.InteropServices.Marshal.Copy(
                                        ip,
                                        aLoc16,
                                        iPxWidTmp * (iPxHeiTmp - iy - 1),
                                        iPxWidTmp);
                                }

                                // The XOR flips only the top bit. Raw 0 becomes −32768, raw 0x8000
                                // (−32768 as a short) becomes 0, and raw 0xFFFF (−1) becomes
                                // 32767. The Plane therefore holds signed values centred on zero.
                                if (isSignedArg)
                                {
                                    for (int i = 0; i < aLoc16.Length; i++)
                                    {
                                        //32768を足してるのと同じ。
                                        aLoc16[i] ^= -32768;
                                    }
                                }

                                return new Plane
                                    (
                                        aLoc16,
                                        iPxHeiTmp,
                                        iPxWidTmp,
                                        1,
                                        dRsArg,
                                        dRiArg,
                                        aiOffByRgb000);

                            // Three bytes per pixel in the order the decoder lays them out.
                            // Instead of a fixed table, the channel offsets come from
                            // calcAiOffByRgbFromFiBmp32, which reads them from this bitmap for 3
                            // samples.
                            case (24/*1画素あたり24bit(Windowsビットマップでよくある)*/):
                                byte[] aLoc24 = new byte[3 * iPxWidTmp * iPxHeiTmp];
                                for (int iy = 0; iy < iPxHeiTmp; iy++)
                                {
                                    IntPtr ip = filocBmp.GetScanlinePointer(iy);
                                    System.Runtime.InteropServices.Marshal.Copy(
                                        ip,
                                        aLoc24,
                                        (3 * iPxWidTmp) * (iPxHeiTmp - iy - 1),
                                        3 * iPxWidTmp);
                                }
                                return new Plane
                                    (
                                        aLoc24,
                                        iPxHeiTmp,
                                        iPxWidTmp,
                                        3,
                                        dRsArg,
                                        dRiArg,
                                        calcAiOffByRgbFromFiBmp32(filocBmp, 3));

                            // Same as the 24-bit case with four bytes per pixel. The fourth byte
                            // is kept as a sample of its own, and the offsets are read from the
                            // bitmap for 4 samples.
                            case (32/*1画素あたり32bit(不透明度付きRGB)*/):
                                byte[] aLoc32 = new byte[4 * iPxWidTmp * iPxHeiTmp];
                                for (int iy = 0; iy < iPxHeiTmp; iy++)
                                {
                                    IntPtr ip = filocBmp.GetScanlinePointer(iy);
                                    System.Runtime.InteropServices.Marshal.Copy(
                                        ip,
                                        aLoc32,
                                        (4 * iPxWidTmp) * (iPxHeiTmp - iy - 1),
                                        4 * iPxWidTmp);
                                }
                                return new Plane
                                    (
                                        aLoc32,
                                        iPxHeiTmp,
                                        iPxWidTmp,
                                        4,
                                        dRsArg,
                                        dRiArg,
                                        calcAiOffByRgbFromFiBmp32(filocBmp, 4));
                        }

                        // Any other FIT_BITMAP depth leaves the inner switch without a return.
                        // This break then reaches the final return null after the finally block
                        // disposes the bitmap, and strErrOut stays null.
                        break;
                    // Two doubles per pixel go into a 2-sample Plane. With width 5, each row
                    // copies 10 doubles, and row iy starts at 10·(height − iy − 1).
                    case FreeImageAPI32.FREE_IMAGE_TYPE.FIT_COMPLEX:
                        double[] adLoc = new double[2 * iPxWidTmp * iPxHeiTmp];
                        for (int iy = 0; iy < iPxHeiTmp; iy++)
                        {
                            IntPtr ip = filocBmp.GetScanlinePointer(iy);
                            System.Runtime.InteropServices.Marshal.Copy(
                                ip,
                                adLoc,
                                (2 * iPxWidTmp) * (iPxHeiTmp - iy - 1),
                                2 * iPxWidTmp);
                        }
                        return new Plane
                            (
                                adLoc,
                                iPxHeiTmp,
                                iPxWidTmp,
                                2,
                                dRsArg,
                                dRiArg,
                                aiOffByRgb000);

                    // One double per pixel, copied bit for bit into a single-channel Plane.
                    case FreeImageAPI32.FREE_IMAGE_TYPE.FIT_DOUBLE:
                        double[] ad64 = new double[iPxWidTmp * iPxHeiTmp];
                        for (int iy = 0; iy < iPxHeiTmp; iy++)
                        {
                            IntPtr ip = filocBmp.GetScanlinePointer(iy);
                            System.Runtime.InteropServices.Marshal.Copy(
                                ip,
                                ad64,
                                (1 * iPxWidTmp) * (iPxHeiTmp - iy - 1),
                                1 * iPxWidTmp);
                        }
                        return new Plane
                            (
                                ad64,
                                iPxHeiTmp,
                                iPxWidTmp,
                                1,
                                dRsArg,
                                dRiArg,
                                aiOffByRgb000);

                    // One float per pixel, copied the same way into a single-channel Plane.
                    case FreeImageAPI32.FREE_IMAGE_TYPE.FIT_FLOAT:
                        float[] af32 = new float[iPxWidTmp * iPxHeiTmp];
                        for (int iy = 0; iy < iPxHeiTmp; iy++)
                        {
                            IntPtr ip = filocBmp.GetScanlinePointer(iy);
                            System.Runtime.InteropServices.Marshal.Copy(
                                ip,
                                af32,
                                (1 * iPxWidTmp) * (iPxHeiTmp - iy - 1),
                                1 * iPxWidTmp);
                        }
                        return new Plane
                            (
                                af32,
                                iPxHeiTmp,
                                iPxWidTmp,
                                1,
                                dRsArg,
                                dRiArg,
                                aiOffByRgb000);

                    // Four floats per pixel. The channel offsets are the fixed table aiOffByRgb012
                    // rather than values read from the bitmap, as in the 24-bit and 32-bit cases.
                    case FreeImageAPI32.FREE_IMAGE_TYPE.FIT_RGBAF:
                        float[] af32Rgba = new float[4 * iPxWidTmp * iPxHeiTmp];
                        for (int iy = 0; iy < iPxHeiTmp; iy++)
                        {
                            IntPtr ip = filocBmp.GetScanlinePointer(iy);
                            System.Runtime.InteropServices.Marshal.Copy(
                                ip,
                                af32Rgba,
                                (4 * iPxWidTmp) * (iPxHeiTmp - iy - 1),
                                4 * iPxWidTmp);
                        }
                        return new Plane
                            (
                                af32Rgba,
                                iPxHeiTmp,
                                iPxWidTmp,
                                4,
                                dRsArg,
                                dRiArg,
                                aiOffByRgb012);

                    // Three floats per pixel, with the same fixed aiOffByRgb012 table as the
                    // four-float case.
                    case FreeImageAPI32.FREE_IMAGE_TYPE.FIT_RGBF:
                        float[] af32Rgb = new float[3 * iPxWidTmp * iPxHeiTmp];
                        for (int iy = 0; iy < iPxHeiTmp; iy++)
                        {
                            IntPtr ip = filocBmp.GetScanlinePointer(iy);
                            System.Runtime.InteropServices.Marshal.Copy(
                                ip,
                                af32Rgb,
                                (3 * iPxWidTmp) * (iPxHeiTmp - iy - 1),
                                3 * iPxWidTmp);
                        }
                        return new Plane
                            (
                                af32Rgb,
                                iPxHeiTmp,
                                iPxWidTmp,
                                3,
                                dRsArg,
                                dRiArg,
                                aiOffByRgb012);

                    // Both types share one int[] read because Marshal.Copy has no uint[] overload.
                    // The bits are copied unchanged, so a FIT_UINT32 value above int.MaxValue
                    // shows up as negative until it is converted.
                    case FreeImageAPI32.FREE_IMAGE_TYPE.FIT_INT32:
                    case FreeImageAPI32.FREE_IMAGE_TYPE.FIT_UINT32:
                        int[] ai32 = new int[iPxWidTmp * iPxHeiTmp];
                        for (int iy = 0; iy < iPxHeiTmp; iy++)
                        {
                            IntPtr ip = filocBmp.GetScanlinePointer(iy);
                            System.Runtime.InteropServices.Marshal.Copy(
                                ip,
                                ai32,
                                (1 * iPxWidTmp) * (iPxHeiTmp - iy - 1),
                                1 * iPxWidTmp);
                        }

                        // isSignedArg, not the stored type, decides the Plane's element type. With
                        // the flag true the Plane holds int, and with it false it holds uint. A
                        // FIT_INT32 image loaded with the flag false therefore becomes a uint
                        // Plane.
                        if (isSignedArg)
                        {
                            // Only unsigned source data goes through invMsb. The call's return
                            // value is not used, and ai32 itself goes into the Plane.
                            // calcFiBmpOfPl32 makes the same call on i32 data before writing it as
                            // FIT_UINT32, so the two paths pair up.
                            if (FreeImageAPI32.FREE_IMAGE_TYPE.FIT_UINT32 == filocBmp.ImageType)
                            { misc.CastConv.invMsb(ai32); }
                            return new Plane
                                (
                                    ai32,
                                    iPxHeiTmp,
                                    iPxWidTmp,
                                    1,
                                    dRsArg,
                                    dRiArg,
                                    aiOffByRgb000);
                        }
                        else
                        {
                            // Converts the int bits read above into the uint[] that the unsigned
                            // Plane holds, for both INT32 and UINT32 sources.
                            uint[] aui32 = misc.CastConv.convArray(ai32);
                            return new Plane
                                (
                                    aui32,
                                    iPxHeiTmp,
                                    iPxWidTmp,
                                    1,
                                    dRsArg,
                                    dRiArg,
                                    aiOffByRgb000);
                        }

                    // Same scheme as the 32-bit integer case, using short[] because Marshal.Copy
                    // has no ushort[] overload.
                    case FreeImageAPI32.FREE_IMAGE_TYPE.FIT_INT16:
                    case FreeImageAPI32.FREE_IMAGE_TYPE.FIT_UINT16:
                        short[] ai16 = new short[iPxWidTmp * iPxHeiTmp];
                        for (int iy = 0; iy < iPxHeiTmp; iy++)
                        {
                            IntPtr ip = filocBmp.GetScanlinePointer(iy);
                            System.Runtime.InteropServices.Marshal.Copy(
                                ip,
                                ai16,
                                (1 * iPxWidTmp) * (iPxHeiTmp - iy - 1),
                                1 * iPxWidTmp);
                        }
                        // FIT_INT16 with the flag true is kept as read. FIT_UINT16 with the flag
                        // true goes through invMsb, the same call calcFiBmpOfPl32 applies to i16
                        // data before storing it as FIT_UINT16. With the flag false, either type
                        // becomes a ushort Plane.
                        if (isSignedArg)
                        {
                            if (FreeImageAPI32.FREE_IMAGE_TYPE.FIT_UINT16 == filocBmp.ImageType)
                            { misc.CastConv.invMsb(ai16); }
                            return new Plane
                                (
                                    ai16,
                                    iPxHeiTmp,
                                    iPxWidTmp,
                                    1,
                                    dRsArg,
                                    dRiArg,
                                    aiOffByRgb000);
                        }
                        else
                        {
                            // Converts the short bits into the ushort[] that the unsigned Plane
                            // holds.
                            ushort[] aui16 = misc.CastConv.convArray(ai16);
                            return new Plane
                                (
                                    aui16,
                                    iPxHeiTmp,
                                    iPxWidTmp,
                                    1,
                                    dRsArg,
                                    dRiArg,
                                    aiOffByRgb000);
                        }
                }
            }
            catch (Exception ex)
            {
                // Any exception from the stream, the decoder, the copies or the Plane constructor
                // ends up here. The message joins three newline-terminated parts: the resource
                // text, the exception message formatted through Plane_str._EX_MSG, and the stack
                // trace.
                strErrOut =
                    Plane_str.calcPlaneFromBstrByFreeImage_Error + "\n"
                    + string.Format(Plane_str._EX_MSG, ex.Message) + "\n"
                    + ex.StackTrace + "\n";
                return null;
            }
            finally
            {
                // Runs after every return in the try and after the catch, so the native bitmap is
                // released whichever branch produced the result.
                if (null != filocBmp) { filocBmp.Dispose(); }
            }

            // Reached only through the break for an unhandled bits-per-pixel value or through an
            // image type that has no case.
            return null;
        }

        /// <summary>
        /// 引数 bstrArg のバイナリを、
        /// Plane のインスタンスに変換します。
        /// FreeImage を使用し、遅延はありません。
        /// </summary>
        /// <param name="bstrArg">
        /// この引数に渡されたバイナリは、
        /// Plane のインスタンスに変換されます。
        /// </param>
        /// <param name="strErrOut">エラー発生時は、エラーメッセージ。</param>
        /// <param name="isSignedArg">符号付である場合は真。</param>
        /// <returns>Plane のインスタンス。</returns>
        private static Plane calcPlaneFromBstrByFreeImage64(
            bString bstrArg,
            bool isSignedArg,
            double dRsArg,
            double dRiArg,
            out string strErrOut)
        {
            // Runs the same steps as calcPlaneFromBstrByFreeImage32 with the FreeImageAPI64 types.
            // Any change to one method needs the same change in the other, or a loaded Plane would
            // depend on whether the process is 32-bit or 64-bit.
            strErrOut = null;
            if (null == bstrArg)
            {
                return null;
            }

            // As in the 32-bit method, it is held outside the try so the finally block can dispose
            // it.
            FreeImageAPI64.FreeImageBitmap filocBmp = null;
            try
            {
                if (!(FreeImageAPI64.FreeImage.IsAvailable()))
                {
                    // This text names the 64-bit library, so a message tells which wrapper was
                    // tried.
                    strErrOut = "FreeImage (64bit) is not available.";
                    return null;
                }

                // The same lStart/lLen slice and the same int casts as the 32-bit method.
                MemoryStream fsLoc = new MemoryStream(
                    bstrArg.abyData,
                    (int)bstrArg.lStart,
                    (int)bstrArg.lLen);
                filocBmp = new FreeImageAPI64.FreeImageBitmap(fsLoc);

                int iPxWidTmp = filocBmp.Width;
                int iPxHeiTmp = filocBmp.Height;

                // The case list matches the 32-bit method. Types without a case end at the final
                // return null, with strErrOut null.
                switch (filocBmp.ImageType)
                {
                    case FreeImageAPI64.FREE_IMAGE_TYPE.FIT_BITMAP:
                        switch (filocBmp.ColorDepth)
                        {
                            // Raw 8-bit values, with no palette lookup and no sign handling.
                            case (8/*白黒などチャンネルが1枚の画像*/):
                                byte[] aLoc8 = new byte[iPxWidTmp * iPxHeiTmp];
                                for (int iy = 0; iy < iPxHeiTmp; iy++)
                                {
                                    // The same reversed row mapping as the 32-bit method: scanline
                                    // iy goes to row height − iy − 1.
                                    System.IntPtr ip = filocBmp.GetScanlinePointer(iy);
                                    System.Runtime.InteropServices.Marshal.Copy(
                                        ip,
                                        aLoc8,
                                        iPxWidTmp * (iPxHeiTmp - iy - 1),
                                        iPxWidTmp);
                                }
                                return new Plane
                                    (
                                        aLoc8,
                                        iPxHeiTmp,
                                        iPxWidTmp,
                                        1,
                                        dRsArg,
                                        dRiArg,
                                        aiOffByRgb000);

                            case (16/*白黒などチャンネルが1枚の画像*/):
                                short[] aLoc16 = new short[iPxWidTmp * iPxHeiTmp];
                                for (int iy = 0; iy < iPxHeiTmp; iy++)
                                {
                                    System.IntPtr ip = filocBmp.GetScanlinePointer(iy);
                                    System.Runtime.InteropServices.Marshal.Copy(
                                        ip,
                                        aLoc16,
                                        iPxWidTmp * (iPxHeiTmp - iy - 1),
                                        iPxWidTmp);
                                }

                                // The top-bit XOR turns raw unsigned 16-bit samples into signed
                                // ones. For example, raw 0 becomes −32768.
                                if (isSignedArg)
                                {
                                    for(int i = 0; i < aLoc16.Length ; i++)
                                    {
                                        //32768を足してるのと同じ。
                                        aLoc16[i] ^= -32768;
                                    }
                                }

                                return new Plane
                                    (
                                        aLoc16,
                                        iPxHeiTmp,
                                        iPxWidTmp,
                                        1,
                                        dRsArg,
                                        dRiArg,
                                        aiOffByRgb000);

                            // The channel offsets are read from the bitmap through
                            // calcAiOffByRgbFromFiBmp64 for 3 samples.
                            case (24/*1画素あたり24bit(Windowsビットマップでよくある)*/):
                                byte[] aLoc24 = new byte[3 * iPxWidTmp * iPxHeiTmp];
                                for (int iy = 0; iy < iPxHeiTmp; iy++)
                                {
                                    System.IntPtr ip = filocBmp.GetScanlinePointer(iy);
                                    System.Runtime.InteropServices.Marshal.Copy(
                                        ip,
                                        aLoc24,
                                        (3 * iPxWidTmp) * (iPxHeiTmp - iy - 1),
                                        3 * iPxWidTmp);
                                }
                                return new Plane
                                    (
                                        aLoc24,
                                        iPxHeiTmp,
                                        iPxWidTmp,
                                        3,
                                        dRsArg,
                                        dRiArg,
                                        calcAiOffByRgbFromFiBmp64(filocBmp, 3));

                            // Four bytes per pixel, with offsets read from the bitmap for 4
                            // samples.
                            case (32/*1画素あたり32bit(不透明度付きRGB)*/):
                                byte[] aLoc32 = new byte[4 * iPxWidTmp * iPxHeiTmp];
                                for (int iy = 0; iy < iPxHeiTmp; iy++)
                                {
                                    System.IntPtr ip = filocBmp.GetScanlinePointer(iy);
                                    System.Runtime.InteropServices.Marshal.Copy(
                                        ip,
                                        aLoc32,
                                        (4 * iPxWidTmp) * (iPxHeiTmp - iy - 1),
                                        4 * iPxWidTmp);
                                }
                                return new Plane
                                    (
                                        aLoc32,
                                        iPxHeiTmp,
                                        iPxWidTmp,
                                        4,
                                        dRsArg,
                                        dRiArg,
                                        calcAiOffByRgbFromFiBmp64(filocBmp, 4));
                        }

                        // Any other bitmap depth falls through to the final return null.
                        break;
                    // Two doubles per pixel give a 2-sample Plane, as in the 32-bit method.
                    case FreeImageAPI64.FREE_IMAGE_TYPE.FIT_COMPLEX:
                        double[] adLoc = new double[2 * iPxWidTmp * iPxHeiTmp];
                        for (int iy = 0; iy < iPxHeiTmp; iy++)
                        {
                            IntPtr ip = filocBmp.GetScanlinePointer(iy);
                            System.Runtime.InteropServices.Marshal.Copy(
                                ip,
                                adLoc,
                                (2 * iPxWidTmp) * (iPxHeiTmp - iy - 1),
                                2 * iPxWidTmp);
                        }
                        return new Plane
                            (
                                adLoc,
                                iPxHeiTmp,
                                iPxWidTmp,
                                2,
                                dRsArg,
                                dRiArg,
                                aiOffByRgb000);

                    case FreeImageAPI64.FREE_IMAGE_TYPE.FIT_DOUBLE:
                        double[] ad64 = new double[iPxWidTmp * iPxHeiTmp];
                        for (int iy = 0; iy < iPxHeiTmp; iy++)
                        {
                            IntPtr ip = filocBmp.GetScanlinePointer(iy);
                            System.Runtime.InteropServices.Marshal.Copy(
                                ip,
                                ad64,
                                (1 * iPxWidTmp) * (iPxHeiTmp - iy - 1),
                                1 * iPxWidTmp);
                        }
                        return new Plane
                            (
                                ad64,
                                iPxHeiTmp,
                                iPxWidTmp,
                                1,
                                dRsArg,
                                dRiArg,
                                aiOffByRgb000);

                    case FreeImageAPI64.FREE_IMAGE_TYPE.FIT_FLOAT:
                        float[] af32 = new float[iPxWidTmp * iPxHeiTmp];
                        for (int iy = 0; iy < iPxHeiTmp; iy++)
                        {
                            IntPtr ip = filocBmp.GetScanlinePointer(iy);
                            System.Runtime.InteropServices.Marshal.Copy(
                                ip,
                                af32,
                                (1 * iPxWidTmp) * (iPxHeiTmp - iy - 1),
                                1 * iPxWidTmp);
                        }
                        return new Plane
                            (
                                af32,
                                iPxHeiTmp,
                                iPxWidTmp,
                                1,
                                dRsArg,
                                dRiArg,
                                aiOffByRgb000);

                    // Four floats per pixel, using the fixed aiOffByRgb012 table.
                    case FreeImageAPI64.FREE_IMAGE_TYPE.FIT_RGBAF:
                        float[] af32Rgba = new float[4 * iPxWidTmp * iPxHeiTmp];
                        for (int iy = 0; iy < iPxHeiTmp; iy++)
                        {
                            IntPtr ip = filocBmp.GetScanlinePointer(iy);
                            System.Runtime.InteropServices.Marshal.Copy(
                                ip,
                                af32Rgba,
                                (4 * iPxWidTmp) * (iPxHeiTmp - iy - 1),
                                4 * iPxWidTmp);
                        }
                        return new Plane
                            (
                                af32Rgba,
                                iPxHeiTmp,
                                iPxWidTmp,
                                4,
                                dRsArg,
                                dRiArg,
                                aiOffByRgb012);

                    case FreeImageAPI64.FREE_IMAGE_TYPE.FIT_RGBF:
                        float[] af32Rgb = new float[3 * iPxWidTmp * iPxHeiTmp];
                        for (int iy = 0; iy < iPxHeiTmp; iy++)
                        {
                            IntPtr ip = filocBmp.GetScanlinePointer(iy);
                            System.Runtime.InteropServices.Marshal.Copy(
                                ip,
                                af32Rgb,
                                (3 * iPxWidTmp) * (iPxHeiTmp - iy - 1),
                                3 * iPxWidTmp);
                        }
                        return new Plane
                            (
                                af32Rgb,
                                iPxHeiTmp,
                                iPxWidTmp,
                                3,
                                dRsArg,
                                dRiArg,
                                aiOffByRgb012);

                    // Read into int[] because Marshal.Copy has no uint[] overload. isSignedArg
                    // then decides between an int Plane and a uint Plane.
                    case FreeImageAPI64.FREE_IMAGE_TYPE.FIT_INT32:
                    case FreeImageAPI64.FREE_IMAGE_TYPE.FIT_UINT32:
                        int[] ai32 = new int[iPxWidTmp * iPxHeiTmp];
                        for (int iy = 0; iy < iPxHeiTmp; iy++)
                        {
                            IntPtr ip = filocBmp.GetScanlinePointer(iy);
                            System.Runtime.InteropServices.Marshal.Copy(
                                ip,
                                ai32,
                                (1 * iPxWidTmp) * (iPxHeiTmp - iy - 1),
                                1 * iPxWidTmp);
                        }

                        // Only FIT_UINT32 data goes through invMsb when the flag is true.
                        // FIT_INT32 data is kept as read.
                        if (isSignedArg)
                        {
                            if (FreeImageAPI64.FREE_IMAGE_TYPE.FIT_UINT32 == filocBmp.ImageType)
                            { misc.CastConv.invMsb(ai32); }
                            return new Plane
                                (
                                    ai32,
                                    iPxHeiTmp,
                                    iPxWidTmp,
                                    1,
                                    dRsArg,
                                    dRiArg,
                                    aiOffByRgb000);
                        }
                        else
                        {
                            uint[] aui32 = misc.CastConv.convArray(ai32);
                            return new Plane
                                (
                                    aui32,
                                    iPxHeiTmp,
                                    iPxWidTmp,
                                    1,
                                    dRsArg,
                                    dRiArg,
                                    aiOffByRgb000);
                        }

                    // The 16-bit version of the same scheme, read into short[].
                    case FreeImageAPI64.FREE_IMAGE_TYPE.FIT_INT16:
                    case FreeImageAPI64.FREE_IMAGE_TYPE.FIT_UINT16:
                        short[] ai16 = new short[iPxWidTmp * iPxHeiTmp];
                        for (int iy = 0; iy < iPxHeiTmp; iy++)
                        {
                            IntPtr ip = filocBmp.GetScanlinePointer(iy);
                            System.Runtime.InteropServices.Marshal.Copy(
                                ip,
                                ai16,
                                (1 * iPxWidTmp) * (iPxHeiTmp - iy - 1),
                                1 * iPxWidTmp);
                        }
                        // invMsb is applied only to FIT_UINT16 data when the flag is true, pairing
                        // with the save path's handling of i16 data.
                        if (isSignedArg)
                        {
                            if (FreeImageAPI64.FREE_IMAGE_TYPE.FIT_UINT16 == filocBmp.ImageType)
                            { misc.CastConv.invMsb(ai16); }
                            return new Plane
                                (
                                    ai16,
                                    iPxHeiTmp,
                                    iPxWidTmp,
                                    1,
                                    dRsArg,
                                    dRiArg,
                                    aiOffByRgb000);
                        }
                        else
                        {
                            ushort[] aui16 = misc.CastConv.convArray(ai16);
                            return new Plane
                                (
                                    aui16,
                                    iPxHeiTmp,
                                    iPxWidTmp,
                                    1,
                                    dRsArg,
                                    dRiArg,
                                    aiOffByRgb000);
                        }
                }
            }
            catch (Exception ex)
            {
                // The message has the same three parts as in the 32-bit method.
                strErrOut =
                    Plane_str.calcPlaneFromBstrByFreeImage_Error + "\n"
                    + string.Format(Plane_str._EX_MSG, ex.Message) + "\n"
                    + ex.StackTrace + "\n";
                return null;
            }
            finally
            {
                // Releases the native bitmap on every exit from the try.
                if (null != filocBmp) { filocBmp.Dispose(); }
            }

            // Reached only for unsupported depths or image types. strErrOut stays null.
            return null;
        }

        /// <summary>
        /// 引数 bstrArg のバイナリを、
        /// Plane のインスタンスに変換します。
        /// FreeImage を使用し、遅延はありません。
        /// </summary>
        /// <param name="bstrArg">
        /// この引数に渡されたバイナリは、
        /// Plane のインスタンスに変換されます。
        /// </param>
        /// <param name="strErrOut">エラー発生時は、エラーメッセージ。</param>
        /// <param name="isSignedArg">符号付である場合は真。</param>
        /// <returns>Plane のインスタンス。</returns>
        public static Plane calcPlaneFromBstrByFreeImage(
            bString bstrArg,
            bool isSignedArg,
            double dRsArg,
            double dRiArg,
            out string strErrOut)
        {
            // IntPtr.Size is 4 in a 32-bit process, which equals sizeof(int), and 8 in a 64-bit
            // process. This picks the wrapper whose native library matches the process bitness.
            // Both targets take the same arguments, and strErrOut passes straight through.
            if (sizeof(int) == IntPtr.Size)
            {
                return calcPlaneFromBstrByFreeImage32(
                    bstrArg, isSignedArg, dRsArg, dRiArg, out strErrOut);
            }
            else
            {
                return calcPlaneFromBstrByFreeImage64(
                    bstrArg, isSignedArg, dRsArg, dRiArg, out strErrOut);
            }
        }

        /// <summary>
        /// 引数 bstrArg のバイナリを、
        /// Plane のインスタンスに変換します。
        /// .Net を使用し、遅延はありません。
        /// </summary>
        /// <param name="bstrArg">
        /// この引数に渡されたバイナリは、
        /// Plane のインスタンスに変換されます。
        /// </param>
        /// <param name="strErrOut">エラー発生時は、エラーメッセージ。</param>
        /// <returns>Plane のインスタンス。</returns>
        public static Plane calcPlaneFromBstrByDotNet(bString bstrArg, out string strErrOut)
        {
            // Unlike the FreeImage path, this has no isSignedArg, dRsArg or dRiArg. Pixel layout
            // and scaling are left to the Plane(Bitmap) constructor.
            strErrOut = null;

            // A null bString returns null with no message, as in the FreeImage methods.
            if (null == bstrArg)
            {
                return null;
            }

            try
            {
                // Exposes only the lLen bytes that start at lStart, with the same int casts as the
                // FreeImage path.
                MemoryStream fs = new MemoryStream(bstrArg.abyData, (int)bstrArg.lStart, (int)bstrArg.lLen);
                // The System.Drawing decoder reads from the stream, and an unreadable format
                // throws into the catch. The stream is not disposed here. GDI+ expects a bitmap's
                // source stream to stay open while the bitmap is in use.
                Bitmap bitmap = new Bitmap(fs);

                if (null == bitmap) { return null; }
                return new Plane(bitmap);
            }
            catch (Exception ex)
            {
                // The message has the same three-part layout as the FreeImage path but uses this
                // method's own resource text.
                strErrOut =
                    Plane_str.calcPlaneFromBstrByDotNet_Error + "\n"
                    + string.Format(Plane_str._EX_MSG, ex.Message) + "\n"
                    + ex.StackTrace + "\n";
                return null;
            }
        }

        /// <summary>
        /// 符号付で、バイナリを構成する画像を作成します。
        /// </summary>
        /// <param name="plArg">
        /// 変換元のPlaneインスタンス。
        /// </param>
        /// <param name="typArg">
        /// バイナリを構成する画像の形式。
        /// </param>
        /// <param name="strErrOut">エラー発生時は、エラーメッセージ。</param>
        /// <returns>
        /// existsがtrueで、画像が正常に作成された場合はそのバイナリ。
        /// </returns>
        private static bString calcBstrFromPl32(
            Plane plArg,
            TypeImg typArg,
            out string strErrOut)
        {
            // bstrLoc stays null unless one of the encoding branches below produces bytes.
            bString bstrLoc = null; strErrOut = null;

            // Returns a new native bitmap, which this method owns and must dispose. A null plArg
            // makes calcFiBmpOfPl32 throw ArgumentNullException before its try, so that exception
            // propagates out of calcBstrFromPl.
            FreeImageAPI32.FreeImageBitmap filocBmp = calcFiBmpOfPl32(plArg, out strErrOut);
            // When no bitmap could be built, the message set by calcFiBmpOfPl32 is kept as the
            // output.
            if (null == filocBmp)
            {
                bstrLoc = null;
            }
            else if (TypeImg.jp2kLess == typArg)
            {
                // jp2kLess is encoded as a FIF_J2K codestream with JP2_DEFAULT flags. strErrOut is
                // then overwritten by the encoder call.
                bstrLoc = calcBstrFromFiBmp32(
                    filocBmp,
                    FreeImageAPI32.FREE_IMAGE_FORMAT.FIF_J2K,
                    FreeImageAPI32.FREE_IMAGE_SAVE_FLAGS.JP2_DEFAULT,
                    out strErrOut);
            }
            else if (TypeImg.jp2kLossy == typArg)
            {
                // Differs from the lossless branch only in the save flag passed, JPEG_QUALITYBAD.
                bstrLoc = calcBstrFromFiBmp32(
                    filocBmp,
                    FreeImageAPI32.FREE_IMAGE_FORMAT.FIF_J2K,
                    FreeImageAPI32.FREE_IMAGE_SAVE_FLAGS.JPEG_QUALITYBAD,
                    out strErrOut);
            }
            else if (TypeImg.jpgEx == typArg)
            {
                // A JPEG holds 8 bits per channel, so a FIT_UINT16 bitmap is first converted to
                // FIT_BITMAP. The true argument asks for linear scaling of the image's value range
                // onto 0–255 instead of clamping. Other non-8-bit types reach the encoder
                // unchanged.
                if (FreeImageAPI32.FREE_IMAGE_TYPE.FIT_UINT16 == filocBmp.ImageType)
                {
                    filocBmp.ConvertType(FreeImageAPI32.FREE_IMAGE_TYPE.FIT_BITMAP, true);
                }

                bstrLoc = calcBstrFromFiBmp32(
                    filocBmp,
                    FreeImageAPI32.FREE_IMAGE_FORMAT.FIF_JPEG,
                    FreeImageAPI32.FREE_IMAGE_SAVE_FLAGS.JPEG_QUALITYGOOD,
                    out strErrOut);
            }
            // The bitmap is disposed after encoding, whichever branch ran. A typArg matching none
            // of the three branches leaves bstrLoc null, and the method returns null.
            if (null != filocBmp) { filocBmp.Dispose(); }

            if (null == bstrLoc)
            {
                return null;
            }
            else
            {
                return bstrLoc;
            }
        }

        /// <summary>
        /// 符号付で、バイナリを構成する画像を作成します。
        /// </summary>
        /// <param name="plArg">
        /// 変換元のPlaneインスタンス。
        /// </param>
        /// <param name="typArg">
        /// バイナリを構成する画像の形式。
        /// </param>
        /// <param name="strErrOut">エラー発生時は、エラーメッセージ。</param>
        /// <returns>
        /// existsがtrueで、画像が正常に作成された場合はそのバイナリ。
        /// </returns>
        private static bString calcBstrFromPl64(
            Plane plArg,
            TypeImg typArg,
            out string strErrOut)
        {
            // Follows calcBstrFromPl32 step for step with the 64-bit wrapper types.
            bString bstrLoc = null; strErrOut = null;

            // A null plArg propagates as ArgumentNullException from the builder.
            FreeImageAPI64.FreeImageBitmap filocBmp = calcFiBmpOfPl64(plArg, out strErrOut);
            if (null == filocBmp)
            {
                bstrLoc = null;
            }
            else if (TypeImg.jp2kLess == typArg)
            {
                // jp2kLess is encoded as a FIF_J2K codestream with JP2_DEFAULT flags.
                bstrLoc = calcBstrFromFiBmp64(
                    filocBmp,
                    FreeImageAPI64.FREE_IMAGE_FORMAT.FIF_J2K,
                    FreeImageAPI64.FREE_IMAGE_SAVE_FLAGS.JP2_DEFAULT,
                    out strErrOut);
            }
            else if (TypeImg.jp2kLossy == typArg)
            {
                // Same as the lossless branch except for the JPEG_QUALITYBAD flag.
                bstrLoc = calcBstrFromFiBmp64(
                    filocBmp,
                    FreeImageAPI64.FREE_IMAGE_FORMAT.FIF_J2K,
                    FreeImageAPI64.FREE_IMAGE_SAVE_FLAGS.JPEG_QUALITYBAD,
                    out strErrOut);
            }
            else if (TypeImg.jpgEx == typArg)
            {
                // FIT_UINT16 is converted with linear scaling to 8-bit FIT_BITMAP before JPEG
                // encoding.
                if (FreeImageAPI64.FREE_IMAGE_TYPE.FIT_UINT16 == filocBmp.ImageType)
                {
                    filocBmp.ConvertType(FreeImageAPI64.FREE_IMAGE_TYPE.FIT_BITMAP, true);
                }

                bstrLoc = calcBstrFromFiBmp64(
                    filocBmp,
                    FreeImageAPI64.FREE_IMAGE_FORMAT.FIF_JPEG,
                    FreeImageAPI64.FREE_IMAGE_SAVE_FLAGS.JPEG_QUALITYGOOD,
                    out strErrOut);
            }
            // The native bitmap is released once encoding has returned.
            if (null != filocBmp) { filocBmp.Dispose(); }

            if (null == bstrLoc)
            {
                return null;
            }
            else
            {
                return bstrLoc;
            }
        }

        /// <summary>
        /// 符号付で、バイナリを構成する画像を作成します。
        /// </summary>
        /// <param name="plArg">
        /// 変換元のPlaneインスタンス。
        /// </param>
        /// <param name="typArg">
        /// バイナリを構成する画像の形式。
        /// </param>
        /// <param name="strErrOut">エラー発生時は、エラーメッセージ。</param>
        /// <returns>
        /// existsがtrueで、画像が正常に作成された場合はそのバイナリ。
        /// </returns>
        public static bString calcBstrFromPl(
            Plane plArg,
            TypeImg typArg,
            out string strErrOut)
        {
            // Dispatches on pointer size the same way as calcPlaneFromBstrByFreeImage, so loading
            // and saving always use the same wrapper within one process.
            if (sizeof(int) == IntPtr.Size)
            {
                return calcBstrFromPl32(plArg, typArg, out strErrOut);
            }
            else
            {
                return calcBstrFromPl64(plArg, typArg, out strErrOut);
            }
        }

        /// <summary>
        /// Builds a new FreeImage bitmap from a Plane, choosing its type from typData and the
        /// sample count, and flipping rows to match the load path. The caller owns the result and
        /// must dispose it. Unsupported combinations return null with strErrOut null, while an
        /// unavailable library or an exception fills strErrOut.
        /// </summary>
        private static FreeImageAPI32.FreeImageBitmap calcFiBmpOfPl32(
            Plane plArg,
            out string strErrOut)
        {
            strErrOut = null;

            // Checked outside the try so the ArgumentNullException reaches the caller instead of
            // being turned into strErrOut text.
            if (null == plArg)
            {
                throw new ArgumentNullException("plArg");
            }

            try
            {
                // Fails early with a resource message when the 32-bit native library cannot be
                // used.
                if (!(FreeImageAPI32.FreeImage.IsAvailable()))
                {
                    strErrOut = Plane_str.calcFiBmpOfPl_NotAvailable;
                    return null;
                }

                FreeImageAPI32.FreeImageBitmap filocBmp = null;
                IntPtr ip;

                // iPxWidTmp always equals iPxWidLoc. It serves as the source row stride in pixels
                // and is multiplied by the sample count in multi-channel copies, so a
                // 10-pixel-wide RGB row starts every 30 elements.
                int iPxHeiLoc = plArg.iPxHei;
                int iPxWidLoc = plArg.iPxWid;
                int iPxWidTmp = plArg.iPxWid;
                // Either plArg itself or a copy from convMono or convRgb. Only the 8-bit and
                // 16-bit cases normalise the sample count this way.
                Plane plLoc = null;

                switch (plArg.typData)
                {
                    case TypData.i8:
                    case TypData.ui8:
                        byte[] aui8 = null;

                        // A Plane with zero or negative samples per pixel yields null with no
                        // message.
                        if (plArg.m_iSmpPerPx < 1)
                        {
                            return null;
                        }
                        else if (1 == plArg.m_iSmpPerPx)
                        {
                            plLoc = plArg;
                        }
                        else if (2 == plArg.m_iSmpPerPx)
                        {
                            // A two-sample pixel is reduced to one sample by passing convMono the
                            // weights 1.0 and 0.0.
                            double[] adChnl = new double[] { 1.0, 0.0, };
                            plLoc = plArg.convMono(adChnl);
                        }
                        else if (3 <= plArg.m_iSmpPerPx)
                        {
                            // Used as it is only with exactly three samples and offsets 2, 1, 0,
                            // the blue-first byte order of a 24-bit bitmap scanline. Any other
                            // layout, four samples included, is repacked by convRgb into
                            // aiOffByRgb210.
                            if ((3 != plArg.m_iSmpPerPx)
                            || (2 != plArg.aiOffbyRgb[0])
                            || (1 != plArg.aiOffbyRgb[1])
                            || (0 != plArg.aiOffbyRgb[2]))
                            {
                                plLoc = plArg.convRgb(aiOffByRgb210);
                            }
                            else
                            {
                                plLoc = plArg;
                            }
                        }

                        // Signed 8-bit data is converted to byte[] and then passed through invMsb
                        // before storage. Unsigned data is read straight from the Plane's own
                        // array and is not modified.
                        if (TypData.i8 == plLoc.typData)
                        {
                            aui8 = misc.CastConv.convArray(plLoc.m_ai8Img);
                            misc.CastConv.invMsb(aui8);
                        }
                        else { aui8 = plLoc.m_aui8Img; }

                        // Scanline iy is filled from source row height − iy − 1, the inverse of
                        // the load mapping, so saving and reloading keeps rows in place.
                        if (1 == plLoc.m_iSmpPerPx)
                        {
                            filocBmp = new FreeImageAPI32.FreeImageBitmap(
                                iPxWidLoc,
                                iPxHeiLoc,
                                System.Drawing.Imaging.PixelFormat.Format8bppIndexed);
                            for (int iy = 0; iy < iPxHeiLoc; iy++)
                            {
                                ip = filocBmp.GetScanlinePointer(iy);
                                // This overload copies from the managed array into native memory,
                                // width elements per row, and leaves any scanline padding
                                // untouched.
                                System.Runtime.InteropServices.Marshal.Copy(
                                    aui8,
                                    iPxWidTmp * (iPxHeiLoc - iy - 1),
                                    ip,
                                    iPxWidLoc);
                            }
                        }
                        else if (3 <= plLoc.m_iSmpPerPx)
                        {
                            // Three bytes per pixel per row. This relies on plLoc having been
                            // normalised to three samples above.
                            filocBmp = new FreeImageAPI32.FreeImageBitmap(
                                iPxWidLoc,
                                iPxHeiLoc,
                                System.Drawing.Imaging.PixelFormat.Format24bppRgb);
                            for (int iy = 0; iy < iPxHeiLoc; iy++)
                            {
                                ip = filocBmp.GetScanlinePointer(iy);
                                System.Runtime.InteropServices.Marshal.Copy(
                                    aui8,
                                    3 * iPxWidTmp * (iPxHeiLoc - iy - 1),
                                    ip,
                                    3 * iPxWidLoc);
                            }
                        }

                        break;

                    // Here the accepted order is offsets 0, 1, 2, not 2, 1, 0 as in the 8-bit
                    // case. This is the red-first sample order of FreeImage's 16-bit RGB pixels.
                    case TypData.i16:
                    case TypData.ui16:
                        Int16[] ai16 = null;

                        if (plArg.m_iSmpPerPx < 1)
                        {
                            return null;
                        }
                        else if (1 == plArg.m_iSmpPerPx)
                        {
                            plLoc = plArg;
                        }
                        else if (2 == plArg.m_iSmpPerPx)
                        {
                            double[] adChnl = new double[] { 1.0, 0.0, };
                            plLoc = plArg.convMono(adChnl);
                        }
                        else if (3 <= plArg.m_iSmpPerPx)
                        {
                            if ((3 != plArg.m_iSmpPerPx)
                            || (0 != plArg.aiOffbyRgb[0])
                            || (1 != plArg.aiOffbyRgb[1])
                            || (2 != plArg.aiOffbyRgb[2]))
                            {
                                plLoc = plArg.convRgb(aiOffByRgb012);
                            }
                            else
                            {
                                plLoc = plArg;
                            }
                        }

                        // The array is cloned so invMsb, whose effect is taken from the same
                        // array, does not alter the Plane's own buffer.
                        if (TypData.i16 == plLoc.typData)
                        {
                            ai16 = (null == plLoc.m_ai16Img)
                                ? null
                                : (Int16[])plLoc.m_ai16Img.Clone();
                            misc.CastConv.invMsb(ai16);
                        }
                        else
                        {
                            // Unsigned 16-bit data is converted into short[] because Marshal.Copy
                            // has no ushort[] overload.
                            ai16 = misc.CastConv.convArray(plLoc.m_aui16Img);
                        }

                        // A single sample is always stored as FIT_UINT16. Signed data has already
                        // been through invMsb, the step the load path repeats on FIT_UINT16 when
                        // isSignedArg is true.
                        if (1 == plLoc.m_iSmpPerPx)
                        {
                            filocBmp = new FreeImageAPI32.FreeImageBitmap(
                                iPxWidLoc,
                                iPxHeiLoc,
                                FreeImageAPI32.FREE_IMAGE_TYPE.FIT_UINT16);
                            for (int iy = 0; iy < iPxHeiLoc; iy++)
                            {
                                ip = filocBmp.GetScanlinePointer(iy);
                                System.Runtime.InteropServices.Marshal.Copy(
                                    ai16,
                                    iPxWidTmp * (iPxHeiLoc - iy - 1),
                                    ip,
                                    iPxWidLoc);
                            }
                        }
                        else if (3 == plLoc.m_iSmpPerPx)
                        {
                            // Three 16-bit samples per pixel. If plLoc ends up with any count
                            // other than 1 or 3, filocBmp stays null and null is returned.
                            filocBmp = new FreeImageAPI32.FreeImageBitmap(
                                plArg.iPxWid,
                                plArg.iPxHei,
                                System.Drawing.Imaging.PixelFormat.Format48bppRgb);
                            for (int iy = 0; iy < iPxHeiLoc; iy++)
                            {
                                ip = filocBmp.GetScanlinePointer(iy);
                                System.Runtime.InteropServices.Marshal.Copy(
                                    ai16,
                                    3 * iPxWidTmp * (iPxHeiLoc - iy - 1),
                                    ip,
                                    3 * iPxWidLoc);
                            }
                        }

                        break;

                    // No sample-count normalisation here. Only a single-sample Plane produces a
                    // bitmap, and any other count returns null.
                    case TypData.i32:
                    case TypData.ui32:
                        Int32[] ai32 = null;

                        // Signed data is cloned before invMsb so the source Plane is untouched.
                        // Unsigned data is converted into int[] because Marshal.Copy has no uint[]
                        // overload.
                        if (TypData.i32 == plArg.typData)
                        {
                            ai32 = (null == plArg.m_ai32Img)
                                ? null
                                : (Int32[])plArg.m_ai32Img.Clone();
                            misc.CastConv.invMsb(ai32);
                        }
                        else
                        {
                            ai32 = misc.CastConv.convArray(plArg.m_aui32Img);
                        }

                        // Signed or not, the data is written as FIT_UINT32, and the load path's
                        // invMsb on FIT_UINT32 pairs with this.
                        if (1 == plArg.m_iSmpPerPx)
                        {
                            filocBmp = new FreeImageAPI32.FreeImageBitmap(
                                plArg.iPxWid,
                                plArg.iPxHei,
                                FreeImageAPI32.FREE_IMAGE_TYPE.FIT_UINT32);
                            for (int iy = 0; iy < iPxHeiLoc; iy++)
                            {
                                ip = filocBmp.GetScanlinePointer(iy);
                                System.Runtime.InteropServices.Marshal.Copy(
                                    ai32,
                                    iPxWidTmp * (iPxHeiLoc - iy - 1),
                                    ip,
                                    iPxWidLoc);
                            }
                        }

                        break;

                    // Read directly from the Plane and only read. The channel order is not
                    // rearranged, although the load path assigns aiOffByRgb012 to three-float and
                    // four-float images.
                    case TypData.f32:
                        float[] af32 = plArg.m_af32Img;

                        // 1, 3 and 4 samples map to FIT_FLOAT, FIT_RGBF and FIT_RGBAF. Any other
                        // count returns null.
                        if (1 == plArg.m_iSmpPerPx)
                        {
                            filocBmp = new FreeImageAPI32.FreeImageBitmap(
                                plArg.iPxWid,
                                plArg.iPxHei,
                                FreeImageAPI32.FREE_IMAGE_TYPE.FIT_FLOAT);
                            for (int iy = 0; iy < iPxHeiLoc; iy++)
                            {
                                ip = filocBmp.GetScanlinePointer(iy);
                                System.Runtime.InteropServices.Marshal.Copy(
                                    af32,
                                    iPxWidTmp * (iPxHeiLoc - iy - 1),
                                    ip,
                                    iPxWidLoc);
                            }
                        }
                        else if (3 == plArg.m_iSmpPerPx)
                        {
                            filocBmp = new FreeImageAPI32.FreeImageBitmap(
                                plArg.iPxWid,
                                plArg.iPxHei,
                                FreeImageAPI32.FREE_IMAGE_TYPE.FIT_RGBF);
                            for (int iy = 0; iy < iPxHeiLoc; iy++)
                            {
                                ip = filocBmp.GetScanlinePointer(iy);
                                System.Runtime.InteropServices.Marshal.Copy(
                                    af32,
                                    3 * iPxWidTmp * (iPxHeiLoc - iy - 1),
                                    ip,
                                    3 * iPxWidLoc);
                            }
                        }
                        else if (4 == plArg.m_iSmpPerPx)
                        {
                            filocBmp = new FreeImageAPI32.FreeImageBitmap(
                                plArg.iPxWid,
                                plArg.iPxHei,
                                FreeImageAPI32.FREE_IMAGE_TYPE.FIT_RGBAF);
                            for (int iy = 0; iy < iPxHeiLoc; iy++)
                            {
                                ip = filocBmp.GetScanlinePointer(iy);
                                System.Runtime.InteropServices.Marshal.Copy(
                                    af32,
                                    4 * iPxWidTmp * (iPxHeiLoc - iy - 1),
                                    ip,
                                    4 * iPxWidLoc);
                            }
                        }

                        break;

                    // One sample maps to FIT_DOUBLE. Two samples map to FIT_COMPLEX, matching the
                    // 2-sample Plane the load path builds from complex images.
                    case TypData.d64:
                        double[] ad64Cnv = plArg.m_ad64Img;

                        if (1 == plArg.m_iSmpPerPx)
                        {
                            filocBmp = new FreeImageAPI32.FreeImageBitmap(
                                plArg.iPxWid,
                                plArg.iPxHei,
                                FreeImageAPI32.FREE_IMAGE_TYPE.FIT_DOUBLE);
                            for (int iy = 0; iy < iPxHeiLoc; iy++)
                            {
                                ip = filocBmp.GetScanlinePointer(iy);
                                System.Runtime.InteropServices.Marshal.Copy(
                                    ad64Cnv,
                                    iPxWidTmp * (iPxHeiLoc - iy - 1),
                                    ip,
                                    iPxWidLoc);
                            }
                        }
                        else if (2 == plArg.m_iSmpPerPx)
                        {
                            filocBmp = new FreeImageAPI32.FreeImageBitmap(
                                plArg.iPxWid,
                                plArg.iPxHei,
                                FreeImageAPI32.FREE_IMAGE_TYPE.FIT_COMPLEX);
                            for (int iy = 0; iy < iPxHeiLoc; iy++)
                            {
                                ip = filocBmp.GetScanlinePointer(iy);
                                // Each row copies 2 × width doubles. With width 5, source row
                                // height − iy − 1 starts at 10·(height − iy − 1).
                                System.Runtime.InteropServices.Marshal.Copy(
                                    ad64Cnv,
                                    2 * iPxWidTmp * (iPxHeiLoc - iy - 1),
                                    ip,
                                    2 * iPxWidLoc);
                            }
                        }

                        break;
                }

                // Null here means typData had no case or the sample count matched no branch, and
                // strErrOut is then null.
                return filocBmp;
            }
            catch (Exception ex)
            {
                // The message has the same three-part layout as the other catch blocks, with this
                // builder's own resource text.
                strErrOut =
                    Plane_str.calcFiBmpOfPl_Error + "\n"
                    + string.Format(Plane_str._EX_MSG, ex.Message) + "\n"
                    + ex.StackTrace + "\n";
                return null;
            }
        }

        #endregion
    }
}
