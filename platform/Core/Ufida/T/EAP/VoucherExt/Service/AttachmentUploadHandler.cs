/*
 * Handles one attachment upload per request. It checks that the user is signed in and that the
 * form has both a file and an associateId, saves the file under a new id, and then records it in
 * EAP_Attachment. Any exception on the way, including a failed check, is caught and written back
 * with its message, so the response body is JSON in every case.
 */
using System;
using System.Data.SqlClient;
using System.IO;
using System.Web;
using System.Web.SessionState;
using Newtonsoft.Json;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.DataStruct.Context;

namespace Ufida.T.EAP.VoucherExt.Service
{
    /// <summary>
    /// 附件上传（web.config 的 attachment/upload.ashx）：登录的用户 POST 表单文件 file 与关联号 associateId；文件存到数据目录的 attachments 下，
    /// 在当前账套库的 EAP_Attachment 登记一行（AttachmentService 按 AssociateID 读出）。回答 {"id","AssociateID","FileName"}，出错 {"error":{"Message"}}。
    /// </summary>
    public class AttachmentUploadHandler : IHttpHandler, IRequiresSessionState
    {
        /// <summary>
        /// A new handler instance is made for each request.
        /// </summary>
        public bool IsReusable { get { return false; } }

        public void ProcessRequest(HttpContext context)
        {
            object result;
            try
            {
                UserInfo user = TPContext.Current.User;
                if (user == null || !user.IsLogin) throw new Ufida.T.EAP.ErrorInfo.SessionException();
                HttpPostedFile file = context.Request.Files["file"];
                string associateId = context.Request["associateId"];
                if (file == null || string.IsNullOrEmpty(associateId)) throw new ArgumentException("file, associateId");
                // The saved name is a new dash-free Guid plus the upload's extension, so two
                // uploads with the same name never collide. GetFileName drops any folder part the
                // browser sent, so "C:\a\b.pdf" is recorded as "b.pdf".
                string id = Guid.NewGuid().ToString("N"), name = Path.GetFileName(file.FileName);
                string folder = Path.Combine(Ufida.T.Platform.Settings.DataFolder, "attachments");
                // CreateDirectory does nothing when the folder already exists.
                Directory.CreateDirectory(folder);
                string path = Path.Combine(folder, id + Path.GetExtension(name));
                // The file is written before the row is inserted, so the row's UploadPath points
                // to a file that is already on disk.
                file.SaveAs(path);
                DBSessionFactory.getDBSession().executeNonQuery("insert into EAP_Attachment(id,AssociateID,FileName,UploadPath) values(@id,@a,@f,@p)",
                    new SqlParameter("@id", id), new SqlParameter("@a", associateId), new SqlParameter("@f", name), new SqlParameter("@p", path));
                result = new { id, AssociateID = associateId, FileName = name };
            }
            catch (Exception ex)
            {
                // Only the message is returned. A missing login, for example, answers with
                // SessionException's message inside error.
                result = new { error = new { ex.Message } };
            }
            context.Response.ContentType = "application/json";
            context.Response.Write(JsonConvert.SerializeObject(result));
        }
    }
}
