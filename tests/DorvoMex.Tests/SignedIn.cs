using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using Xunit;

namespace DorvoMex.Tests
{
    public static class SignedIn
    {
        /// <summary>The action's JSON answer, signed in as email with the token BearerTokenHandler gives; the answer must be OK.</summary>
        public static T postAs<T>(this BehindTheGates gates, string email, string action, object body = null)
        {
            HttpClient c = gates.client(false);
            c.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", BearerTokenHandler.createToken(gates.Config, email));
            HttpResponseMessage r = gates.post(c, action, body);
            Assert.Equal(HttpStatusCode.OK, r.StatusCode);
            return JsonConvert.DeserializeObject<T>(r.Content.ReadAsStringAsync().Result);
        }
    }
}
