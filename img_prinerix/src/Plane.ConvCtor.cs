/*
 * Builds and converts image planes from typed sample arrays, a BufPlane or a GDI+ Bitmap, setting
 * height, width, samples per pixel, row width in samples, total sample count and an RGB offset
 * table. The array and BufPlane constructors set those fields through ini. The Bitmap constructor
 * sets them itself for each pixel format, then wraps the unpacked array in a new BufPlane.
 * convMono and convRgb read an existing plane and return a new one. calcAbyFromPlaneByIjgLess
 * turns a plane into 16-bit unsigned samples and hands them to the 32-bit or 64-bit IjgLess
 * wrapper, chosen by process pointer size, returning the compressed bytes.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.InteropServices;
using System.ComponentModel;
using misc;
using IjgLessW32;
using IjgLessW64;

using img_prinerix.Properties;

namespace img_prinerix {
  public partial class Plane {

//------ static ------ start ------ ▽

    //------　画像データの配列を、IJGどらいぶらりで圧縮し、初期化したbyte[]配列を返す。
    //------　内部でデータ型を変換することができる。
    private static byte[] calcAbyFromPlaneByIjgLess32(Plane plArg, out string strErrOut) {
      // Every input type is first brought to 16-bit unsigned samples. Unsigned types become ui16
      // on a duplicate. Signed and floating types become i16, pass through CastConv.convArray to a
      // ushort array, then go through CastConv.invMsb. The result is the compressed bytes, or null
      // with strErrOut set. strErrOut is cleared first so the out variable never holds an older
      // message.
      strErrOut = null;

      if (plArg == null) {
        // The message names the public entry point rather than the 32-bit variant, so both
        // variants report the same text.
        strErrOut = "calcAbyFromPlaneByIjgLess(): plArg is null.";
        return null;
      }

      // A new wrapper is made for each call, and all of its inputs are assigned below before
      // IjgLessWriteData runs.
      IjgLessW32.IjgLessW ijgLess = new IjgLessW32.IjgLessW();

      switch (plArg.typData) {
      case TypData.ui8:
      case TypData.ui32:
      case TypData.ui64: {
          // The conversion runs on a duplicate, so convToTyp is never called on plArg and plArg
          // keeps its own data type; only the copy's ui16 array is passed on.
          Plane plCopy = plArg.duplicate();

          // How values outside the 16-bit range are mapped is decided by convToTyp; this method
          // only chooses the target type.
          plCopy.convToTyp(TypData.ui16);
          ijgLess.aui16UnCmp = plCopy.m_aui16Img;
        }
        break;
      case TypData.i8:
      case TypData.i32:
      case TypData.i64:
      case TypData.f32:
      case TypData.d64: {
          Plane plCopy = plArg.duplicate();

          plCopy.convToTyp(TypData.i16);

          // invMsb's return value is not used, so whatever it changes lands in aui16Copy itself
          // before that array goes to the wrapper.
          ushort[] aui16Copy = CastConv.convArray(plCopy.m_ai16Img);
		  CastConv.invMsb(aui16Copy);
          ijgLess.aui16UnCmp = aui16Copy;
        }
        break;
      case TypData.ui16:
        // Native 16-bit unsigned data needs no conversion; the wrapper receives the plane's own
        // array.
        ijgLess.aui16UnCmp = plArg.m_aui16Img;
        break;
      case TypData.i16: {
          // i16 data is already 16-bit, so it needs no duplicate or type conversion, only the step
          // to ushort and the invMsb pass.
          ushort[] aui16Copy = CastConv.convArray(plArg.m_ai16Img);
		  CastConv.invMsb(aui16Copy);
          ijgLess.aui16UnCmp = aui16Copy;
        }
        break;
      }

      // iComponents takes the samples per pixel, so a three-sample plane goes in as three
      // components and a mono plane as one.
      ijgLess.iComponents = plArg.m_iSmpPerPx;
      ijgLess.iWidth = plArg.iPxWid;
      // Stride is given as the pixel width, matching Plane rows, which are packed with no padding
      // between them.
      ijgLess.iStride = plArg.iPxWid;
      ijgLess.iHeight = plArg.iPxHei;

      // A true return from IjgLessWriteData is treated as failure and gives null. The wrapper's
      // message is copied out only when it set one, so strErrOut can still be null after a
      // failure.
      if (ijgLess.IjgLessWriteData()) {
        if (ijgLess.strErr != null) {
          strErrOut = ijgLess.strErr;
        }

        return null;
      }

      // abyCmp is read only after IjgLessWriteData returned false.
      return ijgLess.abyCmp;
    }//	private static byte[] calcAbyFromPlaneByIjgLess32()..end
    private static byte[] calcAbyFromPlaneByIjgLess64(Plane plArg, out string strErrOut) {
      // Same steps as the 32-bit variant but against the IjgLessW64 wrapper; a change to one body
      // has to be made to the other as well.
      strErrOut = null;

      if (plArg == null) {
        strErrOut = "calcAbyFromPlaneByIjgLess(): plArg is null.";
        return null;
      }

      // The 64-bit wrapper object, filled in exactly as the 32-bit one above.
      IjgLessW64.IjgLessW ijgLess = new IjgLessW64.IjgLessW();

      switch (plArg.typData) {
      case TypData.ui8:
      case TypData.ui32:
      case TypData.ui64: {
          Plane plCopy = plArg.duplicate();

          plCopy.convToTyp(TypData.ui16);
          ijgLess.aui16UnCmp = plCopy.m_aui16Img;
        }
        break;
      case TypData.i8:
      case TypData.i32:
      case TypData.i64:
      case TypData.f32:
      case TypData.d64: {
          Plane plCopy = plArg.duplicate();

          plCopy.convToTyp(TypData.i16);

          ushort[] aui16Copy = CastConv.convArray(plCopy.m_ai16Img);
		  CastConv.invMsb(aui16Copy);
          ijgLess.aui16UnCmp = aui16Copy;
        }
        break;
      case TypData.ui16:
        ijgLess.aui16UnCmp = plArg.m_aui16Img;
        break;
      case TypData.i16: {
          ushort[] aui16Copy = CastConv.convArray(plArg.m_ai16Img);
          CastConv.invMsb(aui16Copy);
          ijgLess.aui16UnCmp = aui16Copy;
        }
        break;
      }

      ijgLess.iComponents = plArg.m_iSmpPerPx;
      ijgLess.iWidth = plArg.iPxWid;
      ijgLess.iStride = plArg.iPxWid;
      ijgLess.iHeight = plArg.iPxHei;

      if (ijgLess.IjgLessWriteData()) {
        if (ijgLess.strErr != null) {
          strErrOut = ijgLess.strErr;
        }

        return null;
      }

      return ijgLess.abyCmp;
    }//	private static byte[] calcAbyFromPlaneByIjgLess64()..end
    public static byte[] calcAbyFromPlaneByIjgLess(Plane plArg, out string strErrOut) {
      // IntPtr.Size is 4 in a 32-bit process and 8 in a 64-bit one, so the wrapper matching the
      // running process is used; any size other than 4 takes the 64-bit path.
      return IntPtr.Size == 4 ? calcAbyFromPlaneByIjgLess32(plArg, out strErrOut) : calcAbyFromPlaneByIjgLess64(plArg, out strErrOut);
    }//	static public byte[] calcAbyFromPlaneByIjgLess()..end

//------ static -----

//------ mono conv, コピーして返すので、Duplicateする必要はなし。 ------
//------　（画素別に）サンプルの値を合計する。型はそのまま。
//------　adMixArgは、length = m_iSmpPerPx.
//------　返り値のサンプル数 = 1.
    public Plane convMono(
            double[] adMixArg
            ) {

      // Mixes the samples of each pixel into one value by a weighted sum, keeping the data type. A
      // plane with no samples gives null. A one-sample plane is returned as a duplicate before the
      // weights are checked, so adMixArg may even be null then. Otherwise adMixArg needs exactly
      // one weight per sample, or the result is null.
      if (m_iSmpPerPx < 1) {
        return null;
      }

      if (m_iSmpPerPx == 1) {
        return duplicate();
      }

      if (adMixArg == null) {
        return null;
      }

      if (adMixArg.Length != m_iSmpPerPx) {
        return null;
      }

      double	dTmp;

      // The result has one sample per pixel and the aiOffByRgb000 table, the same table the array
      // constructors choose for planes with fewer than three samples; m_dRs and m_dRi are carried
      // over unchanged.
      Plane plDstn = new Plane(
              m_typData,
              m_iPxHei,
              m_iPxWid,
              1,
              m_dRs,
              m_dRi,
              aiOffByRgb000);

      System.Array arySrc;
      System.Array aryDstn;

      // A data type outside the ten listed makes the method return null before any pixel is
      // touched.
      switch (m_typData) {
      case TypData.ui8:  arySrc = m_aui8Img;   aryDstn = plDstn.m_aui8Img; break;
      case TypData.ui16:  arySrc = m_aui16Img;  aryDstn = plDstn.m_aui16Img; break;
      case TypData.ui32:  arySrc = m_aui32Img;  aryDstn = plDstn.m_aui32Img; break;
      case TypData.ui64:  arySrc = m_aui64Img;  aryDstn = plDstn.m_aui64Img; break;
      case TypData.i8:  arySrc = m_ai8Img;   aryDstn = plDstn.m_ai8Img; break;
      case TypData.i16:  arySrc = m_ai16Img;  aryDstn = plDstn.m_ai16Img; break;
      case TypData.i32:  arySrc = m_ai32Img;  aryDstn = plDstn.m_ai32Img; break;
      case TypData.i64:  arySrc = m_ai64Img;  aryDstn = plDstn.m_ai64Img; break;
      case TypData.f32:  arySrc = m_af32Img;  aryDstn = plDstn.m_af32Img; break;
      case TypData.d64:  arySrc = m_ad64Img;  aryDstn = plDstn.m_ad64Img; break;
      default:  return null;
      }

      int	iSmpBgn;
      int iSmpPos;

      for (int y = 0; y < m_iPxHei; y++) {
        for (int x = 0; x < m_iPxWid; x++) {
          // Pixels are packed row by row, so pixel (y, x) starts at m_iSmpPerPx * (m_iPxWid * y +
          // x); in a 4-pixel-wide three-sample plane, pixel (1, 2) starts at 3 * 6 = 18.
          iSmpBgn = m_iPxWid * y + x;
          iSmpPos = m_iSmpPerPx * iSmpBgn;

          dTmp = 0;

          for (int k = 0; k < m_iSmpPerPx; k++) {
            // Example: weights {0.299, 0.587, 0.114} on samples (100, 200, 50) give 29.9 + 117.4 +
            // 5.7 = 153.0, which setData then stores in the plane's own type.
            dTmp += adMixArg[k] * getD64Val(iSmpPos + k);
          }

          // Each pixel writes sample 0 of the destination; how a sum outside the type's range is
          // stored is left to setData.
          plDstn.setData(dTmp, y, x, 0);
        }//	for (x ..)end
      }//	for (y ..)end

      return plDstn;
    }//	public void convMono()..end

//------ RGB conv, コピーして返すので、Duplicateする必要はなし。 ------
//------　クラスメンバは、指定サンプルを合成する（足し算ではない）。型はそのまま。
//------　（指定のサンプル合成に限定せず、他のアルゴリズム（加算、減算）では、「複合」モードを実装すれば良い）
//------　配列aiRgbArgは、長さ3であること。
//------　　メンバのサンプルを代入する。
//------　　例えば、BtR, RtG, GtBなら{2,0,1}。　数値はメンバの添字。
//------　（mixの時という指定は不要。例えば、newArg, src, newArgなら{1,0,1}。※注未対応。
//------　ピクセル数は、4byteにデータ列数（WxByte）を繰り上げる。正確には、（（WxByte+3)/4)x4）
    public Plane convRgb(
            int[] aiRgbArg
            ) {

      // Copies three channels into a new three-sample plane laid out by aiRgbArg, keeping the data
      // type. For channel c, the value is read at source offset m_aiOffByRgb[c] and written at
      // destination offset aiRgbArg[c]. A plane with fewer than three samples gives null, as does
      // an argument that is null or not of length 3.
      if (m_iSmpPerPx < 3) {
        return null;
      }

      if (aiRgbArg == null || 3 != aiRgbArg.Length) {
        return null;
      }

      // When the source already has three samples in exactly the requested layout, a duplicate is
      // returned instead of a rebuild.
      if (m_iSmpPerPx == 3 &&
              aiRgbArg[0] == m_aiOffByRgb[0] &&
              aiRgbArg[1] == m_aiOffByRgb[1] &&
              aiRgbArg[2] == m_aiOffByRgb[2]) {
        return duplicate();
      }

      System.Array arySrc;

      // The new plane keeps aiRgbArg as its offset table, so channel c is still found at the
      // offset it was written to.
      Plane plDstn = new Plane(
              m_typData,
              m_iPxHei,
              m_iPxWid,
              3,
              m_dRs,
              m_dRi,
              aiRgbArg);
      System.Array aryDstn;

      switch (m_typData) {
      case TypData.ui8:
        arySrc = m_aui8Img;
        aryDstn = plDstn.m_aui8Img;
        break;
      case TypData.ui16:
        arySrc = m_aui16Img;
        aryDstn = plDstn.m_aui16Img;
        break;
      case TypData.ui32:
        arySrc = m_aui32Img;
        aryDstn = plDstn.m_aui32Img;
        break;
      case TypData.ui64:
        arySrc = m_aui64Img;
        aryDstn = plDstn.m_aui64Img;
        break;
      case TypData.i8:
        arySrc = m_ai8Img;
        aryDstn = plDstn.m_ai8Img;
        break;
      case TypData.i16:
        arySrc = m_ai16Img;
        aryDstn = plDstn.m_ai16Img;
        break;
      case TypData.i32:
        arySrc = m_ai32Img;
        aryDstn = plDstn.m_ai32Img;
        break;
      case TypData.i64:
        arySrc = m_ai64Img;
        aryDstn = plDstn.m_ai64Img;
        break;
      case TypData.f32:
        arySrc = m_af32Img;
        aryDstn = plDstn.m_af32Img;
        break;
      case TypData.d64:
        arySrc = m_ad64Img;
        aryDstn = plDstn.m_ad64Img;
        break;
      default:
        return null;
      }

      int iPosSrc;
      int iPosDstn;
      // Every destination pixel is written fully by the inner loop, three samples each.
      for (int y = 0; y < m_iPxHei; ++y) {
        for (int x = 0; x < m_iPxWid; ++x) {
          // The source row start uses m_iSmpWid while the destination uses three samples per
          // pixel, so a four-sample source such as a 32-bit bitmap loses its fourth sample here.
          iPosSrc = m_iSmpPerPx * x + m_iSmpWid * y;
          iPosDstn = 3 * (m_iPxWid * y + x);

          for (int iRgb = 0; iRgb < 3; ++iRgb) {
            // Example: with a source table {2,1,0} and aiRgbArg {0,1,2}, channel 0 moves from
            // source offset 2 to destination offset 0, and channel 2 moves from 0 to 2. Values
            // move as boxed objects, so both arrays must share an element type, which the switch
            // above ensures.
            aryDstn.SetValue(arySrc.GetValue(iPosSrc + m_aiOffByRgb[iRgb]), iPosDstn + aiRgbArg[iRgb]);
          }
        }//	for (x ..)end
      }//	for (y ..)end

      return plDstn;
    }//	public Plane convRgb()..end
//------



//------ メンバ等 -----
//------ static -----
    public static int[]aiOffByRgb012 {
      // Shared static tables: each call returns the same array instance and planes keep it by
      // reference, so changing its contents would change the layout of every plane holding it.
      get { return sm_aiOffByRgb012; }
    }
    public static int[]aiOffByRgb210 {
      get { return sm_aiOffByRgb210; }
    }
    public static int[]aiOffByRgb000 {
      get { return sm_aiOffByRgb000; }
    }
//------ static -----

//------ other func -----
    public string strError {
      // Null until addError has run, and null again after clearErrMsg.
      get { return m_strError; }
    }

    public void clearErrMsg() {
      m_strError = null;
    }
    private void addError(string strErrorArg) {
      // Starting from an empty string on the first call turns the log into messages each ended by
      // a newline, for example "a\nb\n" after two calls.
      if (m_strError == null) {
        m_strError = "";
      }

      m_strError = m_strError + strErrorArg + "\n";
    }
//------ other func -----

//------ constructor etc. -----
    private void ini(
            int iHeiArg,
            int iWidArg,
            int iSmpArg,
            double dRsArg,
            double dRiArg,
            int[] aiOffByRgbArg
    ) {//  private void ini(-----).end
      // Sets the dimensions and derives sizes in samples: height 2, width 5 and 3 samples give
      // m_iSmpWid 15 and m_iSmpAll 30. Sample arrays are not touched, so each constructor assigns
      // them itself.
      m_iPxHei = iHeiArg;
      m_iPxWid = iWidArg;
      m_iSmpPerPx = iSmpArg;
      m_iSmpWid = m_iSmpPerPx * m_iPxWid;
      m_iSmpAll = m_iSmpWid * m_iPxHei;
      m_dRs = dRsArg;
      m_dRi = dRiArg;
      // True only when m_dRs lies strictly between 0.999 and 1.001 and m_dRi strictly between -0.5
      // and 0.5; for example 1.0005 and 0.2 give true, while 1.002 and 0 give false.
      m_isRi0Rs1 = 0.999 < m_dRs && m_dRs < 1.001 && -0.5 < m_dRi && m_dRi < 0.5;
      m_aiOffByRgb = aiOffByRgbArg;

      // Cached state is cleared, and the max and min start at opposite extremes for the new data.
      isCached = false;
      m_dDataMax = Double.MinValue;
      m_dDataMin = Double.MaxValue;
    }//  private void ini(-----).end

    /// <summary>
    /// Creates a plane with no fields set.
    /// </summary>
    public Plane() {
    }//  public Plane().end
    public Plane(
            BufPlane bufPlArg
            ) {
      // Wraps an existing buffer, throwing when it is null. The image array matching the buffer's
      // data type is taken from it, and ini fills the rest from the buffer's dimensions, m_dRs and
      // m_dRi.
      if (bufPlArg == null) {
        throw new ArgumentNullException("bufPlArg");
      }

      m_bufPl = bufPlArg;
      m_typData = m_bufPl.typData;

      switch (m_bufPl.typData) {
      case TypData.i8: m_ai8Img = m_bufPl.ai8Img; break;
      case TypData.ui8: m_aui8Img = m_bufPl.aui8Img; break;
      case TypData.i16: m_ai16Img = m_bufPl.ai16Img; break;
      case TypData.ui16: m_aui16Img = m_bufPl.aui16Img; break;
      case TypData.i32: m_ai32Img = m_bufPl.ai32Img; break;
      case TypData.ui32: m_aui32Img = m_bufPl.aui32Img; break;
      case TypData.i64: m_ai64Img = m_bufPl.ai64Img; break;
      case TypData.ui64: m_aui64Img = m_bufPl.aui64Img; break;
      case TypData.f32: m_af32Img = m_bufPl.af32Img; break;
      case TypData.d64: m_ad64Img = m_bufPl.ad64Img; break;
      }

      // The offset table is aiOffByRgb012 for three or more samples and aiOffByRgb000 otherwise,
      // the same rule the array constructors use.
      ini(
              m_bufPl.iHei,
              m_bufPl.iWid,
              m_bufPl.iSmp,
              m_bufPl.dRs,
              m_bufPl.dRi,
              (3 <= m_bufPl.iSmp) ? aiOffByRgb012 : aiOffByRgb000);
    }//  public Plane(BufPlane).end
    public Plane(
            Bitmap bmpArg
            ) {
      // Unpacks a GDI+ bitmap into packed 8-bit or 16-bit sample rows, choosing samples per pixel,
      // type and offset table from the pixel format. A null bitmap returns at once and leaves the
      // plane unset.
      if (bmpArg == null) { return; }

      Bitmap bmp = bmpArg;

      System.Drawing.Imaging.PixelFormat pfmBmp = bmp.PixelFormat;

      // Locking in the bitmap's own pixel format and read-only mode gives the bits as stored,
      // without conversion.
      System.Drawing.Imaging.BitmapData bmpDt = bmp.LockBits(
              new Rectangle(0, 0, bmp.Width, bmp.Height),
              System.Drawing.Imaging.ImageLockMode.ReadOnly,
              pfmBmp);

      if (bmpDt == null) { return; }

      m_iPxHei = bmp.Height;
      m_iPxWid = bmp.Width;
      // Stride is the byte length of one source row, padded to a multiple of 4 bytes, so it can
      // exceed width times bytes per pixel; each case copies the whole locked block and then drops
      // the padding per row.
      int iBytePerLne = bmpDt.Stride;

      int iBytePerPlane = iBytePerLne * m_iPxHei;

      // m_dRs and m_dRi are fixed at 1 and 0 here, so m_isRi0Rs1 is set to true directly instead
      // of being derived by ini.
      m_dRs = 1;
      m_dRi = 0;
      m_isRi0Rs1 = true;
      m_aiOffByRgb = aiOffByRgb012;
      m_dDataMax = Double.MinValue;
      m_dDataMin = Double.MaxValue;

      IntPtr ptrScan0 = bmpDt.Scan0;

      #region Converting

      switch (pfmBmp) {
      case System.Drawing.Imaging.PixelFormat.Format1bppIndexed: {	//	1bit per sample
          // Indexed formats expand each palette index into three 8-bit samples written at offsets
          // 0, 1, 2 as R, G, B, which is why aiOffByRgb012 is used.
          m_iSmpPerPx = 3;
          m_iSmpWid = m_iSmpPerPx * m_iPxWid;
          m_iSmpAll = m_iSmpWid * m_iPxHei;
          m_typData = TypData.ui8;
          m_aiOffByRgb = aiOffByRgb012;

          int iByteToCopy = iBytePerPlane;
          byte[] aui8RgbaSrc = new byte[iByteToCopy];
          // One Marshal.Copy brings the whole locked block, padding included, into managed memory
          // before any bits are unpacked.
          Marshal.Copy(ptrScan0, aui8RgbaSrc, 0, iByteToCopy);

          byte[] aui8Pal = new byte[2];
          byte[] aui8PalG = new byte[2];
          byte[] aui8PalB = new byte[2];

          int iLenPal = bmpArg.Palette.Entries.Length;
          // Only as many palette entries as the table holds are read; indices past the palette's
          // length stay 0 and come out black.
          if (2 < iLenPal) { iLenPal = 2; }
          for (int k = 0; k < iLenPal; ++k) {
            Color col = bmpArg.Palette.Entries[k];
            aui8Pal[k] = col.R;
            aui8PalG[k] = col.G;
            aui8PalB[k] = col.B;
          }

          m_aui8Img = new byte[m_iSmpAll];

          int iOfstSrc;
          int iOfstImg;
          int xRemainder;
          int xAxisNew;
          int iPxValue;
          int iPal;

          for (int y = 0; y < m_iPxHei; y++) {
            iOfstSrc = iBytePerLne * y;
            // Source rows advance by stride bytes, destination rows by m_iSmpWid samples.
            iOfstImg = m_iSmpWid * y;

            for (int x = 0; x < m_iPxWid; x++) {
              // The leftmost pixel of each byte is its top bit: x = 10 reads byte 1 and shifts it
              // by 7 - 2 = 5.
              xRemainder = 7 - x % 8;
              xAxisNew = x / 8;
              iPxValue = ((int)aui8RgbaSrc[iOfstSrc + xAxisNew]);
              iPxValue = (iPxValue >> xRemainder) & 1;

              iPal = 3 * x + iOfstImg;

              m_aui8Img[iPal + 2] = aui8PalB[iPxValue];
              m_aui8Img[iPal + 1] = aui8PalG[iPxValue];
              m_aui8Img[iPal + 0] = aui8Pal[iPxValue];
            }//  for (int x ..)end
          }//  for (int y ..)end

          m_arImg = m_aui8Img;
          m_bufPl = new BufPlane(
                  m_aui8Img,
                  m_iPxHei,
                  m_iPxWid,
                  m_iSmpPerPx,
                  m_dRs,
                  m_dRi,
                  m_aiOffByRgb);

          isCached = false;
        }//	case ..end
        break;
      case System.Drawing.Imaging.PixelFormat.Format4bppIndexed: {	//	4bit per sample
          m_iSmpPerPx = 3;
          m_iSmpWid = m_iSmpPerPx * m_iPxWid;
          m_iSmpAll = m_iSmpWid * m_iPxHei;
          m_typData = TypData.ui8;
          m_aiOffByRgb = aiOffByRgb012;

          int iByteToCopy = iBytePerPlane;
          byte[] aui8RgbaSrc = new byte[iByteToCopy];
          Marshal.Copy(ptrScan0, aui8RgbaSrc, 0, iByteToCopy);

          byte[] aui8Pal = new byte[16];
          byte[] aui8PalG = new byte[16];
          byte[] aui8PalB = new byte[16];

          int iLenPal = bmpArg.Palette.Entries.Length;
          if (16 < iLenPal) { iLenPal = 16; }
          for (int k = 0; k < iLenPal; ++k) {
            Color col = bmpArg.Palette.Entries[k];
            aui8Pal[k] = col.R;
            aui8PalG[k] = col.G;
            aui8PalB[k] = col.B;
          }

          m_aui8Img = new byte[m_iSmpAll];

          int iOfstSrc;
          int iOfstImg;
          int xRemainder;
          int xAxisNew;
          int iPxValue;
          int iPal;

          for (int y = 0; y < m_iPxHei; y++) {
            iOfstSrc = iBytePerLne * y;
            iOfstImg = m_iSmpWid * y;

            for (int x = 0; x < m_iPxWid; x++) {
              // Even x takes the high nibble and odd x the low one: x = 2 reads byte 1 shifted by
              // 4, and x = 3 reads byte 1 unshifted.
              xRemainder = 1 - x % 2;
              xAxisNew = x / 2;
              iPxValue = ((int)aui8RgbaSrc[iOfstSrc + xAxisNew]);
              iPxValue = (iPxValue >> (4 * xRemainder)) & 0xF;

              iPal = 3 * x + iOfstImg;

              m_aui8Img[iPal + 2] = aui8PalB[iPxValue];
              m_aui8Img[iPal + 1] = aui8PalG[iPxValue];
              m_aui8Img[iPal + 0] = aui8Pal[iPxValue];
            }//  for (int x ..)end
          }//  for (int y ..)end

          m_arImg = m_aui8Img;
          m_bufPl = new BufPlane(
                  m_aui8Img,
                  m_iPxHei,
                  m_iPxWid,
                  m_iSmpPerPx,
                  m_dRs,
                  m_dRi,
                  m_aiOffByRgb);

          isCached = false;
        }//	case ..end
        break;
      case System.Drawing.Imaging.PixelFormat.Format8bppIndexed: {	//	8bit per sample
          m_iSmpPerPx = 3;
          m_iSmpWid = m_iSmpPerPx * m_iPxWid;
          m_iSmpAll = m_iSmpWid * m_iPxHei;
          m_typData = TypData.ui8;
          m_aiOffByRgb = aiOffByRgb012;

          int iByteToCopy = iBytePerPlane;
          byte[] aui8RgbaSrc = new byte[iByteToCopy];
          Marshal.Copy(ptrScan0, aui8RgbaSrc, 0, iByteToCopy);

          // A 256-entry table means any byte value is a valid index.
          byte[] aui8Pal = new byte[256];
          byte[] aui8PalG = new byte[256];
          byte[] aui8PalB = new byte[256];

          int iLenPal = bmpArg.Palette.Entries.Length;
          if (256 < iLenPal) { iLenPal = 256; }
          for (int k = 0; k < iLenPal; ++k) {
            Color col = bmpArg.Palette.Entries[k];
            aui8Pal[k] = col.R;
            aui8PalG[k] = col.G;
            aui8PalB[k] = col.B;
          }

          m_aui8Img = new byte[m_iSmpAll];

          int iOfstSrc;
          int iOfstImg;
          int iPxValue;
          int iPal;

          for (int y = 0; y < m_iPxHei; y++) {
            iOfstSrc = iBytePerLne * y;
            iOfstImg = m_iSmpWid * y;

            for (int x = 0; x < m_iPxWid; x++) {
              iPxValue = ((int)aui8RgbaSrc[iOfstSrc + x]);
              // A value read from a byte is already within 0..255, so the mask leaves it
              // unchanged.
              iPxValue = iPxValue & 0xFF;

              iPal = 3 * x + iOfstImg;

              m_aui8Img[iPal + 2] = aui8PalB[iPxValue];
              m_aui8Img[iPal + 1] = aui8PalG[iPxValue];
              m_aui8Img[iPal + 0] = aui8Pal[iPxValue];
            }//  for (int x ..)end
          }//  for (int y ..)end

          m_arImg = m_aui8Img;
          m_bufPl = new BufPlane(
                  m_aui8Img,
                  m_iPxHei,
                  m_iPxWid,
                  m_iSmpPerPx,
                  m_dRs,
                  m_dRi,
                  m_aiOffByRgb);

          isCached = false;
        }//	case ..end
        break;
      // Each pixel is read as one 16-bit word: blue is the low 5 bits, then green, then red.
      // Values stay in 0..31 and are not scaled to 0..255. The top bit of 1555, read as the sign
      // of a short, is removed by the masks after shifting.
      case System.Drawing.Imaging.PixelFormat.Format16bppArgb1555: {	//	5bit per sample, LittleEndian
          m_iSmpPerPx = 3;
          m_iSmpWid = m_iSmpPerPx * m_iPxWid;
          m_iSmpAll = m_iSmpWid * m_iPxHei;
          m_typData = TypData.ui8;
          m_aiOffByRgb = aiOffByRgb012;

          int iByteToCopy = iBytePerPlane;

          short[] ais16Src = new short[iByteToCopy / 2];
          Marshal.Copy(ptrScan0, ais16Src, 0, iByteToCopy / 2);

          m_aui8Img = new byte[m_iSmpAll];
          int iOfstSrc;
          int iOfstImg;
          int iPxSrcVal;
          for (int y = 0; y < m_iPxHei; y++) {
            // Stride is a byte count, so halving it gives the row start in 16-bit words.
            iOfstSrc = iBytePerLne * y / 2;
            iOfstImg = m_iSmpWid * y;

            for (int x = 0; x < m_iPxWid; x++) {
              iPxSrcVal = ais16Src[iOfstSrc + x];
              m_aui8Img[iOfstImg + 3 * x + 2] = (byte)((iPxSrcVal & 0x1F));		///---	B
              iPxSrcVal = iPxSrcVal >> 5;
              m_aui8Img[iOfstImg + 3 * x + 1] = (byte)((iPxSrcVal & 0x1F));		///---	G
              iPxSrcVal = iPxSrcVal >> 5;
              m_aui8Img[iOfstImg + 3 * x + 0] = (byte)((iPxSrcVal & 0x1F));		///---	R
            }//  for (int x ..)end
          }//  for (int y ..)end

          m_arImg = m_aui8Img;
          m_bufPl = new BufPlane(
                  m_aui8Img,
                  m_iPxHei,
                  m_iPxWid,
                  m_iSmpPerPx,
                  m_dRs,
                  m_dRi,
                  m_aiOffByRgb);

          isCached = false;
        }//	case ..end
        break;
      case System.Drawing.Imaging.PixelFormat.Format16bppRgb555: {	//	5bit per sample, LittleEndian
          m_iSmpPerPx = 3;
          m_iSmpWid = m_iSmpPerPx * m_iPxWid;
          m_iSmpAll = m_iSmpWid * m_iPxHei;
          m_typData = TypData.ui8;
          m_aiOffByRgb = aiOffByRgb012;

          int iByteToCopy = iBytePerPlane;

          short[] ais16Src = new short[iByteToCopy / 2];
          Marshal.Copy(ptrScan0, ais16Src, 0, iByteToCopy / 2);

          m_aui8Img = new byte[m_iSmpAll];
          int iOfstSrc;
          int iOfstImg;
          int iPxSrcVal;
          for (int y = 0; y < m_iPxHei; y++) {
            iOfstSrc = iBytePerLne * y / 2;
            iOfstImg = m_iSmpWid * y;

            for (int x = 0; x < m_iPxWid; x++) {
              iPxSrcVal = ais16Src[iOfstSrc + x];
              m_aui8Img[iOfstImg + 3 * x + 2] = (byte)((iPxSrcVal & 0x1F));		///---	B
              iPxSrcVal = iPxSrcVal >> 5;
              m_aui8Img[iOfstImg + 3 * x + 1] = (byte)((iPxSrcVal & 0x1F));		///---	G
              iPxSrcVal = iPxSrcVal >> 5;
              m_aui8Img[iOfstImg + 3 * x + 0] = (byte)((iPxSrcVal & 0x1F));		///---	R
            }//  for (int x ..)end
          }//  for (int y ..)end

          m_arImg = m_aui8Img;
          m_bufPl = new BufPlane(
                  m_aui8Img,
                  m_iPxHei,
                  m_iPxWid,
                  m_iSmpPerPx,
                  m_dRs,
                  m_dRi,
                  m_aiOffByRgb);

          isCached = false;
        }//	case ..end
        break;
      case System.Drawing.Imaging.PixelFormat.Format16bppRgb565: {	//	5/6bit per sample, LittleEndian
          m_iSmpPerPx = 3;
          m_iSmpWid = m_iSmpPerPx * m_iPxWid;
          m_iSmpAll = m_iSmpWid * m_iPxHei;
          m_typData = TypData.ui8;
          m_aiOffByRgb = aiOffByRgb012;

          int iByteToCopy = iBytePerPlane;

          short[] ais16Src = new short[iByteToCopy / 2];
          Marshal.Copy(ptrScan0, ais16Src, 0, iByteToCopy / 2);

          m_aui8Img = new byte[m_iSmpAll];
          int iOfstSrc;
          int iOfstImg;
          int iPxSrcVal;
          for (int y = 0; y < m_iPxHei; y++) {
            iOfstSrc = iBytePerLne * y / 2;
            iOfstImg = m_iSmpWid * y;

            for (int x = 0; x < m_iPxWid; x++) {
              iPxSrcVal = ais16Src[iOfstSrc + x];
              m_aui8Img[iOfstImg + 3 * x + 2] = (byte)((iPxSrcVal & 0x1F));		///---	B
              iPxSrcVal = iPxSrcVal >> 5;
              m_aui8Img[iOfstImg + 3 * x + 1] = (byte)((iPxSrcVal & 0x3F));		///---	G
              // Green has 6 bits in 565, so the shift to red is 6; for example 0xF800 gives red
              // 31, green 0 and blue 0.
              iPxSrcVal = iPxSrcVal >> 6;
              m_aui8Img[iOfstImg + 3 * x + 0] = (byte)((iPxSrcVal & 0x1F));		///---	R
            }//  for (int x ..)end
          }//  for (int y ..)end

          m_arImg = m_aui8Img;
          m_bufPl = new BufPlane(
                  m_aui8Img,
                  m_iPxHei,
                  m_iPxWid,
                  m_iSmpPerPx,
                  m_dRs,
                  m_dRi,
                  m_aiOffByRgb);

          isCached = false;
        }//	case ..end
        break;
      // Rows are copied as stored, B, G, R per pixel, and aiOffByRgb210 records that order instead
      // of reordering bytes; a 5-pixel row uses 15 of its 16 stride bytes.
      case System.Drawing.Imaging.PixelFormat.Format24bppRgb: {	//	8bit per sample, sRGB, load BGR. LittleEndian
          m_iSmpPerPx = 3;
          m_iSmpWid = m_iSmpPerPx * m_iPxWid;
          m_iSmpAll = m_iSmpWid * m_iPxHei;
          m_typData = TypData.ui8;
          m_aiOffByRgb = aiOffByRgb210;

          int iByteToCopy = iBytePerPlane;
          byte[] aui8RgbaSrc = new byte[iByteToCopy];
          Marshal.Copy(ptrScan0, aui8RgbaSrc, 0, iByteToCopy);

          m_aui8Img = new byte[m_iSmpAll];
          int iOfstSrc;
          int iOfstImg;
          for (int y = 0; y < m_iPxHei; y++) {
            iOfstSrc = iBytePerLne * y;
            iOfstImg = m_iSmpWid * y;

            // Only m_iPxWid * 3 bytes per row are copied, which drops the stride padding and
            // leaves the rows packed.
            System.Array.Copy(aui8RgbaSrc, iOfstSrc, m_aui8Img, iOfstImg, m_iPxWid * 3);
          }//  for (int y ..)end

          m_arImg = m_aui8Img;
          m_bufPl = new BufPlane(
                  m_aui8Img,
                  m_iPxHei,
                  m_iPxWid,
                  m_iSmpPerPx,
                  m_dRs,
                  m_dRi,
                  m_aiOffByRgb);

          isCached = false;
        }//	case ..end
        break;
      case System.Drawing.Imaging.PixelFormat.Canonical:
      case System.Drawing.Imaging.PixelFormat.Format32bppRgb: {	//	8bit per sample, sRGB. LittleEndian
          // All four bytes of each pixel are kept as four 8-bit samples.
          m_iSmpPerPx = 4;
          m_iSmpWid = m_iSmpPerPx * m_iPxWid;
          m_iSmpAll = m_iSmpWid * m_iPxHei;
          m_typData = TypData.ui8;
          m_aiOffByRgb = aiOffByRgb210;

          int iByteToCopy = iBytePerPlane;
          byte[] aui8RgbaSrc = new byte[iByteToCopy];
          Marshal.Copy(ptrScan0, aui8RgbaSrc, 0, iByteToCopy);

          m_aui8Img = new byte[m_iSmpAll];
          int iOfstSrc;
          int iOfstImg;
          for (int y = 0; y < m_iPxHei; y++) {
            iOfstSrc = iBytePerLne * y;
            iOfstImg = m_iSmpWid * y;

            System.Array.Copy(aui8RgbaSrc, iOfstSrc, m_aui8Img, iOfstImg, m_iPxWid * 4);
          }//  for (int y ..)end

          m_arImg = m_aui8Img;
          m_bufPl = new BufPlane(
                  m_aui8Img,
                  m_iPxHei,
                  m_iPxWid,
                  m_iSmpPerPx,
                  m_dRs,
                  m_dRi,
                  m_aiOffByRgb);

          isCached = false;
        }//	case ..end
        break;
      case System.Drawing.Imaging.PixelFormat.Format32bppArgb: {	//	8bit per sample, BGRA? LittleEndian
          m_iSmpPerPx = 4;
          m_iSmpWid = m_iSmpPerPx * m_iPxWid;
          m_iSmpAll = m_iSmpWid * m_iPxHei;
          m_typData = TypData.ui8;
          m_aiOffByRgb = aiOffByRgb210;

          int iByteToCopy = iBytePerPlane;
          byte[] aui8RgbaSrc = new byte[iByteToCopy];
          Marshal.Copy(ptrScan0, aui8RgbaSrc, 0, iByteToCopy);

          m_aui8Img = new byte[m_iSmpAll];
          int iOfstSrc;
          int iOfstImg;
          for (int y = 0; y < m_iPxHei; y++) {
            iOfstSrc = iBytePerLne * y;
            iOfstImg = m_iSmpWid * y;

            System.Array.Copy(aui8RgbaSrc, iOfstSrc, m_aui8Img, iOfstImg, m_iPxWid * 4);
          }//  for (int y ..)end

          m_arImg = m_aui8Img;
          m_bufPl = new BufPlane(
                  m_aui8Img,
                  m_iPxHei,
                  m_iPxWid,
                  m_iSmpPerPx,
                  m_dRs,
                  m_dRi,
                  m_aiOffByRgb);

          isCached = false;
        }//	case ..end
        break;
      // Premultiplied data are copied as stored, with no division by alpha.
      case System.Drawing.Imaging.PixelFormat.Format32bppPArgb: {	//	8bit per sample, BGRA? LittleEndian
          m_iSmpPerPx = 4;
          m_iSmpWid = m_iSmpPerPx * m_iPxWid;
          m_iSmpAll = m_iSmpWid * m_iPxHei;
          m_typData = TypData.ui8;
          m_aiOffByRgb = aiOffByRgb210;

          int iByteToCopy = iBytePerPlane;
          byte[] aui8RgbaSrc = new byte[iByteToCopy];
          Marshal.Copy(ptrScan0, aui8RgbaSrc, 0, iByteToCopy);

          m_aui8Img = new byte[m_iSmpAll];
          int iOfstSrc;
          int iOfstImg;
          for (int y = 0; y < m_iPxHei; y++) {
            iOfstSrc = iBytePerLne * y;
            iOfstImg = m_iSmpWid * y;

            System.Array.Copy(aui8RgbaSrc, iOfstSrc, m_aui8Img, iOfstImg, m_iPxWid * 4);
          }//  for (int y ..)end

          m_arImg = m_aui8Img;
          m_bufPl = new BufPlane(
                  m_aui8Img,
                  m_iPxHei,
                  m_iPxWid,
                  m_iSmpPerPx,
                  m_dRs,
                  m_dRi,
                  m_aiOffByRgb);

          isCached = false;
        }//	case ..end
        break;
      // 16-bit samples are copied as raw bytes with Buffer.BlockCopy, whose offsets and counts are
      // in bytes, hence the factors of 2.
      case System.Drawing.Imaging.PixelFormat.Format48bppRgb: {	//	16bit per sample
          m_iSmpPerPx = 3;
          m_iSmpWid = m_iSmpPerPx * m_iPxWid;
          m_iSmpAll = m_iSmpWid * m_iPxHei;
          m_typData = TypData.ui16;
          m_aiOffByRgb = aiOffByRgb210;

          int iByteToCopy = iBytePerPlane;

          short[] ais16RgbSrc = new short[iByteToCopy / 2];
          Marshal.Copy(ptrScan0, ais16RgbSrc, 0, iByteToCopy / 2);

          m_aui16Img = new ushort[m_iSmpAll];
          int iOfstSrc;
          int iOfstImg;
          for (int y = 0; y < m_iPxHei; y++) {
            // Example: width 3 gives 18 data bytes per row; with a 20-byte stride, row y starts at
            // word 10 * y and 18 bytes are copied.
            iOfstSrc = iBytePerLne / 2 * y;
            iOfstImg = m_iSmpWid * y;

            Buffer.BlockCopy(ais16RgbSrc, 2 * iOfstSrc, m_aui16Img, 2 * iOfstImg, 2 * m_iPxWid * 3);
          }//  for (int y ..)end

          m_arImg = m_aui16Img;
          m_bufPl = new BufPlane(
                  m_aui16Img,
                  m_iPxHei,
                  m_iPxWid,
                  m_iSmpPerPx,
                  m_dRs,
                  m_dRi,
                  m_aiOffByRgb);

          isCached = false;
        }//	case ..end
        break;
      case System.Drawing.Imaging.PixelFormat.Format64bppPArgb:
      case System.Drawing.Imaging.PixelFormat.Format64bppArgb: {	//	16bit per sample, BGRA
          // Both 64-bit formats become four 16-bit samples per pixel, kept as stored.
          m_iSmpPerPx = 4;
          m_iSmpWid = m_iSmpPerPx * m_iPxWid;
          m_iSmpAll = m_iSmpWid * m_iPxHei;
          m_typData = TypData.ui16;
          m_aiOffByRgb = aiOffByRgb210;

          int iByteToCopy = iBytePerPlane;

          short[] ais16RgbSrc = new short[iByteToCopy / 2];
          Marshal.Copy(ptrScan0, ais16RgbSrc, 0, iByteToCopy / 2);

          m_aui16Img = new ushort[m_iSmpAll];
          int iOfstSrc;
          int iOfstImg;
          for (int y = 0; y < m_iPxHei; y++) {
            iOfstSrc = iBytePerLne / 2 * y;
            iOfstImg = m_iSmpWid * y;

            Buffer.BlockCopy(ais16RgbSrc, 2 * iOfstSrc, m_aui16Img, 2 * iOfstImg, 2 * m_iPxWid * 4);
          }//  for (int y ..)end

          m_arImg = m_aui16Img;
          m_bufPl = new BufPlane(
                  m_aui16Img,
                  m_iPxHei,
                  m_iPxWid,
                  m_iSmpPerPx,
                  m_dRs,
                  m_dRi,
                  m_aiOffByRgb);

          isCached = false;
        }//	case ..end
        break;
      case System.Drawing.Imaging.PixelFormat.Format16bppGrayScale: {	//	16bit per sample, unsigned
          // Grayscale gives one 16-bit unsigned sample per pixel, copied without change.
          m_iSmpPerPx = 1;
          m_iSmpWid = m_iSmpPerPx * m_iPxWid;
          m_iSmpAll = m_iSmpWid * m_iPxHei;
          m_typData = TypData.ui16;
          m_aiOffByRgb = aiOffByRgb012;

          int iByteToCopy = iBytePerPlane;

          short[] ais16Gry = new short[iByteToCopy / 2];
          Marshal.Copy(ptrScan0, ais16Gry, 0, iByteToCopy / 2);

          m_aui16Img = new ushort[m_iSmpAll];
          int iOfstSrc;
          int iOfstImg;
          for (int y = 0; y < m_iPxHei; y++) {
            iOfstSrc = iBytePerLne / 2 * y;
            iOfstImg = m_iSmpWid * y;

            Buffer.BlockCopy(ais16Gry, 2 * iOfstSrc, m_aui16Img, 2 * iOfstImg, 2 * m_iPxWid);
          }//  for (int y ..)end

          m_arImg = m_aui16Img;
          m_bufPl = new BufPlane(
                  m_aui16Img,
                  m_iPxHei,
                  m_iPxWid,
                  m_iSmpPerPx,
                  m_dRs,
                  m_dRi,
                  m_aiOffByRgb);

          isCached = false;
        }//	case ..end
        break;
      }//	switch (pfmBmp)..end

      #endregion

      // Unlocking only after the switch keeps Scan0 valid for every Marshal.Copy above it.
      bmp.UnlockBits(bmpDt);
    }//  public Plane(Bitmap bmp).end
//------ constructor etc. -----

//------ (U)℃LONG of create datatype------
    public Plane(
      sbyte[] ai8Arg,
      int iHeiArg,
      int iWidArg,
      int iSmpArg,
      double dRsArg,
      double dRiArg) :
        this(ai8Arg, 
                iHeiArg,
                iWidArg,
                iSmpArg,
                dRsArg,
                dRiArg,
                3 <= iSmpArg ? aiOffByRgb012 : aiOffByRgb000) {
    }//   public Plane(sbyte[].).end
    /// <summary>
    /// Stores the caller's array by reference, so later writes by the caller show up in the plane.
    /// </summary>
    public Plane(
    sbyte[] ai8Arg,
      int iHeiArg,
      int iWidArg,
      int iSmpArg,
      double dRsArg,
      double dRiArg,
      int[] aiOffByRgbArg) {
      m_ai8Img = ai8Arg;
      m_arImg = m_ai8Img;
      m_typData = TypData.i8;
      ini(
              iHeiArg,
              iWidArg,
              iSmpArg,
              dRsArg,
              dRiArg,
              aiOffByRgbArg);

      // The BufPlane is built after ini so that it receives the dimensions, m_dRs, m_dRi and
      // offsets that ini has just set.
      m_bufPl = new BufPlane(
        m_ai8Img,
              m_iPxHei,
              m_iPxWid,
              m_iSmpPerPx,
              m_dRs,
              m_dRi,
              m_aiOffByRgb);
    }//   public Plane(sbyte[].).end

  /// <summary>
  /// Picks aiOffByRgb012 for three or more samples, otherwise aiOffByRgb000, and forwards to the
  /// full byte constructor.
  /// </summary>
  public Plane(
  byte[] aui8Arg,
    int iHeiArg,
    int iWidArg,
    int iSmpArg, 
    double dRsArg,
    double dRiArg) : 
    this(aui8Arg, iHeiArg, iWidArg, iSmpArg, dRsArg, dRiArg,
            3 <= iSmpArg ? aiOffByRgb012 : aiOffByRgb000) {
  }
  /// <summary>
  /// Same steps as the sbyte form, with the ui8 type: the array is kept by reference, ini runs,
  /// then the BufPlane is built.
  /// </summary>
  public Plane(
    byte[] aui8Arg,
    int iHeiArg,
    int iWidArg,
    int iSmpArg,
    double dRsArg,
    double dRiArg,
    int[] aiOffByRgbArg) {
      m_aui8Img = aui8Arg;
      m_arImg = m_aui8Img;
      m_typData = TypData.ui8;
      ini(
              iHeiArg,
              iWidArg,
              iSmpArg,
              dRsArg,
              dRiArg,
              aiOffByRgbArg);

      m_bufPl = new BufPlane(
        m_aui8Img,
              m_iPxHei,
              m_iPxWid,
              m_iSmpPerPx,
              m_dRs,
              m_dRi,
              m_aiOffByRgb);
    }//   public Plane(byte[].).end

    /// <summary>
    /// Same offset choice as the other short forms, forwarding to the full short constructor.
    /// </summary>
    public Plane(
    short[] ai16Arg,
      int iHeiArg,
      int iWidArg,
      int iSmpArg,
      double dRsArg,
      double dRiArg) : 
        this(ai16Arg, iHeiArg,
        iWidArg,
        iSmpArg,
        dRsArg,
        dRiArg,
        3 <= iSmpArg ? aiOffByRgb012 : aiOffByRgb000) {
    }//   public Plane(short[].).end
    /// <summary>
    /// Same steps as the sbyte form, with the i16 type: the array is kept by reference, ini runs,
    /// then the BufPlane is built.
    /// </summary>
    public Plane(
      short[] ai16Arg,
      int iHeiArg,
      int iWidArg,
      int iSmpArg,
      double dRsArg,
      double dRiArg,
      int[] aiOffByRgbArg
      ) {
      m_ai16Img = ai16Arg;
      m_arImg = m_ai16Img;
      m_typData = TypData.i16;

      ini(
              iHeiArg,
              iWidArg,
              iSmpArg,
              dRsArg,
              dRiArg,
              aiOffByRgbArg);

      m_bufPl = new BufPlane(
        m_ai16Img,
              m_iPxHei,
              m_iPxWid,
              m_iSmpPerPx,
              m_dRs,
              m_dRi,
              m_aiOffByRgb);
    }// public Plane(short[].).end

    /// <summary>
    /// Picks aiOffByRgb012 for three or more samples, otherwise aiOffByRgb000, and forwards with
    /// the ushort array.
    /// </summary>
    public Plane(
       ushort[] aui16Arg,
       int iHeiArg,
       int iWidArg,
       int iSmpArg,
       double dRsArg,
       double dRiArg) :
      this(aui16Arg,
        iHeiArg,
        iWidArg,
        iSmpArg,
        dRsArg,
        dRiArg,
        3 <= iSmpArg ? aiOffByRgb012 : aiOffByRgb000) {
    }
//------ (U)℃LONG of create datatype------

  }//  public class Plane
}//  namespace img_prinerix, file
