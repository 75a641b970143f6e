// Referência web (wsdl.exe): http://www.esocial.gov.br/servicos/empregador/lote/eventos/envio/consulta/retornoProcessamento/v1_1_0
namespace eSo2v110
{
   /// <summary>
   /// SOAP 1.1 client for the eSocial processing-result query contract, in its own namespace
   /// distinct from the sending client's.
   /// </summary>
   [System.Web.Services.WebServiceBindingAttribute(Name = "ServicoConsultarLoteEventos", Namespace = "http://www.esocial.gov.br/servicos/empregador/lote/eventos/envio/consulta/retornoProcessamento/v1_1_0")]
   public class ServicoConsultarLoteEventos : System.Web.Services.Protocols.SoapHttpClientProtocol
   {
      public ServicoConsultarLoteEventos()
      {
         SoapVersion = System.Web.Services.Protocols.SoapProtocolVersion.Soap11;
      }

      /// <summary>
      /// Wrapped literal: the consulta XmlElement goes as markup inside a ConsultarLoteEventos
      /// element in the retornoProcessamento namespace given as both request and response
      /// namespace.
      /// </summary>
      [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.esocial.gov.br/servicos/empregador/lote/eventos/envio/consulta/retornoProcessamento/v1_1_0/ServicoConsultarLoteEventos/ConsultarLoteEventos", RequestNamespace = "http://www.esocial.gov.br/servicos/empregador/lote/eventos/envio/consulta/retornoProcessamento/v1_1_0", ResponseNamespace = "http://www.esocial.gov.br/servicos/empregador/lote/eventos/envio/consulta/retornoProcessamento/v1_1_0", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
      public System.Xml.XmlNode ConsultarLoteEventos(System.Xml.XmlElement consulta)
      {
         // The method name passed to Invoke ties this call to the attribute above; consulta is the
         // only array item.
         object[] results = this.Invoke("ConsultarLoteEventos", new object[] {
                     consulta});
         // The reply node read from the wrapped response is cast to XmlNode.
         return ((System.Xml.XmlNode)(results[0]));
      }
   }
}
