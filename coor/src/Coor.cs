/*
 * Provides the shared base for coordinate types: a used/empty flag that derived constructors set,
 * the sentinel D_ERROR for failed scalar results, and static helpers that do element-wise vector
 * arithmetic on double arrays. Array helpers report bad input by returning null and allocate a new
 * result without touching their inputs, so derived classes can pass component arrays through and
 * wrap what comes back. Scalar helpers return D_ERROR on bad input, except calcDLen, which returns
 * 0 for null.
 */
using System;

namespace coor {
	/// <summary>座標のクラス</summary>
	public class Coor {
		public const double D_ERROR = -32768;		// エラー値
		/// <summary>
		/// False until a derived constructor stores real components; isEmpty is its negation.
		/// </summary>
		protected bool m_isUsed;					// 使用済みならtrue


		/// <summary>コンストラクタ</summary>
		protected Coor() {
			m_isUsed = false;
		}

		/// <summary>このオブジェクトが定義されているかどうか</summary>
		public bool isEmpty {
			get { return !m_isUsed; }
		}


		// [STATIC]配列同士の加算・減算
		/// <param name="ad1Arg">1つめの座標, 失敗時はnullが返る</param>
		/// <param name="ad2Arg">2つめの座標</param>
		public static double[] calcAdAdd(double[] ad1Arg, double[] ad2Arg) {
			// Arrays of different lengths give null; two empty arrays give an empty array.
			if (ad1Arg == null || ad2Arg == null || ad1Arg.Length != ad2Arg.Length) return null;

			double[] ad1 = new double[ad1Arg.Length];
			for (int i = 0; i < ad1.Length; i++) {
				ad1[i] = ad1Arg[i] + ad2Arg[i];
			}

			return ad1;
		}
		/// <param name="ad1Arg">1つめの座標, 失敗時はnullが返る</param>
		/// <param name="ad2Arg">2つめの座標</param>
		public static double[] calcAdSub(double[] ad1Arg, double[] ad2Arg) {
			if (ad1Arg == null || ad2Arg == null || ad1Arg.Length != ad2Arg.Length) return null;

			double[] ad1 = new double[ad1Arg.Length];
			for (int i = 0; i < ad1.Length; i++) {
				ad1[i] = ad1Arg[i] - ad2Arg[i];
			}

			return ad1;
		}
		/// <summary>[STATIC]配列の定数倍を求める</summary>
		/// <param name="adArg">対象とする配列, 失敗時はnullが返る</param>
		/// <param name="dMulArg">乗算する値</param>
		public static double[] calcAdMul(double[] adArg, double dMulArg) {
			if (adArg == null) return null;

			double[] ad = new double[adArg.Length];
			for (int i = 0; i < ad.Length; i++) {
				ad[i] = adArg[i] * dMulArg;
			}

			return ad;
		}
		/// <summary>[STATIC]配列の定数分の1を求める</summary>
		/// <param name="adArg">対象とする配列, 失敗時はnullが返る</param>
		/// <param name="dDivArg">除数</param>
		public static double[] calcAdDiv(double[] adArg, double dDivArg) {
			if (adArg == null) return null;
			// A zero divisor gives null instead of infinities; calcAdUnit depends on this for a
			// zero-length vector.
			if (0 == dDivArg) return null;

			double[] ad = new double[adArg.Length];
			for (int i = 0; i < ad.Length; i++) {
				ad[i] = adArg[i] / dDivArg;
			}

			return ad;
		}
		/// <summary>[STATIC]配列を定数で内分(比率で内分)する</summary>
		/// <param name="ad1Arg">1つめの座標, 失敗時はnullが返る</param>
		/// <param name="d1Arg">1つめの座標の比率</param>
		/// <param name="ad2Arg">2つめの座標</param>
		/// <param name="d2Arg">2つめの座標の比率</param>
		public static double[] calcAdInDivi(double[] ad1Arg, double d1Arg, double[] ad2Arg, double d2Arg) {
			if (ad1Arg == null || ad2Arg == null) return null;
			if (ad1Arg.Length != ad2Arg.Length) return null;
			if (0 == (d1Arg + d2Arg)) return null;

			double[] ad = new double[ad1Arg.Length];
			for (int i = 0; i < ad1Arg.Length; i++) {
				// Weighted average of the two points: {0,0} with weight 1 and {10,20} with weight
				// 3 give {7.5,15}, nearer the heavier point. Weights summing to 0 were rejected
				// above; negative weights are not.
				ad[i] = (ad1Arg[i] * d1Arg + ad2Arg[i] * d2Arg) / (d1Arg + d2Arg);
			}

			return ad;
		}

		/// <summary>[STATIC]配列の絶対値を求める</summary>
		/// <param name="adArg">対象とする配列</param>
		public static double calcDLen(double[] adArg) {
			if (adArg == null) return 0;

			double dSum = 0;
			foreach (double d in adArg) dSum += d * d;
			return Math.Sqrt(dSum);
		}
		/// <summary>[STATIC]単位ベクトルを求める</summary>
		/// <param name="adArg">対象とする配列, 失敗時はnullが返る</param>
		public static double[] calcAdUnit(double[] adArg) {
			// For {3,4} the length is 5 and the result {0.6,0.8}; an all-zero vector has length 0,
			// so calcAdDiv returns null.
			if (adArg == null || adArg.Length < 1) return null;

			double dDist = calcDLen(adArg);
			return calcAdDiv(adArg, dDist);
		}

		/// <summary>[STATIC]内積を求める</summary>
		/// <param name="ad1Arg">1つめの座標, 失敗を含むエラーとき, D_ERRORが返る</param>
		/// <param name="ad2Arg">2つめの座標</param>
		public static double calcDInPro(double[] ad1Arg, double[] ad2Arg) {
			if (ad1Arg == null) return D_ERROR;
			if (ad2Arg == null) return D_ERROR;
			if (ad1Arg.Length != ad2Arg.Length) return D_ERROR;

			double d = 0;
			for (int i = 0; i < ad1Arg.Length; i++) {
				d += ad1Arg[i] * ad2Arg[i];
			}

			return d;
		}
		/// <summary>[STATIC]余弦の計算</summary>
		/// <param name="ad1Arg">1つめの座標, 失敗時を含むエラーのときはD_ERRORが返る</param>
		/// <param name="ad2Arg">2つめの座標</param>
		public static double calcDCos(double[] ad1Arg, double[] ad2Arg) {
			if (ad1Arg == null) return D_ERROR;
			if (ad1Arg.Length < 1) return D_ERROR;
			if (ad2Arg == null) return D_ERROR;
			if (ad2Arg.Length < 1) return D_ERROR;
			if (ad1Arg.Length != ad2Arg.Length) return D_ERROR;

			double d1 = calcDInPro(ad1Arg, ad2Arg);
			double d2 = calcDLen(ad1Arg);
			double d3 = calcDLen(ad2Arg);
			// A zero-length vector would divide by zero, so it yields D_ERROR, which lies outside
			// the cosine range [-1,1]. For {1,0} and {1,1}: 1 / (1 × √2) ≈ 0.7071.
			if (d2 == 0 || d3 == 0) return D_ERROR;
			return d1 / (d2 * d3);
		}
	}/* end of public class Coor */
}
