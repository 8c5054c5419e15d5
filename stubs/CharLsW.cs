// Stand-in for the CharLS (JPEG-LS) wrapper CharLsW (namespaces CharLsW32 / CharLsW64), written for this
// project with only the members that Plane calls. It hands the work on to CharLS itself, Debian's
// libcharls2 (libcharls.so.2), through P/Invoke. W32 picks the namespace (codecs32.csproj).
using System;
using System.Runtime.InteropServices;

#if W32
namespace CharLsW32 {
#else
namespace CharLsW64 {
#endif
	/// <summary>JPEG-LSの符号化・復号</summary>
	public class CharLsW {
		const string DLL = "libcharls.so.2";

		[StructLayout(LayoutKind.Sequential)]
		struct FrameInfo {
			public uint width;
			public uint height;
			public int bits_per_sample;
			public int component_count;
		}

		[DllImport(DLL, CallingConvention = CallingConvention.Cdecl)] static extern IntPtr charls_jpegls_decoder_create();
		[DllImport(DLL, CallingConvention = CallingConvention.Cdecl)] static extern void charls_jpegls_decoder_destroy(IntPtr dec);
		[DllImport(DLL, CallingConvention = CallingConvention.Cdecl)] static extern int charls_jpegls_decoder_set_source_buffer(IntPtr dec, IntPtr src, UIntPtr size);
		[DllImport(DLL, CallingConvention = CallingConvention.Cdecl)] static extern int charls_jpegls_decoder_read_header(IntPtr dec);
		[DllImport(DLL, CallingConvention = CallingConvention.Cdecl)] static extern int charls_jpegls_decoder_get_frame_info(IntPtr dec, out FrameInfo frameInfo);
		[DllImport(DLL, CallingConvention = CallingConvention.Cdecl)] static extern int charls_jpegls_decoder_get_interleave_mode(IntPtr dec, out int mode);
		[DllImport(DLL, CallingConvention = CallingConvention.Cdecl)] static extern int charls_jpegls_decoder_get_destination_size(IntPtr dec, uint stride, out UIntPtr size);
		[DllImport(DLL, CallingConvention = CallingConvention.Cdecl)] static extern int charls_jpegls_decoder_decode_to_buffer(IntPtr dec, IntPtr dst, UIntPtr size, uint stride);
		[DllImport(DLL, CallingConvention = CallingConvention.Cdecl)] static extern IntPtr charls_jpegls_encoder_create();
		[DllImport(DLL, CallingConvention = CallingConvention.Cdecl)] static extern void charls_jpegls_encoder_destroy(IntPtr enc);
		[DllImport(DLL, CallingConvention = CallingConvention.Cdecl)] static extern int charls_jpegls_encoder_set_frame_info(IntPtr enc, ref FrameInfo frameInfo);
		[DllImport(DLL, CallingConvention = CallingConvention.Cdecl)] static extern int charls_jpegls_encoder_set_near_lossless(IntPtr enc, int near);
		[DllImport(DLL, CallingConvention = CallingConvention.Cdecl)] static extern int charls_jpegls_encoder_set_interleave_mode(IntPtr enc, int mode);
		[DllImport(DLL, CallingConvention = CallingConvention.Cdecl)] static extern int charls_jpegls_encoder_get_estimated_destination_size(IntPtr enc, out UIntPtr size);
		[DllImport(DLL, CallingConvention = CallingConvention.Cdecl)] static extern int charls_jpegls_encoder_set_destination_buffer(IntPtr enc, IntPtr dst, UIntPtr size);
		[DllImport(DLL, CallingConvention = CallingConvention.Cdecl)] static extern int charls_jpegls_encoder_encode_from_buffer(IntPtr enc, IntPtr src, UIntPtr size, uint stride);
		[DllImport(DLL, CallingConvention = CallingConvention.Cdecl)] static extern int charls_jpegls_encoder_get_bytes_written(IntPtr enc, out UIntPtr size);

		private FrameInfo m_frame;
		private int m_iStride;
		private int m_iAllowedError;

		/// <summary>符号化データ</summary>
		public byte[] abyCmp { get; set; }
		/// <summary>非圧縮データ(1バイト/サンプル)</summary>
		public byte[] aui8UnCmp { get; set; }
		/// <summary>非圧縮データ(2バイト/サンプル)</summary>
		public ushort[] aui16UnCmp { get; set; }
		/// <summary>非圧縮データ(4バイト/サンプル)</summary>
		public uint[] aui32UnCmp { get; set; }

		public int iComponents { get { return m_frame.component_count; } }
		public int iBytesPerSample { get { return (m_frame.bits_per_sample + 7) / 8; } }
		public int iWidth { get { return (int)m_frame.width; } }
		public int iHeight { get { return (int)m_frame.height; } }

		/// <summary>符号化のパラメータ．iStrideArgは画素数，iAllowedErrorArgは準可逆の許容誤差(0で可逆)</summary>
		public void setPara(int iBytesPerSampleArg, int iComponentsArg, int iWidthArg, int iStrideArg, int iHeightArg, int iAllowedErrorArg) {
			m_frame.width = (uint)iWidthArg;
			m_frame.height = (uint)iHeightArg;
			m_frame.bits_per_sample = 8 * iBytesPerSampleArg;
			m_frame.component_count = iComponentsArg;
			m_iStride = iStrideArg;
			m_iAllowedError = iAllowedErrorArg;
		}

		/// <summary>abyCmpのヘッダを読む．失敗時はtrue</summary>
		public bool JpegLsReadHeader() {
			return decode(false);
		}

		/// <summary>abyCmpを復号してaui8UnCmpかaui16UnCmpに入れる．失敗時はtrue</summary>
		public bool JpegLsDecode() {
			return decode(true);
		}

		private bool decode(bool isDataArg) {
			if (abyCmp == null) return true;
			IntPtr dec = charls_jpegls_decoder_create();
			GCHandle ghSrc = GCHandle.Alloc(abyCmp, GCHandleType.Pinned);
			try {
				if (0 != charls_jpegls_decoder_set_source_buffer(dec, ghSrc.AddrOfPinnedObject(), (UIntPtr)abyCmp.Length)
					|| 0 != charls_jpegls_decoder_read_header(dec)
					|| 0 != charls_jpegls_decoder_get_frame_info(dec, out m_frame)) return true;
				if (!isDataArg) return false;

				UIntPtr size;
				if (0 != charls_jpegls_decoder_get_destination_size(dec, 0, out size)) return true;
				Array ar;
				switch (iBytesPerSample) {
				case 1: aui8UnCmp = new byte[(int)size]; ar = aui8UnCmp; break;
				case 2: aui16UnCmp = new ushort[(int)size / 2]; ar = aui16UnCmp; break;
				default: return true;
				}
				GCHandle ghDst = GCHandle.Alloc(ar, GCHandleType.Pinned);
				try {
					int iMode;
					if (0 != charls_jpegls_decoder_decode_to_buffer(dec, ghDst.AddrOfPinnedObject(), size, 0)
						|| 0 != charls_jpegls_decoder_get_interleave_mode(dec, out iMode)) return true;
					if (0 == iMode && 1 < iComponents) {
						// 面ごと(ILV none)に出たサンプルを画素ごとに並べ替える
						Array arPl = (Array)ar.Clone();
						int iPx = iWidth * iHeight;
						for (int i = 0; i < ar.Length; i++) Array.Copy(arPl, (i % iComponents) * iPx + i / iComponents, ar, i, 1);
					}
					return false;
				} finally {
					ghDst.Free();
				}
			} finally {
				ghSrc.Free();
				charls_jpegls_decoder_destroy(dec);
			}
		}

		/// <summary>setParaの通りにaui8UnCmpかaui16UnCmpを符号化してabyCmpに入れる．失敗時はtrue</summary>
		public bool JpegLsEncode() {
			Array arSrc;
			switch (iBytesPerSample) {
			case 1: arSrc = aui8UnCmp; break;
			case 2: arSrc = aui16UnCmp; break;
			default: return true;
			}
			if (arSrc == null) return true;
			IntPtr enc = charls_jpegls_encoder_create();
			GCHandle ghSrc = GCHandle.Alloc(arSrc, GCHandleType.Pinned);
			GCHandle ghDst = new GCHandle();
			try {
				UIntPtr size;
				if (0 != charls_jpegls_encoder_set_frame_info(enc, ref m_frame)
					|| 0 != charls_jpegls_encoder_set_near_lossless(enc, m_iAllowedError)
					|| (1 < iComponents && 0 != charls_jpegls_encoder_set_interleave_mode(enc, 2))
					|| 0 != charls_jpegls_encoder_get_estimated_destination_size(enc, out size)) return true;
				byte[] abyDst = new byte[(int)size];
				ghDst = GCHandle.Alloc(abyDst, GCHandleType.Pinned);
				if (0 != charls_jpegls_encoder_set_destination_buffer(enc, ghDst.AddrOfPinnedObject(), size)
					|| 0 != charls_jpegls_encoder_encode_from_buffer(enc, ghSrc.AddrOfPinnedObject(), (UIntPtr)Buffer.ByteLength(arSrc),
						(uint)(m_iStride * iComponents * iBytesPerSample))
					|| 0 != charls_jpegls_encoder_get_bytes_written(enc, out size)) return true;
				abyCmp = new byte[(int)size];
				Array.Copy(abyDst, abyCmp, abyCmp.Length);
				return false;
			} finally {
				if (ghDst.IsAllocated) ghDst.Free();
				ghSrc.Free();
				charls_jpegls_encoder_destroy(enc);
			}
		}
	}
}
