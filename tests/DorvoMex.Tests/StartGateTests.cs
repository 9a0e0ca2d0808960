using System.Net.Http;
using System.Reflection;
using DorvoMex.Controllers;
using DorvoMex.Models;
using QuaviZo.Helper;
using QuaviZo.sources;
using Xunit;

namespace DorvoMex.Tests
{
    [Collection("Behind the gates")]
    public class StartGateTests
    {
        private readonly BehindTheGates gates;

        public StartGateTests(BehindTheGates gates)
        {
            this.gates = gates;
        }

        /// <summary>
        /// getViewBag(true) on a controller set up as Web API sets it up: a request whose
        /// principal is the one BearerTokenHandler gives for email (none when email is null).
        /// </summary>
        private myViewBag viewBag(string email)
        {
            gates.setContext();
            PreparationApiController c = new PreparationApiController();
            c.Request = new HttpRequestMessage();
            if (email != null) c.RequestContext.Principal = BearerTokenHandler.validateToken(gates.Config, BearerTokenHandler.createToken(gates.Config, email));
            return (myViewBag)typeof(PreparationApiController).GetMethod("getViewBag", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(c, new object[] { true });
        }

        /// <summary>
        /// Behind the gates, the view bag's new helper takes the started database, and through it
        /// the signed-in user, written by the project's own insert, with its rights and packed
        /// fields; the directories come from the settings. Nobody signed in gives no user.
        /// </summary>
        [Fact]
        public void TheViewBagHoldsTheStartedDatabaseTheSignedInUserAndTheSettings()
        {
            TVTUser u = new TVTUser { Name = "viewbag", email = "viewbag@example.com", rightString = "41:1", webAccessRights = 5 };
            u.faitArgument();
            singletonForTVT.Instance.TVT.tvtEVW.TVTUserAddSQL(u, 1);

            myViewBag v = viewBag(u.email);
            Assert.Same(singletonForTVT.Instance.TVT, v.myTVTHelper.TVT);
            Assert.Equal(u.email, v.userEmail);
            Assert.Equal(u.Compteur, v.tvtUser.Compteur);
            Assert.Equal(1, v.tvtUser.R.rights[41]);
            Assert.Equal(5, v.tvtUser.webAccessRights);
            Assert.Equal(gates.Config.mediasDir, v.MediasDir);
            Assert.Equal(gates.Config.mediasURL, v.MediasURL);
            Assert.Equal(gates.Config.TVToolsDir, v.BraraLinDir);

            myViewBag anonymous = viewBag(null);
            Assert.Equal("", anonymous.userEmail);
            Assert.Null(anonymous.tvtUser);
        }

        /// <summary>
        /// A start that has not passed the gates (init false) stops at the Chilkat unlock, whose
        /// code is a placeholder: success false, the error names it, no database is handed out and
        /// getViewBag answers null. The process-wide state is put back under its lock.
        /// </summary>
        [Fact]
        public void TheStartRefusesAtTheClosedGatesAndGivesNoViewBag()
        {
            singletonForTVT s = singletonForTVT.Instance;
            masterTVTClass tvt = s.TVT;
            lock (singletonForTVT._syncLock)
            {
                s.init = false;
                try
                {
                    string errors = "";
                    bool success = true;
                    helper h = new helper(gates.Config.applicationDir, gates.Config.TVToolsDir, "tests", ref errors, ref success);
                    Assert.False(success);
                    Assert.StartsWith("chilkat error=", errors);
                    Assert.Null(h.TVT);
                    Assert.Null(viewBag(BehindTheGates.Email));
                }
                finally
                {
                    s.TVT = tvt;
                    s.init = true;
                }
            }
        }
    }
}
