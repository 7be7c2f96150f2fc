/*
 * Holds one named property with its value and a code value, all as plain settable strings.
 */
namespace SolteRia.LineLayout
{
	public class LinePropertyData
	{
		public string PropertyName { get; set; }

		public string PropertyValue { get; set; }

		public string codeValue { get; set; }
	}
}
