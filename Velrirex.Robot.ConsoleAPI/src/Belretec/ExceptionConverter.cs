/*
 * Turns a numeric error code and its exception into a console exception by looking the code up in
 * a table of factories; any code not in the table yields InvalidConnectionString.
 */
using System;
using System.Collections.Generic;
using Velrirex.Robot.ConsoleAPI.Exceptions;

namespace Velrirex.Robot.ConsoleAPI.Belretec;

internal static class ExceptionConverter
{
    private static readonly Dictionary<int, Func<Exception, ConsoleExceptionBase>> _exceptionMapping = new()
    {
    };

    public static ConsoleExceptionBase ToException(int code, Exception ex)
    {
        if (_exceptionMapping.ContainsKey(code))
        {
            return _exceptionMapping[code](ex);
        }

        return new InvalidConnectionString();
    }
}
