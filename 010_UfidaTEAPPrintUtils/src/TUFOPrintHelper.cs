/*
 * Detects a T+Browser client by case-insensitive user-agent match; a null agent returns false.
 */
using System;
using System.Web;

namespace Ufida.T.EAP.Print.Utils
{
	public class TUFOPrintHelper
	{
		public static bool IsTplusBrowser()
		{
			string userAgent = HttpContext.Current.Request.UserAgent;
			return userAgent != null && userAgent.ToLower().Contains("T+Browser".ToLower());
		}
	}
}
