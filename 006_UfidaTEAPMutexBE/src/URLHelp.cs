namespace Ufida.T.EAP.Mutex.BE
{
	using System.Collections.Specialized;
	using System.Web;

	public class URLHelp
	{
		/// <summary>
		/// 通过URL获取任务id
		/// </summary>
		/// <param name="url">URL（通过系统框架\Tool\GetURL工具获取URL）</param>
		/// <returns>任务id</returns>
		/// <remarks>
		/// 如果没有任务id，返回string.Empty；
		/// 如果URL异常，返回""
		/// </remarks>
		public static string GetTaskIDByUrl(string url)
		{
			// Concatenating with string.Empty turns a null url into "", so null and empty both
			// return here without a null check.
			if (url + string.Empty == string.Empty)
			{
				return string.Empty;
			}

			if (url.LastIndexOf('?') == -1)
			{
				return "";
			}

			// Only the text after the last '?' is parsed; ParseQueryString drops a leading '?', so
			// "a.aspx?taskid=7" yields taskid "7".
			NameValueCollection nvc = HttpUtility.ParseQueryString(url.Substring(url.LastIndexOf('?')));
			if (nvc != null && !string.IsNullOrEmpty(nvc["taskid"]) == true)
			{
				string strTaskID = nvc["taskid"];

				//为了解决修改快照时报错
				if (strTaskID.IndexOf('#') != -1)
				{
					// Cuts at the first '#', so "12#a#b" becomes "12"; the whole fragment is
					// removed.
					strTaskID = strTaskID.Substring(0, strTaskID.IndexOf('#'));
				}

				return strTaskID;
			}

			return "";
		}
	}
}
