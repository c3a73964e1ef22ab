using System;

namespace Belbedor.Framework.Wcf
{
    /// <summary>
    /// Names the property of an exception whose value is sent as the WCF fault detail. Inherited
    /// by subclasses.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true, AllowMultiple = false)]
    public class FaultProvidingExceptionAttribute : Attribute
    {
        public FaultProvidingExceptionAttribute(string faultDetailPropertyName)
        {
            FaultDetailPropertyName = faultDetailPropertyName;
        }

        public string FaultDetailPropertyName { get; set; }
    }
}
