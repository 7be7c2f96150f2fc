/*
 * Content kinds for filling: text, image, table, paragraph start and paragraph end.
 */
namespace WordMLHelperUtil.Entity;

public enum FillContentType
{
	TXT,
	IMG,
	TBL,
	PARAGRAPH_BEGIN,
	PARAGRAPH_END
}
