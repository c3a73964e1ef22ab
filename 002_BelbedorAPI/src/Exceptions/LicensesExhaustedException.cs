/*
 * Exception that reports a shortage of licenses with a fixed message. It carries an empty
 * LicensesExhaustedDetail. The FaultProvidingException attribute names that detail by its property
 * name, and the detail's data contract sits in the API fault namespace.
 */
namespace Belbedor.API.Exceptions
{
    using System.Runtime.Serialization;
    using Belbedor.Framework.Wcf;
    using Belbedor.API.Configuration;

    [FaultProvidingException("FaultDetail")]
    public class LicensesExhaustedException : APIExceptionBase
    {
        /// <summary>
        /// FaultDetail is created here and its setter is private, so every instance carries a
        /// non-null detail.
        /// </summary>
        public LicensesExhaustedException()
        {
            this.FaultDetail = new LicensesExhaustedDetail();
        }

        public LicensesExhaustedDetail FaultDetail { get; private set; }

        public override string Message
        {
            get
            {
                return "Not enough licenses were available to fufill this request.";
            }
        }
    }

    [DataContract(Namespace = Constants.FaultDataNamespace)]
    public class LicensesExhaustedDetail
    {
        public LicensesExhaustedDetail()
        {
        }
    }
}
