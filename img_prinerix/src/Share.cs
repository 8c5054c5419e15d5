/*
 * Small shared helpers: min and max over an array, reading a "name=value" file into a dictionary,
 * and starting an external program, optionally elevated, then waiting for its exit code. CastConv
 * reinterprets signed and unsigned arrays bit for bit and flips their top bits.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

namespace misc {
/// <summary>共通の小物</summary>
public static class Share {
	/// <summary>配列の最大値と最小値．空なら既定値</summary>
	public static void calcMaxMinInArray<T>(T[] aArg, out T tMaxOut, out T tMinOut) where T : IComparable<T> {
		// Both outputs start at the first element, or at default(T) for null or empty input, so an
		// empty int array reports max = min = 0.
		tMaxOut = tMinOut = (aArg == null || aArg.Length < 1) ? default(T) : aArg[0];
		if (aArg == null) return;
		// The first element compares equal to itself, so starting from it changes nothing.
		foreach (T t in aArg) {
			if (t.CompareTo(tMaxOut) > 0) tMaxOut = t;
			if (t.CompareTo(tMinOut) < 0) tMinOut = t;
		}
	}

	/// <summary>「名前=表示名」の行を読んで辞書にする．#で始まる行は注釈．ファイルが無ければnull</summary>
	public static Dictionary<string, string> getDic(string strPathArg) {
		if (!File.Exists(strPathArg)) return null;
		Dictionary<string, string> dic = new Dictionary<string, string>();
		foreach (string strLine in File.ReadAllLines(strPathArg)) {
			int iEq = strLine.IndexOf('=');
			// iEq < 1 drops lines with no '=' and lines that begin with '='; a later duplicate key
			// overwrites an earlier one.
			if (strLine.StartsWith("#") || iEq < 1) continue;
			dic[strLine.Substring(0, iEq).Trim()] = strLine.Substring(iEq + 1).Trim();
		}
		return dic;
	}

	/// <summary>補助プログラムを起動する．isRunAsArgなら管理者として．正常に終了したらtrue</summary>
	/// <param name="isWaitArg">終了を待つ</param>
	/// <param name="isHiddenArg">ウィンドウを出さない</param>
	public static bool RunElevated(string strPathExeArg, string strArgsArg, Form frmArg, bool isWaitArg, bool isHiddenArg, bool isRunAsArg) {
		try {
			ProcessStartInfo psi = new ProcessStartInfo(strPathExeArg, strArgsArg);
			// The runas verb only works through the shell, so UseShellExecute is on exactly when
			// elevation is asked for.
			psi.UseShellExecute = isRunAsArg;
			if (isRunAsArg) psi.Verb = "runas";
			if (isHiddenArg) psi.WindowStyle = ProcessWindowStyle.Hidden;
			using (Process proc = Process.Start(psi)) {
				// Without waiting, true only means the process was started.
				if (!isWaitArg) return true;
				proc.WaitForExit();
				// Exit code 0 counts as success; any exception, such as a refused elevation
				// prompt, gives false.
				return proc.ExitCode == 0;
			}
		} catch (Exception) {
			return false;
		}
	}
} // class Share

/// <summary>符号の有無だけが違う配列の間の変換(ビットはそのまま)</summary>
public static class CastConv {
	/// <summary>
	/// BlockCopy copies raw bytes, so each element keeps its bit pattern (byte 0xFF becomes sbyte
	/// -1); every overload pairs types of equal size.
	/// </summary>
	private static T[] copyBits<T>(Array arArg) where T : struct {
		if (arArg == null) return null;
		T[] a = new T[arArg.Length];
		Buffer.BlockCopy(arArg, 0, a, 0, Buffer.ByteLength(arArg));
		return a;
	}
	public static byte[] convArray(sbyte[] aArg) { return copyBits<byte>(aArg); }
	public static sbyte[] convArray(byte[] aArg) { return copyBits<sbyte>(aArg); }
	public static ushort[] convArray(short[] aArg) { return copyBits<ushort>(aArg); }
	public static short[] convArray(ushort[] aArg) { return copyBits<short>(aArg); }
	public static uint[] convArray(int[] aArg) { return copyBits<uint>(aArg); }
	public static int[] convArray(uint[] aArg) { return copyBits<int>(aArg); }

	/// <summary>各要素の最上位ビットを反転する(符号無しと符号付きの間で中央値を足し引きするのと同じ)</summary>
	public static void invMsb(byte[] aArg) { for (int i = 0; i < aArg.Length; i++) aArg[i] ^= 0x80; }
	/// <summary>
	/// XOR with MinValue flips only the top bit: short 0 becomes -32768, the same as subtracting
	/// 32768 with wraparound.
	/// </summary>
	public static void invMsb(short[] aArg) { for (int i = 0; i < aArg.Length; i++) aArg[i] ^= short.MinValue; }
	public static void invMsb(ushort[] aArg) { for (int i = 0; i < aArg.Length; i++) aArg[i] ^= 0x8000; }
	public static void invMsb(int[] aArg) { for (int i = 0; i < aArg.Length; i++) aArg[i] ^= int.MinValue; }
	public static void invMsb(uint[] aArg) { for (int i = 0; i < aArg.Length; i++) aArg[i] ^= 0x80000000; }
} // class CastConv
} // namespace misc
