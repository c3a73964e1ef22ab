/*
 * Defines the exceptions that service methods throw across the API boundary: an abstract
 * serializable base plus validation, operation and configuration exceptions.
 * ServiceBase.WrapException passes subclasses of the base through unchanged and wraps any other
 * exception in UnexpectedException. Each exception class carries a FaultProvidingException
 * attribute naming FaultDetail; the validation and operation exceptions expose a property of that
 * name, which holds a data-contract object with the fault's details.
 */
using System;
using Belbedor.Framework.Wcf;
using System.Runtime.Serialization;

namespace Belbedor.API.Exceptions
{
    #region APIExceptionBase

    /// <summary>
    /// Base class for custom exceptions that need to cross the API boundary.
    /// </summary>
    [Serializable]
    public abstract class APIExceptionBase : Exception
    {
        #region Constructor

        protected APIExceptionBase()
        {
        }

        protected APIExceptionBase(string message) : base(message)
        {
        }        

        #endregion

    }

    #endregion

    [FaultProvidingException("FaultDetail")]
    public class ValidationException : APIExceptionBase
    {
        #region Attributes

        /// <summary>
        /// Every constructor sets FaultDetail, so FieldName and Value never dereference null, but
        /// they return null when no field name and value were given.
        /// </summary>
        public string FieldName
        {
            get
            {
                return FaultDetail.FieldName;
            }
        }

        public string Value
        {
            get
            {
                return FaultDetail.Value;
            }
        }

        public ValidationFaultDetail FaultDetail 
        {
            get;
            private set;
        }
        #endregion

        #region Contructors

        public ValidationException()
        {
            FaultDetail = new ValidationFaultDetail();
        }

        public ValidationException(string message)
            : base(message)
        {
            FaultDetail = new ValidationFaultDetail();
        }

        public ValidationException(string fieldName, string value)
            : base()
        {
            FaultDetail = new ValidationFaultDetail(fieldName, value);
            // The field name and value are also copied into the standard Exception.Data
            // dictionary, so they can be read without knowing this type.
            Data["FieldName"] = fieldName;
            Data["Value"] = value;
        }

        public ValidationException(string fieldName, string value, string message)
            : base(message)
        {
            FaultDetail = new ValidationFaultDetail(fieldName, value);
            Data["FieldName"] = fieldName;
            Data["Value"] = value;
        }

        #endregion
    }

    /// <summary>
    /// The data contract namespace sets the XML namespace of the serialized detail; changing it
    /// changes what clients receive.
    /// </summary>
    [DataContract(Namespace="http://content-service.example/data")]
    public class ValidationFaultDetail
    {
        #region Properties
        /// <summary>
        /// Setters are private, so values are set only by the constructor or by the serializer
        /// during deserialization.
        /// </summary>
        [DataMember]
        public string FieldName { get; private set; }
        [DataMember]
        public string Value { get; private set; }
        #endregion

        #region Constructors

        public ValidationFaultDetail()
        {
        }

        public ValidationFaultDetail(string fieldName, string value) : this()
        {
            FieldName = fieldName;
            Value = value;
        }

        #endregion

    }

    #region OperationException

    [FaultProvidingException("FaultDetail")]
    public class OperationException : APIExceptionBase
    {
        #region Constructors
        
        public OperationException()
        {
            FaultDetail = new OperationFaultDetail();
        }       
     

        public OperationException(string message) : base(message)
        {
            FaultDetail = new OperationFaultDetail();
        }

        #endregion
        #region Properties
        /// <summary>
        /// Message always returns this fixed text, whichever constructor was used.
        /// </summary>
        public override string Message
        {
            get
            {
                return "Operation can't be performed.";
            }
        }
        public OperationFaultDetail FaultDetail 
        {
            get;
            private set;
        }
        #endregion
    }

    /// <summary>
    /// A detail with no members; an operation fault reports nothing beyond its type.
    /// </summary>
    [DataContract]
    public class OperationFaultDetail
    {
        public OperationFaultDetail()
        {}
    }

    [FaultProvidingException("FaultDetail")]
    public class ConfigurationException : APIExceptionBase
    {
        #region Constructors
        public ConfigurationException()
        {
        }

        public ConfigurationException(string message)
            : base(message)
        {
        }
        #endregion
    }

    #endregion
}
