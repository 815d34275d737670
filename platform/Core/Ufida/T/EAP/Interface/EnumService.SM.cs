// Stand-in (037): the members of EnumService that 037 calls (the registry's stand-in answers a service's).
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data;
using System;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Domains;

namespace Ufida.T.EAP.Interface
{
    public partial class EnumService
    {
        public dynamic CheckEnumItemDelete(params object[] args) { return null; }
        public dynamic CheckEnumItemDeleteByID(params object[] args) { return null; }
        public dynamic DelSpaceItem(params object[] args) { return null; }
        public dynamic EnumOperators(params object[] args) { return null; }
        public dynamic GetAllEnumItemCodeByEnumId(params object[] args) { return null; }
        public dynamic GetEnumByTitle(params object[] args) { return null; }
        public dynamic GetEnumValueCount(params object[] args) { return null; }
        public dynamic GetRepeatItemCodeByEnumId(params object[] args) { return null; }
        public dynamic GetYinZiEnumIds(params object[] args) { return null; }
        public dynamic IsCanDeleteEnum(params object[] args) { return null; }
        public dynamic IsCanDeleteEnumValue(params object[] args) { return null; }
        public dynamic IsExistedFreeEnum(params object[] args) { return null; }
        public dynamic IsExistedUserCreateEnum(params object[] args) { return null; }
        public dynamic IsExitedRecord(params object[] args) { return null; }
        public dynamic IsFreeValuebyEnumId(params object[] args) { return null; }
        public dynamic IsPresetEnumValue(params object[] args) { return null; }
        public dynamic UpdateEnumItem(params object[] args) { return null; }
        public dynamic UpdateEnumItemPosition(params object[] args) { return null; }
        public dynamic ValidateEnumItemCode(params object[] args) { return null; }
        public dynamic addEnumWithEmptyName(params object[] args) { return null; }
        public dynamic delEnum(params object[] args) { return null; }
        public dynamic delEnumValue(params object[] args) { return null; }
        public dynamic getEnum(params object[] args) { return null; }
        public dynamic getEnumItembyEnumNameItemName(params object[] args) { return null; }
        public dynamic getShowEnums(params object[] args) { return null; }
        public dynamic updatUserCreateEnum(params object[] args) { return null; }
        public dynamic updateEnum(params object[] args) { return null; }
        public dynamic updateEnumValue(params object[] args) { return null; }
        public dynamic updateTaxRateEnum(params object[] args) { return null; }
        public EnumItem[] GetEnumItems(string enumId) { return GetEnumItems(enumId, 0); }
        public dynamic getEnumValues(params object[] args) { return null; }
    }
}
