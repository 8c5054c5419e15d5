/*
 * Checks the coor geometry types against concrete results: point and vector arithmetic with
 * conversion to System.Drawing values, the empty coordinate, weighted division between 3-D points,
 * a spline fitted to sample points, and hit testing of circle and line shapes.
 */
using System.Drawing;
using coor;
using Xunit;

public class CoorTests {
	[Fact]
	public void pt2dAndVe2d() {
		Pt2d pt2d1 = new Pt2d(1, 2);
		Pt2d pt2d2 = new Pt2d(new PointF(4.5f, 6));
		Ve2d ve2d = pt2d2 - pt2d1;
		Assert.Equal(new double[] { 3.5, 4 }, ve2d.ad2d);
		Assert.Equal(new double[] { 4.5, 6 }, (pt2d1 + ve2d).ad2d);
		// Conversion to Point and Size drops the fraction here: 4.5 gives 4 and 3.5 gives 3.
		Assert.Equal(new Point(4, 6), pt2d2.pt);
		Assert.Equal(new PointF(4.5f, 6), pt2d2.ptf);
		Assert.Equal(new Size(3, 4), new Sz2d(ve2d).sz);
		Assert.Equal(7, new Sz2d(new Size(7, 8)).iWid);
		Assert.Equal(new Point(7, 8), new Pt2d(new Point(7, 8)).pt);
		Assert.Equal(new PointF[] { new PointF(-1.5f, 2.7f), new PointF(4.5f, -2) },
			Pt2d.convApt2dToAptf(new Pt2d[] { new Pt2d(-1.5, 2.7), new Pt2d(4.5, -2) }));

		// A Coor2d built from a single value is empty: it has no array, prints "[EMPTY]", and
		// converts to Point (−32768,−32768) and to a 0×0 Size.
		Coor2d co2dEmpty = new Coor2d(new double[] { 1 });
		Assert.True(co2dEmpty.isEmpty);
		Assert.Null(co2dEmpty.ad2d);
		Assert.Equal("[EMPTY]", co2dEmpty.ToString());
		Assert.Equal(new Point(-32768, -32768), new Pt2d(co2dEmpty).pt);
		Assert.Equal(new Size(0, 0), new Sz2d(co2dEmpty).sz);
	}

	[Fact]
	public void pt3dAndVe3d() {
		Pt3d pt3d1 = new Pt3d(1, 2, 3);
		Pt3d pt3d2 = new Pt3d(new double[] { 2, 4, 7 });
		Ve3d ve3d = pt3d2 - pt3d1;
		Assert.Equal(new double[] { 1, 2, 4 }, ve3d.ad3d);
		Assert.Equal(new double[] { 2, 4, 7 }, (pt3d1 + ve3d).ad3d);
		// Each weight applies to its own point, (3·p1 + 1·p2)/4, so x = (3·1 + 2)/4 = 1.25;
		// weights that sum to 0 give an empty point.
		Assert.Equal(new double[] { 1.25, 2.5, 4 }, Pt3d.calcPt3dInDivi(pt3d1, 3, pt3d2, 1).ad3d);
		Assert.True(Pt3d.calcPt3dInDivi(pt3d1, 1, pt3d2, -1).isEmpty);
	}

	[Fact]
	public void nSpline() {
		NSpline spline = new NSpline();
		// setData returns false when it accepts the data. For (0,0),(1,1),(2,0) with zero end
		// curvature, the middle second derivative is −3 from 4M = 6·(−1−1), so at 0.5 the value is
		// −3·0.125/6 + 1.5·0.5 = 0.6875; outside 0..2 the result is 0.
		Assert.False(spline.setData(new Coor2d[] { new Pt2d(0, 0), new Pt2d(1, 1), new Pt2d(2, 0) }));
		Assert.Equal(1, spline.getValFor(1), 9);
		Assert.Equal(0.6875, spline.getValFor(0.5), 9);
		Assert.Equal(0.6875, spline.getValFor(1.5), 9);
		Assert.Equal(0, spline.getValFor(-5), 9);
		Assert.Equal(0, spline.getValFor(5), 9);

		// Collinear points give the straight line back, so 1.5 maps to 3.
		Assert.False(spline.setData(new double[] { 0, 2, 4 }, new double[] { 0, 4, 8 }));
		Assert.Equal(3, spline.getValFor(1.5), 9);

		// Repeated x, unordered x or arrays of different lengths make setData return true.
		Assert.True(spline.setData(new Coor2d[] { new Pt2d(0, 0), new Pt2d(0, 1) }));
		Assert.True(spline.setData(new double[] { 0, 2, 1 }, new double[] { 0, 4, 8 }));
		Assert.True(spline.setData(new double[] { 0, 2 }, new double[] { 0 }));
	}

	[Fact]
	public void shape2d() {
		Shape2d shapeCircle = new Shape2d(Shape2d.Kind.Circle, new Point(0, 0), new Point(3, 4));
		// The circle is centred at (0,0) and passes through (3,4), so its radius is 5; (0,−5) lies
		// on it within 0.5, and a negative tolerance matches nothing.
		Assert.Equal(5, shapeCircle.dDist, 9);
		Assert.True(shapeCircle.isOver(new Point(0, -5), 0.5));
		Assert.False(shapeCircle.isOver(new Point(1, 1), 0.5));
		Assert.False(shapeCircle.isOver(new Point(0, -5), -1));

		Shape2d shapeLine = new Shape2d(Shape2d.Kind.Line, new Pt2d(0, 0), new Pt2d(10, 0));
		// The line is a segment: (15,0.5) is near the extended line but lies past the end at x =
		// 10.
		Assert.True(shapeLine.isOver(new Pt2d(5, 1), 2));
		Assert.False(shapeLine.isOver(new Pt2d(5, 3), 2));
		Assert.False(shapeLine.isOver(new Pt2d(15, 0.5), 2));
		Assert.True(new Shape2d(Shape2d.Kind.Line, new Point(0, 0), new Point(10, 10)).isOver(new Point(6, 6), 1));

		// setParam returns false and turns the shape into a vertical line of length 2, which (5,1)
		// no longer touches; a default shape matches no point.
		Assert.False(shapeLine.setParam(Shape2d.Kind.Line, new Point(0, 0), new Point(0, 2)));
		Assert.Equal(2, shapeLine.dDist, 9);
		Assert.False(shapeLine.isOver(new Pt2d(5, 1), 2));
		Assert.False(new Shape2d().isOver(new Pt2d(0, 0), 100));
	}
}
