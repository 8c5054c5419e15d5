/*
 * xUnit tests that pin down the pixel output of Plane's bitmap renderers. They cover full images,
 * rectangular parts and the 4/16/64 reduced variants under window level/width, inversion, gamma,
 * colour tables, rotation and mirroring. Shared fixtures are a 3x5 gray plane, a 3x5 interleaved
 * RGB plane, an identity window and a 512-entry colour table, and factory methods give each test a
 * fresh plane. Expected values are worked out inline, and pixel bytes are read back through
 * Helper.abyPixels. The last tests cover the plane's bitmap cache and Wlww construction, editing,
 * parsing and the file round trip.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using img_prinerix;
using Xunit;

public class RenderTests {
	/// <summary>
	/// Level 127.5 with width 255 spans 0..255, so gray values pass through unchanged; the first
	/// assertions below rely on this identity.
	/// </summary>
	static readonly Wlww wlww8 = new Wlww(127.5, 255);
	/// <summary>
	/// Values 0,10,...,140; pixel (col c, row r) holds 10*(5r+c), so GetPixel(4,2) reads 140.
	/// </summary>
	static readonly byte[] abyGray = Enumerable.Range(0, 15).Select(i => (byte)(10 * i)).ToArray();
	// 3行5列
	static Plane plGray() { return new Plane((byte[])abyGray.Clone(), 3, 5, 1, 1, 0); }
	/// <summary>
	/// 45 bytes are 15 pixels of 3 interleaved channels; pixel p holds (15p, 15p+5, 15p+10), which
	/// is why pixel 1 is expected to render as (15,20,25).
	/// </summary>
	static Plane plRgb() { return new Plane(Enumerable.Range(0, 45).Select(i => (byte)(5 * i)).ToArray(), 3, 5, 3, 1, 0); }
	// 512色: 番号iは(i/2, 0, 255-i/2)
	static readonly Clut clut512 = new Clut(Enumerable.Range(0, 512).Select(i => Color.FromArgb(i / 2, 0, 255 - i / 2)).ToArray());
	/// <summary>
	/// Shared out target for every render call; each call overwrites it, and only the first render
	/// checks it for null.
	/// </summary>
	static string strErr;

	[Fact]
	public void calcBmpFromPlaneWithWindowClutAndGamma() {
		Bitmap bmp = Plane.calcBmpFromPlane(plGray(), 0, false, false, wlww8, out strErr);
		Assert.Null(strErr);
		Assert.Equal(PixelFormat.Format8bppIndexed, bmp.PixelFormat);
		Assert.Equal(abyGray, Helper.abyPixels(bmp));
		Assert.Equal(abyGray.Select(v => (byte)(255 - v)), Helper.abyPixels(Plane.calcBmpFromPlane(plGray(), 0, false, true, wlww8, out strErr)));

		// Window 100/100 spans 50..150, so inputs 0..50 (the first six pixels) clamp to 0, 100
		// maps to (50/100)*255=127.5, expected as 127, and 140 maps to 229.5, expected as 229.
		byte[] aby = Helper.abyPixels(Plane.calcBmpFromPlane(plGray(), 0, false, false, new Wlww(100, 100), out strErr));
		Assert.Equal(new byte[6], aby.Take(6));
		Assert.Equal(127, aby[10]);
		Assert.Equal(229, aby[14]);

		// Pixel 4 holds 40; with gamma 2.0 the expected 101 equals 255*sqrt(40/255)=100.99
		// rounded.
		Assert.Equal(101, Helper.abyPixels(Plane.calcBmpFromPlane(plGray(), 0, false, false, wlww8, null, new Gamma(2.0), out strErr))[4]);

		Color[] aColRev = Enumerable.Range(0, 256).Select(i => Color.FromArgb(255 - i, 255 - i, 255 - i)).ToArray();
		// A 256-entry table keeps the 8bpp indexed output: indices stay the windowed values and
		// the table becomes the palette, so entry 0 is white.
		bmp = Plane.calcBmpFromPlane(plGray(), 0, false, false, wlww8, new Clut(aColRev), null, out strErr);
		Assert.Equal(Color.FromArgb(255, 255, 255).ToArgb(), bmp.Palette.Entries[0].ToArgb());
		Assert.Equal(abyGray, Helper.abyPixels(bmp));

		// A table longer than 256 entries switches the output to 24bpp; value 140 is scaled to
		// index round(140*511/255)=round(280.55)=281.
		bmp = Plane.calcBmpFromPlane(plGray(), 0, false, false, wlww8, clut512, null, out strErr);
		Assert.Equal(PixelFormat.Format24bppRgb, bmp.PixelFormat);
		Assert.Equal(clut512.aCol[(int)Math.Round(140 * 511 / 255.0)].ToArgb(), bmp.GetPixel(4, 2).ToArgb());
		// 反転は濃度全体を反転してからパレットを引く
		bmp = Plane.calcBmpFromPlane(plGray(), 0, false, true, wlww8, clut512, null, out strErr);
		// Inverted 140 gives 115, scaled to round(230.45)=230.
		Assert.Equal(clut512.aCol[(int)Math.Round(115 * 511 / 255.0)].ToArgb(), bmp.GetPixel(4, 2).ToArgb());
		// The part renderer on the single pixel (4,2) must agree with the full renderer.
		bmp = Plane.calcBmpFromPlanePart(plGray(), new Rectangle(4, 2, 1, 1), 0, false, true, wlww8, clut512, null, out strErr);
		Assert.Equal(clut512.aCol[(int)Math.Round(115 * 511 / 255.0)].ToArgb(), bmp.GetPixel(0, 0).ToArgb());

		// RGBを256色のパレットで描くときはどの画素も同じチャネル(R)から
		Clut clutRev = new Clut(aColRev);
		// With a 256-entry table each RGB pixel takes its first channel, 15p; the reversed table
		// leaves those indices as they are.
		Assert.Equal(Enumerable.Range(0, 15).Select(i => (byte)(15 * i)), Helper.abyPixels(Plane.calcBmpFromPlane(plRgb(), 0, false, false, wlww8, clutRev, null, out strErr)));
		Assert.Equal(new byte[] { 0, 15, 30 }, Helper.abyPixels(Plane.calcBmpFromPlanePart(plRgb(), new Rectangle(0, 0, 3, 1), 0, false, false, wlww8, clutRev, null, out strErr)));

		bmp = Plane.calcBmpFromPlane(plRgb(), 0, false, false, wlww8, out strErr);
		Assert.Equal(Color.FromArgb(15, 20, 25).ToArgb(), bmp.GetPixel(1, 0).ToArgb());
		// A null window throws, while a null plane returns null instead.
		Assert.Throws<ArgumentNullException>(() => Plane.calcBmpFromPlane(plGray(), 0, false, false, null, out strErr));
		Assert.Null(Plane.calcBmpFromPlane(null, 0, false, false, wlww8, out strErr));
	}

	[Fact]
	public void spinAndMirrorMatchThePartRenderer() {
		foreach (Plane pl in new[] { plGray(), plRgb() }) {
			for (int iSpin = 0; iSpin < 4; iSpin++) {
				foreach (bool isMirror in new[] { false, true }) {
					Bitmap bmp = Plane.calcBmpFromPlane(pl, iSpin, isMirror, false, wlww8, out strErr);
					Bitmap bmpPart = Plane.calcBmpFromPlanePart(pl, new Rectangle(0, 0, 5, 3), iSpin, isMirror, false, wlww8, null, null, out strErr);
					Assert.Equal(iSpin % 2 == 0 ? new Size(5, 3) : new Size(3, 5), bmpPart.Size);
					Assert.NotNull(bmp);
					Assert.Equal(Helper.abyPixels(bmpPart), Helper.abyPixels(bmp));
				}
			}
		}
		// 90度: 上の行が左の列になる
		Assert.Equal(new byte[] { 40, 90, 140 }, Helper.abyPixels(Plane.calcBmpFromPlane(plGray(), 1, false, false, wlww8, out strErr)).Take(3));
	}

	[Fact]
	public void calcBmpFromPlanePart() {
		Bitmap bmp = Plane.calcBmpFromPlanePart(plGray(), new Rectangle(3, 1, 3, 2), 0, false, false, wlww8, null, null, out strErr);
		// Rectangle (3,1,3,2) reaches one column past the 5-column plane; source columns 3..4 give
		// 80,90 and 130,140, and the column outside the plane is expected as 0.
		Assert.Equal(new byte[] { 80, 90, 0, 130, 140, 0 }, Helper.abyPixels(bmp));
		bmp = Plane.calcBmpFromPlanePart(plGray(), new Rectangle(0, 0, 2, 1), 0, false, false, wlww8, clut512, null, out strErr);
		// Pixel (1,0) holds 10, scaled to round(10*511/255)=round(20.04)=20.
		Assert.Equal(clut512.aCol[(int)Math.Round(10 * 511 / 255.0)].ToArgb(), bmp.GetPixel(1, 0).ToArgb());
		// A zero-width rectangle throws rather than returning an empty bitmap.
		Assert.Throws<ArgumentOutOfRangeException>(() => Plane.calcBmpFromPlanePart(plGray(), new Rectangle(0, 0, 0, 1), 0, false, false, wlww8, null, null, out strErr));
	}

	[Fact]
	public void copiesRender() {
		Plane pl = plRgb();
		byte[] aby = Helper.abyPixels(Plane.calcBmpFromPlane(pl, 0, false, false, wlww8, out strErr));
		// A duplicated plane must render the same bytes.
		Assert.Equal(aby, Helper.abyPixels(Plane.calcBmpFromPlane(pl.duplicate(), 0, false, false, wlww8, out strErr)));
		// Weights (0,1,0) pass only the second channel into the mono plane.
		Assert.NotNull(Plane.calcBmpFromPlane(pl.convMono(new double[] { 0, 1, 0 }), 0, false, false, wlww8, out strErr));
	}

	[Fact]
	public void calcBmpFromPlane4_16_64() {
		// 8行16列．左半分0，右半分200
		Plane pl = new Plane(Enumerable.Range(0, 128).Select(i => (byte)(i % 16 < 8 ? 0 : 200)).ToArray(), 8, 16, 1, 1, 0);
		// The 4 variant halves each side (16x8 to 8x4), so row 0 holds four 0s and then four 200s;
		// mirroring swaps them.
		Bitmap bmp4 = Plane.calcBmpFromPlane4(pl, 0, false, false, wlww8, null, null, out strErr);
		Assert.Equal(new Size(8, 4), bmp4.Size);
		Assert.Equal(new byte[] { 0, 0, 0, 0, 200, 200, 200, 200 }, Helper.abyPixels(bmp4).Take(8));
		Assert.Equal(new byte[] { 200, 200, 200, 200, 0, 0, 0, 0 }, Helper.abyPixels(Plane.calcBmpFromPlane4(pl, 0, true, false, wlww8, null, null, out strErr)).Take(8));
		// The 16 variant quarters each side to 4x2; one spin turns that into 2x4, with the 200
		// half on top.
		Bitmap bmp16 = Plane.calcBmpFromPlane16(pl, 1, false, false, wlww8, null, null, out strErr);
		Assert.Equal(new Size(2, 4), bmp16.Size);
		Assert.Equal(new byte[] { 200, 200, 200, 200, 0, 0, 0, 0 }, Helper.abyPixels(bmp16));
		// The 64 variant reduces to 2x1 (0,200); spin 2 reverses it to 200,0, and inversion gives
		// 55,255.
		Bitmap bmp64 = Plane.calcBmpFromPlane64(pl, 2, false, true, wlww8, null, null, out strErr);
		Assert.Equal(new byte[] { 55, 255 }, Helper.abyPixels(bmp64));

		// RGBを任意の(256色より多い)パレットで描くときは全チャネルの平均
		Plane plRgb = new Plane(Enumerable.Range(0, 3 * 64).Select(i => (byte)(30 * (1 + i % 3))).ToArray(), 8, 8, 3, 1, 0);
		Color colExpect = clut512.aCol[(int)Math.Round(60 * 511 / 255.0)];
		Assert.Equal(colExpect, Plane.calcBmpFromPlane4(plRgb, 0, false, false, wlww8, clut512, null, out strErr).GetPixel(0, 0));
		Assert.Equal(colExpect, Plane.calcBmpFromPlane16(plRgb, 0, false, false, wlww8, clut512, null, out strErr).GetPixel(0, 0));
		Assert.Equal(colExpect, Plane.calcBmpFromPlane64(plRgb, 0, false, false, wlww8, clut512, null, out strErr).GetPixel(0, 0));
		// 反転も濃度全体で，256色のパレットではどの画素も同じチャネルの組み合わせ
		Color colInv = clut512.aCol[(int)Math.Round(195 * 511 / 255.0)];
		Assert.Equal(colInv, Plane.calcBmpFromPlane4(plRgb, 0, false, true, wlww8, clut512, null, out strErr).GetPixel(0, 0));
		Assert.Equal(colInv, Plane.calcBmpFromPlane16(plRgb, 0, false, true, wlww8, clut512, null, out strErr).GetPixel(0, 0));
		Assert.Equal(colInv, Plane.calcBmpFromPlane64(plRgb, 0, false, true, wlww8, clut512, null, out strErr).GetPixel(0, 0));
		// With a 256-entry table all reduced pixels must land on one index, because each pixel
		// uses the same channel combination.
		Clut clut256 = new Clut(Enumerable.Range(0, 256).Select(i => Color.FromArgb(i, i, 0)).ToArray());
		Assert.Single(Helper.abyPixels(Plane.calcBmpFromPlane4(plRgb, 0, false, false, wlww8, clut256, null, out strErr)).Distinct());
		Assert.Single(Helper.abyPixels(Plane.calcBmpFromPlane16(plRgb, 0, false, false, wlww8, clut256, null, out strErr)).Distinct());
		// At 24 columns the 64 variant yields 3 pixels; an 8x8 plane would reduce to one pixel and
		// make the single-value check trivial.
		Plane plRgbWide = new Plane(Enumerable.Range(0, 3 * 8 * 24).Select(i => (byte)(30 * (1 + i % 3))).ToArray(), 8, 24, 3, 1, 0);
		Assert.Single(Helper.abyPixels(Plane.calcBmpFromPlane64(plRgbWide, 0, false, false, wlww8, clut256, null, out strErr)).Distinct());
	}

	[Fact]
	public void bitmapCache() {
		Plane pl = plGray();
		Bitmap bmp = new Bitmap(1, 1);
		// The first argument selects the cache slot. An entry stored with second argument 2
		// answers requests for 2 or 1 but not 3, and other slots stay empty.
		Assert.Null(pl.getBmpCache(1, 0));
		pl.setBmpCache(1, 2, bmp);
		Assert.Same(bmp, pl.getBmpCache(1, 2));
		Assert.Same(bmp, pl.getBmpCache(1, 1));
		Assert.Null(pl.getBmpCache(1, 3));
		Assert.Null(pl.getBmpCache(2, 0));
		pl.setBmpCache(1, 3, bmp);
		Assert.Same(bmp, pl.getBmpCache(1, 3));
		// Clearing the slot drops the entry, so even a request for 0 misses.
		pl.clearBmpCache(1);
		Assert.Null(pl.getBmpCache(1, 0));
	}

	[Fact]
	public void wlww() {
		// From max 200 and min 100: level (200+100)/2=150, width 100. Equal max and min fall back
		// to the default width.
		Wlww w = Wlww.wlwwMaxMin(200, 100);
		Assert.Equal(150, w.dWl);
		Assert.Equal(100, w.dWw);
		Assert.Equal(200, w.dMax);
		Assert.Equal(100, w.dMin);
		Assert.False(w.isUnset);
		Assert.True(new Wlww().isUnset);
		Assert.Equal(Wlww.D_WW_DEF, Wlww.wlwwMaxMin(7, 7).dWw);
		// modifiedWith adds 10 to the level and 20 to the width, giving 160,120. The max and min
		// edits each move one edge and keep the other.
		Assert.Equal("160,120", w.modifiedWith(10, 20).ToString());
		Assert.Equal(300, w.modifiedWithMax(300).dMax);
		Assert.Equal(100, w.modifiedWithMax(300).dMin);
		Assert.Equal(-50, w.modifiedWithMin(-50).dMin);
		Assert.Equal(40, new Wlww("40,400").dWl);
		// A string without a comma is expected to give the default level, not 40.
		Assert.Equal(Wlww.D_WL_DEF, new Wlww("40").dWl);

		string strPath = Path.GetTempFileName();
		string strErrW;
		// A successful save is expected to return false with a null message; loading a missing
		// file returns null with a message.
		Assert.False(new Wlww(40, 400).saveAs(strPath, out strErrW));
		Assert.Null(strErrW);
		Wlww wLoad = Wlww.loadFromFile(strPath, out strErrW);
		Assert.Equal(400, wLoad.dWw);
		Assert.Null(Wlww.loadFromFile(strPath + ".missing", out strErrW));
		Assert.NotNull(strErrW);
	}
}
