/*
 * Manages multi-company classes, which form a tree, and which account sets belong to each class.
 * One controller handles class create, read, update and delete, and another handles the links
 * between classes and accounts. Every action first passes SessionAuthorize, which answers 401
 * without a live login. Any exception is turned into a 400 carrying its message by
 * MultiCompExceptionFilter. In a SaaS deployment the current user's card number scopes reads and
 * saves; otherwise an empty card number is used. ParseTree turns the service's flat class list
 * into nested MultiCompClassNode objects under a nameless root. Get uses that tree's depth-first
 * order to sort accounts.
 */
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Aop.Server;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Logging;
using Ufida.T.SM.DTO.MultiCompany;
using Ufida.T.SM.Interface.MultiCompany;
using Ufida.T.SM.Login.UIP;
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using System.Web.Http.Controllers;
using System.Web.Http.Filters;
using System.Collections.Generic;
using Lanmeria.TP.Web.Http;

namespace Ufida.T.SM.UIP.MultiCompany
{
    public class AccountItem
    {
        public string AccId { get; set; }
        public string AccCode { get; set; }
        public string AccName { get; set; }
        public string Version { get; set; }

        /// <summary>
        /// 账套主
        /// </summary>
        public string AccManager { get; set; }
        public bool Selected { get; set; }
    }

    /// <summary>
    /// The attributes reject an expired session with 401 before the action runs. They turn any
    /// thrown exception, including the intended notices in Save and Delete, into a 400 response.
    /// </summary>
    [MultiCompExceptionFilter]
    [SessionAuthorize]
    public class MultiCompanyClassMapController : TApiControllerBase
    {
        /// <summary>
        /// Resolved once in the constructor and reused by every action of this instance.
        /// </summary>
        private readonly IMultiCompanyClass _multiComp;

        public MultiCompanyClassMapController()
        {
            this._multiComp = ServiceFactory.getService<IMultiCompanyClass>();
        }

        /// <summary>
        /// 获取某个节点下分类所有账套
        /// </summary>
        /// <param name="classId"></param>
        /// <returns></returns>
        public List<MultiCompanyClassMapDTO> Get(int? classId)
        {
            //------- session --------
            var cardNo = string.Empty;
            // Outside SaaS the card number stays empty, so the service is called with an empty
            // string.
            if (ServerConstants.GetDeploymentType() == TPDeployment.DeploymentType.Saas)
                cardNo = TPContext.Current.User.CardNo;
            //------- session end --------
            MultiCompClassNode tree = _multiComp.GetAll(cardNo).ParseTree();
            // Holds class ids in depth-first pre-order; a class's position in this list decides
            // where its accounts sort.
            List<string> sortedIds = new List<string>();
            GetSortedIdsFromTree(tree, sortedIds);
             // Example: a tree with class 1 holding class 3, followed by class 2, gives [1,3,2],
             // so class 3 accounts precede class 2. A class id missing from the tree gets IndexOf
             // -1 and sorts first. Codes compare as integers, so "9" precedes "10", and a
             // non-numeric code throws FormatException, which ends in a 400.
             return this._multiComp.GetSetAccounts(classId,cardNo).
                 OrderBy(a => sortedIds.IndexOf(a.ClassId)).
                 ThenBy(a => int.Parse(a.Code)).ToList();
        }

        /// <summary>
        /// 调整账套顺序时：请求数据为先最外层再一层接着一层
        /// </summary>
        private void GetSortedIdsFromTree(MultiCompClassNode node, List<string> list)
        {
            // The root node has an empty id, so it adds nothing and only its descendants are
            // listed.
            if (!string.IsNullOrWhiteSpace(node.Id))
                list.Add(node.Id);
            if (node.Children == null || node.Children.Count == 0)
                return;
            foreach (var item in node.Children)
            {
                GetSortedIdsFromTree(item, list);
            }
        }


        /// <summary>
        /// 保存分类账套关系
        /// </summary>
        /// <param name="companys">分类Id及账套Id列表</param>
        [HttpPost]
        public void Save(MultiCompanys companys)
        {
            // A null body throws here, and the exception filter turns that into a 400.
            int classId = companys.classId;
            List<string> accids = companys.accids;

            // Zero and negative ids are rejected before anything is written.
            if (classId <= 0)
                throw new ArgumentException("未提供多公司分类");
            var accs = accids.ToArray();
            _multiComp.SetAccounts(classId, accs);
            //判断保存的“账套所属分类”，如果是保存在默认分类，则弹窗提示：不会被删除
            List<MultiCompanyClassDTO> list = _multiComp.Get(classId,false);
            // Only the first returned class is checked; an empty list skips the notice.
            if (list.Count > 0)
                if("999".Equals(list[0].Code))
                    throw new Exception("仅在【默认分类】中出现的账套不会被删除");
        }

        [HttpPost]
        public void Delete(MultiCompanys companys)
        {
            int classId = companys.classId;
            List<string> accids = companys.accids;

            if (classId <= 0)
                throw new ArgumentException("未提供多公司分类");
            var accs = accids.ToArray();
            // Same pattern as Save: the removal happens first, and a class with code 999 then
            // raises a notice.
            _multiComp.DeleteAccounts(classId, accs);
            //判断保存的“账套所属分类”，如果是保存在默认分类，则弹窗提示：不会被删除
            List<MultiCompanyClassDTO> list = _multiComp.Get(classId, false);
            if (list.Count > 0)
                if ("999".Equals(list[0].Code))
                    throw new Exception("仅在【默认分类】中出现的账套不会被删除");
        }


    }

    /// <summary>
    /// Request body for Save and Delete: the target class id and the account ids to link or unlink.
    /// </summary>
    public class MultiCompanys
    {
        public int classId { get; set; }
        public List<string> accids { get; set; }
    }

    [MultiCompExceptionFilter]
    [SessionAuthorize]
    public class MultiCompanyClassController : TApiControllerBase
    {
        private readonly IMultiCompanyClass _multiComp;

        public MultiCompanyClassController()
        {
            this._multiComp = ServiceFactory.getService<IMultiCompanyClass>();
        }

        /// <summary>
        /// Returns null when no class has this id; otherwise only the first match is converted.
        /// </summary>
        public MultiCompClassInfo GetInfo(int Id)
        {
            var lst = _multiComp.Get(Id, false);
            if (lst.Count == 0) return null;
            return lst[0].ParseInfo();
        }

        /// <summary>
        /// 获取所有多公司分类的树状列表
        /// </summary>
        /// <returns></returns>
        public MultiCompClassNode GetTree()
        {
            //------- session --------
            var cardNo = string.Empty;
            // Same card-number rule as the map controller's Get, so both build the tree from the
            // same scoped list.
            if (ServerConstants.GetDeploymentType() == TPDeployment.DeploymentType.Saas)
                cardNo = TPContext.Current.User.CardNo;
            //------- session end --------

            return this._multiComp.GetAll(cardNo).ParseTree();
        }

        /// <summary>
        /// MultiCompValidateModel answers 400 with the validation messages before this body runs if
        /// Code, Name or ShowIndex break their attributes.
        /// </summary>
        [MultiCompValidateModel]
        public object Post(MultiCompClassInfo info)
        {
            // A missing body is not an error here; it returns an object whose Data is an empty
            // string.
            if (info == null)
                return new { Data = string.Empty };
            var dto = info.ParseDto();
            
            //------- session --------
            if (ServerConstants.GetDeploymentType() == TPDeployment.DeploymentType.Saas)
                dto.CardNo = TPContext.Current.User.CardNo;
            //------- session end --------
            return new { Data = _multiComp.Save(dto) };
        }

        /// <summary>
        /// Same flow as Post, but the service's return value is discarded.
        /// </summary>
        [MultiCompValidateModel]
        public void Put(MultiCompClassInfo info)
        {
            if (info == null)
                return ;
            var dto = info.ParseDto();
            
            //------- session --------
            if (ServerConstants.GetDeploymentType() == TPDeployment.DeploymentType.Saas)
                dto.CardNo = TPContext.Current.User.CardNo;
            //------- session end --------
            _multiComp.Save(dto);
        }

        /// <summary>
        /// Accepts POST and reads the id from the URI, not the body.
        /// </summary>
        [HttpPost]
        public void Delete([FromUri]int Id)
        {
            _multiComp.Delete(Id);
        }
    }


    /// <summary>
    /// Tree node shared by ParseTree and GetSortedIdsFromTree; the synthetic root always has an
    /// empty Id.
    /// </summary>
    public class MultiCompClassNode
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Code { get; set; }
        public List<MultiCompClassNode> Children { get; set; }
    }

    public class MultiCompClassInfo
    {
        public string Id { get; set; }

        /// <summary>
        /// These attributes only take effect through model-state validation, which
        /// MultiCompValidateModel checks on Post and Put.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings=false,ErrorMessage="分类编码不能为空"),
         System.ComponentModel.DataAnnotations.MaxLength(50,ErrorMessage="分类编码最大长度50")]
        public string Code { get; set; }

        [System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = false, ErrorMessage = "分类名称不能为空"),
         System.ComponentModel.DataAnnotations.MaxLength(50, ErrorMessage = "分类名称最大长度50")]
        public string Name { get; set; }
        public string IdParent { get; set; }
        public bool IsStoped { get; set; }
        /// <summary>
        /// 顺序号
        /// </summary>
        [System.ComponentModel.DataAnnotations.Range(0,999,ErrorMessage="顺序号介于0-999之间")]
        public int ShowIndex { get; set; }

        /// <summary>
        /// Copies the six fields one to one; CardNo is left for the controller to fill.
        /// </summary>
        public MultiCompanyClassDTO ParseDto()
        {
            var dto = new MultiCompanyClassDTO();
            dto.ID = Id;
            dto.Code = Code;
            dto.Name = Name;
            dto.IdParent = IdParent;
            dto.ShowIndex = ShowIndex;
            dto.IsStoped = IsStoped;
            return dto;
        }
    }

    public static class MultiCompanyClassDTOExt
    {
        /// <summary>
        /// A null DTO gives null, and the ID is turned into a string for the view model.
        /// </summary>
        public static MultiCompClassInfo ParseInfo(this MultiCompanyClassDTO dto)
        {
            if (dto == null) return null;
            return new MultiCompClassInfo
            {
                Id = Convert.ToString(dto.ID),
                Code = dto.Code,
                Name = dto.Name,
                IdParent = dto.IdParent,
                IsStoped = dto.IsStoped,
                ShowIndex = dto.ShowIndex
            };
        }

        public static MultiCompClassNode ParseTree(this List<MultiCompanyClassDTO> list)
        {
            // An empty or null list yields a bare root whose Children stays null, while a built
            // tree gives every node a list, even if it is empty.
            if (list == null || list.Count == 0) return new MultiCompClassNode
            {
                Id = "",
                Name = "多公司分类",
                Code = string.Empty
            };
            MultiCompClassNode root = null;
            LoadTreeNodes(list, ref root);
            return root;
        }

        /// <summary>
        /// Builds children depth-first by rescanning the whole source for each node, so the work
        /// grows with the square of the class count. An entry whose IdParent names no existing id
        /// is never placed.
        /// </summary>
        private static void LoadTreeNodes(List<MultiCompanyClassDTO> source, ref MultiCompClassNode fnode)
        {
            IEnumerable<MultiCompanyClassDTO> iter = null;
            if (fnode == null)
            {
                // On the first call fnode is null: top-level classes are those with a blank
                // IdParent, and a new nameless root is created to hold them.
                iter = source.Where(item => string.IsNullOrWhiteSpace(item.IdParent));
                fnode = new MultiCompClassNode { Id = "", Name = "多公司分类", Code = string.Empty };
            }
            else
            {
                var fid = fnode.Id;
                // Children match by exact string equality between the node's Id and each entry's
                // IdParent.
                iter = source.Where(item => fid == item.IdParent);
            }
            fnode.Children = new List<MultiCompClassNode>();
            foreach (var dto in iter)
            {
                var node = new MultiCompClassNode()
                {
                    Id = Convert.ToString(dto.ID),
                    Name = dto.Name,
                    Code = Convert.ToString(dto.Code)
                };
                // Each child is filled in before it is added, so the tree is complete once the
                // top-level call returns.
                LoadTreeNodes(source, ref node);
                fnode.Children.Add(node);
            }
        }
    }

    public class MultiCompValidateModelAttribute : ActionFilterAttribute
    {
        public override void OnActionExecuting(HttpActionContext actionContext)
        {
            // Setting Response stops the action from running and sends the 400 with the collected
            // messages instead.
            if (actionContext.ModelState.IsValid == false)
            {
                var msg = string.Empty;
                foreach (var key in actionContext.ModelState.Keys)
                {
                    // Produces one line per model-state key, joining that key's messages with
                    // commas; a key with no errors adds an empty line.
                    msg += string.Format("{0}\r\n", string.Join(",", actionContext.ModelState[key].Errors.Select(e => e.ErrorMessage)));
                }
                actionContext.Response = new HttpResponseMessage()
                {
                    StatusCode = HttpStatusCode.BadRequest,
                    Content = new StringContent(msg)
                };
            }
        }
    }

    /// <summary>
    /// Authorize能接收用户第一次请求时的验证，但是对会话session的有效性验证缺失，因此导致了再次登录系统，出现无权限访问的问题。
    /// 因此将自定义安全验证的代码添加在此类中，思路是“通过判断LoginManager.CheckUserOnline方法，判断后台session是否失效”
    /// 并在MultiCompanyClassController、MultiCompanyClassMapController两个Api控制器顶部都添加错误拦截自定义类和安全验证自定义类
    /// </summary>
    public class SessionAuthorizeAttribute : AuthorizeAttribute
    {
        public override void OnAuthorization(HttpActionContext actionContext)
        {
            // Fails when the context has no user, a blank user id, or LoginManager reports the
            // session offline; the 401 then replaces the action's response.
            if ((TPContext.Current.User == null || string.IsNullOrWhiteSpace(TPContext.Current.User.UserID)) || new LoginManager().CheckUserOnline() == false)
            {
                actionContext.Response = new HttpResponseMessage()
                {
                    StatusCode = HttpStatusCode.Unauthorized,
                    Content = new StringContent("当前登录上下文异常，请重新登录!")
                };
            }
        }
    }

    public class MultiCompExceptionFilter : ExceptionFilterAttribute
    {
        /// <summary>
        /// Handles every exception from the two controllers alike, so a deliberate notice and a
        /// real failure both reach the client as 400 with the message text.
        /// </summary>
        public override void OnException(HttpActionExecutedContext actionExecutedContext)
        {
            var exception = actionExecutedContext.Exception;

            // Logs the full exception under a fixed logger name, even when the map controller
            // raised it.
            LogManager.GetLogger("MultiCompanyClassController").Error(exception.Message, exception);

            actionExecutedContext.Response = new HttpResponseMessage()
            {
                StatusCode = HttpStatusCode.BadRequest,
                Content = new StringContent(exception.Message)
            };
        }
    }
}
