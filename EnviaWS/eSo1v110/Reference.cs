// Referência web (wsdl.exe): http://www.esocial.gov.br/servicos/empregador/lote/eventos/envio/v1_1_0
namespace eSo1v110
{
   /// <summary>
   /// SOAP 1.1 client bound to the versioned eSocial batch-sending namespace; there is no header
   /// member, so the request carries only loteEventos.
   /// </summary>
   [System.Web.Services.WebServiceBindingAttribute(Name = "ServicoEnviarLoteEventos", Namespace = "http://www.esocial.gov.br/servicos/empregador/lote/eventos/envio/v1_1_0")]
   public class ServicoEnviarLoteEventos : System.Web.Services.Protocols.SoapHttpClientProtocol
   {
      public ServicoEnviarLoteEventos()
      {
         SoapVersion = System.Web.Services.Protocols.SoapProtocolVersion.Soap11;
      }

      /// <summary>
      /// The long SOAPAction is the contract namespace plus the service and operation names;
      /// wrapped style places the loteEventos XmlElement as markup inside an EnviarLoteEventos
      /// element in that namespace.
      /// </summary>
      [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.esocial.gov.br/servicos/empregador/lote/eventos/envio/v1_1_0/ServicoEnviarLoteEventos/EnviarLoteEventos", RequestNamespace = "http://www.esocial.gov.br/servicos/empregador/lote/eventos/envio/v1_1_0", ResponseNamespace = "http://www.esocial.gov.br/servicos/empregador/lote/eventos/envio/v1_1_0", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
      public System.Xml.XmlNode EnviarLoteEventos(System.Xml.XmlElement loteEventos)
      {
         object[] results = this.Invoke("EnviarLoteEventos", new object[] {
                     loteEventos});
         // The response is returned as the XmlNode in results[0].
         return ((System.Xml.XmlNode)(results[0]));
      }
   }
}
