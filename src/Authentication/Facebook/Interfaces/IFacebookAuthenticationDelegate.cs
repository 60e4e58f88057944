/*
 * Receives how a Facebook sign-in ended: a token on success, a message and exception on failure,
 * or a cancellation.
 */
using System;
using JalneVia.Authentication.Facebook.Entities;

namespace JalneVia.Authentication.Facebook.Interfaces
{
    public interface IFacebookAuthenticationDelegate
    {
        void OnAuthenticationCompleted(FacebookOAuthToken token);

        void OnAuthenticationFailed(string message, Exception exception);

        void OnAuthenticationCanceled();
    }
}
