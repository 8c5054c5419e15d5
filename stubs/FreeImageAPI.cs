// Stand-in for the FreeImage .NET wrapper (namespaces FreeImageAPI32 / FreeImageAPI64), written for this
// project with only the members that Plane calls. It hands the work on to the FreeImage library itself,
// Debian's libfreeimage3 (libfreeimage.so.3), through P/Invoke. W32 picks the namespace (codecs32.csproj).
using System;
using System.IO;
using System.Runtime.InteropServices;

#if W32
namespace FreeImageAPI32 {
#else
namespace FreeImageAPI64 {
#endif
	/// <summary>FreeImageの画像データの型(値はFreeImage.hと同じ)</summary>
	public enum FREE_IMAGE_TYPE {
		FIT_BITMAP = 1, FIT_UINT16 = 2, FIT_INT16 = 3, FIT_UINT32 = 4, FIT_INT32 = 5,
		FIT_FLOAT = 6, FIT_DOUBLE = 7, FIT_COMPLEX = 8, FIT_RGB16 = 9, FIT_RGBF = 11, FIT_RGBAF = 12
	};

	/// <summary>FreeImageのファイル形式</summary>
	public enum FREE_IMAGE_FORMAT {
		FIF_JPEG = 2, FIF_J2K = 30
	};

	/// <summary>FreeImageの保存フラグ</summary>
	public enum FREE_IMAGE_SAVE_FLAGS {
		JP2_DEFAULT = 0, JPEG_QUALITYGOOD = 0x100, JPEG_QUALITYBAD = 0x800
	};

	/// <summary>libfreeimageの関数</summary>
	public static class FreeImage {
		const string DLL = "libfreeimage.so.3";

		[DllImport(DLL, CallingConvention = CallingConvention.Cdecl)] static extern IntPtr FreeImage_GetVersion();
		[DllImport(DLL, CallingConvention = CallingConvention.Cdecl)] internal static extern IntPtr FreeImage_OpenMemory(IntPtr data, uint size);
		[DllImport(DLL, CallingConvention = CallingConvention.Cdecl)] internal static extern void FreeImage_CloseMemory(IntPtr stream);
		[DllImport(DLL, CallingConvention = CallingConvention.Cdecl)] internal static extern bool FreeImage_AcquireMemory(IntPtr stream, out IntPtr data, out uint size);
		[DllImport(DLL, CallingConvention = CallingConvention.Cdecl)] internal static extern int FreeImage_GetFileTypeFromMemory(IntPtr stream, int size);
		[DllImport(DLL, CallingConvention = CallingConvention.Cdecl)] internal static extern IntPtr FreeImage_LoadFromMemory(int fif, IntPtr stream, int flags);
		[DllImport(DLL, CallingConvention = CallingConvention.Cdecl)] internal static extern bool FreeImage_SaveToMemory(int fif, IntPtr dib, IntPtr stream, int flags);
		[DllImport(DLL, CallingConvention = CallingConvention.Cdecl)] internal static extern IntPtr FreeImage_Allocate(int width, int height, int bpp, uint red, uint green, uint blue);
		[DllImport(DLL, CallingConvention = CallingConvention.Cdecl)] internal static extern IntPtr FreeImage_AllocateT(FREE_IMAGE_TYPE type, int width, int height, int bpp, uint red, uint green, uint blue);
		[DllImport(DLL, CallingConvention = CallingConvention.Cdecl)] internal static extern IntPtr FreeImage_ConvertToType(IntPtr dib, FREE_IMAGE_TYPE type, bool scaleLinear);
		[DllImport(DLL, CallingConvention = CallingConvention.Cdecl)] internal static extern void FreeImage_Unload(IntPtr dib);
		[DllImport(DLL, CallingConvention = CallingConvention.Cdecl)] internal static extern uint FreeImage_GetWidth(IntPtr dib);
		[DllImport(DLL, CallingConvention = CallingConvention.Cdecl)] internal static extern uint FreeImage_GetHeight(IntPtr dib);
		[DllImport(DLL, CallingConvention = CallingConvention.Cdecl)] internal static extern uint FreeImage_GetBPP(IntPtr dib);
		[DllImport(DLL, CallingConvention = CallingConvention.Cdecl)] internal static extern FREE_IMAGE_TYPE FreeImage_GetImageType(IntPtr dib);
		[DllImport(DLL, CallingConvention = CallingConvention.Cdecl)] internal static extern IntPtr FreeImage_GetScanLine(IntPtr dib, int scanline);
		[DllImport(DLL, CallingConvention = CallingConvention.Cdecl)] internal static extern uint FreeImage_GetRedMask(IntPtr dib);
		[DllImport(DLL, CallingConvention = CallingConvention.Cdecl)] internal static extern uint FreeImage_GetGreenMask(IntPtr dib);
		[DllImport(DLL, CallingConvention = CallingConvention.Cdecl)] internal static extern uint FreeImage_GetBlueMask(IntPtr dib);

		/// <summary>ライブラリが読み込めるならtrue</summary>
		public static bool IsAvailable() {
			try {
				return FreeImage_GetVersion() != IntPtr.Zero;
			} catch (Exception) {
				return false;
			}
		}
	}

	/// <summary>FreeImageのビットマップ(FIBITMAP)</summary>
	public class FreeImageBitmap : IDisposable {
		private IntPtr m_dib;

		/// <summary>ストリームの画像を読み込む．形式は中身から判断する</summary>
		public FreeImageBitmap(Stream stArg) {
			MemoryStream ms = new MemoryStream();
			stArg.CopyTo(ms);
			byte[] aby = ms.ToArray();
			GCHandle gh = GCHandle.Alloc(aby, GCHandleType.Pinned);
			IntPtr mem = FreeImage.FreeImage_OpenMemory(gh.AddrOfPinnedObject(), (uint)aby.Length);
			try {
				int fif = FreeImage.FreeImage_GetFileTypeFromMemory(mem, 0);
				if (fif < 0) throw new BadImageFormatException("FreeImage: unknown image format.");
				m_dib = FreeImage.FreeImage_LoadFromMemory(fif, mem, 0);
			} finally {
				FreeImage.FreeImage_CloseMemory(mem);
				gh.Free();
			}
			if (m_dib == IntPtr.Zero) throw new BadImageFormatException("FreeImage: the image could not be loaded.");
		}
		/// <summary>System.Drawingの画素形式で確保する(8bitはグレイのパレット)</summary>
		public FreeImageBitmap(int iWidArg, int iHeiArg, System.Drawing.Imaging.PixelFormat pfArg) {
			if (pfArg == System.Drawing.Imaging.PixelFormat.Format48bppRgb) {
				m_dib = FreeImage.FreeImage_AllocateT(FREE_IMAGE_TYPE.FIT_RGB16, iWidArg, iHeiArg, 48, 0, 0, 0);
			} else {
				m_dib = FreeImage.FreeImage_Allocate(iWidArg, iHeiArg, System.Drawing.Image.GetPixelFormatSize(pfArg), 0x00FF0000, 0x0000FF00, 0x000000FF);
			}
			if (m_dib == IntPtr.Zero) throw new OutOfMemoryException("FreeImage_Allocate");
		}
		/// <summary>FreeImageの型で確保する</summary>
		public FreeImageBitmap(int iWidArg, int iHeiArg, FREE_IMAGE_TYPE typArg) {
			m_dib = FreeImage.FreeImage_AllocateT(typArg, iWidArg, iHeiArg, 8, 0, 0, 0);
			if (m_dib == IntPtr.Zero) throw new OutOfMemoryException("FreeImage_AllocateT");
		}

		public int Width { get { return (int)FreeImage.FreeImage_GetWidth(m_dib); } }
		public int Height { get { return (int)FreeImage.FreeImage_GetHeight(m_dib); } }
		public FREE_IMAGE_TYPE ImageType { get { return FreeImage.FreeImage_GetImageType(m_dib); } }
		public int ColorDepth { get { return (int)FreeImage.FreeImage_GetBPP(m_dib); } }
		public uint RedMask { get { return FreeImage.FreeImage_GetRedMask(m_dib); } }
		public uint GreenMask { get { return FreeImage.FreeImage_GetGreenMask(m_dib); } }
		public uint BlueMask { get { return FreeImage.FreeImage_GetBlueMask(m_dib); } }

		/// <summary>走査線の先頭(0が一番下の行)</summary>
		public IntPtr GetScanlinePointer(int iScanArg) {
			return FreeImage.FreeImage_GetScanLine(m_dib, iScanArg);
		}

		/// <summary>型を変換して置き換える．成功ならtrue</summary>
		public bool ConvertType(FREE_IMAGE_TYPE typArg, bool isScaleLinearArg) {
			IntPtr dib = FreeImage.FreeImage_ConvertToType(m_dib, typArg, isScaleLinearArg);
			if (dib == IntPtr.Zero) return false;
			FreeImage.FreeImage_Unload(m_dib);
			m_dib = dib;
			return true;
		}

		/// <summary>形式を指定してストリームに保存する</summary>
		public void Save(Stream stArg, FREE_IMAGE_FORMAT fmtArg, FREE_IMAGE_SAVE_FLAGS flagArg) {
			IntPtr mem = FreeImage.FreeImage_OpenMemory(IntPtr.Zero, 0);
			try {
				if (!FreeImage.FreeImage_SaveToMemory((int)fmtArg, m_dib, mem, (int)flagArg)) {
					throw new IOException("FreeImage: the image could not be saved as " + fmtArg + ".");
				}
				IntPtr data;
				uint size;
				FreeImage.FreeImage_AcquireMemory(mem, out data, out size);
				byte[] aby = new byte[size];
				Marshal.Copy(data, aby, 0, (int)size);
				stArg.Write(aby, 0, aby.Length);
			} finally {
				FreeImage.FreeImage_CloseMemory(mem);
			}
		}

		public void Dispose() {
			if (m_dib != IntPtr.Zero) FreeImage.FreeImage_Unload(m_dib);
			m_dib = IntPtr.Zero;
		}
	}
}
