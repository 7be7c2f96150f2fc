/*
 * Builds Revit duct tee fittings from three picked ducts (or three pieces of ducts) and the point
 * picked on each. CheckLine reorders the ducts and their points together so that the two aligned
 * ones sit in known slots. NewTeeFitting checks the family's connector shape on a temporary
 * instance, then lets Revit create the tee from three free duct connectors at the intersection.
 * NewTeeFittingY places the family itself at the intersection, sizes and rotates it, then extends
 * each duct to its connector. When the family lacks all three of its named size parameters, it
 * rolls back and hands the same lists to NewTeeFitting.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Structure;
using JalleNia.CloudFamily.Utils.MepCurveHelp;
using System;
using System.Collections.Generic;
using JalleNia.CloudFamily.RevitAPI2016;

namespace JalleNia.CloudFamily.Utils.ConnectHelp;

/// <summary>
/// 风管连接助手
/// </summary>
public partial class DuctConnectHelp
{
    /// <summary>
    /// 判断位于一条线上的二段风管
    /// </summary>
    /// <param name="ducts">风管列表</param>
    /// <param name="xyzs">节点列表</param>
    /// <returns></returns>
    IList<Duct> CheckLine(IList<Duct> ducts, ref IList<XYZ> xyzs)
    {
        // The ducts and points are reordered in step, so index i of the result still pairs a duct
        // with its own picked point. When no alignment is found, the input lists are returned as
        // they are.
        IList<Duct> newDucts = new List<Duct>();
        IList<XYZ> newXyzs = new List<XYZ>();

        // All three wrappers are built before the count check, so the method indexes the first
        // three entries whatever the count is.
        PipeExtend<Duct> d1 = new PipeExtend<Duct>(ducts[0], xyzs[0]);
        PipeExtend<Duct> d2 = new PipeExtend<Duct>(ducts[1], xyzs[1]);
        PipeExtend<Duct> d3 = new PipeExtend<Duct>(ducts[2], xyzs[2]);

        if (3 == ducts.Count)
        {
            // If the first two ducts lie on one line or are parallel, the third is the branch and
            // moves to the front. For example, input [A, B, C] with A and B aligned becomes [C, A,
            // B], which is the slot order NewTeeFitting reads: branch first, then the two run
            // ducts.
            if (d1.IsPipingOnLine(d2.Piping) || d1.IsParallel(d2.Piping))
            {
                newDucts.Add(d3.Piping);
                newDucts.Add(d1.Piping);
                newDucts.Add(d2.Piping);

                newXyzs.Add(d3.GlobalPoint);
                newXyzs.Add(d1.GlobalPoint);
                newXyzs.Add(d2.GlobalPoint);
            }
            else if (d1.IsPipingOnLine(d3.Piping) || d1.IsParallel(d3.Piping))
            {
                // The same rule with the first and third ducts aligned: input [A, B, C] becomes
                // [B, A, C].
                newDucts.Add(d2.Piping);
                newDucts.Add(d1.Piping);
                newDucts.Add(d3.Piping);

                newXyzs.Add(d2.GlobalPoint);
                newXyzs.Add(d1.GlobalPoint);
                newXyzs.Add(d3.GlobalPoint);
            }
            else
            {
                newDucts = ducts;
                newXyzs = xyzs;
            }
        }
        else if (4 == ducts.Count)
        {
            // With four ducts the aligned partner of the first duct is moved into the second slot
            // and the rest follow. Only line alignment is tested here, not parallelism.
            PipeExtend<Duct> d4 = new PipeExtend<Duct>(ducts[3], xyzs[3]);

            if (d1.IsPipingOnLine(d2.Piping))
            {
                newDucts = ducts;
                newXyzs = xyzs;
            }
            else if (d1.IsPipingOnLine(d3.Piping))
            {
                newDucts.Add(d1.Piping);
                newDucts.Add(d3.Piping);
                newDucts.Add(d2.Piping);
                newDucts.Add(d4.Piping);

                newXyzs.Add(d1.GlobalPoint);
                newXyzs.Add(d3.GlobalPoint);
                newXyzs.Add(d2.GlobalPoint);
                newXyzs.Add(d4.GlobalPoint);
            }
            else if (d1.IsPipingOnLine(d4.Piping))
            {
                newDucts.Add(d1.Piping);
                newDucts.Add(d4.Piping);
                newDucts.Add(d2.Piping);
                newDucts.Add(d3.Piping);

                newXyzs.Add(d1.GlobalPoint);
                newXyzs.Add(d4.GlobalPoint);
                newXyzs.Add(d2.GlobalPoint);
                newXyzs.Add(d3.GlobalPoint);
            }
            else
            {
                newDucts = ducts;
                newXyzs = xyzs;
            }
        }
        // The caller's point list is replaced, so its points stay matched to the reordered ducts.
        xyzs = newXyzs;
        return newDucts;
    }

    /// <summary>
    /// T型三通
    /// </summary>
    /// <param name="ducts">流水线管</param>
    /// <param name="xyzs">对应交点</param>
    /// <param name="fs">配件族</param>
    /// <returns></returns>
    /// <exception cref="ArgumentNullException"></exception>
    public FamilyInstance NewTeeFitting(IList<Duct> ducts, IList<XYZ> xyzs, FamilySymbol fs)
    {
        FamilyInstance tFi = null;
        SubTransaction tran = null;
        FamilyInstance tempFi = null;

        Document doc = null;

        try
        {
            // Fewer than three ducts or points stops the method with an ArgumentNullException
            // carrying the message text.
            if (ducts.Count < 3 || xyzs.Count < 3) throw new ArgumentNullException("数量异常,无法处理");

            doc = ducts[0].Document;
            IList<Duct> tempds = new List<Duct>();
            // From here on, tempds and xyzs are in CheckLine's order: slot 0 is the branch and
            // slots 1 and 2 are the aligned run.
            tempds = CheckLine(ducts, ref xyzs);

            //不能采用源始duct, 将重复节点调整至同一位置
            PipeExtend<Duct> p1 = new PipeExtend<Duct>(tempds[0], xyzs[0]);
            PipeExtend<Duct> p2 = new PipeExtend<Duct>(tempds[1], xyzs[1]);
            PipeExtend<Duct> p3 = new PipeExtend<Duct>(tempds[2], xyzs[2]);
            PipeExtend<Duct> p4 = null;

            // The symbol must be active before an instance of it can be placed.
            if (!fs.IsActive) fs.Activate();

            //载入临时水管配件
            Level l = RevitToolsHelp.GetLevelClose(doc.ActiveView.GenLevel, XYZ.Zero, doc);
            // This instance is placed at the origin only so its connector shape can be read. It is
            // created outside the sub-transaction, so the finally block deletes it on its own.
            tempFi = doc.Create.NewFamilyInstance(XYZ.Zero, fs, l, StructuralType.NonStructural);
            doc.Regenerate();

            //检测样式是否相同
            ConnectHelper connHelper = new ConnectHelper();
            // The connector returned by GetHYElementConnector provides the shape that each duct's
            // start connector must match.
            Connector fsConn = connHelper.GetHYElementConnector(tempFi);

            if (p1.StartConnector.Connector.Shape != fsConn.Shape
                || p2.StartConnector.Connector.Shape != fsConn.Shape
                || p3.StartConnector.Connector.Shape != fsConn.Shape)
            {
                throw new Exception("此族的形状与选择的管道不一致");
            }

            //  调整管道的连接样式为与TEE配件一至
            p1.ChangeFirstTee(fs);
            p2.ChangeFirstTee(fs);
            p3.ChangeFirstTee(fs);

            doc.Regenerate();

            //开始事务
            tran = new SubTransaction(doc);
            tran.Start();

            // The branch is intersected with the first run duct. If no point comes back, nothing
            // is built, the sub-transaction commits, and the method returns null.
            XYZ temp = p1.IntersectionPoint(p2.Piping, true);

            if (temp is not null)
            {
                // Equal UniqueIds mean the same duct was picked twice, once on each side of the
                // junction. It is split at the intersection, and its second piece is paired with
                // the third picked point.
                if (p2.Piping.UniqueId == p3.Piping.UniqueId)
                {
                    IList<Duct> ifs1 = new List<Duct>();
                    ifs1 = p2.Separate(temp);
                    p4 = new PipeExtend<Duct>(ifs1[1], p3.GlobalPoint);
                }
                else if (p2.IsPipingOnLine(p3.Piping) || p2.IsParallel(p3.Piping))
                {
                    p4 = new PipeExtend<Duct>(p3.Piping, p3.GlobalPoint);
                }

                if (p4 is not null)
                {
                    //需要找距离最近的点进行连接
                    Connector c1 = p1.GetCloseConnector(temp, false);
                    Connector c2 = p2.GetCloseConnector(temp, false);
                    Connector c3 = p4.GetCloseConnector(temp, false);


                    if (c1 is not null && !c1.IsConnected
                        && c2 is not null && !c2.IsConnected
                        && c3 is not null && !c3.IsConnected)
                    {
                        // The two run connectors are passed first and the branch connector last,
                        // matching the main-main-branch order of NewTeeFitting.
                        tFi = doc.Create.NewTeeFitting(c2, c3, c1);
                    }
                    else
                    {
                        throw new Exception("三通配件管道连接错误");
                    }
                }
                else
                {
                    throw new Exception("找不到真连接点");
                }
            }

            tran.Commit();
            return tFi;
        }
        catch (Exception e)
        {
            // The exception is rethrown after the result is cleared. The finally block then undoes
            // any uncommitted work.
            tFi = null;
            throw e;
        }
        finally
        {
            // Anything short of a commit is rolled back, so a failed tee leaves no split ducts
            // behind.
            if (tran is not null)
            {
                var status = tran.GetStatus();
                if (TransactionStatus.Committed != status)
                {
                    tran.RollBack();
                }
            }

            if (tempFi is not null) doc.Delete(tempFi.Id);
        }
    }

    /// <summary>
    /// Y型三通
    /// </summary>
    /// <param name="ducts"></param>
    /// <param name="xyzs"></param>
    /// <param name="fs"></param>
    /// <returns></returns>
    /// <exception cref="ArgumentNullException"></exception>
    public FamilyInstance NewTeeFittingY(IList<Duct> ducts, IList<XYZ> xyzs, FamilySymbol fs)
    {
        FamilyInstance teeFi = null;
        SubTransaction tran = null;
        FamilyInstance tempFi = null;

        Document doc = null;

        try
        {
            // This overload expects the first duct to be the main run, the second its
            // continuation, and the third the branch. The slot order is taken as given, because
            // CheckLine is not called.
            if (ducts.Count < 3 || xyzs.Count < 3) throw new ArgumentNullException("数量异常,无法处理");
            doc = ducts[0].Document;

            PipeExtend<Duct> p1 = new PipeExtend<Duct>(ducts[0], xyzs[0]);
            PipeExtend<Duct> p2 = new PipeExtend<Duct>(ducts[1], xyzs[1]);
            PipeExtend<Duct> p3 = new PipeExtend<Duct>(ducts[2], xyzs[2]);
            PipeExtend<Duct> p4 = null;

            ConnectHelper connHelper = new ConnectHelper();

            //开始事务
            tran = new SubTransaction(doc);
            tran.Start();

            // Here the main duct is intersected with the branch, using the integer-argument
            // overload of IntersectionPoint.
            XYZ temp = p1.IntersectionPoint(p3.Piping, 1);

            if (temp is not null)
            {
                // When the main run was picked twice on the same duct, the duct is split at the
                // junction. The regenerate lets the new piece's geometry be used below.
                if (p1.Piping.UniqueId == p2.Piping.UniqueId)
                {
                    IList<Duct> ifs1 = new List<Duct>();
                    ifs1 = p1.Separate(temp);
                    p4 = new PipeExtend<Duct>(ifs1[1], p2.GlobalPoint);
                    doc.Regenerate();
                }
                else
                {
                    p4 = new PipeExtend<Duct>(p2.Piping, p2.GlobalPoint);
                }


                if (!fs.IsActive) fs.Activate();
                //创建三通管件
                Level l = RevitToolsHelp.GetLevelClose(doc.ActiveView.GenLevel, temp, doc);
                // The tee is placed directly at the intersection, on the level chosen for that
                // point.
                FamilyInstance newFi = doc.Create.NewFamilyInstance(temp, fs, l, StructuralType.NonStructural);
                doc.Regenerate();


                // A family with none of the three named size parameters cannot be sized here. The
                // sub-transaction is rolled back, discarding the split and the placed instance.
                // Setting tran to null keeps the finally block from touching it again. Then the
                // original lists go to NewTeeFitting.
                if (newFi.GetParameter("主体管直径") is null && newFi.GetParameter("分支管直径1") is null && newFi.GetParameter("分支管直径2") is null)
                {
                    tran.RollBack();
                    tran = null;
                    return NewTeeFitting(ducts, xyzs, fs);
                }

                //调整尺寸大小与主管相同
                Parameter mainPipingDiameter = p1.Piping.GetParameter(BuiltInParameter.RBS_CURVE_DIAMETER_PARAM);
                Parameter mainPipingWidth = p1.Piping.GetParameter(BuiltInParameter.RBS_CURVE_WIDTH_PARAM);
                Parameter mainPipingHeight = p1.Piping.GetParameter(BuiltInParameter.RBS_CURVE_HEIGHT_PARAM);
                if (mainPipingDiameter is not null)
                {
                    if (!mainPipingDiameter.IsReadOnly)
                        newFi.GetParameter("主体管直径").Set(mainPipingDiameter.AsDouble());
                }
                else
                {
                    if (!mainPipingWidth.IsReadOnly)
                        newFi.GetParameter("分支管直径1").Set(mainPipingWidth.AsDouble());

                    if (!mainPipingHeight.IsReadOnly)
                        newFi.GetParameter("分支管直径2").Set(mainPipingHeight.AsDouble());
                }

                // ResetParameter is then applied for the branch duct with 2 and for the main
                // continuation with 1.
                ResetParameter(newFi, p1, p3, 2);
                ResetParameter(newFi, p1, p4, 1);
                doc.Regenerate();

                // The tee's insertion point, read after regeneration, is the reference for finding
                // which duct ends are near or far.
                XYZ loc = ((newFi.Location as LocationPoint)).Point;

                Connector mainC1 = p1.GetCloseConnector(loc, false);
                // The main duct's connector and the tee's main connector mate when their BasisZ
                // directions are exact opposites. The angle between the duct direction and the
                // negated tee direction is the turn still needed.
                Connector mainC2 = connHelper.GetTeeMainConnector(newFi);

                double angle = 0;
                // Rotations turn about a vertical unbounded line through the intersection, so the
                // tee stays on its point and only its heading changes.
                Line axis = Line.CreateBound(temp, temp + new XYZ(0, 0, 1));
                axis.MakeUnbound();
                if (mainC2 is not null && mainC1 is not null && !mainC2.CoordinateSystem.BasisZ.IsAlmostEqualTo(-mainC1.CoordinateSystem.BasisZ))
                {
                    angle = mainC1.CoordinateSystem.BasisZ.AngleTo(-mainC2.CoordinateSystem.BasisZ);
                }
                // AngleTo gives no sign, so the first turn may go the wrong way. If the two
                // connectors still do not face each other, a further 2π − 2·angle brings the total
                // to −angle. For example, with angle 0.5 rad, the turns are +0.5 and then about
                // 5.28, ending at 5.78, which is −0.5 modulo 2π. Turns of 0.0001 rad or less are
                // skipped.
                if (angle > 0.0001)
                {
                    //精度为0.003间，可以微调，调整三通管件方向
                    ElementTransformUtils.RotateElement(doc, newFi.Id, axis, angle);
                    doc.Regenerate();

                    //如果不相同修改方向
                    if (!mainC1.CoordinateSystem.BasisZ.IsAlmostEqualTo(-mainC2.CoordinateSystem.BasisZ))
                    {
                        //精度为0.003间，可以微调，调整三通管件方向
                        ElementTransformUtils.RotateElement(doc, newFi.Id, axis, (Math.PI * 2) - 2 * angle);
                        doc.Regenerate();
                    }
                }

                // The tee connector nearest to the connector returned by GetDistanceConnector on
                // the branch duct is paired with that duct's close end. IsTrue decides whether the
                // pair fits.
                Connector c5 = p3.GetCloseConnector(loc, false);
                Connector c6 = p3.GetDistanceConnector(loc);
                Connector lc6 = connHelper.GetNearConnector(newFi, c6);

                if (!IsTrue(c5, lc6))
                {
                    // If the branch does not fit, the tee is turned half a revolution about the
                    // line from the intersection to its main connector. This swaps the branch side
                    // while keeping the main axis in place.
                    XYZ oxyz = mainC2.Origin;
                    Line rAxis = Line.CreateBound(temp, oxyz);
                    rAxis.MakeUnbound();
                    ElementTransformUtils.RotateElement(doc, newFi.Id, rAxis, Math.PI);
                }
                doc.Regenerate();

                // After the rotations, the tee's main connector is looked up again from the main
                // duct's GetDistanceConnector result, and the main pair must pass IsTrue.
                Connector c3 = p1.GetDistanceConnector(loc);
                mainC2 = connHelper.GetNearConnector(newFi, c3);

                if (!IsTrue(mainC1, mainC2))
                {
                    throw new Exception("三通配件主管道连接错误");
                }

                // The continuation duct is checked the same way, and the method throws if its tee
                // connector does not fit.
                Connector c7 = p4.GetCloseConnector(loc, false);
                Connector c8 = p4.GetDistanceConnector(loc);
                Connector lc8 = connHelper.GetNearConnector(newFi, c8);

                if (!IsTrue(c7, lc8))
                {
                    throw new Exception("三通配件支管道2连接错误");
                }

                //管道相连(第二次可能不支持,结构只能手动补齐)
                c6 = p3.GetDistanceConnector(loc);
                // The branch connectors are looked up again because the half turn may have moved
                // them, and they are then checked once more.
                lc6 = connHelper.GetNearConnector(newFi, c6);
                if (!IsTrue(c5, lc6))
                {
                    throw new Exception("三通配件支管道1连接错误");
                }

                // Only after all three pairs pass is each duct extended to its matched tee
                // connector.
                p1.Extend(mainC2);
                p3.Extend(lc6);
                p4.Extend(lc8);

                doc.Regenerate();
                teeFi = newFi;
            }
            else
                throw new Exception("找不到真连接点");

            // Commit keeps the split, the sized and rotated tee, and the extended ducts. Any
            // exception before this leaves the sub-transaction uncommitted, so the finally block
            // rolls it back.
            tran.Commit();
            return teeFi;
        }
        catch (Exception e)
        {
            teeFi = null;
            throw e;
        }
        finally
        {
            if (tempFi is not null) doc.Delete(tempFi.Id);

            // An uncommitted sub-transaction is rolled back. One already nulled by the fallback
            // branch is left alone.
            if (tran is not null)
            {
                var status = tran.GetStatus();
                if (TransactionStatus.Committed != status)
                {
                    tran.RollBack();
                }
            }
        }
    }

    /// <summary>
    /// Y型三通, 带有类型的匹配错误信息记录
    /// </summary>
    /// <param name="ducts"></param>
    /// <param name="xyzs"></param>
    /// <param name="fs"></param>
    /// <param name="connMSG"></param>
    /// <returns></returns>
    /// <exception cref="ArgumentNullException"></exception>
    public FamilyInstance NewTeeFittingY(IList<Duct> ducts, IList<XYZ> xyzs, FamilySymbol fs, ref string connMSG)
    {
        FamilyInstance teeFi = null;
        SubTransaction tran = null;
        FamilyInstance tempFi = null;

        Document doc = null;

        try
        {
            // Unlike the overload above, this one needs exactly three ducts and three points. On
            // any other count it returns null and sets connMSG instead of throwing.
            if (ducts.Count != 3 || !(xyzs.Count == 3))
            {
                connMSG = "选择管数和点不匹配三通,错误代码:QQQQ";
                return tempFi;
            }
            doc = ducts[0].Document;

            PipeExtend<Duct> p1 = new PipeExtend<Duct>(ducts[0], xyzs[0]);
            PipeExtend<Duct> p2 = new PipeExtend<Duct>(ducts[1], xyzs[1]);
            PipeExtend<Duct> p3 = new PipeExtend<Duct>(ducts[2], xyzs[2]);
            PipeExtend<Duct> p4 = null;

            ConnectHelper connHelper = new ConnectHelper();

            //开始事务
            tran = new SubTransaction(doc);
            tran.Start();

            // From here the steps repeat the overload above. connMSG is set only by the count
            // check, and later failures still throw.
            XYZ temp = p1.IntersectionPoint(p3.Piping, 1);

            if (temp is not null)
            {
                if (p1.Piping.UniqueId == p2.Piping.UniqueId)
                {
                    IList<Duct> ifs1 = new List<Duct>();
                    ifs1 = p1.Separate(temp);
                    p4 = new PipeExtend<Duct>(ifs1[1], p2.GlobalPoint);
                    doc.Regenerate();
                }
                else
                {
                    p4 = new PipeExtend<Duct>(p2.Piping, p2.GlobalPoint);
                }


                if (!fs.IsActive) fs.Activate();
                //创建三通管件
                Level l = RevitToolsHelp.GetLevelClose(doc.ActiveView.GenLevel, temp, doc);
                FamilyInstance newFi = doc.Create.NewFamilyInstance(temp, fs, l, StructuralType.NonStructural);
                doc.Regenerate();


                // The fallback calls the NewTeeFitting that has no message parameter, so connMSG
                // is not changed on that path.
                if (newFi.GetParameter("主体管直径") is null && newFi.GetParameter("分支管直径1") is null && newFi.GetParameter("分支管直径2") is null)
                {
                    tran.RollBack();
                    tran = null;
                    return NewTeeFitting(ducts, xyzs, fs);
                }

                //调整尺寸大小与主管相同
                Parameter mainPipingDiameter = p1.Piping.GetParameter(BuiltInParameter.RBS_CURVE_DIAMETER_PARAM);
                Parameter mainPipingWidth = p1.Piping.GetParameter(BuiltInParameter.RBS_CURVE_WIDTH_PARAM);
                Parameter mainPipingHeight = p1.Piping.GetParameter(BuiltInParameter.RBS_CURVE_HEIGHT_PARAM);
                if (mainPipingDiameter is not null)
                {
                    if (!mainPipingDiameter.IsReadOnly)
                        newFi.GetParameter("主体管直径").Set(mainPipingDiameter.AsDouble());
                }
                else
                {
                    if (!mainPipingWidth.IsReadOnly)
                        newFi.GetParameter("分支管直径1").Set(mainPipingWidth.AsDouble());

                    if (!mainPipingHeight.IsReadOnly)
                        newFi.GetParameter("分支管直径2").Set(mainPipingHeight.AsDouble());
                }

                ResetParameter(newFi, p1, p3, 2);
                ResetParameter(newFi, p1, p4, 1);
                doc.Regenerate();

                XYZ loc = ((newFi.Location as LocationPoint)).Point;

                Connector mainC1 = p1.GetCloseConnector(loc, false);
                Connector mainC2 = connHelper.GetTeeMainConnector(newFi);

                double angle = 0;
                Line axis = Line.CreateBound(temp, temp + new XYZ(0, 0, 1));
                axis.MakeUnbound();
                // The same alignment is used as above: connectors mate when their BasisZ
                // directions are opposite, and any remaining angle is corrected by the two-step
                // rotation.
                if (mainC2 is not null && mainC1 is not null && !mainC2.CoordinateSystem.BasisZ.IsAlmostEqualTo(-mainC1.CoordinateSystem.BasisZ))
                {
                    angle = mainC1.CoordinateSystem.BasisZ.AngleTo(-mainC2.CoordinateSystem.BasisZ);
                }
                if (angle > 0.0001)
                {
                    //精度为0.003间，可以微调，调整三通管件方向
                    ElementTransformUtils.RotateElement(doc, newFi.Id, axis, angle);
                    doc.Regenerate();

                    //如果不相同修改方向
                    if (!mainC1.CoordinateSystem.BasisZ.IsAlmostEqualTo(-mainC2.CoordinateSystem.BasisZ))
                    {
                        //精度为0.003间，可以微调，调整三通管件方向
                        ElementTransformUtils.RotateElement(doc, newFi.Id, axis, (Math.PI * 2) - 2 * angle);
                        doc.Regenerate();
                    }
                }

                Connector c5 = p3.GetCloseConnector(loc, false);
                Connector c6 = p3.GetDistanceConnector(loc);
                Connector lc6 = connHelper.GetNearConnector(newFi, c6);

                // The branch side is fixed with a half turn about the main-connector line, and the
                // main, continuation and branch pairs are then checked in that order.
                if (!IsTrue(c5, lc6))
                {
                    XYZ oxyz = mainC2.Origin;
                    Line rAxis = Line.CreateBound(temp, oxyz);
                    rAxis.MakeUnbound();
                    ElementTransformUtils.RotateElement(doc, newFi.Id, rAxis, Math.PI);
                }
                doc.Regenerate();

                Connector c3 = p1.GetDistanceConnector(loc);
                mainC2 = connHelper.GetNearConnector(newFi, c3);

                if (!IsTrue(mainC1, mainC2))
                {
                    throw new Exception("三通配件主管道连接错误");
                }

                Connector c7 = p4.GetCloseConnector(loc, false);
                Connector c8 = p4.GetDistanceConnector(loc);
                Connector lc8 = connHelper.GetNearConnector(newFi, c8);

                if (!IsTrue(c7, lc8))
                {
                    throw new Exception("三通配件支管道2连接错误");
                }

                //管道相连(第二次可能不支持,结构只能手动补齐)
                c6 = p3.GetDistanceConnector(loc);
                lc6 = connHelper.GetNearConnector(newFi, c6);
                if (!IsTrue(c5, lc6))
                {
                    throw new Exception("三通配件支管道1连接错误");
                }

                // Each duct is extended to the tee connector that passed its check, after which
                // the sub-transaction is committed.
                p1.Extend(mainC2);
                p3.Extend(lc6);
                p4.Extend(lc8);

                doc.Regenerate();
                teeFi = newFi;
            }
            else
                throw new Exception("找不到真连接点");

            tran.Commit();
            return teeFi;
        }
        catch (Exception e)
        {
            teeFi = null;
            throw e;
        }
        finally
        {
            if (tempFi is not null) doc.Delete(tempFi.Id);

            // This is the same cleanup: anything not committed is rolled back.
            if (tran is not null)
            {
                var status = tran.GetStatus();
                if (TransactionStatus.Committed != status)
                {
                    tran.RollBack();
                }
            }
        }
    }
}
