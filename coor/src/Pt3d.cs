/*
 * Adds point operations to the three-dimensional coordinate: copy constructors that go through
 * ad3d, adding a Ve3d to give a Pt3d, subtracting two points to give a Ve3d, and a weighted
 * average of two points, each delegating to the protected Coor3d operations.
 */
namespace coor {
	/// <summary>3次元の位置座標</summary>
	public class Pt3d : Coor3d {
		public Pt3d() : base() { }
		public Pt3d(double dXArg, double dYArg, double dZArg) :
			base(dXArg, dYArg, dZArg) { }
		public Pt3d(double[] ad3dArg) : base(ad3dArg) { }
		public Pt3d(Coor3d co3dArg) : base(co3dArg.ad3d) { }
		public Pt3d(Pt3d d3PArg) : base(d3PArg.ad3d) { }
		public Pt3d(Ve3d d3VArg) : base(d3VArg.ad3d) { }


		/// <summary>[STATIC]2つの座標を足す</summary>
		public static Pt3d calcPt3dAdd(Pt3d pt3dArg, Ve3d ve3dArg) {
			// Null operands are not allowed, as a null from calcCo3dAdd reaches the Pt3d(Coor3d)
			// constructor, which reads ad3d; an empty operand gives an empty Pt3d.
			return new Pt3d(calcCo3dAdd(pt3dArg, ve3dArg));
		}
		/// <summary>[STATIC]2つの座標を足す</summary>
		public static Pt3d operator +(Pt3d pt3dArg, Ve3d ve3dArg) {
			return calcPt3dAdd(pt3dArg, ve3dArg);
		}
		/// <summary>[STATIC]2つの座標を引く</summary>
		public static Ve3d calcVe3dSub(Pt3d pt3d1Arg, Pt3d pt3d2Arg) {
			return new Ve3d(calcCo3dSub(pt3d1Arg, pt3d2Arg));
		}
		/// <summary>[STATIC]2つの座標を引く</summary>
		public static Ve3d operator -(Pt3d pt3d1Arg, Pt3d pt3d2Arg) {
			return calcVe3dSub(pt3d1Arg, pt3d2Arg);
		}
		// 2座標を定数で内分する
		public static Pt3d calcPt3dInDivi(Pt3d pt3d1Arg, double d1Arg,
			Pt3d pt3d2Arg, double d2Arg
		) {
			return new Pt3d(calcCo3dInDivi(pt3d1Arg, d1Arg, pt3d2Arg, d2Arg));
		}
	}/* End of public class Pt3d */
}
