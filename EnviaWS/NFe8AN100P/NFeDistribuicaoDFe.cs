// Referência web (wsdl.exe): http://www.portalfiscal.inf.br/nfe/wsdl/NFeDistribuicaoDFe
namespace NFe8AN100P
{
   /// <summary>
   /// SOAP 1.2 client for NFeDistribuicaoDFe with no SOAP header member.
   /// </summary>
   [System.Web.Services.WebServiceBindingAttribute(Name = "NFeDistribuicaoDFeSoap12", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NFeDistribuicaoDFe")]
   public class NFeDistribuicaoDFe : System.Web.Services.Protocols.SoapHttpClientProtocol
   {
      public NFeDistribuicaoDFe()
      {
         SoapVersion = System.Web.Services.Protocols.SoapProtocolVersion.Soap12;
      }

      /// <summary>
      /// Unlike the other NFe clients this uses wrapped style: nfeDadosMsg goes inside an
      /// nfeDistDFeInteresse element in RequestNamespace, and the reply is read from
      /// nfeDistDFeInteresseResult inside nfeDistDFeInteresseResponse, the default names since none
      /// are given.
      /// </summary>
      [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.portalfiscal.inf.br/nfe/wsdl/NFeDistribuicaoDFe/nfeDistDFeInteresse", RequestNamespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NFeDistribuicaoDFe", ResponseNamespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NFeDistribuicaoDFe", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
      public System.Xml.XmlNode nfeDistDFeInteresse(System.Xml.XmlNode nfeDadosMsg)
      {
         object[] results = this.Invoke("nfeDistDFeInteresse", new object[] {
                     nfeDadosMsg});
         // results[0] holds the node read from that result element.
         return ((System.Xml.XmlNode)(results[0]));
      }
   }
}
