/*
 * Pairs a picked element with the point where it was clicked and answers category questions about
 * it. TestCategory compares category ids and returns false for null; IsDuct combines the duct and
 * flex-duct tests, and IsPipe the pipe and flex-pipe ones.
 */
namespace WELROREN.Plumbing
{
    using Autodesk.Revit.DB;
    using JalleNia.CloudFamily.RevitAPI2016;

    public class SelectedElement
    {
      public XYZ SelectedPoint { get; set; }

      public Element Element { get; set; }

      public bool TestCategory(Element elem, BuiltInCategory buildInCat)
      {
        if (elem == null)
          return false;
        Categories categories = elem.Document.Settings.Categories;
        Category category = categories.get_Item(buildInCat);
        // When duct fittings are asked for, a duct accessory from this one named family also
        // counts; the cast assumes the element is a FamilyInstance.
        if (buildInCat == BuiltInCategory.OST_DuctFitting && elem.Category.Id == categories.get_Item(BuiltInCategory.OST_DuctAccessory).Id && ((FamilyInstance) elem).Symbol.GetFamilyNameBySymbol() == "MLE_JDECG")
          return true;
        return elem.Category.Id == category.Id;
      }

      public bool IsDucts(Element element)
      {
        return this.TestCategory(element, BuiltInCategory.OST_DuctCurves);
      }

      public bool IsFlexDuct(Element element)
      {
        return this.TestCategory(element, BuiltInCategory.OST_FlexDuctCurves);
      }

      public bool IsPipe
      {
        get
        {
          return this.Element.IsCategory(BuiltInCategory.OST_PipeCurves) || this.Element.IsCategory(BuiltInCategory.OST_FlexPipeCurves);
        }
      }

      public bool IsDuct => this.IsDucts(this.Element) || this.IsFlexDuct(this.Element);
    }
}
