// Stand-in for the IJG lossless JPEG wrapper IjgLessW (namespaces IjgLessW32 / IjgLessW64), written for this
// project with only the members that Plane calls. Lossless JPEG (T.81 process 14, SOF3) is handed on to
// GDCM's codec through Debian's libgdcm-cil (gdcm-sharp.dll). W32 picks the namespace (codecs32.csproj).
using System;

#if W32
namespace IjgLessW32 {
#else
namespace IjgLessW64 {
#endif
	/// <summary>可逆JPEGの符号化・復号</summary>
	public class IjgLessW {
		private bool m_isDllDlg;
		private int m_iBits;
		private int m_iStride;
		private string m_strErr;

		/// <summary>ライブラリが読めないときにダイアログも出すならtrue</summary>
		public bool isDllDlg { set { m_isDllDlg = value; } }
		/// <summary>符号化データ(SOIからEOIまで)</summary>
		public byte[] abyCmp { get; set; }
		/// <summary>非圧縮データ．画素順にサンプルが並ぶ</summary>
		public ushort[] aui16UnCmp { get; set; }
		public int iComponents { get; set; }
		public int iWidth { get; set; }
		public int iHeight { get; set; }
		/// <summary>aui16UnCmpの1行の画素数</summary>
		public int iStride { set { m_iStride = value; } }
		/// <summary>失敗したときの理由</summary>
		public string strErr { get { return m_strErr; } }

		/// <summary>SOF3を探して精度・高さ・幅・成分数を読む．失敗時はtrue</summary>
		private bool readSof3(out int iBitsOut, out int iHeiOut, out int iWidOut, out int iCompOut) {
			iBitsOut = iHeiOut = iWidOut = iCompOut = 0;
			byte[] aby = abyCmp;
			if (aby == null || aby.Length < 4 || aby[0] != 0xFF || aby[1] != 0xD8) {
				m_strErr = "IjgLessW: not a JPEG stream.";
				return true;
			}
			for (int i = 2; i + 9 < aby.Length && aby[i] == 0xFF; i += 2 + (aby[i + 2] << 8 | aby[i + 3])) {
				if (aby[i + 1] == 0xC3) {
					iBitsOut = aby[i + 4];
					iHeiOut = aby[i + 5] << 8 | aby[i + 6];
					iWidOut = aby[i + 7] << 8 | aby[i + 8];
					iCompOut = aby[i + 9];
					return false;
				}
			}
			m_strErr = "IjgLessW: no SOF3 (lossless JPEG) frame header.";
			return true;
		}

		/// <summary>ヘッダから大きさを読む．失敗時はtrue</summary>
		public bool IjgLessReadHeader() {
			int iBits, iHei, iWid, iComp;
			if (readSof3(out iBits, out iHei, out iWid, out iComp)) return true;
			iHeight = iHei;
			iWidth = iWid;
			iComponents = iComp;
			return false;
		}

		/// <summary>abyCmpを復号してaui16UnCmpに入れる．大きさはiWidth,iHeight,iComponents．失敗時はtrue</summary>
		public bool IjgLessReadData() {
			int iHei, iWid, iComp;
			if (readSof3(out m_iBits, out iHei, out iWid, out iComp)) return true;
			try {
				return readData();
			} catch (Exception ex) {
				return fail(ex);
			}
		}

		private bool readData() {
			using (gdcm.Image img = new gdcm.Image()) {
				setImage(img, gdcm.TransferSyntax.TSType.JPEGLosslessProcess14);
				gdcm.SmartPtrFrag sq = gdcm.SequenceOfFragments.New();
				gdcm.Fragment frag = new gdcm.Fragment();
				frag.SetByteValue(abyCmp, new gdcm.VL((uint)abyCmp.Length));
				sq.AddFragment(frag);
				gdcm.DataElement de = new gdcm.DataElement(new gdcm.Tag(0x7fe0, 0x0010));
				de.SetValue(sq.__ref__());
				de.SetVLToUndefined();
				img.SetDataElement(de);

				byte[] aby = new byte[img.GetBufferLength()];
				if (!img.GetBuffer(aby)) {
					m_strErr = "IjgLessW: the lossless JPEG data could not be decoded.";
					return true;
				}
				aui16UnCmp = new ushort[iWidth * iHeight * iComponents];
				if (m_iBits <= 8) {
					for (int i = 0; i < aui16UnCmp.Length; i++) aui16UnCmp[i] = aby[i];
				} else {
					Buffer.BlockCopy(aby, 0, aui16UnCmp, 0, 2 * aui16UnCmp.Length);
				}
				return false;
			}
		}

		/// <summary>aui16UnCmp(iWidth x iHeight x iComponents)を16bitで符号化してabyCmpに入れる．失敗時はtrue</summary>
		public bool IjgLessWriteData() {
			if (aui16UnCmp == null) {
				m_strErr = "IjgLessW: aui16UnCmp is null.";
				return true;
			}
			m_iBits = 16;
			try {
				return writeData();
			} catch (Exception ex) {
				return fail(ex);
			}
		}

		private bool writeData() {
			int iStride = 0 < m_iStride ? m_iStride : iWidth;
			byte[] aby = new byte[2 * iWidth * iHeight * iComponents];
			for (int y = 0; y < iHeight; y++) {
				Buffer.BlockCopy(aui16UnCmp, 2 * iStride * iComponents * y, aby, 2 * iWidth * iComponents * y, 2 * iWidth * iComponents);
			}
			// new gdcm.Image()をフィルタに渡すとMonoが終了時に落ちるので，ImageReaderのImageを使う
			using (gdcm.ImageReader reader = new gdcm.ImageReader()) {
				gdcm.Image img = reader.GetImage();
				setImage(img, gdcm.TransferSyntax.TSType.ExplicitVRLittleEndian);
				gdcm.DataElement de = new gdcm.DataElement(new gdcm.Tag(0x7fe0, 0x0010));
				de.SetByteValue(aby, new gdcm.VL((uint)aby.Length));
				img.SetDataElement(de);
				using (gdcm.ImageChangeTransferSyntax filter = new gdcm.ImageChangeTransferSyntax()) {
					filter.SetTransferSyntax(new gdcm.TransferSyntax(gdcm.TransferSyntax.TSType.JPEGLosslessProcess14_1));
					filter.SetInput(img);
					if (!filter.Change()) {
						m_strErr = "IjgLessW: the lossless JPEG encoder failed.";
						return true;
					}
					gdcm.ByteValue bv = filter.GetOutput().GetDataElement().GetSequenceOfFragments().GetFragment(0).GetByteValue();
					uint uiLen = bv.GetLength();
					byte[] abyOut = new byte[uiLen];
					bv.GetBuffer(abyOut, uiLen);
					// 偶数長にするための詰め物を除く
					if (1 < uiLen && abyOut[uiLen - 1] == 0 && abyOut[uiLen - 2] == 0xD9) Array.Resize(ref abyOut, (int)uiLen - 1);
					abyCmp = abyOut;
				}
			}
			return false;
		}

		/// <summary>GDCMの画像に大きさと画素形式を設定する</summary>
		private void setImage(gdcm.Image img, gdcm.TransferSyntax.TSType tsArg) {
			ushort usBitsAlloc = (ushort)(m_iBits <= 8 ? 8 : 16);
			img.SetNumberOfDimensions(2);
			img.SetDimension(0, (uint)iWidth);
			img.SetDimension(1, (uint)iHeight);
			img.SetPixelFormat(new gdcm.PixelFormat((ushort)iComponents, usBitsAlloc, (ushort)m_iBits, (ushort)(m_iBits - 1), 0));
			img.SetPhotometricInterpretation(new gdcm.PhotometricInterpretation(3 <= iComponents
				? gdcm.PhotometricInterpretation.PIType.RGB : gdcm.PhotometricInterpretation.PIType.MONOCHROME2));
			img.SetTransferSyntax(new gdcm.TransferSyntax(tsArg));
		}

		/// <summary>ライブラリが使えないなどの例外を理由にして失敗を返す</summary>
		private bool fail(Exception ex) {
			m_strErr = "IjgLessW: " + ex.Message;
			if (m_isDllDlg && (ex is DllNotFoundException || ex is TypeInitializationException)) {
				System.Windows.Forms.MessageBox.Show(m_strErr, "IjgLessW");
			}
			return true;
		}
	}
}
