using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Ufida.T.EAP.Dal;
using Ufida.T.SM.DTO.MultiCompany;
using Ufida.T.SM.Interface.MultiCompany;

namespace Ufida.T.SM.Service
{
    /// <summary>
    /// 多公司分类（plainest form）: the classes (EAP_MultiCompanyClass, a tree by idParent; code 999 is the default
    /// class a new account joins) and the accounts of each (EAP_MultiCompanyClassMap), in the system data source.
    /// </summary>
    public class MultiCompanyClassService : IMultiCompanyClass
    {
        private const string DefaultCode = "999";

        private static List<MultiCompanyClassDTO> Find(string where, params SqlParameter[] paras)
        {
            return SystemSession.Run(s => s.findDataTable("select id,code,name,idParent,ShowIndex,IsStoped,CardNo from EAP_MultiCompanyClass" + where + " order by ShowIndex,code", paras)).Rows.Cast<DataRow>()
                .Select(dr => new MultiCompanyClassDTO { ID = Convert.ToString(dr["id"]), Code = Convert.ToString(dr["code"]), Name = Convert.ToString(dr["name"]), IdParent = Convert.ToString(dr["idParent"]),
                    ShowIndex = dr.IsNull("ShowIndex") ? 0 : Convert.ToInt32(dr["ShowIndex"]), IsStoped = !dr.IsNull("IsStoped") && Convert.ToInt32(dr["IsStoped"]) == 1, CardNo = Convert.ToString(dr["CardNo"]) }).ToList();
        }

        /// <summary>The classes (of the card, when one is given).</summary>
        public List<MultiCompanyClassDTO> GetAll(string cardNo)
        {
            return string.IsNullOrEmpty(cardNo) ? Find(string.Empty) : Find(" where CardNo=@card", new SqlParameter("@card", cardNo));
        }

        /// <summary>The class of the id (with its sub-classes when asked).</summary>
        public List<MultiCompanyClassDTO> Get(int id, bool withChildren)
        {
            return Find(withChildren ? " where id=@id or idParent=@parent" : " where id=@id", new SqlParameter("@id", id), new SqlParameter("@parent", id.ToString()));
        }

        /// <summary>Adds the class (no id) or changes it; answers its id.</summary>
        public string Save(MultiCompanyClassDTO dto)
        {
            return SystemSession.Run(s =>
            {
                object id = string.IsNullOrEmpty(Convert.ToString(dto.ID)) ? s.executeScalar("select ifnull(max(id),0)+1 from EAP_MultiCompanyClass") : dto.ID;
                s.executeNonQuery("delete from EAP_MultiCompanyClass where id=@id", new SqlParameter("@id", id));
                s.executeNonQuery("insert into EAP_MultiCompanyClass(id,code,name,idParent,ShowIndex,IsStoped,CardNo) values(@id,@code,@name,@parent,@index,@stoped,@card)",
                    new SqlParameter("@id", id), new SqlParameter("@code", dto.Code), new SqlParameter("@name", dto.Name), new SqlParameter("@parent", string.IsNullOrEmpty(dto.IdParent) ? null : dto.IdParent),
                    new SqlParameter("@index", dto.ShowIndex), new SqlParameter("@stoped", dto.IsStoped ? 1 : 0), new SqlParameter("@card", dto.CardNo));
                return Convert.ToString(id);
            });
        }

        /// <summary>Deletes the class with its sub-classes (at every level, each after its parent, so a class under itself ends too) and their accounts' places in them.</summary>
        public void Delete(int id)
        {
            SystemSession.Run(s => s.executeNonQuery("delete from EAP_MultiCompanyClassMap where ClassId=@id", new SqlParameter("@id", id)) + s.executeNonQuery("delete from EAP_MultiCompanyClass where id=@id", new SqlParameter("@id", id)));
            Find(" where idParent=@parent", new SqlParameter("@parent", id.ToString())).ForEach(c => Delete(Convert.ToInt32(c.ID)));
        }

        /// <summary>The accounts of the class (of every class without one), Code and Name their number and name.</summary>
        public List<MultiCompanyClassMapDTO> GetSetAccounts(int? classId, string cardNo)
        {
            return SystemSession.Run(s => s.findDataTable("select m.ClassId,m.AccId,a.cAcc_Num,a.cAcc_Name from EAP_MultiCompanyClassMap m join EAP_Account a on a.AccountID=m.AccId where @id is null or m.ClassId=@id",
                new SqlParameter("@id", (object)classId ?? DBNull.Value))).Rows.Cast<DataRow>()
                .Select(dr => new MultiCompanyClassMapDTO { ClassId = Convert.ToString(dr["ClassId"]), AccId = Convert.ToString(dr["AccId"]), Code = Convert.ToString(dr["cAcc_Num"]), Name = Convert.ToString(dr["cAcc_Name"]) }).ToList();
        }

        /// <summary>Puts the accounts into the class (each once).</summary>
        public void SetAccounts(int classId, string[] accIds)
        {
            DeleteAccounts(classId, accIds);
            SystemSession.Run(s => accIds.Sum(acc => s.executeNonQuery("insert into EAP_MultiCompanyClassMap(ClassId,AccId) values(@id,@acc)", new SqlParameter("@id", classId), new SqlParameter("@acc", acc))));
        }

        public void DeleteAccounts(int classId, string[] accIds)
        {
            SystemSession.Run(s => accIds.Sum(acc => s.executeNonQuery("delete from EAP_MultiCompanyClassMap where ClassId=@id and AccId=@acc", new SqlParameter("@id", classId), new SqlParameter("@acc", acc))));
        }

        /// <summary>A new account joins the default class (made when missing).</summary>
        public void AddToDefaultClass(string accId, string accNum, string accName, string cardNo)
        {
            MultiCompanyClassDTO def = GetAll(string.Empty).FirstOrDefault(c => c.Code == DefaultCode);
            string id = def != null ? Convert.ToString(def.ID) : Save(new MultiCompanyClassDTO { Code = DefaultCode, Name = "默认分类", ShowIndex = 999, CardNo = cardNo });
            SetAccounts(Convert.ToInt32(id), new[] { accId });
        }

        /// <summary>An account's name is read from EAP_Account: nothing is kept twice.</summary>
        public void UpdateAccountName(string accId, string accName) { }

        public dynamic AddMultiCompanyClass(params object[] args) { return null; }
    }
}
