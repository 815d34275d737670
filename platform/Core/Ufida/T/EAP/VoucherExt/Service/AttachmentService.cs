/*
 * Reads and changes rows of EAP_Attachment through the current database session, always matched by
 * AssociateID. Listing maps each row to its FileName and UploadPath. Updating moves every row of
 * one associate to another. Deleting removes one row or all rows of an associate.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.VoucherExt.DTO;
using Ufida.T.EAP.VoucherExt.Interface;

namespace Ufida.T.EAP.VoucherExt.Service
{
    /// <summary>附件：上传后的文件登记在账套库 EAP_Attachment（AssociateID 关联到单据或规则，UploadPath 是文件路径或 http 地址）</summary>
    public class AttachmentService : IAttachmentService
    {
        public IList<AttachmentInfo> GetAttachmentListByAssociateID(string associateId)
        {
            // A null associateId is sent as "", so it matches rows with an empty AssociateID. A
            // database NULL in FileName or UploadPath becomes null through "as string".
            return DBSessionFactory.getDBSession().findDataTable("select FileName,UploadPath from EAP_Attachment where AssociateID=@a", new SqlParameter("@a", associateId ?? ""))
                .Rows.Cast<DataRow>().Select(r => new AttachmentInfo { FileName = r["FileName"] as string, UploadPath = r["UploadPath"] as string }).ToList();
        }

        public void UpdateAssociateID(string oldAssociateId, string newAssociateId)
        {
            // Every row with the old id is moved, and no row with the old id is left afterwards.
            DBSessionFactory.getDBSession().executeNonQuery("update EAP_Attachment set AssociateID=@n where AssociateID=@o", new SqlParameter("@n", newAssociateId), new SqlParameter("@o", oldAssociateId));
        }

        /// <summary>id 为空时删除关联对象的全部附件</summary>
        public void DeleteAttachment(string id, string associateId)
        {
            // A null id is sent as "", so the @id='' test is true and, as with an empty id, every
            // attachment of the associate is deleted.
            DBSessionFactory.getDBSession().executeNonQuery("delete from EAP_Attachment where AssociateID=@a and (@id='' or id=@id)", new SqlParameter("@a", associateId ?? ""), new SqlParameter("@id", id ?? ""));
        }
    }
}
