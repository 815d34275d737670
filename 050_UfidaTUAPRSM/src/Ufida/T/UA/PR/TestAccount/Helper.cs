/*
 * Static utilities for generating test data. They assign IDs and patterned or random codes and
 * names to DTOs, and draw random numbers from one locked Random. They look up enum items by ID
 * through a static cache, by enum ID, or by enum name and item code. They also pick voucher dates
 * offset from the configured minimum date and write log entries tagged with an entity name.
 * LogHelper binds a generation description, so each exception, and each inner exception after it,
 * is logged under that description's entity name.
 */
using Ufida.T.EAP.Domains;
using System;
using System.Collections.Generic;
using Ufida.T.EAP.Interface;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.DTOPersister;
using Ufida.T.BAP.Test.TestAccount;
using Ufida.T.EAP.ErrorInfo;


namespace Ufida.T.UA.PR.TestAccount
{
    public class Helper
    {

        #region MyRegion
        /// <summary>
        /// Shared service instance resolved once when the class is first used; GetEnumItem and
        /// GetEnumItems go through it, while GetEnumItemByNameAndCode resolves its own.
        /// </summary>
        private static IEnumService enumService = ServiceFactory.getService<IEnumService>();
        # endregion

        #region  public method
        public static int RANDOM_RANGE = 1000000;
        /// <summary>
        /// 设置DTO主属性为有规律的值,用于生成数据
        /// </summary>
        /// <param name="dto"></param>
        /// <param name="index"></param>
        /// <param name="prefix"></param>
        public static void SetDTOPro(DTO dto, int index, string prefix)
        {
            // A null prefix is treated as empty, so with prefix "SP" and index 7 Code and Name
            // both become "SP7", and with null they become "7".
            if (prefix == null)
            {
                prefix = "";
            }
            // Each call assigns a fresh ID, so calling it twice on one DTO replaces the first ID.
            dto.ID = ObjectID.NewObjectID();
            dto.Code = prefix + index.ToString(); ;
            dto.Name = prefix + index.ToString(); ;
        }

        /// <summary>
        /// 设置DTO的属性值为随机数，用于生成数据
        /// </summary>
        /// <param name="dto"></param>
        public static void SetDTOProRandom(DTO dto,string prefix,int randomMin,int randomMax)
        {
            if (prefix == null)
            {
                prefix = "";
            }
            dto.ID = ObjectID.NewObjectID();
            // Code and Name draw separate random numbers, so they usually differ; with prefix "P"
            // and range (1,5) Code might be "P3" and Name "P1".
            dto.Code = prefix + RandomCount(randomMin,randomMax);
            dto.Name = prefix + RandomCount(randomMin, randomMax); ;
        }
        /// <summary>
        /// Returns a value from min up to max-1, because Random.Next excludes its upper bound. For
        /// example (0,10) gives 0..9. When max &lt; min it returns min.
        /// </summary>
        public static int RandomCount(int min,int max)
        {
            // One shared Random is used, so calls in quick succession do not repeat the same seed.
            if (max < min)
                return min;
            // System.Random is not thread-safe, so the lock serializes every draw from the shared
            // instance.
            lock (sharedRandom)
            {
                return sharedRandom.Next(min, max);
            }
        }

        private static readonly Random sharedRandom = new Random();
        /// <summary>
        /// 设置DTO主属性为有规律的值,用于生成数据
        /// </summary>
        /// <param name="dto"></param>
        /// <param name="index"></param>
        public static void SetDTOPro(DTO dto, int index)
        {
            // Unlike the prefixed overload, Code and Name get different fixed prefixes: index 5
            // gives "Code5" and "Name5".
            dto.ID = ObjectID.NewObjectID();
            dto.Code = "Code" + index.ToString();
            dto.Name = "Name" + index.ToString();

        }
        /// <summary>
        /// 根据枚举ID获取枚举
        /// </summary>
        /// <param name="enumItemID"></param>
        /// <returns></returns>
        public static EnumItem GetEnumItem(string enumItemID)
        {
            EnumItem enumItemTemp;
            // Cache lookup: a hit returns the stored item, but a cached null counts as a miss and
            // is fetched again; a null ID throws from the dictionary.
            if (enumItem.TryGetValue(enumItemID, out enumItemTemp) == true)
                if (enumItemTemp != null)
                    return enumItemTemp;
            // The fetched item is stored under the ID, overwriting any cached null, and then
            // returned.
            return enumItem[enumItemID] = enumService.getEnumItem(enumItemID);
        }
        #endregion
        /// <summary>
        /// 根据枚举ID获取枚举项列表
        /// </summary>
        /// <param name="enumID"></param>
        /// <returns></returns>
        public static EnumItem[] GetEnumItems(string enumID)
        {
            return enumService.GetEnumItems(enumID, 0);
        }
        /// <summary>
        /// 根据枚举名称和枚举项编码获取枚举项
        /// </summary>
        /// <param name="enumName"></param>
        /// <param name="enumItemCode"></param>
        /// <returns></returns>
        public static EnumItem GetEnumItemByNameAndCode(string enumName, string enumItemCode)
        {
            // Scans every enum whose Name matches and returns the first item with the matching
            // Code; if several enums share the name, later ones are searched only when earlier
            // ones hold no match.
            IEnumService service = ServiceFactory.getService(typeof(IEnumService)) as IEnumService;
            EnumObj[] enums = service.getEnums();
            foreach (EnumObj eo in enums)
            {
                if (eo.Name == enumName)
                {
                    EnumItem[] enumItems = service.getEnumValues(eo.Id);
                    foreach (EnumItem ei in enumItems)
                    {
                        if (ei.Code == enumItemCode)
                        {
                            return ei;
                        }
                    }
                }
            }
            // Null means no enum with that name holds an item with that code.
            return null;
        }

        /// <summary>
        /// 设置单据的日期
        /// </summary>
        /// <param name="description">单据描述</param>
        /// <param name="days">相差天数</param>
        public static DateTime SetVoucherDate(EntityGenerateDescription description, int days)
        {
            DateTime mindate = GenerateTestDataManager.GenerateOption.MinDate;
            // The random day count is added to the configured minimum date, so every voucher date
            // falls on or after that minimum.
            int count = GenerateHelper.RandomCount(days);

            return mindate.AddDays(count);

        }

        /// <summary>
        /// 记录异常
        /// </summary>
        /// <param name="description"></param>
        /// <param name="e"></param>
        public static void HandleException(EntityGenerateDescription description, Exception e)
        {
            // Builds a fresh LogHelper on each call; nothing is kept between calls.
            Helper.GetLogHelper(description).HandleException(e);
        }

        /// <summary>
        /// 根据描述生成LOG
        /// </summary>
        /// <param name="description"></param>
        /// <returns></returns>
        public static LogHelper GetLogHelper(EntityGenerateDescription description)
        {
            return new LogHelper(description);
        }

        /// <summary>
        /// Binds one generation description so every entry it writes is prefixed with that
        /// description's EntityName.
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
                // The template puts the entity name first, then a code or message in {0}, and the
                // stack trace on the next line in {1}.
                string message = description.EntityName + " ; {0}" + System.Environment.NewLine + "{1}";
                // Business and platform exceptions are logged by ErrorCode; any other exception
                // falls back to its Message.
                if (e is BusinessException)
                {
                    Loger.Write(String.Format(message, (e as BusinessException).ErrorCode, e.StackTrace));
                }
                else if (e is PlatformException)
                {
                    Loger.Write(String.Format(message, (e as PlatformException).ErrorCode, e.StackTrace));
                }
                else
                {
                    Loger.Write(String.Format(message, e.Message, e.StackTrace));
                }
                if (e.InnerException != null)
                {
                    // Recursion logs each inner exception as its own entry, outermost first, until
                    // InnerException is null.
                    HandleException(e.InnerException);
                }
            }
            public void Write(string message)
            {
                Loger.Write(description.EntityName + " : " + message);
            }
        }

        /// <summary>
        /// Process-wide cache behind GetEnumItem, keyed by enum item ID; entries are never removed.
        /// </summary>
        private static Dictionary<string, EnumItem> enumItem = new Dictionary<string, EnumItem>();
    }
}
