/*
 * Defines the enumerations for a plane's sample type, decoder, three-state flags and compression
 * form, along with read accessors over the plane's sample storage. Each flat-index getter switches
 * on m_typData to pick the typed array that holds the data, then converts the sample to the
 * requested type. The (y, x, s) overloads first turn coordinates into a flat index with iPosByYXS.
 * getD64ValAt builds on these to average up to three samples per pixel. The min/max properties
 * compute the data range lazily from m_bufPl and pass it, like pixel values, through
 * getD64DecRiRs.
 */
using System;

namespace img_prinerix {
/// <summary>プレーン．ImgYdtクラスのハードウェア層．1チャンネルのデータは1つのPlaneが持つ</summary>
public partial class Plane {

/// <summary>画像データの型の列挙型</summary>
public enum TypData {
	/// <summary>
	/// undefined is listed first, so a default TypData equals undefined, which each getter below
	/// maps to 0.
	/// </summary>
	undefined, i8, ui8, i16, ui16, i32, ui32, i64, ui64, f32, d64
};

/// <summary>画像の復号器の列挙型．IMAGEIOは.NETのBitmap</summary>
public enum DecImg {
	IMAGEIO, FreeImage, IJGless, CharLs
};

/// <summary>3値使用的な値の列挙型</summary>
public enum Bool3 {
	false_, true_, depend_
};

/// <summary>画像データの形式の列挙型</summary>
public enum TypeImg {
	undef        ,///< 未定義
	uncomp       ,///< 非圧縮(RAW)
	jpgBase      ,///< JPEG baselineのみ
	jpgEx        ,///< JPEG extended(可逆を除く)
	losslessNh   ,///< JPEG可逆・非階層
	lossless     ,///< JPEG可逆・階層(5/3フィルタ)
	lsLess       ,///< JPEG-LS可逆
	lsLossy      ,///< JPEG-LS不可逆
	jp2kLess     ,///< JPEG2000ローレイヤ可逆
	jp2kLossy    ,///< JPEG2000ローレイヤ不可逆
	jp2kMultiLess  ,///< JPEG2000ハイレイヤ可逆
	jp2kMultiLossy ,///< JPEG2000ハイレイヤ不可逆
	jpipRef    ///< JPIP参照
};

// %%%%%%%%%%%%%%%%%%%%
// アクセス用関数定義

/// <summary>位置Xのサンプル値取得 デバッグ用の間接的な関数．速度を気にする時は使わない方が良い</summary>
/// <param name="iPosArg">このプレーンの左端から0,1,2...と数えた個数</param>
/// <permission cref="System.Security.Permissions.EnvironmentPermission">P-01</permission>
public int getI32Val(int iPosArg) {
	// Only the array matching m_typData is read. f32 and d64 samples are truncated toward zero
	// (2.7 gives 2, -2.7 gives -2). ui32, ui64 and i64 values outside the int range do not keep
	// their value.
	switch (m_typData) {
	case TypData.ui8:
		return (int)(m_aui8Img[iPosArg]);
	case TypData.i8:
		return (int)(m_ai8Img[iPosArg]);
	case TypData.ui16:
		return (int)(m_aui16Img[iPosArg]);
	case TypData.i16:
		return (int)(m_ai16Img[iPosArg]);
	case TypData.ui32:
		return (int)(m_aui32Img[iPosArg]);
	case TypData.i32:
		return (int)(m_ai32Img[iPosArg]);
	case TypData.ui64:
		return (int)(m_aui64Img[iPosArg]);
	case TypData.i64:
		return (int)(m_ai64Img[iPosArg]);
	case TypData.f32:
		return (int)(m_af32Img[iPosArg]);
	case TypData.d64:
		return (int)(m_ad64Img[iPosArg]);
	default:
		return 0;
	}
}

/// <summary>画素値取得</summary>
/// <param name="iYArg">上端から数えた画素数</param>
/// <param name="iXArg">左端から数えた画素数</param>
/// <param name="iSArg">サンプルの通し番号</param>
public ulong getUi64Val(int iYArg, int iXArg, int iSArg) {
	// Coordinates become a flat index first, so an out-of-range index fails in the array access of
	// the flat overload.
	return getUi64Val(iPosByYXS(iYArg, iXArg, iSArg));
}

/// <summary>位置Xのサンプル値取得 デバッグ用の間接的な関数．速度を気にする時は使わない方が良い</summary>
/// <param name="iPosArg">このプレーンの左端から0,1,2...と数えた個数</param>
/// <permission cref="System.Security.Permissions.EnvironmentPermission">P-01</permission>
public ulong getUi64Val(int iPosArg) {
	// Signed integer samples are sign-extended into ulong, so an i8 value of -1 comes back as
	// 18446744073709551615.
	switch (m_typData) {
	case TypData.ui8:
		return (ulong)(m_aui8Img[iPosArg]);
	case TypData.i8:
		return (ulong)(m_ai8Img[iPosArg]);
	case TypData.ui16:
		return (ulong)(m_aui16Img[iPosArg]);
	case TypData.i16:
		return (ulong)(m_ai16Img[iPosArg]);
	case TypData.ui32:
		return (ulong)(m_aui32Img[iPosArg]);
	case TypData.i32:
		return (ulong)(m_ai32Img[iPosArg]);
	case TypData.ui64:
		return (ulong)(m_aui64Img[iPosArg]);
	case TypData.i64:
		return (ulong)(m_ai64Img[iPosArg]);
	case TypData.f32:
		return (ulong)(m_af32Img[iPosArg]);
	case TypData.d64:
		return (ulong)(m_ad64Img[iPosArg]);
	default:
		return 0;
	}

}

/// <summary>画素値取得</summary>
/// <param name="iYArg">上端から数えた画素数</param>
/// <param name="iXArg">左端から数えた画素数</param>
/// <param name="iSArg">サンプルの通し番号</param>
public long getI64Val(int iYArg, int iXArg, int iSArg) {
	return getI64Val(iPosByYXS(iYArg, iXArg, iSArg));
}

/// <summary>位置Xのサンプル値取得 デバッグ用の間接的な関数．速度を気にする時は使わない方が良い</summary>
/// <param name="iPosArg">このプレーンの左端から0,1,2...と数えた個数</param>
/// <permission cref="System.Security.Permissions.EnvironmentPermission">P-01</permission>
public long getI64Val(int iPosArg) {
	// Every integer type except ui64 fits in long exactly. In the default unchecked context, a
	// ui64 sample above 9223372036854775807 wraps to a negative number.
	switch (m_typData) {
	case TypData.ui8:
		return (long)(m_aui8Img[iPosArg]);
	case TypData.i8:
		return (long)(m_ai8Img[iPosArg]);
	case TypData.ui16:
		return (long)(m_aui16Img[iPosArg]);
	case TypData.i16:
		return (long)(m_ai16Img[iPosArg]);
	case TypData.ui32:
		return (long)(m_aui32Img[iPosArg]);
	case TypData.i32:
		return (long)(m_ai32Img[iPosArg]);
	case TypData.ui64:
		return (long)(m_aui64Img[iPosArg]);
	case TypData.i64:
		return (long)(m_ai64Img[iPosArg]);
	case TypData.f32:
		return (long)(m_af32Img[iPosArg]);
	case TypData.d64:
		return (long)(m_ad64Img[iPosArg]);
	default:
		return 0;
	}
}

/// <summary>画素値取得</summary>
/// <param name="iYArg">上端から数えた画素数</param>
/// <param name="iXArg">左端から数えた画素数</param>
/// <param name="iSArg">サンプルの通し番号</param>
public float getF32Val(int iYArg, int iXArg, int iSArg) {
	return getF32Val(iPosByYXS(iYArg, iXArg, iSArg));
}

/// <summary>位置Xのサンプル値取得 デバッグ用の間接的な関数．速度を気にする時は使わない方が良い</summary>
/// <param name="iPosArg">このプレーンの左端から0,1,2...と数えた個数</param>
/// <permission cref="System.Security.Permissions.EnvironmentPermission">P-01</permission>
public float getF32Val(int iPosArg) {
	// float has a 24-bit significand, so integer samples above 16777216 may be rounded; for
	// example, 16777217 returns 16777216.
	switch (m_typData) {
	case TypData.ui8:
		return (float)(m_aui8Img[iPosArg]);
	case TypData.i8:
		return (float)(m_ai8Img[iPosArg]);
	case TypData.ui16:
		return (float)(m_aui16Img[iPosArg]);
	case TypData.i16:
		return (float)(m_ai16Img[iPosArg]);
	case TypData.ui32:
		return (float)(m_aui32Img[iPosArg]);
	case TypData.i32:
		return (float)(m_ai32Img[iPosArg]);
	case TypData.ui64:
		return (float)(m_aui64Img[iPosArg]);
	case TypData.i64:
		return (float)(m_ai64Img[iPosArg]);
	case TypData.f32:
		return (float)(m_af32Img[iPosArg]);
	case TypData.d64:
		return (float)(m_ad64Img[iPosArg]);
	default:
		return 0;
	}
}

/// <summary>64bit浮動小数点データの値取得</summary>
/// <param name="iYArg">上端から数えた画素単位の行数</param>
/// <param name="iXArg">左端から数えた画素単位の列数</param>
/// <param name="iSArg">サンプルの通し番号</param>
public double getD64Val(int iYArg, int iXArg, int iSArg) {
	return getD64Val(iPosByYXS(iYArg, iXArg, iSArg));
}

/// <summary>位置Xのサンプル値取得 デバッグ用の間接的な関数．速度を気にする時は使わない方が良い</summary>
/// <param name="iPosArg">このプレーンの左端から0,1,2...と数えた個数</param>
/// <permission cref="System.Security.Permissions.EnvironmentPermission">P-01</permission>
public double getD64Val(int iPosArg) {
	// double holds every integer up to 2^53 exactly, so only very large i64 or ui64 samples lose
	// precision here.
	switch (m_typData) {
	case TypData.ui8:
		return (double)(m_aui8Img[iPosArg]);
	case TypData.i8:
		return (double)(m_ai8Img[iPosArg]);
	case TypData.ui16:
		return (double)(m_aui16Img[iPosArg]);
	case TypData.i16:
		return (double)(m_ai16Img[iPosArg]);
	case TypData.ui32:
		return (double)(m_aui32Img[iPosArg]);
	case TypData.i32:
		return (double)(m_ai32Img[iPosArg]);
	case TypData.ui64:
		return (double)(m_aui64Img[iPosArg]);
	case TypData.i64:
		return (double)(m_ai64Img[iPosArg]);
	case TypData.f32:
		return (double)(m_af32Img[iPosArg]);
	case TypData.d64:
		return m_ad64Img[iPosArg];
	default:
		return 0;
	}
}

/// \brief 3次元静止画像の場合のアクセサ．他は出来るだけ使わないでください；将来新しい型が増えたときにswitch-case文を増やすので．
/// <summary>画像データの(x,y)位置の値取得=複数サンプルを一つの値に統合する=ピクセル要素=(graphic)pixel element</summary>
/// <param name="iXArg">左端から0,1,2...と数えた列数</param>
/// <param name="iYArg">上端から0,1,2...と数えた行数</param>
public double getD64ValAt(int iXArg, int iYArg) {
	// Bounds are checked against the pixel size before any index math. The arguments are in (x, y)
	// order, while getD64Val takes (y, x, s).
	if (iXArg < 0 || m_iPxWid <= iXArg) {
		throw new System.ArgumentOutOfRangeException("iXArg","0 to iImgWidth");
	}
	if (iYArg < 0 || m_iPxHei <= iYArg) {
		throw new System.ArgumentOutOfRangeException("iYArg","0 to iImgHeight");
	}
	double dRet = 0;
	// With fewer than three samples per pixel, only the sample at m_aiOffByRgb[0] is read. With
	// three or more, the samples at m_aiOffByRgb[0..2] are averaged, and any fourth sample is
	// ignored. Example: samples 30, 60 and 90 sum to 180 and give 60 before getD64DecRiRs.
	int iLen = (m_iSmpPerPx < 3) ? 1 : 3;
	for (int iSmp = 0; iSmp < iLen; iSmp++) {
		dRet += getD64Val(iYArg, iXArg, m_aiOffByRgb[iSmp]);
	}
	if (1 < iLen) {
		dRet /= iLen;
	}
	return getD64DecRiRs(dRet);
}

/// 3次元静止画像の場合のアクセサ．他は出来るだけ使わないでください；将来新しい型が増えたときにswitch-case文を増やすので．
/// <summary>画像データの(x,y)位置の値取得=複数サンプルを一つの値に統合する=ピクセル要素=(graphic)pixel element</summary>
/// <param name="iXArg">左端から0,1,2...と数えた列数</param>
/// <param name="iYArg">上端から0,1,2...と数えた行数</param>
public int getI32ValAt(int iXArg, int iYArg) {
	// The cast truncates toward zero, so 59.9 becomes 59; getValAt below returns the same value.
	return (int)(getD64ValAt(iXArg, iYArg));
}

/// <summary>画像データの(x,y)位置の値取得=複数サンプルを一つの値に統合する=ピクセル要素=(graphic)pixel element</summary>
/// <param name="iXArg">左端から0,1,2...と数えた列数</param>
/// <param name="iYArg">上端から0,1,2...と数えた行数</param>
public int getValAt(int iXArg, int iYArg) {
	return (int)(getD64ValAt(iXArg, iYArg));
}

/// <summary>最大最小を計算</summary>
private void calcMaxMin() {
	// Without a buffer, the stored max and min stay unchanged, so the properties below try again
	// on each read.
	if (m_bufPl == null) {
		return;
	}
	m_bufPl.getDataMaxMin(out m_dDataMax, out m_dDataMin);
}

/// <summary>最小データ値を取得</summary>
public double dValDecodeMin {
	get {
		// Max below min marks the range as not yet computed. Once calcMaxMin fills in an ordered
		// range, later reads skip the scan.
		if (m_dDataMax < m_dDataMin) {
			calcMaxMin();
		}
		// The raw minimum goes through the same getD64DecRiRs conversion as pixel values, so it
		// can be compared with getD64ValAt results.
		return getD64DecRiRs(m_dDataMin);
	}
}

/// <summary>最大データ値を取得</summary>
public double dValDecodeMax {
	get {
		if (m_dDataMax < m_dDataMin) {
			calcMaxMin();
		}
		return getD64DecRiRs(m_dDataMax);
	}
}

} // class Plane

} // namespace img_prinerix
