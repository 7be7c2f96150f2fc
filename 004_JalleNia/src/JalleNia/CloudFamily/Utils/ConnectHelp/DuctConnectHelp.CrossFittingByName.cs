/*
 * Joins four ducts with a cross family chosen by name. Ducts 1 and 2 must form one run and ducts 3
 * and 4 a crossing run: each pair parallel, the runs at right angles, and their projected crossing
 * points close together. Inside a SubTransaction it splits any duct that fills both slots of a
 * run, places and sizes the family at the crossing point, turns it to face duct 1, and joins the
 * other branches directly or through transition fittings. Each reported failure sets connMSG and
 * returns null, and the finally block rolls back anything not committed.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Structure;
using JalleNia.CloudFamily.Utils.FamilyHelp;
using System;
using System.Collections.Generic;
using System.Linq;

namespace JalleNia.CloudFamily.Utils.ConnectHelp
{
    public partial class DuctConnectHelp
    {
        /// <summary>
        /// Returns the larger of the two duct sizes, which the alignment tolerance uses.
        /// </summary>
        private double GetMaxDir(JalleNia.CloudFamily.Utils.MepCurveHelp.PipeExtend<Duct> one, JalleNia.CloudFamily.Utils.MepCurveHelp.PipeExtend<Duct> two)
        {
            // Compares GetDiameter of both ducts and keeps the larger; a tie gives the same value
            // either way. Callers double it as a distance limit, so sizes 0.5 and 0.7 give a limit
            // of 1.4.
            double dir =one.GetDiameter() > two.GetDiameter() ? one.GetDiameter() : two.GetDiameter();
            return dir;
        }
        /// <summary>
        /// Returns the placed cross on success, and null on every failure that sets connMSG. The
        /// empty-name path also returns null. Ducts 0 and 1 form one run and ducts 2 and 3 the
        /// other, and one duct may fill both slots of a run when it is to be split at the crossing.
        /// Exceptions are rethrown after the finally block has rolled back.
        /// </summary>
        public FamilyInstance NewCrossFitting(IList<Duct> ducts, IList<XYZ> xyzs, string fittingName,ref string connMSG)
        {
            // rsultFittingins and curveInstance are never given an instance, so returning either
            // one returns null.
            FamilyInstance rsultFittingins = null;
            SubTransaction su = null;
            FamilyInstance curveInstance = null;
            Document document = null;
            try
            {
                // xyzs must hold at least four pick points, matched to ducts by index.
                if (ducts.Count != 4)
                {
                    // Exactly four ducts are accepted; three or five both stop here, before
                    // anything in the model changes.
                    connMSG = $"请选择4根管件";
                    return rsultFittingins;
                }
                // The document comes from the first duct and is used for every later create,
                // delete, regenerate and sub-transaction call.
                document = ducts[0].Document;
                // Each wrapper pairs a duct with its pick point. That point becomes GlobalPoint,
                // and the split pieces made later reuse it.
                var pipe1 = new JalleNia.CloudFamily.Utils.MepCurveHelp.PipeExtend<Duct>(ducts[0], xyzs[0]);
                var pipe2 = new JalleNia.CloudFamily.Utils.MepCurveHelp.PipeExtend<Duct>(ducts[1], xyzs[1]);
                var pipe3 = new JalleNia.CloudFamily.Utils.MepCurveHelp.PipeExtend<Duct>(ducts[2], xyzs[2]);
                var pipe4 = new JalleNia.CloudFamily.Utils.MepCurveHelp.PipeExtend<Duct>(ducts[3], xyzs[3]);
                // newpipe2 and newpipe3 end up as the partners of pipe1 and pipe3 on each run,
                // filled either from a split piece or from ducts 2 and 4 unchanged.
                JalleNia.CloudFamily.Utils.MepCurveHelp.PipeExtend<Duct> newpipe2 = null;
                JalleNia.CloudFamily.Utils.MepCurveHelp.PipeExtend<Duct> newpipe3 = null;
                //默认1号和2号为X平面 3号和4号为Y平面
                //判断次序正确
                if (pipe1.Piping.Id.Equals(pipe2.Piping.Id) && pipe1.Piping.Id.Equals(pipe3.Piping.Id) && pipe1.Piping.Id.Equals(pipe4.Piping.Id))
                {
                    // One duct in all four slots is rejected first. The next two checks reject a
                    // duct that appears on both runs, so only the pairs 1,2 and 3,4 may share a
                    // duct.
                    connMSG = $"1、2、3、4管连接方向不能一样";
                    return curveInstance;
                }
                else if (pipe1.Piping.Id.Equals(pipe3.Piping.Id) || pipe1.Piping.Id.Equals(pipe4.Piping.Id))
                {
                    connMSG = $"1、3或者1、4管连接方向不能一样";
                    return curveInstance;
                }
                else if (pipe2.Piping.Id.Equals(pipe3.Piping.Id) || pipe2.Piping.Id.Equals(pipe4.Piping.Id))
                {
                    connMSG = $"2、3或者2、3 管连接方向不能一样";
                    return curveInstance;
                }
                // Each line runs between a duct's two connector origins. When one duct fills both
                // slots of a run, both lines of that run are the same line.
                var p1 = pipe1.StartConnector.Origin;
                var p2 = pipe1.EndConnector.Origin;
                var line1 = new JalleNia.CloudFamily.Utils.MepCurveHelp.LineExtend(p1, p2);

                var p3 = pipe2.StartConnector.Origin;
                var p4 = pipe2.EndConnector.Origin;
                var line2 = new JalleNia.CloudFamily.Utils.MepCurveHelp.LineExtend(p3, p4);

                var p5 = pipe3.StartConnector.Origin;
                var p6 = pipe3.EndConnector.Origin;
                var line3 = new JalleNia.CloudFamily.Utils.MepCurveHelp.LineExtend(p5, p6);

                var p7 = pipe4.StartConnector.Origin;
                var p8 = pipe4.EndConnector.Origin;
                var line4 = new JalleNia.CloudFamily.Utils.MepCurveHelp.LineExtend(p7, p8);
                //立面判断
                if (!line1.IsParallel(line2.Line, 0.0001))
                {
                    // A duct picked for both slots of a run is trivially parallel to itself, so
                    // that case always passes this check.
                    connMSG = $"X方向风管未对齐";
                    return rsultFittingins;
                }
                if (!line3.IsParallel(line4.Line, 0.0001))
                {
                    connMSG = $"Y方向风管未对齐";
                    return rsultFittingins;
                }
                // Only line1 and line3 are compared here. Ducts 2 and 4 are covered through the
                // two parallel checks above.
                if (!line1.IsVertical(line3.Line))
                {
                    connMSG = $"方向对齐不正确";
                    return rsultFittingins;
                }
                //4根管必须在同一个平面上 并且处于一个投影平面上
                var dline1 = RevitToolsHelp.GetDLineP(p5, p6, p1, p2);
                // dline1 and dline2 come from ducts 3 and 4 against duct 1's end points. With a
                // limit of 1.4, points 1.0 apart pass and 1.5 apart fail.
                var dline2 = RevitToolsHelp.GetDLineP(p7, p8, p1, p2);
                //根据尺寸距离判断
                if (dline1.DistanceTo(dline2) > GetMaxDir(pipe3, pipe4) * 2)
                {
                    connMSG = $"1、2 方向 三四， 投影错位,请移动至一个平面";
                    return rsultFittingins;
                }
                // The same test with the argument pairs swapped: duct 1's end points against ducts
                // 3 and 4, now limited by twice the larger size of ducts 1 and 2.
                var dline3 = RevitToolsHelp.GetDLineP(p1, p2, p5, p6);
                var dline4 = RevitToolsHelp.GetDLineP(p1, p2, p7, p8);
                //根据尺寸距离判断
                if (dline3.DistanceTo(dline4) > GetMaxDir(pipe2, pipe1) * 2)
                {
                    connMSG = $"3、4 方向三四，投影错位,请移动至一个平面";
                    return rsultFittingins;
                }
                // bx and by record whether the crossing points lie on duct 1's and duct 3's lines.
                // They matter only when a run is a single duct that has to be split there.
                var bx = line1.IsPointOnLine(dline1);
                var by = line3.IsPointOnLine(dline3);
                //中心点都未生成
                if (dline1 == null || dline3 == null)
                {
                    connMSG = $"根据相互射线集合无法判定交叉点";
                    return rsultFittingins;
                }
                // SubTransaction needs an open outer Transaction on the document. Everything from
                // here on, the splits included, is rolled back by the finally block unless Commit
                // is reached.
                su = new SubTransaction(document);
                // Nothing before this line changes the model, so the earlier returns need no
                // rollback.
                su.Start();
                // One helper instance serves the moves of the split pieces, the fitting shift and
                // the final duct moves.
                RotateFamilyHelp rotateFamilyHelp = new RotateFamilyHelp();
                // Both sums are reused for the second run's split below.
                var length2 = 0.0;
                var length3 = 0.0;
                //重复连接(比如 1234相连 ，然后更换为 1243相连) 或者 多条风管分多段切割
                if ((pipe1.Piping as Element).UniqueId == (pipe2.Piping as Element).UniqueId)
                {
                    //同一个管 需要先切割成两段
                    if (!bx)
                    {
                        // A single duct for ducts 1 and 2 can only be split when the crossing
                        // point lies on it.
                        connMSG = $"1、2管需分段并且错位";
                        return rsultFittingins;
                    }
                    //切割
                    IList<Duct> seList = new List<Duct>();
                    // seList[0] and seList[1] are both read below, so Separate must return two
                    // pieces here.
                    seList = pipe1.Separate(dline1);
                    length2 = xyzs[0].DistanceTo(RevitToolsHelp.GetElementCurve(seList[1], 0)) + xyzs[0].DistanceTo(RevitToolsHelp.GetElementCurve(seList[1], 1));
                    length3 = xyzs[1].DistanceTo(RevitToolsHelp.GetElementCurve(seList[1], 0)) + xyzs[1].DistanceTo(RevitToolsHelp.GetElementCurve(seList[1], 1));
                    // length2 and length3 add up the distances from the first and second pick
                    // points to both ends of seList[1]. If seList[1] lies farther from pick 0 than
                    // from pick 1, it becomes the second duct and seList[0] stays as duct 1.
                    // Example: sums of 12 and 4 make seList[1] the second duct.
                    if (length2 > length3)
                    {
                        //length2越大 第二根管位置越靠前
                        newpipe2 = new MepCurveHelp.PipeExtend<Duct>(seList[1], pipe1.GlobalPoint);
                        // Both pieces take the pick point of the original duct, not the second
                        // pick point.
                        pipe1 = new MepCurveHelp.PipeExtend<Duct>(seList[0], pipe1.GlobalPoint);
                    }
                    else
                    {
                        newpipe2 = new MepCurveHelp.PipeExtend<Duct>(seList[0], pipe1.GlobalPoint);
                        pipe1 = new MepCurveHelp.PipeExtend<Duct>(seList[1], pipe1.GlobalPoint);
                    }
                    // Regenerate so the split segments have current geometry before they are
                    // moved.
                    document.Regenerate();
                    rotateFamilyHelp.MovePiping(newpipe2.Piping);
                    rotateFamilyHelp.MovePiping(pipe1.Piping);
                }
                else
                {
                    // Separate ducts 1 and 2 are used as they are, and no split or move happens
                    // for this run.
                    newpipe2 = new MepCurveHelp.PipeExtend<Duct>(pipe2.Piping, pipe2.GlobalPoint);
                }

                if ((pipe3.Piping as Element).UniqueId == (pipe4.Piping as Element).UniqueId)
                {
                    //同一个管 需要先切割成两段
                    if (!by)
                    {
                        connMSG = $"3、4管需分段并且错位";
                        return rsultFittingins;
                    }
                    //切割
                    IList<Duct> seList = new List<Duct>();
                    // The second run is split at dline3, while the connectors below are still
                    // picked by nearness to dline1.
                    seList = pipe3.Separate(dline3);
                    length2 = xyzs[2].DistanceTo(RevitToolsHelp.GetElementCurve(seList[1], 0)) + xyzs[2].DistanceTo(RevitToolsHelp.GetElementCurve(seList[1], 1));
                    length3 = xyzs[3].DistanceTo(RevitToolsHelp.GetElementCurve(seList[1], 0)) + xyzs[3].DistanceTo(RevitToolsHelp.GetElementCurve(seList[1], 1));
                    if (length2 > length3)
                    {
                        //length2越大 第二根管位置越靠前
                        newpipe3 = new MepCurveHelp.PipeExtend<Duct>(seList[1], pipe3.GlobalPoint);
                        pipe3 = new MepCurveHelp.PipeExtend<Duct>(seList[0], pipe3.GlobalPoint);
                    }
                    else
                    {
                        newpipe3 = new MepCurveHelp.PipeExtend<Duct>(seList[0], pipe3.GlobalPoint);
                        pipe3 = new MepCurveHelp.PipeExtend<Duct>(seList[1], pipe3.GlobalPoint);
                    }
                    document.Regenerate();
                    rotateFamilyHelp.MovePiping(newpipe3.Piping);
                    rotateFamilyHelp.MovePiping(pipe3.Piping);
                }
                else
                {
                    // newpipe3 takes duct 4 unchanged, with its own pick point.
                    newpipe3 = new MepCurveHelp.PipeExtend<Duct>(pipe4.Piping, pipe4.GlobalPoint);
                }
                // Every duct uses the connector nearest the same crossing point, dline1, including
                // ducts 3 and 4.
                var conn1 = pipe1.GetCloseConnector(dline1, false);
                var conn2 = newpipe2.GetCloseConnector(dline1, false);
                var conn3 = pipe3.GetCloseConnector(dline1, false);
                var conn4 = newpipe3.GetCloseConnector(dline1, false);
                // Ducts on each side must face each other. The check for 3 and 4 uses a tighter
                // tolerance than the one for 1 and 2.
                if (!conn1.CoordinateSystem.BasisZ.IsAlmostEqualTo(-1 * conn2.CoordinateSystem.BasisZ, 0.003))
                {
                    connMSG = $"风管1和2方向不一致";
                    return rsultFittingins;
                }
                if (!conn3.CoordinateSystem.BasisZ.IsAlmostEqualTo(-1 * conn4.CoordinateSystem.BasisZ, 0.0005))
                {
                    connMSG = $"风管3和4方向不一致";
                    return rsultFittingins;
                }
                // With no fitting name, the four ducts are joined by NewSomeConnect without a
                // cross. The splits are committed, and null is returned even on success.
                if (fittingName == "")
                {
                    //只保留两通
                    var tpipeNameList = new List<Duct>();
                    // The list is in run order: duct 1, its partner, duct 3, its partner.
                    tpipeNameList.Add(pipe1.Piping);
                    tpipeNameList.Add(newpipe2.Piping);
                    tpipeNameList.Add(pipe3.Piping);
                    tpipeNameList.Add(newpipe3.Piping);
                    NewSomeConnect(tpipeNameList);
                    // The commit keeps any splits and the joins made by NewSomeConnect.
                    su.Commit();
                    return null;
                }
                var fmlname = fittingName;
                // CheckDuctsRelation compares duct 1 with duct 3. Only -1 is acted on, and the
                // value is not used after this check.
                var indexpan = pipe1.CheckDuctsRelation(pipe1.Piping, pipe3.Piping);
                // A result of −1 ends the request with an empty message and no fitting.
                if (indexpan == -1)
                {
                    connMSG = string.Empty;
                    return curveInstance;
                }
                var fms = string.Empty;
                ConnectDuctManage ctDuctmanage = new ConnectDuctManage();
                // fms receives any error text from GetFamilySymbol. When no symbol comes back,
                // that text is preferred over the generic load message.
                var fmlSymbol = ctDuctmanage.GetFamilySymbol(fmlname, document, ref fms);
                if (fmlSymbol == null)
                {
                    if (!string.IsNullOrEmpty(fms))
                    {
                        connMSG = fms;
                        return curveInstance;
                    }
                    connMSG = $"{fmlname}族加载错误";
                    return curveInstance;
                }
                // The symbol is activated, then activated again if IsActive is still false.
                fmlSymbol.Activate();
                ConnectHelper connectHelper = new ConnectHelper();
                if (!fmlSymbol.IsActive)
                {
                    fmlSymbol.Activate();
                }
                var teeLevel = RevitToolsHelp.GetLevelClose(document.ActiveView.GenLevel, dline1, document);
                // The cross is placed at the crossing point, on the level chosen near it.
                var instance = document.Create.NewFamilyInstance(dline1, fmlSymbol, teeLevel, StructuralType.NonStructural);

                // Regenerate so the new instance's connectors and parameters exist before the
                // sizes are set.
                document.Regenerate();
                // Slots 1 and 2 take the first run and slots 4 and 5 the second run, and slot 3 is
                // skipped. Each call reads the size of the duct passed to it.
                SetPipSize(instance, pipe1.Piping, 1, false, false);
                SetPipSize(instance, newpipe2.Piping, 2, false, false);
                SetPipSize(instance, pipe3.Piping, 4, false, false);
                SetPipSize(instance, newpipe3.Piping, 5, false, false);

                // con1 is searched along the main connector's direction, con2 along -Y, and con3
                // along con2's direction. These lookups are not repeated after the shift or the
                // turns. Only CrossRotate replaces them.
                var maincon = connectHelper.GetTeeMainConnector(instance);
                var con1 = connectHelper.GetTeeOutConnector(instance, maincon.CoordinateSystem.BasisZ);
                var con2 = connectHelper.GetTeeOutConnector(instance, new XYZ(0, -1, 0));
                var con3 = connectHelper.GetTeeOutConnector(instance, con2.CoordinateSystem.BasisZ);

                // The fitting is shifted a small step along its main connector before it is
                // rotated about the vertical axis through dline1.
                rotateFamilyHelp.MoveFamilyInstance(instance, maincon.CoordinateSystem.BasisZ * 0.05);

                // The bound line is made unbound, so the rotation axis is the full vertical line
                // through dline1.
                Line axis = Line.CreateBound(dline1, dline1 + new XYZ(0, 0, 1));
                axis.MakeUnbound();
                var ang = 0.0;
                if (maincon != null && conn1 != null)
                {
                    // ang stays 0 when the main connector already faces duct 1, so no rotation
                    // happens.
                    if (!maincon.CoordinateSystem.BasisZ.IsAlmostEqualTo(-1 * conn1.CoordinateSystem.BasisZ))
                    {
                        // AngleTo gives an unsigned angle from 0 to π. For example, conn1 along +X
                        // and maincon along +Y give π/2.
                        ang = conn1.CoordinateSystem.BasisZ.AngleTo(-1 * maincon.CoordinateSystem.BasisZ);
                    }
                }
                if (ang > 0.0001)
                {
                    //连接的时候也需要判断方向 判断转动方向
                    ElementTransformUtils.RotateElement(document, instance.Id, axis, ang);
                    // Regenerate so maincon's direction reflects the turn before it is compared
                    // again.
                    document.Regenerate();
                    // The first turn's sense may be wrong because the angle has no sign. The extra
                    // 2π − 2·ang brings the total to 2π − ang, which is −ang; with ang = π/2 that
                    // is 3π/2, a quarter turn back.
                    if (!conn1.CoordinateSystem.BasisZ.IsAlmostEqualTo(-maincon.CoordinateSystem.BasisZ))
                    {
                        //逆方向
                        ElementTransformUtils.RotateElement(document, instance.Id, axis, 2 * Math.PI - 2 * ang);
                        document.Regenerate();
                    }
                }
                //6种情况 
                var indexz = pipe1.CheckConnLocation(con2, conn3);
                // Only CheckConnLocation results 0 and 1 skip the extra turn by CrossRotate. Any
                // other result replaces all four cross connectors with the ones CrossRotate
                // returns.
                if (indexz != 1 && indexz != 0)
                {
                    var conts = CrossRotate(ref instance, maincon, con1, con2, con3);
                    if (conts.Count <= 0)
                    {
                        connMSG = $"三通转角失败";
                        return curveInstance;
                    }
                    con1 = conts[1];
                    maincon = conts[0];
                    con2 = conts[2];
                    con3 = conts[3];
                }
                //重新取第一次的值
                var indexb = pipe1.CheckConnLocation(con2, conn3);
                if (indexb == -1)
                {
                    connMSG = $"对齐方向错误";
                    return curveInstance;
                }
                if (indexb == -2)
                {
                    connMSG = $"对齐方向错误";
                    return curveInstance;
                }
                var indexbz = pipe1.CheckConnLocation(con3, conn4);
                if (indexbz == -1)
                {
                    connMSG = $"对齐方向错误";
                    return curveInstance;
                }
                if (indexbz == -2)
                {
                    connMSG = $"对齐方向错误";
                    return curveInstance;
                }
                // These locals are shared by the three branch joins below. PipeCto fills orthpipe
                // through ref, and the next branch overwrites it.
                Connector orthfirst = null;
                Duct orthpipe = null;
                FamilyInstance familyInstance = null;
                Connector newconn = null;
                Connector newcon1 = null;
                // Duct 1 is always joined straight to the main connector, without a transition.
                conn1.ConnectTo(maincon);
                // The order here is duct 1, duct 3, then the partners, unlike the order used for
                // NewSomeConnect above.
                List<Duct> cliDucts = new List<Duct>();
                cliDucts.Add(pipe1.Piping);
                cliDucts.Add(pipe3.Piping);
                cliDucts.Add(newpipe2.Piping);
                cliDucts.Add(newpipe3.Piping);
                // Reducing fittings on the four ducts are set before the remaining branches are
                // connected.
                ctDuctmanage.SetDuctReduceFitting(cliDucts);
                // Only a result of 1 allows a direct join. Any other value always goes through a
                // transition fitting.
                var indexc = pipe1.CheckConnLocation(con1, conn2);
                if (indexc == 1)
                {
                    // Direct connection is used only when CCIsConn accepts the pair. Otherwise a
                    // transition fitting bridges the two connectors.
                    if (CCIsConn(con1, conn2))
                    {
                        con1.ConnectTo(conn2);
                    }
                    else
                    {
                        //旋转180
                        if (fmlname.Contains("分支坡"))
                            orthfirst = PipeCto(pipe1.Piping, con1, ref orthpipe);
                        else
                            orthfirst = PipeCto(newpipe2.Piping, con1, ref orthpipe);
                        // The stub duct from PipeCto only supplies a connector for the transition
                        // fitting. It is deleted right after, and the transition is then joined
                        // directly to the cross.
                        familyInstance = document.Create.NewTransitionFitting(orthfirst, conn2);

                        document.Delete(orthpipe.Id);
                        document.Regenerate();
                        // The join is made only if both connectors are found. Otherwise the
                        // transition is left unjoined to the cross, and no message is given.
                        newconn = GetConnectCTo(instance, conn2);
                        newcon1 = GetConnectCTo(familyInstance, con1);
                        if (newconn != null && newcon1 != null)
                        {
                            newconn.ConnectTo(newcon1);
                        }
                    }
                }
                else
                {
                    // Here the stub comes from duct 1 when the family name contains the given
                    // text, and from duct 1's partner otherwise.
                    if (fmlname.Contains("分支坡"))
                        orthfirst = PipeCto(pipe1.Piping, con1, ref orthpipe);
                    else
                        orthfirst = PipeCto(newpipe2.Piping, con1, ref orthpipe);
                    familyInstance = document.Create.NewTransitionFitting(orthfirst, conn2);

                    document.Delete(orthpipe.Id);
                    document.Regenerate();
                    newconn = GetConnectCTo(instance, conn2);
                    newcon1 = GetConnectCTo(familyInstance, con1);
                    if (newconn != null && newcon1 != null)
                    {
                        newconn.ConnectTo(newcon1);
                    }
                }

                // The second branch always builds its stub from duct 3, whatever the family name.
                var indexe = pipe1.CheckConnLocation(con2, conn3);
                if (indexe == 1)
                {
                    if (CCIsConn(con2, conn3))
                    {
                        con2.ConnectTo(conn3);
                    }
                    else
                    {
                        orthfirst = PipeCto(pipe3.Piping, con2, ref orthpipe);
                        familyInstance = document.Create.NewTransitionFitting(orthfirst, conn3);

                        document.Delete(orthpipe.Id);
                        document.Regenerate();
                        newconn = GetConnectCTo(instance, conn3);
                        newcon1 = GetConnectCTo(familyInstance, con2);
                        if (newconn != null && newcon1 != null)
                        {
                            newconn.ConnectTo(newcon1);
                        }
                    }
                }
                else
                {
                    orthfirst = PipeCto(pipe3.Piping, con2, ref orthpipe);
                    familyInstance = document.Create.NewTransitionFitting(orthfirst, conn3);

                    document.Delete(orthpipe.Id);
                    document.Regenerate();
                    newconn = GetConnectCTo(instance, conn3);
                    newcon1 = GetConnectCTo(familyInstance, con2);
                    if (newconn != null && newcon1 != null)
                    {
                        newconn.ConnectTo(newcon1);
                    }
                }

                // The third branch builds its stub from duct 3's partner.
                var indexd = pipe1.CheckConnLocation(con3, conn4);
                if (indexd == 1)
                {
                    if (CCIsConn(con3, conn4))
                    {
                        con3.ConnectTo(conn4);
                    }
                    else
                    {
                        //旋转180
                        orthfirst = PipeCto(newpipe3.Piping, con3, ref orthpipe);
                        familyInstance = document.Create.NewTransitionFitting(orthfirst, conn4);

                        document.Delete(orthpipe.Id);
                        document.Regenerate();
                        newconn = GetConnectCTo(instance, conn4);
                        newcon1 = GetConnectCTo(familyInstance, con3);
                        if (newconn != null && newcon1 != null)
                        {
                            newconn.ConnectTo(newcon1);
                        }
                    }
                }
                else
                {
                    orthfirst = PipeCto(newpipe3.Piping, con3, ref orthpipe);
                    familyInstance = document.Create.NewTransitionFitting(orthfirst, conn4);

                    document.Delete(orthpipe.Id);
                    document.Regenerate();
                    newconn = GetConnectCTo(instance, conn4);
                    newcon1 = GetConnectCTo(familyInstance, con3);
                    if (newconn != null && newcon1 != null)
                    {
                        newconn.ConnectTo(newcon1);
                    }
                }

                // Regenerate so the joins and transitions are current before the parameters below
                // are set.
                document.Regenerate();
                SetParameVal(instance, GetRouteMark(newpipe3.Piping, pipe3.Piping));
                ///重新设置中心点位置
                double dir4 = pipe3.GetDiameter() / 2;
                // The sizes are crossed over: half of duct 3's size goes to slots 1 and 2, and
                // half of duct 1's size to slots 4 and 5. A duct 3 size of 0.8 writes 0.4 to both
                // of its slots.
                double dir5 = pipe1.GetDiameter() / 2;
                SetParameDoubleVal(instance, dir4, 1);
                SetParameDoubleVal(instance, dir4, 2);
                SetParameDoubleVal(instance, dir5, 4);
                SetParameDoubleVal(instance, dir5, 5);
                // The ducts are moved after the offsets change so that they follow the cross's new
                // connector positions.
                rotateFamilyHelp.MovePiping(pipe1.Piping);
                rotateFamilyHelp.MovePiping(pipe3.Piping);
                rotateFamilyHelp.MovePiping(newpipe2.Piping);
                rotateFamilyHelp.MovePiping(newpipe3.Piping);
                // The commit is what stops the finally block from rolling all of the above back.
                su.Commit();
                return instance;
            }
            catch (Exception ex)
            {
                // The exception leaves after the finally block has rolled back the SubTransaction.
                rsultFittingins = null;
                throw ex;
            }
            finally
            {
                // Rolling back here undoes the splits, fitting, rotations and transitions on any
                // early return after su.Start.
                if (su != null)
                {
                    // Only a Committed status skips the rollback. A sub-transaction that is still
                    // Started, early return or exception alike, is rolled back.
                    var statues = su.GetStatus();
                    if (statues != TransactionStatus.Committed)
                    {
                        su.RollBack();
                    }
                }
            }
        }
    }
}
