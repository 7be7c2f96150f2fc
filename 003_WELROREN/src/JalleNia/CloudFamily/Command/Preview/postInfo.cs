// Written from its caller (FormUpdateRfa's upload): the family record posted as JSON to UrlManage.UpdateEltInfo()
// after the family file is uploaded; the property names are the JSON field names.
using System.Collections.Generic;
using JalleNia.CloudFamily.DataModel;

namespace JalleNia.CloudFamily.Command.Preview
{
    public class postInfo
    {
        public string rfaFileMD5Name { get; set; }

        public string objFileMD5Name { get; set; }

        public string mtlFileMD5Name { get; set; }

        public int userId { get; set; }

        public int categoryId { get; set; }

        public string categoryName { get; set; }

        public string productDesc { get; set; }

        public string coding { get; set; }

        public int ParaVersion { get; set; }

        public string image { get; set; }

        public string familyName { get; set; }

        public List<T_PropType> fparams { get; set; }
    }
}
