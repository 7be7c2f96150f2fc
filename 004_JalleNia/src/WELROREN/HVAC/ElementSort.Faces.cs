// Piece of WELROREN.HVAC.ElementSort (WELROREN/HVAC/ElementSort.cs) with the members its callers name and
// no file holds, written from them: ElementSort's own GetLeftAndRightReference/GetDirectionInstance and
// 003's OpearComprhsivPipelineSec (the section's elevation dimensions).
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace WELROREN.HVAC
{
    public partial class ElementSort
    {
        /// <summary>
        /// The vertical counterpart of GetLeftAndRightReference: the faces of the floors and beams among
        /// eles toward and away from the view's up direction, sorted along it. Four or more give the two
        /// inner ones, facing each other across the runs; one element's two give the one nearer the view
        /// origin. An element without a solid is skipped.
        /// </summary>
        public List<Reference> GetUpAndDownReference(List<Element> eles)
        {
            XYZ up = doc.ActiveView.UpDirection;
            List<PlanarFace> faces = new List<PlanarFace>();
            foreach (Element e in eles.Where(s => !(s is Wall)))
            {
                try
                {
                    faces.Add(GetFaceByDirction(e, up));
                    faces.Add(GetFaceByDirction(e, -up));
                }
                catch (Exception)
                {
                }
            }
            faces = faces.Where(s => s != null).OrderByDescending(s => s.Origin.DotProduct(up)).ToList();
            if (faces.Count >= 4)
                return new List<Reference> { GetReferenceOfFace(faces[1], up), GetReferenceOfFace(faces[faces.Count - 2], up) };
            if (faces.Count == 2)
                return new List<Reference> { GetReferenceOfFace(faces.OrderBy(s => s.Origin.DistanceTo(doc.ActiveView.Origin)).First(), up) };
            return new List<Reference>();
        }

        /// <summary>
        /// The face's own reference; a dimension along direction measures to it.
        /// </summary>
        private Reference GetReferenceOfFace(PlanarFace face, XYZ direction)
        {
            return face.Reference;
        }

        /// <summary>
        /// Each element's point on its face toward direction (GetFacePoint), up or sideways alike;
        /// elements without such a face are left out.
        /// </summary>
        private Dictionary<Element, XYZ> GetFaceDict(List<Element> eles, XYZ direction, bool isUp)
        {
            Dictionary<Element, XYZ> dict = new Dictionary<Element, XYZ>();
            foreach (Element e in eles)
            {
                XYZ point = GetFacePoint(e, direction);
                if (point != null)
                    dict.Add(e, point);
            }
            return dict;
        }
    }
}
