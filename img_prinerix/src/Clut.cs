/*
 * Wraps a color array as a lookup table and shares one 256-entry gray ramp among all callers.
 */
using System.Drawing;

namespace img_prinerix {
/// <summary>カラールックアップテーブル．256色以下なら8bitインデックス，それより多ければ24bitで描画される</summary>
public class Clut {
	/// <summary>
	/// Built once when the type is initialized, so every caller gets the same array instance; entry
	/// i is (i,i,i), e.g. index 128 is mid gray.
	/// </summary>
	private static Color[] sm_acol8Gray = calcAcol8Gray();
	private Color[] m_aCol;

	public Clut(Color[] aColArg) {
		// Only the reference is stored, so later changes the caller makes to the array show
		// through aCol.
		m_aCol = aColArg;
	}

	/// <summary>256階調のグレイ．参照で比べられるので常に同じ配列</summary>
	public static Color[] acol8Gray { get { return sm_acol8Gray; } }
	public Color[] aCol { get { return m_aCol; } }

	private static Color[] calcAcol8Gray() {
		Color[] aCol = new Color[256];
		for (int i = 0; i < aCol.Length; i++) aCol[i] = Color.FromArgb(i, i, i);
		return aCol;
	}
} // class Clut
} // namespace img_prinerix
