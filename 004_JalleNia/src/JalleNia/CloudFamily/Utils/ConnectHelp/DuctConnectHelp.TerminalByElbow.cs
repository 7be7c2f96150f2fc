/*
 * Connects a ductwork air terminal to a horizontal duct: it classifies where the terminal sits
 * relative to the duct, builds a short duct out from the terminal's connector, and joins branch
 * and main with one or two elbow fittings. CheckRelatePosition calls CreatTerminalDuct, which adds
 * a duct to the model, so even a check changes the document. The two DuctConnectTerminalByElbow
 * overloads take a duct and a terminal, find where the terminal's axis meets the duct's axis, and
 * create branch ducts and elbows there. They rely on GetConnectElbow, which falls back through
 * routing preferences, an existing fitting family and a family lookup when no elbow type is set.
 * Every element creation and regeneration edits the document, so callers must have a transaction
 * open.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using JalleNia.CloudFamily.Utils.FamilyHelp;
using JalleNia.CloudFamily.Utils.MepCurveHelp;
using JalleNia.CloudFamily.RevitAPI2016;
using DB = Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.Attributes;
using WELROREN.DataModel;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Document = Autodesk.Revit.DB.Document;
using Visibility = Autodesk.Revit.DB.Visibility;

namespace JalleNia.CloudFamily.Utils.ConnectHelp
{
    /// <summary>
    ///  风管和末端动态连接
    /// </summary>
    public partial class DuctConnectHelp
    {
        /// <summary>
        /// 当风管过于接近风管口时，使风管连接时，出现只分支风管中心线连接
        /// 得不到期望效果/我们需要的是找到对应风口，连接风口，而不是连接风管中心线
        /// </summary>
        /// <param name="terminal"></param>
        /// <param name="duct"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ConnVerticalTerminal CheckRelatePosition(DB.FamilyInstance terminal, DB.Mechanical.Duct duct)
        {
            // Returns a PositionType code plus the connecting duct and points for the caller: -1
            // for missing input or a riser, 0 for a sloped duct, 100/111–122 when the terminal
            // faces along the duct axis, and 200/211–220 when it faces across the duct.
            ConnVerticalTerminal res = new ConnVerticalTerminal();
            //空处理
            if ((duct == null || terminal == null) || RevitToolsHelp.IsRiserDuct(duct))
            {
                // Returns before any element is created, so this result carries no ConnDuct or
                // Connector.
                res.PositionType = -1;
                return res;
            }

            //鼠标放置的风管
            PipeExtend<DB.Mechanical.Duct> p1 = new PipeExtend<DB.Mechanical.Duct>(duct);
            XYZ p1P1 = p1.StartConnector.Origin;
            XYZ p1P2 = p1.EndConnector.Origin;
            

            // The duct axis is made unbounded so projections and distances still land on the axis
            // when the terminal lies beyond either end of the duct.
            LineExtend l1 = new LineExtend(p1P1, p1P2);
            l1.MakeUnBound();
                //风管不水平直接返回
                if (Math.Abs(p1P1.Z - p1P2.Z) > 0.0001)
                {
                    // Only a level duct is classified; a rise of more than 0.0001 ft between its
                    // end connectors ends the check here.
                    res.PositionType = 0;
                    return res;
                }
            

            DB.Mechanical.Duct connDuct = null;
            //末端上的连接器
            DB.Connector connAirTerminal = RevitToolsHelp.GetElementConnector(Domain.DomainHvac, terminal);
            //创建垂直于轴的小段风管，连接的连接器
            DB.Connector connDuctCon = null;
            // Index 0 gives the width (or diameter) and index 1 the height, the same convention
            // GetConnWidthOrHeight uses.
            double sWidth = p1.GetDuctWidthOrHeight(0);
            double sHeight = p1.GetDuctWidthOrHeight(1);
            //风管近端连接器
            DB.Connector closeToTerminalConn = p1.GetCloseConnector(connAirTerminal.Origin, false);
            //创建垂直该轴的连接风管
            connDuctCon = CreatTerminalDuct(duct, connAirTerminal, ref connDuct);
            PipeExtend<DB.Mechanical.Duct> p2 = new PipeExtend<DB.Mechanical.Duct>(connDuct);

            XYZ connP1 = p2.StartConnector.Origin;
            XYZ connP2 = p2.EndConnector.Origin;
            LineExtend l2 = new LineExtend(connP1,connP2);
            l2.MakeUnBound();

            double connSWidth = p2.GetDuctWidthOrHeight(0);
            double connSHeight = p2.GetDuctWidthOrHeight(1);

            //末端到风管处投影距离
            double ld1 = l1.GetDistance(new XYZ(connAirTerminal.Origin.X,connAirTerminal.Origin.Y,p1P1.Z));
            //两垂直风管高度差
            double dh = Math.Abs(connAirTerminal.Origin.Z - closeToTerminalConn.Origin.Z);
            //两风管宽/高中较小值的2倍
            double eSize_x = sWidth > connSWidth ? connSWidth * 2 : sWidth * 2;
            double eSize_y = sHeight > connSHeight ? connSHeight * 2 : sHeight * 2;

            // ConnDuct and Connector are set before classifying, so codes 100 and 200 also return
            // the created duct.
            res.ConnDuct = connDuct;
            res.Connector = connDuctCon;

            // This branch covers a terminal whose connector points along the duct axis, toward
            // either end. The perpendicular branch below tests a 90° angle, so a result never
            // takes codes from both branches.
            if(connAirTerminal.CoordinateSystem.BasisZ.IsAlmostEqualTo(p1.EndConnector.Direction) ||
                connAirTerminal.CoordinateSystem.BasisZ.IsAlmostEqualTo(p1.StartConnector.Direction))
            {
                #region 0正负1代表不是我们能连接的，考虑到风管宽高均大于30cm。

                //垂直方向是否靠近
                //风管横向中点投影在垂直风管面的投影点
                if (closeToTerminalConn.CoordinateSystem.BasisZ.IsAlmostEqualTo(connAirTerminal.CoordinateSystem.BasisZ*-1))
                {
                    //直接取与末端相同z坐标的 投影点
                    res.PointOnDuct = l1.GetProject(connDuctCon.Origin);
                    res.PointOnFace = new XYZ(res.PointOnDuct.X, res.PointOnDuct.Y, connAirTerminal.Origin.Z);

                    // 0.00984251968503937 ft is 3/304.8, i.e. 3 mm. Codes 111–114 mean the heights
                    // match; ld1 then picks the code, for example ld1 = 400 mm with eSize_x = 600
                    // mm gives 112.
                    if (dh <= 0.00984251968503937 )
                    {
                        if (ld1 <= 0.00984251968503937)
                        {
                            res.PositionType = 111;
                        }
                        else if (ld1 <= eSize_x)
                        {
                            res.PositionType = 112;
                        }
                        else if (ld1 <= eSize_x * 3)
                        {
                            res.PositionType = 113;
                        }
                        else
                        {
                            //高度很接近但因为水平差距太远，我们认为是布错风管了，取消吸附状态
                            res.PositionType = 114;
                        }
                    }
                    else if (dh <= eSize_y )
                    {

                            if (ld1 <= 0.00984251968503937)
                            {
                                res.PositionType = 115;
                            }
                            else if (ld1 <= eSize_x)
                            {
                                res.PositionType = 116;
                            }
                            else
                            {
                                res.PositionType = 117;
                            }
                    }
                    else if (dh <= eSize_y * 2)
                    {
                            if (ld1 <= 0.00984251968503937)
                            {
                                res.PositionType = 122;
                            }
                            else
                            {
                                res.PositionType = 118;
                            }
                    }
                    else
                    {
                        // A height gap beyond 2 × eSize_y gives 119, 120 or 121, with the middle
                        // band widened to 2 × eSize_x.
                        if (ld1 <= 0.00984251968503937)
                        {
                            res.PositionType = 119;
                        }
                        else if (ld1 <= eSize_x * 2)
                        {
                            res.PositionType = 120;
                        }
                        else
                        {
                            res.PositionType = 121;
                        }
                    }
                }
                else
                {
                    // 100 means the terminal points along the axis but the duct's nearest end does
                    // not face it.
                    res.PositionType = 100;
                }
                #endregion                
            }

             //沿风管方向
            double PosAngle = connAirTerminal.CoordinateSystem.BasisZ.AngleTo(p1.StartConnector.Direction);
            if(Math.Abs(PosAngle - Math.PI/2)<=0.0001 || Math.Abs(PosAngle - 1.5 * Math.PI) <= 0.0001)
            {
                //末端连接器方向与Z相等时，此时我们需要判断末端是否在风管的投影线上
                //通过判断和末端相同Z坐标的点和末端风管连接器是否是相同的来判断

                //投影点
                XYZ proPoint = l1.GetProject(connAirTerminal.Origin);
                XYZ terminalPOn = new XYZ(proPoint.X, proPoint.Y, connAirTerminal.Origin.Z);
                //terminalPOn - terminal连接点上沿Z轴方向的向量
                XYZ det = terminalPOn.Subtract(connAirTerminal.Origin).Normalize();

                res.PointOnDuct = l1.GetProject(connDuctCon.Origin);
                res.PointOnFace = new XYZ(res.PointOnDuct.X, res.PointOnDuct.Y, connAirTerminal.Origin.Z);


                if (!det.IsAlmostEqualTo(connAirTerminal.CoordinateSystem.BasisZ,0.0001))
                {
                    // 200 means the terminal faces sideways but away from the duct, and the method
                    // stops here.
                    res.PositionType = 200;
                    return res;
                }
                

                else 
                {
                    #region 0正负1代表不是我们能连接的，考虑到风管宽高均大于30cm。
                    // Codes 211–220 use the same dh bands as the axial branch: within 3 mm, up to
                    // eSize_y, up to 2 × eSize_y, and beyond.
                    if (dh <= 0.00984251968503937 )
                    {
                        //每个风管镜像为轴对称，两个端点在一个点上时
                        if (ld1 <= sWidth /2 * 0.05)
                        {
                            res.PositionType = 217;
                        }

                        // ld1 - eSize_x < 3 mm means the plan offset is at most eSize_x plus 3 mm;
                        // e.g. ld1 = 590 mm and eSize_x = 600 mm gives 220.
                        if (ld1 - eSize_x < 0.00984251968503937)
                        {
                            //当两个风管宽高为30cm时，两倍为60，此时因投影距离为0，并未布置，故直连
                            //两个风管宽高均为普通风管
                            res.PositionType = 220;
                        }
                        else if (ld1 <= eSize_x * 2)
                        {
                            //风管短边不落在风管中线的左侧，二风管宽高不完全相等，但接近
                            res.PositionType = 211;
                        }
                        else
                        {
                            res.PositionType = 212;
                        }
                    }
                    else if (dh <= eSize_y ) 
                    {
                        //风管短边不落在风管中线上
                        if (ld1 <= sWidth / 2 * 0.05)
                        {
                            res.PositionType = 219;
                        }

                        if (ld1 - eSize_x < 0.00984251968503937)
                        {
                            res.PositionType = 213;
                        }
                        else if (ld1 <= eSize_x * 2)
                        {
                            res.PositionType = 213;
                        }
                        else
                        {
                            res.PositionType = 213;
                        }
                    }
                    //不吸附时垂直方向两风管过于接近，且不能等效直接连接即，地平线上的两风管竖宽高的两倍的竖直距离
                    else if (dh <= eSize_y * 2)
                    {
                        if (ld1 <= sWidth / 2 * 0.05)
                        {
                            res.PositionType = 217;
                        }
                        else
                        {
                            res.PositionType = 218;
                        }

                    }
                    else
                    {
                        //每个风管镜像为轴对称，两个端点落在一个点上
                        if (ld1 <= sWidth /2 * 0.05)
                        {
                            res.PositionType = 219;
                        }

                        if (ld1 - eSize_x < 0.00984251968503937)
                        {
                            res.PositionType = 214;
                        }
                        else if (ld1 <= eSize_x * 2)
                        {
                            res.PositionType = 215;
                        }
                        else
                        {
                            res.PositionType = 216;
                        }
                    }

                    #endregion
                }
            }
                // If the terminal is neither parallel nor perpendicular to the duct, PositionType
                // keeps the value it had when res was constructed.
                return res;
        }

        /// <summary>
        /// 将风管上离连接器最近的连接器与该连接器相连
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ConnectNearestConnector(Autodesk.Revit.DB.Connector a, Autodesk.Revit.DB.Mechanical.Duct b)
        {
            // Connects the end of duct b that is nearest to a's origin directly to a; no fitting
            // is created.
            PipeExtend<Autodesk.Revit.DB.Mechanical.Duct> pipeExtend_0 = new PipeExtend<Autodesk.Revit.DB.Mechanical.Duct>(b);
            Autodesk.Revit.DB.Connector nearConnectorToPoint = pipeExtend_0.GetNearConnectorToPoint(a.Origin);
            nearConnectorToPoint.ConnectTo(a);
        }

        /// <summary>
        /// <para>结合各种边界情况</para>
        /// <para>目前分类情况:<br/>
        /// --连接器为风管，主风管都为圆形，连接器比较小，创建一小段风管来连接</br>
        /// --连接器为风管，主风管为矩形,连接器比较小，创建一小段风管来连接</br>
        /// --...中间还有更多情况，不需要枚举类出来</br>
        /// </para>
        /// </summary>
        /// <param name="duct"></param>
        /// <param name="conn"></param>
        /// <param name="createdDuct"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Autodesk.Revit.DB.Connector CreatTerminalDuct(DB.Mechanical.Duct duct,DB.Connector conn,ref DB.Mechanical.Duct createdDuct)
        {
            // Builds a short duct from the terminal connector outward, connects it to the
            // terminal, nudges it with MovePiping, copies the main duct's system type and returns
            // one of the new duct's connectors.
            Autodesk.Revit.DB.Connector connector0 = null;
            Autodesk.Revit.DB.Document doc = duct.Document;

            PipeExtend<DB.Mechanical.Duct> pipeExtend0 = new PipeExtend<DB.Mechanical.Duct>(duct);

            //宽高（直径）
            double hW = pipeExtend0.GetDuctWidthOrHeight(0);
            double hH = pipeExtend0.GetDuctWidthOrHeight(1);
            double cW1 = GetConnWidthOrHeight(0, conn);
            double cH1 = GetConnWidthOrHeight(1, conn);

            // The connector's two sizes are swapped when needed so its longer side matches the
            // main duct's longer side; e.g. a 600×300 main with a 200×400 connector gives cW1 =
            // 400, cH1 = 200.
            if (hW > hH)
            {
                if (cW1 < cH1)//长宽要呼应
                {
                    cW1 = GetConnWidthOrHeight(1, conn);
                    cH1 = GetConnWidthOrHeight(0, conn);
                }
            }
            if (hW < hH)
            {
                if (cW1 > cH1)//长宽要呼应
                {
                    cW1 = GetConnWidthOrHeight(1, conn);
                    cH1 = GetConnWidthOrHeight(0, conn);
                }
            }
            // hSize and cSize are the larger cross-section sizes and set the new duct's length
            // below.
            double hSize = hW > hH ? hW : hH;
            double cSize = cW1 > cH1 ? cW1 : cH1;
            
            double hArea = 0.0;
            double cArea = 0.0;

            //...根据风管截面形状计算截面积
            if (pipeExtend0.Shape == ConnectorSharp.Round)
            {
                hArea = Math.PI * hW * hH / 4;
            }
            else
            {
                hArea = hW*hH;
            }
            if (conn.Shape == ConnectorSharp.Round)
            {
                cArea = Math.PI * cW1 * cH1 / 4;
            }
            else
            {
                cArea = cW1*cH1;
            }


            XYZ pOnHDuct = conn.Origin;
            // The far end lies along the connector's outward Z basis at 0.85 × (hSize + cSize);
            // e.g. 500 mm and 300 mm give a 680 mm duct.
            XYZ newPointOnConn = conn.Origin + conn.CoordinateSystem.BasisZ * (hSize + cSize) * 0.85;
            DB.Mechanical.Duct ductCreatForTerminal = RevitToolsHelp.NewDuct(duct, newPointOnConn, conn.Origin);

            // The cross-section areas pick the connection call: a main duct no bigger than the
            // connector goes through ConnectDuctToConnector with the main's start connector,
            // otherwise through ConnectTo on the terminal connector.
            if (hArea <= cArea)
            {
                ConnectDuctToConnector(ductCreatForTerminal, pipeExtend0.StartConnector.Connector);
            }
            else
            {
                ConnectTo(conn, ductCreatForTerminal, false);
            }
            
            // Regenerating first updates the new duct's connector positions, so the
            // nearest-connector search below measures current geometry.
            doc.Regenerate();

            ConnectNearestConnector(conn, ductCreatForTerminal);


            //处理旋转后的节点的重叠问题
            RotateFamilyHelp rotateFamilyHelp0 = new RotateFamilyHelp();
            // MovePiping runs after the connection, so any shift it makes starts from the joined
            // position.
            rotateFamilyHelp0.MovePiping(ductCreatForTerminal);

            PipeExtend<DB.Mechanical.Duct> pipeExtend1 = new PipeExtend<DB.Mechanical.Duct>(ductCreatForTerminal);
            // The returned connector is chosen relative to the terminal connector's original
            // origin, captured before any moves.
            connector0 = pipeExtend1.GetDistanceConnector(pOnHDuct);
            createdDuct = ductCreatForTerminal;

            //设置系统类型属性
            Autodesk.Revit.DB.Parameter sysIndex = duct.GetParameter(BuiltInParameter.RBS_DUCT_SYSTEM_TYPE_PARAM);
            // The new duct gets the main duct's system type through the same element id.
            createdDuct.GetParameter(BuiltInParameter.RBS_DUCT_SYSTEM_TYPE_PARAM).Set(sysIndex.AsElementId());

            return connector0;
        }

        /// <summary>
        /// 获取连接其的 宽高直径，即科技“形状”属性
        /// </summary>
        /// <param name="connShape"></param>
        /// <param name="conn"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public double GetConnWidthOrHeight(int connShape,DB.Connector conn)
        {
            // Returns the diameter for round connectors whatever connShape is, width for
            // rectangular with 0, height for any other value, and -1 for any other shape.
            double hWidth = -1.0;

            if(conn.Shape == ConnectorSharp.Round)
            {
                hWidth = conn.Radius * 2;
            }
            if(conn.Shape == ConnectorSharp.Rect)
            {
                if(connShape == 0)
                {
                    hWidth = conn.Width;
                }
                else
                {
                    hWidth = conn.Height;
                }
            }

            return hWidth;
        }

        /// <summary>
        /// 检查维修如有不对调整
        /// </summary>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="duct"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CheckAndChangDuctWH(double width ,double height,DB.Mechanical.Duct duct)
        {
            // Only rectangular ducts are checked; other shapes are left untouched.
            double realWidth = -1.0;
            double realHeight = -1.0;

            PipeExtend<DB.Mechanical.Duct> pipeExtend0 = new PipeExtend<DB.Mechanical.Duct>(duct);
            if(pipeExtend0.Shape == ConnectorSharp.Rect)
            {
                realWidth = duct.GetParameter(BuiltInParameter.RBS_CURVE_WIDTH_PARAM).AsDouble();
                realHeight = duct.GetParameter(BuiltInParameter.RBS_CURVE_HEIGHT_PARAM).AsDouble();

                //计算到内部单位下，风管颠倒宽高时，实际也是颠倒的
                if(Math.Abs(width/304.8 - realWidth) > 0.00001)
                {
                    realHeight = duct.GetParameter(BuiltInParameter.RBS_CURVE_WIDTH_PARAM).AsDouble();
                    realWidth = duct.GetParameter(BuiltInParameter.RBS_CURVE_HEIGHT_PARAM).AsDouble();
                }
                
                //不往外一步步加同显示宽高，在转码转到内部单位时会 会有些偏差
                if(Math.Abs(pipeExtend0.GetDuctWidthOrHeight(0) - width / 304.8) > 0.0001)
                {
                    duct.GetParameter(BuiltInParameter.RBS_CURVE_WIDTH_PARAM).Set(realWidth);
                    duct.GetParameter(BuiltInParameter.RBS_CURVE_HEIGHT_PARAM).Set(realHeight);
                }
            }

        }


        /// <summary>
        /// 末端垂直于风管，不位于风管截面中线上时，如何连接
        /// 使用变径管
        /// </summary>
        /// <param name="duct"></param>
        /// <param name="airTerminal"></param>
        /// <param name="connMSG"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool DuctConnectTerminalByElbow(DB.Mechanical.Duct duct, DB.FamilyInstance airTerminal, ref string connMSG,int alignType)
        {
            // Returns true after creating the branch and elbows; each failed precondition returns
            // false and sets connMSG.
            bool flag1 = false;

            try
            {
                Autodesk.Revit.DB.Document doc = duct.Document;
                Autodesk.Revit.DB.Connector connector0 = GetValidConnector(airTerminal);

                PipeExtend<DB.Mechanical.Duct> pipeExtend0 = new PipeExtend<DB.Mechanical.Duct>(duct);
                //风管和末端风口垂直检查
                double vDe = connector0.CoordinateSystem.BasisZ.AngleTo(pipeExtend0.EndConnector.Direction);
                // The terminal connector must be within 1° of perpendicular to the duct direction;
                // otherwise no element is created.
                if (Math.Abs(Math.PI / 2 - vDe) > 1 * Math.PI/ 180)
                {
                    connMSG = "末端垂直风管，请垂直连接";
                    return flag1;
                }
                XYZ[] connPo = new XYZ[2];
                connPo[0] = connector0.Origin;
                // The terminal origin and a second point from TerminalDepthHeight define the
                // terminal's axis line, which is intersected with the duct's axis.
                connPo[1] = TerminalDepthHeight(connector0);

                XYZ pDuct1 = pipeExtend0.StartConnector.Origin;
                XYZ pDuct2 = pipeExtend0.EndConnector.Origin;

                // GetDLineP is evaluated with the two lines in both orders, giving a point on each
                // line; a null from either aborts.
                XYZ getPTerConn = RevitToolsHelp.GetDLineP(pDuct1,pDuct2, connPo[0], connPo[1]);
                XYZ getPDuct = RevitToolsHelp.GetDLineP(connPo[0], connPo[1], pDuct1, pDuct2);

                if (getPTerConn == null || getPDuct == null)
                {
                    connMSG = "末端连接出错，请手动连接";
                    return flag1;
                }
                //风口可以直连
                if (getPDuct.IsAlmostEqualTo(getPTerConn,0.0001))
                {
                    DB.Mechanical.Duct ducct = RevitToolsHelp.NewDuct(pipeExtend0.Piping, getPDuct, connector0.Origin);
                    ConnectTo(connector0, ducct, false);


                    doc.Regenerate();

                    PipeExtend<DB.Mechanical.Duct> pipeExtend2 = new PipeExtend<DB.Mechanical.Duct>(ducct);
                    //调整角度
                    if (!pipeExtend0.IsYAxis())
                    {
                        double r = pipeExtend0.GetXAxisAngle();
                        pipeExtend2.Rotate((Math.PI / 2) - r);
                    }
                    DB.Connector connNearBrach = pipeExtend2.GetCloseConnector(connector0.Origin, false);
                    bool isLineTwo = IsConnectorDirectionMatch(connector0, connNearBrach);
                    if (!isLineTwo)
                    {
                        pipeExtend2.Rotate((Math.PI / 2));
                    }
                    connNearBrach.ConnectTo(connector0);

                    DB.Connector mainConn = pipeExtend0.GetCloseConnector(getPDuct, false);
                    DB.Connector brachConn = pipeExtend2.GetCloseConnector(getPDuct, false);

                    // The main duct end nearest the intersection must be free; a connected end
                    // cannot take the elbow.
                    if (mainConn == null || mainConn.IsConnected)
                    {
                        connMSG = "主风管无可连接的连接器，请手动连接";
                        return flag1;
                    }
                    if (brachConn == null)
                    {
                        connMSG = "末端风管无可连接的连接器，请手动连接";
                        return flag1;
                    }
                    doc.Create.NewElbowFitting(mainConn, brachConn);
                }
                else
                {
                    //距离交点
                    double disGetPoint = getPDuct.DistanceTo(getPTerConn);
                    if ((pipeExtend0.GetWeightOrDiameter() * 2) > disGetPoint)
                    {
                        connMSG = "末端连接距离过近，请手动连接";
                        return flag1;
                    }
                    //每个风口会有前置风管
                    DB.Mechanical.Duct ducctMiddle = RevitToolsHelp.NewDuct(pipeExtend0.Piping, getPTerConn, connector0.Origin);
                    doc.Regenerate();
                    ConnectTo(connector0, ducctMiddle, false);
                    DB.Mechanical.Duct ducct = RevitToolsHelp.NewDuct(pipeExtend0.Piping, getPTerConn, getPDuct);
                    ConnectTo(connector0, ducct, false);
                    doc.Regenerate();
                    // alignType is handed to SetElbow for the bridging duct before its orientation
                    // is adjusted.
                    SetElbow(pipeExtend0.Piping,ducct,alignType);
                    PipeExtend<DB.Mechanical.Duct> pipeExtend2 = new PipeExtend<DB.Mechanical.Duct>(ducctMiddle);
                    PipeExtend<DB.Mechanical.Duct> pipeExtend3 = new PipeExtend<DB.Mechanical.Duct>(ducct);
                    // A rectangular bridging duct lying along X is rotated 90° about its own axis.
                    if (pipeExtend3.IsXAxis() && pipeExtend3.IsRect())
                    {
                        pipeExtend3.Rotate90();
                    }

                    //调整角度
                    if (!pipeExtend0.IsYAxis())
                    {
                        double r = pipeExtend0.GetXAxisAngle();
                        pipeExtend2.Rotate(Math.PI - r);
                    }
                    DB.Connector connNearBrach = pipeExtend2.GetCloseConnector(connector0.Origin, false);
                    bool isLineTwo = IsConnectorDirectionMatch(connector0, connNearBrach);
                    if (!isLineTwo)
                    {
                        pipeExtend2.Rotate((Math.PI / 2));
                    }
                    connNearBrach.ConnectTo(connector0);
                    //创建弯头
                    GetConnectElbow(pipeExtend2, pipeExtend3, getPTerConn, doc);
                    GetConnectElbow(pipeExtend0, pipeExtend3, getPDuct, doc);
                }
                flag1 = true;
            }
            catch(Exception E)
            {
                string msg = E.Message;
                flag1 = false;
            }

            return flag1;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void GetConnectElbow(PipeExtend<Autodesk.Revit.DB.Mechanical.Duct> p1, PipeExtend<Autodesk.Revit.DB.Mechanical.Duct> p2,XYZ cListPoint,Autodesk.Revit.DB.Document doc)
        {
            // Sets elbow (and, for unequal sizes, transition) routing rules on both ducts, then
            // creates an elbow between their ends nearest cListPoint; a failure throws.
            string tmpMsg = string.Empty;
            Autodesk.Revit.DB.FamilySymbol fy1 = (doc.GetElement(p1.Piping.DuctType.RoutingPreferenceManager.GetRule(RoutingPreferenceRuleGroupType.Elbows,0).MEPPartId)) as Autodesk.Revit.DB.FamilySymbol;
            // When p1's duct type has no elbow part in its first rule, the fallbacks are an
            // existing fitting family found by name, then a family loaded by name.
            if(fy1 == null)
            {
                if (!GetAirDuctWelEd(doc, out fy1))
                {
                    // A SubTransaction can only be started inside an open Transaction, so callers
                    // must already hold one.
                    using (SubTransaction subtrans = new SubTransaction(doc))
                    {
                        try
                        {
                            subtrans.Start();
                            ConnectDuctManage cd = new ConnectDuctManage();
                            fy1 = cd.GetFamilySymbol("变径管", doc, ref tmpMsg);
                            if (fy1 == null)
                            {
                                throw new Exception("无法获取族：变径管，请检查族库");
                            }
                            RevitToolsHelp.ActivateFamilySymbol(fy1);
                            doc.Regenerate();
                            subtrans.Commit();
                        }
                        catch (Exception e)
                        {
                            // Rolls back only a subtransaction that was started but not committed,
                            // then rethrows so the caller's catch sees the failure.
                            if (subtrans.GetStatus() != TransactionStatus.Committed && subtrans.GetStatus() == TransactionStatus.Started)
                            {
                                subtrans.RollBack();
                            }
                            throw e;
                        }
                    }
                }
                // The chosen symbol becomes p1's first elbow rule; the duct size may not allow it,
                // which is reported by throwing.
                bool successChangFirst1 = p1.ChangeFirstElbow(fy1);

                if (!successChangFirst1)
                {
                    throw new Exception("修改弯头失败：请确保修改的地方不是边界值，第一段宽度和长度发生了变化，可能不能满足生成弯头要求");
                }
            }

            Autodesk.Revit.DB.FamilySymbol fy2 = (doc.GetElement(p2.Piping.DuctType.RoutingPreferenceManager.GetRule(RoutingPreferenceRuleGroupType.Elbows,0).MEPPartId)) as Autodesk.Revit.DB.FamilySymbol;
            // If p2's type also lacks an elbow rule, it reuses p1's symbol, so both ducts route
            // with the same elbow.
            if(fy2 == null)
            {
                fy2 = fy1;
                bool successChangFirst2 = p2.ChangeFirstElbow(fy2);
                if (!successChangFirst2)
                {
                    throw new Exception("修改弯头失败：请确保修改的地方不是边界值，第一段宽度和长度发生了变化，可能不能满足生成弯头要求");
                }
            }

            // A transition rule is set on both ducts only if width or height differ by more than
            // 0.0001 ft.
            if(Math.Abs(p1.GetWeightOrDiameter() - p2.GetWeightOrDiameter()) > 0.0001 || Math.Abs(p1.GetHeightOrDiameter() - p2.GetHeightOrDiameter()) > 0.0001)
            {
                Autodesk.Revit.DB.FamilySymbol fy3 = (doc.GetElement(p1.Piping.DuctType.RoutingPreferenceManager.GetRule(RoutingPreferenceRuleGroupType.Transitions, 0).MEPPartId)) as Autodesk.Revit.DB.FamilySymbol;
                if (fy3 == null)
                {
                    ConnectDuctManage cd = new ConnectDuctManage();
                    fy3 = cd.GetFamilySymbol("渐缩管", doc, ref tmpMsg);
                    if (fy3 == null)
                    {
                        throw new Exception("无法获取族：渐缩管，请检查族库");
                    }
                }
                p1.ChangeFirstTransition(fy3);
                p2.ChangeFirstTransition(fy3);
            }
            //更改第一根风管的连接
            Autodesk.Revit.DB.Connector p1Conn = p1.GetNearConnectorToPoint(cListPoint);
            Autodesk.Revit.DB.Connector p2Conn = p2.GetNearConnectorToPoint(cListPoint);
            doc.Create.NewElbowFitting(p1Conn, p2Conn);
            doc.Regenerate();
           
        }

        /// <summary>
        /// 初筛
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="fy1"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool GetAirDuctWelEd(Autodesk.Revit.DB.Document doc,out Autodesk.Revit.DB.FamilySymbol fy1)
        {
            // Scans duct fitting types for the first one whose family name contains the given
            // text. It returns false with fy1 null when none match, and the scan order is whatever
            // the collector yields.
            Autodesk.Revit.DB.FilteredElementCollector resC = new Autodesk.Revit.DB.FilteredElementCollector(doc);
            resC.OfClass(typeof(Autodesk.Revit.DB.FamilySymbol)).OfCategory(Autodesk.Revit.DB.BuiltInCategory.OST_DuctFitting);
            fy1 = null;
            Autodesk.Revit.DB.FamilySymbol fy = null;
            bool tag = false;
            foreach (Autodesk.Revit.DB.Element fe in resC)
            {
                fy = fe as Autodesk.Revit.DB.FamilySymbol;
                if (fy != null)
                {
                    if(fy.Family.Name.Contains("等径风管接头"))
                    {
                        fy1 = fy;
                        tag = true;
                        break;
                    }
                }
            }
            return tag;
        }
        /// <summary>
        /// 末端垂直于风管，位于风管截面中线上时，是否可以直接连接,参数和原方法不一样
        /// </summary>
        /// <param name="duct"></param>
        /// <param name="airTerminal"></param>
        /// <param name="connMSG"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool DuctConnectTerminalByElbow(DB.Mechanical.Duct duct, DB.FamilyInstance airTerminal, ref string connMSG)
        {
            // Joins a terminal whose axis meets the duct centreline, using one branch duct and one
            // elbow. It does not handle offset terminals.
            bool falg1 = false;
            try
            {
                Autodesk.Revit.DB.Document doc = duct.Document;
                Autodesk.Revit.DB.Connector connector0 = GetValidConnector(airTerminal);
                
                PipeExtend<DB.Mechanical.Duct> pipeExtend0 = new PipeExtend<DB.Mechanical.Duct>(duct);
                //风管和末端风口垂直检查
                double vDe = connector0.CoordinateSystem.BasisZ.AngleTo(pipeExtend0.EndConnector.Direction);
                if (Math.Abs(Math.PI / 2 - vDe) > Math.PI / 180)
                {
                    connMSG = "末端垂直风管，请垂直连接";
                    return falg1;
                }
                IList<XYZ> connPo = new List<XYZ>();
                connPo.Add(connector0.Origin) ;
                connPo.Add( TerminalDepthHeight(connector0));

                XYZ pDuct1 = pipeExtend0.StartConnector.Origin;
                XYZ pDuct2 = pipeExtend0.EndConnector.Origin;

                // GetDLineP is called in the opposite argument order from the other overload, so
                // the variable names swap which line each point lies on.
                XYZ getPTerConn = RevitToolsHelp.GetDLineP(connPo[0],connPo[1], pDuct1, pDuct2);
                XYZ getPDuct = RevitToolsHelp.GetDLineP(pDuct1, pDuct2, connPo[0], connPo[1]);

                if (getPTerConn == null || getPDuct == null)
                {
                    connMSG = "末端连接出错，请手动连接";
                    return falg1;
                }
                // The two closest points must lie within 3 mm (0.00984… ft), meaning the axes
                // effectively intersect.
                if (getPTerConn.DistanceTo(getPDuct) > 0.00984251968503937)
                {
                    connMSG = "末端连接离风管太远";
                    return falg1;
                }
                double distanceConnAir = getPDuct.DistanceTo(connector0.Origin);
                // The direction from the terminal to the duct must match the terminal's outward Z
                // basis; a terminal pointing away sits inside or behind the duct.
                XYZ direcAvilable = getPDuct.Subtract(connPo[0]).Normalize();
                if(!connector0.CoordinateSystem.BasisZ.IsAlmostEqualTo(direcAvilable,0.001))
                {
                    connMSG = "末端风口插入风管里，无法自动创建";
                    return falg1;
                }

                // The branch runs from the intersection to the terminal and is rotated to the main
                // duct's angle. Unlike the other overload, there is no second direction check.
                DB.Mechanical.Duct ducctMiddle = RevitToolsHelp.NewDuct(pipeExtend0.Piping, getPTerConn, connector0.Origin);
                ConnectTo(connector0, ducctMiddle, false);
                doc.Regenerate();
                    
                PipeExtend<DB.Mechanical.Duct> pipeExtend2 = new PipeExtend<DB.Mechanical.Duct>(ducctMiddle);
                //调整角度
                if (!pipeExtend0.IsYAxis())
                {
                    double r = pipeExtend0.GetXAxisAngle();
                    pipeExtend2.Rotate((Math.PI / 2) - r);
                }
                // Both ends nearest the intersection are used for the elbow; the main's end must
                // be unconnected.
                DB.Connector connNearMain = pipeExtend0.GetCloseConnector(getPTerConn, false);
                DB.Connector connNearBrach = pipeExtend2.GetCloseConnector(getPTerConn, false);

                if (connNearMain == null || connNearMain.IsConnected)
                {
                    connMSG = "主风管无可连接的连接器，请手动连接";
                    return falg1;
                }
                if (connNearBrach == null)
                {
                    connMSG = "末端风管无可连接的连接器，请手动连接";
                    return falg1;
                }
                doc.Create.NewElbowFitting(connNearMain, connNearBrach);

                falg1 = true;
                }
            catch (Exception)
            {
                falg1 = false;
                return falg1;
            }
            
            return falg1;
        }

    }
}
