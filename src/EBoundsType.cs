/// <summary>
/// Bounds shapes: ground circle or rectangle, bounding sphere or box, or unknown.
/// </summary>
public enum EBoundsType
{
    Unknown,
	GroundCircle,
	BoundingSphere,
	GroundRectangle,
	BoundingBox
}
