/*
 * Moves Plane pixel data to and from encoded image bytes through three native wrappers: FreeImage
 * bitmaps for general file formats, CharLS for JPEG-LS, and the IJG lossless decoder. Most paths
 * come as a 32-bit and a 64-bit twin bound to separate wrapper assemblies. For CharLS and IJG, a
 * public dispatcher picks the twin by IntPtr.Size, so a process with 4-byte pointers uses the W32
 * types. Before encoding, planes are reduced to one sample (two-sample planes through convMono) or
 * to a fixed three-sample RGB order, and signed integer samples pass through CastConv.invMsb.
 * Decoding builds a new Plane from the wrapper's output arrays, reading them as signed when asked.
 * Failures are mostly reported as a null result with a message in strErrOut rather than as
 * exceptions.
 */
using buf_prinerix;
using CharLsW32;
using CharLsW64;
using FileSysPrinerix;
using FreeImageAPI32;
using FreeImageAPI64;
using IjgLessW32;
using IjgLessW64;
using misc;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using img_prinerix.Properties;


namespace img_prinerix {
    /// <summary>
    /// Abstraction of a 2-d array of integers or floating numbers
    /// </summary>
    public partial class Plane {
        /// <summary>
        /// Builds a bitmap in the 64-bit FreeImage wrapper from a Plane, choosing the FreeImage
        /// pixel type from typData and the sample count. It returns null in four cases: FreeImage
        /// is unavailable (with a message), the sample count is below 1, no case matches the type
        /// and count so fiB stays null, or an exception is caught into strErrOut. The argument
        /// check sits outside the try, so a null plane throws instead.
        /// </summary>
        private static FreeImageAPI64.FreeImageBitmap calcFiBmpOfPl64(Plane plArg, out string strErrOut) {
            if (null == plArg) {
                throw new ArgumentNullException("plArg");
            }
            // Cleared up front, so a null return with a null message means the plane's layout had
            // no matching case, not that an exception occurred.
            strErrOut = null;

            // test FreeImage is available.

            try {
                // Runs inside the try, so the unavailable case returns a fixed message, while
                // anything thrown later is reported with its message and stack trace.
                if (!FreeImageAPI64.FreeImage.IsAvailable()) {
                    strErrOut = Plane_str.calcFiBmpOfPl_NotAvailable;
                    return null;
                }

                FreeImageAPI64.FreeImageBitmap fiB = null;

                IntPtr pch;

                // iScanLine is the plane's height, the number of rows copied. iWidth and iPxWid
                // both hold the width: iWidth scales the source offsets, and iPxWid is the element
                // count copied per row.
                int iScanLine = plArg.iPxHei;
                int iPxWid = plArg.iPxWid;
                int iWidth = plArg.iPxWid;

                // Create a new FreeImageBitmap

                Plane pl = null;
                byte[] aui8;
                double[] ad64;
                short[] ai16;
                int[] ai32;
                float[] af32;
                double[] ad64Cnv;
                int i, j, k;

                switch (plArg.typData) {
                    case TypData.i8:
                    case TypData.ui8:
                        aui8 = null;
                        // Normalises the sample layout. One sample is used as is, and two are
                        // reduced by convMono with the weight array {1.0, 0.0}. Three or more go
                        // through convRgb with aiOffByRgb210, unless the plane already has exactly
                        // three samples at offsets 2, 1, 0, in which case it is used unchanged.
                        if (plArg.m_iSmpPerPx < 1) { return null; } else if (1 == plArg.m_iSmpPerPx) {
                            pl = plArg;
                        } else if (2 == plArg.m_iSmpPerPx) {
                            ad64 = new double[2] { 1.0, 0.0 };
                            pl = plArg.convMono(ad64);
                        } else if (3 <= plArg.m_iSmpPerPx) {
                            if (3 != plArg.m_iSmpPerPx || plArg.aiOffbyRgb[0] != 2 || plArg.aiOffbyRgb[1] != 1 || plArg.aiOffbyRgb[2] != 0) {
                                pl = plArg.convRgb(aiOffByRgb210);
                            } else {
                                pl = plArg;
                            }
                        }

                        // Signed bytes are converted to a byte array and then passed through
                        // invMsb. Unsigned data uses the plane's own array directly, which is safe
                        // here because Marshal.Copy only reads from it.
                        if (TypData.i8 == pl.typData) {
                            aui8 = CastConv.convArray(pl.m_ai8Img);
                            CastConv.invMsb(aui8);
                        } else {
                            aui8 = pl.m_aui8Img;
                        }

                        // Plane rows run top to bottom and FreeImage scanlines bottom to top, so
                        // scanline i takes plane row iScanLine-i-1. Example: width 4, height 3,
                        // i=0 copies 4 bytes from offset 4*(3-0-1)=8, the last plane row.
                        if (1 == pl.m_iSmpPerPx) {
                            fiB = new FreeImageAPI64.FreeImageBitmap(iWidth, iScanLine, PixelFormat.Format8bppIndexed);
                            //  pixels by scan lines
                            for (i = 0; i < iScanLine; i++) {
                                // Obtain the start of the current scan
                                pch = fiB.GetScanlinePointer(i);
                                // copy the scanline data to the bitmap

                                // Plane:
                                // left-to-right, top-to-bottom
                                //
                                // FreeImage:
                                // left-to-right, bottom-to-top
                                //
                                Marshal.Copy(aui8, iWidth * (iScanLine - i - 1), pch, iPxWid);
                            }
                        } else if (3 <= pl.m_iSmpPerPx) {
                            // Each row holds 3*width interleaved bytes. Example: width 4, height
                            // 3, j=0 copies 12 bytes starting at 3*4*2=24.
                            fiB = new FreeImageAPI64.FreeImageBitmap(iWidth, iScanLine, PixelFormat.Format24bppRgb);
                            for (j = 0; j < iScanLine; j++) {
                                // Obtain the start of the current scan
                                pch = fiB.GetScanlinePointer(j);
                                // copy the scanline data to the bitmap

                                Marshal.Copy(aui8, 3 * iWidth * (iScanLine - j - 1), pch, 3 * iPxWid);
                            }
                        }
                        break;
                    case TypData.i16:
                    case TypData.ui16:
                        ai16 = null;
                        // Same normalisation as the 8-bit case, except the RGB target is
                        // aiOffByRgb012, and a three-sample plane is kept as is only when its
                        // offsets are 0, 1, 2.
                        if (plArg.m_iSmpPerPx < 1) { return null; } else if (1 == plArg.m_iSmpPerPx) {
                            pl = plArg;
                        } else if (2 == plArg.m_iSmpPerPx) {
                            ad64 = new double[2] { 1.0, 0.0 };
                            pl = plArg.convMono(ad64);
                        } else if (3 <= plArg.m_iSmpPerPx) {
                            if (3 != plArg.m_iSmpPerPx || plArg.aiOffbyRgb[0] != 0 || plArg.aiOffbyRgb[1] != 1 || plArg.aiOffbyRgb[2] != 2) {
                                pl = plArg.convRgb(aiOffByRgb012);
                            } else {
                                pl = plArg;
                            }
                        }

                        // Clone gives invMsb its own copy, leaving the plane's pixel array
                        // unchanged.
                        if (TypData.i16 == pl.typData) {
                            ai16 = (short[])pl.m_ai16Img.Clone();
                            CastConv.invMsb(ai16);
                        } else {
                            // Unsigned data is converted to short[] because Marshal.Copy has no
                            // ushort[] overload. The bit patterns are what reach the bitmap.
                            ai16 = CastConv.convArray(pl.m_aui16Img);
                        }

                        // Only one and three samples are handled. Any other count after
                        // normalisation leaves fiB null, so the method returns null.
                        switch (pl.m_iSmpPerPx) {
                            case 1:
                                // A single-channel unsigned 16-bit FreeImage type. Each row copies
                                // iPxWid shorts from the flipped row offset.
                                fiB = new FreeImageAPI64.FreeImageBitmap(iWidth, iScanLine, FreeImageAPI64.FREE_IMAGE_TYPE.FIT_UINT16);
                                for (k = 0; k < iScanLine; k++) {
                                    pch = fiB.GetScanlinePointer(k);
                                    Marshal.Copy(ai16, iWidth * (iScanLine - k - 1), pch, iPxWid);
                                }
                                break;
                            case 3:
                                // The plane's dimensions equal iWidth and iScanLine, so this
                                // matches the other cases. Each row copies 3*width shorts, and the
                                // offset scales by 3 as in the 8-bit RGB case.
                                fiB = new FreeImageAPI64.FreeImageBitmap(plArg.iPxWid, plArg.iPxHei, PixelFormat.Format48bppRgb);
                                for (j = 0; j < iScanLine; j++) {
                                    pch = fiB.GetScanlinePointer(j);
                                    // copy the scanline data to the bitmap

                                    Marshal.Copy(ai16, 3 * iWidth * (iScanLine - j - 1), pch, 3 * iPxWid);
                                }
                                break;
                        }
                        break;

                    // 32-bit data gets no sample normalisation, and only one-sample planes produce
                    // a bitmap. Any other count returns null.
                    case TypData.i32:
                    case TypData.ui32:
                        ai32 = null;

                        // Signed data is cloned before invMsb so the plane is not modified.
                        // Unsigned data is converted to int[] because Marshal.Copy has no uint[]
                        // overload.
                        if (plArg.typData == TypData.i32) {
                            ai32 = (int[])plArg.m_ai32Img.Clone();
                            CastConv.invMsb(ai32);
                        } else {
                            ai32 = CastConv.convArray(plArg.m_aui32Img);
                        }

                        if (1 == plArg.m_iSmpPerPx) {
                            // FIT_UINT32 holds one 32-bit value per pixel, matching the
                            // single-sample restriction above.
                            fiB = new FreeImageAPI64.FreeImageBitmap(plArg.iPxWid, plArg.iPxHei, FreeImageAPI64.FREE_IMAGE_TYPE.FIT_UINT32);

                            for (i = 0; i < iScanLine; i++) {
                                pch = fiB.GetScanlinePointer(i);
                                // copy the scanline data to the bitmap

                                Marshal.Copy(ai32, iWidth * (iScanLine - i - 1), pch, iPxWid);
                            }
                        }
                        break;

                    // Float data is copied straight from the plane's array. One, three and four
                    // samples map to FIT_FLOAT, FIT_RGBF and FIT_RGBAF. Any other count returns
                    // null.
                    case TypData.f32:
                        af32 = plArg.m_af32Img;

                        if (1 == plArg.m_iSmpPerPx) {
                            fiB = new FreeImageAPI64.FreeImageBitmap(plArg.iPxWid, plArg.iPxHei, FreeImageAPI64.FREE_IMAGE_TYPE.FIT_FLOAT);

                            for (i = 0; i < iScanLine; i++) {
                                pch = fiB.GetScanlinePointer(i);
                                // copy the scanline data to the bitmap

                                Marshal.Copy(af32, iWidth * (iScanLine - i - 1), pch, iPxWid);
                            }
                        } else if (3 == plArg.m_iSmpPerPx) {
                            fiB = new FreeImageAPI64.FreeImageBitmap(plArg.iPxWid, plArg.iPxHei, FreeImageAPI64.FREE_IMAGE_TYPE.FIT_RGBF);

                            for (i = 0; i < iScanLine; i++) {
                                pch = fiB.GetScanlinePointer(i);
                                // copy the scanline data to the bitmap

                                Marshal.Copy(af32, 3 * iWidth * (iScanLine - i - 1), pch, 3 * iPxWid);
                            }
                        } else if (4 == plArg.m_iSmpPerPx) {
                            fiB = new FreeImageAPI64.FreeImageBitmap(plArg.iPxWid, plArg.iPxHei, FreeImageAPI64.FREE_IMAGE_TYPE.FIT_RGBAF);

                            for (i = 0; i < iScanLine; i++) {
                                pch = fiB.GetScanlinePointer(i);
                                // Four floats per pixel. Example: width 4, height 3, i=0 copies 16
                                // floats starting at 4*4*2=32.
                                Marshal.Copy(af32, 4 * iWidth * (iScanLine - i - 1), pch, 4 * iPxWid);
                            }
                        }
                        break;
                    // Double data with one sample becomes FIT_DOUBLE. Two samples become
                    // FIT_COMPLEX, where each pixel is a pair of doubles, so each row copies
                    // 2*width values. Example: width 4, height 3, i=0 starts at 2*4*2=16.
                    case TypData.d64:
                        ad64Cnv = plArg.m_ad64Img;
                        if (1 == plArg.m_iSmpPerPx) {
                            fiB = new FreeImageAPI64.FreeImageBitmap(plArg.iPxWid, plArg.iPxHei, FreeImageAPI64.FREE_IMAGE_TYPE.FIT_DOUBLE);
                            for (i = 0; i < iScanLine; i++) {
                                pch = fiB.GetScanlinePointer(i);
                                Marshal.Copy(ad64Cnv, iWidth * (iScanLine - i - 1), pch, iPxWid);
                            }
                        } else if (2 == plArg.m_iSmpPerPx) {
                            fiB = new FreeImageAPI64.FreeImageBitmap(plArg.iPxWid, plArg.iPxHei, FreeImageAPI64.FREE_IMAGE_TYPE.FIT_COMPLEX);
                            for (i = 0; i < iScanLine; i++) {
                                pch = fiB.GetScanlinePointer(i);
                                Marshal.Copy(ad64Cnv, 2 * iWidth * (iScanLine - i - 1), pch, 2 * iPxWid);
                            }
                        }
                        break;
                }

                // May be null when the type and sample count matched no case above.
                return fiB;
            } catch (Exception ex) {
                // Combines two resource strings with the exception message and stack trace,
                // separated by newlines.
                strErrOut = Plane_str.calcFiBmpOfPl_Error + "\n" + String.Format(Plane_str._EX_MSG, ex.Message) + "\n" + ex.StackTrace + "\n";
                return null;
            }
        }

        /// <summary>
        /// Serialises a FreeImage bitmap from the 32-bit wrapper into memory with the given format
        /// and save flags. The resulting byte array is padded to an even length. A null bitmap or
        /// any exception gives null plus a message.
        /// </summary>
        private static byte[] calcAbyFromFiBmp32(
              FreeImageAPI32.FreeImageBitmap fiBmpArg,
            FreeImageAPI32.FREE_IMAGE_FORMAT fmtArg,
            FreeImageAPI32.FREE_IMAGE_SAVE_FLAGS flagArg,
            out string strErrOut) {
            strErrOut = null;

            if (null == fiBmpArg) {
                strErrOut = "Plane::calcAbyFromFiBmp32(): fiBmpArg is null.";
                return null;
            }

            try {
                MemoryStream memOut = new MemoryStream();

                fiBmpArg.Save(memOut, fmtArg, flagArg);

                //Make even number of bytes
                long lLength;
                lLength = memOut.Length;
                // An odd length gains one byte, for example 1001 becomes 1002. MemoryStream fills
                // the bytes added by SetLength with zero.
                if (0 != lLength % 2) {
                    memOut.SetLength(lLength + 1);
                }

                // ToArray returns all Length bytes, including the pad, whatever the stream
                // position is.
                return memOut.ToArray();
            } catch (Exception ex) {
                strErrOut = string.Format("Plane::calcAbyFromFiBmp(): Error:{0}\n{1}"
                    , ex.Message, ex.StackTrace);
                return null;
            }
        }

        /// <summary>
        /// Follows the same steps as calcAbyFromFiBmp32 with FreeImageAPI64 types. The two behave
        /// identically only as long as they are edited together.
        /// </summary>
        private static byte[] calcAbyFromFiBmp64(
              FreeImageAPI64.FreeImageBitmap fiBmpArg,
            FreeImageAPI64.FREE_IMAGE_FORMAT fmtArg,
            FreeImageAPI64.FREE_IMAGE_SAVE_FLAGS flagArg,
            out string strErrOut) {
            strErrOut = null;

            if (null == fiBmpArg) {
                strErrOut = "Plane::calcAbyFromFiBmp64(): fiBmpArg is null.";
                return null;
            }

            try {
                MemoryStream memOut = new MemoryStream();

                fiBmpArg.Save(memOut, fmtArg, flagArg);

                //Make even number of bytes
                long lLength;
                lLength = memOut.Length;
                if (0 != lLength % 2) {
                    memOut.SetLength(lLength + 1);
                }

                return memOut.ToArray();
            } catch (Exception ex) {
                strErrOut = string.Format("Plane::calcAbyFromFiBmp(): Error:{0}\n{1}"
                    , ex.Message, ex.StackTrace);
                return null;
            }
        }

        /// <summary>
        /// Wraps the serialised bytes in a bBuf. On failure the null array is still handed to the
        /// bBuf constructor, so the failure shows only through strErrOut.
        /// </summary>
        private static bBuf calcBufFromFiBmp32(
              FreeImageAPI32.FreeImageBitmap fiBmpArg,
            FreeImageAPI32.FREE_IMAGE_FORMAT fmtArg,
            FreeImageAPI32.FREE_IMAGE_SAVE_FLAGS flagArg,
            out string strErrOut) {
            return new bBuf(calcAbyFromFiBmp32(fiBmpArg, fmtArg, flagArg, out strErrOut));
        }

        private static bBuf calcBufFromFiBmp64(
              FreeImageAPI64.FreeImageBitmap fiBmpArg,
            FreeImageAPI64.FREE_IMAGE_FORMAT fmtArg,
            FreeImageAPI64.FREE_IMAGE_SAVE_FLAGS flagArg,
            out string strErrOut) {
            return new bBuf(calcAbyFromFiBmp64(fiBmpArg, fmtArg, flagArg, out strErrOut));
        }
        /// <summary>
        /// Adds one more wrapping layer, bytes to bBuf to bString. The 32-bit form is private and
        /// the 64-bit form below is public.
        /// </summary>
        private static bString calcBstrFromFiBmp32(
              FreeImageAPI32.FreeImageBitmap fiBmpArg,
            FreeImageAPI32.FREE_IMAGE_FORMAT fmtArg,
            FreeImageAPI32.FREE_IMAGE_SAVE_FLAGS flagArg,
            out string strErrOut) {
            return new bString(calcBufFromFiBmp32(fiBmpArg, fmtArg, flagArg, out strErrOut));
        }

        public static bString calcBstrFromFiBmp64(
              FreeImageAPI64.FreeImageBitmap fiBmpArg,
            FreeImageAPI64.FREE_IMAGE_FORMAT fmtArg,
            FreeImageAPI64.FREE_IMAGE_SAVE_FLAGS flagArg,
            out string strErrOut) {
            return new bString(calcBufFromFiBmp64(fiBmpArg, fmtArg, flagArg, out strErrOut));
        }

        /// <summary>
        /// This method calculates a number of bytes per sample on a JpegLs file.
        /// </summary>
        private static int calcDepthOfCharLs32(bString bstrArg, bool isSignedArg) {
            // Reads only the JPEG-LS header, without decoding pixels. It returns 0 for a null
            // string, a failed header read or zero components; otherwise it returns the header's
            // bytes per sample. JpegLsReadHeader returns true on failure, as the early return
            // shows.
            if (null == bstrArg) {
                return 0;
            }

            CharLsW32.CharLsW charLs = new CharLsW32.CharLsW();

            bBuf bufCmp = bstrArg.readToBbuf();
            // The whole compressed stream is handed to the wrapper through abyCmp before the
            // header is parsed.
            charLs.abyCmp = bufCmp.abyData;

            if (charLs.JpegLsReadHeader()) {
                return 0;
            }

            if (0 == charLs.iComponents) {
                return 0;
            }

            return charLs.iBytesPerSample;
        }
        /// <summary>
        /// Same steps as calcDepthOfCharLs32 using the 64-bit CharLS wrapper.
        /// </summary>
        private static int calcDepthOfCharLs64(bString bstrArg, bool isSignedArg) {
            if (null == bstrArg) {
                return 0;
            }

            CharLsW64.CharLsW charLs = new CharLsW64.CharLsW();

            bBuf bufCmp = bstrArg.readToBbuf();
            charLs.abyCmp = bufCmp.abyData;

            if (charLs.JpegLsReadHeader()) {
                return 0;
            }

            if (0 == charLs.iComponents) {
                return 0;
            }

            return charLs.iBytesPerSample;
        }
        public static int calcDepthOfCharLs(bString bstrArg, bool isSignedArg) {
            // IntPtr.Size is 4 in a 32-bit process, so that case uses the W32 wrapper; any other
            // size uses the W64 one.
            if (4 == IntPtr.Size) {
                return calcDepthOfCharLs32(bstrArg, isSignedArg);
            } else {
                return calcDepthOfCharLs64(bstrArg, isSignedArg);
            }
        }

        /// <summary>
        /// Decodes a JPEG-LS stream with the 32-bit CharLS wrapper and builds a Plane from the
        /// decoded arrays. The Plane constructor receives height, width, component count and the
        /// two caller doubles in that order.
        /// </summary>
        private static Plane calcPlaneFromBstrImgByCharLs32(bString bstrArg, Bool3 is3SignedArg, double dRsArg, double dRiArg, out string strErrOut) {
            strErrOut = null;

            if (null == bstrArg) {
                strErrOut = "calcPlaneFromBstrImgByCharLs(): bstrArg is null.";
                return null;
            }

            CharLsW32.CharLsW charLs = new CharLsW32.CharLsW();

            bBuf bufCmp = bstrArg.readToBbuf();
            charLs.abyCmp = bufCmp.abyData;

            // The || chain short-circuits, so decoding runs only after a readable header with at
            // least one component. Each wrapper call returns true on failure.
            if (charLs.JpegLsReadHeader() || (0 == charLs.iComponents) || charLs.JpegLsDecode()) {
                strErrOut = "calcPlaneFromBstrImgByCharLs(): CharLsW failed during decoding.";
                return null;
            }

            // The sign choice depends on sample size. One-byte samples are signed only for
            // Bool3.true_, while two- and four-byte samples are also signed for Bool3.depend_.
            // Example: two bytes per sample with depend_ yields a short[] plane. Signed results
            // are a plain array conversion, with no invMsb step.
            switch (charLs.iBytesPerSample) {
                case 1:
                    if (Bool3.true_ == is3SignedArg) {
                        sbyte[] ai8Img = CastConv.convArray(charLs.aui8UnCmp);
                        return new Plane(ai8Img, charLs.iHeight, charLs.iWidth, charLs.iComponents, dRsArg, dRiArg);
                    } else {
                        return new Plane(charLs.aui8UnCmp, charLs.iHeight, charLs.iWidth, charLs.iComponents, dRsArg, dRiArg);
                    }
                case 2:
                    if (Bool3.true_ == is3SignedArg || Bool3.depend_ == is3SignedArg) {
                        short[] ai16Img = CastConv.convArray(charLs.aui16UnCmp);
                        return new Plane(ai16Img, charLs.iHeight, charLs.iWidth, charLs.iComponents, dRsArg, dRiArg);
                    } else {
                        return new Plane(charLs.aui16UnCmp, charLs.iHeight, charLs.iWidth, charLs.iComponents, dRsArg, dRiArg);
                    }
                case 4:
                    if (Bool3.true_ == is3SignedArg || Bool3.depend_ == is3SignedArg) {
                        int[] ai32Img = CastConv.convArray(charLs.aui32UnCmp);
                        return new Plane(ai32Img, charLs.iHeight, charLs.iWidth, charLs.iComponents, dRsArg, dRiArg);
                    } else {
                        return new Plane(charLs.aui32UnCmp, charLs.iHeight, charLs.iWidth, charLs.iComponents, dRsArg, dRiArg);
                    }
            }
            // Any other bytes-per-sample value lands here and returns null, with strErrOut still
            // null.
            return null;
        }

        /// <summary>
        /// Same decoding path as calcPlaneFromBstrImgByCharLs32 using the 64-bit CharLS wrapper.
        /// </summary>
        private static Plane calcPlaneFromBstrImgByCharLs64(bString bstrArg, Bool3 is3SignedArg, double dRsArg, double dRiArg, out string strErrOut) {
            strErrOut = null;

            if (null == bstrArg) {
                strErrOut = "calcPlaneFromBstrImgByCharLs(): bstrArg is null.";
                return null;
            }

            CharLsW64.CharLsW charLs = new CharLsW64.CharLsW();

            bBuf bufCmp = bstrArg.readToBbuf();
            charLs.abyCmp = bufCmp.abyData;

            if (charLs.JpegLsReadHeader() || (0 == charLs.iComponents) || charLs.JpegLsDecode()) {
                strErrOut = "calcPlaneFromBstrImgByCharLs(): CharLsW failed during decoding.";
                return null;
            }

            switch (charLs.iBytesPerSample) {
                case 1:
                    if (Bool3.true_ == is3SignedArg) {
                        sbyte[] ai8Img = CastConv.convArray(charLs.aui8UnCmp);
                        return new Plane(ai8Img, charLs.iHeight, charLs.iWidth, charLs.iComponents, dRsArg, dRiArg);
                    } else {
                        return new Plane(charLs.aui8UnCmp, charLs.iHeight, charLs.iWidth, charLs.iComponents, dRsArg, dRiArg);
                    }
                case 2:
                    if (Bool3.true_ == is3SignedArg || Bool3.depend_ == is3SignedArg) {
                        short[] ai16Img = CastConv.convArray(charLs.aui16UnCmp);
                        return new Plane(ai16Img, charLs.iHeight, charLs.iWidth, charLs.iComponents, dRsArg, dRiArg);
                    } else {
                        return new Plane(charLs.aui16UnCmp, charLs.iHeight, charLs.iWidth, charLs.iComponents, dRsArg, dRiArg);
                    }
                case 4:
                    if (Bool3.true_ == is3SignedArg || Bool3.depend_ == is3SignedArg) {
                        int[] ai32Img = CastConv.convArray(charLs.aui32UnCmp);
                        return new Plane(ai32Img, charLs.iHeight, charLs.iWidth, charLs.iComponents, dRsArg, dRiArg);
                    } else {
                        return new Plane(charLs.aui32UnCmp, charLs.iHeight, charLs.iWidth, charLs.iComponents, dRsArg, dRiArg);
                    }
            }
            return null;
        }

        /// <summary>
        /// Calculate Plane-instance of the file-image of JpegLS, committing a decode process of the library, CharLS.
        /// </summary>
        public static Plane calcPlaneFromBstrImgByCharLs(bString bstrArg, Bool3 is3SignedArg, double dRsArg, double dRiArg, out string strErrOut) {
            // Chooses the CharLS wrapper matching the process pointer size, as in
            // calcDepthOfCharLs.
            if (4 == IntPtr.Size) {
                return calcPlaneFromBstrImgByCharLs32(bstrArg, is3SignedArg, dRsArg, dRiArg, out strErrOut);
            } else {
                return calcPlaneFromBstrImgByCharLs64(bstrArg, is3SignedArg, dRsArg, dRiArg, out strErrOut);
            }
        }

        /// <summary>
        /// Encodes a Plane to a JPEG-LS byte stream with the 32-bit CharLS wrapper. iErrArg is
        /// passed unchanged to setPara. The encoded bytes are read back from abyCmp after
        /// JpegLsEncode reports success.
        /// </summary>
        private static byte[] calcAbyFromPlaneByCharLs32(Plane plArg, int iErrArg, out string strErrOut) {
            strErrOut = null;
            if (null == plArg) {
                strErrOut = "calcAbyFromPlaneByCharLs(plane plArg, int iErrArg): plArg is null.";
                return null;
            }

            Plane pl = null;

            // A sample count below 1 returns null without setting a message.
            if (plArg.m_iSmpPerPx < 1) {
                return null;
            } else if (1 == plArg.m_iSmpPerPx) {
                pl = plArg;
            } else if (2 == plArg.m_iSmpPerPx) {
                // Two-sample planes are reduced with the weight array {1.0, 0.0}. Three or more
                // samples go to offsets 0, 1, 2 unless the plane already has exactly three samples
                // in that order.
                pl = plArg.convMono(new double[2] { 1.0, 0.0 });
            } else if (3 <= plArg.m_iSmpPerPx) {
                if (3 != plArg.m_iSmpPerPx || plArg.aiOffbyRgb[0] != 0 || plArg.aiOffbyRgb[1] != 1 || plArg.aiOffbyRgb[2] != 2) {
                    pl = plArg.convRgb(aiOffByRgb012);
                } else {
                    pl = plArg;
                }
            }

            CharLsW32.CharLsW charLs = new CharLsW32.CharLsW();

            // Parameters come from the normalised plane, not the argument. The width appears in
            // two argument positions.
            charLs.setPara(pl.iDepth, pl.m_iSmpPerPx, pl.iPxWid, pl.iPxWid, pl.iPxHei, iErrArg);
            switch (pl.typData) {
                case TypData.i8:
                case TypData.ui8:
                    byte[] aui8 = null;

                    // Unsigned planes hand their own array to the wrapper. Signed planes are
                    // converted to a new unsigned array, which then passes through invMsb.
                    if (pl.typData == TypData.ui8) { aui8 = pl.m_aui8Img; }
                    if (pl.typData == TypData.i8) {
                        aui8 = CastConv.convArray(pl.m_ai8Img);
                        CastConv.invMsb(aui8);
                    }
                    // Catches a plane whose array for its declared type is null, before the
                    // wrapper is asked to encode.
                    if (null == aui8) {
                        strErrOut = "calcAbyFromPlaneByCharLs(plane plArg, int iErrArg): source not set.";
                        return null;
                    }
                    charLs.aui8UnCmp = aui8;
                    break;

                case TypData.i16:
                case TypData.ui16:
                    ushort[] aui16 = null;
                    if (pl.typData == TypData.ui16) { aui16 = pl.m_aui16Img; }
                    if (pl.typData == TypData.i16) {
                        aui16 = CastConv.convArray(pl.m_ai16Img);
                        CastConv.invMsb(aui16);
                    }
                    if (null == aui16) {
                        strErrOut = "calcAbyFromPlaneByCharLs(plane plArg, int iErrArg): source not set.";
                        return null;
                    }
                    charLs.aui16UnCmp = aui16;
                    break;

                case TypData.i32:
                case TypData.ui32:
                    uint[] aui32 = null;
                    if (pl.typData == TypData.ui32) { aui32 = pl.m_aui32Img; }
                    if (pl.typData == TypData.i32) {
                        aui32 = CastConv.convArray(pl.m_ai32Img);
                        CastConv.invMsb(aui32);
                    }
                    if (null == aui32) {
                        strErrOut = "calcAbyFromPlaneByCharLs(plane plArg, int iErrArg): source not set.";
                        return null;
                    }
                    charLs.aui32UnCmp = aui32;
                    break;
            }

            // JpegLsEncode returns true on failure. After success, abyCmp holds the compressed
            // output.
            if (charLs.JpegLsEncode()) {
                strErrOut = "calcAbyFromPlaneByCharLs(plane plArg, int iErrArg): Encode failed.";
                return null;
            }

            return charLs.abyCmp;
        }

        /// <summary>
        /// Same encoding path as calcAbyFromPlaneByCharLs32 using the 64-bit CharLS wrapper.
        /// </summary>
        private static byte[] calcAbyFromPlaneByCharLs64(Plane plArg, int iErrArg, out string strErrOut) {
            strErrOut = null;
            if (null == plArg) {
                strErrOut = "calcAbyFromPlaneByCharLs(plane plArg, int iErrArg): plArg is null.";
                return null;
            }

            Plane pl = null;

            if (plArg.m_iSmpPerPx < 1) {
                return null;
            } else if (1 == plArg.m_iSmpPerPx) {
                pl = plArg;
            } else if (2 == plArg.m_iSmpPerPx) {
                pl = plArg.convMono(new double[2] { 1.0, 0.0 });
            } else if (3 <= plArg.m_iSmpPerPx) {
                if (3 != plArg.m_iSmpPerPx || plArg.aiOffbyRgb[0] != 0 || plArg.aiOffbyRgb[1] != 1 || plArg.aiOffbyRgb[2] != 2) {
                    pl = plArg.convRgb(aiOffByRgb012);
                } else {
                    pl = plArg;
                }
            }

            CharLsW64.CharLsW charLs = new CharLsW64.CharLsW();

            charLs.setPara(pl.iDepth, pl.m_iSmpPerPx, pl.iPxWid, pl.iPxWid, pl.iPxHei, iErrArg);
            switch (pl.typData) {
                case TypData.i8:
                case TypData.ui8:
                    byte[] aui8 = null;

                    if (pl.typData == TypData.ui8) { aui8 = pl.m_aui8Img; }
                    if (pl.typData == TypData.i8) {
                        aui8 = CastConv.convArray(pl.m_ai8Img);
                        CastConv.invMsb(aui8);
                    }
                    if (null == aui8) {
                        strErrOut = "calcAbyFromPlaneByCharLs(plane plArg, int iErrArg): source not set.";
                        return null;
                    }
                    charLs.aui8UnCmp = aui8;
                    break;

                case TypData.i16:
                case TypData.ui16:
                    ushort[] aui16 = null;

                    if (pl.typData == TypData.ui16) { aui16 = pl.m_aui16Img; }
                    if (pl.typData == TypData.i16) {
                        aui16 = CastConv.convArray(pl.m_ai16Img);
                        CastConv.invMsb(aui16);
                    }
                    if (null == aui16) {
                        strErrOut = "calcAbyFromPlaneByCharLs(plane plArg, int iErrArg): source not set.";
                        return null;
                    }
                    charLs.aui16UnCmp = aui16;
                    break;

                case TypData.i32:
                case TypData.ui32:
                    uint[] aui32 = null;

                    if (pl.typData == TypData.ui32) { aui32 = pl.m_aui32Img; }
                    if (pl.typData == TypData.i32) {
                        aui32 = CastConv.convArray(pl.m_ai32Img);
                        CastConv.invMsb(aui32);
                    }
                    if (null == aui32) {
                        strErrOut = "calcAbyFromPlaneByCharLs(plane plArg, int iErrArg): source not set.";
                        return null;
                    }
                    charLs.aui32UnCmp = aui32;
                    break;
            }

            if (charLs.JpegLsEncode()) {
                strErrOut = "calcAbyFromPlaneByCharLs(plane plArg, int iErrArg): Encode failed.";
                return null;
            }

            return charLs.abyCmp;
        }

        /// <summary>
        /// Calculate byte[] of the file-image of JpegLS, committing a encode process of the library, CharLS.
        /// </summary>
        public static byte[] calcAbyFromPlaneByCharLs(Plane plArg, int iErrArg, out string strErrOut) {
            // Chooses the CharLS encoder matching the process pointer size.
            if (4 == IntPtr.Size) {
                return calcAbyFromPlaneByCharLs32(plArg, iErrArg, out strErrOut);
            } else {
                return calcAbyFromPlaneByCharLs64(plArg, iErrArg, out strErrOut);
            }
        }

        /// <summary>
        /// Decodes a lossless JPEG stream with the 32-bit IJG wrapper, taking size and component
        /// count from the stream's own header. The output is always a 16-bit array.
        /// </summary>
        private static Plane calcPlaneFromBstrImgByIjgLess32(bString bstrArg, bool isSignedArg, double dRsArg, double dRiArg, out string strErrOut) {
            strErrOut = null;

            if (null == bstrArg) {
                strErrOut = "calcPlaneFromBstrImgByIjgLess(): bstrArg is null.";
                return null;
            }

            IjgLessW32.IjgLessW ijgLess = new IjgLessW32.IjgLessW();
            // Copies Plane's static isDllDlg setting to the wrapper before any read call.
            ijgLess.isDllDlg = Plane.isDllDlg;

            bBuf bufCmp = bstrArg.readToBbuf();
            ijgLess.abyCmp = bufCmp.abyData;

            // The header is read first, then the data, and each call returns true on failure. The
            // wrapper's strErr is forwarded when set; otherwise strErrOut stays null.
            if (ijgLess.IjgLessReadHeader()) {
                if (null != ijgLess.strErr) { strErrOut = ijgLess.strErr; }
                return null;
            }

            if (ijgLess.IjgLessReadData()) {
                if (null != ijgLess.strErr) { strErrOut = ijgLess.strErr; }
                return null;
            }

            // A null 16-bit output after a successful read is treated as a failure with its own
            // message.
            if (null == ijgLess.aui16UnCmp) {
                strErrOut = "calcPlaneFromBstrImgByIjgLess(): Output of the encoder is null.";
                return null;
            }

            // Signed output here is a plain conversion to short[], with no invMsb step, unlike the
            // header-less overload below.
            if (isSignedArg) {
                short[] ai16Img = CastConv.convArray(ijgLess.aui16UnCmp);
                return new Plane(ai16Img, ijgLess.iHeight, ijgLess.iWidth, ijgLess.iComponents, dRsArg, dRiArg);
            } else {
                return new Plane(ijgLess.aui16UnCmp, ijgLess.iHeight, ijgLess.iWidth, ijgLess.iComponents, dRsArg, dRiArg);
            }
        }
        /// <summary>
        /// Same steps as the 32-bit header-reading version using the 64-bit IJG wrapper.
        /// </summary>
        private static Plane calcPlaneFromBstrImgByIjgLess64(bString bstrArg, bool isSignedArg, double dRsArg, double dRiArg, out string strErrOut) {
            strErrOut = null;

            if (null == bstrArg) {
                strErrOut = "calcPlaneFromBstrImgByIjgLess(): bstrArg is null.";
                return null;
            }

            IjgLessW64.IjgLessW ijgLess = new IjgLessW64.IjgLessW();
            ijgLess.isDllDlg = Plane.isDllDlg;

            bBuf bufCmp = bstrArg.readToBbuf();
            ijgLess.abyCmp = bufCmp.abyData;

            if (ijgLess.IjgLessReadHeader()) {
                if (null != ijgLess.strErr) { strErrOut = ijgLess.strErr; }
                return null;
            }

            if (ijgLess.IjgLessReadData()) {
                if (null != ijgLess.strErr) { strErrOut = ijgLess.strErr; }
                return null;
            }

            if (null == ijgLess.aui16UnCmp) {
                strErrOut = "calcPlaneFromBstrImgByIjgLess(): Output of the encoder is null.";
                return null;
            }

            if (isSignedArg) {
                short[] ai16Img = CastConv.convArray(ijgLess.aui16UnCmp);
                return new Plane(ai16Img, ijgLess.iHeight, ijgLess.iWidth, ijgLess.iComponents, dRsArg, dRiArg);
            } else {
                return new Plane(ijgLess.aui16UnCmp, ijgLess.iHeight, ijgLess.iWidth, ijgLess.iComponents, dRsArg, dRiArg);
            }
        }

        /// <summary>
        /// Calculate Plane-instance of the file-image of JpegLL, committing a decode process of the library, IJG.
        /// </summary>
        public static Plane calcPlaneFromBstrImgByIjgLess(bString bstrArg, bool isSignedArg, double dRsArg, double dRiArg, out string strErrOut) {
            // Chooses the IJG wrapper matching the process pointer size for header-based decoding.
            if (4 == IntPtr.Size) {
                return calcPlaneFromBstrImgByIjgLess32(bstrArg, isSignedArg, dRsArg, dRiArg, out strErrOut);
            } else {
                return calcPlaneFromBstrImgByIjgLess64(bstrArg, isSignedArg, dRsArg, dRiArg, out strErrOut);
            }
        }

        /// <summary>
        /// Decodes a lossless JPEG stream that is read without a header. The caller supplies the
        /// component count, width and height, and only IjgLessReadData runs.
        /// </summary>
        private static Plane calcPlaneFromBstrImgByIjgLess32(bString bstrArg, int iSmpArg, int iWidArg, int iHeiArg, bool isSignedArg, double dRsArg, double dRiArg, out string strErrOut) {
            strErrOut = null;

            if (null == bstrArg) {
                strErrOut = "calcPlaneFromBstrImgByIjgLess(): bstrArg is null.";
                return null;
            }

            IjgLessW32.IjgLessW ijgLess = new IjgLessW32.IjgLessW();

            bBuf bufCmp = bstrArg.readToBbuf();
            ijgLess.abyCmp = bufCmp.abyData;

            // These must be set before IjgLessReadData, because no header read fills them in this
            // path.
            ijgLess.iComponents = iSmpArg;
            ijgLess.iWidth = iWidArg;
            ijgLess.iHeight = iHeiArg;

            if (ijgLess.IjgLessReadData()) {
                if (null != ijgLess.strErr) { strErrOut = ijgLess.strErr; }
                return null;
            }

            if (null == ijgLess.aui16UnCmp) {
                strErrOut = "calcPlaneFromBstrImgByIjgLess(): Output of the encoder is null.";
                return null;
            }

            // Signed output is converted to short[] and then passed through invMsb, unlike the
            // header-reading overload.
            if (isSignedArg) {
                short[] ai16Img = CastConv.convArray(ijgLess.aui16UnCmp);
                CastConv.invMsb(ai16Img);
                return new Plane(ai16Img, ijgLess.iHeight, ijgLess.iWidth, ijgLess.iComponents, dRsArg, dRiArg);
            } else {
                return new Plane(ijgLess.aui16UnCmp, ijgLess.iHeight, ijgLess.iWidth, ijgLess.iComponents, dRsArg, dRiArg);
            }
        }

        /// <summary>
        /// Same header-less steps as the 32-bit version using the 64-bit IJG wrapper.
        /// </summary>
        private static Plane calcPlaneFromBstrImgByIjgLess64(bString bstrArg, int iSmpArg, int iWidArg, int iHeiArg, bool isSignedArg, double dRsArg, double dRiArg, out string strErrOut) {
            strErrOut = null;

            if (null == bstrArg) {
                strErrOut = "calcPlaneFromBstrImgByIjgLess(): bstrArg is null.";
                return null;
            }

            IjgLessW64.IjgLessW ijgLess = new IjgLessW64.IjgLessW();

            bBuf bufCmp = bstrArg.readToBbuf();
            ijgLess.abyCmp = bufCmp.abyData;

            ijgLess.iComponents = iSmpArg;
            ijgLess.iWidth = iWidArg;
            ijgLess.iHeight = iHeiArg;

            if (ijgLess.IjgLessReadData()) {
                if (null != ijgLess.strErr) { strErrOut = ijgLess.strErr; }
                return null;
            }

            if (null == ijgLess.aui16UnCmp) {
                strErrOut = "calcPlaneFromBstrImgByIjgLess(): Output of the encoder is null.";
                return null;
            }

            if (isSignedArg) {
                short[] ai16Img = CastConv.convArray(ijgLess.aui16UnCmp);
                CastConv.invMsb(ai16Img);
                return new Plane(ai16Img, ijgLess.iHeight, ijgLess.iWidth, ijgLess.iComponents, dRsArg, dRiArg);
            } else {
                return new Plane(ijgLess.aui16UnCmp, ijgLess.iHeight, ijgLess.iWidth, ijgLess.iComponents, dRsArg, dRiArg);
            }
        }

        /// <summary>
        /// Calculate Plane-instance of the file-image of JpegLL, committing a decode process of the library, IJG.
        /// </summary>
        public static Plane calcPlaneFromBstrImgByIjgLess(bString bstrArg, int iSmpArg, int iWidArg, int iHeiArg, bool isSignedArg, double dRsArg, double dRiArg, out string strErrOut) {
            // Chooses the header-less IJG decoder matching the process pointer size.
            if (4 == IntPtr.Size) {
                return calcPlaneFromBstrImgByIjgLess32(bstrArg, iSmpArg, iWidArg, iHeiArg, isSignedArg, dRsArg, dRiArg, out strErrOut);
            } else {
                return calcPlaneFromBstrImgByIjgLess64(bstrArg, iSmpArg, iWidArg, iHeiArg, isSignedArg, dRsArg, dRiArg, out strErrOut);
            }
        }
    }
}
