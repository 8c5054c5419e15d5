/*
 * Maps one sample of a BufPlane through a window to a gray value 0-65535. setWlww must run before
 * getGrayAtYxs, because it fills the bounds and slope that the conversion reads.
 */
namespace img_prinerix {
/// <summary>BufPlaneのサンプルをWL/WWで濃度0～65535に変換する．calcBmpFromPlanePartの変換と同じ計算</summary>
public class ConvBufPl2Gray {
	private BufPlane m_bufPl;
	private bool m_isReal;		// 実数で計算する型か
	private double m_dWwLow;	// 窓の下端(データの値)
	private double m_dWwHi;		// 窓の上端(データの値)
	private double m_dRatio256;	// 256倍した傾き

	public ConvBufPl2Gray(BufPlane bufPlArg) {
		m_bufPl = bufPlArg;
		Plane.TypData typ = bufPlArg.typData;
		// Float types and 32- and 64-bit integer types take the double path; only narrower types
		// use the long arithmetic.
		m_isReal = typ == Plane.TypData.f32 || typ == Plane.TypData.d64 || typ == Plane.TypData.i32
			|| typ == Plane.TypData.ui32 || typ == Plane.TypData.i64 || typ == Plane.TypData.ui64;
	}

	/// <summary>窓を設定する</summary>
	public void setWlww(Wlww wlwwArg) {
		// Turns window edges from displayed values into stored values by undoing dRi and dRs: WL
		// 40, WW 400, dRi -1024, dRs 1 gives low 864 and high 1264.
		m_dWwLow = ((wlwwArg.dWl * 2.0f - wlwwArg.dWw) / 2.0f - m_bufPl.dRi) / m_bufPl.dRs;
		m_dWwHi = ((wlwwArg.dWl * 2.0f + wlwwArg.dWw) / 2.0f - m_bufPl.dRi) / m_bufPl.dRs;
		// 0xffff00 is 65535*256, so this slope carries 8 fraction bits; WW 400 and dRs 1 give
		// 41942.4.
		m_dRatio256 = 0xffff00 * m_bufPl.dRs / wlwwArg.dWw;
	}

	/// <summary>(y,x)のサンプルsの濃度0～65535</summary>
	public long getGrayAtYxs(int iYArg, int iXArg, int iSArg) {
		long t64Out;
		if (m_isReal) {
			double dIn = m_bufPl.getD64Data(iYArg, iXArg, iSArg);
			if (dIn <= m_dWwLow) return 0;
			if (m_dWwHi <= dIn) return 65535;
			// Adding 128 before the shift rounds; input 1064 gives (200*41942.4+128)>>8 = 32768.
			t64Out = (long)((dIn - m_dWwLow) * m_dRatio256 + 128) >> 8;
		} else {
			long t64In = m_bufPl.getI64Data(iYArg, iXArg, iSArg);
			if (t64In <= (long)m_dWwLow) return 0;
			if ((long)m_dWwHi <= t64In) return 65535;
			t64Out = (((t64In - (long)m_dWwLow) * (long)m_dRatio256) + 0x80) >> 8;
		}
		// The clamp keeps rounding from stepping past either end.
		return t64Out < 0 ? 0 : (65535 < t64Out ? 65535 : t64Out);
	}
} // class ConvBufPl2Gray
} // namespace img_prinerix
