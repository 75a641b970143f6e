// Referência web (wsdl.exe): http://www.portalfiscal.inf.br/mdfe/wsdl/MDFeStatusServico
namespace MDFe6SVRS300P
{
   /// <summary>
   /// Header element for the status service, with the same two fields as the other MDFe headers but
   /// its own XML namespace and CLR type.
   /// </summary>
   [System.Xml.Serialization.XmlRootAttribute(Namespace = "http://www.portalfiscal.inf.br/mdfe/wsdl/MDFeStatusServico", IsNullable = false)]
   public class mdfeCabecMsg : System.Web.Services.Protocols.SoapHeader
   {
      public string cUF;
      public string versaoDados;
   }

   [System.Web.Services.WebServiceBindingAttribute(Name = "MDFeStatusServicoSoap12", Namespace = "http://www.portalfiscal.inf.br/mdfe/wsdl/MDFeStatusServico")]
   public class MDFeStatusServico : System.Web.Services.Protocols.SoapHttpClientProtocol
   {
      /// <summary>
      /// Sent as the SOAP header of mdfeStatusServicoMDF through the attribute that names this
      /// field; set cUF and versaoDados on it first.
      /// </summary>
      public mdfeCabecMsg mdfeCabecMsgValue;

      public MDFeStatusServico()
      {
         SoapVersion = System.Web.Services.Protocols.SoapProtocolVersion.Soap12;
      }

      /// <summary>
      /// The name given here is matched against the field by name, so the two must be renamed
      /// together.
      /// </summary>
      [System.Web.Services.Protocols.SoapHeaderAttribute("mdfeCabecMsgValue")]
      [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.portalfiscal.inf.br/mdfe/wsdl/MDFeStatusServico/mdfeStatusServicoMDF", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Bare)]
      [return: System.Xml.Serialization.XmlElementAttribute("mdfeStatusServicoMDFResult", Namespace = "http://www.portalfiscal.inf.br/mdfe/wsdl/MDFeStatusServico")]
      public System.Xml.XmlNode mdfeStatusServicoMDF([System.Xml.Serialization.XmlElementAttribute(Namespace = "http://www.portalfiscal.inf.br/mdfe/wsdl/MDFeStatusServico")] System.Xml.XmlNode mdfeDadosMsg)
      {
         object[] results = this.Invoke("mdfeStatusServicoMDF", new object[] {
                     mdfeDadosMsg});
         // The reply comes back as the XmlNode read from mdfeStatusServicoMDFResult, which Invoke
         // places at index 0.
         return ((System.Xml.XmlNode)(results[0]));
      }
   }
}
