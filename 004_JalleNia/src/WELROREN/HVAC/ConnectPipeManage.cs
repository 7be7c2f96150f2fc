/*
 * Resolves the reducer or elbow pipe fitting family type in a Revit document and applies it to a
 * list of pipes. Both setter methods share one path: they read the document from the first pipe,
 * then get a FamilySymbol through GetFamilySymbolByName, then wrap each pipe in
 * MepCurveHelp.PipeExtend and hand it that symbol. GetFamilySymbolByName first searches the
 * document and loads a .rfa file from the install folder only if the type is missing. Each method
 * returns a message string, and an empty string means the work finished without a problem.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using JalleNia.CloudFamily.Utils;
using MepCurveHelp = JalleNia.CloudFamily.Utils.MepCurveHelp;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace WELROREN.HVAC
{
    public class ConnectPipeManage
    {
        /// <summary>
        /// 获取族的名称
        /// </summary>
        /// <param name="pipeStyle"></param>
        public string GetFamilySymbolName(ConnectPipeStyle pipeStyle)
        {
            // Any style without a case keeps this empty string, and callers treat an empty name as
            // "not found".
            string name = "";
            switch (pipeStyle)
            {
                case ConnectPipeStyle.Elbow:
                    name = "M_弯头-水管";
                    break;
                case ConnectPipeStyle.Tee:
                    name = "M_多通-水管";
                    break;
                case ConnectPipeStyle.Cross:
                    name = "M_四通-水管-默认";
                    break;
                case ConnectPipeStyle.Reduce:
                    name = "M_异径接头-水管-默认";
                    break;
                // Back uses the same family name as Elbow.
                case ConnectPipeStyle.Back:
                    name = "M_弯头-水管";
                    break;
            }

            return name;
        }
        /// <summary>
        /// 加载载入族
        /// </summary>
        /// <param name="fsName">族及类型名称</param>
        /// <param name="doc">操作的文档</param>
        /// <param name="loadMSG">族载入信息提示</param>
        /// <returns></returns>
        public FamilySymbol GetFamilySymbolByName(string fsName, Document doc, ref string  loadMSG)
        {
            FamilySymbol fs = null;
            if (string.IsNullOrEmpty(fsName))
            {
                loadMSG = "族列表中无法查找到此名称！";
                return fs;
            }
            // The document is searched first, so the family file is read only when the type is not
            // already loaded.
            fs = FamilyHelper.GetFamilySymbol(fsName, doc);

            // 未获取到族类型时
            // 尝试载入族文件
            if (fs == null)
            {
                //加载目录
                string filePath = Path.Combine(Product.InstallLocation + "/Local/", "Teplate", "Connectors", fsName + ".rfa");
                // The file name is fsName plus ".rfa", so the family file must be named exactly
                // like the type being looked up.
                if (!File.Exists(filePath))
                {
                    loadMSG = "此族载入路径未找到";
                    return fs;
                }
                // 加载族
                SubTransaction tran = new SubTransaction(doc);
                // A Revit SubTransaction can only start inside an open Transaction, so the caller
                // must already have one running on doc.
                tran.Start();
                Family fam = null;
                doc.LoadFamily(filePath, out fam);
                if (fam == null)
                {
                    // Rolling back removes anything the failed load added before returning.
                    tran.RollBack();
                    loadMSG = "族文件载入失败";
                    return null;
                }
                // LoadFamily returns only the Family, so the type is looked up again by name.
                fs = FamilyHelper.GetFamilySymbol(fsName, doc);
                if (fs == null)
                    loadMSG = "族载入后未找到此类型";
                // The commit runs even when the type was not found, which leaves the loaded family
                // in the document.
                tran.Commit();
            }

            return fs;
        }
        /// <summary>
        /// 设置管道异径
        /// </summary>
        /// <param name="pipes">管集合</param>
        /// <returns></returns>
        public string SetPipeReduceFitting(IList<Pipe> pipes)
        {
            string loadMSG = "";
            if (pipes == null || pipes.Count <= 0)
            {
                return "未选择管道";
            }
            // All pipes are assumed to belong to the same document as the first one.
            Document doc = pipes[0].Document;
            // 获取大小头族名称
            var fsName = GetFamilySymbolName(ConnectPipeStyle.Reduce);
            if (string.IsNullOrEmpty(fsName))
                return "族列表中无法查找到名称：M_异径接头-水管";
            // loadMSG is set only on failure paths, so a symbol found here leaves it empty.
            var fs = GetFamilySymbolByName(fsName, doc, ref loadMSG);
            if (fs == null)
                return loadMSG;
            foreach (var pipe in pipes)
            {
                var pipeExtend = new MepCurveHelp.PipeExtend<Pipe>(pipe);
                // 替换大小头配件
                pipeExtend.ChangeFirstTransition(fs);
            }
            return loadMSG;
        }
        /// <summary>
        /// 设置管道弯头
        /// </summary>
        /// <param name="pipes">管集合</param>
        /// <returns></returns>
        public string SetPipeElbowFitting(IList<Pipe> pipes,string elbowName)
        {
            string loadMSG = "";
            if (pipes == null || pipes.Count <= 0)
            {
                return "未选择管道";
            }
            Document doc = pipes[0].Document;

            if (string.IsNullOrEmpty(elbowName))
            {
                return "族列表中无法查找到名称：M_异径接头-水管";
            }
            // Unlike the reducer path, the caller supplies the family type name directly rather
            // than getting it from GetFamilySymbolName.
            var fs = GetFamilySymbolByName(elbowName, doc, ref loadMSG);
            if (fs == null)  return loadMSG;
            foreach (var pipe in pipes)
            {
                var pipeExtend = new MepCurveHelp.PipeExtend<Pipe>(pipe);
                // 替换弯头配件
                pipeExtend.ChangeFirstElbow(fs);
            }
            return loadMSG;
        }
    }
}
