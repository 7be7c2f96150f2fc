/*
 * Groups one section's room data with its pipes, cable trays and ducts, plus contained rooms and
 * selected elements kept only for display. init sets up the three element lists and IsEmpty
 * reports whether all three are empty.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace WELROREN.DataModel
{
    public class RoomInfoSeciton
    {
        /// <summary>
        /// 房间信息
        /// </summary>
        public RoomStruct RoomSection{get;set;}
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
        /// <summary>
        /// 包含的房间信息(不保存到方案文件中)
        /// </summary>
        public List<RoomInfo> infos{get;set;}
        /// <summary>
        /// 选择框内的部分元素(不保存到方案文件，用于临时显示)
        /// </summary>
        public List<Element> lstElements{get;set;}
        /// <summary>
        /// Assigns new empty lists, dropping any pipes, trays or ducts already held; infos and
        /// lstElements are left as they are.
        /// </summary>
        public void init()
        {
            this.lstPipe = new List<FormPipe>();
            this.lstCableTray = new List<FormCableTray>();
            this.lstDuct = new List<FormDuct>();
        }
        public bool IsEmpty()
        {
            // A null list counts as empty, so this works before init; infos and lstElements are
            // not checked.
            if ((this.lstPipe == null || this.lstPipe.Count == 0) && (this.lstCableTray == null || this.lstCableTray.Count == 0) && (this.lstDuct == null || this.lstDuct.Count == 0))
            {
                return true;
            }
            return false;
        }
    }
}
