/*
 * Reads and writes the program's SQLite tables through SQLiteTool. Every method opens its own
 * SQLiteTool, builds the SQL text by interpolation, and runs it through ExecQuery, which returns a
 * table of rows, or through ExecuteCommand, which returns a success flag. String values pass
 * through SqlEscape before they are interpolated, while integers are inserted as they are. History
 * lists are stored as one ';'-joined string per strType key. AddTypeParameter and RuleInfo are
 * saved by clearing the table and inserting every item again.
 */
using System;
using System.Collections.Generic;
using System.Data;
using WELROREN.DataModel;

namespace WELROREN.Utils
{
    public class SqlLiteHelp
    {
        /// <summary>
        /// Doubles each single quote so the value stays inside one quoted SQL literal, for example
        /// O'Neil becomes O''Neil. A null input returns null, which interpolates as an empty
        /// string.
        /// </summary>
        private static string SqlEscape(string value)
        {
            return value?.Replace("'", "''");
        }

        public static bool WriteHistoryData(string strType,List<string> data)
        {
            // Every item gets a trailing separator, so ["a","b"] becomes "a;b;". An empty list
            // stores "".
            string valueData = "";
            foreach (var s in data)
            {
                valueData += s + ";";
            }
            var sql=new SQLiteTool();
            var str0 = $@"Select*from HistoryData where strType='{SqlEscape(strType)}'";
            var res = sql.ExecQuery(str0);
            // Upsert by key: an existing row for this strType is overwritten, otherwise a new row
            // is inserted.
            if (res !=null&&res.Rows.Count>0)
            {
                string str1 = $@"Update HistoryData set strValue='{SqlEscape(valueData)}' where strType='{SqlEscape(strType)}'";
                return sql.ExecuteCommand(str1);
            }
            else
            {
                string str2 =
                    $@"Insert into HistoryData(strType,strValue)values('{SqlEscape(strType)}','{SqlEscape(valueData)}')";
                return sql.ExecuteCommand(str2);
            }
        }

        public static List<string> GetHistory(string strType)
        {
            SQLiteTool sql=new SQLiteTool();
            string str1 = $@"Select*from HistoryData where strType='{SqlEscape(strType)}'";
            var res = sql.ExecQuery(str1);
            List<string> history=new List<string>();
            if (res != null && res.Rows.Count>0)
            {
                foreach (DataRow row in res.Rows)
                {
                    var value = Convert.ToString(row["strValue"]);
                    // Rows whose value has no ';', including the "" stored for an empty list, are
                    // skipped. The method returns as soon as it reaches the first row that does
                    // contain one.
                    if (value.Contains(";"))
                    {
                        var data = value.Split(';');
                        foreach (var s in data)
                        {
                            history.Add(s);
                        }
                        // Splitting "a;b;" gives ["a","b",""], so dropping the last piece removes
                        // the empty entry left by the trailing separator and returns ["a","b"].
                        history.RemoveAt(data.Length-1);
                        return history;
                    }
                }
            }

            return history;
        }

        /// <summary>
        /// Maps each SystemTypeData row to an object. An empty or null result gives an empty list.
        /// </summary>
        public List<SystemTypeData> GetSystemTypeDatas()
        {
            List<SystemTypeData> Data=new List<SystemTypeData>();
            SQLiteTool sql=new SQLiteTool();
            string str0 = $@"Select*from SystemTypeData";
            var res = sql.ExecQuery(str0);
            if (res != null && res.Rows.Count>0)
            {
                foreach (DataRow row in res.Rows)
                {
                    Data.Add( new SystemTypeData()
                    {
                        SystemName=Convert.ToString(row["SystemName"]),
                        MaterialName=Convert.ToString(row["MaterialName"]),
                        TypeName=Convert.ToString(row["TypeName"])
                    });
                }
            }

            return Data;
        }
        public List<LocationInfo> GetLocationInfo(string titile)
        {
            List<LocationInfo> Data=new List<LocationInfo>();
            SQLiteTool sql=new SQLiteTool(1);
            string str0 = $@"Select*from LocationInfo";
            var res = sql.ExecQuery(str0);
            if (res != null && res.Rows.Count>0)
            {
                foreach (DataRow row in res.Rows)
                {
                    var title = Convert.ToString(row["ProjectName"]);
                    // This is a case-sensitive substring match on ProjectName, so an empty titile
                    // keeps every row.
                    if (!title.Contains(titile))
                    {
                        continue;
                    }

                    Data.Add( new LocationInfo()
                    {
                        ProjectName=Convert.ToString(row["ProjectName"]),
                        Locationname=Convert.ToString(row["Locationname"]),
                        LevelName=Convert.ToString(row["LevelName"]),
                        SelectId=Convert.ToInt32(row["SelectId"]),
                        Describe=Convert.ToString(row["Describe"])
                    });
                }
            }

            return Data;
        }
        public bool DelUserHistoryData(int SelectId)
        {
            SQLiteTool sql=new SQLiteTool(1);
            // SelectId is an int, so it is written unquoted.
            string str0 = $@"Delete from LocationInfo where SelectId={SelectId}";
            return sql.ExecuteCommand(str0);
        }
        public bool InsertUserHistoryData(LocationInfo Info)
        {
            SQLiteTool sql=new SQLiteTool(1);
            string str0 = $@"Select*from LocationInfo where SelectId={Info.SelectId}";
            var res = sql.ExecQuery(str0);
            // An existing row with this SelectId makes the method return false without inserting,
            // so this method never adds a second row for the same SelectId.
            if (res != null && res.Rows.Count>0)
            {
                return false;
            }
            string str1 =$@"Insert into LocationInfo(ProjectName,LevelName,SelectId,Describe,Locationname)Values('{SqlEscape(Info.ProjectName)}','{SqlEscape(Info.LevelName)}',{Info.SelectId}, '{SqlEscape(Info.Describe)}','{SqlEscape(Info.Locationname)}')";
            
            return  sql.ExecuteCommand(str1);
        }
        
        public static void UpdateAllData(List<AddTypePara> lstpara)
        {
            SQLiteTool sql=new SQLiteTool();
            // The existing rows are deleted first, then one row is inserted per item. The result
            // of each command is ignored, so a failed insert is not reported to the caller.
            string str0 = @"Delete from AddTypeParameter ";
            sql.ExecuteCommand(str0);
            foreach (var para in lstpara)
            {
                string str1 =
                    $@"insert into AddTypeParameter(Opens,Lines,Familys,FamilyTypes) values('{SqlEscape(para.Opens)}','{SqlEscape(para.Lines)}','{SqlEscape(para.Familys)}','{SqlEscape(para.FamilyTypes)}')";
                sql.ExecuteCommand(str1);
            }
        }
        
        
        
        public static List<AddTypePara> GetOpenPara()
        {
            List<AddTypePara> Data=new List<AddTypePara>();
            SQLiteTool sql=new SQLiteTool();
            string str0 = $@"Select*from AddTypeParameter";
            var res = sql.ExecQuery(str0);
            if (res != null && res.Rows.Count>0)
            {
                foreach (DataRow row in res.Rows)
                {
                    Data.Add( new AddTypePara()
                    {
                        Opens=Convert.ToString(row["Opens"]),
                        Lines=Convert.ToString(row["Lines"]),
                        Familys=Convert.ToString(row["Familys"]),
                        FamilyTypes=Convert.ToString(row["FamilyTypes"])
                    });
                }
            }

            return Data;
        }
        
        
        public List<RuleInfo> GetRuleInfo()
        {
            List<RuleInfo> Data=new List<RuleInfo>();
            SQLiteTool sql=new SQLiteTool();
            string str0 = $@"Select*from RuleInfo";
            var res = sql.ExecQuery(str0);
            if (res != null && res.Rows.Count>0)
            {
                foreach (DataRow row in res.Rows)
                {
                    // The id, minHeight and maxHeight columns are converted with Convert.ToInt32.
                    Data.Add( new RuleInfo()
                    {
                        id=Convert.ToInt32(row["id"]),
                        strSystem=Convert.ToString(row["strSystem"]),
                        minHeight=Convert.ToInt32(row["minHeight"]),
                        maxHeight=Convert.ToInt32(row["maxHeight"]),
                    });
                }
            }

            return Data;
        }
        
        public bool DelRuleInfo(int id)
        {
            SQLiteTool sql=new SQLiteTool(1);
            string str0 = $@"delete from RuleInfo where id={id}";
            return sql.ExecuteCommand(str0);
        }
        public void Update(List<RuleInfo> lst)
        {
            SQLiteTool sql=new SQLiteTool(1);
            // Replaces the whole RuleInfo table with the list. The insert leaves out id, and items
            // whose strSystem is "默认" are not written back.
            string str0 = @"Delete from RuleInfo ";
            sql.ExecuteCommand(str0);
            foreach (var ruleInfo in lst)
            {
                if (ruleInfo.strSystem.Equals("默认"))
                {
                    continue;
                }
                string str1 =
                    $@"insert into RuleInfo(strSystem, minHeight,maxHeight) values('{SqlEscape(ruleInfo.strSystem)}', {ruleInfo.minHeight},{ruleInfo.maxHeight})";
                sql.ExecuteCommand(str1);
            }
        }
        
        public void InsertInfoRuleInfo(RuleInfo Info)
        {
            SQLiteTool sql=new SQLiteTool(1);
            // Inserts one rule without an id. The command's result is discarded.
            string str0 =
                $@"insert into RuleInfo(strSystem, minHeight,maxHeight) values('{SqlEscape(Info.strSystem)}', {Info.minHeight},{Info.maxHeight})";
            sql.ExecuteCommand(str0);
        }

    }
}
