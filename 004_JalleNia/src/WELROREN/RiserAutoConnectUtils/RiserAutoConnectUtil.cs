/*
 * Joins a list of Revit MEP curves with fittings, choosing the strategy from how many curves there
 * are and how they lie. AutoConnectRiser sends two curves through a collinear join, then a
 * level-offset pass, then an extend-and-connect pass, in that order. Three curves go to the tee
 * routine and four to the cross routine. Each routine intersects the curves' location lines, picks
 * the nearest connectors, and trims or breaks curves at the meeting point; it may add a connecting
 * segment copied from the smallest-diameter curve before creating elbow, tee, cross or transition
 * fittings. The routines share the pipes list, the document, the hasAction flag and two static
 * tolerances, and they edit the model, so calls need an open Revit transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using JalleNia.CloudFamily.Utils.MepCurveHelp;
using JalleNia.CloudFamily.RevitAPI2016;

namespace WELROREN.RiserAutoConnectUtils {
	public class RiserAutoConnectUtil {
		private Document doc;
		private List<MEPCurve> pipes;
		/// <summary>
		/// Distance tolerance in internal model units, compared against DistanceTo results and
		/// passed to LineExtend.IntersectionPoint.
		/// </summary>
		private static double tolerance;
		/// <summary>
		/// Used mainly as the IsAlmostEqualTo tolerance when comparing directions;
		/// ThreePipeTeeConnect also uses it as a distance limit between candidate points.
		/// </summary>
		private static double tolerance2;
		private List<ElementId> unionId;
		/// <summary>
		/// Set to true by any routine that attempts a connection; AutoConnectRiser and HasAction
		/// report it.
		/// </summary>
		private bool hasAction;

		#region construct
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public RiserAutoConnectUtil(List<MEPCurve> lstPipe) {
			// These defaults are overwritten just below; the caller's list reference itself is
			// stored, so later changes to that list are seen here.
			doc = null;
			pipes = new List<MEPCurve>();
			unionId = new List<ElementId>();
			hasAction = false;

			pipes = lstPipe;
			// First() throws on an empty list, so the constructor requires at least one curve.
			doc = lstPipe.First().Document;

		}

		#endregion

		#region ui
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public List<ElementId> GetUnionId() {
			return unionId;
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool AutoConnectRiser() {

            // Fewer than two curves gives nothing to connect; false is returned without touching
            // hasAction.
            int count = pipes.Count;
			if (count < 2) {
				return false;
			}

            try
			{
				// hasAction starts as "any curve is a riser". TwoPipeJoin tests this value, so one
				// riser among two curves is enough to let it attempt the collinear join.
				hasAction = HasRiser(pipes);
				switch (count)
				{
					case 2:
						// The three two-curve passes run one after another on the same curves, and
						// each later pass sees the model as the earlier passes left it. Each pass
						// checks its own geometric precondition before acting.
						TwoPipeJoin();
						TwoPipeIntersect();
						TwoPipeExtendConnect();
						break;
					case 3:
						ThreePipeTeeConnect();
						break;
					case 4:
						FourPipeCrossConnect();
						break;
					// With five or more curves no fitting is made, and the result is just the
					// HasRiser value.
					default:
						break;
				}
			}
			catch (Exception ex)
			{
				// Any exception makes the method return false. When the message contains either of
				// two fixed substrings, an informational message box is shown first.
				if (ex.Message.Contains("静态属性") || ex.Message.Contains("静态字段"))
				{
					MessageBox.Show("安装在桌面的BIM云在线族助手的版本过低，请重新安装最新版BIM云在线族助手", "升级提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				}
				return false;
			}

            return hasAction;
		}

		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void FourPipeCrossConnect() {
			MEPCurve mEPCurve = pipes.ElementAt(0);
			MEPCurve mEPCurve2 = pipes.ElementAt(1);
			MEPCurve mEPCurve3 = pipes.ElementAt(2);
			MEPCurve mEPCurve4 = pipes.ElementAt(3);

			Line localConnectorAxis = (mEPCurve.Location as LocationCurve).Curve as Line;
			Line localConnectorAxis2 = (mEPCurve2.Location as LocationCurve).Curve as Line;
			Line localConnectorAxis3 = (mEPCurve3.Location as LocationCurve).Curve as Line;
			Line localConnectorAxis4 = (mEPCurve4.Location as LocationCurve).Curve as Line;

			LineExtend lineExtend = new LineExtend(localConnectorAxis);
			LineExtend lineExtend2 = new LineExtend(localConnectorAxis2);
			LineExtend lineExtend3 = new LineExtend(localConnectorAxis3);
			LineExtend lineExtend4 = new LineExtend(localConnectorAxis4);
			List<XYZ> list = new List<XYZ>();

			XYZ xYZ = lineExtend.IntersectionPoint(localConnectorAxis2, tolerance);
			XYZ xYZ2 = lineExtend.IntersectionPoint(localConnectorAxis3, tolerance);
			XYZ xYZ3 = lineExtend.IntersectionPoint(localConnectorAxis4, tolerance);

			if (xYZ != null) {
				list.Add(xYZ);
			}

			if (xYZ2 != null) {
				list.Add(xYZ2);
			}

			if (xYZ3 != null) {
				list.Add(xYZ3);
			}

			// Only the first and last collected points are compared. With three points, the middle
			// one is not checked.
			if (1 < list.Count && list.First().DistanceTo(list.Last()) < tolerance) {

				XYZ xYZ4 = list.First();

				// If LineExtend places the meeting point on any of the four curves, the method
				// gives up, because a cross here needs four curve ends meeting at the point.
				if (lineExtend.IsPointOnLine(xYZ4) || lineExtend2.IsPointOnLine(xYZ4) || lineExtend3.IsPointOnLine(xYZ4) || lineExtend4.IsPointOnLine(xYZ4)) {
					return;
				}

				double temp = 0;
				Connector connector = GetConnectorByPoint(mEPCurve, xYZ4, out temp);
				Connector connector2 = GetConnectorByPoint(mEPCurve2, xYZ4, out temp);
				Connector connector3 = GetConnectorByPoint(mEPCurve3, xYZ4, out temp);
				Connector connector4 = GetConnectorByPoint(mEPCurve4, xYZ4, out temp);
				if (connector != null && connector2 != null && connector3 != null && connector4 != null) {

					hasAction = true;
					Connector connector5 = connector;
					Connector connector6 = connector2;
					Connector connector7 = connector3;
					Connector connector8 = connector4;

					// Reorders the connectors so the one parallel or antiparallel to the first
					// curve comes second, giving NewCrossFitting two collinear pairs. For example,
					// if curves 1 and 3 are collinear, the order becomes 1, 3, 2, 4. If no match
					// is found, the original order is kept.
					if (connector.CoordinateSystem.BasisZ.IsAlmostEqualTo(connector2.CoordinateSystem.BasisZ, tolerance2) || connector.CoordinateSystem.BasisZ.IsAlmostEqualTo(-connector2.CoordinateSystem.BasisZ, tolerance2)) {
						connector5 = connector;
						connector6 = connector2;
						connector7 = connector3;
						connector8 = connector4;
					} else if (connector.CoordinateSystem.BasisZ.IsAlmostEqualTo(connector3.CoordinateSystem.BasisZ, tolerance2) || connector.CoordinateSystem.BasisZ.IsAlmostEqualTo(-connector3.CoordinateSystem.BasisZ, tolerance2)) {
						connector5 = connector;
						connector6 = connector3;
						connector7 = connector2;
						connector8 = connector4;
					} else if (connector.CoordinateSystem.BasisZ.IsAlmostEqualTo(connector4.CoordinateSystem.BasisZ, tolerance2) || connector.CoordinateSystem.BasisZ.IsAlmostEqualTo(-connector4.CoordinateSystem.BasisZ, tolerance2)) {
						connector5 = connector;
						connector6 = connector4;
						connector7 = connector2;
						connector8 = connector3;
					}

					// The cross is created only when all four chosen connectors are still free.
					if (!(connector5.IsConnected || connector6.IsConnected || connector7.IsConnected || connector8.IsConnected)) {
						this.doc.Create.NewCrossFitting(connector5, connector6, connector7, connector8);
					}
				}
			}
		}

		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ThreePipeTeeConnect() {
			XYZ xYZ = null;

			MEPCurve mEPCurve = pipes.ElementAt(0);
			MEPCurve mEPCurve2 = pipes.ElementAt(1);
			MEPCurve mEPCurve3 = pipes.ElementAt(2);
			Line localConnectorAxis = (mEPCurve.Location as LocationCurve).Curve as Line;
			Line localConnectorAxis2 = (mEPCurve2.Location as LocationCurve).Curve as Line;
			Line localConnectorAxis3 = (mEPCurve3.Location as LocationCurve).Curve as Line;

			LineExtend lineExtend = new LineExtend(localConnectorAxis);
			LineExtend lineExtend2 = new LineExtend(localConnectorAxis2);
			LineExtend lineExtend3 = new LineExtend(localConnectorAxis3);
			XYZ xYZ2 = null;
			XYZ xYZ3 = null;
			XYZ xYZ4 = null;

			if (IsTwoMepCurveDirEqual(mEPCurve, mEPCurve2, tolerance2)) {
				xYZ3 = lineExtend2.IntersectionPoint(localConnectorAxis3, tolerance);
				xYZ4 = lineExtend3.IntersectionPoint(localConnectorAxis, tolerance);
			} else if (IsTwoMepCurveDirEqual(mEPCurve, mEPCurve3, tolerance2)) {
				xYZ2 = lineExtend.IntersectionPoint(localConnectorAxis2, tolerance);
				xYZ3 = lineExtend2.IntersectionPoint(localConnectorAxis3, tolerance);
			} else if (IsTwoMepCurveDirEqual(mEPCurve2, mEPCurve3, tolerance2)) {
				xYZ2 = lineExtend.IntersectionPoint(localConnectorAxis2, tolerance);
				xYZ4 = lineExtend3.IntersectionPoint(localConnectorAxis, tolerance);
			}

			List<XYZ> list = new List<XYZ>();
			if (xYZ2 != null) {
				list.Add(xYZ2);
			}

			if (xYZ3 != null) {
				list.Add(xYZ3);
			}

			if (xYZ4 != null) {
				list.Add(xYZ4);
			}

			// With no parallel pair, or fewer than two intersections, xYZ stays null and nothing
			// happens.
			if (1 < list.Count && list.First().DistanceTo(list.Last()) < tolerance2) {
				xYZ = list.First();
			}

			if (xYZ != null) {
				double temp = 0;
				Connector connector = GetConnectorByPoint(mEPCurve, xYZ, out temp);
				Connector connector2 = GetConnectorByPoint(mEPCurve2, xYZ, out temp);
				Connector connector3 = GetConnectorByPoint(mEPCurve3, xYZ, out temp);
				double num = connector.Origin.DistanceTo(xYZ);
				double num2 = connector2.Origin.DistanceTo(xYZ);
				double num3 = connector3.Origin.DistanceTo(xYZ);

				// This branch covers a meeting point that lies on one curve and is farther than
				// tolerance from that curve's nearest connector, meaning it sits mid-curve. That
				// curve is broken at the point, and its two halves plus the other two curves' ends
				// form a cross fitting.
				if ((lineExtend.IsPointOnLine(xYZ) && num > tolerance) || (lineExtend2.IsPointOnLine(xYZ) && num2 > tolerance) || (lineExtend3.IsPointOnLine(xYZ) && num3 > tolerance)) {
					MEPCurve mEPCurve4 = null;
					Connector connector4 = null;
					Connector connector5 = null;
					if (lineExtend.IsPointOnLine(xYZ)) {
						mEPCurve4 = mEPCurve;
						connector4 = connector2;
						connector5 = connector3;
					} else if (lineExtend2.IsPointOnLine(xYZ)) {
						mEPCurve4 = mEPCurve2;
						connector4 = connector;
						connector5 = connector3;
					} else {
						mEPCurve4 = mEPCurve3;
						connector4 = connector;
						connector5 = connector2;
					}

					// Neighbours of the curve are recorded before the break so they can be
					// reattached to the newly copied half afterwards.
					List<Connector> lstParentConnectors = GetConnectedAllConnector(mEPCurve4);
					List<Connector> lstTemp = new List<Connector>();
					MEPCurve tempMepCurve1 = null;
					MEPCurve tempMepCurve2 = null;
					if (BreakMepByPoint(mEPCurve4, xYZ, lstTemp, out tempMepCurve1, out tempMepCurve2) && 2 == lstTemp.Count) {
						hasAction = true;
						mEPCurve4.Document.Create.NewCrossFitting(lstTemp.First(), lstTemp.Last(), connector4, connector5);
						SetConnectedAllConnector(lstParentConnectors, tempMepCurve1);
					}
				} else {
					// Otherwise, all three curves end near the point. Each is trimmed to end
					// exactly there and a tee is made, with the parallel pair as the run and the
					// odd curve as the branch. For example, if 1 and 2 are parallel, the order is
					// c1, c2, c3.
					hasAction = true;
					Connector connector6 = null;
					Connector connector7 = null;
					Connector connector8 = null;
					if (IsTwoMepCurveDirEqual(mEPCurve, mEPCurve2, tolerance2)) {
						connector6 = connector;
						connector7 = connector2;
						connector8 = connector3;
					} else if (IsTwoMepCurveDirEqual(mEPCurve, mEPCurve3, tolerance2)) {
						connector6 = connector;
						connector7 = connector3;
						connector8 = connector2;
					} else {
						connector6 = connector2;
						connector7 = connector3;
						connector8 = connector;
					}

					if (!connector6.IsConnected && !connector7.IsConnected && !connector8.IsConnected) {
						SplitMepCurveByPoint(xYZ, ref mEPCurve);
						SplitMepCurveByPoint(xYZ, ref mEPCurve2);
						SplitMepCurveByPoint(xYZ, ref mEPCurve3);
						mEPCurve.Document.Create.NewTeeFitting(connector6, connector7, connector8);
					}
				}
			}
		}


		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool IsTwoMepCurveDirEqual(MEPCurve mepCurve, MEPCurve mepCurve2, double tolerance = 0) {
			Line line = (mepCurve.Location as LocationCurve).Curve as Line;
			Line line2 = (mepCurve2.Location as LocationCurve).Curve as Line;
			if (null != line && null != line2) {
				if (line.Direction.Normalize().IsAlmostEqualTo(line2.Direction.Normalize(), tolerance) || line.Direction.Normalize().IsAlmostEqualTo(-line2.Direction.Normalize(), tolerance)) {
					return true;
				}
			}
			return false;
		}

		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void SetConnectedAllConnector(List<Connector> lstParentConnectors, MEPCurve tempMepCurve1) {
			double temp = 0;
			foreach (Connector item in lstParentConnectors) {
				if (!item.IsConnected) {
					Connector connector2 = GetConnectorByPoint(tempMepCurve1, item.Origin, out temp);
					if (connector2 != null && connector2.Origin.IsAlmostEqualTo(item.Origin)) {
						item.ConnectTo(connector2);
					}
				}
			}
		}

		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void TwoPipeExtendConnect() {
			MEPCurve mEPCurve = pipes.First();
			MEPCurve mEPCurve2 = pipes.Last();
			if ((IsRiserMepCurve(mEPCurve) && IsHoriMepCurve(mEPCurve2)) || (IsRiserMepCurve(mEPCurve2) && IsHoriMepCurve(mEPCurve))) {
				hasAction = true;
				Curve curve = (mEPCurve.Location as LocationCurve).Curve;
				Curve curve2 = curve.Clone();
				curve2.MakeUnbound();
				Curve curve3 = (mEPCurve2.Location as LocationCurve).Curve;
				Curve curve4 = curve3.Clone();
				curve4.MakeUnbound();
				IntersectionResultArray intersectionResultArray = null;
				curve2.Intersect(curve4, out intersectionResultArray);
				if (null != intersectionResultArray && intersectionResultArray.Size == 1) {
					ExtendTwoPipeByIntersectPoint(mEPCurve, mEPCurve2, curve, curve3, intersectionResultArray);
				} else {
					Line line = curve as Line;
					Line line2 = curve3 as Line;
					// The plane is built from the first curve's start point and both directions.
					// Projecting the second curve's ends into it and intersecting gives point xyz
					// on the first line, and projecting that onto the second line gives xyz2.
					// Together they form the common perpendicular of the two skew lines.
					Plane plane = RevitVersionExtension.CreatePlanByOriginAndBasis(line.GetEndPoint(0), line.Direction, line2.Direction);
					if (null != plane) {
						XYZ xYZ = CalcProjPointByPlane(line2.GetEndPoint(0), plane);
						XYZ xYZ2 = CalcProjPointByPlane(line2.GetEndPoint(1), plane);
						Line curve5 = Line.CreateBound(xYZ, xYZ2);
						curve5.MakeUnbound();
						Curve curve6 = curve.Clone();
						curve6.MakeUnbound();
						IntersectionResultArray intersectionResultArray2 = null;
						curve6.Intersect(curve5, out intersectionResultArray2);
						if (null != intersectionResultArray2 && intersectionResultArray2.Size == 1) {
							XYZ xYZ3 = intersectionResultArray2[0].XYZPoint;
							Curve curve7 = curve3.Clone();
							curve7.MakeUnbound();
							XYZ xyz = curve6.Project(xYZ3).XYZPoint;
							XYZ xyz2 = curve7.Project(xYZ3).XYZPoint;
							double temp = 0;
							Connector connector = GetConnectorByPoint(mEPCurve, xyz, out temp);
							Connector connector2 = GetConnectorByPoint(mEPCurve2, xyz2, out temp);
							double num = connector.Origin.DistanceTo(xyz);
							double num2 = connector2.Origin.DistanceTo(xyz2);
							LineExtend lineExtend = new LineExtend(line);
							LineExtend lineExtend2 = new LineExtend(line2);
							bool flag = lineExtend.IsPointOnLine(xyz);
							bool flag2 = lineExtend2.IsPointOnLine(xyz2);
							// Both points lie within their curves. If both are mid-curve, a
							// bridging segment is teed into both. If both are at ends, the ends
							// are trimmed and joined by two elbows. If one is mid-curve and one at
							// an end, a tee and an elbow are used.
							if (flag && flag2) {
								if (num > tolerance && num2 > tolerance) {
									TwoPipeParallelFitting(mEPCurve, mEPCurve2, xyz, xyz2);
								} else if (num2 < tolerance && num < tolerance) {
									BreakMepByTwoPoint(ref mEPCurve, ref mEPCurve2, xyz, xyz2);
								} else {
									TwoPipeVerticallyFitting(mEPCurve, mEPCurve2, xyz, xyz2, lineExtend);
								}
							} else if (!flag && !flag2) {
								BreakMepByTwoPoint(ref mEPCurve, ref mEPCurve2, xyz, xyz2);
							} else if ((flag && num > tolerance) || (flag2 && num2 > tolerance)) {
								TwoPipeVerticallyFitting(mEPCurve, mEPCurve2, xyz, xyz2, lineExtend);
							} else {
								BreakMepByTwoPoint(ref mEPCurve, ref mEPCurve2, xyz, xyz2);
							}
						}
					}
				}
			}
		}

		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private double TwoPipeVerticallyFitting(MEPCurve mepParallel, MEPCurve mepRun, XYZ pointRunParallel, XYZ pointRunMepRun, LineExtend line) {
			double temp = 0;
			MEPCurve lessDiaMepCurve = GetLessDiaMepCurve(pipes);
			MEPCurve mepExtend = null;
			MEPCurve mepBreak = null;
			XYZ pointRunParallel2 = null;
			XYZ ptVertical = null;
			if (line.IsPointOnLine(pointRunParallel) && DistanceBytoPointToLine(mepParallel, pointRunParallel) > tolerance) {
				mepBreak = mepParallel;
				mepExtend = mepRun;
				ptVertical = pointRunMepRun;
				pointRunParallel2 = pointRunParallel;
			} else {
				mepBreak = mepRun;
				mepExtend = mepParallel;
				ptVertical = pointRunParallel;
				pointRunParallel2 = pointRunMepRun;
			}
			MEPCurve mepCurve = CreateDirectionMepCurve(lessDiaMepCurve, pointRunParallel, pointRunMepRun);
			// The extended curve keeps its end farther from ptVertical and moves the other end
			// onto it, so its nearest connector there can take the elbow.
			SplitMepCurveByPoint(ptVertical, ref mepExtend);
			List<Connector> lstParentConnectors = GetConnectedAllConnector(mepBreak);
			List<Connector> lstTemp = new List<Connector>();
			MEPCurve tempMepCurve1 = null;
			MEPCurve tempMepCurve2 = null;
			BreakMepByPoint(mepBreak, pointRunParallel2, lstTemp, out tempMepCurve1, out tempMepCurve2);
			Connector connector = GetConnectorByPoint(mepCurve, pointRunParallel2, out temp);
			if (connector != null && 2 == lstTemp.Count) {
				this.doc.Create.NewTeeFitting(lstTemp.First(), lstTemp.Last(), connector);
				SetConnectedAllConnector(lstParentConnectors, tempMepCurve1);
			}
			Connector connector2 = GetConnectorByPoint(mepExtend, ptVertical, out temp);
			Connector connector3 = GetConnectorByPoint(mepCurve, ptVertical, out temp);
			if (connector2 != null && connector3 != null) {
				this.doc.Create.NewElbowFitting(connector2, connector3);
			}
			return temp;
		}


		[MethodImpl(MethodImplOptions.NoInlining)]
		private void BreakMepByTwoPoint(ref MEPCurve mep1, ref MEPCurve mep2, XYZ ptMep1, XYZ ptMep2) {
			double temp = 0;
			MEPCurve lessDiaMepCurve = GetLessDiaMepCurve(pipes);
			if (lessDiaMepCurve != null) {
				Connector connector = GetConnectorByPoint(mep1, ptMep1, out temp);
				Connector connector2 = GetConnectorByPoint(mep2, ptMep2, out temp);
				if (connector != null && !connector.IsConnected && connector2 != null && !connector2.IsConnected) {
					SplitMepCurveByPoint(ptMep1, ref mep1);
					SplitMepCurveByPoint(ptMep2, ref mep2);
					connector = GetConnectorByPoint(mep1, ptMep1, out temp);
					connector2 = GetConnectorByPoint(mep2, ptMep2, out temp);
					MEPCurve mEPCurve3 = CreateDirectionMepCurve(lessDiaMepCurve, ptMep1, ptMep2);
					Connector connector3 = GetConnectorByPoint(mEPCurve3, ptMep1, out temp);
					if (connector3 != null) {
						this.doc.Create.NewElbowFitting(connector, connector3);
					}
					Connector connector4 = GetConnectorByPoint(mEPCurve3, ptMep2, out temp);
					if (connector4 != null) {
						this.doc.Create.NewElbowFitting(connector2, connector4);
					}
				}
			}
		}

		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private double TwoPipeParallelFitting(MEPCurve mep1, MEPCurve mep2, XYZ pointRunParallel, XYZ pointRunMepRun) {
			double temp = 0;
			MEPCurve lessDiaMepCurve = GetLessDiaMepCurve(pipes);
			if (lessDiaMepCurve != null) {
				MEPCurve mEPCurve3 = CreateDirectionMepCurve(lessDiaMepCurve, pointRunParallel, pointRunMepRun);
				List<Connector> lstParentConnectors = GetConnectedAllConnector(mep1);
				List<Connector> lstParentConnectors2 = GetConnectedAllConnector(mep2);
				List<Connector> lstTemp = new List<Connector>();
				MEPCurve tempMepCurve1 = null;
				MEPCurve tempMepCurve2 = null;
				BreakMepByPoint(mep1, pointRunParallel, lstTemp, out tempMepCurve1, out tempMepCurve2);
				List<Connector> lstTemp2 = new List<Connector>();
				MEPCurve tempMepCurve3 = null;
				MEPCurve tempMepCurve4 = null;
				BreakMepByPoint(mep2, pointRunMepRun, lstTemp2, out tempMepCurve3, out tempMepCurve4);
				Connector connector = GetConnectorByPoint(mEPCurve3, pointRunParallel, out temp);
				if (connector != null && 2 == lstTemp.Count) {
					this.doc.Create.NewTeeFitting(lstTemp.First(), lstTemp.Last(), connector);
					SetConnectedAllConnector(lstParentConnectors, tempMepCurve1);
				}
				Connector connector2 = GetConnectorByPoint(mEPCurve3, pointRunMepRun, out temp);
				if (connector2 != null && 2 == lstTemp2.Count) {
					this.doc.Create.NewTeeFitting(lstTemp2.First(), lstTemp2.Last(), connector2);
					SetConnectedAllConnector(lstParentConnectors2, tempMepCurve3);
				}
			}
			return temp;
		}

		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public MEPCurve CreateDirectionMepCurve(MEPCurve mep, XYZ ptStart, XYZ ptEnd) {
			Line geometryCurve = Line.CreateBound(ptStart, ptEnd);
			MEPCurve mEPCurve = mep.Document.GetElement(ElementTransformUtils.CopyElement(mep.Document, mep.Id, XYZ.Zero).First()) as MEPCurve;
			LocationCurve locationCurve = mEPCurve.Location as LocationCurve;
			locationCurve.Curve = geometryCurve;
			return mEPCurve;
        }

		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public MEPCurve GetLessDiaMepCurve(List<MEPCurve> lstMep) {
			MEPCurve mEPCurve = null;
			double num = double.MaxValue;
			foreach (MEPCurve item in lstMep) {
				if (item.Diameter < num) {
					mEPCurve = item;
					num = item.Diameter;
				}
			}
			return mEPCurve;
		}

		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static XYZ CalcProjPointByPlane(XYZ ptTest, Plane planeProj)
		{
			Transform t = Transform.CreateReflection(planeProj);//关于平面的镜像变换
			XYZ xyz = t.OfPoint(ptTest);//镜像点
			XYZ ptProj = (xyz + ptTest) * 0.5;//中点
			return ptProj;
		}

		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ExtendTwoPipeByIntersectPoint(MEPCurve mep1, MEPCurve mep2, Curve curve1, Curve curve2, IntersectionResultArray result) {
			XYZ xYZPoint = result[0].XYZPoint;
			double temp = 0;
			Connector connector = GetConnectorByPoint(mep1, xYZPoint, out temp);
			Connector connector2 = GetConnectorByPoint(mep2, xYZPoint, out temp);
			double num = connector.Origin.DistanceTo(xYZPoint);
			double num2 = connector2.Origin.DistanceTo(xYZPoint);
			LineExtend lineExtend = new LineExtend(curve1 as Line);
			LineExtend lineExtend2 = new LineExtend(curve2 as Line);
			bool flag = lineExtend.IsPointOnLine(xYZPoint);
			bool flag2 = lineExtend2.IsPointOnLine(xYZPoint);
			if (!flag && !flag2) {
				TwoPipeParallelFitting(mep1, mep2, xYZPoint);
            } else if ((flag && !flag2) || (!flag && flag2)) {
				if ((flag && num > tolerance) || (flag2 && num2 > tolerance)) {
					MEPCurve mEPCurve = null;
					MEPCurve mep = null;
					if (flag) {
						mEPCurve = mep1;
						mep = mep2;
                    } else	{
						mEPCurve = mep2;
						mep = mep1;
					}

                    // The curve holding the point mid-curve is passed as the one to break, and the
                    // other as the branch. Both values are cast to Pipe.
                    VerticallyTwoPipeCrossFitting(mep as Pipe, mEPCurve as Pipe, xYZPoint);
                } else {
					TwoPipeParallelFitting(mep1, mep2, xYZPoint);
                }
			} else if (flag && flag2) {
				if (num < tolerance && num2 < tolerance) {
					TwoPipeParallelFitting(mep1, mep2, xYZPoint);
				} else if (num > tolerance && num2 > tolerance) {
					// Both curves are broken at the same point, and the four halves feed one cross
					// fitting. Neighbours of both are recorded beforehand and reattached to the
					// new copies.
					List<Connector> lstTemp = new List<Connector>();
					List<Connector> lstTemp2 = new List<Connector>();
					MEPCurve tempMepCurve1 = null;
					MEPCurve tempMepCurve2 = null;
					MEPCurve tempMepCurve3 = null;
					MEPCurve tempMepCurve4 = null;
					List<Connector> lstMep1 = GetConnectedAllConnector(mep1);
					List<Connector> lstMep2 = GetConnectedAllConnector(mep2);
					BreakMepByPoint(mep1, xYZPoint, lstTemp, out tempMepCurve1, out tempMepCurve2);
					BreakMepByPoint(mep2, xYZPoint, lstTemp2, out tempMepCurve3, out tempMepCurve4);
					if (lstTemp2.Count == 2 && lstTemp.Count == 2) {
						this.doc.Create.NewCrossFitting(lstTemp.First(), lstTemp.Last(), lstTemp2.First(), lstTemp2.Last());
						SetConnectedAllConnector(lstMep1, tempMepCurve1);
						SetConnectedAllConnector(lstMep2, tempMepCurve3);
					}
				} else if ((num > tolerance && num2 < tolerance) || (num < tolerance && num2 > tolerance)) {
					MEPCurve tempMepCurve5 = null;
					MEPCurve mepCurve = null;
					// The curve whose nearest connector is within tolerance becomes the branch.
					// The other curve, whose nearest connector is farther than tolerance, is
					// broken.
					if (num2 < tolerance) {
						tempMepCurve5 = mep1;
						mepCurve = mep2;
                    } else if (num < tolerance) {
						tempMepCurve5 = mep2;
						mepCurve = mep1;
					}
					VerticallyTwoPipeCrossFitting(mepCurve, tempMepCurve5, xYZPoint);
				}
			}
		}

		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void VerticallyTwoPipeCrossFitting(MEPCurve mepRun, MEPCurve mepVertical, XYZ ptVertical) {
			MEPCurve tempMepCurve1 = null;
			MEPCurve tempMepCurve2 = null;
			List<Connector> lstParentConnectors = GetConnectedAllConnector(mepVertical);
			List<Connector> lstTemp = new List<Connector>();
			if (BreakMepByPoint(mepVertical, ptVertical, lstTemp, out tempMepCurve2, out tempMepCurve1)) {
				SplitMepCurveByPoint(ptVertical, ref mepRun);

				double temp = 0;
				Connector connector = GetConnectorByPoint(mepRun, ptVertical, out temp);
				if (connector != null) {
					this.doc.Create.NewTeeFitting(lstTemp.First(), lstTemp.Last(), connector);
					SetConnectedAllConnector(lstParentConnectors, tempMepCurve2);
				}
			}
		}

		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void SplitMepCurveByPoint(XYZ point, ref MEPCurve geometryCurve) {
			LocationCurve localConnectorAxis = geometryCurve.Location as LocationCurve;
			XYZ xYZ = null;
			XYZ xYZ2 = null;
			XYZ endPoint = localConnectorAxis.Curve.GetEndPoint(0);
			XYZ endPoint2 = localConnectorAxis.Curve.GetEndPoint(1);
			if (endPoint.DistanceTo(point) > endPoint2.DistanceTo(point)) {
				xYZ = endPoint;
				xYZ2 = point;
			} else {
				xYZ = endPoint2;
				xYZ2 = point;
			}

			SplitMepCurveByPoints(geometryCurve, xYZ, xYZ2);
		}

		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void TwoPipeParallelFitting(MEPCurve mep1, MEPCurve mep2, XYZ pointIntersect) {
			double temp = 0;
			Connector connector = GetConnectorByPoint(mep1, pointIntersect, out temp);
			Connector connector2 = GetConnectorByPoint(mep2, pointIntersect, out temp);
			if (!connector.IsConnected || !connector2.IsConnected) {
				SplitMepCurveByMepAndPoint(mep1, pointIntersect, connector);
				SplitMepCurveByMepAndPoint(mep2, pointIntersect, connector2);
				connector = GetConnectorByPoint(mep1, pointIntersect, out temp);
				connector2 = GetConnectorByPoint(mep2, pointIntersect, out temp);
				this.doc.Create.NewElbowFitting(connector, connector2);
			}
		}

		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void SplitMepCurveByMepAndPoint(MEPCurve mep2, XYZ point, Connector conn2) {
			Connector parentConnector = GetOtherConnector(mep2, conn2);
			SplitMepCurveByPoints(mep2, parentConnector.Origin, point);
		}

		
		[MethodImpl(MethodImplOptions.NoInlining)]
        private static void SplitMepCurveByPoints(MEPCurve mepCurve, XYZ p1, XYZ p2) {

            LocationCurve localCurve = mepCurve.Location as LocationCurve;
            XYZ xyz0 = localCurve.Curve.GetEndPoint(0);
            XYZ xyz1 = localCurve.Curve.GetEndPoint(1);

            XYZ xyzSub1 = (xyz1 - xyz0).Normalize();
            XYZ xyzNew = (p2 - p1).Normalize();

			if (xyzNew.IsAlmostEqualTo(xyzSub1, tolerance2)) {
				localCurve.Curve = Line.CreateBound(p1, p2);
            } else {
				localCurve.Curve = Line.CreateBound(p2, p1);
			}
        }

		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void TwoPipeIntersect() {
			MEPCurve mepCurve = pipes.First();
			MEPCurve mepCurve2 = pipes.Last();
			XYZ pointIntersection = null;
			double dOffset = 0;
			if (IsHoriMepCurve(mepCurve) && IsHoriMepCurve(mepCurve2) && IsTwoPipeHasLevelOffset(pipes, out dOffset) && IsTwoPipeIntersection(pipes, out pointIntersection)) {
				hasAction = true;
				MEPCurve temp = null;
				// mep2 is a curve on which the crossing falls mid-curve. temp is a curve the
				// crossing lies off.
				MEPCurve mep2 = PipeHeightDiffMakeFitting(pipes, pointIntersection, out temp);
				if (mep2 != null) {
					// The crossing is mid-curve without a curve it lies off, so both curves are
					// broken and teed to a vertical segment between their heights.
					if (temp == null) {
						Curve curve = (mepCurve.Location as LocationCurve).Curve;
						Curve curve2 = (mepCurve2.Location as LocationCurve).Curve;
						double zStart = curve.GetEndPoint(0).Z;
						double zStart2 = curve2.GetEndPoint(0).Z;
						XYZ ptPipe = new XYZ(pointIntersection.X, pointIntersection.Y, zStart);
						XYZ ptPipe2 = new XYZ(pointIntersection.X, pointIntersection.Y, zStart2);
						TwoPipeParallelFitting(mepCurve, mepCurve2, ptPipe, ptPipe2);
						return;
					}
					XYZ xYZ = null;
					XYZ xYZ2 = null;
					Curve geometryCurve = (temp.Location as LocationCurve).Curve;
					XYZ endPoint = geometryCurve.GetEndPoint(0);
					XYZ endPoint2 = geometryCurve.GetEndPoint(1);
					// Trims temp so its end lands on the crossing point at temp's own height. The
					// farther endpoint is kept.
					XYZ yz = new XYZ(pointIntersection.X, pointIntersection.Y, endPoint.Z);
					double num = endPoint.DistanceTo(yz);
					double num2 = endPoint2.DistanceTo(yz);
					if (num > num2) {
						xYZ = endPoint;
						xYZ2 = yz;
                    } else {
						xYZ = endPoint2;
						xYZ2 = yz;
					}

					geometryCurve = Line.CreateBound(xYZ, xYZ2);
					SplitMepCurveByPoints(temp, xYZ, xYZ2);

					List<Connector> lstParentConnectors = GetConnectedAllConnector(mep2);
					List<Connector> lstTemp = new List<Connector>();
					MEPCurve tempMepCurve1 = null;
					MEPCurve tempMepCurve2 = null;
					if (BreakMepByPoint(mep2, pointIntersection, lstTemp, out tempMepCurve1, out tempMepCurve2)) {
						xYZ = new XYZ(pointIntersection.X, pointIntersection.Y, endPoint.Z);
						xYZ2 = new XYZ(pointIntersection.X, pointIntersection.Y, lstTemp.First().Origin.Z);
						Line geometryCurve2 = Line.CreateBound(xYZ, xYZ2);
						// The vertical riser is copied from temp and runs from temp's height to
						// the height of mep2's break. It gets an elbow at temp and a tee into
						// mep2's halves.
						MEPCurve mEPCurve3 = (this.doc.GetElement(ElementTransformUtils.CopyElement(doc, temp.Id, XYZ.Zero).First()) as MEPCurve);
						LocationCurve localConnectorAxis = mEPCurve3.Location as LocationCurve;
						localConnectorAxis.Curve = geometryCurve2;
						double temp3 = 0;
						Connector connector = GetConnectorByPoint(mEPCurve3, xYZ, out temp3);
						Connector connector2 = GetConnectorByPoint(mEPCurve3, xYZ2, out temp3);
						Connector connector3 = GetConnectorByPoint(temp, xYZ, out temp3);
						if (connector3 != null && connector != null) {
							this.doc.Create.NewElbowFitting(connector3, connector);
						}
						if (connector2 != null) {
							this.doc.Create.NewTeeFitting(lstTemp.First(), lstTemp.Last(), connector2);
							SetConnectedAllConnector(lstParentConnectors, tempMepCurve1);
						}
					}
				} else {
					// The crossing is mid-curve on neither curve, so each curve is extended to the
					// crossing at its own height and joined by two elbows through a new vertical
					// segment.
					Curve curve3 = (mepCurve.Location as LocationCurve).Curve;
					Curve curve4 = (mepCurve2.Location as LocationCurve).Curve;
					double z = curve3.GetEndPoint(0).Z;
					double z2 = curve4.GetEndPoint(0).Z;
					XYZ ptPipe3 = new XYZ(pointIntersection.X, pointIntersection.Y, z);
					XYZ ptPipe4 = new XYZ(pointIntersection.X, pointIntersection.Y, z2);
					BreakMepByTwoPoint(ref mepCurve, ref mepCurve2, ptPipe3, ptPipe4);
				}
			}
		}


		[MethodImpl(MethodImplOptions.NoInlining)]
		private void TwoPipeJoin() {
			MEPCurve mepCurve = pipes.First();
			MEPCurve mepCurve2 = pipes.Last();
			if (IsRiserMepCurve(mepCurve) && IsRiserMepCurve(mepCurve2)) {
				hasAction = true;
			}

			if (hasAction && IsTwoPipeOnSameLine(pipes)) {
				Connector connector = null;
				Connector connector2 = null;
				double num = double.MaxValue;
				foreach (Connector connector6 in mepCurve.ConnectorManager.Connectors) {
					foreach (Connector connector7 in mepCurve2.ConnectorManager.Connectors) {
						double num2 = connector6.Origin.DistanceTo(connector7.Origin);
						if (num2 < num) {
							connector = connector6;
							connector2 = connector7;
							num = num2;
						}
					}
				}

				Connector connector3 = null;
				Connector connector4 = null;
				double num3 = double.MinValue;
				foreach (Connector connector8 in mepCurve.ConnectorManager.Connectors) {
					foreach (Connector connector9 in mepCurve2.ConnectorManager.Connectors) {
						double num4 = connector8.Origin.DistanceTo(connector9.Origin);
						if (num4 > num3) {
							connector3 = connector8;
							connector4 = connector9;
							num3 = num4;
						}
					}
				}

				if (connector != null && connector2 != null) {
					// With equal radii, a single curve copied from the first spans the outer ends
					// and takes over their outside neighbours, and then both originals are
					// deleted. With different radii, a transition fitting joins the facing ends.
					if (Math.Abs(connector2.Radius - connector.Radius) < 1E-07) {
						Connector connectorByConnector = GetConnectorByConnector(connector3);
						Connector connectorByConnector2 = GetConnectorByConnector(connector4);
						XYZ xYZ = connector3.Origin;
						XYZ xYZ2 = connector4.Origin;
						Line geometryCurve = Line.CreateBound(xYZ, xYZ2);
						MEPCurve mEPCurve = CreateDirectionMepCurve(mepCurve, xYZ, xYZ2);
						if (mEPCurve != null) {
							if (connectorByConnector != null) {
								// num is reused only as a discard for the out value.
								Connector connectorByPoint = GetConnectorByPoint(mEPCurve, connectorByConnector.Origin, out num);
								if (connectorByPoint != null) {
									connectorByPoint.ConnectTo(connectorByConnector);
								}
							}
							if (connectorByConnector2 != null) {
								Connector connectorByPoint2 = GetConnectorByPoint(mEPCurve, connectorByConnector2.Origin, out num);
								if (connectorByPoint2 != null) {
									connectorByPoint2.ConnectTo(connectorByConnector2);
								}
							}
							this.doc.Delete(mepCurve.Id);
							this.doc.Delete(mepCurve2.Id);
						}
                    } else {
						this.doc.Create.NewTransitionFitting(connector, connector2);
					}
				}
			}
		}

		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool HasRiser(List<MEPCurve> mepCurves) {
			foreach (MEPCurve mepCurve in mepCurves) {
				if (IsRiserMepCurve(mepCurve)) {
					return true;
				}
			}
			return false;
		}

		#endregion

		#region tools

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool IsRiserMepCurve(MEPCurve mepCurve) {
			try {
				foreach (Connector connector in mepCurve.ConnectorManager.Connectors) {
					if (connector.CoordinateSystem.BasisZ.IsAlmostEqualTo(XYZ.BasisZ, tolerance2) || connector.CoordinateSystem.BasisZ.IsAlmostEqualTo(-XYZ.BasisZ, tolerance2)) {
						return true;
					}
				}
			} catch (Exception) {
				return false;
			}
			return false;
		}

		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool IsHoriMepCurve(MEPCurve mepCurve) {
			try {
				foreach (Connector connector in mepCurve.ConnectorManager.Connectors) {
					if (!connector.CoordinateSystem.BasisZ.IsAlmostEqualTo(XYZ.BasisZ, tolerance2) && !connector.CoordinateSystem.BasisZ.IsAlmostEqualTo(-XYZ.BasisZ, tolerance2)) {
						return true;
					}
				}
			} catch (Exception) {
				return false;
			}
			return false;
		}

		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool IsTwoPipeOnSameLine(List<MEPCurve> lstPipe) {
			try {
				MEPCurve mEPCurve = lstPipe.First();
				LineExtend lineExtend = new LineExtend((mEPCurve.Location as LocationCurve).Curve as Line);
				MEPCurve mEPCurve2 = lstPipe.Last();
				Line localConnectorAxis = (mEPCurve2.Location as LocationCurve).Curve as Line;
				return lineExtend.IsLineOnLine(localConnectorAxis);
			} catch (Exception) {
				return false;
			}
		}

		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool IsTwoPipeIntersection(List<MEPCurve> lstPipe, out XYZ ptInter) {
			ptInter = null;
			try {
				Line localConnectorAxis = (lstPipe.First().Location as LocationCurve).Curve as Line;
				Line localConnectorAxis2 = (lstPipe.Last().Location as LocationCurve).Curve as Line;
				XYZ endPoint = localConnectorAxis.GetEndPoint(0);
				XYZ origin = new XYZ(endPoint.X, endPoint.Y, 0.0);
				XYZ basisX = localConnectorAxis.Direction;
				XYZ endPoint2 = localConnectorAxis2.GetEndPoint(1);
				XYZ origin2 = new XYZ(endPoint2.X, endPoint2.Y, 0.0);
				XYZ basisX2 = localConnectorAxis2.Direction;
				Line curveA = Line.CreateUnbound(origin, basisX);
				Line curveB = Line.CreateUnbound(origin2, basisX2);
				IntersectionResultArray intersectionResultArray = null;
				curveA.Intersect(curveB, out intersectionResultArray);
				if (null != intersectionResultArray && intersectionResultArray.Size == 1) {
					ptInter = intersectionResultArray[0].XYZPoint;
					return true;
				}
			} catch (Exception) {
				return false;
			}
			return false;
		}

		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool IsTwoPipeHasLevelOffset(List<MEPCurve> lstPipe, out double dOffset) {
			dOffset = 0.0;
			try {
				XYZ endPoint = (lstPipe.First().Location as LocationCurve).Curve.GetEndPoint(0);
				XYZ endPoint2 = (lstPipe.Last().Location as LocationCurve).Curve.GetEndPoint(0);
				if (endPoint.Z > endPoint2.Z) {
					dOffset = endPoint.Z - endPoint2.Z;
                } else {
					dOffset = endPoint2.Z - endPoint.Z;
				}

				if (Math.Abs(endPoint.Z - endPoint2.Z) > 1E-07) {
					return true;
				}
			} catch (Exception) {
				return false;
			}
			return false;
		}

		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static bool BreakMepByPoint(MEPCurve geometryCurve, XYZ point, List<Connector> lstCon, out MEPCurve mepCurveNew, out MEPCurve mepCurveOld) {
			mepCurveNew = null;
			mepCurveOld = null;
			try {
				LocationCurve localConnectorAxis = geometryCurve.Location as LocationCurve;
				Curve curve = localConnectorAxis.Curve.Clone();
				curve.MakeUnbound();
				XYZ xYZPoint = curve.Project(point).XYZPoint;
				List<Connector> lstTemp = GetEndConByGeometry(geometryCurve, xYZPoint);
				// A curve whose connectors do not yield both a nearest and a farthest connector
				// cannot be split.
				if (lstTemp.Count != 2) {
					return false;
				}
				Line line = Line.CreateBound(lstTemp.First().Origin, xYZPoint);
				Line line2 = Line.CreateBound(xYZPoint, lstTemp.Last().Origin);
				mepCurveNew = (geometryCurve.Document.GetElement(ElementTransformUtils.CopyElement(geometryCurve.Document, geometryCurve.Id, XYZ.Zero).First()) as MEPCurve);
				LocationCurve localConnectorAxis2 = mepCurveNew.Location as LocationCurve;
				Line localConnectorAxis3 = localConnectorAxis2.Curve as Line;
				if (null != localConnectorAxis3 && !localConnectorAxis3.Direction.IsAlmostEqualTo(line.Direction)) {
					line = Line.CreateBound(xYZPoint, lstTemp.First().Origin);
				}

				localConnectorAxis2.Curve = line;
				Line localConnectorAxis4 = localConnectorAxis.Curve as Line;
				if (null != localConnectorAxis4 && !localConnectorAxis4.Direction.IsAlmostEqualTo(line2.Direction)) {
					line2 = Line.CreateBound(lstTemp.Last().Origin, xYZPoint);
				}

				localConnectorAxis.Curve = line2;
				mepCurveOld = geometryCurve;
				double temp = 0;
				Connector connector = GetConnectorByPoint(mepCurveOld, xYZPoint, out temp);
				Connector connector2 = GetConnectorByPoint(mepCurveNew, xYZPoint, out temp);
				if (connector != null && connector2 != null) {
					lstCon.Add(connector);
					lstCon.Add(connector2);
                } else	{
					return false;
				}
            } catch (Exception) {
				return false;
			}
			return true;
		}

		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static List<Connector> GetEndConByGeometry(MEPCurve mep, XYZ pt) {
			List<Connector> lstConn = new List<Connector>();
			double num = double.MaxValue;
			Connector connector = null;
			foreach (Connector connector3 in mep.ConnectorManager.Connectors) {
				double num2 = pt.DistanceTo(connector3.Origin);
				if (num2 < num) {
					num = num2;
					connector = connector3;
				}
			}

			num = double.MinValue;
			Connector connector2 = null;
			foreach (Connector connector4 in mep.ConnectorManager.Connectors) {
				double num3 = pt.DistanceTo(connector4.Origin);
				if (num3 > num) {
					num = num3;
					connector2 = connector4;
				}
			}
			if (connector != null && connector2 != null) {
				lstConn.Add(connector);
				lstConn.Add(connector2);
			}
			return lstConn;
		}


		[MethodImpl(MethodImplOptions.NoInlining)]
		private static Connector GetConnectorByPoint(MEPCurve geometryCurve, XYZ worldPoint, out double dOffet) {
			if (geometryCurve == null || worldPoint == null) {
				dOffet = -1.0;
				return null;
			}
			double num = double.MaxValue;
			Connector result = null;
			ConnectorSetIterator connectorSetIterator = geometryCurve.ConnectorManager.Connectors.ForwardIterator();
			while (connectorSetIterator.MoveNext()) {
				Connector connector;
				if ((connector = (connectorSetIterator.Current as Connector)) != null) {
					XYZ origin = connector.Origin;
					XYZ value = worldPoint;
					double num2 = value.DistanceTo(origin);
					if (num2 < num) {
						num = num2;
						result = connector;
					}
				}
			}
			dOffet = num;
			return result;
		}


		[MethodImpl(MethodImplOptions.NoInlining)]
		private static MEPCurve PipeHeightDiffMakeFitting(List<MEPCurve> lstPipe, XYZ ptInter, out MEPCurve horizontalPipe) {
			horizontalPipe = null;
			MEPCurve result = null;
			foreach (MEPCurve mEPCurve in lstPipe) {
				Line localConnectorAxis = (mEPCurve.Location as LocationCurve).Curve as Line;
				Line curveA = localConnectorAxis.Clone() as Line;
				curveA.MakeUnbound();
				XYZ xYZPoint = curveA.Project(ptInter).XYZPoint;
				double num = DistanceBytoPointToLine(mEPCurve, xYZPoint);
				LineExtend lineExtend = new LineExtend(localConnectorAxis);
				if (lineExtend.IsPointOnLine(xYZPoint)) {
					if (num > tolerance) {
						result = mEPCurve;
					}
				} else {
					horizontalPipe = mEPCurve;
				}
			}

			return result;
		}


		[MethodImpl(MethodImplOptions.NoInlining)]
		private static double DistanceBytoPointToLine(MEPCurve geometryCurve, XYZ point) {
			Curve curve = (geometryCurve.Location as LocationCurve).Curve;
			XYZ endPoint = curve.GetEndPoint(0);
			XYZ endPoint2 = curve.GetEndPoint(1);
			double num = endPoint.DistanceTo(point);
			double num2 = endPoint2.DistanceTo(point);
			return (!(num > num2)) ? num : num2;
		}

		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static Connector GetOtherConnector(MEPCurve mep, Connector connectorCurrent) {
			foreach (Connector item in mep.ConnectorManager.Connectors) {
				if (!(item.Id == connectorCurrent.Id)) {
					return item;
				}
			}
			return null;
		}


		[MethodImpl(MethodImplOptions.NoInlining)]
		private static Connector GetConnectorByConnector(Connector conn1) {
			Connector result = null;
			if (conn1 != null) {
				if (conn1.IsConnected) {
					ConnectorSet allRefs = conn1.AllRefs;
					ConnectorSetIterator connectorSetIterator = allRefs.ForwardIterator();
					while (connectorSetIterator.MoveNext()) {
						Connector connector;
						if ((connector = (connectorSetIterator.Current as Connector)) != null && connector.Owner.UniqueId != conn1.Owner.UniqueId && (connector.ConnectorType == ConnectorType.End || connector.ConnectorType == ConnectorType.Curve || connector.ConnectorType == ConnectorType.Physical)) {
							result = connector;
							break;
						}
					}
                }
			}
			return result;
		}

		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static List<Connector> GetConnectedAllConnector(MEPCurve mep) {
			List<Connector> list = new List<Connector>();
			List<Connector> result = new List<Connector>();
			foreach (Connector connector in mep.ConnectorManager.Connectors) {
				Connector connectorByConnector = GetConnectorByConnector(connector);
				if (connectorByConnector != null) {
					result.Add(connectorByConnector);
				}
			}
			return result;
		}

		#endregion

		public bool HasAction => hasAction;

		[MethodImpl(MethodImplOptions.NoInlining)]
		static RiserAutoConnectUtil() {
			tolerance = 0.06561679790026247;
			tolerance2 = 0.02;
		}
	}
}
