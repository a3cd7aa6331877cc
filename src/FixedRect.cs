/// <summary>
/// Rect with FixedPoint edges, for screen areas. The four edges are stored; width, height and
/// center follow from them.
/// </summary>
public struct FixedRect
{
	public FixedPoint xMin;
	public FixedPoint yMin;
	public FixedPoint xMax;
	public FixedPoint yMax;

	public FixedRect( FixedPoint fX, FixedPoint fY, FixedPoint fWidth, FixedPoint fHeight )
	{
		xMin = fX;
		yMin = fY;
		xMax = fX + fWidth;
		yMax = fY + fHeight;
	}

	public FixedRect( FixedRect rect )
	{
		this = rect;
	}

	public static FixedRect MinMaxRect( FixedPoint fXMin, FixedPoint fYMin, FixedPoint fXMax, FixedPoint fYMax )
	{
		return new FixedRect( fXMin, fYMin, fXMax - fXMin, fYMax - fYMin );
	}

	public FixedPoint width { get { return xMax - xMin; } }

	public FixedPoint height { get { return yMax - yMin; } }

	/// <summary>
	/// Setting the center moves the rect and keeps its size.
	/// </summary>
	public FixedVector2 center
	{
		get { return new FixedVector2( ( xMin + xMax ) / 2, ( yMin + yMax ) / 2 ); }
		set
		{
			FixedPoint fWidth = width;
			FixedPoint fHeight = height;
			xMin = value.x - fWidth / 2;
			yMin = value.y - fHeight / 2;
			xMax = xMin + fWidth;
			yMax = yMin + fHeight;
		}
	}

	/// <summary>
	/// As Rect.Contains, the min edges are inside and the max edges outside.
	/// </summary>
	public bool Contains( FixedVector2 v )
	{
		return v.x >= xMin && v.x < xMax && v.y >= yMin && v.y < yMax;
	}
}
