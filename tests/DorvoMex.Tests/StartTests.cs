/*
 * Checks the application start. Web API registration must initialize on a new HttpConfiguration,
 * and the shipped settings must load from the site folder with a local media URL, a rooted
 * application folder and an existing media folder. A folder with no settings file gives null.
 */
using System.IO;
using System.Linq;
using System.Web.Http;
using DorvoMex;
using QuaviZo.sources;
using Xunit;

namespace DorvoMex.Tests
{
    public class StartTests
    {
        /// <summary>The site's root folder: src/DorvoMex, with Global.asax, Web.config and App_Data.</summary>
        public static string SiteRoot()
        {
            // Walks up from the test's base directory until a folder holds BackEnd.sln.
            string d = System.AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(d, "BackEnd.sln"))) d = Path.GetDirectoryName(d);
            return Path.Combine(d, "src", "DorvoMex");
        }

        [Fact]
        public void ApplicationStartRegistersWebApiAndLoadsTheShippedSettings()
        {
            HttpConfiguration config = new HttpConfiguration();
            WebApiConfig.Register(config);
            // EnsureInitialized runs Web API's initializer, so a registration error fails the test
            // here.
            config.EnsureInitialized();

            configuration c = WebApiApplication.loadConfiguration(SiteRoot());
            Assert.NotNull(c);
            Assert.StartsWith("http://127.0.0.1", c.mediasURL);
            Assert.True(Path.IsPathRooted(c.applicationDir));
            Assert.True(Directory.Exists(c.mediasDir));
        }

        [Fact]
        public void AMissingSettingsFileGivesNoConfiguration()
        {
            // The temp folder holds no settings file, so the answer is null rather than an
            // exception.
            Assert.Null(WebApiApplication.loadConfiguration(Path.GetTempPath()));
        }
    }
}
