/*
 * Copies pixel bytes between a Bitmap and a packed array, dropping or adding the row padding that
 * the GDI+ stride carries.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

/// <summary>Bitmapの画素のバイト列を出し入れする(行の詰め物は除く)</summary>
static class Helper {
	public static byte[] abyPixels(Bitmap bmp) {
		// The packed row length comes from width and bits per pixel; a 3-pixel 24bpp row is 9
		// bytes while its stride is 12, so rows are copied one at a time at y·Stride.
		int iRow = bmp.Width * Image.GetPixelFormatSize(bmp.PixelFormat) / 8;
		BitmapData bd = bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height), ImageLockMode.ReadOnly, bmp.PixelFormat);
		byte[] aby = new byte[iRow * bmp.Height];
		for (int y = 0; y < bmp.Height; y++) Marshal.Copy(bd.Scan0 + y * bd.Stride, aby, y * iRow, iRow);
		bmp.UnlockBits(bd);
		return aby;
	}

	public static Bitmap bmpOf(int iWid, int iHei, PixelFormat pf, byte[] aby) {
		Bitmap bmp = new Bitmap(iWid, iHei, pf);
		int iRow = iWid * Image.GetPixelFormatSize(pf) / 8;
		BitmapData bd = bmp.LockBits(new Rectangle(0, 0, iWid, iHei), ImageLockMode.WriteOnly, pf);
		// The same row walk in the other direction; the array must hold iHei packed rows.
		for (int y = 0; y < iHei; y++) Marshal.Copy(aby, y * iRow, bd.Scan0 + y * bd.Stride, iRow);
		bmp.UnlockBits(bd);
		return bmp;
	}
}
