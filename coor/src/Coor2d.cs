/*
 * Builds two-dimensional value types on the Coor array helpers. Coor2d holds X, Y and the used
 * flag; its protected static operations copy components out through ad2d, run a helper and wrap
 * the result in a new Coor2d, so an empty operand or a failed helper gives an empty object, while
 * a null argument gives null or D_ERROR. Pt2d and Sz2d add constructors, operators and
 * System.Drawing conversions, Shape2d tests whether a point lies near a line or circle defined by
 * two Pt2d, and NSpline fits and evaluates a piecewise cubic through points with strictly
 * increasing X.
 */
using System;
using System.Drawing;

namespace coor {
	/// <summary>2次元の座標</summary>
	public class Coor2d : Coor {
		protected double m_dX;
		protected double m_dY;

		/// <summary>初期化</summary>
		private void ini() {
			m_dX = 0;
			m_dY = 0;
			m_isUsed = false;
		}

		/*** コンストラクタ ***/
		public Coor2d() { ini(); }
		public Coor2d(double dXArg, double dYArg) {
			m_isUsed = true;
			m_dX = dXArg;
			m_dY = dYArg;
		}
		public Coor2d(double[] ad2dArg) {
			// A null array or one shorter than 2 gives an empty coordinate; elements past index 1
			// are ignored.
			if (ad2dArg == null || ad2dArg.Length < 2) {
				ini();
				return;
			}

			m_isUsed = true;
			m_dX = ad2dArg[0];
			m_dY = ad2dArg[1];
		}
		public Coor2d(int iXArg, int iYArg) {
			m_isUsed = true;
			m_dX = iXArg;
			m_dY = iYArg;
		}


		/*** アクセサ ***/
		public double dX { get { return m_dX; } }
		public double dY { get { return m_dY; } }
		public double X { get { return m_dX; } }
		public double Y { get { return m_dY; } }
		public double[] ad2d { get {
			// Null for an empty coordinate, which makes the array helpers fail and so carries
			// emptiness through every calc method; a used one gets a fresh array each call.
			if (!m_isUsed) return null;
			double[] ad = new double[] {dX, dY};
			return ad;
		} }
		public Coor2d co2d { get { return this; } }


		/// <summary>文字列化</summary>
		public override string ToString() {
			if (this.isEmpty) return "[EMPTY]";
			return m_dX.ToString() +","+ m_dY.ToString();
		}


		/// <summary>[STATIC]2つの座標の加算</summary>
		/// <param name="co2d1Arg">1つめの座標, 失敗時はnullが返る</param>
		/// <param name="co2d2Arg">2つめの座標</param>
		protected static Coor2d calcCo2dAdd(Coor2d co2d1Arg, Coor2d co2d2Arg) {
			if (co2d1Arg == null || co2d2Arg == null) return null;

			// A null argument returns null, but an empty operand passes a null array to calcAdAdd,
			// whose null result builds an empty Coor2d.
			return new Coor2d(calcAdAdd(co2d1Arg.ad2d, co2d2Arg.ad2d));
		}
		/// <summary>[STATIC]2つの座標の減算</summary>
		/// <param name="co2d1Arg">1つめの座標, 失敗時はnullが返る</param>
		/// <param name="co2d2Arg">2つめの座標</param>
		protected static Coor2d calcCo2dSub(Coor2d co2d1Arg, Coor2d co2d2Arg) {
			if (co2d1Arg == null || co2d2Arg == null) return null;

			return new Coor2d(calcAdSub(co2d1Arg.ad2d, co2d2Arg.ad2d));
		}
		/// <summary>[STATIC]座標の定数倍</summary>
		/// <param name="co2dArg">座標, 失敗時はnullが返る</param>
		/// <param name="dMulArg">乗数</param>
		protected static Coor2d calcCo2dMul(Coor2d co2dArg, double dMulArg) {
			if (co2dArg == null) return null;

			return new Coor2d(calcAdMul(co2dArg.ad2d, dMulArg));
		}
		/// <summary>[STATIC]座標の定数分の1</summary>
		/// <param name="co2dArg">座標、失敗時はnullが返る</param>
		/// <param name="dDivArg">除数</param>
		protected static Coor2d calcCo2dDiv(Coor2d co2dArg, double dDivArg) {
			if (co2dArg == null || 0 == dDivArg) return null;

			return new Coor2d(calcAdDiv(co2dArg.ad2d, dDivArg));
		}
		/// <summary>[STATIC]2つの座標を定数で内分(比率で内分)する</summary>
		/// <param name="co2d1Arg">1つめの座標, 失敗時はnullが返る</param>
		/// <param name="d1Arg">1つめの座標の比率</param>
		/// <param name="co2d2Arg">2つめのの座標</param>
		/// <param name="d2Arg">2つめの座標の比率</param>
		protected static Coor2d calcCo2dInDivi(
			Coor2d co2d1Arg, double d1Arg,
			Coor2d co2d2Arg, double d2Arg
		) {
			if (co2d1Arg == null || co2d2Arg == null) return null;

			return new Coor2d(calcAdInDivi(co2d1Arg.ad2d, d1Arg, co2d2Arg.ad2d, d2Arg));
		}

		/// <summary>[STATIC]座標の絶対値</summary>
		/// <param name="co2dArg">座標, 計算失敗時を含むエラー時は
		/// D_ERRORが返る</param>
		protected static double calcDLen(Coor2d co2dArg) {
			if (co2dArg == null) return D_ERROR;
			// An empty coordinate has a null ad2d, for which the array overload returns 0, so
			// empty gives 0 rather than D_ERROR.
			return calcDLen(co2dArg.ad2d);
		}
		/// <summary>[STATIC]単位ベクトル</summary>
		/// <param name="co2dArg">座標, 計算失敗時はnullが返る</param>
		protected static Coor2d calcCo2dUnit(Coor2d co2dArg) {
			if (co2dArg == null) return null;

			return new Coor2d(calcAdUnit(co2dArg.ad2d));
		}

		/// <summary>[STATIC]内積</summary>
		/// <param name="co2d1Arg">1つめの座標, 失敗時を含むエラー時は
		/// D_ERRORが返る</param>
		/// <param name="co2d2Arg">2つめの座標</param>
		protected static double calcDInPro(Coor2d co2d1Arg, Coor2d co2d2Arg) {
			if (co2d1Arg == null || co2d2Arg == null) return D_ERROR;

			return calcDInPro(co2d1Arg.ad2d, co2d2Arg.ad2d);
		}
		/// <summary>[STATIC]余弦</summary>
		/// <param name="co2d1Arg">1つめの座標, 失敗時を含むエラー時は
		/// D_ERRORが返る</param>
		/// <param name="co2d2Arg">2つめの座標</param>
		protected static double calcDCos(Coor2d co2d1Arg, Coor2d co2d2Arg) {
			if (co2d1Arg == null || co2d2Arg == null) return D_ERROR;

			return calcDCos(co2d1Arg.ad2d, co2d2Arg.ad2d);
		}
	}/* End of public class Coor2d */

	/// <summary>2次元のサイズ</summary>
	public class Sz2d : Coor2d {
		public Sz2d() : base() { }
		public Sz2d(double[] ad2dArg) : base(ad2dArg) { }
		public Sz2d(double d1Arg, double d2Arg) : base(d1Arg, d2Arg) { }
		public Sz2d(Coor2d c2dArg) : base(c2dArg.ad2d) { }
		public Sz2d(Pt2d p2dArg) : base(p2dArg.ad2d) { }
		public Sz2d(Ve2d d2VArg) : base(d2VArg.ad2d) { }
		public Sz2d(Sz2d sz2dArg) : base(sz2dArg.ad2d) { }
		public Sz2d(Size szArg) : base(szArg.Width, szArg.Height) { }
		public Sz2d(SizeF szfArg) : base(szfArg.Width, szfArg.Height) { }


		/// <summary>変換</summary>
		public Size sz { get {
			if (isEmpty) return new Size(0, 0);
			// Casting truncates toward zero: 2.7 becomes 2 and -2.7 becomes -2; an empty size maps
			// to 0 by 0.
			return new Size((int)dX, (int)dY);
		} }
		/// <summary>変換</summary>
		public SizeF szf { get { return new SizeF((float)dX, (float)dY); } }

		public double Width { get { return dX; } }
		public double dWid { get { return dX; } }
		public float fWid { get { return (float)dX; } }
		public int iWid { get { return (int)dX; } }
		public double Height { get { return dY; } }
		public double dHei { get { return dY; } }
		public float fHei { get { return (float)dY; } }
		public int iHei { get { return (int)dY; } }
	}/* End of public class Sz2d */

	/// <summary>自然スプライン曲線(natural spline)を扱うクラス</summary>
	public class NSpline {
		/// <summary>
		/// setData(double[], double[]) stores the caller's arrays themselves, so later changes to
		/// them alter the knots without recomputing the coefficients.
		/// </summary>
		private double[] m_adX;		// 与えられた配列を参照
		private double[] m_adY;
		/// <summary>
		/// Coefficients of segment i, from X[i-1] to X[i], used at indexes 1 to Length-1; entries 0
		/// and Length are end values that getValFor does not read.
		/// </summary>
		private double[] m_adA;
		private double[] m_adB;
		private double[] m_adC;
		private double[] m_adD;

		public NSpline() { }

		// データを配列座標で設定する
		//
		// 失敗時はtrueが返る
		public bool setData(Coor2d[] aC2dArg) {
			// Returns true on failure, including a null array or X values that do not strictly
			// increase; strict increase keeps every segment width non-zero for the divisions in
			// calcSpline.
			if (aC2dArg == null) return true;

			m_adX = new double[aC2dArg.Length];
			m_adY = new double[aC2dArg.Length];
			for (int i = 0; i < aC2dArg.Length; i++) {
				// 筆順が成り立たないときは落とす。
				if (0 < i && aC2dArg[i - 1].X >= aC2dArg[i].X) return true;

				m_adX[i] = aC2dArg[i].X;
				m_adY[i] = aC2dArg[i].Y;
			}

			return calcSpline();
		}
		// データを配列座標で設定する
		public bool setData(double[] adXArg, double[] adYArg) {
			if (adXArg == null || adYArg == null) return true;
			// Empty arrays pass these checks and then fail in calcSpline, which needs at least one
			// point.
			if (adXArg.Length != adYArg.Length) return true;

			// 筆順が成り立たないときは落とす。
			for (int i = 1; i < adXArg.Length; i++) {
				if (adXArg[i - 1] >= adXArg[i]) return true;
			}

			m_adX = adXArg;
			m_adY = adYArg;

			return calcSpline();
		}

		// spline計算
		// 計算失敗時はtrueが返る
		private bool calcSpline() {
			if (m_adX == null || m_adY == null) return true;
			if (m_adX.Length != m_adY.Length || m_adX.Length < 1) return true;

			int i;
			int iEnd = m_adX.Length;
			// adDX[i] is the width of segment i and adDY[i] its slope; index 0 is left at 0.
			double[] adDX = new double[iEnd];
			double[] adDY = new double[iEnd];
			double[] adD2Y = new double[iEnd];

			adDX[0] = 0;
			adDY[0] = 0;
			for (i = 1; i < iEnd; i++) {
				adDX[i] = m_adX[i] - m_adX[i - 1];
				adDY[i] = (m_adY[i] - m_adY[i - 1]) / adDX[i];
			}

			// Second-derivative estimates: both ends are fixed at 0, the natural-spline end
			// condition, and each interior value is 3 times the change in slope across the point
			// divided by the span X[i+1]-X[i-1]. For X {0,1,2} and Y {0,1,0}, slopes 1 and -1 give
			// 3×(-2)/2 = -3 at the middle.
			adD2Y[0] = 0;
			adD2Y[iEnd - 1] = 0;
			for (i = 1; i < iEnd - 1; i++) {
				adD2Y[i] = 3 * (adDY[i + 1] - adDY[i]) /
					(m_adX[i + 1] - m_adX[i - 1]);
			}

			m_adA = new double[iEnd + 1];
			m_adB = new double[iEnd + 1];
			m_adC = new double[iEnd + 1];
			m_adD = new double[iEnd + 1];

			m_adA[0] = 0;
			m_adB[0] = 0;
			m_adC[0] = 0;
			m_adD[0] = m_adY[0];

			// For that data segment 1 gets A = 0, B = -3/6 = -0.5, C = 0 and D = 1 + 3/6 = 1.5; at
			// x = 1 the formula in getValFor gives -0.5 + 1.5 = 1, matching Y.
			for (i = 1; i < iEnd; i++) {
				m_adA[i] = adD2Y[i - 1] / (6 * adDX[i]);
				m_adB[i] = adD2Y[i] / (6 * adDX[i]);
				m_adC[i] = m_adY[i - 1] / adDX[i] - adDX[i] * adD2Y[i - 1] / 6;
				m_adD[i] = m_adY[i] / adDX[i] - adDX[i] * adD2Y[i] / 6;
			}

			m_adA[iEnd] = 0;
			m_adB[iEnd] = 0;
			m_adC[iEnd] = 0;
			m_adD[iEnd] = m_adY[iEnd - 1];

			return false;
		}

		// 値を取得する
		public double getValFor(double dXArg) {
			// 端に収める
			if (dXArg <= m_adX[0]) return m_adY[0];
			// Requires a successful setData, as the arrays are read unchecked; like the line
			// above, this clamps x at or past the last knot to its Y, with no extrapolation.
			if (m_adX[m_adX.Length - 1] <= dXArg) return m_adY[m_adY.Length - 1];

			// Linear scan for the first knot at or above x; the clamps keep i between 1 and
			// Length-1.
			int i = 1;
			for (; i < m_adX.Length; i++) {
				if (dXArg <= m_adX[i]) break;
			}

			double dDx1 = m_adX[i] - dXArg;
			double dDx2 = dXArg - m_adX[i - 1];

			// Evaluates A·(X[i]-x)³ + B·(x-X[i-1])³ + C·(X[i]-x) + D·(x-X[i-1]); with the example
			// coefficients at x = 0.5: -0.5×0.125 + 1.5×0.5 = 0.6875.
			double d = m_adA[i] * dDx1 * dDx1 * dDx1;
			d += m_adB[i] * dDx2 * dDx2 * dDx2;
			d += m_adC[i] * dDx1;
			d += m_adD[i] * dDx2;

			return d;
		}
	}

	/// <summary>2次元の位置座標</summary>
	public class Pt2d : Coor2d {
		public Pt2d() : base() { }
		public Pt2d(double[] ad2Arg) : base(ad2Arg) { }
		public Pt2d(double d1Arg, double d2Arg) : base(d1Arg, d2Arg) { }
		public Pt2d(Coor2d c2dArg) : base(c2dArg.ad2d) { }
		public Pt2d(Pt2d d2PArg)  : base(d2PArg.ad2d) { }
		public Pt2d(Ve2d d2VArg) : base(d2VArg.ad2d) { }
		public Pt2d(Sz2d sz2dArg) : base(sz2dArg.ad2d) { }
		public Pt2d(Point ptArg) : base(ptArg.X, ptArg.Y) { }
		public Pt2d(PointF ptfArg) : base(ptfArg.X, ptfArg.Y) { }


		/// <summary>変換</summary>
		public Point pt { get {
			if (isEmpty) {
				// An empty point maps to the same number as D_ERROR in both coordinates; used
				// points truncate toward zero.
				return new Point(-32768, -32768);
			}
			return new Point((int)dX, (int)dY);
		} }
		/// <summary>変換</summary>
		public PointF ptf { get { return new PointF((float)dX, (float)dY); } }


		/// <summary>[STATIC]2つの座標を足す</summary>
		public static Pt2d calcPt2dAdd(Pt2d pt2dArg, Ve2d ve2dArg) {
			// Both operands must be non-null, since a null from calcCo2dAdd reaches the
			// Pt2d(Coor2d) constructor, which reads its ad2d; an empty operand gives an empty
			// Pt2d.
			return new Pt2d(calcCo2dAdd(pt2dArg, ve2dArg));
		}
		/// <summary>[STATIC]2つの座標を足す</summary>
		public static Pt2d operator +(Pt2d pt2dArg, Ve2d ve2dArg) {
			return calcPt2dAdd(pt2dArg, ve2dArg);
		}
		/// <summary>[STATIC]2つの座標を引く</summary>
		public static Ve2d calcVe2dSub(Pt2d pt2d1Arg, Pt2d pt2d2Arg) {
			return new Ve2d(calcCo2dSub(pt2d1Arg, pt2d2Arg));
		}
		/// <summary>[STATIC]2つの座標を引く</summary>
		public static Ve2d operator -(Pt2d pt2d1Arg, Pt2d pt2d2Arg) {
			return calcVe2dSub(pt2d1Arg, pt2d2Arg);
		}
		// 2座標を定数で内分する
		public static Pt2d calcPt2dInDivi(Pt2d pt2d1Arg, double d1Arg,
			Pt2d pt2d2Arg, double d2Arg
		) {
			// Weighted average as in calcAdInDivi: (0,0) with weight 1 and (10,20) with weight 3
			// give (7.5,15); weights summing to 0 give an empty Pt2d.
			return new Pt2d(calcCo2dInDivi(pt2d1Arg, d1Arg, pt2d2Arg, d2Arg));
		}

		// int型への変換
		public static Point convPtfToPt(PointF ptfArg) {
			return new Point((int)ptfArg.X, (int)ptfArg.Y);
		}
		public static PointF convPtToPtf(Point ptArg) {
			return new PointF(ptArg.X, ptArg.Y);
		}
		public static Point[] convAptfToApt(PointF[] aptfArg) {
			if (aptfArg == null) return null;

			int iLen = aptfArg.Length;
			Point[] apt = new Point[iLen];
			for (int i = 0; i < iLen; i++) {
				apt[i] = Pt2d.convPtfToPt(aptfArg[i]);
			}
			return apt;
		}
		public static Point[] convApt2dToApt(Pt2d[] apt2dArg) {
			if (apt2dArg == null) return null;

			int iLen = apt2dArg.Length;
			Point[] apt = new Point[iLen];
			for (int i = 0; i < iLen; i++) {
				apt[i] = apt2dArg[i].pt;
			}
			return apt;
		}
		public static PointF[] convApt2dToAptf(Point[] aptArg) {
			if (aptArg == null) return null;

			int iLen = aptArg.Length;
			PointF[] aptf = new PointF[iLen];
			for (int i = 0; i < iLen; i++) {
				aptf[i] = Pt2d.convPtToPtf(aptArg[i]);
			}
			return aptf;
		}
		public static PointF[] convApt2dToAptf(Pt2d[] apt2dArg) {
			if (apt2dArg == null) return null;

			int iLen = apt2dArg.Length;
			PointF[] aptf = new PointF[iLen];
			for (int i = 0; i < iLen; i++) {
				aptf[i] = apt2dArg[i].ptf;
			}
			return aptf;
		}
		public static Pt2d[] convAptfToApt2d(PointF[] aptfArg) {
			if (aptfArg == null) return null;

			int iLen = aptfArg.Length;
			Pt2d[] apt2d = new Pt2d[iLen];
			for (int i = 0; i < iLen; i++) {
				apt2d[i] = new Pt2d(aptfArg[i]);
			}
			return apt2d;
		}
		public static Pt2d[] convAptToApt2d(Point[] aptArg) {
			if (aptArg == null) return null;

			int iLen = aptArg.Length;
			Pt2d[] apt2d = new Pt2d[iLen];
			for (int i = 0; i < iLen; i++) {
				apt2d[i] = new Pt2d(aptArg[i]);
			}
			return apt2d;
		}
	}/* End of public class Pt2d */

	/// <summary>図形クラス</summary>
	public class Shape2d {
		/// <summary>
		/// For Circle the start is the centre and the end's distance from it the radius; for Line
		/// the two points are the segment ends, as isOver reads them.
		/// </summary>
		public enum Kind { None, Line, Circle };

		// 図形定義
		private Kind m_kind;					// 図形種類
		private Pt2d m_pt2dStart;				// 始点
		private Pt2d m_pt2dEnd;					// 終点

		// 表示文字列
		public string strExp;

		// キャッシュ
		private bool m_isNewDDist = true;		// 再計算が必要
		private double m_dDist = 0;				// 2点間距離


		public Shape2d() {
			m_kind = Kind.None;
		}
		public Shape2d(Shape2d.Kind kindArg, Point ptStartArg, Point ptEndArg) {
			m_kind = kindArg;
			m_pt2dStart = new Pt2d(ptStartArg);
			m_pt2dEnd = new Pt2d(ptEndArg);
		}
		public Shape2d(Shape2d.Kind kindArg, Pt2d pt2dStartArg, Pt2d pt2dEndArg) {
			m_kind = kindArg;
			m_pt2dStart = pt2dStartArg;
			m_pt2dEnd = pt2dEndArg;
		}


		// データを複製する
		public Shape2d duplicateData() {
			Shape2d shape2dTmp = new Shape2d();

			shape2dTmp.m_kind = m_kind;
			// The copy shares the same Pt2d objects and keeps the cached distance with its flag.
			shape2dTmp.m_pt2dStart = m_pt2dStart;
			shape2dTmp.m_pt2dEnd = m_pt2dEnd;
			shape2dTmp.strExp = strExp;
			shape2dTmp.m_isNewDDist = m_isNewDDist;
			shape2dTmp.m_dDist = m_dDist;

			return shape2dTmp;
		}

		// アクセサ
		public Kind kind { get { return m_kind; } }

		public Pt2d pt2dStart { get { return m_pt2dStart; } }
		public PointF ptfStart { get {
			if (m_pt2dStart != null) return m_pt2dStart.ptf;
			else return new PointF();
		} }
		public Pt2d pt2dEnd { get { return m_pt2dEnd; } }
		public PointF ptfEnd { get {
			if (m_pt2dEnd != null) return m_pt2dEnd.ptf;
			else return new PointF();
		} }

		// 始点と終点の距離を計算する
		public double dDist { get {
			if (!m_isNewDDist) return m_dDist;

			// Computed on first read and reused until setParam resets the flag; both points must
			// be set, since each is read through ad2d.
			m_dDist = (new Pt2d(m_pt2dEnd) - new Pt2d(m_pt2dStart)).dLen();
			m_isNewDDist = false;

			return m_dDist;
		} }

		// 図形の種別の文字列
		public string strKind { get {
			switch (m_kind) {
				case Kind.Circle:	return "Circle";
				case Kind.Line:		return "Line";
			}
			return "None";
		} }


		// 図形を設定する
		// 失敗時はtrueが返る
		public bool setParam(Kind kindArg, Point ptStartArg, Point ptEndArg) {
			return setParam(kindArg, new Pt2d(ptStartArg), new Pt2d(ptEndArg));
		}
		public bool setParam(Kind kindArg, Pt2d pt2dStartArg, Pt2d pt2dEndArg) {
			m_kind = kindArg;
			m_pt2dStart = pt2dStartArg;
			m_pt2dEnd = pt2dEndArg;
			m_isNewDDist = true;
			return false;
		}

		// 指定の座標が図形近傍にあるなら, trueが返る
		public bool isOver(Point ptArg, double dDistArg) {
			return isOver(new Pt2d(ptArg), dDistArg);
		}
		public bool isOver(Pt2d pt2dArg, double dDistArg) {
			switch (m_kind) {
			case Kind.Circle:
				{
					// Hit when the dLen of the point's offset from the centre is within dDistArg
					// of the radius: centre (0,0) and end (3,4) give radius 5, and (6,0) lies 6
					// away, a difference of 1, so it hits for any tolerance of 1 or more; a
					// negative tolerance never hits.
					double d1 = (pt2dArg - m_pt2dStart).dLen();
					double d2 = dDist;
					double dRes = d2 - d1;
					if (dRes < 0) dRes *= -1;
					
					if (0 <= dDistArg && dRes <= dDistArg) return true;
					break;
				}
			case Kind.Line:
				{
					double d1 = dDist;

					// 面積を求めて1辺で割って高さを算出する
					double d2 = (pt2dArg - m_pt2dStart).dLen();
					double d3 = (pt2dArg - m_pt2dEnd).dLen();
					double d4 = (d1 + d2 + d3) / 2;
					// Treating the three dLen results as side lengths, Heron's formula gives the
					// triangle's area; Math.Max clamps small negative products from rounding for
					// nearly collinear points, which would otherwise make Math.Sqrt return NaN.
					double d5 = Math.Sqrt(Math.Max(0, d4 * (d4 - d1) * (d4 - d2) * (d4 - d3)));

					// 2×area/length is the point's distance from the line, so the first test
					// compares it with dDistArg without dividing. The other two reject points far
					// past either end: for ends (0,0),(10,0), point (5,1) has height 1 and hits
					// with tolerance 1, while (20,0) has height 0 but is 20 from the start.
					if (d5 * 2 <= d1 * dDistArg && d2 < d1 + dDistArg &&
						d3 < d1 + dDistArg) return true;
					break;
				}
			}

			return false;
		}
	}/* End of public class Shape2d */
}
