/*
 * Wraps the XML form of an ErrorMessageBuilder's message in a SOAP detail element, and returns a
 * SoapException with the server fault code, the builder's text message and that detail.
 * SoapErrorHandler reads this back through Detail.
 */
using System.Xml;
using System.Web.Services.Protocols;
using OBVITIX.ErrorHandler;

namespace OBVITIX.Web.Util {

    /// <summary>
    /// SoapExceptionを構築する機能を提供します。
    /// </summary>
    public class SoapExceptionBuilder {

        /// <summary>
        /// ErrorMessageBuilderからSoapExceptionを構築します。
        /// </summary>
        /// <param name="builder">ErrorMessageBuilderのインスタンス</param>
        /// <returns>構築済みのSoapExceptionのインスタンス</returns>
        public static SoapException Build(ErrorMessageBuilder builder) {

            XmlNode node = builder.BuildMessageAsXmlNode();

            // The detail element is created in the message node's own document so that AppendChild
            // accepts the node.
            XmlNode detail = node.OwnerDocument.CreateNode(XmlNodeType.Element, SoapException.DetailElementName.Name, SoapException.DetailElementName.Namespace);
            detail.AppendChild(node);

            SoapException soapException = new SoapException(builder.BuildMessage(), SoapException.ServerFaultCode, string.Empty, detail);

            return soapException;
        }
    }
}
