namespace WELROREN.DataModel
{
    /// <summary>
    /// Members take implicit values 0 to 4, so reordering changes them.
    /// </summary>
    public enum SectionType
    {
        Text,//文本
        Line,//线
        Image,//图片
        Arrow,//箭头
        Section,//剖面
    }
}
