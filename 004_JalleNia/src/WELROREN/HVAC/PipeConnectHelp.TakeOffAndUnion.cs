/*
 * Creates pipe takeoff fittings and inserts a transition fitting where one pipe crosses another,
 * with helpers that collect elements and that size, orient and position the placed fitting.
 * NewTakeOffFitting finds where two pipes intersect through PipeExtend, decides which pipe the
 * point lies on, and has the document create a takeoff from the other pipe's connector into it.
 * NewUnionFittings takes a longer path: it confirms a geometric collision and finds a crossing
 * point, then places a family type chosen by GetPipeTypeName and checks its size with
 * ModifyFamilyInstanceSize. It then splits the pipe inside a SubTransaction, turns the fitting
 * with ModifyClassType, joins two of its connectors to the split ends and re-centres it with
 * MoveFamilyInstance. The caller must already hold an open Transaction, since these methods
 * create, rotate and delete elements and start a SubTransaction.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using JalleNia.CloudFamily.RevitAPI2016;
using JalleNia.CloudFamily.Utils;
using JalleNia.CloudFamily.Utils.MepCurveHelp;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WELROREN.HVAC
{
    public partial class PipeConnectHelp
    {
        /// <summary>
        /// 根据类型获取Revit内的构件
        /// </summary>
        /// <param name="type"></param>
        /// <param name="doc"></param>
        /// <returns></returns>
        public List<Element> GetElementByClass(Type type, Document doc)
        {
            // No category or view filter is applied, so the list covers every element of that
            // class in the whole document.
            FilteredElementCollector collector = new FilteredElementCollector(doc);
            return collector.OfClass(type).ToElements().ToList();
        }
        /// <summary>
        /// 获取与构件碰撞的指定类别构件
        /// </summary>
        /// <param name="tagElement"></param>
        /// <param name="needElement"></param>
        /// <param name="doc"></param>
        /// <returns></returns>
        public List<ElementId> GetElementByCollision(Element tagElement, BuiltInCategory needElement, Document doc)
        {
            List<ElementId> elementIds = new List<ElementId>();
            FilteredElementCollector collector = new FilteredElementCollector(doc);
            // ElementIntersectsElementFilter tests solid geometry against tagElement, so only
            // elements whose solids actually meet it pass, not elements whose bounding boxes
            // merely overlap.
            ElementIntersectsElementFilter filter = new ElementIntersectsElementFilter(tagElement);
            collector.WherePasses(filter);
            foreach (var element in collector)
            {
                // The category is checked after the intersection filter by comparing the
                // category's integer id with the enum value cast to int.
                if (element.Category.Id.IntegerValue == (int)needElement)
                    elementIds.Add(element.Id);
            }
            return elementIds;
        }
        /// <summary>
        /// 获取上层的管道列表
        /// </summary>
        /// <param name="pipelines"></param>
        /// <param name="p"></param>
        /// <returns></returns>
        private List<Pipe> GetPipeRankList(List<Pipe> pipelines,Pipe p)
        {
            // The pipes returned by judgeWhitchPipeIsHigh come first, in the order it returns
            // them, and p is appended as the last entry even if it is already among them.
            var RevitTool = JalleNia.CloudFamily.Utils.RevitToolsHelp.judgeWhitchPipeIsHigh(pipelines);
            List<Pipe> rankHigher = new List<Pipe>();
            rankHigher.AddRange(RevitTool);
            rankHigher.Add(p);
            return rankHigher;
        }
        /// <summary>
        /// 获取管道的连接件信息
        /// </summary>
        /// <param name="ps"></param>
        /// <param name="po"></param>
        /// <returns></returns>
        private Connector GetCloseConnector(Pipe ps, XYZ po)
        {
            PipeExtend<Pipe> p = new PipeExtend<Pipe>(ps);
            Connector lssClose = null;
            // The wrapper adds nothing of its own; the point and the false flag go straight to
            // PipeExtend.GetCloseConnector.
            lssClose = p.GetCloseConnector(po,false);
            return lssClose;
        }
        /// <summary>
        /// 管道新建的管件
        /// </summary>
        /// <param name="pipes"></param>
        /// <returns></returns>
        public bool NewTakeOffFitting(IList<Pipe> pipes)
        {
            bool flag = false;
            try
            {
                // Only the first two pipes are used. A shorter list throws here, and the catch
                // below replaces that exception with a generic one.
                if (pipes.Count < 2)
                    throw new ArgumentNullException("管道个数不对", "管道个数不对");
                //选择一条管道的一个端点与另一条管道相交点
                Document doc = pipes[0].Document;
                //选择第一条管道，获取端点和原点
                PipeExtend<Pipe> pipeExtend1 = new PipeExtend<Pipe>(pipes[0]);
                //选择第二条管道，获取端点和原点
                PipeExtend<Pipe> pipeExtend2 = new PipeExtend<Pipe>(pipes[1]);
                // A null intersection means nothing is created and false is returned.
                XYZ intersectionPoint = pipeExtend1.IntersectionPoint( pipeExtend2.Piping);
                if (intersectionPoint != null)
                {
                    // The pipe whose curve contains the point becomes the main run, and the other
                    // pipe supplies the branch connector that GetAppropriateConnector picks near
                    // that point. Pipe 1 is tested first, so when the point lies on both curves,
                    // pipe 1 is the main run.
                    if (pipeExtend1.IsPointOnPipingCurve(intersectionPoint))
                    {
                        doc.Create.NewTakeoffFitting(pipeExtend2.GetAppropriateConnector(intersectionPoint), pipeExtend1.Piping);

                        flag = true;
                    }
                    else if (pipeExtend2.IsPointOnPipingCurve(intersectionPoint))
                    {
                        doc.Create.NewTakeoffFitting(pipeExtend1.GetAppropriateConnector(intersectionPoint), pipeExtend2.Piping);

                        flag = true;
                    }
                }
                return flag;
            }
            catch (Exception)
            {
                flag = false;
                // Every failure, including the count check, is rethrown as a new Exception with a
                // fixed message, so the original type and message do not reach the caller.
                throw new Exception("执行错误!" + "请通知相关人员");
            }
        }
        /// <summary>
        /// 新建三通管道
        /// </summary>
        /// <param name="pipes"></param>
        /// <param name="xyzs"></param>
        /// <returns></returns>
        public FamilyInstance NewTakeOffFitting(IList<Pipe> pipes, IList<XYZ> xyzs)
        {
            FamilyInstance flag = null;
            try
            {
                // The flow matches the overload above, except that each PipeExtend also gets the
                // point from xyzs at the same index as its pipe. Both lists need at least two
                // entries.
                if (pipes.Count < 2 || xyzs.Count < 2)
                    throw new ArgumentNullException("管道个数不对", "管道个数不对");
                //选择一条管道的一个端点与另一条管道相交点
                Document doc = pipes[0].Document;
                //选择第一条管道，获取端点和原点
                PipeExtend<Pipe> pipeExtend1 = new PipeExtend<Pipe>(pipes[0], xyzs[0]);
                //选择第二条管道，获取端点和原点
                PipeExtend<Pipe> pipeExtend2 = new PipeExtend<Pipe>(pipes[1], xyzs[1]);
                XYZ intersectionPoint =pipeExtend1.IntersectionPoint( pipeExtend2.Piping);
                if (intersectionPoint != null)
                {
                    Pipe temp=null;
                    Connector lss=null;
                    // temp holds the main run and lss the branch connector. When the point lies on
                    // neither curve, temp stays null, no fitting is made and null is returned.
                    if (pipeExtend1.IsPointOnPipingCurve(intersectionPoint))
                    {
                        temp = pipeExtend1.Piping;
                        lss= pipeExtend2.GetAppropriateConnector(intersectionPoint);
                    }
                    else if(pipeExtend2.IsPointOnPipingCurve(intersectionPoint))
                    {
                        temp = pipeExtend2.Piping;
                        lss = pipeExtend1.GetAppropriateConnector(intersectionPoint);
                    }
                    // The new takeoff instance is returned so the caller can keep working with it.
                    if (temp != null)
                        flag = doc.Create.NewTakeoffFitting(lss, temp);
                }
                return flag;
            }
            catch (Exception)
            {
                flag = null;
                throw new Exception("执行错误!" + "请通知相关人员");
            }
        }
        /// <summary>
        /// 获取管道类型
        /// </summary>
        /// <param name="pipe"></param>
        /// <returns></returns>
        private string GetPipeTypeName(Pipe pipe)
        {
            // This default is returned when the pipe has no PipeType.
            string t = "矩形风管异形";
            if (pipe.PipeType != null)
            {
                t = pipe.PipeType.Name;
                // Branches are tested in order and the first match wins, so a name containing both
                // 椭圆 and 圆 hits the 椭圆 branch. The numeric checks run only when no shape substring
                // occurs, and a name that matches nothing is returned unchanged.
                if (t.Contains("方") || t.Contains("矩形"))
                {
                    t = "矩形风管异形";
                }
                else if (t.Contains("椭圆"))
                {
                    t = "矩形风管异形";
                }
                else if (t.Contains("圆"))
                {
                    t = "圆形风管异形";
                }
                else if (t.Contains("120")){
                    t = "矩形风管三通换头";
                }
                else if (t.Contains("160"))
                {
                    t = "矩形风管三通换管";
                }
                else if (t.Contains("200"))
                {
                    t = "矩形风管三通换管";
                }
                else if (t.Contains("240"))
                {
                    t = "矩形风管三通换管";
                }
                else if (t.Contains("320"))
                {
                    t = "矩形风管三通换管";
                }
            }
            return t;
        }
        /// <summary>
        /// 合并三通管件
        /// </summary>
        /// <param name="separatePipe"></param>
        /// <param name="pipe"></param>
        /// <param name="doc"></param>
        /// <param name="unitVector"></param>
        /// <param name="msg"></param>
        /// <param name="pipes"></param>
        /// <returns></returns>
        public bool NewUnionFittings(Pipe separatePipe, Pipe pipe, Document doc, XYZ unitVector ,ref string msg, ref List<Pipe> pipes)
        {
            // pipe must actually collide with separatePipe's geometry. Otherwise false is returned
            // and msg is left as it was.
            List<ElementId> elementIds = GetElementByCollision(separatePipe, BuiltInCategory.OST_PipeCurves, doc);
            if (!elementIds.Contains(pipe.Id)) {return false;  }
            PipeExtend<Pipe> separatePipeExtendLine = new PipeExtend<Pipe>(separatePipe);
            PipeExtend<Pipe> pipeExtendLine = new PipeExtend<Pipe>(pipe);
            LineExtend separateLine = new LineExtend(separatePipeExtendLine.StartConnector.Origin, separatePipeExtendLine.EndConnector.Origin);
            LineExtend lineExtend = new LineExtend(pipeExtendLine.StartConnector.Origin, pipeExtendLine.EndConnector.Origin);
            // The point returned here is used both to place the fitting and to split separatePipe.
            // A null result leads to the message in the else branch.
            XYZ xyz = separatePipeExtendLine.GetDefferentPlaneInstersection(pipe);
            if (xyz != null)
            {
                //若与待分割的管道相交点不在该管道所在的平面内
                SubTransaction subTransactionNew = null;
                try
                {
                    //生成一个新的管件类型
                    //1管件类型判定，通过与该管段是矩形反而或是圆形的进行对比
                    string newNameType = GetPipeTypeName(separatePipe);
                    // The symbol is looked up by family name and by the type name derived from
                    // separatePipe. If it is null, false is returned with msg as the lookup left
                    // it.
                    FamilySymbol three = FamilyHelper.GetFamilySymbolByName("转换", newNameType, doc,ref msg);
                    if (three == null)
                    {
                        return false;
                    }
                    // A symbol must be active before an instance of it can be placed.
                    three.Activate();
                    //2根据三通的识别管件的点位进行设置族类型
                    FamilyInstance familyInstance = doc.Create.NewFamilyInstance(xyz, three, Autodesk.Revit.DB.Structure.StructuralType.NonStructural);
                    // Regenerating here gives the new instance's connectors valid geometry before
                    // they are read below.
                    doc.Regenerate();
                    List<Connector> connectorsNew = new List<Connector>();
                    foreach (Connector family in familyInstance.GetConnectors())
                    {
                        connectorsNew.Add(family);
                    }
                    // Only the first two connectors are used, in the order GetConnectors yields
                    // them. They are later paired with the two halves of the split pipe, so the
                    // family needs at least two connectors, or the indexer throws into the catch.
                    Connector lss = connectorsNew[0];
                    Connector lsss = connectorsNew[1];
                    //设置管件尺寸与管道一致
                    lss.Radius = separatePipeExtendLine.StartConnector.Connector.Radius;
                    lsss.Radius = separatePipeExtendLine.EndConnector.Connector.Radius;
                    //确保三通的大小
                    if (!ModifyFamilyInstanceSize(familyInstance, xyz, separatePipeExtendLine.StartConnector.Origin, separatePipeExtendLine.EndConnector.Origin, doc, pipe, ref msg))
                    {
                        // When ModifyFamilyInstanceSize returns false, it has already deleted the
                        // instance and set msg.
                        return false;
                    }
                    // The split and the orientation run inside one SubTransaction so they can be
                    // rolled back together. The fitting was created before it starts, so the
                    // failure paths below delete the fitting by hand.
                    subTransactionNew = new SubTransaction(doc);
                    subTransactionNew.Start();

                    // pipes is replaced with the result of Separate. The code below treats
                    // pipes[0] and pipes[1] as the two pieces that meet at xyz.
                    pipes = separatePipeExtendLine.Separate(xyz);
                    if (pipes == null)
                    {
                        msg = "分割失败，请检查管道";
                        subTransactionNew.RollBack();
                        doc.Delete(familyInstance.Id);
                        return false;
                    }
                    //获取分割后的两段管道
                    PipeExtend<Pipe> pipeExtend1 = new PipeExtend<Pipe>(pipes[0]);
                    PipeExtend<Pipe> pipeExtend2 = new PipeExtend<Pipe>(pipes[1]);
                    // On each half, the connector nearest xyz is the open end the fitting will
                    // join.
                    Connector connector1 = pipeExtend1.GetCloseConnector(xyz, false);
                    Connector lasss = pipeExtend2.GetCloseConnector(xyz, false);
                    //确保三通的入口方向不变
                    if (!ModifyClassType(familyInstance, pipe, unitVector, doc, connector1, pipes[0]))
                    {
                        // ModifyClassType returns false when, after all its turns, the fitting's
                        // hand-by-facing axis still does not point along unitVector.
                        msg = "管道比较局限";
                        subTransactionNew.RollBack();
                        doc.Delete(familyInstance.Id);
                        return false;
                    }
                    subTransactionNew.Commit();
                    // If the fitting's first connector faces exactly opposite connector1 (their Z
                    // axes are anti-parallel), it joins connector1 and the second connector joins
                    // the other half. Otherwise the pairing is swapped, so each fitting connector
                    // joins the half it faces.
                    if (lss.CoordinateSystem.BasisZ.IsAlmostEqualTo(-connector1.CoordinateSystem.BasisZ))
                    {
                        lss.ConnectTo(connector1);
                        lsss.ConnectTo(lasss);
                    }
                    else
                    {
                        lsss.ConnectTo(connector1);
                        lss.ConnectTo(lasss);
                    }
                    // Regenerating applies the new connections before MoveFamilyInstance reads the
                    // connector origins.
                    doc.Regenerate();
                    //设置三通的位置和方向
                    MoveFamilyInstance(familyInstance, doc, lss, lsss);
                    return true;
                }
                catch (Exception e)
                {
                    msg = e.Message;
                    // Only a SubTransaction still in the Started state is rolled back, because a
                    // committed one can no longer be undone that way.
                    if (subTransactionNew != null && subTransactionNew.GetStatus() == TransactionStatus.Started)
                    {
                        subTransactionNew.RollBack();
                    }
                    return false;
                }
            }
            else
            {
                // Reached when no crossing point was found for the two pipes.
                msg = "管道不在同一平面不相交";
                return false;
            }
        }
        /// <summary>
        /// 确保三通的大小存在问题
        /// </summary>
        /// <param name="familyInstance"></param>
        /// <param name="xyz"></param>
        /// <param name="xyz1"></param>
        /// <param name="xyz2"></param>
        /// <param name="doc"></param>
        /// <returns></returns>
        private bool ModifyFamilyInstanceSize(FamilyInstance familyInstance, XYZ xyz, XYZ xyz1, XYZ xyz2, Document doc,Pipe pipe,ref string msg)
        {
            // result ends up as half the sum of three parts: half of 长度1 after it is set to the
            // crossing pipe's 直径, plus 宽度, plus 尺寸标注, each counted only if that parameter exists.
            // For example, 直径 0.5, 宽度 0.4 and no 尺寸标注 give (0.25 + 0.4) / 2 = 0.325 in internal
            // units.
            double result = 0;
            if(familyInstance.GetParameter("长度1") != null)
            {
                familyInstance.GetParameter("长度1").Set(pipe.GetParameter("直径").AsDouble());
                result +=familyInstance.GetParameter("长度1").AsDouble() / 2;
            }
            if (familyInstance.GetParameter("宽度") != null)
            {
                result += familyInstance.GetParameter("宽度").AsDouble();
            }
            if (familyInstance.GetParameter("尺寸标注") != null)
            {
                result += familyInstance.GetParameter("尺寸标注").AsDouble();
            }
            result = result / 2;
            // If the insertion point is within that distance of either end of separatePipe, the
            // fitting does not fit. It is deleted here and false is returned.
            if (xyz.DistanceTo(xyz1)<=result|| xyz.DistanceTo(xyz2) <= result)
            {
                doc.Delete(familyInstance.Id);
                msg = "三通管道超过原管道直径，直接退出";
                return false;
            }
            return true;
        }
        /// <summary>
        /// 确保管件方向
        /// </summary>
        /// <param name="familyInstance"></param>
        /// <param name="pipe"></param>
        /// <param name="xyz"></param>
        /// <param name="doc"></param>
        /// <param name="connector"></param>
        /// <param name="pipe1"></param>
        private bool ModifyClassType(FamilyInstance familyInstance,Pipe pipe,XYZ xyz,Document doc, Connector connector, Pipe pipe1)
        {
            //线管的处理
            PipeExtend<Pipe> pipeExtend = new PipeExtend<Pipe>(pipe);
            // lineExtend.Line runs along pipe's axis and serves as the rotation axis for several
            // turns below.
            LineExtend lineExtend = new LineExtend(pipeExtend.StartConnector.Origin, pipeExtend.EndConnector.Origin);
            LocationPoint locationPoint = familyInstance.Location as LocationPoint;
            // xyz1 is the insertion point, used as the pivot for the turns about unbound lines
            // below.
            XYZ xyz1 = new XYZ(locationPoint.Point.X, locationPoint.Point.Y, locationPoint.Point.Z);
            // There are three cases: pipe is vertical; neither pipe nor the split half pipe1 is
            // vertical; or pipe1 is vertical while pipe is not. Each case ends with a half turn if
            // the fitting's hand-by-facing axis does not yet match unitVector.
            if (RevitToolsHelp.isRiserPipe(pipe))
            {

            
                //管道是立管的
                Line line = Line.CreateUnbound(xyz1, familyInstance.HandOrientation);
                //旋转90度
                ElementTransformUtils.RotateElement(doc, familyInstance.Id, line, Math.PI/2);
                // After the quarter turn, the fitting's third axis (hand cross facing) is compared
                // with xyz to get the angle to turn about the pipe's axis.
                XYZ xyz2 = familyInstance.HandOrientation.CrossProduct(familyInstance.FacingOrientation);
                //转弯方向
                double angles = RevitToolsHelp.GetTwoXYVectorAngle(xyz2, xyz);
                ElementTransformUtils.RotateElement(doc, familyInstance.Id, lineExtend.Line, angles);
                //首尾相对的方向
                XYZ homeClose = familyInstance.HandOrientation.CrossProduct(familyInstance.FacingOrientation);
                if (!homeClose.IsAlmostEqualTo(xyz.Normalize(), 0.0001))
                {
                    ElementTransformUtils.RotateElement(doc, familyInstance.Id, lineExtend.Line, Math.PI);
                }
            }
            else if(!RevitToolsHelp.isRiserPipe(pipe1))
            {
                //往上
                XYZ xyz2 = new XYZ(0, 0, 1);
                //初步偏转，使之和connector的Z方向一致
                Line line = Line.CreateUnbound(xyz1, xyz2);
                // Turning about the vertical line through the insertion point brings
                // HandOrientation round toward the split connector's Z axis, by the angle
                // GetTwoXYVectorAngle returns.
                double angle = RevitToolsHelp.GetTwoXYVectorAngle(familyInstance.HandOrientation, connector.CoordinateSystem.BasisZ);
                ElementTransformUtils.RotateElement(doc, familyInstance.Id, line, angle);
                //首尾相对的方向
                XYZ homeClose = familyInstance.HandOrientation.CrossProduct(familyInstance.FacingOrientation);
                Line line1 = Line.CreateUnbound(xyz1, familyInstance.HandOrientation);
                if (!homeClose.IsAlmostEqualTo(xyz.Normalize(), 0.0001))
                {
                    ElementTransformUtils.RotateElement(doc, familyInstance.Id, line1, Math.PI);
                }
            }
            else
            {
                XYZ xyz2 = new XYZ(0, 0, 1);
                Line line = Line.CreateUnbound(xyz1, xyz2);
                // In this case the facing direction, not the hand direction, is matched to pipe's
                // start connector before a quarter turn about pipe's axis.
                double angle = RevitToolsHelp.GetTwoXYVectorAngle(familyInstance.FacingOrientation, pipeExtend.StartConnector.Connector.CoordinateSystem.BasisZ);
                ElementTransformUtils.RotateElement(doc, familyInstance.Id, line, angle);
                ElementTransformUtils.RotateElement(doc, familyInstance.Id, lineExtend.Line, Math.PI/2);
                XYZ homeClose = familyInstance.HandOrientation.CrossProduct(familyInstance.FacingOrientation);
                if (!homeClose.IsAlmostEqualTo(xyz.Normalize(), 0.0001))
                {
                    ElementTransformUtils.RotateElement(doc, familyInstance.Id, lineExtend.Line, Math.PI);
                }
            }
            // The result rests on this final check alone, with the same 0.0001 tolerance, so a
            // fitting that none of the branches could line up reports false and the caller rolls
            // back.
            XYZ homeCloseTwo = familyInstance.HandOrientation.CrossProduct(familyInstance.FacingOrientation);
            if (homeCloseTwo.IsAlmostEqualTo(xyz.Normalize(), 0.0001))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// 管件矫正位置
        /// </summary>
        /// <param name="familyInstance"></param>
        /// <param name="doc"></param>
        /// <param name="connector"></param>
        /// <param name="connector1"></param>
        private void MoveFamilyInstance(FamilyInstance familyInstance, Document doc, Connector connector, Connector connector1)
        {
            //确保位置一致
            LocationPoint locationPoint = familyInstance.Location as LocationPoint;
            XYZ xyz = new XYZ(locationPoint.Point.X,locationPoint.Point.Y,locationPoint.Point.Z);
            XYZ equalXyz;
            // equalXyz is whichever of the two connector origins does not coincide with the
            // instance location.
            if (xyz.IsAlmostEqualTo(connector.Origin))
            {
                equalXyz = connector1.Origin;
            }
            else
            {
                equalXyz = connector.Origin;
            }
            // The instance moves by its location minus the midpoint between that location and
            // equalXyz. For example, location (0,0,0) and origin (2,0,0) give a midpoint of
            // (1,0,0) and a move of (-1,0,0).
            XYZ differXyz = xyz.Add(equalXyz) / 2;
            XYZ vectorMove = new XYZ((xyz.X - differXyz.X),(xyz.Y - differXyz.Y),(xyz.Z -differXyz.Z));
            (familyInstance.Location as LocationPoint).Move(vectorMove);
            // Regenerating refreshes the fitting's geometry and connectors after the move.
            doc.Regenerate();
        }
    }
}
