using System.IO;
using System.Web;
using System.Web.Http;
using QuaviZo.sources;

namespace DorvoMex
{
    /// <summary>
    /// The start: registers Web API and puts the settings of App_Data\configuration.xml into
    /// Application["Configuration"], where the controller reads them.
    /// </summary>
    public class WebApiApplication : HttpApplication
    {
        protected void Application_Start()
        {
            GlobalConfiguration.Configure(WebApiConfig.Register);
            Application["Configuration"] = loadConfiguration(HttpRuntime.AppDomainAppPath);
        }

        /// <summary>
        /// Loads the settings shipped with the site; directories written relative to the site's
        /// root are made absolute. Null (and nothing in Application) when the file can't be read.
        /// </summary>
        public static configuration loadConfiguration(string appRoot)
        {
            configuration c = new configuration().load(Path.Combine(appRoot, "App_Data", "configuration.xml"));
            if (c != null)
            {
                c.mediasDir = Path.Combine(appRoot, c.mediasDir);
                c.uploadMedias = Path.Combine(appRoot, c.uploadMedias);
                c.tvslideDir = Path.Combine(appRoot, c.tvslideDir);
                c.TVToolsDir = Path.Combine(appRoot, c.TVToolsDir);
                c.applicationDir = Path.Combine(appRoot, c.applicationDir);
            }
            return c;
        }
    }
}
