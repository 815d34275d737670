using System;

namespace Ufida.T.EAP.WebController
{
    public class HtmlFileRender
    {
    }

    public static class AjaxEnumService
    {
    }

    public static class AjaxHelper
    {
    }
}
