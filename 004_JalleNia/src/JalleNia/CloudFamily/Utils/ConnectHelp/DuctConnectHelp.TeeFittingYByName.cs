/*
 * Builds a Y-shaped duct tee in a Revit document from three ducts and three picked points, paired
 * by index: the first and third ducts are treated as the two main runs and the second as the
 * branch. NewTeeFittingY checks the picks and their angles, places the named fitting at the point
 * where the main lines meet inside a SubTransaction, and sizes and rotates the fitting. If the
 * outlet faces the wrong way, it mirrors the fitting through ChangeFitting, then joins each duct
 * directly or through a transition fitting. The mirroring helpers all work the same way: they
 * mirror the instance, find the copy by comparing the document's duct fittings before and after,
 * delete the old instance and return the copy through the ref argument. GetConnectorClosetTo is
 * the direction-based connector lookup that the main method and these helpers share.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Structure;
using JalleNia.CloudFamily.Utils.FamilyHelp;
using JalleNia.CloudFamily.Utils.MepCurveHelp;
using JalleNia.CloudFamily.RevitAPI2016;

namespace JalleNia.CloudFamily.Utils.ConnectHelp;

public partial class DuctConnectHelp
{
    /// <summary>
    /// Returns the placed fitting on success and null on every failure, with connMSG holding the
    /// reason. All model edits run in one SubTransaction, and the finally block rolls it back
    /// unless it was committed at the end. An empty fittingName skips the tee and hands the ducts
    /// to NewSomeConnect instead.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public FamilyInstance NewTeeFittingY(IList<Duct> ducts, IList<XYZ> xyzs, string fittingName, ref string connMSG)
    {
        // fitting is the working instance; tempFitting only receives it just before commit, so
        // every early return yields null.
        FamilyInstance fitting = null;
        SubTransaction subTransaction = null;
        FamilyInstance tempFitting = null;
        Document doc = null;

        try
        {
            // Exactly three ducts and three points are required; each point belongs to the duct at
            // the same index.
            if (ducts.Count != 3 || xyzs.Count != 3)
            {
                connMSG = "非法传入参数";
                return tempFitting;
            }
            doc = ducts[0].Document;
            var pipeExtend1 = new PipeExtend<Duct>(ducts[0], xyzs[0]);
            var pipeExtend2 = new PipeExtend<Duct>(ducts[1], xyzs[1]);
            var pipeExtend3 = new PipeExtend<Duct>(ducts[2], xyzs[2]);
            PipeExtend<Duct> pipeExtend4 = null;

            // The all-three-equal case is tested first so its message takes precedence over the
            // pairwise checks that follow.
            if (pipeExtend1.Piping.Id.Equals(pipeExtend2.Piping.Id) && pipeExtend1.Piping.Id.Equals(pipeExtend3.Piping.Id))
            {
                connMSG = "选择了同一管线";
                return tempFitting;
            }
            if (pipeExtend1.Piping.Id.Equals(pipeExtend3.Piping.Id))
            {
                connMSG = "主干管选择了同一管线";
                return tempFitting;
            }
            if (pipeExtend1.Piping.Id.Equals(pipeExtend2.Piping.Id))
            {
                connMSG = "支管和主干管选择了同一管线";
                return tempFitting;
            }
            if (pipeExtend2.Piping.Id.Equals(pipeExtend3.Piping.Id))
            {
                connMSG = "2个主干管选择了同一管线";
                return tempFitting;
            }
            // With no family name the method returns null before any subtransaction exists; the
            // second duct is left out of the list when its Id equals the first duct's.
            if (fittingName == "")
            {
                IList<Duct> someDucts = new List<Duct>();
                someDucts.Add(ducts[0]);
                if (ducts[0].Id != ducts[1].Id)
                {
                    someDucts.Add(ducts[1]);
                }
                someDucts.Add(ducts[2]);
                NewSomeConnect(someDucts);
                return null;
            }
            // The connector origins of each duct give the lines used for the geometry checks:
            // first duct as main, second as branch, third as the other main.
            var startMain = pipeExtend1.StartConnector.Origin;
            var endMain = pipeExtend1.EndConnector.Origin;
            var extMain = new LineExtend(startMain, endMain);
            var startBranch = pipeExtend2.StartConnector.Origin;
            var endBranch = pipeExtend2.EndConnector.Origin;
            var lineBranch = Line.CreateBound(startBranch, endBranch);
            var startMain0 = pipeExtend3.StartConnector.Origin;
            var endMain0 = pipeExtend3.EndConnector.Origin;
            var extMain0 = new LineExtend(startMain0, endMain0);
            // The two main lines must meet at an angle; perpendicular lines, or lines parallel
            // within 0.0001, are rejected.
            if (extMain.IsVertical(extMain0.Line) || extMain.IsParallel(extMain0.Line, 0.0001))
            {
                connMSG = "主干管不可以是垂直或者平行的";
                return tempFitting;
            }
            if (extMain.IsVertical(lineBranch) || extMain.IsParallel(lineBranch, 0.0001))
            {
                connMSG = "第3根管与第1根管不可以是垂直或者平行的";
                return tempFitting;
            }
            // The meeting point is computed from the third and first ducts' end points; a null
            // result ends the method.
            var xyz = RevitToolsHelp.GetDLineP(startMain0, endMain0, startMain, endMain);
            if (xyz == null)
            {
                connMSG = "这是一条水平的支管";
                return tempFitting;
            }
            if (pipeExtend3.Piping.UniqueId == pipeExtend2.Piping.UniqueId)
            {
                connMSG = "主干管不可以是同一管线";
                return tempFitting;
            }

            // A fresh PipeExtend for the branch duct at its global point; from here on pipeExtend4
            // stands for the branch.
            pipeExtend4 =
                new PipeExtend<Duct>(pipeExtend2.Piping, pipeExtend2.GlobalPoint);

            var connCloseMain = pipeExtend1.GetCloseConnector(xyz, false);// 靠近交点的主管连接件
            var connCloseBranch = pipeExtend4.GetCloseConnector(xyz, false);//靠近交点的支管连接件
            var connCloseMain0 = pipeExtend3.GetCloseConnector(xyz, false);// 靠近交点的主干管连接件
            // Each angle is measured between the Z directions of the connectors nearest the
            // meeting point, then converted to degrees.
            var mainZ = connCloseMain.CoordinateSystem.BasisZ;
            var branchZ = connCloseBranch.CoordinateSystem.BasisZ;
            var main0Z = connCloseMain0.CoordinateSystem.BasisZ;
            var angleI = mainZ.AngleTo(branchZ) * 180 / Math.PI;
            var angleT = mainZ.AngleTo(main0Z) * 180 / Math.PI;
            var angle0 = branchZ.AngleTo(main0Z) * 180 / Math.PI;
            // Both the branch and the second main must lie between 119 and 151 degrees from the
            // first main, inclusive; for example, 135 passes and 118.9 fails.
            if (angleI - 119 < 0 || angleI - 151 > 0)
            {
                connMSG = "支管和主干管的夹角控制在119到151之间";
                return tempFitting;
            }
            if (angleT - 119 < 0 || angleT - 151 > 0)
            {
                connMSG = "2主干管的夹角控制在119到151之间";
                return tempFitting;
            }
            // A sum of 360 within 0.0001 means the three directions share one plane: 120+120+120
            // passes, and with angleI and angleT at 130 the third angle must be 100.
            if (Math.Abs(angleI + angleT + angle0 - 360) > 0.0001)
            {
                connMSG = "3个角度之和不为360度";
                return tempFitting;
            }
            var family = fittingName;
            // A result of -1 means the two main ducts do not form one straight run; 0, 1 and 2
            // choose how the second side size is set below.
            var ductRowType = pipeExtend1.CheckDuctsRelation(pipeExtend1.Piping, pipeExtend3.Piping);
            if (ductRowType == -1)
            {
                connMSG = "主干管不是一条直线";
                return tempFitting;
            }

            var connectMsg = "";
            var ductManage = new ConnectDuctManage();

            //选择管件类型
            var symbol = ductManage.GetFamilySymbol(family, doc, ref connectMsg);
            // A message returned by GetFamilySymbol takes precedence over the generic "family not
            // loaded" text.
            if (symbol == null)
            {
                if (!string.IsNullOrEmpty(connectMsg))
                {
                    connMSG = connectMsg;
                    return tempFitting;
                }
                connMSG = "没有加载风管管件族";
                return tempFitting;
            }

            var helper = new ConnectHelper();
            // Everything from here until Commit is undone by the finally block if the method
            // returns or throws first.
            subTransaction = new SubTransaction(doc);
            subTransaction.Start();
            var rotateFamilyHelp = new RotateFamilyHelp();
            // Revit requires a symbol to be active before NewFamilyInstance can place it.
            if (!symbol.IsActive)
            {
                symbol.Activate();
            }

            //在交点生成管件
            var levelId = RevitToolsHelp.GetLevelClose(doc.ActiveView.GenLevel, xyz,doc);
            fitting = doc.Create.NewFamilyInstance(xyz, symbol, levelId, StructuralType.NonStructural);

            // The regenerate gives the new instance's connectors their positions before they are
            // read.
            doc.Regenerate();
            var connFitting0 = helper.GetTeeMainConnector(fitting);
            // side0 and side1 are unit vectors at 45 degrees on either side of X in the XY plane;
            // the outlet connectors are looked up against their negatives.
            var side0 = new XYZ(Math.Sqrt(2) / 2, Math.Sqrt(2) / 2, 0);
            var side1 = new XYZ(Math.Sqrt(2) / 2, -1 * Math.Sqrt(2) / 2, 0);
            var connFitting1 = helper.GetTeeOutConnector(fitting, -1 * side0);
            var connFitting2 = helper.GetTeeOutConnector(fitting, -1 * side1);
            var ductShape = ductManage.GetDuctShape(ducts[0]);
            var diaElevationParam = fitting.GetParameter("60-61");
            var diaSide1Param = fitting.GetParameter("60-60");
            var diaSide0Param = fitting.GetParameter("60-59");
            // The sizes come from the branch and the first main. If the first main has no diameter
            // parameter, both sizes stay 0 and the fitting's size parameters are set to 0.
            var pipeSide1Param = pipeExtend1.Piping.GetParameter(BuiltInParameter.RBS_CURVE_DIAMETER_PARAM);
            var pipeElevationParam = pipeExtend4.Piping.GetParameter(BuiltInParameter.RBS_CURVE_DIAMETER_PARAM);
            var pipeSide0Param = pipeExtend3.Piping.GetParameter(BuiltInParameter.RBS_CURVE_DIAMETER_PARAM);
            var pipe1size = 0.0;
            var pipe2size = 0.0;
            if (pipeSide1Param != null)
            {
                pipe1size = pipeElevationParam.AsDouble();
                pipe2size = pipeSide1Param.AsDouble();
            }
            // These two values are radii: half the branch diameter and half the first main's
            // diameter.
            diaSide0Param.Set(pipe1size / 2.0);
            diaElevationParam.Set(pipe2size / 2.0);
            // Example with first main 1.0 and second main 0.6: type 0 gives 1.0 − 0.3 = 0.7, type
            // 1 gives 0.5 and type 2 gives 0.3.
            if (ductRowType == 0)
            {
                diaSide1Param.Set(pipe2size - pipeSide0Param.AsDouble() / 2);
            }
            else if (ductRowType == 1)
            {
                diaSide1Param.Set(pipe2size / 2.0);
            }
            else if (ductRowType == 2)
            {
                diaSide1Param.Set(pipeSide0Param.AsDouble() / 2.0);
            }
            // FamilyChangeHelp counts 0 and 1 as success. The steps run in order: main, branch,
            // rotate by the branch angle, step 3, then rotate by the main-to-main angle.
            var moveMark = FamilyChangeHelp(fitting, pipeExtend1.Piping, 1, false, false);
            if (moveMark != 0 && moveMark != 1)
            {
                connMSG = "连接设置失败";
                return tempFitting;
            }
            moveMark = FamilyChangeHelp(fitting, pipeExtend4.Piping, 2, false, false);
            if (moveMark != 0 && moveMark != 1)
            {
                connMSG = "连接支管设置失败";
                return tempFitting;
            }
            // The rotation is the supplement of the angle, in radians; angleI 135 gives 45
            // degrees, which is π/4. RotateChange succeeds only when it returns 0.
            moveMark = RotateChange(fitting, (180 - angleI) * Math.PI / 180, 5, ductShape);
            if (moveMark != 0)
            {
                connMSG = "设置角度失败";
                return tempFitting;
            }
            moveMark = FamilyChangeHelp(fitting, pipeExtend4.Piping, 3, false, false);
            if (moveMark != 0 && moveMark != 1)
            {
                connMSG = "连接支管设置失败";
                return tempFitting;
            }

            moveMark = RotateChange(fitting, (180 - angleT) * Math.PI / 180, 6, ductShape);
            if (moveMark != 0)
            {
                connMSG = "设置角度失败";
                return tempFitting;
            }

            // Moves the fitting 0.05 internal units along its main connector's direction before
            // the alignment below.
            rotateFamilyHelp.MoveFamilyInstance(fitting, connFitting0.CoordinateSystem.BasisZ * .05);

            //如果可以连接的话,围绕这个交点旋转管件，连接交点的点不动
            var axis = Line.CreateBound(xyz, xyz + new XYZ(0, 0, 1));
            axis.MakeUnbound();
            var angle = 0.0;
            // angle measures how far the fitting's main connector is from facing the first main's
            // connector. It stays 0 if either connector is null or the two already face each
            // other.
            if (connFitting0 != null && connCloseMain != null)
            {
                if (!connFitting0.CoordinateSystem.BasisZ.IsAlmostEqualTo(-connCloseMain.CoordinateSystem.BasisZ))
                    angle = connCloseMain.CoordinateSystem.BasisZ
                        .AngleTo(-connFitting0.CoordinateSystem.BasisZ);
            }

            // AngleTo is unsigned, so the first turn may go the wrong way. A further 2π − 2·angle
            // then gives 2π − angle in total, which is −angle; for example, 0.3 then 5.68 totals
            // 5.98, which equals −0.3.
            if (angle > 0.0001)
            {
                //旋转角度
                ElementTransformUtils.RotateElement(doc, fitting.Id, axis, angle);
                doc.Regenerate();
                if (!connCloseMain.CoordinateSystem.BasisZ.IsAlmostEqualTo(-connFitting0.CoordinateSystem.BasisZ))
                {
                    ElementTransformUtils.RotateElement(doc, fitting.Id, axis, 2 * Math.PI - 2 * angle);
                    doc.Regenerate();
                }
            }

            // connMSG is passed by ref, so text the caller supplied also stops here, and the
            // finally block rolls back the placement.
            if (!string.IsNullOrEmpty(connMSG))
            {
                return tempFitting;
            }

            // A result other than 0 or 1 means the outlet does not line up with the second main.
            // The fitting is then mirrored and its connectors are read again from the copy, in
            // main, branch, second-main order.
            var reHaveConnMSG = pipeExtend1.CheckConnLocation(connFitting2, connCloseMain0);
            if (reHaveConnMSG!=1&&reHaveConnMSG!=0)
            {
                var rotateTeeFitting =
                    ChangeFitting(connFitting0, connCloseBranch, connCloseMain0, ref fitting);
                if (rotateTeeFitting.Count <= 0)
                {
                    connMSG = "管件旋转失败";
                    return tempFitting;
                }

                connFitting1 = rotateTeeFitting[1];
                connFitting0 = rotateTeeFitting[0];
                connFitting2 = rotateTeeFitting[2];
                
            }
            // This check runs again after any mirror: -1 and -2 abort with their own messages,
            // while 0 and 1 continue.
            reHaveConnMSG = pipeExtend1.CheckConnLocation(connFitting2, connCloseMain0);
            if (reHaveConnMSG==-1)
            {
                connMSG = "管件管道定位失败";
                return tempFitting;
            }
            if (reHaveConnMSG==-2)
            {
                connMSG = "管件主干管定位失败";
                return tempFitting;
            }
            //到这安装避免意外情况出现
            // 主干管修改
            Connector teeMain = null;
            Duct ductMain0 = null;
            FamilyInstance transition0 = null;
            Connector connT0 = null;
            Connector connT1 = null;
            // The first main is joined straight to the fitting's main connector.
            connCloseMain.ConnectTo(connFitting0);

            //支管修改：
            //修改管件的连接管道实例化
            //修改支管尺寸规格
            var changeList = new List<Duct> { pipeExtend1.Piping, pipeExtend3.Piping, pipeExtend4.Piping };
            //设置多类型管道
            ductManage.SetDuctReduceFitting(changeList);
            // A result of 1 with matching sizes connects directly. Otherwise a transition is
            // created between the connector from GetDuctConnector and the second main, the duct
            // returned in ductMain0 is deleted, and the fitting is joined to the transition.
            if (reHaveConnMSG == 1)
            {
                if (CheckConnDiameter(connFitting2, connCloseMain0))
                {
                    connCloseMain0.ConnectTo(connFitting2);
                }
                else
                {
                    teeMain = GetDuctConnector(pipeExtend4.Piping, connFitting2, ref ductMain0);
                    transition0 = doc.Create.NewTransitionFitting(teeMain, connCloseMain0);
                    doc.Delete(ductMain0.Id);
                    doc.Regenerate();
                    connT0 = GetConnectorClosetTo(fitting, connCloseMain0);
                    // When no transition was created, the branch step is rerun and the fitting's
                    // connector is joined to the branch connector.
                    if (null == transition0)
                    {
                        moveMark = FamilyChangeHelp(fitting, pipeExtend4.Piping, 2, false, false);
                        if (moveMark != 0 && moveMark != 1)
                        {
                            connMSG = "连接支管设置失败";
                            return tempFitting;
                        }
                        connT0.ConnectTo(connCloseBranch);
                    }
                    else
                    {
                        connT1 = GetConnectorClosetTo(transition0, connFitting2);
                        if (connT0 != null && connT1 != null) connT0.ConnectTo(connT1);
                    }
                }
            }
            else
            {
                // A result of 0 always routes through a transition fitting; only the two looked-up
                // connectors are null-checked before they are joined.
                teeMain = GetDuctConnector(pipeExtend4.Piping, connFitting2, ref ductMain0);
                transition0 = doc.Create.NewTransitionFitting(teeMain, connCloseMain0);
                doc.Delete(ductMain0.Id);
                doc.Regenerate();
                connT0 = GetConnectorClosetTo(fitting, connCloseMain0);
                connT1 = GetConnectorClosetTo(transition0, connFitting2);
                if (connT0 != null && connT1 != null) connT0.ConnectTo(connT1);
            }

            // The branch side follows the same scheme: 1 connects directly when sizes match, 0
            // always uses a transition, and any other value aborts.
            var reBranchHaveConnMSG = pipeExtend1.CheckConnLocation(connCloseBranch, connFitting1);

            if (reBranchHaveConnMSG == 1)
            {
                if (CheckConnDiameter(connCloseBranch, connFitting1))
                {
                    connCloseBranch.ConnectTo(connFitting1);
                }
                else
                {
                    teeMain = GetDuctConnector(pipeExtend4.Piping, connFitting1, ref ductMain0);
                    transition0 = doc.Create.NewTransitionFitting(teeMain, connCloseBranch);
                    doc.Delete(ductMain0.Id);
                    doc.Regenerate();
                    connT0 = GetConnectorClosetTo(fitting, connCloseBranch);
                    if (null == transition0)
                    {
                        moveMark = FamilyChangeHelp(fitting, pipeExtend4.Piping, 2, false, false);
                        if (moveMark != 0 && moveMark != 1)
                        {
                            connMSG = "连接支管设置失败";
                            return tempFitting;
                        }
                        connT0.ConnectTo(connCloseBranch);
                    }
                    else
                    {
                        connT1 = GetConnectorClosetTo(transition0, connFitting1);
                        if (connT0 != null && connT1 != null) connT0.ConnectTo(connT1);
                    }
                }
            }
            else if (reBranchHaveConnMSG == 0)
            {
                teeMain = GetDuctConnector(pipeExtend4.Piping, connFitting1, ref ductMain0);
                transition0 = doc.Create.NewTransitionFitting(teeMain, connCloseBranch);
                doc.Delete(ductMain0.Id);
                doc.Regenerate();
                connT0 = GetConnectorClosetTo(fitting, connCloseBranch);
                if (null == transition0)
                {
                    moveMark = FamilyChangeHelp(fitting, pipeExtend4.Piping, 2, false, false);
                    if (moveMark != 0 && moveMark != 1)
                    {
                        connMSG = "连接支管设置失败";
                        return tempFitting;
                    }
                    connT0.ConnectTo(connCloseBranch);
                }
                else
                {
                    connT1 = GetConnectorClosetTo(transition0, connFitting1);
                    if (connT0 != null && connT1 != null) connT0.ConnectTo(connT1);
                }
            }
            else
            {
                connMSG = "管件支管定位失败";
                return tempFitting;
            }

            // Final pass over the fitting and all three ducts, then a regenerate. Only the Commit
            // below stops the finally block from rolling back.
            ReFlashPipe(fitting, IsEqualZ(pipeExtend3.Piping, pipeExtend4.Piping));
            rotateFamilyHelp.MovePiping(pipeExtend1.Piping);
            rotateFamilyHelp.MovePiping(pipeExtend3.Piping);
            rotateFamilyHelp.MovePiping(pipeExtend4.Piping);

            doc.Regenerate();
            tempFitting = fitting;
            subTransaction.Commit();
            return tempFitting;
        }
        catch (Exception e)
        {
            // The exception is rethrown, and the finally block still rolls back any uncommitted
            // work.
            tempFitting = null;
            throw e;
        }
        finally
        {
            // This block runs on every exit; subTransaction is null only for returns that happen
            // before it was created.
            if (null != subTransaction)
            {
                var status = subTransaction.GetStatus();
                if (TransactionStatus.Committed != status) subTransaction.RollBack();
            }
        }
    }

    /// <summary>
    /// Orders the first two ducts by the distance from xyz to its projection on each, nearest
    /// first. Equal distances keep the input order, and ducts beyond the second are ignored.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private IList<Duct> CheckDuctLocation(IList<Duct> ducts, XYZ xyz)
    {
        IList<Duct> outDucts = new List<Duct>();
        var pipe0_0 = new PipeExtend<Duct>(ducts[0]);
        var pipe0_1 = new PipeExtend<Duct>(ducts[1]);
        var proPoint_0 = pipe0_0.GetProject(xyz);
        var proPoint_1 = pipe0_1.GetProject(xyz);
        var dist0 = proPoint_0.DistanceTo(xyz);
        var dist1 = proPoint_1.DistanceTo(xyz);

        if (dist0 > dist1)
        {
            outDucts.Add(ducts[1]);
            outDucts.Add((ducts[0]));
        }
        else
        {
            outDucts.Add(ducts[0]);
            outDucts.Add((ducts[1]));
        }

        return outDucts;
    }

    /// <summary>
    /// Mirrors the fitting in the plane spanned by connMain's Z and Y through its origin, and takes
    /// the copy to be the duct fitting that appears only in the after list. If no copy is found, it
    /// returns an empty list and leaves tempFitting unchanged. Otherwise it returns, in the order
    /// the caller indexes, the connectors pointing along connMain, facing connBranch and facing
    /// connMain0.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private IList<Connector> ChangeFitting(Connector connMain, Connector connBranch, Connector connMain0,
        ref FamilyInstance tempFitting)
    {
        var document = tempFitting.Document;
        IList<Connector> newconnectors = new List<Connector>();
        var filterHelp = new SystemElementFilterHelp(document);
        var rotateFamilyHelp = new RotateFamilyHelp();
        var ductElements = filterHelp.GetAllDuctFitting();
        rotateFamilyHelp.MirrorFamilyInstance(tempFitting, connMain.CoordinateSystem.BasisZ,
            connMain.CoordinateSystem.BasisY, connMain.Origin);
        tempFitting.Document.Regenerate();
        var ductElements0 = filterHelp.GetAllDuctFitting();
        var fitting = filterHelp.GetNewDuctFitting(ductElements, ductElements0) as FamilyInstance;
        if (fitting == null) return newconnectors;
        var helper = new ConnectHelper();
        // GetConnectorClosetTo matches the negated vector, so passing −Z returns the connector
        // that points the same way as connMain.
        newconnectors.Add(GetConnectorClosetTo(fitting, -1 * connMain.CoordinateSystem.BasisZ));
        newconnectors.Add(GetConnectorClosetTo(fitting, connBranch.CoordinateSystem.BasisZ));
        newconnectors.Add(GetConnectorClosetTo(fitting, connMain0.CoordinateSystem.BasisZ));
        var fitting0 = tempFitting;
        // The original is deleted only after the copy's connectors have been collected, and the
        // caller then works on the copy.
        document.Delete(fitting0.Id);
        tempFitting = fitting;

        return newconnectors;
    }


    /// <summary>
    /// Uses the same mirror-and-swap as ChangeFitting, but finds the three connectors with
    /// ConnectHelper's tee lookups, in this order: main outlet, second-main outlet, then side.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private IList<Connector> ReChangeTeeFitting(ref FamilyInstance tempFitting, Connector connMain, Connector connMain0,
        Connector connBranch)
    {
        var document = tempFitting.Document;
        IList<Connector> newconnectors = new List<Connector>();
        var filterHelp = new SystemElementFilterHelp(document);
        var rotateFamilyHelp = new RotateFamilyHelp();
        var ductElements = filterHelp.GetAllDuctFitting();
        rotateFamilyHelp.MirrorFamilyInstance(tempFitting, connMain.CoordinateSystem.BasisZ,
            connMain.CoordinateSystem.BasisY, connMain.Origin);
        tempFitting.Document.Regenerate();
        var ductElements0 = filterHelp.GetAllDuctFitting();
        var fitting = filterHelp.GetNewDuctFitting(ductElements, ductElements0) as FamilyInstance;
        if (fitting == null) return newconnectors;
        var helper = new ConnectHelper();
        newconnectors.Add(helper.GetTeeOutConnector(fitting, -1 * connMain.CoordinateSystem.BasisZ));
        newconnectors.Add(helper.GetTeeOutConnector(fitting, -1 * connMain0.CoordinateSystem.BasisZ));
        newconnectors.Add(helper.GetTeeSideConnector(fitting, connMain.CoordinateSystem.BasisZ));

        var fitting0 = tempFitting;
        document.Delete(fitting0.Id);
        tempFitting = fitting;

        return newconnectors;
    }

    /// <summary>
    /// Returns the connector whose Z direction is opposite xyz within 0.01; for example, xyz
    /// (1,0,0) matches a connector pointing (−1,0,0). If several match, the last one wins; the
    /// result is null for a null fitting or when nothing matches.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private Connector GetConnectorClosetTo(FamilyInstance fitting, XYZ xyz)
    {
        Connector connBranch = null;
        if (fitting != null)
        {
            var iterator = fitting.MEPModel.ConnectorManager.Connectors.ForwardIterator();
            while (iterator.MoveNext())
            {
                var connAf = iterator.Current as Connector;
                if (null != connAf && connAf.CoordinateSystem.BasisZ.IsAlmostEqualTo(-xyz, 0.01)) connBranch = connAf;
            }
        }

        return connBranch;
    }

    /// <summary>
    /// Returns the last connector whose Z is neither along nor against xyz at the default
    /// tolerance; on a tee whose run lies along xyz, that is the side outlet. Returns null if no
    /// connector qualifies.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private Connector GetConnectorAcross(FamilyInstance fitting, XYZ xyz)
    {
        Connector connTee = null;
        if (fitting != null)
        {
            var iterator = fitting.MEPModel.ConnectorManager.Connectors.ForwardIterator();
            while (iterator.MoveNext())
            {
                var connAf = iterator.Current as Connector;
                if (null != connAf && !connAf.CoordinateSystem.BasisZ.IsAlmostEqualTo(-xyz) &&
                    !connAf.CoordinateSystem.BasisZ.IsAlmostEqualTo(xyz)) connTee = connAf;
            }
        }

        return connTee;
    }

    /// <summary>
    /// A four-connector form of the mirror-and-swap: two outlets from ConnectHelper's lookups,
    /// followed by the connectors facing connBranch0 and connBranch1.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private IList<Connector> PerpendicularTeeFitting(ref FamilyInstance tempFitting, Connector connMain,
        Connector connMain0, Connector connBranch0, Connector connBranch1)
    {
        var document = tempFitting.Document;
        IList<Connector> newconnectors = new List<Connector>();
        var filterHelp = new SystemElementFilterHelp(document);
        var rotateFamilyHelp = new RotateFamilyHelp();
        var ductElements = filterHelp.GetAllDuctFitting();
        rotateFamilyHelp.MirrorFamilyInstance(tempFitting, connMain.CoordinateSystem.BasisZ,
            connMain.CoordinateSystem.BasisY, connMain.Origin);
        tempFitting.Document.Regenerate();
        var ductElements0 = filterHelp.GetAllDuctFitting();
        var fitting = filterHelp.GetNewDuctFitting(ductElements, ductElements0) as FamilyInstance;
        if (fitting == null) return newconnectors;
        var helper = new ConnectHelper();
        newconnectors.Add(helper.GetTeeOutConnector(fitting,
            -1 * connMain.CoordinateSystem.BasisZ));
        newconnectors.Add(helper.GetTeeOutConnector(fitting,
            -1 * connMain0.CoordinateSystem.BasisZ));
        newconnectors.Add(GetConnectorClosetTo(fitting, connBranch0.CoordinateSystem.BasisZ));
        newconnectors.Add(GetConnectorClosetTo(fitting, connBranch1.CoordinateSystem.BasisZ));
        var fitting0 = tempFitting;
        document.Delete(fitting0.Id);
        tempFitting = fitting;

        return newconnectors;
    }
}
