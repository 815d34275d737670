/*
 * Static helpers for the message-center pages. The first decides whether the logged-in user may
 * edit update receivers: account managers pass, and other users need the Edit right on one of four
 * function codes. The second converts the chosen receivers into the address collections, keyed by
 * channel, that the send call takes. The third marks the current HTTP response as not cacheable.
 */
using System;
using System.Collections.Generic;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.Aop;
using Ufida.T.SM.MessageCenter.DTO;
using Ufida.T.SM.MessageCenter.Interface;
using Ufida.T.EAP.MessageCenter.DTO;
using Ufida.T.EAP.Privilege.Interface;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.SM.AccountInfo.DTO;
using Ufida.T.SM.AccountOption.Interface;
using Ufida.T.SM.AccountInfo.Interface;
using Ufida.T.UIP.SM.MessageCenter;
using System.Collections;
using Ufida.T.EAP.Logging;


namespace Ufida.T.SM.UIP
{
	public class MessageCenterHelper
	{
		internal static ILog log = LogManager.GetLogger("MessageCenterHelper");

		/// <summary>
		/// Throws SessionException when no user is logged in, before any service is asked.
		/// </summary>
		public static bool IsHasUpdatesReceiversAuth()
		{
			bool isTrue = false;
			IUser user = TPContext.Current.User;
			if (!user.IsLogin)
				throw new SessionException();
			IUserService userService = ServiceFactory.getService<IUserService>();
			// Account managers skip the per-function checks entirely.
			if (userService.IsAccountManager(user.UserID))
				return true;
			IHoldFunctionAuthService hServ = ServiceFactory.getService<IHoldFunctionAuthService>();
			#region 组织机构
			// The four codes are checked in turn for the "Edit" right, and the first granted one
			// returns true. False is returned only when all four are denied.
			isTrue = hServ.IsHasAuth(user.UserID, "SYS2501", "Edit");
			if (isTrue)
				return isTrue;
			#endregion
			#region 机构人员
			isTrue = hServ.IsHasAuth(user.UserID, "SYS2510", "Edit");
			if (isTrue)
				return isTrue;
			#endregion
			#region 组织岗位
			isTrue = hServ.IsHasAuth(user.UserID, "SYS2515", "Edit");
			if (isTrue)
				return isTrue;
			#endregion
			#region 组织用户
			isTrue = hServ.IsHasAuth(user.UserID, "SYS2520", "Edit");
			return isTrue;
			#endregion
		}

		/// <summary>
		/// 接收对象转换成发送接口使用的类型
		/// </summary>
		/// <param name="receivers">用户选择的收件人</param>
		/// <returns>Dictionary对象</returns>
		public static Dictionary<String, MessageAddressCollection> GetReceivers(IList<MessageReceiversDTO> receivers)
		{
			// An empty list returns null rather than an empty dictionary, so callers must check
			// for null before looking up a channel.
			if (receivers.Count > 0)
			{
				MessageAddressCollection smsTos = new MessageAddressCollection();

				MessageAddressCollection mailTos = new MessageAddressCollection();

				MessageAddressCollection imTos = new MessageAddressCollection();

				// Each receiver adds exactly one address to every collection. The i-th entry of
				// the SMS, mail and internal collections therefore belongs to the same receiver.
				// With 3 receivers, each collection holds 3 entries.
				foreach (MessageReceiversDTO receiver in receivers)
				{
					MessageAddress t1 = new MessageAddress();
					t1.Address = receiver.Phone;
					smsTos.Add(t1);

					MessageAddress t2 = new MessageAddress();
					t2.Address = receiver.Email;
					t2.DisplayName = receiver.PersonName;
					t2.UserId = receiver.IduserDTO.ToString();//此会员ID作为发送邮件时提取用户配置的电子签章
					mailTos.Add(t2);

					// Internal messages are addressed by user id alone; no phone or email is set
					// on this entry.
					MessageAddress t3 = new MessageAddress();
					t3.UserId = receiver.IduserDTO.ToString();
					imTos.Add(t3);
				}
				// The dictionary always holds exactly these three keys, each with a collection the
				// length of receivers.
				Dictionary<String, MessageAddressCollection> dictionary = new Dictionary<String, MessageAddressCollection>();
				dictionary.Add("SMSTos", smsTos);
				dictionary.Add("MailTos", mailTos);
				dictionary.Add("InternalMessageTos", imTos);
				return dictionary;

			}
			else
			{
				return null;
			}

		}

		public static void SetNoCachePage()
		{
			try
			{
				// The legacy response properties and the HttpCachePolicy are both set, so that
				// both old and new cache headers tell the browser not to reuse the page.
				System.Web.HttpContext.Current.Response.Buffer = true;
				// An expiry one second in the past means any copy the browser holds is already
				// stale.
				System.Web.HttpContext.Current.Response.ExpiresAbsolute = DateTime.Now.AddSeconds(-1);
				System.Web.HttpContext.Current.Response.Expires = 0;
				System.Web.HttpContext.Current.Response.CacheControl = "no-cache";
				System.Web.HttpContext.Current.Response.AddHeader("Pragma", "No-Cache");
				// Any failure here, such as no current HttpContext or headers already sent, is
				// swallowed, and the response keeps whatever caching it had.
				System.Web.HttpContext.Current.Response.Cache.SetCacheability(System.Web.HttpCacheability.NoCache);
				System.Web.HttpContext.Current.Response.Cache.SetExpires(DateTime.Now.AddSeconds(-1));
			}
			catch { }
		}
	}
}
