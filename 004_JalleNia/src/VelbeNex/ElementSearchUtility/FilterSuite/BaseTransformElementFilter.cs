/*
 * Base for filters that carry an optional Revit Transform. Subclasses build the actual
 * ElementFilter in GetElementFilter, GetUseTransform exposes the stored transform, and
 * CombineTransform lets subclasses compose it with a second one. A null on either side is treated
 * as "no transform" rather than as an error.
 */
using Autodesk.Revit.DB;


namespace VelbeNex.ElementSearchUtility.FilterSuite
{
    // 内部抽象过滤器类
    internal abstract class BaseTransformElementFilter
    {
        /// <summary>
        /// May be null, so CombineTransform and callers of GetUseTransform have to allow for that
        /// case.
        /// </summary>
        protected Transform useTransform;

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="a"></param>
        protected BaseTransformElementFilter(Transform a)
        {
            this.useTransform = a;
        }

        /// <summary>
        /// 抽象方法：获取过滤器
        /// 子类必须实现基于筛选条件构建ElementFilter
        /// </summary>
        internal abstract ElementFilter GetElementFilter();

        /// <summary>
        /// 获取当前矩阵
        /// </summary>
        /// <returns></returns>
        internal Transform GetUseTransform()
        {
            return this.useTransform;
        }

        /// <summary>
        /// 将当前矩阵与传入矩阵合并
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        protected Transform CombineTransform(Transform filter)
        {
            Transform trans;

            // 如果当前矩阵为空 直接返回新矩阵
            if (this.useTransform == null)
            {
                trans = filter;
            }
            // 传入矩阵不为空 则合并刷新矩阵
            else if (filter != null)
            {
                // The stored transform is the left operand. Swapping the operands changes the
                // result whenever the two transforms do not commute.
                trans = this.useTransform.Multiply(filter);
            }
            // 传入矩阵为空 则返回当前矩阵
            else
            {
                trans = this.useTransform;
            }

            return trans;
        }
    }
}
