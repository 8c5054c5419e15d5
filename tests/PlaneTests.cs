/*
 * Checks Plane construction from every typed array and from GDI+ bitmaps, type and colour
 * conversion, rotation, masking, slope and intercept handling, windowed rendering and the
 * neighbourhood filters. The planes are tiny, so each expected value can be worked by hand.
 * Constructor arguments are data, height, width, samples per pixel, slope and intercept.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Drawing.Imaging;
using img_prinerix;
using Xunit;
using TypData = img_prinerix.Plane.TypData;

public class PlaneTests {
	static readonly Wlww wlww8 = new Wlww(127.5, 255);

	[Fact]
	public void planeFromEachTypDataArray() {
		// Each array is 2 rows by 3 columns, and its element type decides typData, listed in atyp
		// in the same order.
		Plane[] apl = {
			new Plane(new sbyte[] { 1, 2, 3, 4, 5, 6 }, 2, 3, 1, 1, 0), new Plane(new byte[] { 1, 2, 3, 4, 5, 6 }, 2, 3, 1, 1, 0),
			new Plane(new short[] { 1, 2, 3, 4, 5, 6 }, 2, 3, 1, 1, 0), new Plane(new ushort[] { 1, 2, 3, 4, 5, 6 }, 2, 3, 1, 1, 0),
			new Plane(new int[] { 1, 2, 3, 4, 5, 6 }, 2, 3, 1, 1, 0), new Plane(new uint[] { 1, 2, 3, 4, 5, 6 }, 2, 3, 1, 1, 0),
			new Plane(new long[] { 1, 2, 3, 4, 5, 6 }, 2, 3, 1, 1, 0), new Plane(new ulong[] { 1, 2, 3, 4, 5, 6 }, 2, 3, 1, 1, 0),
			new Plane(new float[] { 1, 2, 3, 4, 5, 6 }, 2, 3, 1, 1, 0), new Plane(new double[] { 1, 2, 3, 4, 5, 6 }, 2, 3, 1, 1, 0),
		};
		TypData[] atyp = { TypData.i8, TypData.ui8, TypData.i16, TypData.ui16, TypData.i32, TypData.ui32, TypData.i64, TypData.ui64, TypData.f32, TypData.d64 };
		for (int i = 0; i < apl.Length; i++) {
			Plane pl = apl[i];
			Assert.Equal(atyp[i], pl.typData);
			Assert.Equal(new Size(3, 2), pl.szImg);
			// getD64Val takes row, column and sample, so (1,2) is the last value 6; getI32ValAt
			// takes column then row, so (0,1) is row 1, column 0, value 4.
			Assert.Equal(6, pl.getD64Val(1, 2, 0));
			Assert.Equal(4, pl.getI32ValAt(0, 1));
			Assert.Equal(6, pl.dValDecodeMax);
			Assert.Equal(1, pl.dValDecodeMin);
			// setData accepts a long or a double for any type, and the value reads back through
			// the other getters.
			pl.setData(7L, 0, 1, 0);
			pl.setData(8.0, 1, 0, 0);
			Assert.Equal(7, pl.getI64Val(0, 1, 0));
			Assert.Equal(8, pl.getF32Val(1, 0, 0));
		}
	}

	[Fact]
	public void planeFromBitmaps() {
		Bitmap bmp8 = Helper.bmpOf(2, 1, PixelFormat.Format8bppIndexed, new byte[] { 0, 1 });
		ColorPalette pal = bmp8.Palette;
		pal.Entries[0] = Color.FromArgb(10, 20, 30);
		pal.Entries[1] = Color.FromArgb(40, 50, 60);
		bmp8.Palette = pal;
		// An 8bpp indexed bitmap expands through its palette into 3 samples per pixel.
		Plane pl8 = new Plane(bmp8);
		Assert.Equal(3, pl8.iSmpPerPx);
		Assert.Equal(new byte[] { 10, 20, 30, 40, 50, 60 }, new[] { 0, 1 }.SelectMany(x => new[] { 0, 1, 2 }, (x, c) => pl8.getUi8Val(0, x, pl8.aiOffbyRgb[c])));

		// 24bpp bytes are B,G,R, so the red of the first pixel is 10 and of the second 100; the
		// maximum 200 and minimum 10 span all samples.
		Plane pl24 = new Plane(Helper.bmpOf(2, 1, PixelFormat.Format24bppRgb, new byte[] { 30, 20, 10, 200, 150, 100 }));
		Assert.Equal(TypData.ui8, pl24.typData);
		Assert.Equal(10, pl24.getUi8Val(0, 0, pl24.aiOffbyRgb[0]));
		Assert.Equal(100, pl24.getUi8Val(0, 1, pl24.aiOffbyRgb[0]));
		// Bitmapから作ったPlaneも最大・最小を計算する
		Assert.Equal(200, pl24.dValDecodeMax);
		Assert.Equal(10, pl24.dValDecodeMin);

		// 32bppArgb keeps 4 samples, and the 32bppRgb bytes 10,20,30,0 give red 30.
		Plane pl32 = new Plane(Helper.bmpOf(1, 1, PixelFormat.Format32bppArgb, new byte[] { 3, 2, 1, 255 }));
		Assert.Equal(4, pl32.iSmpPerPx);
		Assert.Equal(1, pl32.getUi8Val(0, 0, pl32.aiOffbyRgb[0]));
		Assert.Equal(3, pl32.getUi8Val(0, 0, pl32.aiOffbyRgb[2]));
		Plane pl32Rgb = new Plane(Helper.bmpOf(1, 1, PixelFormat.Format32bppRgb, new byte[] { 10, 20, 30, 0 }));
		Assert.Equal(30, pl32Rgb.getUi8Val(0, 0, pl32Rgb.aiOffbyRgb[0]));
	}

	[Fact]
	public void convToTypConvMonoConvRgb() {
		Plane pl = new Plane(new short[] { -3, 7 }, 1, 2, 1, 1, 0);
		// convToTyp returns false on success and converts the values in place, so −3 stays −3.0.
		Assert.False(pl.convToTyp(TypData.d64));
		Assert.Equal(TypData.d64, pl.typData);
		Assert.Equal(-3.0, pl.getD64Val(0));
		pl.setData(42L, 0, 0, 0);
		Assert.Equal(42, pl.getD64Val(0, 0, 0));

		// 幅3(4の倍数でない)のRGB
		byte[] aby = { 1, 2, 3, 4, 5, 6, 7, 8, 9, 11, 12, 13, 14, 15, 16, 17, 18, 19 };
		Plane plRgb = new Plane(aby, 2, 3, 3, 1, 0);
		// With weights 1,1,1 each pixel sums its samples: (0,0) gives 1+2+3 = 6, and (1,2), bytes
		// 15..17, gives 17+18+19 = 54. Weights 0,1,0 pick green, a weight array of the wrong
		// length gives null, and i16 input stays i16.
		Plane plMono = plRgb.convMono(new double[] { 1, 1, 1 });
		Assert.Equal(TypData.ui8, plMono.typData);
		Assert.Equal(1, plMono.iSmpPerPx);
		Assert.Equal(6, plMono.getD64Val(0, 0, 0));
		Assert.Equal(54, plMono.getD64Val(1, 2, 0));
		Assert.Equal(2, plRgb.convMono(new double[] { 0, 1, 0 }).getD64Val(0, 0, 0));
		Assert.Null(plRgb.convMono(new double[] { 1 }));
		Assert.Equal(TypData.i16, new Plane(new short[] { 1, 2, 3 }, 1, 1, 3, 1, 0).convMono(new double[] { 1, 1, 1 }).typData);

		// aiOffByRgb210 reverses the sample order, so sample c moves to 2−c; a one-sample plane
		// gives null.
		Plane plBgr = plRgb.convRgb(Plane.aiOffByRgb210);
		for (int y = 0; y < 2; y++) {
			for (int x = 0; x < 3; x++) {
				for (int c = 0; c < 3; c++) {
					Assert.Equal(plRgb.getUi8Val(y, x, c), plBgr.getUi8Val(y, x, 2 - c));
				}
			}
		}
		Assert.Null(plMono.convRgb(Plane.aiOffByRgb210));

		// BufPlaneから作ったPlaneはその型で変換できる
		Plane plBuf = new Plane(new BufPlane(new short[] { 1, 2, 3, -4, 5, 6 }, 1, 2, 3, 1, 0, Plane.aiOffByRgb012));
		Assert.Equal(TypData.i16, plBuf.typData);
		Assert.Equal(-4, plBuf.convMono(new double[] { 1, 0, 0 }).getD64Val(0, 1, 0));
		Assert.Equal(3, plBuf.convRgb(Plane.aiOffByRgb210).getD64Val(0, 0, 0));
	}

	[Fact]
	public void plSpinMirrorAndCalcMask() {
		Plane pl = new Plane(new byte[] { 1, 2, 3, 4, 5, 6 }, 2, 3, 1, 1, 0);
		// Rows [1 2 3] and [4 5 6] become rows [3 6], [2 5], [1 4], 2 wide and 3 tall; mirroring
		// reverses each row.
		Plane plSpin = pl.plSpinMirror(1, false);
		Assert.Equal(new Size(2, 3), plSpin.szImg);
		// 90度: 上の行が左の列になる
		Assert.Equal(new byte[] { 3, 6, 2, 5, 1, 4 }, new[] { 0, 1, 2, 3, 4, 5 }.Select(i => plSpin.getUi8Val(i)));
		Plane plMirror = pl.plSpinMirror(0, true);
		Assert.Equal(new byte[] { 3, 2, 1, 6, 5, 4 }, new[] { 0, 1, 2, 3, 4, 5 }.Select(i => plMirror.getUi8Val(i)));

		// The 1x1 rectangle at x 1, y 0 zeroes only index 1 in a new plane; the source keeps its
		// 2, and a null plane throws ArgumentNullException.
		Plane plMask = Plane.calcMask(pl, new Rectangle(1, 0, 1, 1));
		Assert.Equal(new byte[] { 1, 0, 3, 4, 5, 6 }, new[] { 0, 1, 2, 3, 4, 5 }.Select(i => plMask.getUi8Val(i)));
		Assert.Equal(2, pl.getUi8Val(1));
		Assert.Throws<ArgumentNullException>(() => Plane.calcMask(null, Rectangle.Empty));
	}

	[Fact]
	public void riRsAndSameness() {
		Plane pl = new Plane(new ushort[] { 0, 10, 20, 30 }, 2, 2, 1, 1, 0);
		// A slope of 0 is answered with true, and slope 2 with intercept −100 is accepted with
		// false; the values 0,10,20,30 then mean −100,−80,−60,−40.
		Assert.True(pl.isRI0RS1);
		Assert.True(pl.setDRsDRi(0, 5));
		Assert.False(pl.setDRsDRi(2, -100));
		Assert.False(pl.isRI0RS1);
		Assert.Equal(-40, pl.dValDecodeMax);
		Assert.Equal(-100, pl.dValDecodeMin);
		// getD64ValAt(0,1) is row 1, column 0, so 2·20−100 = −60; for several samples it averages
		// them, (1+2+4)/3.
		Assert.Equal(-60, pl.getD64ValAt(0, 1));
		Assert.Equal(1.5, new Plane(new float[] { 1.5f }, 1, 1, 1, 1, 0).getD64ValAt(0, 0));
		Assert.Equal(7 / 3.0, new Plane(new byte[] { 1, 2, 4 }, 1, 1, 3, 1, 0).getD64ValAt(0, 0), 10);
		// getD64EncRiRs inverts the mapping: (−80+100)/2 = 10.
		Assert.Equal(10, pl.getD64EncRiRs(-80));
		string strErr;
		// Window centre −70 and width 60 span −100..−40, so the four values render as 0, 85, 170
		// and 255 (20/60·255 = 85), one byte per pixel.
		Assert.Equal(new byte[] { 0, 85, 170, 255 }, Helper.abyPixels(Plane.calcBmpFromPlane(pl, 0, false, false, new Wlww(-70, 60), out strErr)));

		Plane plOther = new Plane(new ushort[4], 2, 2, 1, 1, 0);
		// Both checks return true on a mismatch: a different slope and intercept, a 1x4 shape, or
		// 3 samples against 1. Equal settings, or equal sizes with a null entry, give false.
		Assert.True(Plane.checkSameRiRs(new[] { pl, plOther }));
		Assert.False(Plane.checkSameRiRs(new[] { plOther, new Plane(new short[4], 2, 2, 1, 1, 0) }));
		Assert.False(Plane.checkSameSize(new[] { pl, plOther, null }));
		Assert.True(Plane.checkSameSize(new[] { pl, new Plane(new ushort[4], 1, 4, 1, 1, 0) }));
		Assert.True(Plane.checkSameSize(new[] { pl, new Plane(new ushort[12], 2, 2, 3, 1, 0) }));
	}

	// 3x3の中心だけ9の画像
	static Plane plImpulse() {
		return new Plane(new short[] { 0, 0, 0, 0, 9, 0, 0, 0, 0 }, 3, 3, 1, 1, 0);
	}
	static short[] aValOf(Plane pl) {
		return new[] { 0, 1, 2, 3, 4, 5, 6, 7, 8 }.Select(i => (short)pl.getI64Val(i)).ToArray();
	}

	[Fact]
	public void filters() {
		Plane pl = new Plane(new byte[] { 1, 2, 3, 4, 5, 6, 7, 8, 9 }, 3, 3, 1, 1, 0);
		Plane[] apl = { pl };
		// With 1,1 each pixel sees a 3x3 window whose cells outside the image repeat the nearest
		// edge pixel. At (0,0) the cells are 1,1,2,1,1,2,4,4,5, giving a mean of 21/9 → 2, a
		// median of 2, a maximum of 5 and a minimum of 1. Means are cut to integers, so 51/9 =
		// 5.67 at index 5 gives 5.
		Assert.Equal(new short[] { 2, 3, 3, 4, 5, 5, 6, 7, 7 }, aValOf(Plane.calcCubeAve(apl, 1, 1)));
		Assert.Equal(new short[] { 2, 3, 3, 4, 5, 6, 7, 7, 8 }, aValOf(Plane.calcCubeMed(apl, 1, 1)));
		Assert.Equal(new short[] { 5, 6, 6, 8, 9, 9, 8, 9, 9 }, aValOf(Plane.calcCubeDilate(apl, 1, 1)));
		Assert.Equal(new short[] { 1, 1, 2, 1, 1, 2, 4, 4, 5 }, aValOf(Plane.calcCubeErode(apl, 1, 1)));
		// 2枚の平均．Ri,Rsが違うと値に戻してから
		Plane pl2 = new Plane(new byte[] { 3, 4, 5, 6, 7, 8, 9, 10, 11 }, 3, 3, 1, 1, 0);
		// With 0,0 only the same pixel across the planes is used: (5+7)/2 = 6.
		Assert.Equal(6, Plane.calcCubeAve(new[] { pl, pl2 }, 0, 0).getI64Val(4));
		// After slope 1 and intercept 100, the centre of pl2 means 107, so the mean is (5+107)/2 =
		// 56.
		Assert.False(pl2.setDRsDRi(1, 100));
		Plane plAve = Plane.calcCubeAve(new[] { pl, pl2 }, 0, 0);
		Assert.Equal(56, plAve.getI64Val(4));
		// An empty array gives null.
		Assert.Null(Plane.calcCubeAve(new Plane[0], 1, 1));
		// 配列の途中のnullは飛ばす
		Assert.Equal(6, Plane.calcCubeAve(new[] { pl, null, pl }, 0, 0).getI64Val(5));
		Assert.Equal(9, Plane.calcCubeDilate(new[] { pl, null }, 1, 1).getI64Val(4));

		// The 3x3 mean around the impulse is 1 wherever the 9 falls inside the window; adding 1.0
		// × (value − mean) gives 9+8 = 17 at the centre and −1 around it.
		Assert.Equal(new short[] { -1, -1, -1, -1, 17, -1, -1, -1, -1 }, aValOf(Plane.calcCubeSharp(plImpulse(), new[] { plImpulse() }, 1, 1, 1.0)));
		// calcPlaneSharp2 gives 11 at the centre and 0 elsewhere; a −2000 corner still leaves the
		// centre at 9, and a null plane gives null.
		Assert.Equal(new short[] { 0, 0, 0, 0, 11, 0, 0, 0, 0 }, aValOf(Plane.calcPlaneSharp2(plImpulse(), 1.0)));
		Plane plLow = new Plane(new short[] { -2000, 0, 0, 0, 9, 0, 0, 0, 0 }, 3, 3, 1, 1, 0);
		Assert.Equal(9, Plane.calcPlaneSharp2(plLow, 1.0).getI64Val(4));
		Assert.Null(Plane.calcPlaneSharp2(null, 1.0));
	}
}
