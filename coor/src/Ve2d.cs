namespace coor {
	/// <summary>2次元のベクトル</summary>
	public class Ve2d : Coor2d {
		public Ve2d(Coor2d co2dArg) : base(co2dArg.ad2d) { }


		/// <summary>ベクトルの長さ</summary>
		public double dLen() {
			// An empty vector gives 0 here, not D_ERROR.
			return calcDLen(this);
		}
	}/* End of public class Ve2d */
}
