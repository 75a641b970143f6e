// Referência web (wsdl.exe): http://www.portalfiscal.inf.br/mdfe/wsdl/MDFeConsulta
namespace MDFe3SVRS300P
{
   /// <summary>
   /// Header block serialized as an mdfeCabecMsg element in the MDFeConsulta namespace; it is a
   /// separate type from the same-named classes in the other MDFe namespaces, so one instance
   /// cannot be shared between those clients.
   /// </summary>
   [System.Xml.Serialization.XmlRootAttribute(Namespace = "http://www.portalfiscal.inf.br/mdfe/wsdl/MDFeConsulta", IsNullable = false)]
   public class mdfeCabecMsg : System.Web.Services.Protocols.SoapHeader
   {
      public string cUF;
      public string versaoDados;
   }

   [System.Web.Services.WebServiceBindingAttribute(Name = "MDFeConsultaSoap12", Namespace = "http://www.portalfiscal.inf.br/mdfe/wsdl/MDFeConsulta")]
   public class MDFeConsulta : System.Web.Services.Protocols.SoapHttpClientProtocol
   {
      /// <summary>
      /// Read at each call through the SoapHeader attribute below, so cUF and versaoDados are set
      /// here before mdfeConsultaMDF runs.
      /// </summary>
      public mdfeCabecMsg mdfeCabecMsgValue;

      public MDFeConsulta()
      {
         SoapVersion = System.Web.Services.Protocols.SoapProtocolVersion.Soap12;
      }

      /// <summary>
      /// This string must match the field name exactly, since the header member is found by name;
      /// renaming the field alone breaks every call.
      /// </summary>
      [System.Web.Services.Protocols.SoapHeaderAttribute("mdfeCabecMsgValue")]
      [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.portalfiscal.inf.br/mdfe/wsdl/MDFeConsulta/mdfeConsultaMDF", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Bare)]
      [return: System.Xml.Serialization.XmlElementAttribute("mdfeConsultaMDFResult", Namespace = "http://www.portalfiscal.inf.br/mdfe/wsdl/MDFeConsulta")]
      public System.Xml.XmlNode mdfeConsultaMDF([System.Xml.Serialization.XmlElementAttribute(Namespace = "http://www.portalfiscal.inf.br/mdfe/wsdl/MDFeConsulta")] System.Xml.XmlNode mdfeDadosMsg)
      {
         object[] results = this.Invoke("mdfeConsultaMDF", new object[] {
                     mdfeDadosMsg});
         return ((System.Xml.XmlNode)(results[0]));
      }
   }
}
