/*
 * Gathers elements from a Revit document and from its loaded link instances, pairing each result
 * with the link it came from, and reduces element geometry to extreme points plus a centre so that
 * levels, plan views and elevation bands can be matched against it. GetAllElement descends one
 * level of links, while GetAllChildElementInner descends through every nested link, carrying the
 * chain of parent links. When the search parameter is a TransFormAble, it is re-expressed in each
 * link's coordinates on the way down. Packers come either from triangulated faces or from a
 * bounding box moved by the link's total transform. The only shared state is the static category
 * list that picks the bounding-box route.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;
using VelbeNex.TransformUtility;
using JalleNia.CloudFamily.Utils;

namespace VelbeNex.ElementSearchUtility.LinkDocumentSuite
{
    public static class LinkDocumentUtility
    {
        /// <summary>
        /// Category ids whose family instances TryGetGeometryPacker sends to the bounding-box route
        /// instead of triangulating their geometry; only doors are listed.
        /// </summary>
        private static List<int> QuickGeometryCategoryIds = new List<int> { (int)BuiltInCategory.OST_Doors };

        #region 链接模型查找基本入口模块

        /***
         * 关于链接模型的查找的尝试成败是一个由来已久的问题，主要分为两大类
         * 一是通过建模的方式进行移动，旋转,这个很简单交给程序是可行的
         * 第二是通过连接模型符号化的方式进行的操作，这种时候程序查找起来就不是那么简单开始因为有的时候是通过嵌套族的方式来进行链接，长此以往，
         * 如果来一个通用方法进行查找判断符合条件的族实例就比较麻烦。
         * 因此本方案仅仅步判断因为链接模型而产生的差异,并讲问题的判断转交给调用时传输的方法。
         * 这样做的效果只有一个，就是使得查找方案更加通用
         * 
         * 对于 GetAllElement<X>(Document inputDocument, BuiltInCategory inputCategory, RevitLinkInstance useLinkInstance = null) 这个方法
         * 
         * 一 根据传入文档中的类型查找特定类型中符合条件的对象，并返回调用
         * 二 递归的调用自己，查找该模型中链接类型的文档，并根据选择类型匹对结果
         */

        /// <summary>
        /// 明确的谈，在非打开链接模型情况下，返回的东西不仅仅包括<paramref name="useLinkInstance"/>,而且应包含全部子模型
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<KeyValuePair<X, RevitLinkInstance>> GetAllElement<X>
            (Document inputDocument,
             BuiltInCategory inputCategory,
             RevitLinkInstance useLinkInstance = null)
            where X : Element
        {
            // Results are paired with useLinkInstance, which is null for elements of the document
            // first passed in.
            var re = new List<KeyValuePair<X, RevitLinkInstance>>();
            var collector = new FilteredElementCollector(inputDocument);
            foreach (Element one in collector.OfCategory(inputCategory).WhereElementIsNotElementType())
            {
                // The collector filters by category only, so instances of other classes in that
                // category are dropped here.
                if(!(one is X resultElement))
                {
                    continue;
                }

                re.Add(new KeyValuePair<X, RevitLinkInstance>((X) one, useLinkInstance));
            }

            // Only the outermost call has a null instance; each recursive call passes the link, so
            // this block runs once and links nested inside a link are never searched.
            if (null == useLinkInstance) //如果没有使用打开的链接模型则在isntance下则尝试查找其他链接模型，当然查找到就不能在执行切割方法了
            {
                //查找链接模型部分
                collector = new FilteredElementCollector(inputDocument);
                foreach (Element one in collector.OfClass(typeof(RevitLinkInstance)))
                {
                    if (!(one is RevitLinkInstance instance)) //判断为空或者无法转成RevitLink继续判断
                    {
                        continue;
                        //链接模型未加载，其直接调用GetLinkDocument方法会返回Null，因此需要判断
                    }

                    // An unloaded link gives no document, so it contributes nothing.
                    if (null == instance.GetLinkDocument())
                    {
                        continue;
                    }

                    // Elements of the linked document are paired with the host's link instance,
                    // whose total transform the callers use to bring their geometry into host
                    // coordinates.
                    re.AddRange(GetAllElement<X>(instance.GetLinkDocument(), inputCategory, instance));
                }
            }

            return re;
        }

        #endregion

        #region 链接模型查找核心模块

        /// <param name="ifSkipNestedLink">如果该Flase，就去链接的模型中的链接模型;若该值为True则不参加链接模型中的操作</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static List<BaseLinkDocumentResultBean> GetAllChildElement(Document inputDocument, object inputParameter,
            Func<Document, object, IList<Element>> searchFunc, bool ifSkipNestedLink = false)
        {
            //如果不对链接模型做处理直接最简化操作
            return GetAllChildElementInner(inputDocument, null, new List<RevitLinkInstance>(), inputParameter, searchFunc,
                ifSkipNestedLink);
        }

        /// <summary>
        /// Runs searchFunc on the document and wraps each hit with the current link and its parent
        /// chain, then recurses into every loaded link in that document. For host H containing link
        /// A, which contains link B: hits in H get (null, []), hits in A get (A, []), and hits in B
        /// get (B, [A]). The same curList object is passed to every sibling link at one level.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static List<BaseLinkDocumentResultBean> GetAllChildElementInner(
            Document document, RevitLinkInstance linkInstance, List<RevitLinkInstance> parentLinkInstances,
            object parameter, Func<Document, object, IList<Element>> searchFunc, bool ifSkipNestedLink = false)
        {
            TransFormAble useTransFormAble = null;
            var re = new List<BaseLinkDocumentResultBean>();
            // On deeper calls, parameter has already been moved into this document's coordinates
            // by the caller.
            var useElements = searchFunc.Invoke(document, parameter);
            foreach (var one in useElements)
            {
                re.Add(new BaseLinkDocumentResultBean(one, linkInstance, parentLinkInstances));
            }

            if (parameter is TransFormAble able)
            {
                useTransFormAble = able;
            }

            #region  o 检查链接类型，不要递归链接模型

            Transform tform = null;
            // Early return happens only when the skip flag is set and IfUnloadLinkInstance gives
            // false. The outer call passes a null instance, for which it gives true, so the host's
            // own links are always searched whatever the flag is.
            if (!IfUnloadLinkInstance(linkInstance) && ifSkipNestedLink) // 如果该链接模型被卸载或者需要过滤内部的嵌套链接模型则直接返回结果
            {
                return re;
            }

            #endregion

            //查询链接模型的方法
            var collectorLink = new FilteredElementCollector(document).OfClass(typeof(RevitLinkInstance));
            var curList = new List<RevitLinkInstance>();
            // curList holds the nearest link first and then its ancestors, and becomes the parent
            // chain for the links found below.
            if (null != linkInstance) //每层类型上的链接模型都叠加起来，该方案是先计算父类型下对自身非逆向转换的值：此处为正向计算
            {
                curList.Add(linkInstance); //2024-11-22 新增代码 操作内嵌链接后 当前链接模型没有被记录
            }

            if (null != parentLinkInstances)
            {
                curList.AddRange(parentLinkInstances);
            }

            foreach (RevitLinkInstance one in collectorLink.ToElements()) //查询从链接模型中查询的链接模型
            {
                if (null == one)
                {
                    continue;
                }

                if (null == one.GetLinkDocument())
                {
                    continue;
                }

                // A parameter that cannot be transformed is handed unchanged to every level.
                if (null == useTransFormAble) //若该变化集合没有 则不考虑任何变化叠加迭代
                {
                    re.AddRange(GetAllChildElementInner(one.GetLinkDocument(), one, curList, parameter, searchFunc,
                        ifSkipNestedLink));
                }
                else
                {
                    // The total transform maps link coordinates into this document, so its inverse
                    // maps the parameter into the linked document's coordinates. At each level
                    // only that link's inverse is applied to the already-moved parameter, so the
                    // changes compound down the chain.
                    tform = one.GetTotalTransform(); // 此步骤为逆向求解,但应当判定为空
                    if (null != tform)
                    {
                        tform = tform.Inverse;
                    }

                    re.AddRange(GetAllChildElementInner(one.GetLinkDocument(), one, curList,
                        useTransFormAble.TransformBy(tform), searchFunc, ifSkipNestedLink));
                }
            }

            return re;
        }


        //可以让链接模型和实例模型传预处理过的进去,如果链接模型无效，则默认返回True;

        /// <summary>
        /// 判断链接类型的Instance在加载状态是否有效，该判断联带着更深层次的isntance
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool IfUnloadLinkInstance(RevitLinkInstance inputInstance)
        {
            // A null instance, meaning the host document itself, counts as true, which keeps the
            // host's links in the search in GetAllChildElementInner.
            if (null == inputInstance)
            {
                return true;
            }

            // The link type parameter decides the answer: a missing type or parameter gives false,
            // and true is returned only when its integer value is exactly 2.
            var type = inputInstance.Document.GetElement(inputInstance.GetTypeId()) as RevitLinkType;
            if (null == type)
            {
                return false;
            }

            var linked = type.get_Parameter(BuiltInParameter.WALL_KEY_REF_PARAM); // 无效模型的检查方案
            if (null == linked)
            {
                return false;
            }

            if (2 != linked.AsInteger())
            {
                return false;
            }

            return true;
        }

        #endregion

        /// <summary>
        /// Expects useLevels sorted by rising elevation. The first pass takes the first level whose
        /// band up to the next level holds the whole element. For levels 0, 3 and 6 and an element
        /// spanning 3.5 to 5, level 3 is chosen. If the element crosses a level, the second pass
        /// considers only levels inside [MinZ, MaxZ] and takes the one nearest the centre Z, or the
        /// lowest point's Z. Spanning 2 to 7 with centre 4.5, levels 3 and 6 tie at 1.5 and the
        /// strict comparison keeps 3. Returns null when nothing fits.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Level FindFitLevel(ElementGeometryPacker inpuvalue, List<Level> useLevels, bool ifUseCenter)
        {
            Level liWord = null;
            var lst_FindLevel = new List<Level>();
            // With fewer than two levels this pass does nothing, and the top level can only be
            // chosen by the second pass.
            for (var i = 0; i < useLevels.Count - 1; i++)
            {
                if (CommonHelp.Lessthan_Or_Equal(useLevels[i].Elevation, inpuvalue.MinZ) &&
                    CommonHelp.Lessthan_Or_Equal(inpuvalue.MaxZ, useLevels[i + 1].Elevation))
                {
                    liWord = useLevels[i];
                    break;
                }
            }

            if (null == liWord) //第二套方案
            {
                var fitGap = double.MaxValue;
                foreach (var level in useLevels)
                {
                    if (CommonHelp.LessThan(inpuvalue.MaxZ, level.Elevation) || CommonHelp.LessThan(level.Elevation, inpuvalue.MinZ))
                    {
                        continue;
                    }

                    double curgap;
                    if (ifUseCenter)
                    {
                        curgap = Math.Abs(inpuvalue.CenterPoint.Z - level.Elevation);
                    }
                    else
                    {
                        curgap = Math.Abs(inpuvalue.MinZPoint.Z - level.Elevation);
                    }

                    if (CommonHelp.LessThan(curgap, fitGap))
                    {
                        fitGap = curgap;
                        liWord = level;
                    }
                }
            }

            return liWord;
        }

        /// <summary>
        /// A link instance is turned into its total transform so the packer comes out in host
        /// coordinates; with no link, geometry stays in its own document's coordinates.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ElementGeometryPacker TryGetGeometryPacker(out bool bIfSucess, FamilyInstance inputInstance,
            RevitLinkInstance useLinkInstance)
        {
            Transform tf = null;
            if (null != useLinkInstance)
            {
                tf = useLinkInstance.GetTotalTransform();
            }

            return TryGetGeometryPacker(out bIfSucess, inputInstance, tf);
        }

        /// <summary>
        /// Instances in QuickGeometryCategoryIds take the bounding-box route and report its success
        /// flag. Any other instance reports success even when its geometry gives no points; in that
        /// case the packer's own flag is false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ElementGeometryPacker TryGetGeometryPacker(out bool bIfSucess, FamilyInstance inputInstance,
            Transform useTransform = null)
        {
            //出于性能考虑，使用此方法的原来是，不适用建模 仅仅是用族 其他类型可能出现问题
            if (QuickGeometryCategoryIds.Contains(inputInstance.Category.Id.IntegerValue))
            {
                return TryQuickGetQuickGetElementGeometryPacker(out bIfSucess, inputInstance, useTransform);
            }

            bIfSucess = true;
            var ge = inputInstance.get_Geometry(new Options());
            // The instance's geometry is already placed by its own transform; the optional
            // transform is applied afterwards in FindAllVertexs.
            return GetGeometryLimitValue(ge, useTransform);
        }

        //假若该GeometryElement被transformed过，换句话该GeometryElement的位置就被确定了，该transform为空；
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ElementGeometryPacker GetGeometryLimitValue(GeometryElement inputValue, Transform useTransform = null)
        {
            // Vertices are collected, already transformed, and then reduced to extremes and
            // centroid.
            var allVertexs = FindAllVertexs(inputValue, useTransform);
            return GetGeometryLimitValue(ref allVertexs);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ElementGeometryPacker GetGeometryLimitValue(Solid inputSolid)
        {
            // Each face is triangulated at level of detail 0, the coarsest mesh, and all triangle
            // vertices are pooled.
            if (null == inputSolid)
            {
                throw new ArgumentNullException();
            }

            var allVertexs = new List<XYZ>();
            foreach (Face face in inputSolid.Faces)
            {
                allVertexs.AddRange(face.Triangulate(0).Vertices);
            }

            return GetGeometryLimitValue(ref allVertexs);
        }

        /// <summary>
        /// Sorting descending on Z, then Y, then X puts the highest point first and the lowest last
        /// on each axis; these six points fill the first six packer slots in that order. The
        /// centroid is the plain mean of every vertex, so vertices shared by several triangles
        /// weigh more. For (0,0,0), (2,1,5) and (4,3,1), the Z extremes are (2,1,5) and (0,0,0) and
        /// the centroid is (2, 4/3, 2). Through ref, the caller's list is replaced by the list
        /// sorted on X.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ElementGeometryPacker GetGeometryLimitValue(ref List<XYZ> allPoints)
        {
            var re_Point = new List<XYZ>();
            var listCount = allPoints?.Count ?? 0;
            if (0 == listCount)
            {
                // Null or empty input gives an all-zero packer flagged invalid, instead of
                // indexing an empty list.
                return new ElementGeometryPacker(XYZ.Zero, XYZ.Zero, XYZ.Zero, XYZ.Zero, XYZ.Zero, XYZ.Zero, XYZ.Zero,
                    false);
            }

            allPoints = allPoints.OrderBy(k => -k.Z).ToList();
            re_Point.Add(allPoints[0]);
            re_Point.Add(allPoints[listCount - 1]);

            allPoints = allPoints.OrderBy(k => -k.Y).ToList();
            re_Point.Add(allPoints[0]);
            re_Point.Add(allPoints[listCount - 1]);

            allPoints = allPoints.OrderBy(k => -k.X).ToList();
            re_Point.Add(allPoints[0]);
            re_Point.Add(allPoints[listCount - 1]);

            var synXyzPoint = XYZ.Zero;
            var synCurPointCount = 0;
            var resultXYZpm = XYZ.Zero;
            foreach (var UNE_Point in allPoints)
            {
                synXyzPoint = synXyzPoint.Add(UNE_Point);
                synCurPointCount++;
            }

            if (synCurPointCount != 0)
            {
                resultXYZpm = synXyzPoint.Divide(synCurPointCount);
            }

            return new ElementGeometryPacker(re_Point[0], re_Point[1], re_Point[2], re_Point[3], re_Point[4],
                re_Point[5]
                , resultXYZpm, true);
        }

        #region 假若无法挚肘，则可以考虑使用Element的Box作为保底处理项目

        /// <summary>
        /// Converts the link to its total transform, as the FamilyInstance overload does.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ElementGeometryPacker TryQuickGetQuickGetElementGeometryPacker(out bool bifSucess,
            Element input, RevitLinkInstance useLinkInstance = null)
        {
            Transform tf = null;
            if (null != useLinkInstance)
            {
                tf = useLinkInstance.GetTotalTransform();
            }

            return TryQuickGetQuickGetElementGeometryPacker(out bifSucess, input, tf);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ElementGeometryPacker TryQuickGetQuickGetElementGeometryPacker(out bool bifSucess,
            Element input, Transform useTransForm = null)
        {
            // Stays false on every early return, so callers can drop elements that have no box or
            // no location.
            bifSucess = false;
            // A null view asks for the element's model bounding box.
            var boundBox = input.get_BoundingBox(null);
            if (null == boundBox)
            {
                return new ElementGeometryPacker(XYZ.Zero, XYZ.Zero, XYZ.Zero, XYZ.Zero, XYZ.Zero, XYZ.Zero, XYZ.Zero,
                    false);
            }

            XYZ locaotrPoint = null;
            var ptmax = boundBox.Max;
            var ptmin = boundBox.Min;
            if (null != input.Location
                && input.Location is LocationPoint point)
            {
                locaotrPoint = point.Point;
            }
            else if (null != input.Location
                     && input.Location is LocationCurve curve)
            {
                // For curve-based elements the centre is the curve's midpoint by normalized
                // parameter 0.5.
                locaotrPoint = curve.Curve.Evaluate(0.5, true);
            }

            if (null == locaotrPoint)
            {
                return new ElementGeometryPacker(XYZ.Zero, XYZ.Zero, XYZ.Zero, XYZ.Zero, XYZ.Zero, XYZ.Zero, XYZ.Zero,
                    false);
            }

            if (null != useTransForm)
            {
                // A link turned in plan turns the box, so its four corners in plan (two at the top,
                // two at the bottom) are transformed and max and min taken again from them.
                locaotrPoint = useTransForm.OfPoint(locaotrPoint);

                // The two extra corners are chosen so that the plan diagonals of the box are both
                // covered once rotated.
                var corners = new[] { ptmax, ptmin, new XYZ(ptmax.X, ptmin.Y, ptmax.Z), new XYZ(ptmin.X, ptmax.Y, ptmin.Z) }.Select(useTransForm.OfPoint).ToList();
                ptmax = new XYZ(corners.Max(k => k.X), corners.Max(k => k.Y), corners.Max(k => k.Z));
                ptmin = new XYZ(corners.Min(k => k.X), corners.Min(k => k.Y), corners.Min(k => k.Z));
            }

            bifSucess = true;
            // The box's max corner fills all three maximum slots and its min corner all three
            // minimum slots, and the location point is passed as the centre, so extents are box
            // corners rather than actual vertices.
            return new ElementGeometryPacker(ptmax, ptmin, ptmax, ptmin, ptmax, ptmin,
                locaotrPoint, true);
        }

        /// <summary>
        /// Takes doors and hosted specialty equipment from the document and its first level of
        /// links, measures each with the bounding-box packer using its link's transform, and keeps
        /// only successful ones. The parent chain is always empty because GetAllElement never goes
        /// deeper than one link.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<ResultBeanWithGeometryPacker> QuickGetDocumetDoorBean(Document inpuDocument)
        {
            var cog = new List<ResultBeanWithGeometryPacker>();
            var doorResult = GetAllElement<FamilyInstance>(inpuDocument, BuiltInCategory.OST_Doors);
            var windowDesult =
                GetAllElement<FamilyInstance>(inpuDocument, BuiltInCategory.OST_SpecialityEquipment);
            // Unhosted specialty equipment is left out; only hosted pieces join the door list.
            foreach (var one in windowDesult) //筛选出生成的洞口
            {
                if (one.Key.Host == null)
                {
                    continue;
                }

                doorResult.Add(one);
            }

            var bif = false;
            ElementGeometryPacker packer = null;
            foreach (var one in doorResult)
            {
                packer = TryQuickGetQuickGetElementGeometryPacker(out bif, one.Key, one.Value);
                if (bif)
                {
                    cog.Add(new ResultBeanWithGeometryPacker(one.Key, packer, one.Value, new List<RevitLinkInstance>()));
                }
            }

            return cog;
        }

        /// <summary>
        /// The transform is applied once to the whole element by GetTransformed, so the recursion
        /// for nested instances passes none. Only Solid and GeometryInstance items yield points;
        /// curves, points and meshes add nothing, and a solid without faces adds nothing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        // 此处我们需要小心了，只筛选出坐标，而不是整个的GeometryObject
        private static List<XYZ> FindAllVertexs(GeometryElement inputVertex, Transform useTransform = null)
        {
            GeometryElement tempGeometryElement = inputVertex;
            if (null != useTransform)
            {
                tempGeometryElement = tempGeometryElement.GetTransformed(useTransform);
            }

            var re = new List<XYZ>();
            foreach (var result in tempGeometryElement)
            {
                if (result is Solid)
                {
                    var curSolid = result as Solid;

                    if (null == curSolid)
                    {
                        continue;
                    }

                    foreach (Face unEFace in curSolid.Faces)
                    {
                        re.AddRange(unEFace.Triangulate(0).Vertices);
                    }
                }
                else if (result is GeometryInstance)
                {
                    var curSolid = result as GeometryInstance;

                    if (null == curSolid)
                    {
                        continue;
                    }

                    // The instance geometry is the nested symbol geometry already placed by the
                    // instance's own transform.
                    re.AddRange(FindAllVertexs(curSolid.GetInstanceGeometry()));
                }
            }

            return re;
        }

        #endregion

        #region 下面的是通用方法，可以考虑拿走放到一个专门的

        /// <summary>
        /// Maps the origin and returns its Z, which is the Z of the transform's translation;
        /// rotation cannot change it. A link raised by 10 gives 10, and a null transform gives 0.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
        public static double CalculateTransformEffectOnZ(Transform input)
        {
            double df_Infect = 0;
            if (null == input)
            {
                return df_Infect;
            }

            var testPoint = XYZ.Zero;
            var tempTransform = input.OfPoint(testPoint);
            df_Infect = tempTransform.Z - testPoint.Z;
            return df_Infect;
        }

        /// <summary>
        /// Returns the first level, in collector order, whose elevation matches per
        /// CommonHelp.IsEqual with the given tolerance. A null document throws.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool TryGetLevelNearElvation(Document useDoc, double inputElvation, out Level findedLevel,
            double tolerance = 0)
        {
            if (null == useDoc)
            {
                throw new ArgumentNullException();
            }

            var re = false;
            findedLevel = null;
            var collector = new FilteredElementCollector(useDoc);
            collector.OfClass(typeof(Level));
            foreach (Element result in collector.ToElements())
            {
                if (null == result || !(result is Level))
                {
                    continue;
                }

                if (CommonHelp.IsEqual((result as Level).Elevation, inputElvation, tolerance))
                {
                    re = true;
                    findedLevel = result as Level;
                    break;
                }
            }

            return re;
        }

        /// <summary>
        /// Finds the matching level first, then every non-template ViewPlan generated from it,
        /// compared by integer id. The list stays null and the result false when no level or no
        /// plan matches.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool TryGetViewPlanNearElvation(Document useDoc, double inputElvation,
            out List<ViewPlan> findedViewPlan, double tolerance = 0)
        {
            findedViewPlan = null;
            bool re = TryGetLevelNearElvation(useDoc, inputElvation, out var useLevel, tolerance);
            if (!re)
            {
                return re;
            }

            var collector = new FilteredElementCollector(useDoc);
            collector.OfClass(typeof(ViewPlan)).WhereElementIsNotElementType();
            re = false;
            foreach (Element result in collector.ToElements())
            {
                if (null == result || !(result is ViewPlan)
                                   || null == (result as ViewPlan).GenLevel)
                {
                    continue;
                }

                if ((result as ViewPlan).GenLevel.Id.IntegerValue == useLevel.Id.IntegerValue)
                {
                    if (null == findedViewPlan)
                    {
                        findedViewPlan = new List<ViewPlan>();
                    }

                    findedViewPlan.Add(result as ViewPlan);
                    re = true;
                }
            }

            return re;
        }

        /// <summary>
        /// Builds a box whose X and Y come from the view's outline corners multiplied by the view
        /// scale, and whose Z runs from the view's level up to the next level in m_lstLevelValue.
        /// The result replaces whatever filter the caller passed by ref.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void GetViewBox(ViewPlan viewPlan, List<double> m_lstLevelValue,
            ref BoundingBoxIntersectsFilter filterIntersect)
        {
            var dCurElevation = viewPlan.GenLevel.Elevation;
            var dNearElevationTop = GetNearTopElevation(dCurElevation, m_lstLevelValue);
            var bd = viewPlan.Outline;
            var maxUV = bd.Max * viewPlan.Scale;
            var minUV = bd.Min * viewPlan.Scale;
            var curOutline = new Outline(new XYZ(minUV.U, minUV.V, dCurElevation),
                new XYZ(maxUV.U, maxUV.V, dNearElevationTop));
            filterIntersect = new BoundingBoxIntersectsFilter(curOutline);
        }

        /// <summary>
        /// Expects ascending values and returns the upper end of the band where lower ≤ current
        /// &lt; upper. For [0, 3, 6], 3 gives 6. At or above the last value, or with fewer than two
        /// values, no band matches and current + 3 is returned, so 6 gives 9.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
        public static double GetNearTopElevation(double dCurElevation, List<double> m_lstLevelValue)
        {
            double dLower = 0, dHigher = 0;
            for (int i = 0; i < m_lstLevelValue.Count - 1; i++)
            {
                dLower = m_lstLevelValue[i];
                dHigher = m_lstLevelValue[i + 1];
                if (CommonHelp.LessThan(dCurElevation, dHigher) &&
                    !CommonHelp.LessThan(dCurElevation, dLower))
                    return dHigher;
            }

            return dCurElevation + 3; //当关键操作的参照标高在Revit中最顶
        }

        #endregion

    }
}
