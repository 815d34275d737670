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
        public dynamic GetEnumValueCount(params object[] args) { return null; }
        public dynamic GetRepeatItemCodeByEnumId(params object[] args) { return null; }
        public dynamic GetYinZiEnumIds(params object[] args) { return null; }
        public dynamic IsCanDeleteEnumValue(params object[] args) { return null; }
        public dynamic IsExistedFreeEnum(params object[] args) { return null; }
        public dynamic IsExistedUserCreateEnum(params object[] args) { return null; }
        public dynamic IsExitedRecord(params object[] args) { return null; }
        public dynamic IsFreeValuebyEnumId(params object[] args) { return null; }
        public dynamic IsPresetEnumValue(params object[] args) { return null; }
        public dynamic UpdateEnumItem(params object[] args) { return null; }
        public dynamic UpdateEnumItemPosition(params object[] args) { return null; }
        public dynamic ValidateEnumItemCode(params object[] args) { return null; }
        public dynamic delEnumValue(params object[] args) { return null; }
        public dynamic getEnum(params object[] args) { return null; }
        public dynamic getShowEnums(params object[] args) { return null; }
        public dynamic updateEnumValue(params object[] args) { return null; }
        public dynamic updateTaxRateEnum(params object[] args) { return null; }
        /// <summary>标题为 title 的枚举档案（eap_enumdef；没有：null）</summary>
        public EnumObj GetEnumByTitle(string title)
        {
            DataTable t = DBSessionFactory.getDBSession().findDataTable("select id,name,title,custom from eap_enumdef where title=@p0", new SqlParameter("@p0", title));
            return t.Rows.Count == 0 ? null : new EnumObj { Id = Convert.ToString(t.Rows[0]["id"]), Name = Convert.ToString(t.Rows[0]["name"]), Title = Convert.ToString(t.Rows[0]["title"]), Custom = "1".Equals(Convert.ToString(t.Rows[0]["custom"])) };
        }

        public void addEnumWithEmptyName(EnumObj eObj)
        {
            eObj.Id = Guid.NewGuid().ToString("N");
            DBSessionFactory.getDBSession().executeNonQuery("insert into eap_enumdef (id,name,title,custom,customUser) values (@p0,@p1,@p2,@p3,@p4)", new SqlParameter("@p0", eObj.Id),
                new SqlParameter("@p1", (string)eObj.Name ?? ""), new SqlParameter("@p2", (string)eObj.Title), new SqlParameter("@p3", eObj.Custom == true ? 1 : 0), new SqlParameter("@p4", (int)(eObj.CustomUser ?? 0)));
        }

        /// <summary>改档案的标题与名称</summary>
        public void updateEnum(EnumObj eObj)
        {
            DBSessionFactory.getDBSession().executeNonQuery("update eap_enumdef set title=@p1,name=@p2 where id=@p0", new SqlParameter("@p0", eObj.Id), new SqlParameter("@p1", (string)eObj.Title), new SqlParameter("@p2", (string)eObj.Name ?? ""));
        }

        /// <summary>标为用户新建的档案</summary>
        public void updatUserCreateEnum(string enumId)
        {
            DBSessionFactory.getDBSession().executeNonQuery("update eap_enumdef set customUser=1 where id=@p0", new SqlParameter("@p0", enumId));
        }

        /// <summary>自定义档案且没有枚举项时才能删除</summary>
        public bool IsCanDeleteEnum(string title, string enumId, string enumType)
        {
            DBSession db = DBSessionFactory.getDBSession();
            return db.getCount("eap_enumdef", "id=@p0 and custom=1", new SqlParameter("@p0", enumId)) > 0 && db.getCount("eap_enum", "enumType=@p0", new SqlParameter("@p0", enumId)) == 0;
        }

        public void delEnum(string enumId, string title)
        {
            DBSessionFactory.getDBSession().executeNonQuery("delete from eap_enumdef where id=@p0", new SqlParameter("@p0", enumId));
        }
        public EnumItem[] GetEnumItems(string enumId) { return GetEnumItems(enumId, 0); }
    }
}
