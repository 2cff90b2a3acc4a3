using System;
using System.Collections.Generic;
using Seldalio.Campus.Protocol.Wes.Chongq.Mod;
using System.Reflection;

namespace  Seldalio.Campus.Protocol.Wes.Chongq
{
    public class AccessRecordSyncV2:wbase
    {
        /// <summary>
        /// Calls the method of the same name in the loaded assembly and copies its result into the
        /// local CardRecordSyncResult type.
        /// </summary>
        public CardRecordSyncResult CardRecordSyncV2(object[] i_args)
        {
            object o_result=RunMethod("CardRecordSyncV2",i_args);
            return ConsResult(o_result);
        }
        /// <summary>
        /// 构造返回结果
        /// </summary>
        /// <returns></returns>
        public CardRecordSyncResult ConsResult(object result)
        {
            CardRecordSyncResult back = new CardRecordSyncResult();
            // The DLL path is relative, so LoadFrom resolves it against the current working
            // directory.
            Assembly asm = Assembly.LoadFrom("AccessRecordSyncV2.dll");
            Type Obj = asm.GetType("Seldalio.CardRecordSyncResult");
            PropertyInfo[] pros = Obj.GetProperties();
            foreach (PropertyInfo pro in pros)
            {
                switch (pro.Name)
                {
                    case "ResultCode":
                        // A listed property that is null makes ToString throw, and a non-numeric
                        // ResultCode makes int.Parse throw; unlisted properties are skipped.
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
            object o_AccessRecord = new object();
            Assembly asm = Assembly.LoadFrom("AccessRecordSyncV2.dll");
            Type Obj= asm.GetType("Seldalio.AccessRecord");
            object o_AccessRecord_one =Activator.CreateInstance(Obj);
            PropertyInfo[] pros = Obj.GetProperties();
            Type Arr= asm.GetType("Seldalio.AccessRecord[]");
            // With CreateInstance the name "Set" is not used. This calls the array constructor and
            // gives an AccessRecord[] of length Count, so an empty list gives an empty array.
            o_AccessRecord = Arr.InvokeMember("Set", System.Reflection.BindingFlags.CreateInstance, null, o_AccessRecord, new object[] { AccessRecords.Count });
            for (int a = 0; a < AccessRecords.Count; a++)
            {
                AccessRecord AccessRecord = AccessRecords[a];
                foreach (PropertyInfo pro in pros)
                {
                    switch (pro.Name)
                    {
                        case "DeviceID":
                            pro.SetValue(o_AccessRecord_one, AccessRecord.DeviceID, null);
                            break;
                        case "CardID":
                            pro.SetValue(o_AccessRecord_one, AccessRecord.CardID, null);
                            break;
                        case "CardTime":
                            pro.SetValue(o_AccessRecord_one, AccessRecord.CardTime, null);
                            break;
                        case "CardType":
                            pro.SetValue(o_AccessRecord_one, AccessRecord.CardType, null);
                            break;
                    }
                }
                //每次赋值后 都要重新构造一下 溜到 数组里面
                Arr.GetMethod("SetValue", new Type[] { Obj, typeof(int) }).Invoke(o_AccessRecord, new object[] { o_AccessRecord_one, a });
                // The array holds a reference, so reusing one instance would leave every slot
                // pointing at the last record.
                o_AccessRecord_one = Activator.CreateInstance(Obj);
            }
            return o_AccessRecord;
        }
    }
}
