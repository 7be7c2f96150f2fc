/*
 * Extends BaseLinkDocumentResultBean with an ElementGeometryPacker that carries the element's
 * extreme points and centre. The element and the optional link instances go to the base, and the
 * packer is set once here.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;


namespace VelbeNex.ElementSearchUtility.LinkDocumentSuite
{
    public class ResultBeanWithGeometryPacker : BaseLinkDocumentResultBean
    {
        private ElementGeometryPacker UseElementGeometryPackerField;

        /// <summary>
        /// A null packer is accepted and stored as given.
        /// </summary>
        public ResultBeanWithGeometryPacker(Element input, ElementGeometryPacker useGeo, RevitLinkInstance inputLink = null, List<RevitLinkInstance> lstParentLinkInstance = null) : base(input, inputLink, lstParentLinkInstance)
        {
            UseElementGeometryPackerField = null;
            UseElementGeometryPacker = useGeo;
        }

        public ElementGeometryPacker UseElementGeometryPacker
        {
            get
            {
                return UseElementGeometryPackerField;
            }

            private set
            {
                UseElementGeometryPackerField = value;
            }
        }
    }
}
