/*
 * Shared utilities for the test-data generators: filling ID, Code and Name on new DTOs from an
 * index or from random numbers, looking up enum items through the enum service with a small cache,
 * and logging messages and exceptions tagged with the entity name from a generation description.
 */
using System;
using System.Collections.Generic;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Interface;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.BAP.Test.TestAccount;
using Ufida.T.EAP.Domains;

namespace Ufida.T.UA.AA.DR.TestAccount
{
    public class Helper
    {
        /// <summary>
        /// Resolved once, when the class is first used, and shared by GetEnumItem and GetEnumItems.
        /// </summary>
        private static IEnumService enumService = ServiceFactory.getService<IEnumService>();

        public static int RANDOM_RANGE = 1000000;

        #region 赋值
        
        /// <summary>
        /// 给DTO实体赋值
        /// </summary>
        /// <param name="dto"></param>
        /// <param name="index">数字</param>
        public static void SetDTOPro(DTO dto, int index, string prefix)
        {
            // A null prefix becomes empty, so index 5 with no prefix gives Code and Name both "5",
            // and with prefix "会员" both are "会员5".
            if (prefix == null)
                prefix = "";
            dto.ID = ObjectID.NewObjectID();
            dto.Code = prefix + index.ToString();
            dto.Name = prefix + index.ToString();
        }

        /// <summary>
        /// 给DTO实体赋值，Code和Name为随机数
        /// </summary>
        /// <param name="dto"></param>
        public static void SetDTOProRandom(DTO dto, string prefix, int randomMin, int randomMax)
        {
            if (prefix == null)
                prefix = "";
            dto.ID = ObjectID.NewObjectID();
            // Code and Name are drawn separately, so they usually differ; with min 1 and max 100,
            // each is a number from 1 to 99 following the prefix.
            dto.Code = prefix + RandomCount(randomMin, randomMax);
            dto.Name = prefix + RandomCount(randomMin, randomMax);
        }

        /// <summary>
        /// 随机取数
        /// </summary>
        /// <returns></returns>
        public static int RandomCount(int min, int max)
        {
            // One shared Random is used, so calls in quick succession do not repeat the same seed.
            // Next excludes its upper bound, so the result lies in [min, max - 1]; for min 1 and
            // max 10 it is 1 to 9. Next throws if max is less than min.
            lock (sharedRandom)
            {
                return sharedRandom.Next(min, max);
            }
        }

        private static readonly Random sharedRandom = new Random();

        /// <summary>
        /// 给DTO实体赋值
        /// </summary>
        public static void SetDTOPro(DTO dto, int index)
        {
            // Unlike the prefixed overload, Code and Name get different fixed prefixes: index 3
            // gives "Code3" and "Name3".
            dto.ID = ObjectID.NewObjectID();
            dto.Code = "Code" + index.ToString();
            dto.Name = "Name" + index.ToString();
        }

        #endregion

        #region 枚举

        /// <summary>
        /// Process-wide cache of enum items keyed by item ID, filled lazily by GetEnumItem.
        /// </summary>
        static Dictionary<string, EnumItem> enumItem = new Dictionary<string, EnumItem>();
        public static EnumItem GetEnumItem(string enumItemID)
        {
            EnumItem item;
            enumItem.TryGetValue(enumItemID, out item);
            // A missing key and a cached null both fall through to the service, so a null result
            // is fetched again on every call.
            if (item != null)
                return item;
            return enumItem[enumItemID] = enumService.getEnumItem(enumItemID);
        }

        public static EnumItem[] GetEnumItems(string enumID)
        {
            return enumService.GetEnumItems(enumID, 0);
        }

        /// <summary>
        /// Scans every enum whose Name matches, then that enum's items for a matching Code, and
        /// returns the first hit or null when none matches; each call queries the service afresh
        /// rather than using the cache.
        /// </summary>
        public static EnumItem GetEnumItemByNameAndCode(string enumName, string enumItemCode)

        {
            IEnumService iEnumService = ServiceFactory.getService(typeof(IEnumService)) as IEnumService;
            EnumObj[] arrayEnums = iEnumService.getEnums();//返回所有的枚举

            foreach (EnumObj enumObj in arrayEnums)
            {
                if (enumObj.Name == enumName)
                {
                    EnumItem[] enumItems = iEnumService.getEnumValues(enumObj.Id);
                    foreach (EnumItem item in enumItems)
                    {
                        if (item.Code == enumItemCode)
                            return item;
                    }
                }
            }
            return null;
        }

        #endregion

        /// <summary>
        /// 异常处理
        /// </summary>
        /// <param name="e"></param>
        public static void HandleException(EntityGenerateDescription description, Exception e)
        {
            Helper.GetLogHelper(description).HandleException(e);
        }

        /// <summary>
        /// 获取log帮助类
        /// </summary>
        /// <param name="description"></param>
        /// <returns></returns>
        public static LogHelper GetLogHelper(EntityGenerateDescription description)
        {
            return new LogHelper(description);
        }

        /// <summary>
        /// Binds one generation description so every line it writes is prefixed with that entity's
        /// name.
        /// </summary>
        public class LogHelper
        {
            private EntityGenerateDescription description;

            public LogHelper(EntityGenerateDescription description)
            {
                this.description = description;
            }

            public void HandleException(Exception e)
            {
                // EntityName is built into the format string itself, followed by the error detail
                // and, on the next line, the stack trace.
                string errMsg = description.EntityName + " ; {0}" + Environment.NewLine + "{1}";
                // Business and platform exceptions log their ErrorCode in place of the message;
                // any other exception logs its Message.
                if (e is BusinessException)
                {
                    Loger.Write(string.Format(errMsg, (e as BusinessException).ErrorCode, e.StackTrace));
                }
                else if (e is PlatformException)
                {
                    Loger.Write(string.Format(errMsg, (e as PlatformException).ErrorCode, e.StackTrace));
                }
                else
                {
                    Loger.Write(string.Format(errMsg, e.Message, e.StackTrace));
                }

                // Walks the inner-exception chain recursively, writing one entry per level from
                // the outermost inward.
                if (e.InnerException != null)
                {
                    HandleException(e.InnerException);
                }
            }

            public void Write(string message)
            {
                Loger.Write(description.EntityName + " : " + message);
            }
        }
    }
}
