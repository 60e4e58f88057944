/*
 * Receives how a Google sign-in ended: a token, a failure message with its exception, or a
 * cancellation.
 */
using System;
using JalneVia.Authentication.Google.Entities;

namespace JalneVia.Authentication.Google.Interfaces
{
    public interface IGoogleAuthenticationDelegate
    {
        void OnAuthenticationCompleted(GoogleOAuthToken token);

        void OnAuthenticationFailed(string message, Exception exception);

        void OnAuthenticationCanceled();
    }
}
