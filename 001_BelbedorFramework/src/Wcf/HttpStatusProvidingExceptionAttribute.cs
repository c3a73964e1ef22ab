/*
 * Marks an exception class with the HTTP status code and description to report for it; subclasses
 * inherit the mark, and a class carries at most one.
 */
using System;
using System.Net;

namespace Belbedor.Framework.Wcf
{
    [AttributeUsage(AttributeTargets.Class, Inherited = true, AllowMultiple = false)]
    public class HttpStatusProvidingExceptionAttribute : Attribute
    {
        public HttpStatusProvidingExceptionAttribute(HttpStatusCode statusCode, string statusDescription)
        {
            StatusCode = statusCode;
            StatusDescription = statusDescription;
        }

        public HttpStatusCode StatusCode { get; set; }

        public string StatusDescription { get; set; }
    }
}
