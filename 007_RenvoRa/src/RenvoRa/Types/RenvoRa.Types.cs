/*
 * Enumerations naming section kinds, section states, drawing tools, design modes and line styles.
 */
namespace RenvoRa.Types
{
	/// <summary>
	/// Members number from zero in declaration order, so reordering them changes their integer
	/// values.
	/// </summary>
	public enum SectionType : int
	{
		Text,
		Line,
		Image,
		Arrow,
		Section
	}

	public enum SectionStatusType : int
	{
		Normal,
		Inserting,
		Moving,
		Selected
	}

	public enum DrawToolType : int
	{
		Pointer,
		Line,
		Widget,
		Text,
		Image,
		Arrow,
		Node,
		Select
	}

	public enum DesignStatusType : int
	{
		Insert,
		Edit,
		None,
		Normal
	}

	public enum LineType : int
	{
		Line,
		DottedLine,
		DashDot,
		Dash
	}
};
