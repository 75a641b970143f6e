// Referência web (wsdl.exe): http://sped.fazenda.gov.br
namespace Rei1v132
{
   /// <summary>
   /// SOAP 1.1 client for RecepcaoLoteReinf under sped.fazenda.gov.br; it declares no header, and
   /// Url is set by the caller.
   /// </summary>
   [System.Web.Services.WebServiceBindingAttribute(Name = "RecepcaoLoteReinf", Namespace = "http://sped.fazenda.gov.br/")]
   public class RecepcaoLoteReinf : System.Web.Services.Protocols.SoapHttpClientProtocol
   {
      public RecepcaoLoteReinf()
      {
         SoapVersion = System.Web.Services.Protocols.SoapProtocolVersion.Soap11;
      }

      /// <summary>
      /// Wrapped style: loteEventos is an XmlElement, so the batch goes as XML markup inside the
      /// ReceberLoteEventos element rather than as escaped text, and the reply comes back as an
      /// XmlNode.
      /// </summary>
      [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://sped.fazenda.gov.br/RecepcaoLoteReinf/ReceberLoteEventos", RequestNamespace = "http://sped.fazenda.gov.br/", ResponseNamespace = "http://sped.fazenda.gov.br/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
      public System.Xml.XmlNode ReceberLoteEventos(System.Xml.XmlElement loteEventos)
      {
         object[] results = this.Invoke("ReceberLoteEventos", new object[] {
                     loteEventos});
         return ((System.Xml.XmlNode)(results[0]));
      }
   }
}
