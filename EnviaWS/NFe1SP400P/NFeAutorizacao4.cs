// Referência web (wsdl.exe): http://www.portalfiscal.inf.br/nfe/wsdl/NFeAutorizacao4
namespace NFe1SP400P
{
   /// <summary>
   /// SOAP 1.2 binding with no SOAP header field, so nfeDadosMsg is the whole payload; the caller
   /// sets Url.
   /// </summary>
   [System.Web.Services.WebServiceBindingAttribute(Name = "NFeAutorizacao4Soap12", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NFeAutorizacao4")]
   public class NFeAutorizacao4 : System.Web.Services.Protocols.SoapHttpClientProtocol
   {
      public NFeAutorizacao4()
      {
         SoapVersion = System.Web.Services.Protocols.SoapProtocolVersion.Soap12;
      }

      /// <summary>
      /// Bare literal style: the XmlNode argument becomes the nfeDadosMsg element in the
      /// NFeAutorizacao4 namespace, and the answer is read from an nfeResultMsg element.
      /// </summary>
      [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.portalfiscal.inf.br/nfe/wsdl/NFeAutorizacao4/nfeAutorizacaoLote", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Bare)]
      [return: System.Xml.Serialization.XmlElementAttribute("nfeResultMsg", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NFeAutorizacao4")]
      public System.Xml.XmlNode nfeAutorizacaoLote([System.Xml.Serialization.XmlElementAttribute(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NFeAutorizacao4")] System.Xml.XmlNode nfeDadosMsg)
      {
         object[] results = this.Invoke("nfeAutorizacaoLote", new object[] {
                     nfeDadosMsg});
         // The one-item result array is unwrapped and its item cast to XmlNode.
         return ((System.Xml.XmlNode)(results[0]));
      }
   }
}
