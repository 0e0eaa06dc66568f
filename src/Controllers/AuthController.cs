/*
 * Issues and renews signed JWT bearer tokens for corporate users. CorporateAuthenticate is open to
 * anonymous callers. It asks the auth repository to check the credentials and, on success, returns
 * an access token, a refresh token and some profile fields. Refresh accepts only a request whose
 * already validated token carries TokenType "Refresh". It reloads the user by the token's UserID
 * and issues a new pair. Both paths sign through GenerateToken with AppSettings.Secret, the same
 * secret Startup uses to validate incoming tokens, so the two must stay in step.
 */
using System;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Security.Claims;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Options;
using Microsoft.IdentityModel.Tokens;
using Jalrono.Common.Helper;
using Jalrono.Common.Logging;
using Jalrono.Data.Interfaces;
using Jalrono.Entities;

namespace Jalrono.CorporateAPI.Controllers
{
    public class AuthController : BaseController
    {
        /// <summary>
        /// All four dependencies come from dependency injection: both repositories are registered
        /// as scoped in Startup, and AppSettings is bound from the "AppSettings" configuration
        /// section.
        /// </summary>
        private readonly IUserRepository _userRepository;
        private readonly IAuthRepository _authRepository;
        private readonly AppSettings _appSettings;
        private readonly IConfiguration _configuration;

        public AuthController(IUserRepository userRepository, IAuthRepository authRepository, IOptions<AppSettings> appSettings, IConfiguration configuration)
        {
            _authRepository = authRepository;
            _userRepository = userRepository;
            _appSettings = appSettings.Value;
            _configuration = configuration;
        }

        /// <summary>
        /// Combined with BaseController's route prefix this becomes api/Auth/corporateauthenticate,
        /// and AllowAnonymous lets it run without a bearer token.
        /// </summary>
        [HttpPost("corporateauthenticate")]
        [AllowAnonymous]
        public IActionResult CorporateAuthenticate(AuthEntity userParam)
        {

            TokenEntity TokenResponse = new TokenEntity();
            try
            {
                // The password on the request object is overwritten with the output of
                // EncryptDecrypt.Base64EncodingMethod, and that value, not the typed text, is what
                // the repository receives.
                userParam.Password = EncryptDecrypt.Base64EncodingMethod(userParam.Password);
                UserEntity user = _authRepository.CorporateUserAuthenticate(userParam.UserName, userParam.Password);
                // A failed lookup returns a 404 carrying the repository's own Success flag and
                // Message.
                if (user.Success == true)
                {
                    if (TokenResponse == null)
                        return NotFound(new { success = false, message = "Username or password is incorrect" });
                    // expireTime counts days, so the access token lasts 10 days and the refresh
                    // token 30. The TokenType claim is the only thing that tells the two apart.
                    TokenResponse.Token = GenerateToken(user, 10);
                    TokenResponse.RefreshToken = GenerateToken(user, 30, "Refresh");
                    TokenResponse.Success = true;
                    TokenResponse.CompanyID = user.CompanyID;
                    TokenResponse.FirstName = user.FirstName;
                    TokenResponse.EmailID = user.EmailID;
                    TokenResponse.LastName = user.LastName;
                    // The URL joins the RxImages:GetCompanyImageUrl setting and the stored file
                    // name with a slash, e.g. "base" and "a.png" give "base/a.png". If the setting
                    // is absent, GetValue yields null and the result starts with "/".
                    TokenResponse.ProfileImage = _configuration.GetValue<string>("RxImages:GetCompanyImageUrl") + "/" + user.ProfileImage;
                }
                else
                {
                    return NotFound(new { success = user.Success, message = user.Message });
                }
            }
            catch (Exception ex)
            {
                // Any exception here, including one thrown while building a token, is logged and
                // answered with a 400 and a fixed message, so no exception detail reaches the
                // caller.
                SerilogLogging.LogException("AuthController", "Authenticate", ex);
                return BadRequest(new { success = false, message = "Error in login, Try again later" });
            }
            return Ok(TokenResponse);
        }
       
        /// <summary>
        /// Builds a compact JWT signed with HMAC-SHA256 over the ASCII bytes of AppSettings.Secret,
        /// expiring expireTime days from now in UTC. BaseController reads the UserID, EmailID and
        /// CompanyID claims by these exact names, so renaming a claim breaks those properties.
        /// Calling ToString on a null FirstName or EmailID throws, and the caller's catch block
        /// turns that into its error reply.
        /// </summary>
        private string GenerateToken(UserEntity user, int expireTime, string tokenType = "Access")
        {
            try
            {
                var tokenHandler = new JwtSecurityTokenHandler();
                // The key must be derived exactly as Startup derives IssuerSigningKey, as ASCII
                // bytes of the same setting. Otherwise every issued token fails signature
                // validation.
                var key = Encoding.ASCII.GetBytes(_appSettings.Secret);
                var tokenDescriptor = new SecurityTokenDescriptor
                {
                    Subject = new ClaimsIdentity(new[]
                    {
                new Claim(ClaimTypes.Name, user.FirstName.ToString()),
                new Claim("UserID", user.Id.ToString()),
                new Claim("EmailID", user.EmailID.ToString()),
                new Claim("CompanyID", user.CompanyID.ToString()),
                new Claim("TokenType", tokenType)
            }),
                    Expires = DateTime.UtcNow.AddDays(expireTime),
                    SigningCredentials = new SigningCredentials(new SymmetricSecurityKey(key), SecurityAlgorithms.HmacSha256Signature)
                };
                var token = tokenHandler.CreateToken(tokenDescriptor);
                return tokenHandler.WriteToken(token);
            }
            catch (Exception ex)
            {

                throw ex;
            }
        }

        /// <summary>
        /// There is no AllowAnonymous here, so the bearer middleware has already validated the
        /// presented token's signature and lifetime before this runs.
        /// </summary>
        [HttpPost("Refresh")]
        public async Task<IActionResult> Refresh()
        {
            UserEntity user = new UserEntity();
            try
            {
                // Access tokens carry TokenType "Access", so presenting one here gets a 401. Only
                // a refresh token can obtain a new pair.
                if (User.FindFirst("TokenType")?.Value != "Refresh")
                {
                    return Unauthorized(new StatusEntity(false, "Unauthorized"));
                }
                // Get the id from token.
                var UserID = this.UserId;
                user = _userRepository.GetUserByUserId(UserID);
                if (user == null)
                {
                    return NotFound(new StatusEntity(false, "Invalid user"));
                }
                //  Initialize Token
                var Token = GenerateToken(user, 10);
                // The renewed pair has a 10-day access token and a 20-day refresh token.
                var RefreshToken = GenerateToken(user, 20, "Refresh");
                return Ok(new RefreshTokenEntity(Token, RefreshToken, true, null));
            }
            catch (Exception ex)
            {
                // Any failure, including a malformed UserID claim, is logged and reported as 401
                // rather than 400.
                SerilogLogging.LogException("AuthController", "RefreshToken", ex);
                return Unauthorized(new StatusEntity(false, "Unauthorized"));
            }
        }

        /// <summary>
        /// 'API fo postman test
        /// </summary>
        [HttpGet("test")]
        [AllowAnonymous]
        public string TestMethod()
        {
            // Returns a constant so reachability can be checked without a token.
            return "test";
        }
    }
}
