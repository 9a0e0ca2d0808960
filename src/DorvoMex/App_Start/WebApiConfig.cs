using System.Web.Http;

namespace DorvoMex
{
    public static class WebApiConfig
    {
        /// <summary>
        /// The controller routes itself with [Route("api/PreparationApi/{action}")].
        /// </summary>
        public static void Register(HttpConfiguration config)
        {
            config.MapHttpAttributeRoutes();
        }
    }
}
