namespace coor {
	/// <summary>3次元のベクトル</summary>
	public class Ve3d : Coor3d {
		/// <summary>
		/// Copies via ad3d, so an empty source gives an empty vector.
		/// </summary>
		public Ve3d(Coor3d co3dArg) : base(co3dArg.ad3d) { }
	}/* End of public class Ve3d */
}
