// Stand-in for the web services that EnviaWS calls and that can't be had here: the SEFAZ (NF-e/NFC-e 4.00), the
// SVRS (MDF-e 3.00), the national environment (events, distribution), a municipal NFS-e service (ABRASF 2.02),
// eSocial, EFD-Reinf and the vendor's client server (server1.php). One HttpListener on the port given; each SOAP call
// is answered from its request and from what this process keeps in memory (lots, protocols, issued documents).
// Use: mono WebServices.exe [port (8090)] [folder for the client area (.)]
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Security;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Xml;

class WebServices
{
 const string NFE = "http://www.portalfiscal.inf.br/nfe", MDF = "http://www.portalfiscal.inf.br/mdfe";
 static string folder;
 static long seq = 100000;                                             // nRec, nProt, protocols, numbers
 static Dictionary<string, List<string>> lots = new Dictionary<string, List<string>>(); // nRec -> protNFe
 static Dictionary<string, string> prots = new Dictionary<string, string>();          // chNFe/chMDFe -> protNFe/protMDFe
 static List<string> procs = new List<string>();                                        // NSU - 1 -> nfeProc
 static List<XmlDocument> nfse = new List<XmlDocument>();                               // Numero - 1 -> CompNfse
 static Dictionary<string, XmlElement> sped = new Dictionary<string, XmlElement>();     // protocol -> eSocial/Reinf lot
 static Dictionary<string, string> made = new Dictionary<string, string>();             // protocol (+ event Id) -> its receipt's number

 static void Main(string[] a)
 {
  int port = a.Length > 0 ? int.Parse(a[0]) : 8090;
  folder = a.Length > 1 ? a[1] : ".";
  var l = new HttpListener();
  l.Prefixes.Add("http://+:" + port + "/");  // the vendor's hostnames reach it through http_proxy
  l.Start();
  Console.WriteLine("WebServices: port " + port);
  while (true)
  {
   var c = l.GetContext();
   var d = new XmlDocument { PreserveWhitespace = true };
   string env = "http://www.w3.org/2003/05/soap-envelope", res;
   try
   {
    d.Load(c.Request.InputStream);
    env = d.DocumentElement.NamespaceURI;
    res = Answer(d, c.Request.Headers["SOAPAction"] ?? c.Request.ContentType ?? "");
   }
   catch (Exception e)
   {
    c.Response.StatusCode = 500;
    res = "<Fault><faultcode>Server</faultcode><faultstring>" + SecurityElement.Escape(e.Message) + "</faultstring></Fault>";
   }
   byte[] b = Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"utf-8\"?><Envelope xmlns=\"" + env + "\"><Body>" + res + "</Body></Envelope>");
   c.Response.ContentType = (env.Contains("2003") ? "application/soap+xml" : "text/xml") + "; charset=utf-8";
   c.Response.OutputStream.Write(b, 0, b.Length);
   c.Response.Close();
  }
 }

 // The call's element in Body: a bare message (nfeDadosMsg, mdfeDadosMsg) or a wrapped method
 static string Answer(XmlDocument d, string action)
 {
  var op = Find(Find(d, "Body"), "*", 1);
  string ns = op.NamespaceURI, m = op.LocalName;
  if (m == "nfeDadosMsg") return "<nfeResultMsg xmlns=\"" + ns + "\">" + NFe(Find(op, "*", 1)) + "</nfeResultMsg>";
  if (m == "mdfeDadosMsg")
  {
   var p = Find(op, "*", 1) ?? Unzip(op.InnerText);
   if (action.Contains("action=")) action = action.Substring(action.IndexOf("action=") + 7);  // SOAP 1.2: in Content-Type
   m = action.Trim('"', ' ').Split('/').Last();
   return "<" + m + "Result xmlns=\"" + ns + "\">" + MDFe(p) + "</" + m + "Result>";
  }
  string r;
  switch (m)
  {
   case "nfeDistDFeInteresse": r = Dist(Find(op, "distDFeInt")); break;
   case "EnviarLoteRpsSincrono": r = Esc(NfseEnvio(Load(op.InnerText))); break;
   case "ConsultarNfsePorRps": r = Esc(NfseConsulta(Load(op.InnerText))); break;
   case "CancelarNfse": r = Esc(NfseCancela(Load(op.InnerText))); break;
   case "EnviarLoteEventos": r = EsocEnvio(Find(op, "eSocial")); break;
   case "ConsultarLoteEventos": r = EsocConsulta(T(op, "protocoloEnvio")); break;
   case "ReceberLoteEventos": r = ReinfEnvio(Find(op, "Reinf")); break;
   case "ConsultaResultadoFechamento2099": r = ReinfConsulta(T(op, "numeroProtocoloFechamento")); break;
   case "AutClient1": r = "<Msg>Cliente " + Esc(T(op, "Code")) + " não autorizado.</Msg>"; break;  // a licence server's stand-in always refuses
   case "AreaClient1": r = Area(T(op, "Code"), T(op, "Fn2"), T(op, "Dat")); break;
   default: throw new Exception("Operação desconhecida: " + m);
  }
  return "<" + m + "Response xmlns=\"" + ns + "\"><" + m + "Result>" + r + "</" + m + "Result></" + m + "Response>";
 }

 // ---------------------------------------------------------------- helpers
 static XmlElement Find(XmlNode n, string tag, int child = 0) =>
  n.SelectSingleNode((child == 1 ? "*" : ".//*") + (tag == "*" ? "" : "[local-name()='" + tag + "']")) as XmlElement;
 static IEnumerable<XmlElement> All(XmlNode n, string tag) => n.SelectNodes(".//*[local-name()='" + tag + "']").Cast<XmlElement>();
 static string T(XmlNode n, string tag) { var e = n == null ? null : Find(n, tag); return e == null ? "" : e.InnerText; }
 static string Esc(string s) => SecurityElement.Escape(s);
 static string E(string tag, string v) => "<" + tag + ">" + Esc(v) + "</" + tag + ">";
 static string Echo(XmlNode n, params string[] tags) => string.Concat(tags.Select(t => E(t, T(n, t))));
 static string Now() => DateTime.Now.ToString("yyyy-MM-ddTHH:mm:sszzz");
 static string Num() => (++seq).ToString("D15");
 static string Once(string key) => made.ContainsKey(key) ? made[key] : made[key] = Num();  // made at a lot's first processing, kept with it
 static XmlDocument Load(string s) { var d = new XmlDocument { PreserveWhitespace = true }; d.LoadXml(s); return d; }
 static XmlElement Unzip(string b64)
 {
  using (var z = new GZipStream(new MemoryStream(Convert.FromBase64String(b64)), CompressionMode.Decompress))
  using (var r = new StreamReader(z, Encoding.UTF8)) return Load(r.ReadToEnd()).DocumentElement;
 }
 static string Zip(string s)
 {
  var m = new MemoryStream();
  using (var z = new GZipStream(m, CompressionMode.Compress, true)) { byte[] b = Encoding.UTF8.GetBytes(s); z.Write(b, 0, b.Length); }
  return Convert.ToBase64String(m.ToArray());
 }
 static string Ret(string tag, string ns, string ver, string body) => "<" + tag + " xmlns=\"" + ns + "\" versao=\"" + ver + "\">" + body + "</" + tag + ">";
 static string Stat(string tpAmb, string cStat, string xMotivo) => E("tpAmb", tpAmb) + E("verAplic", "STUB-1.00") + E("cStat", cStat) + E("xMotivo", xMotivo);

 // Each Signature in the document (or in the element, signed on its own) checks, uses alg, and there are at least min
 static bool Signed(XmlNode n, int min, string alg = "")
 {
  var d = n as XmlDocument ?? Load(n.OuterXml);
  var sigs = All(d, "Signature").ToList();
  return sigs.Count >= min && sigs.All(s => s.InnerXml.Contains(alg)) && sigs.All(s => { var x = new SignedXml(d); x.LoadXml(s); return x.CheckSignature(); });
 }

 // ---------------------------------------------------------------- NF-e / NFC-e
 // The protocol of an NF-e or MDF-e (tag NFe, MDFe): authorised and kept when its Signature checks with rsa-sha1, as
 // the Portal Fiscal's signature schema fixes, else rejected with 297
 static string Prot(XmlElement doc, string tag, string ver, string what)
 {
  string ch = Find(doc, "inf" + tag).GetAttribute("Id").Substring(tag.Length);
  // Only the XML signature and its algorithm are checked before authorising. The SEFAZ also
  // validates the message against its schema and checks the certificate and the document's fields,
  // so an NF-e or MDF-e with malformed content but a valid signature is authorised here where the
  // real service would reject it.
  bool ok = Signed(doc, 1, "xmldsig#rsa-sha1");
  string p = "<prot" + tag + " versao=\"" + ver + "\"><infProt>" + E("tpAmb", T(doc, "tpAmb")) + E("verAplic", "STUB-1.00") + E("ch" + tag, ch) + E("dhRecbto", Now()) +
             (ok ? E("nProt", Num()) : "") + E("digVal", T(doc, "DigestValue")) + (ok ? E("cStat", "100") + E("xMotivo", "Autorizado o uso d" + what)
             : E("cStat", "297") + E("xMotivo", "Rejeição: Assinatura difere do calculado")) + "</infProt></prot" + tag + ">";
  if (ok) prots[ch] = p;
  // Every authorised NF-e joins the distribution list, whoever issued it, so Dist can later hand
  // it to any caller.
  if (ok && tag == "NFe") procs.Add(Ret("nfeProc", NFE, "4.00", doc.OuterXml + p));
  return p;
 }

 static string NFe(XmlElement p)
 {
  string tp = T(p, "tpAmb"), cUF = E("cUF", T(p, "cUF"));
  switch (p.LocalName)
  {
   case "enviNFe":
    var ps = All(p, "NFe").Select(n => Prot(n, "NFe", "4.00", "a NF-e")).ToList();
    // Any number of NF-e is processed at once when indSinc is 1. The SEFAZ processes a lot
    // synchronously only when it holds a single NF-e.
    if (T(p, "indSinc") == "1")
     return Ret("retEnviNFe", NFE, "4.00", Stat(tp, "104", "Lote processado") + cUF + E("dhRecbto", Now()) + string.Concat(ps));
    string nRec = Num();
    lots[nRec] = ps;
    return Ret("retEnviNFe", NFE, "4.00", Stat(tp, "103", "Lote recebido com sucesso") + cUF + E("dhRecbto", Now()) + "<infRec>" + E("nRec", nRec) + E("tMed", "1") + "</infRec>");
   case "consReciNFe":
    string r = T(p, "nRec");
    if (!lots.ContainsKey(r)) return Ret("retConsReciNFe", NFE, "4.00", E("tpAmb", tp) + E("verAplic", "STUB-1.00") + E("nRec", r) + E("cStat", "106") + E("xMotivo", "Rejeição: Lote não localizado"));
    return Ret("retConsReciNFe", NFE, "4.00", E("tpAmb", tp) + E("verAplic", "STUB-1.00") + E("nRec", r) + E("cStat", "104") + E("xMotivo", "Lote processado") +
               E("dhRecbto", Now()) + string.Concat(lots[r]));
   case "consSitNFe":
    string ch = T(p, "chNFe");
    if (!prots.ContainsKey(ch)) return Ret("retConsSitNFe", NFE, "4.00", Stat(tp, "217", "Rejeição: NF-e não consta na base de dados da SEFAZ") + E("dhRecbto", Now()) + E("chNFe", ch));
    return Ret("retConsSitNFe", NFE, "4.00", Stat(tp, "100", "Autorizado o uso da NF-e") + E("dhRecbto", Now()) + E("chNFe", ch) + prots[ch]);
   case "envEvento":
    // Event signatures, event types and sequence numbers are never checked here, unlike the SEFAZ.
    // The only thing that varies is 135 or 136, depending on whether the key was authorised by
    // this process.
    return Ret("retEnvEvento", NFE, "1.00", E("idLote", T(p, "idLote")) + Stat(T(p, "tpAmb"), "128", "Lote de Evento Processado") + E("cOrgao", T(p, "cOrgao")) +
     string.Concat(All(p, "evento").Select(v => "<retEvento versao=\"1.00\"><infEvento>" + Stat(T(v, "tpAmb"),
      prots.ContainsKey(T(v, "chNFe")) ? "135" : "136", prots.ContainsKey(T(v, "chNFe")) ? "Evento registrado e vinculado a NF-e" : "Evento registrado, mas não vinculado a NF-e") +
      Echo(v, "chNFe", "tpEvento", "nSeqEvento") + E("dhRegEvento", Now()) + E("nProt", Num()) + "</infEvento></retEvento>")));
   case "inutNFe":
    // The request's signature, number range and series are not checked here. Every request is
    // homologated with a fresh protocol, unlike the SEFAZ, which requires a signed request.
    return Ret("retInutNFe", NFE, "4.00", "<infInut>" + Stat(tp, "102", "Inutilização de número homologado") +
               Echo(p, "cUF", "ano", "CNPJ", "mod", "serie", "nNFIni", "nNFFin") + E("dhRecbto", Now()) + E("nProt", Num()) + "</infInut>");
   case "consStatServ":
    // The status is always 107, whereas the real service can also report that it is stopped.
    return Ret("retConsStatServ", NFE, "4.00", Stat(tp, "107", "Serviço em Operação") + cUF + E("dhRecbto", Now()) + E("tMed", "1"));
  }
  throw new Exception("Mensagem NF-e desconhecida: " + p.LocalName);
 }

 static string Dist(XmlElement p)
 {
  long ult = long.Parse("0" + T(p, "ultNSU"));
  // Every stored document after ultNSU comes back in one batch, whatever CNPJ the request names.
  // For example, ultNSU 2 with five stored documents returns NSU 3 to 5. The national environment
  // returns only documents of interest to the requesting CNPJ and caps each batch at 50.
  var docs = procs.Select((x, i) => new { x, n = i + 1L }).Where(o => o.n > ult).ToList();
  string max = E("maxNSU", procs.Count.ToString("D15"));
  if (docs.Count == 0) return Ret("retDistDFeInt", NFE, "1.01", Stat(T(p, "tpAmb"), "137", "Nenhum documento localizado") + E("dhResp", Now()) + E("ultNSU", ult.ToString("D15")) + max);
  return Ret("retDistDFeInt", NFE, "1.01", Stat(T(p, "tpAmb"), "138", "Documento localizado") + E("dhResp", Now()) + E("ultNSU", docs.Last().n.ToString("D15")) + max +
             "<loteDistDFeInt>" + string.Concat(docs.Select(o => "<docZip NSU=\"" + o.n.ToString("D15") + "\" schema=\"procNFe_v4.00.xsd\">" + Zip(o.x) + "</docZip>")) + "</loteDistDFeInt>");
 }

 // ---------------------------------------------------------------- MDF-e
 static string MDFe(XmlElement p)
 {
  string tp = T(p, "tpAmb"), ch;
  switch (p.LocalName)
  {
   case "MDFe":
    return Ret("retMDFe", MDF, "3.00", E("tpAmb", tp) + E("cUF", T(p, "cUF")) + E("verAplic", "STUB-1.00") + E("cStat", "104") + E("xMotivo", "Arquivo processado") +
               Prot(p, "MDFe", "3.00", "o MDF-e"));
   case "consSitMDFe":
    ch = T(p, "chMDFe");
    return Ret("retConsSitMDFe", MDF, "3.00", prots.ContainsKey(ch) ? Stat(tp, "100", "Autorizado o uso do MDF-e") + prots[ch] : Stat(tp, "217", "Rejeição: MDF-e não consta na base de dados da SEFAZ"));
   case "eventoMDFe":
    // Each MDF-e event is registered with 135, even if its key was never authorised here and its
    // signature is absent. The real service checks both.
    return Ret("retEventoMDFe", MDF, "3.00", "<infEvento>" + Stat(tp, "135", "Evento registrado e vinculado a MDF-e") + Echo(p, "cOrgao", "chMDFe", "tpEvento", "nSeqEvento") +
               E("dhRegEvento", Now()) + E("nProt", Num()) + "</infEvento>");
   case "consStatServMDFe":
    // As with the NF-e, the status is always 107.
    return Ret("retConsStatServMDFe", MDF, "3.00", Stat(tp, "107", "Serviço em Operação") + E("cUF", T(p, "cUF")) + E("dhRecbto", Now()) + E("tMed", "1"));
  }
  throw new Exception("Mensagem MDF-e desconhecida: " + p.LocalName);
 }
 // ---------------------------------------------------------------- NFS-e (ABRASF 2.02)
 static string Msg(string tag, string cod, string msg, string cor) =>
  "<" + tag + " xmlns=\"http://www.abrasf.org.br/nfse.xsd\"><ListaMensagemRetorno><MensagemRetorno>" + E("Codigo", cod) + E("Mensagem", msg) + E("Correcao", cor) +
  "</MensagemRetorno></ListaMensagemRetorno></" + tag + ">";

 static string NfseEnvio(XmlDocument d)
 {
  const string R = "EnviarLoteRpsSincronoResposta";
  if (!Signed(d, 2)) return Msg(R, "E160", "Assinatura do RPS ou do lote ausente ou inválida.", "Assine o RPS e o lote com o certificado do prestador.");
  var rps = All(d, "InfDeclaracaoPrestacaoServico").ToList();
  if (rps.Any(r => T(Find(r, "Prestador"), "CpfCnpj") == ""))
   return Msg(R, "E46", "CPF/CNPJ do prestador não informado.", "Informe o CPF/CNPJ do prestador em Prestador/CpfCnpj.");
  string lista = "";
  foreach (var r in rps)
  {
   var c = Load("<CompNfse xmlns=\"http://www.abrasf.org.br/nfse.xsd\"><Nfse versao=\"2.02\"><InfNfse>" + E("Numero", (nfse.Count + 1).ToString()) +
                E("CodigoVerificacao", Guid.NewGuid().ToString("N").Substring(0, 9).ToUpper()) + E("DataEmissao", Now()) +
                "<PrestadorServico>" + E("RazaoSocial", "PRESTADOR " + T(Find(r, "Prestador"), "CpfCnpj")) + "</PrestadorServico><DeclaracaoPrestacaoServico>" +
                r.ParentNode.InnerXml + "</DeclaracaoPrestacaoServico></InfNfse></Nfse></CompNfse>");
   nfse.Add(c);
   lista += c.OuterXml;
  }
  return "<" + R + " xmlns=\"http://www.abrasf.org.br/nfse.xsd\">" + E("NumeroLote", T(d, "NumeroLote")) + E("DataRecebimento", Now()) + E("Protocolo", Num()) +
         "<ListaNfse>" + lista + "</ListaNfse></" + R + ">";
 }

 static XmlDocument Issued(Func<XmlDocument, bool> f) => nfse.FirstOrDefault(f);

 static string NfseConsulta(XmlDocument d)
 {
  var id = Find(d, "IdentificacaoRps");
  var c = Issued(n => new[] { "Numero", "Serie", "Tipo" }.All(t => T(Find(n, "IdentificacaoRps"), t) == T(id, t)));
  if (c == null) return Msg("ConsultarNfseRpsResposta", "E92", "RPS " + T(id, "Numero") + " série " + T(id, "Serie") + " não encontrado na base de dados.", "Verifique o número, a série e o tipo do RPS.");
  return "<ConsultarNfseRpsResposta xmlns=\"http://www.abrasf.org.br/nfse.xsd\">" + c.OuterXml + "</ConsultarNfseRpsResposta>";
 }

 static string NfseCancela(XmlDocument d)
 {
  const string R = "CancelarNfseResposta";
  var p = Find(d, "Pedido");
  if (!Signed(d, 1)) return Msg(R, "E160", "Assinatura do pedido ausente ou inválida.", "Assine o pedido de cancelamento.");
  if (Issued(n => T(n, "Numero") == T(p, "Numero")) == null) return Msg(R, "E78", "NFS-e " + T(p, "Numero") + " não encontrada.", "Informe o número de uma NFS-e emitida.");
  return "<" + R + " xmlns=\"http://www.abrasf.org.br/nfse.xsd\"><RetCancelamento><NfseCancelamento><Confirmacao>" + p.OuterXml + E("DataHora", Now()) +
         "</Confirmacao></NfseCancelamento></RetCancelamento></" + R + ">";
 }

 // ---------------------------------------------------------------- eSocial and EFD-Reinf
 static string EsocEnvio(XmlElement p)
 {
  string prot = "1.2." + Num();
  sped[prot] = p;
  return "<eSocial xmlns=\"http://www.esocial.gov.br/schema/lote/eventos/envio/retornoEnvio/v1_1_0\"><retornoEnvioLoteEventos><ideEmpregador>" +
         Echo(Find(p, "ideEmpregador"), "tpInsc", "nrInsc") + "</ideEmpregador><status>" + E("cdResposta", "201") + E("descResposta", "Lote Recebido com Sucesso.") +
         "</status><dadosRecepcaoLote>" + E("dhRecepcao", Now()) + E("versaoAplicativoRecepcao", "STUB-1.00") + E("protocoloEnvio", prot) +
         "</dadosRecepcaoLote></retornoEnvioLoteEventos></eSocial>";
 }

 static string EsocConsulta(string prot)
 {
  const string H = "<eSocial xmlns=\"http://www.esocial.gov.br/schema/lote/eventos/envio/retornoProcessamento/v1_3_0\"><retornoProcessamentoLoteEventos>";
  if (!sped.ContainsKey(prot) || sped[prot].LocalName != "eSocial")
   return H + "<status>" + E("cdResposta", "501") + E("descResposta", "Protocolo " + prot + " não encontrado.") + "</status></retornoProcessamentoLoteEventos></eSocial>";
  var p = sped[prot];
  return H + "<ideEmpregador>" + Echo(Find(p, "ideEmpregador"), "tpInsc", "nrInsc") + "</ideEmpregador><status>" + E("cdResposta", "201") +
         E("descResposta", "Lote processado com sucesso.") + "</status><dadosRecepcaoLote>" + E("protocoloEnvio", prot) + "</dadosRecepcaoLote><retornoEventos>" +
         string.Concat(All(p, "evento").Select(v => "<evento Id=\"" + v.GetAttribute("Id") + "\">" + (Signed(Find(v, "eSocial"), 1, "rsa-sha256")
          ? "<processamento>" + E("cdResposta", "201") + E("descResposta", "Sucesso.") + "</processamento><recibo>" + E("nrRecibo", "1.1." + Once(prot + v.GetAttribute("Id"))) + "</recibo>"
          : "<processamento>" + E("cdResposta", "401") + E("descResposta", "Evento não processado.") + "<ocorrencias><ocorrencia>" + E("codigo", "142") +
            E("descricao", "Assinatura do evento ausente ou inválida.") + "</ocorrencia></ocorrencias></processamento>") + "</evento>")) +
         "</retornoEventos></retornoProcessamentoLoteEventos></eSocial>";
 }

 static string ReinfEnvio(XmlElement p)
 {
  string prot = "1.8." + Num();
  var ide = Find(p, "ideContri");
  sped[prot] = p;
  return "<Reinf xmlns=\"http://www.reinf.esocial.gov.br/schemas/retornoLoteEventos/v1_05_01\"><retornoLoteEventos><ideContribuinte>" + Echo(ide, "tpInsc", "nrInsc") +
         "</ideContribuinte><status>" + E("cdStatus", "0") + E("descRetorno", "Lote recebido com sucesso.") + "</status><retornoEventos>" +
         string.Concat(All(p, "evento").Select(v => "<evento id=\"" + v.GetAttribute("id") + "\"><Reinf><evtTotal><ideRecRetorno><ideStatus>" + (Signed(Find(v, "Reinf"), 1, "rsa-sha256")
          ? E("cdRetorno", "0") + E("descRetorno", "SUCESSO") + "</ideStatus></ideRecRetorno><infoRecEv>" + E("nrProtEntr", prot) + E("dhProcess", Now()) +
            "</infoRecEv><infoTotal>" + E("nrRecArqBase", "1-" + Num()) + "</infoTotal>"
          : E("cdRetorno", "1") + E("descRetorno", "ERRO") + "<regOcorrs>" + E("tpOcorr", "1") + E("codResp", "MS0010") + E("dscResp", "Assinatura do evento ausente ou inválida.") +
            "</regOcorrs></ideStatus></ideRecRetorno>") + "</evtTotal></Reinf></evento>")) + "</retornoEventos></retornoLoteEventos></Reinf>";
 }

 static string ReinfConsulta(string prot)
 {
  bool ok = sped.ContainsKey(prot) && sped[prot].LocalName == "Reinf";
  string n = ok ? Once(prot) : Num();
  return "<Reinf xmlns=\"http://www.reinf.esocial.gov.br/schemas/evtTotalContrib/v1_05_01\"><evtTotalContrib id=\"ID" + n + "\"><ideRecRetorno><ideStatus>" + (ok
   ? E("cdRetorno", "0") + E("descRetorno", "SUCESSO") + "</ideStatus></ideRecRetorno><infoRecEv>" + E("nrProtEntr", prot) + E("dhProcess", Now()) +
     "</infoRecEv><infoTotalContrib>" + E("nrRecArqBase", "1-" + n) + E("indExistInfo", "1") + "</infoTotalContrib>"
   : E("cdRetorno", "1") + E("descRetorno", "ERRO") + "<regOcorrs>" + E("tpOcorr", "1") + E("codResp", "MS1088") + E("dscResp", "Protocolo " + prot + " não encontrado.") +
     "</regOcorrs></ideStatus></ideRecRetorno>") + "</evtTotalContrib></Reinf>";
 }

 // ---------------------------------------------------------------- the vendor's client area
 static string Area(string code, string fn2, string dat)
 {
  if (fn2 == "" || dat == "") return E("Ret", "0") + E("Msg", fn2 == "" ? "Nome do arquivo não informado." : "Conteúdo do arquivo não informado.");
  Directory.CreateDirectory(Path.Combine(folder, code));
  File.WriteAllText(Path.Combine(Path.Combine(folder, code), Path.GetFileName(fn2)), dat);
  return E("Ret", "1");
 }
}
