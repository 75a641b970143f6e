// Referência web (wsdl.exe): http://www.portalfiscal.inf.br/nfe/wsdl/NFeInutilizacao4
namespace NFe5SP400P
{
   /// <summary>
   /// NFeInutilizacao4 binding over SOAP 1.2 with no header field; the caller supplies Url.
   /// </summary>
   [System.Web.Services.WebServiceBindingAttribute(Name = "NFeInutilizacao4Soap12", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NFeInutilizacao4")]
   public class NFeInutilizacao4 : System.Web.Services.Protocols.SoapHttpClientProtocol
   {
      public NFeInutilizacao4()
      {
         SoapVersion = System.Web.Services.Protocols.SoapProtocolVersion.Soap12;
      }

      /// <summary>
      /// Document/literal bare: nfeDadosMsg is written as the body element in the NFeInutilizacao4
      /// namespace, and the reply element nfeResultMsg is returned as an XmlNode.
      /// </summary>
      [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.portalfiscal.inf.br/nfe/wsdl/NFeInutilizacao4/nfeInutilizacaoNF", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Bare)]
      [return: System.Xml.Serialization.XmlElementAttribute("nfeResultMsg", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NFeInutilizacao4")]
      public System.Xml.XmlNode nfeInutilizacaoNF([System.Xml.Serialization.XmlElementAttribute(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NFeInutilizacao4")] System.Xml.XmlNode nfeDadosMsg)
      {
         // The first Invoke argument selects this method by name, and the array holds its one
         // parameter.
         object[] results = this.Invoke("nfeInutilizacaoNF", new object[] {
                     nfeDadosMsg});
         return ((System.Xml.XmlNode)(results[0]));
      }
   }
}
