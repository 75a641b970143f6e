// Referência web (wsdl.exe): http://www.portalfiscal.inf.br/mdfe/wsdl/MDFeRecepcaoEvento
namespace MDFe4SVRS300P
{
   /// <summary>
   /// Same header shape as in the other MDFe clients, but rooted in the MDFeRecepcaoEvento
   /// namespace, so only this client's field accepts it.
   /// </summary>
   [System.Xml.Serialization.XmlRootAttribute(Namespace = "http://www.portalfiscal.inf.br/mdfe/wsdl/MDFeRecepcaoEvento", IsNullable = false)]
   public class mdfeCabecMsg : System.Web.Services.Protocols.SoapHeader
   {
      public string cUF;
      public string versaoDados;
   }

   [System.Web.Services.WebServiceBindingAttribute(Name = "MDFeRecepcaoEventoSoap12", Namespace = "http://www.portalfiscal.inf.br/mdfe/wsdl/MDFeRecepcaoEvento")]
   public class MDFeRecepcaoEvento : System.Web.Services.Protocols.SoapHttpClientProtocol
   {
      /// <summary>
      /// Holds cUF and versaoDados for the header sent with each mdfeRecepcaoEvento call; the
      /// caller fills it before calling.
      /// </summary>
      public mdfeCabecMsg mdfeCabecMsgValue;

      /// <summary>
      /// Sets SOAP 1.2 only; Url is left to the caller.
      /// </summary>
      public MDFeRecepcaoEvento()
      {
         SoapVersion = System.Web.Services.Protocols.SoapProtocolVersion.Soap12;
      }

      /// <summary>
      /// Document/literal bare: the event XmlNode becomes the body element itself, and the reply is
      /// read from the mdfeRecepcaoEventoResult element.
      /// </summary>
      [System.Web.Services.Protocols.SoapHeaderAttribute("mdfeCabecMsgValue")]
      [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.portalfiscal.inf.br/mdfe/wsdl/MDFeRecepcaoEvento/mdfeRecepcaoEvento", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Bare)]
      [return: System.Xml.Serialization.XmlElementAttribute("mdfeRecepcaoEventoResult", Namespace = "http://www.portalfiscal.inf.br/mdfe/wsdl/MDFeRecepcaoEvento")]
      public System.Xml.XmlNode mdfeRecepcaoEvento([System.Xml.Serialization.XmlElementAttribute(Namespace = "http://www.portalfiscal.inf.br/mdfe/wsdl/MDFeRecepcaoEvento")] System.Xml.XmlNode mdfeDadosMsg)
      {
         object[] results = this.Invoke("mdfeRecepcaoEvento", new object[] {
                     mdfeDadosMsg});
         return ((System.Xml.XmlNode)(results[0]));
      }
   }
}
