using System;
using System.IdentityModel.Tokens.Jwt;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Claims;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Web.Http;
using Microsoft.IdentityModel.Tokens;
using QuaviZo.sources;

namespace DorvoMex
{
    /// <summary>
    /// Sign-in by bearer token: the JWTs that PreparationApi/LoginS gives (the user's e-mail as a
    /// claim, HMAC-SHA256 with the settings' secretKey, their issuer and audience). A valid token
    /// makes its claims the request's principal; without one the request stays anonymous and
    /// [Authorize] actions answer 401.
    /// </summary>
    public class BearerTokenHandler : DelegatingHandler
    {
        public static string createToken(configuration c, string email)
        {
            JwtSecurityToken token = new JwtSecurityToken(c.issuer, c.audience, new[] { new Claim(ClaimTypes.Email, email) },
                DateTime.UtcNow, DateTime.UtcNow.AddDays(1), new SigningCredentials(signingKey(c), SecurityAlgorithms.HmacSha256));
            return new JwtSecurityTokenHandler().WriteToken(token);
        }

        /// <summary>The token's principal, or null when it is not one of ours or has expired.</summary>
        public static ClaimsPrincipal validateToken(configuration c, string token)
        {
            TokenValidationParameters p = new TokenValidationParameters
            {
                ValidIssuer = c.issuer,
                ValidAudience = c.audience,
                IssuerSigningKey = signingKey(c)
            };
            try
            {
                SecurityToken validated;
                return new JwtSecurityTokenHandler().ValidateToken(token, p, out validated);
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static SymmetricSecurityKey signingKey(configuration c)
        {
            return new SymmetricSecurityKey(Encoding.UTF8.GetBytes(c.secretKey));
        }

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            AuthenticationHeaderValue a = request.Headers.Authorization;
            configuration c = HttpContext.Current == null ? null : HttpContext.Current.Application["Configuration"] as configuration;
            if (a != null && a.Scheme == "Bearer" && a.Parameter != null && c != null)
            {
                ClaimsPrincipal p = validateToken(c, a.Parameter);
                if (p != null)
                {
                    Thread.CurrentPrincipal = p;
                    if (HttpContext.Current != null) HttpContext.Current.User = p;
                    request.GetRequestContext().Principal = p;
                }
            }
            return base.SendAsync(request, cancellationToken);
        }
    }
}
