namespace JalleNia.CloudFamily.DataModel
{
    /// <summary>
    /// 更新族或族类型信息的类
    /// updateFamiyInfo
    /// </summary>
    public class UpdateFamiyInfo
    {
        /* Fields */
        //users fields' name cannot contact wtih "_",because that "_" will not be in the fields,when system cserialize and post
        //用户id
        public int userId { get; set; }

        //用户名称
        public string userName { get; set; }

        //项目id
        public int projectId { get; set; }

        //部品属性参数
        public string strParams { get; set; }

        //revit版本Revit2016，2018
        public string strRevitVersion { get; set; }

        //产品图片
        public string image { get; set; }

        //rfa文件
        public string revitFile { get; set; }

        //obj文件
        public string objFile { get; set; }

        //mtl文件
        public string mtlFile { get; set; }

        //产品名
        public string productName { get; set; }

        //所属类别
        public string categoryName { get; set; }

        //产品类型
        public int productType { get; set; }

        //产品pdf说明文件
        public string pdfFile { get; set; }

        //产品说明
        public string introduction { get; set; }
    }
}
