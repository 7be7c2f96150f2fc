/*
 * Three-coordinate point whose constructor rounds each value to a chosen number of decimals, with
 * Euclidean distance and a per-coordinate comparison within a tolerance.
 */
using ZalreNor.HYElement;
using System;

namespace ZalreNor.Geometry
{
    public class HYPointXYZ : HYCoreElement
    {
        private double m_x;
        private double m_y;
        private double m_z;

        public double X { get => m_x; set => m_x = value; }

        public double Y { get => m_y; set => m_y = value; }

        public double Z { get => m_z; set => m_z = value; }

        public const int m_nDefualtUsePrecisionDegree = 3;

        public HYPointXYZ(double inputX, double inputY, double inputZ = 0, bool ifRealValue = false, int usePrecisionDegree = m_nDefualtUsePrecisionDegree)
        {
            m_x = 0;
            m_y = 0;
            m_z = 0;
            // Math.Round accepts only 0 to 15 digits, so any value outside that range falls back
            // to 3; with 3 digits, 1.23456 is stored as 1.235.
            int digits = (usePrecisionDegree < 0 || usePrecisionDegree > 15) ? m_nDefualtUsePrecisionDegree : usePrecisionDegree;
            // ifRealValue skips rounding; the property setters also store values unrounded.
            if (!ifRealValue)
            {
                X = Math.Round(inputX, digits);
                Y = Math.Round(inputY, digits);
                Z = Math.Round(inputZ, digits);
            }
            else
            {
                X = inputX;
                Y = inputY;
                Z = inputZ;
            }
        }

        public double DistanceTo(HYPointXYZ input)
        {
            double distance = 0;
            // The distance includes Z, so from (0,0,0) to (3,4,12) it is 13.
            distance += Math.Pow(input.X - X, 2);
            distance += Math.Pow(input.Y - Y, 2);
            distance += Math.Pow(input.Z - Z, 2);
            distance = Math.Pow(distance, 0.5);
            return distance;
        }

        public bool IfAlMostEqual(HYPointXYZ input, bool if2d = false, double eps = 1e-09)
        {
            // A null point never counts as equal.
            if (input == null)
            {
                return false;
            }
            // With if2d the Z values are ignored, so points that differ only in height count as
            // equal.
            if (if2d)
            {
                return JalleNia.CloudFamily.Utils.CommonHelp.IsEqual(this.X, input.X, eps) &&
                   JalleNia.CloudFamily.Utils.CommonHelp.IsEqual(this.Y, input.Y, eps);
            }
            else
            {
                return JalleNia.CloudFamily.Utils.CommonHelp.IsEqual(this.X, input.X, eps) &&
                  JalleNia.CloudFamily.Utils.CommonHelp.IsEqual(this.Y, input.Y, eps) &&
                   JalleNia.CloudFamily.Utils.CommonHelp.IsEqual(this.Z, input.Z, eps);

            }
        }
    }
}
