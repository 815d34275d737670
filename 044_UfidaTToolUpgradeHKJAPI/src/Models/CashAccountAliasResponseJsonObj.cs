/*
 * Holds one cash-account record as the service returns it. Each camel-case JSON key is bound to a
 * Pascal-case property through JsonProperty. Ids, user ids, tree data and the version are read as
 * long, timestamps as DateTimeOffset and flags as bool.
 */
using Newtonsoft.Json;
using System;

namespace Ufida.T.Tool.Upgrade.HKJAPI.Models
{
    public class CashAccountAliasResponseJsonObj
    {
        [JsonProperty("acctgSystemId")]
        public long AcctgSystemId { get; set; }

        /// <summary>
        /// With NullValueHandling.Ignore, a null AliasName is left out when this object is
        /// serialized, and a JSON null is skipped when reading, so the property stays null.
        /// </summary>
        [JsonProperty("aliasName", NullValueHandling = NullValueHandling.Ignore)]
        public string AliasName { get; set; }

        [JsonProperty("code")]
        public string Code { get; set; }

        /// <summary>
        /// This is a non-nullable DateTimeOffset: a JSON null here makes deserialization fail,
        /// while a missing key leaves the default value.
        /// </summary>
        [JsonProperty("createdStamp")]
        public DateTimeOffset CreatedStamp { get; set; }

        [JsonProperty("createdUserId")]
        public long CreatedUserId { get; set; }

        [JsonProperty("drCrDirection")]
        public long DrCrDirection { get; set; }

        [JsonProperty("glAccountClassId")]
        public long GlAccountClassId { get; set; }

        [JsonProperty("hasForeignCurrency")]
        public bool HasForeignCurrency { get; set; }

        /// <summary>
        /// The JSON key is spelled hasQtyAccunting, and the property keeps that spelling so the
        /// mapping matches.
        /// </summary>
        [JsonProperty("hasQtyAccunting")]
        public bool HasQtyAccunting { get; set; }

        [JsonProperty("hasSubsidiaryAccounting")]
        public bool HasSubsidiaryAccounting { get; set; }

        [JsonProperty("id")]
        public long Id { get; set; }

        [JsonProperty("isDefault")]
        public bool IsDefault { get; set; }

        [JsonProperty("isLeafNode")]
        public bool IsLeafNode { get; set; }

        [JsonProperty("lastUpdatedStamp")]
        public DateTimeOffset LastUpdatedStamp { get; set; }

        [JsonProperty("lastUpdatedUserId")]
        public long LastUpdatedUserId { get; set; }

        [JsonProperty("longName")]
        public string LongName { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("searchText")]
        public string SearchText { get; set; }

        /// <summary>
        /// SrcId and ParentId are long?, so an absent or null value stays null instead of becoming
        /// 0.
        /// </summary>
        [JsonProperty("srcId", NullValueHandling = NullValueHandling.Ignore)]
        public long? SrcId { get; set; }

        [JsonProperty("statusEnum")]
        public string StatusEnum { get; set; }

        [JsonProperty("tenantId")]
        public long TenantId { get; set; }

        [JsonProperty("treeLevel")]
        public long TreeLevel { get; set; }

        [JsonProperty("treePath")]
        public string TreePath { get; set; }

        [JsonProperty("versionNo")]
        public long VersionNo { get; set; }

        [JsonProperty("parentId", NullValueHandling = NullValueHandling.Ignore)]
        public long? ParentId { get; set; }
    }

}
