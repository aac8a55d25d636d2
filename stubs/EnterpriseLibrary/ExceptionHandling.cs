// Stand-in for Enterprise Library's Exception Handling block: a policy writes the exception to the trace and
// asks the caller to rethrow it.
using System;
using System.Diagnostics;

namespace Microsoft.Practices.EnterpriseLibrary.ExceptionHandling
{
    public static class ExceptionPolicy
    {
        /// <summary>Handles an exception under the named policy; returns true when the caller should rethrow it.</summary>
        public static bool HandleException(Exception exceptionToHandle, string policyName)
        {
            Trace.TraceError("{0}: {1}", policyName, exceptionToHandle);
            return true;
        }
    }
}
