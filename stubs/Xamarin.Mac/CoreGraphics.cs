// Stand-in for macOS's CoreGraphics framework: the geometry structs (plain arithmetic) and the drawing
// types the macOS code names. Nothing is drawn: contexts and images only keep what they were made with.
using Foundation;
using ObjCRuntime;

namespace CoreGraphics
{
	public struct CGPoint : IEquatable<CGPoint>
	{
		public static readonly CGPoint Empty = default;
		public nfloat X, Y;
		public CGPoint(nfloat x, nfloat y) { X = x; Y = y; }
		public CGPoint(double x, double y) { X = (nfloat)x; Y = (nfloat)y; }
		public CGPoint(float x, float y) { X = x; Y = y; }
		public bool IsEmpty => X == 0 && Y == 0;
		public bool Equals(CGPoint o) => X == o.X && Y == o.Y;
		public override bool Equals(object obj) => obj is CGPoint p && Equals(p);
		public override int GetHashCode() => HashCode.Combine(X, Y);
		public static bool operator ==(CGPoint a, CGPoint b) => a.Equals(b);
		public static bool operator !=(CGPoint a, CGPoint b) => !a.Equals(b);
		public static CGPoint operator +(CGPoint p, CGSize s) => new CGPoint(p.X + s.Width, p.Y + s.Height);
		public static CGPoint operator -(CGPoint p, CGSize s) => new CGPoint(p.X - s.Width, p.Y - s.Height);
		public override string ToString() => $"{{X={X}, Y={Y}}}";
	}

	public struct CGSize : IEquatable<CGSize>
	{
		public static readonly CGSize Empty = default;
		public nfloat Width, Height;
		public CGSize(nfloat width, nfloat height) { Width = width; Height = height; }
		public CGSize(double width, double height) { Width = (nfloat)width; Height = (nfloat)height; }
		public CGSize(float width, float height) { Width = width; Height = height; }
		public CGSize(CGSize size) { Width = size.Width; Height = size.Height; }
		public bool IsEmpty => Width == 0 && Height == 0;
		public bool Equals(CGSize o) => Width == o.Width && Height == o.Height;
		public override bool Equals(object obj) => obj is CGSize s && Equals(s);
		public override int GetHashCode() => HashCode.Combine(Width, Height);
		public static bool operator ==(CGSize a, CGSize b) => a.Equals(b);
		public static bool operator !=(CGSize a, CGSize b) => !a.Equals(b);
		public override string ToString() => $"{{Width={Width}, Height={Height}}}";
	}

	public struct CGRect : IEquatable<CGRect>
	{
		public static readonly CGRect Empty = default;
		public CGPoint Location;
		public CGSize Size;
		public CGRect(nfloat x, nfloat y, nfloat width, nfloat height) { Location = new CGPoint(x, y); Size = new CGSize(width, height); }
		public CGRect(double x, double y, double width, double height) : this((nfloat)x, (nfloat)y, (nfloat)width, (nfloat)height) { }
		public CGRect(float x, float y, float width, float height) : this((nfloat)x, (nfloat)y, (nfloat)width, (nfloat)height) { }
		public CGRect(CGPoint location, CGSize size) { Location = location; Size = size; }
		public nfloat X { get => Location.X; set => Location.X = value; }
		public nfloat Y { get => Location.Y; set => Location.Y = value; }
		public nfloat Width { get => Size.Width; set => Size.Width = value; }
		public nfloat Height { get => Size.Height; set => Size.Height = value; }
		public nfloat Left => X;
		public nfloat Top => Y;
		public nfloat Right => X + Width;
		public nfloat Bottom => Y + Height;
		public bool IsEmpty => Width <= 0 || Height <= 0;
		public nfloat GetMinX() => X;
		public nfloat GetMinY() => Y;
		public nfloat GetMaxX() => X + Width;
		public nfloat GetMaxY() => Y + Height;
		public bool Contains(CGPoint p) => p.X >= X && p.X < X + Width && p.Y >= Y && p.Y < Y + Height;
		public bool Contains(nfloat x, nfloat y) => Contains(new CGPoint(x, y));
		public bool Contains(CGRect r) => r.X >= X && r.Y >= Y && r.GetMaxX() <= GetMaxX() && r.GetMaxY() <= GetMaxY();
		public CGRect Inset(nfloat dx, nfloat dy) => new CGRect(X + dx, Y + dy, Width - 2 * dx, Height - 2 * dy);
		public CGRect InsetRect(nfloat dx, nfloat dy) => Inset(dx, dy);
		public void Offset(nfloat dx, nfloat dy) { X += dx; Y += dy; }
		public void Intersect(CGRect r) => this = Intersect(this, r);
		public static CGRect Intersect(CGRect a, CGRect b)
		{
			var x = nfloat.Max(a.X, b.X); var y = nfloat.Max(a.Y, b.Y);
			var r = nfloat.Min(a.GetMaxX(), b.GetMaxX()); var t = nfloat.Min(a.GetMaxY(), b.GetMaxY());
			return r < x || t < y ? Empty : new CGRect(x, y, r - x, t - y);
		}
		public static CGRect Union(CGRect a, CGRect b)
		{
			var x = nfloat.Min(a.X, b.X); var y = nfloat.Min(a.Y, b.Y);
			return new CGRect(x, y, nfloat.Max(a.GetMaxX(), b.GetMaxX()) - x, nfloat.Max(a.GetMaxY(), b.GetMaxY()) - y);
		}
		public bool Equals(CGRect o) => Location == o.Location && Size == o.Size;
		public override bool Equals(object obj) => obj is CGRect r && Equals(r);
		public override int GetHashCode() => HashCode.Combine(Location, Size);
		public static bool operator ==(CGRect a, CGRect b) => a.Equals(b);
		public static bool operator !=(CGRect a, CGRect b) => !a.Equals(b);
		public override string ToString() => $"{{X={X}, Y={Y}, Width={Width}, Height={Height}}}";
	}
}
