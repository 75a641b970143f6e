// Referência web (wsdl.exe): http://www.portalfiscal.inf.br/nfe/wsdl/NFeConsultaProtocolo4
namespace NFe3SP400P
{
   /// <summary>
   /// SOAP 1.2 client for NFeConsultaProtocolo4 without a SOAP header member; Url is set before
   /// nfeConsultaNF is called.
   /// </summary>
   [System.Web.Services.WebServiceBindingAttribute(Name = "NFeConsultaProtocolo4Soap12", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NFeConsultaProtocolo4")]
   public class NFeConsultaProtocolo4 : System.Web.Services.Protocols.SoapHttpClientProtocol
   {
      public NFeConsultaProtocolo4()
      {
         SoapVersion = System.Web.Services.Protocols.SoapProtocolVersion.Soap12;
      }

      /// <summary>
      /// The operation name string passed to Invoke below must equal this method's name, because
      /// Invoke finds the method's SOAP settings by that name.
      /// </summary>
      [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.portalfiscal.inf.br/nfe/wsdl/NFeConsultaProtocolo4/nfeConsultaNF", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Bare)]
      [return: System.Xml.Serialization.XmlElementAttribute("nfeResultMsg", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NFeConsultaProtocolo4")]
      public System.Xml.XmlNode nfeConsultaNF([System.Xml.Serialization.XmlElementAttribute(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NFeConsultaProtocolo4")] System.Xml.XmlNode nfeDadosMsg)
      {
         object[] results = this.Invoke("nfeConsultaNF", new object[] {
                     nfeDadosMsg});
         // With bare style the return value is the nfeResultMsg element, handed back as an
         // XmlNode.
         return ((System.Xml.XmlNode)(results[0]));
      }
   }
}
