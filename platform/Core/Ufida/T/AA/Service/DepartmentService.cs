/*
 * Serves department records on a new DTOPersister per call. FindList turns an idperson test into a
 * subquery on AA_Person before it searches. Delete first asks the IWFAuditService from
 * ServiceFactory which voucher types still use the department, and deletes only when that answer
 * is empty.
 */
using System;
using System.Collections;
using System.Text.RegularExpressions;
using Ufida.T.AA.DTO;
using Ufida.T.AA.Interface;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.EAP.WF.Interface;

namespace Ufida.T.AA.Service
{
    /// <summary>部门档案(AA_Department)：按条件（或人员）查询、按ID取、新增、删除；ID由本库给出</summary>
    public class DepartmentService : IDepartmentService
    {
        /// <summary>按条件查询；条件中的 idperson（人员ID）指该人员所在的部门（AA_Person.iddepartment）</summary>
        public IList FindList(string selectFields, string where)
        {
            // Example: idperson = 5 becomes DepartmentDTO.id in (select iddepartment from
            // AA_Person where id=5). A quoted value with doubled quotes is captured whole, and
            // case is ignored. A null where skips the rewrite.
            if (where != null) where = Regex.Replace(where, @"\bidperson\s*=\s*('(?:[^']|'')*'|\w+)", "DepartmentDTO.id in (select iddepartment from AA_Person where id=$1)", RegexOptions.IgnoreCase);
            return new DTOPersister().Search(new DepartmentDTO(), new OqlCommand(selectFields, where));
        }

        public IList FindList(string where)
        {
            return FindList(null, where);
        }

        public DepartmentDTO FindById(object id)
        {
            return (DepartmentDTO)new DTOPersister().SearchByID(new DepartmentDTO(), id);
        }

        public DepartmentDTO FindByIdNoAuth(object id)
        {
            return FindById(id);
        }

        public void Create(DepartmentDTO dto)
        {
            // The ID is cleared before saving, so a caller's ID is not kept.
            dto.ID = null;
            new DTOPersister().Create(dto);
        }

        /// <summary>删除部门：审批流设置中审批人用到该部门（岗位所在部门）的单据类型，先在审批人设置中删除</summary>
        public void Delete(DepartmentDTO dto)
        {
            string voucherNames = ServiceFactory.getService<IWFAuditService>().BeforeDeleteDepartment(Convert.ToInt32(dto.ID));
            if (!string.IsNullOrEmpty(voucherNames))
            {
                throw new BusinessException("【" + voucherNames + "】审批流设置中审批人已使用该部门档案，请在审批人设置中删除该部门后再来进行删除操作。");
            }
            new DTOPersister().Delete(dto);
        }
    }
}
