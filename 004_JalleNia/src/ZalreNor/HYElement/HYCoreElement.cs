/*
 * Base for geometry elements, carrying an arbitrary caller-supplied tag object; IfHaveTag reports
 * whether one is set.
 */
namespace ZalreNor.HYElement
{
    public abstract class HYCoreElement
    {
        private object m_tag;

        public object Tag { get => m_tag; set => m_tag = value; }

        protected HYCoreElement()
        {
            m_tag = null;
        }

        public bool IfHaveTag()
        {
            return Tag != null;
        }
    }
}
