/*
 * Tests whether two rectangular ducts line up at their top, bottom or middle in one direction, and
 * at either side or the middle in the other. It judges this from the connector of each duct that
 * lies nearest the other duct. The constructor picks those two connectors, derives a side
 * direction and a height direction from the first connector's axes and the base vector, and
 * precomputes edge points on that connector. Each public property reruns a parallel or
 * perpendicular check through PipeExtend, then tests a point of the second connector against a
 * line through one of those edge points. The two Get methods collect the properties that pass into
 * lists of Alignments.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using JalleNia.CloudFamily.Utils.MepCurveHelp;
using System;
using System.Collections.Generic;

namespace JalleNia.CloudFamily.Utils.ConnectHelp
{
    public class DetermineTwoDuctsAlignment
    {
        Duct ductA;
        Duct ductB;

        /// <summary>
        /// Normalized in the constructor; it must equal plus or minus Cona's BasisZ, or no
        /// alignment is ever reported.
        /// </summary>
        XYZ baseVector;
        /// <summary>
        /// Stays null when the base vector fits neither direction; IsParallel and IsVertical then
        /// return false, so every property returns false and the null points below are never read.
        /// </summary>
        XYZ alignVector;//对齐向量
        XYZ heightVector;//风管高度向量
        Connector Cona;
        Connector Conb;


        /// <summary>
        /// Set only by initAlignPoint from Cona's width and height; all five stay null when
        /// alignVector is null.
        /// </summary>
        XYZ topPt;//顶部点
        XYZ bottomPt;//底部点
        XYZ softPt;//软侧点
        XYZ hardPt;//硬侧点
        XYZ centerPt;//中点

        /// <summary>
        /// Each getter writes its field and returns it at once; an early return leaves the field
        /// untouched.
        /// </summary>
        bool isTopAlign;
        bool isBottomAlign;
        bool isVerticalMiddleAlign;
        bool isLeftAlign;
        bool isRightAlign;
        bool isHorizontalMiddleAlign;

        public bool IsTopAlign
        {
            get
            {

                // For perpendicular ducts the check uses lines along Cona's BasisZ; otherwise the
                // ducts must be parallel and the lines run along BasisX.
                if (IsVertical())
                {
                    isTopAlign = IsToppHard();
                }
                else
                {
                    if (!IsParallel())
                    {
                        return false;
                    }
                    isTopAlign = IsToppSameVertical();
                }

                return isTopAlign;
            }
        }
        public bool IsBottomAlign
        {
            get
            {
                if (IsVertical())
                {
                    isBottomAlign = IsBottomHard();
                }
                else
                {
                    if (!IsParallel())
                    {
                        return false;
                    }

                    isBottomAlign = IsBottomSameVertical();
                }

                return isBottomAlign;
            }
        }

        public bool IsVerticalMiddleAlign
        {
            get
            {
                if (IsVertical())
                {
                    isVerticalMiddleAlign = IsCentrAlign();
                }
                else
                {
                    if (!IsParallel())
                    {
                        return false;
                    }

                    isVerticalMiddleAlign = IsCentrVerticalAlign();
                }

                return isVerticalMiddleAlign;
            }
        }
        /// <summary>
        /// The side and middle checks have no perpendicular branch, so ducts that are not parallel
        /// always give false here.
        /// </summary>
        public bool IsLeftAlign
        {
            get
            {
                if (!IsParallel())
                {
                    return false;
                }

                isLeftAlign = IsSoftlAlign();
                return isLeftAlign;
            }
        }
        public bool IsRightAlign
        {
            get
            {
                if (!IsParallel())
                {
                    return false;
                }

                isRightAlign = IsHardAlign();
                return isRightAlign;
            }
        }
        public bool IsHorizontalMiddleAlign
        {
            get
            {
                if (!IsParallel())
                {
                    return false;
                }

                isHorizontalMiddleAlign = IsVerCenterAlign();
                return isHorizontalMiddleAlign;
            }
        }
        public DetermineTwoDuctsAlignment(XYZ baseVector, Duct ductA, Duct ductB)
        {
            this.ductA = ductA;
            this.ductB = ductB;
            this.baseVector = baseVector.Normalize();

            // Must run before initAlignPoint, which reads Cona's coordinate system, width and
            // height.
            GetClossConnetor();
            initAlignPoint();
        }

        bool IsParallel()
        {
            // A new PipeExtend is built on every call and nothing is cached, so each property
            // access repeats the geometry test.
            var pc = new PipeExtend<Duct>(ductA);
            return alignVector != null && pc.IsParallel(ductB);
        }
        bool IsVertical()
        {
            var pc = new PipeExtend<Duct>(ductA);
            return alignVector != null && pc.IsVertical(ductB);
        }

        void GetClossConnetor()
        {
            var pc = new PipeExtend<Duct>(ductA);
            var pc2 = new PipeExtend<Duct>(ductB);
            // Cona is ductA's connector nearest ductB's start connector origin, and Conb is
            // ductB's connector nearest ductA's start connector origin.
            Cona = pc.GetCloseConnector(pc2.StartConnector.Origin, false);
            Conb = pc2.GetCloseConnector(pc.StartConnector.Origin, false);
        }

        bool getAlignVector()
        {
            alignVector = null;
            // heightVector is always Cona's BasisY and is set even when the method returns false.
            heightVector = Cona.CoordinateSystem.BasisY;
            // Example: base (0,0,1) against BasisZ (0,0,-1) takes the second branch, so
            // alignVector becomes -BasisX and the side direction flips with the connector's
            // facing.
            if (baseVector.Normalize().IsAlmostEqualTo(Cona.CoordinateSystem.BasisZ, 0.0001))
            {
                alignVector = Cona.CoordinateSystem.BasisX;
            }
            else if (baseVector.Normalize().IsAlmostEqualTo(-Cona.CoordinateSystem.BasisZ, 0.0001))
            {
                alignVector = -Cona.CoordinateSystem.BasisX;

            }
            else
            {
                return false;
            }

            return true;

        }


        void initAlignPoint()
        {
            if (!getAlignVector())
            {
                return;
            }
            // Example with Width 0.8 and Height 0.4: topPt is origin minus 0.4 along alignVector
            // and 0.2 along heightVector, bottomPt is plus 0.4 and minus 0.2, softPt is plus 0.4
            // and plus 0.2, hardPt is plus 0.4 only, and centerPt is minus 0.2 only.
            topPt = Cona.Origin + alignVector * (-Cona.Width / 2) + heightVector * (-Cona.Height / 2);
            bottomPt = Cona.Origin + alignVector * Cona.Width / 2 + heightVector * (-Cona.Height / 2);
            softPt = Cona.Origin + alignVector * Cona.Width / 2 + heightVector * (Cona.Height / 2);
            hardPt = Cona.Origin + alignVector * (Cona.Width / 2);
            centerPt = Cona.Origin + heightVector * (-Cona.Height / 2);
        }

        /// <summary>
        /// Projects a point of Conb onto an unbound line through one of Cona's points; the ducts
        /// count as aligned when the offset is zero or lies along plus or minus alignVector.
        /// </summary>
        bool IsToppHard()
        {
            var l = Line.CreateUnbound(bottomPt, Cona.CoordinateSystem.BasisZ);

            // The shift uses Conb's own height but Cona's heightVector.
            var newp = Conb.Origin + heightVector * (-Conb.Height / 2);
            var p = new LineExtend(l);
            var pc2 = p.GetProject(newp);
            // Keeps a near-zero offset from being normalized; it becomes XYZ.Zero and passes at
            // once.
            var v = isZero(pc2 - newp) ? XYZ.Zero : (pc2 - newp).Normalize();

            if (isZero(v))
            {
                return true;
            }

            // The direction test uses 0.001, looser than the 0.0001 used by isZero. An offset with
            // any part along heightVector fails.
            if (v.IsAlmostEqualTo(alignVector, 0.001) || v.IsAlmostEqualTo(-alignVector, 0.001))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// True when every component is within 0.0001 of zero.
        /// </summary>
        bool isZero(XYZ p)
        {
            XYZ zeroXYZ = new XYZ(0d, 0d, 0d);
            if (p.IsAlmostEqualTo(zeroXYZ, 0.0001))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Same test as IsToppHard, with the line through softPt and Conb's point shifted half its
        /// height along +heightVector.
        /// </summary>
        bool IsBottomHard()
        {
            var l = Line.CreateUnbound(softPt, Cona.CoordinateSystem.BasisZ);

            var newp = Conb.Origin + heightVector * (Conb.Height / 2);
            var p = new LineExtend(l);
            var pc2 = p.GetProject(newp);
            var v = isZero(pc2 - newp) ? XYZ.Zero : (pc2 - newp).Normalize();
            if (isZero(v))
            {
                return true;
            }
            if (v.IsAlmostEqualTo(alignVector, 0.001) || v.IsAlmostEqualTo(-alignVector, 0.001))
            {
                return true;
            }
            return false;

        }
        /// <summary>
        /// Compares Conb's origin with the line through hardPt.
        /// </summary>
        bool IsCentrAlign()
        {
            var l = Line.CreateUnbound(hardPt, Cona.CoordinateSystem.BasisZ);

            var newp = Conb.Origin;
            var p = new LineExtend(l);
            var pc2 = p.GetProject(newp);
            var v = isZero(pc2 - newp) ? XYZ.Zero : (pc2 - newp).Normalize();
            if (isZero(v))
            {
                return true;
            }
            if (v.IsAlmostEqualTo(alignVector, 0.001) || v.IsAlmostEqualTo(-alignVector, 0.001))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Parallel case: the line runs along Cona's BasisX, and the offset must be zero or along
        /// plus or minus baseVector, so the only difference allowed is along the base vector.
        /// </summary>
        bool IsToppSameVertical()
        {
            var l = Line.CreateUnbound(topPt, Cona.CoordinateSystem.BasisX);

            var newp = Conb.Origin + heightVector * (-Conb.Height / 2);
            var p = new LineExtend(l);
            var pc2 = p.GetProject(newp);
            var v = isZero(pc2 - newp) ? XYZ.Zero : (pc2 - newp).Normalize();
            if (isZero(v))
            {
                return true;
            }
            if (v.IsAlmostEqualTo(baseVector, 0.001) || v.IsAlmostEqualTo(-baseVector, 0.001))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Same test as IsToppSameVertical, with softPt and Conb's point shifted half its height
        /// along +heightVector.
        /// </summary>
        bool IsBottomSameVertical()
        {
            var l = Line.CreateUnbound(softPt, Cona.CoordinateSystem.BasisX);
            var newp = Conb.Origin + heightVector * (Conb.Height / 2);
            var p = new LineExtend(l);
            var pc2 = p.GetProject(newp);
            var v = isZero(pc2 - newp) ? XYZ.Zero : (pc2 - newp).Normalize();
            if (isZero(v))
            {
                return true;
            }
            if (v.IsAlmostEqualTo(baseVector, 0.001) || v.IsAlmostEqualTo(-baseVector, 0.001))
            {
                return true;
            }

            return false;
        }
        /// <summary>
        /// Compares Conb's origin with a BasisX line through hardPt.
        /// </summary>
        bool IsCentrVerticalAlign()
        {
            var l = Line.CreateUnbound(hardPt, Cona.CoordinateSystem.BasisX);

            var newp = Conb.Origin;
            var p = new LineExtend(l);
            var pc2 = p.GetProject(newp);
            var v = isZero(pc2 - newp) ? XYZ.Zero : (pc2 - newp).Normalize();

            if (isZero(v))
            {
                return true;
            }
            if (v.IsAlmostEqualTo(baseVector, 0.001) || v.IsAlmostEqualTo(-baseVector, 0.001))
            {
                return true;
            }
            return false;

        }

        /// <summary>
        /// Side check: the line runs along heightVector through topPt, and Conb's point is shifted
        /// half its width along -alignVector.
        /// </summary>
        bool IsSoftlAlign()
        {
            var l = Line.CreateUnbound(topPt, heightVector);

            var newp = Conb.Origin + alignVector * (-Conb.Width / 2);
            var p = new LineExtend(l);
            var pc2 = p.GetProject(newp);
            var v = isZero(pc2 - newp) ? XYZ.Zero : (pc2 - newp).Normalize();
            if (isZero(v))
            {
                return true;
            }
            if (v.IsAlmostEqualTo(baseVector, 0.001) || v.IsAlmostEqualTo(-baseVector, 0.001))
            {
                return true;
            }
            return false;

        }
        /// <summary>
        /// Mirrors IsSoftlAlign, using bottomPt and a shift of half the width along +alignVector.
        /// </summary>
        bool IsHardAlign()
        {
            var l = Line.CreateUnbound(bottomPt, heightVector);

            var newp = Conb.Origin + alignVector * (Conb.Width / 2);
            var p = new LineExtend(l);
            var pc2 = p.GetProject(newp);
            var v = isZero(pc2 - newp) ? XYZ.Zero : (pc2 - newp).Normalize();
            if (isZero(v))
            {
                return true;
            }
            if (v.IsAlmostEqualTo(baseVector, 0.001) || v.IsAlmostEqualTo(-baseVector, 0.001))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Compares Conb's origin with a heightVector line through centerPt.
        /// </summary>
        bool IsVerCenterAlign()
        {
            var l = Line.CreateUnbound(centerPt, heightVector);

            var newp = Conb.Origin;
            var p = new LineExtend(l);
            var pc2 = p.GetProject(newp);
            var v = isZero(pc2 - newp) ? XYZ.Zero : (pc2 - newp).Normalize();

            if (isZero(v))
            {
                return true;
            }
            if (v.IsAlmostEqualTo(baseVector, 0.001) || v.IsAlmostEqualTo(-baseVector, 0.001))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Entries come in the order Top, Bottom, VerticalMiddle. The list is empty when none pass,
        /// and it can hold several entries.
        /// </summary>
        public List<Alignments> GetVerticalAlignmentsByTwoDucts()
        {
            List<Alignments> list = new List<Alignments>();
            if (IsTopAlign) list.Add(Alignments.Top);
            if (IsBottomAlign) list.Add(Alignments.Bottom);
            if (IsVerticalMiddleAlign) list.Add(Alignments.VerticalMiddle);
            return list;
        }
        /// <summary>
        /// Entries come in the order Left, Right, HorizontalMiddle. The list is empty for ducts
        /// that are not parallel.
        /// </summary>
        public List<Alignments> GetHorizontalAlignmentsByTwoDucts()
        {
            List<Alignments> list = new List<Alignments>();
            if (IsLeftAlign) list.Add(Alignments.Left);
            if (IsRightAlign) list.Add(Alignments.Right);
            if (IsHorizontalMiddleAlign) list.Add(Alignments.HorizontalMiddle);
            return list;
        }

    }
}
