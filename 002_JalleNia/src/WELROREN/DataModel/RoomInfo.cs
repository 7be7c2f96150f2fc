using System.Collections.Generic;

namespace WELROREN.DataModel
{
    /// <summary>
    /// One room's pipes, cable trays and ducts. All three lists start null, since nothing here
    /// creates them.
    /// </summary>
    public class RoomInfo
    {
        /// <summary>
        /// 房间信息
        /// </summary>
        public RoomStruct rRoomStruct{get;set;}
        /// <summary>
        /// 管道信息List
        /// </summary>
        public List<FormPipe> lstPipe{get;set;}
        /// <summary>
        /// 桥架信息List
        /// </summary>
        public List<FormCableTray> lstCableTray{get;set;}
        /// <summary>
        /// 风管信息List
        /// </summary>
        public List<FormDuct> lstDuct{get;set;}
        
    }
}
