/*
 * Lines up parallel MEP curves in a Revit model at an even spacing from a datum line the user
 * picks. GetDatumLine runs a pick loop until it gets a usable datum, flattened to Z = 0 and
 * shifted onto the clicked edge when the element has a width. It also records that element's
 * insulation thickness in a field. GetElementsByRectangle then gathers the other elements that are
 * parallel to the datum. One of the OrderBy methods moves them one by one along a perpendicular
 * vector, using ElementTransformUtils, so the caller must have a transaction open.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using JalleNia.CloudFamily.Utils;
using JalleNia.CloudFamily.Utils.FilterElement;
using MepCurveHelp = JalleNia.CloudFamily.Utils.MepCurveHelp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace WELROREN.Plumbing
{
  public class OrderElemsBySpacing
  {
    /// <summary>
    /// uiDocument, document and selection are set only by the constructor that takes
    /// ExternalCommandData. After the parameterless constructor, only the static picker,
    /// GetDiameterOrWidth and JudgElemsCategory can run without a null reference.
    /// </summary>
    private UIDocument uiDocument;
    private Document document;
    private Selection selection;
    /// <summary>
    /// Written by GetDatumLine from the datum element and read by OrderByOutlineSpacing, so the
    /// datum must be picked first for the insulation term to count.
    /// </summary>
    private double insulationThickness;
    /// <summary>
    /// Public and 0 by default. OrderByOutlineSpacing adds it once to the first element's target
    /// offset.
    /// </summary>
    public double PipeDiameter;

    public OrderElemsBySpacing()
    {
      this.insulationThickness = 0.0;
      this.PipeDiameter = 0.0;
    }

    public OrderElemsBySpacing(ExternalCommandData externalCommandData)
    {
      this.insulationThickness = 0.0;
      this.PipeDiameter = 0.0;
      this.uiDocument = externalCommandData.Application.ActiveUIDocument;
      this.document = this.uiDocument.Document;
      this.selection = this.uiDocument.Selection;
    }

    public static SelectedElement PickElementsByPoint(
      UIDocument uiDocument,
      string prompt,
      double searchLength = 0.05)
    {
      try
      {
        // A System.OperationCanceledException from this pick returns null. Any other exception is
        // rethrown.
        Reference reference = uiDocument.Selection.PickObject(ObjectType.Element, prompt);
        if (reference == null)
          return (SelectedElement) null;
        Element element = uiDocument.Document.GetElement(reference);
        XYZ globalPoint = reference.GlobalPoint;
        if (!(element is RevitLinkInstance))
          return new SelectedElement()
          {
            SelectedPoint = globalPoint,
            Element = element
          };
        // A pick on a linked model resolves the element inside the link through LinkedDocument,
        // searching within searchLength of the picked point.
        return new WELROREN.Revit.LinkedDocument((RevitLinkInstance) element).GetSelectedElement(globalPoint, searchLength);
      }
      catch (OperationCanceledException ex)
      {
        ex.ToString();
        return (SelectedElement) null;
      }
      catch (Exception ex)
      {
        throw ex;
      }
    }

    public double GetDiameterOrWidth(Element elem, bool beCalcInsulationThickness = false)
    {
      // -1 marks a category not handled below. Callers such as GetDatumLine treat it as
      // "unsuitable element".
      double diameterOrWidth = -1.0;
      BuiltInCategory builtInCategory = (BuiltInCategory) elem.Category.Id.IntegerValue;
      switch (builtInCategory)
      {
        case BuiltInCategory.OST_CableTray:
          diameterOrWidth = elem.get_Parameter((BuiltInParameter) (-1140122)).AsDouble();
          break;
        case BuiltInCategory.OST_DuctCurves:
          Parameter parameter1 = elem.get_Parameter((BuiltInParameter) (-1114101));
          Parameter parameter2 = elem.get_Parameter((BuiltInParameter) (-1114103));
          if (parameter1 != null)
          {
            // The first duct parameter wins. The second is read only when the first is absent, and
            // if both are missing the value stays -1.
            diameterOrWidth = parameter1.AsDouble();
          }
          else
          {
            if (parameter2 != null)
              diameterOrWidth = parameter2.AsDouble();
          }
          // Insulation is added only for ducts and pipes, and only when the flag is set.
          if (beCalcInsulationThickness)
            diameterOrWidth += RevitHelper.CalcInsulationThickness(elem);
          break;
        case BuiltInCategory.OST_Walls:
          diameterOrWidth = elem.get_Parameter((BuiltInParameter) (-1012806)).AsDouble() / elem.get_Parameter((BuiltInParameter) (-1012805)).AsDouble();
          break;
        case BuiltInCategory.OST_Conduit:
          diameterOrWidth = elem.get_Parameter((BuiltInParameter) (-1140127)).AsDouble();
          break;
        case BuiltInCategory.OST_PipeCurves:
          diameterOrWidth = elem.get_Parameter((BuiltInParameter) (-1140238)).AsDouble();
          if (beCalcInsulationThickness)
            diameterOrWidth += RevitHelper.CalcInsulationThickness(elem);
          break;
        case BuiltInCategory.OST_Lines:
          // Lines report zero width, which GetDatumLine takes to mean "use the curve itself as the
          // datum".
          diameterOrWidth = 0.0;
          break;
      }
      return diameterOrWidth;
    }

    public bool JudgElemsCategory(List<Element> elemList)
    {
      bool flag = true;
      // Every element's category is compared with the first one's. An empty list makes
      // ElementAt(0) throw. On the first mismatch a message box is shown and false is returned.
      int integerValue = elemList.ElementAt<Element>(0).Category.Id.IntegerValue;
      foreach (Element elem in elemList)
      {
        if (integerValue != elem.Category.Id.IntegerValue)
        {
          int num = (int) MessageBox.Show("请选择相同类型的管件，保温层偏移功能不支持不同类型的管件！");
          flag = false;
          break;
        }
      }
      return flag;
    }

    public MepCurveHelp.LineExtend GetDatumLine(out Element selectElement)
    {
      MepCurveHelp.LineExtend lineExtend = (MepCurveHelp.LineExtend) null;
      bool flag = true;
      SelectedElement selectedElement = (SelectedElement) null;
      // The loop repeats after each rejected pick. It ends only when a datum is built or the user
      // cancels, which returns null and sets the out element to null.
      while (flag)
      {
        selectedElement = OrderElemsBySpacing.PickElementsByPoint(this.uiDocument, "选择基准线", 0.05);
        if (selectedElement == null)
        {
          selectElement = null;
          return null;
        }
        if (selectedElement.Element == null || !(selectedElement.Element.Location is LocationCurve))
        {
          int num = (int) MessageBox.Show("没有选择到合适的图元，请选择基准线！");
        }
        else
        {
          Element element = selectedElement.Element;
          XYZ selectedPoint = selectedElement.SelectedPoint;
          if (element.Category.Id.IntegerValue == (int) BuiltInCategory.OST_CLines || element.Category.Id.IntegerValue == (int) BuiltInCategory.OST_Dimensions)
          {
            int num = (int) MessageBox.Show("没有选择到合适的图元，请选择基准线！");
          }
          else
          {
            Location location = element.Location;
            if (location is LocationPoint)
            {
              int num = (int) MessageBox.Show("没有选择到合适的图元，请选择基准线！");
            }
            else
            {
              LocationCurve locationCurve = element.Location as LocationCurve;
              // Elements whose endpoints coincide in plan within 0.0001 are rejected, because a
              // vertical element has no direction in the XY plane.
              if (locationCurve == null || Math.Abs(locationCurve.Curve.GetEndPoint(0).X - locationCurve.Curve.GetEndPoint(1).X) < 0.0001 && Math.Abs(locationCurve.Curve.GetEndPoint(0).Y - locationCurve.Curve.GetEndPoint(1).Y) < 0.0001)
              {
                int num = (int) MessageBox.Show("没有选择到合适的图元，请选择基准线！");
              }
              else
              {
                // The thickness is stored before the width check, so a later rejected pick can
                // still overwrite it.
                this.insulationThickness = RevitHelper.CalcInsulationThickness(element);
                Line line = Line.CreateBound(new XYZ(locationCurve.Curve.GetEndPoint(0).X, locationCurve.Curve.GetEndPoint(0).Y, 0.0), new XYZ(locationCurve.Curve.GetEndPoint(1).X, locationCurve.Curve.GetEndPoint(1).Y, 0.0));
                XYZ endPoint1 = line.GetEndPoint(0);
                XYZ endPoint2 = line.GetEndPoint(1);
                MepCurveHelp.LineExtend lineB = new MepCurveHelp.LineExtend(endPoint1, endPoint2);
                XYZ refLine = new XYZ();
                // The width is read without insulation, so the edge offset below ignores
                // insulation.
                double diameterOrWidth1 = this.GetDiameterOrWidth(element);
                if (diameterOrWidth1 == -1.0)
                {
                  int num = (int) MessageBox.Show("没有选择到合适的图元，请选择基准线！");
                }
                else
                {
                  if (diameterOrWidth1 == 0.0)
                  {
                    lineExtend = lineB;
                  }
                  else if (diameterOrWidth1 > 0.0)
                  {
                    // This is the 2D cross product of the vectors from the pick point to both
                    // endpoints, which equals twice the triangle's area. Its absolute value
                    // divided by the line length is the pick point's distance from the centreline.
                    // For a 10 ft line, a click within 0.05 ft of the centre gives below 0.5, and
                    // the centreline itself becomes the datum.
                    double num1 = (line.GetEndPoint(0).X - selectedPoint.X) * (line.GetEndPoint(1).Y - selectedPoint.Y) - (line.GetEndPoint(1).X - selectedPoint.X) * (line.GetEndPoint(0).Y - selectedPoint.Y);
                    if (Math.Abs(num1) < 0.5)
                    {
                      lineExtend = lineB;
                    }
                    else
                    {
                      // For a sloped line with direction (dx, dy), the vector (1, -dx/dy) has a
                      // dot product of dx - dx = 0 with it, so it is perpendicular. Lines parallel
                      // to the Y or X axis take the X or Y axis instead, which avoids dividing by
                      // zero.
                      if (lineB.StartPoint.X != lineB.EndPoint.X && lineB.StartPoint.Y != lineB.EndPoint.Y)
                        refLine = new XYZ(1.0, -((lineB.EndPoint.X - lineB.StartPoint.X) / (lineB.EndPoint.Y - lineB.StartPoint.Y)), 0.0).Normalize();
                      else if (lineB.StartPoint.X == lineB.EndPoint.X)
                        refLine = new XYZ(1.0, 0.0, 0.0);
                      else if (lineB.StartPoint.Y == lineB.EndPoint.Y)
                        refLine = new XYZ(0.0, 1.0, 0.0);
                      // The unbound perpendicular through the flattened pick point meets the datum
                      // at the foot of the click. The normalized vector from the click to that
                      // foot points toward the centreline.
                      XYZ point = lineB.IntersectionPoint(Line.CreateUnbound(new XYZ(selectedPoint.X, selectedPoint.Y, 0.0), refLine));
                      XYZ xyz = (point - new XYZ(selectedPoint.X, selectedPoint.Y, 0.0)).Normalize();
                      // Both ends are shifted back toward the clicked side by half the width. For
                      // a 0.5 ft duct, the datum moves 0.25 ft onto the edge the user clicked.
                      lineExtend = new MepCurveHelp.LineExtend(lineB.StartPoint - xyz * diameterOrWidth1 / 2.0, lineB.EndPoint - xyz * diameterOrWidth1 / 2.0);
                    }
                  }
                  if (lineExtend != null)
                    flag = false;
                }
              }
            }
          }
        }
      }
      // This is reached only after a datum is built, so selectedElement is non-null here.
      selectElement = selectedElement.Element;
      return lineExtend;
    }

    public List<Element> GetElementsByRectangle(
      Element elem,
      MepCurveHelp.LineExtend datumLine,
      int type)
    {
      MepCurveSelectionFilterHelp selectionFilterHelp = new MepCurveSelectionFilterHelp();
      List<Element> list1 = new List<Element>();
      bool flag = true;
      switch (type)
      {
        // Type 1 repeats the rectangle selection until at least one element passes the filter.
        // Type 2 picks once and only warns when nothing was chosen. Any other type leaves the list
        // empty.
        case 1:
          while (flag)
          {
            list1 = this.selection.PickElementsByRectangle((ISelectionFilter) selectionFilterHelp, "选择第二条管线").ToList<Element>();
            if (list1.Count == 0)
              MessageBox.Show("没有选到有效的对象，请选择其他有效的对象进行选择！");
            else if (list1.Count > 0)
              flag = false;
          }
          break;
        case 2:
          foreach (Reference reference in (IEnumerable<Reference>) this.uiDocument.Selection.PickObjects(ObjectType.Element, (ISelectionFilter) selectionFilterHelp, "选择第二条管线"))
            list1.Add(this.document.GetElement(reference));
          if (list1.Count == 0)
          {
            int num = (int) MessageBox.Show("没有选到有效的对象，请选择其他有效的对象进行选择！");
          }
          break;
      }
      List<Element> elementList = new List<Element>();
      foreach (Element elem1 in list1)
      {
        LocationCurve location = elem1.Location as LocationCurve;
        Line line = Line.CreateBound(new XYZ(location.Curve.GetEndPoint(0).X, location.Curve.GetEndPoint(0).Y, 0.0), new XYZ(location.Curve.GetEndPoint(1).X, location.Curve.GetEndPoint(1).Y, 0.0));
        // Each candidate is flattened to Z = 0 and kept only when it is parallel to the datum
        // within 0.0001 and is not the datum element itself.
        if (datumLine.IsParallel(line, 0.0001) && elem.Id != elem1.Id)
          elementList.Add(elem1);
      }
      return elementList;
    }

    public void OrderByCentreSpacing(
      Dictionary<Element, double> dictionary,
      XYZ verticalVector,
      double spacing)
    {
      // num is the 1-based slot index. The dictionary is consumed, so the caller's instance ends
      // empty, and it must not start empty because ElementAt(0) would throw.
      int num = 1;
      bool flag;
      do
      {
        KeyValuePair<Element, double> keyValuePair = dictionary.ElementAt<KeyValuePair<Element, double>>(0);
        double min = dictionary.Min<KeyValuePair<Element, double>>((Func<KeyValuePair<Element, double>, double>) (c => c.Value));
        foreach (KeyValuePair<Element, double> keyValuePair1 in dictionary)
        {
          // When values tie, only the first match in enumeration order moves in this pass. The
          // others take the next slots.
          if (keyValuePair1.Value == min)
          {
            // An element whose value is its current offset ends at num × spacing. With a spacing
            // of 1 and values 0.3, 0.8 and 2.0, the moves are 0.7, 1.2 and 1.0 in ascending order
            // of value.
            XYZ vector = -verticalVector * (num * spacing - keyValuePair1.Value);
            ElementTransformUtils.MoveElement(this.document, keyValuePair1.Key.Id, vector);
            keyValuePair = keyValuePair1;
            ++num;
            break;
          }
        }
        dictionary.Remove(keyValuePair.Key);
        flag = dictionary.Count > 0;
      }
      while (flag);
    }

    public void OrderByOutlineSpacing(
      Dictionary<Element, double> dictionary,
      XYZ verticalVector,
      double spacing,
      bool beCalcInsulationThickness)
    {
      // num1 accumulates half-widths. Before each move it adds half the current element's width,
      // and afterward it adds the other half. The target is therefore slot × spacing plus every
      // earlier full width plus its own half width.
      double num1 = 0.0;
      int num2 = 1;
      bool flag;
      do
      {
        KeyValuePair<Element, double> keyValuePair = dictionary.ElementAt<KeyValuePair<Element, double>>(0);
        double min = dictionary.Min<KeyValuePair<Element, double>>((Func<KeyValuePair<Element, double>, double>) (c => c.Value));
        foreach (KeyValuePair<Element, double> keyValuePair1 in dictionary)
        {
          if (keyValuePair1.Value == min)
          {
            num1 += this.GetDiameterOrWidth(keyValuePair1.Key, beCalcInsulationThickness) * 0.5;
            // The first element also gets PipeDiameter and, when insulation counts, half the
            // datum's stored insulation thickness.
            if (num2 == 1)
              num1 += this.PipeDiameter;
            if (num2 == 1 && beCalcInsulationThickness)
              num1 += this.insulationThickness / 2.0;
            // For example, with spacing 0.5, PipeDiameter 0.2, widths 0.4 then 0.6 and no
            // insulation, the first target is 0.5 + 0.2 + 0.2 = 0.9. num1 then becomes 0.6, rises
            // to 0.9 for the second element, and gives a target of 1.0 + 0.9 = 1.9.
            XYZ vector = -verticalVector * (num2 * spacing + num1 - keyValuePair1.Value);
            ElementTransformUtils.MoveElement(this.document, keyValuePair1.Key.Id, vector);
            keyValuePair = keyValuePair1;
            ++num2;
            num1 += this.GetDiameterOrWidth(keyValuePair1.Key, beCalcInsulationThickness) * 0.5;
            break;
          }
        }
        dictionary.Remove(keyValuePair.Key);
        flag = dictionary.Count > 0;
      }
      while (flag);
    }
  }
}
