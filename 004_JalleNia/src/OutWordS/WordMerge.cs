// Stand-in for the product's WordMerge, which drove Word through Office interop (open the base
// document, insert each file at the selection, save as). Word is not on this machine, so the
// documents are joined with DocumentFormat.OpenXml; only the body content and its pictures are
// carried over, the base document's styles and page setup apply to all of it.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using A = DocumentFormat.OpenXml.Drawing;
using DW = DocumentFormat.OpenXml.Drawing.Wordprocessing;

namespace OutWordS
{
    public class WordMerge
    {
        /// <summary>
        /// Writes outPath as the base document followed by the content of each file, in order.
        /// </summary>
        public void InsertMerge(string baseDocPath, List<string> lstFilePaths, string outPath)
        {
            File.Copy(baseDocPath, outPath, true);
            using (WordprocessingDocument target = WordprocessingDocument.Open(outPath, true))
            {
                MainDocumentPart main = target.MainDocumentPart;
                Body body = main.Document.Body;
                SectionProperties lastSection = body.Elements<SectionProperties>().LastOrDefault();
                foreach (string filePath in lstFilePaths)
                {
                    using (WordprocessingDocument source = WordprocessingDocument.Open(filePath, false))
                    {
                        MainDocumentPart sourceMain = source.MainDocumentPart;
                        foreach (OpenXmlElement element in sourceMain.Document.Body.Elements().Where(e => !(e is SectionProperties)))
                        {
                            OpenXmlElement copy = element.CloneNode(true);
                            foreach (A.Blip blip in copy.Descendants<A.Blip>().Where(b => b.Embed != null))
                            {
                                ImagePart sourceImage = (ImagePart)sourceMain.GetPartById(blip.Embed);
                                ImagePart image = main.AddImagePart(sourceImage.ContentType);
                                using (Stream data = sourceImage.GetStream())
                                {
                                    image.FeedData(data);
                                }
                                blip.Embed = main.GetIdOfPart(image);
                            }
                            if (lastSection == null)
                            {
                                body.AppendChild(copy);
                            }
                            else
                            {
                                body.InsertBefore(copy, lastSection);
                            }
                        }
                    }
                }
                // Each file numbered its pictures from 1; Word wants them unique in one document.
                uint pictureId = 1;
                foreach (DW.DocProperties properties in body.Descendants<DW.DocProperties>())
                {
                    properties.Id = pictureId++;
                }
                main.Document.Save();
            }
        }
    }
}
