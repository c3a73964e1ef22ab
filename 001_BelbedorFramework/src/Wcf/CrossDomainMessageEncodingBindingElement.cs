/*
 * Wraps a WebMessageEncodingBindingElement and forwards the message version, encoder factory,
 * properties and listener building to it. The binding therefore behaves as that web encoding
 * except for the content type mapper set in the constructor. Clone builds a new wrapper around a
 * clone of the wrapped element, so a cloned binding does not share it with this one.
 */
using System.ServiceModel.Channels;

namespace Belbedor.Framework.Wcf
{
    /// <summary>
    /// The web (JSON, XML, raw) message encoding, which also reads text/plain bodies as JSON:
    /// cross-domain browser calls send JSON as text/plain to avoid a preflight request.
    /// </summary>
    public class CrossDomainMessageEncodingBindingElement : MessageEncodingBindingElement
    {
        private readonly WebMessageEncodingBindingElement _webEncoding;

        public CrossDomainMessageEncodingBindingElement()
        {
            _webEncoding = new WebMessageEncodingBindingElement();
            // This mapper is what makes the wrapped encoder read text/plain bodies as JSON.
            _webEncoding.ContentTypeMapper = new CrossDomainContentTypeMapper();
        }

        private CrossDomainMessageEncodingBindingElement(CrossDomainMessageEncodingBindingElement other)
        {
            // The copy gets its own wrapped element, cloned from the other's, instead of a fresh
            // one built with default settings.
            _webEncoding = (WebMessageEncodingBindingElement)other._webEncoding.Clone();
        }

        public override MessageVersion MessageVersion
        {
            get { return _webEncoding.MessageVersion; }
            set { _webEncoding.MessageVersion = value; }
        }

        public override MessageEncoderFactory CreateMessageEncoderFactory()
        {
            // Encoders come from the wrapped element, so they use its settings and the mapper
            // given to it.
            return _webEncoding.CreateMessageEncoderFactory();
        }

        public override BindingElement Clone()
        {
            return new CrossDomainMessageEncodingBindingElement(this);
        }

        public override T GetProperty<T>(BindingContext context)
        {
            return _webEncoding.GetProperty<T>(context);
        }

        public override bool CanBuildChannelListener<TChannel>(BindingContext context)
        {
            return _webEncoding.CanBuildChannelListener<TChannel>(context);
        }

        public override IChannelListener<TChannel> BuildChannelListener<TChannel>(BindingContext context)
        {
            return _webEncoding.BuildChannelListener<TChannel>(context);
        }

        private class CrossDomainContentTypeMapper : WebContentTypeMapper
        {
            public override WebContentFormat GetMessageFormatForContentType(string contentType)
            {
                // StartsWith also matches types that carry parameters, such as "text/plain;
                // charset=UTF-8". A null or any other type returns Default, which leaves the
                // choice to the web encoder's own rules.
                if (contentType != null && (contentType.StartsWith("application/json") || contentType.StartsWith("text/plain")))
                {
                    return WebContentFormat.Json;
                }
                return WebContentFormat.Default;
            }
        }
    }
}
