/*
 * Builds downscaled bitmaps from a Plane whose pixels live in a BufPlane, shrinking each side by
 * 2, 4 or 8 and reading only a fixed few samples from each block. The public entry points replace
 * a null palette with Clut.acol8Gray and a null gamma with Gamma(1.0), build a gamma table sized
 * to the palette, and hand these arrays to a private worker. Each worker reads window-converted
 * values through ConvBufPl2Gray, averages the chosen samples, applies optional inversion and the
 * gamma table, and writes either 24-bit RGB or 8-bit indexed bytes into a managed buffer.
 * ConvYx2PosBmp turns each reduced (y, x) into a byte offset after rotation and mirroring. The
 * finished buffer is copied into the locked bitmap in one step before it is unlocked.
 */
using System;
using img_prinerix.Properties;
using System.Drawing;

namespace img_prinerix {
	public partial class Plane {
		#region [メソッド] ビットマップ計算 BufPlane使用パターン

		/// <summary>プレーンの画像から色付きビットマップを作成</summary>
		/// <param name="plArg">プレーン</param>
		/// <param name="iSpinArg">回転指定(90度単位)</param>
		/// <param name="isMirrorArg">左右反転する場合は真</param>
		/// <param name="isInvArg">ビット反転する場合は真</param>
		/// <param name="wlwwArg">ウィンドウ</param>
		/// <param name="aColPalArg">構成値に対して割り当てるカラーパレット配列</param>
		/// <param name="aiGammaArg">ディテールに対応させるためのガンマテーブル配列</param>
		/// <param name="strErrOut">エラーメッセージ</param>
		/// <returns>成功時ビットマップ、不成功時null</returns>
		private static Bitmap calcBmpFromPlane4Buf(Plane plArg, int iSpinArg, bool isMirrorArg, bool isInvArg, Wlww wlwwArg, Color[] aColPalArg, int[] aiGammaArg, out string strErrOut) {
			// Each output pixel averages the two diagonal samples of a 2x2 block. A null plane, a
			// plane not backed by the buffer, or fewer than three channel offsets returns null and
			// leaves strErrOut null, while a null window, palette or gamma table throws.
			strErrOut = null;
			if ( plArg==null ) { return null; }
			if ( wlwwArg==null ) { throw new ArgumentNullException("wlwwArg"); }
			if ( aColPalArg==null ) { throw new ArgumentNullException("aColPalArg"); }
			if ( aiGammaArg==null ) { throw new ArgumentNullException("aiGammaArg"); }
			if ( plArg.isUsingBuf==false ) { return null; }
			{
				// Three offsets are needed because the direct RGB branch reads aRgbOff[0] to
				// aRgbOff[2], and the palette branch reads up to three of them.
				if ( plArg.m_aiOffByRgb.Length<3 ) { return null; }

				int[] aRgbOff = plArg.m_aiOffByRgb;
				// Subtracting the remainder makes the halving exact, so the odd last column or row
				// is dropped; iPxWid 101 gives (101-1)/2 = 50.
				int iWid = ( plArg.iPxWid-plArg.iPxWid%2 )/ 2;
				int iHei = ( plArg.iPxHei-plArg.iPxHei%2 )/ 2;
				BufPlane bufPl = plArg.m_bufPl;

				// The window is set once here, before the loops read any value through this
				// converter.
				ConvBufPl2Gray conv = new ConvBufPl2Gray(bufPl);
				conv.setWlww(wlwwArg);

				int iShift = (iSpinArg%4)*2;	// ビット移動として利用するatomっぽい
				if ( isMirrorArg ) { ++iShift; }

				int iAbsOr = 0;	//0x0000 or 0xFFFF

				ConvYx2PosBmp convBmp;

				int iY, iX, iRgb;

				int iRgbLoop = 3;	//RGBRGBあるいはRaaRaaの換算値

				int iPos = 0;
				// iRet is a long that holds a sum of samples before it is divided down to one
				// value.
				long iRet = 0;

				int iGrayNow;
				Color col;
				int[] aiGamma = aiGammaArg;

				// bmpRet stays null until a branch creates the bitmap, so the catch block knows
				// whether there is something to dispose.
				Bitmap bmpRet = null;
				try {
					System.Drawing.Imaging.BitmapData bmpDat;
					IntPtr pScan0;

					// The direct RGB path is taken only when the plane has at least three samples
					// per pixel and the palette is the Clut.acol8Gray array itself. Because == on
					// arrays compares references, an equal copy of the gray palette falls through
					// to the later branches.
					if ( 3<=plArg.m_iSmpPerPx
						&& Clut.acol8Gray==aColPalArg ) {
						// RGB変換

						bmpRet = new Bitmap((iSpinArg%2==0)?iWid:iHei,(iSpinArg%2==0)?iHei:iWid
							,System.Drawing.Imaging.PixelFormat.Format24bppRgb);
						// The bitmap above swaps width and height when iSpinArg is odd, so a 50x25
						// reduction with spin 1 becomes 25x50. The lock covers the whole bitmap in
						// its own pixel format.
						bmpDat = bmpRet.LockBits(new System.Drawing.Rectangle(0, 0, bmpRet.Width, bmpRet.Height)
							,System.Drawing.Imaging.ImageLockMode.ReadWrite,bmpRet.PixelFormat);
						// The mapper gets the unrotated reduced size and the stride, with true in
						// the 24-bit branches and false in the 8-bit branch. setSpinMirror is
						// applied before any position is asked for.
						convBmp = new ConvYx2PosBmp(iWid,iHei,bmpDat.Stride,true);
						convBmp.setSpinMirror(iSpinArg,isMirrorArg);

						int iStride = bmpDat.Stride;
						// iSz includes row padding, because GDI+ rounds each stride up to a
						// multiple of 4 bytes. For example, 50 pixels at 3 bytes are 150 bytes
						// stored in a stride of 152, so 25 rows need 3800 bytes.
						int iSz = iStride*bmpRet.Height;
						pScan0 = bmpDat.Scan0;

						byte[] aByteRgb = new byte[iSz];

						// XOR with 65535 flips the low 16 bits of the averaged value before it
						// indexes the gamma table, so 1000 becomes 64535 and 0 becomes 65535.
						iAbsOr = ((isInvArg)?( 65535 ) : ( 0 ));

						for ( iY=0 ; iY<iHei ; ++iY ) {
							for ( iX=0 ; iX<iWid ; ++iX ) {
								// iPos is the offset where this pixel's bytes start at its rotated
								// and mirrored place, and the writes below go to iPos through
								// iPos+2.
								iPos = convBmp.getIPosAtYx(iY,iX);

								for ( iRgb=0 ; iRgb<3 ; ++iRgb ) {
									// These are samples (2y,2x) and (2y+1,2x+1) of channel iRgb,
									// and the right shift halves their sum. For example, 300 and
									// 501 sum to 801, which gives 400.
									iRet = conv.getGrayAtYxs(iY*2,iX*2,aRgbOff[iRgb]);
									iRet+= conv.getGrayAtYxs(iY*2+1,iX*2+1,aRgbOff[iRgb]);
									iRet >>= 1;	//avgを取っていることになる

									// Format24bppRgb keeps each pixel as B,G,R in memory, so
									// writing at iPos+2-iRgb puts channel offset 0 into red, 1
									// into green and 2 into blue.
									aByteRgb[iPos+2-iRgb] = (byte)( aiGamma[iRet ^ iAbsOr] );
								}
							}
						}

						// The whole buffer, padding included, goes to the locked pixels in one
						// copy, and the unlock follows after the branches.
						System.Runtime.InteropServices.Marshal.Copy(aByteRgb,0,pScan0,iSz);
					} else if ( 256<aColPalArg.Length ) {
						// 任意のパレットを使ってRGB変換

						bmpRet = new Bitmap((iSpinArg%2==0)?iWid:iHei,(iSpinArg%2==0)?iHei:iWid
							,System.Drawing.Imaging.PixelFormat.Format24bppRgb);
						bmpDat = bmpRet.LockBits(new System.Drawing.Rectangle(0, 0, bmpRet.Width, bmpRet.Height)
							,System.Drawing.Imaging.ImageLockMode.ReadWrite,bmpRet.PixelFormat);
						convBmp = new ConvYx2PosBmp(iWid,iHei,bmpDat.Stride,true);
						convBmp.setSpinMirror(iSpinArg,isMirrorArg);

						int iStride = bmpDat.Stride;
						int iSz = iStride*bmpRet.Height;
						pScan0 = bmpDat.Scan0;

						byte[] aByteRgb = new byte[iSz];

						// With fewer than three samples per pixel, only that many channels are
						// averaged; otherwise the loop stays at three.
						if ( plArg.m_iSmpPerPx<3 ) { iRgbLoop = plArg.m_iSmpPerPx; }

						iAbsOr = ((isInvArg)?( 65535 ) : ( 0 ));

						for ( iY=0 ; iY<iHei ; ++iY ) {
							for ( iX=0 ; iX<iWid ; ++iX ) {
								iPos = convBmp.getIPosAtYx(iY,iX);

								if ( iRgbLoop==0 ) {
									iRet = conv.getGrayAtYxs(iY*2,iX*2,0);
									iRet+= conv.getGrayAtYxs(iY*2+1,iX*2+1,0);
								} else {
									iRet = 0;
									for ( iRgb=0 ; iRgb<iRgbLoop ; ++iRgb ) {
										iRet+= conv.getGrayAtYxs(iY*2,iX*2,aRgbOff[iRgb]);
										iRet+= conv.getGrayAtYxs(iY*2+1,iX*2+1,aRgbOff[iRgb]);
									}
									// After the loop iRgb equals iRgbLoop, so the sum is divided
									// by the number of samples read. Three channels give 6 samples
									// and a divisor of 6, and one channel gives a divisor of 2.
									iRet /= (iRgb*2);
								}

								// The gamma entry serves as the palette index. An entry outside
								// aColPalArg throws IndexOutOfRangeException, which the catch
								// below turns into a null result.
								iGrayNow = aiGamma[(int)iRet ^ iAbsOr];
								col = aColPalArg[iGrayNow];
								// The palette color is written in the B, G, R memory order,
								// starting at iPos.
								aByteRgb[iPos+2] = col.R;
								aByteRgb[iPos+1] = col.G;
								aByteRgb[iPos+0] = col.B;
							}
						}

						System.Runtime.InteropServices.Marshal.Copy(aByteRgb,0,pScan0,iSz);
					} else {
						// 8ビットインデックス版 色指定あり

						bmpRet = new Bitmap((iSpinArg%2==0)?iWid:iHei,(iSpinArg%2==0)?iHei:iWid
							,System.Drawing.Imaging.PixelFormat.Format8bppIndexed);
						// Bitmap.Palette hands back a palette object, so it is filled and assigned
						// back for the colors to take effect. Array.Copy copies at most 256
						// entries here, because larger palettes took the previous branch.
						System.Drawing.Imaging.ColorPalette pal = bmpRet.Palette;
						Array.Copy(aColPalArg,pal.Entries,aColPalArg.Length);
						bmpRet.Palette = pal;

						bmpDat = bmpRet.LockBits(new Rectangle(0,0,bmpRet.Width,bmpRet.Height)
							,System.Drawing.Imaging.ImageLockMode.ReadWrite,bmpRet.PixelFormat);
						// The flag is false for this one-byte-per-pixel buffer, against true in
						// the 24-bit branches.
						convBmp = new ConvYx2PosBmp(iWid,iHei,bmpDat.Stride,false);
						convBmp.setSpinMirror(iSpinArg,isMirrorArg);

						int iStride = bmpDat.Stride;
						int iSz = iStride*bmpRet.Height;

						pScan0 = bmpDat.Scan0;
						byte[] aByte8 = new byte[iSz];

						iAbsOr = ((isInvArg)?( 65535 ) : ( 0 ));

						int iCntRgb = 0;

						for ( iY=0 ; iY<iHei ; ++iY ) {
							for ( iX=0 ; iX<iWid ; ++iX ) {
								iPos = convBmp.getIPosAtYx(iY,iX);
								// Because the counter is reset for each pixel, the first sample
								// always reads channel offset 0 and the second reads offset 1, so
								// this output mixes two channels.
								iCntRgb = 0;	// 画素ごとに同じチャネルの組み合わせ

								iRet = conv.getGrayAtYxs(iY*2,iX*2,aRgbOff[iCntRgb++%3]);
								iRet+= conv.getGrayAtYxs(iY*2+1,iX*2+1,aRgbOff[iCntRgb++%3]);
								iRet >>= 1;

								// The gamma value is stored as the palette index, and the cast
								// keeps its low 8 bits.
								aByte8[iPos] = (byte)( aiGamma[iRet ^ iAbsOr] );
							}
						}

						System.Runtime.InteropServices.Marshal.Copy(aByte8,0,pScan0,iSz);
					}

					// bmpDat is assigned in every branch, so it is always set by the time the
					// bitmap is unlocked here.
					bmpRet.UnlockBits(bmpDat);
					return bmpRet;
				} catch ( Exception ex ) {
					// On failure the partly built bitmap is disposed, and strErrOut gets the
					// localized message, the exception text and the stack trace; the caller sees
					// null. A plane narrower than 2 pixels gives width 0, which Bitmap's
					// constructor rejects with ArgumentException, and that failure ends here.
					if ( bmpRet!=null ) { bmpRet.Dispose(); }
					strErrOut = ""+Plane_str.calcBmpFromPlane_Error+"\n"+string.Format(Plane_str._EX_MSG,ex.Message)+"\n"+ex.StackTrace+"\n";
				}
				return null;
			}
		}

		/// <summary>プレーンの画像から色付きビットマップを作成</summary>
		/// <param name="plArg">プレーン</param>
		/// <param name="iSpinArg">回転指定(90度単位)</param>
		/// <param name="isMirrorArg">左右反転する場合は真</param>
		/// <param name="isInvArg">ビット反転する場合は真</param>
		/// <param name="wlwwArg">ウィンドウ</param>
		/// <param name="aColPalArg">構成値に対して割り当てるカラーパレット配列</param>
		/// <param name="aiGammaArg">ディテールに対応させるためのガンマテーブル配列</param>
		/// <param name="strErrOut">エラーメッセージ</param>
		/// <returns>成功時ビットマップ、不成功時null</returns>
		private static Bitmap calcBmpFromPlane16Buf(Plane plArg, int iSpinArg, bool isMirrorArg, bool isInvArg, Wlww wlwwArg, Color[] aColPalArg, int[] aiGammaArg, out string strErrOut) {
			// This follows the same contract as the 2x2 worker, but it averages four samples from
			// each 4x4 block.
			strErrOut = null;
			if ( plArg==null ) { return null; }
			if ( wlwwArg==null ) { throw new ArgumentNullException("wlwwArg"); }
			if ( aColPalArg==null ) { throw new ArgumentNullException("aColPalArg"); }
			if ( aiGammaArg==null ) { throw new ArgumentNullException("aiGammaArg"); }
			if ( plArg.isUsingBuf==false ) { return null; }
			{
				if ( plArg.m_aiOffByRgb.Length<3 ) { return null; }

				int[] aRgbOff = plArg.m_aiOffByRgb;
				// iPxWid 103 gives (103-3)/4 = 25 output columns, and the last three source
				// columns are not read.
				int iWid = ( plArg.iPxWid-plArg.iPxWid%4 )/ 4;
				int iHei = ( plArg.iPxHei-plArg.iPxHei%4 )/ 4;
				BufPlane bufPl = plArg.m_bufPl;

				ConvBufPl2Gray conv = new ConvBufPl2Gray(bufPl);
				conv.setWlww(wlwwArg);

				int iShift = (iSpinArg%4)*2;	// ビット移動として利用するatomっぽい
				if ( isMirrorArg ) { ++iShift; }

				int iAbsOr = 0;	//0x0000 or 0xFFFF

				ConvYx2PosBmp convBmp;

				int iY, iX, iRgb;

				int iRgbLoop = 3;	//RGBRGBあるいはRaaRaaの換算値

				int iPos = 0;
				long iRet = 0;

				int iGrayNow;
				Color col;
				int[] aiGamma = aiGammaArg;

				Bitmap bmpRet = null;
				try {
					System.Drawing.Imaging.BitmapData bmpDat;
					IntPtr pScan0;

					if ( 3<=plArg.m_iSmpPerPx
						&& Clut.acol8Gray==aColPalArg ) {
						// RGB変換

						bmpRet = new Bitmap((iSpinArg%2==0)?iWid:iHei,(iSpinArg%2==0)?iHei:iWid
							,System.Drawing.Imaging.PixelFormat.Format24bppRgb);
						bmpDat = bmpRet.LockBits(new System.Drawing.Rectangle(0, 0, bmpRet.Width, bmpRet.Height)
							,System.Drawing.Imaging.ImageLockMode.ReadWrite,bmpRet.PixelFormat);
						convBmp = new ConvYx2PosBmp(iWid,iHei,bmpDat.Stride,true);
						convBmp.setSpinMirror(iSpinArg,isMirrorArg);

						int iStride = bmpDat.Stride;
						int iSz = iStride*bmpRet.Height;
						pScan0 = bmpDat.Scan0;

						byte[] aByteRgb = new byte[iSz];

						iAbsOr = ((isInvArg)?( 65535 ) : ( 0 ));

						for ( iY=0 ; iY<iHei ; ++iY ) {
							for ( iX=0 ; iX<iWid ; ++iX ) {
								iPos = convBmp.getIPosAtYx(iY,iX);

								for ( iRgb=0 ; iRgb<3 ; ++iRgb ) {
									// The four samples sit at rows 0, 2, 1, 3 of columns 0, 1, 2,
									// 3, so each block row and column is read once. The row for
									// column c is c with its two bits reversed.
									iRet = conv.getGrayAtYxs(iY*4,iX*4,aRgbOff[iRgb]);
									iRet+= conv.getGrayAtYxs(iY*4+2,iX*4+1,aRgbOff[iRgb]);
									iRet+= conv.getGrayAtYxs(iY*4+1,iX*4+2,aRgbOff[iRgb]);
									iRet+= conv.getGrayAtYxs(iY*4+3,iX*4+3,aRgbOff[iRgb]);
									// Shifting by 2 divides the four-sample sum by 4, so
									// 100+200+300+400 = 1000 gives 250.
									iRet >>= 2;

									aByteRgb[iPos+2-iRgb] = (byte)( aiGamma[iRet ^ iAbsOr] );
								}
							}
						}

						System.Runtime.InteropServices.Marshal.Copy(aByteRgb,0,pScan0,iSz);
					} else if ( 256<aColPalArg.Length ) {
						// 任意のパレットを使ってRGB変換

						bmpRet = new Bitmap((iSpinArg%2==0)?iWid:iHei,(iSpinArg%2==0)?iHei:iWid
							,System.Drawing.Imaging.PixelFormat.Format24bppRgb);
						bmpDat = bmpRet.LockBits(new System.Drawing.Rectangle(0, 0, bmpRet.Width, bmpRet.Height)
							,System.Drawing.Imaging.ImageLockMode.ReadWrite,bmpRet.PixelFormat);
						convBmp = new ConvYx2PosBmp(iWid,iHei,bmpDat.Stride,true);
						convBmp.setSpinMirror(iSpinArg,isMirrorArg);

						int iStride = bmpDat.Stride;
						int iSz = iStride*bmpRet.Height;
						pScan0 = bmpDat.Scan0;

						byte[] aByteRgb = new byte[iSz];

						if ( plArg.m_iSmpPerPx<3 ) { iRgbLoop = plArg.m_iSmpPerPx; }

						iAbsOr = ((isInvArg)?( 65535 ) : ( 0 ));

						for ( iY=0 ; iY<iHei ; ++iY ) {
							for ( iX=0 ; iX<iWid ; ++iX ) {
								iPos = convBmp.getIPosAtYx(iY,iX);

								if ( iRgbLoop==0 ) {
									iRet = conv.getGrayAtYxs(iY*4,iX*4,0);
									iRet+= conv.getGrayAtYxs(iY*4+2,iX*4+1,0);
									iRet+= conv.getGrayAtYxs(iY*4+1,iX*4+2,0);
									iRet+= conv.getGrayAtYxs(iY*4+3,iX*4+3,0);
								} else {
									iRet = 0;
									for ( iRgb=0 ; iRgb<iRgbLoop ; ++iRgb ) {
										iRet+= conv.getGrayAtYxs(iY*4,iX*4,aRgbOff[iRgb]);
										iRet+= conv.getGrayAtYxs(iY*4+2,iX*4+1,aRgbOff[iRgb]);
										iRet+= conv.getGrayAtYxs(iY*4+1,iX*4+2,aRgbOff[iRgb]);
										iRet+= conv.getGrayAtYxs(iY*4+3,iX*4+3,aRgbOff[iRgb]);
									}
									// Each channel adds four samples, so three channels give 12
									// samples and a divisor of 12.
									iRet /= (iRgb*4);
								}

								iGrayNow = aiGamma[(int)iRet ^ iAbsOr];
								col = aColPalArg[iGrayNow];
								aByteRgb[iPos+2] = col.R;
								aByteRgb[iPos+1] = col.G;
								aByteRgb[iPos+0] = col.B;
							}
						}

						System.Runtime.InteropServices.Marshal.Copy(aByteRgb,0,pScan0,iSz);
					} else {
						// 8ビットインデックス版 色指定あり

						bmpRet = new Bitmap((iSpinArg%2==0)?iWid:iHei,(iSpinArg%2==0)?iHei:iWid
							,System.Drawing.Imaging.PixelFormat.Format8bppIndexed);
						System.Drawing.Imaging.ColorPalette pal = bmpRet.Palette;
						Array.Copy(aColPalArg,pal.Entries,aColPalArg.Length);
						bmpRet.Palette = pal;

						bmpDat = bmpRet.LockBits(new Rectangle(0,0,bmpRet.Width,bmpRet.Height)
							,System.Drawing.Imaging.ImageLockMode.ReadWrite,bmpRet.PixelFormat);
						convBmp = new ConvYx2PosBmp(iWid,iHei,bmpDat.Stride,false);
						convBmp.setSpinMirror(iSpinArg,isMirrorArg);

						int iStride = bmpDat.Stride;
						int iSz = iStride*bmpRet.Height;

						pScan0 = bmpDat.Scan0;
						byte[] aByte8 = new byte[iSz];

						iAbsOr = ((isInvArg)?( 65535 ) : ( 0 ));

						int iCntRgb = 0;

						for ( iY=0 ; iY<iHei ; ++iY ) {
							for ( iX=0 ; iX<iWid ; ++iX ) {
								iPos = convBmp.getIPosAtYx(iY,iX);
								iCntRgb = 0;	// 画素ごとに同じチャネルの組み合わせ

								// Channel offsets cycle 0, 1, 2, 0 across the four samples, so
								// channel 0 supplies two of them.
								iRet = conv.getGrayAtYxs(iY*4,iX*4,aRgbOff[iCntRgb++%3]);
								iRet+= conv.getGrayAtYxs(iY*4+2,iX*4+1,aRgbOff[iCntRgb++%3]);
								iRet+= conv.getGrayAtYxs(iY*4+1,iX*4+2,aRgbOff[iCntRgb++%3]);
								iRet+= conv.getGrayAtYxs(iY*4+3,iX*4+3,aRgbOff[iCntRgb++%3]);
								iRet >>= 2;

								aByte8[iPos] = (byte)( aiGamma[iRet ^ iAbsOr] );
							}
						}

						System.Runtime.InteropServices.Marshal.Copy(aByte8,0,pScan0,iSz);
					}

					bmpRet.UnlockBits(bmpDat);
					return bmpRet;
				} catch ( Exception ex ) {
					if ( bmpRet!=null ) { bmpRet.Dispose(); }
					strErrOut = ""+Plane_str.calcBmpFromPlane_Error+"\n"+string.Format(Plane_str._EX_MSG,ex.Message)+"\n"+ex.StackTrace+"\n";
				}
				return null;
			}
		}

		/// <summary>プレーンの画像から色付きビットマップを作成</summary>
		/// <param name="plArg">プレーン</param>
		/// <param name="iSpinArg">回転指定(90度単位)</param>
		/// <param name="isMirrorArg">左右反転する場合は真</param>
		/// <param name="isInvArg">ビット反転する場合は真</param>
		/// <param name="wlwwArg">ウィンドウ</param>
		/// <param name="clutArg">構成値に対して割り当てるカラーパレット配列</param>
		/// <param name="gammaArg">ディテールに対応させるためのガンマテーブル配列</param>
		/// <param name="strErrOut">エラーメッセージ</param>
		/// <returns>成功時ビットマップ、不成功時null</returns>
		public static Bitmap calcBmpFromPlane16(Plane plArg, int iSpinArg, bool isMirrorArg, bool isInvArg, Wlww wlwwArg, Clut clutArg, Gamma gammaArg, out string strErrOut) {
			// A null palette falls back to the shared Clut.acol8Gray array itself. That is what
			// lets the worker's reference check choose direct RGB output for planes with three or
			// more samples per pixel.
			Color[] aCol = (clutArg==null)?( Clut.acol8Gray ) : ( clutArg.aCol );
			Gamma gamma = (gammaArg==null)?( new Gamma(1.0) ) : ( gammaArg );
			// The gamma table is built for the palette length, and the worker uses its entries as
			// palette indices or, on the direct RGB path, as output bytes.
			int[] aiGamma = gamma.getAiGammaByIDep(aCol.Length);

			// The worker sets strErrOut on every path, including the early null returns.
			return calcBmpFromPlane16Buf(plArg,iSpinArg,isMirrorArg,isInvArg,wlwwArg,aCol,aiGamma,out strErrOut);
		}

		/// <summary>プレーンの画像から色付きビットマップを作成</summary>
		/// <param name="plArg">プレーン</param>
		/// <param name="iSpinArg">回転指定(90度単位)</param>
		/// <param name="isMirrorArg">左右反転する場合は真</param>
		/// <param name="isInvArg">ビット反転する場合は真</param>
		/// <param name="wlwwArg">ウィンドウ</param>
		/// <param name="aColPalArg">構成値に対して割り当てるカラーパレット配列</param>
		/// <param name="aiGammaArg">ディテールに対応させるためのガンマテーブル配列</param>
		/// <param name="strErrOut">エラーメッセージ</param>
		/// <returns>成功時ビットマップ、不成功時null</returns>
		private static Bitmap calcBmpFromPlane64Buf(Plane plArg, int iSpinArg, bool isMirrorArg, bool isInvArg, Wlww wlwwArg, Color[] aColPalArg, int[] aiGammaArg, out string strErrOut) {
			// This is the 8x8 version, which averages eight samples from each block; a 100x70
			// plane gives 12x8 output pixels.
			strErrOut = null;
			if ( plArg==null ) { return null; }
			if ( wlwwArg==null ) { throw new ArgumentNullException("wlwwArg"); }
			if ( aColPalArg==null ) { throw new ArgumentNullException("aColPalArg"); }
			if ( aiGammaArg==null ) { throw new ArgumentNullException("aiGammaArg"); }
			if ( plArg.isUsingBuf==false ) { return null; }
			{
				if ( plArg.m_aiOffByRgb.Length<3 ) { return null; }

				int[] aRgbOff = plArg.m_aiOffByRgb;
				// (100-4)/8 = 12 and (70-6)/8 = 8, so up to seven trailing source rows or columns
				// are skipped.
				int iWid = ( plArg.iPxWid-plArg.iPxWid%8 )/ 8;
				int iHei = ( plArg.iPxHei-plArg.iPxHei%8 )/ 8;
				BufPlane bufPl = plArg.m_bufPl;

				ConvBufPl2Gray conv = new ConvBufPl2Gray(bufPl);
				conv.setWlww(wlwwArg);

				int iShift = (iSpinArg%4)*2;	// ビット移動として利用するatomっぽい
				if ( isMirrorArg ) { ++iShift; }

				int iAbsOr = 0;	//0x0000 or 0xFFFF

				ConvYx2PosBmp convBmp;

				int iY, iX, iRgb;

				int iRgbLoop = 3;	//RGBRGBあるいはRaaRaaの換算値

				int iPos = 0;
				long iRet = 0;

				int iGrayNow;
				Color col;
				int[] aiGamma = aiGammaArg;

				Bitmap bmpRet = null;
				try {
					System.Drawing.Imaging.BitmapData bmpDat;
					IntPtr pScan0;

					if ( 3<=plArg.m_iSmpPerPx
						&& Clut.acol8Gray==aColPalArg ) {
						// RGB変換

						bmpRet = new Bitmap((iSpinArg%2==0)?iWid:iHei,(iSpinArg%2==0)?iHei:iWid
							,System.Drawing.Imaging.PixelFormat.Format24bppRgb);
						bmpDat = bmpRet.LockBits(new System.Drawing.Rectangle(0, 0, bmpRet.Width, bmpRet.Height)
							,System.Drawing.Imaging.ImageLockMode.ReadWrite,bmpRet.PixelFormat);
						convBmp = new ConvYx2PosBmp(iWid,iHei,bmpDat.Stride,true);
						convBmp.setSpinMirror(iSpinArg,isMirrorArg);

						int iStride = bmpDat.Stride;
						int iSz = iStride*bmpRet.Height;
						pScan0 = bmpDat.Scan0;

						byte[] aByteRgb = new byte[iSz];

						iAbsOr = ((isInvArg)?( 65535 ) : ( 0 ));

						for ( iY=0 ; iY<iHei ; ++iY ) {
							for ( iX=0 ; iX<iWid ; ++iX ) {
								iPos = convBmp.getIPosAtYx(iY,iX);

								for ( iRgb=0 ; iRgb<3 ; ++iRgb ) {
									// Rows 0, 4, 2, 6, 1, 5, 3, 7 pair with columns 0 through 7,
									// the three-bit reversal of the column index. For example,
									// column 1 (001) reads row 4 (100), so every row and column of
									// the block appears once.
									iRet = conv.getGrayAtYxs(iY*8,iX*8,aRgbOff[iRgb]);
									iRet+= conv.getGrayAtYxs(iY*8+4,iX*8+1,aRgbOff[iRgb]);
									iRet+= conv.getGrayAtYxs(iY*8+2,iX*8+2,aRgbOff[iRgb]);
									iRet+= conv.getGrayAtYxs(iY*8+6,iX*8+3,aRgbOff[iRgb]);
									iRet+= conv.getGrayAtYxs(iY*8+1,iX*8+4,aRgbOff[iRgb]);
									iRet+= conv.getGrayAtYxs(iY*8+5,iX*8+5,aRgbOff[iRgb]);
									iRet+= conv.getGrayAtYxs(iY*8+3,iX*8+6,aRgbOff[iRgb]);
									iRet+= conv.getGrayAtYxs(iY*8+7,iX*8+7,aRgbOff[iRgb]);
									// Shifting by 3 divides the eight-sample sum by 8.
									iRet >>= 3;

									aByteRgb[iPos+2-iRgb] = (byte)( aiGamma[iRet ^ iAbsOr] );
								}
							}
						}

						System.Runtime.InteropServices.Marshal.Copy(aByteRgb,0,pScan0,iSz);
					} else if ( 256<aColPalArg.Length ) {
						// 任意のパレットを使ってRGB変換

						bmpRet = new Bitmap((iSpinArg%2==0)?iWid:iHei,(iSpinArg%2==0)?iHei:iWid
							,System.Drawing.Imaging.PixelFormat.Format24bppRgb);
						bmpDat = bmpRet.LockBits(new System.Drawing.Rectangle(0, 0, bmpRet.Width, bmpRet.Height)
							,System.Drawing.Imaging.ImageLockMode.ReadWrite,bmpRet.PixelFormat);
						convBmp = new ConvYx2PosBmp(iWid,iHei,bmpDat.Stride,true);
						convBmp.setSpinMirror(iSpinArg,isMirrorArg);

						int iStride = bmpDat.Stride;
						int iSz = iStride*bmpRet.Height;
						pScan0 = bmpDat.Scan0;

						byte[] aByteRgb = new byte[iSz];

						if ( plArg.m_iSmpPerPx<3 ) { iRgbLoop = plArg.m_iSmpPerPx; }

						iAbsOr = ((isInvArg)?( 65535 ) : ( 0 ));

						for ( iY=0 ; iY<iHei ; ++iY ) {
							for ( iX=0 ; iX<iWid ; ++iX ) {
								iPos = convBmp.getIPosAtYx(iY,iX);

								if ( iRgbLoop==0 ) {
									iRet = conv.getGrayAtYxs(iY*8,iX*8,0);
									iRet+= conv.getGrayAtYxs(iY*8+4,iX*8+1,0);
									iRet+= conv.getGrayAtYxs(iY*8+2,iX*8+2,0);
									iRet+= conv.getGrayAtYxs(iY*8+6,iX*8+3,0);
									iRet+= conv.getGrayAtYxs(iY*8+1,iX*8+4,0);
									iRet+= conv.getGrayAtYxs(iY*8+5,iX*8+5,0);
									iRet+= conv.getGrayAtYxs(iY*8+3,iX*8+6,0);
									iRet+= conv.getGrayAtYxs(iY*8+7,iX*8+7,0);
								} else {
									iRet = 0;
									for ( iRgb=0 ; iRgb<iRgbLoop ; ++iRgb ) {
										iRet+= conv.getGrayAtYxs(iY*8,iX*8,aRgbOff[iRgb]);
										iRet+= conv.getGrayAtYxs(iY*8+4,iX*8+1,aRgbOff[iRgb]);
										iRet+= conv.getGrayAtYxs(iY*8+2,iX*8+2,aRgbOff[iRgb]);
										iRet+= conv.getGrayAtYxs(iY*8+6,iX*8+3,aRgbOff[iRgb]);
										iRet+= conv.getGrayAtYxs(iY*8+1,iX*8+4,aRgbOff[iRgb]);
										iRet+= conv.getGrayAtYxs(iY*8+5,iX*8+5,aRgbOff[iRgb]);
										iRet+= conv.getGrayAtYxs(iY*8+3,iX*8+6,aRgbOff[iRgb]);
										iRet+= conv.getGrayAtYxs(iY*8+7,iX*8+7,aRgbOff[iRgb]);
									}
									// Each channel adds eight samples, so three channels give 24
									// samples and a divisor of 24.
									iRet /= (iRgb*8);
								}

								iGrayNow = aiGamma[(int)iRet ^ iAbsOr];
								col = aColPalArg[iGrayNow];
								aByteRgb[iPos+2] = col.R;
								aByteRgb[iPos+1] = col.G;
								aByteRgb[iPos+0] = col.B;
							}
						}

						System.Runtime.InteropServices.Marshal.Copy(aByteRgb,0,pScan0,iSz);
					} else {
						// 8ビットインデックス版 色指定あり

						bmpRet = new Bitmap((iSpinArg%2==0)?iWid:iHei,(iSpinArg%2==0)?iHei:iWid
							,System.Drawing.Imaging.PixelFormat.Format8bppIndexed);
						System.Drawing.Imaging.ColorPalette pal = bmpRet.Palette;
						Array.Copy(aColPalArg,pal.Entries,aColPalArg.Length);
						bmpRet.Palette = pal;

						bmpDat = bmpRet.LockBits(new Rectangle(0,0,bmpRet.Width,bmpRet.Height)
							,System.Drawing.Imaging.ImageLockMode.ReadWrite,bmpRet.PixelFormat);
						convBmp = new ConvYx2PosBmp(iWid,iHei,bmpDat.Stride,false);
						convBmp.setSpinMirror(iSpinArg,isMirrorArg);

						int iStride = bmpDat.Stride;
						int iSz = iStride*bmpRet.Height;

						pScan0 = bmpDat.Scan0;
						byte[] aByte8 = new byte[iSz];

						iAbsOr = ((isInvArg)?( 65535 ) : ( 0 ));

						int iCntRgb = 0;

						for ( iY=0 ; iY<iHei ; ++iY ) {
							for ( iX=0 ; iX<iWid ; ++iX ) {
								iPos = convBmp.getIPosAtYx(iY,iX);
								iCntRgb = 0;	// 画素ごとに同じチャネルの組み合わせ

								// Offsets cycle 0, 1, 2, 0, 1, 2, 0, 1 over the eight samples, so
								// channels 0 and 1 supply three samples each and channel 2
								// supplies two.
								iRet = conv.getGrayAtYxs(iY*8,iX*8,aRgbOff[iCntRgb++%3]);
								iRet+= conv.getGrayAtYxs(iY*8+4,iX*8+1,aRgbOff[iCntRgb++%3]);
								iRet+= conv.getGrayAtYxs(iY*8+2,iX*8+2,aRgbOff[iCntRgb++%3]);
								iRet+= conv.getGrayAtYxs(iY*8+6,iX*8+3,aRgbOff[iCntRgb++%3]);
								iRet+= conv.getGrayAtYxs(iY*8+1,iX*8+4,aRgbOff[iCntRgb++%3]);
								iRet+= conv.getGrayAtYxs(iY*8+5,iX*8+5,aRgbOff[iCntRgb++%3]);
								iRet+= conv.getGrayAtYxs(iY*8+3,iX*8+6,aRgbOff[iCntRgb++%3]);
								iRet+= conv.getGrayAtYxs(iY*8+7,iX*8+7,aRgbOff[iCntRgb++%3]);
								iRet >>= 3;

								aByte8[iPos] = (byte)( aiGamma[iRet ^ iAbsOr] );
							}
						}

						System.Runtime.InteropServices.Marshal.Copy(aByte8,0,pScan0,iSz);
					}

					bmpRet.UnlockBits(bmpDat);
					return bmpRet;
				} catch ( Exception ex ) {
					if ( bmpRet!=null ) { bmpRet.Dispose(); }
					strErrOut = ""+Plane_str.calcBmpFromPlane_Error+"\n"+string.Format(Plane_str._EX_MSG,ex.Message)+"\n"+ex.StackTrace+"\n";
				}
				return null;
			}
		}

		/// <summary>プレーンの画像から色付きビットマップを作成</summary>
		/// <param name="plArg">プレーン</param>
		/// <param name="iSpinArg">回転指定(90度単位)</param>
		/// <param name="isMirrorArg">左右反転する場合は真</param>
		/// <param name="isInvArg">ビット反転する場合は真</param>
		/// <param name="wlwwArg">ウィンドウ</param>
		/// <param name="clutArg">構成値に対して割り当てるカラーパレット配列</param>
		/// <param name="gammaArg">ディテールに対応させるためのガンマテーブル配列</param>
		/// <param name="strErrOut">エラーメッセージ</param>
		/// <returns>成功時ビットマップ、不成功時null</returns>
		public static Bitmap calcBmpFromPlane64(Plane plArg, int iSpinArg, bool isMirrorArg, bool isInvArg, Wlww wlwwArg, Clut clutArg, Gamma gammaArg, out string strErrOut) {
			// This applies the same default palette and gamma resolution as calcBmpFromPlane16,
			// but it hands the arrays to the 8x8 worker.
			Color[] aCol = (clutArg==null)?( Clut.acol8Gray ) : ( clutArg.aCol );
			Gamma gamma = (gammaArg==null)?( new Gamma(1.0) ) : ( gammaArg );
			int[] aiGamma = gamma.getAiGammaByIDep(aCol.Length);

			return calcBmpFromPlane64Buf(plArg,iSpinArg,isMirrorArg,isInvArg,wlwwArg,aCol,aiGamma,out strErrOut);
		}

		#endregion
		#region [メソッド] 部分矩形再構成

		/// <summary>画像の一部を部分矩形的に再構成して色指定ビットマップにして返す</summary>
		/// <param name="plArg">プレーン</param>
		/// <param name="rectOrgArg">矩形指定</param>
		/// <param name="iSpinArg">回転指定(90度単位)</param>
		/// <param name="isMirrorArg">左右反転する場合は真</param>
		/// <param name="isInvArg">ビット反転する場合は真</param>
		/// <param name="wlwwArg">ウィンドウ</param>
		/// <param name="clutArg">構成値に対して割り当てるカラーパレット配列</param>
		/// <param name="gammaArg">ディテールに対応させるためのガンマテーブル配列</param>
		/// <param name="strErrOut">エラーメッセージ</param>
		/// <returns>部分再構成された画像</returns>
		public static Bitmap calcBmpFromPlanePart(Plane plArg, System.Drawing.Rectangle rectOrgArg, int iSpinArg, bool isMirrorArg, bool isInvArg, Wlww wlwwArg, Clut clutArg, Gamma gammaArg, out string strErrOut) {
			// The same defaults are resolved here, then rectOrgArg and the other arguments are
			// passed unchanged to the overload that takes a Color array and a gamma table.
			Color[] aCol = (clutArg==null)?( Clut.acol8Gray ) : ( clutArg.aCol );
			Gamma gamma = (gammaArg==null)?( new Gamma(1.0) ) : ( gammaArg );
			int[] aiGamma = gamma.getAiGammaByIDep(aCol.Length);

			return calcBmpFromPlanePart(plArg,rectOrgArg,iSpinArg,isMirrorArg,isInvArg,wlwwArg,aCol,aiGamma,out strErrOut);
		}

		#endregion
	}
}
