/*
 * Exception type that Logger wraps error messages in before reporting them to Crittercism as
 * handled exceptions.
 */
using System;

public class DrasaVoLogicException :
    Exception
{
    public DrasaVoLogicException(string message) : base(message) { }
    public DrasaVoLogicException(string message, Exception innerException) : base(message, innerException) { }
}
