/*
 * Places a cross-shaped duct fitting where two parallel start ducts (or one start duct that gets
 * split) meet two branch ducts, then joins all four ducts to it. NewCrossFittingY checks the
 * picked ducts and their geometry, finds the foot point on the start line, creates and rotates the
 * fitting there, and joins each outlet either directly or through a transition built on a
 * temporary short duct (CreateCloseDuct, GetSameConnector). AllConnectorSame and CompareConnector
 * decide whether two connectors match in shape and size, and GetFamilySymbol finds or loads a
 * symbol by name. All document changes run in one SubTransaction that is committed only on success
 * and otherwise rolled back in finally. Validation failures set connMSG and return null.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using JalleNia.CloudFamily.Utils;
using JalleNia.CloudFamily.Utils.FamilyHelp;
using JalleNia.CloudFamily.Utils.MepCurveHelp;
using System;
using System.Collections.Generic;
using Autodesk.Revit.Attributes;
using System.Linq;
using System.Runtime.CompilerServices;

namespace JalleNia.CloudFamily.Utils.ConnectHelp
{
    public partial class DuctConnectHelp
    {
        /// <summary>
        /// Expects exactly four ducts in the order start1, start2, branch1, branch2, with xyzs
        /// holding the picked point for each one index for index. It returns the placed fitting.
        /// When a check fails it returns null and sets connMSG. An empty fittingName skips the
        /// fitting and hands the ducts to NewSomeConnect instead.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public FamilyInstance NewCrossFittingY(IList<Duct> ducts, IList<XYZ> xyzs, String fittingName, ref string connMSG)
        {
            // Returned on many failure paths and never assigned a fitting, so those paths always
            // return null.
            FamilyInstance returnInstance = null;
            // Stays null until the split or the fitting placement needs it. The null test in
            // finally uses this to decide whether anything must be rolled back.
            SubTransaction subTran = null;

            FamilyInstance Instance = null;
            Document docee = null;

            try
            {
                // The index accesses below rely on exactly four ducts, so any other count is
                // rejected before xyzs is read.
                if (ducts.Count != 4)
                {
                    connMSG = WELROREN.JM.MessageUtil.Message(21234);
                    return returnInstance;
                }
                docee = ducts[0].Document;
                // Each wrapper pairs a duct with its picked point from xyzs, at the same index.
                PipeExtend<Duct> pipeExtend_Start1 = new PipeExtend<Duct>(ducts[0], xyzs[0]);

                PipeExtend<Duct> pipeExtend_Start2 = new PipeExtend<Duct>(ducts[1], xyzs[1]);

                PipeExtend<Duct> pipeExtend_End1 = new PipeExtend<Duct>(ducts[2], xyzs[2]);

                PipeExtend<Duct> pipeExtend_End2 = new PipeExtend<Duct>(ducts[3], xyzs[3]);

                PipeExtend<Duct> pipeExtend_End1_New = null;

                {
                    // Rejects one duct picked for all four roles.
                    if (pipeExtend_Start1.Piping.Id.Equals(pipeExtend_Start2.Piping.Id) &&
                        pipeExtend_Start1.Piping.Id.Equals(pipeExtend_End1.Piping.Id) &&
                        pipeExtend_Start1.Piping.Id.Equals(pipeExtend_End2.Piping.Id))
                    {
                        connMSG = WELROREN.JM.MessageUtil.Message(17528);
                        return Instance;
                    }

                    // A start duct may not also serve as a branch duct. The two start picks may
                    // share one duct, which is handled by the split further down.
                    if (pipeExtend_Start1.Piping.Id.Equals(pipeExtend_End1.Piping.Id) ||
                        pipeExtend_Start1.Piping.Id.Equals(pipeExtend_End2.Piping.Id))
                    {
                        connMSG = WELROREN.JM.MessageUtil.Message(21274);
                        return Instance;
                    }

                    // Same rule for the second start pick.
                    if (pipeExtend_Start2.Piping.Id.Equals(pipeExtend_End1.Piping.Id) ||
                        pipeExtend_Start2.Piping.Id.Equals(pipeExtend_End2.Piping.Id))
                    {
                        connMSG = WELROREN.JM.MessageUtil.Message(21324);
                        return Instance;
                    }
                }

                {
                    XYZ p1 = pipeExtend_Start1.StartConnector.Origin;
                    XYZ p2 = pipeExtend_Start1.EndConnector.Origin;
                    LineExtend lineExtend_S1 = new LineExtend(p1, p2);

                    XYZ p1_1 = pipeExtend_Start2.StartConnector.Origin;
                    XYZ p2_1 = pipeExtend_Start2.EndConnector.Origin;
                    LineExtend lineExtend_S2 = new LineExtend(p1_1, p2_1);

                    XYZ p1_2 = pipeExtend_End1.StartConnector.Origin;
                    XYZ p2_2 = pipeExtend_End1.EndConnector.Origin;
                    LineExtend lineExtend_E1 = new LineExtend(p1_2, p2_2);

                    XYZ p1_3 = pipeExtend_End2.StartConnector.Origin;
                    XYZ p2_3 = pipeExtend_End2.EndConnector.Origin;
                    LineExtend lineExtend_E2 = new LineExtend(p1_3, p2_3);
                    //校验线是不是平行
                    if (!lineExtend_S1.IsParallel(lineExtend_S2.Line, 0.0001))
                    {
                        // Start ducts that are not parallel within 0.0001 are rejected here,
                        // before any change is made to the document.
                        connMSG = WELROREN.JM.MessageUtil.Message(21374);
                        return returnInstance;
                    }
                    //得到垂足
                    XYZ dLineP_S = RevitToolsHelp.GetDLineP(p1_2, p2_2, p1, p2);
                    // dLineP_S must later lie on the start duct and becomes the fitting's
                    // insertion point. dLineP_E is the matching point for the first branch line.
                    // The two calls differ only in which pair of points comes first.
                    XYZ dLineP_E = RevitToolsHelp.GetDLineP(p1, p2, p1_2, p2_2);

                    bool isPointOnLine_S = lineExtend_S1.IsPointOnLine(dLineP_S);
                    bool isPointOnLine_E = lineExtend_E1.IsPointOnLine(dLineP_E);

                    if (dLineP_S == null || dLineP_E == null)
                    {
                        // A null foot point from either call aborts with a message.
                        connMSG = WELROREN.JM.MessageUtil.Message(21592);
                        return returnInstance;
                    }
                    Connector connectorS1, connectorS2, connectorE1, connectorE2;
                    double sAngle, eAngle;
                    string fittingNameDelete;


                    int resultInt = 0;
                    string resultShow = "";
                    ConnectDuctManage connectDuctManage;


                    FamilySymbol fs;

                    ConnectHelper connectHelper;

                    RotateFamilyHelp rotateFamilyHelp;
                    // The same duct was picked twice as start. It is split at the foot point so
                    // that each start pick gets its own half, which requires the foot point to lie
                    // on that duct.
                    if (pipeExtend_Start1.Piping.UniqueId == pipeExtend_Start2.Piping.UniqueId)
                    {
                        if (!isPointOnLine_S)
                        {
                            connMSG = WELROREN.JM.MessageUtil.Message(20112);
                            return returnInstance;
                        }
                        IList<Duct> separateElements = new List<Duct>();
                        // The split is made inside the sub-transaction so a later rejection undoes it.
                        subTran = new SubTransaction(docee);
                        subTran.Start();
                        // Separate returns the two halves, and the code reads them as index 0 and
                        // index 1.
                        separateElements = pipeExtend_Start2.Separate(dLineP_S);
                        // v1 and v2 each add a pick's distances to both ends of half 1, and the
                        // smaller sum marks the pick lying on that half. Example: half 1 runs from
                        // (0,0,0) to (10,0,0), xyzs[1] is at (4,0,0) and xyzs[0] is at (-5,0,0).
                        // Then v2 = 4 + 6 = 10 and v1 = 5 + 15 = 20, so Start2 gets half 1. On a
                        // tie, Start1 gets half 1.
                        double v1 = xyzs[0].DistanceTo(RevitToolsHelp.GetElementCurve(separateElements[1], 0)) + xyzs[0].DistanceTo(RevitToolsHelp.GetElementCurve(separateElements[1], 1));
                        double v2 = xyzs[1].DistanceTo(RevitToolsHelp.GetElementCurve(separateElements[1], 0)) + xyzs[1].DistanceTo(RevitToolsHelp.GetElementCurve(separateElements[1], 1));
                        if (v1 > v2)
                        {
                            pipeExtend_Start2 = new PipeExtend<Duct>(separateElements[1], pipeExtend_Start1.GlobalPoint);
                            pipeExtend_Start1 = new PipeExtend<Duct>(separateElements[0], pipeExtend_Start1.GlobalPoint);
                        }
                        else
                        {
                            pipeExtend_Start2 = new PipeExtend<Duct>(separateElements[0], pipeExtend_Start1.GlobalPoint);
                            pipeExtend_Start1 = new PipeExtend<Duct>(separateElements[1], pipeExtend_Start1.GlobalPoint);
                        }

                        // Regenerate so the halves' connectors are current before
                        // GetCloseConnector reads them.
                        docee.Regenerate();
                    }
                    else
                    {
                        // Distinct start ducts are rewrapped with their own GlobalPoint.
                        pipeExtend_Start2 = new PipeExtend<Duct>(pipeExtend_Start2.Piping, pipeExtend_Start2.GlobalPoint);
                    }

                    if (pipeExtend_End1.Piping.UniqueId == pipeExtend_End2.Piping.UniqueId)
                    {
                        // Both branch picks on one duct are refused; unlike the start pair, no
                        // split is attempted.
                        connMSG = WELROREN.JM.MessageUtil.Message(21714);
                        return returnInstance;
                    }
                    else
                    {
                        // The second branch duct is carried forward as pipeExtend_End1_New, which
                        // takes the place of pipeExtend_End2 in all later steps.
                        pipeExtend_End1_New = new PipeExtend<Duct>(pipeExtend_End2.Piping, pipeExtend_End2.GlobalPoint);
                    }

                    // All four connectors are the duct ends nearest the start foot point, which is
                    // where the fitting will sit.
                    connectorS1 = pipeExtend_Start1.GetCloseConnector(dLineP_S, false);
                    connectorS2 = pipeExtend_Start2.GetCloseConnector(dLineP_S, false);
                    connectorE1 = pipeExtend_End1.GetCloseConnector(dLineP_S, false);
                    connectorE2 = pipeExtend_End1_New.GetCloseConnector(dLineP_S, false);
                    //检验朝向
                    if (!connectorS1.CoordinateSystem.BasisZ.IsAlmostEqualTo(-1 * connectorS2.CoordinateSystem.BasisZ, 0.0005))
                    {
                        // The two start ends must have opposite directions within 0.0005, as the
                        // two sides of one gap do.
                        connMSG = WELROREN.JM.MessageUtil.Message(21636);
                        return returnInstance;
                    }

                    // Angles in radians, from AngleTo in the range 0 to π, between start1's end
                    // direction and each branch end's direction.
                    sAngle = connectorS1.CoordinateSystem.BasisZ.AngleTo(connectorE1.CoordinateSystem.BasisZ);
                    eAngle = connectorS1.CoordinateSystem.BasisZ.AngleTo(connectorE2.CoordinateSystem.BasisZ);

                    //同向错误
                    if (sAngle < Math.PI / 2 || sAngle > Math.PI)
                    {
                        // Only angles from π/2 to π pass, so each branch must make at least 90
                        // degrees with start1's end. The later turn of π minus this angle
                        // therefore lies between 0 and π/2.
                        connMSG = WELROREN.JM.MessageUtil.Message(21766);
                        return returnInstance;
                    }

                    if (eAngle < Math.PI / 2 || eAngle > Math.PI)
                    {
                        connMSG = WELROREN.JM.MessageUtil.Message(21828);
                        return returnInstance;
                    }

                    if (fittingName == "")
                    {
                        // With an empty name no cross is placed. The four ducts go to
                        // NewSomeConnect as start1, start2, branch1, branch2. The method then
                        // returns null with connMSG untouched, and finally rolls back a split if
                        // one was made.
                        IList<Duct> separateElements = new List<Duct>();
                        separateElements.Add(pipeExtend_Start1.Piping);
                        separateElements.Add(pipeExtend_Start2.Piping);
                        separateElements.Add(pipeExtend_End1.Piping);
                        separateElements.Add(pipeExtend_End1_New.Piping);

                        NewSomeConnect(separateElements);

                        return null;
                    }

                    fittingNameDelete = fittingName;

                    // A result of -1 from CheckDuctsRelation for start1 and branch1 rejects the
                    // pair before any family lookup.
                    resultInt = pipeExtend_Start1.CheckDuctsRelation(pipeExtend_Start1.Piping, pipeExtend_End1.Piping);
                    if (resultInt == -1)
                    {
                        connMSG = WELROREN.JM.MessageUtil.Message(20210);
                        return Instance;
                    }

                    resultShow = "";
                    connectDuctManage = new ConnectDuctManage();
                    // resultShow carries the lookup's own message, which takes precedence over the
                    // generic one when fs is null.
                    fs = connectDuctManage.GetFamilySymbol(fittingNameDelete, docee, ref resultShow);
                    if (fs == null)
                    {
                        if (!string.IsNullOrEmpty(resultShow))
                        {
                            connMSG = resultShow;
                            return Instance;
                        }
                        connMSG = WELROREN.JM.MessageUtil.Message(17990);
                        return Instance;
                    }

                    connectHelper = new ConnectHelper();

                    // Reuses the sub-transaction opened for the split, so a single commit or
                    // rollback covers both.
                    if (subTran == null)
                    {
                        subTran = new SubTransaction(docee);
                        subTran.Start();
                    }
                    rotateFamilyHelp = new RotateFamilyHelp();
                    // A symbol must be active before NewFamilyInstance can place it.
                    if (!fs.IsActive)
                    {
                        fs.Activate();
                    }

                    // Level nearest the foot point, found starting from the active view's level.
                    Level level = RevitToolsHelp.GetLevelClose(docee.ActiveView.GenLevel, dLineP_S, docee);
                    // Placed at the start foot point without orientation; the rotations that
                    // follow align it.
                    Instance = docee.Create.NewFamilyInstance(dLineP_S, fs, level, Autodesk.Revit.DB.Structure.StructuralType.NonStructural);
                    // Regenerate so the new instance's connectors have positions before
                    // ConnectPipePointSupport reads them.
                    docee.Regenerate();

                    // Indices 1, 2, 4 and 5 pair start1, start2, branch1 and branch2 with the
                    // fitting.
                    ConnectPipePointSupport(Instance, pipeExtend_Start1.Piping, 1, false, false);
                    ConnectPipePointSupport(Instance, pipeExtend_Start2.Piping, 2, false, false);
                    ConnectPipePointSupport(Instance, pipeExtend_End1.Piping, 4, false, false);
                    ConnectPipePointSupport(Instance, pipeExtend_End1_New.Piping, 5, false, false);

                    Connector mainConnector = connectHelper.GetTeeMainConnector(Instance);
                    // The out connector is chosen using the main connector's direction, read
                    // before any rotation.
                    Connector outConnector = connectHelper.GetTeeOutConnector(Instance, mainConnector.CoordinateSystem.BasisZ);

                    // The two diagonal outlets are looked up by fixed unit vectors at 45 degrees
                    // in the XY plane, -(√2/2, √2/2, 0) and -(√2/2, -√2/2, 0), each of length 1.
                    Connector outConnectorS2 = connectHelper.GetTeeOutConnector(Instance, -1 * new XYZ(Math.Sqrt(2) / 2, Math.Sqrt(2) / 2, 0));
                    Connector outConnectorE1 = connectHelper.GetTeeOutConnector(Instance, -1 * new XYZ(Math.Sqrt(2) / 2, -1 * Math.Sqrt(2) / 2, 0));


                    // Turns the branch legs to match the measured angles. A branch at sAngle =
                    // 3π/4 (135 degrees) gives a turn of π/4 (45 degrees), and a branch exactly
                    // opposite start1 (π) gives 0.
                    RotateFitting(Instance, (Math.PI - sAngle), 3, 1);
                    RotateFitting(Instance, (Math.PI - eAngle), 4, 1);

                    // Shifts the fitting 0.05 internal units along the main connector's direction;
                    // the Revit API length unit is the foot, so this is about 15 mm.
                    rotateFamilyHelp.MoveFamilyInstance(Instance, mainConnector.CoordinateSystem.BasisZ * 0.05);



                    // Vertical unbounded axis through the foot point, so the alignment turn stays
                    // in plan.
                    Autodesk.Revit.DB.Line rotateLine = Autodesk.Revit.DB.Line.CreateBound(dLineP_S, dLineP_S + new XYZ(0, 0, 1));
                    rotateLine.MakeUnbound();

                    double angle;

                    // angle stays 0 when main already opposes start1's end or when either
                    // connector is null.
                    angle = 0;
                    if (mainConnector != null && connectorS1 != null)
                    {
                        if (!mainConnector.CoordinateSystem.BasisZ.IsAlmostEqualTo(-1 * connectorS1.CoordinateSystem.BasisZ))
                        {
                            angle = connectorS1.CoordinateSystem.BasisZ.AngleTo(-1 * mainConnector.CoordinateSystem.BasisZ);
                        }
                    }


                    if (angle > 0.0001)
                    {
                        // The first turn by angle can go the wrong way round the axis. If main
                        // still does not oppose start1 afterwards, a further 2π − 2·angle brings
                        // the total to 2π − angle, which equals −angle. Example: angle = 30°
                        // leaves it 60° off after the first turn, and the extra 300° makes 330°,
                        // the same as −30°.
                        ElementTransformUtils.RotateElement(docee, Instance.Id, rotateLine, angle);
                        docee.Regenerate();
                        if (!connectorS1.CoordinateSystem.BasisZ.IsAlmostEqualTo(-mainConnector.CoordinateSystem.BasisZ))
                        {
                            ElementTransformUtils.RotateElement(docee, Instance.Id, rotateLine, 2 * Math.PI - 2 * angle);
                            docee.Regenerate();
                        }
                    }







                    // Any result other than 1 or 0 for the first diagonal outlet against branch1
                    // calls NewSTransition. That call may replace Instance, which is passed by
                    // ref, and returns the main, out and two diagonal connectors as items 0 to 3.
                    // An empty list aborts.
                    resultInt = pipeExtend_Start1.CheckConnLocation(outConnectorS2, connectorE1);

                    if (resultInt != 1 && resultInt != 0)
                    {
                        IList<Connector> cons = NewSTransition(ref Instance, mainConnector, outConnector, connectorE1, connectorE2);
                        if (cons.Count <= 0)
                        {
                            connMSG = WELROREN.JM.MessageUtil.Message(20326);
                            return returnInstance;
                        }
                        outConnector = cons[1];
                        mainConnector = cons[0];
                        outConnectorS2 = cons[2];
                        outConnectorE1 = cons[3];
                    }


                    // Checked again after the possible replacement. Results -1 and -2 are rejected
                    // with their own messages, and any other value goes on to the joins.
                    resultInt = pipeExtend_Start1.CheckConnLocation(outConnectorS2, connectorE1);

                    if (resultInt == -1)
                    {
                        connMSG = WELROREN.JM.MessageUtil.Message(20350);
                        return returnInstance;
                    }
                    if (resultInt == -2)
                    {
                        connMSG = WELROREN.JM.MessageUtil.Message(20372);
                        return returnInstance;
                    }



                    // Same check for the second diagonal outlet against branch2.
                    resultInt = pipeExtend_Start1.CheckConnLocation(outConnectorE1, connectorE2);
                    if (resultInt == -1)
                    {
                        connMSG = WELROREN.JM.MessageUtil.Message(21684);
                        return returnInstance;
                    }
                    if (resultInt == -2)
                    {
                        connMSG = WELROREN.JM.MessageUtil.Message(20372);
                        return returnInstance;
                    }













                    // Working values reused by each of the three outlet joins below.
                    Connector pipeCreate = null;
                    Duct pipeDelete = null;
                    FamilyInstance instanceCreate = null;

                    Connector connector1 = null;
                    Connector connector2 = null;

                    // The main connector always joins start1 directly, with no size comparison.
                    connectorS1.ConnectTo(mainConnector);

                    IList<Duct> ductsReduiseCreate = new List<Duct>();
                    ductsReduiseCreate.Add(pipeExtend_Start1.Piping);
                    ductsReduiseCreate.Add(pipeExtend_End1.Piping);
                    ductsReduiseCreate.Add(pipeExtend_Start2.Piping);
                    ductsReduiseCreate.Add(pipeExtend_End1_New.Piping);

                    // The four ducts are handed over in the order start1, branch1, start2,
                    // branch2.
                    connectDuctManage.SetDuctReduceFitting(ductsReduiseCreate);



                    // Out connector to start2 is joined directly only when the location check
                    // returns 1 and shape and size match. Otherwise a 5 mm stub is drawn from the
                    // outlet, a transition is made from the stub's free end to start2, and the
                    // stub is deleted. The freed connectors of the fitting and the transition are
                    // then found by direction and joined.
                    resultInt = pipeExtend_Start1.CheckConnLocation(outConnector, connectorS2);
                    if (resultInt == 1)
                    {
                        if (AllConnectorSame(outConnector, connectorS2))
                        {
                            outConnector.ConnectTo(connectorS2);
                        }
                        else
                        {
                            // The stub is based on start1's duct when the fitting name contains
                            // the message text used in this test; otherwise it is based on
                            // start2's duct.
                            if (fittingNameDelete.Contains(WELROREN.JM.MessageUtil.Message(21706))) pipeCreate = CreateCloseDuct(pipeExtend_Start1.Piping, outConnector, ref pipeDelete);
                            else pipeCreate = CreateCloseDuct(pipeExtend_Start2.Piping, outConnector, ref pipeDelete);

                            instanceCreate = docee.Create.NewTransitionFitting(pipeCreate, connectorS2);
                            // The stub only sizes the transition. Deleting it frees the
                            // transition's connector and the fitting outlet for the join below.
                            docee.Delete(pipeDelete.Id);
                            docee.Regenerate();


                            // connector1 is the fitting's free connector facing against start2's
                            // end, and connector2 is the transition's free connector facing
                            // against the outlet.
                            connector1 = GetSameConnector(Instance, connectorS2);

                            connector2 = GetSameConnector(instanceCreate, outConnector);

                            // The non-short-circuit & evaluates both sides. If either connector is
                            // null, the pair is left unjoined without an error.
                            if (connector1 != null & connector2 != null)
                            {
                                connector1.ConnectTo(connector2);
                            }
                        }
                    }
                    else
                    {
                        // The same stub-and-transition path runs whenever the location check is
                        // not 1, even if the sizes match.
                        if (fittingNameDelete.Contains(WELROREN.JM.MessageUtil.Message(21706))) pipeCreate = CreateCloseDuct(pipeExtend_Start1.Piping, outConnector, ref pipeDelete);
                        else pipeCreate = CreateCloseDuct(pipeExtend_Start2.Piping, outConnector, ref pipeDelete);

                        instanceCreate = docee.Create.NewTransitionFitting(pipeCreate, connectorS2);
                        docee.Delete(pipeDelete.Id);
                        docee.Regenerate();


                        connector1 = GetSameConnector(Instance, connectorS2);

                        connector2 = GetSameConnector(instanceCreate, outConnector);

                        if (connector1 != null & connector2 != null)
                        {
                            connector1.ConnectTo(connector2);
                        }
                    }


                    // First diagonal outlet to branch1, following the same pattern with a stub
                    // based on branch1's duct.
                    resultInt = pipeExtend_Start1.CheckConnLocation(outConnectorS2, connectorE1);


                    if (resultInt == 1)
                    {
                        if (AllConnectorSame(outConnectorS2, connectorE1))
                        {
                            outConnectorS2.ConnectTo(connectorE1);
                        }
                        else
                        {
                            pipeCreate = CreateCloseDuct(pipeExtend_End1.Piping, outConnectorS2, ref pipeDelete);
                            instanceCreate = docee.Create.NewTransitionFitting(pipeCreate, connectorE1);
                            docee.Delete(pipeDelete.Id);
                            docee.Regenerate();

                            connector1 = GetSameConnector(Instance, connectorE1);

                            connector2 = GetSameConnector(instanceCreate, outConnectorS2);

                            if (connector1 != null & connector2 != null)
                            {
                                connector1.ConnectTo(connector2);
                            }
                        }
                    }
                    else
                    {
                        pipeCreate = CreateCloseDuct(pipeExtend_End1.Piping, outConnectorS2, ref pipeDelete);
                        instanceCreate = docee.Create.NewTransitionFitting(pipeCreate, connectorE1);
                        docee.Delete(pipeDelete.Id);
                        docee.Regenerate();

                        connector1 = GetSameConnector(Instance, connectorE1);

                        connector2 = GetSameConnector(instanceCreate, outConnectorS2);

                        if (connector1 != null & connector2 != null)
                        {
                            connector1.ConnectTo(connector2);
                        }
                    }
                    // Second diagonal outlet to branch2, with a stub based on branch2's duct.
                    resultInt = pipeExtend_Start1.CheckConnLocation(outConnectorE1, connectorE2);
                    if (resultInt == 1)
                    {
                        if (AllConnectorSame(outConnectorE1, connectorE2))
                        {
                            outConnectorE1.ConnectTo(connectorE2);
                        }
                        else
                        {
                            pipeCreate = CreateCloseDuct(pipeExtend_End1_New.Piping, outConnectorE1, ref pipeDelete);
                            instanceCreate = docee.Create.NewTransitionFitting(pipeCreate, connectorE2);
                            docee.Delete(pipeDelete.Id);
                            docee.Regenerate();


                            connector1 = GetSameConnector(Instance, connectorE2);

                            connector2 = GetSameConnector(instanceCreate, outConnectorE1);

                            if (connector1 != null & connector2 != null)
                            {
                                connector1.ConnectTo(connector2);
                            }
                        }
                    }
                    else
                    {
                        pipeCreate = CreateCloseDuct(pipeExtend_End1_New.Piping, outConnectorE1, ref pipeDelete);
                        instanceCreate = docee.Create.NewTransitionFitting(pipeCreate, connectorE2);
                        docee.Delete(pipeDelete.Id);
                        docee.Regenerate();


                        connector1 = GetSameConnector(Instance, connectorE2);

                        connector2 = GetSameConnector(instanceCreate, outConnectorE1);

                        if (connector1 != null & connector2 != null)
                        {
                            connector1.ConnectTo(connector2);
                        }
                    }



                    // Regenerate so all joins above are resolved before resizing.
                    docee.Regenerate();
                    //构件长度调节


                    Spet_Duct(Instance, HDC(pipeExtend_End1_New.Piping, pipeExtend_End1.Piping));

                    //管道变径

                    double r1 = pipeExtend_End1.GetDiameter() / 2;
                    // Each value is half of the duct's GetDiameter. Branch1's value goes to
                    // parameters 1 and 2, and start1's value to parameters 4 and 5.
                    double r2 = pipeExtend_Start1.GetDiameter() / 2;

                    SetPara(Instance, r1, 1);
                    SetPara(Instance, r1, 2);
                    SetPara(Instance, r2, 4);
                    SetPara(Instance, r2, 5);
                    //管道长度调整

                    {

                        // Each duct is adjusted with MovePiping after the fitting has its final
                        // size.
                        rotateFamilyHelp.MovePiping(pipeExtend_Start1.Piping);
                        rotateFamilyHelp.MovePiping(pipeExtend_End1.Piping);

                        rotateFamilyHelp.MovePiping(pipeExtend_Start2.Piping);
                        rotateFamilyHelp.MovePiping(pipeExtend_End1_New.Piping);

                    }

                }

                // The only commit. Every earlier return made after the sub-transaction started is
                // undone in finally.
                subTran.Commit();
                return Instance;

            }
            catch (Exception ee)
            {
                returnInstance = null;
                // Rethrown after clearing returnInstance; finally still runs and rolls back the
                // sub-transaction.
                throw ee;
            }
            finally
            {
                // Undoes everything not committed, the split included, on any early return or
                // exception.
                if (subTran != null)
                {
                    TransactionStatus ts = subTran.GetStatus();
                    if (TransactionStatus.Committed != ts)
                    {
                        subTran.RollBack();
                    }
                }
            }
        }



        /// <summary>
        /// Draws a 5 mm duct based on tag, starting at pipeConnector's origin and running along its
        /// direction; 5.0 / 304.8 converts millimetres to feet, since 304.8 mm make one foot. Its
        /// near end is joined to pipeConnector and its far, free connector is returned. The new
        /// duct goes out through connectorPipe so the caller can delete it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Connector CreateCloseDuct(Duct tag, Connector pipeConnector, ref Duct connectorPipe)
        {
            Connector newCon = null;

            XYZ p1 = pipeConnector.Origin;
            XYZ vector = pipeConnector.CoordinateSystem.BasisZ;
            //新建一根管
            Duct newDuct = RevitToolsHelp.NewDuct(tag, p1, p1 + 5.0 / 304.8 * vector);
            // Regenerate so the new duct's connectors report positions and directions.
            tag.Document.Regenerate();
            PipeExtend<Duct> newpipePlus = new PipeExtend<Duct>(newDuct);
            RotateFamilyHelp rotateFamilyHelp = new RotateFamilyHelp();

            Connector connector_Close = null;

            // A duct connector points out of the duct, so the end whose direction equals vector is
            // the far end. The other end sits at p1 and is joined to pipeConnector.
            if (pipeConnector.CoordinateSystem.BasisZ.IsAlmostEqualTo(newpipePlus.StartConnector.Connector.CoordinateSystem.BasisZ, 0.0001))
            {
                connector_Close = newpipePlus.EndConnector.Connector;
                newCon = newpipePlus.StartConnector.Connector;
            }
            else
            {
                newCon = newpipePlus.EndConnector.Connector;
                connector_Close = newpipePlus.StartConnector.Connector;
            }
            connector_Close.ConnectTo(pipeConnector);
            connectorPipe = newDuct;
            return newCon;
        }



        /// <summary>
        /// Scans every connector of the instance and keeps one that is unconnected and whose
        /// direction is opposite to connector's within 0.0005. If several match, the last one
        /// iterated wins. Returns null for a null instance or when nothing matches.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Connector GetSameConnector(FamilyInstance familyInstance, Connector connector)
        {
            ConnectorSetIterator connectorSetIterator = null;
            Connector connectorGet = null;
            if (familyInstance != null)
            {
                connectorSetIterator = familyInstance.MEPModel.ConnectorManager.Connectors.ForwardIterator();
                while (connectorSetIterator.MoveNext())
                {
                    Connector theConnector = connectorSetIterator.Current as Connector;
                    if (theConnector != null && !theConnector.IsConnected)
                    {
                        if (theConnector.CoordinateSystem.BasisZ.IsAlmostEqualTo(-1 * connector.CoordinateSystem.BasisZ, 0.0005))
                        {
                            connectorGet = theConnector;
                        }
                    }
                }
            }

            return connectorGet;
        }



        /// <summary>
        /// Looks the symbol up by name in doc. If it is absent, the family is loaded from a path
        /// built from message text, the name and further message text, inside its own
        /// sub-transaction. An empty name or a missing file sets returnMSG and returns null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private FamilySymbol GetFamilySymbol(string FamilyName, Autodesk.Revit.DB.Document doc, ref string returnMSG)
        {
            FamilySymbol returnFamilySymbol = null;


            if (string.IsNullOrEmpty(FamilyName))
            {
                returnMSG = WELROREN.JM.MessageUtil.Message(8226);
                return returnFamilySymbol;
            }

            returnFamilySymbol = FamilyHelper.GetFamilySymbol(FamilyName, doc);

            if (returnFamilySymbol == null)
            {
                string strFilePath;


                strFilePath = WELROREN.JM.MessageUtil.Message(21890) + FamilyName + WELROREN.JM.MessageUtil.Message(8662);

                if (!System.IO.File.Exists(strFilePath))
                {
                    returnMSG = WELROREN.JM.MessageUtil.Message(8244);
                    return returnFamilySymbol;
                }

                SubTransaction subTransaction = new SubTransaction(doc);
                subTransaction.Start();

                Family ft = null;
                doc.LoadFamily(strFilePath, out ft);

                if (ft == null)
                {
                    // A failed load rolls back and returns null with returnMSG left unchanged.
                    subTransaction.RollBack();
                    return null;
                }

                // Looked up again after loading; the commit happens even if this second lookup
                // finds nothing.
                returnFamilySymbol = FamilyHelper.GetFamilySymbol(FamilyName, doc);
                subTransaction.Commit();
            }
            return returnFamilySymbol;
        }


        /// <summary>
        /// True only when both connectors exist, face each other, share a shape and match in size.
        /// Rect and Oval compare width and height within 0.0001; Round compares radius within
        /// 0.0001.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool CompareConnector(Connector theConnector, Connector thatConnector)
        {
            bool returnBool = true;

            if (theConnector == null || thatConnector == null)
            {
                return false;
            }

            // type stays 0 for Invalid and for any shape not listed, which leads to the throw
            // below once the two shapes agree.
            int type = 0;
            if (theConnector.Shape == JalleNia.CloudFamily.RevitAPI2016.ConnectorSharp.Rect)
            {
                type = 1;
            }
            else if (theConnector.Shape == JalleNia.CloudFamily.RevitAPI2016.ConnectorSharp.Round)
            {
                type = 2;
            }
            else if (theConnector.Shape == JalleNia.CloudFamily.RevitAPI2016.ConnectorSharp.Oval)
            {
                type = 3;
            }
            else if (theConnector.Shape == JalleNia.CloudFamily.RevitAPI2016.ConnectorSharp.Invalid)
            {
                type = 0;
            }

            // The directions count as opposite only if both tests pass: IsAlmostEqualTo at its
            // default tolerance and an angle of at most 0.0001 radians.
            double angle = theConnector.CoordinateSystem.BasisZ.AngleTo(-thatConnector.CoordinateSystem.BasisZ);

            if (!theConnector.CoordinateSystem.BasisZ.IsAlmostEqualTo(-thatConnector.CoordinateSystem.BasisZ) || angle > 0.0001)
            {
                returnBool = false;
                return returnBool;
            }
            else if (theConnector.Shape != thatConnector.Shape)
            {
                returnBool = false;
            }

            else
            {
                if (1 == type || 3 == type)
                {
                    if (Math.Abs(theConnector.Width - thatConnector.Width) > 0.0001 || Math.Abs(theConnector.Height - thatConnector.Height) > 0.0001)
                    {
                        returnBool = false;
                    }
                }
                else if (2 == type)
                {
                    if (Math.Abs(theConnector.Radius - thatConnector.Radius) > 0.0001)
                    {
                        returnBool = false;
                    }
                }
                else if (type == 0)
                {
                    returnBool = false;
                    // Throws right after setting returnBool, so no value is returned in this case.
                    throw new Exception(WELROREN.JM.MessageUtil.Message(21940));
                }
            }
            return returnBool;
        }




        /// <summary>
        /// Same shape and size test as CompareConnector but with no direction check, so connectors
        /// pointing anywhere match if their profiles agree. Its result chooses between a direct
        /// join and a transition.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool AllConnectorSame(Connector theConnector, Connector thatConnector)
        {
            bool returnBool = true;
            if (theConnector == null || thatConnector == null)
            {
                return false;
            }
            int type = 0;
            if (theConnector.Shape == JalleNia.CloudFamily.RevitAPI2016.ConnectorSharp.Rect)
            {
                type = 1;
            }
            else if (theConnector.Shape == JalleNia.CloudFamily.RevitAPI2016.ConnectorSharp.Round)
            {
                type = 2;
            }
            else if (theConnector.Shape == JalleNia.CloudFamily.RevitAPI2016.ConnectorSharp.Oval)
            {
                type = 3;
            }
            else if (theConnector.Shape == JalleNia.CloudFamily.RevitAPI2016.ConnectorSharp.Invalid)
            {
                type = 0;
            }
            // A shape mismatch returns false without reaching the throw, even when one side is
            // Invalid.
            if (theConnector.Shape != thatConnector.Shape)
            {
                returnBool = false;
            }

            else
            {
                if (1 == type || 3 == type)
                {
                    if (Math.Abs(theConnector.Width - thatConnector.Width) > 0.0001 || Math.Abs(theConnector.Height - thatConnector.Height) > 0.0001)
                    {
                        returnBool = false;
                    }
                }
                else if (2 == type)
                {
                    if (Math.Abs(theConnector.Radius - thatConnector.Radius) > 0.0001)
                    {
                        returnBool = false;
                    }
                }
                else if (type == 0)
                {
                    returnBool = false;
                    // Equal shapes other than Rect, Round and Oval throw instead of returning.
                    throw new Exception(WELROREN.JM.MessageUtil.Message(21940));
                }
            }
            return returnBool;
        }
    }
}
