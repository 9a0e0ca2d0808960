using System.Web.Http;

namespace DorvoMex
{
    public static class WebApiConfig
    {
        /// <summary>
        /// The controller routes itself with [Route("api/PreparationApi/{action}")]; bearer
        /// tokens sign the requests in.
        /// </summary>
        public static void Register(HttpConfiguration config)
        {
            config.MapHttpAttributeRoutes();
            config.MessageHandlers.Add(new BearerTokenHandler());
        }
    }
}
