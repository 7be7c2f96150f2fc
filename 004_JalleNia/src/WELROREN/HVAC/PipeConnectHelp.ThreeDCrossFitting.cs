/*
 * Joins three or four unconnected pipes with a cross fitting at their crossing point inside one
 * sub-transaction, and also holds helpers for tee insertion, fitting parameter edits and fitting
 * rotation. NewThreeDCrossFitting finds the two run pipes and the two branch pipes, places the
 * cross family at the crossing, turns it in up to three stages until its connectors face the pipe
 * connectors, and then connects them. Any early return or exception after the sub-transaction
 * starts is rolled back by its finally block. The other methods run inside whatever transaction
 * the caller has open, and report failure by throwing or by returning integer codes.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Structure;
using JalleNia.CloudFamily.RevitAPI2016;
using JalleNia.CloudFamily.Utils.ConnectHelp;
using JalleNia.CloudFamily.Utils.FamilyHelp;
using JalleNia.CloudFamily.Utils.MepCurveHelp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;


namespace WELROREN.HVAC
{

    public partial class PipeConnectHelp
    {


        /// <summary>
        /// Returns the placed cross, or null with connMSG set when the input is rejected. With
        /// three pipes, pipes[0] is the through pipe that gets split and pipes[1] and pipes[2] are
        /// the branches. With four pipes, pipes[0] and pipes[1] form the run and pipes[2] and
        /// pipes[3] are the branches. A SubTransaction needs an open Transaction on the document,
        /// so the caller must start one first.
        /// </summary>
        public  FamilyInstance NewThreeDCrossFitting(IList<Pipe> pipes, ref string connMSG)

        {
            FamilyInstance cross = null;
            SubTransaction tran = null;
            try
            {
                Document doc = (pipes[0]).Document;

                PipeExtend<Pipe> pipingOne = null;
                PipeExtend<Pipe> pipingTwo = null;
                PipeExtend<Pipe> pipingThree = null;
                PipeExtend<Pipe> pipingFour = null;
                PipeExtend<Pipe> pipingFive = null;
                // pipes[0] is wrapped twice on purpose, so the equal UniqueId check further down
                // marks the three-pipe case that needs a split.
                if (pipes.Count == 3)
                {
                    pipingOne = new PipeExtend<Pipe>(pipes[0]);
                    pipingTwo = new PipeExtend<Pipe>(pipes[0]);
                    pipingThree = new PipeExtend<Pipe>(pipes[1]);
                    pipingFour = new PipeExtend<Pipe>(pipes[2]);
                }
                else if (pipes.Count == 4)
                {
                    pipingOne = new PipeExtend<Pipe>(pipes[0]);
                    pipingTwo = new PipeExtend<Pipe>(pipes[1]);
                    pipingThree = new PipeExtend<Pipe>(pipes[2]);
                    pipingFour = new PipeExtend<Pipe>(pipes[3]);
                }
                else
                {
                    connMSG = "请选择三个或者四个管路";
                    return cross;
                }

                tran = new SubTransaction(doc);
                tran.Start();

                //判断交点
                XYZ port = pipingOne.PipeLine.IntersectionPoint(pipingThree.PipeLine.Line, 0.016404199475065617);

                        // port is where the run line meets the first branch line, within the given
                        // tolerance. A null here means they don't cross, and returning makes the
                        // finally block roll back the empty sub-transaction.
                        if (port == null)
                        {
                            connMSG = "选择的管路不相交";
                            return cross;
                        }

                        RotateFamilyHelp rotate = new RotateFamilyHelp();
                        Connector connectorOne = null;
                        Connector connectorTwo = null;
                        Connector connectorThree = null;
                        Connector connectorFour = null;

                        double pipeDiameterOne = 0;
                        double pipeDiameterTwo = 0;
                        double pipeDiameterThree = 0;
                        double pipeDiameterFour = 0;

                        Pipe bigPipeOne = null;
                        Pipe bigPipeTwo = null;
                        //先看能不能分歧
                        if (pipingOne.Piping.UniqueId == pipingTwo.Piping.UniqueId)
                        {
                            // In the three-pipe case, port must lie on the through pipe's curve
                            // itself, not only on its extended line, before Separate splits it.
                            // The second piece Separate returns becomes pipingFive, the opposite
                            // run.
                            if (pipingOne.IsPointOnPipingCurve(port) == false)
                            {
                                connMSG = "选择的管路不相交";
                                return cross;
                            }

                            IList<Pipe> pipeBreak = new List<Pipe>();
                            pipeBreak = pipingOne.Separate(port);

                            pipingFive = new PipeExtend<Pipe>(pipeBreak[1]);

                            rotate.MovePiping(pipingOne.Piping);
                            rotate.MovePiping(pipingFive.Piping);
                        }
                        else
                        {
                            // In the four-pipe case, pipingTwo becomes the opposite run only if it
                            // is collinear with pipingOne. Otherwise pipingFive stays null and the
                            // check below rejects the selection.
                            if (pipingOne.IsPipingOnLine(pipingTwo.Piping))
                            {
                                pipingFive = new PipeExtend<Pipe>(pipingTwo.Piping);
                            }
                        }

                        if (pipingFive == null)
                        {
                            connMSG = "选择的三根管路不在同一直线上";
                            return cross;
                        }

                        // Each pipe gives the connector that GetAppropriateConnector chooses for
                        // port. A null result from any of them aborts below, before the fitting is
                        // created.
                        connectorOne = pipingOne.GetAppropriateConnector(port);
                        connectorTwo = pipingFive.GetAppropriateConnector(port);
                        connectorThree = pipingThree.GetAppropriateConnector(port);
                        connectorFour = pipingFour.GetAppropriateConnector(port);


                        pipeDiameterOne = pipingOne.GetDiameter();
                        pipeDiameterTwo = pipingFive.GetDiameter();
                        pipeDiameterThree = pipingThree.GetDiameter();
                        pipeDiameterFour = pipingFour.GetDiameter();

                        bigPipeOne = (pipeDiameterOne > pipeDiameterTwo) ? pipingOne.Piping : pipingFive.Piping;
                        bigPipeTwo = (pipeDiameterThree > pipeDiameterFour) ? pipingThree.Piping : pipingFour.Piping;

                        if (connectorOne == null || connectorTwo == null || connectorThree == null || connectorFour == null)
                        {
                            connMSG = "管路计算错误";
                            return cross;
                        }

                        // All four pipe ends must be free, because the ConnectTo calls at the end
                        // expect unconnected connectors.
                        if (connectorTwo.IsConnected || connectorThree.IsConnected || connectorFour.IsConnected || connectorOne.IsConnected)
                        {
                            connMSG = "请选择没有连接的管路";
                            return cross;
                        }


                        var crossName = "正四通";
                        ConnectPipeManage set = new ConnectPipeManage();
                        // GetFamilySymbolByName writes its own message into connMSG when the named
                        // cross family is missing, so this method just returns.
                        FamilySymbol famCross = set.GetFamilySymbolByName(crossName, doc, ref connMSG);
                        if (famCross == null)
                            return cross;

                        var view = doc.ActiveView;
                        Level genLevel = view.GenLevel;

                        // The level is chosen from the active view's level and port, so a view
                        // with no GenLevel passes null into GetLevelClose.
                        Level level = JalleNia.CloudFamily.Utils.RevitToolsHelp.GetLevelClose(genLevel, port, doc);

                        JalleNia.CloudFamily.Utils.RevitToolsHelp.ActivateFamilySymbol(famCross);
                        // NewFamilyInstance with a level takes Z as an offset from that level. For
                        // example, port Z 12.0 with level elevation 10.0 places the cross at
                        // offset 2.0.
                        FamilyInstance crossInstance = doc.Create.NewFamilyInstance(new XYZ(port.X, port.Y, port.Z - (level.Elevation)), famCross, level, StructuralType.NonStructural);
                        var pipeTypeFittings = JalleNia.CloudFamily.RevitAPI2016.RevitVersionExtension.GetSegmentFitting(pipingOne.Piping.PipeType, 3);
                        // If the pipe type's fitting list does not yet hold this cross symbol, it
                        // is registered on the type before the regenerate.
                        if (!pipeTypeFittings.Contains(famCross.Id))
                        {
                            JalleNia.CloudFamily.RevitAPI2016.RevitVersionExtension.SetSegmentFittingNotFirst(pipingOne.Piping.PipeType, 3, famCross.Id, crossName);
                        }
                        doc.Regenerate();


                        ConnectHelper helper = new ConnectHelper();


                        // The cross connectors are found by fixed directions. first and second
                        // (down and up) later pair with the run pipes, and third and fourth (-X
                        // and +Y) pair with the branches.
                        var first = helper.GetTeeOutConnector(crossInstance, -XYZ.BasisZ); //先看三通是否有竖直方向的
                        var second = helper.GetTeeOutConnector(crossInstance, XYZ.BasisZ);
                        var third = helper.GetTeeOutConnector(crossInstance, -XYZ.BasisX);
                        var fourth = helper.GetTeeOutConnector(crossInstance, XYZ.BasisY);

                        XYZ axisDirection = null;
                        Line axis = null;

                        double duck = 0;

                        // Stage one turns the cross so that first points against connectorOne,
                        // which lines up the run axis.
                        if (!XYZIsEqual(connectorOne, first, 0.03))
                        {
                            double dd = connectorOne.CoordinateSystem.BasisZ.AngleTo(first.CoordinateSystem.BasisZ);

                            // When the two directions are exactly parallel, their cross product is
                            // zero and can't serve as an axis, so the X axis is used for the turn
                            // instead.
                            if (dd == 0 || dd == Math.PI)
                            {


                                axisDirection = XYZ.BasisX;
                            }
                            else
                                axisDirection = connectorOne.CoordinateSystem.BasisZ.CrossProduct(-1 * first.CoordinateSystem.BasisZ);


                            axis = Line.CreateBound(port, port + axisDirection * 3);

                            // GetTwoVectorAngle returns the angle about axisDirection, but the
                            // sign of the turn may come out wrong. That is why the result is
                            // checked after turning.
                            duck = JalleNia.CloudFamily.Utils.RevitToolsHelp.GetTwoVectorAngle(connectorOne.CoordinateSystem.BasisZ, -1 * first.CoordinateSystem.BasisZ, axisDirection);
                            if (duck > 0.0001)
                            {
                                ElementTransformUtils.RotateElement(doc, crossInstance.Id, axis, duck);
                                doc.Regenerate();
                                if (!connectorOne.CoordinateSystem.BasisZ.IsAlmostEqualTo(-first.CoordinateSystem.BasisZ))
                                {
                                    // Undoes the wrong-way turn in a single step. For example,
                                    // with duck = 0.5 the two turns add up to 0.5 + (2π − 1.0) =
                                    // 2π − 0.5, which is the same as turning by −0.5.
                                    ElementTransformUtils.RotateElement(doc, crossInstance.Id, axis, 2 * Math.PI - 2 * duck);
                                    doc.Regenerate();


                                }

                            }

                        }

                        // Stage two spins the cross about the run direction, so first and second
                        // keep their alignment while third is brought to face connectorThree.
                        axisDirection = connectorOne.CoordinateSystem.BasisZ;
                        axis = Line.CreateBound(port, port + axisDirection * 3);




                        int connectint = 0;

                        // connectint is checked after it is increased, so the loop makes at most
                        // 11 turns before giving up.
                        while (!XYZIsEqual(connectorThree, third, 0.03))
                        {

                            // The XY-plane angle is converted to degrees because RotateElem takes
                            // degrees here, as the literal 180 elsewhere shows.
                            double gg = JalleNia.CloudFamily.Utils.RevitToolsHelp.GetTwoXYVectorAngle(connectorThree.CoordinateSystem.BasisZ, -1 * third.CoordinateSystem.BasisZ) * 180 / Math.PI;
                            // A zero axis gives no usable spin direction, so a half turn is used
                            // in that case.
                            if (axisDirection.IsAlmostEqualTo(new XYZ(0, 0, 0)))
                            {

                                gg = 180;
                            }

                            rotate.RotateElem(crossInstance, port, axisDirection, gg);
                            doc.Regenerate();

                            connectint++;
                            if (connectint > 10)
                                break;



                        }
                        bool link = true;
                        // If fourth still points the wrong way, a half turn about the branch axis
                        // keeps third in place but swaps which way first and second face. link =
                        // false records that swap for the pairing below.
                        if (!XYZIsEqual(connectorFour, fourth, 0.03))
                        {
                            axisDirection = connectorThree.CoordinateSystem.BasisZ;
                            axis = Line.CreateBound(port, port + axisDirection * 3);

                            double ho = 180;

                            rotate.RotateElem(crossInstance, port, axisDirection, ho);
                            doc.Regenerate();
                            link = false;

                        }



                        List<Pipe> pipingsOne = new List<Pipe>();
                        pipingsOne.Add(pipingOne.Piping);
                        pipingsOne.Add(pipingThree.Piping);
                        pipingsOne.Add(pipingFive.Piping);
                        pipingsOne.Add(pipingFour.Piping);
                        // Reducing fittings are set for all four pipes after the cross is oriented
                        // and before any connector is joined.
                        set.SetPipeReduceFitting(pipingsOne);



                        // When the stage-three flip happened, connectorOne now faces second and
                        // connectorTwo faces first, so the pairs are crossed over.
                        if (link)
                        {
                            // Each fitting connector takes the radius of its pipe connector before
                            // ConnectTo, so the two sizes match at every joint.
                            first.Radius = connectorOne.Radius;
                            connectorOne.ConnectTo(first);

                            second.Radius = connectorTwo.Radius;
                            connectorTwo.ConnectTo(second);
                        }
                        else
                        {
                            second.Radius = connectorOne.Radius;
                            connectorOne.ConnectTo(second);

                            first.Radius = connectorTwo.Radius;
                            connectorTwo.ConnectTo(first);
                        }

                        third.Radius = connectorThree.Radius;
                        connectorThree.ConnectTo(third);

                        fourth.Radius = connectorFour.Radius;
                        connectorFour.ConnectTo(fourth);

                        // The cross and then each pipe are moved slightly through RotateFamilyHelp
                        // once all four connections are made.
                        rotate.MoveFamilyInstance(crossInstance, new XYZ(0.0001, 0.0001, 0.0001));

                        rotate.MovePiping(pipingOne.Piping);
                        rotate.MovePiping(pipingFive.Piping);
                        rotate.MovePiping(pipingThree.Piping);
                        rotate.MovePiping(pipingFour.Piping);
                        cross = crossInstance;
                        // The commit must come before the return, because the finally block rolls
                        // back any status other than Committed.
                        tran.Commit();

                        return cross;
                    }
                    catch (Exception err)
                    {
                        cross = null;
                        throw err;
                    }
                    finally
                    {

                        // tran is null only when the pipe-count check failed before the
                        // sub-transaction was created.
                        if (tran != null)
                        {
                            var status = tran.GetStatus();

                            if (status != TransactionStatus.Committed)
                            {
                                tran.RollBack();
                            }
                        }
                    }

                }







        /// <summary>
        /// Returns only the first two pipes, ordered by how far point is from its projection onto
        /// each pipe, nearest first. A tie keeps the input order, and any extra pipes are dropped.
        /// </summary>
        IList<Pipe> SortElementByDistance(IList<Pipe> pipes, XYZ point)
        {
            IList<Pipe> pipingReturn = new List<Pipe>();
            PipeExtend<Pipe> pipeingOne = new PipeExtend<Pipe>(pipes[0]);
            PipeExtend<Pipe> pipeingTwo = new PipeExtend<Pipe>(pipes[1]);

            var pointOne = pipeingOne.GetProject(point);
            var dis = pointOne.DistanceTo(point);
            var pointtwo = pipeingTwo.GetProject(point);
            var dis2 = pointtwo.DistanceTo(point);
            if (dis > dis2)
            {
                pipingReturn.Add(pipes[1]);
                pipingReturn.Add(pipes[0]);
            }
            else
            {
                pipingReturn.Add(pipes[0]);
                pipingReturn.Add(pipes[1]);
            }

            return pipingReturn;
        }


        /// <summary>
        /// Creates a short pipe starting at leftConnectorFour's origin and running along its
        /// direction, joins one end to leftConnectorFour, and returns the other end. The new pipe
        /// is handed back through resultPipe.
        /// </summary>
        private Connector GetPipeSmallPush(Pipe needPush, Connector leftConnectorFour, ref Pipe resultPipe)
        {
            Connector resultConnector = null;

            XYZ pointOne = leftConnectorFour.Origin;
            XYZ pointTwo = leftConnectorFour.CoordinateSystem.BasisZ;



            Pipe pipeMiniCreate = JalleNia.CloudFamily.Utils.RevitToolsHelp.NewPipe(needPush, pointOne, pointOne + 0.016404199475065617 * pointTwo);
            needPush.Document.Regenerate();

            PipeExtend<Pipe> miniPipe = new PipeExtend<Pipe>(pipeMiniCreate);
            RotateFamilyHelp rotate = new RotateFamilyHelp();
            Connector copmareOne = null;

            // The end whose direction matches leftConnectorFour is returned as the free end. The
            // opposite-facing end sits at the shared origin and is the one connected below.
            if (leftConnectorFour.CoordinateSystem.BasisZ.IsAlmostEqualTo(miniPipe.StartConnector.Connector.CoordinateSystem.BasisZ, 0.0001))
            {
                copmareOne = miniPipe.EndConnector.Connector;
                resultConnector = miniPipe.StartConnector.Connector;
            }
            else
            {
                resultConnector = miniPipe.EndConnector.Connector;
                copmareOne = miniPipe.StartConnector.Connector;
            }
            copmareOne.ConnectTo(leftConnectorFour);

            resultPipe = pipeMiniCreate;


            return resultConnector;


        }

        /// <summary>
        /// Finds a free connector on the fitting that points against pipeConnector, within 0.0005.
        /// If several match, the last one found wins. A null fitting or no match returns null.
        /// </summary>
        private Connector GetTeeOutConnector(FamilyInstance famTee, Connector pipeConnector)
        {
            ConnectorSetIterator csi = null;

            Connector moreConnector = null;

            if (famTee != null)
            {

                csi = famTee.MEPModel.ConnectorManager.Connectors.ForwardIterator();
                while (csi.MoveNext())
                {
                    Connector connector = csi.Current as Connector;

                    if (connector != null && connector.IsConnected == false && connector.CoordinateSystem.BasisZ.IsAlmostEqualTo((-1 * pipeConnector.CoordinateSystem.BasisZ), 0.0005))
                        moreConnector = connector;
                }
            }

            return moreConnector;

        }



        /// <summary>
        /// Builds a tee from three pipe ends near port, after setting each pipe's first tee to fam
        /// through ChangeFirstTee. No transaction is opened here, and a list with fewer than three
        /// pipes throws on indexing.
        /// </summary>
        FamilyInstance InsterFamily(List<PipeExtend<Pipe>> pipings, FamilySymbol fam, XYZ port, ref string connMsg)
        {

            FamilyInstance tee = null;
            try
            {
                Document doc = (pipings[0].Piping).Document;

                PipeExtend<Pipe> pipingOne = pipings[0];
                PipeExtend<Pipe> pipingTwo = pipings[1];
                PipeExtend<Pipe> pipingThree = pipings[2];


                // The false argument is passed through to GetCloseConnector for each pipe, and the
                // three returned ends are checked as free before anything changes.
                Connector fOneLeft = pipingOne.GetCloseConnector(port, false); //获取管路一端口
                Connector fOneTwo = pipingTwo.GetCloseConnector(port, false);
                Connector fOneTree = pipingThree.GetCloseConnector(port, false);

                if ((fOneLeft.IsConnected == true || fOneTwo.IsConnected == true) || fOneTree.IsConnected == true)
                {
                    connMsg = "请选择没有连接的管路";
                    return null;
                }

                pipingOne.ChangeFirstTee(fam);
                pipingTwo.ChangeFirstTee(fam);
                pipingThree.ChangeFirstTee(fam);




                // NewTeeFitting treats the first two connectors as the main run and the third as
                // the branch, so the order of pipings matters.
                tee = doc.Create.NewTeeFitting(fOneLeft, fOneTwo, fOneTree);


                doc.Regenerate();

            }
            catch (Exception err)
            {
                tee = null;
                throw err;
            }




            return tee;

        }



        #region 不常用的修改参数
        /// <summary>
        /// Copies the pipe's diameter into the fitting parameter picked by type, which may be 0, 1
        /// or 2. Any other type leaves the name empty. Failure throws an exception, and success
        /// always returns true, whatever Set returns.
        /// </summary>
        bool ChangeParameforFamilyOne(FamilyInstance fam, Pipe pipe, int type)
        {
            bool reslut = false;

            if (fam == null || pipe == null)
                throw new Exception("传入参数错误");
            double MaxPipeG = pipe.get_Parameter(BuiltInParameter.RBS_PIPE_DIAMETER_PARAM).AsDouble();

            string paramaterName = "";

            switch (type)
            {
                case 0:
                    paramaterName = "直径1";

                    break;

                case 1:
                    paramaterName = "直径2";

                    break;
                case 2:
                    paramaterName = "直径3";

                    break;

            }


            Parameter p1 = fam.GetParameter(paramaterName);




            if (p1 == null)
                throw new Exception("没有找到" + paramaterName);
            if (p1.IsReadOnly)
                throw new Exception("" + paramaterName + "属性只读");


            p1.Set(MaxPipeG);

            reslut = true;


            return reslut;

        }

        /// <summary>
        /// Works like ChangeParameforFamilyOne but covers types 0 to 4 and never throws. It returns
        /// -1 for a null argument, -2 when the parameter is missing, -3 when it is read-only, 1
        /// when Set succeeds and 0 when Set fails.
        /// </summary>
        int ChangeParameforFamily(FamilyInstance fam, Pipe pipe, int type)
        {
            bool reslut = false;

            if (fam == null || pipe == null)
            {
                return -1;
            }
            double MaxPipeG = pipe.get_Parameter(BuiltInParameter.RBS_PIPE_DIAMETER_PARAM).AsDouble();


            string paramaterName = "";

            switch (type)

            {
                case 0:
                    paramaterName = "直径1";

                    break;
                case 1:
                    paramaterName = "直径2";

                    break;
                case 2:
                    paramaterName = "直径3";

                    break;
                case 3:
                    paramaterName = "直径4";

                    break;
                case 4:
                    paramaterName = "直径5";

                    break;

            }


            Parameter p1 = fam.GetParameter(paramaterName);




            if (p1 == null)
            {
                return -2;
            }

            if (p1.IsReadOnly)
            {
                return -3;
            }


            reslut = p1.Set(MaxPipeG);

            if (reslut)
            {
                return 1;
            }
            else
            {
                return 0;
            }



        }

        /// <summary>
        /// Writes half the pipe diameter into the radius parameter picked by type, 0 or 1. For
        /// example, a diameter of 0.5 stores 0.25. Failure throws, as in ChangeParameforFamilyOne.
        /// </summary>
        bool ChangeParameforFamilyTwo(FamilyInstance fam, Pipe pipe, int type)
        {
            bool reslut = false;

            if (fam == null || pipe == null)
                throw new Exception("传入参数错误");
            double MaxPipeG = pipe.get_Parameter(BuiltInParameter.RBS_PIPE_DIAMETER_PARAM).AsDouble() / 2;


            string paramaterName = "";

            switch (type)

            {
                case 0:
                    paramaterName = "半径1";

                    break;
                case 1:
                    paramaterName = "半径2";

                    break;
            }




            Parameter p1 = fam.GetParameter(paramaterName);




            if (p1 == null)
                throw new Exception("没有找到" + paramaterName);
            if (p1.IsReadOnly)
                throw new Exception("" + paramaterName + "属性只读");


            p1.Set(MaxPipeG);

            reslut = true;


            return reslut;

        }

        /// <summary>
        /// Returns true right away if the two connectors already match. Otherwise it turns the
        /// fitting once about the vertical axis through port and returns true without checking
        /// again. It returns false only when a connector is null.
        /// </summary>
        bool XYZIsEqual(Connector connetor, Connector fitConnector, FamilyInstance fitTee, XYZ port, out string result)
        {
            result = "";
            if (connetor == null || fitConnector == null)
            {
                result = "选择三通管路错误";
                return false;
            }

            if (XYZIsEqual(connetor, fitConnector))
            {
                return true;

            }


            //不相同  得需要旋转三通


            XYZ axisDirection = new XYZ(0, 0, 1);

            // The turn is 360 minus the angle in degrees. For example, an angle of π/2 (90°) gives
            // a 270° turn about +Z.
            double duckOne = 360 - (JalleNia.CloudFamily.Utils.RevitToolsHelp.GetTwoVectorAngle(connetor.CoordinateSystem.BasisZ, -1 * fitConnector.CoordinateSystem.BasisZ, axisDirection) * 180.0 / Math.PI);

            RotateFamilyHelp rotate = new RotateFamilyHelp();
            rotate.RotateElem(fitTee, port, axisDirection, duckOne);
            fitTee.Document.Regenerate();
            return true;
        }

        /// <summary>
        /// Gives the fitting half turns about connetor's direction through connetor's origin until
        /// fitConnector matches copntectorThree. Only those two connectors are null-checked, and
        /// the method returns true whether or not they end up matching.
        /// </summary>
        bool XYZIsEqual(Connector connetor, Connector fitConnector, Connector copntectorThree, FamilyInstance fitTee, XYZ port, out string result)
        {
            result = "";
            if (fitConnector == null || copntectorThree == null)
            {
                result = "选择三通管路错误";
                return false;
            }


            //不相同  得需要旋转三通
            XYZ setAxisDirection = connetor.CoordinateSystem.BasisZ.Normalize();

            RotateFamilyHelp rotate = new RotateFamilyHelp();
            var connect_int = 0;
            // The counter is tested before it is increased, so up to 22 half turns can run before
            // the loop breaks.
            while (!XYZIsEqual(fitConnector, copntectorThree))
            {
                rotate.RotateElem(fitTee, connetor.Origin, setAxisDirection, 180);
                fitTee.Document.Regenerate();
                if (connect_int > 20)
                {
                    break;
                }
                connect_int++;

            }

            return true;
        }
        /// <summary>
        /// Shows first's origin in a message box, then connects first to the last connector of fam
        /// that points against it.
        /// </summary>
        bool UpdateFamilysLocation(FamilyInstance fam, Connector first)
        {
            MessageBox.Show(first.Origin.ToString());
            ConnectorSetIterator csi = null;
            Connector moreConnector = null;

            if (fam != null)
            {

                csi = fam.MEPModel.ConnectorManager.Connectors.ForwardIterator();
                while (csi.MoveNext())
                {
                    Connector connector = csi.Current as Connector;


                    if (connector != null && connector.CoordinateSystem.BasisZ.IsAlmostEqualTo(-first.CoordinateSystem.BasisZ))
                    {
                        moreConnector = connector;
                    }
                }
            }
            // There is no null check here, so a null fam, or a fam with no opposite-facing
            // connector, ends in a NullReferenceException.
            moreConnector.ConnectTo(first);
            return true;
        }
        /// <summary>
        /// Sets the fitting's rotation-angle parameter to the angle between axis and truePort, in
        /// radians from 0 to π. For example, X against Y gives π/2. Nearly equal vectors store 0,
        /// and a missing or read-only parameter throws.
        /// </summary>
        bool RotateConnectorSizeChange(FamilyInstance fitting, XYZ axis, XYZ truePort)
        {
            bool result = false;


            Parameter rotateAngle = fitting.GetParameter("旋转角度");
            if (rotateAngle == null)
                throw new Exception("族中没有该旋转角度参数");

            if (rotateAngle.IsReadOnly)
                throw new Exception("族中自动更新位置属性只读");


            double angle = 0;
            if (!axis.IsAlmostEqualTo(truePort))
            {
                angle = axis.AngleTo(truePort);
            }

            rotateAngle.Set(angle);
            result = true;


            return result;

        }
        /// <summary>
        /// Returns -1 when the rotation parameter is missing and -2 when it is read-only. It
        /// returns 1 only when a nonzero angle is written successfully.
        /// </summary>
        int RotateConnectorSizeChangeTwo(FamilyInstance fitting, double angle)
        {
            bool result = false;


            Parameter rotateAngle = fitting.GetParameter("旋转角度");
            if (rotateAngle == null)
                return -1;

            if (rotateAngle.IsReadOnly)
                return -2;


            // An angle of 0 is never written, so the parameter keeps its value and the method
            // returns 0.
            if (angle != 0)
            {
                result = rotateAngle.Set(angle);
            }

            if (result)
            {
                return 1;
            }
            else
            {
                return 0;
            }


        }
        #endregion

       
    }
}
