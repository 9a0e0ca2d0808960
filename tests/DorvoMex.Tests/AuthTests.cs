using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Sockets;
using System.Threading;
using System.Web;
using System.Web.Http;
using DorvoMex;
using DorvoMex.Models;
using Newtonsoft.Json;
using QuaviZo.Helper;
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
            HttpConfiguration config = new HttpConfiguration();
            WebApiConfig.Register(config);
            client = new HttpClient(new HttpServer(config)) { BaseAddress = new Uri("http://127.0.0.1/api/PreparationApi/") };
        }

        private HttpResponseMessage loginS(string password)
        {
            gates.setContext();
            return client.PostAsync("LoginS?username=" + Uri.EscapeDataString(BehindTheGates.Email) + "&password=" + Uri.EscapeDataString(password), null).Result;
        }

        private HttpResponseMessage feastOfTheDay(string token)
        {
            gates.setContext();
            HttpRequestMessage m = new HttpRequestMessage(HttpMethod.Post, "getFeastOfTheDay");
            if (token != null) m.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
            return client.SendAsync(m).Result;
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
        }

        [Fact]
        public void AWrongPasswordAndABadOrMissingTokenAreRefused()
        {
            Assert.Equal(HttpStatusCode.Unauthorized, loginS("wrong").StatusCode);
            Assert.Equal(HttpStatusCode.Unauthorized, feastOfTheDay(null).StatusCode);

            configuration other = JsonConvert.DeserializeObject<configuration>(JsonConvert.SerializeObject(gates.Config));
            other.secretKey = "another-signing-key-of-at-least-32-bytes!";
            Assert.Equal(HttpStatusCode.Unauthorized, feastOfTheDay(BearerTokenHandler.createToken(other, BehindTheGates.Email)).StatusCode);
        }
    }
}
