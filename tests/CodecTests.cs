/*
 * Exercises the image codecs on Plane with small in-memory byte arrays. A PNG and a 16-bit PGM
 * built here are decoded by the FreeImage and .NET paths. JPEG-LS, lossless JPEG, JPEG 2000 and
 * JPEG data are encoded from Planes and decoded back, while raw buffer export and DICOM RLE
 * unpacking are checked byte by byte. A failing codec returns null or a depth of 0 and leaves its
 * message in the shared strErr, which each call overwrites. abyPng, abyPgm and aui16Pgm are public
 * so that ImgFileTests can load the same bytes from disk.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using buf_prinerix;
using img_prinerix;
using img_prinerix.Properties;
using Xunit;
using TypData = img_prinerix.Plane.TypData;

public class CodecTests {
	/// <summary>
	/// Receives the out message of every codec call; each assertion on it must come right after the
	/// call it checks, since the next call replaces it.
	/// </summary>
	static string strErr;
	static bString bsOf(byte[] aby) { return new bString(new bBuf(aby)); }
	/// <summary>
	/// Flattens a plane into height × width × samples values read by flat index, so two planes can
	/// be compared with a single Assert.Equal.
	/// </summary>
	static ushort[] aui16Of(Plane pl) { return Enumerable.Range(0, pl.iPxWid * pl.iPxHei * pl.iSmpPerPx).Select(i => pl.getUi16Val(i)).ToArray(); }

	public static byte[] abyPng() {
		MemoryStream ms = new MemoryStream();
		// A 3x2 24bpp bitmap whose bytes run 0,10,…,170 in row order; in GDI+ memory each pixel is
		// stored as B,G,R.
		Helper.bmpOf(3, 2, PixelFormat.Format24bppRgb, Enumerable.Range(0, 18).Select(i => (byte)(10 * i)).ToArray()).Save(ms, ImageFormat.Png);
		return ms.ToArray();
	}
	/// <summary>16bitグレイのPGM(GDI+は読めない)．3x2</summary>
	public static readonly ushort[] aui16Pgm = { 0, 1000, 65535, 40000, 7, 300 };
	public static byte[] abyPgm() {
		byte[] abyHead = System.Text.Encoding.ASCII.GetBytes("P5\n3 2\n65535\n");
		// Binary PGM with a maximum above 255 stores each sample high byte first, so 1000 becomes
		// 0x03,0xE8.
		return abyHead.Concat(aui16Pgm.SelectMany(v => new[] { (byte)(v >> 8), (byte)v })).ToArray();
	}

	[Fact]
	public void decodeByFreeImageAndDotNet() {
		byte[] abyPng = CodecTests.abyPng();
		// bStringの開始位置が0でなくても読める
		bString bsPng = new bString(new bBuf(new byte[5].Concat(abyPng).ToArray()), 5, abyPng.Length);
		// Both decoders must produce the same plane from the same bytes.
		foreach (Plane pl in new[] { Plane.calcPlaneFromBstrByFreeImage(bsPng, false, 1, 0, out strErr), Plane.calcPlaneFromBstrByDotNet(bsPng, out strErr) }) {
			Assert.Null(strErr);
			Assert.Equal(new Size(3, 2), pl.szImg);
			// 画素(1,2)はB=150,G=160,R=170
			Assert.Equal(170, pl.getUi8Val(1, 2, pl.aiOffbyRgb[0]));
			Assert.Equal(150, pl.getUi8Val(1, 2, pl.aiOffbyRgb[2]));
		}
		// Either 3 or 4 is accepted for the RGB PNG, while the 16-bit gray PGM below must report
		// 2.
		Assert.InRange(Plane.calcDepthOfFreeImage(bsOf(abyPng), out strErr), 3, 4);

		Plane pl16 = Plane.calcPlaneFromBstrByFreeImage(bsOf(abyPgm()), false, 1, 0, out strErr);
		// A 16-bit PGM decodes to ui16 with every sample unchanged in row order.
		Assert.Equal(TypData.ui16, pl16.typData);
		Assert.Equal(aui16Pgm, aui16Of(pl16));
		// With the second argument true, the same data comes back as i16 shifted by 32768: the
		// 1000 at (0,1) reads as 1000 − 32768 = −31768.
		Plane pl16s = Plane.calcPlaneFromBstrByFreeImage(bsOf(abyPgm()), true, 1, 0, out strErr);
		Assert.Equal(TypData.i16, pl16s.typData);
		Assert.Equal(1000 - 32768, pl16s.getI64Val(0, 1, 0));
		Assert.Equal(2, Plane.calcDepthOfFreeImage(bsOf(abyPgm()), out strErr));

		// どの復号器も読めないバイト列
		byte[] abyBad = Enumerable.Range(1, 100).Select(i => (byte)i).ToArray();
		// The FreeImage, .NET and depth calls return null or 0, each with strErr starting with its
		// own resource text; the CharLs and lossless JPEG decoders only need to set some message,
		// and calcDepthOfCharLs just returns 0.
		Assert.Null(Plane.calcPlaneFromBstrByFreeImage(bsOf(abyBad), false, 1, 0, out strErr));
		Assert.StartsWith(Plane_str.calcPlaneFromBstrByFreeImage_Error, strErr);
		Assert.Null(Plane.calcPlaneFromBstrByDotNet(bsOf(abyBad), out strErr));
		Assert.StartsWith(Plane_str.calcPlaneFromBstrByDotNet_Error, strErr);
		Assert.Equal(0, Plane.calcDepthOfFreeImage(bsOf(abyBad), out strErr));
		Assert.StartsWith(Plane_str.calcDepthOfFreeImage_Error, strErr);
		Assert.Null(Plane.calcPlaneFromBstrImgByCharLs(bsOf(abyBad), Plane.Bool3.depend_, 1, 0, out strErr));
		Assert.NotNull(strErr);
		Assert.Equal(0, Plane.calcDepthOfCharLs(bsOf(abyBad), false));
		Assert.Null(Plane.calcPlaneFromBstrImgByIjgLess(bsOf(abyBad), false, 1, 0, out strErr));
		Assert.NotNull(strErr);
	}

	[Fact]
	public void jpegLsRoundTrip() {
		// The arguments after the data are height 2, width 3, 1 sample per pixel, slope 1 and
		// intercept 0; a maximum of 4095 keeps the content within 12 bits.
		Plane pl = new Plane(new ushort[] { 0, 4095, 1000, 2000, 3000, 17 }, 2, 3, 1, 1, 0);
		// The second argument is the allowed error per sample: 0 here, and 3 in the near-lossless
		// case below.
		byte[] aby = Plane.calcAbyFromPlaneByCharLs(pl, 0, out strErr);
		Assert.Null(strErr);
		Assert.Equal(2, Plane.calcDepthOfCharLs(bsOf(aby), false));
		// Bool3.false_ gives ui16 with exact values, while depend_ on the same stream gives i16.
		Plane plDec = Plane.calcPlaneFromBstrImgByCharLs(bsOf(aby), Plane.Bool3.false_, 1, 0, out strErr);
		Assert.Equal(TypData.ui16, plDec.typData);
		Assert.Equal(aui16Of(pl), aui16Of(plDec));
		Assert.Equal(TypData.i16, Plane.calcPlaneFromBstrImgByCharLs(bsOf(aby), Plane.Bool3.depend_, 1, 0, out strErr).typData);

		// 準可逆は誤差3以内
		plDec = Plane.calcPlaneFromBstrImgByCharLs(bsOf(Plane.calcAbyFromPlaneByCharLs(pl, 3, out strErr)), Plane.Bool3.false_, 1, 0, out strErr);
		// Each absolute difference, taken sample by sample, must lie in 0..3.
		Assert.All(aui16Of(pl).Zip(aui16Of(plDec), (a, b) => Math.Abs(a - b)), d => Assert.InRange(d, 0, 3));

		// BGR順で幅3のRGBはRGB順にして符号化される
		Plane plBgr = new Plane(Enumerable.Range(0, 18).Select(i => (byte)(7 * i)).ToArray(), 2, 3, 3, 1, 0, Plane.aiOffByRgb210);
		Plane plRgb = Plane.calcPlaneFromBstrImgByCharLs(bsOf(Plane.calcAbyFromPlaneByCharLs(plBgr, 0, out strErr)), Plane.Bool3.false_, 1, 0, out strErr);
		Assert.Equal(3, plRgb.iSmpPerPx);
		Assert.Equal(plBgr.getUi8Val(1, 2, 2), plRgb.getUi8Val(1, 2, 0));
		// true_ on 8-bit data gives i8.
		Assert.Equal(TypData.i8, Plane.calcPlaneFromBstrImgByCharLs(bsOf(Plane.calcAbyFromPlaneByCharLs(plBgr, 0, out strErr)), Plane.Bool3.true_, 1, 0, out strErr).typData);

		// 2サンプルの画素は1つめのサンプルを符号化する
		Plane pl2 = new Plane(new ushort[] { 100, 7, 200, 7, 300, 7, 400, 7 }, 2, 2, 2, 1, 0);
		// The second sample, 7 in every pixel, is dropped, and the decoded plane holds one sample
		// per pixel.
		Plane pl2Dec = Plane.calcPlaneFromBstrImgByCharLs(bsOf(Plane.calcAbyFromPlaneByCharLs(pl2, 0, out strErr)), Plane.Bool3.false_, 1, 0, out strErr);
		Assert.Equal(new ushort[] { 100, 200, 300, 400 }, aui16Of(pl2Dec));
	}

	[Fact]
	public void losslessJpegRoundTrip() {
		Plane pl = new Plane(new ushort[] { 0, 65535, 1000, 2000, 3000, 17, 9, 8, 60000, 5, 4, 3 }, 3, 4, 1, 1, 0);
		byte[] aby = Plane.calcAbyFromPlaneByIjgLess(pl, out strErr);
		// The stream starts with SOI (FF D8) and a lossless SOF3 frame header (FF C3) of length
		// 11, which means one component, at 16-bit precision.
		Assert.Equal(new byte[] { 0xFF, 0xD8, 0xFF, 0xC3, 0x00, 0x0B, 0x10 }, aby.Take(7));
		Plane plDec = Plane.calcPlaneFromBstrImgByIjgLess(bsOf(aby), false, 1, 0, out strErr);
		Assert.Null(strErr);
		Assert.Equal(new Size(4, 3), plDec.szImg);
		Assert.Equal(aui16Of(pl), aui16Of(plDec));
		// The overload that is given 1, width 4 and height 3 explicitly decodes to the same
		// samples.
		Assert.Equal(aui16Of(pl), aui16Of(Plane.calcPlaneFromBstrImgByIjgLess(bsOf(aby), 1, 4, 3, false, 1, 0, out strErr)));

		// 符号付きは最上位ビットを反転して符号化し，復号で戻す
		Plane plSigned = new Plane(new short[] { -5, 0, 7, -32768, 32767, 100 }, 2, 3, 1, 1, 0);
		// −5 is 0xFFFB; flipping the top bit stores 0x7FFB = 32763, and decoding with true maps it
		// back, so the full range −32768..32767 survives.
		aby = Plane.calcAbyFromPlaneByIjgLess(plSigned, out strErr);
		Plane plSignedDec = Plane.calcPlaneFromBstrImgByIjgLess(bsOf(aby), 1, 3, 2, true, 1, 0, out strErr);
		Assert.Equal(new long[] { -5, 0, 7, -32768, 32767, 100 }, Enumerable.Range(0, 6).Select(i => plSignedDec.getI64Val(i)));
		// Encoding leaves the values of the source plane untouched.
		Assert.Equal(-5, plSigned.getI64Val(0));

		Plane pl8 = new Plane(new byte[] { 1, 2, 3, 4 }, 2, 2, 1, 1, 0);
		// 8-bit input round-trips to the same numbers 1..4.
		Assert.Equal(new ushort[] { 1, 2, 3, 4 }, aui16Of(Plane.calcPlaneFromBstrImgByIjgLess(bsOf(Plane.calcAbyFromPlaneByIjgLess(pl8, out strErr)), false, 1, 0, out strErr)));
	}

	[Fact]
	public void calcBstrFromPlByFreeImage() {
		// A 32x32 ramp 0,60,…; the last pixel (31,31) holds 60·1023 = 61380.
		Plane pl = new Plane(Enumerable.Range(0, 1024).Select(i => (ushort)(60 * i)).ToArray(), 32, 32, 1, 1, 0);
		foreach (Plane.TypeImg typ in new[] { Plane.TypeImg.jp2kLess, Plane.TypeImg.jp2kLossy }) {
			bString bs = Plane.calcBstrFromPl(pl, typ, out strErr);
			Assert.Null(strErr);
			// Both the lossless and the lossy JPEG 2000 output begin with the codestream markers
			// SOC (FF 4F) and SIZ (FF 51).
			Assert.Equal(new byte[] { 0xFF, 0x4F, 0xFF, 0x51 }, bs.abyData.Take(4));
			Plane plDec = Plane.calcPlaneFromBstrByFreeImage(bs, false, 1, 0, out strErr);
			Assert.Equal(TypData.ui16, plDec.typData);
			Assert.Equal(new Size(32, 32), plDec.szImg);
			// The wide 58000..63000 window lets the lossy result pass while still tying it to
			// 61380.
			Assert.InRange(plDec.getD64Val(31, 31, 0), 58000, 63000);
		}
		// 16bitはJPEGの前に8bitに変換される
		Plane plJpg = Plane.calcPlaneFromBstrByFreeImage(Plane.calcBstrFromPl(pl, Plane.TypeImg.jpgEx, out strErr), false, 1, 0, out strErr);
		Assert.Equal(TypData.ui8, plJpg.typData);
		// The brightest pixel must land in 245..255 of the 8-bit range.
		Assert.InRange(plJpg.getD64Val(31, 31, 0), 245, 255);

		// Height 8, width 5, 3 samples; sample 0 of each pixel is 200 and the others are 40, so
		// under the default order the image is strongly red.
		Plane plRgb = new Plane(Enumerable.Range(0, 8 * 5 * 3).Select(i => (byte)(i % 3 == 0 ? 200 : 40)).ToArray(), 8, 5, 3, 1, 0);
		plJpg = Plane.calcPlaneFromBstrByFreeImage(Plane.calcBstrFromPl(plRgb, Plane.TypeImg.jpgEx, out strErr), false, 1, 0, out strErr);
		Assert.Equal(new Size(5, 8), plJpg.szImg);
		Assert.InRange(plJpg.getUi8Val(7, 4, plJpg.aiOffbyRgb[0]), 190, 210);
		Assert.InRange(plJpg.getUi8Val(7, 4, plJpg.aiOffbyRgb[1]), 30, 50);
		// 緑が先頭(G,R,B)の並びでも色は変わらない
		Plane plGrb = new Plane(Enumerable.Range(0, 8 * 5 * 3).Select(i => (byte)(i % 3 == 1 ? 200 : 40)).ToArray(), 8, 5, 3, 1, 0, new[] { 1, 0, 2 });
		plJpg = Plane.calcPlaneFromBstrByFreeImage(Plane.calcBstrFromPl(plGrb, Plane.TypeImg.jpgEx, out strErr), false, 1, 0, out strErr);
		Assert.InRange(plJpg.getUi8Val(7, 4, plJpg.aiOffbyRgb[0]), 190, 210);
		Assert.InRange(plJpg.getUi8Val(7, 4, plJpg.aiOffbyRgb[1]), 30, 50);

		// 16bitのRGBはFreeImageのRGB16(赤，緑，青の順)に入る
		ushort[] aui16Rgb = Enumerable.Range(0, 32 * 32 * 3).Select(i => (ushort)(new[] { 60000, 30000, 1000 }[i % 3])).ToArray();
		bString bsRgb16 = Plane.calcBstrFromPl(new Plane(aui16Rgb, 32, 32, 3, 1, 0), Plane.TypeImg.jp2kLess, out strErr);
		using (FreeImageAPI64.FreeImageBitmap fiBmp = new FreeImageAPI64.FreeImageBitmap(new MemoryStream(bsRgb16.abyData))) {
			short[] ai16 = new short[3];
			// Marshal.Copy has no ushort overload, so the first three 16-bit words of scanline 0
			// are read as short and recast, giving 60000, 30000 and 1000 in red, green, blue
			// order.
			System.Runtime.InteropServices.Marshal.Copy(fiBmp.GetScanlinePointer(0), ai16, 0, 3);
			Assert.Equal(new ushort[] { 60000, 30000, 1000 }, ai16.Select(v => (ushort)v));
		}

		// 符号付きの画像は符号化しても元のまま
		Plane plI16 = new Plane(new short[] { -100, 0, 100, 200 }, 2, 2, 1, 1, 0);
		Plane.calcBstrFromPl(plI16, Plane.TypeImg.jp2kLess, out strErr);
		Assert.Equal(-100, plI16.getI64Val(0));
		Plane plI32 = new Plane(new int[] { -100, 0, 100, 200 }, 2, 2, 1, 1, 0);
		Plane.calcBstrFromPl(plI32, Plane.TypeImg.jp2kLess, out strErr);
		Assert.Equal(-100, plI32.getI64Val(0));
	}

	[Fact]
	public void bufData() {
		// One row of two pixels with samples (1,−2,3) and (4,5,6); the default output is
		// little-endian i16.
		Plane pl = new Plane(new short[] { 1, -2, 3, 4, 5, 6 }, 1, 2, 3, 1, 0);
		Assert.Equal(new byte[] { 1, 0, 0xFE, 0xFF, 3, 0, 4, 0, 5, 0, 6, 0 }, pl.bufData(TypData.i16, false, false).abyData);
		// A second argument of true swaps each value to big-endian.
		Assert.Equal(new byte[] { 0, 1, 0xFF, 0xFE, 0, 3, 0, 4, 0, 5, 0, 6 }, pl.bufData(TypData.i16, true, false).abyData);
		// A third argument of true groups the values by sample: the first samples 1,4, then −2,5,
		// then 3,6.
		Assert.Equal(new byte[] { 1, 0, 4, 0, 0xFE, 0xFF, 5, 0, 3, 0, 6, 0 }, pl.bufData(TypData.i16, false, true).abyData);
		// f32 takes 4 bytes per value, 6·4 = 24, with −2 at byte 4; i64 places −2 at byte 8.
		byte[] abyF32 = pl.bufData(TypData.f32, false, false).abyData;
		Assert.Equal(24, abyF32.Length);
		Assert.Equal(-2f, BitConverter.ToSingle(abyF32, 4));
		Assert.Equal(-2L, BitConverter.ToInt64(pl.bufData(TypData.i64, false, false).abyData, 8));

		// 値 = 2 * データ + 10 の画像を，値 = データ で書き出す
		Plane plRs = new Plane(new ushort[] { 1, 2 }, 1, 2, 1, 2, 10);
		Assert.Equal(new byte[] { 12, 0, 14, 0 }, plRs.bufData(TypData.ui16, false, false, 0.0, 1.0).abyData);
		Assert.Equal(new byte[] { 1, 0, 2, 0 }, plRs.bufData(TypData.ui16, false, false, 10.0, 2.0).abyData);
		Assert.Equal(new byte[] { 0, 0, 0, 0, 0, 0, 0xF0, 0x3F, 0, 0, 0, 0, 0, 0, 0xF8, 0x3F }, plRs.bufData(TypData.d64, false, false, 8.0, 4.0).abyData);
	}

	[Fact]
	public void decodeDicomRle() {
		// 64バイトのヘッダ(セグメント数，各セグメントの位置)の後にPackBits
		byte[] aby = new byte[64].Concat(new byte[] { 2, 10, 20, 30, 0xFD, 7, 0x80, 0xFF, 9 }).ToArray();
		// As set here, byte 0 holds the segment count 2, and bytes 4 and 8 hold the segment
		// offsets 64 and 70.
		aby[0] = 2;
		aby[4] = 64;
		aby[8] = 64 + 6;
		// Control byte 2 copies the next 3 bytes 10,20,30, and 0xFD (−3) repeats 7 four times; in
		// the second segment 0x80 is skipped and 0xFF (−1) repeats 9 twice, and the segments are
		// joined.
		Assert.Equal(new byte[] { 10, 20, 30, 7, 7, 7, 7, 9, 9 }, Plane.decodeBstrInRleIntoAby(bsOf(aby), 9));
		// Output stops at the requested length of 5.
		Assert.Equal(new byte[] { 10, 20, 30, 7, 7 }, Plane.decodeBstrInRleIntoAby(bsOf(aby), 5));
		// 63 bytes cannot hold the header, and 64 zero bytes declare no segments; both return
		// null.
		Assert.Null(Plane.decodeBstrInRleIntoAby(bsOf(new byte[63]), 9));
		Assert.Null(Plane.decodeBstrInRleIntoAby(bsOf(new byte[64]), 9));
	}
}
