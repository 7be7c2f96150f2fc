/*
 * Fills a Word template in two passes. GetAllTagInfo scans every Text node for {name} marks and,
 * for a mark inside a table, records an empty grid of that table's rows and cells. The caller adds
 * TxtInfo or ImgInfo items to those cells and passes the list to GenerateWordDocument. That method
 * copies the template to a scratch file, removes each mark, appends each cell's contents to the
 * matching cell of the table holding the mark, saves, and copies the result to outPath.
 * m_pictureId numbers new pictures across calls on the same instance.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using WordMLHelperUtil.Entity;
using A = DocumentFormat.OpenXml.Drawing;
using DW = DocumentFormat.OpenXml.Drawing.Wordprocessing;
using PIC = DocumentFormat.OpenXml.Drawing.Pictures;

namespace WordMLHelperUtil
{
    /// <summary>
    /// Fills a .docx template through DocumentFormat.OpenXml. A fill area is written in the
    /// template as {name} inside one run of text; a fill area standing in a table takes the
    /// contents added to that table's cells.
    /// </summary>
    public class WordMLHelper
    {
        /// <summary>
        /// English Metric Units per pixel at 96 dpi: 914400 per inch / 96 = 9525, so a width of 200
        /// pixels becomes 1,905,000 EMU.
        /// </summary>
        private const long EmuPerPixel = 9525;

        /// <summary>
        /// This counter starts at 1 and only grows. It is never reset, so ids continue across
        /// GenerateWordDocument calls on one instance.
        /// </summary>
        private uint m_pictureId = 1;

        /// <summary>
        /// Reads every fill area of the template; the stream is closed afterwards.
        /// </summary>
        public List<TagInfo> GetAllTagInfo(Stream templateStream)
        {
            List<TagInfo> lstTagInfo = new List<TagInfo>();
            // The using disposes the passed stream here, so the same stream cannot be handed to
            // GenerateWordDocument afterwards; a second stream over the template is needed.
            using (templateStream)
            using (WordprocessingDocument doc = WordprocessingDocument.Open(templateStream, false))
            {
                // Each Text node is searched on its own, so a mark whose braces and name fall in
                // different Text nodes is not found.
                foreach (Text text in doc.MainDocumentPart.Document.Body.Descendants<Text>())
                {
                    // Ancestors lists the nearest parent first, so for a nested table this is the
                    // inner table.
                    Table table = text.Ancestors<Table>().FirstOrDefault();
                    foreach (string tag in FindTags(text.Text))
                    {
                        // Each mark gets its own ReadTable grid, so two marks in one table yield
                        // two separate grids, and repeated names yield repeated entries.
                        lstTagInfo.Add(new TagInfo { TagTips = tag, Tbl = table == null ? null : ReadTable(table) });
                    }
                }
            }
            return lstTagInfo;
        }

        /// <summary>
        /// Writes the template to outPath with each fill area's mark removed and the contents of
        /// its table cells added; the template stream is closed afterwards.
        /// </summary>
        public void GenerateWordDocument(Stream templateStream, string outPath, List<TagInfo> lstTagInfo)
        {
            string tmpFile = Assistance.CreateTmpFile(".docx");
            using (templateStream)
            using (FileStream tmp = File.Create(tmpFile))
            {
                // The template is copied to a file so that Open can edit it in place without
                // writing to the caller's stream.
                templateStream.CopyTo(tmp);
            }
            using (WordprocessingDocument doc = WordprocessingDocument.Open(tmpFile, true))
            {
                MainDocumentPart main = doc.MainDocumentPart;
                foreach (TagInfo tagInfo in lstTagInfo)
                {
                    string mark = "{" + tagInfo.TagTips + "}";
                    // The search starts from the top of the body each time. With repeated tag
                    // names, each TagInfo therefore takes the next Text that still holds the mark,
                    // because earlier ones have already been cleared.
                    Text text = main.Document.Body.Descendants<Text>().FirstOrDefault(t => t.Text.Contains(mark));
                    if (text == null)
                    {
                        continue;
                    }
                    // Replace removes every copy of the mark in this Text node, not only the first
                    // one.
                    text.Text = text.Text.Replace(mark, string.Empty);
                    Table table = text.Ancestors<Table>().FirstOrDefault();
                    // A mark outside a table, or a TagInfo without a grid, only has its mark
                    // removed.
                    if (tagInfo.Tbl == null || table == null)
                    {
                        continue;
                    }
                    List<TableRow> rows = table.Elements<TableRow>().ToList();
                    // Rows and cells are paired by index. A grid with more rows or cells than the
                    // table makes rows[i] or cells[j] throw ArgumentOutOfRangeException.
                    for (int i = 0; i < tagInfo.Tbl.Rows.Count; i++)
                    {
                        List<TableCell> cells = rows[i].Elements<TableCell>().ToList();
                        for (int j = 0; j < tagInfo.Tbl.Rows[i].Cells.Count; j++)
                        {
                            foreach (object content in tagInfo.Tbl[i, j].Contents)
                            {
                                FillCell(main, cells[j], content);
                            }
                        }
                    }
                }
                main.Document.Save();
            }
            // The scratch file stays in the temp folder until RemoveAllTmpFile is called.
            File.Copy(tmpFile, outPath, true);
        }

        private static List<string> FindTags(string text)
        {
            List<string> tags = new List<string>();
            ResearchState state = ResearchState.NOT_IN_FILL_AREA;
            int start = 0;
            // A second { restarts the area, an unclosed { is dropped, and a } outside an area is
            // ignored. For example, "a{x}b{y" gives ["x"], "{a{b}" gives ["b"], and "{}" gives one
            // empty name.
            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] == '{')
                {
                    state = ResearchState.IN_FILL_AREA;
                    start = i + 1;
                }
                else if (text[i] == '}' && state == ResearchState.IN_FILL_AREA)
                {
                    tags.Add(text.Substring(start, i - start));
                    state = ResearchState.NOT_IN_FILL_AREA;
                }
            }
            return tags;
        }

        private static TableStructureInfo ReadTable(Table table)
        {
            TableStructureInfo info = new TableStructureInfo();
            // Only direct child rows and cells are counted, so a row or cell wrapped in another
            // element is not in the grid.
            foreach (TableRow row in table.Elements<TableRow>())
            {
                RowStructureInfo rowInfo = new RowStructureInfo();
                foreach (TableCell cell in row.Elements<TableCell>())
                {
                    rowInfo.Cells.Add(new CellStructureInfo());
                }
                info.Rows.Add(rowInfo);
            }
            return info;
        }

        /// <summary>
        /// Appends the content to the cell's last paragraph. A picture without a path is left out.
        /// </summary>
        private void FillCell(MainDocumentPart main, TableCell cell, object content)
        {
            // A cell with no paragraph gets a new one, because runs must sit inside a paragraph.
            Paragraph paragraph = cell.Elements<Paragraph>().LastOrDefault() ?? cell.AppendChild(new Paragraph());
            if (content is TxtInfo txtInfo)
            {
                Run run = new Run(new Text(txtInfo.Content ?? string.Empty) { Space = DocumentFormat.OpenXml.SpaceProcessingModeValues.Preserve });
                // A Word colour number keeps red in its low byte, so the bytes are reordered to
                // RRGGBB hex. For example, 255 gives FF0000 and 65280 gives 00FF00. A null or
                // non-integer value adds no colour to the run.
                if (int.TryParse(txtInfo.ForeColor, out int wordColor))
                {
                    run.PrependChild(new RunProperties(new Color { Val = $"{wordColor & 0xFF:X2}{(wordColor >> 8) & 0xFF:X2}{(wordColor >> 16) & 0xFF:X2}" }));
                }
                paragraph.AppendChild(run);
            }
            else if (content is ImgInfo imgInfo && !string.IsNullOrEmpty(imgInfo.ImgPath))
            {
                paragraph.AppendChild(new Run(CreatePicture(main, imgInfo)));
            }
        }

        private Drawing CreatePicture(MainDocumentPart main, ImgInfo imgInfo)
        {
            string extension = Path.GetExtension(imgInfo.ImgPath).ToLowerInvariant();
            // Only .jpg and .jpeg are stored as JPEG; any other extension is stored as PNG,
            // whatever the file holds.
            ImagePart imagePart = main.AddImagePart(extension == ".jpg" || extension == ".jpeg" ? ImagePartType.Jpeg : ImagePartType.Png);
            using (FileStream image = File.OpenRead(imgInfo.ImgPath))
            {
                imagePart.FeedData(image);
            }
            long cx = imgInfo.Width * EmuPerPixel;
            long cy = imgInfo.Height * EmuPerPixel;
            // Post-increment means the first picture from an instance gets id 1, the next one 2,
            // and so on.
            uint id = m_pictureId++;
            return new Drawing(new DW.Inline(
                new DW.Extent { Cx = cx, Cy = cy },
                new DW.DocProperties { Id = id, Name = "Picture " + id },
                new A.Graphic(new A.GraphicData(new PIC.Picture(
                    new PIC.NonVisualPictureProperties(new PIC.NonVisualDrawingProperties { Id = 0U, Name = Path.GetFileName(imgInfo.ImgPath) }, new PIC.NonVisualPictureDrawingProperties()),
                    new PIC.BlipFill(new A.Blip { Embed = main.GetIdOfPart(imagePart) }, new A.Stretch(new A.FillRectangle())),
                    new PIC.ShapeProperties(new A.Transform2D(new A.Offset { X = 0L, Y = 0L }, new A.Extents { Cx = cx, Cy = cy }), new A.PresetGeometry { Preset = A.ShapeTypeValues.Rectangle })))
                { Uri = "http://schemas.openxmlformats.org/drawingml/2006/picture" })));
        }
    }
}
