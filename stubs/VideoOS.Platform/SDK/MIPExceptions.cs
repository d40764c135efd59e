// Stand-in for the video-management host's SDK: the exceptions its calls throw.
using System;

namespace VideoOS.Platform.SDK.Platform
{
    public class MIPException : Exception
    {
        public MIPException(string message) : base(message)
        {
        }
    }

    public class ServerNotFoundMIPException : MIPException
    {
        public ServerNotFoundMIPException(string message) : base(message)
        {
        }
    }

    public class InvalidCredentialsMIPException : MIPException
    {
        public InvalidCredentialsMIPException(string message) : base(message)
        {
        }
    }

    public class NotAuthorizedMIPException : MIPException
    {
        public NotAuthorizedMIPException(string message) : base(message)
        {
        }
    }
}
