/*
 * Connects pairs of ducts with takeoff or elbow fittings, and checks or moves an air terminal
 * against a duct. The takeoff methods wrap each duct and its pick point in PipeExtend, call
 * ChangeFirstTakeOff with the given family symbol, regenerate, and intersect the two ducts. The
 * duct whose curve holds the intersection becomes the main duct, and the other duct supplies its
 * nearest connector. The elbow methods join the connectors nearest the intersection.
 * CheckTerminalBeCovered classifies the terminal connector with JudgeFamilyInstanceConn, returns
 * the result through connType, and runs one of three checks; a caller can then pass that connType
 * to MoveTerminal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Mechanical;
using JalleNia.CloudFamily.Utils.MepCurveHelp;
using JalleNia.CloudFamily.Utils.FamilyHelp;
using Autodesk.Revit.Attributes;
using JalleNia.CloudFamily.RevitAPI2016;
using System.Collections;
using System.Security.Policy;
using static System.Windows.Forms.VisualStyles.VisualStyleElement.TrackBar;

namespace JalleNia.CloudFamily.Utils.ConnectHelp
{
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    public partial class DuctConnectHelp
    {
        /// <summary>
        /// Three distinct codes that JudgeFamilyInstanceConn writes into connType: types when the
        /// connector axis is parallel to the duct, typeh when the axis is vertical, and typev when
        /// the axis crossed with the duct direction is vertical. CheckTerminalBeCovered and
        /// MoveTerminal switch on these values, and -1 means none matched.
        /// </summary>
        const int types = 11;
        const int typev = 22;
        const int typeh = 33;

        /// <summary>
        /// 接线默认接法最顶上或者最右边
        /// </summary>
        const int RightOrTop = 1;

        /// <summary>
        /// 当前接线接法
        /// </summary>
        private int connectPosition;

        /// <summary>
        /// 构造函数
        /// </summary>
        public DuctConnectHelp()
        {
            // Every new instance starts with connectPosition set to RightOrTop, which is 1.
            connectPosition = RightOrTop;
        }

        #region 方法一：风管延长自动连接
        /// <summary>
        /// 连接风管T字管件
        /// </summary>
        /// <param name="ducts">实际选择的两段风管</param>
        /// <param name="xyzs">实际选择风管的拾取点位置</param>
        /// <param name="fs">族符号</param>
        /// <returns>T字管件</returns>
        public FamilyInstance TakeOffFitting(IList<Duct> ducts, IList<XYZ> xyzs, FamilySymbol fs)
        {
            FamilyInstance fi = null;
            try
            {
                // Needs at least two ducts and two points, and any extra ones are ignored.
                // ducts[0] is the tap, ducts[1] is the header, and only the header gets
                // ChangeFirstTakeOff here.
                if (ducts.Count < 2 || xyzs.Count < 2)
                {
                    throw new ArgumentNullException("ducts/xyzs", "当前风管数量或者点小于2，请检查");
                }
                Document doc = ducts[0].Document;
                PipeExtend<Duct> pipeTap = new PipeExtend<Duct>(ducts[0], xyzs[0]);
                PipeExtend<Duct> pipeHeader = new PipeExtend<Duct>(ducts[1], xyzs[1]);
                pipeHeader.ChangeFirstTakeOff(fs);
                // Regenerates so the document reflects what ChangeFirstTakeOff did before the
                // intersection and connectors are read.
                doc.Regenerate();
                // If the ducts do not intersect, nothing is thrown and the method returns null.
                XYZ point = pipeTap.IntersectionPoint(pipeHeader.Piping);
                if (null != point)
                {
                    Duct pipingL = null;
                    Connector fit = null;
                    // The duct whose curve contains the intersection is passed as the main curve
                    // of NewTakeoffFitting, and the other duct gives the connector nearest the
                    // point as the branch end. If the point lies on neither curve, pipingL stays
                    // null and the exception below is thrown.
                    if (pipeTap.IsPointOnPipingCurve(point))
                    {
                        pipingL = pipeTap.Piping;
                        fit = pipeHeader.GetAppropriateConnector(point);
                    }
                    else if (pipeHeader.IsPointOnPipingCurve(point))
                    {
                        pipingL = pipeHeader.Piping;
                        fit = pipeTap.GetAppropriateConnector(point);
                    }
                    // An already connected branch connector also leads to the exception, so a
                    // second run on the same pair fails rather than stacking fittings.
                    if (null != pipingL && null != fit && !fit.IsConnected)
                    {
                        fi = doc.Create.NewTakeoffFitting(fit, pipingL);
                    }
                    else
                    {
                        throw new Exception("未检测到符合条件的选中线");
                    }
                }

                return fi;
            }
            catch (Exception e)
            {
                fi = null;
                throw e;
            }
        }
        /// <summary>
        /// 连接风管T字管件
        /// </summary>
        /// <param name="ducts">实际选择的两段风管</param>
        /// <param name="xyzs">实际选择风管的拾取点位置</param>
        /// <param name="fs">族符号</param>
        /// <returns>T字管件</returns>
        public FamilyInstance NewTakeOffFitting(IList<Duct> ducts, IList<XYZ> xyzs, FamilySymbol fs)
        {
            FamilyInstance fi = null;
            try
            {
                if (ducts.Count < 2 || xyzs.Count < 2)
                {
                    throw new ArgumentNullException("ducts/xyzs", "当前风管数量或者点小于2，请检查");
                }
                Document doc = ducts[0].Document;
                PipeExtend<Duct> pipeTap = new PipeExtend<Duct>(ducts[0], xyzs[0]);
                PipeExtend<Duct> pipeHeader = new PipeExtend<Duct>(ducts[1], xyzs[1]);
                // Same flow as TakeOffFitting, except ChangeFirstTakeOff is applied to both ducts,
                // not only the header.
                pipeTap.ChangeFirstTakeOff(fs);
                pipeHeader.ChangeFirstTakeOff(fs);
                doc.Regenerate();
                XYZ point = pipeTap.IntersectionPoint(pipeHeader.Piping);
                if (null != point)
                {
                    Duct pipingL = null;
                    Connector fit = null;
                    if (pipeTap.IsPointOnPipingCurve(point))
                    {
                        pipingL = pipeTap.Piping;
                        fit = pipeHeader.GetAppropriateConnector(point);
                    }
                    else if (pipeHeader.IsPointOnPipingCurve(point))
                    {
                        pipingL = pipeHeader.Piping;
                        fit = pipeTap.GetAppropriateConnector(point);
                    }
                    if (null != pipingL && null != fit && !fit.IsConnected)
                    {
                        fi = doc.Create.NewTakeoffFitting(fit, pipingL);
                    }
                    else
                    {
                        throw new Exception("未检测到符合条件的选中线");
                    }
                }
                return fi;
            }
            catch (Exception e)
            {
                fi = null;
                throw e;
            }
        }
        /// <summary>
        /// 连接风管T字管件
        /// </summary>
        /// <param name="ducts">实际选择的两段风管</param>
        /// <param name="xyzs">实际选择风管的拾取点位置</param>
        /// <param name="fs">族符号</param>
        /// <returns>T字管件</returns>
        public FamilyInstance NewTakeOffFitting(IList<Duct> ducts, IList<XYZ> xyzs, FamilySymbol fs, ref String connMSG)
        {
            FamilyInstance fi = null;
            try
            {
                // This overload reports rule failures through connMSG and returns null instead of
                // throwing. It needs exactly two ducts and two points, and only exceptions raised
                // inside the Revit calls still reach the caller.
                if (ducts.Count != 2 || xyzs.Count != 2)
                {
                    connMSG = "当前选择不属于两个风管，请检查";
                    return fi;
                }
                Document doc = ducts[0].Document;
                PipeExtend<Duct> pipeTap = new PipeExtend<Duct>(ducts[0], xyzs[0]);
                PipeExtend<Duct> pipeHeader = new PipeExtend<Duct>(ducts[1], xyzs[1]);

                // Picking the same element twice is caught by comparing UniqueId before any change
                // is made to the model.
                if (pipeHeader.Piping.UniqueId.Equals(pipeTap.Piping.UniqueId))
                {
                    connMSG = "所选择的风管管道是同一个管道，请检查";
                    return fi;
                }
                // The lines run between each duct's start and end connector origins, and the
                // perpendicularity test happens before anything in the document is modified.
                LineExtend lineTap = new LineExtend(pipeTap.StartConnector.Origin, pipeTap.EndConnector.Origin);
                LineExtend lineHeader = new LineExtend(pipeHeader.StartConnector.Origin, pipeHeader.EndConnector.Origin);
                //将相互垂直的放在前面
                if (!lineTap.IsVertical(lineHeader.Line))
                {
                    connMSG = "所选择的风管并未垂直，请检查";
                    return fi;
                }
                if (fs == null)
                {
                    // With no family symbol, the work goes to NewSomeConnect and null is returned.
                    // connMSG keeps whatever value the caller passed in, so the caller cannot tell
                    // this path from success by the message.
                    NewSomeConnect(ducts);
                    return null;
                }
                // Both ChangeFirstTakeOff calls run before either result is checked.
                bool tapFlag = pipeTap.ChangeFirstTakeOff(fs);
                bool headerFlag = pipeHeader.ChangeFirstTakeOff(fs);

                if (!tapFlag || !headerFlag)
                {
                    connMSG = "添加弯通实例时发生了错误";
                    return fi;
                }

                doc.Regenerate();
                // Uses the IntersectionPoint overload that takes a true flag. A null result is
                // reported with the same not-perpendicular message as the earlier check.
                XYZ point = pipeTap.IntersectionPoint(true, pipeHeader.Piping);
                if (null == point)
                {
                    connMSG = "所选择的风管并未垂直，请检查";
                    return fi;
                }
                Duct pipingL = null;
                Connector fit = null;
                // Same main and branch choice as in TakeOffFitting, but each way of failing gets
                // its own message.
                if (pipeTap.IsPointOnPipingCurve(point))
                {
                    pipingL = pipeTap.Piping;
                    fit = pipeHeader.GetAppropriateConnector(point);
                }
                else if (pipeHeader.IsPointOnPipingCurve(point))
                {
                    pipingL = pipeHeader.Piping;
                    fit = pipeTap.GetAppropriateConnector(point);
                }
                if (null == pipingL || null == fit)
                {
                    connMSG = "未检查到相应的风管管道，请检查";
                    return fi;
                }
                if (fit.IsConnected)
                {
                    connMSG = "连接点已经有其他构建，请检查";
                    return fi;
                }
                fi = doc.Create.NewTakeoffFitting(fit, pipingL);
                return fi;
            }
            catch (Exception e)
            {
                fi = null;
                throw e;
            }
        }

        /// <summary>
        /// 连接弯头
        /// </summary>
        /// <param name="ducts">传入的风管</param>
        /// <returns>是否成功</returns>
        public bool NewElbowFitting(IList<Duct> ducts)
        {
            // Returns false with no exception when there is no intersection, a connector is
            // missing, or a connector is already connected. Any exception thrown inside, including
            // the count check, is replaced by one generic message, so the original cause is lost.
            bool flag = false;
            try
            {
                if (ducts.Count < 2)
                {
                    throw new ArgumentNullException("当前拾取风管小于2，请检查", "ducts");
                }
                Document doc = ducts[0].Document;
                // Built without pick points, so the connectors are chosen only by how near they
                // are to the intersection.
                PipeExtend<Duct> pipeStart = new PipeExtend<Duct>(ducts[0]);
                //获取主管
                PipeExtend<Duct> pipeEnd = new PipeExtend<Duct>(ducts[1]);
                //求交点
                XYZ point = pipeStart.IntersectionPoint(pipeEnd.Piping);
                if (null != point)
                {
                    //获取当前最近的Connetor,交点附近选择点个数大于1的可以使用
                    Connector startConnector = pipeStart.GetAppropriateConnector(point);
                    Connector endConnector = pipeEnd.GetAppropriateConnector(point);

                    if (null != startConnector && null != endConnector && !startConnector.IsConnected && !endConnector.IsConnected)
                    {
                        doc.Create.NewElbowFitting(startConnector, endConnector);
                        flag = true;
                    }
                }
                // The document regenerates even when no elbow was created.
                doc.Regenerate();
                return flag;
            }
            catch (Exception)
            {
                flag = false;
                throw new Exception("异常原因：弯通不满足构建相连接的条件");
            }
        }

        /// <summary>
        /// 连接弯头，可以拿到未连接原因
        /// </summary>
        /// <param name="ducts">传入的风管</param>
        /// <param name="connMSG">可能的报错原因和相应的校验规则</param>
        /// <returns>是否成功</returns>
        public bool NewElbowFitting(IList<Duct> ducts, ref string connMSG)
        {
            bool flag = false;
            try
            {
                // Needs exactly two ducts, and each failing rule sets its own connMSG. Regenerate
                // runs only after an elbow has been created.
                if (ducts.Count != 2)
                {
                    connMSG = "校验不满足规则，弯通只能搭连两段风管，请检查";
                    return false;
                }
                Document doc = ducts[0].Document;
                PipeExtend<Duct> pipeStart = new PipeExtend<Duct>(ducts[0]);
                PipeExtend<Duct> pipeEnd = new PipeExtend<Duct>(ducts[1]);
                //求交点
                XYZ point = pipeStart.IntersectionPoint(pipeEnd.Piping);
                if (null == point)
                {
                    connMSG = "风管无交点添加弯通，请检查";
                    return false;
                }
                Connector startConnector = pipeStart.GetAppropriateConnector(point);
                Connector endConnector = pipeEnd.GetAppropriateConnector(point);

                // A null connector on either duct means no suitable connector was found near the
                // intersection.
                if (null == startConnector || null == endConnector)
                {
                    connMSG = "弯通搭连风管型号不匹配，请检查";
                    return false;
                }

                if (startConnector.IsConnected || endConnector.IsConnected)
                {
                    connMSG = "连接点已经有其他构建，请检查";
                    return false;
                }

                doc.Create.NewElbowFitting(startConnector, endConnector);
                flag = true;

                doc.Regenerate();
                return flag;
            }
            catch (Exception)
            {
                flag = false;
                throw new Exception("异常原因：弯通不满足构建相连接的条件");
            }
        }

        /// <summary>
        /// 检查风口是否在干管包围内
        /// </summary>
        /// <param name="duct">当前风管</param>
        /// <param name="terminal">当前风口</param>
        /// <param name="connType">连接的形式</param>
        /// <param name="beOnConn">当前风口、风管布置是否允许在管上</param>
        /// <returns>校验不通过的原因，通过时为空</returns>
        public string CheckTerminalBeCovered(Duct duct, FamilyInstance terminal, ref int connType, bool beOnConn = true)
        {
            //检查未通过代表性的语句
            List<string> errRep = StandardError();
            // An empty string means the terminal passed. connType is filled by
            // JudgeFamilyInstanceConn and stays -1 when classification fails, and that case
            // returns the first standard error.
            PipeExtend<Duct> hyDuct = new PipeExtend<Duct>(duct);
            Connector connector = RevitToolsHelp.GetElementConnector(Domain.DomainHvac, terminal);

            bool flag =JudgeFamilyInstanceConn(hyDuct, connector, ref connType);

            if (!flag)
            {
                return errRep[0];
            }
            string content = "";
            switch (connType)
            {
                case types:
                    content = ConnTypes(connector, hyDuct);
                    break;
                case typeh:
                    content = ConnTypeh(hyDuct, terminal);
                    break;
                case typev:
                    // The typev check runs with isWidth false, so the height comparisons in
                    // CheckConnTypev are used, and beOnConn is passed through unchanged.
                    content = CheckConnTypev(connector, hyDuct, false, beOnConn);
                    break;
                default:
                    content = errRep[0];
                        break;
            }

            return content;
        }

        /// <summary>
        /// 移动风口
        /// </summary>
        /// <param name="duct">风管</param>
        /// <param name="terminal">风口</param>
        /// <param name="connType">连接的形式</param>
        public void MoveTerminal(Duct duct, FamilyInstance terminal, int connType)
        {
            // changeDis is 1.5 times GetDiameter. For example, a value of 0.4 gives 0.6: the
            // target lies 0.6 beyond the nearer duct end, or 0.6 behind the terminal's projection
            // on the duct axis. The terminal is then translated so its connector origin lands on
            // the target.
            Connector connector = RevitToolsHelp.GetElementConnector(Domain.DomainHvac, terminal);

            PipeExtend<Duct> hyDuct = new PipeExtend<Duct>(duct);
            XYZ startPoint = hyDuct.StartConnector.Origin;
            XYZ endPoint = hyDuct.EndConnector.Origin;
            LineExtend line = new LineExtend(startPoint, endPoint);
            // Unbounding the axis lets the projection fall beyond the duct ends.
            line.MakeUnBound();
            double hyDuctRadius = hyDuct.GetDiameter();
            double changeDis = hyDuctRadius * 1.5;
            XYZ endP = null;

            switch (connType)
            {
                case types:
                    // Takes the duct end nearer the terminal connector, and a tie picks the start.
                    // The target is pushed outward along that end connector's BasisZ.
                    Connector con = startPoint.DistanceTo(connector.Origin) > endPoint.DistanceTo(connector.Origin) ? hyDuct.EndConnector.Connector : hyDuct.StartConnector.Connector;
                    endP = con.Origin.Add(con.CoordinateSystem.BasisZ * changeDis);
                    break;
                case typev:
                case typeh:
                    // The offset runs against the terminal connector's BasisZ, so the connector
                    // origin ends up changeDis away from the duct axis point nearest to it.
                    XYZ pro = line.GetProject(connector.Origin); //此点和风口去确定最短距离，即吸附的点
                    endP = pro.Add(connector.CoordinateSystem.BasisZ * (-1 * changeDis));
                    break;
            }
            // endP is only assigned for the three connType codes, so other values must not reach
            // this point.
            var rotateHandle = new RotateFamilyHelp();
            var subVecter = endP.Subtract(connector.Origin);
            rotateHandle.MoveElem(subVecter, terminal);
        }

        /// <summary>
        /// 未正确连接校验的说明
        /// </summary>
        /// <returns>报错原因汇集</returns>
        private List<string> StandardError()
        {
            // Callers read these messages by index. Index 0 covers a direction or alignment
            // mismatch and index 1 covers a terminal too large for the duct, so the order of the
            // two Add calls must stay as it is.
            List<string> errList = new List<string>();
            //0
            string bef = "当前历史设备两端创建的风口和开关与风管连接方向不匹配，或者风口和开关不垂直于风管，请检查！";
            //1
            string cov = "码匹配量反馈无法添加实例量，风口包裹在风管内无法添加,请检查损毁参数";
            
            errList.Add(bef);
            errList.Add(cov);
            return errList;
        }

        /// <summary>
        /// 风管和设备灯连接校验，主要看设备的连接方向和接口中部
        /// </summary>
        /// <param name="a">风管设备接口</param>
        /// <param name="b">风管拓展</param>
        /// <param name="isMid">判定是否接口中部</param>
        /// <returns>校验不通过的原因，通过时为空</returns>
        private string ConnTypes(Connector a, PipeExtend<Duct> b, bool isMid = true)
        {
            //检查未通过代表性的语句
            List<string> errRep = StandardError();
            // Checks an end-on connection against the duct end nearer the terminal. It tests in
            // turn that the connectors face each other, that the terminal fits the end's size, and
            // that the terminal's offset from the duct axis stays within the spare room.
            XYZ aorigin = a.Origin;
            XYZ bStart = b.StartConnector.Origin;
            XYZ bEnd = b.EndConnector.Origin;
            Connector bconn = bStart.DistanceTo(aorigin) > bEnd.DistanceTo(aorigin) ? b.EndConnector.Connector : b.StartConnector.Connector;

            //用方向判断连接否
            double tolerance = 0.0001;
            // The terminal's BasisZ must equal the negated BasisZ of the duct end within 0.0001,
            // that is, the two connectors must point at each other.
            if (!a.CoordinateSystem.BasisZ.IsAlmostEqualTo(bconn.CoordinateSystem.BasisZ * (-1), tolerance))
            {
                return errRep[0];
            }

            
            LineExtend line = new LineExtend(bStart, bEnd);
            line.MakeUnBound();

            // A round terminal fails if its diameter exceeds either the width or the height of the
            // end. An oversized rectangular terminal fails only when its origin is also off the
            // duct axis line.
            if (a.Shape == ConnectorProfileType.Round)
            {
                if (a.Radius * 2 > bconn.Width || a.Radius * 2 > bconn.Height)
                {
                    return errRep[1];
                }

            }
            else
            {
                if (a.Width > bconn.Width || a.Height > bconn.Height)
                {
                    if (!line.IsPointOnCurveLine(aorigin))
                    {
                        return errRep[1];
                    }
                }

            }

            // projectP keeps the projection's X and Y with the terminal's Z. So vDis is the
            // terminal's horizontal distance from the axis and hDis is its vertical distance.
            XYZ project = line.GetProject(aorigin);
            XYZ projectP = new XYZ(project.X, project.Y, aorigin.Z);
            double vDis = aorigin.DistanceTo(projectP);
            double hDis = projectP.DistanceTo(project);


            double diffW = 0;
            double diffH = 0;

            if (a.Shape == ConnectorProfileType.Round)
            {
                diffW = (bconn.Width - a.Radius * 2) / 2;
                diffH = (bconn.Height - a.Radius * 2) / 2;
            }
            else
            {
                diffW = (bconn.Width - a.Width) / 2;
                diffH = (bconn.Height - a.Height) / 2;
            }

            // Each distance must fit within half the spare room. For example, a duct width of 0.8
            // and a terminal width of 0.4 give diffW 0.2, so a horizontal offset vDis of 0.25
            // fails.
            if (diffH < hDis || diffW < vDis)
            {
                return errRep[0];
            }
				return "";
        }
        /// <summary>
        /// 风管和风口进风出风口校验
        /// </summary>
        /// <param name="ductConn">风管连接</param>
        /// <param name="terminal">风口对象</param>
        /// <returns>校验不通过的原因，通过时为空</returns>
        private string ConnTypeh(PipeExtend<Duct> ductConn, FamilyInstance terminal)
        {
            //检查未通过代表性的语句
            List<string> errRep = StandardError();
            
            // HandOrientation decides which side of a rectangular connector runs along the duct.
            XYZ terDir = terminal.HandOrientation.Normalize();


            Connector fiConn = RevitToolsHelp.GetElementConnector(Domain.DomainHvac, terminal);

            double connW = RevitToolsHelp.GetDuctWidthorDiameter(ductConn.Piping);
            double connH = RevitToolsHelp.GetDuctHeightorDiameter(ductConn.Piping);

            //向上最近点
            LineExtend line = new LineExtend(ductConn.StartConnector.Origin, ductConn.EndConnector.Origin);
            line.MakeUnBound();
            XYZ project = line.GetProject(fiConn.Origin);
            XYZ projectP = new XYZ(project.X, project.Y, fiConn.Origin.Z);


            // Branch for a vertical connector axis. disT is the horizontal distance from the duct
            // axis and is compared against the duct width.
            if (isHtype(fiConn))
            {
                double disT = fiConn.Origin.DistanceTo(projectP);
              

                double fiW = 0;
                if (fiConn.Shape == ConnectorProfileType.Round)
                {
                    fiW = fiConn.Radius * 2;
                }
                else
                {
                    XYZ fiVvector = ductConn.EndConnector.Origin.Subtract(ductConn.StartConnector.Origin).Normalize();
                    // When the duct direction matches HandOrientation in either sign, within 0.01,
                    // the connector Height is the size along the duct; otherwise Width is used.
                    if (fiVvector.IsAlmostEqualTo(terDir,0.01)|| fiVvector.IsAlmostEqualTo(-terDir, 0.01))
                    {
                        fiW = fiConn.Height;

                    }
                    else
                    {
                        fiW = fiConn.Width;
                    }
                }
               

                if (connW < fiW)
                {
                    return errRep[1];
                }

                // The offset may be at most half the width difference, with 0.0001 slack. For
                // example, connW 1.0 and fiW 0.6 give max 0.2, so disT 0.25 gives -0.05 and fails.
                if(disT > 0.0001)
                {
                    double max = connW / 2 - fiW / 2;
                    if(max-disT < -0.0001)
                    {
                        return errRep[0];
                    }
                }

                return "";
            }

            else if(isVtype(fiConn))
            {
                double fiH = 0;
                // Branch for a horizontal connector axis. dish is the vertical distance between
                // the axis projection and the terminal's height, and it is checked against duct
                // height the same way as above.
                double dish = project.DistanceTo(projectP);
                if (fiConn.Shape == ConnectorProfileType.Round)
                {
                    fiH = fiConn.Radius * 2;
                }
                else
                {
                    XYZ fiVvector = ductConn.EndConnector.Origin.Subtract(ductConn.StartConnector.Origin).Normalize();
                    // The direction comparison here uses IsAlmostEqualTo without a tolerance
                    // argument, unlike the horizontal branch, which passes 0.01.
                    if (fiVvector.IsAlmostEqualTo(terDir) || fiVvector.IsAlmostEqualTo(-terDir))
                    {
                        fiH = fiConn.Height;

                    }
                    else
                    {
                        fiH = fiConn.Width;
                    }
                }

                if (connH < fiH)
                {
                    return errRep[1];
                }

                if (dish > 0.0001)
                {
                    double max = connH / 2 - fiH / 2;
                    if (max - dish < -0.0001)
                    {
                        return errRep[0];
                    }
                }

                return "";
            }
            else
            {
                // A connector axis that is neither near vertical nor near horizontal gets "3".
                // This is not empty, so the caller treats it as a failure.
                return "3";
            }
        }
        /// <summary>
        ///判断当前接口是否为横接口
        /// </summary>
        /// <param name="a">接口</param>
        /// <returns>bool</returns>
        private bool isHtype(Connector a)
        {
            if (a == null) { return false; }
            XYZ dir = a.CoordinateSystem.BasisZ;
            // True when the X and Y parts of the connector axis are within 0.01 of zero and Z is
            // not, so it holds for both up and down. A null connector gives false.
            if (Math.Abs(dir.X - 0) < 0.01 && Math.Abs(dir.Y - 0) < 0.01 && Math.Abs(dir.Z - 0) > 0.01)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 判断接口是否为纵切连接口
        /// </summary>
        /// <param name="a">接口</param>
        /// <returns>bool</returns>
        private bool isVtype(Connector a)
        {
            if (a == null) { return false; }
            XYZ dir = a.CoordinateSystem.BasisZ;
            // True when the Z part of the connector axis is within 0.01 of zero, meaning the axis
            // is horizontal in any compass direction.
            if (Math.Abs(dir.Z - 0) < 0.01) { return true; }
            return false;
        }

        /// <summary>
        /// 风管和风口的水平调整检查
        /// </summary>
        /// <param name="a">风管设备接口</param>
        /// <param name="b">风管拓展</param>
        /// <param name="isWidth">宽相连</param>
        /// <param name="beOnConn">当前底边要不要落在管上</param>
        /// <returns>校验不通过的原因，通过时为空</returns>
        private string CheckConnTypev(Connector a, PipeExtend<Duct> b, bool isWidth = false, bool beOnConn = true)
        {
            List<string> errRep = StandardError();
            // Only the duct's end connector supplies the width, height, radius and shape used in
            // every comparison below.
            Connector bconnT = b.EndConnector.Connector;

            // With beOnConn true, the terminal's size must first fit the duct width or height.
            // Which one is chosen by isWidth, and a round terminal uses its diameter.
            if (beOnConn)
            {
                double check = 0;
                if (isWidth)
                {
                    if (a.Shape == ConnectorProfileType.Round)
                    {
                        check = a.Radius * 2;

                    }
                    else
                    {
                        check = a.Width;
                    }

                    if (bconnT.Width < check)
                    {
                        return errRep[1];
                    }
                }
                else
                {

                    if (a.Shape == ConnectorProfileType.Round)
                    {
                        check = a.Radius * 2;
                    }
                    else
                    {
                        check = a.Height;
                    }

                    if (bconnT.Height < check)
                    {
                        return errRep[1];
                    }
                }


            }

            XYZ aorigin = a.Origin;
            XYZ bStart = b.StartConnector.Origin;
            XYZ bEnd = b.EndConnector.Origin;

            LineExtend line = new LineExtend(bStart, bEnd);
            line.MakeUnBound();

            // Same split as in ConnTypes: vDis is the horizontal distance to the duct axis and
            // hDis is the vertical distance.
            XYZ project = line.GetProject(aorigin);
            XYZ projectP = new XYZ(project.X, project.Y, aorigin.Z);
            double vDis = aorigin.DistanceTo(projectP);
            double hDis = projectP.DistanceTo(project);


            // With beOnConn true, the selected distance must stay within half the difference
            // between duct and terminal sizes.
            if (beOnConn)
            {
                double diffW = 0;
                double diffH = 0;

                if (a.Shape == ConnectorProfileType.Round)
                {
                    diffW = (bconnT.Width - a.Radius * 2) / 2;
                    diffH = (bconnT.Height - a.Radius * 2) / 2;



                }
                else
                {
                    diffW = (bconnT.Width - a.Width) / 2;
                    diffH = (bconnT.Height - a.Height) / 2;

                }

                if (isWidth)
                {
                    if (vDis > diffW)
                    {
                        return errRep[0];
                    }
                }
                else
                {
                    if (hDis > diffH)
                    {
                        return errRep[0];
                    }

                }
            }
            else
            {
                
                // With beOnConn false, the allowance depends on the pair of shapes, and some
                // horizontal checks add 5 percent. For example, duct radius 0.5 and terminal
                // radius 0.2 give errDiff 0.3, so with isWidth a vDis up to 0.315 passes. Shape
                // pairs not listed here pass unchecked.
                if(bconnT.Shape== ConnectorSharp.Round && a.Shape == ConnectorSharp.Round)
                {
                    //允许误差
                    double errDiff = bconnT.Radius - a.Radius;
                    if (isWidth)
                    {
                        if (vDis > errDiff*1.05)
                        {
                            return errRep[0];
                        }
                    }
                    else
                    {
                        if (hDis > errDiff )
                        {
                            return errRep[0];
                        }

                    }
                }
                else if(bconnT.Shape==ConnectorSharp.Rect && a.Shape == ConnectorSharp.Rect)
                {
                    double errDiffW = (bconnT.Width - a.Height) / 2;
                    double errDiffH = (bconnT.Height - a.Height) / 2;
                    if (isWidth)
                    {
                        if (vDis > errDiffW * 1.05)
                        {
                            return errRep[0];
                        }
                    }
                    else
                    {
                        if (hDis >errDiffH * 1.05)
                        {
                            return errRep[0];
                        }

                    }
                }else if(bconnT.Shape==ConnectorProfileType.Rectangular && a.Shape == ConnectorProfileType.Round)
                {
                    double errDiffW = (bconnT.Width - a.Radius * 2) / 2;
                    double errDiffH = (bconnT.Height - a.Radius * 2) / 2;
                    if (isWidth)
                    {
                        if (vDis >errDiffW)
                        {
                            return errRep[0];
                        }
                    }
                    else
                    {
                        if (hDis >errDiffH)
                        {
                            return errRep[1];
                        }

                    }
                }

            }
			// Reaching the end means every selected check passed.
			return "";

        }
        /// <summary>
        /// 判断当前族实例的接口是不是合适哪种模式
        /// </summary>
        /// <param name="hyDuct">当前实例</param>
        /// <param name="fiConn">当前接口</param>
        /// <param name="connType">接口性质</param>
        /// <returns>true为合适，否则false</returns>
        public bool JudgeFamilyInstanceConn(PipeExtend<Duct> hyDuct, Connector fiConn, ref int connType)
        {
            // connType is reset first, so a false result always leaves it at -1. The tests run in
            // a fixed order: parallel to the duct, then vertical, then perpendicular to the duct
            // in a horizontal plane.
            connType = -1;
            // hyDir points from the end to the start, and its sign does not matter because each
            // test accepts both signs.
            XYZ hyDir = hyDuct.StartConnector.Origin.Subtract(hyDuct.EndConnector.Origin).Normalize();
            XYZ connir = fiConn.CoordinateSystem.BasisZ;
            //判断是不是平行，此时也就是使用对向对接
            double tolerance = 0.01;

            if (connir.IsAlmostEqualTo(hyDir, tolerance) || connir.IsAlmostEqualTo(-1 * hyDir, tolerance)) { connType = types; return true; }


            XYZ up = new XYZ(0, 0, 1);

            if (connir.IsAlmostEqualTo(up, tolerance) || connir.IsAlmostEqualTo(-1 * up, tolerance)) { connType = typeh; return true; }


            // This test is reached only after the parallel case has returned, so the cross product
            // is not near zero length. For example, a duct along X with a connector axis along Y
            // gives (0,0,-1), which is typev. An axis tilted 45 degrees in the duct's vertical
            // plane gives a horizontal vector, so the method returns false.
            XYZ horizontals = connir.CrossProduct(hyDir).Normalize();

            if (horizontals.IsAlmostEqualTo(up, tolerance) || horizontals.IsAlmostEqualTo(-1 * up, tolerance)) { connType = typev; return true; }
            return false;
        }
        #endregion
    }
}
