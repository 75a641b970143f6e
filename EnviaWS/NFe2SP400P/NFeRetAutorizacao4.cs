// Referência web (wsdl.exe): http://www.portalfiscal.inf.br/nfe/wsdl/NFeRetAutorizacao4
namespace NFe2SP400P
{
   /// <summary>
   /// Binds to NFeRetAutorizacao4 over SOAP 1.2, set in the constructor; there is no header, and
   /// the endpoint comes from Url.
   /// </summary>
   [System.Web.Services.WebServiceBindingAttribute(Name = "NFeRetAutorizacao4Soap12", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NFeRetAutorizacao4")]
   public class NFeRetAutorizacao4 : System.Web.Services.Protocols.SoapHttpClientProtocol
   {
      public NFeRetAutorizacao4()
      {
         SoapVersion = System.Web.Services.Protocols.SoapProtocolVersion.Soap12;
      }

      /// <summary>
      /// The SOAPAction URI and the namespaces on the parameter and return must match the service
      /// contract, since bare style writes nfeDadosMsg directly into the body and expects
      /// nfeResultMsg back.
      /// </summary>
      [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.portalfiscal.inf.br/nfe/wsdl/NFeRetAutorizacao4/nfeRetAutorizacaoLote", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Bare)]
      [return: System.Xml.Serialization.XmlElementAttribute("nfeResultMsg", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NFeRetAutorizacao4")]
      public System.Xml.XmlNode nfeRetAutorizacaoLote([System.Xml.Serialization.XmlElementAttribute(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NFeRetAutorizacao4")] System.Xml.XmlNode nfeDadosMsg)
      {
         object[] results = this.Invoke("nfeRetAutorizacaoLote", new object[] {
                     nfeDadosMsg});
         // results[0] is the deserialized nfeResultMsg content.
         return ((System.Xml.XmlNode)(results[0]));
      }
   }
}
