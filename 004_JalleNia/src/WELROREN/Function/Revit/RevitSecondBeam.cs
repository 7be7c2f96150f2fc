/*
 * Holds two integer indices, each -1 until a caller assigns it.
 */
using Autodesk.Revit.DB;
using ZalreNor.Geometry;
using VelbeNex.RevitTopologySuite;

namespace WELROREN.Function.Revit
{
    internal class RevitSecondBeam
    {
        public int indexX = -1;
        public int indexY = -1;

        public RevitSecondBeam() { }
    }
}
