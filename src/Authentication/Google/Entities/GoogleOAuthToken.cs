/*
 * The result of a Google sign-in: a token type and an access token, sent together as the
 * Authorization header.
 */
namespace JalneVia.Authentication.Google.Entities
{
    public class GoogleOAuthToken
    {
        public string TokenType { get; set; }

        public string AccessToken { get; set; }
    }
}
