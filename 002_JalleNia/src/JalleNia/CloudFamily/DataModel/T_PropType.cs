using System;

namespace JalleNia.CloudFamily.DataModel
{
    /// <summary>
    /// 存储produce的属性，添加到族模板时需要用到
    /// </summary>
    public class T_PropType
    {
        /* Public properties */
        /// <summary>
        /// Get or set the type of parameter : 1、string；2、int；3、double；
        /// </summary>
        public int MemTypeID { get; set; }

        /// <summary>
        /// Get or set the property name.
        /// </summary>
        public string PropName { get; set; }

        /// <summary>
        /// Get or set the default value of the parameter.
        /// </summary>
        public string DefaultVal { get; set; }

        /// <summary>
        /// Get or set the type of property : 1、length;2、integer;3、boolean;4、text;.
        /// </summary>
        public int PropType { get; set; }

        /// <summary>
        /// Get or set the unit type of the value.
        /// </summary>
        public string Unit { get; set; }

        /// <summary>
        /// Get or set the type of parameter Instance or Family Type
        /// </summary>
        public string ParamType { get; set; }

        /// <summary>
        /// Get or set the parameter version
        /// </summary>
        public int ParaVersion { get; set; }
    }
}
