// Referência web (wsdl.exe): http://www.portalfiscal.inf.br/nfe/wsdl/NFeStatusServico4
namespace NFe6SP400P
{
   /// <summary>
   /// SOAP 1.2 client for NFeStatusServico4 with no header member; Url is assigned by the caller.
   /// </summary>
   [System.Web.Services.WebServiceBindingAttribute(Name = "NFeStatusServico4Soap12", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NFeStatusServico4")]
   public class NFeStatusServico4 : System.Web.Services.Protocols.SoapHttpClientProtocol
   {
      public NFeStatusServico4()
      {
         SoapVersion = System.Web.Services.Protocols.SoapProtocolVersion.Soap12;
      }

      /// <summary>
      /// Bare style sends the XmlNode as the nfeDadosMsg body element, and the status answer is
      /// read from nfeResultMsg.
      /// </summary>
      [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.portalfiscal.inf.br/nfe/wsdl/NFeStatusServico4/nfeStatusServicoNF", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Bare)]
      [return: System.Xml.Serialization.XmlElementAttribute("nfeResultMsg", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NFeStatusServico4")]
      public System.Xml.XmlNode nfeStatusServicoNF([System.Xml.Serialization.XmlElementAttribute(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NFeStatusServico4")] System.Xml.XmlNode nfeDadosMsg)
      {
         object[] results = this.Invoke("nfeStatusServicoNF", new object[] {
                     nfeDadosMsg});
         // Invoke yields a one-element array whose item is the reply node.
         return ((System.Xml.XmlNode)(results[0]));
      }
   }
}
