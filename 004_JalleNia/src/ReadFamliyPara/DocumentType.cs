/*
 * Revit document kinds: project, family, their templates, and Unknown.
 */
namespace ReadFamliyPara;

public enum DocumentType
{
	Project,
	Family,
	ProjectTemplate,
	FamilyTemplate,
	Unknown
}
