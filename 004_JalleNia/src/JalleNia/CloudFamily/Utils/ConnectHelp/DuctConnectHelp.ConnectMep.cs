/*
 * Connects ducts in a Revit document by pairing them and inserting fittings, or new connecting
 * ducts, between the two ducts of each pair. NewBeatchFitting and NewSomeConnect build a list of
 * PipeExtend wrappers, grouped and sorted in one case and filtered in the other, and pass it to
 * ConnectMep, which walks the list two entries at a time. For each pair the first wrapper returns
 * a numeric position code. By that code the pair is merged, or gets a transition, elbow, tee or
 * cross, or is bridged by one or two new ducts joined with elbows and tees. New ducts are
 * regenerated into the document before they are moved, optionally rotated and fitted, and one
 * shared fittingDucts list is cleared between fitting calls. Get21Point supplies the corner points
 * for the L-shaped fallback, and CompareDuctSize compares the start connector sizes of two ducts.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using JalleNia.CloudFamily.Utils.FamilyHelp;
using JalleNia.CloudFamily.Utils.MepCurveHelp;
using System;
using System.Collections.Generic;
using System.Linq;
using JalleNia.CloudFamily.RevitAPI2016;

namespace JalleNia.CloudFamily.Utils.ConnectHelp
{
    public partial class DuctConnectHelp
    {
        #region 连接操作


        /// <summary>
        /// 连接两个风管
        /// </summary>
        /// <param name="pipings"></param>
        /// <param name="doc"></param>
        /// <returns></returns>
        private bool ConnectMep(IList<PipeExtend<Duct>> pipings, Document doc)
        {
            // Stays false unless the loop runs. It becomes true after every pair whatever the
            // position code was, so a code with no case still yields true.
            bool flag = false;
            IList<PipeExtend<Duct>> cpipings = pipings;
            if (cpipings.Count > 1)
            {
                try
                {
                    // 创建管件
                    IList<Duct> fittingDucts = new List<Duct>();
                    // Walks the list in steps of two, pairing entry 0 with 1, 2 with 3 and so on.
                    // With five entries the pairs are (0,1) and (2,3), and the fifth entry is left
                    // unconnected.
                    for (int i = 0; i + 1 < cpipings.Count; i += 2)
                    {
                        // Fresh wrappers are built from the pair's Duct elements alone. All checks
                        // and fittings below work on these two new wrappers, not on the incoming
                        // ones.
                        PipeExtend<Duct> cpipe = new PipeExtend<Duct>(cpipings[i].Piping);
                        PipeExtend<Duct> pipe = new PipeExtend<Duct>(cpipings[i + 1].Piping);

                        // One fitting input list serves every pair and every case, so it is
                        // emptied at the start of each pair and again between fitting calls inside
                        // a case.
                        fittingDucts.Clear();
                        // Holds the pair in order, first duct then second duct, for the helpers
                        // that take a list: Get20Point, Get21Point and GetReducerPiping.
                        IList<PipeExtend<Duct>> customPipings = new List<PipeExtend<Duct>>();
                        customPipings.Add(cpipe);
                        customPipings.Add(pipe);

                        // Moves each newly drawn duct, always after the document has been
                        // regenerated.
                        RotateFamilyHelp rotateHelp = new RotateFamilyHelp();
                        //判断两段管道的位置关系，10 组合，11 三通在中点，12 三通在一端，13 一主二支 14 四通，20 两干管T型连接，21 两干管L型连接
                        //22 两干管平行 23 主干管和支干管平行 24 两干管平行
                        switch (cpipe.CheckPipingsPosition(pipe.Piping))
                        {
                            // Code 10: ducts of the same shape and equal size are merged with
                            // Combine. A size or shape mismatch gets a transition fitting instead.
                            case 10:
                                {
                                    if ((cpipe.StartConnector.Connector.Shape == pipe.StartConnector.Connector.Shape))
                                    {
                                        bool IsRight = true;
                                        // A duct that exposes the diameter parameter is compared
                                        // by start connector radius; otherwise width and height
                                        // must both match. Only the first duct's parameter is
                                        // checked, and only start connectors are compared, which
                                        // is the same rule CompareDuctSize applies.
                                        if (cpipe.Piping.GetParameter(BuiltInParameter.RBS_CURVE_DIAMETER_PARAM) != null)
                                        {
                                            if (cpipe.StartConnector.Connector.Radius == pipe.StartConnector.Connector.Radius)
                                            {
                                                IsRight = true;
                                            }
                                            else
                                            {
                                                IsRight = false;
                                            }
                                        }
                                        else
                                        {
                                            if (cpipe.StartConnector.Connector.Width == pipe.StartConnector.Connector.Width && cpipe.StartConnector.Connector.Height == pipe.StartConnector.Connector.Height)
                                            {
                                                IsRight = true;
                                            }
                                            else
                                            {
                                                IsRight = false;
                                            }
                                        }
                                        if (IsRight)
                                        {
                                            // Equal shape and equal size: the second duct is
                                            // combined into the first, and no fitting is created.
                                            cpipe.Combine(pipe.Piping);
                                        }
                                        else
                                        {
                                            fittingDucts.Add(cpipe.Piping);
                                            fittingDucts.Add(pipe.Piping);
                                            // The document is regenerated right after the
                                            // transition is created.
                                            NewTransitionFitting(fittingDucts);
                                            doc.Regenerate();
                                        }
                                    }
                                    else
                                    {
                                        // Different connector shapes, such as round against
                                        // rectangular, always get a transition fitting, whatever
                                        // their sizes.
                                        fittingDucts.Add(cpipe.Piping);
                                        fittingDucts.Add(pipe.Piping);
                                        NewTransitionFitting(fittingDucts);
                                        doc.Regenerate();
                                    }

                                    break;
                                }

                            // Code 11: GetAppAndEndPoint gives a start point in cpoints[0] and a
                            // target in cpoints[1]. The duct the target lies strictly inside gets
                            // the tee, and the new branch copies the other duct's type.
                            case 11:
                                {
                                    IList<XYZ> cpoints = cpipe.GetAppAndEndPoint(pipe.Piping);
                                    // Both cpoints[0] and cpoints[1] are read below, so a
                                    // non-empty result is used as two points.
                                    if (cpoints != null && cpoints.Count > 0)
                                    {
                                        Duct newDuct = null;
                                        // The target must lie on the first duct's curve and match
                                        // neither of its end connector origins. Only then is the
                                        // first duct split by a tee.
                                        if (cpipe.IsPointOnPipingCurve(cpoints[1]) && !cpipe.StartConnector.Origin.IsAlmostEqualTo(cpoints[1]) && !cpipe.EndConnector.Origin.IsAlmostEqualTo(cpoints[1]))
                                        {
                                            // The branch copies the second duct's type and runs
                                            // from cpoints[0] to cpoints[1]. Regenerate runs
                                            // before MovePiping so the move acts on the updated
                                            // model.
                                            newDuct = RevitToolsHelp.NewDuct(pipe.Piping, cpoints[0], cpoints[1]);
                                            doc.Regenerate();
                                            rotateHelp.MovePiping(newDuct);

                                            // The rotation test is always asked of the first duct,
                                            // here and in every other branch of this method, even
                                            // when the new duct copies the second duct's type.
                                            if (cpipe.BeRotateDuct(newDuct))
                                            {
                                                // A new wrapper is built so Rotate90 turns the newly
                                                // drawn duct rather than either original duct.
                                                PipeExtend<Duct> cpipe1 = new PipeExtend<Duct>(newDuct);
                                                cpipe1.Rotate90();
                                            }

                                            // An elbow first joins the new branch to the second
                                            // duct.
                                            fittingDucts.Add(newDuct);
                                            fittingDucts.Add(pipe.Piping);
                                            NewElbowFitting(fittingDucts);

                                            // The tee input lists the branch first and then the
                                            // split duct twice.
                                            fittingDucts.Clear();
                                            fittingDucts.Add(newDuct);
                                            fittingDucts.Add(cpipe.Piping);
                                            fittingDucts.Add(cpipe.Piping);
                                            NewTeeFitting(fittingDucts);
                                        }
                                        else if (pipe.IsPointOnPipingCurve(cpoints[1]) && !pipe.StartConnector.Origin.IsAlmostEqualTo(cpoints[1]) && !pipe.EndConnector.Origin.IsAlmostEqualTo(cpoints[1]))
                                        {
                                            // Mirror case: the target lies strictly inside the
                                            // second duct. The branch copies the first duct's
                                            // type, is elbowed to the first duct and tees into the
                                            // second.
                                            newDuct = RevitToolsHelp.NewDuct(cpipe.Piping, cpoints[0], cpoints[1]);
                                            doc.Regenerate();
                                            rotateHelp.MovePiping(newDuct);

                                            if (cpipe.BeRotateDuct(newDuct))
                                            {

                                                PipeExtend<Duct> cpipe1 = new PipeExtend<Duct>(newDuct);
                                                cpipe1.Rotate90();
                                            }

                                            fittingDucts.Add(newDuct);
                                            fittingDucts.Add(cpipe.Piping);
                                            NewElbowFitting(fittingDucts);

                                            fittingDucts.Clear();
                                            fittingDucts.Add(newDuct);
                                            fittingDucts.Add(pipe.Piping);
                                            fittingDucts.Add(pipe.Piping);
                                            NewTeeFitting(fittingDucts);
                                        }
                                        else
                                        {
                                            // The target is inside neither duct, or it sits on an
                                            // end connector. No tee is made; the new duct is
                                            // joined to both existing ducts with plain elbows.
                                            newDuct = RevitToolsHelp.NewDuct(cpipe.Piping, cpoints[0], cpoints[1]);
                                            doc.Regenerate();
                                            rotateHelp.MovePiping(newDuct);

                                            if (cpipe.BeRotateDuct(newDuct))
                                            {

                                                PipeExtend<Duct> cpipe1 = new PipeExtend<Duct>(newDuct);
                                                cpipe1.Rotate90();
                                            }

                                            fittingDucts.Add(newDuct);
                                            fittingDucts.Add(cpipe.Piping);

                                            NewElbowFitting(fittingDucts);

                                            fittingDucts.Clear();
                                            fittingDucts.Add(newDuct);
                                            fittingDucts.Add(pipe.Piping);

                                            NewElbowFitting(fittingDucts);

                                        }
                                    }
                                    else
                                    {
                                        // No point pair was returned. GetAppropriateConnector
                                        // supplies two connectors, and their midpoint seeds a
                                        // bridging duct.
                                        IList<Connector> cconns = cpipe.GetAppropriateConnector(pipe.Piping);
                                        // At least two connectors are needed for the midpoint.
                                        // Otherwise nothing is created for this pair, though flag
                                        // still becomes true.
                                        if (cconns != null && cconns.Count > 1)
                                        {
                                            // Example: connector origins (0,0,0) and (10,4,2) give
                                            // the point (5,2,1). That point is then projected onto
                                            // each duct's line to get the two ends of the bridge.
                                            XYZ point = (cconns[0].Origin + cconns[1].Origin) / 2;


                                            XYZ cpoint = cpipe.GetLineProject(point);
                                            XYZ cpoint1 = pipe.GetLineProject(point);

                                            // The bridge copies the first duct's type and runs
                                            // between the two projections. An elbow at each end
                                            // ties it to the existing ducts, and each elbow is
                                            // followed by a Regenerate.
                                            Duct cDuct = RevitToolsHelp.NewDuct(cpipe.Piping, cpoint, cpoint1);
                                            doc.Regenerate();

                                            rotateHelp.MovePiping(cDuct);
                                            PipeExtend<Duct> cpipe1 = new PipeExtend<Duct>(cDuct);
                                            if (cpipe.BeRotateDuct(cpipe1.Piping))
                                            {

                                                cpipe1.Rotate90();
                                            }
                                            fittingDucts.Add(cpipe.Piping);
                                            fittingDucts.Add(cpipe1.Piping);
                                            NewElbowFitting(fittingDucts);
                                            doc.Regenerate();

                                            fittingDucts.Clear();
                                            fittingDucts.Add(pipe.Piping);
                                            fittingDucts.Add(cpipe1.Piping);
                                            NewElbowFitting(fittingDucts);
                                            doc.Regenerate();
                                        }
                                    }

                                    break;
                                }
                            // Code 12: a single elbow is created directly between the two ducts,
                            // with no new duct.
                            case 12:
                                {
                                    fittingDucts.Add(cpipe.Piping);
                                    fittingDucts.Add(pipe.Piping);
                                    NewElbowFitting(fittingDucts);
                                    break;
                                }
                            // Code 13: GetReducerDuct may return a third duct, which is appended
                            // as the tee's third member. Without it, the tee is created from the
                            // two ducts only.
                            case 13:
                                {
                                    fittingDucts.Add(cpipe.Piping);
                                    fittingDucts.Add(pipe.Piping);
                                    var teeDuct = GetReducerDuct(fittingDucts);
                                    if (teeDuct != null)
                                    {
                                        fittingDucts.Add(teeDuct);
                                    }
                                    NewTeeFitting(fittingDucts);

                                    break;
                                }
                            // Code 14: each duct is listed twice, the first duct then the second,
                            // as the cross input.
                            case 14:
                                {
                                    fittingDucts.Add(cpipe.Piping);
                                    fittingDucts.Add(cpipe.Piping);
                                    fittingDucts.Add(pipe.Piping);
                                    fittingDucts.Add(pipe.Piping);
                                    NewCrossFitting(fittingDucts);
                                    break;
                                }

                            //------------------------两干管连接
                            case 20:
                                {
                                    // Code 20: Get20Point supplies the branch start and end.
                                    // Unlike code 11, the end only has to lie on the first duct's
                                    // curve; it is not checked against that duct's end connectors.
                                    IList<XYZ> cpoints = Get20Point(customPipings);
                                    if (cpoints != null && cpoints.Count > 0)
                                    {
                                        Duct newDuct = null;
                                        if (cpipe.IsPointOnPipingCurve(cpoints[1]))
                                        {
                                            // Target on the first duct: the branch copies the
                                            // second duct's type, is elbowed to the second duct
                                            // and tees into the first.
                                            newDuct = RevitToolsHelp.NewDuct(pipe.Piping, cpoints[0], cpoints[1]);
                                            doc.Regenerate();
                                            rotateHelp.MovePiping(newDuct);
                                            PipeExtend<Duct> cpipe1 = new PipeExtend<Duct>(newDuct);

                                            if (cpipe.BeRotateDuct(cpipe1.Piping))
                                            {
                                                cpipe1.Rotate90();
                                            }
                                            fittingDucts.Add(cpipe1.Piping);
                                            fittingDucts.Add(pipe.Piping);
                                            NewElbowFitting(fittingDucts);

                                            fittingDucts.Clear();
                                            fittingDucts.Add(cpipe1.Piping);
                                            fittingDucts.Add(cpipe.Piping);
                                            fittingDucts.Add(cpipe.Piping);
                                            NewTeeFitting(fittingDucts);
                                        }
                                        else
                                        {
                                            // Otherwise the branch copies the first duct's type,
                                            // is elbowed to the first duct and tees into the
                                            // second.
                                            newDuct = RevitToolsHelp.NewDuct(cpipe.Piping, cpoints[0], cpoints[1]);
                                            doc.Regenerate();
                                            rotateHelp.MovePiping(newDuct);
                                            PipeExtend<Duct> cpipe1 = new PipeExtend<Duct>(newDuct);

                                            if (cpipe.BeRotateDuct(cpipe1.Piping))
                                            {
                                                cpipe1.Rotate90();
                                            }
                                            fittingDucts.Add(cpipe1.Piping);
                                            fittingDucts.Add(cpipe.Piping);
                                            NewElbowFitting(fittingDucts);

                                            fittingDucts.Clear();
                                            fittingDucts.Add(cpipe1.Piping);
                                            fittingDucts.Add(pipe.Piping);
                                            fittingDucts.Add(pipe.Piping);
                                            NewTeeFitting(fittingDucts);
                                        }
                                    }
                                    else
                                    {
                                        // With no points returned, this is the same midpoint
                                        // bridge as in code 11, with an elbow at each end.
                                        IList<Connector> cconns = cpipe.GetAppropriateConnector(pipe.Piping);
                                        if (cconns != null && cconns.Count > 1)
                                        {
                                            XYZ point = (cconns[0].Origin + cconns[1].Origin) / 2;

                                            XYZ cpoint = cpipe.GetLineProject(point);
                                            XYZ cpoint1 = pipe.GetLineProject(point);

                                            Duct cDuct = RevitToolsHelp.NewDuct(cpipe.Piping, cpoint, cpoint1);
                                            doc.Regenerate();

                                            rotateHelp.MovePiping(cDuct);
                                            PipeExtend<Duct> cpipe1 = new PipeExtend<Duct>(cDuct);
                                            if (cpipe.BeRotateDuct(cpipe1.Piping))
                                            {

                                                cpipe1.Rotate90();
                                            }
                                            fittingDucts.Add(cpipe.Piping);
                                            fittingDucts.Add(cpipe1.Piping);
                                            NewElbowFitting(fittingDucts);
                                            doc.Regenerate();

                                            fittingDucts.Clear();
                                            fittingDucts.Add(pipe.Piping);
                                            fittingDucts.Add(cpipe1.Piping);
                                            NewElbowFitting(fittingDucts);
                                            doc.Regenerate();
                                        }
                                    }

                                    break;
                                }
                            case 21:
                                {
                                    // Code 21: two new ducts form the corner. One runs level at
                                    // the height of points[0]; the other runs vertically at the
                                    // plan position of points[1].
                                    IList<XYZ> points = cpipe.GetAppAndEndPoint(pipe.Piping);
                                    if (points != null && points.Count > 0)
                                    {
                                        // Example: points[0] = (0,0,3) and points[1] = (5,5,0)
                                        // give midPoint (5,5,3). newDuct then runs level from
                                        // (0,0,3) to (5,5,3), and newDuct1 rises from (5,5,0) to
                                        // (5,5,3).
                                        XYZ midPoint = new XYZ(points[1].X, points[1].Y, points[0].Z);
                                        // When points[1] lies on the first duct, both legs copy
                                        // the second duct's type. The chain is: second duct,
                                        // elbow, newDuct, elbow, newDuct1, then a tee into the
                                        // first duct.
                                        if (cpipe.IsPointOnPipingCurve(points[1]))
                                        {
                                            Duct newDuct = RevitToolsHelp.NewDuct(pipe.Piping, points[0], midPoint);
                                            // Both legs are created before one shared Regenerate.
                                            // Each leg is then moved and rotation-checked on its
                                            // own.
                                            Duct newDuct1 = RevitToolsHelp.NewDuct(pipe.Piping, points[1], midPoint);
                                            doc.Regenerate();
                                            rotateHelp.MovePiping(newDuct);
                                            rotateHelp.MovePiping(newDuct1);

                                            if (cpipe.BeRotateDuct(newDuct))
                                            {
                                                PipeExtend<Duct> cpipe11 = new PipeExtend<Duct>(newDuct);
                                                cpipe11.Rotate90();
                                            }
                                            if (cpipe.BeRotateDuct(newDuct1))
                                            {
                                                PipeExtend<Duct> cpipe11 = new PipeExtend<Duct>(newDuct1);
                                                cpipe11.Rotate90();
                                            }
                                            fittingDucts.Add(pipe.Piping);
                                            fittingDucts.Add(newDuct);
                                            NewElbowFitting(fittingDucts);
                                            // Each elbow is followed by a Regenerate before the
                                            // list is cleared and reused.
                                            doc.Regenerate();
                                            fittingDucts.Clear();
                                            fittingDucts.Add(newDuct);
                                            fittingDucts.Add(newDuct1);
                                            NewElbowFitting(fittingDucts);
                                            doc.Regenerate();
                                            fittingDucts.Clear();
                                            fittingDucts.Add(cpipe.Piping);
                                            fittingDucts.Add(cpipe.Piping);
                                            fittingDucts.Add(newDuct1);
                                            NewTeeFitting(fittingDucts);
                                        }
                                        else
                                        {
                                            // Otherwise both legs copy the first duct's type. The
                                            // chain runs: first duct, elbow, newDuct, elbow,
                                            // newDuct1, then a tee into the second duct.
                                            Duct newDuct = RevitToolsHelp.NewDuct(cpipe.Piping, points[0], midPoint);
                                            Duct newDuct1 = RevitToolsHelp.NewDuct(cpipe.Piping, points[1], midPoint);
                                            doc.Regenerate();
                                            rotateHelp.MovePiping(newDuct);
                                            rotateHelp.MovePiping(newDuct1);
                                            if (cpipe.BeRotateDuct(newDuct))
                                            {
                                                PipeExtend<Duct> cpipe11 = new PipeExtend<Duct>(newDuct);
                                                cpipe11.Rotate90();
                                            }
                                            if (cpipe.BeRotateDuct(newDuct1))
                                            {
                                                PipeExtend<Duct> cpipe11 = new PipeExtend<Duct>(newDuct1);
                                                cpipe11.Rotate90();
                                            }
                                            fittingDucts.Add(cpipe.Piping);
                                            fittingDucts.Add(newDuct);
                                            NewElbowFitting(fittingDucts);
                                            doc.Regenerate();
                                            fittingDucts.Clear();
                                            fittingDucts.Add(newDuct);
                                            fittingDucts.Add(newDuct1);
                                            NewElbowFitting(fittingDucts);
                                            doc.Regenerate();
                                            fittingDucts.Clear();
                                            fittingDucts.Add(pipe.Piping);
                                            fittingDucts.Add(pipe.Piping);
                                            fittingDucts.Add(newDuct1);
                                            NewTeeFitting(fittingDucts);
                                        }

                                    }
                                    else
                                    {
                                        // No points were returned. Get21Point then gives the
                                        // projections onto each duct plus a corner that takes X
                                        // and Y from the second projection and Z from the first.
                                        IList<XYZ> linePoints = Get21Point(customPipings);
                                        if (linePoints != null && linePoints.Count > 0)
                                        {
                                            // firstDuct runs from the projection on the first duct
                                            // to the corner.
                                            Duct firstDuct = RevitToolsHelp.NewDuct(cpipe.Piping, linePoints[0], linePoints[2]);
                                            // If the second projection is within 1 internal unit
                                            // (Revit's internal length unit is the foot) of the
                                            // corner, no second leg is drawn. The first duct is
                                            // elbowed to firstDuct and firstDuct to the second
                                            // duct. break leaves only the switch, so flag is still
                                            // set for this pair.
                                            if (linePoints[1].DistanceTo(linePoints[2]) < 1)
                                            {
                                                fittingDucts.Add(cpipe.Piping);
                                                fittingDucts.Add(firstDuct);
                                                NewElbowFitting(fittingDucts);
                                                doc.Regenerate();
                                                fittingDucts.Clear();
                                                fittingDucts.Add(firstDuct);
                                                fittingDucts.Add(pipe.Piping);
                                                NewElbowFitting(fittingDucts);
                                                doc.Regenerate();
                                                break;
                                            }
                                            // secondDuct closes the L from the second projection
                                            // to the corner. Both legs are regenerated, moved and
                                            // optionally rotated before any elbow is made.
                                            Duct secondDuct = RevitToolsHelp.NewDuct(cpipe.Piping, linePoints[1], linePoints[2]);
                                            doc.Regenerate();
                                            rotateHelp.MovePiping(firstDuct);
                                            rotateHelp.MovePiping(secondDuct);
                                            if (cpipe.BeRotateDuct(firstDuct))
                                            {
                                                PipeExtend<Duct> cpipe11 = new PipeExtend<Duct>(firstDuct);
                                                cpipe11.Rotate90();
                                            }
                                            if (cpipe.BeRotateDuct(secondDuct))
                                            {
                                                PipeExtend<Duct> cpipe11 = new PipeExtend<Duct>(secondDuct);
                                                cpipe11.Rotate90();
                                            }
                                            // If linePoints[0] lies on the first duct's line,
                                            // firstDuct is attached to the first duct and
                                            // secondDuct to the second. Otherwise these
                                            // attachments swap. The middle elbow joins the two
                                            // legs in either case.
                                            if (cpipe.IsPointOnPipingLine(linePoints[0]))
                                            {
                                                fittingDucts.Add(cpipe.Piping);
                                                fittingDucts.Add(firstDuct);
                                                NewElbowFitting(fittingDucts);
                                                doc.Regenerate();
                                                fittingDucts.Clear();
                                                fittingDucts.Add(firstDuct);
                                                fittingDucts.Add(secondDuct);
                                                NewElbowFitting(fittingDucts);
                                                doc.Regenerate();
                                                fittingDucts.Clear();
                                                fittingDucts.Add(secondDuct);
                                                fittingDucts.Add(pipe.Piping);
                                                NewElbowFitting(fittingDucts);
                                                doc.Regenerate();
                                            }
                                            else
                                            {
                                                fittingDucts.Add(cpipe.Piping);
                                                fittingDucts.Add(secondDuct);
                                                NewElbowFitting(fittingDucts);
                                                doc.Regenerate();
                                                fittingDucts.Clear();
                                                fittingDucts.Add(firstDuct);
                                                fittingDucts.Add(secondDuct);
                                                NewElbowFitting(fittingDucts);
                                                doc.Regenerate();
                                                fittingDucts.Clear();
                                                fittingDucts.Add(firstDuct);
                                                fittingDucts.Add(pipe.Piping);
                                                NewElbowFitting(fittingDucts);
                                                doc.Regenerate();
                                            }
                                        }
                                    }

                                    break;

                                }
                            case 22:
                                {
                                    // Code 22: GetReducerPiping builds new ducts for the pair, and
                                    // both newPipings[0] and newPipings[1] are read. The first
                                    // entry is elbowed to the first duct and the second entry to
                                    // the second duct.
                                    IList<PipeExtend<Duct>> newPipings = GetReducerPiping(customPipings, doc);
                                    fittingDucts.Add(cpipe.Piping);
                                    fittingDucts.Add(newPipings[0].Piping);
                                    NewElbowFitting(fittingDucts);

                                    fittingDucts.Clear();
                                    fittingDucts.Add(pipe.Piping);
                                    fittingDucts.Add(newPipings[1].Piping);
                                    NewElbowFitting(fittingDucts);
                                    break;
                                }
                            case 23:
                                {
                                    // Code 23: if either end of newPipings[0] lies on the first
                                    // duct's curve, the first duct is teed to newPipings[0] and
                                    // the second duct is elbowed to newPipings[1]. Otherwise the
                                    // first duct gets the elbow and the second duct the tee.
                                    IList<PipeExtend<Duct>> newPipings = GetReducerPiping(customPipings, doc);
                                    if (cpipe.IsPointOnPipingCurve(newPipings[0].StartConnector.Origin) || cpipe.IsPointOnPipingCurve(newPipings[0].EndConnector.Origin))
                                    {
                                        fittingDucts.Add(cpipe.Piping);
                                        fittingDucts.Add(cpipe.Piping);
                                        fittingDucts.Add(newPipings[0].Piping);
                                        NewTeeFitting(fittingDucts);
                                        fittingDucts.Clear();
                                        fittingDucts.Add(pipe.Piping);
                                        fittingDucts.Add(newPipings[1].Piping);
                                        NewElbowFitting(fittingDucts);
                                    }
                                    else
                                    {
                                        fittingDucts.Add(cpipe.Piping);
                                        fittingDucts.Add(newPipings[0].Piping);
                                        NewElbowFitting(fittingDucts);
                                        fittingDucts.Clear();
                                        fittingDucts.Add(pipe.Piping);
                                        fittingDucts.Add(pipe.Piping);
                                        fittingDucts.Add(newPipings[1].Piping);
                                        NewTeeFitting(fittingDucts);
                                    }
                                    break;
                                }
                            case 24:
                                {
                                    // Code 24: both original ducts are teed, the first to
                                    // newPipings[0] and the second to newPipings[1].
                                    IList<PipeExtend<Duct>> newPipings = GetReducerPiping(customPipings, doc);
                                    fittingDucts.Add(cpipe.Piping);
                                    fittingDucts.Add(cpipe.Piping);
                                    fittingDucts.Add(newPipings[0].Piping);
                                    NewTeeFitting(fittingDucts);
                                    fittingDucts.Clear();
                                    fittingDucts.Add(pipe.Piping);
                                    fittingDucts.Add(pipe.Piping);
                                    fittingDucts.Add(newPipings[1].Piping);
                                    NewTeeFitting(fittingDucts);
                                    break;
                                }

                        }

                        // Reached for every pair, including codes with no case. The result
                        // therefore reports that pairs were walked, not that fittings were made.
                        flag = true;
                    }

                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
            else
            {
                // Fewer than two wrappers throws rather than returning false.
                throw new Exception("至少需要两个管道");

            }


            // True once at least one pair has been walked; failures surface as exceptions.
            return flag;
        }
        /// <summary>
        /// 拉伸连接
        /// </summary>
        /// <param name="ducts"></param>
        /// <returns></returns>
        public bool NewBeatchFitting(IList<Duct> ducts)
        {
            // Groups the ducts, sorts each group with GroupPipe and connects the concatenated
            // sorted list pair by pair through ConnectMep. The catch sets flag to false but
            // rethrows, so any failure reaches the caller as an exception.
            bool flag = false;
            try
            {
                // A null list and a list with a single duct both raise ArgumentNullException.
                if (ducts == null || ducts.Count < 2)
                {
                    throw new ArgumentNullException("ducts", "pipes can not null");
                }
                // Every fitting is created in the first duct's document.
                Document doc = ducts[0].Document;
                List<PipeExtend<Duct>> cpipings = new List<PipeExtend<Duct>>();
                // Ducts are grouped by their duct type's family name. The conditional's constant
                // true means Name is never used as the key.
                var groups = ducts.GroupBy(s => true ? s.DuctType.FamilyName : s.Name).ToList();
                foreach (var item in groups)
                {
                    // Each group is sorted on its own, and its sortedPipes are appended in group
                    // order. ConnectMep then pairs neighbours in that concatenated sequence.
                    GroupPipe<Duct> group = new GroupPipe<Duct>(item.ToList());
                    group.Execute();
                    cpipings.AddRange(group.sortedPipes);
                }

                // ConnectMep throws when the sorted list has fewer than two entries.
                flag = ConnectMep(cpipings, doc);
            }
            catch (Exception ex)
            {
                flag = false;
                throw ex;
            }
            return flag;
        }

        /// <summary>
        /// 任意连接
        /// </summary>
        /// <returns></returns>
        public bool NewSomeConnect(IList<Duct> ducts)
        {
            // Starts true, so if FilterPipings yields fewer than two wrappers the method returns
            // true without connecting anything.
            bool flag = true;
            try
            {
                // A null list or fewer than two ducts throws here, before any filtering.
                if (ducts == null || ducts.Count < 2)
                {
                    throw new Exception("至少需要两个风管");

                }
                Document doc = ducts[0].Document;
                IList<PipeExtend<Duct>> cpipings = new List<PipeExtend<Duct>>();

                // 分类更加清晰
                cpipings = FilterPipings(ducts);
                // FilterPipings decides which ducts are connected and in what order; ConnectMep
                // then pairs them two by two.
                if (cpipings != null && cpipings.Count > 1)
                {
                    flag = ConnectMep(cpipings, doc);
                }

            }
            catch (Exception ex)
            {
                flag = false;
                throw ex;

            }
            return flag;
        }
        #endregion

        //---------------------两干管连接
        /// <summary>
        /// 获取两干管L型的数据
        /// </summary>
        /// <param name="pipings"></param>
        /// <returns></returns>
        private IList<XYZ> Get21Point(IList<PipeExtend<Duct>> pipings)
        {
            // Returns an empty list, not null, when no reference point is found. The code 21
            // fallback in ConnectMep checks Count before indexing.
            IList<XYZ> l_points = new List<XYZ>();
            List<PipeExtend<Duct>> customPipings = pipings.ToList();
            // Only the first two wrappers are used, and GetAppropriateConnector picks the
            // connector pair between them.
            IList<Connector> cconns = customPipings[0].GetAppropriateConnector(customPipings[1].Piping);
            XYZ pnt = null;
            if (cconns != null && cconns.Count > 1)
            {
                // Choice of reference point: with both connectors free it is their midpoint. If
                // the first connector is already connected, the origin of the first duct's
                // connector returned by GetDistanceConnector for that origin is used instead, and
                // the same applies to the second. When both are connected, the first duct's branch
                // is taken.
                if (!cconns[0].IsConnected && !cconns[1].IsConnected)
                {
                    // Example: free connectors at (2,0,0) and (2,6,4) give (2,3,2).
                    pnt = (cconns[0].Origin + cconns[1].Origin) / 2;
                }
                else if (cconns[0].IsConnected)
                {
                    pnt = customPipings[0].GetDistanceConnector(cconns[0].Origin).Origin;

                }
                else if (cconns[1].IsConnected)
                {
                    pnt = customPipings[1].GetDistanceConnector(cconns[1].Origin).Origin;

                }

            }
            if (pnt != null)
            {
                // The reference point is projected onto each duct with GetProject. The corner
                // takes X and Y from the second projection and Z from the first, so the first leg
                // is level and the second is vertical.
                XYZ lincpnt = customPipings[0].GetProject(pnt);
                XYZ lincpnt1 = customPipings[1].GetProject(pnt);
                // Example: lincpnt (4,0,3) and lincpnt1 (10,6,0) give midPnt (10,6,3).
                XYZ midPnt = new XYZ(lincpnt1.X, lincpnt1.Y, lincpnt.Z);
                l_points.Add(lincpnt);
                l_points.Add(lincpnt1);
                l_points.Add(midPnt);
            }
            return l_points;
        }

        /// <summary>
        /// 判断管道的大小是否一样
        /// </summary>
        /// <param name="pipe"></param>
        /// <param name="cpipe"></param>
        /// <returns></returns>
        private bool CompareDuctSize(PipeExtend<Duct> pipe, PipeExtend<Duct> cpipe)
        {
            // Returns true when the two ducts' start connectors match in size. Radius is compared
            // when cpipe exposes the diameter parameter; otherwise both width and height are
            // compared. The comparison is exact equality of the connector values, and end
            // connectors are not checked.
            bool isCompare = false;
            if (cpipe.Piping.GetParameter(BuiltInParameter.RBS_CURVE_DIAMETER_PARAM) != null)
            {
                if (cpipe.StartConnector.Connector.Radius == pipe.StartConnector.Connector.Radius)
                {
                    isCompare = true;
                }
                else
                {
                    isCompare = false;
                }
            }
            else
            {
                if (cpipe.StartConnector.Connector.Width == pipe.StartConnector.Connector.Width && cpipe.StartConnector.Connector.Height == pipe.StartConnector.Connector.Height)
                {
                    isCompare = true;
                }
                else
                {
                    isCompare = false;
                }
            }
            return isCompare;
        }
    }
}
