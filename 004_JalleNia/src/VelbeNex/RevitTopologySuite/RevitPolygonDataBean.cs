/*
 * Holds a flat polygon in Revit terms: an outer boundary loop plus optional hole loops, kept both
 * as CurveLoops and as plain curve lists. The constructors turn CurveArray or curve-list input
 * into loops, record the curves, and set NowZ from the curves' common height through
 * TryGetCurvesHeight. Area, TryGetCenterPoint and TryGetOneInnerPoint each convert the instance to
 * an HYPolygon at the stored PrecisionDegree through RevitPolygonBuilder.TryGetHYPolygon. Points
 * returned by those calls are placed back at NowZ. Area is cached after its first successful
 * conversion.
 */
using Autodesk.Revit.DB;
using ZalreNor.Geometry;
using VelbeNex.RuntimeData;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VelbeNex.RevitTopologySuite
{
    /// <summary>
    /// Revit扩展后的面数据结构
    /// </summary>
    public class RevitPolygonDataBean : RevitOperationDataBean
    {
        /// <summary>
        /// 获取孔洞组合值集合
        /// </summary>
        public List<List<Curve>> LstlstHolesCurves { get; private set; }

        /// <summary>
        /// 获取外边界CurveLoop
        /// </summary>
        public CurveLoop ShellCurveLoop
        {
            get => shellCurveLoop;
            private set => shellCurveLoop = value;
        }

        /// <summary>
        /// A backing field is used so the internal constructor can pass it by ref to
        /// CheckAndBuildToCurveLoop, which properties do not allow.
        /// </summary>
        private CurveLoop shellCurveLoop = null;

        /// <summary>
        /// 获取内孔洞CurveLoop集合
        /// </summary>
        public List<CurveLoop> LstHolesCurveLoop { get; private set; }

        /// <summary>
        /// 面积
        /// </summary>
        public double? Area
        {
            get
            {
                // Conversion runs only while nothing is cached. A failed conversion leaves area
                // null, so the next read tries again.
                if (!area.HasValue)
                {
                    HYPolygon temp = null;
                    if (RevitPolygonBuilder.TryGetHYPolygon(this, out temp, PrecisionDegree))
                    {
                        area = temp.Area;
                    }
                }
                return area;
            }
        }

        double? area = null;


        //用于寻面结果记录
        internal HYPolygon TopologyPolygon { get; set; }

        /// <summary>
        /// init overwrites this with its usePrecisionDegree argument. The internal curve-list
        /// constructor keeps this default.
        /// </summary>
        internal int PrecisionDegree { get; private set; } = HYPointXYZ.m_nDefualtUsePrecisionDegree;

        /// <summary>
        /// 基础构造
        /// </summary>
        /// <param name="inputShell"></param>
        /// <param name="inputLstHoles"></param>
        public RevitPolygonDataBean(CurveLoop inputShell, List<CurveLoop> inputLstHoles = null, int usePrecisionDegree = 3)
        {
            init(inputShell, inputLstHoles, usePrecisionDegree);
        }

        /// <summary>
        /// 通过完成追踪的数据结构化信息开始构造,孔洞可为null
        /// </summary>
        public RevitPolygonDataBean(List<Curve> inputShell, List<List<Curve>> inputLstHoles = null, int usePrecisionDegree = 3, uint useLinkPrecision = 4)
        {
            initAndCheck(inputShell, inputLstHoles, usePrecisionDegree, useLinkPrecision);
        }

        /// <summary>
        /// 通过完成追踪的数据结构化信息开始构造,孔洞可为null
        /// </summary>
        public RevitPolygonDataBean(CurveArray inputSheel, List<CurveArray> inputLstHoles = null, int usePrecisionDegree = 3)
        {
            // The shell and hole curves are appended in array order. Any exception from
            // CurveLoop.Append is not caught here and ends the constructor.
            CurveLoop boundary = new CurveLoop();
            List<CurveLoop> inputHolesCurveloops = null;
            foreach (var item in inputSheel)
            {
                boundary.Append(item as Curve);
            }
            // With no hole arrays, null is passed on and init records no holes.
            if(inputLstHoles!=null)
            {
                inputHolesCurveloops = new List<CurveLoop>();
                CurveLoop temp;
                foreach (CurveArray loop in inputLstHoles)
                {
                    temp = new CurveLoop();
                    foreach (var item in loop)
                    {
                        temp.Append(item as Curve);
                    }
                    inputHolesCurveloops.Add(temp);
                }
            }
            init(boundary, inputHolesCurveloops, usePrecisionDegree);
        }

        /// <summary>
        /// 获取中心徘
        /// </summary>
        /// <param name="centerPoint"></param>
        /// <returns></returns>
        public bool TryGetCenterPoint(out XYZ centerPoint)
        {
            // The out value is cleared first, so every false return leaves it null.
            centerPoint = null;
            HYPolygon temp = null;
            if (!RevitPolygonBuilder.TryGetHYPolygon(this, out temp, PrecisionDegree))
            {
                return false;
            }
            HYPointXYZ tempcp = null;
            if (!temp.TryGetCenterPoint(out tempcp))
            {
                return false;
            }
            else
            {
                // The HY centre point is turned back into a Revit XYZ at the polygon's NowZ
                // height.
                centerPoint = RevitPolygonBuilder.ToRevitPoint(tempcp, NowZ);
                return true;
            }
        }

        /// <summary>
        /// 获取内徘
        /// </summary>
        /// <param name="innerPoint"></param>
        /// <returns></returns>
        public bool TryGetOneInnerPoint(out XYZ innerPoint)
        {
            // Same steps as TryGetCenterPoint, but asks for a point inside the polygon rather than
            // its centre.
            innerPoint = null;
            HYPolygon temp = null;
            if (!RevitPolygonBuilder.TryGetHYPolygon(this, out temp, PrecisionDegree))
            {
                return false;
            }
            HYPointXYZ tempcp = null;
            if (!temp.TryGetOneInnerPoint(out tempcp))
            {
                return false;
            }
            else
            {
                innerPoint = RevitPolygonBuilder.ToRevitPoint(tempcp, NowZ);
                return true;
            }
        }


        //init前注意检查：fault closeedset,fault loop
        /// <summary>
        /// 通过Curve方式初始化
        /// </summary>
        /// <param name="inputlstShellCurves"></param>
        /// <param name="inputlstlstHolesCurve"></param>
        internal RevitPolygonDataBean(List<Curve> inputlstShellCurves, List<List<Curve>> inputlstlstHolesCurve = null)
        {
            // A copy of only the shell curves is kept for the height check. init, by contrast,
            // also includes the hole curves.
            List<Curve> temp = new List<Curve>();
            double tempz = 0;
            temp.AddRange(inputlstShellCurves);
            LstRevitCurve = new List<Curve>();
            ShellCurveLoop = new CurveLoop();
            LstRevitCurve.AddRange(inputlstShellCurves);
            // If any shell curve cannot be appended, shellCurveLoop becomes null and no exception
            // is raised.
            CheckAndBuildToCurveLoop(LstRevitCurve, ref shellCurveLoop);
            // A null or empty hole list leaves both hole properties unassigned.
            if (inputlstlstHolesCurve != null && inputlstlstHolesCurve.Count != 0)
            {
                LstlstHolesCurves = new List<List<Curve>>();
                LstlstHolesCurves.AddRange(inputlstlstHolesCurve);
                LstHolesCurveLoop = new List<CurveLoop>();
                CurveLoop temploop = null;
                foreach (List<Curve> inputHole in inputlstlstHolesCurve)
                {
                    temploop = new CurveLoop();
                    CheckAndBuildToCurveLoop(inputHole, ref temploop);
                    // Holes that fail to form a loop are dropped from LstHolesCurveLoop.
                    // LstlstHolesCurves still holds every input hole, so the two counts can
                    // differ.
                    if (temploop != null)
                    {
                        LstHolesCurveLoop.Add(temploop);
                    }
                }
                // If no hole formed a loop, the list is set to null rather than kept empty.
                if (LstHolesCurveLoop.Count == 0)
                {
                    LstHolesCurveLoop = null;
                }
            }
            // The height comes from the shell curves alone. If they give no common height, the
            // constructor throws after the loops are built.
            if (RevitOperationDataBean.TryGetCurvesHeight(temp, out tempz))
            {
                NowZ = tempz;
            }
            else
            {
                throw new ArgumentException();
            }
        }

        //辅助函数，外部检查故绕过error
        private void CheckAndBuildToCurveLoop(List<Curve> inputlstShellCurves, ref CurveLoop curveloop)
        {
            // All or none: after the first failed Append, curveloop is null, so the remaining
            // curves are skipped and the caller sees null. For example, if the second of four
            // curves fails, curves three and four are never tried.
            foreach (Curve curve in inputlstShellCurves)
            {
                if (curveloop == null)
                {//keep all or none
                    break;
                }
                try
                {
                    curveloop.Append(curve);
                }
                catch (Exception)
                {
                    curveloop = null;
                }
            }
        }

        private void initAndCheck(List<Curve> inputShell, List<List<Curve>> inputLstHoles, int usePrecisionDegree, uint useLinkPrecision)
        {
        }

        //init前可以debug，不用报错
        private void init(CurveLoop inputShell, List<CurveLoop> inputLstHoles, int usePrecisionDegree)
        {
            // A negative precision is rejected before any state is set.
            if (usePrecisionDegree < 0)
            {
                throw new ArgumentException();
            }
            List<Curve> lstShellCurve1 = new List<Curve>();
            double z = 0;
            PrecisionDegree = usePrecisionDegree;
            // The loops are stored as given, not copied, and the shell is null-checked only after
            // it is assigned.
            ShellCurveLoop = inputShell;
            LstHolesCurveLoop = inputLstHoles;
            if (ShellCurveLoop == null)
            {
                throw new ArgumentException();
            }
            LstRevitCurve = new List<Curve>();
            foreach (var curve in ShellCurveLoop)
            {
                LstRevitCurve.Add(curve);
            }
            // lstShellCurve1 collects the shell curves and then every hole curve, so the height
            // check covers the whole polygon.
            lstShellCurve1.AddRange(LstRevitCurve);
            // An empty hole list leaves LstlstHolesCurves unassigned, while LstHolesCurveLoop
            // still holds that empty list.
            if (inputLstHoles != null && inputLstHoles.Count != 0)
            {
                LstlstHolesCurves = new List<List<Curve>>();
                List<Curve> temphole;
                foreach (var loop in inputLstHoles)
                {
                    temphole = new List<Curve>();
                    foreach (var curve in loop)
                    {
                        temphole.Add(curve);
                    }
                    lstShellCurve1.AddRange(temphole);
                    LstlstHolesCurves.Add(temphole);
                }
            }
            // Unlike the internal constructor, a failed height lookup does not throw here. NowZ is
            // simply left unchanged.
            if (RevitOperationDataBean.TryGetCurvesHeight(lstShellCurve1, out z))
            {
                NowZ = z;
            }
        }
    }
}
