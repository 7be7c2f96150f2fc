/*
 * Holds one project record as mutable auto-properties with no validation or logic, so every field
 * takes whatever a caller assigns.
 */
namespace JalleNia.CloudFamily.DataModel
{
    public class Infos
    {
        public int id
        {
            set;get;
        }
        public int companyId
        {
            set;get;
        }
        public string projectName
        {
            set;get;
        }
        public string introduction
        {
            set;get;
        }
        public string image
        {
            set;get;
        }
        /// <summary>
        /// The creator is an int id here, while updateUser is a string, so the two user references
        /// differ in type.
        /// </summary>
        public int createUser
        {
            set;get;
        }
        public string createName
        {
            set;get;
        }
        public string createTime
        {
            set;get;
        }
        public string projectMember
        {
            set;get;
        }
        public int checkId
        {
            set;get;
        }
        /// <summary>
        /// isCheck is an int, not a bool, so its values aren't limited to two.
        /// </summary>
        public int isCheck
        {
            set;get;
        }
        public string checkTime
        {
            set;get;
        }
        public string updateTime
        {
            set;get;
        }
        public string updateUser
        {
            set;get;
        }
    }
}
