using Autodesk.Revit.DB;

namespace VelbeNex.TransformUtility
{
    /// <summary>
    /// A search parameter that can be moved into a linked model's coordinates; LinkDocumentUtility
    /// hands each link the parameter moved by the inverse of the link's transform.
    /// </summary>
    public interface TransFormAble
    {
        object TransformBy(Transform inputTransform);
    }
}
