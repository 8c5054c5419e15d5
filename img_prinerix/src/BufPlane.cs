/*
 * Holds one image plane whose samples sit in a single flat array of one of ten element types,
 * chosen by which constructor is called, and gives typed access to it by (row, column, sample) or
 * by flat index. The layout is interleaved and row-major: each pixel's samples sit next to each
 * other and rows follow one after another. The geometry fields, set by ini or copied by iniDup,
 * drive the index arithmetic in getIPosByYxs. Getters and setters switch on m_typData to reach the
 * live array and convert with C# casts, which can truncate or wrap. A linear pair Rs, Ri maps
 * stored data codes to real values and back.
 */
using System;

namespace img_prinerix
{
    /// <summary>クラスBufPlane。
    /// 生のバッファのプレーンを保持し、データコードとカラーコードの変換をサポートするクラスです。
    /// <para>Class BufPlane.
    /// This is a class to hold plane of a raw buffer and to support conversion of data code and color code.
    /// </para>
    /// </summary>
    public class BufPlane
    {
        private string m_strError = null;
        /// <summary>
        /// Pixel rows and columns; together with m_iSmpPerPx they fix the two derived counts below,
        /// so they must be set before those counts are computed.
        /// </summary>
        private int m_iPxHei = 0;
        private int m_iPxWid = 0;
        private int m_iSmpPerPx = 0;
        /// <summary>
        /// Samples in one row, m_iSmpPerPx * m_iPxWid. This is the stride added for each step in y.
        /// </summary>
        private int m_iSmpWid = 0;
        /// <summary>
        /// Total samples the plane covers, the row stride times the height. Every typed constructor
        /// requires the data array to hold at least this many elements, though the array may be
        /// longer.
        /// </summary>
        private int m_iSmpAll = 0;
        /// <summary>
        /// Selects which of the ten arrays below is live. Every switch in the class dispatches on
        /// it, and a value outside the ten handled cases falls to a default that does nothing or
        /// returns a fallback.
        /// </summary>
        private Plane.TypData m_typData;
        /// <summary>
        /// One array per element type. A typed or copy constructor fills only the array that
        /// matches m_typData and leaves the others null, so the public array properties for the
        /// other types return null.
        /// </summary>
        private sbyte[] m_ai8Data = null;
        private byte[] m_aui8Data = null;
        private short[] m_ai16Data = null;
        private ushort[] m_aui16Data = null;
        private int[] m_ai32Data = null;
        private uint[] m_aui32Data = null;
        private long[] m_ai64Data = null;
        private ulong[] m_aui64Data = null;
        private float[] m_af32Data = null;        
        private double[] m_ad64Data = null;

        /// <summary>プロパティdRs。
        /// Rs（傾き；データからの値逆変換式での掛数）。
        /// </summary>
        private double m_dRs = 0;
        /// <summary>プロパティdRi。
        /// Ri（切片；データからの値逆変換式での足す数）。
        /// </summary>
        private double m_dRi = 0;
        /// <summary>
        /// Offset array given to the typed constructors. It is stored as given, and the copy
        /// constructor passes on the same reference rather than a new array.
        /// </summary>
        private int[] m_aiOffByRgb = null;

        private double m_dDataMax;
        private double m_dDataMin;

        /// <summary>
        /// Copies the five geometry fields from another plane so both planes address samples
        /// identically. It copies no data, no type, no Rs/Ri and no offsets; callers set those
        /// themselves.
        /// </summary>
        private void iniDup(BufPlane bufPlArg)
        {
            this.m_iPxHei = bufPlArg.m_iPxHei;
            this.m_iPxWid = bufPlArg.m_iPxWid;
            this.m_iSmpPerPx = bufPlArg.m_iSmpPerPx;
            this.m_iSmpWid = bufPlArg.m_iSmpWid;
            this.m_iSmpAll = bufPlArg.m_iSmpAll;
        }


        /// <summary>プロパティｗ「bufPl」。
        /// バッファ（コピー対象）のプレーン
        /// <para>Buffer（which is object to be copied) plane.</para>
        /// </summary>
        public BufPlane(BufPlane bufPlArg)
        {
            // Deep-copies a plane: geometry through iniDup, then the type, then a new array of
            // exactly m_iSmpAll elements filled from the source's live array, so later writes to
            // either plane do not show in the other. Source elements past m_iSmpAll are dropped;
            // for example, a 100-element source with m_iSmpAll 60 yields a 60-element copy.
            if (bufPlArg == null)
            {
                throw new System.ArgumentNullException("bufPlArg");
            }
            // The geometry must be copied first because each branch below sizes its new array from
            // m_iSmpAll.
            this.iniDup(bufPlArg);
            // The type is copied before the branches because it picks the single array to
            // allocate. A type outside the ten handled values allocates nothing.
            this.m_typData = bufPlArg.m_typData;
            if (Plane.TypData.i8 == this.m_typData)
            {
                // Guards against a source array shorter than its declared geometry, which
                // Array.Copy would otherwise reject with its own ArgumentException. Here a plain
                // Exception names the field instead.
                if (bufPlArg.m_ai8Data.Length < this.m_iSmpAll)
                {
                    throw new System.Exception("bufPlArg.m_ai8Data.Length < m_iSmpAll");
                }
                else
                {
                    this.m_ai8Data = new sbyte[this.m_iSmpAll];
                    // Copies exactly m_iSmpAll elements from the start of the source. The same
                    // pattern repeats for each element type below.
                    Array.Copy(bufPlArg.m_ai8Data, this.m_ai8Data, this.m_iSmpAll);
                }
            }
            else if (Plane.TypData.ui8 == this.m_typData)
            {
                if (bufPlArg.m_aui8Data.Length < this.m_iSmpAll)
                {
                    throw new System.Exception("bufPlArg.m_aui8Data.Length < m_iSmpAll");
                }
                else
                {
                    this.m_aui8Data = new byte[this.m_iSmpAll];
                    Array.Copy(bufPlArg.m_aui8Data, this.m_aui8Data, this.m_iSmpAll);
                }
            }
            else if (Plane.TypData.i16 == this.m_typData)
            {
                if (bufPlArg.m_ai16Data.Length < this.m_iSmpAll)
                {
                    throw new System.Exception("bufPlArg.m_ai16Data.Length < m_iSmpAll");
                }
                else
                {
                    this.m_ai16Data = new short[this.m_iSmpAll];
                    Array.Copy(bufPlArg.m_ai16Data, this.m_ai16Data, this.m_iSmpAll);
                }
            }
            else if (Plane.TypData.ui16 == this.m_typData)
            {
                if (bufPlArg.m_aui16Data.Length < this.m_iSmpAll)
                {
                    throw new System.Exception("bufPlArg.m_aui16Data.Length < m_iSmpAll");
                }
                else
                {
                    this.m_aui16Data = new ushort[this.m_iSmpAll];
                    Array.Copy(bufPlArg.m_aui16Data, this.m_aui16Data, this.m_iSmpAll);
                }
            }
            else if (Plane.TypData.i32 == this.m_typData)
            {
                if (bufPlArg.m_ai32Data.Length < this.m_iSmpAll)
                {
                    throw new System.Exception("bufPlArg.m_ai32Data.Length < m_iSmpAll");
                }
                else
                {
                    this.m_ai32Data = new int[this.m_iSmpAll];
                    Array.Copy(bufPlArg.m_ai32Data, this.m_ai32Data, this.m_iSmpAll);
                }
            }
            else if (Plane.TypData.ui32 == this.m_typData)
            {
                if (bufPlArg.m_aui32Data.Length < this.m_iSmpAll)
                {
                    throw new System.Exception("bufPlArg.m_aui32Data.Length < m_iSmpAll");
                }
                else
                {
                    this.m_aui32Data = new uint[this.m_iSmpAll];
                    Array.Copy(bufPlArg.m_aui32Data, this.m_aui32Data, this.m_iSmpAll);
                }
            }
            else if (Plane.TypData.i64 == this.m_typData)
            {
                if (bufPlArg.m_ai64Data.Length < this.m_iSmpAll)
                {
                    throw new System.Exception("bufPlArg.m_ai64Data.Length < m_iSmpAll");
                }
                else
                {
                    this.m_ai64Data = new long[this.m_iSmpAll];
                    Array.Copy(bufPlArg.m_ai64Data, this.m_ai64Data, this.m_iSmpAll);
                }
            }
            else if (Plane.TypData.ui64 == this.m_typData)
            {
                if (bufPlArg.m_aui64Data.Length < this.m_iSmpAll)
                {
                    throw new System.Exception("bufPlArg.m_aui64Data.Length < m_iSmpAll");
                }
                else
                {
                    this.m_aui64Data = new ulong[this.m_iSmpAll];
                    Array.Copy(bufPlArg.m_aui64Data, this.m_aui64Data, this.m_iSmpAll);
                }
            }
            else if (Plane.TypData.f32 == this.m_typData)
            {
                if (bufPlArg.m_af32Data.Length < this.m_iSmpAll)
                {
                    throw new System.Exception("bufPlArg.m_af32Data.Length < m_iSmpAll");
                }
                else
                {
                    this.m_af32Data = new float[this.m_iSmpAll];
                    Array.Copy(bufPlArg.m_af32Data, this.m_af32Data, this.m_iSmpAll);
                }
            }
            else if (Plane.TypData.d64 == this.m_typData)
            {
                if (bufPlArg.m_ad64Data.Length < this.m_iSmpAll)
                {
                    throw new System.Exception("bufPlArg.m_ad64Data.Length < m_iSmpAll");
                }
                else
                {
                    this.m_ad64Data = new double[this.m_iSmpAll];
                    Array.Copy(bufPlArg.m_ad64Data, this.m_ad64Data, this.m_iSmpAll);
                }
            }                            
            // Scale and offset are plain doubles and are copied by value.
            this.m_dRs = bufPlArg.m_dRs;
            this.m_dRi = bufPlArg.m_dRi;
            // Only the reference is copied, so both planes refer to the same offset array
            // afterwards.
            this.m_aiOffByRgb = bufPlArg.m_aiOffByRgb;
        }

        /// <summary>プロパティｔ。
        /// テンプレートコンストラクタ。
        /// </summary>
        public BufPlane(BufPlane bufPlArg, Plane.TypData typArg, double dRsArg, double dRiArg
          )
        {
            // Takes the geometry of an existing plane through iniDup after a null check; this
            // constructor allocates no data array.
            if (bufPlArg == null)
            {
                throw new System.ArgumentNullException("bufPlArg");
            }
            // All five geometry fields are copied, so m_iSmpAll matches the source's without being
            // recomputed.
            this.iniDup(bufPlArg);
        }

        /// <summary>メソッドini。
        /// 初期化する。
        /// </summary>
        private void ini(int iHeiArg, int iWidArg, int iSmpArg
          ,double dRsArg, double dRiArg, int[] aiOffByRgbArg)
        {
            // Shared setup for every typed constructor: stores the sizes and scale, then derives
            // the row stride and total sample count. For example, 5 rows, 4 columns and 3 samples
            // per pixel give m_iSmpWid 12 and m_iSmpAll 60.
            this.m_iPxHei = iHeiArg;
            this.m_iPxWid = iWidArg;
            this.m_iSmpPerPx = iSmpArg;
            // Order matters here: the stride needs m_iSmpPerPx and m_iPxWid set above, and the
            // total on the next line needs the stride.
            this.m_iSmpWid = this.m_iSmpPerPx * this.m_iPxWid;
            this.m_iSmpAll = this.m_iSmpWid * this.m_iPxHei;
            this.m_dRs = dRsArg;
            this.m_dRi = dRiArg;
            // The caller's array is stored by reference, not copied.
            this.m_aiOffByRgb = aiOffByRgbArg;
            // Max starts at the lowest double and min at the highest, the same inverted pair that
            // getDataMaxMin reports in its default case.
            this.m_dDataMax = double.MinValue;
            this.m_dDataMin = double.MaxValue;
        }

        /// <summary>
        /// Wraps a caller's sbyte array without copying it, so the plane and the caller share the
        /// buffer and setData writes are visible to the caller.
        /// </summary>
        public BufPlane(
          sbyte[] ai8Arg, int iHeiArg, int iWidArg, int iSmpArg
          , double dRsArg, double dRiArg, int[] aiOffByRgbArg
          )
        {
            this.m_typData = Plane.TypData.i8;
            this.m_ai8Data = ai8Arg;
            this.ini(iHeiArg, iWidArg, iSmpArg, dRsArg, dRiArg, aiOffByRgbArg);
            // The length check runs after ini because m_iSmpAll is only known then. A null array
            // throws NullReferenceException at Length, and an array longer than needed is accepted
            // with its tail outside the plane.
            if (this.m_ai8Data.Length < this.m_iSmpAll)
            {
                throw new System.Exception("ai8Arg.Length is not enought.");
            }
        }

        /// <summary>
        /// Byte buffer, shared with the caller. For example, height 480, width 640 and 3 samples
        /// per pixel need at least 921600 elements.
        /// </summary>
        public BufPlane(
          byte[] aui8Arg, int iHeiArg, int iWidArg, int iSmpArg
          , double dRsArg, double dRiArg, int[] aiOffByRgbArg
          )
        {
            this.m_typData = Plane.TypData.ui8;
            this.m_aui8Data = aui8Arg;
            this.ini(iHeiArg, iWidArg, iSmpArg, dRsArg, dRiArg, aiOffByRgbArg);
            if (this.m_aui8Data.Length < this.m_iSmpAll)
            {
                throw new System.Exception("aui8Arg.Length is not enought.");
            }
        }

        /// <summary>
        /// Short buffer. Height 2, width 3 and one sample per pixel give m_iSmpAll 6, so a
        /// 5-element array throws.
        /// </summary>
        public BufPlane(
          short[] ai16Arg, int iHeiArg, int iWidArg, int iSmpArg
          , double dRsArg, double dRiArg, int[] aiOffByRgbArg
          )
        {
            this.m_typData = Plane.TypData.i16;
            this.m_ai16Data = ai16Arg;
            this.ini(iHeiArg, iWidArg, iSmpArg, dRsArg, dRiArg, aiOffByRgbArg);
            if (this.m_ai16Data.Length < this.m_iSmpAll)
            {
                throw new System.Exception("ai16Arg.Length is not enought.");
            }
        }

        /// <summary>
        /// Ushort buffer, shared and length-checked like the others. A zero height or width gives
        /// m_iSmpAll 0, so even an empty array passes the check.
        /// </summary>
        public BufPlane(
          ushort[] aui16Arg, int iHeiArg, int iWidArg, int iSmpArg
          , double dRsArg, double dRiArg, int[] aiOffByRgbArg
          )
        {
            this.m_typData = Plane.TypData.ui16;
            this.m_aui16Data = aui16Arg;
            this.ini(iHeiArg, iWidArg, iSmpArg, dRsArg, dRiArg, aiOffByRgbArg);
            if (this.m_aui16Data.Length < this.m_iSmpAll)
            {
                throw new System.Exception("aui16Arg.Length is not enought.");
            }
        }

        /// <summary>
        /// Int buffer. The exception message names the argument whose length falls short.
        /// </summary>
        public BufPlane(
          int[] ai32Arg, int iHeiArg, int iWidArg, int iSmpArg
          , double dRsArg, double dRiArg, int[] aiOffByRgbArg
          )
        {
            this.m_typData = Plane.TypData.i32;
            this.m_ai32Data = ai32Arg;
            this.ini(iHeiArg, iWidArg, iSmpArg, dRsArg, dRiArg, aiOffByRgbArg);
            if (this.m_ai32Data.Length < this.m_iSmpAll)
            {
                throw new System.Exception("ai32Arg.Length is not enought.");
            }
        }

        /// <summary>
        /// Uint buffer, shared with the caller rather than copied. The copy constructor is the way
        /// to get an independent buffer.
        /// </summary>
        public BufPlane(
          uint[] aui32Arg, int iHeiArg, int iWidArg, int iSmpArg
          , double dRsArg, double dRiArg, int[] aiOffByRgbArg
          )
        {
            this.m_typData = Plane.TypData.ui32;
            this.m_aui32Data = aui32Arg;
            this.ini(iHeiArg, iWidArg, iSmpArg, dRsArg, dRiArg, aiOffByRgbArg);
            if (this.m_aui32Data.Length < this.m_iSmpAll)
            {
                throw new System.Exception("aui32Arg.Length is not enought.");
            }
        }

        /// <summary>
        /// Long buffer. Sizes are counted in elements, not bytes.
        /// </summary>
        public BufPlane(
          long[] ai64Arg, int iHeiArg, int iWidArg, int iSmpArg
          , double dRsArg, double dRiArg, int[] aiOffByRgbArg
          )
        {
            this.m_typData = Plane.TypData.i64;
            this.m_ai64Data = ai64Arg;
            this.ini(iHeiArg, iWidArg, iSmpArg, dRsArg, dRiArg, aiOffByRgbArg);
            if (this.m_ai64Data.Length < this.m_iSmpAll)
            {
                throw new System.Exception("ai64Arg.Length is not enought.");
            }
        }

        /// <summary>
        /// Ulong buffer. Elements are counted, so 60 samples need 60 ulongs.
        /// </summary>
        public BufPlane(
          ulong[] aui64Arg, int iHeiArg, int iWidArg, int iSmpArg
          , double dRsArg, double dRiArg, int[] aiOffByRgbArg
          )
        {
            this.m_typData = Plane.TypData.ui64;
            this.m_aui64Data = aui64Arg;
            this.ini(iHeiArg, iWidArg, iSmpArg, dRsArg, dRiArg, aiOffByRgbArg);
            if (this.m_aui64Data.Length < this.m_iSmpAll)
            {
                throw new System.Exception("aui64Arg.Length is not enought.");
            }
        }

        /// <summary>
        /// Float buffer. Float codes go through the same Rs/Ri mapping as integer codes when
        /// decoded with decodeData2Val.
        /// </summary>
        public BufPlane(
          float[] af32Arg, int iHeiArg, int iWidArg, int iSmpArg
          , double dRsArg, double dRiArg, int[] aiOffByRgbArg
          )
        {
            this.m_typData = Plane.TypData.f32;
            this.m_af32Data = af32Arg;
            this.ini(iHeiArg, iWidArg, iSmpArg, dRsArg, dRiArg, aiOffByRgbArg);
            if (this.m_af32Data.Length < this.m_iSmpAll)
            {
                throw new System.Exception("af32Arg.Length is not enought.");
            }
        }

        /// <summary>
        /// Double buffer. With Rs 1 and Ri 0, decoded values equal the stored ones.
        /// </summary>
        public BufPlane(
          double[] ad64Arg, int iHeiArg, int iWidArg, int iSmpArg
          , double dRsArg, double dRiArg, int[] aiOffByRgbArg
          )
        {
            this.m_typData = Plane.TypData.d64;
            this.m_ad64Data = ad64Arg;
            this.ini(iHeiArg, iWidArg, iSmpArg, dRsArg, dRiArg, aiOffByRgbArg);
            if (this.m_ad64Data.Length < this.m_iSmpAll)
            {
                throw new System.Exception("ad64Arg.Length is not enought.");
            }
        }

        /// <summary>プロパティiHei。
        /// バッファの高さ
        /// <para>Height of Buffer.</para>
        /// </summary>
        public int iHei
        {
            get { return this.m_iPxHei; }
        }

        /// <summary>プロパティiWid。
        /// バッファの幅
        /// <para>Width of Buffer.</para>
        /// </summary>
        public int iWid
        {
            get { return this.m_iPxWid; }
        }

        /// <summary>プロパティiSmp。
        /// バッファの一画素あたりのサンプル数
        /// <para>Sample number per a pixel of Buffer.</para>
        /// </summary>
        public int iSmp
        {
            // Samples per pixel, which is also the step between neighbouring pixels in the flat
            // array.
            get { return this.m_iSmpPerPx; }
        }

        /// <summary>
        /// Tells callers which one of the array properties below is non-null after a typed or copy
        /// constructor.
        /// </summary>
        public Plane.TypData typData
        {
            get { return this.m_typData; }
        }
        /// <summary>
        /// Returns the live array itself, not a copy, so writes through it change the plane. It is
        /// null unless typData is i8.
        /// </summary>
        public sbyte[] ai8Img
        {
            get { return this.m_ai8Data; }
        }
        /// <summary>
        /// Like ai8Img: the live byte array, or null when typData is not ui8. The same holds for
        /// each array property below for its own type.
        /// </summary>
        public byte[] aui8Img
        {
            get { return this.m_aui8Data; }
        }
        public short[] ai16Img
        {
            get { return this.m_ai16Data; }
        }
        public ushort[] aui16Img
        {
            get { return this.m_aui16Data; }
        }
        public int[] ai32Img
        {
            get { return this.m_ai32Data; }
        }
        public uint[] aui32Img
        {
            get { return this.m_aui32Data; }
        }
        public long[] ai64Img
        {
            get { return this.m_ai64Data; }
        }
        public ulong[] aui64Img
        {
            get { return this.m_aui64Data; }
        }
        public float[] af32Img
        {
            get { return this.m_af32Data; }
        }
        public double[] ad64Img
        {
            get { return this.m_ad64Data; }
        }

        /// <summary>
        /// Rs multiplies a data code in decodeData2Val and divides in encodeVal2Data.
        /// </summary>
        public double dRs
        {
            get { return this.m_dRs; }
        }
        /// <summary>
        /// Ri is added after scaling when decoding and subtracted before dividing when encoding.
        /// </summary>
        public double dRi
        {
            get { return this.m_dRi; }
        }

        /// <summary>メソッドgetIPosByYxs。
        /// 座標（整数）からバッファの位置（整数）を取得する。
        /// </summary>
        public int getIPosByYxs(int iYArg, int iXArg, int iSArg)
        {
            // Checks each axis on its own, because an out-of-range x or s could still land inside
            // the array. For example, x equal to the width would alias the first pixel of the next
            // row.
            if (iYArg < 0 || this.m_iPxHei <= iYArg || iXArg < 0 || this.m_iPxWid <= iXArg || iSArg < 0 || this.m_iSmpPerPx <= iSArg)
            {
                // Out-of-range coordinates give 0, the index of the first sample, rather than an
                // error. Every coordinate getter and both setData overloads therefore read or
                // write sample 0 for them.
                return 0;
            }

            // Interleaved row-major index: the sample within the pixel, plus the pixel stride
            // times x, plus the row stride times y. With 3 samples per pixel and width 4 (row
            // stride 12), y 2, x 1, s 0 gives 0 + 3 + 24 = 27.
            int iPos = iSArg + this.m_iSmpPerPx * iXArg + this.m_iSmpWid * iYArg;
            // Once the axis checks pass, the largest index is (s-1) + smp*(wid-1) + smpWid*(hei-1)
            // = m_iSmpAll - 1. This check can therefore only trigger if the int products have
            // wrapped.
            if (iPos < 0 || this.m_iSmpAll <= iPos)
            {
                return 0;
            }

            return iPos;
        }

        /// <summary>メソッドdecodeData2Val。
        /// データコードを実数値にデコードする。
        /// </summary>
        public double decodeData2Val(double dDataArg)
        {
            // Linear decode: value = data * Rs + Ri. With Rs 0.5 and Ri 10, a code of 4 decodes to
            // 12.
            return dDataArg * this.m_dRs + this.m_dRi;
        }
        /// <summary>メソッドencodeVal2Data。
        /// 実数値をデータコードにエンコードする。
        /// </summary>
        public double encodeVal2Data(double dValArg)
        {
            // Inverse of decodeData2Val: (value - Ri) / Rs, so 12 with Rs 0.5 and Ri 10 gives back
            // 4. The result stays a double and is not rounded. With Rs 0, the double division
            // gives infinity or NaN instead of throwing.
            return (dValArg - this.m_dRi) / this.m_dRs;
        }

        /// <summary>メソッドsetData。
        /// 値を代入する。
        /// </summary>
        public void setData(long valArg, int iHeiArg, int iWidArg, int iSmpArg)
        {
            // Writes one sample, converted to the plane's element type. The index comes from
            // getIPosByYxs, so coordinates outside the plane write to index 0.
            int iPos = this.getIPosByYxs(iHeiArg, iWidArg, iSmpArg);

            switch (this.m_typData)
            {
                case Plane.TypData.ui8:
                    {
                      // Narrowing integer casts in the default unchecked context keep only the low
                      // bits: 300 stored as byte becomes 44, and -1 becomes 255.
                      this.m_aui8Data[iPos]= (byte)valArg;
                    }
                    break;
                case Plane.TypData.i8:
                    {
                      // For sbyte, 200 wraps to -56.
                      this.m_ai8Data[iPos] = (sbyte)valArg;
                    }
                    break;
                case Plane.TypData.ui16:
                    {
                      this.m_aui16Data[iPos] = (ushort)valArg;
                    }
                    break;
                case Plane.TypData.i16:
                    {
                      this.m_ai16Data[iPos] = (short)valArg;
                    }
                    break;
                case Plane.TypData.ui32:
                    {
                      this.m_aui32Data[iPos] = (uint)valArg;
                    }
                    break;
                case Plane.TypData.i32:
                    {
                      // For int, 4294967296 keeps its low 32 bits and stores as 0.
                      this.m_ai32Data[iPos] = (int)valArg;
                    }
                    break;
                case Plane.TypData.ui64:
                    {
                      // A negative long is reinterpreted as a large ulong: -1 becomes
                      // 18446744073709551615.
                      this.m_aui64Data[iPos] = (ulong)valArg;
                    }
                    break;
                case Plane.TypData.i64:
                    {
                      // Same type as the argument, so no conversion happens.
                      this.m_ai64Data[iPos] = valArg;
                    }
                    break;
                case Plane.TypData.f32:
                    {
                      // The implicit long-to-float conversion rounds magnitudes beyond 2^24, so
                      // 16777217 stores as 16777216.
                      this.m_af32Data[iPos] = valArg;
                    }
                    break;
                case Plane.TypData.d64:
                    {
                      // The long-to-double conversion is exact up to 2^53 and rounds above it.
                      this.m_ad64Data[iPos] = valArg;
                    }
                    break;
                // An element type outside the ten handled cases makes the call a no-op.
                default:
                    break;
            }
        }
        /// <summary>メソッドsetData。
        /// 値を代入する。
        /// </summary>
        public void setData(double valArg, int iHeiArg, int iWidArg, int iSmpArg)
        {
            // Same dispatch as the long overload, but the double-to-integer casts truncate toward
            // zero: 2.7 stores as 2 and -1.5 as -1. NaN or values outside the target range give an
            // unspecified result in unchecked code rather than an exception.
            int iPos = this.getIPosByYxs(iHeiArg, iWidArg, iSmpArg);
            
            switch (this.m_typData)
            {
                case Plane.TypData.ui8:
                    {
                        this.m_aui8Data[iPos] = (byte)valArg;
                    }
                    break;
                case Plane.TypData.i8:
                    {
                        this.m_ai8Data[iPos] = (sbyte)valArg;
                    }
                    break;
                case Plane.TypData.ui16:
                    {
                        this.m_aui16Data[iPos] = (ushort)valArg;
                    }
                    break;
                case Plane.TypData.i16:
                    {
                        this.m_ai16Data[iPos] = (short)valArg;
                    }
                    break;
                case Plane.TypData.ui32:
                    {
                        // A negative double cast to uint gives an unspecified value instead of
                        // wrapping the way a negative long does in the other overload.
                        this.m_aui32Data[iPos] = (uint)valArg;
                    }
                    break;
                case Plane.TypData.i32:
                    {
                        this.m_ai32Data[iPos] = (int)valArg;
                    }
                    break;
                case Plane.TypData.ui64:
                    {
                        this.m_aui64Data[iPos] = (ulong)valArg;
                    }
                    break;
                case Plane.TypData.i64:
                    {
                        this.m_ai64Data[iPos] = (long)valArg;
                    }
                    break;
                case Plane.TypData.f32:
                    {
                        // Double to float rounds to the nearest float and becomes infinity for
                        // magnitudes beyond float's range.
                        this.m_af32Data[iPos] = (float)valArg;
                    }
                    break;
                case Plane.TypData.d64:
                    {
                        // The cast is an identity, so the value is stored unchanged.
                        this.m_ad64Data[iPos] = (double)valArg;
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>メソッドgetData。
        /// <para>指定した位置のデータを取得する。
        /// Gets the data of a designated position.
        /// </para>
        /// </summary>
        public byte getUi8Data(int iYArg, int iXArg, int iSArg)
        {
            // Coordinate overload: resolves (y, x, s) to a flat index and forwards it to the index
            // overload. Every getter pair below follows this pattern.
            return this.getUi8Data(this.getIPosByYxs(iYArg, iXArg, iSArg));
        }
        /// <summary>メソッドgetUi8Data。
        /// インデックス指定でデータ取得を行う。
        /// </summary>
        public byte getUi8Data(int iPosArg)
        {
            // The index overloads do no bounds check of their own. An index past the array throws
            // IndexOutOfRangeException, while the coordinate overloads map bad coordinates to 0
            // beforehand.
            switch (this.m_typData)
            {
                case Plane.TypData.ui8:
                    {
                        return this.m_aui8Data[iPosArg];
                    }
                case Plane.TypData.i8:
                    {
                        // Sbyte to byte reinterprets the bits: -1 reads as 255.
                        return (byte)this.m_ai8Data[iPosArg];
                    }
                case Plane.TypData.ui16:
                    {
                        // Wider values keep only their low 8 bits: a ushort of 300 reads as 44.
                        return (byte)this.m_aui16Data[iPosArg];
                    }
                case Plane.TypData.i16:
                    {
                        return (byte)this.m_ai16Data[iPosArg];
                    }
                case Plane.TypData.ui32:
                    {
                        return (byte)this.m_aui32Data[iPosArg];
                    }
                case Plane.TypData.i32:
                    {
                        return (byte)this.m_ai32Data[iPosArg];
                    }
                case Plane.TypData.ui64:
                    {
                        return (byte)this.m_aui64Data[iPosArg];
                    }
                case Plane.TypData.i64:
                    {
                        return (byte)this.m_ai64Data[iPosArg];
                    }
                case Plane.TypData.f32:
                    {
                        // Floating values truncate toward zero first, so 3.9 reads as 3. Values
                        // outside the byte range give an unspecified result.
                        return (byte)this.m_af32Data[iPosArg];
                    }
                case Plane.TypData.d64:
                    {
                        return (byte)this.m_ad64Data[iPosArg];
                    }
                default:
                    break;
            }
            // Reached only for an element type outside the ten handled cases.
            return 0;
        }

        /// <summary>メソッドgetI8Data。
        /// インデックス指定でデータ取得を行う。
        /// </summary>
        public sbyte getI8Data(int iYArg, int iXArg, int iSArg)
        {
            // Same pattern as getUi8Data, converting to sbyte instead.
            return this.getI8Data(this.getIPosByYxs(iYArg, iXArg, iSArg));
        }
        /// <summary>メソッドgetI8Data。
        /// インデックス指定でデータ取得を行う。
        /// </summary>
        public sbyte getI8Data(int iPosArg)
        {
            switch (this.m_typData)
            {
                case Plane.TypData.ui8:
                    {
                        // Byte to sbyte reinterprets the bits: 200 reads as -56.
                        return (sbyte)this.m_aui8Data[iPosArg];
                    }
                case Plane.TypData.i8:
                    {
                        return this.m_ai8Data[iPosArg];
                    }
                case Plane.TypData.ui16:
                    {
                        // A ushort of 65535 keeps its low 8 bits and reads as -1.
                        return (sbyte)this.m_aui16Data[iPosArg];
                    }
                case Plane.TypData.i16:
                    {
                        return (sbyte)this.m_ai16Data[iPosArg];
                    }
                case Plane.TypData.ui32:
                    {
                        return (sbyte)this.m_aui32Data[iPosArg];
                    }
                case Plane.TypData.i32:
                    {
                        return (sbyte)this.m_ai32Data[iPosArg];
                    }
                case Plane.TypData.ui64:
                    {
                        return (sbyte)this.m_aui64Data[iPosArg];
                    }
                case Plane.TypData.i64:
                    {
                        return (sbyte)this.m_ai64Data[iPosArg];
                    }
                case Plane.TypData.f32:
                    {
                        return (sbyte)this.m_af32Data[iPosArg];
                    }
                case Plane.TypData.d64:
                    {
                        return (sbyte)this.m_ad64Data[iPosArg];
                    }
                default:
                    break;
            }
            return 0;
        }

        /// <summary>メソッドgetData。
        /// <para>指定した位置のデータを取得する。
        /// Gets the data of a designated position.
        /// </para>
        /// </summary>
        public ushort getUi16Data(int iYArg, int iXArg, int iSArg)
        {
            // Same pattern as the other coordinate overloads, returning ushort.
            return this.getUi16Data(this.getIPosByYxs(iYArg, iXArg, iSArg));
        }
        /// <summary>メソッドgetUi16Data。
        /// インデックス指定でデータ取得を行う。
        /// </summary>
        public ushort getUi16Data(int iPosArg)
        {
            switch (this.m_typData)
            {
                case Plane.TypData.ui8:
                    {
                        return this.m_aui8Data[iPosArg];
                    }
                case Plane.TypData.i8:
                    {
                        // Signed values are reinterpreted, not clamped: an sbyte -1 reads as
                        // 65535.
                        return (ushort)this.m_ai8Data[iPosArg];
                    }
                case Plane.TypData.ui16:
                    {
                        return (ushort)this.m_aui16Data[iPosArg];
                    }
                case Plane.TypData.i16:
                    {
                        // A short -2 reads as 65534.
                        return (ushort)this.m_ai16Data[iPosArg];
                    }
                case Plane.TypData.ui32:
                    {
                        // A uint 70000 keeps its low 16 bits and reads as 4464.
                        return (ushort)this.m_aui32Data[iPosArg];
                    }
                case Plane.TypData.i32:
                    {
                        return (ushort)this.m_ai32Data[iPosArg];
                    }
                case Plane.TypData.ui64:
                    {
                        return (ushort)this.m_aui64Data[iPosArg];
                    }
                case Plane.TypData.i64:
                    {
                        return (ushort)this.m_ai64Data[iPosArg];
                    }
                case Plane.TypData.f32:
                    {
                        return (ushort)this.m_af32Data[iPosArg];
                    }
                case Plane.TypData.d64:
                    {
                        return (ushort)this.m_ad64Data[iPosArg];
                    }
                default:
                    break;
            }
            return 0;
        }

        /// <summary>メソッドgetI16Data。
        /// インデックス指定でデータ取得を行う。
        /// </summary>
        public short getI16Data(int iYArg, int iXArg, int iSArg)
        {
            // Same pattern as the other coordinate overloads, returning short.
            return this.getI16Data(this.getIPosByYxs(iYArg, iXArg, iSArg));
        }
        /// <summary>メソッドgetI16Data。
        /// インデックス指定でデータ取得を行う。
        /// </summary>
        public short getI16Data(int iPosArg)
        {
            switch (this.m_typData)
            {
                case Plane.TypData.ui8:
                    {
                        // Byte and sbyte widen exactly through implicit conversions, so no cast is
                        // written.
                        return this.m_aui8Data[iPosArg];
                    }
                case Plane.TypData.i8:
                    {
                        return this.m_ai8Data[iPosArg];
                    }
                case Plane.TypData.ui16:
                    {
                        // A ushort 40000 wraps to -25536.
                        return (short)this.m_aui16Data[iPosArg];
                    }
                case Plane.TypData.i16:
                    {
                        return this.m_ai16Data[iPosArg];
                    }
                case Plane.TypData.ui32:
                    {
                        return (short)this.m_aui32Data[iPosArg];
                    }
                case Plane.TypData.i32:
                    {
                        return (short)this.m_ai32Data[iPosArg];
                    }
                case Plane.TypData.ui64:
                    {
                        return (short)this.m_aui64Data[iPosArg];
                    }
                case Plane.TypData.i64:
                    {
                        return (short)this.m_ai64Data[iPosArg];
                    }
                case Plane.TypData.f32:
                    {
                        return (short)this.m_af32Data[iPosArg];
                    }
                case Plane.TypData.d64:
                    {
                        return (short)this.m_ad64Data[iPosArg];
                    }
                default:
                    break;
            }
            return 0;
        }

        /// <summary>メソッドgetData。
        /// <para>指定した位置のデータを取得する。
        /// Gets the data of a designated position.
        /// </para>
        /// </summary>
        public uint getUi32Data(int iYArg, int iXArg, int iSArg)
        {
            // Same pattern as the other coordinate overloads, returning uint.
            return this.getUi32Data(this.getIPosByYxs(iYArg, iXArg, iSArg));
        }
        /// <summary>メソッドgetUi32Data。
        /// インデックス指定でデータ取得を行う。
        /// </summary>
        public uint getUi32Data(int iPosArg)
        {
            switch (this.m_typData)
            {
                case Plane.TypData.ui8:
                    {
                        // Unsigned types up to 32 bits widen exactly.
                        return this.m_aui8Data[iPosArg];
                    }
                case Plane.TypData.i8:
                    {
                        // Signed values sign-extend and are then reinterpreted: an sbyte -1 reads
                        // as 4294967295.
                        return (uint)this.m_ai8Data[iPosArg];
                    }
                case Plane.TypData.ui16:
                    {
                        return this.m_aui16Data[iPosArg];
                    }
                case Plane.TypData.i16:
                    {
                        return (uint)this.m_ai16Data[iPosArg];
                    }
                case Plane.TypData.ui32:
                    {
                        return this.m_aui32Data[iPosArg];
                    }
                case Plane.TypData.i32:
                    {
                        return (uint)this.m_ai32Data[iPosArg];
                    }
                case Plane.TypData.ui64:
                    {
                        // A ulong keeps only its low 32 bits.
                        return (uint)this.m_aui64Data[iPosArg];
                    }
                case Plane.TypData.i64:
                    {
                        return (uint)this.m_ai64Data[iPosArg];
                    }
                case Plane.TypData.f32:
                    {
                        return (uint)this.m_af32Data[iPosArg];
                    }
                case Plane.TypData.d64:
                    {
                        return (uint)this.m_ad64Data[iPosArg];
                    }
                default:
                    break;
            }
            return 0;
        }

        /// <summary>メソッドgetI32Data。
        /// インデックス指定でデータ取得を行う。
        /// </summary>
        public int getI32Data(int iYArg, int iXArg, int iSArg)
        {
            // Same pattern as the other coordinate overloads, returning int.
            return this.getI32Data(this.getIPosByYxs(iYArg, iXArg, iSArg));
        }
        /// <summary>メソッドgetI32Data。
        /// インデックス指定でデータ取得を行う。
        /// </summary>
        public int getI32Data(int iPosArg)
        {
            switch (this.m_typData)
            {
                // Types up to 16 bits and i32 itself fit an int exactly.
                case Plane.TypData.ui8:
                    {
                        return this.m_aui8Data[iPosArg];
                    }
                case Plane.TypData.i8:
                    {
                        return this.m_ai8Data[iPosArg];
                    }
                case Plane.TypData.ui16:
                    {
                        return this.m_aui16Data[iPosArg];
                    }
                case Plane.TypData.i16:
                    {
                        return this.m_ai16Data[iPosArg];
                    }
                case Plane.TypData.ui32:
                    {
                        // A uint above int.MaxValue wraps negative: 3000000000 reads as
                        // -1294967296.
                        return (int)this.m_aui32Data[iPosArg];
                    }
                case Plane.TypData.i32:
                    {
                        return this.m_ai32Data[iPosArg];
                    }
                case Plane.TypData.ui64:
                    {
                        return (int)this.m_aui64Data[iPosArg];
                    }
                case Plane.TypData.i64:
                    {
                        return (int)this.m_ai64Data[iPosArg];
                    }
                case Plane.TypData.f32:
                    {
                        // Truncation, not rounding: a float 2.9 reads as 2.
                        return (int)this.m_af32Data[iPosArg];
                    }
                case Plane.TypData.d64:
                    {
                        return (int)this.m_ad64Data[iPosArg];
                    }
                default:
                    break;
            }
            return 0;
        }

        /// <summary>メソッドgetData。
        /// <para>指定した位置のデータを取得する。
        /// Gets the data of a designated position.
        /// </para>
        /// </summary>
        public ulong getUi64Data(int iYArg, int iXArg, int iSArg)
        {
            // Same pattern as the other coordinate overloads, returning ulong.
            return this.getUi64Data(this.getIPosByYxs(iYArg, iXArg, iSArg));
        }
        /// <summary>メソッドgetUi64Data。
        /// インデックス指定でデータ取得を行う。
        /// </summary>
        public ulong getUi64Data(int iPosArg)
        {
            switch (this.m_typData)
            {
                case Plane.TypData.ui8:
                    {
                        return this.m_aui8Data[iPosArg];
                    }
                case Plane.TypData.i8:
                    {
                        // An sbyte -1 reads as 18446744073709551615 after sign extension.
                        return (ulong)this.m_ai8Data[iPosArg];
                    }
                case Plane.TypData.ui16:
                    {
                        return this.m_aui16Data[iPosArg];
                    }
                case Plane.TypData.i16:
                    {
                        return (ulong)this.m_ai16Data[iPosArg];
                    }
                case Plane.TypData.ui32:
                    {
                        return this.m_aui32Data[iPosArg];
                    }
                case Plane.TypData.i32:
                    {
                        return (ulong)this.m_ai32Data[iPosArg];
                    }
                case Plane.TypData.ui64:
                    {
                        return this.m_aui64Data[iPosArg];
                    }
                case Plane.TypData.i64:
                    {
                        return (ulong)this.m_ai64Data[iPosArg];
                    }
                case Plane.TypData.f32:
                    {
                        // A negative float cast to ulong gives an unspecified result in unchecked
                        // code.
                        return (ulong)this.m_af32Data[iPosArg];
                    }
                case Plane.TypData.d64:
                    {
                        return (ulong)this.m_ad64Data[iPosArg];
                    }
                default:
                    break;
            }
            return 0;
        }

        /// <summary>メソッドgetI64Data。
        /// インデックス指定でデータ取得を行う。
        /// </summary>
        public long getI64Data(int iYArg, int iXArg, int iSArg)
        {
            // Same pattern as the other coordinate overloads, returning long.
            return this.getI64Data(this.getIPosByYxs(iYArg, iXArg, iSArg));
        }
        /// <summary>メソッドgetI64Data。
        /// インデックス指定でデータ取得を行う。
        /// </summary>
        public long getI64Data(int iPosArg)
        {
            switch (this.m_typData)
            {
                case Plane.TypData.ui8:
                    {
                        return this.m_aui8Data[iPosArg];
                    }
                case Plane.TypData.i8:
                    {
                        return this.m_ai8Data[iPosArg];
                    }
                case Plane.TypData.ui16:
                    {
                        return this.m_aui16Data[iPosArg];
                    }
                case Plane.TypData.i16:
                    {
                        return this.m_ai16Data[iPosArg];
                    }
                case Plane.TypData.ui32:
                    {
                        return this.m_aui32Data[iPosArg];
                    }
                case Plane.TypData.i32:
                    {
                        return this.m_ai32Data[iPosArg];
                    }
                case Plane.TypData.ui64:
                    {
                        // A ulong above long.MaxValue wraps negative: 18446744073709551615 reads
                        // as -1.
                        return (long)this.m_aui64Data[iPosArg];
                    }
                case Plane.TypData.i64:
                    {
                        return this.m_ai64Data[iPosArg];
                    }
                case Plane.TypData.f32:
                    {
                        // Fractions truncate toward zero: -2.5 reads as -2.
                        return (long)this.m_af32Data[iPosArg];
                    }
                case Plane.TypData.d64:
                    {
                        return (long)this.m_ad64Data[iPosArg];
                    }
                default:
                    break;
            }
            return 0;
        }

        /// <summary>メソッドgetF32Data。
        /// インデックス指定でデータ取得を行う。
        /// </summary>
        public float getF32Data(int iYArg, int iXArg, int iSArg)
        {
            // Same pattern as the other coordinate overloads, returning float.
            return this.getF32Data(this.getIPosByYxs(iYArg, iXArg, iSArg));
        }
        /// <summary>メソッドgetF32Data。
        /// インデックス指定でデータ取得を行う。
        /// </summary>
        public float getF32Data(int iPosArg)
        {
            switch (this.m_typData)
            {
                case Plane.TypData.ui8:
                    {
                        // Integer types up to 16 bits convert to float exactly.
                        return this.m_aui8Data[iPosArg];
                    }
                case Plane.TypData.i8:
                    {
                        return this.m_ai8Data[iPosArg];
                    }
                case Plane.TypData.ui16:
                    {
                        return this.m_aui16Data[iPosArg];
                    }
                case Plane.TypData.i16:
                    {
                        return this.m_ai16Data[iPosArg];
                    }
                case Plane.TypData.ui32:
                    {
                        // 32-bit and 64-bit integers beyond 2^24 lose precision: 16777217 reads as
                        // 16777216.
                        return (float)this.m_aui32Data[iPosArg];
                    }
                case Plane.TypData.i32:
                    {
                        return this.m_ai32Data[iPosArg];
                    }
                case Plane.TypData.ui64:
                    {
                        return (float)this.m_aui64Data[iPosArg];
                    }
                case Plane.TypData.i64:
                    {
                        return this.m_ai64Data[iPosArg];
                    }
                case Plane.TypData.f32:
                    {
                        return (float)this.m_af32Data[iPosArg];
                    }
                case Plane.TypData.d64:
                    {
                        // Double narrows to float by rounding, and magnitudes beyond float's range
                        // become infinity.
                        return (float)this.m_ad64Data[iPosArg];
                    }
                default:
                    break;
            }
            return 0;
        }

        /// <summary>メソッドgetD64Data。
        /// インデックス指定でデータ取得を行う。
        /// </summary>
        public double getD64Data(int iYArg, int iXArg, int iSArg)
        {
            // Same pattern as the other coordinate overloads, returning double, the widest result
            // type here.
            return this.getD64Data(this.getIPosByYxs(iYArg, iXArg, iSArg));
        }
        /// <summary>メソッドgetD64Data。
        /// インデックス指定でデータ取得を行う。
        /// </summary>
        public double getD64Data(int iPosArg)
        {
            switch (this.m_typData)
            {
                // Integers of 32 bits or fewer and floats convert to double exactly.
                case Plane.TypData.ui8:
                    {
                        return this.m_aui8Data[iPosArg];
                    }
                case Plane.TypData.i8:
                    {
                        return this.m_ai8Data[iPosArg];
                    }
                case Plane.TypData.ui16:
                    {
                        return this.m_aui16Data[iPosArg];
                    }
                case Plane.TypData.i16:
                    {
                        return this.m_ai16Data[iPosArg];
                    }
                case Plane.TypData.ui32:
                    {
                        return this.m_aui32Data[iPosArg];
                    }
                case Plane.TypData.i32:
                    {
                        return this.m_ai32Data[iPosArg];
                    }
                case Plane.TypData.ui64:
                    {
                        // Ulong and long values beyond 2^53 round to the nearest double.
                        return this.m_aui64Data[iPosArg];
                    }
                case Plane.TypData.i64:
                    {
                        return this.m_ai64Data[iPosArg];
                    }
                case Plane.TypData.f32:
                    {
                        return this.m_af32Data[iPosArg];
                    }
                case Plane.TypData.d64:
                    {
                        return (double)this.m_ad64Data[iPosArg];
                    }
                default:
                    break;
            }
            // Fallback for an element type outside the handled cases.
            return 0;
        }

        /// <summary>メソッドgetDataMaxMin。
        /// データの最大と最小を取得する。
        /// </summary>
        public void getDataMaxMin(out double dDataMaxOut, out double dDataMinOut)
        {
            // Finds the extremes of the live array as raw data codes, not decoded values. To get
            // real values, apply decodeData2Val to each; a negative Rs swaps which one is larger.
            // For example, with Rs -1 and Ri 0, codes 10 and 2 decode to -10 and -2.
            switch (this.m_typData)
            {
                case Plane.TypData.ui8:
                    {
                        // The locals start at 0 only to satisfy definite assignment; the out
                        // arguments overwrite them.
                        byte ui8Max = 0;
                        byte ui8Min = 0;
                        // The full array is passed, not a range limited to m_iSmpAll, so a longer
                        // caller buffer passes its elements past the plane too. The typed results
                        // widen to double on return.
                        misc.Share.calcMaxMinInArray(this.m_aui8Data, out ui8Max, out ui8Min);
                        dDataMaxOut = ui8Max;
                        dDataMinOut = ui8Min;
                    }
                    break;
                case Plane.TypData.i8:
                    {
                        sbyte i8Max = 0;
                        sbyte i8Min = 0;
                        misc.Share.calcMaxMinInArray(this.m_ai8Data, out i8Max, out i8Min);
                        dDataMaxOut = i8Max;
                        dDataMinOut = i8Min;
                    }
                    break;
                case Plane.TypData.ui16:
                    {
                        ushort ui16Max = 0;
                        ushort ui16Min = 0;
                        misc.Share.calcMaxMinInArray(this.m_aui16Data, out ui16Max, out ui16Min);
                        dDataMaxOut = ui16Max;
                        dDataMinOut = ui16Min;
                    }
                    break;
                case Plane.TypData.i16:
                    {
                        short i16Max = 0;
                        short i16Min = 0;
                        misc.Share.calcMaxMinInArray(this.m_ai16Data, out i16Max, out i16Min);
                        dDataMaxOut = i16Max;
                        dDataMinOut = i16Min;
                    }
                    break;
                case Plane.TypData.ui32:
                    {
                        uint ui32Max = 0;
                        uint ui32Min = 0;
                        misc.Share.calcMaxMinInArray(this.m_aui32Data, out ui32Max, out ui32Min);
                        dDataMaxOut = ui32Max;
                        dDataMinOut = ui32Min;
                    }
                    break;
                case Plane.TypData.i32:
                    {
                        int i32Max = 0;
                        int i32Min = 0;
                        misc.Share.calcMaxMinInArray(this.m_ai32Data, out i32Max, out i32Min);
                        dDataMaxOut = i32Max;
                        dDataMinOut = i32Min;
                    }
                    break;
                case Plane.TypData.ui64:
                    {
                        ulong ui64Max = 0;
                        ulong ui64Min = 0;
                        misc.Share.calcMaxMinInArray(this.m_aui64Data, out ui64Max, out ui64Min);
                        // Ulong and long extremes above 2^53 round when widened to double.
                        dDataMaxOut = ui64Max;
                        dDataMinOut = ui64Min;
                    }
                    break;
                case Plane.TypData.i64:
                    {
                        long i64Max = 0;
                        long i64Min = 0;
                        misc.Share.calcMaxMinInArray(this.m_ai64Data, out i64Max, out i64Min);
                        dDataMaxOut = i64Max;
                        dDataMinOut = i64Min;
                    }
                    break;
                case Plane.TypData.f32:
                    {
                        float f32Max = 0;
                        float f32Min = 0;
                        misc.Share.calcMaxMinInArray(this.m_af32Data, out f32Max, out f32Min);
                        // Float extremes widen to double exactly.
                        dDataMaxOut = f32Max;
                        dDataMinOut = f32Min;
                    }
                    break;
                case Plane.TypData.d64:
                    {
                        double d64Max = 0;
                        double d64Min = 0;
                        misc.Share.calcMaxMinInArray(this.m_ad64Data, out d64Max, out d64Min);
                        dDataMaxOut = d64Max;
                        dDataMinOut = d64Min;
                    }
                    break;
                // An unhandled type reports max double.MinValue and min double.MaxValue, an
                // inverted pair that callers can recognise because max is below min.
                default:
                    {
                        dDataMaxOut = double.MinValue;
                        dDataMinOut = double.MaxValue;
                    }
                    break;
            }
        }
    }
}
