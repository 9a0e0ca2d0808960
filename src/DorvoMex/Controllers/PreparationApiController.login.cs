using System.Web;
using System.Web.Http;
using DorvoMex.Models;
using QuaviZo.sources;

namespace DorvoMex.Controllers
{
    public partial class PreparationApiController : ApiController
    {
        /// <summary>
        /// Sign-in: the user found by e-mail whose password matches its hash gets a bearer token
        /// ({"Token": ...}); anybody else gets 401. Needs the helper like every action. The e-mail
        /// and password come in the query, or in the body as command1 and command2.
        /// </summary>
        [HttpPost]
        [AllowAnonymous]
        public IHttpActionResult LoginS([FromBody] TVTAwesomiumParams credentials, string username = null, string password = null)
        {
            if (username == null && password == null && credentials != null)
            {
                username = credentials.command1;
                password = credentials.command2;
            }
            myViewBag v = getViewBag(false);
            if (v == null || username == null || password == null) return Unauthorized();
            TVTUser u = v.myTVTHelper.TVT.tvtEVW.getTELREVEXUserSQL(username, 0, 0);
            if (u == null || !v.myTVTHelper.verifieHash(password, u.Password ?? ""))
            {
                AjouteDebug("LoginS refused for " + username);
                return Unauthorized();
            }
            configuration c = HttpContext.Current.Application["Configuration"] as configuration;
            return Ok(new webApiToken { Token = BearerTokenHandler.createToken(c, u.email) });
        }
    }
}
