/*
 * Holds one plane of image samples in one of ten typed arrays, with m_typData recording which
 * array is live and m_arImg pointing at that same array. A BufPlane is built over the array
 * together with the geometry, the Rs/Ri scaling pair and the RGB offset table. Constructors either
 * adopt a caller's array or allocate a zeroed one, and each calls ini before building the BufPlane
 * from the m_ fields ini sets. duplicate, setDRsDRi and convToTyp change the storage or the
 * scaling, then rebuild the BufPlane so it matches. (y, x, sample) positions map into the flat
 * array, and the get…Val readers return any stored type cast to the requested one.
 */
using System;

using System.Drawing;

using buf_prinerix;

namespace img_prinerix
{
    public partial class Plane
    {
        /// <summary>
        /// Adopts the caller's UInt16 array by reference, not by copy, so writes made through
        /// either reference change the same samples. ini must run before BufPlane is created,
        /// because BufPlane is built from the m_ fields rather than from the arguments.
        /// </summary>
        public Plane(UInt16[] aui16Arg, int iHeiArg, int iWidArg, int iSmpArg, double dRsArg, double dRiArg, Int32[] aiOffByRgbArg)
        {
            m_aui16Img = aui16Arg;
            m_arImg = m_aui16Img;
            m_typData = TypData.ui16;
            ini(iHeiArg, iWidArg, iSmpArg, dRsArg, dRiArg, aiOffByRgbArg); 
            m_bufPl = new BufPlane(m_aui16Img, m_iPxHei, m_iPxWid, m_iSmpPerPx, m_dRs, m_dRi, m_aiOffByRgb);
        }

        /// <summary>
        /// Chooses the offset table from the sample count. With 3 or more samples per pixel it
        /// passes aiOffByRgb012; with fewer it passes aiOffByRgb000. For example, iSmpArg 4 selects
        /// aiOffByRgb012 and iSmpArg 1 selects aiOffByRgb000. The other short overloads below make
        /// the same choice.
        /// </summary>
        public Plane(Int32[] ai32Arg, int iHeiArg, int iWidArg, int iSmpArg, double dRsArg, double dRiArg) :
            this(ai32Arg, iHeiArg, iWidArg, iSmpArg, dRsArg, dRiArg, 3 <= iSmpArg ? aiOffByRgb012 : aiOffByRgb000) { }
        /// <summary>
        /// Adopts an Int32 array in the same way as the UInt16 constructor: it records i32 as the
        /// live type, runs ini, then wraps the array in a BufPlane.
        /// </summary>
        public Plane(Int32[] ai32Arg, int iHeiArg, int iWidArg, int iSmpArg, double dRsArg, double dRiArg, Int32[] aiOffByRgbArg)
        {
            m_ai32Img = ai32Arg;
            m_arImg = m_ai32Img;
            m_typData = TypData.i32;
            ini(iHeiArg, iWidArg, iSmpArg, dRsArg, dRiArg, aiOffByRgbArg); 
            m_bufPl = new BufPlane(m_ai32Img, m_iPxHei, m_iPxWid, m_iSmpPerPx, m_dRs, m_dRi, m_aiOffByRgb);
        }

        public Plane(UInt32[] aui32Arg, int iHeiArg, int iWidArg, int iSmpArg, double dRsArg, double dRiArg) :
            this(aui32Arg, iHeiArg, iWidArg, iSmpArg, dRsArg, dRiArg, 3 <= iSmpArg ? aiOffByRgb012 : aiOffByRgb000) { }
        /// <summary>
        /// Adopts a UInt32 array by reference and marks ui32 as the live type; the caller and this
        /// plane share the samples.
        /// </summary>
        public Plane(UInt32[] aui32Arg, int iHeiArg, int iWidArg, int iSmpArg, double dRsArg, double dRiArg, Int32[] aiOffByRgbArg)
        {
            m_aui32Img = aui32Arg;
            m_arImg = m_aui32Img;
            m_typData = TypData.ui32;
            ini(iHeiArg, iWidArg, iSmpArg, dRsArg, dRiArg, aiOffByRgbArg); 
            m_bufPl = new BufPlane(m_aui32Img, m_iPxHei, m_iPxWid, m_iSmpPerPx, m_dRs, m_dRi, m_aiOffByRgb);
        }

        public Plane(Int64[] ai64Arg, int iHeiArg, int iWidArg, int iSmpArg, double dRsArg, double dRiArg) :
            this(ai64Arg, iHeiArg, iWidArg, iSmpArg, dRsArg, dRiArg, 3 <= iSmpArg ? aiOffByRgb012 : aiOffByRgb000) { }
        /// <summary>
        /// Adopts an Int64 array by reference and marks i64 as the live type, with the same
        /// ini-then-BufPlane order.
        /// </summary>
        public Plane(Int64[] ai64Arg, int iHeiArg, int iWidArg, int iSmpArg, double dRsArg, double dRiArg, Int32[] aiOffByRgbArg)
        {
            m_ai64Img = ai64Arg;
            m_arImg = m_ai64Img;
            m_typData = TypData.i64;
            ini(iHeiArg, iWidArg, iSmpArg, dRsArg, dRiArg, aiOffByRgbArg); 
            m_bufPl = new BufPlane(m_ai64Img, m_iPxHei, m_iPxWid, m_iSmpPerPx, m_dRs, m_dRi, m_aiOffByRgb);
        }

        public Plane(UInt64[] aui64Arg, int iHeiArg, int iWidArg, int iSmpArg, double dRsArg, double dRiArg) :
            this(aui64Arg, iHeiArg, iWidArg, iSmpArg, dRsArg, dRiArg, 3 <= iSmpArg ? aiOffByRgb012 : aiOffByRgb000) { }
        /// <summary>
        /// Adopts a UInt64 array by reference and marks ui64 as the live type.
        /// </summary>
        public Plane(UInt64[] aui64Arg, int iHeiArg, int iWidArg, int iSmpArg, double dRsArg, double dRiArg, Int32[] aiOffByRgbArg)
        {
            m_aui64Img = aui64Arg;
            m_arImg = m_aui64Img;
            m_typData = TypData.ui64;
            ini(iHeiArg, iWidArg, iSmpArg, dRsArg, dRiArg, aiOffByRgbArg); 
            m_bufPl = new BufPlane(m_aui64Img, m_iPxHei, m_iPxWid, m_iSmpPerPx, m_dRs, m_dRi, m_aiOffByRgb);
        }

        public Plane(Single[] af32Arg, int iHeiArg, int iWidArg, int iSmpArg, double dRsArg, double dRiArg) :
            this(af32Arg, iHeiArg, iWidArg, iSmpArg, dRsArg, dRiArg, 3 <= iSmpArg ? aiOffByRgb012 : aiOffByRgb000) { }
        /// <summary>
        /// Adopts a Single array by reference and marks f32 as the live type.
        /// </summary>
        public Plane(Single[] af32Arg, int iHeiArg, int iWidArg, int iSmpArg, double dRsArg, double dRiArg, Int32[] aiOffByRgbArg)
        {
            m_af32Img = af32Arg;
            m_arImg = m_af32Img;
            m_typData = TypData.f32;
            ini(iHeiArg, iWidArg, iSmpArg, dRsArg, dRiArg, aiOffByRgbArg);
            m_bufPl = new BufPlane(m_af32Img, m_iPxHei, m_iPxWid, m_iSmpPerPx, m_dRs, m_dRi, m_aiOffByRgb);
        }

        public Plane(Double[] ad64Arg, int iHeiArg, int iWidArg, int iSmpArg, double dRsArg, double dRiArg) :
            this(ad64Arg, iHeiArg, iWidArg, iSmpArg, dRsArg, dRiArg, 3 <= iSmpArg ? aiOffByRgb012 : aiOffByRgb000) { }
        /// <summary>
        /// Adopts a Double array by reference and marks d64 as the live type.
        /// </summary>
        public Plane(Double[] ad64Arg, int iHeiArg, int iWidArg, int iSmpArg, double dRsArg, double dRiArg, Int32[] aiOffByRgbArg)
        {
            m_ad64Img = ad64Arg;
            m_arImg = m_ad64Img;
            m_typData = TypData.d64;
            ini(iHeiArg, iWidArg, iSmpArg, dRsArg, dRiArg, aiOffByRgbArg);
            m_bufPl = new BufPlane(m_ad64Img, m_iPxHei, m_iPxWid, m_iSmpPerPx, m_dRs, m_dRi, m_aiOffByRgb);
        }

        public Plane(bool isSignedArg, int iDepthArg, int iHeiArg, int iWidArg, int iSmpArg, double dRsArg, double dRiArg) :
            this(isSignedArg, iDepthArg, iHeiArg, iWidArg, iSmpArg, dRsArg, dRiArg, 3 <= iSmpArg ? aiOffByRgb012 : aiOffByRgb000) { }
        /// <summary>
        /// Allocates a new zero-filled array chosen by byte depth and sign. Depth 1 or less gives
        /// 8-bit, 2 gives 16-bit, 3 or 4 gives 32-bit, and anything above 4 gives 64-bit. For
        /// example, depth 3 unsigned yields UInt32 and depth 0 signed yields SByte. Only integer
        /// types come from this constructor; Single or Double planes need the TypData constructor.
        /// </summary>
        public Plane(bool isSignedArg, int iDepthArg, int iHeiArg, int iWidArg, int iSmpArg, double dRsArg, double dRiArg, Int32[] aiOffByRgbArg)
        {
            ini(iHeiArg, iWidArg, iSmpArg, dRsArg, dRiArg, aiOffByRgbArg);

            if (iDepthArg <= 1)
            {
                if (isSignedArg)
                {
                    m_ai8Img = new SByte[m_iSmpWid * m_iPxHei];
                    m_arImg = m_ai8Img;
                    m_typData = TypData.i8;
                    m_bufPl = new BufPlane(m_ai8Img, m_iPxHei, m_iPxWid, m_iSmpPerPx, m_dRs, m_dRi, m_aiOffByRgb);
                }
                else
                {
                    m_aui8Img = new Byte[m_iSmpAll];
                    m_arImg = m_aui8Img;
                    m_typData = TypData.ui8;
                    m_bufPl = new BufPlane(m_aui8Img, m_iPxHei, m_iPxWid, m_iSmpPerPx, m_dRs, m_dRi, m_aiOffByRgb);
                }
            }
            else if (iDepthArg <= 2)
            {
                if (isSignedArg)
                {
                    m_ai16Img = new Int16[m_iSmpAll];
                    m_arImg = m_ai16Img;
                    m_typData = TypData.i16;
                    m_bufPl = new BufPlane(m_ai16Img, m_iPxHei, m_iPxWid, m_iSmpPerPx, m_dRs, m_dRi, m_aiOffByRgb);
                }
                else
                {
                    m_aui16Img = new UInt16[m_iSmpAll];
                    m_arImg = m_aui16Img;
                    m_typData = TypData.ui16;
                    m_bufPl = new BufPlane(m_aui16Img, m_iPxHei, m_iPxWid, m_iSmpPerPx, m_dRs, m_dRi, m_aiOffByRgb);
                }
            }
            else if (iDepthArg <= 4)
            {
                if (isSignedArg)
                {
                    m_ai32Img = new Int32[m_iSmpAll];
                    m_arImg = m_ai32Img;
                    m_typData = TypData.i32;
                    m_bufPl = new BufPlane(m_ai32Img, m_iPxHei, m_iPxWid, m_iSmpPerPx, m_dRs, m_dRi, m_aiOffByRgb);
                }
                else
                {
                    m_aui32Img = new UInt32[m_iSmpAll];
                    m_arImg = m_aui32Img;
                    m_typData = TypData.ui32;
                    m_bufPl = new BufPlane(m_aui32Img, m_iPxHei, m_iPxWid, m_iSmpPerPx, m_dRs, m_dRi, m_aiOffByRgb);
                }
            }
            else
            {
                if (isSignedArg)
                {
                    m_ai64Img = new Int64[m_iSmpAll];
                    m_arImg = m_ai64Img;
                    m_typData = TypData.i64;
                    m_bufPl = new BufPlane(m_ai64Img, m_iPxHei, m_iPxWid, m_iSmpPerPx, m_dRs, m_dRi, m_aiOffByRgb);
                }
                else
                {
                    m_aui64Img = new UInt64[m_iSmpAll];
                    m_arImg = m_aui64Img;
                    m_typData = TypData.ui64;
                    m_bufPl = new BufPlane(m_aui64Img, m_iPxHei, m_iPxWid, m_iSmpPerPx, m_dRs, m_dRi, m_aiOffByRgb);
                }
            }
            isCached = false;
        }

        /// <summary>
        /// Allocates a zero-filled array of exactly the requested TypData, sized by m_iSmpAll from
        /// ini. A TypData outside the ten listed cases matches no branch. In that case m_typData is
        /// still set, but no array, m_arImg or BufPlane is assigned.
        /// </summary>
        public Plane(TypData typArg, int iHeiArg, int iWidArg, int iSmpArg, double dRsArg, double dRiArg, Int32[] aiOffByRgbArg)
        {
            m_typData = typArg;
            ini(iHeiArg, iWidArg, iSmpArg, dRsArg, dRiArg, aiOffByRgbArg); 
            switch (typArg)
            {
                case TypData.i8:
                    m_ai8Img = new SByte[m_iSmpAll];
                    m_arImg = m_ai8Img;
                    m_bufPl = new BufPlane(m_ai8Img, m_iPxHei, m_iPxWid, m_iSmpPerPx, m_dRs, m_dRi, m_aiOffByRgb);
                    break;
                case TypData.ui8:
                    m_aui8Img = new Byte[m_iSmpAll];
                    m_arImg = m_aui8Img;
                    m_bufPl = new BufPlane(m_aui8Img, m_iPxHei, m_iPxWid, m_iSmpPerPx, m_dRs, m_dRi, m_aiOffByRgb);
                    break;
                case TypData.i16:
                    m_ai16Img = new Int16[m_iSmpAll];
                    m_arImg = m_ai16Img;
                    m_bufPl = new BufPlane(m_ai16Img, m_iPxHei, m_iPxWid, m_iSmpPerPx, m_dRs, m_dRi, m_aiOffByRgb);
                    break;
                case TypData.ui16:
                    m_aui16Img = new UInt16[m_iSmpAll];
                    m_arImg = m_aui16Img;
                    m_bufPl = new BufPlane(m_aui16Img, m_iPxHei, m_iPxWid, m_iSmpPerPx, m_dRs, m_dRi, m_aiOffByRgb);
                    break;
                case TypData.i32:
                    m_ai32Img = new Int32[m_iSmpAll];
                    m_arImg = m_ai32Img;
                    m_bufPl = new BufPlane(m_ai32Img, m_iPxHei, m_iPxWid, m_iSmpPerPx, m_dRs, m_dRi, m_aiOffByRgb);
                    break;
                case TypData.ui32:
                    m_aui32Img = new UInt32[m_iSmpAll];
                    m_arImg = m_aui32Img;
                    m_bufPl = new BufPlane(m_aui32Img, m_iPxHei, m_iPxWid, m_iSmpPerPx, m_dRs, m_dRi, m_aiOffByRgb);
                    break;
                case TypData.i64:
                    m_ai64Img = new Int64[m_iSmpAll];
                    m_arImg = m_ai64Img;
                    m_bufPl = new BufPlane(m_ai64Img, m_iPxHei, m_iPxWid, m_iSmpPerPx, m_dRs, m_dRi, m_aiOffByRgb);
                    break;
                case TypData.ui64:
                    m_aui64Img = new UInt64[m_iSmpAll];
                    m_arImg = m_aui64Img;
                    m_bufPl = new BufPlane(m_aui64Img, m_iPxHei, m_iPxWid, m_iSmpPerPx, m_dRs, m_dRi, m_aiOffByRgb);
                    break;
                case TypData.f32:
                    m_af32Img = new Single[m_iSmpAll];
                    m_arImg = m_af32Img;
                    m_bufPl = new BufPlane(m_af32Img, m_iPxHei, m_iPxWid, m_iSmpPerPx, m_dRs, m_dRi, m_aiOffByRgb);
                    break;
                case TypData.d64:
                    m_ad64Img = new Double[m_iSmpAll];
                    m_arImg = m_ad64Img;
                    m_bufPl = new BufPlane(m_ad64Img, m_iPxHei, m_iPxWid, m_iSmpPerPx, m_dRs, m_dRi, m_aiOffByRgb);
                    break;
            }


        }

        /// <summary>
        /// Deep copy: geometry, scaling and type fields are copied by value. The offset table and
        /// every non-null typed array are cloned into new arrays, so the two planes share no sample
        /// storage. Each cloned array is assigned to m_arImg in list order, so if several are
        /// non-null the last one in this order wins.
        /// </summary>
        public Plane duplicate()
        {
            Plane retPl = new Plane();
            retPl.m_iPxHei = m_iPxHei;
            retPl.m_iPxWid = m_iPxWid;
            retPl.m_iSmpPerPx = m_iSmpPerPx;
            retPl.m_iSmpWid = m_iSmpWid;
            retPl.m_iSmpAll = m_iSmpAll;
            retPl.m_dRs = m_dRs;
            retPl.m_dRi = m_dRi;
            retPl.m_isRi0Rs1 = m_isRi0Rs1;
            retPl.m_typData = m_typData;

            if (null != m_aiOffByRgb)
            { retPl.m_aiOffByRgb = new Int32[m_aiOffByRgb.Length]; Array.Copy(m_aiOffByRgb, retPl.m_aiOffByRgb, m_aiOffByRgb.Length); }

            if (null != m_ai8Img)
            { retPl.m_ai8Img = new SByte[m_ai8Img.Length]; retPl.m_arImg = retPl.m_ai8Img; Array.Copy(m_ai8Img, retPl.m_ai8Img, m_ai8Img.Length); }

            if (null != m_aui8Img)
            { retPl.m_aui8Img = new Byte[m_aui8Img.Length]; retPl.m_arImg = retPl.m_aui8Img; Array.Copy(m_aui8Img, retPl.m_aui8Img, m_aui8Img.Length); }

            if (null != m_ai16Img)
            { retPl.m_ai16Img = new Int16[m_ai16Img.Length]; retPl.m_arImg = retPl.m_ai16Img; Array.Copy(m_ai16Img, retPl.m_ai16Img, m_ai16Img.Length); }

            if (null != m_aui16Img)
            { retPl.m_aui16Img = new UInt16[m_aui16Img.Length]; retPl.m_arImg = retPl.m_aui16Img; Array.Copy(m_aui16Img, retPl.m_aui16Img, m_aui16Img.Length); }

            if (null != m_ai32Img)
            { retPl.m_ai32Img = new Int32[m_ai32Img.Length]; retPl.m_arImg = retPl.m_ai32Img; Array.Copy(m_ai32Img, retPl.m_ai32Img, m_ai32Img.Length); }

            if (null != m_aui32Img)
            { retPl.m_aui32Img = new UInt32[m_aui32Img.Length]; retPl.m_arImg = retPl.m_aui32Img; Array.Copy(m_aui32Img, retPl.m_aui32Img, m_aui32Img.Length); }

            if (null != m_ai64Img)
            { retPl.m_ai64Img = new Int64[m_ai64Img.Length]; retPl.m_arImg = retPl.m_ai64Img; Array.Copy(m_ai64Img, retPl.m_ai64Img, m_ai64Img.Length); }

            if (null != m_aui64Img)
            { retPl.m_aui64Img = new UInt64[m_aui64Img.Length]; retPl.m_arImg = retPl.m_aui64Img; Array.Copy(m_aui64Img, retPl.m_aui64Img, m_aui64Img.Length); }

            if (null != m_af32Img)
            { retPl.m_af32Img = new Single[m_af32Img.Length]; retPl.m_arImg = retPl.m_af32Img; Array.Copy(m_af32Img, retPl.m_af32Img, m_af32Img.Length); }

            if (null != m_ad64Img)
            { retPl.m_ad64Img = new Double[m_ad64Img.Length]; retPl.m_arImg = retPl.m_ad64Img; Array.Copy(m_ad64Img, retPl.m_ad64Img, m_ad64Img.Length); }

            // The copy inherits the cached flag, but its min/max fields are reset rather than
            // copied.
            retPl.isCached = isCached;
            // The inverted extremes (max at Double.MinValue, min at Double.MaxValue) are chosen so
            // that any real sample compared against them replaces them.
            retPl.m_dDataMax = Double.MinValue;
            retPl.m_dDataMin = Double.MaxValue;

            // This rebuild runs even when the source had no BufPlane, so the copy uses a buffer
            // even if the original did not. The buffer is built over the copy's own arrays.
            retPl.renewBufPl();

            return retPl;
        }

        //
        // 今の画素配列と Rs/Ri でバッファを作り直す
        //
        private void renewBufPl()
        {
            // Picks the array that m_typData names. The other arrays are ignored even if they are
            // non-null. An unknown type leaves the previous m_bufPl in place.
            switch (m_typData)
            {
                case TypData.i8: m_bufPl = new BufPlane(m_ai8Img, m_iPxHei, m_iPxWid, m_iSmpPerPx, m_dRs, m_dRi, m_aiOffByRgb); break;
                case TypData.ui8: m_bufPl = new BufPlane(m_aui8Img, m_iPxHei, m_iPxWid, m_iSmpPerPx, m_dRs, m_dRi, m_aiOffByRgb); break;
                case TypData.i16: m_bufPl = new BufPlane(m_ai16Img, m_iPxHei, m_iPxWid, m_iSmpPerPx, m_dRs, m_dRi, m_aiOffByRgb); break;
                case TypData.ui16: m_bufPl = new BufPlane(m_aui16Img, m_iPxHei, m_iPxWid, m_iSmpPerPx, m_dRs, m_dRi, m_aiOffByRgb); break;
                case TypData.i32: m_bufPl = new BufPlane(m_ai32Img, m_iPxHei, m_iPxWid, m_iSmpPerPx, m_dRs, m_dRi, m_aiOffByRgb); break;
                case TypData.ui32: m_bufPl = new BufPlane(m_aui32Img, m_iPxHei, m_iPxWid, m_iSmpPerPx, m_dRs, m_dRi, m_aiOffByRgb); break;
                case TypData.i64: m_bufPl = new BufPlane(m_ai64Img, m_iPxHei, m_iPxWid, m_iSmpPerPx, m_dRs, m_dRi, m_aiOffByRgb); break;
                case TypData.ui64: m_bufPl = new BufPlane(m_aui64Img, m_iPxHei, m_iPxWid, m_iSmpPerPx, m_dRs, m_dRi, m_aiOffByRgb); break;
                case TypData.f32: m_bufPl = new BufPlane(m_af32Img, m_iPxHei, m_iPxWid, m_iSmpPerPx, m_dRs, m_dRi, m_aiOffByRgb); break;
                case TypData.d64: m_bufPl = new BufPlane(m_ad64Img, m_iPxHei, m_iPxWid, m_iSmpPerPx, m_dRs, m_dRi, m_aiOffByRgb); break;
            }
        }

        public TypData typData { get { return m_typData; } }
        /// <summary>
        /// Becomes true once any constructor, duplicate or renewBufPl has assigned a BufPlane.
        /// </summary>
        public bool isUsingBuf { get { return null != m_bufPl; } }

        public bool isSigned { get { return isSignedTyp(m_typData); } }

        /// <summary>
        /// Byte size of one sample from iDepByTyp; for example, f32 gives 4 and ui16 gives 2.
        /// </summary>
        public int iDepth { get { return iDepByTyp(m_typData); } }

        public int iSmpPerPx { get { return m_iSmpPerPx; } }
        public int iPxHei { get { return m_iPxHei; } }
        public int iPxWid { get { return m_iPxWid; } }
        /// <summary>
        /// Size takes width first, so this gives (m_iPxWid, m_iPxHei).
        /// </summary>
        public Size szImg { get { return new Size(m_iPxWid, m_iPxHei); } }

        public double dRS { get { return m_dRs; } }
        public double dRI { get { return m_dRi; } }


        /// <summary>
        /// True when the scaling is close enough to identity (Rs near 1, Ri near 0) that stored
        /// values can be read as real values.
        /// </summary>
        public bool isRI0RS1 { get { return m_isRi0Rs1; } }
        /// <summary>
        /// Returns false on success. When Rs is below 0.00001, including zero and any negative Rs,
        /// it returns early and keeps the old pair and flag. Values accepted here therefore never
        /// make getD64EncRiRs divide by less than 0.00001. For example, Rs 1.0005 with Ri 0.3 sets
        /// the identity flag; Rs 1.01 clears it.
        /// </summary>
        public bool setDRsDRi(double dRsArg, double dRiArg)
        {
            if (dRsArg < 0.00001) { return true; } // rs が小さい場合はエラーを返す
            m_dRs = dRsArg;
            m_dRi = dRiArg;
            m_isRi0Rs1 = 0.999 < m_dRs && m_dRs < 1.001 && -0.5 < m_dRi && m_dRi < 0.5;
            // The BufPlane received Rs and Ri as doubles when it was built, so it keeps the old
            // values until it is rebuilt.
            if (null != m_bufPl) { renewBufPl(); }
            return false;
        }

        /// <summary>
        /// Returns the stored table itself, not a copy. Changing its entries changes which sample
        /// iPosByYXRgb selects for each channel.
        /// </summary>
        public Int32[] aiOffbyRgb { get { return m_aiOffByRgb; } }

        //
        // 型から、値の型(Type)を得る
        //
        private static Type valTypeOfTyp(TypData typDataArg)
        {
            switch (typDataArg)
            {
                case TypData.ui8: return typeof(Byte);
                case TypData.i8: return typeof(SByte);
                case TypData.ui16: return typeof(UInt16);
                case TypData.i16: return typeof(Int16);
                case TypData.ui32: return typeof(UInt32);
                case TypData.i32: return typeof(Int32);
                case TypData.ui64: return typeof(UInt64);
                case TypData.i64: return typeof(Int64);
                case TypData.f32: return typeof(Single);
                case TypData.d64: return typeof(Double);
                default: return null;
            }
        }

        //
        // 有符号型かどうか
        //
        public static bool isSignedTyp(TypData typDataArg)
        {
            switch (typDataArg)
            {
                case TypData.ui8: return false;
                case TypData.i8: return true;
                case TypData.ui16: return false;
                case TypData.i16: return true;
                case TypData.ui32: return false;
                case TypData.i32: return true;
                case TypData.ui64: return false;
                case TypData.i64: return true;
                case TypData.f32: return true;
                case TypData.d64: return true;
                default: return false;
            }
        }

        //
        // 型から、画素あたりのバイト数(Depth)を得る
        //
        public static int iDepByTyp(TypData typArg)
        {
            switch (typArg)
            {
                case TypData.ui8: return 1;
                case TypData.i8: return 1;
                case TypData.ui16: return 2;
                case TypData.i16: return 2;
                case TypData.ui32: return 4;
                case TypData.i32: return 4;
                case TypData.ui64: return 8;
                case TypData.i64: return 8;
                case TypData.f32: return 4;
                case TypData.d64: return 8;
                default: return 1;
            }
        }

        //
        // 倍精度実数に変換して演算が必要かどうか
        //
        public static bool isCalcDouble(TypData typArg)
        {
            switch (typArg)
            {
                case TypData.ui8: return false;
                case TypData.i8: return false;
                case TypData.ui16: return false;
                case TypData.i16: return false;
                case TypData.ui32: return false;
                case TypData.i32: return false;
                default: return true;
        }
    }

        //
        // ステージでの値からDouble値に戻す
        //
        public static double getD64DecRiRs(double dRiArg, double dRsArg, double dValArg)
        {
            // R = val * Rs + Ri
            return dValArg * dRsArg + dRiArg;
        }
        /// <summary>
        /// Instance form that uses this plane's stored pair. Note that the static helper takes Ri
        /// before Rs.
        /// </summary>
        public double getD64DecRiRs(double dValArg) { return getD64DecRiRs(m_dRi, m_dRs, dValArg); }

        //
        // Double値からステージでの値に変換する
        //
        public static double getD64EncRiRs(double dRiArg, double dRsArg, double dValArg)
        {
            // R = val * Rs + Ri
            return (dValArg - dRiArg) / dRsArg;
        }
        public double getD64EncRiRs(double dValArg) { return getD64EncRiRs(m_dRi, m_dRs, dValArg); }

        //
        // 指定した型に変換する
        //
        public bool convToTyp(TypData typArg)
        {
            if (m_typData == typArg) { return false; }

            var typ = valTypeOfTyp(typArg);
            int iSmpAll = m_iSmpAll;
            switch (typArg)
            {
                case TypData.ui8:
                    m_aui8Img = new Byte[iSmpAll];
                    m_arImg = m_aui8Img;
                    for (int i = 0; i < iSmpAll; i++) { m_aui8Img[i] = getUi8Val(i); }
                    break;
                case TypData.i8:
                    m_ai8Img = new SByte[iSmpAll];
                    m_arImg = m_ai8Img;
                    for (int i = 0; i < iSmpAll; i++) { m_ai8Img[i] = getI8Val(i); }
                    break;
                case TypData.ui16:
                    m_aui16Img = new UInt16[iSmpAll];
                    m_arImg = m_aui16Img;
                    for (int i = 0; i < iSmpAll; i++) { m_aui16Img[i] = getUi16Val(i); }
                    break;
                case TypData.i16:
                    m_ai16Img = new Int16[iSmpAll];
                    m_arImg = m_ai16Img;
                    for (int i = 0; i < iSmpAll; i++) { m_ai16Img[i] = getI16Val(i); }
                    break;
                case TypData.ui32:
                    m_aui32Img = new UInt32[iSmpAll];
                    m_arImg = m_aui32Img;
                    for (int i = 0; i < iSmpAll; i++) { m_aui32Img[i] = getUi32Val(i); }
                    break;
                case TypData.i32:
                    m_ai32Img = new Int32[iSmpAll];
                    m_arImg = m_ai32Img;
                    for (int i = 0; i < iSmpAll; i++) { m_ai32Img[i] = getI32Val(i); }
                    break;
                case TypData.ui64:
                    m_aui64Img = new UInt64[iSmpAll];
                    m_arImg = m_aui64Img;
                    for (int i = 0; i < iSmpAll; i++) { m_aui64Img[i] = getUi64Val(i); }
                    break;
                case TypData.i64:
                    m_ai64Img = new Int64[iSmpAll];
                    m_arImg = m_ai64Img;
                    for (int i = 0; i < iSmpAll; i++) { m_ai64Img[i] = getI64Val(i); }
                    break;
                case TypData.f32:
                    m_af32Img = new Single[iSmpAll];
                    m_arImg = m_af32Img;
                    for (int i = 0; i < iSmpAll; i++) { m_af32Img[i] = getF32Val(i); }
                    break;
                case TypData.d64:
                    m_ad64Img = new Double[iSmpAll];
                    m_arImg = m_ad64Img;
                    for (int i = 0; i < iSmpAll; i++) { m_ad64Img[i] = getD64Val(i); }
                    break;
                default: break;
            }

            // m_typData changes only after the loop. Setting it earlier would make the get…Val
            // readers look at the new, empty array instead of the old data.
            m_typData = typArg;
            // Nulls every array except the new one, so duplicate and renewBufPl find only a single
            // live array. Then the BufPlane is rebuilt over the new array, but only if one
            // existed.
            if (m_typData != TypData.ui8) { m_aui8Img = null; }
            if (m_typData != TypData.i8) { m_ai8Img = null; }
            if (m_typData != TypData.ui16) { m_aui16Img = null; }
            if (m_typData != TypData.i16) { m_ai16Img = null; }
            if (m_typData != TypData.ui32) { m_aui32Img = null; }
            if (m_typData != TypData.i32) { m_ai32Img = null; }
            if (m_typData != TypData.ui64) { m_aui64Img = null; }
            if (m_typData != TypData.i64) { m_ai64Img = null; }
            if (m_typData != TypData.f32) { m_af32Img = null; }
            if (m_typData != TypData.d64) { m_ad64Img = null; }
            if (null != m_bufPl) { renewBufPl(); }

            return false;
        }

        //
        // Ydtの画素位置から画素配列の位置を得る
        // RGBで取得順が変わることに対処する
        //
        public int iPosByYXRgb(int iYArg, int iXArg, int iRGBArg)
        {
            if (iRGBArg < 0 || m_aiOffByRgb.Length <= iRGBArg)
            { throw new System.ArgumentOutOfRangeException("iRGBArg"); }

            int iOffSmp = m_aiOffByRgb[iRGBArg];
            if (iYArg < 0 || m_iPxHei <= iYArg || iXArg < 0 || m_iPxWid <= iXArg || iOffSmp < 0 || m_iSmpPerPx <= iOffSmp)
            { return 0; }

            // Samples are interleaved per pixel, and m_iSmpWid is the row stride in samples. For
            // example, offset 2 at y 1, x 4 with m_iSmpPerPx 3 and m_iSmpWid 30 gives 2 + 12 + 30
            // = 44.
            int iPosSmp = iOffSmp + m_iSmpPerPx * iXArg + m_iSmpWid * iYArg;
            // A last check against the total sample count also maps a computed position outside
            // the array to 0.
            if (iPosSmp < 0 || m_iSmpAll <= iPosSmp) { return 0; }
            return iPosSmp;
        }

        /// <summary>
        /// Same layout as iPosByYXRgb, but the sample index is used directly with no offset table.
        /// Every out-of-range input returns 0 rather than throwing.
        /// </summary>
        public int iPosByYXS(int iYArg, int iXArg, int iSArg)
        {
            if (iYArg < 0 || m_iPxHei <= iYArg || iXArg < 0 || m_iPxWid <= iXArg || iSArg < 0 || m_iSmpPerPx <= iSArg)
            { return 0; }

            int iPosSmp = iSArg + m_iSmpPerPx * iXArg + m_iSmpWid * iYArg;
            if (iPosSmp < 0 || m_iSmpAll <= iPosSmp) { return 0; }
            return iPosSmp;
        }

        //
        // バッファのデータを差し替え
        //
        public void setData(long dataArg, int iHeiArg, int iWidArg, int iSmpArg)
        {
            if (null == m_bufPl) { return; }
            m_bufPl.setData(dataArg, iHeiArg, iWidArg, iSmpArg);
            return;
        }

        /// <summary>
        /// Double-valued counterpart of the long overload, with the same no-buffer early return.
        /// </summary>
        public void setData(double dataArg, int iHeiArg, int iWidArg, int iSmpArg)
        {
            if (null == m_bufPl) { return; }
            m_bufPl.setData(dataArg, iHeiArg, iWidArg, iSmpArg);
            return;
        }

        //
        // 型を取得して変換するプロパティの本体
        //
        public Byte getUi8Val(int iYArg, int iXArg, int iSArg) { return getUi8Val(iPosByYXS(iYArg, iXArg, iSArg)); }
        /// <summary>
        /// Reads from the array that m_typData names and applies a C# explicit cast. For example,
        /// i16 -1 becomes 255 and f32 3.7 becomes 3. A position outside the live array throws
        /// IndexOutOfRangeException.
        /// </summary>
        public Byte getUi8Val(int iPosArg)
        {
            Byte retTyp;
            switch (m_typData)
            {
                case TypData.ui8: retTyp = (Byte)m_aui8Img[iPosArg]; break;
                case TypData.i8: retTyp = (Byte)m_ai8Img[iPosArg]; break;
                case TypData.ui16: retTyp = (Byte)m_aui16Img[iPosArg]; break;
                case TypData.i16: retTyp = (Byte)m_ai16Img[iPosArg]; break;
                case TypData.ui32: retTyp = (Byte)m_aui32Img[iPosArg]; break;
                case TypData.i32: retTyp = (Byte)m_ai32Img[iPosArg]; break;
                case TypData.ui64: retTyp = (Byte)m_aui64Img[iPosArg]; break;
                case TypData.i64: retTyp = (Byte)m_ai64Img[iPosArg]; break;
                case TypData.f32: retTyp = (Byte)m_af32Img[iPosArg]; break;
                case TypData.d64: retTyp = (Byte)m_ad64Img[iPosArg]; break;
                default: retTyp = 0; break;
            }
            return retTyp;
        }

        /// <summary>
        /// Coordinate form of the SByte reader, resolved through iPosByYXS.
        /// </summary>
        public SByte getI8Val(int iYArg, int iXArg, int iSArg) { return getI8Val(iPosByYXS(iYArg, iXArg, iSArg)); }
        /// <summary>
        /// Casts any stored type to SByte. For example, ui8 200 becomes -56, because the unchecked
        /// cast keeps the low 8 bits.
        /// </summary>
        public SByte getI8Val(int iPosArg)
        {
            SByte retTyp;
            switch (m_typData)
            {
                case TypData.ui8: retTyp = (SByte)m_aui8Img[iPosArg]; break;
                case TypData.i8: retTyp = (SByte)m_ai8Img[iPosArg]; break;
                case TypData.ui16: retTyp = (SByte)m_aui16Img[iPosArg]; break;
                case TypData.i16: retTyp = (SByte)m_ai16Img[iPosArg]; break;
                case TypData.ui32: retTyp = (SByte)m_aui32Img[iPosArg]; break;
                case TypData.i32: retTyp = (SByte)m_ai32Img[iPosArg]; break;
                case TypData.ui64: retTyp = (SByte)m_aui64Img[iPosArg]; break;
                case TypData.i64: retTyp = (SByte)m_ai64Img[iPosArg]; break;
                case TypData.f32: retTyp = (SByte)m_af32Img[iPosArg]; break;
                case TypData.d64: retTyp = (SByte)m_ad64Img[iPosArg]; break;
                default: retTyp = 0; break;
            }
            return retTyp;
        }

        /// <summary>
        /// Coordinate form of the UInt16 reader.
        /// </summary>
        public UInt16 getUi16Val(int iYArg, int iXArg, int iSArg) { return getUi16Val(iPosByYXS(iYArg, iXArg, iSArg)); }
        /// <summary>
        /// Casts to UInt16; a signed source sign-extends and then wraps. For example, i8 -1 becomes
        /// 65535.
        /// </summary>
        public UInt16 getUi16Val(int iPosArg)
        {
            UInt16 retTyp;
            switch (m_typData)
            {
                case TypData.ui8: retTyp = (UInt16)m_aui8Img[iPosArg]; break;
                case TypData.i8: retTyp = (UInt16)m_ai8Img[iPosArg]; break;
                case TypData.ui16: retTyp = (UInt16)m_aui16Img[iPosArg]; break;
                case TypData.i16: retTyp = (UInt16)m_ai16Img[iPosArg]; break;
                case TypData.ui32: retTyp = (UInt16)m_aui32Img[iPosArg]; break;
                case TypData.i32: retTyp = (UInt16)m_ai32Img[iPosArg]; break;
                case TypData.ui64: retTyp = (UInt16)m_aui64Img[iPosArg]; break;
                case TypData.i64: retTyp = (UInt16)m_ai64Img[iPosArg]; break;
                case TypData.f32: retTyp = (UInt16)m_af32Img[iPosArg]; break;
                case TypData.d64: retTyp = (UInt16)m_ad64Img[iPosArg]; break;
                default: retTyp = 0; break;
            }
            return retTyp;
        }

        /// <summary>
        /// Coordinate form of the Int16 reader.
        /// </summary>
        public Int16 getI16Val(int iYArg, int iXArg, int iSArg) { return getI16Val(iPosByYXS(iYArg, iXArg, iSArg)); }
        /// <summary>
        /// Casts to Int16. For example, ui16 40000 becomes 40000 - 65536 = -25536.
        /// </summary>
        public Int16 getI16Val(int iPosArg)
        {
            Int16 retTyp;
            switch (m_typData)
            {
                case TypData.ui8: retTyp = (Int16)m_aui8Img[iPosArg]; break;
                case TypData.i8: retTyp = (Int16)m_ai8Img[iPosArg]; break;
                case TypData.ui16: retTyp = (Int16)m_aui16Img[iPosArg]; break;
                case TypData.i16: retTyp = (Int16)m_ai16Img[iPosArg]; break;
                case TypData.ui32: retTyp = (Int16)m_aui32Img[iPosArg]; break;
                case TypData.i32: retTyp = (Int16)m_ai32Img[iPosArg]; break;
                case TypData.ui64: retTyp = (Int16)m_aui64Img[iPosArg]; break;
                case TypData.i64: retTyp = (Int16)m_ai64Img[iPosArg]; break;
                case TypData.f32: retTyp = (Int16)m_af32Img[iPosArg]; break;
                case TypData.d64: retTyp = (Int16)m_ad64Img[iPosArg]; break;
                default: retTyp = 0; break;
            }
            return retTyp;
        }

        /// <summary>
        /// Coordinate form of the UInt32 reader.
        /// </summary>
        public UInt32 getUi32Val(int iYArg, int iXArg, int iSArg) { return getUi32Val(iPosByYXS(iYArg, iXArg, iSArg)); }
        /// <summary>
        /// Casts to UInt32. For example, i32 -1 becomes 4294967295, and 64-bit sources keep only
        /// their low 32 bits.
        /// </summary>
        public UInt32 getUi32Val(int iPosArg)
        {
            UInt32 retTyp;
            switch (m_typData)
            {
                case TypData.ui8: retTyp = (UInt32)m_aui8Img[iPosArg]; break;
                case TypData.i8: retTyp = (UInt32)m_ai8Img[iPosArg]; break;
                case TypData.ui16: retTyp = (UInt32)m_aui16Img[iPosArg]; break;
                case TypData.i16: retTyp = (UInt32)m_ai16Img[iPosArg]; break;
                case TypData.ui32: retTyp = (UInt32)m_aui32Img[iPosArg]; break;
                case TypData.i32: retTyp = (UInt32)m_ai32Img[iPosArg]; break;
                case TypData.ui64: retTyp = (UInt32)m_aui64Img[iPosArg]; break;
                case TypData.i64: retTyp = (UInt32)m_ai64Img[iPosArg]; break;
                case TypData.f32: retTyp = (UInt32)m_af32Img[iPosArg]; break;
                case TypData.d64: retTyp = (UInt32)m_ad64Img[iPosArg]; break;
                default: retTyp = 0; break;
            }
            return retTyp;
        }

        /// <summary>
        /// Coordinate form of the Int32 reader. It resolves the position through iPosByYXS, so
        /// out-of-range coordinates read position 0.
        /// </summary>
        public Int32 getI32Val(int iYArg, int iXArg, int iSArg) { return getI32Val(iPosByYXS(iYArg, iXArg, iSArg)); }
    }
}
