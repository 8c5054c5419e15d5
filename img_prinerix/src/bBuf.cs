/*
 * bBuf holds a byte array, and bString is a start-and-length view into it. A view reads and writes
 * integers of its own width in either byte order, and floats in machine order. A bString shares
 * the bBuf's array, so writes through it change the buffer and every view on it.
 */
using System;

namespace buf_prinerix {
/// <summary>バイト列のバッファ</summary>
public class bBuf {
	private byte[] m_abyData;

	/// <summary>配列をそのまま保持する</summary>
	public bBuf(byte[] abyDataArg) {
		// Keeps the caller's array, so both see the same bytes; with null, lLen reports 0.
		m_abyData = abyDataArg;
	}
	/// <summary>0で埋めた長さiLenArgのバッファ</summary>
	public bBuf(int iLenArg) {
		m_abyData = new byte[iLenArg];
	}

	public long lLen { get { return m_abyData == null ? 0 : m_abyData.Length; } }
	public byte[] abyData { get { return m_abyData; } }
} // class bBuf

/// <summary>bBufの一部(開始位置と長さ)</summary>
public class bString {
	private bBuf m_bBuf;
	private long m_lStart;
	private long m_lLen;

	/// <summary>バッファ全体</summary>
	public bString(bBuf bBufArg) : this(bBufArg, 0, bBufArg.lLen) {
	}
	public bString(bBuf bBufArg, long lStartArg, long lLenArg) {
		m_bBuf = bBufArg;
		m_lStart = lStartArg;
		m_lLen = lLenArg;
	}

	public long lLen { get { return m_lLen; } }
	public long lStart { get { return m_lStart; } }
	/// <summary>元のバッファの配列全体．位置にはlStartを足すこと</summary>
	public byte[] abyData { get { return m_bBuf.abyData; } }
	public bBuf bBufData { get { return m_bBuf; } }

	/// <summary>範囲を符号無し整数として読む．isBigArgならビッグエンディアン</summary>
	public long readToLong(bool isBigArg) {
		long lRet = 0;
		for (long i = 0; i < m_lLen; i++) {
			// Byte i of the value comes from offset i (little-endian) or from the end
			// (big-endian): bytes 12 34 give 0x1234 big-endian and 0x3412 little-endian. With
			// length 8, the top byte lands in the sign bit.
			lRet |= (long)abyData[m_lStart + (isBigArg ? m_lLen - 1 - i : i)] << (int)(8 * i);
		}
		return lRet;
	}

	/// <summary>範囲だけを複写したバッファ</summary>
	public bBuf readToBbuf() {
		byte[] aby = new byte[m_lLen];
		// The copy makes the new buffer independent of the original.
		Array.Copy(abyData, m_lStart, aby, 0, m_lLen);
		return new bBuf(aby);
	}

	/// <summary>範囲の長さのバイト数で整数を書く．isBigArgならビッグエンディアン</summary>
	public void writeFromLong(long lValArg, bool isBigArg) {
		// Casting to ulong keeps the two's-complement bits, so -1 written into 2 bytes gives FF
		// FF.
		writeFromUlong((ulong)lValArg, isBigArg);
	}
	public void writeFromUlong(ulong ulValArg, bool isBigArg) {
		for (long i = 0; i < m_lLen; i++) {
			// Only the low m_lLen bytes of the value are stored; higher bytes are dropped.
			abyData[m_lStart + (isBigArg ? m_lLen - 1 - i : i)] = (byte)(ulValArg >> (int)(8 * i));
		}
	}
	/// <summary>実数をこのマシンのバイト順で書く</summary>
	public void writeFromFloat(float fValArg) {
		writeFromAby(BitConverter.GetBytes(fValArg));
	}
	public void writeFromDouble(double dValArg) {
		writeFromAby(BitConverter.GetBytes(dValArg));
	}
	private void writeFromAby(byte[] abyArg) {
		// Copies at most m_lLen bytes: a double written into a 4-byte range keeps its first 4
		// machine-order bytes, and a longer range leaves its remaining bytes untouched.
		Array.Copy(abyArg, 0, abyData, m_lStart, Math.Min(abyArg.Length, m_lLen));
	}
} // class bString
} // namespace buf_prinerix
