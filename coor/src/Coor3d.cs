/*
 * Provides a three-dimensional coordinate that mirrors the two-dimensional one: X, Y, Z and the
 * used flag, with protected static operations that copy components out through ad3d, call the
 * array helpers of Coor and wrap the result in a new Coor3d. An empty operand or a failed helper
 * therefore gives an empty Coor3d, while a null argument gives null or D_ERROR. The cross product
 * is the exception, working directly on the components.
 */
namespace coor {
	/// <summary>3次元の座標</summary>
	public class Coor3d : Coor {
		protected double m_dX;
		protected double m_dY;
		protected double m_dZ;

		/// <summary>初期化</summary>
		private void ini() {
			m_dX = 0;
			m_dY = 0;
			m_dZ = 0;
			m_isUsed = false;
		}

		/*** コンストラクタ ***/
		public Coor3d() { ini(); }
		public Coor3d(double dXArg, double dYArg, double dZArg) {
			m_dX = dXArg;
			m_dY = dYArg;
			m_dZ = dZArg;
			m_isUsed = true;
		}
		public Coor3d(double[] ad3dArg) {
			// Fewer than three elements gives an empty coordinate with zero components; elements
			// past index 2 are ignored.
			if (ad3dArg == null || ad3dArg.Length < 3) {
				ini();
				return;
			}

			m_isUsed = true;
			m_dX = ad3dArg[0];
			m_dY = ad3dArg[1];
			m_dZ = ad3dArg[2];
		}


		/*** アクセサ ***/
		public double dX { get { return m_dX; } }
		public double dY { get { return m_dY; } }
		public double dZ { get { return m_dZ; } }
		public double X { get { return m_dX; } }
		public double Y { get { return m_dY; } }
		public double Z { get { return m_dZ; } }
		public double[] ad3d { get {
			// Null for an empty coordinate, which makes the array helpers fail and the calc
			// methods return an empty Coor3d; otherwise a fresh array each call.
			if (!m_isUsed) return null;
			double[] ad = new double[] {dX, dY, dZ};
			return ad;
		} }
		public Coor3d co3d { get { return this; } }


		/// <summary>文字列化</summary>
		public override string ToString() {
			if (this.isEmpty) return "[EMPTY]";
			return m_dX.ToString() +","+ m_dY.ToString() +","+ m_dZ.ToString();
		}


		/// <summary>[STATIC]2つの座標の加算</summary>
		/// <param name="co3d1Arg">1つめの座標, 失敗時はnullが返る</param>
		/// <param name="co3d2Arg">2つめの座標</param>
		protected static Coor3d calcCo3dAdd(Coor3d co3d1Arg, Coor3d co3d2Arg) {
			if (co3d1Arg == null || co3d2Arg == null) return null;

			return new Coor3d(calcAdAdd(co3d1Arg.ad3d, co3d2Arg.ad3d));
		}
		/// <summary>[STATIC]2つの座標の減算</summary>
		/// <param name="co3d1Arg">1つめの座標, 失敗時はnullが返る</param>
		/// <param name="co3d2Arg">2つめの座標</param>
		protected static Coor3d calcCo3dSub(Coor3d co3d1Arg, Coor3d co3d2Arg) {
			if (co3d1Arg == null || co3d2Arg == null) return null;

			return new Coor3d(calcAdSub(co3d1Arg.ad3d, co3d2Arg.ad3d));
		}
		/// <summary>[STATIC]座標の定数倍</summary>
		/// <param name="co3dArg">座標, 失敗時はnullが返る</param>
		/// <param name="dMulArg">乗数</param>
		protected static Coor3d calcCo3dMul(Coor3d co3dArg, double dMulArg) {
			if (co3dArg == null) return null;

			return new Coor3d(calcAdMul(co3dArg.ad3d, dMulArg));
		}
		/// <summary>[STATIC]座標の定数分の1</summary>
		/// <param name="co3dArg">座標, 失敗時はnullが返る</param>
		/// <param name="dDivArg">除数</param>
		protected static Coor3d calcCo3dDiv(Coor3d co3dArg, double dDivArg) {
			if (co3dArg == null || 0 == dDivArg) return null;

			// The zero divisor is caught here so it gives null rather than an empty Coor3d.
			return new Coor3d(calcAdDiv(co3dArg.ad3d, dDivArg));
		}
		/// <summary>[STATIC]2つの座標を定数で内分(比率で内分)する</summary>
		/// <param name="co3d1Arg">1つめの座標, 失敗時はnullが返る</param>
		/// <param name="d1Arg">1つめの座標の比率</param>
		/// <param name="co3d2Arg">2つめのの座標</param>
		/// <param name="d2Arg">2つめの座標の比率</param>
		protected static Coor3d calcCo3dInDivi(
			Coor3d co3d1Arg, double d1Arg,
			Coor3d co3d2Arg, double d2Arg
		) {
			if (co3d1Arg == null || co3d2Arg == null) return null;

			return new Coor3d(calcAdInDivi(co3d1Arg.ad3d, d1Arg, co3d2Arg.ad3d, d2Arg));
		}

		/// <summary>[STATIC]座標の絶対値</summary>
		/// <param name="co3dArg">座標, 計算失敗時を含むエラー時は
		/// D_ERRORが返る</param>
		protected static double calcDLen(Coor3d co3dArg) {
			if (co3dArg == null) return D_ERROR;
			// An empty coordinate has a null ad3d, for which the array overload returns 0, so the
			// result is 0 rather than D_ERROR.
			return calcDLen(co3dArg.ad3d);
		}
		/// <summary>[STATIC]単位ベクトル</summary>
		/// <param name="co3dArg">座標, 計算失敗時はnullが返る</param>
		protected static Coor3d calcCo3dUnit(Coor3d co3dArg) {
			if (co3dArg == null) return null;

			return new Coor3d(calcAdUnit(co3dArg.ad3d));
		}

		/// <summary>[STATIC]内積</summary>
		/// <param name="co3d1Arg">1つめの座標, 失敗時を含むエラー時は
		/// D_ERRORが返る</param>
		/// <param name="co3d2Arg">2つめの座標</param>
		protected static double calcDInPro(Coor3d co3d1Arg, Coor3d co3d2Arg) {
			if (co3d1Arg == null || co3d2Arg == null) return D_ERROR;

			return calcDInPro(co3d1Arg.ad3d, co3d2Arg.ad3d);
		}
		/// <summary>[STATIC]余弦</summary>
		/// <param name="co3d1Arg">1つめの座標, 失敗時を含むエラー時は
		/// D_ERRORが返る</param>
		/// <param name="co3d2Arg">2つめの座標</param>
		protected static double calcDCos(Coor3d co3d1Arg, Coor3d co3d2Arg) {
			if (co3d1Arg == null || co3d2Arg == null) return D_ERROR;

			return calcDCos(co3d1Arg.ad3d, co3d2Arg.ad3d);
		}

		/// <summary>[STATIC]外積</summary>
		protected static Coor3d calcCo3dOutPro(Coor3d co3d1Arg, Coor3d co3d2Arg) {
			if (co3d1Arg == null || co3d2Arg == null) return null;

			// Cross product by components: (1,0,0) × (0,1,0) = (0,0,1), and swapping the operands
			// negates it. It reads dX, dY and dZ without checking isEmpty, so an empty operand
			// counts as (0,0,0) and the result is a used zero vector.
			double d1 = co3d1Arg.dY * co3d2Arg.dZ - co3d1Arg.dZ * co3d2Arg.dY;
			double d2 = co3d1Arg.dZ * co3d2Arg.dX - co3d1Arg.dX * co3d2Arg.dZ;
			double d3 = co3d1Arg.dX * co3d2Arg.dY - co3d1Arg.dY * co3d2Arg.dX;

			return new Coor3d(d1, d2, d3);
		}
	}/* End of public class Coor3d */
}
