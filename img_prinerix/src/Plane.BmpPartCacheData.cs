/*
 * Builds display bitmaps from a rectangle of a Plane's samples, keeps a per-frame bitmap cache,
 * exports samples into byte buffers, decodes run-length data and asks FreeImage for an image's
 * depth. calcBmpFromPlanePart maps each sample through a window (WL/WW) onto a 0..65535 scale, can
 * invert it, then looks it up in a gamma table, and optionally in a palette. It writes the result
 * into a managed byte array in rotated or mirrored order and copies that array into the locked
 * bitmap in one step. The cache methods share two dictionaries keyed by frame number: one holds
 * the Bitmap and the other a version number, which getBmpCache checks before it returns anything.
 * The bufData overloads serialize samples either as separate planes or interleaved per pixel, and
 * one pair first re-expresses values for a different intercept and slope. calcDepthOfFreeImage
 * picks the 32-bit or 64-bit FreeImage binding to match the process and then classifies the
 * decoded image.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using img_prinerix.Properties;

namespace img_prinerix {
    /// <summary>
    /// 加工した画像
    /// </summary>
    public partial class Plane {

        /// <summary>
        /// Gammaに基づいてPlaneの一部から画像を切り出して生成する。 表示は何度もするので、スピードが重要
        /// </summary>
        /// <param name="plArg">切り出し前のPlane</param>
        /// <param name="rectOrgArg">切り出し範囲</param>
        /// <param name="iSpinArg">回転(0～3)</param>
        /// <param name="isMirrorArg">ミラーの有無</param>
        /// <param name="isInvArg">色反転の有無</param>
        /// <param name="wlwwArg">WLWW値</param>
        /// <param name="aColPalArg">パレット</param>
        /// <param name="aiGammaArg">Gammaテーブル</param>
        /// <param name="strErrOut">エラー文字列</param>
        /// <returns>切りだした画像 エラーの時は null</returns>
        private static Bitmap calcBmpFromPlanePart(Plane plArg, Rectangle rectOrgArg, int iSpinArg, bool isMirrorArg, bool isInvArg,
                                                    Wlww wlwwArg, Color[] aColPalArg, int[] aiGammaArg, out string strErrOut) {
            // A null plane returns null without setting an error text, so callers cannot tell it
            // apart from "nothing to draw" by strErrOut alone.
            strErrOut = null;
            if (plArg == null) {
                return null;
            }
            // These argument checks sit outside the try block, so they throw to the caller instead
            // of becoming an error string and a null result.
            if (wlwwArg == null) {
                throw new ArgumentNullException("wlwwArg");
            }
            if (aColPalArg == null) {
                throw new ArgumentNullException("aColPalArg");
            }
            if (aiGammaArg == null) {
                throw new ArgumentNullException("aiGammaArg");
            }
            // Only an empty rectangle is rejected. The rectangle may reach outside the plane, and
            // such pixels are handled later in the loops.
            if (rectOrgArg.Width < 1 || rectOrgArg.Height < 1) {
                throw new ArgumentOutOfRangeException("rectOrgArg", Plane_str.calcBmpFromPlanePart_rectOrgArgError);
            }
            if (plArg == null) {
                return null; // ロジックエラー
            }
            Bitmap bmpRet = null;  // 戻り値
            // The bounds are half-open: x runs from iL up to but not including iR, and y from iT
            // up to but not including iB.
            int iL = rectOrgArg.X;
            int iR = rectOrgArg.X + rectOrgArg.Width;
            int iT = rectOrgArg.Y;
            int iB = rectOrgArg.Y + rectOrgArg.Height;
            BitmapData bdBmp;
            IntPtr ptrBuf;  // 操作するメモリのポインタ
            // The window runs from WL - WW/2 to WL + WW/2. For example, WL 40 and WW 400 give 40 -
            // 200 = -160 and 40 + 200 = 240.
            double dWwLow = (wlwwArg.dWl * 2.0f - wlwwArg.dWw) / 2.0f;
            double dWwHi = (wlwwArg.dWl * 2.0f + wlwwArg.dWw) / 2.0f;
            // The 32-bit and 64-bit types, both integer and float, go through the double
            // arithmetic path. Only the 8-bit and 16-bit types use the long path.
            bool isReal = plArg.m_typData == TypData.f32 || plArg.m_typData == TypData.d64 || plArg.m_typData == TypData.i32 || plArg.m_typData == TypData.ui32 || plArg.m_typData == TypData.i64 || plArg.m_typData == TypData.ui64;	// 実数か整数か
            // This converts the window bounds from output units into raw sample units with (value
            // - dRI) / dRS. With dRI -1024 and dRS 1, the bounds -160 and 240 become 864 and 1264.
            dWwLow = (dWwLow - plArg.dRI) / plArg.dRS;
            dWwHi = (dWwHi - plArg.dRI) / plArg.dRS;
            // The ratio is chosen so that a raw span of WW/dRS, multiplied by it and shifted right
            // by 8 bits, covers 0..65535. For WW 400 and dRS 1, 16776960 / 400 = 41942.4.
            double dRatio256 = 0xffff00 * plArg.dRS / wlwwArg.dWw;  // 1677万
            // The long copies are used only by the 8/16-bit path. The casts truncate toward zero.
            long iWwLow = (long)dWwLow;
            long iWwHi = (long)dWwHi;
            long iRatio256 = (long)dRatio256;
            // iSpin packs the rotation into bits 1-2 and the mirror flag into bit 0, giving values
            // 0..7. Odd values of iSpinArg swap the output width and height below.
            int iSpin = iSpinArg % 4 * 2;	// 回転
            if (isMirrorArg) {
                iSpin++;
            }
            // XOR with 0xffff turns a level t in 0..65535 into 65535 - t, so inversion happens
            // before the gamma lookup. aiGamma therefore has to cover indexes up to 65535.
            int iMax8bit = isInvArg ? 0xffff : 0;	// 反転
            int x, y, c;
            // This is the number of channels the palette path sums. It stays 3 unless the plane
            // has fewer samples per pixel.
            int iDif = 3;
            int lI = 0;
            long t64In = 0;
            long t64Out = 0;
            double dIn = 0.0f;
            int iPx;
            Color colPal;
            int iAryGamma;
            int[] aiGamma = aiGammaArg;
            try {
                // The 24-bit colour path is taken only when there are at least 3 samples per pixel
                // and the palette is the very same array object as Clut.acol8Gray (a reference
                // comparison). Palettes longer than 256 entries take the averaged colour-mapped
                // path, and everything else becomes an 8-bit indexed image.
                if (3 <= plArg.m_iSmpPerPx && Clut.acol8Gray == aColPalArg) {
                    // 24bit RGB
                    // ******** 処理用ビットマップ作成 ********
                    // 幅と高さの入れ替えの可能性
                    bmpRet = new Bitmap((iSpinArg % 2 == 0) ? rectOrgArg.Width : rectOrgArg.Height, (iSpinArg % 2 == 0) ? rectOrgArg.Height : rectOrgArg.Width,
                                    PixelFormat.Format24bppRgb);
                    // ******** 処理用バイト配列作成 ********
                    // ビットマップ読み込み
                    bdBmp = bmpRet.LockBits(new Rectangle(0, 0, bmpRet.Width, bmpRet.Height), ImageLockMode.ReadWrite, bmpRet.PixelFormat);
                    // ビットマップ配列作成
                    int iStride = bdBmp.Stride;
                    // The buffer covers the whole locked area including row padding (Stride is
                    // rounded up by GDI+). The padding bytes stay zero and are copied along with
                    // the pixels.
                    int iBytes = iStride * bmpRet.Height;
                    // 参照ポインタ取得
                    ptrBuf = bdBmp.Scan0;
                    // 書き込み用データ確保
                    byte[] abyBuf = new byte[iBytes];
                    // ******** 処理用バイト配列に書き込み ********
                    for (y = iT; y < iB; y++) {
                        // The loops walk source coordinates. The switch below decides where each
                        // source pixel lands in the output.
                        for (x = iL; x < iR; x++) {
                            // The destination byte offset depends on iSpin. Each case picks the
                            // output row and column from the source offsets (x - iL, y - iT) or
                            // from their mirrored forms (iR - x - 1, iB - y - 1).
                            switch (iSpin) {
                            case 1:		// 反転
                                lI = (y - iT) * iStride + (iR - x - 1) * 3;
                                break;
                            case 2:		// 時計回りに90度回転
                                // Trace with a 4x2 rectangle at (0,0): source (0,0) lands at
                                // output row 3, column 0, and source (3,1) lands at row 0, column
                                // 1. The output here is 2 wide and 4 tall.
                                lI = (iR - x - 1) * iStride + (y - iT) * 3;
                                break;
                            case 3:		// 時計回りに90度回転+反転
                                lI = (x - iL) * iStride + (y - iT) * 3;
                                break;
                            case 4:		// 時計回りに180度回転
                                // Both offsets are mirrored. Source (0,0) of a 4x2 rectangle lands
                                // at row 1, column 3, the opposite corner.
                                lI = (iB - y - 1) * iStride + (iR - x - 1) * 3;
                                break;
                            case 5:		// 反転+時計回りに180度回転
                                lI = (iB - y - 1) * iStride + (x - iL) * 3;
                                break;
                            case 6:		// 時計回りに90度回転+時計回りに180度回転
                                lI = (x - iL) * iStride + (iB - y - 1) * 3;
                                break;
                            case 7:		// 時計回りに90度回転+時計回りに180度回転+反転
                                lI = (iR - x - 1) * iStride + (iB - y - 1) * 3;
                                break;
                            default:	// 無回転
                                lI = (y - iT) * iStride + (x - iL) * 3;
                                break;
                            }
                            // Each of the three channels is windowed and gamma-mapped on its own,
                            // so colour is kept.
                            for (c = 0; c < 3; c++) {
                                // Pixels outside the plane get level 0, which becomes gamma[0], or
                                // gamma[65535] when inverted.
                                if (x < 0 || plArg.iPxWid <= x || y < 0 || plArg.iPxHei <= y) {
                                    t64Out = 0;
                                } else if (isReal) {
                                    // The samples are interleaved: the channel offset from
                                    // m_aiOffByRgb, plus m_iSmpPerPx samples per column, plus
                                    // m_iSmpWid samples per row.
                                    iPx = plArg.m_aiOffByRgb[c] + plArg.m_iSmpPerPx * x + plArg.m_iSmpWid * y;
                                    switch (plArg.m_typData) {
                                    case TypData.ui32:
                                        dIn = plArg.m_aui32Img[iPx];
                                        break;
                                    case TypData.i32:
                                        dIn = plArg.m_ai32Img[iPx];
                                        break;
                                    case TypData.ui64:
                                        dIn = plArg.m_aui64Img[iPx];
                                        break;
                                    case TypData.i64:
                                        dIn = plArg.m_ai64Img[iPx];
                                        break;
                                    case TypData.f32:
                                        dIn = plArg.m_af32Img[iPx];
                                        break;
                                    case TypData.d64:
                                        dIn = plArg.m_ad64Img[iPx];
                                        break;
                                    default:
                                        dIn = 0;
                                        break;
                                    }
                                    // Values at or below the lower bound map to 0, and values at
                                    // or above the upper bound map to 65535. Only values strictly
                                    // inside the window are scaled.
                                    if (dIn <= dWwLow) {
                                        t64Out = 0;
                                    } else if (dWwHi <= dIn) {
                                        t64Out = 65535;
                                    } else {
                                        // Adding 128 before the 8-bit shift rounds to the nearest
                                        // level. The clamps catch floating-point rounding at the
                                        // edges.
                                        t64Out = (long)((dIn - dWwLow) * dRatio256 + 128) >> 8;
                                        if (65535 < t64Out) {
                                            t64Out = 65535;
                                        } else if (t64Out < 0) {
                                            t64Out = 0;
                                        }
                                    }
                                } else {
                                    iPx = plArg.m_aiOffByRgb[c] + plArg.m_iSmpPerPx * x + plArg.m_iSmpWid * y;
                                    switch (plArg.m_typData) {
                                    case TypData.ui8:
                                        t64In = plArg.m_aui8Img[iPx];
                                        break;
                                    case TypData.i8:
                                        t64In = plArg.m_ai8Img[iPx];
                                        break;
                                    case TypData.ui16:
                                        t64In = plArg.m_aui16Img[iPx];
                                        break;
                                    case TypData.i16:
                                        t64In = plArg.m_ai16Img[iPx];
                                        break;
                                    default:
                                        t64In = 0;
                                        break;
                                    }
                                    // Same window test as the double path, done with the truncated
                                    // long bounds and ratio.
                                    if (t64In <= iWwLow) {
                                        t64Out = 0;
                                    } else if (iWwHi <= t64In) {
                                        t64Out = 65535;
                                    } else {
                                        // Example: raw 1064 with iWwLow 864 and iRatio256 41942
                                        // gives (200 * 41942 + 128) >> 8 = 32767, the middle of
                                        // the range. A value above iWwLow cannot go negative here,
                                        // so only the top is clamped.
                                        t64Out = (((t64In - iWwLow) * iRatio256) + 0x80) >> 8;
                                        if (65535 < t64Out) {
                                            t64Out = 65535;
                                        }
                                    }
                                }
                                // GDI+ 24bpp stores bytes as B, G, R, so channel c = 0 (red) goes
                                // to offset +2. The gamma value is cast straight to a byte.
                                abyBuf[lI + 2 - c] = (byte)(aiGamma[(int)t64Out ^ iMax8bit]);
                            }
                        }
                    }
                    // ビットマップに配列を書き込み
                    System.Runtime.InteropServices.Marshal.Copy(abyBuf, 0, ptrBuf, iBytes);

                } else if (aColPalArg.Length > 256) {
                    // ******** 処理用ビットマップ作成 ********
                    // 幅と高さの入れ替えの可能性
                    bmpRet = new Bitmap((iSpinArg % 2 == 0) ? rectOrgArg.Width : rectOrgArg.Height, (iSpinArg % 2 == 0) ? rectOrgArg.Height : rectOrgArg.Width,
                                    PixelFormat.Format24bppRgb);
                    // ******** 処理用バイト配列作成 ********
                    // ビットマップ読み込み
                    bdBmp = bmpRet.LockBits(new Rectangle(0, 0, bmpRet.Width, bmpRet.Height), ImageLockMode.ReadWrite, bmpRet.PixelFormat);
                    // ビットマップ配列作成
                    int iStride = bdBmp.Stride;
                    // As in the 24-bit path, the buffer spans the full stride including padding.
                    int iBytes = iStride * bmpRet.Height;
                    // 参照ポインタ取得
                    ptrBuf = bdBmp.Scan0;
                    // 書き込み用データ確保
                    byte[] abyBuf = new byte[iBytes];
                    // ******** 処理用バイト配列に書き込み ********
                    if (plArg.m_iSmpPerPx < 3) {
                        // With one or two samples per pixel, that many channels are summed. With
                        // three or more, only the first three are summed.
                        iDif = plArg.m_iSmpPerPx;
                    }
                    iMax8bit = isInvArg ? 0xffff : 0;
                    // Scaling the bounds up by iDif and the ratio down by iDif makes the sum of
                    // iDif channels map like their average. For ui8 RGB (100,100,100) with a
                    // 0..256 window: the sum is 300 and the ratio is 65535 / 3 = 21845, so (300 *
                    // 21845 + 128) >> 8 = 25600, the same as a single channel of 100.
                    iWwLow = (long)(dWwLow * iDif);
                    iWwHi = (long)(dWwHi * iDif);
                    iRatio256 = (long)(dRatio256 / iDif);
                    dWwLow *= iDif;
                    dWwHi *= iDif;
                    dRatio256 /= iDif;
                    for (y = iT; y < iB; y++) {
                        for (x = iL; x < iR; x++) {
                            switch (iSpin) {
                            case 1:		// 反転
                                lI = (y - iT) * iStride + (iR - x - 1) * 3;
                                break;
                            case 2:		// 時計回りに90度回転
                                lI = (iR - x - 1) * iStride + (y - iT) * 3;
                                break;
                            case 3:		// 時計回りに90度回転+反転
                                lI = (x - iL) * iStride + (y - iT) * 3;
                                break;
                            case 4:		// 時計回りに180度回転
                                lI = (iB - y - 1) * iStride + (iR - x - 1) * 3;
                                break;
                            case 5:		// 反転+時計回りに180度回転
                                lI = (iB - y - 1) * iStride + (x - iL) * 3;
                                break;
                            case 6:		// 時計回りに90度回転+時計回りに180度回転
                                lI = (x - iL) * iStride + (iB - y - 1) * 3;
                                break;
                            case 7:		// 時計回りに90度回転+時計回りに180度回転+反転
                                lI = (iR - x - 1) * iStride + (iB - y - 1) * 3;
                                break;
                            default:	// 無回転
                                lI = (y - iT) * iStride + (x - iL) * 3;
                                break;
                            }
                            // An out-of-plane pixel gets level 0 and still goes through gamma and
                            // the palette.
                            if (x < 0 || plArg.iPxWid <= x || y < 0 || plArg.iPxHei <= y) {
                                t64Out = 0;
                            } else if (isReal) {
                                // ************** 実数のとき **************
                                dIn = 0;  // 輝度の合計
                                // This adds the iDif channel samples of one pixel, using the same
                                // interleaved addressing as the 24-bit path.
                                for (c = 0; c < iDif; c++) {
                                    iPx = plArg.m_aiOffByRgb[c] + plArg.m_iSmpPerPx * x + plArg.m_iSmpWid * y;
                                    switch (plArg.m_typData) {
                                    case TypData.ui32:
                                        dIn += plArg.m_aui32Img[iPx];
                                        break;
                                    case TypData.i32:
                                        dIn += plArg.m_ai32Img[iPx];
                                        break;
                                    case TypData.ui64:
                                        dIn += plArg.m_aui64Img[iPx];
                                        break;
                                    case TypData.i64:
                                        dIn += plArg.m_ai64Img[iPx];
                                        break;
                                    case TypData.f32:
                                        dIn += plArg.m_af32Img[iPx];
                                        break;
                                    case TypData.d64:
                                        dIn += plArg.m_ad64Img[iPx];
                                        break;
                                    }
                                }
                                if (dIn <= dWwLow) {
                                    t64Out = 0;
                                } else if (dWwHi <= dIn) {
                                    t64Out = 65535;
                                } else {
                                    t64Out = (long)((dIn - dWwLow) * dRatio256 + 128) >> 8;
                                    if (65535 < t64Out) {
                                        t64Out = 65535;
                                    } else if (t64Out < 0) {
                                        t64Out = 0;
                                    }
                                }
                            } else {
                                // ************** 整数のとき **************
                                t64In = 0;
                                // The integer sum is kept in a long, so adding three 16-bit
                                // samples cannot overflow.
                                for (c = 0; c < iDif; c++) {
                                    iPx = plArg.m_aiOffByRgb[c] + plArg.m_iSmpPerPx * x + plArg.m_iSmpWid * y;
                                    switch (plArg.m_typData) {
                                    case TypData.ui8:
                                        t64In += plArg.m_aui8Img[iPx];
                                        break;
                                    case TypData.i8:
                                        t64In += plArg.m_ai8Img[iPx];
                                        break;
                                    case TypData.ui16:
                                        t64In += plArg.m_aui16Img[iPx];
                                        break;
                                    case TypData.i16:
                                        t64In += plArg.m_ai16Img[iPx];
                                        break;
                                    }
                                }
                                if (t64In <= iWwLow) {
                                    t64Out = 0;
                                } else if (iWwHi <= t64In) {
                                    t64Out = 65535;
                                } else {
                                    // The shift binds looser than +, so this is ((t64In - iWwLow)
                                    // * iRatio256 + 0x80) >> 8, the same rounding as in the other
                                    // paths.
                                    t64Out = (t64In - iWwLow) * iRatio256 + 0x80 >> 8;
                                    if (65535 < t64Out) {
                                        t64Out = 65535;
                                    }
                                }
                            }
                            // Here the gamma table yields a palette index, so every value it can
                            // produce has to be below aColPalArg.Length.
                            iAryGamma = aiGamma[(int)t64Out ^ iMax8bit];
                            colPal = aColPalArg[iAryGamma];
                            // The palette colour is written in B, G, R byte order to match
                            // Format24bppRgb.
                            abyBuf[lI + 2] = colPal.R;
                            abyBuf[lI + 1] = colPal.G;
                            abyBuf[lI + 0] = colPal.B;
                        }
                    }
                    // ビットマップに配列を書き込み
                    System.Runtime.InteropServices.Marshal.Copy(abyBuf, 0, ptrBuf, iBytes);

                } else {
                    // 256以下のパレットを使用する場合は 8bit画像として出力する
                    // ******** 処理用ビットマップ作成 ********
                    // 幅と高さの入れ替えの可能性
                    bmpRet = new Bitmap((iSpinArg % 2 == 0) ? rectOrgArg.Width : rectOrgArg.Height, (iSpinArg % 2 == 0) ? rectOrgArg.Height : rectOrgArg.Width,
                                    PixelFormat.Format8bppIndexed);
                    // パレットの初期設定
                    ColorPalette colPalette = bmpRet.Palette;
                    // The Entries array holds 256 colours, and this branch is only reached with at
                    // most 256 palette entries. Entries past the palette length keep their default
                    // colour.
                    Array.Copy(aColPalArg, colPalette.Entries, aColPalArg.Length);
                    // The Palette property hands out a copy, so the edited palette has to be
                    // assigned back before it takes effect on the bitmap.
                    bmpRet.Palette = colPalette;
                    // ******** 処理用バイト配列作成 ********
                    // ビットマップ読み込み
                    bdBmp = bmpRet.LockBits(new Rectangle(0, 0, bmpRet.Width, bmpRet.Height), ImageLockMode.ReadWrite, bmpRet.PixelFormat);
                    // ビットマップ配列作成
                    int iStride = bdBmp.Stride;
                    // For 8bpp one byte is one pixel, but rows are still padded to the stride.
                    int iBytes = iStride * bmpRet.Height;
                    // 参照ポインタ取得
                    ptrBuf = bdBmp.Scan0;
                    // 書き込み用データ確保
                    byte[] abyBuf = new byte[iBytes];
                    // ******** 処理用バイト配列に書き込み ********
                    int iMlpRgb = 0;
                    for (y = iT; y < iB; y++) {
                        for (x = iL; x < iR; x++) {
                            switch (iSpin) {
                            case 1:		// 反転
                                // The same rotation and mirror mapping as before, without the
                                // factor 3, because each pixel is one index byte.
                                lI = (y - iT) * iStride + (iR - x - 1);
                                break;
                            case 2:		// 時計回りに90度回転
                                lI = (iR - x - 1) * iStride + (y - iT);
                                break;
                            case 3:		// 時計回りに90度回転+反転
                                lI = (x - iL) * iStride + (y - iT);
                                break;
                            case 4:		// 時計回りに180度回転
                                lI = (iB - y - 1) * iStride + (iR - x - 1);
                                break;
                            case 5:		// 反転+時計回りに180度回転
                                lI = (iB - y - 1) * iStride + (x - iL);
                                break;
                            case 6:		// 時計回りに90度回転+時計回りに180度回転
                                lI = (x - iL) * iStride + (iB - y - 1);
                                break;
                            case 7:		// 時計回りに90度回転+時計回りに180度回転+反転
                                lI = (iR - x - 1) * iStride + (iB - y - 1);
                                break;
                            default:	// 無回転
                                lI = (y - iT) * iStride + (x - iL);
                                break;
                            }
                            // iMlpRgb is reset for every pixel and read once, so this path always
                            // uses channel offset m_aiOffByRgb[0]. Colour planes are shown by
                            // their first channel.
                            iMlpRgb = 0;	// 画素ごとに同じチャネルから
                            if (x < 0 || plArg.iPxWid <= x || y < 0 || plArg.iPxHei <= y) {
                                t64Out = 0;
                            } else if (isReal) {
                                // The single sample at m_aiOffByRgb[0] is windowed the same way as
                                // in the 24-bit path.
                                iPx = plArg.m_aiOffByRgb[iMlpRgb++ %3] + plArg.m_iSmpPerPx * x + plArg.m_iSmpWid * y;
                                switch (plArg.m_typData) {
                                case TypData.ui32:
                                    dIn = plArg.m_aui32Img[iPx];
                                    break;
                                case TypData.i32:
                                    dIn = plArg.m_ai32Img[iPx];
                                    break;
                                case TypData.ui64:
                                    dIn = plArg.m_aui64Img[iPx];
                                    break;
                                case TypData.i64:
                                    dIn = plArg.m_ai64Img[iPx];
                                    break;
                                case TypData.f32:
                                    dIn = plArg.m_af32Img[iPx];
                                    break;
                                case TypData.d64:
                                    dIn = plArg.m_ad64Img[iPx];
                                    break;
                                default:
                                    dIn = 0;
                                    break;
                                }
                                if (dIn <= dWwLow) {
                                    t64Out = 0;
                                } else if (dWwHi <= dIn) {
                                    t64Out = 65535;
                                } else {
                                    t64Out = (long)((dIn - dWwLow) * dRatio256 + 128) >> 8;
                                    if (65535 < t64Out) {
                                        t64Out = 65535;
                                    } else if (t64Out < 0) {
                                        t64Out = 0;
                                    }
                                }
                            } else {
                                iPx = plArg.m_aiOffByRgb[iMlpRgb++ %3] + plArg.m_iSmpPerPx * x + plArg.m_iSmpWid * y;
                                switch (plArg.m_typData) {
                                case TypData.ui8:
                                    t64In = plArg.m_aui8Img[iPx];
                                    break;
                                case TypData.i8:
                                    t64In = plArg.m_ai8Img[iPx];
                                    break;
                                case TypData.ui16:
                                    t64In = plArg.m_aui16Img[iPx];
                                    break;
                                case TypData.i16:
                                    t64In = plArg.m_ai16Img[iPx];
                                    break;
                                default:
                                    t64In = 0;
                                    break;
                                }
                                if (t64In <= iWwLow) {
                                    t64Out = 0;
                                } else if (iWwHi <= t64In) {
                                    t64Out = 65535;
                                } else {
                                    t64Out = (((t64In - iWwLow) * iRatio256) + 0x80) >> 8;
                                    if (65535 < t64Out) {
                                        t64Out = 65535;
                                    }
                                }
                            }
                            // The gamma result is stored directly as the palette index byte.
                            abyBuf[lI] = (byte)(aiGamma[(int)t64Out ^ iMax8bit]);
                        }
                    }
                    // ビットマップに配列を書き込み
                    System.Runtime.InteropServices.Marshal.Copy(abyBuf, 0, ptrBuf, iBytes);
                }
                // The bitmap is unlocked only after the buffer has been copied, so the pixels
                // become part of bmpRet here.
                bmpRet.UnlockBits(bdBmp);
            } catch (Exception ex) {
                // Any failure inside the try block, such as an index outside the gamma table or
                // sample array, becomes a message with the exception text and stack. The partly
                // built bitmap is disposed and null is returned.
                strErrOut = Plane_str.calcBmpFromPlanePart_Error + "\n" + string.Format(Plane_str._EX_MSG, ex.Message) + "\n" + ex.StackTrace + "\n";
                if (bmpRet != null) bmpRet.Dispose();
                bmpRet = null;
            }
            return bmpRet;
        }

        /// <summary>
        /// ビットマップキャッシュをセットする
        /// </summary>
        /// <param name="iNoFvArg">フレーム番号</param>
        /// <param name="iVerArg">バージョンが同じなら再利用する</param>
        /// <param name="bmpArg">ビットマップ</param>
        public void setBmpCache(int iNoFvArg, int iVerArg, Bitmap bmpArg) {
            // The dictionaries are created on first use, so a fresh Plane needs no setup before
            // caching.
            if (m_dicBmpByINoFv == null) {
                m_dicBmpByINoFv = new Dictionary<int, Bitmap>();
            }
            if (m_dicBmpByINoFv.ContainsKey(iNoFvArg)) {
                // Replacing an entry only drops the old Bitmap reference. It is not disposed here.
                m_dicBmpByINoFv[iNoFvArg] = bmpArg;
            } else {
                m_dicBmpByINoFv.Add(iNoFvArg, bmpArg);
            }
            // The version is stored under the same frame number, which keeps both dictionaries
            // keyed alike for getBmpCache.
            if (m_dicIVerByINoFv == null) {
                m_dicIVerByINoFv = new Dictionary<int, int>();
            }
            if (m_dicIVerByINoFv.ContainsKey(iNoFvArg)) {
                m_dicIVerByINoFv[iNoFvArg] = iVerArg;
            } else {
                m_dicIVerByINoFv.Add(iNoFvArg, iVerArg);
            }
        }

        /// <summary>
        /// ビットマップキャッシュをクリアする
        /// </summary>
        /// <param name="iNoFvArg">フレーム番号</param>
        public void clearBmpCache(int iNoFvArg) {
            // This creates the dictionaries if they are missing, so clearing works before anything
            // was cached.
            if (m_dicBmpByINoFv == null) {
                m_dicBmpByINoFv = new Dictionary<int, Bitmap>();
            }
            if (m_dicBmpByINoFv.ContainsKey(iNoFvArg)) {
                // The key stays and its bitmap becomes null. A frame that was never cached is left
                // untouched.
                m_dicBmpByINoFv[iNoFvArg] = null;
            }
            if (m_dicIVerByINoFv == null) {
                m_dicIVerByINoFv = new Dictionary<int, int>();
            }
            if (m_dicIVerByINoFv.ContainsKey(iNoFvArg)) {
                // Version 0 means any later getBmpCache with a version of 1 or more misses.
                m_dicIVerByINoFv[iNoFvArg] = 0;
            }
        }

        /// <summary>
        /// ビットマップキャッシュを取り出す
        /// </summary>
        /// <param name="iNoFvArg">フレーム番号</param>
        /// <param name="iVerArg">バージョンが同じなら再利用する</param>
        /// <returns>ビットマップ なければ null</returns>
        public Bitmap getBmpCache(int iNoFvArg, int iVerArg) {
            // Any missing dictionary or key counts as a cache miss and returns null.
            if (m_dicBmpByINoFv == null) {
                return null;
            }
            if (m_dicIVerByINoFv == null) {
                return null;
            }
            if (!m_dicBmpByINoFv.ContainsKey(iNoFvArg)) {
                return null;
            }
            if (!m_dicIVerByINoFv.ContainsKey(iNoFvArg)) {
                return null;
            }
            // A hit needs a stored version at least as high as the one asked for. For example,
            // stored 3 serves requests for 1..3 but not 4.
            if (m_dicIVerByINoFv[iNoFvArg] < iVerArg) {
                return null;
            }
            // After clearBmpCache this returns null even on a version hit, because the stored
            // bitmap is null.
            return m_dicBmpByINoFv[iNoFvArg];
        }

        /// <summary>
        /// サンプル値だけのデータを作る
        /// </summary>
        /// <param name="typArg">データの型</param>
        /// <param name="isBigArg">ビッグエンディアン</param>
        /// <param name="isSmpByPlaneArg">プレーン順ならtrue サンプル順ならfalse</param>
        /// <returns></returns>
        public buf_prinerix.bBuf bufData(TypData typArg, bool isBigArg, bool isSmpByPlaneArg) {
            // The full plane size is passed, so the whole image is exported.
            return bufData(typArg, isBigArg, isSmpByPlaneArg, this.iPxHei, this.iPxWid);
        }

        /// <summary>
        /// サンプル値は並べたデータを作る
        /// </summary>
        /// <param name="typArg">データの型</param>
        /// <param name="isBigArg">ビッグエンディアン</param>
        /// <param name="isSmpByPlaneArg">プレーン順ならtrue サンプル順ならfalse</param>
        /// <param name="iHArg">画素数</param>
        /// <param name="iWArg">画素数</param>
        /// <returns></returns>
        public buf_prinerix.bBuf bufData(TypData typArg, bool isBigArg, bool isSmpByPlaneArg, int iHArg, int iWArg) {
            //*********************
            int iDepPx = Plane.iDepByTyp(typArg);
            // Planes with fewer than 3 samples per pixel export only one channel. Otherwise
            // exactly three channels are exported, so any extra sample such as a fourth is left
            // out.
            int iDepPxXv;	// X方向、V方向の深さ 実質のチャネル数で割る 3チャネルの場合はとる長さも3で割って事前に平均する
            if (m_iSmpPerPx < 3) {
                iDepPxXv = 1;   // チャネル数は面の数
            } else {
                iDepPxXv = 3;   // チャネル数は点の数
            }
            int i, j, k;
            //*********************
            int iW = iWArg < this.iPxWid ? iWArg : this.iPxWid;
            int iH = iHArg < this.iPxHei ? iHArg : this.iPxHei;
            // The requested size is first clamped to the plane. The byte size is bytes per sample
            // × channels × width × height, so a 2x2 RGB ui8 request gives 1 × 3 × 2 × 2 = 12
            // bytes.
            int iDepByte = iDepPx * iDepPxXv * iW * iH;
            buf_prinerix.bBuf bfRet = new buf_prinerix.bBuf(iDepByte);
            for (i = 0; i < iH; i++) {
                for (j = 0; j < iW; j++) {
                    for (k = 0; k < iDepPxXv; k++) {
                        int iAdr;
                        if (isSmpByPlaneArg) {
                            // Plane order puts each channel in its own full plane. For 2x2 with 3
                            // channels of 1 byte, pixel row 1, column 0, channel 2 sits at 0 + 2 +
                            // 2 × 4 = 10.
                            iAdr = (iDepPx * (j + iW * i + k * iW * iH));
                        } else {
                            // Interleaved order keeps a pixel's channels together. The same sample
                            // sits at 2 + 3 × (0 + 2) = 8.
                            iAdr = (iDepPx * (k + iDepPxXv * (j + iW * i)));
                        }
                        // This guard returns null instead of writing past the end of the buffer.
                        if (iDepByte < iAdr + iDepPx) {
                            return null;
                        }
                        buf_prinerix.bString bsVal = new buf_prinerix.bString(bfRet, iAdr, iDepPx);
                        switch (typArg) {
                        case TypData.i8:
                        case TypData.ui8:
                        case TypData.i16:
                        case TypData.ui16:
                        case TypData.i32:
                        case TypData.ui32:
                        case TypData.i64:
                        case TypData.ui64:
                            // All integer types go through a 64-bit read and writeFromLong with
                            // the chosen byte order, truncated to the sample width by the bString
                            // length.
                            bsVal.writeFromLong(getI64Val(i, j, m_aiOffByRgb[k]), isBigArg);
                            break;
                        case TypData.f32:
                            // The float and double writers take no byte-order argument, so
                            // isBigArg has no effect on them.
                            bsVal.writeFromFloat(getF32Val(i, j, m_aiOffByRgb[k]));
                            break;
                        case TypData.d64:
                            bsVal.writeFromDouble(getD64Val(i, j, m_aiOffByRgb[k]));
                            break;
                        }
                    }
                }
            }
            return bfRet;
        }

        /// <summary>
        /// サンプル値だけのデータを作る
        /// </summary>
        /// <param name="typArg">データの型</param>
        /// <param name="isBigArg">ビッグエンディアン</param>
        /// <param name="isSmpByPlaneArg">プレーン順ならtrue サンプル順ならfalse</param>
        /// <param name="dRiArg">相対輝度の最小値</param>
        /// <param name="dRsArg">相対輝度の分解能</param>
        public buf_prinerix.bBuf bufData(TypData typArg, bool isBigArg, bool isSmpByPlaneArg, double dRiArg, double dRsArg) {
            return bufData(typArg, isBigArg, isSmpByPlaneArg, this.iPxHei, this.iPxWid, dRiArg, dRsArg);
        }

        /// <summary>
        /// サンプル値は並べたデータを作る
        /// </summary>
        /// <param name="typArg">データの型</param>
        /// <param name="isBigArg">ビッグエンディアン</param>
        /// <param name="isSmpByPlaneArg">プレーン順ならtrue サンプル順ならfalse</param>
        /// <param name="iHArg">画素数</param>
        /// <param name="iWArg">画素数</param>
        /// <param name="dRiArg">相対輝度の最小値</param>
        /// <param name="dRsArg">相対輝度の分解能</param>
        public buf_prinerix.bBuf bufData(TypData typArg, bool isBigArg, bool isSmpByPlaneArg, int iHArg, int iWArg, double dRiArg, double dRsArg) {
            // When the target intercept and slope equal the plane's own, the values need no
            // conversion and the plain overload is used.
            if (this.dRI == dRiArg && this.dRS == dRsArg) {
                return bufData(typArg, isBigArg, isSmpByPlaneArg, iHArg, iWArg);

            }
            //*********************
            int i, j, k;
            int iDepPxXv;	// X方向、V方向の深さ 実質のチャネル数で割る 3チャネルの場合はとる長さも3で割って事前に平均する
            if (m_iSmpPerPx < 3) {
                iDepPxXv = 1;   // チャネル数は面の数
            } else {
                iDepPxXv = 3;   // チャネル数は点の数
            }
            int iAdr;
            double dVal;
            //*********************
            int iDepPx = Plane.iDepByTyp(typArg);
            // Unlike the plain overload, the buffer and the addresses use the requested iWArg and
            // iHArg. A request larger than the plane leaves the extra area unwritten.
            int iDepBytes = iDepPx * iDepPxXv * iWArg * iHArg;
            buf_prinerix.bBuf bfRet = new buf_prinerix.bBuf(iDepBytes);
            buf_prinerix.bString bsVal;
            // The loops still read only pixels that exist in the plane.
            int iW = iWArg < this.iPxWid ? iWArg : this.iPxWid;
            int iH = iHArg < this.iPxHei ? iHArg : this.iPxHei;
            for (i = 0; i < iH; i++) {
                for (j = 0; j < iW; j++) {
                    for (k = 0; k < iDepPxXv; k++) {
                        // Each sample is read as a double and decoded with the plane's own
                        // scaling. It is then re-encoded with dRiArg and dRsArg, so the written
                        // number is expressed in the new intercept and slope.
                        dVal = getD64Val(i, j, m_aiOffByRgb[k]);
                        dVal = getD64EncRiRs(dRiArg, dRsArg, getD64DecRiRs(dVal));
                        if (isSmpByPlaneArg) {
                            // The addressing matches the plain overload but uses the requested
                            // size as the row and plane length.
                            iAdr = iDepPx * (j + iWArg * i + k * iWArg * iHArg);
                        } else {
                            iAdr = iDepPx * (k + iDepPxXv * (j + iWArg * i));
                        }
                        if (iDepBytes < iAdr + iDepPx) {
                            return null;
                        }
                        bsVal = new buf_prinerix.bString(bfRet, iAdr, iDepPx);
                        switch (typArg) {
                        case TypData.i8:
                        case TypData.i16:
                        case TypData.i32:
                        case TypData.i64:
                            // The cast to Int64 truncates toward zero, so a re-encoded 12.7 is
                            // written as 12.
                            bsVal.writeFromLong((Int64)dVal, isBigArg);
                            break;
                        case TypData.ui8:
                        case TypData.ui16:
                        case TypData.ui32:
                        case TypData.ui64:
                            // Unsigned targets are written through writeFromUlong after a cast to
                            // UInt64.
                            bsVal.writeFromUlong((UInt64)dVal, isBigArg);
                            break;
                        case TypData.f32:
                            bsVal.writeFromFloat((float)dVal);
                            break;
                        case TypData.d64:
                            bsVal.writeFromDouble(dVal);
                            break;
                        }
                    }
                }
            }
            return bfRet;
        }

        /// <summary>
        /// RLEで符号化されたデータを解凍してbyte配列に格納して返す
        /// </summary>
        /// <param name="bstrArg">符号化されたデータ</param>
        /// <param name="iLenOutArg">出力するサイズ</param>
        /// <returns>解凍したデータ 失敗したらnull</returns>
        public static byte[] decodeBstrInRleIntoAby(buf_prinerix.bString bstrArg, int iLenOutArg) {
            // The input must hold at least the 64-byte header: a 4-byte segment count followed by
            // room for 15 four-byte segment offsets.
            if (bstrArg.lLen < 64) {
                return null;
            }
            // abyData is indexed with absolute positions (lStart plus offset), so the header
            // offsets are relative to the start of this bString.
            byte[] abyIn = bstrArg.abyData;
            if (abyIn == null) {
                return null;
            }
            buf_prinerix.bString bstrTmp = new buf_prinerix.bString(bstrArg.bBufData, bstrArg.lStart, 4);
            // The segment count is read little-endian, and only 1..15 segments are accepted.
            // Anything else returns null.
            long lCnt = bstrTmp.readToLong(false);
            if (lCnt < 1 || 15 < lCnt) {
                return null;
            }
            List<long> aSkpSttLen = new List<long>();
            for (long iP = 0; iP < lCnt; iP++) {
                // Offset number iP sits at byte 4 × (iP + 1), right after the count.
                bstrTmp = new buf_prinerix.bString(bstrArg.bBufData, bstrArg.lStart + (4 * (iP + 1)), 4);
                aSkpSttLen.Add(bstrTmp.readToLong(false));
            }
            // The output is zero-filled. If the input runs out early, the remaining bytes stay 0.
            byte[] bRet = new byte[iLenOutArg];
            int iR = 0;
            for (int iSkp = 0; iSkp < aSkpSttLen.Count; iSkp++) {
                // A segment ends where the next one starts. The last one ends at the end of the
                // data.
                long lS = bstrArg.lStart + aSkpSttLen[iSkp];
                long lE = iSkp + 1 < aSkpSttLen.Count ? bstrArg.lStart + aSkpSttLen[iSkp + 1] : bstrArg.lStart + bstrArg.lLen;
                // iRleMod holds the decoder state: 0 waits for a control byte, a positive value
                // counts the literal bytes left, and a negative value is a pending repeat.
                int iRleMod = 0;
                // データから解凍
                for (long iP = lS; iP < lE; iP++) {
                    byte bWk = abyIn[iP];
                    if (iRleMod == 0) {
                        // PackBits-style control: n in 0..127 copies the next n + 1 bytes, 128
                        // does nothing, and 129..255 repeats the next byte 257 - n times.
                        iRleMod = bWk;
                        if (0 <= iRleMod && iRleMod <= 127) {
                            iRleMod++;
                        } else if (128 == iRleMod) {
                            iRleMod = 0;
                        } else {
                            // Example: control 254 gives 254 - 257 = -3, so the following byte is
                            // written 3 times. Control 2 becomes 3 literal bytes.
                            iRleMod -= 257;
                        }
                        continue;
                    }
                    if (iRleMod > 0) {
                        // データ部分
                        bRet[iR] = bWk;
                        iR++;
                        if (bRet.Length <= iR) {
                            // Decoding stops as soon as iLenOutArg bytes are filled, even in the
                            // middle of a run or segment.
                            return bRet;
                        }
                        iRleMod--;
                        continue;
                    }
                    // ここから反復
                    while (iRleMod < 0) {
                        bRet[iR] = bWk;
                        iR++;
                        if (bRet.Length <= iR) {
                            return bRet;
                        }
                        iRleMod++;
                    }
                }
            }
            // This returns the output after all segments, filled or not.
            return bRet;
        }

        /// <summary>
        /// バイナリデータをFreeImageにデコードしてみて深さを取り出す
        /// </summary>
        /// <param name="bstrArg">符号化データ</param>
        /// <param name="strErrOut">エラーメッセージ</param>
        /// <returns>深さ</returns>
        private static int calcDepthOfFreeImage32(buf_prinerix.bString bstrArg, out string strErrOut) {
            // A return of 0 means failure: null input, no FreeImage library, or a decode error,
            // with strErrOut set in the last two cases.
            strErrOut = null;
            if (bstrArg == null) {
                return 0;
            }
            try {
                // 2 is the result for any image type or colour depth not listed in the switch.
                int iRet = 2;
                if (!FreeImageAPI32.FreeImage.IsAvailable()) {
                    strErrOut = "FreeImage is not available.";
                    return 0;
                }
                // The stream covers only this bString's slice of the shared byte array.
                System.IO.MemoryStream memIn = new System.IO.MemoryStream(bstrArg.abyData, (int)bstrArg.lStart, (int)bstrArg.lLen);
                FreeImageAPI32.FreeImageBitmap fiBmp = new FreeImageAPI32.FreeImageBitmap(memIn);
                // Standard bitmaps are classified by bits per pixel: up to 8 bits gives 1, 16 bits
                // gives 2, 24 gives 3 and 32 gives 4. Typed images are classified by their sample
                // type.
                switch (fiBmp.ImageType) {
                case FreeImageAPI32.FREE_IMAGE_TYPE.FIT_BITMAP:
                    switch (fiBmp.ColorDepth) {
                        case 1: // 白黒
                            iRet = 1;
                            break;
                        case 2: // パレット使用 4色パレット
                            iRet = 1;
                            break;
                        case 4: // パレット使用 16色パレット
                            iRet = 1;
                            break;
                        case 8: // パレット使用 256色パレット
                            iRet = 1;
                            break;
                        case 16: // Highcolor 555 Red<<10, Green<<5, Blue
                            iRet = 2;
                            break;
                        case 24: // 通常 RGB
                            iRet = 3;
                            break;
                        case 32: // RGBα
                            iRet = 4;
                            break;
                    }
                    break;
                // 64-bit sample types give 8.
                case FreeImageAPI32.FREE_IMAGE_TYPE.FIT_DOUBLE:   // ビットマップ(色数無限定)
                case FreeImageAPI32.FREE_IMAGE_TYPE.FIT_COMPLEX:  // ビットマップ(色数無限定)
                    iRet = 8;
                    break;
                case FreeImageAPI32.FREE_IMAGE_TYPE.FIT_UINT32:   // ビットマップ(色数無限定)
                case FreeImageAPI32.FREE_IMAGE_TYPE.FIT_INT32:    // ビットマップ(色数無限定)
                case FreeImageAPI32.FREE_IMAGE_TYPE.FIT_FLOAT:    // ビットマップ(色数無限定)
                // Float RGB and RGBA types are grouped with the 32-bit types and also give 4.
                case FreeImageAPI32.FREE_IMAGE_TYPE.FIT_RGBF:
                case FreeImageAPI32.FREE_IMAGE_TYPE.FIT_RGBAF:
                    iRet = 4;
                    break;
                case FreeImageAPI32.FREE_IMAGE_TYPE.FIT_UINT16:   // ビットマップ(色数無限定)
                case FreeImageAPI32.FREE_IMAGE_TYPE.FIT_INT16:    // ビットマップ(色数無限定)
                    iRet = 2;
                    break;
                }
                // The decoded bitmap and the stream are released before returning.
                fiBmp.Dispose();
                memIn.Close();
                return iRet;
            } catch (Exception ex) {
                strErrOut = Plane_str.calcDepthOfFreeImage_Error + "\n" + string.Format(Plane_str._EX_MSG, ex.Message) + "\n" + ex.StackTrace + "\n";
                return 0;
            }
        }

        /// <summary>
        /// バイナリデータをFreeImageにデコードしてみて深さを取り出す
        /// </summary>
        /// <param name="bstrArg">符号化データ</param>
        /// <param name="strErrOut">エラーメッセージ</param>
        /// <returns>深さ</returns>
        private static int calcDepthOfFreeImage64(buf_prinerix.bString bstrArg, out string strErrOut) {
            // Same logic as calcDepthOfFreeImage32, using the 64-bit FreeImage binding.
            strErrOut = null;
            if (bstrArg == null) {
                return 0;
            }
            try {
                int iRet = 2;
                if (!FreeImageAPI64.FreeImage.IsAvailable()) {
                    strErrOut = "FreeImage is not available.";
                    return 0;
                }
                System.IO.MemoryStream memIn = new System.IO.MemoryStream(bstrArg.abyData, (int)bstrArg.lStart, (int)bstrArg.lLen);
                FreeImageAPI64.FreeImageBitmap fiBmp = new FreeImageAPI64.FreeImageBitmap(memIn);
                switch (fiBmp.ImageType) {
                case FreeImageAPI64.FREE_IMAGE_TYPE.FIT_BITMAP:
                    switch (fiBmp.ColorDepth) {
                        case 1: // 白黒
                            iRet = 1;
                            break;
                        case 2: // パレット使用 4色パレット
                            iRet = 1;
                            break;
                        case 4: // パレット使用 16色パレット
                            iRet = 1;
                            break;
                        case 8: // パレット使用 256色パレット
                            iRet = 1;
                            break;
                        case 16: // Highcolor 555 Red<<10, Green<<5, Blue
                            iRet = 2;
                            break;
                        case 24: // 通常 RGB
                            iRet = 3;
                            break;
                        case 32: // RGBα
                            iRet = 4;
                            break;
                    }
                    break;
                case FreeImageAPI64.FREE_IMAGE_TYPE.FIT_DOUBLE:   // ビットマップ(色数無限定)
                case FreeImageAPI64.FREE_IMAGE_TYPE.FIT_COMPLEX:  // ビットマップ(色数無限定)
                    iRet = 8;
                    break;
                case FreeImageAPI64.FREE_IMAGE_TYPE.FIT_UINT32:   // ビットマップ(色数無限定)
                case FreeImageAPI64.FREE_IMAGE_TYPE.FIT_INT32:    // ビットマップ(色数無限定)
                case FreeImageAPI64.FREE_IMAGE_TYPE.FIT_FLOAT:    // ビットマップ(色数無限定)
                case FreeImageAPI64.FREE_IMAGE_TYPE.FIT_RGBF:
                case FreeImageAPI64.FREE_IMAGE_TYPE.FIT_RGBAF:
                    iRet = 4;
                    break;
                case FreeImageAPI64.FREE_IMAGE_TYPE.FIT_UINT16:   // ビットマップ(色数無限定)
                case FreeImageAPI64.FREE_IMAGE_TYPE.FIT_INT16:    // ビットマップ(色数無限定)
                    iRet = 2;
                    break;
                }
                fiBmp.Dispose();
                memIn.Close();
                return iRet;
            } catch (Exception ex) {
                strErrOut = Plane_str.calcDepthOfFreeImage_Error + "\n" + string.Format(Plane_str._EX_MSG, ex.Message) + "\n" + ex.StackTrace + "\n";
                return 0;
            }
        }

        /// <summary>
        /// バイナリデータをFreeImageにデコードしてみて深さを取り出す
        /// </summary>
        /// <param name="bstrArg">符号化データ</param>
        /// <param name="strErrOut">エラーメッセージ</param>
        /// <returns>深さ</returns>
        public static int calcDepthOfFreeImage(buf_prinerix.bString bstrArg, out string strErrOut) {
            // IntPtr.Size is 4 in a 32-bit process, so the binding that matches the process
            // bitness is used.
            if (IntPtr.Size == 4) {
                return calcDepthOfFreeImage32(bstrArg, out strErrOut);
            }
            return calcDepthOfFreeImage64(bstrArg, out strErrOut);
        }

        /// <summary>
        /// マスクの値からオフセットを求める
        /// </summary>
        /// <param name="iMaskArg">マスク値</param>
        /// <returns>オフセット</returns>
        public static int calcIOffByIMask(uint iMaskArg) {
            // Each mask with one full byte set maps to that byte's index. For example, 0x00ff0000
            // gives 2.
            if (iMaskArg == 0x000000ff) {
                return 0;
            }
            if (iMaskArg == 0x0000ff00) {
                return 1;
            }
            if (iMaskArg == 0x00ff0000) {
                return 2;
            }
            if (iMaskArg == 0xff000000) {
                return 3;
            }
            // Any other mask, including 0, maps to offset 0.
            return 0;
        }

        /// <summary>
        /// FreeImageからRGB値のオフセットを算出する
        /// </summary>
        /// <param name="fiBmpArg">FreeImageのビットマップ</param>
        /// <param name="iDepPixArg">深さ</param>
        /// <returns>オフセットの配列</returns>
        private static int[] calcAiOffByRgbFromFiBmp32(FreeImageAPI32.FreeImageBitmap fiBmpArg, int iDepPixArg) {
            // The returned array is ordered red, green, blue, which is the order
            // calcBmpFromPlanePart reads through m_aiOffByRgb.
            int[] aiOff = new int[3];
            aiOff[0] = calcIOffByIMask(fiBmpArg.RedMask);
            aiOff[1] = calcIOffByIMask(fiBmpArg.GreenMask);
            aiOff[2] = calcIOffByIMask(fiBmpArg.BlueMask);
            return aiOff;
        }

        /// <summary>
        /// FreeImageからRGB値のオフセットを算出する
        /// </summary>
        /// <param name="fiBmpArg">FreeImageのビットマップ</param>
        /// <param name="iDepPixArg">深さ</param>
        /// <returns>オフセットの配列</returns>
        private static int[] calcAiOffByRgbFromFiBmp64(FreeImageAPI64.FreeImageBitmap fiBmpArg, int iDepPixArg) {
            // Same as the 32-bit version, built from the 64-bit binding's colour masks.
            int[] aiOff = new int[3];
            aiOff[0] = calcIOffByIMask(fiBmpArg.RedMask);
            aiOff[1] = calcIOffByIMask(fiBmpArg.GreenMask);
            aiOff[2] = calcIOffByIMask(fiBmpArg.BlueMask);
            return aiOff;
        }
    }
}
