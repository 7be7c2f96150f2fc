/*
 * Keeps openings attached to MEP curves in step with their curve when it is edited. For each
 * modified MEPCurve carrying extended data under a fixed schema, Execute reads the endpoints
 * stored at the last run and the ';'-separated ids of the opening elements. It moves those
 * elements by the offset from the old midpoint to its projection on the current curve. It then
 * rewrites the data with the current endpoints, so the next edit is measured from there.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.DB.Architecture;
using WELROREN.Revit;
using JalleNia.CloudFamily.Utils;
using JalleNia.CloudFamily.Utils.MepCurveHelp;

namespace WELROREN.LJLogic
{
    public class HolesUpdate : IUpdater
    {
        private UpdaterId _uid;

        public HolesUpdate(AddInId Adin)
        {
            _uid = new UpdaterId(Adin, new Guid("A7B1EC08-E119-4DB4-AC0A-9462FB4016AC"));
        }

        public void Execute(UpdaterData data)
        {
            Document doc = data.GetDocument();
            Guid schemaGuid = new Guid("4797053c-6806-4f10-ba63-6ed575043a2d");
            ICollection<ElementId> ids = data.GetModifiedElementIds();
            foreach (ElementId id in ids)
            {
                //修改开洞对应的族实例位置
                Element element = doc.GetElement(id);
                if(!element.IsValidObject)
                {
                    continue;
                }
                if (!(element is MEPCurve))
                {
                    continue;
                }
                //修改扩展数据
                IDictionary<string, string> extData = RevitHelper.GetExtData(element, schemaGuid);//管道附加的扩展数据
                // Curves without this schema's data have no recorded openings and are skipped; the
                // three keys below are read unchecked, so this schema's data must hold all of
                // them.
                if (extData == null)
                    continue;
                Curve line = (element.Location as LocationCurve).Curve;
                LineExtend pipe = new LineExtend(line.GetEndPoint(0), line.GetEndPoint(1));

                string ptStartStr=extData["StarPoint"];
                string ptEndStr=extData["EndPoint"];
                string strElems = extData["Intersection"];
                XYZ ptStart = CommonHelp.StringToXYZ(ptStartStr);
                XYZ ptEnd = CommonHelp.StringToXYZ(ptEndStr);
                // Example: stored ends (0,0,0) and (10,0,0) give a hole at (5,0,0); if GetProject
                // on the moved pipe returns (5,2,0), each listed opening moves by (0,2,0).
                XYZ holeLocation = (ptStart + ptEnd) / 2;
                XYZ holeAimLocation = pipe.GetProject(holeLocation);
                XYZ moveVector = holeAimLocation - holeLocation;

                List<int> ints  = GetStringtoInt(strElems);
                foreach(int i in ints)
                {
                    ElementId eleId = new ElementId(i);
                    Element eleHole = doc.GetElement(eleId);
                    LJRotateFamilyInstance instance = new LJRotateFamilyInstance();
                   instance.MoveElement(moveVector,eleHole);
                }

                // The current endpoints become the baseline for the next change, and the id list
                // is written back unchanged.
                IDictionary<string, string> extDataNew = new Dictionary<string, string>();
                string ptStartNewStr = CommonHelp.XYZToString(line.GetEndPoint(0));
                string ptEndNewStr = CommonHelp.XYZToString(line.GetEndPoint(1));
                extDataNew.Add("StarPoint", ptStartNewStr);
                extDataNew.Add("EndPoint", ptEndNewStr);
                extDataNew.Add("Intersection", strElems);
                RevitHelper.WriteExtData(element, extDataNew, schemaGuid);

            }
        }

        /// <summary>
        /// The piece after the last ';' is never read, so "123;456;" yields 123 and 456; pieces
        /// that fail to convert and zeros are dropped.
        /// </summary>
        private List<int> GetStringtoInt(string str)
        {
            List<int> intList = new List<int>();
            string[] str2 = str.Split(';');
            for(int i =0;i<str2.Length - 1;i++)
            {
                int result = 0;
                try
                {
                   result = Convert.ToInt32(str2[i]);
                }
                catch
                {
                    continue;
                }
                if(result!=0)
                intList.Add(result);
            }


            return intList;
        }


        public string GetAdditionalInformation()
        {
            return "";
        }

        public ChangePriority GetChangePriority()
        {
            return ChangePriority.MEPAccessories;
        }

        public UpdaterId GetUpdaterId()
        {
            return _uid;
        }

        public string GetUpdaterName()
        {
            return "";
        }
    }
}
