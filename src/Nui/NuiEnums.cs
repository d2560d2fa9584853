namespace Nui
{
	/// <summary>
	/// Which point of a control's box sits at its position; also the pivot for scale and rotation.
	/// The many names are synonyms the callers use.
	/// </summary>
	public enum HorizontalAnchor
	{
		Left,
		Center,
		Right,

		LEFT = Left,
		TextCentre = Left,
		HORIZONTAL_RIGHT_TO_LEFT = Left,
		LeftToCenter = Left,

		CENTER = Center,
		CENTRE = Center,
		Centre = Center,
		Centered = Center,
		Middle = Center,
		MIDDLE = Center,
		HORIZONTAL_LEFT_TO_RIGHT = Center,

		RIGHT = Right,
	}

	public enum VerticalAnchor
	{
		Top,
		Middle,
		Bottom,

		TOP = Top,
		Center = Middle,
		Centered = Middle,
		BOTTOM = Bottom,
	}

	/// <summary>
	/// How the lines of a flowing text sit inside its block.
	/// </summary>
	public enum Alignment
	{
		Left,
		Center,
		Right,

		CENTER = Center,
		CENTRE = Center,
		Centered = Center,
		MIDDLE = Center,
		FIRST_LINE_CENTER = Center,
	}

	public enum Orientation
	{
		Horizontal,
		Vertical,
	}

	/// <summary>
	/// Extra reach of a touch box beyond the control's box, in Nui units: top, right, bottom, left.
	/// </summary>
	public struct TouchOffset
	{
		public float top;
		public float right;
		public float bottom;
		public float left;

		public TouchOffset(float all)
			: this(all, all, all, all)
		{
		}

		public TouchOffset(float top, float right, float bottom, float left)
		{
			this.top = top;
			this.right = right;
			this.bottom = bottom;
			this.left = left;
		}
	}
}
