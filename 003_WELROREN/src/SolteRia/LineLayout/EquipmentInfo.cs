/*
 * Carries a pipe's type, system, standard, material and GUID as plain settable strings, with no
 * validation.
 */
namespace SolteRia.LineLayout
{
	public class EquipmentInfo
	{
		public string PipeType { get; set; }

		public string PipeSystem { get; set; }

		public string Standard { get; set; }

		public string PipeMaterial { get; set; }

		public string PipeGuid { get; set; }
	}
}
