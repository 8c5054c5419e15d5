/*
 * Maps a pixel's (y, x) position to a byte offset in a bitmap buffer for one of eight
 * orientations, four quarter-turn rotations each with or without a mirror. setSpinMirror packs
 * both choices into one case number, which iSpin and isMirror decode. getIPosAtYx uses that case
 * with the stored width, height, stride and samples per pixel to pick the offset formula. Until
 * setSpinMirror is called the case is 0, the plain row-major layout.
 */
namespace img_prinerix {
    /// <summary>
    /// x軸を左に、y軸は上に進みます。18-12-10
    /// </summary>
    public class ConvYx2PosBmp {
        /// <summary>
        /// 変換のやり方。
        /// </summary>
        private int m_iCase;

        /// <summary>
        /// 横幅。座標計算用。
        /// </summary>
        private int  m_iWid;
        /// <summary>
        /// 縦高さ。座標計算用。
        /// </summary>
        private int  m_iHei;
        /// <summary>
        /// 行の大きさ。Posで、ｙによって、配列の大きさ、それによって0の場所が違い、変換が必要になります。
        /// ただし、byStrideではなく、Changedで確定した大きさになります。
        /// </summary>
        private int  m_iByStride;
        /// <summary>
        /// メモリに入っている要素は、ピクセルが持っている数が同じではないです。１色でも複数の色でも４バイト使います。それに対応させます。
        /// </summary>
        private int  m_iSmpPerPx;

        /// <summary>
        /// 初期化Constructor。
        /// </summary>
        public ConvYx2PosBmp(int iPxWidArg, int iPxHeiArg, int iByStrideArg, bool isRgb24Arg) {
            m_iWid = iPxWidArg;
            m_iHei = iPxHeiArg;
            m_iByStride = iByStrideArg;
            // RGB24 pixels take three samples each; any other format is treated as one sample per
            // pixel.
            m_iSmpPerPx = isRgb24Arg ? 3 : 1;
        }

        public void setSpinMirror(int iSpinArg, bool isMirrorArg) {
            // Case is spin times two plus one for mirror, so spin 3 with mirror gives 7; a
            // negative spin leaves a negative case, which lands in the default branch.
            m_iCase = (iSpinArg % 4)*2;
            if (isMirrorArg)  ++m_iCase;
        }

        /// <summary>
        /// spin=画像の回転。
        /// </summary>
        public int  iSpin{  get{  return  (m_iCase - (m_iCase % 2))/2;  }  }
        /// <summary>
        /// mirror=鏡像
        /// </summary>
        public bool isMirror  {  get{  return  0 < m_iCase % 2;  }  }

        /// <summary>
        /// 画像のスピンによる位置関係の計算。
        /// </summary>
        /// <param name="iYArg">変換する画像のｙ座標。BitMap、つまりｙが下から上。</param>
        /// <param name="iXArg">変換する画像のｘ座標。BitMap、つまりｘが右から左。</param>
        public int  getIPosAtYx(int  iYArg, int  iXArg) {
            // Example with width 4, height 3, stride 12 and RGB24: case 1 at y=1, x=0 gives 1*12 +
            // (4-0-1)*3 = 21, and case 2 at the same point gives (4-0-1)*12 + 1*3 = 39.
            switch (m_iCase) {
            case 1:  return  iYArg*m_iByStride + (m_iWid - iXArg - 1)*m_iSmpPerPx;
            // Cases 2, 3, 6 and 7 swap the axes, so x picks the row and y picks the column.
            case 2:  return  (m_iWid - iXArg - 1)*m_iByStride + iYArg*m_iSmpPerPx;
            case 3:  return  iXArg*m_iByStride + iYArg*m_iSmpPerPx;

            case 4:  return  (m_iHei - iYArg - 1)*m_iByStride + (m_iWid - iXArg - 1)*m_iSmpPerPx;
            case 5:  return  (m_iHei - iYArg - 1)*m_iByStride + iXArg*m_iSmpPerPx;
            case 6:  return  iXArg*m_iByStride + (m_iHei - iYArg - 1)*m_iSmpPerPx;
            case 7:  return  (m_iWid - iXArg - 1)*m_iByStride + (m_iHei - iYArg - 1)*m_iSmpPerPx;
            default:  return  iYArg*m_iByStride + iXArg*m_iSmpPerPx;
            }
        }
    }  // public class ConvYx2PosBmp {
}  // namespace img_prinerix {
