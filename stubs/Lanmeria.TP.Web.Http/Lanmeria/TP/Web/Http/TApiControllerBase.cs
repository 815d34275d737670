// Stand-in for Lanmeria.TP.Web.Http: the base of the web app's Web API controllers.
using System.Web.Http;

namespace Lanmeria.TP.Web.Http
{
    public abstract class TApiControllerBase : ApiController
    {
    }
}
