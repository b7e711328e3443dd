/*
 * Declares exception types for unauthorized and forbidden outcomes, an ErrorReply carrying a
 * message and an ApiErrorCode, and an abstract base giving derived classes a Google client id
 * constant.
 */
using System;
using ServiceStack;
using ServiceStack.Text;

namespace Zendelix.Services
{
    public class UnAuthorizedException : Exception
    {
        public UnAuthorizedException(string message) : base(message)
        {
        }
    }

    public class ForbiddenException : Exception
    {
        public ForbiddenException(string message) : base(message)
        {
        }
    }

    public class ErrorReply
    {
        public string Message { get; set; }
        public ApiErrorCode Code { get; set; }
    }
    
    public abstract class SocialSerivces
    {
        protected const string GoogleClientId = "YOUR_GOOGLE_CLIENT_ID.apps.googleusercontent.com";
    }
}
