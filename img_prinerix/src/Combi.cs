/*
 * Loads a display combination (spin, mirror, invert and window level/width) from a text file.
 * Comment and blank lines are skipped, and the first other line must hold exactly five
 * comma-separated fields. Any failure, including an I/O exception, yields null with a warning
 * message instead of throwing.
 */
using System;
using System.IO;

namespace img_prinerix {
/// <summary>表示設定の組み合わせ(回転，鏡像，反転，WL/WW)．.combiファイルは「#」の注釈行の後に「回転,鏡像,反転,WL,WW」が1行</summary>
public class Combi {
	private int m_iSpin;
	private bool m_isMirror;
	private bool m_isInv;
	private Wlww m_wlww;

	public int iSpin { get { return m_iSpin; } }
	public bool isMirror { get { return m_isMirror; } }
	public bool isInv { get { return m_isInv; } }
	public Wlww wlww { get { return m_wlww; } }

	/// <summary>.combiファイルから読む．失敗したらnullを返し，strMsgWrnOutに理由</summary>
	public static Combi loadFromFile(string strPathArg, out string strMsgWrnOut) {
		strMsgWrnOut = null;
		try {
			foreach (string strLine in File.ReadAllLines(strPathArg)) {
				if (strLine.StartsWith("#") || strLine.Trim().Length < 1) continue;
				string[] astr = strLine.Split(',');
				Combi cmb = new Combi();
				// TryParse writes straight into the new object's fields; mirror and invert must
				// read as True or False.
				if (astr.Length == 5 && int.TryParse(astr[0], out cmb.m_iSpin)
						&& bool.TryParse(astr[1].Trim(), out cmb.m_isMirror) && bool.TryParse(astr[2].Trim(), out cmb.m_isInv)) {
					// WL and WW are handed to Wlww rejoined as one "WL,WW" string.
					cmb.m_wlww = new Wlww(astr[3] + "," + astr[4]);
					return cmb;
				}
				// Only the first data line is tried; if it does not match, the loop ends and the
				// warning below is set.
				break;
			}
			strMsgWrnOut = "img_prinerix.Combi.loadFromFile(): no \"spin,mirror,invert,WL,WW\" line in " + strPathArg;
		} catch (Exception ex) {
			strMsgWrnOut = "img_prinerix.Combi.loadFromFile(): " + ex.Message;
		}
		return null;
	}
} // class Combi
} // namespace img_prinerix
