// Referência web (wsdl.exe): NFS-e ABRASF 2.02, contratos INFSEGeracao e INFSEConsultas
namespace NFs1Go202P
{
   /// <summary>
   /// Header block written as cabecalho in the ABRASF nfse.xsd namespace, with versao as an XML
   /// attribute and versaoDados as a child element; both clients below use this type, so one
   /// instance can serve both.
   /// </summary>
   [System.Xml.Serialization.XmlRootAttribute("cabecalho", Namespace = "http://www.abrasf.org.br/nfse.xsd", IsNullable = false)]
   public class Cabecalho : System.Web.Services.Protocols.SoapHeader
   {
      [System.Xml.Serialization.XmlAttributeAttribute()]
      public string versao;
      public string versaoDados;
   }

   [System.Web.Services.WebServiceBindingAttribute(Name = "BasicHttpBinding_INFSEGeracao", Namespace = "http://tempuri.org/")]
   public class BasicHttpBinding_INFSEGeracao : System.Web.Services.Protocols.SoapHttpClientProtocol
   {
      /// <summary>
      /// The SoapHeader attributes below name this field, so it is filled before any call for the
      /// cabecalho block to travel with the request.
      /// </summary>
      public Cabecalho cabecalho;

      public BasicHttpBinding_INFSEGeracao()
      {
         // These bindings use SOAP 1.1, unlike the NFe and MDFe clients.
         SoapVersion = System.Web.Services.Protocols.SoapProtocolVersion.Soap11;
      }

      /// <summary>
      /// Wrapped literal style under tempuri.org: xmlEnvio is a string, so the request XML travels
      /// as escaped text inside the EnviarLoteRpsSincrono element, and the answer comes back as a
      /// string too.
      /// </summary>
      [System.Web.Services.Protocols.SoapHeaderAttribute("cabecalho")]
      [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/INFSEGeracao/EnviarLoteRpsSincrono", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
      public string EnviarLoteRpsSincrono(string xmlEnvio)
      {
         object[] results = this.Invoke("EnviarLoteRpsSincrono", new object[] {
                     xmlEnvio});
         return ((string)(results[0]));
      }

      /// <summary>
      /// Same header and string-in, string-out shape as EnviarLoteRpsSincrono; only the SOAPAction
      /// and operation name differ.
      /// </summary>
      [System.Web.Services.Protocols.SoapHeaderAttribute("cabecalho")]
      [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/INFSEGeracao/CancelarNfse", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
      public string CancelarNfse(string xmlEnvio)
      {
         object[] results = this.Invoke("CancelarNfse", new object[] {
                     xmlEnvio});
         return ((string)(results[0]));
      }
   }

   [System.Web.Services.WebServiceBindingAttribute(Name = "BasicHttpBinding_INFSEConsultas", Namespace = "http://tempuri.org/")]
   public class BasicHttpBinding_INFSEConsultas : System.Web.Services.Protocols.SoapHttpClientProtocol
   {
      /// <summary>
      /// A separate header field from the generation client's, so each client needs its own
      /// assignment even when both get the same Cabecalho.
      /// </summary>
      public Cabecalho cabecalho;

      public BasicHttpBinding_INFSEConsultas()
      {
         SoapVersion = System.Web.Services.Protocols.SoapProtocolVersion.Soap11;
      }

      /// <summary>
      /// Queries go through this binding with the same header and escaped-string convention.
      /// </summary>
      [System.Web.Services.Protocols.SoapHeaderAttribute("cabecalho")]
      [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/INFSEConsultas/ConsultarNfsePorRps", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
      public string ConsultarNfsePorRps(string xmlEnvio)
      {
         object[] results = this.Invoke("ConsultarNfsePorRps", new object[] {
                     xmlEnvio});
         return ((string)(results[0]));
      }
   }
}
