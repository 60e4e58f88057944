/*
 * Carries the access token that a completed Facebook sign-in hands back.
 */
namespace JalneVia.Authentication.Facebook.Entities
{
    public class FacebookOAuthToken
    {
        public string AccessToken { get; set; }
    }
}
