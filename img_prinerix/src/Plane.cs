/*
 * Implements image operations on Plane sample grids. It compares size or the Rs/Ri pair across
 * several planes, spins and mirrors a plane into a new one, zeroes a rectangle, applies a 3x3
 * adaptive sharpen, and runs average, sharpen, median, dilate and erode over a window spanning x,
 * y and a stack of planes. The stack filters share one pattern: checkSameRiRs decides whether each
 * value is first mapped through its own plane's v * Rs + Ri (the result is then signed with Rs 1
 * and Ri 0), and each output sample gathers an edge-clamped window from every non-null plane
 * before writing through setData. The bitmap methods resolve a palette and gamma table, then
 * calcBmpFromPlaneBuf reads the plane's buffered data through a ConvBufPl2Gray set up with the
 * Wlww argument and fills a 24bpp or 8bpp indexed GDI+ bitmap in spun and mirrored order.
 */
using System;
using System.Collections.Generic;
using img_prinerix.Properties;

namespace img_prinerix
{
    /// <summary>
    /// Plane extension static 
    /// </summary>
    [Serializable]
    public partial 
        class Plane
    {
        // static RGBのオフセット 代替RGBでは適用されない
        static int[] sm_aiOffByRgb012 = { 0, 1, 2 };
        /// <summary>
        /// Reversed order, so color channel 0 reads the third sample of a pixel; the table below
        /// sends sample 0 to all three channels.
        /// </summary>
        static int[] sm_aiOffByRgb210 = { 2, 1, 0 };
        static int[] sm_aiOffByRgb000 = { 0, 0, 0 };

        public static bool isDllDlg = false;

        private string m_strError;

        // private fields
        private int m_iPxHei;
        private int m_iPxWid;
        private int m_iSmpPerPx;
        /// <summary>
        /// plSpinMirror uses this as the source row stride (position = m_iSmpPerPx * x + m_iSmpWid
        /// * y) and m_iSmpWid * m_iPxHei as the source sample count, so rows stay apart only when
        /// it is at least m_iSmpPerPx * m_iPxWid.
        /// </summary>
        private int m_iSmpWid; // x smp/line
        private int m_iSmpAll; // master smp count
        /// <summary>
        /// calcBmpFromPlaneBuf reads entries 0, 1 and 2 as the sample numbers for R, G and B, and
        /// returns null when the array has fewer than three entries.
        /// </summary>
        private int[] m_aiOffByRgb;
        private double m_dRs;
        /// <summary>
        /// The stack filters map a stored value v to v * Rs + Ri whenever the input planes disagree
        /// on this pair.
        /// </summary>
        private double m_dRi;
        // Ri0Rs1 true: Ri,Rs validate, false: Ri,Rs invalidate
        private bool m_isRi0Rs1;
        /// <summary>
        /// Selects which one of the typed arrays below holds the samples; plSpinMirror switches on
        /// it to pick the source and destination array.
        /// </summary>
        private TypData m_typData;
        /// <summary>
        /// One array per element type, indexed by m_iSmpPerPx * x + m_iSmpWid * y + sample in
        /// plSpinMirror.
        /// </summary>
        private sbyte[] m_ai8Img;
        private byte[] m_aui8Img;
        private Int16[] m_ai16Img;
        private UInt16[] m_aui16Img;
        private Int32[] m_ai32Img;
        private UInt32[] m_aui32Img;
        private Int64[] m_ai64Img;
        private UInt64[] m_aui64Img;
        private float[] m_af32Img;
        private double[] m_ad64Img;
        private Array m_arImg;
        // buffered image data
        private BufPlane m_bufPl;
        // キャッシュされているか否か。キャッシュされていれば
        // 画像データの書き込みが不可
        public bool isCached = false;
        // caches
        private Dictionary<int, System.Drawing.Bitmap> m_dicBmpByINoFv;
        private Dictionary<int, int> m_dicIVerByINoFv;
        // dlgSegmentにて使用する参考値
        private double m_dDataMax;
        private double m_dDataMin;

        //////////////////////////////////////////////////////////////////////
        // if not same size (width, height , samples per pixel) return true
        //////////////////////////////////////////////////////////////////////
        static public bool checkSameSize(Plane[] aplArg)
        {
            if (aplArg == null)
            {
                throw new ArgumentNullException("aplArg");
            }
            if (aplArg.Length <= 1) // 相違無と判断
            {
                return false;
            }
            bool isDiff = false;

            int iPxH = aplArg[0].iPxHei;
            int iPxW = aplArg[0].iPxWid;
            int iSmpPerPx = aplArg[0].m_iSmpPerPx;
            for (int iNo = 1; iNo < aplArg.Length; iNo++)
            {
                if (aplArg[iNo] == null) continue;

                if (iPxH != aplArg[iNo].iPxHei
                    || iPxW != aplArg[iNo].iPxWid
                    || iSmpPerPx != aplArg[iNo].m_iSmpPerPx)
                {
                    isDiff = true;
                    break;
                }
            }
            return isDiff;
        }
        /// <summary>
        /// 引数｛のPlane[]が全てRi,Rsが一致していればfalse、相違があればtrue｝を返す
        /// </summary>
        /// <param name="aplArg"></param>
        /// <returns>一つでも相違があればtrue</returns>
        static public bool checkSameRiRs(Plane[] aplArg)
        {
            if (aplArg == null)
            {
                throw new ArgumentNullException("aplArg");
            }
            if (aplArg.Length <= 1) // 相違無と判断
            {
                return false;
            }
            bool isDiff = false;

            double dRi = aplArg[0].dRI;
            double dRs = aplArg[0].dRS;
            for (int iNo = 1; iNo < aplArg.Length; iNo++)
            {
                if (aplArg[iNo] == null) continue;

                if (dRi != aplArg[iNo].dRI || dRs != aplArg[iNo].dRS)
                {
                    isDiff = true;
                    break;
                }
            }
            return isDiff;
        }
        //////////////////////////////////////////////////////////////////////
        // make spin&mirror slice
        //////////////////////////////////////////////////////////////////////
        public Plane plSpinMirror(int iSpinArg, bool isMirrorArg)
        {
            // 反転時座標面入れ替え
            bool isRot = ((iSpinArg % 2 == 0) ? false : true);
            // An odd spin swaps the axes. Despite its name, iHeiRes serves below as the result's
            // row length in pixels, since iChPos multiplies the destination row by it.
            int iHeiRes = isRot ? this.m_iPxHei : m_iPxWid;
            int iWidRes = isRot ? this.m_iPxWid : m_iPxHei;
           
            
            // The size is passed in the same order as in calcPlaneSharp2 (height, then width), so
            // with a rotation the result is m_iPxWid tall and m_iPxHei wide.
            Plane plRes = new Plane(this.typData, iWidRes, iHeiRes, 
                m_iSmpPerPx, dRS, dRI, aiOffbyRgb);
            int iMaPos = 0;
            int iChPos = 0;

            // Encodes the operation as spin * 2 + mirror, giving 0..7 for spins 0..3. Spin 1 with
            // mirror gives 3, a transpose. Spin 4 or more, or a negative spin, falls to the
            // default identity case.
            int iAct = iSpinArg * 2;
            if (isMirrorArg)
            {
                iAct++;
            }
            int iOrigX = 0;
            int iOrigY = 0;
            for (int y = 0; y < m_iPxHei; y++)
            {
                for (int x = 0; x < m_iPxWid; x++)
                {
                    // The loops walk source pixels; iOrigX and iOrigY are the destination
                    // coordinates. Example, case 2 with a 3 wide, 2 tall source: source (x 0, y 0)
                    // goes to destination column 0, row 2, in a result 2 wide and 3 tall.
                    switch (iAct)
                    {
                        case 1:
                             iOrigY = y;
                             iOrigX = m_iPxWid - x - 1;
                             break;
                        case 2:
                            iOrigY = m_iPxWid - x - 1;
                            iOrigX = y;
                            break;
                        case 3:
                            iOrigY = x;
                            iOrigX = y;
                            break;
                        case 4:
                            iOrigY = m_iPxHei - y - 1;
                            iOrigX = m_iPxWid - x - 1;
                            break;
                       case 5:
                            iOrigY = m_iPxHei - y - 1;
                            iOrigX =  x;
                            break;
                       case 6:
                            iOrigY = x;
                            iOrigX =  m_iPxHei - y - 1;
                            break;
                       case 7:
                            iOrigY = m_iPxWid - x - 1;
                            iOrigX =  m_iPxHei - y - 1;
                            break;
                        case 0:
                        default:
                            iOrigX = x;
                            iOrigY = y;
                            break;
                    }
                    // iMaPos indexes the source with its own stride; iChPos indexes the result,
                    // using iHeiRes as its row length.
                    iMaPos = m_iSmpPerPx * x
                        + m_iSmpWid * y;
                    iChPos = m_iSmpPerPx * iOrigX
                        + m_iSmpPerPx * iHeiRes * iOrigY;
                    // A position outside either buffer is skipped rather than written, so that
                    // result sample keeps whatever the constructor put there.
                    if (iMaPos < 0 || m_iSmpWid * m_iPxHei <= iMaPos)
                    {
                        continue;
                    }
                    if (iChPos < 0 
                        || m_iSmpPerPx * iHeiRes * iWidRes <= iChPos)
                    {
                        continue;
                    }

                    // Copies every sample of the pixel in the plane's own element type, so no
                    // value conversion or rounding happens.
                    for (int iSp = 0; iSp < m_iSmpPerPx; iSp++)
                    {
                        switch (m_typData)
                        {
                            case TypData.i8:
                                plRes.m_ai8Img[iChPos + iSp] = this.m_ai8Img[iMaPos + iSp];
                                break;
                            case TypData.ui8:
                                plRes.m_aui8Img[iChPos + iSp] = this.m_aui8Img[iMaPos + iSp];
                                break;
                            case TypData.i16:
                                plRes.m_ai16Img[iChPos + iSp] = this.m_ai16Img[iMaPos + iSp];
                                break;
                            case TypData.ui16:
                                plRes.m_aui16Img[iChPos + iSp] = this.m_aui16Img[iMaPos + iSp];
                                break;
                            case TypData.i32:
                                plRes.m_ai32Img[iChPos + iSp] = this.m_ai32Img[iMaPos + iSp];
                                break;
                            case TypData.ui32:
                                plRes.m_aui32Img[iChPos + iSp] = this.m_aui32Img[iMaPos + iSp];
                                break;
                            case TypData.i64:
                                plRes.m_ai64Img[iChPos + iSp] = this.m_ai64Img[iMaPos + iSp];
                                break;
                            case TypData.ui64:
                                plRes.m_aui64Img[iChPos + iSp] = this.m_aui64Img[iMaPos + iSp];
                                break;
                            case TypData.f32:
                                plRes.m_af32Img[iChPos + iSp] = this.m_af32Img[iMaPos + iSp];
                                break;
                            case TypData.d64:
                                plRes.m_ad64Img[iChPos + iSp] = this.m_ad64Img[iMaPos + iSp];
                                break;
                            // For any other TypData nothing is copied.
                            default:
                                break;
                        }
                    }
                }
            }
            return plRes;
        }
        /// <summary>
        /// Zeroes every sample inside the rectangle. The writes go to the plane returned by
        /// duplicate(), not to plArg. The rectangle is not clipped here; its coordinates reach
        /// setData as given.
        /// </summary>
        static public Plane calcMask(Plane plArg,  System.Drawing.Rectangle rectMaskArg)
        {
            if (plArg == null)
	        {
                throw new ArgumentNullException("sliceArg");
	        }

            Plane plRes = plArg.duplicate();
            for (int y = rectMaskArg.Top; y < rectMaskArg.Bottom; y++)
			{
                for (int x = rectMaskArg.Left; x < rectMaskArg.Right; x++)
                {
                    for (int smpNo = 0; smpNo < plArg.m_iSmpPerPx; smpNo++)
                    {
                        // Passes value first, then y, x and sample, the argument order every
                        // setData call in this class uses.
                        plRes.setData(0L, y, x, smpNo);
                    }
                }
			}
            return plRes;
        }
        /// <summary>
        /// Sharpens each sample against its 3x3 neighbourhood with a strength chosen from the
        /// spread of that neighbourhood, then scales it by dSharpArg. A null plane gives null.
        /// </summary>
        static public Plane calcPlaneSharp2(Plane plArg,  double dSharpArg)
        {
            if (plArg == null)
            {
                return null;
            }
            int iP = plArg.iPxHei;
            int iL = plArg.iPxWid;
            int sp = plArg.m_iSmpPerPx;
            

            // Reused for every sample and cleared before each, so each pass holds exactly nine
            // values.
            List<double> lsValue = new List<double>();
            double dValue = 0d;
            int iSX = 0;
            int iSY = 0;
            double dValueMax = 0d;
            double dValueMin = 0d;
            double dValueOrig = 0d;
            double dAve = 0d;
            double drate = 0d;
            // The result takes plArg's type, size, Rs, Ri and offsets; values are handed to
            // setData as doubles.
            Plane dstplane = new Plane(plArg.typData, iP, iL, sp, plArg.dRS, plArg.dRI, plArg.aiOffbyRgb);

            for (int y = 0; y < iP; y++)
            {
                for (int x = 0; x < iL; x++)
                {
                    for (int smp = 0; smp < sp; smp++)
                    {
                        lsValue.Clear();
                        dValueOrig = plArg.getD64Val(y, x, smp);
                        // Rows and columns beyond the edge are clamped to the nearest edge, so
                        // border pixels repeat in the window and the list always has nine entries.
                        for (int lp1 = y - 1; lp1 <= y + 1; lp1++)
                        {
                            iSY = lp1;
                            if (iSY < 0)
                            {
                                iSY = 0;
                            }
                            else if (iP <= iSY)
                            {
                                iSY = iP - 1;
                            }
                            for (int lp2 = x - 1; lp2 <= x + 1; lp2++)
                            {

                                iSX = lp2;
                                if (iSX < 0)
                                {
                                    iSX = 0;
                                }
                                else if (iL <= iSX)
                                {
                                    iSX = iL - 1;
                                }
                                dValue = plArg.getD64Val(iSY, iSX, smp);
                                lsValue.Add(dValue);
                            }
                        }
                        // Sorting makes index 0 the minimum and index 8 the maximum, which the
                        // spread measures below rely on.
                        lsValue.Sort();
                        // dValueMax is the largest spread of three consecutive sorted values.
                        // Example: 0, 10, ..., 80 gives spans of 20, so dValueMax is 20.
                        dValueMax = 0d;
                        for (int j = 0; j < lsValue.Count - 2; j++)
                        {
                            double tmp = lsValue[j + 2] - lsValue[j];
                            if (tmp > dValueMax)
                            {
                                dValueMax = tmp;
                            }
                        }
                        // The range without the lowest and highest value, sorted[7] - sorted[1];
                        // in the example above, 70 - 10 = 60.
                        dValueMin = lsValue[lsValue.Count - 2] - lsValue[1];
                        // A neighbourhood whose smallest value is below -1500 is left unsharpened
                        // (rate 0).
                        if (lsValue[0] < -1500)
                        {
                            drate = 0;
                        }
                        else if ((dValueMax < 1) || (dValueMin <= dValueMax))
                        {
                            drate = 0.3;
                        }
                        else
                        {
                            // With r = (dValueMin - dValueMax) / dValueMax the rate is (0.03 + r)
                            // / (0.1 + r). It rises from 0.3 toward 1 as r grows. Example: 60 and
                            // 20 give r = 2, rate = 2.03 / 2.1, about 0.967.
                            drate = (dValueMin - dValueMax) / dValueMax;
                            drate = (0.03 + drate) / (0.1 + drate);
                        }
                        // The mean of all nine window values, edge repeats included.
                        dAve = 0;
                        foreach (double dData in lsValue)
                        {
                            dAve += dData;
                        }
                        dAve = dAve / lsValue.Count;

                        // Pushes the value away from the window mean. Example: value 50, mean 40,
                        // rate 0.967, dSharpArg 1 gives about 59.7.
                        dstplane.setData(dValueOrig + (dValueOrig - dAve) * drate * dSharpArg, y, x, smp);
                    }
                }
            }
            return dstplane;
        }
        //////////////////////////////////////////////////////////////////////
        // calc 3D average
        //////////////////////////////////////////////////////////////////////
        /// <summary>
        /// if input is null, return null
        ///  calculate as signed 64bit integer
        /// </summary>
        /// <param name="aplArg"></param>
        /// <param name="iXDiffArg"></param>
        /// <param name="iYDiffArg"></param>
        /// <returns></returns>
        static public Plane calcCubeAve(Plane[] aplArg,
                    int iXDiffArg, int iYDiffArg)
        {
            // 入力チェック
            if (aplArg == null || aplArg.Length < 1)
            {
                return null;
            }
            // When any plane's Rs or Ri differs, each value is converted with its own plane's pair
            // before summing, and the result becomes signed with Rs 1 and Ri 0.
            bool isDiffRiRs = checkSameRiRs(aplArg);
            // The first plane supplies the result's size and format, so it must be non-null even
            // though later null planes are skipped.
            Plane plRes0 = aplArg[0];


            // ループ外で取りだした方が早いと判断
            double[] aDRi = new double[aplArg.Length];
            // Per-plane Rs and Ri are copied once into arrays indexed like aplArg; a null plane
            // leaves 0 in its slots, and its values are never read.
            for (int iNo = 0; iNo < aplArg.Length; iNo++)
            {
                if (aplArg[iNo] == null) continue;
                aDRi[iNo] = aplArg[iNo].dRI;
            }
            double[] aDRs = new double[aplArg.Length];
            for (int iNo = 0; iNo < aplArg.Length; iNo++)
            {
                if (aplArg[iNo] == null) continue;
                aDRs[iNo] = aplArg[iNo].dRS;
            }

            // 結果plane初期作成
            int iP = plRes0.iPxHei;
            int iL = plRes0.iPxWid;
            int sp = plRes0.m_iSmpPerPx;
            // With differing Rs/Ri the depth widens to 32 bits, or to 64 when the first plane is
            // deeper than 32.
            bool isSigned = isDiffRiRs ? true : plRes0.isSigned;
            int iDepth = isDiffRiRs ?
                (plRes0.iDepth <= 32 ? 32 : 64) : plRes0.iDepth;
            double dRS = isDiffRiRs ? 1.0 : plRes0.dRS;
            double dRI = isDiffRiRs ? 0.0 : plRes0.dRI;
            Plane plRes = new Plane(isSigned, iDepth, iP, iL, sp, dRS, dRI);
            
            int yy = 0;
            int xx = 0;
            for (int y = 0; y < iP; y++)
            {
                for (int x = 0; x < iL; x++)
                {
                    for (int smp = 0; smp < sp; smp++)
                    {
                        // Sums are kept in a long, and the window covers (2 * iYDiffArg + 1) * (2
                        // * iXDiffArg + 1) positions per plane. Example: radii 1 and 1 over three
                        // planes add 27 values.
                        long lAveVal = 0;
                        int iAveNum = 0;
                        // calc 3D area
                        for (int lp1 = y - iYDiffArg; lp1 <= y + iYDiffArg; lp1++)
                        {
                            // Edge clamping repeats border pixels, so they weigh more in averages
                            // near the edge.
                            yy = lp1;
                            if (yy < 0)
                            {
                                yy = 0;
                            }
                            else if (iP <= yy)
                            {
                                yy = iP - 1;
                            }
                            for (int lp2 = x - iXDiffArg; lp2 <= x + iXDiffArg; lp2++)
                            {
                                xx = lp2;
                                if (xx < 0)
                                {
                                    xx = 0;
                                }
                                else if (iL <= xx)
                                {
                                    xx = iL - 1;
                                }

                                for ( int i = 0; i < aplArg.Length; i++)
                                {
                                    if (aplArg[i] == null) continue;

                                    // Values are read as 64-bit integers, so a fractional stored
                                    // value is reduced to a whole number before it is added.
                                    long lValue = aplArg[i].getI64Val(yy, xx, smp);
                                    if (isDiffRiRs)
                                    {
                                        // The converted value is cast back to long, truncating
                                        // toward zero. Example: 7 with Rs 0.5 and Ri 0 adds 3.
                                        lValue = (long)(lValue * aDRs[i] + aDRi[i]);
                                    }
                                    lAveVal += lValue;
                                    iAveNum++;
                                }
                            }
                        }
                        // Integer division truncates toward zero. The radii are expected
                        // non-negative: a negative one leaves iAveNum at 0, and the long division
                        // throws DivideByZeroException.
                        plRes.setData(lAveVal / iAveNum, y, x, smp);
                    }
                }
            }
            return plRes;
        }
        //////////////////////////////////////////////////////////////////////
        // calc 3D sharping
        //////////////////////////////////////////////////////////////////////
        /// <summary>
        /// only signed
        /// </summary>
        /// <param name="plArg"></param>
        /// <param name="iXDiffArg"></param>
        /// <param name="iYDiffArg"></param>
        /// <returns></returns>
        static public Plane calcCubeSharp(Plane plArg, Plane[] aplArg,
                    int iXDiffArg, int iYDiffArg, double dSharpArg)
        {
            // 入力チェック
            if (aplArg == null || aplArg.Length < 1)
            {
                return null;
            }
            // Only aplArg is checked for differing Rs/Ri; plArg's own pair is not compared with
            // them.
            bool isDiffRiRs = checkSameRiRs(aplArg);
            // 対象となる画像ループ外で取りだしの方が早いと判断
            double[] aDRi = new double[aplArg.Length];
            for (int iNo = 0; iNo < aplArg.Length; iNo++)
            {
                if (aplArg[iNo] == null) continue;
                aDRi[iNo] = aplArg[iNo].dRI;
            }
            double[] aDRs = new double[aplArg.Length];
            for (int iNo = 0; iNo < aplArg.Length; iNo++)
            {
                if (aplArg[iNo] == null) continue;
                aDRs[iNo] = aplArg[iNo].dRS;
            }
                

            // plArg must be non-null. It supplies the result format and the centre value, while
            // aplArg supplies the window.
            int iP = plArg.iPxHei;
            int iL = plArg.iPxWid;
            int sp = plArg.m_iSmpPerPx;
            bool isSigned = isDiffRiRs ? true : plArg.isSigned;
            int iDepth = isDiffRiRs ? 
                (plArg.iDepth <= 32 ? 32 : 64) : plArg.iDepth;
            double dRS = isDiffRiRs ? 1.0 : plArg.dRS;
            double dRI = isDiffRiRs ? 0.0 : plArg.dRI;
            Plane plRes = new Plane(isSigned, iDepth, iP, iL, sp, dRS, dRI);
            double dValue = 0;
            double dAveVal = 0;
            long iAveNum = 0;
            double dSrcVal = 0;
            int yy = 0;
            int xx = 0;
            for (int y = 0; y < iP; y++)
            {
                for (int x = 0; x < iL; x++)
                {
                    for (int smp = 0; smp < sp; smp++)
                    {
                        dAveVal = 0;
                        iAveNum = 0;
                        // When conversion is on, the centre value uses plArg's Rs and Ri, so it is
                        // on the same scale as the converted window values.
                        dSrcVal = plArg.getD64Val(y,x,smp);
                        if (isDiffRiRs)
                        {
                            dSrcVal = dSrcVal * plArg.dRS + plArg.dRI;
                        }
                        for (int lp1 = y - iYDiffArg; lp1 <= y + iYDiffArg; lp1++)
                        {
                            yy = lp1;
                            if (yy < 0)
                            {
                                yy = 0;
                            }
                            else if (iP <= yy)
                            {
                                yy = iP - 1;
                            }
                            for (int lp2 = x - iXDiffArg; lp2 <= x + iXDiffArg; lp2++)
                            {
                                xx = lp2;
                                if (xx < 0)
                                {
                                    xx = 0;
                                }
                                else if (iL <= xx)
                                {
                                    xx = iL - 1;
                                }
                                for ( int i = 0; i < aplArg.Length; i++)
                                {
                                    if (aplArg[i] == null) continue;

                                    dValue = aplArg[i].getD64Val(yy, xx, smp);
                                    if (isDiffRiRs)
                                    {
                                        dValue = (double)dValue * aDRs[i] + aDRi[i];
                                    }
                                    dAveVal += dValue;
                                    iAveNum++;
                                }
                            }
                        }
                        // The result is the centre pushed away from the window mean. Example:
                        // centre 100, mean 90, dSharpArg 0.5 gives 105.
                        double dDiff = dSrcVal - (dAveVal / iAveNum);
                        // The cast to long truncates toward zero before setData, so 104.9 is
                        // stored as 104.
                        plRes.setData(       (long)(dSrcVal + dDiff * dSharpArg)
                            , y, x, smp);
                    }
                }
            }
            return plRes;
        }
        //////////////////////////////////////////////////////////////////////
        // calc 3D median
        //////////////////////////////////////////////////////////////////////
        /// <summary>
        /// 入力が null のときは null を返す
        /// </summary>
        /// <param name="aplArg"></param>
        /// <param name="iXDiffArg"></param>
        /// <param name="iYDiffArg"></param>
        /// <returns></returns>
        static public Plane calcCubeMed(Plane[] aplArg,
                    int iXDiffArg, int iYDiffArg)
        {
            // 入力チェック
            if (aplArg == null || aplArg.Length < 1)
            {
                return null;
            }
            // Same conversion rule and result format as calcCubeAve; the window values are
            // collected as doubles.
            bool isDiffRiRs = checkSameRiRs(aplArg);
            Plane plRes0 = aplArg[0];


            // 対象となる画像ループ外で取りだしの方が早いと判断
            double[] aDRi = new double[aplArg.Length];
            for (int iNo = 0; iNo < aplArg.Length; iNo++)
            {
                if (aplArg[iNo] == null) continue;
                aDRi[iNo] = aplArg[iNo].dRI;
            }
            double[] aDRs = new double[aplArg.Length];
            for (int iNo = 0; iNo < aplArg.Length; iNo++)
            {
                if (aplArg[iNo] == null) continue;
                aDRs[iNo] = aplArg[iNo].dRS;
            }

            // 結果plane初期作成
            int iP = plRes0.iPxHei;
            int iL = plRes0.iPxWid;
            int sp = plRes0.m_iSmpPerPx;
            bool isSigned = isDiffRiRs ? true : aplArg[0].isSigned;
            int iDepth = isDiffRiRs ?
                (aplArg[0].iDepth <= 32 ? 32 : 64) : aplArg[0].iDepth;
            double dRS = isDiffRiRs ? 1.0 : aplArg[0].dRS;
            double dRI = isDiffRiRs ? 0.0 : aplArg[0].dRI;
            Plane plRes = new Plane(isSigned, iDepth, iP, iL, sp, dRS, dRI);
            
            int yy = 0;
            int xx = 0;
            // Cleared for each output sample and holds every clamped window value from every
            // non-null plane.
            List<double>lsValue = new List<double>();
            int iSortedIndex;
            for (int y = 0; y < iP; y++)
            {
                for (int x = 0; x < iL; x++)
                {
                    for (int smp = 0; smp < sp; smp++)
                    {
                        lsValue.Clear();
                        // calc 2D 
                        for (int lp1 = y - iYDiffArg; lp1 <= y + iYDiffArg ; lp1++)
                        {
                            yy = lp1;
                            if (yy < 0)
                            {
                                yy = 0;
                            }
                            else if (iP <= yy)
                            {
                                yy = iP - 1;
                            }
                            for (int lp2 = x - iXDiffArg; lp2 <= x + iXDiffArg ; lp2++)
                            {
                                xx = lp2;
                                if (xx < 0)
                                {
                                    xx = 0;
                                }
                                else if (iL <= xx)
                                {
                                    xx = iL - 1;
                                }
                                for (int i = 0; i < aplArg.Length; i++)
                                {
                                    if (aplArg[i] == null) continue;

                                    double dValue = aplArg[i].getD64Val(yy, xx, smp);
                                    if (isDiffRiRs)
                                    {
                                        dValue = dValue * aDRs[i] + aDRi[i];
                                    }
                                    lsValue.Add(dValue);
                                }
                            }
                        }
                        // The index depends only on the count, so taking it before the sort is
                        // fine. Nine values give (8.9 / 2) = 4, the true middle. Ten values give
                        // 4, the lower of the two middle entries. An empty list gives 0, and the
                        // lookup then throws.
                        iSortedIndex = (int)((lsValue.Count - 0.1) / 2);
                        lsValue.Sort();
                        plRes.setData(lsValue[iSortedIndex], y, x, smp);
                    }
                }
            }
            return plRes;
        }
        //////////////////////////////////////////////////////////////////////
        // calc 3D dilate
        //////////////////////////////////////////////////////////////////////
        static public Plane calcCubeDilate(Plane[] aplArg,
                    int iXDiffArg, int iYDiffArg)
        {
            // 入力チェック
            if (aplArg == null || aplArg.Length < 1)
            {
                return null;
            }
            // Same conversion rule and result format as calcCubeAve; each output sample takes the
            // maximum of its window.
            bool isDiffRiRs = checkSameRiRs(aplArg);
            Plane plRes0 = aplArg[0]; 
            
            // 対象となる画像ループ外で取りだしの方が早いと判断
            double[] aDRi = new double[aplArg.Length];
            for (int iNo = 0; iNo < aplArg.Length; iNo++)
            {
                if (aplArg[iNo] == null) continue;
                aDRi[iNo] = aplArg[iNo].dRI;
            }
            double[] aDRs = new double[aplArg.Length];
            for (int iNo = 0; iNo < aplArg.Length; iNo++)
            {
                if (aplArg[iNo] == null) continue;
                aDRs[iNo] = aplArg[iNo].dRS;
            }

            // 結果plane初期作成
            int iP = plRes0.iPxHei;
            int iL = plRes0.iPxWid;
            int sp = plRes0.m_iSmpPerPx;
            bool isSigned = isDiffRiRs ? true : aplArg[0].isSigned;
            int iDepth = isDiffRiRs ?
                (aplArg[0].iDepth <= 32 ? 32 : 64) :aplArg[0].iDepth;
            double dRS = isDiffRiRs ? 1.0 : aplArg[0].dRS;
            double dRI = isDiffRiRs ? 0.0 : aplArg[0].dRI;
            Plane plRes = new Plane(isSigned, iDepth, iP, iL, sp, dRS, dRI);
            double dValue;

            int yy = 0;
            int xx = 0;
            for (int y = 0; y < iP; y++)
            {
                for (int x = 0; x < iL; x++)
                {
                    for (int smp = 0; smp < sp; smp++)
                    {
                        // The start value is double.MinValue, so an empty window (a negative
                        // radius) writes double.MinValue.
                        double dPointMax = double.MinValue;
                        // calc 3D area
                        for (int lp1 = y - iYDiffArg; lp1 <= y + iYDiffArg; lp1++)
                        {
                            yy = lp1;
                            if (yy < 0)
                            {
                                yy = 0;
                            }
                            else if (iP <= yy)
                            {
                                yy = iP - 1;
                            }
                            for (int lp2 = x - iXDiffArg; lp2 <= x + iXDiffArg; lp2++)
                            {
                                xx = lp2;
                                if (xx < 0)
                                {
                                    xx = 0;
                                }
                                else if (iL <= xx)
                                {
                                    xx = iL - 1;
                                }
                                for (int i = 0; i < aplArg.Length; i++)
                                {
                                    if (aplArg[i] == null) continue;

                                    dValue = aplArg[i].getD64Val(yy, xx, smp);
                                    if (isDiffRiRs)
                                    {
                                        dValue = dValue * aDRs[i] + aDRi[i];
                                    }
                                    // Keeps the larger of the two; equal values leave the maximum
                                    // unchanged.
                                    dPointMax = dPointMax < dValue ? dValue : dPointMax;
                                }
                            }
                        }
                        // The maximum goes to setData as a double, so any rounding or range limit
                        // of the result type applies there.
                        plRes.setData(dPointMax, y, x, smp);
                    }
                }
            }
            return plRes;
        }
        //////////////////////////////////////////////////////////////////////
        // calc 3D erode
        //////////////////////////////////////////////////////////////////////
        static public Plane calcCubeErode(Plane[] aplArg,
                    int iXDiffArg, int iYDiffArg)
        {
            // 入力チェック
            if (aplArg == null || aplArg.Length < 1)
            {
                return null;
            }
            // Same conversion rule and result format as calcCubeAve; each output sample takes the
            // minimum of its window.
            bool isDiffRiRs = checkSameRiRs(aplArg);
            Plane plRes0 = aplArg[0];


            // 対象となる画像ループ外で取りだしの方が早いと判断
            double[] aDRi = new double[aplArg.Length];
            for (int iNo = 0; iNo < aplArg.Length; iNo++)
            {
                if (aplArg[iNo] == null) continue;
                aDRi[iNo] = aplArg[iNo].dRI;
            }
            double[] aDRs = new double[aplArg.Length];
            for (int iNo = 0; iNo < aplArg.Length; iNo++)
            {
                if (aplArg[iNo] == null) continue;
                aDRs[iNo] = aplArg[iNo].dRS;
            }

            // 結果plane初期作成
            int iP = plRes0.iPxHei;
            int iL = plRes0.iPxWid;
            int sp = plRes0.m_iSmpPerPx;
            bool isSigned = isDiffRiRs ? true : aplArg[0].isSigned;
            int iDepth = isDiffRiRs ?
                (aplArg[0].iDepth <= 32 ? 32 : 64) : aplArg[0].iDepth;
            double dRS = isDiffRiRs ? 1.0 : aplArg[0].dRS;
            double dRI = isDiffRiRs ? 0.0 : aplArg[0].dRI;
            Plane plRes = new Plane(isSigned, iDepth, iP, iL, sp, dRS, dRI);
            double dValue;

            int yy = 0;
            int xx = 0;
            for (int y = 0; y < iP; y++)
            {
                for (int x = 0; x < iL; x++)
                {
                    for (int smp = 0; smp < sp; smp++)
                    {
                        // The start value is double.MaxValue, so an empty window writes
                        // double.MaxValue.
                        double dPointMin = double.MaxValue;
                        // calc 3D
                        for (int lp1 = y - iYDiffArg; lp1 <= y + iYDiffArg; lp1++)
                        {
                            yy = lp1;
                            if (yy < 0)
                            {
                                yy = 0;
                            }
                            else if (iP <= yy)
                            {
                                yy = iP - 1;
                            }
                            for (int lp2 = x - iXDiffArg; lp2 <= x + iXDiffArg; lp2++)
                            {
                                xx = lp2;
                                if (xx < 0)
                                {
                                    xx = 0;
                                }
                                else if (iL <= xx)
                                {
                                    xx = iL - 1;
                                }
                                for (int i = 0; i < aplArg.Length; i++)
                                {
                                    if (aplArg[i] == null) continue;

                                    dValue = aplArg[i].getD64Val(yy, xx, smp);
                                    if (isDiffRiRs)
                                    {
                                        dValue  = dValue * aDRs[i] + aDRi[i];
                                    }
                                    // Keeps the smaller of the two; this mirrors the maximum in
                                    // calcCubeDilate.
                                    dPointMin = dPointMin < dValue ? dPointMin : dValue;
                                }
                            }
                        }
                        plRes.setData(dPointMin, y, x, smp);
                    }
                }
            }
            return plRes;
        }
        //////////////////////////////////////////////////////////////////////
        // calc covert to Bitmap
        //////////////////////////////////////////////////////////////////////
        public static System.Drawing.Bitmap calcBmpFromPlane(Plane plArg,
            int iSpinArg, bool isMirrorArg, bool isInvArg,
            Wlww wlwwArg, out string strErrOut)
        {
            // マルチプレーンの時B<-G,G<-R寄せするルーチン共用のため
            System.Drawing.Color[] aCol = Clut.acol8Gray;
            // Passes Clut.acol8Gray itself, not a copy. calcBmpFromPlaneBuf compares the palette
            // by reference to this array, so a plane with three or more samples takes the 24bpp
            // color path.
            int[] aiGamma = Gamma.getStaAiGammaByIDep(aCol.Length);
            // The error text, if any, comes back through strErrOut and the return value is then
            // null.
            return calcBmpFromPlaneBuf(plArg,
                        iSpinArg, isMirrorArg , isInvArg, wlwwArg,
                        aCol, aiGamma, out strErrOut);
        }
        /// <summary>
        /// 四角のイメージを回転・反転して、新規ビットマップを作成し返す
        /// 本メソッドのみ使用する場合はこちらを使用
        /// plArg が null であるとき nullを返す
        /// </summary>
        /// <param name="plArg"></param>
        /// <param name="iSpinArg"></param>
        /// <param name="isMirrorArg"></param>
        /// <param name="isInvArg"></param>
        /// <param name="wlwwArg"></param>
        /// <param name="clutArg"></param>
        /// <param name="gammaArg"></param>
        /// <param name="strErrOut"></param>
        /// <returns></returns>
        public static System.Drawing.Bitmap calcBmpFromPlane(Plane plArg,
            int iSpinArg, bool isMirrorArg, bool isInvArg,
            Wlww wlwwArg, Clut clutArg, Gamma gammaArg
            , out string strErrOut)
        {
            // A null clut also passes the shared gray array itself, so it gets the same color path
            // as the overload without a palette.
            System.Drawing.Color[] aCol = clutArg == null ? Clut.acol8Gray : clutArg.aCol;
            // A null gamma becomes new Gamma(1d), and its table is sized for the palette length.
            Gamma gamma = gammaArg == null ? new Gamma(1d) : gammaArg;
            int[] aiGamma = gamma.getAiGammaByIDep(aCol.Length);

            return calcBmpFromPlaneBuf(plArg,
                         iSpinArg, isMirrorArg , isInvArg, wlwwArg,
                         aCol, aiGamma, out strErrOut);
        }
        private static System.Drawing.Bitmap calcBmpFromPlaneBuf(Plane plArg,
            int iSpinArg, bool isMirrorArg, bool isInvArg,
            Wlww wlwwArg, System.Drawing.Color[] aColPalArg, int[] aiGammaArg
            , out string strErrOut)
        {
            // Set first so every early return leaves strErrOut null; only a caught exception fills
            // it.
            strErrOut = null;
            if (plArg == null) return null;
            if (wlwwArg == null) throw new ArgumentNullException("wlwwArg");
            if (aColPalArg == null) throw new ArgumentNullException("aColPalArg");
            if (aiGammaArg == null) throw new ArgumentNullException("aiGammaArg");

            // pixel location
            if (!plArg.isUsingBuf) return null;
            // A plane without buffered data, or with fewer than three RGB offsets, gives null
            // without an error text.
            if (plArg.m_aiOffByRgb.Length < 3) return null;
            int[] aiOffByRgb = plArg.m_aiOffByRgb;
            int iXWidth = plArg.iPxWid;
            int iYHeight = plArg.iPxHei;
            BufPlane bufPl = plArg.m_bufPl;

            // calc Convert
            ConvBufPl2Gray conv = new ConvBufPl2Gray(bufPl);
            // The converter is given the Wlww before use, and every gray level below comes from
            // it.
            conv.setWlww(wlwwArg);

            int iType = iSpinArg % 4 * 2;
            if (isMirrorArg)
            {
                iType++;
            }
            int iGrayInv = 0;
            ConvYx2PosBmp posBmp;

                int iCol = 0;
                int  iRow = 0;
                int iPos = 0;
                int iPx = 0;

            // Starts at 3 and is lowered only in the palette-over-256 branch, for planes with
            // fewer than three samples.
            int iColorChannelNum = 3; // RGB
            int iRgb = 0; // color plane num 0 1 2 + (a)

            System.Drawing.Color col;
            int iColor;
            int[] aiGammaByIDep = aiGammaArg;
            // infoに格納するBitmap
            System.Drawing.Bitmap bmp = null;
            // Each branch builds its bytes in a managed array, copies them to Scan0 in one
            // Marshal.Copy, and then shares the UnlockBits below.
            try
            {
                System.Drawing.Imaging.BitmapData bmpdt;

                // The branch is chosen in this order: three or more samples with the shared gray
                // palette goes to direct RGB, a palette over 256 entries goes to 24bpp through the
                // palette, and anything else goes to 8bpp indexed.
                if (3 <= plArg.m_iSmpPerPx && Clut.acol8Gray == aColPalArg)
                {
                    // An odd spin swaps width and height. Example: a 640x480 plane with spin 1
                    // gives a 480x640 bitmap.
                    bmp = new System.Drawing.Bitmap(
                        (iSpinArg % 2 == 0 ? iXWidth : iYHeight),
                        (iSpinArg % 2 == 0 ? iYHeight : iXWidth),
                        System.Drawing.Imaging.PixelFormat.Format24bppRgb);

                    bmpdt = 
                        bmp.LockBits(new System.Drawing.Rectangle(0,0,
                                bmp.Width, bmp.Height),
                        System.Drawing.Imaging.ImageLockMode.ReadWrite,
                        bmp.PixelFormat);

                    // Maps a source row and column to a byte offset in the spun and mirrored
                    // bitmap. The last argument is true for both 24bpp branches and false for the
                    // 8bpp one.
                    posBmp = new ConvYx2PosBmp(iXWidth, iYHeight,
                                          bmpdt.Stride, true);
                    posBmp.setSpinMirror(iSpinArg, isMirrorArg);

                    int iBmpWide = bmpdt.Stride;
                    int iBmpSiz = iBmpWide * bmp.Height;
                    IntPtr pScan0 = bmpdt. Scan0;
                    // Sized as Stride * Height so the single copy fills the whole locked area; row
                    // padding stays zero.
                    byte[] aui8 = new byte[iBmpSiz];

                    // Invert                   
                    iGrayInv = isInvArg ? 0xFFFF : 0x0000;

                    // 寄せ合わせ描画
                    for (iRow = 0; iRow < iYHeight; iRow++)
                    {
                        // The loops walk source pixels; placement comes from posBmp, so the writes
                        // do not follow the bitmap's own row order.
                        for (iCol = 0; iCol < iXWidth; iCol++)
                        {
                            iPos = posBmp.getIPosAtYx(iRow, iCol);

                            for (iRgb = 0; iRgb < iColorChannelNum; iRgb++)
                            {
                                // Each channel reads the sample named by the plane's RGB offsets,
                                // so a 210 table swaps red and blue.
                                iPx = (int)conv.getGrayAtYxs(
                                    iRow, iCol, aiOffByRgb[iRgb]);
                                // GDI+ 24bpp stores B, G, R, so channel 0 (red) goes to byte +2.
                                // XOR with 0xFFFF maps gray level g in 0..0xFFFF to 0xFFFF - g,
                                // for example 0x0010 to 0xFFEF, before the gamma lookup.
                                aui8[iPos + (2 - iRgb)] =
                                    (byte)(aiGammaByIDep[iPx ^ iGrayInv]);
                            }                           
                        }
                    }
                    // The bytes reach the bitmap only here; writes to aui8 after this point would
                    // not show.
                    System.Runtime.InteropServices.Marshal.Copy(
                        aui8, 0, pScan0, iBmpSiz);
                }
                else if (256 < aColPalArg.Length)
                {
                    // A palette over 256 entries cannot fit an indexed bitmap, so the color for
                    // each pixel is looked up here and written as 24bpp.
                    bmp = new System.Drawing.Bitmap(
                        (iSpinArg % 2 == 0 ? iXWidth : iYHeight),
                        (iSpinArg % 2 == 0 ? iYHeight : iXWidth),
                        System.Drawing.Imaging.PixelFormat.Format24bppRgb);

                    bmpdt =
                        bmp.LockBits(new System.Drawing.Rectangle(0, 0,
                                bmp.Width, bmp.Height),
                        System.Drawing.Imaging.ImageLockMode.ReadWrite,
                        bmp.PixelFormat);

                    posBmp = new ConvYx2PosBmp(iXWidth, iYHeight,
                                     bmpdt.Stride, true);
                    posBmp.setSpinMirror(iSpinArg, isMirrorArg);

                    int iBmpWide = bmpdt.Stride;
                    int iBmpSiz = iBmpWide * bmp.Height;
                    IntPtr pScan0 = bmpdt.Scan0;
                    byte[] aui8 = new byte[iBmpSiz];

                    // Invert                   
                    if (plArg.m_iSmpPerPx < 3)
                    {
                        // One- and two-sample planes average only the samples they have; a
                        // zero-sample plane takes the single-read path below.
                        iColorChannelNum = plArg.m_iSmpPerPx;
                    }
                    iGrayInv = isInvArg ? 0xFFFF : 0x0000;

                    // 寄せ合わせ描画
                    for (iRow = 0; iRow < iYHeight; iRow++)
                    {
                        for (iCol = 0; iCol < iXWidth; iCol++)
                        {
                            iPos = posBmp.getIPosAtYx(iRow, iCol);

                            // Zero channels reads sample 0 directly; this avoids dividing by iRgb
                            // when iRgb would be 0.
                            if (0 == iColorChannelNum)
                            {
                                iPx = (int)conv.getGrayAtYxs(
                                    iRow, iCol, 0);
                            }
                            else
                            {
                                iPx = 0;
                                for (iRgb = 0; iRgb < iColorChannelNum; iRgb++)
                                {
                                    iPx += (int)conv.getGrayAtYxs(
                                        iRow, iCol, aiOffByRgb[iRgb]);
                                }
                                // After the loop iRgb equals iColorChannelNum, so this is the
                                // channel mean. Example: 300, 600 and 900 give 600.
                                iPx /= iRgb;
                            }
                            // The gamma table output is used as a palette index, so its values
                            // must stay below the palette length.
                            iColor = (aiGammaByIDep[iPx ^ iGrayInv]);
                            col = aColPalArg[iColor];
                            aui8[iPos + 2] = col.R;
                            aui8[iPos + 1] = col.G;
                            aui8[iPos] = col.B;
                        }
                    }
                    System.Runtime.InteropServices.Marshal.Copy(
                        aui8, 0, pScan0, iBmpSiz);
                }
                else
                {
                    // Reached only with 256 or fewer palette entries, so the whole palette fits
                    // the 8bpp indexed palette.
                    bmp = new System.Drawing.Bitmap(
                        (iSpinArg % 2 == 0 ? iXWidth : iYHeight),
                        (iSpinArg % 2 == 0 ? iYHeight : iXWidth),
                        System.Drawing.Imaging.PixelFormat.Format8bppIndexed);

                    System.Drawing.Imaging.ColorPalette pal = bmp.Palette;
                    // The palette is assigned back because Bitmap.Palette returns a copy; editing
                    // its entries alone would not change the bitmap.
                    Array.Copy(aColPalArg, pal.Entries, aColPalArg.Length);
                    bmp.Palette = pal;

                    bmpdt =
                        bmp.LockBits(new System.Drawing.Rectangle(0, 0,
                                bmp.Width, bmp.Height),
                        System.Drawing.Imaging.ImageLockMode.ReadWrite,
                        bmp.PixelFormat);

                    // false marks one byte per pixel for the offsets it returns.
                    posBmp = new ConvYx2PosBmp(iXWidth, iYHeight,
                                          bmpdt.Stride, false);
                    posBmp.setSpinMirror(iSpinArg, isMirrorArg);

                    int iBmpWide = bmpdt.Stride;
                    int iBmpSiz = iBmpWide * bmp.Height;
                    IntPtr pScan0 = bmpdt.Scan0;
                    byte[] aui8 = new byte[iBmpSiz];

                    // Invert                   
                    iGrayInv = isInvArg ? 0xFFFF : 0x0000;
                    int iCntRgb = 0;
                    // 寄せ合わせ描画
                    for (iRow = 0; iRow < iYHeight; iRow++)
                    {
                        for (iCol = 0; iCol < iXWidth; iCol++)
                        {
                            iPos = posBmp.getIPosAtYx(iRow, iCol);
                           
                            iCntRgb = 0;	// 画素ごとに同じチャネルから
                            // iCntRgb is reset to 0 before this read, so every pixel reads the
                            // sample at aiOffByRgb[0].
                            iPx = (int)conv.getGrayAtYxs(iRow, iCol, aiOffByRgb[iCntRgb++%3]);
                            // The gamma value is stored as the palette index byte for this pixel.
                            aui8[iPos] = (byte)(aiGammaByIDep[iPx ^ iGrayInv]);


                        }
                    }

                    System.Runtime.InteropServices.Marshal.Copy(
                        aui8, 0, pScan0, iBmpSiz);
                }
                // Unlocks the bitmap for all three branches before it is returned.
                bmp.UnlockBits(bmpdt);

                return bmp;
            }
            catch (Exception ex)
            {
                // A partly built bitmap is disposed, so the caller gets either a complete bitmap
                // or null.
                if (bmp != null) bmp.Dispose();
                // The message joins the resource text, the exception message and the stack trace
                // with newlines.
                strErrOut = Plane_str.calcBmpFromPlane_Error + "\n"
                                + string.Format(Plane_str._EX_MSG, ex.Message) + "\n" + ex.StackTrace + "\n";
                return null;
            }
        }
        /// <summary>
        /// Takes the same arguments as calcBmpFromPlane and fills in the defaults the same way.
        /// </summary>
        public static System.Drawing.Bitmap calcBmpFromPlane4(Plane plArg,
            int iSpinArg, bool isMirrorArg, bool isInvArg,
            Wlww wlwwArg, Clut clutArg, Gamma gammaArg
            , out string strErrOut)
        {
            // A null clut means the shared gray array and a null gamma means new Gamma(1d),
            // matching calcBmpFromPlane.
            System.Drawing.Color[] aCol = clutArg == null ? Clut.acol8Gray : clutArg.aCol;
            Gamma gamma = gammaArg == null ? new Gamma(1d) : gammaArg;
            int[] aiGamma = gamma.getAiGammaByIDep(aCol.Length);

            // The palette and its gamma table are handed on together, the table sized for that
            // palette's length.
            return calcBmpFromPlane4Buf(plArg,
                         iSpinArg, isMirrorArg, isInvArg, wlwwArg,
                         aCol, aiGamma, out strErrOut);
        }
    }//end of plane class
}//end of namespace
