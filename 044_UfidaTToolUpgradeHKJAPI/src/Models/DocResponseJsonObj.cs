/*
 * Maps one page of a voucher query. DocResponseJsonObj carries the paging numbers, the result list
 * bound to Doc, and a totalCount. Each DocObj voucher nests its category, user references, extra
 * flags and an array of detail lines. Each line points to a GlAccount with its currency and,
 * through assistantAccounts, to the auxiliary items of that line. Lowercase class names are reused
 * as member names, such as details and currencyTO.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Ufida.T.Tool.Upgrade.HKJAPI.Models
{
    public class DocResponseJsonObj
    {
        /// <summary>
        /// 页码 从0开始
        /// </summary>
        public int pageCount { get; set; }

        /// <summary>
        /// 一页中的个数 
        /// </summary>
        public int pageSize { get; set; }

        /// <summary>
        /// 查询到的列表
        /// </summary>
        [JsonProperty("result")]
        public List<DocObj> Doc { get; set; }

        /// <summary>
        /// 此次查询到的记录的总数
        /// </summary>
        public int totalCount { get; set; }
    }

    /// <summary>
    /// Most voucher fields, including voucherDate, createdStamp and the attachment counts, are
    /// strings, so no date or number parsing happens for them.
    /// </summary>
    public class DocObj
    {
        public string accessoryNo { get; set; }
        public acctgTransCategory acctgTransCategoryId { get; set; }
        public string attachementCount { get; set; }
        public string carryForwardTemplateEnum { get; set; }
        public string createdStamp { get; set; }
        /// <summary>
        /// createdUserId and ownerUserId are objects holding only an id, not bare ids.
        /// </summary>
        public userId createdUserId { get; set; }
        /// <summary>
        /// An array of the details class; an empty JSON array gives an empty array, and an absent
        /// key leaves it null.
        /// </summary>
        public details[] details { get; set; }
        public extAttr extAttrs { get; set; }
        public string hasEditAuth { get; set; }
        public string id { get; set; }
        public userId ownerUserId { get; set; }
        public string period { get; set; }
        public string refBoName { get; set; }
        public string uploadAttachmentCount { get; set; }
        public string voucherDate { get; set; }
        public string voucherStatusEnum { get; set; }
        public string voucherNo { get; set; }
        public string voucherType { get; set; }
        public string writtenPerson { get; set; }
    }

    /// <summary>
    /// Both permission flags are strings, not booleans.
    /// </summary>
    public class extAttr
    {
        /// <summary>
        /// 是否有特殊操作权限
        /// </summary>
        public string isSupervisor { get; set; }

        /// <summary>
        /// 需要检查凭证原制作人
        /// </summary>
        public string needCheckCreaterId { get; set; }
    }

    public class acctgTransCategory
    {
        public string id { get; set; }
        public string longName { get; set; }
        public string name { get; set; }
    }

    public class userId
    {
        public string id { get; set; }
    }

    /// <summary>
    /// One voucher line. Amount and rate members are non-nullable decimals, so a null in JSON makes
    /// deserialization fail and a missing key reads as 0. currencyTO here is a plain string, unlike
    /// GlAccount.currencyTO, which is an object with code and name.
    /// </summary>
    public class details
    {
        public string code { get; set; }
        public string comments { get; set; }

        /// <summary>
        /// 原币
        /// </summary>
        public string currencyTO { get; set; }

        /// <summary>
        /// 汇率
        /// </summary>
        public decimal exchangeRate { get; set; }

        /// <summary>
        /// 科目
        /// </summary>
        public GlAccount glAccount { get; set; }

        /// <summary>
        /// 凭证ID
        /// </summary>
        public string id { get; set; }
        public string name { get; set; }
        /// <summary>
        /// 本位币贷方
        /// </summary>
        public decimal basePostedCr { get; set; }

        /// <summary>
        /// 本位币借方
        /// </summary>
        public decimal basePostedDr { get; set; }

        /// <summary>
        /// 原币贷方
        /// </summary>
        public decimal postedCr { get; set; }

        /// <summary>
        /// 原币借方
        /// </summary>
        public decimal postedDr { get; set; }

        /// <summary>
        /// 数量贷方
        /// </summary>
        public decimal postedCrQty { get; set; }

        /// <summary>
        /// 数量借方
        /// </summary>
        public decimal postedDrQty { get; set; }

        /// <summary>
        /// 顺序码
        /// </summary>
        public string sequenceNum { get; set; }

        /// <summary>
        /// 科目长名称
        /// </summary>
        public string subjectLongtext { get; set; }

        /// <summary>
        /// 呈现细项信息
        /// </summary>
        public assistantAccounts assistantAccounts { get; set; }
    }

    /// <summary>
    /// treeLevel is a string here, and the three has* flags are booleans.
    /// </summary>
    public class GlAccount
    {
        public string code { get; set; }
        public currencyTO currencyTO { get; set; }
        public bool hasForeignCurrency { get; set; }
        public bool hasQtyAccunting { get; set; }
        public bool hasSubsidiaryAccounting { get; set; }
        public string id { get; set; }
        public string longName { get; set; }
        public string name { get; set; }
        public string treeLevel { get; set; }
    }
    public class currencyTO
    {
        public string code { get; set; }
        public string name { get; set; }
    }

    /// <summary>
    /// 呈现细项对象
    /// </summary>
    public class assistantAccounts
    {
        /// <summary>
        /// 客户细项
        /// </summary>
        public assistantAccount custId { get; set; }

        /// <summary>
        /// 部门细项
        /// </summary>
        public assistantAccount departmentId { get; set; }

        /// <summary>
        /// 员工
        /// </summary>
        public assistantAccount employeeId { get; set; }
        /// <summary>
        /// Each assistant slot is filled only when its key appears in the JSON, and the others stay
        /// null, so callers check for null before reading id, name or no.
        /// </summary>
        public string id { get; set; }

        /// <summary>
        /// 存货
        /// </summary>
        public assistantAccount productId { get; set; }

        /// <summary>
        /// 项目
        /// </summary>
        public assistantAccount projectId { get; set; }

        /// <summary>
        /// 供应商
        /// </summary>
        public assistantAccount vendorId { get; set; }
    }

    /// <summary>
    /// One auxiliary item referenced by a line: its id, display name and number, all as strings.
    /// </summary>
    public class assistantAccount
    {
        public string id { get; set; }
        public string name { get; set; }
        public string no { get; set; }
    }
}
