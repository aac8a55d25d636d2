// Stand-in for Enterprise Library's Exception Handling block: a policy of the "exceptionHandling" section writes the
// exception to the trace and answers with the post-handling action configured for the exception's type (the most
// derived configured type it is): None lets the caller go on, NotifyRethrow asks it to rethrow, ThrowNewException
// throws the exception. An exception of no configured type is to be rethrown; an unknown policy is an error.
using System;
using System.Configuration;
using System.Diagnostics;
using Microsoft.Practices.EnterpriseLibrary.Common.Configuration;

namespace Microsoft.Practices.EnterpriseLibrary.ExceptionHandling
{
    public static class ExceptionPolicy
    {
        /// <summary>Handles an exception under the named policy; returns true when the caller should rethrow it.</summary>
        public static bool HandleException(Exception exceptionToHandle, string policyName)
        {
            Trace.TraceError("{0}: {1}", policyName, exceptionToHandle);
            var settings = (Configuration.ExceptionHandlingSettings)ConfigurationManager.GetSection("exceptionHandling");
            Configuration.ExceptionPolicyData policy = settings == null ? null : settings.ExceptionPolicies.Get(policyName);
            if (policy == null)
                throw new ConfigurationErrorsException(string.Format("The exception policy '{0}' is not configured.", policyName));
            for (Type type = exceptionToHandle.GetType(); type != null; type = type.BaseType)
            {
                foreach (Configuration.ExceptionTypeData exceptionType in policy.ExceptionTypes)
                {
                    if (Type.GetType(exceptionType.TypeName) != type)
                        continue;
                    if (exceptionType.PostHandlingAction == Configuration.PostHandlingAction.ThrowNewException)
                        throw exceptionToHandle;
                    return exceptionType.PostHandlingAction == Configuration.PostHandlingAction.NotifyRethrow;
                }
            }
            return true;
        }
    }
}

namespace Microsoft.Practices.EnterpriseLibrary.ExceptionHandling.Configuration
{
    public enum PostHandlingAction { None, NotifyRethrow, ThrowNewException }

    /// <summary>The "exceptionHandling" section: its policies.</summary>
    public class ExceptionHandlingSettings : SerializableConfigurationSection
    {
        [ConfigurationProperty("exceptionPolicies")]
        public NamedElementCollection<ExceptionPolicyData> ExceptionPolicies
        {
            get { return (NamedElementCollection<ExceptionPolicyData>)this["exceptionPolicies"]; }
        }
    }

    /// <summary>A policy: the exception types it handles.</summary>
    public class ExceptionPolicyData : NamedConfigurationElement
    {
        [ConfigurationProperty("exceptionTypes")]
        public NamedElementCollection<ExceptionTypeData> ExceptionTypes
        {
            get { return (NamedElementCollection<ExceptionTypeData>)this["exceptionTypes"]; }
        }
    }

    /// <summary>An exception type of a policy and what happens after it is handled.</summary>
    public class ExceptionTypeData : NamedConfigurationElement
    {
        [ConfigurationProperty("type", IsRequired = true)]
        public string TypeName
        {
            get { return (string)this["type"]; }
        }

        [ConfigurationProperty("postHandlingAction", DefaultValue = PostHandlingAction.NotifyRethrow)]
        public PostHandlingAction PostHandlingAction
        {
            get { return (PostHandlingAction)this["postHandlingAction"]; }
        }
    }
}
