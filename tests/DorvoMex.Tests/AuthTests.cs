/*
 * Tests sign-in and token checks on the in-process Web API through the shared BehindTheGates
 * fixture. A right password, sent in the query or in the JSON body, yields a bearer token whose
 * e-mail claim is the seeded user's and with which getFeastOfTheDay answers OK. A wrong password,
 * a missing token or a token signed with another key gives 401, and posting to extractZip gives
 * 404 and creates nothing. Every request goes through gates.post, which first sets
 * HttpContext.Current on the calling thread.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using DorvoMex.Models;
using Newtonsoft.Json;
using QuaviZo.sources;
using Xunit;

namespace DorvoMex.Tests
{
    [Collection("Behind the gates")]
    public class AuthTests
    {
        private readonly BehindTheGates gates;
        private readonly HttpClient client;

        public AuthTests(BehindTheGates gates)
        {
            this.gates = gates;
            // client(false) sends no Authorization header, so requests on this shared client are
            // unauthenticated.
            client = gates.client(false);
        }

        private HttpResponseMessage loginS(string password)
        {
            return gates.post(client, "LoginS?username=" + Uri.EscapeDataString(BehindTheGates.Email) + "&password=" + Uri.EscapeDataString(password));
        }

        private HttpResponseMessage feastOfTheDay(string token)
        {
            // A fresh client per call keeps the token header off the shared client; with a null
            // token it stays without one.
            HttpClient c = gates.client(false);
            if (token != null) c.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
            return gates.post(c, "getFeastOfTheDay");
        }

        [Fact]
        public void TheRightPasswordGivesATokenWithWhichAnAuthorizedActionRuns()
        {
            HttpResponseMessage r = loginS(BehindTheGates.Password);
            Assert.Equal(HttpStatusCode.OK, r.StatusCode);
            string token = JsonConvert.DeserializeObject<webApiToken>(r.Content.ReadAsStringAsync().Result).Token;
            Assert.False(string.IsNullOrEmpty(token));
            Assert.Equal(BehindTheGates.Email, BearerTokenHandler.validateToken(gates.Config, token).FindFirst(System.Security.Claims.ClaimTypes.Email).Value);

            Assert.Equal(HttpStatusCode.OK, feastOfTheDay(token).StatusCode);

            // As getFacebookDatas signs in: the e-mail and password in the body, none in the address.
            r = gates.post(client, "LoginS", new { command1 = BehindTheGates.Email, command2 = BehindTheGates.Password });
            Assert.Equal(HttpStatusCode.OK, r.StatusCode);
            Assert.Equal(HttpStatusCode.OK, feastOfTheDay(JsonConvert.DeserializeObject<webApiToken>(r.Content.ReadAsStringAsync().Result).Token).StatusCode);
        }

        [Fact]
        public void AWrongPasswordAndABadOrMissingTokenAreRefused()
        {
            Assert.Equal(HttpStatusCode.Unauthorized, loginS("wrong").StatusCode);
            Assert.Equal(HttpStatusCode.Unauthorized, feastOfTheDay(null).StatusCode);

            // Round-tripping through JSON gives a separate copy, so changing secretKey leaves
            // gates.Config untouched, which setContext puts in Application for the server.
            configuration other = JsonConvert.DeserializeObject<configuration>(JsonConvert.SerializeObject(gates.Config));
            other.secretKey = "another-signing-key-of-at-least-32-bytes!";
            // The e-mail is right but the signing key differs, so the token must still be refused.
            Assert.Equal(HttpStatusCode.Unauthorized, feastOfTheDay(BearerTokenHandler.createToken(other, BehindTheGates.Email)).StatusCode);
        }

        [Fact]
        public void TheControllersPublicHelpersAreNoActions()
        {
            // A unique temp path, so the folder can exist afterwards only if extractZip actually
            // ran.
            string dest = Path.Combine(Path.GetTempPath(), "nonaction-" + Guid.NewGuid().ToString("N"));
            Assert.Equal(HttpStatusCode.NotFound, gates.post(client, "extractZip?source=x.zip&dest=" + Uri.EscapeDataString(dest)).StatusCode);
            Assert.False(Directory.Exists(dest));
        }
    }
}
