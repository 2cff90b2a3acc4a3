/*
 * Calls a method in an assembly loaded at run time and maps between its types and local ones.
 * CardRecordSyncV2 runs the named method through wbase.RunMethod, then ConsResult copies the
 * returned object's fields into a local CardRecordSyncResult. ConsArray does the reverse for
 * input, turning a list of local AccessRecord items into an array of the assembly's own record
 * type. Both helpers load "AccessRecordSyncV2.dll" from disk on each call and match properties by
 * name through reflection.
 */
using System;
using System.Collections.Generic;
using Seldalio.Campus.Protocol.Wes.Chongq.Mod;
using System.Reflection;

namespace  Seldalio.Campus.Protocol.Wes.Chongq
{
    public class AccessRecordSyncV2:wbase
    {
        public CardRecordSyncResult CardRecordSyncV2(object[] i_args)
        {
            return ConsResult(RunMethod("CardRecordSyncV2",i_args));
        }
        /// <summary>
        /// 构造返回结果
        /// </summary>
        /// <returns></returns>
        public CardRecordSyncResult ConsResult(object result)
        {
            CardRecordSyncResult back = new CardRecordSyncResult();
            Assembly asm = Assembly.LoadFrom("AccessRecordSyncV2.dll");
            Type resultType = asm.GetType("Seldalio.CardRecordSyncResult");
            // Properties are matched by name: any other property is skipped, and one the loaded
            // type lacks leaves that field at its default. A null property value makes ToString
            // throw, and a non-numeric ResultCode makes int.Parse throw.
            PropertyInfo[] pros = resultType.GetProperties();
            foreach (PropertyInfo pro in pros)
            {
                switch (pro.Name)
                {
                    case "ResultCode":
                        back.ResultCode = int.Parse(pro.GetValue(result, null).ToString());
                        break;
                    case "ResultMsg":
                        back.ResultMsg = pro.GetValue(result, null).ToString();
                        break;
                    case "TransactionID":
                        back.TransactionID = pro.GetValue(result, null).ToString();
                        break;
                    case "TimeStamp":
                        back.TimeStamp = pro.GetValue(result, null).ToString();
                        break;
                    default:
                        break;
                }
            }
            return back;
        }

        /// <summary>
        /// 构造数组
        /// </summary>
        /// <param name="AccessRecords"></param>
        /// <returns></returns>
        public object ConsArray(List<AccessRecord> AccessRecords)
        {
            object recordArray = new object();
            Assembly asm = Assembly.LoadFrom("AccessRecordSyncV2.dll");
            Type recordType= asm.GetType("Seldalio.AccessRecord");
            object record =Activator.CreateInstance(recordType);
            PropertyInfo[] pros = recordType.GetProperties();
            Type arrayType= asm.GetType("Seldalio.AccessRecord[]");
            // Builds an array of the loaded record type with one slot per list item. An empty list
            // gives a zero-length array, and the loop below does not run.
            recordArray = arrayType.InvokeMember("Set", BindingFlags.CreateInstance, null, recordArray, new object[] { AccessRecords.Count });
            for (int a = 0; a < AccessRecords.Count; a++)
            {
                AccessRecord accessRecord = AccessRecords[a];
                foreach (PropertyInfo pro in pros)
                {
                    switch (pro.Name)
                    {
                        case "DeviceID":
                            // Each value must be assignable to the loaded property's type, or
                            // SetValue throws ArgumentException.
                            pro.SetValue(record, accessRecord.DeviceID, null);
                            break;
                        case "CardID":
                            pro.SetValue(record, accessRecord.CardID, null);
                            break;
                        case "CardTime":
                            pro.SetValue(record, accessRecord.CardTime, null);
                            break;
                        case "CardType":
                            pro.SetValue(record, accessRecord.CardType, null);
                            break;
                    }
                }
                //每次赋值后 都要重新构造一下 溜到 数组里面
                arrayType.GetMethod("SetValue", new Type[] { recordType, typeof(int) }).Invoke(recordArray, new object[] { record, a });
                // A fresh record is created after storing, so the next item fills a new object
                // instead of changing the one already in the array.
                record = Activator.CreateInstance(recordType);
            }
            return recordArray;
        }
    }
}
