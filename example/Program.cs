/*
 * Loads an image file, windows its pixel values over the full decoded range, and saves the
 * rendered bitmap as a PNG; exits with 2 on bad arguments, 1 on load or render failure, 0 on
 * success.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using dcm_lib;
using img_prinerix;

namespace example {
	/// <summary>画像ファイルを読み，値の範囲で窓を掛けてPNGに描く．example.exe &lt;画像ファイル&gt; &lt;出力.png&gt; [回転]</summary>
	class Program {
		static int Main(string[] astrArg) {
			if (astrArg.Length < 2) {
				Console.Error.WriteLine("usage: example.exe <image file> <output .png> [spin]");
				return 2;
			}
			int iSpin = astrArg.Length < 3 ? 0 : int.Parse(astrArg[2]);

			// 普通の符号無しの画像として読む
			ImgFile img = new ImgFile(new ImgParam());
			// loadFile signals failure by returning true, with the message left in strError.
			if (img.loadFile(astrArg[0])) {
				Console.Error.WriteLine(img.strError);
				return 1;
			}
			Plane pl = img.plImg;
			// The window spans the plane's whole decoded range, from minimum to maximum.
			Wlww wlww = Wlww.wlwwMaxMin(pl.dValDecodeMax, pl.dValDecodeMin);

			string strErr;
			// A null bitmap means rendering failed, with the reason in strErr.
			Bitmap bmp = Plane.calcBmpFromPlane(pl, iSpin, false, false, wlww, out strErr);
			if (bmp == null) {
				Console.Error.WriteLine(strErr);
				return 1;
			}
			bmp.Save(astrArg[1], ImageFormat.Png);
			Console.WriteLine(img.strFile + ": " + img.iImgWidth + " x " + img.iImgHeight + ", WL/WW " + wlww);
			return 0;
		}
	}
}
