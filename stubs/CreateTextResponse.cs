// Stand-in for WebOperationContext.CreateTextResponse(string, string, Encoding), which Mono's
// System.ServiceModel.Web lacks: with the build pointed at Mono's own assemblies, this extension
// method binds in its place. Mono's WebMessageEncoder writes a raw body only for its own raw
// message, so the text's bytes are read back through that encoder to make one; it carries the
// OutgoingResponse's status code, which Mono applies to an operation's own Message no other way.
using System.IO;
using System.ServiceModel.Channels;
using System.ServiceModel.Web;
using System.Text;

namespace TalraFen
{
    public static class WebOperationContextExtensions
    {
        public static Message CreateTextResponse(this WebOperationContext context, string text, string contentType, Encoding encoding)
        {
            context.OutgoingResponse.ContentType = contentType;
            MessageEncoder encoder = new WebMessageEncodingBindingElement().CreateMessageEncoderFactory().Encoder;
            Message message = encoder.ReadMessage(new MemoryStream(encoding.GetBytes(text)), int.MaxValue, "application/octet-stream");
            message.Properties[HttpResponseMessageProperty.Name] = new HttpResponseMessageProperty { StatusCode = context.OutgoingResponse.StatusCode };
            return message;
        }
    }
}
