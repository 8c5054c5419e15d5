/*
 * Keeps English error texts for Plane as constants. _EX_MSG takes an exception message through its
 * {0} placeholder, while the other entries carry no placeholder.
 */
namespace img_prinerix.Properties {
/// <summary>Planeのエラー文</summary>
public static class Plane_str {
	public const string _EX_MSG = "Exception: {0}";
	public const string calcBmpFromPlane_Error = "Plane: the bitmap could not be made from the plane.";
	/// <summary>
	/// Text for a rectangle argument smaller than 1 x 1.
	/// </summary>
	public const string calcBmpFromPlanePart_rectOrgArgError = "The rectangle must be at least 1 x 1.";
	public const string calcBmpFromPlanePart_Error = "Plane: the bitmap could not be made from the part of the plane.";
	/// <summary>
	/// These entries cover the FreeImage and .NET decode paths, including the case where FreeImage
	/// is not available.
	/// </summary>
	public const string calcDepthOfFreeImage_Error = "Plane: FreeImage could not read the depth of the image.";
	public const string calcPlaneFromBstrByFreeImage_Error = "Plane: FreeImage could not decode the image.";
	public const string calcPlaneFromBstrByDotNet_Error = "Plane: .NET could not decode the image.";
	public const string calcFiBmpOfPl_NotAvailable = "Plane: FreeImage is not available.";
	public const string calcFiBmpOfPl_Error = "Plane: the FreeImage bitmap could not be made from the plane.";
} // class Plane_str
} // namespace img_prinerix.Properties
