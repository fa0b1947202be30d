/*
 * Marks a class with a string of method parameters, kept as given and read back through
 * MethodParams; the attribute can be applied only to classes.
 */
using System;
using System.ComponentModel;

namespace VALSANO.Web.SmartBudget.KSBase
{
    [AttributeUsage(AttributeTargets.Class)]
    [ReadOnly(true)]
    public sealed class CallParametersAttribute : Attribute
    {
        readonly string m_methodParams;
        public string MethodParams
        {
            get { return m_methodParams; }
        }

        public CallParametersAttribute(string methodParameters)
        {
            m_methodParams = methodParameters;
        }
    }
}
