namespace JalneVia.Authentication.Facebook.Interfaces
{
    // The platform's sign-in with Facebook: it answers the delegate when the user is done
    public interface IFacebookAuthService
    {
        void Autheticate(IFacebookAuthenticationDelegate authenticationDelegate);
    }
}
