/*
 * Builds 65536-entry tables that map gray 0-65535 to palette indices through a power curve, reads
 * the gamma value from a text file, and can draw that curve into a 32x32 icon file. loadFromFile
 * returns null with a message on failure, and makeIconFromFileGamma builds on it, reporting any
 * failure as true.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace img_prinerix {
/// <summary>ガンマ．濃度0～65535をパレットの番号に対応させる．.gammaファイルは「#」の注釈行の後にガンマ値が1行</summary>
public class Gamma {
	private double m_dGamma;

	public Gamma(double dGammaArg) {
		m_dGamma = dGammaArg;
	}

	/// <summary>濃度0～65535からパレットの番号0～iDepArg-1を引く表．出力 = 入力^(1/ガンマ)</summary>
	public int[] getAiGammaByIDep(int iDepArg) {
		int[] ai = new int[65536];
		for (int i = 0; i < ai.Length; i++) {
			// With gamma 2, iDep 256 and i 16384, (0.25)^(1/2)*255 is about 127.5, which rounds to
			// 128.
			ai[i] = (int)Math.Round(Math.Pow(i / 65535.0, 1.0 / m_dGamma) * (iDepArg - 1));
		}
		return ai;
	}

	/// <summary>ガンマ1の表</summary>
	public static int[] getStaAiGammaByIDep(int iDepArg) {
		return new Gamma(1.0).getAiGammaByIDep(iDepArg);
	}

	/// <summary>.gammaファイルから読む．失敗したらnullを返し，strMsgOutに理由</summary>
	public static Gamma loadFromFile(string strPathArg, out string strMsgOut) {
		strMsgOut = null;
		try {
			foreach (string strLine in File.ReadAllLines(strPathArg)) {
				double d;
				if (strLine.StartsWith("#") || strLine.Trim().Length < 1) continue;
				// The invariant culture makes a period the decimal point whatever the system
				// locale; zero and negative values are rejected.
				if (double.TryParse(strLine.Trim(), System.Globalization.NumberStyles.Float,
						System.Globalization.CultureInfo.InvariantCulture, out d) && 0 < d) {
					return new Gamma(d);
				}
				// Only the first data line is tried; anything unparsable there ends the search.
				break;
			}
			strMsgOut = "img_prinerix.Gamma.loadFromFile(): no gamma value in " + strPathArg;
		} catch (Exception ex) {
			strMsgOut = "img_prinerix.Gamma.loadFromFile(): " + ex.Message;
		}
		return null;
	}

	/// <summary>.gammaファイルの曲線を描いた32x32のアイコンを作る．失敗時はtrue</summary>
	public static bool makeIconFromFileGamma(string strPathGammaArg, string strPathIcoArg, Form frmArg) {
		string strMsg;
		Gamma gamma = loadFromFile(strPathGammaArg, out strMsg);
		// A load failure returns true and the message is dropped.
		if (gamma == null) return true;
		try {
			// Depth 32 makes each entry directly a row index 0-31.
			int[] ai = gamma.getAiGammaByIDep(32);
			using (Bitmap bmp = new Bitmap(32, 32))
			using (FileStream fs = new FileStream(strPathIcoArg, FileMode.Create)) {
				using (Graphics g = Graphics.FromImage(bmp)) g.Clear(Color.White);
				// x*65535/31 samples the table at 32 evenly spaced grays, 0 at x=0 and 65535 at
				// x=31; the row is flipped so higher output sits nearer the top.
				for (int x = 0; x < 32; x++) bmp.SetPixel(x, 31 - ai[x * 65535 / 31], Color.Black);
				using (Icon ico = Icon.FromHandle(bmp.GetHicon())) ico.Save(fs);
			}
			return false;
		} catch (Exception) {
			return true;
		}
	}
} // class Gamma
} // namespace img_prinerix
