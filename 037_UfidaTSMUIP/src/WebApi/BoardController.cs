/*
 * Serves HTTP endpoints for dashboards ("boards"): the users who have boards, board details and
 * saving, the reports on a board, user authorizations, big-screen positions and display settings
 * such as stay time, background colour, font size and line height. Each action gets a fresh
 * IBoardService from ServiceFactory, hands its arguments to one service call, and puts the outcome
 * in a ReturnValue. On success `type` is "1" and the data goes in `resultdata`, or a text goes in
 * `message`. Actions with a try/catch turn any exception into `type` "3", `errorcode` 1 and a
 * Chinese failure prefix followed by the exception text. Actions without one let the exception
 * leave the method. The actions share no state, so clients may call them in any order.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Web.Http;
using Lanmeria.EAP.TSystem.Web;
using Lanmeria.TP.Web.Http;
using System.Web;
using Ufida.T.SM.Interface;
using Ufida.T.SM.DTO;
using Ufida.T.EAP.Privilege.DTO;
using Ufida.T.EAP.Logging;
using Ufida.T.EAP.Aop;

namespace Ufida.T.SM.UIP.WebApi
{
    /// <summary>
    /// Web API controller built on TApiControllerBase. It keeps no per-request data in fields, so
    /// every action depends only on its own arguments and on what IBoardService returns.
    /// </summary>
    public class BoardController : TApiControllerBase
    {
        /// <summary>
        /// 获得用户带看板的信息。
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ReturnValue GetBoardUsers()
        {
            ReturnValue rv = new ReturnValue();
            // The service is resolved inside the action on every call rather than once for the
            // controller, so each request uses whatever instance the factory hands out at that
            // moment.
            IBoardService boardService = ServiceFactory.getService<IBoardService>();
            IList<UserDTO> users = boardService.GetBoardUsers();
            IList<BoardUser> returnUsers = new List<BoardUser>();
            // This loop and the service call have no try/catch. A null list, or any exception
            // thrown while mapping, reaches the Web API pipeline instead of coming back as a
            // `type` "3" ReturnValue.
            foreach(UserDTO userInfo in users)
            {
                BoardUser user = new BoardUser();
                user.userId = userInfo.ID.ToString();
                // The login name falls back in order: Code if it is not blank, else Mobile if it
                // is not blank, else Email as it stands. For example, Code "  " and Mobile "m1"
                // give "m1". If both Code and Mobile are blank, the result is Email even when that
                // is empty or null.
                user.userName = !string.IsNullOrWhiteSpace(userInfo.Code) ? userInfo.Code : !string.IsNullOrWhiteSpace(userInfo.Mobile) ? userInfo.Mobile: userInfo.Email;
                user.name = userInfo.Name;
                user.mobile = userInfo.Mobile;
                user.email = userInfo.Email;
                // GroupDTO is read without a null check. A user whose group is not loaded throws
                // here, and the whole list fails.
                user.userGroup = userInfo.GroupDTO.Name;
                // The null-conditional means a user with no "board" dynamic field gets a null
                // `userBoards` instead of an exception. Otherwise the field's value becomes its
                // string form.
                user.userBoards = userInfo.GetDynamicFieldValue("board")?.ToString();
                returnUsers.Add(user);
            }
            // "1" is the success code that every action in this controller uses; failures use "3".
            rv.type = "1";
            rv.resultdata = returnUsers;
            return rv;
        }

        /// <summary>
        /// 用看板的id获得看板的详细信息。
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [HttpGet]
        public ReturnValue GetBoardById(string id)
        {
            ReturnValue rv = new ReturnValue();
            IBoardService boardService = ServiceFactory.getService<IBoardService>();
            // The id string goes to the service unparsed. Any check on its format is left to the
            // service, and this action has no catch.
            BoardDTO board = boardService.GetBoardById(id);
            rv.type = "1";
            rv.resultdata = board;
            return rv;
        }

        /// <summary>
        /// 保存看板
        /// </summary>
        /// <param name="board">看板实体类对象</param>
        /// <returns></returns>
        [HttpPost]
        public ReturnValue SaveBoard(BoardValue board)
        {
            ReturnValue rv = new ReturnValue();
            try
            {
                IBoardService boardService = ServiceFactory.getService<IBoardService>();
                BoardDTO boardDTO = new BoardDTO();
                // Only a positive id is copied. With 0 or a negative id the DTO's ID keeps its
                // default value, and the service receives a board without an id.
                if (board.id > 0)
                {
                    boardDTO.ID = board.id;
                }
                boardDTO.name = board.name;
                boardDTO.remark = board.remark;
                boardDTO.timer = board.timer;
                boardDTO.bgcolor = board.bgcolor;
                // Only name, remark, timer and bgcolor travel with the DTO. Any other fields that
                // BoardValue may carry are not passed to the service.
                boardService.SaveBoard(boardDTO);
                rv.type = "1";
                rv.message = "保存成功！";
                return rv;
            }
            catch (Exception e)
            {
                // Error shape used across the controller: type "3", errorcode 1, and a message
                // made of the Chinese prefix plus the exception's Message.
                rv.type = "3";
                rv.errorcode = 1;
                rv.message = "保存失败：" + e.Message;
                return rv;
            }
        }
        /// <summary>
        /// 获得所有的看板（含有关授权数目和报表名称数目）
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ReturnValue GetAllBoards()
        {
            ReturnValue rv = new ReturnValue();
            // Each board from the service is flattened into a ReturnBoard with string id, name, a
            // report-name text and an authorized-user count. Both of the last two come from
            // dynamic fields that the service attaches.
            IList<ReturnBoard> boardReportss = new List<ReturnBoard>();
            IBoardService boardService = ServiceFactory.getService<IBoardService>();
            IList<BoardDTO> boards =  boardService.GetAllBoards();
            foreach (BoardDTO entity in boards)
            {
                ReturnBoard boardReports = new ReturnBoard();
                boardReports.id = entity.ID.ToString();
                boardReports.name = entity.name;
                // Unlike the user mapping above, there is no null-conditional here. A board
                // without a "reportNames" dynamic field throws a NullReferenceException, and this
                // action has no catch.
                boardReports.itemName = entity.GetDynamicFieldValue("reportNames").ToString();
                // The count is parsed from the field's string form, so a value of 3 becomes "3"
                // and then 3. A missing, empty or non-numeric value throws, which ends the whole
                // listing.
                boardReports.authUserNum = int.Parse(entity.GetDynamicFieldValue("authUserNum").ToString());
                boardReportss.Add(boardReports);
            }
            rv.type = "1";
            rv.resultdata = boardReportss;
            return rv;
        }

        /// <summary>
        /// 根据用户获得看板的信息（包括看板属性，和报表的信息）。
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        [HttpGet]
        public ReturnValue GetBoardAuthByUserId(string userId)
        {
            ReturnValue rv = new ReturnValue();
            try
            { 
                IBoardService boardService = ServiceFactory.getService<IBoardService>();
                //获得用户看板的信息。
                IList<ReturnBoard> allBoards = boardService.GetBoardAuthByUserId(userId);
                rv.type = "1";
                rv.resultdata = allBoards;
                return rv;
            }
            catch (Exception e)
            {
                rv.type = "3";
                rv.errorcode = 1;
                rv.message = "数据提取失败：" + e.Message;
                return rv;
            }
        }


        /// <summary>
        /// 获得所有看板和其包含的报表（看板参数配置使用）
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ReturnValue GetAllReports(string idboard)
        {
            ReturnValue rv = new ReturnValue();
            IBoardService boardService = ServiceFactory.getService<IBoardService>();
            // The action name says "all reports", but it forwards `idboard` to GetAllBoardReports.
            // How the service treats a null or empty id decides which reports come back.
            IList<BoardReport> allreports = boardService.GetAllBoardReports(idboard);
            rv.type = "1";
            rv.resultdata = allreports;
            return rv;
        }

        /// <summary>
        /// 保存报表
        /// </summary>
        /// <param name="boarditems"></param>
        /// <returns></returns>
        [HttpPost]
        public ReturnValue SaveBoardReport(BoardReportItem boarditems)
        {
            ReturnValue rv = new ReturnValue();
            try
            {
                IBoardService boardService = ServiceFactory.getService<IBoardService>();
                // The posted BoardReportItem is handed to SaveBoardReports as it arrives.
                // Validation and persistence are left to the service.
                boardService.SaveBoardReports(boarditems);
                rv.type = "1";
                rv.message = "保存成功！";
                return rv;
            }
            catch (Exception e)
            {
                rv.type = "3";
                rv.errorcode = 1;
                rv.message = "保存失败：" + e.Message;
                return rv;
            }
        }


        /// <summary>
        /// 授权报表
        /// </summary>
        /// <param name="boardauths"></param>
        /// <returns></returns>
        [HttpPost]
        public ReturnValue SaveBoardAuth(IList<BoardAuth> boardauths)
        {
            ReturnValue rv = new ReturnValue();
            try
            {
                IBoardService boardService = ServiceFactory.getService<IBoardService>();
                // Authorizations are saved as a whole list of BoardAuth in one service call. If
                // the call throws, the client gets a single failure message for the whole batch.
                boardService.SaveBoardAuth(boardauths);
                rv.type = "1";
                rv.message = "保存成功！";
                return rv;
            }
            catch (Exception e)
            {
                rv.type = "3";
                rv.errorcode = 1;
                rv.message = "保存失败：" + e.Message;
                return rv;
            }
        }


        /// <summary>
        /// 更新授权报表
        /// </summary>
        /// <param name="boardauths"></param>
        /// <returns></returns>
        [HttpPost]
        public ReturnValue UpdateBoardAuth(IList<BoardAuthInfo> boardauths)
        {
            ReturnValue rv = new ReturnValue();
            try
            {
                IBoardService boardService = ServiceFactory.getService<IBoardService>();
                // Updates take BoardAuthInfo items rather than the BoardAuth items used for
                // saving, and they also go to the service in one call.
                boardService.UpdateBoardAuth(boardauths);
                rv.type = "1";
                rv.message = "保存成功！";
                return rv;
            }
            catch (Exception e)
            {
                rv.type = "3";
                rv.errorcode = 1;
                rv.message = "保存失败：" + e.Message;
                return rv;
            }
        }

        /// <summary>
        /// 获得看板分组信息（看板大屏）。
        /// </summary>
        /// <param name="userId">用户id</param>
        /// <param name="accNum">账套号</param>
        /// <returns></returns>
        [HttpGet]
        public ReturnValue GetBoardsByUserId(string userId,string accNum)
        {
            ReturnValue rv = new ReturnValue();
            IBoardService boardService = ServiceFactory.getService<IBoardService>();
            // Both the user id and the account-set number are passed through unvalidated, and with
            // no catch around the call.
            IList<BoardInfo> boards = boardService.GetBoardsByUserId(userId, accNum);
            rv.type = "1";
            rv.resultdata = boards;
            return rv;
        }



        /// <summary>
        /// 获得停留时间
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ReturnValue GetStayTime()
        {
            ReturnValue rv = new ReturnValue();
            try
            {
                IBoardService boardService = ServiceFactory.getService<IBoardService>();
                // The service gives the stay-time options as a list of integers, which is returned
                // unchanged.
                IList<int> staytimelist = boardService.GetStayTimeList();

                rv.type = "1";
                rv.resultdata = staytimelist;
                return rv;
            }
            catch (Exception e)
            {
                rv.type = "3";
                rv.errorcode = 1;
                rv.message = "获取数据失败：" + e.Message;
                return rv;
            }
        }

        /// <summary>
        /// 获得背景颜色
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ReturnValue GetBackGroundColor()
        {
            ReturnValue rv = new ReturnValue();
            try
            {
                IBoardService boardService = ServiceFactory.getService<IBoardService>();
                // The colour options come back as a string-to-string dictionary, which is returned
                // unchanged in `resultdata`.
                IDictionary<string, string> backgroundcolor = boardService.GetBackGroundColor();

                rv.type = "1";
                rv.resultdata = backgroundcolor;
                return rv;
            }
            catch (Exception e)
            {
                rv.type = "3";
                rv.errorcode = 1;
                rv.message = "获取数据失败：" + e.Message;
                return rv;
            }
        }

        /// <summary>
        /// 获得字体大小
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ReturnValue GetFontSize()
        {
            ReturnValue rv = new ReturnValue();
            try
            {
                IBoardService boardService = ServiceFactory.getService<IBoardService>();
                // Same pattern as the background colours: a string-to-string dictionary of
                // font-size options, returned unchanged.
                IDictionary<string, string> fontsize = boardService.GetFontSize();

                rv.type = "1";
                rv.resultdata = fontsize;
                return rv;
            }
            catch (Exception e)
            {
                rv.type = "3";
                rv.errorcode = 1;
                rv.message = "获取数据失败：" + e.Message;
                return rv;
            }
        }


        /// <summary>
        /// 获得行高
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ReturnValue GetLineHigh()
        {
            ReturnValue rv = new ReturnValue();
            try
            {
                IBoardService boardService = ServiceFactory.getService<IBoardService>();
                // Line-height options, again a string-to-string dictionary returned unchanged.
                IDictionary<string, string> linehigh = boardService.GetLineHigh();

                rv.type = "1";
                rv.resultdata = linehigh;
                return rv;
            }
            catch (Exception e)
            {
                rv.type = "3";
                rv.errorcode = 1;
                rv.message = "获取数据失败：" + e.Message;
                return rv;
            }
        }



        /// <summary>
        /// Returns the BoardUser list that the service gives for one board id. The id is passed as
        /// a string without parsing, unlike GetAuthUsersByBoardId below.
        /// </summary>
        [HttpGet]
        public ReturnValue GetBoardUsersByBoardId(string boardId)
        {
            ReturnValue rv = new ReturnValue();
            try
            {
                IBoardService boardService = ServiceFactory.getService<IBoardService>();
                IList<BoardUser> users = boardService.GetBoardUsersByBoardId(boardId);
                rv.type = "1";
                rv.resultdata = users;
                return rv;
            }
            catch (Exception e)
            {
                rv.type = "3";
                rv.errorcode = 1;
                rv.message = "获取数据失败：" + e.Message;
                return rv;
            }
        }
        /// <summary>
        /// 根据看板id获得授权人员列表
        /// </summary>
        /// <param name="boardId"></param>
        /// <returns></returns>
        [HttpGet]
        public ReturnValue GetAuthUsersByBoardId(string boardId)
        {
            ReturnValue rv = new ReturnValue();
            try
            {
                int idBoard;
                // The id is parsed before the service call, so "12" continues as 12. An empty,
                // null or non-numeric value returns a `type` "3" error at once, and the service is
                // never reached.
                if (!int.TryParse(boardId, out idBoard))
                {
                    rv.type = "3";
                    rv.errorcode = 1;
                    rv.message = "获取数据失败：看板id无效";
                    return rv;
                }
                IBoardService boardService = ServiceFactory.getService<IBoardService>();
                // The filter text is built from the parsed integer, not from the raw argument, so
                // it contains only its decimal form. For example, "12" gives " idboard = 12".
                IList<BoardAuth> users = boardService.GetBoardAuth(" idboard = " + idBoard);
                rv.type = "1";
                rv.resultdata = users;
                return rv;
            }
            catch (Exception e)
            {
                rv.type = "3";
                rv.errorcode = 1;
                rv.message = "获取数据失败：" + e.Message;
                return rv;
            }
        }

        /// <summary>
        /// 根据看板id删除看板
        /// </summary>
        /// <param name="boardId"></param>
        /// <returns></returns>
        [HttpGet]
        public ReturnValue DelBoardById(string boardId)
        {
            ReturnValue rv = new ReturnValue();
            try
            {
                IBoardService boardService = ServiceFactory.getService<IBoardService>();
                // Deletion forwards the raw string id. A missing or bad id shows up only if
                // DelBoard throws, and the client then sees the "删除失败" prefix.
                boardService.DelBoard(boardId);
                rv.type = "1";
                rv.message = "删除成功！";
                return rv;
            }
            catch (Exception e)
            {
                rv.type = "3";
                rv.errorcode = 1;
                rv.message = "删除失败：" + e.Message;
                return rv;
            }
        }



        /// <summary>
        /// 获得小屏幕的位置（大屏显示页）
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ReturnValue GetAllBoardScreen()
        {
            ReturnValue rv = new ReturnValue();
            try
            {
                IBoardService boardService = ServiceFactory.getService<IBoardService>();
                // Returns the stored screen positions as BoardScreen items, without changing them.
                IList<BoardScreen> boardScreen = boardService.GetAllBoardScreen();
                rv.type = "1";
                rv.resultdata = boardScreen;
                return rv;
            }
            catch (Exception e)
            {
                rv.type = "3";
                rv.errorcode = 1;
                rv.message = "获取数据失败：" + e.Message;
                return rv;
            }
        }
        /// <summary>
        /// 保存看板位置信息
        /// </summary>
        /// <param name="screenLocations"></param>
        /// <returns></returns>
        [HttpPost]
        public ReturnValue SaveBoardScreen(IList<ScreenLocation> screenLocations)
        {
            ReturnValue rv = new ReturnValue();
            try
            {
                IBoardService boardService = ServiceFactory.getService<IBoardService>();
                // The whole list of locations is saved in one service call, and the client gets
                // one success or failure message for the batch.
                boardService.SaveScreenLocation(screenLocations);
                rv.type = "1";
                rv.message = "保存成功！";
                return rv;
            }
            catch (Exception e)
            {
                rv.type = "3";
                rv.errorcode = 1;
                rv.message = "保存失败：" + e.Message;
                return rv;
            }
        }

        /// <summary>
        /// 刷新看板状态
        /// </summary>
        /// <param name="screenname"></param>
        /// <returns></returns>
        [HttpPost]
        public ReturnValue RefreshBoardStatus(string screenname)
        {
            ReturnValue rv = new ReturnValue();
            try
            {
                IBoardService boardService = ServiceFactory.getService<IBoardService>();
                // This action reports success with the same "保存成功" text that the save actions use,
                // and failures with the "保存失败" prefix.
                boardService.RefreshBoardStatus(screenname);
                rv.type = "1";
                rv.message = "保存成功！";
                return rv;
            }
            catch (Exception e)
            {
                rv.type = "3";
                rv.errorcode = 1;
                rv.message = "保存失败：" + e.Message;
                return rv;
            }
        }


        /// <summary>
        /// 删除看板位置
        /// </summary>
        /// <param name="screenIds"></param>
        /// <returns></returns>
        [HttpPost]
        public ReturnValue DeleteBoardScreen(List<int> screenIds)
        {
            ReturnValue rv = new ReturnValue();
            try
            {
                IBoardService boardService = ServiceFactory.getService<IBoardService>();
                // The ids are forwarded as one list, so the client gets a single result for the
                // whole deletion.
                boardService.DeleteBoardScreen(screenIds);
                rv.type = "1";
                rv.message = "删除成功！";
                return rv;
            }
            catch (Exception e)
            {
                rv.type = "3";
                rv.errorcode = 1;
                rv.message = "删除失败：" + e.Message;
                return rv;
            }
        }

        /// <summary>
        /// 获得大屏字体大小
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ReturnValue GetFontSizeByScreenName(string screenname)
        {
            ReturnValue rv = new ReturnValue();
            try
            {
                IBoardService boardService = ServiceFactory.getService<IBoardService>();
                rv.type = "1";
                // The single string from the service is wrapped in a one-entry dictionary under
                // "fontsize", so clients read it by key in the same way as the dictionary results
                // of GetFontSize.
                rv.resultdata = new Dictionary<string, string> { { "fontsize", boardService.GetFontSizeByScreenName(screenname) } };
                return rv;
            }
            catch (Exception e)
            {
                rv.type = "3";
                rv.errorcode = 1;
                rv.message = "获取数据失败：" + e.Message;
                return rv;
            }
        }
        /// <summary>
        /// 获得大屏行高
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ReturnValue GetLineHighByScreenName(string screenname)
        {
            ReturnValue rv = new ReturnValue();
            try
            {
                IBoardService boardService = ServiceFactory.getService<IBoardService>();
                rv.type = "1";
                // Same wrapping as the font size, under the key "linehigh", for the line height of
                // the named screen.
                rv.resultdata = new Dictionary<string, string> { { "linehigh", boardService.GetLineHighByScreenName(screenname) } };
                return rv;
            }
            catch (Exception e)
            {
                rv.type = "3";
                rv.errorcode = 1;
                rv.message = "获取数据失败：" + e.Message;
                return rv;
            }
        }



        /// <summary>
        /// Instance logger from LogManager, with "boardapi.log" as the log name and
        /// "BoardController" as the category.
        /// </summary>
        private ILog log = LogManager.GetLogger("boardapi.log", "BoardController");


    }


}
