/*
 * Static helpers used by the configuration tool. They find DTO-typed fields by reflection, convert
 * between bytes and hex, deep-copy objects in three ways, and mark the current patch as status 2
 * in the center database. They also read the local network address, CPU, memory and disk figures.
 * The methods share no state except a logger, so they can be called in any order.
 */
using System;

using System.Collections.Generic;

using System.Text;

using System.Reflection;

using System.Reflection.Emit;

using System.Data;

using System.Collections;

using System.IO;

using System.Net;

using System.Management;



using System.IO.Compression;

using System.ServiceProcess;

using Ufida.T.EAP.Domains;

using Ufida.T.EAP.Dal;

using Ufida.T.EAP.Logging;

using Ufida.T.SM.Service;



namespace Ufida.T.Tool.SM.DBConfig

{
    public sealed class Util

    {

        private static  ILog logSrv  = LogManager.GetLogger("Util");





        /// <summary>
        /// Returns the names of instance fields, public or not, whose own type derives from DTO, or
        /// whose matching property (found through Domains.Util.GetPropertyInfoByFieldInfo) has a
        /// type that derives from DTO.
        /// </summary>
        public static IList<string> GetTheDTOfields(Type dtoType)

        {

            IList<string> dtoFlds = new List<string>();

            FieldInfo[] flds = dtoType.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);

            foreach (FieldInfo fld in flds)

            {

                Type fldType = fld.FieldType;

                PropertyInfo pi = Ufida.T.EAP.Domains.Util.GetPropertyInfoByFieldInfo(dtoType, fld);



                // && binds tighter than ||, so a field whose own type is a DTO subclass qualifies
                // even when no matching property is found.
                if (pi != null && pi.PropertyType.IsSubclassOf(typeof(Ufida.T.EAP.Domains.DTO)) || 

                    fldType.IsSubclassOf(typeof(Ufida.T.EAP.Domains.DTO)))

                {

                    dtoFlds.Add(fld.Name);

                }



            }



            return dtoFlds;



        }



        /// <summary>
        /// Returns true only when the row has a non-null, non-DBNull value in the column named
        /// fieldHead + "_id"; for example, "dept" checks "dept_id". A missing column gives false.
        /// </summary>
        public static bool ContainsDTO(DataRow dr, DataColumnCollection dcc, string fieldHead)

        {

            bool has = false;

            string id = fieldHead + "_id";



            if (dcc.Contains(id))

            {

                object idO = dr[id];

                if (idO != null && idO != DBNull.Value)

                {

                    return true;

                }

            }



            return has;

        }





        public static void SetPropValue(ILGenerator il, PropertyInfo pi, object value) {

            MethodInfo mi = pi.GetSetMethod();

        }



        /// <summary>

        /// 将字节数组转换成16进制字符串

        /// </summary>

        /// <param name="arrByte">数组</param>

        /// <param name="reverse">是否反转</param>

        public static string ConvertBytesToHex(byte[] arrByte,bool reverse)

        {

            // Produces two lowercase hex digits per byte; for example, {0x1A, 0x02} gives "1a02".
            StringBuilder tmpStr = new StringBuilder();

            if (reverse)

                Array.Reverse(arrByte = (byte[])arrByte.Clone());

            foreach (byte nByte in arrByte)

            {

                tmpStr.AppendFormat("{0:x2}", nByte);

            }

            return tmpStr.ToString();

        }



        /// <summary>  

        ///  将字符串转换为二进制

        /// </summary>  

        public static byte[] ConvertHexToBytes(string value)

        {

            // Integer division drops an odd last character, so "1a0" gives {0x1A}. Any pair that
            // is not hex makes Convert.ToInt32 throw FormatException.
            int sourceLenght = value.Length / 2;



            byte[] outBytes = new byte[sourceLenght];



            for (int index = 0; index < sourceLenght; index++)

            {

                outBytes[index] = (byte)Convert.ToInt32(value.Substring(index * 2, 2), 16);

            }



            return outBytes;

        }



        ///<summary>

        ///需要进行深拷贝的类必须被序列化，也就是前面加上[Serializable()]关键字。

        ///</summary>

        public static Object deepCopyBySerlizer(Object obj)
        {

            // Serializes the object graph to memory, then deserializes from a new stream over
            // those bytes, which yields an independent copy. Every type in the graph must be
            // serializable.
            MemoryStream mStream = null;

            var formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();

            try
            {

                mStream = new MemoryStream();

                formatter.Serialize(mStream, obj);

                mStream = new MemoryStream(mStream.ToArray());

                return formatter.Deserialize(mStream);

            }

            finally
            {

                if (mStream != null)

                {

                    mStream.Close();

                }

                formatter = null;

            }

        }



        /// <summary>
        /// Creates a new instance through the parameterless constructor and copies every public
        /// writable property. A value whose declared property type implements ICloneable is cloned;
        /// any other value, including null, is assigned by reference. For DTOs, the copy's
        /// ChangedProperty list is also replaced with the source's entries.
        /// </summary>
        public static Object deepCopyByProperties(Object obj)
        {

            if (obj is Ufida.T.EAP.Domains.DTO)

            {
                DTO retObj = (DTO)Activator.CreateInstance(obj.GetType());

                PropertyInfo[] props = retObj.GetType().GetProperties();

                PropertyInfo[] props2Copy = obj.GetType().GetProperties();
                foreach (PropertyInfo prop in props2Copy)

                {
                    if (!prop.CanWrite) continue;
                    // The test looks at the declared property type, so an object-typed property
                    // that holds a cloneable value is copied by reference.
                    if (prop.PropertyType.GetInterface("ICloneable", true) != null)
                    {
                        ICloneable ic = (ICloneable)prop.GetValue(obj, null);
                        if (ic != null)

                        {

                            prop.SetValue(retObj, ic.Clone(), null);

                        }
                        else
                        {

                            prop.SetValue(retObj, prop.GetValue(obj, null), null);

                        }

                    }
                    else
                    {

                        prop.SetValue(retObj, prop.GetValue(obj, null), null);

                    }

                }

                // Clearing first leaves the copy with exactly the source's changed-property
                // entries, in the source's order.
                retObj.ChangedProperty.Clear();

                retObj.ChangedProperty.AddRange(((DTO)obj).ChangedProperty);

                return retObj;



            }

            else

            {

                Object retObj = Activator.CreateInstance(obj.GetType());

                PropertyInfo[] props = retObj.GetType().GetProperties();

                PropertyInfo[] props2Copy = obj.GetType().GetProperties();

                foreach (PropertyInfo prop in props2Copy)

                {
                    if (!prop.CanWrite) continue;
                    if (prop.PropertyType.GetInterface("ICloneable", true) != null)
                    {
                        ICloneable ic = (ICloneable)prop.GetValue(obj, null);
                        if (ic != null)

                        {

                            prop.SetValue(retObj, ic.Clone(), null);
                        }
                        else
                        {

                            prop.SetValue(retObj, prop.GetValue(obj, null), null);
                        }

                    }
                    else
                    {
                        prop.SetValue(retObj, prop.GetValue(obj, null), null);

                    }

                }
                return retObj;

            }

        }



        /// <summary>
        /// Copies instance fields of the runtime type, public and non-public, cloning values whose
        /// field type implements ICloneable. GetFields on a derived type does not return private
        /// fields declared in base classes, so those fields keep the values the constructor gave
        /// them.
        /// </summary>
        public static Object deepCopyByFields(Object obj) {

            Object retObj = Activator.CreateInstance(obj.GetType());
            foreach (FieldInfo field in retObj.GetType().GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.FlattenHierarchy)) {
                if (field.FieldType.GetInterface("ICloneable", true) != null)
                {
                    ICloneable ic = (ICloneable)field.GetValue(obj);
                    if (ic != null)
                    {
                        field.SetValue(retObj, ic.Clone());
                    }
                    else
                    {
                        field.SetValue(retObj, field.GetValue(obj));
                    }
                }
                else
                {
                    field.SetValue(retObj, field.GetValue(obj));

                }                 
            }
            return retObj;
        }

        #region patch description update
        /// <summary>
        /// Reads the current patch version from BuildInfoService and sets Status=2 on the matching
        /// Eap_PatchInfo rows through a CALVERIXCenter session. Exceptions from the update are
        /// caught and not rethrown.
        /// </summary>
        public static void SetPatchStatus() {
            var pv = new BuildInfoService().GetPatchBuildInfo().PatchVersion;
            DBSession tempSession = DBSessionFactory.getUserCtrlTranSession("CALVERIXCenter");
            
            try
            {
                // Single quotes are doubled for the SQL literal, so a'b becomes 'a''b'. A null
                // version matches appNo ''.
                string sql = "Update Eap_PatchInfo Set Status=2 where appNo='" + (pv ?? string.Empty).Replace("'", "''") + "' ";                            
                tempSession.executeNonQuery(sql);
                tempSession.close();
                
            }
            catch (Exception)
            {
                tempSession.close();
               
            }

            finally
            {
                tempSession.close();
            }
        }
        #endregion

        #region 网络编程

        /// <summary>

        /// 获取本机IP地址(将优先取得10.*、192.168.*、172.16.的内网IP，如果找不到则返回127.0.0.1)

        /// </summary>

        /// <returns>

        /// 本机IP地址

        /// </returns>

        public static String GetLocalIP(string name)
        {

            // A null or empty name resolves this machine's own host name.
            if (string.IsNullOrEmpty(name))
            {

                name = Dns.GetHostName();

            }

            string localIP = "127.0.0.1";

            System.Net.IPAddress[] addressList = Dns.GetHostEntry(name).AddressList;

            foreach (IPAddress ipother in addressList)

            {

                string tempIP = ipother.ToString();

                // Returns the first address, in DNS order, whose text starts with "192.168",
                // "172.16" or "10."; otherwise it returns 127.0.0.1. The match is by text, so
                // 172.17.x.x and IPv6 addresses never qualify.
                if (tempIP.IndexOf("192.168") == 0  || tempIP.IndexOf("172.16") == 0 || tempIP.IndexOf("10.") == 0)
                {

                    localIP = tempIP;

                    break;

                }

            }
            return localIP;
            
        }



        #endregion



        #region 硬件信息

        /// <summary>

        /// 获取逻辑CPU内核数（包含超线程）

        /// </summary>

        /// <returns>CPU内核数</returns>

        public static int GetLogicCPUCore()
        {

            // Sums NumberOfLogicalProcessors over every Win32_Processor instance; for example, two
            // sockets with 8 each give 16.
            ManagementClass mc = new ManagementClass(new ManagementPath("Win32_Processor"));

            ManagementObjectCollection mo = mc.GetInstances();

            int totalcorecount = 0;

            foreach (ManagementObject obj in mo)
            {

                string corecount = obj.Properties["NumberOfLogicalProcessors"].Value.ToString();

                totalcorecount += int.Parse(corecount);

            }

            return totalcorecount;

        }

        /// <summary>

        /// 获取物理内存大小（GB）non-parameter

        /// </summary>

        public static int GetTotalPhysicalMemory()
        {

            // Converts TotalPhysicalMemory from bytes to GiB, rounding half up; for example,
            // 17,024,000,000 bytes is about 15.86, which gives 16. If several instances exist, the
            // last one is used. Any failure, including no instance (which leaves an empty string),
            // returns -1.
            try
            {
                string memoryValue = string.Empty;
                ManagementClass mc = new ManagementClass("Win32_ComputerSystem");

                foreach (ManagementObject mo in mc.GetInstances())
                {

                    memoryValue = mo["TotalPhysicalMemory"].ToString();

                }

                return int.Parse(Math.Floor(long.Parse(memoryValue) / 1024.0 / 1024.0 / 1024.0 + 0.5).ToString());

            }
            catch
            {
                return -1;
            }
        }

        /// <summary>

        /// 获取硬盘空间

        /// </summary>

        public static int GetHardDiskSpace()
        {

            int hardDiskSpace = 0;

            // 1,073,741,824 still fits in int before it is widened to long.
            long m = 1024 * 1024 * 1024; //GB


            ManagementClass mc = new ManagementClass("Win32_LogicalDisk");

            ManagementObjectCollection moc = mc.GetInstances();

            // Sums the Size of each logical disk in whole GiB, truncating per disk; for example,
            // 500,107,862,016 bytes adds 465. A null Size converts to 0 and is skipped.
            foreach (ManagementObject mo in moc)
            {

                Dictionary<string, string> dic = new Dictionary<string, string>();

                try
                {

                    dic["Description"] = mo["Description"].ToString();

                    if (Convert.ToInt64(mo["Size"]) > 0)
                    {

                        hardDiskSpace += int.Parse((Convert.ToInt64(mo["Size"])/m).ToString());
                    }
                }
                catch (Exception e)
                {
                    // An error on one disk is logged and the loop moves on to the next disk, so
                    // the total omits that disk.
                    logSrv.Error(e.Message);
                }

            }

            return hardDiskSpace;

        }



        #endregion

    }

}
