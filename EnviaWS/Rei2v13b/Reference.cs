// Referência web (wsdl.exe): http://sped.fazenda.gov.br
namespace Rei2v13b
{
   /// <summary>
   /// SOAP 1.1 client for ConsultasReinf with no header member.
   /// </summary>
   [System.Web.Services.WebServiceBindingAttribute(Name = "ConsultasReinf", Namespace = "http://sped.fazenda.gov.br/")]
   public class ConsultasReinf : System.Web.Services.Protocols.SoapHttpClientProtocol
   {
      public ConsultasReinf()
      {
         SoapVersion = System.Web.Services.Protocols.SoapProtocolVersion.Soap11;
      }

      /// <summary>
      /// Wrapped style turns each of the three arguments into its own child element of
      /// ConsultaResultadoFechamento2099, named after the parameters.
      /// </summary>
      [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://sped.fazenda.gov.br/ConsultasReinf/ConsultaResultadoFechamento2099", RequestNamespace = "http://sped.fazenda.gov.br/", ResponseNamespace = "http://sped.fazenda.gov.br/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
      public System.Xml.XmlNode ConsultaResultadoFechamento2099(byte tipoInscricaoContribuinte, string numeroInscricaoContribuinte, string numeroProtocoloFechamento)
      {
         // The array passed to Invoke lists the arguments in the same order as the method
         // signature, since they are matched by position.
         object[] results = this.Invoke("ConsultaResultadoFechamento2099", new object[] {
                     tipoInscricaoContribuinte,
                     numeroInscricaoContribuinte,
                     numeroProtocoloFechamento});
         return ((System.Xml.XmlNode)(results[0]));
      }
   }
}
