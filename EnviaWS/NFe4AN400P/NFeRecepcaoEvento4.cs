// Referência web (wsdl.exe): http://www.portalfiscal.inf.br/nfe/wsdl/NFeRecepcaoEvento4
namespace NFe4AN400P
{
   /// <summary>
   /// Same contract name and namespace as the NFe4SP400P client, kept in its own namespace so both
   /// can exist side by side.
   /// </summary>
   [System.Web.Services.WebServiceBindingAttribute(Name = "NFeRecepcaoEvento4Soap12", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NFeRecepcaoEvento4")]
   public class NFeRecepcaoEvento4 : System.Web.Services.Protocols.SoapHttpClientProtocol
   {
      public NFeRecepcaoEvento4()
      {
         SoapVersion = System.Web.Services.Protocols.SoapProtocolVersion.Soap12;
      }

      /// <summary>
      /// The SOAPAction and operation end in nfeRecepcaoEventoNF rather than the nfeRecepcaoEvento
      /// of the other event client, so the two send different actions for the same contract.
      /// </summary>
      [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.portalfiscal.inf.br/nfe/wsdl/NFeRecepcaoEvento4/nfeRecepcaoEventoNF", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Bare)]
      [return: System.Xml.Serialization.XmlElementAttribute("nfeResultMsg", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NFeRecepcaoEvento4")]
      public System.Xml.XmlNode nfeRecepcaoEventoNF([System.Xml.Serialization.XmlElementAttribute(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NFeRecepcaoEvento4")] System.Xml.XmlNode nfeDadosMsg)
      {
         object[] results = this.Invoke("nfeRecepcaoEventoNF", new object[] {
                     nfeDadosMsg});
         // results[0] is the nfeResultMsg reply as an XmlNode.
         return ((System.Xml.XmlNode)(results[0]));
      }
   }
}
