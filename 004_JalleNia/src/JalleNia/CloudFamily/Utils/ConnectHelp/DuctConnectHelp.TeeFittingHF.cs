/*
 * Joins three selected ducts with a tee fitting. One is the main duct and two are branch sides,
 * and a single straight duct picked twice is split in two. NewTeeFittingHF checks the selection,
 * finds where the main and branch lines meet, places the named family there, and rotates it until
 * its connectors face the ducts. It then connects each side, adding a transition fitting where
 * sizes or locations differ, and sets type and radii. All changes after the family symbol is found
 * run in one SubTransaction, which is committed only at the end and rolled back in finally
 * otherwise. RotateFamilyInstance turns an instance so its HVAC connector faces against a face
 * vector, then MoveConnectorPoint slides it onto a line.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using JalleNia.CloudFamily.Utils.FamilyHelp;
using JalleNia.CloudFamily.Utils.MepCurveHelp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace JalleNia.CloudFamily.Utils.ConnectHelp
{
    /// <summary>
    /// 风管闭合接头
    /// </summary>
    public partial class DuctConnectHelp
    {
        #region 第三种族
        /// <summary>
        /// 第三族风管三通线闭合
        /// 禁止存在相交两闭合线,
        /// 1.如果有一段线包含了另外两条线,那么只能得先选择另两条线
        /// 再选择包含的线
        /// 2.两条闭合线方向与族头方向相差小于0.0005度将不生成族
        /// 3.如果闭合管在接头处均不重合将自动延伸最近的点
        /// 4.如果闭合管与族距离太近,超出族头范围,将不生成族
        /// </summary>
        /// <param name="ducts">选择的闭合管,应为三根风管</param>
        /// <param name="xyzs">风管延伸段选择的点</param>
        /// <param name="fittingName">族名称</param>
        /// <returns>生成的风管三通族</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public FamilyInstance NewTeeFittingHF(IList<Duct> ducts, IList<XYZ> xyzs, string fittingName, ref string connMSG)
        {
            // tempFamIns is never assigned, so every early return below yields null and the reason
            // is left in connMSG.
            FamilyInstance resultInstance = null;
            SubTransaction subA = null;

            FamilyInstance tempFamIns = null;
            Document doc = null;

            try
            {
                #region 变量获取及检查
                // ducts[i] pairs with xyzs[i], so exactly three of each are required.
                if (ducts.Count != 3 || xyzs.Count != 3)
                {
                    connMSG = "错误01";
                    return tempFamIns;
                }
                doc = ducts[0].Document;
                // duct1 is the main duct; duct2 and duct3 are the two branch sides, and duct2 and
                // duct3 may be the same element.
                PipeExtend<Duct> duct1 = new PipeExtend<Duct>(ducts[0], xyzs[0]);
                PipeExtend<Duct> duct2 = new PipeExtend<Duct>(ducts[1], xyzs[1]);
                PipeExtend<Duct> duct3 = new PipeExtend<Duct>(ducts[2], xyzs[2]);
                // After the optional split, duct1N holds the branch side that duct2 represented.
                PipeExtend<Duct> duct1N = null;
                //4根风管对象,其中有一根是重复的
                //族名称不能为空
                if (fittingName == "")
                {
                    connMSG = "错误06";
                    return tempFamIns;
                }
                //判断有没有选择相交线
                if (duct1.Piping.Id.Equals(duct2.Piping.Id) && duct1.Piping.Id.Equals(duct3.Piping.Id))
                {
                    // All three picks being one element, or the main duct repeated as either
                    // branch, is rejected; only duct2 and duct3 may match.
                    connMSG = "错误03";
                    return tempFamIns;
                }
                if (duct1.Piping.Id.Equals(duct3.Piping.Id))
                {
                    connMSG = "错误04";
                    return tempFamIns;
                }
                if (duct1.Piping.Id.Equals(duct2.Piping.Id))
                {
                    connMSG = "错误05";
                    return tempFamIns;
                }

                //选择管的方向向量
                XYZ start1 = duct1.StartConnector.Origin;
                // Each line runs between the duct's start and end connector origins.
                XYZ end1 = duct1.EndConnector.Origin;
                //选择管的方向线,总体管方向
                LineExtend ductLine1 = new LineExtend(start1, end1);
                //要连接的另外两条管,此方向为全局方向向量
                XYZ start2 = duct2.StartConnector.Origin;
                XYZ end2 = duct2.EndConnector.Origin;
                Line ductLine2 = Line.CreateBound(start2, end2);
                XYZ start3 = duct3.StartConnector.Origin;
                XYZ end3 = duct3.EndConnector.Origin;
                LineExtend ductLine3 = new LineExtend(start3, end3);

                //选择管垂直于要连接管
                if (!ductLine1.IsVertical(ductLine3.Line))
                {
                    // Both branch lines must be perpendicular to the main line, otherwise 错误07 or
                    // 错误08.
                    connMSG = "错误07";
                    return tempFamIns;
                }
                //选择管垂直于要连接管
                if (!ductLine1.IsVertical(ductLine2))
                {
                    connMSG = "错误08";
                    return tempFamIns;
                }
                //获取 族位置,第一根点要连的位置
                XYZ familyPoint1 = RevitToolsHelp.GetDLineP(start3, end3, start1, end1);
                XYZ familyPoint2 = RevitToolsHelp.GetDLineP(start1, end1, start3, end3);
                //点为空说明,两根线不相交
                if (familyPoint1 == null || familyPoint2 == null)
                {
                    // A null point means the two lines do not meet, giving 错误09.
                    connMSG = "错误09";
                    return tempFamIns;
                }
                //为了判断延伸情况,判断之前连续的位置是否在管线上
                bool isOnPoint = ductLine3.IsPointOnLine(familyPoint2);
                #endregion

                #region 连接处理
                #region 风管拆解并生成管延伸部分
                ///通过线选择2根管情况,将1根分解成2根
                if (duct3.Piping.UniqueId == duct2.Piping.UniqueId)
                {
                    ///如果不在包含范围
                    if (!isOnPoint)
                    {
                        // A split point outside the duct cannot be used to cut it, so 错误10.
                        connMSG = "错误10";
                        return tempFamIns;
                    }
                    else
                    {
                        IList<Duct> superDucts = new List<Duct>();
                        // Separate cuts duct3 at familyPoint2. The second piece becomes duct1N and
                        // the first stays duct3, both paired with duct2's picked point.
                        superDucts = duct3.Separate(familyPoint2);
                        duct1N = new PipeExtend<Duct>(superDucts[1], duct2.GlobalPoint);
                        duct3 = new PipeExtend<Duct>(superDucts[0], duct2.GlobalPoint);
                        // Regenerate so the new ends exist before the nearest connectors are read
                        // below.
                        doc.Regenerate();
                    }
                }
                else
                {
                    //重新获取延伸过后的元素
                    duct1N = new PipeExtend<Duct>(duct2.Piping, duct2.GlobalPoint);
                }
                #endregion

                #region 生成族处理
                #region 赋值安装方向确定
                //返回的点为,要连接的另外两个最近点
                //1号管默认
                Connector mainConnector = duct1.GetCloseConnector(familyPoint1, false);
                // For each duct, the connector nearest familyPoint1 is the end that the tee will
                // join.
                Connector twoConnector = duct1N.GetCloseConnector(familyPoint1, false);
                Connector threeConnector = duct3.GetCloseConnector(familyPoint1, false);

                // The two branch ends must point in opposite directions within 0.0005, so the
                // branches lie on one straight line on both sides of the tee.
                if (!threeConnector.CoordinateSystem.BasisZ.IsAlmostEqualTo(-1 * twoConnector.CoordinateSystem.BasisZ, 0.0005))
                {
                    connMSG = "错误11";
                    return tempFamIns;
                }

                string realFamily = fittingName;
                //得到连接点关系
                int relation = duct1.CheckDuctsRelation(duct1.Piping, duct3.Piping);
                // A relation of -1 between the main duct and duct3 stops with 错误12.
                if (relation == -1)
                {
                    connMSG = "错误12";
                    return tempFamIns;
                }

                string familyErrorMsg = "";
                ConnectDuctManage manage = new ConnectDuctManage();
                // A message from GetFamilySymbol takes priority over the generic 错误16 when no
                // symbol is returned.
                FamilySymbol tempSymbol = manage.GetFamilySymbol(realFamily, doc, ref familyErrorMsg);
                //判断族加载情况
                if (tempSymbol == null)
                {
                    if (!string.IsNullOrEmpty(familyErrorMsg))
                    {
                        connMSG = familyErrorMsg;
                        return tempFamIns;
                    }
                    connMSG = "错误16";
                    return tempFamIns;
                }
                ConnectHelper connectHelper = new ConnectHelper();

                // From here on, any return or exception before Commit rolls back in finally, which
                // removes the placed instance and its rotations.
                subA = new SubTransaction(doc);
                subA.Start();
                RotateFamilyHelp rotateHelper = new RotateFamilyHelp();

                // The symbol must be active before NewFamilyInstance can place it.
                if (!tempSymbol.IsActive)
                {
                    tempSymbol.Activate();
                }
                // The level comes from the active view's level and familyPoint1.
                Level level = RevitToolsHelp.GetLevelClose(doc.ActiveView.GenLevel, familyPoint1, doc);
                FamilyInstance famIns = doc.Create.NewFamilyInstance(familyPoint1, tempSymbol, level, Autodesk.Revit.DB.Structure.StructuralType.NonStructural);
                // Regenerate so the new instance's connectors are available to the checks and
                // lookups below.
                doc.Regenerate();
                int errorFlag;

                // Result codes 0 and 1 are accepted. Index 1 is checked against the main duct, 2
                // against duct1N and 3 against duct3, and indexes 1 and 3 share 错误13.
                errorFlag = CheckFittingConnector(famIns, duct1.Piping, 1, false, false);
                if (errorFlag != 0 && errorFlag != 1)
                {
                    connMSG = "错误13";
                    return tempFamIns;
                }
                errorFlag = CheckFittingConnector(famIns, duct1N.Piping, 2, false, false);
                if (errorFlag != 0 && errorFlag != 1)
                {
                    connMSG = "错误14";
                    return tempFamIns;
                }
                errorFlag = CheckFittingConnector(famIns, duct3.Piping, 3, false, false);
                if (errorFlag != 0 && errorFlag != 1)
                {
                    connMSG = "错误13";
                    return tempFamIns;
                }
                // The two outlets are told apart by the directions (0,-1,0) and (0,1,0) passed to
                // GetTeeOutConnector.
                Connector famMainConn = connectHelper.GetTeeMainConnector(famIns);
                Connector famOutConn1 = connectHelper.GetTeeOutConnector(famIns, new XYZ(0, -1, 0));
                Connector famOutConn2 = connectHelper.GetTeeOutConnector(famIns, new XYZ(0, 1, 0));
                // The instance is moved by 0.05 internal units (feet) along its main connector's
                // direction.
                rotateHelper.MoveFamilyInstance(famIns, famMainConn.CoordinateSystem.BasisZ * 0.05);

                //管线路点法线方向设置为-Z
                Line rotateLine = Line.CreateBound(familyPoint1, familyPoint1 + new XYZ(0, 1, 0));
                rotateLine.MakeUnbound();
                double angle = Math.PI / 2;
                ElementTransformUtils.RotateElement(doc, famIns.Id, rotateLine, angle);
                doc.Regenerate();
                //如果z
                if (famMainConn.CoordinateSystem.BasisZ.IsAlmostEqualTo(mainConnector.CoordinateSystem.BasisZ))
                {
                    //当主管道为Z的时候
                    rotateLine = Line.CreateBound(familyPoint1, familyPoint1 + new XYZ(1, 0, 0));
                    rotateLine.MakeUnbound();
                    angle = Math.PI;
                    ElementTransformUtils.RotateElement(doc, famIns.Id, rotateLine, angle);
                    doc.Regenerate();
                }
                // The final spin is about the vertical line through familyPoint1, to line up
                // famOutConn1 with duct1N's end.
                rotateLine = Line.CreateBound(familyPoint1, familyPoint1 + new XYZ(0, 0, 1));
                rotateLine.MakeUnbound();
                //旋转连接器,无法直接旋转风管
                angle = 0;
                //最后判断出风方向
                if (famOutConn1 != null)
                {
                    if (twoConnector != null && !famOutConn1.CoordinateSystem.BasisZ.IsAlmostEqualTo(-1 * twoConnector.CoordinateSystem.BasisZ))
                    {
                        // AngleTo returns an unsigned angle between 0 and π, so the direction of
                        // the turn is unknown at this point.
                        angle = twoConnector.CoordinateSystem.BasisZ.AngleTo(-1 * famOutConn1.CoordinateSystem.BasisZ);
                    }
                }
                // Angles of 0.0001 radians or less are left as they are.
                if (angle > .0001)
                {
                    ElementTransformUtils.RotateElement(doc, famIns.Id, rotateLine, angle);
                    doc.Regenerate();
                    if (!twoConnector.CoordinateSystem.BasisZ.IsAlmostEqualTo(-1 * famOutConn1.CoordinateSystem.BasisZ))
                    {
                        // If turning by +angle did not align the connectors, turning by 2π −
                        // 2·angle more nets −angle. For example, with 60°: 60 + 240 = 300°, which
                        // is the same as −60°.
                        ElementTransformUtils.RotateElement(doc, famIns.Id, rotateLine, Math.PI * 2 - (2 * angle));
                        doc.Regenerate();
                    }
                }
                #endregion
                // A non-empty connMSG at this point also stops with null and rolls back.
                if (!string.IsNullOrEmpty(connMSG))
                {
                    return tempFamIns;
                }
                #region 族过渡部分
                // Location codes other than 0 and 1 make GenFamilyInstance rebuild the tee. It
                // returns connectors in the order main, outlet 1, outlet 2, and an empty list
                // gives 错误15.
                int transEle = duct1.CheckConnLocation(famOutConn2, threeConnector);
                if (transEle != 1 && transEle != 0)
                {
                    IList<Connector> connList = GenFamilyInstance(famMainConn, twoConnector, threeConnector, ref famIns);
                    if (connList.Count <= 0)
                    {
                        connMSG = "错误15";
                        return tempFamIns;
                    }
                    famOutConn2 = connList[2];
                    famOutConn1 = connList[1];
                    famMainConn = connList[0];
                }
                #endregion
                #endregion
                #region 风管连接部分
                // Location is checked again after any rebuild. -1 and -2 are failures, 1 leads to
                // a direct connection, and any other value goes through a transition fitting.
                transEle = duct1.CheckConnLocation(famOutConn2, threeConnector);
                if (transEle == -1)
                {
                    connMSG = "错误17";
                    return tempFamIns;
                }
                if (transEle == -2)
                {
                    connMSG = "错误18";
                    return tempFamIns;
                }
                Connector tempConn = null;
                Duct tempDuct = null;
                FamilyInstance transFamIns = null;
                Connector transConn1 = null;
                Connector transConn2 = null;
                ///主管直接相连接

                #region 3
                mainConnector.ConnectTo(famMainConn);
                #endregion
                #region 2

                List<Duct> ductList = new List<Duct>();
                ductList.Add(duct1.Piping);
                ductList.Add(duct3.Piping);
                ductList.Add(duct1N.Piping);
                // SetDuctReduceFitting is applied to the three ducts before the branch connections
                // are made.
                manage.SetDuctReduceFitting(ductList);
                if (transEle == 1)
                {
                    // A direct connection needs location code 1 and equal connector sizes;
                    // otherwise a transition fitting is placed.
                    if (IsSameConnectorSize(famOutConn2, threeConnector))
                    {
                        threeConnector.ConnectTo(famOutConn2);
                    }
                    else
                    {
                        // A temporary duct cut from duct1N at the tee outlet supplies a connector
                        // for NewTransitionFitting. That duct is deleted once the transition
                        // exists.
                        tempConn = CreateTempDuctConnector(duct1N.Piping, famOutConn2, ref tempDuct);
                        transFamIns = doc.Create.NewTransitionFitting(tempConn, threeConnector);
                        doc.Delete(tempDuct.Id);
                        doc.Regenerate();
                        // FindConnector pairs the tee with the transition; if either side is not
                        // found, they are left unconnected.
                        transConn1 = FindConnector(famIns, threeConnector);
                        transConn2 = FindConnector(transFamIns, famOutConn2);
                        if (transConn1 != null && transConn2 != null)
                        {
                            transConn1.ConnectTo(transConn2);
                        }
                    }
                }
                else
                {
                    tempConn = CreateTempDuctConnector(duct1N.Piping, famOutConn2, ref tempDuct);
                    transFamIns = doc.Create.NewTransitionFitting(tempConn, threeConnector);
                    doc.Delete(tempDuct.Id);
                    doc.Regenerate();
                    transConn1 = FindConnector(famIns, threeConnector);
                    transConn2 = FindConnector(transFamIns, famOutConn2);
                    if (transConn1 != null && transConn2 != null)
                    {
                        transConn1.ConnectTo(transConn2);
                    }
                }
                #endregion
                #region 1
                // For the other branch, 1 connects directly, 0 adds a transition the same way as
                // above, and any other value returns 错误16.
                int transEle1 = duct1.CheckConnLocation(twoConnector, famOutConn1);
                if (transEle1 == 1)
                {
                    twoConnector.ConnectTo(famOutConn1);
                }
                else if (transEle1 == 0)
                {
                    tempConn = CreateTempDuctConnector(duct1N.Piping, famOutConn1, ref tempDuct);
                    transFamIns = doc.Create.NewTransitionFitting(tempConn, twoConnector);
                    doc.Delete(tempDuct.Id);
                    doc.Regenerate();
                    transConn1 = FindConnector(famIns, twoConnector);
                    transConn2 = FindConnector(transFamIns, famOutConn1);
                    if (transConn1 != null && transConn2 != null)
                    {
                        transConn1.ConnectTo(transConn2);
                    }
                }
                else
                {
                    connMSG = "错误16";
                    return tempFamIns;
                }
                #endregion
                // The larger size of the two branch ducts sets the fitting's duct type.
                var maxDiameter = GetMaxDiameter(duct3.Piping, duct1N.Piping);
                #endregion

                #region 族参数调整
                //族接管类型
                SetFittingDuctType(famIns, maxDiameter);
                //设置管子大小
                var a3 = duct3.GetDiameter() / 2;
                // Each radius is half a diameter. Connectors 1 and 2 take duct3's radius and
                // connector 3 takes the main duct's radius.
                var a1 = duct1.GetDiameter() / 2;
                SetConnectorRadius(famIns, a3, 1);
                SetConnectorRadius(famIns, a3, 2);
                SetConnectorRadius(famIns, a1, 3);
                #endregion

                // MovePiping runs on all three ducts, followed by one regenerate, before commit.
                rotateHelper.MovePiping(duct1.Piping);
                rotateHelper.MovePiping(duct3.Piping);
                rotateHelper.MovePiping(duct1N.Piping);
                doc.Regenerate();
                #endregion
                resultInstance = famIns;
                // Commit is the only path that keeps the changes; finally sees Committed and skips
                // rollback.
                subA.Commit();

                return resultInstance;
            }
            catch (Exception w)
            {
                // The exception is rethrown after finally has rolled back the sub-transaction.
                resultInstance = null;
                throw w;
            }
            finally
            {
                if (tempFamIns != null)
                {
                    doc.Delete(tempFamIns.Id);
                }
                if (subA != null)
                {
                    // Any status other than Committed rolls back, which covers both early returns
                    // and exceptions after Start.
                    TransactionStatus statusA = subA.GetStatus();
                    if (TransactionStatus.Committed != statusA)
                    {
                        subA.RollBack();
                    }
                }
            }

        }
        /// <summary>
        /// 翻转族矢
        /// </summary>
        /// <param name="terminal">族实例</param>
        /// <param name="faceVector">族面向量</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RotateFamilyInstance(FamilyInstance terminal, XYZ faceVector, XYZ pointOnDuctLine)
        {
            // b is the tolerance for deciding whether faceVector is vertical.
            XYZ ZAix = new XYZ(0, 0, 1);
            double b = 0.0001;
            XYZ rotateVector = new XYZ(0, 0, 1);
            double angleA = 0;

            // The HVAC connector's BasisZ is taken as the direction the instance currently faces.
            Connector mainConnA = RevitToolsHelp.GetElementConnector(Autodesk.Revit.DB.Domain.DomainHvac, terminal);
            XYZ mainConnVectorA = mainConnA.CoordinateSystem.BasisZ;
            XYZ originA = (terminal.Location as LocationPoint).Point;

            RotateFamilyHelp rotateHelp = new RotateFamilyHelp();
            //如果与Z 相同,求与FaceVector垂直向量
            if (faceVector.IsAlmostEqualTo(ZAix, b) || faceVector.IsAlmostEqualTo(ZAix * -1, b))
            {
                // For a vertical face vector, the rotation axis becomes the horizontal vector
                // perpendicular to the connector direction; otherwise the axis stays Z.
                rotateVector = mainConnVectorA.CrossProduct(ZAix).Normalize();
            }
            //管头方向与法线方向的角度
            angleA = RevitToolsHelp.GetTwoVectorAngle(mainConnVectorA, faceVector * -1, rotateVector);
            //已度为单位
            rotateHelp.RotateElem(terminal, originA, rotateVector, angleA * 180 / System.Math.PI);
            // The move runs after the rotation, so it uses the connector's rotated position.
            MoveConnectorPoint(terminal, faceVector, pointOnDuctLine);
        }
        /// <summary>
        /// 把点移动到,找出的面上
        /// </summary>
        /// <param name="famIns">族实例</param>
        /// <param name="faceVector">面向量</param>
        /// <param name="pointOnDuctLine">风管延伸方向上的点</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void MoveConnectorPoint(FamilyInstance famIns, XYZ faceVector, XYZ pointOnDuctLine)
        {
            Connector mainConn = RevitToolsHelp.GetElementConnector(Autodesk.Revit.DB.Domain.DomainHvac, famIns);
            RotateFamilyHelp rotateHelper = new RotateFamilyHelp();
            // The line runs from pointOnDuctLine along faceVector and is made unbound, so a
            // projection can land anywhere on it.
            LineExtend ZLiner = new LineExtend(pointOnDuctLine, pointOnDuctLine.Add(2 * faceVector));
            ZLiner.MakeUnBound();
            XYZ oriPoint = mainConn.Origin;
            XYZ onLinePoint = ZLiner.GetProject(oriPoint);
            // The move vector is projection minus origin. For example, connector (1,2,0) projected
            // onto the Z line through (0,0,0) gives (0,0,0), so the move is (-1,-2,0).
            var moveLine = onLinePoint.Subtract(oriPoint);
            rotateHelper.MoveElem(moveLine, famIns);
        }
        #endregion
    }
}
