// Referência web (wsdl.exe): http://www.portalfiscal.inf.br/mdfe/wsdl/MDFeRecepcaoSinc
namespace MDFe1SVRS300P
{
   [System.Web.Services.WebServiceBindingAttribute(Name = "MDFeRecepcaoSincSoap12", Namespace = "http://www.portalfiscal.inf.br/mdfe/wsdl/MDFeRecepcaoSinc")]
   public class MDFeRecepcaoSinc : System.Web.Services.Protocols.SoapHttpClientProtocol
   {
      /// <summary>
      /// Sets SOAP 1.2 only; the endpoint comes from Url, which nothing here sets, so the caller
      /// assigns it before calling.
      /// </summary>
      public MDFeRecepcaoSinc()
      {
         SoapVersion = System.Web.Services.Protocols.SoapProtocolVersion.Soap12;
      }

      /// <summary>
      /// Bare literal style puts mdfeDadosMsg straight into the SOAP body, and because it is a
      /// string rather than an XmlNode, any XML inside it is sent as escaped text.
      /// </summary>
      [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.portalfiscal.inf.br/mdfe/wsdl/MDFeRecepcaoSinc/mdfeRecepcao", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Bare)]
      [return: System.Xml.Serialization.XmlElementAttribute("mdfeRecepcaoResult", Namespace = "http://www.portalfiscal.inf.br/mdfe/wsdl/MDFeRecepcaoSinc")]
      public System.Xml.XmlNode mdfeRecepcao([System.Xml.Serialization.XmlElementAttribute(Namespace = "http://www.portalfiscal.inf.br/mdfe/wsdl/MDFeRecepcaoSinc")] string mdfeDadosMsg)
      {
         object[] results = this.Invoke("mdfeRecepcao", new object[] {
                     mdfeDadosMsg});
         // Invoke returns the content of the mdfeRecepcaoResult element as results[0].
         return ((System.Xml.XmlNode)(results[0]));
      }
   }
}
