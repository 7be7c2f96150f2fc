/*
 * Moves, rotates and mirrors Revit elements through ElementTransformUtils. The string-returning
 * methods give an empty string on success, or a RevitMessages text when the required element or id
 * set is missing; the void helpers return nothing. Most rotations convert degrees to radians and
 * turn about a vertical unbound line through an instance's location point, the midpoint of its
 * location curve, or a given base point. The list-based RotateElem reads the element list passed
 * to the constructor. Several helpers move an element by a vector and then straight back, so its
 * net position is unchanged.
 */
namespace JalleNia.CloudFamily.Utils.FamilyHelp
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Autodesk.Revit.DB;
	using Autodesk.Revit.DB.Plumbing;
	using Autodesk.Revit.DB.Mechanical;
	using Autodesk.Revit.DB.Electrical;

	using MepCurveHelp;
	using RevitAPI2016;

	public class RotateFamilyHelp
	{
		/// <summary>
		/// Element list read by the parameterless RotateElem; it stays null when the default
		/// constructor is used.
		/// </summary>
		private IList<Element> _listElem;
		/// <summary>
		/// Id set handed to RotateElements; getMainElement refills it, and the single-instance
		/// overloads replace it with a one-id list.
		/// </summary>
		private ICollection<ElementId> _icElemId;
		public RotateFamilyHelp()
		{
			_listElem = null;
			_icElemId = new List<ElementId>();
		}
		public RotateFamilyHelp(IList<Element> IlistElem)
		{
			_listElem = null;
			_icElemId = new List<ElementId>();
			_listElem = IlistElem;
		}
		private Element getMainElement()
		{
			Element mainElem = null;
			// The last FamilyInstance in the list becomes the rotation centre, while every
			// element, instance or not, is queued for the rotation. The field is refilled on each
			// call.
			_icElemId.Clear();
			foreach (Element el in _listElem) {
				if (el is FamilyInstance) {
					mainElem = el;
				}
				_icElemId.Add(el.Id);
			}
			return mainElem;
		}
		private Line getMainElemRotateLine(Document doc,Element elem)
		{
			Line line = null;
			if (elem is FamilyInstance) {
				Location location = elem.Location;
				LocationPoint lp = location as LocationPoint;
				// A point-based instance uses its insertion point; otherwise the axis passes
				// through the midpoint of its location curve, at normalized parameter 0.5.
				XYZ pt = lp != null ? lp.Point : (location as LocationCurve).Curve.Evaluate(0.5, true);
				
				line = Line.CreateUnbound(pt,new XYZ(0,0,1));
			}
			
			return line;
		}
		/// <summary>
		/// Needs the list-taking constructor. Every listed element turns about the vertical axis
		/// through the last FamilyInstance in that list.
		/// </summary>
		public string RotateElem(Document doc, double degree)
		{
			string msg = "";
			Element elem = null;
			elem = getMainElement();
			// With no FamilyInstance in the list, nothing is rotated and the message text is
			// returned.
			if (elem == null) {
				msg = RevitMessages.Instance.GetMessage(16036);
				return msg;
			}
			Line line = getMainElemRotateLine(doc,elem);
			// Degrees to radians: 90 / 180 * π gives about 1.5708.
			double radian = degree / 180 * Math.PI;
			ElementTransformUtils.RotateElements(doc, _icElemId, line, radian);
			return msg;
		}
		/// <summary>
		/// Rotates only this instance about the vertical axis through its own location.
		/// </summary>
		public string RotateElem(Document doc, FamilyInstance fi, double degree)
		{
			string msg = "";
			if (fi == null) {
				msg = RevitMessages.Instance.GetMessage(10040);
				return msg;
			}
			
			Line line = getMainElemRotateLine(doc,fi);
			double radian = degree / 180 * Math.PI;
			_icElemId = new List<ElementId>();
			_icElemId.Add(fi.Id);
			ElementTransformUtils.RotateElements(doc, _icElemId, line, radian);
			return msg;
		}
		/// <param name="basePoint">在该点创建虚拟线作为旋转轴</param>
		public string RotateElem(Document doc, ICollection<ElementId> icElemId, double degree, XYZ basePoint)
		{
			string msg = "";
			// A null or empty id collection returns a message, and nothing is rotated.
			if (icElemId == null || icElemId.Count < 1) {
				msg = RevitMessages.Instance.GetMessage(16108);
				return msg;
			}
			
			// The two points, basePoint and one unit above it, define a vertical direction that
			// LineExtend turns into an unbound axis.
			LineExtend le = new LineExtend(basePoint,basePoint.Add(new XYZ(0,0,1)));
			le.MakeUnBound();
			Line line = le.Line;
			double radian = degree / 180 * Math.PI;
			ElementTransformUtils.RotateElements(doc, icElemId, line, radian);
			return msg;
		}
		/// <summary>
		/// Rotates about an arbitrary axis through basePnt along vector, instead of a vertical one.
		/// </summary>
		public string RotateElem(FamilyInstance fi, XYZ basePnt, XYZ vector, double degree)
		{
			if(fi==null)return RevitMessages.Instance.GetMessage(10040);
			
			Document doc = fi.Document;
			Line line;
			line = line = Line.CreateUnbound(basePnt, vector);
			double radian = degree / 180d * Math.PI;
			_icElemId = new List<ElementId>();
			_icElemId.Add(fi.Id);
			ElementTransformUtils.RotateElements(doc, _icElemId, line, radian);
			return "";		
		}
		public string RotatesElem(FamilyInstance fi, XYZ basePnt, XYZ vector, double degree)
		{
			if(fi==null)return RevitMessages.Instance.GetMessage(10040);

			Document doc = fi.Document;
			Line line = Line.CreateUnbound(basePnt, vector);
			ElementTransformUtils.RotateElement(doc, fi.Id, line, degree);
			return "";
		}
		
		public string MoveElem(FamilyInstance fi, XYZ moveToPoint)
		{
			if(fi==null)return RevitMessages.Instance.GetMessage(10040);

			Document doc = fi.Document;
			XYZ basePnt;
			// The instance must be point-based. An instance at (1,2,0) moved to (4,2,0) gets the
			// vector (3,0,0).
			basePnt = (fi.Location as LocationPoint).Point;
			XYZ moveVector =moveToPoint.Subtract(basePnt);
			ElementTransformUtils.MoveElement(doc, fi.Id, moveVector);
			return "";
		}
		/// <summary>
		/// Moves by a relative vector rather than to a target point.
		/// </summary>
		public string MoveElem(XYZ moveVector,FamilyInstance fi)
		{
			if(fi==null)return RevitMessages.Instance.GetMessage(10040);
			
			Document doc = fi.Document;
			ElementTransformUtils.MoveElement(doc, fi.Id, moveVector);
			return "";
		}
		/// <summary>
		/// The second move reverses the first, so the instance ends where it started.
		/// </summary>
		public string MoveFamilyInstance(FamilyInstance fi, XYZ moveToPoint)
		{
			if(fi==null)return RevitMessages.Instance.GetMessage(10040);

			Document doc = fi.Document;
			ElementTransformUtils.MoveElement(doc, fi.Id, moveToPoint);
			ElementTransformUtils.MoveElement(doc, fi.Id, -1.0 * moveToPoint);
			return "";
		}
		/// <summary>
		/// Shifts the pipe 0.001 along the X basis of its end connector, then by the same amount
		/// back, leaving no net displacement.
		/// </summary>
		public void MovePiping(Pipe pipe)
		{
			Document doc = pipe.Document;
			PipeExtend<Pipe> pe = new PipeExtend<Pipe>(pipe);
			XYZ moveVec = pe.EndConnector.Connector.CoordinateSystem.BasisX;
			ElementTransformUtils.MoveElement(doc, pipe.Id, 0.001 * moveVec);
			ElementTransformUtils.MoveElement(doc, pipe.Id, -0.0010 * moveVec);
		}
		public void MovePiping(Pipe pipe, XYZ baseVector)
		{
			Document doc = pipe.Document;
			PipeExtend<Pipe> pe = new PipeExtend<Pipe>(pipe);
			XYZ moveVec = baseVector;
			ElementTransformUtils.MoveElement(doc, pipe.Id, 0.001 * moveVec);
			ElementTransformUtils.MoveElement(doc, pipe.Id, -0.0010 * moveVec);
		}
		/// <summary>
		/// Same round trip as for a pipe, followed by a document regeneration.
		/// </summary>
		public void MovePiping(Duct duct)
		{
			Document doc = duct.Document;
			PipeExtend<Duct> pe = new PipeExtend<Duct>(duct);
			XYZ moveVec = pe.EndConnector.Connector.CoordinateSystem.BasisX;
			ElementTransformUtils.MoveElement(doc, duct.Id, 0.001 * moveVec);
			ElementTransformUtils.MoveElement(doc, duct.Id, -0.0010 * moveVec);
			doc.Regenerate();
		}
		public void MoveCableTray(CableTray cableTray)
		{
			Document doc = cableTray.Document;
			PipeExtend<CableTray> pe = new PipeExtend<CableTray>(cableTray);
			XYZ moveVec = pe.EndConnector.Connector.CoordinateSystem.BasisX;
			ElementTransformUtils.MoveElement(doc, cableTray.Id, 0.001 * moveVec);
			ElementTransformUtils.MoveElement(doc, cableTray.Id, -0.0010 * moveVec);
			doc.Regenerate();
		}
		public void MovePiping(Element elem,XYZ vector)
		{
			Document doc = elem.Document;
			ElementTransformUtils.MoveElement(doc, elem.Id, 0.001 * vector);
			ElementTransformUtils.MoveElement(doc, elem.Id, -0.0010 * vector);
			doc.Regenerate();
		}
		public void MoveElements(XYZ moveVector, IList<Element> listElem)
		{
			// The document comes from the first element, so the list must hold at least one
			// element; all ids move together in one call.
			Document doc = listElem[0].Document;
			List<ElementId> icElemId = new List<ElementId>();
			foreach (Element el in listElem) {
				icElemId.Add(el.Id);
			}
			ElementTransformUtils.MoveElements(doc, icElemId, moveVector);
		}
		public void MoveElement(XYZ moveVector, Element elem)
		{
			Document doc = elem.Document;
			List<ElementId> icElemId = new List<ElementId>();
			icElemId.Add(elem.Id);
			ElementTransformUtils.MoveElements(doc, icElemId, moveVector);
		}
		/// <summary>
		/// A null note is skipped silently. Otherwise the note moves by the vector and back.
		/// </summary>
		public void MoveTextNote(TextNote text, XYZ vector)
		{
			if (text != null) {
				Document doc = text.Document;
				ElementTransformUtils.MoveElement(doc, text.Id, vector);
				ElementTransformUtils.MoveElement(doc, text.Id, -vector);
			}
		}
		
		public void MirrorFamilyInstance(FamilyInstance fi,XYZ xVec,XYZ yVec,XYZ mirrorPnt)
		{
			Document doc	= fi.Document;
			// The mirror plane is built from xVec and mirrorPnt.
			Plane pln		= RevitVersionExtension.CreatePlanByNormalAndOrigin(xVec,mirrorPnt);
			ElementTransformUtils.MirrorElement(doc, fi.Id, pln);
		}
	}
}
