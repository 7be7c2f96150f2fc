/*
 * Creates duct fittings between two Revit ducts: elbows, transitions, an offset made of a new
 * middle duct and two elbows, and joins to the free connectors of existing fittings. Each entry
 * point wraps the ducts in PipeExtend and checks them. Where a family symbol is given, it adjusts
 * each duct's first fitting choice and regenerates the document. It then picks the duct connectors
 * to join and calls the Revit creation API. Overloads taking a connMSG string report rejected
 * input by setting that string and returning null, while the others throw. All calls change the
 * model, so a transaction must already be open.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;

using JalleNia.CloudFamily.Utils;
using JalleNia.CloudFamily.Utils.MepCurveHelp;
using System.Runtime.CompilerServices;


namespace JalleNia.CloudFamily.Utils.ConnectHelp {
    /// <summary>
    /// 风管连接辅助类
    /// </summary>
    public partial class DuctConnectHelp {
        /// <summary>
        /// 创建弯头
        /// </summary>
        /// <param name="ducts">需要创建弯头的两个风管</param>
        /// <param name="xyzs">两个风管需要连接的点</param>
        /// <param name="fs">弯头类型</param>
        /// <returns>创建的弯头</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public FamilyInstance NewElbowFitting(IList<Duct> ducts, IList<XYZ> xyzs, FamilySymbol fs) {
            // Throws on fewer than two ducts or points, on a shape mismatch, or on a connector
            // already in use. It returns null without throwing when the two duct lines give no
            // intersection point. Only the first two items of each list are used, and ducts[i] is
            // paired with xyzs[i] as its pick point.
            FamilyInstance elbowFitting = null;
            FamilyInstance tempFitting = null;

            Document doc = null;
            try {
                string SDSWT_44 = "P)$&&,216/,+Zn4y`];eL-/Wi_e$+'>+jMl%nVtKIsE";
                string SDSWT_1 = "\"z[&NEbZwLM?\"&\"\"z{\"";
                if (ducts.Count < 2 || xyzs.Count < 2) {
                    throw new ArgumentNullException(
                        string.Join("", SDSWT_44.Select(c => ((char)(((c - 31) + 33) % 93 + 33)).ToString()).ToArray()),
                        string.Join("", SDSWT_1.Select(c => ((char)(((c - 31) + 33) % 93 + 33)).ToString()).ToArray()));
                }
                // doc is set before the temporary fitting exists, so the finally block can delete
                // that fitting whenever one was created.
                doc = ducts[0].Document;
                PipeExtend<Duct> ExtendOne = new PipeExtend<Duct>(ducts[0], xyzs[0]);
                PipeExtend<Duct> ExtendTwo = new PipeExtend<Duct>(ducts[1], xyzs[1]);

                // An inactive symbol must be activated before Revit will place an instance of it.
                if (!fs.IsActive) {
                    fs.Activate();
                }
                // A throwaway instance of fs is placed at the origin, on a level found from the
                // active view's level, only so its connector shape can be read. Regenerate makes
                // its connectors available before GetHYElementConnector reads one.
                Level gen_level = RevitToolsHelp.GetLevelClose(doc.ActiveView.GenLevel, new XYZ(0.0, 0.0, 0.0), doc);
                // 临时创建一个弯头，用于检查连接件的截面形状
                tempFitting = doc.Create.NewFamilyInstance(new XYZ(0.0, 0.0, 0.0), fs, gen_level, Autodesk.Revit.DB.Structure.StructuralType.NonStructural);
                doc.Regenerate();
                ConnectHelper ch = new ConnectHelper();
                Connector tempConnector = ch.GetHYElementConnector(tempFitting);

                // 风管的截面形状必须与弯头一致
                if (ExtendOne.StartConnector.Connector.Shape != tempConnector.Shape ||
                    ExtendTwo.StartConnector.Connector.Shape != tempConnector.Shape) {
                    string SDSJn_102 = "T>]vl4T/D*Z:)y8~g7Me6_p7O(Vg/'1[,O2sK`$z=ctMQZ\"|7O5Q/6[dM7X|5A~yXfy7R1f'ZI~$c+N,pmf&twkoiFH,\"]OvcI@%f|5iL1z;hQeNAY4~v:L;s,z7dAlcq@v@l+9haCj2Q[J;XpMAO'`.bI7{uaLrx#6'{uGagplTS-u;y~>m#.v/^/4x||u'|j'QquwopcK6L21M3y)(gy$;&wI|Vq=:]]v]2A^`a6rVq][FIWX#pkXGyjn3$-h@^s8Kxoa+GnklaDavc._a}K)82zJXe6h5:T|U0XnKk/qzl@uXe#GWRxx#M)]DqIcU}59MdpnKVEo2%4Z?!sM@@ks(TK]K;|A|j_wIq-j|k9il!=>s/MV{';zSS-B9T;FVtahm%uQu]6jG0oAt#ZfC[Pr$m-1s>nc$\"GM.9@67zK.ibnr\"l7`1+4-&`sBgi^,Vw$|?m\"~Jb{||}7P585+X~aZ![-.*%48[b\":_DBZ7UUzd1?'O&`Bf)8j&+fib{Z|xoUGn}.}3M6b,ASV)X|K0Ve-~~AxsOe%7H{yMe?!@9yx;9HZA<O3F1MVNsN7'6VI]LFJ)`#j$&+OqK5(-";
                    string SDSWT_141 = "gb_,#6|N+|!h-10*8de*`bX|!3a&Oe";
                    throw new Exception(string.Join("", SDSJn_102.Select(c => ((char)(((c - 4) - 40) % 91 + 40)).ToString()).ToArray()) +
                    string.Join("", SDSWT_141.Select(c => ((char)(((c - 1) - 34) % 109 + 34)).ToString()).ToArray()));
                } else {
                    // doc.Create.NewElbowFitting takes no family symbol, so fs can only affect the
                    // result through this ChangeFirstElbow call on each duct, which must come
                    // before the elbow is made.
                    ExtendOne.ChangeFirstElbow(fs);
                    ExtendTwo.ChangeFirstElbow(fs);
                }

                // 计算两管线交叉点
                XYZ intersectionPoint = ExtendOne.IntersectionPoint(ExtendTwo.Piping, true);
                // With no intersection point, the method skips creation and returns the null
                // elbowFitting instead of throwing.
                if (intersectionPoint != null) {
                    // On each duct, the connector nearest the intersection is used. Both must be
                    // free, since an elbow joins two unconnected connectors.
                    Connector extendOneConnector = ExtendOne.GetCloseConnector(intersectionPoint, false);
                    Connector extendTwoConnector = ExtendTwo.GetCloseConnector(intersectionPoint, false);

                    if (extendOneConnector != null && extendTwoConnector != null &&
                        !extendOneConnector.IsConnected && !extendTwoConnector.IsConnected) {
                        elbowFitting = doc.Create.NewElbowFitting(extendOneConnector, extendTwoConnector);
                    } else {
                        string SDSWT_74 = ".*'*'*>rrs#|#AA']|iz[x^y`O9>*]KY5h=_lkUd&$O\"?WN8/3Z$)IgU43n:C(+OUxN_A:2#JCRrr>Z?*WU'_$@NAPJd%o}b4'ul3M6RX3~|:P,<-putw9_';-,Z%uO)ZqLfL\")U'z3E(~[h`i:Ess3c2C*NX,)(C-iG(M~JJ7M^i;kiK]1k731?Q{W7Ma=veQ)$vh\"{({_eEEYLC{)?%JKd?FfiF5+>+cUoq-*>g'E";
                        throw new Exception(string.Join("", SDSWT_74.Select(c => ((char)(((c - 3) - 34) % 93 + 34)).ToString()).ToArray()));
                    }
                }
                return elbowFitting;
            } catch (Exception e) {
                elbowFitting = null;
                throw e;
            } finally {
                // The temporary instance is deleted on both success and failure, so it is not left
                // in the model by this path.
                if (tempFitting != null) {
                    doc.Delete(tempFitting.Id);
                }
            }

        }
        /// <summary>
        /// Same elbow flow, but each expected failure is reported through connMSG with a null
        /// return. The checks are: exactly two ducts and points, two distinct ducts, not parallel,
        /// matching shapes, ChangeFirstElbow succeeding on both, an intersection, a free connector
        /// on each duct, and an angle between them in range. A null fs skips the fitting work and
        /// hands the ducts to NewSomeConnect. Any exception is caught and shown in a dialog, and
        /// null is returned.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public FamilyInstance NewElbowFitting(IList<Duct> ducts, IList<XYZ> xyzs, FamilySymbol fs, ref string connMSG) {
            FamilyInstance elbowFitting = null;
            FamilyInstance tempFitting = null;

            Document doc = null;
            try {

                // Unlike the first overload, more than two ducts or points is also rejected here.
                if (ducts.Count != 2 || xyzs.Count != 2) {
                    string SDSWT_68 = "7Io_Co8G?qzMg0@rK1yb+cEY>-~Ct4,H~~G&{lTt,J32~|_Q{#,v&Minf<aw2FSDG0uD9OqZ4&G9d-F&6";
                    connMSG = string.Join("", SDSWT_68.Select(c => ((char)((c + 25 - 32) % 93 + 32)).ToString()).ToArray());
                    return elbowFitting;
                }

                doc = ducts[0].Document;

                PipeExtend<Duct> ExtendOne = new PipeExtend<Duct>(ducts[0], xyzs[0]);
                PipeExtend<Duct> ExtendTwo = new PipeExtend<Duct>(ducts[1], xyzs[1]);

                // Two entries that are the same duct are detected by UniqueId and refused.
                if (ExtendOne.Piping.UniqueId.Equals(ExtendTwo.Piping.UniqueId)) {
                    string SDSJn_103 = "sX)\\`CHXh?KdFgnl\\YE t.E!_VR9gWB7V(j42)R3CW5:uXKFp-*~]6BDd;8{,C;W7Kb/.tap.dw6De W`6UdFTT^m,P>&p&Y<Q";
                    connMSG = string.Join("", SDSJn_103.Select(c => ((char)((c - 4 - 32) % 93 + 32)).ToString()).ToArray());
                    return elbowFitting;
                }


                // Parallel ducts are refused before anything in the model is changed.
                if (ExtendOne.IsParallel(ExtendTwo.Piping)) {
                    string SDSJn_135 = "go]6W4D!\\DB**{N?]Zmd$0Y{m9*\"m7%ps.3WF_5u]<&P\"G#VS4`6qE,8wQ^PNlkbF&_D+vdk/j`9#U.yDZtf&0NK(L~iDlT]_v=\"";
                    connMSG = string.Join("", SDSJn_135.Select(c => ((char)((c - 1 - 32) % 93 + 32)).ToString()).ToArray());
                    return elbowFitting;
                }


                // connMSG keeps its incoming value on this path, and null is returned after
                // NewSomeConnect has acted on the ducts.
                if (fs == null) {
                    NewSomeConnect(ducts);
                    return null;
                }


                if (!fs.IsActive) {
                    fs.Activate();
                }
                Level gen_level = RevitToolsHelp.GetLevelClose(doc.ActiveView.GenLevel, new XYZ(0.0, 0.0, 0.0), doc);
                // 临时创建一个弯头，用于检查连接件的截面形状
                tempFitting = doc.Create.NewFamilyInstance(new XYZ(0.0, 0.0, 0.0), fs, gen_level, Autodesk.Revit.DB.Structure.StructuralType.NonStructural);
                doc.Regenerate();
                ConnectHelper ch = new ConnectHelper();
                Connector tempConnector = ch.GetHYElementConnector(tempFitting);

                // 风管的截面形状必须与弯头一致
                if (ExtendOne.StartConnector.Connector.Shape != tempConnector.Shape ||
                    ExtendTwo.StartConnector.Connector.Shape != tempConnector.Shape) {
                    string SDSWT_48 = "jrZy9)!_#I%AC.{^<S{od]\"{SsS?><y~#(%lY?@n|P2y,_;y39{s43%{J~4k/!*wl%Xd&Q<4(OcivreE6SnN({%NzRK9~UG9qrxL;Y?Emqw1`2G+;[2<$teZ3}$m]>{(*+,*3;q=";
                    connMSG = string.Join("", SDSWT_48.Select(c => ((char)((c - 0 - 32) % 93 + 32)).ToString()).ToArray());
                    // The temporary instance is deleted on the mismatch path here and on the match
                    // path just below. Both deletes come before ChangeFirstElbow, so the later
                    // early returns have nothing of it to clean up.
                    if (tempFitting != null) doc.Delete(tempFitting.Id);
                    return elbowFitting;
                }
                if (tempFitting != null) doc.Delete(tempFitting.Id);

                // Both calls run before either result is tested, so the first duct may already be
                // changed when the second call reports failure.
                bool i1 = ExtendOne.ChangeFirstElbow(fs);
                bool i2 = ExtendTwo.ChangeFirstElbow(fs);
                if (!i1 || !i2) {
                    string SDSWT_127 = "xs({d||Qe~(.Vnpzx1MCC,;em(.eI97RaJGyUOE((3P\"o3~hEw?9Xb1ogr!2 M>kqcMI)>/d-}OgoC$Q$R%6ikB+Az4Q?K)PG<aH?VYrV#r";
                    connMSG = string.Join("", SDSWT_127.Select(c => ((char)((c - 2 - 32) % 93 + 32)).ToString()).ToArray());
                    return elbowFitting;
                }


                // 计算两管线交叉点
                XYZ intersectionPoint = ExtendOne.IntersectionPoint(ExtendTwo.Piping, true);
                if (intersectionPoint == null) {
                    string SDSJn_124 = "Rrx40a{D7LhL7RaPIdmZ#6+I4_Va)mh|zadDM}3o9.~2(L&63<~@!Wp9J8%ikAMD</M@%UyQLwPaKh_:koSFlS'T2.=}/tJ6&VA54s22.(G/-k_g5cN0B8Tz~E^[TOe`SA?`";
                    connMSG = string.Join("", SDSJn_124.Select(c => ((char)((c - 4 - 32) % 93 + 32)).ToString()).ToArray());
                    return elbowFitting;
                }

                // Unlike the first overload, the connectors come from GetConnectConnector, which
                // uses each pick point to decide which end of a duct takes the elbow.
                Connector extendOneConnector = GetConnectConnector(intersectionPoint, xyzs[0], ExtendOne);
                Connector extendTwoConnector = GetConnectConnector(intersectionPoint, xyzs[1], ExtendTwo);

                if (extendOneConnector == null || extendTwoConnector == null) {
                    string SDSWT_69 = "0e4E1xw&-EGXBZdfcqBWLC`Y0/i<!k+e-i]Di6W2?;%K&w0*[b/FEJ/XGJ->3ne32T~nl#HB{5^'8l6r!&f-eL2;Wt`=@E<1yu<0d[&'$hXv[T0t=G9gYLtS[b_";
                    connMSG = string.Join("", SDSWT_69.Select(c => ((char)((c - 0 - 32) % 93 + 32)).ToString()).ToArray());
                    return elbowFitting;
                }

                if (extendOneConnector.IsConnected || extendTwoConnector.IsConnected) {
                    string SDSWT_64 = ":~~mQ|eKTI^p+t`D71k9C(#5~GIEk%^(CmbMt*v;j`y9Ag@QxCNW+/));J7y?lS{8\"u?=vL/hG=`]cJQ.XJ!t~suz=du0t}`q{j1n2<*";
                    connMSG = string.Join("", SDSWT_64.Select(c => ((char)((c + 3 - 32) % 93 + 32)).ToString()).ToArray());
                    return elbowFitting;
                }


                // This is the angle between the two connectors' outward Z directions, converted
                // from radians to degrees. Only values from 89.5 up to, but not including, 178
                // pass. Pairs at 180 or 179 are refused, as are acute pairs such as 60, while 90
                // and 135 go on to create the elbow.
                double angle = extendOneConnector.CoordinateSystem.BasisZ.AngleTo(extendTwoConnector.CoordinateSystem.BasisZ) * 180 / Math.PI;
                if (angle < 89.5 || angle >= 178) {
                    string SDSWT_79 = "vfO43/lVyoj#*ue0?)j6y-1pm>=`I+s~/k3~ _V\"SQ/w-=c<jchn];@0Nx&46CL6LJ&!+E'Lco}gXJE\"#|`fQ/%.FLX(I4)b{]l.|3Lx{'Aj+z";
                    connMSG = string.Join("", SDSWT_79.Select(c => ((char)((c - 3 - 32) % 93 + 32)).ToString()).ToArray());
                    return elbowFitting;
                }

                elbowFitting = doc.Create.NewElbowFitting(extendOneConnector, extendTwoConnector);

                return elbowFitting;
            } catch (Exception e) {
                // The dialog text is fixed and does not include the exception's own message.
                e.ToString();
                string SDSJn_101 = "`(gBb1g[i%Z`Un,5J;C{6M4]<r49:78~?$b:awrF1d2<eA^s;qRnZ<zMOux&8]VKX|zD8koj#%NSUO$NzD9`;3cqEr<.C`}-N/+CJ2|w4Sp^|}N8Bz2{EK.5^ g~1nZsfXcJJ2VpMU`6K,-8Y$GhVaD}b&RUFWQds+0:L_!WP~N?P$&8cl@Ue5y)LE }A5:CIR=^\\i)A}j.`bA&g%MG@%&E%Tu<i# 3}Wj?Wa~f;e_D:AGA7,#?WQi~$*,l4Xm3I8/35fb-/1h!IJFh.E#)+LYe*x`y$`UH26H(56,dhG4-n&Y$Ye[Qvdt;Bf`=\\^eOl,N}s&yX2thR8l?R\"4m.04#}`1q!(t*.S!h)J]qgFe[$!NSPn|4W,G+zAI1Qe3M7iF@,qBD_GSP(TdjF`6[\\o&\"CAC*K$-q=08a}-9K*'E?WX=GqyxHituG,t_a3h.)s.-H&2]k/#7g>QV`S6R)@T\"@@iG)`Xn~ahJg_+[SlR6$KQNg{Jo9t.8k0zD=Sx*F:'Rw^Atmn2zzuYC`::N[7`GX^w:}Ez~EjG](J];%f7#1AV%CExOjA[uBTNm5<1tiF]f/^Ct6JZ\"Xw_E_%Tj(^mX$[b+E8rK`0v)C*x!M}_M^H@Yn.yg;|G6ZX3b7A.(LcWw6J@Z(?8|TTh2M/?4svDegbtNTWkW{Rl&L\"NmuL_KeC$Bn381.5e_=6G\"l6}=+Jv:)!C_!P{s/~Y0 (Nj>M$fTI^n[Bb]p!x}L##,{Q)6QBAvkKHn/z_`g+#yoQ&)dQ}j.!U(RZI=Z~~x8O(1&Mm wj?YahZ\"6<G{Cgrv|/xST^UNYY<_M&";
                TaskDialog.Show("提示", string.Join("", SDSJn_101.Select(c => ((char)((c - 4 - 32) % 93 + 32)).ToString()).ToArray()));
                return null;
            }
        }

        /// <summary>
        /// 改变坐标点的Z值
        /// </summary>
        /// <param name="xyz"></param>
        /// <param name="z"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private XYZ ChangeZ(XYZ xyz, double z) {
            // Returns a new point with X and Y kept and Z replaced. GetConnectConnector calls it
            // with 0 to compare positions in plan.
            return new XYZ(xyz.X, xyz.Y, z);
        }
        /// <summary>
        /// 根据交叉点和风管上的选择点，获取风管上用于连接的连接件
        /// </summary>
        /// <param name="intersection">交叉点</param>
        /// <param name="pickPoint">风管上的选择点</param>
        /// <param name="extend">风管</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Connector GetConnectConnector(XYZ intersection, XYZ pickPoint, PipeExtend<Duct> extend) {
            // For a vertical duct, whose start connector points straight up or down, plan
            // positions collapse to one point, so the connector nearest the intersection is used
            // instead.
            if (extend.StartConnector.Connector.CoordinateSystem.BasisZ.IsAlmostEqualTo(new XYZ(0, 0, -1), 0.0001) ||
                extend.StartConnector.Connector.CoordinateSystem.BasisZ.IsAlmostEqualTo(new XYZ(0, 0, 1), 0.0001)) {
                return extend.GetCloseConnector(intersection, false);

            }

            // Both duct ends, the intersection and the projected pick point are set to Z = 0, so
            // the side test below works in plan.
            XYZ pOne = ChangeZ(extend.StartConnector.Origin, 0);
            XYZ pTwo = ChangeZ(extend.EndConnector.Origin, 0);
            XYZ points = ChangeZ(intersection, 0);
            LineExtend ExtendLine = new LineExtend(Line.CreateBound(pOne, pTwo));
            XYZ result = ExtendLine.GetProject(pickPoint);
            XYZ tp1 = (ChangeZ(result, 0) - ChangeZ(intersection, 0)).Normalize();
            // When the plan intersection is not on the duct's plan line, the connector nearest the
            // intersection is returned.
            bool flag0 = ExtendLine.IsPointOnLine(ChangeZ(intersection, 0));
            XYZ tp2 = (pOne - points).Normalize();
            XYZ tp3 = (pTwo - points).Normalize();
            Connector c1 = extend.StartConnector.Connector;
            Connector c2 = extend.EndConnector.Connector;
            if (!flag0) {
                return extend.GetCloseConnector(intersection, false);
            } else {
                // tp1 points from the intersection toward the projected pick point, and tp2 toward
                // the start end. Take start (0,0), end (10,0) and intersection (5,0). A pick at
                // (2,0) gives tp1 = tp2 = (-1,0,0), so the end connector is returned. A pick at
                // (8,0) gives tp1 = (1,0,0), so the start connector is returned. The connector
                // chosen lies on the far side of the intersection from the pick.
                if (tp1.DistanceTo(tp2) < 0.001) {
                    return extend.EndConnector.Connector;
                } else {
                    return extend.StartConnector.Connector;
                }
            }
        }
        /// <summary>
        /// Works in 3D without flattening. It returns the start connector when the pick point's
        /// projection lies opposite the start end as seen from the intersection, the end connector
        /// when opposite the end, and null otherwise. Take start (0,0,0), end (10,0,0) and
        /// intersection (5,0,0): a projection at (8,0,0) gives temp1 = (1,0,0), which equals
        /// -startL, so the start connector is chosen. If the intersection lies beyond both ends,
        /// startL and endL point the same way and the start test wins.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Connector GetDirectionConnector(XYZ intersection, XYZ pickPoint, PipeExtend<Duct> extend) {
            Connector result = null;
            XYZ start = extend.StartConnector.Origin;
            XYZ end = extend.EndConnector.Origin;
            XYZ points = intersection;
            LineExtend ExtendLine = new LineExtend(Line.CreateBound(start, end));
            XYZ project = ExtendLine.GetProject(pickPoint);

            XYZ temp1 = (project - intersection).Normalize();
            bool temp2 = ExtendLine.IsPointOnLine(intersection);
            XYZ startL = (start - points).Normalize();
            XYZ endL = (end - points).Normalize();
            Connector A1 = extend.StartConnector.Connector;
            Connector B1 = extend.EndConnector.Connector;
            if (temp1.IsAlmostEqualTo(-startL, 0.001)) {
                result = A1;
            } else if (temp1.IsAlmostEqualTo(-endL, 0.001)) {
                result = B1;
            }

            return result;
        }


        /// <summary>
        /// True when the duct has no GlobalPoint, or when that point is equally far from both end
        /// connectors within 0.00984251968503937 length units. For example, distances of 4.000 and
        /// 4.005 pass, while 4.0 and 4.1 do not.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsGlobalPointCentered(PipeExtend<Duct> extend) {
            bool flag = false;
            XYZ tempPoint = extend.GlobalPoint;
            if (tempPoint == null) {
                flag = true;
            } else {
                double start = extend.StartConnector.Origin.DistanceTo(tempPoint);
                double end = extend.EndConnector.Origin.DistanceTo(tempPoint);
                if (Math.Abs(start - end) < 0.00984251968503937) {
                    flag = true;
                }
            }

            return flag;
        }
        /// <summary>
        /// 将两根风管与管件上最近的未连接连接件相连
        /// </summary>
        /// <param name="lldu">风管集合</param>
        /// <param name="intersectionPoint">交叉点</param>
        /// <param name="fi"></param>
        /// <param name="doc"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void NewDuctAccessory(List<PipeExtend<Duct>> lldu, XYZ intersectionPoint, ICollection<ElementId> fi, Document doc) {
            // Joins two ducts to free connectors of existing fittings. From each duct, the
            // connector nearest intersectionPoint is taken and connected to the candidate
            // connector whose origin is nearest to it. Fewer than two ducts throws
            // ArgumentNullException, and entries after the first two are ignored.
            if (lldu.Count < 2) {
                string SDSWT_157 = "q_krK#79dMPaS%tNRD<tol- do,'Wo)8h&|0lWQG>hSCyYn>@l8`M.KpyqkV`hx![5fc@Qr=!Pno9g~}<LRL4CODHd*&c*]G=m7P6W#p[7x:C&&}Q63vqvBo2{O\"l.08<Gx=$BB'0kfN(\\E)54(H,]XYQ:MFw(84boJP%[~*Sp)73 S\"+B!RE]UfG9%n3.5>](a`)RSe))~0G3eX6E$67*&y+Pe&lN'f)Z#M";
                throw new ArgumentNullException(string.Join("", SDSWT_157.Select(c => ((char)((c + 21 - 32) % 93 + 32)).ToString()).ToArray()));
            }
            PipeExtend<Duct> extendOne = lldu[0];
            PipeExtend<Duct> extendTwo = lldu[1];
            ConnectHelper ch = new ConnectHelper();
            Connector extendOneConnector = extendOne.GetCloseConnector(intersectionPoint, false);
            Connector extendTwoConnector = extendTwo.GetCloseConnector(intersectionPoint, false);
            ConnectorSetIterator csi = null;
            IList<Connector> connectors = new List<Connector>();
            // Candidates are the unconnected HVAC connectors of every listed instance, each added
            // once. For each instance the scan stops after the eleventh connector, because total
            // is tested after that connector is counted and handled.
            if (fi.Count > 0) {
                foreach (ElementId id in fi) {
                    FamilyInstance fit = doc.GetElement(id) as FamilyInstance;
                    csi = fit.MEPModel.ConnectorManager.Connectors.ForwardIterator();
                    int total = 0;
                    while (csi.MoveNext()) {
                        total += 1;
                        Connector connector = csi.Current as Connector;
                        if (connector != null && !connector.IsConnected && !connectors.Contains(connector) && connector.Domain == Domain.DomainHvac) {
                            connectors.Add(connector);
                        }

                        if (total > 10) {
                            break;
                        }
                    }
                }

            }

            // With no candidates, for example an empty fi, getthenearstConnector throws because
            // the minimum of an empty list cannot be taken.
            Connector tempOne = this.getthenearstConnector(extendOneConnector, connectors);
            Connector tempTwo = this.getthenearstConnector(extendTwoConnector, connectors);
            XYZ temp = null;
            // temp is the unit direction from the second duct's connector to the first's. It is
            // computed before connecting, so it reflects the original positions.
            temp = (extendOneConnector.Origin - extendTwoConnector.Origin).Normalize();
            // Regenerate after each ConnectTo updates the model for the first joint before the
            // second one is made.
            extendOneConnector.ConnectTo(tempOne);
            doc.Regenerate();

            extendTwoConnector.ConnectTo(tempTwo);
            doc.Regenerate();
            // Each duct is moved by 1e-06 along temp and straight back, so its net position does
            // not change. A final Regenerate follows the four moves.
            ElementTransformUtils.MoveElement(doc, extendOne.Piping.Id, temp * 1e-06);
            ElementTransformUtils.MoveElement(doc, extendOne.Piping.Id, -1.0 * temp * 1e-06);
            ElementTransformUtils.MoveElement(doc, extendTwo.Piping.Id, temp * 1e-06);
            ElementTransformUtils.MoveElement(doc, extendTwo.Piping.Id, -1.0 * temp * 1e-06);
            doc.Regenerate();
        }


        /// <summary>
        /// Returns the first list connector whose distance to conn is within 0.001 of the shortest
        /// distance. For example, distances 2.5, 0.4 and 0.4005 give a minimum of 0.4 and return
        /// index 1, the first with a gap of at most 0.001. An empty list throws from Min before any
        /// index is read.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Connector getthenearstConnector(Connector conn, IList<Connector> list) {
            Connector resultConnector = null;
            List<double> list2 = new List<double>();
            foreach (Connector connector in list) {
                list2.Add(conn.Origin.DistanceTo(connector.Origin));
            }

            int index2 = list2.FindIndex(p => p - list2.Min<double>() <= 0.001);
            resultConnector = list.ElementAt<Connector>(index2);
            return resultConnector;
        }

        /// <summary>
        /// 创建变径管被调用
        /// </summary>
        /// <param name="ducts">至少两根管</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public FamilyInstance NewTransitionFitting(IList<Duct> ducts) {
            // Creates a transition between the connectors that GetAppropriateConnector picks,
            // using whatever fitting the duct types supply. If fewer than two connectors come
            // back, or either is missing or already connected, no fitting is made and null is
            // returned. Every exception inside, including the one for fewer than two ducts, is
            // replaced by a plain Exception with a fixed message.
            FamilyInstance transitionFitting = null;
            try {
                string SDSJn_184 = "e:]e:VJ~l8vX`0 H2KC\"s%p%5)X`G(9-pf4Jx!w;T~%e<$PXsv)xJ5zlclBuh57PU>T(\\]2!H@U2Dc->oSh/~f+Yd)t&wmID*#0hV'nMH^s.~Hc_`W|mf&_UuM)qaL<K^Wb7o76hP f x9?Q&";
                string SDSWT_25 = ":5?%+!6+07%REybakdEQQxqP\\\"{ ?$(`||.}J${<`42";
                if (ducts.Count < 2) {
                    throw new ArgumentNullException(
                            string.Join("", SDSJn_184.Select(c => ((char)((c + 40 - 32) % 93 + 32)).ToString()).ToArray()),
                            string.Join("", SDSWT_25.Select(c => ((char)((c - 7 - 32) % 93 + 32)).ToString()).ToArray()));
                }
                Document doc = ducts[0].Document;
                PipeExtend<Duct> extendOne = new PipeExtend<Duct>(ducts[0]);
                PipeExtend<Duct> extendTwo = new PipeExtend<Duct>(ducts[1]);

                IList<Connector> closeConnector = new List<Connector>();

                // GetAppropriateConnector is called on the first duct with the second duct, and
                // only the first two entries of its result are used.
                closeConnector = extendOne.GetAppropriateConnector(ducts[1]);
                if (closeConnector.Count > 1) {
                    if (closeConnector[0] != null && closeConnector[1] != null && !closeConnector[0].IsConnected && !closeConnector[1].IsConnected) {
                        transitionFitting = doc.Create.NewTransitionFitting(closeConnector[0], closeConnector[1]);
                    }
                }


                doc.Regenerate();
            } catch (Exception) {
                string SDSWT_44 = "L+5Q4}kgD+j~+vEem SIYl;`K,`[A`oh(',4H2JAFgkW%hbrhYT).~$!q1#;DHmB";
                throw new Exception(string.Join("", SDSWT_44.Select(c => ((char)((c - 2 - 32) % 93 + 32)).ToString()).ToArray()));
            }
            return transitionFitting;
        }


        /// <summary>
        /// 创建变径管重载
        /// </summary>
        /// <param name="ducts">至少两根管</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public FamilyInstance NewTransitionFitting(IList<Duct> ducts, bool resultFlag, FamilySymbol fs) {
            // Sets fs as the first fitting choice on both ducts, then regenerates and joins the
            // connectors from GetAppropriateConnector. Unlike the first overload, it throws when
            // those connectors are missing, too few or already in use. Exceptions are rethrown
            // rather than replaced.
            FamilyInstance transitionFitting = null;
            try {
                string SDSJn_105 = "{'+;64s?stBPnE.4,vaSdL6%=HNj#k`!6_A?,_ JWwF<rr~tTkF#6tyeS(&$l808JLyo*;3=Huep/N*._.:63B*{UlrsEH[xx~!l&+fUk?Bv^IK` `ECOnrP!D*O`";
                string SDSWT_83 = "wcx5IL(G$;qjuOTgTb\">WVB1R:0`L#w*H66\\7n;Z~9F)cu,A|`~.`3;fV42E7B";
                if (ducts.Count < 2) {
                    throw new ArgumentNullException(
                            string.Join("", SDSJn_105.Select(c => ((char)((c - 0 - 32) % 93 + 32)).ToString()).ToArray()),
                            string.Join("", SDSWT_83.Select(c => ((char)((c - 6 - 32) % 93 + 32)).ToString()).ToArray()));
                }
                Document doc = ducts[0].Document;
                PipeExtend<Duct> extendOne = new PipeExtend<Duct>(ducts[0]);
                PipeExtend<Duct> extendTwo = new PipeExtend<Duct>(ducts[1]);

                // Ducts of equal shape take fs through ChangeFirstTransition, and ducts of
                // different shape through ChangeFirstTYDF. The bool results are not checked in
                // this overload.
                if (extendOne.Shape == extendTwo.Shape) {
                    extendOne.ChangeFirstTransition(fs);
                    extendTwo.ChangeFirstTransition(fs);
                } else {
                    extendOne.ChangeFirstTYDF(fs);
                    extendTwo.ChangeFirstTYDF(fs);
                }


                // Regenerate applies the changed duct settings before the connectors are read and
                // the fitting is created.
                doc.Regenerate();

                IList<Connector> closeConnector = new List<Connector>();

                closeConnector = extendOne.GetAppropriateConnector(ducts[1]);
                if (closeConnector.Count > 1) {
                    if (closeConnector[0] != null && closeConnector[1] != null && !closeConnector[0].IsConnected && !closeConnector[1].IsConnected) {
                        transitionFitting = doc.Create.NewTransitionFitting(closeConnector[0], closeConnector[1]);
                    } else {
                        string SDSWT_73 = "dt4<1FCAJ,_&;;mO5iMABDf\"v5b_ wE-=`#!g@l2I:0@>o\",C`3y2F6V;j@;__Dw%pe@j<zRA9}9Mq}Fv5;}>y,\">uHBR.`Ul5~HW(~:D2AzXYu5lVFA$L:rwTNCAM~(^DmLMn@J3t";
                        throw new Exception(string.Join("", SDSWT_73.Select(c => ((char)((c - 4 - 32) % 93 + 32)).ToString()).ToArray()));
                    }
                } else {
                    string SDSWT_54 = "[Y(ypN;dD,$t[nSHjp\"ms4:*q>:68o# d`H.WuF1e/NIU/ahf-K5<%kEvaYU`MIRaR6dg`Gl(|G>{~gdT99Z``+uD9QCqs*tKVe*)9p@Icwa0iuHcy&cZxt]B/L{O:ozXqp?M?jB~dzJYN03[,";
                    throw new Exception(string.Join("", SDSWT_54.Select(c => ((char)((c - 5 - 32) % 93 + 32)).ToString()).ToArray()));
                }


            } catch (Exception e) {
                transitionFitting = null;
                throw e;
            }
            return transitionFitting;
        }

        /// <summary>
        /// Message-reporting form of the previous overload. It requires exactly two distinct ducts,
        /// success from both Change calls, ducts that pass IsXYParallel, and exactly two non-null
        /// connectors that are both free. Each failed check sets connMSG and returns null. A null
        /// fs hands the ducts to NewSomeConnect without touching connMSG. Other exceptions are
        /// rethrown.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public FamilyInstance NewTransitionFitting(IList<Duct> ducts, bool resultFlag, FamilySymbol fs, ref string connMSG) {
            FamilyInstance transitionFitting = null;
            try {
                if (!(ducts.Count == 2)) {
                    string SDSJn_158 = "bnqXruy[BL@\"^Un)$9)YK)N2ir_7kkWx--3u )#Z9A7%xG=lurxD4=DgGqDkjQj^C{/dcU]lZEl-$q0la..Q]pnPSim/v6h^W#q}8g`G{osvP}f3\\Mvm[F:J~BA?_ ";
                    connMSG = string.Join("", SDSJn_158.Select(c => ((char)((c - 4 - 32) % 93 + 32)).ToString()).ToArray());
                    return transitionFitting;
                }
                Document doc = ducts[0].Document;
                PipeExtend<Duct> extendOne = new PipeExtend<Duct>(ducts[0]);
                PipeExtend<Duct> extendTwo = new PipeExtend<Duct>(ducts[1]);

                if (extendOne.Piping.UniqueId.Equals(extendTwo.Piping.UniqueId)) {
                    string SDSJn_178 = "i>=AY}]/_S`_@gK1|%XS[l__WaZ4'iV;Xi{YH/{&\\cRyB &}L#}uZ7,0'_$4uAQ+_)mnua|8Ye=V_|<T?cm0s9*mnDG9ZJt6XBiCpIgxHp:z(%dk{$~$O!=#-:X{(^ne$!8$Fk";
                    connMSG = string.Join("", SDSJn_178.Select(c => ((char)((c - 1 - 32) % 93 + 32)).ToString()).ToArray());
                    return transitionFitting;
                }
                if (fs == null) {
                    NewSomeConnect(ducts);
                    return null;
                }
                bool flag0 = false, flag1 = false;
                if (extendOne.Shape == extendTwo.Shape) {
                    flag0 = extendOne.ChangeFirstTransition(fs);
                    flag1 = extendTwo.ChangeFirstTransition(fs);
                } else {
                    flag0 = extendOne.ChangeFirstTYDF(fs);
                    flag1 = extendTwo.ChangeFirstTYDF(fs);
                }

                if (!flag0 || !flag1) {
                    string SDSJn_180 = "k?13?;1M4GMaB!MM$ b < +<x`X!ne~P=ZywIl3*IG6~VP|Svqoh3n=[+X xJl/)=`]-4Ll@5ndU~sxrw3EZ/E4(,Cf>}^#B2mlybRF_?0=o-e&(2;@98)+H?D(NPlARBwczhPSyz03fRkMepmVi6d/V.?q2)%?$Q*@[*E}K+[C%{L43^BU -9y='sBDa><B*k+5`LvX8Q3u|W3f_=ccjzpnU[l%M/";
                    connMSG = string.Join("", SDSJn_180.Select(c => ((char)((c - 4 - 32) % 93 + 32)).ToString()).ToArray());
                    return transitionFitting;
                }

                doc.Regenerate();

                // This check runs after the Change calls and Regenerate, so a refused pair keeps
                // the changed fitting settings.
                if (!extendOne.IsXYParallel(ducts[1])) {
                    string SDSWT_105 = "aWo;CL!k=GLVSb@sR=zX@%R-Fb=fU@k(@DH4HI$p5x_/TqWIDiO$uN5vZCi$09xdKt*_tS;2p~6zu(8j9v^}\"!adRiM9$xMx&b*(!+jlS2/|8DK#:Md{:6[`|&U~vx&ZB\"_ #@$";
                    connMSG = string.Join("", SDSWT_105.Select(c => ((char)((c - 7 - 32) % 93 + 32)).ToString()).ToArray());
                    return null;
                }

                IList<Connector> closeConnector = new List<Connector>();

                closeConnector = extendOne.GetAppropriateConnector(ducts[1]);
                // The Count test comes first, so for a list of any other length the OR
                // short-circuits and closeConnector[1] is never indexed.
                if (!(closeConnector.Count == 2 && closeConnector[0] != null) || closeConnector[1] == null) {
                    string SDSWT_43 = "Q~P]zPK$v[/K\\GBoMN$'rv<)#zR7{9Q*b>q6k'X!Da([_~hA,LLaf4'J3p+u+Ire+:{-ULBS@1{-#0y:8v2P%JS<H%@;xqz;F[FFrxW1yIxR[8{hbJ1wwnpy%S;`mOk5!w=:$QP[{$8 $[[_i{";
                    connMSG = string.Join("", SDSWT_43.Select(c => ((char)((c - 4 - 32) % 93 + 32)).ToString()).ToArray());
                    return null;
                }
                if (closeConnector[0].IsConnected || closeConnector[1].IsConnected) {
                    string SDSWT_59 = ";S}s+PZ,9p0&IbN2y8#M{tgGA.B,)ATo*_6UQ\\\"N i!rJ[U$]0fi^,(>BI&6  Z5V}M0n$#nWW*yff,1tW_)Mjp9q)?Au,8bCec_(-B!ld~3IcGqK~g{;+>[)]`%+_L7";
                    connMSG = string.Join("", SDSWT_59.Select(c => ((char)((c + 2 - 32) % 93 + 32)).ToString()).ToArray());
                    return null;
                }

                transitionFitting = doc.Create.NewTransitionFitting(closeConnector[0], closeConnector[1]);

            } catch (Exception e) {
                transitionFitting = null;
                throw e;
            }
            return transitionFitting;
        }


        /// <summary>
        /// Links two ducts through a new middle duct and two elbows, inside a SubTransaction that
        /// is committed only when every step succeeds. It returns true on success and otherwise
        /// rethrows the exception.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool NewLHWFitting(IList<Duct> ducts) {
            bool flag = false;
            Duct tempDucts = null;
            Document doc = null;
            SubTransaction st = null;
            try {
                string SDSWT_69 = "7OdqDGP[8xu}/j#I@1.qjgD7B!.7dULK|E!4.g,UV&d\"j%tt9yz0>Wi!#r}2-ad':scR7\\:S%dRQxL7nd&],$7QFo{q!7h?kNOv$%!^P)T38<$| -tl/GN8~J\\$s%v#kjAI(`j-l76u~rF~85Ak5Jk~H_9_`(kR0H3r^7n&{F'bm{C?3Wb_Ot%]m&F}I\"]3J((\".{s";
                string SDSWT_47 = "$\"<S9V,?MD{<TDbJanCl+IMn";
                if (ducts.Count < 2) {
                    throw new ArgumentNullException(string.Join("", SDSWT_69.Select(c => ((char)((c - 2 - 32) % 93 + 32)).ToString()).ToArray()),
                        string.Join("", SDSWT_47.Select(c => ((char)((c - 33 - 32) % 93 + 32)).ToString()).ToArray()));
                }

                doc = ducts[0].Document;

                PipeExtend<Duct> extendOne = new PipeExtend<Duct>(ducts[0]);
                PipeExtend<Duct> extendTwo = new PipeExtend<Duct>(ducts[1]);


                // The SubTransaction groups the new duct and both elbows so the finally block can
                // undo them together. It requires an enclosing transaction that is already open.
                st = new SubTransaction(doc);
                st.Start();

                // 创建出中间新风管，由中间的风管与其他风管连接
                PipeExtend<Duct> newPipe = null;
                IList<Connector> tpl = extendOne.GetAppropriateConnector(extendTwo.Piping);
                if (tpl != null && tpl.Count > 1) {
                    // 取中点，根据中点投影到新直线上，连接连接器创建两个弯头
                    XYZ midpoint = (tpl[0].Origin + tpl[1].Origin) / 2.0;
                    XYZ newpointOne = extendOne.GetLineProject(midpoint);
                    XYZ newpointTwo = extendTwo.GetLineProject(midpoint);
                    // 创建出中间风管
                    tempDucts = RevitToolsHelp.NewDuct(extendOne.Piping, newpointOne, newpointTwo);
                    newPipe = new PipeExtend<Duct>(tempDucts);
                } else {
                    string SDSJn_181 = "救yhNgM0SMe3y8M/<SSO.M(XpIN6,j/T%yl; ~0q?sW%WX]Ci2m]Juq-6+k>e~m3^} BG{zC{0Pj?fy:3@5|xH[QPg_++}`OG<#riw,/)w+Y}hW(N]p(XpM(%-7~E?z|4CZ)p`H^zg|EX9SKv2]<cVUKBK) z,w2l?<1zj5Jo5IPo`sj1j8uyeSgw.m5[Ho\"/2z0+8f";
                    throw new Exception(string.Join("", SDSJn_181.Select(c => ((char)((c - 4 - 32) % 93 + 32)).ToString()).ToArray()));
                }
                IList<Duct> connDucts = new List<Duct>();
                connDucts.Add(extendOne.Piping);
                connDucts.Add(newPipe.Piping);
                // The single-list NewElbowFitting overload first joins the first duct to the
                // middle duct, then the second duct to it. The list is cleared and refilled
                // between the two calls.
                NewElbowFitting(connDucts);

                // 第二个弯头
                connDucts.Clear();
                connDucts.Add(extendTwo.Piping);
                connDucts.Add(newPipe.Piping);
                NewElbowFitting(connDucts);

                doc.Regenerate();
                st.Commit();
                flag = true;
                return flag;
            } catch (Exception e) {
                flag = false;
                throw e;
            } finally {
                // Any status other than Committed, such as after an exception, rolls the
                // SubTransaction back, removing the middle duct and any elbow made so far.
                if (st != null) {
                    TransactionStatus transactionStatus = TransactionStatus.Uninitialized;

                    transactionStatus = st.GetStatus();
                    if (TransactionStatus.Committed != transactionStatus)
                        st.RollBack();
                }

            }
        }
    }
}
