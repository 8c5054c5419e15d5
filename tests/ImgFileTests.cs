/*
 * Writes encoded images into a fresh temporary folder and loads them through ImgFile. The size,
 * type and sample values of each result show which decoder handled each format. Missing files and
 * files that are too short must report failure with a message.
 */
using System.IO;
using System.Linq;
using dcm_lib;
using img_prinerix;
using Xunit;

public class ImgFileTests {
	/// <summary>
	/// A random suffix gives each run its own folder, and every file written by this class goes
	/// there.
	/// </summary>
	static string strDir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "imgfile" + Path.GetRandomFileName())).FullName;
	static string strErr;

	/// <summary>
	/// loadFile returns false on success, and strFile keeps only the file name.
	/// </summary>
	static ImgFile imgLoaded(string strName, byte[] aby) {
		string strPath = Path.Combine(strDir, strName);
		File.WriteAllBytes(strPath, aby);
		ImgFile img = new ImgFile(new ImgParam());
		Assert.False(img.loadFile(strPath), img.strError);
		Assert.Equal(strName, img.strFile);
		return img;
	}

	[Fact]
	public void loadFile() {
		ImgFile img = imgLoaded("a.png", CodecTests.abyPng());
		Assert.Equal(3, img.iImgWidth);
		Assert.Equal(2, img.iImgHeight);
		Assert.Equal(170, img.plImg.getUi8Val(1, 2, img.plImg.aiOffbyRgb[0]));
		Assert.True(img.isOnceRead);

		Plane pl = new Plane(new ushort[] { 0, 4095, 1000, 2000, 3000, 17 }, 2, 3, 1, 1, 0);
		img = imgLoaded("b.jls", Plane.calcAbyFromPlaneByCharLs(pl, 0, out strErr));
		// Loaded from a file, the JPEG-LS data comes back as i16, with 4095 at row 0, column 1.
		Assert.Equal(Plane.TypData.i16, img.plImg.typData);
		Assert.Equal(4095, img.plImg.getI64Val(0, 1, 0));

		img = imgLoaded("c.ljpg", Plane.calcAbyFromPlaneByIjgLess(pl, out strErr));
		Assert.Equal(Plane.TypData.ui16, img.plImg.typData);
		Assert.Equal(17, img.plImg.getI64Val(1, 2, 0));

		// Casting i to byte wraps, so the 1024 samples repeat 0..255 four times.
		Plane pl32 = new Plane(Enumerable.Range(0, 1024).Select(i => (byte)i).ToArray(), 32, 32, 1, 1, 0);
		img = imgLoaded("d.j2k", Plane.calcBstrFromPl(pl32, Plane.TypeImg.jp2kLess, out strErr).abyData);
		Assert.Equal(32, img.iImgWidth);
		Assert.Equal(Plane.TypData.ui8, img.plImg.typData);

		// GDI+が読めないPGMはFreeImageが読む
		img = imgLoaded("e.pgm", CodecTests.abyPgm());
		// Row 1, column 0 is the fourth value, 40000.
		Assert.Equal(CodecTests.aui16Pgm[3], img.plImg.getUi16Val(1, 0, 0));

		img = new ImgFile(new ImgParam());
		string strMissing = Path.Combine(strDir, "missing.png");
		// A missing path returns true, names the path in strError and leaves no plane.
		Assert.True(img.loadFile(strMissing));
		Assert.Contains(strMissing, img.strError);
		Assert.Null(img.plImg);
		Assert.True(new ImgFile(new ImgParam()).loadFile(Path.Combine(strDir, "a.png") + "x") );

		// 10バイトに満たないファイルは失敗を返す
		foreach (byte[] aby in new[] { new byte[0], new byte[] { 0xFF, 0xD8, 0xFF } }) {
			string strPath = Path.Combine(strDir, "short.jpg");
			File.WriteAllBytes(strPath, aby);
			img = new ImgFile(new ImgParam());
			Assert.True(img.loadFile(strPath));
			Assert.NotNull(img.strError);
		}
	}
}
