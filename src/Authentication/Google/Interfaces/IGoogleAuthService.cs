namespace JalneVia.Authentication.Google.Interfaces
{
    // The platform's sign-in with Google: it answers the delegate when the user is done
    public interface IGoogleAuthService
    {
        void Autheticate(IGoogleAuthenticationDelegate authenticationDelegate);
    }
}
