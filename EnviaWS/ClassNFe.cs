/*
 * Batch-signs and transmits Brazilian fiscal documents (NF-e, MDF-e by mod "58", and municipal
 * service notes when tpNF is 1) to SOAP web services, then files the authorized results. NFeWeb
 * reads a command line into a Cmd1, picks a certificate and walks every XML file in Dir1. For each
 * file it signs into Dir2, adds the QR-code block through infNFeSupl and hands the file to
 * EnviaNFe1. EnviaNFe1 loops over request and reply, dispatching the actual call through
 * EnviaNFeWS. It writes the final proc XML into Dir3, appends fixed-width result lines for event
 * and distribution runs, and can mail the result through SendNfMail. Shared state is only the
 * helper objects created with the instance; all per-run data travels in Cmd1 and local variables.
 */
using System;
using System.IO;
using System.Xml;
using System.Threading;
using System.Security.Cryptography.Xml;
using System.Security.Cryptography.X509Certificates;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Net.Mail;
using System.Net.Security;
using System.Windows.Forms;
using NFe1SP400P;
using NFe2SP400P;
using NFe3SP400P;
using NFe4SP400P;
using NFe4AN400P;
using NFe5SP400P;
using NFe6SP400P;
using NFe8AN100P;
using MDFe1SVRS300P;
using MDFe3SVRS300P;
using MDFe4SVRS300P;
using MDFe6SVRS300P;
using NFs1Go202P;

////////////////////////////////////////////////////////////////////////////////////////////////////

public class ClassNFe /////////////////////////////////////////////////////////////////////////////
{
 private ClassConio  Conio   = new ClassConio();
 private ClassBD1    BD1     = new ClassBD1();
 private ClassCertDig CerD   = new ClassCertDig();
 private ClassXml    Xml2    = new ClassXml();
 private ClassMail   Mail    = new ClassMail();

 ////////////////////////////////////////////////////////////////////////////////////////////////

 private string     m58      = "58";
 private string     m65      = "65";
 
 ////////////////////////////////////////////////////////////////////////////////////////////////
 
public struct Cmd1
{
 /// <summary>
 /// 0 selects the NF-e/MDF-e paths; 1 selects the service-note (RPS) paths, which also make cMun
 /// mandatory and route web-service lookup by municipality instead of state.
 /// </summary>
 public int    tpNF;
 /// <summary>
 /// Emission type; 9 changes the QR code layout and is looked up as 1 by TpEmi9, while 6 and other
 /// non-1 values pick the contingency service keys in EnviaNFeWS.
 /// </summary>
 public int    tpEmis;
 /// <summary>
 /// When 1, the finished XML is also mailed to the recipient address found inside the document.
 /// </summary>
 public int    mail2;
 public string cMun;
 public string sUF;
 public string cUF;
 public string mail1;
 public string verW;
 public string mod;
 public string tpAmb;
 /// <summary>
 /// Input folder scanned for *.xml; every processed file is deleted from here whatever the outcome.
 /// </summary>
 public string di1;
 /// <summary>
 /// Receives the signed copy of each input file under the same file name.
 /// </summary>
 public string di2;
 /// <summary>
 /// Receives the final authorized/proc XML files and the distribution folder tree.
 /// </summary>
 public string di3;
 /// <summary>
 /// CSC id and code are concatenated into the hashed part of the NFC-e QR code; only the id is
 /// written in clear into the URL.
 /// </summary>
 public string cscId;
 public string cscCo;
 public string xNam;
 public string xSer;
 public string xPin;
}

////////////////////////////////////////////////////////////////////////////////////////////////////

 public int NFeWeb() // NF-e (BD Web)
 {
  // Reads all parameters, signs each input file as ctr requires, sends it and returns 1 when at
  // least one file was sent (or signed, for ctr 209/210) with a non-zero result, else 0. Missing
  // required items return 0 before any file is touched.
  Cmd1 cmd1   = new Cmd1();

  int  ctr,e,i;
  // Counts successes: EnviaNFe1 results for sending actions, or one per signed file for 209/210.
  int  n      = 0;

  bool ok;

  string s,tag1,tag2,fn1,fnTmp,fn2,fna1;

  DirectoryInfo di;
  FileInfo[]    dfi;

  X509Certificate2 x509c2 = new X509Certificate2();

  DialogBox1 DiaL = new DialogBox1("NF",300,80); // NF-e

  try
  {
   // GetCmdItem2 items are required and abort the run when empty; GetCmdItem1 items are optional
   // and may stay empty.
   if ((s = Conio.GetCmdItem2("ctr")) == "")        return(0); // NF-e

   ctr = Conio.atoi(s);

   if ((cmd1.sUF      = Conio.GetCmdItem2("sUF"))   == "") return(0); // NF-e
   if ((cmd1.cUF      = Conio.GetCmdItem2("cUF"))   == "") return(0); // NF-e
   cmd1.mail1         = Conio.GetCmdItem1("Mail1");
   s                  = Conio.GetCmdItem1("Mail2");
   cmd1.mail2         = Conio.atoi(s);
   if ((cmd1.verW     = Conio.GetCmdItem2("verW"))  == "") return(0); // NF-e
   cmd1.mod           = Conio.GetCmdItem1("mod");
   if ((s = Conio.GetCmdItem2("tpNF"))   == "")     return(0); // NF-e
   cmd1.tpNF          = Conio.atoi(s);
   if ((s = Conio.GetCmdItem2("tpEmis")) == "")     return(0); // NF-e
   cmd1.tpEmis        = Conio.atoi(s);
   if ((cmd1.tpAmb    = Conio.GetCmdItem2("tpAmb")) == "") return(0); // NF-e
   if ((cmd1.di1      = Conio.GetCmdItem2("Dir1"))  == "") return(0); // NF-e

   try{
   di                 = new DirectoryInfo(cmd1.di1);
   // The file list is taken once here, before Dir2 and Dir3 are created, so files added later in
   // the run are not seen.
   dfi                = di.GetFiles(NameXmlDir());}
   catch (Exception e1) 
   {BD1.MsgBoxStop1("Erro ao inicializar a pasta 1.\n"+cmd1.di1+"\n"+e1.Message,"NFeWeb (Catch)");return(0);}

   if ((cmd1.di2      = Conio.GetCmdItem2("Dir2"))  == "") return(0); // NF-e
   BD1.mkdir(cmd1.di2);

   if ((cmd1.di3      = Conio.GetCmdItem2("Dir3"))  == "") return(0); // NF-e
   BD1.mkdir(cmd1.di3);

   cmd1.cscId         = Conio.GetCmdItem1("CscId");
   cmd1.cscCo         = Conio.GetCmdItem1("CscCo");
   cmd1.xNam          = Conio.GetCmdItem1("CertN");
   cmd1.xSer          = Conio.GetCmdItem1("CertS");
   cmd1.xPin          = Conio.GetCmdItem1("CertP");

   // Prot is passed to Mail.ProtST1 only when present; ProtST2 output is later appended to status
   // (206) messages.
   if ((s = Conio.GetCmdItem1("Prot")) != "") Mail.ProtST1(s);

   if (cmd1.tpNF == 1)
   {
    if ((cmd1.cMun  = Conio.GetCmdItem2("cMun"))  == "") return(0); // NF-e
   }
   else cmd1.cMun = "";

   // tag1 is the outer element to sign and tag2 the element carrying the Id attribute. For example
   // tpNF 0, mod "55", ctr 204 gives tag1 "evento" and tag2 "infEvento", while mod "58" gives
   // "eventoMDFe". Any other combination leaves tag2 empty, so the files are sent unsigned.
   if      (cmd1.tpNF!=0 && (ctr==201 || ctr==210)) tag1 = "Rps";
   else if (cmd1.tpNF!=0 && ctr==204)               tag1 = "Pedido";
   else if (cmd1.tpNF==0 && (ctr==201 || ctr==202 || ctr==203 || ctr==209 || ctr==210)) tag1 = cmd1.mod==m58 ? "MDFe"  : "NFe";
   else if (cmd1.tpNF==0 && ctr==204)               tag1 = cmd1.mod==m58 ? "eventoMDFe" : "evento";
   else if (cmd1.tpNF==0 && ctr==205)               tag1 = "inutNFe";
   else                                             tag1 = "";

   if      (cmd1.tpNF!=0 && (ctr==201 || ctr==210)) tag2 = "InfDeclaracaoPrestacaoServico";
   else if (cmd1.tpNF!=0 && ctr==204)               tag2 = "InfPedidoCancelamento";
   else if (cmd1.tpNF==0 && (ctr==201 || ctr==202 || ctr==203 || ctr==209 || ctr==210)) tag2 = cmd1.mod==m58 ? "infMDFe"  : "infNFe";
   else if (cmd1.tpNF==0 && ctr==204)               tag2 = "infEvento";
   else if (cmd1.tpNF==0 && ctr==205)               tag2 = "infInut";
   else                                             tag2 = "";

   BD1.SetStatus(DiaL,"Selecionando certificado");
   // A null result disables signing and sending for every file, but the input files are still
   // deleted by the block at the end of the loop.
   x509c2 = CerD.SelCert1(cmd1.xNam,cmd1.xSer,1);
   // Clears the tr4 result file so each run's event and distribution lines start fresh.
   BD1.remove2(BD1.NameTr4());

   foreach(FileInfo dfi1 in dfi)                        // NF-e while lote de xml
   {
    // fna1 is the input name without extension, later reused for the .tmp companion and the final
    // file name in Dir3.
    fna1  = NameXml100(dfi1.Name);
    fn1   = cmd1.di1+"\\"+dfi1.Name;
    fn2   = cmd1.di2+"\\"+dfi1.Name;
    // For a consult (203) an optional .tmp file with the same base name holds the original
    // document; it is signed into Dir2 so the reply's protocol can be joined with it into the
    // final proc XML.
    if (cmd1.tpNF==0 && ctr==203)
    {i  = 1; fnTmp=NameXml203(cmd1.di1,fna1);}
    else {i = 0; fnTmp="";}

    // e is 1 when the file must be signed. Signing is skipped when there is no tag2, when the .tmp
    // companion is missing for a consult, or when a signed copy already exists in Dir2 for
    // 202/203.
    if (x509c2 == null) e = 0;
    else
    {
     e = 1;
     if (tag2 == "") e = 0;
     if (i==1 && !File.Exists(fnTmp)) e = 0;
     if (cmd1.tpNF==0 && (ctr==202 || ctr==203) && File.Exists(fn2)) e = 0;

     ok = true;

     // Even without signing, the certificate PIN is set so the TLS client certificate used by the
     // web service call can be opened.
     if (e==0) CerD.SetPassCert(x509c2,cmd1.xPin);
     else      // Assinar
     {
      BD1.SetStatus(DiaL,"Assinando");
      // The source to sign is the .tmp document for consults and the input file otherwise; the
      // result always lands at fn2.
      s = i==1 ? fnTmp : fn1;

      // The last argument is 99 for events (204) and 1 for other actions.
      if (CerD.SignFileXml(DiaL,s,fn2,x509c2,cmd1.xPin,1,0,
                           tag1,0,
                           tag2,0,
                           tag2,"Id",0,ctr==204 ? 99 : 1)==0) ok = false;

      if (ok && cmd1.tpNF==1 && (ctr==201 || ctr==210)) // NF-e
      {
       // Service-note batches get a second signature over LoteRps, applied to the already signed
       // fn2, so the inner RPS signature is included in the batch signature.
       if (CerD.SignFileXml(DiaL,fn2,fn2,x509c2,cmd1.xPin,1,0,
                            "EnviarLoteRpsSincronoEnvio",0,
                            "LoteRps",0,
                            "LoteRps","Id",0,1)==0) ok = false;
      }

      // The QR-code block is added only after signing, outside the signed element; a 0 here means
      // fn2 has already been removed.
      if (ok && cmd1.tpNF==0 &&                         // NF-e
          infNFeSupl(cmd1,fn2,ctr)==0) ok = false;
     }

     if (ok)
     {
      // 209 and 210 only sign; no transmission is done.
      if (ctr==209 || ctr==210) n++;
      else n += EnviaNFe1(DiaL,cmd1,ctr,x509c2,e==0 || i==1 ? fn1 : fn2,i==1 ? fn2 : "",fna1);
     }
    }

// Bloco sempre executado
     BD1.remove2(fn1);                                   // Sempre apaga o Envio se existe
     // An empty fnTmp is passed here when the action is not a consult.
     BD1.remove2(fnTmp);
     // For consults the signed copy in Dir2 is only a work file, so it is removed; for other
     // actions it stays as the signed output.
     if (e==1 && i==1) BD1.remove2(fn2);
     // Events are processed one file per run; the remaining input files are left for later runs.
     if (ctr==204) break;                               // Evento encerra a busca
   }                                                    // Fim while lote de xml
// Bloco sempre executado
   if (ctr==210 && n>=1) BD1.MsgBoxInfo1("Assinado com sucesso.","NFeWeb");
  }                                                     // Fim 1. try
  catch(Exception e1)
  {BD1.MsgBoxStop1("Erro em NFeWeb:\n"+e1.Message,"NFeWeb (Catch)");}

  // Exceptions caught above leave n as counted so far.
  if (n<1) return(0);
  return(1);
 }

////////////////////////////////////////////////////////////////////////////////////////////////////

 public int infNFeSupl(Cmd1 cmd1,string fn2,int ctr) // NF-e
 {
  // Returns 1 when nothing needed changing or the QR block was written, 0 after removing fn2 on
  // any failure. Documents whose mod is neither "58" nor "65", or actions outside
  // 201/202/203/209/210, return 1 untouched.
  int a,e,i;
  int n     =  1;

  string s,xml,mod,cha,dia,vNF,dig,urlQr,urlCha,qrCode,tagEnd;

  System.Xml.XmlDocument Xmldoc1 = new System.Xml.XmlDocument();
  ClassBank BAH1 = new ClassBank(); // Hash

  Xmldoc1.Load(fn2);

  mod = Xml2.GetTag2(Xmldoc1,"mod",0);
  if (mod==m58 || mod==m65)
  {
   if (ctr==201 ||  ctr==202 || ctr==203 || ctr==209 || ctr==210)
   {
    n = 0;
    // Service key: MDF-e always uses "SVRS0"+mod, NFC-e uses the state code padded with "000",
    // e.g. sUF "35" and mod "65" give "35000065".
    s = mod==m58 ? "SVRS0"+mod : cmd1.sUF+"000"+mod;

    urlQr = BD1.FindUrlWebServ(211,s,cmd1.verW,TpEmi9(cmd1.tpEmis),cmd1.tpAmb,0);
    if (urlQr=="") BD1.MsgBoxStop1("Endereço QR Code não encontrado.",mod==m58 ? "infMDFeSupl" : "infNFeSupl");
    else
    {
    // MDF-e has no urlChave element, so a placeholder keeps the empty check below from failing.
    urlCha = mod==m58 ? "x" : BD1.FindUrlWebServ(212,s,cmd1.verW,TpEmi9(cmd1.tpEmis),cmd1.tpAmb,0);
    if (urlCha=="")  BD1.MsgBoxStop1("Endereço consulta NF não encontrado.","infNFeSupl");
    else
    {
// Montar qrCode
    cha = Xml2.GetAtt1(Xmldoc1,mod==m58 ? "infMDFe" : "infNFe","Id",0).Substring(mod==m58 ? 4 : 3);

    if (mod==m58 && cmd1.tpEmis<=8)
     qrCode = urlQr+"?chMDFe="+cha+"&tpAmb="+cmd1.tpAmb;
    else
    if (mod==m65 && cmd1.tpEmis<=8)
    {
     // Only the CSC code is hidden inside the hash. The URL carries key|2|tpAmb|cscId|hash, where
     // the hash covers the same text with the CSC code appended.
     s   = cha+"|2|"+cmd1.tpAmb+"|"+cmd1.cscId+cmd1.cscCo;
     qrCode = urlQr+"?p="+cha+"|2|"+cmd1.tpAmb+"|"+cmd1.cscId+"|"+BAH1.HashCode1(s,1,0);
    }
    else
    if (mod==m58 && cmd1.tpEmis==9)
    {
     s   = ""; // Aguardar definição do cálculo
     qrCode = urlQr+"?chMDFe="+cha+"&tpAmb="+cmd1.tpAmb+"&sign="+s;
    }
    else
    if (mod==m65 && cmd1.tpEmis==9)
    {
     // The offline (tpEmis 9) layout also carries the emission day derived from dhEmi, the total
     // vNF and the signature DigestValue converted by atohexa, all of which enter the hashed text.
     s   = Xml2.GetTag2(Xmldoc1,"dhEmi",0);    dia=Conio.utctodat1(s);
     vNF = Xml2.GetTag2(Xmldoc1,"vNF",0);
     s   = Xml2.GetTag2(Xmldoc1,"DigestValue",0);   dig=Conio.atohexa(s);
     s   = cha+"|2|"+cmd1.tpAmb+"|"+dia+"|"+vNF+"|"+dig+"|"+cmd1.cscId+cmd1.cscCo;
     qrCode = urlQr+"?p="+cha+"|2|"+cmd1.tpAmb+"|"+dia+"|"+vNF+"|"+dig+"|"+cmd1.cscId+"|"+BAH1.HashCode1(s,1,0);
    }
    else qrCode = "";

// Gravar qrCode
    s   = Xmldoc1.OuterXml;
    tagEnd = mod==m58 ? "</infMDFe>" : "</infNFe>";
    xml = "";
    // Text splice instead of DOM insertion. With s = "<NFe><infNFe>…</infNFe><Signature…/></NFe>",
    // the scan finds the first "</infNFe>" and sets a just past it. The supplement is inserted
    // there and the rest, starting with the Signature element, is appended, so the signed infNFe
    // content stays unchanged.
    e   = s.Length;
    i   = tagEnd.Length;

    for (a=0;a<e;a++)
    {
     if (Conio.Substring2(s,a,i)==tagEnd)
     {
      a += i;
      xml = Conio.Substring2(s,0,a);
      break;
     }
    }

    // If the closing tag never appears, xml stays empty and the file is rejected instead of being
    // saved without a QR code.
    if (xml=="") BD1.MsgBoxStop1("Tag "+tagEnd+" não encontrada.",mod==m58 ? "infMDFeSupl" : "infNFeSupl");
    else
    {
    if (mod==m58)
     xml = xml+Xml2.fpXmlt1("infMDFeSupl")+Xml2.fpXmlsC("qrCodMDFe",qrCode)+Xml2.fpXmlt2("infMDFeSupl");
    if (mod==m65)
     xml = xml+Xml2.fpXmlt1("infNFeSupl")+Xml2.fpXmlsC("qrCode",qrCode)+
               Xml2.fpXmlsa("urlChave",urlCha)+Xml2.fpXmlt2("infNFeSupl");
    xml = xml+Conio.Substring2(s,a,e-a);

    // Overwrites the signed file in place with the spliced text.
    i = BD1.SaveFileW1(fn2,xml);
    if (i==0) BD1.MsgBoxStop1("Erro ao gravar o arquivo com o QR Code.",mod==m58 ? "infMDFeSupl" : "infNFeSupl");
    else n = 1;
    }
    }
    }

// Processamento final de retorno
    if (n==0) BD1.remove2(fn2);
   }
  }
  return(n);
 }

////////////////////////////////////////////////////////////////////////////////////////////////////

 public int EnviaNFe1(DialogBox1 DiaL,Cmd1 cmd1,int ctr,X509Certificate2 x509c2,
                      string fn12,string fnaux,string fna1) // NF-e
 {
 // Sends fn12 and interprets the reply, returning 1 when the outcome counts as done and 0
 // otherwise. It shows one summary message unless stop was set, and deletes fn12 only when i stays
 // 1 and stop is false.
 int a,e;
 int i       =  1;
 int n       =  0;
 // Up to 15 receipt polls are allowed only when the run began as a batch send (201); a run that
 // starts at 202 polls once.
 int nMax    = ctr==201 ? 15 : 1;
 int ret     =  0;

 long ab;

 bool stop   = false;

 string ac="",ad,ae,af,num;
 string ver="",nRec="";
 string cdr1,cdr2,msg="",pth="";

 XmlDocument Xmldoc1 = new XmlDocument();
 XmlDocument Xmldoc2 = new XmlDocument();

 try
 {
  BD1.SetStatus(DiaL,"Transmitindo");
  Xmldoc1.Load(fn12);

  // Document number, or key, shown in the message. It uses nNF/nMDF for sends and chNFe/chMDFe for
  // other actions, and Numero for service notes.
  num = Xml2.GetTag2(Xmldoc1,cmd1.tpNF==0 ? cmd1.mod==m58 ? (ctr==201 ? "nMDF" : "chMDFe") : (ctr==201 ? "nNF" : "chNFe") : "Numero",0);

  // Each pass sends one request. continue is used only to move from the batch send to receipt
  // polling and to repeat polls while the batch is still processing; every other outcome ends with
  // break.
  while(true) // Reenvio de lote OK com retorno NOK temporario
  {
  if (cmd1.tpNF==0 && ctr==202)
  {
   n++;
   BD1.SetStatus(DiaL,"Aguardando retorno "+n);

   // The first poll happens immediately after the send; later polls wait one second each, so 15
   // polls span about 14 seconds.
   if (n>=2) System.Threading.Thread.Sleep(1000);

   ac = Xml2.CabXml1Utf(0)+
        Xml2.CabXml2NF1(cmd1.mod==m58 ? "consReciMDFe" : "consReciNFe",cmd1.mod==m58 ? 1 : 0,ver)+
        Xml2.fpXmlsa("tpAmb",cmd1.tpAmb)+
        Xml2.fpXmlsa("nRec",nRec)+
        Xml2.fpXmlt2(cmd1.mod==m58 ? "consReciMDFe" : "consReciNFe");
  }

  Xmldoc1.PreserveWhitespace = false;

  // Polls send the consReci text built above, not fn12, which still holds the original batch and
  // is reloaded later for the proc.
  if (cmd1.tpNF==0 && ctr==202) Xmldoc1.LoadXml(ac);
  else                          Xmldoc1.Load(fn12);

  // Size is measured on the serialized XML characters: 2048000 for MDF-e and 500000 for NF-e;
  // service notes are not checked.
  if (cmd1.tpNF==0 && Xmldoc1.OuterXml.Length > (cmd1.mod==m58 ? 2048000 : 500000))
                   {BD1.MsgBoxStop1("Arquivo maior que "+(cmd1.mod==m58 ? "2048" : "500")+" kB não pode ser enviado.",NamAct(ctr)); stop = true; break;}

  // An empty string means EnviaNFeWS already reported the failure, so the run stops without a
  // second message.
  ac    = EnviaNFeWS(cmd1,ctr,x509c2,Xmldoc1);
  if (ac=="") {stop = true; break;}  // Parar
  
  // The raw reply is kept in a log chosen by NameLog, with a separate name for polls (202).
  BD1.SaveFileW1(BD1.NameLog(ctr==202 ? 1 : 0),ac+"\r\n");

  try      {Xmldoc2.LoadXml(ac);}
  catch(Exception e1) {BD1.MsgBoxStop1("Erro ao carregar o retorno do web service.\n\n"+e1.Message,NamAct(ctr)+" (Catch)"); stop = true; break;}

  BD1.SetStatus(DiaL,"Processando retorno");

  cdr1  = cdr2 = "";
  msg   = cmd1.tpAmb=="1" ? "" : "Ambiente de teste "+cmd1.tpAmb+".";

  if (cmd1.tpNF==0)
  {
   // For events a third cStat in the reply means per-event results are listed, so the number
   // prefix and the second status line are left out of the message.
   a    = (Xml2.GetTag2(Xmldoc2,"cStat",2)!="" && ctr==204) ? 2 : 1;

   // Index 0 is the batch or request status and index 1 the first document's status; e.g. a
   // processed batch reply gives cdr1 "104" and cdr2 the note's cStat.
   cdr1 = Xml2.GetTag2(Xmldoc2,"cStat",0);
   ac   = Xml2.GetTag2(Xmldoc2,"xMotivo",0);
   cdr2 = Xml2.GetTag2(Xmldoc2,"cStat",1);
   ad   = Xml2.GetTag2(Xmldoc2,"xMotivo",1);

   if (num!="" && a==1) msg += xMot1(msg)+(ctr<=202 ? (cmd1.mod==m58 ? "MDF " : "NF ") : "Chave ")+num; // NFe

   if ((ctr==201 || ctr==202) && Cdr104(cdr1,cdr2)==1) {}
   else msg += xMot1(msg)+cdr1+" - "+ac;

   if (ctr!=203 && a==1 && (cdr2!="" || ad!="")) msg += xMot1(msg)+cdr2+" - "+ad;

   // A synchronous send that is already processed is treated as a poll from here on, so the 202
   // branch below writes the proc from this same reply.
   if (ctr==201 && Cdr104(cdr1,cdr2)==1) ctr = 202; // Reenvia Consulta da Recepcao
  }
  else // NFs
  {
   if (cmd1.tpNF==1)
   {
     msg += xMot1(msg)+(ctr<=203 ? "RPS " : "NF ")+num; // NFs

     cdr1 = Xml2.GetTag2(Xmldoc2,"Codigo",0);
     ac = Xml2.GetTag2(Xmldoc2,"Mensagem",0);

     if (cdr1!="" || ac!="") msg += xMot1(msg)+cdr1+" - "+Conio.ConvUtf8Ansi(ac);

     ac = Xml2.GetTag2(Xmldoc2,"Correcao",0);
     if (ac!="") msg +=     xMot1(msg)+Conio.ConvUtf8Ansi(ac);

     // Service notes return no status code on success, so an empty Codigo with both Numero and
     // CodigoVerificacao present is marked "OK" for the save branch below.
     if (ctr<=203 && cdr1=="")
     {
      ac = Xml2.GetTag2(Xmldoc2,"Numero",0);
      if (ac!="") msg += xMot1(msg)+"NF "+ac; else msg += xMot1(msg)+"Número da NF não retornado.";

      ad = Xml2.GetTag2(Xmldoc2,"CodigoVerificacao",0);
      if (ad!="") {} else msg += xMot1(msg)+"Código da NF não retornado.";

      if (ac!="" && ad!="") {cdr1="OK";      msg += xMot1(msg)+"Autorizado o uso da NF.";}
     }
     else
     {
      if (ctr==204 && cdr1=="" && Xml2.GetTag2(Xmldoc2,"Confirmacao",0)!="") {cdr1="OK"; msg += xMot1(msg)+"Cancelamento autorizado.";}
     }
   }

  }

  // cStat 103 makes the loop poll the receipt using the nRec just returned. The send document's
  // versao is reused in the poll header.
  if (cmd1.tpNF==0 && ctr==201 && cdr1=="103")
  {
   ac = cmd1.mod==m58 ? "infMDFe" : "enviNFe";
   ver = Xml2.GetAtt1(Xmldoc1,ac,"versao",0);
   if (ver=="")
                    {i=0; BD1.MsgBoxStop1("Versão "+ac+" não encontrada no arquivo enviado.","Envio"); stop = true; break;}

   // Index -1 is passed to GetTag2 here, unlike the fixed indexes used elsewhere.
   nRec = Xml2.GetTag2(Xmldoc2,"nRec",-1);
   if (nRec=="")
       {i=0; BD1.MsgBoxStop1("Recibo do lote (nRec) não encontrado no retorno.\n\nUtilize a consulta da NF para ver o resultado.","Envio"); stop = true; break;}

   ctr = 202; // Reenvia Consulta da Recepcao
   continue;
  }

  if (cmd1.tpNF==0 && ctr==202 && cdr1=="105") // NF-e // Lote em Processamento
  {
   // Still processing: poll again until nMax is reached, then keep fn12 (i=0) so the consult can
   // be run later.
   if (n<nMax) continue; // Repete enquanto n<nMax

   i=0; msg += "\nUtilize a consulta da NF para ver o resultado.";
  }
  else // Verificar se deve gravar o xml final
  if (cmd1.tpNF==0 && (ctr==202 || ctr==203) && (cdr2=="100" || cdr2=="150")) // NF-e
  {
   // The final name reuses the input base name, e.g. input "lote1.xml" gives Dir3\lote1.xml.
   pth = NameXml900(cmd1.di3,fna1);

   // A consult without its .tmp companion, or one whose final file already exists, counts as done
   // without writing anything.
   if (ctr==203 && !File.Exists(fnaux))
   {ret = 1;}
   else
   if (ctr==203 && File.Exists(pth))
   {ret = 1;}
   else
   {
   // The proc is built from the signed NFe/MDFe element taken from the sent document (or the .tmp
   // for consults) plus the protNFe/protMDFe from the reply. The sent document's versao becomes
   // the proc versao.
   Xmldoc1.Load(ctr==203 ? fnaux : fn12);              // Carrega XML a gravar

   ac = cmd1.mod==m58 ? "infMDFe" : "enviNFe";         // Elemento que guarda versao
   ad = Xml2.GetAtt1(Xmldoc1,ac,"versao",0);
   if (ad=="")
                    {i=0; msg += "\nVersão "+ac+" não encontrada no arquivo enviado.";break;}

   ac = Xml2.CabXml1Utf(0); // Inicio nfeProc mdfeProc
   ac+= Xml2.CabXml2NF1(cmd1.mod==m58 ? "mdfeProc" : "nfeProc",cmd1.mod==m58 ? 1 : 0,ad);

   ae = cmd1.mod==m58 ? "MDFe" : "NFe";                // Garantir a exatidão do hash
   ac+= ad = Xml2.GetTag1(Xmldoc1,ae,-1);
   if (ad=="")
      {i=0; msg += "\nTag "+ae+" não encontrada no arquivo enviado.";break;}

   ae = cmd1.mod==m58 ? "protMDFe" : "protNFe";        // Guardar resultado
   ac+= ad = Xml2.GetTag1(Xmldoc2,ae,-1);
   if (ad=="")
      {i=0; msg += "\nTag "+ae+" não encontrada no retorno.";break;}

   ac+= Xml2.fpXmlt2(cmd1.mod==m58 ? "mdfeProc" : "nfeProc");
   if (BD1.SaveFileW1(pth,ac)==0) {i=0; msg += "\nErro ao gravar o arquivo XML final."; break;} // Grava final

   // Mail goes out only for polls (including a synchronous send switched to 202), not for
   // consults, so a consult does not re-mail a note already mailed.
   if (ctr==202 && (cmd1.mail1!="" || cmd1.mail2==1)) msg += SendNfMail(DiaL,cmd1,pth);

   ret = 1;
   }

  }
  else
  if (cmd1.tpNF==0 && ctr==203 && Conio.atoi(cdr2)>=1) // NF-e CSTAT>0
  {
   // Consult results between 1 and 199 count as success without writing a file; higher values fall
   // through with ret 0.
   if (Conio.atoi(cdr2)<=199) ret = 1; // Ignora NF nao autorizada
  }
  else // NF-e
  if (cmd1.tpNF==0 && ctr==204)
  {
   Xmldoc1.Load(fn12);                                        // Carrega Evento
   // tpEvento 0 (cancellation or correction) accepted with batch 128 and event 135 or 136 gets a
   // procEventoNFe joining the sent evento and the returned retEvento.
   if (tpEvento(Xmldoc1,0)==0 &&  cdr1=="128" &&
      (cdr2=="135" || cdr2=="136")) // Copiar se cancelamento
   {
    ad  = Xml2.GetAtt1(Xmldoc1,"envEvento","versao",0);
    if (ad=="")
                    {i=0; msg += "\nVersão envEvento não encontrada no arquivo enviado.";break;}
    ac  = Xml2.CabXml1Utf(0); // Inicio procEventoNFe
    ac += Xml2.CabXml2NF1("procEventoNFe",0,ad);

    ac+= ad = Xml2.GetTag1(Xmldoc1,"evento",-1);
    if (ad=="")
      {i=0; msg += "\nTag evento não encontrada no arquivo enviado.";break;}

    ac+= ad = Xml2.GetTag1(Xmldoc2,"retEvento",-1);         // Guardar resultado
    if (ad=="")
      {i=0; msg += "\nTag retEvento não encontrada no retorno.";break;}

    ac += Xml2.fpXmlt2("procEventoNFe");
    pth = NameXml900(cmd1.di3,fna1);
    if (BD1.SaveFileW1(pth,ac)==0) {i=0; msg += "\nErro ao gravar o arquivo XML final."; break;} // Grava final

    ret = 1;
   }
   else
   if (tpEvento(Xmldoc1,0)==1 &&  cdr1=="128") // Eventos diversos 210200 210210 210220 210240
   {
    // Each returned key is paired with the status at the next index, because index 0 is the batch
    // status. For two keys, chNFe 0 and 1 go with cStat and xMotivo 1 and 2.
    for (a=-1; (ac=Xml2.GetTag2(Xmldoc2,"chNFe",++a))!="";)
    SaveTr4Evento(ac,Xml2.GetTag2(Xmldoc2,"cStat",a+1),Xml2.GetTag2(Xmldoc2,"xMotivo",a+1));
    ret = 1;
   }
   else
   if (tpEvento(Xmldoc1,0)==2 &&
      (cdr1=="134" || cdr1=="135" || cdr1=="136"))
   {
    ret = 1;
   }
  }
  else // NF-e
  if (cmd1.tpNF==0 && ctr==205 && cdr1=="102")
  {
   pth = NameXml900(cmd1.di3,fna1);

   ac  = Xmldoc2.OuterXml; // Grava final
   if (BD1.SaveFileW1(pth,ac)==0) {i=0; msg += "\nErro ao gravar o arquivo XML final."; break;}

   ret = 1;
  }
  else // NF-e
  if (cmd1.tpNF==0 && ctr==206)
  {
   ret = 1;
  }
  else // NF-e
  if (cmd1.tpNF==0 && ctr==208)
  {
   // The last and maximum NSU are always recorded, as types "2" and "3", even when the query found
   // nothing; an absent tag converts to whatever atol gives for an empty string.
   ac  = Xml2.GetTag2(Xmldoc2,"ultNSU",0);
   ab  = Conio.atol(ac);
   if (ac!="") msg += "\nÚltimo NSU pesquisado: "+ab;
   SaveTr4DistDFe("2",Conio.ltoa(ab),"","","ULTIMO","","NSU","");

   ac  = Xml2.GetTag2(Xmldoc2,"maxNSU",0);
   ab  = Conio.atol(ac);
   if (ac!="") msg += "\nMáximo NSU disponível: "+ab;
   SaveTr4DistDFe("3",Conio.ltoa(ab),"","","MAXIMO","","NSU","");

   if (cdr1=="137" || cdr1=="138") // 137 Nenhum DF localizado. 138 Documento Localizado.
   {
    ret = 1;
   }

   if (cdr1!="138") {} // Encerra se não foram localizados novos xml a partir do ultNSU. Senão desmembra o zip a partir do ultSNU
   else
   {
   pth = BD1.GetTmpWinDir()+"\\ElrivikDFe"; // Criar path temporaria para descompactar
   BD1.mkdir(pth);

   // a is post-incremented, so files are numbered from 1 while the NSU attribute is read at index
   // a-1 of the same docZip.
   for (a=0; (ac=Xml2.GetTag2(Xmldoc2,"docZip",a++))!="";)
   {
    BD1.SetStatus(DiaL,"Gravando arquivo "+a);

    ab = Conio.atol(Xml2.GetAtt1(Xmldoc2,"docZip","NSU",a-1));

    // Each docZip is base64 text; it is decoded, written as a numbered .zip in the temp folder and
    // extracted to the matching numbered .xml.
    byte[] bac = Convert.FromBase64String(ac); // Converter zip para bytes
    ac = pth+"\\"+Conio.itoa2(a)+".zip";
    ad = pth+"\\"+Conio.itoa2(a)+".xml";
    BD1.SaveFileW1(ac,Conio.bytetostr(bac)); // Grava zip no path temporario

    if (BD1.ExtractZipFile(ac,ad)==0) {SaveTr4DistDFe("1","0","","","ERRO AO DESCOMPACTAR ARQUIVO","","MSG",""); ret=2;}
    else
    {
    BD1.remove2(ac);

    Xmldoc1.Load(ad); // Carregar o xml desmembrado

    // The file name prefers the access key and falls back to "NSU"+number; e.g. a resNFe with no
    // chNFe and NSU 42 becomes NSU42-resNFe.xml.
    ae  = Xml2.GetTag2(Xmldoc1,"chNFe",0);
    ac  = ae!="" ? ae : "NSU"+ab;

    if (Xml2.GetTag2(Xmldoc1,"nfeProc",0)!="")
    {
     // e sets the record kind: 0 full notes (including cteProc), 1 summaries, 2 event procs, 3
     // event summaries, 9 anything else. Each kind gets its own folder under Dir3, split by year
     // and month of the document date.
     e   = 0; af = NameXmlDi4(cmd1.di3,"NF",Xmldoc1,"dhEmi");
     ac  = NameXml900(af,ac);
    }
    else
    if (Xml2.GetTag2(Xmldoc1,"cteProc",0)!="")
    {
     e   = 0; af = NameXmlDi4(cmd1.di3,"NF",Xmldoc1,"dhEmi");
     ac  = NameXml900(af,ac);
    }
    else
    if (Xml2.GetTag2(Xmldoc1,"resNFe",0)!="")
    {
     e   = 1; af = NameXmlDi4(cmd1.di3,"Resumo",Xmldoc1,"dhEmi");
     ac  = NameXml900(af,ac+"-resNFe");
    }
    else
    if (Xml2.GetTag2(Xmldoc1,"procEventoNFe",0)!="")
    {
     e   = 2; af = NameXmlDi4(cmd1.di3,"Evento",Xmldoc1,"dhEvento");
     // Events append the NSU to the name, so several events for the same key do not overwrite each
     // other.
     ac  = NameXml900(af,ac+"-procEventoNFe."+ab);
    }
    else
    if (Xml2.GetTag2(Xmldoc1,"resEvento",0)!="")
    {
     e   = 3; af = NameXmlDi4(cmd1.di3,"Evento",Xmldoc1,"dhEvento");
     ac  = NameXml900(af,ac+"-resEvento."+ab);
    }
    else
    {
     e   = 9; af = NameXmlDi4(cmd1.di3,"DFe",Xmldoc1,"dhEvento");
     ac  = NameXml900(af,ac+"-DFe."+ab);
    }

    if (BD1.CopyFile2(ad,ac)==0) {SaveTr4DistDFe("1","0","","","ERRO AO COPIAR ARQUIVO","","MSG",""); ret=2;}
    else
    {
     BD1.remove2(ad);
     // Notes record emission date, name and vNF. Events record the event date, xEvento and a fixed
     // "0.00", with sig NF, NFR, EV, EVR or empty for the other kinds.
     SaveTr4DistDFe("0",Conio.ltoa(ab),ae,
                    Xml2.GetTag2(Xmldoc1,e<=1 ? "dhEmi" : "dhEvento",0),
                    Xml2.GetTag2(Xmldoc1,e<=1 ? "xNome" : "xEvento",0),
                    e<=1 ? Xml2.GetTag2(Xmldoc1,"vNF",0) : "0.00",
                    e==0 ? "NF" : e==1 ? "NFR" : e==2 ? "EV" : e==3 ? "EVR" : "",
                    ac);
    }
    }
   }

   // The temporary folder is removed after all documents, including any .zip or .xml left behind
   // by a failed step.
   BD1.deltree(pth);

   // Extraction or copy errors are only reported; the run still counts as done, because the NSU
   // lines were already written.
   if (ret==2) {msg += "\nErro ao descompactar ou copiar arquivo."; ret=1;}
  }
  }
  else // NFs
  if (cmd1.tpNF==1 && (ctr==201 || ctr==203 || ctr==204) && cdr1=="OK")
  {
   pth = NameXml900(cmd1.di3,fna1);

   if (ctr==203 && File.Exists(pth))
   {ret = 1;}
   else
   {
   // Saves the CompNfse (send or consult) or RetCancelamento fragment with an XML header chosen by
   // DetectaUtf. When the fragment is absent, the whole reply is saved instead.
   ad = Xml2.GetTag1(Xmldoc2,ctr<=203 ? "CompNfse" : (ctr==204 ? "RetCancelamento" :
                                                               ""),-1);
   if (ad=="") ac = Xmldoc2.OuterXml;
   else        ac = Xml2.CabXml1Utf(Conio.DetectaUtf(ad)==2 ? 1 : 0)+ad;

   if (BD1.SaveFileW1(pth,ac)==0) {i=0; msg += "\nErro ao gravar o arquivo XML final."; break;} // Grava final

   if (ctr==201 && (cmd1.mail1!="" || cmd1.mail2==1)) msg += SendNfMail(DiaL,cmd1,pth);

   ret = 1;
   }

  }

  break;  // Encerra

  }

  if (!stop)
  {
  BD1.SetStatus(DiaL,"Fim");

// Bloco sempre executado
  msg += CerD.ValCert(x509c2,1)+(ctr==206 ? Mail.ProtST2() : "");

  // ret 0 shows the summary as an error, anything else as information; certificate validity text
  // is always appended.
  if (ret==0) BD1.MsgBoxStop1(msg,NamAct(ctr));
        else BD1.MsgBoxInfo1(msg,NamAct(ctr));
  }
 }                                                      // Fim 1. try
 catch(Exception e1)
 {i=0; ac = "Erro em EnviaNFe1:\n"+e1;BD1.MsgBoxStop1(ac,NamAct(ctr)+" (Catch)");}

 // Kept on failure so the same request can be retried or consulted later.
 if (i==1 && !stop) BD1.remove2(fn12); // Apaga Envio (Tudo ok)

 return(ret);
 }

////////////////////////////////////////////////////////////////////////////////////////////////////

 public int Cdr104(string cdr1,string cdr2) // NF-e
 {
   // Treats the reply as final: either batch cStat 104, or both the batch and the note at 100.
   if (cdr1=="104") return 1; // Lote processado
   if (cdr1=="100" && cdr2=="100") return 1;
   return 0;
 }


 public string xMot1(string s)
 {
  // Separator that avoids a leading newline: "" stays unchanged, while any existing text gets "\n"
  // before the next part.
  return s!="" ? "\n" : "";
 }

 public int TpEmi9(int tpEmis)
 {
  // Only 9 is remapped, so URL lookups for tpEmis 9 use the entries stored for 1; all other values
  // pass through.
  return tpEmis==9 ? 1 : tpEmis;
 }


 /// <summary>
 /// Classifies the tpEvento at index i: 0 for 110111/110110, 1 for the 2102xx group (sent to the
 /// national service), 2 for 110112 and 9 for anything else, including a missing tag.
 /// </summary>
 public int tpEvento(System.Xml.XmlDocument Xmldoc1,int i) // NF-e // Retorna 0 cancelamento ou 1 eventos de confirmacao
 {
  string s;

  s = Xml2.GetTag2(Xmldoc1,"tpEvento",i);
  if (s=="110111" || s=="110110")    return 0; // Cancelamento / Carta de correção
  else
  if (s=="210200" || s=="210210" || s=="210220" || s=="210240") return 1; // Eventos diversos
  if (s=="110112")                   return 2;
  return 9;
 }

 ////////////////////////////////////////////////////////////////////////////////////////////////////

 public string NamAct(int a) // NF-e (NamAct) // Nome pelo numero
 {
  // Unknown action codes, e.g. 207, fall back to "NF" as the dialog title.
  string s = "NF";

  switch(a)
  {
  case   201: s = "Envio";             break;
  case   202: s = "Retorno";           break;
  case   203: s = "Consulta";          break;
  case   204: s = "Evento";            break;
  case   205: s = "Inutilização";      break;
  case   206: s = "Status";            break;
  case   208: s = "Distribuição";      break;
  case   209: s = "Assinar Off-line";  break;
  case   210: s = "Assinar Xml";       break;
  }
  return s;
 }


////////////////////////////////////////////////////////////////////////////////////////////////////

 public string NameXml100(string s1) // NF-e100
 {
  // Cuts at the first dot, so "a.b.xml" gives "a"; a name without a dot is returned whole.
  int i;

  string s = s1;

  for (i=0;i<s1.Length;i++)
  {
   if (s1[i]=='.')
   {s = s1.Substring(0,i); break;}
  }
  return s;
 }


 public string NameXml203(string dir,string s) // NF-e
 {
  return dir+"\\"+s+".tmp";
 }

 public string NameXml900(string dir,string s)  // NF-e NameXml900
 {
  return dir+"\\"+s+".xml";
 }

 public string NameXmlDi4(string di3,string dir,System.Xml.XmlDocument Xmldoc1,string tag)  // NF-e
 {
  string a,e;

  // With dir "NF" and a date tag whose value starts "YYYY-MM", the result is di3\NF\YYYY\MM, with
  // each level created. Values shorter than 7 characters stop at di3\NF.
  string s = Xml2.GetTag2(Xmldoc1,tag,0);

  if (dir!="")
  {
   di3 = di3+"\\"+dir;
   BD1.mkdir(di3);
  }


  if (s.Length >= 7)
  {
   e = Conio.Substring2(s,0,4);
   a = Conio.Substring2(s,5,2);
   di3 = di3+"\\"+e;
   BD1.mkdir(di3);
   di3 = di3+"\\"+a;
   BD1.mkdir(di3);
  }
  return di3;
 }

////////////////////////////////////////////////////////////////////////////////////////////////////

 public string NameXmlDir() // NF-e999 NameXml999 // *.xml=Manifestações e Distribuição
 {
  // Both the input scan and the distribution output match only this pattern.
  return "*.xml";
 }


 public int SaveTr4Evento(string cha,string cdr,string mot)
 {
  // Field widths 45, 4 and 50 sum to 99, the length kept after chkstr.
  string s = Conio.PutStr(cha,45)+
             Conio.PutStr(cdr,4)+
             Conio.PutStr(mot,50);

  s = Conio.Substring2(Conio.chkstr(s),0,99);

  return BD1.SaveFileA1(BD1.NameTr4(),s+"\r\n");
 }


 public int SaveTr4DistDFe(string typ,string nsu,string cha,string dat,string nam,string val,string sig,string arq)
 {
  // Widths 1, 15, 44, 10, 40, 15, 3 and 200 sum to 328, the length kept after chkstr. typ is "0"
  // for a document, "1" for an error, "2" for the last NSU and "3" for the maximum NSU.
  string s = Conio.PutStr(typ,1)+
             Conio.PutStr(nsu,15)+
             Conio.PutStr(cha,44)+
             Conio.PutStr(dat,10)+
             Conio.PutStr(nam,40)+
             Conio.PutStr(val,15)+
             Conio.PutStr(sig,3)+
             Conio.PutStr(arq,200);

  s = Conio.Substring2(Conio.chkstr(s),0,328);

  return BD1.SaveFileA1(BD1.NameTr4(),s+"\r\n");
 }


////////////////////////////////////////////////////////////////////////////////////////////////////

 public string SendNfMail(DialogBox1 DiaL,Cmd1 cmd1,string fn3) // NF-e
 {
  string tag,num,emit,dest,mail,subj,body,namAt;
  string sret="";

  XmlDocument Xmldoc1=new XmlDocument();

  try
  {
   Xmldoc1.Load(fn3);
   // The attachment is named after the key (or Numero for service notes); without it nothing is
   // sent and an empty result is returned.
   namAt = Xml2.GetTag2(Xmldoc1,cmd1.tpNF==0 ? (cmd1.mod==m58 ? "chMDFe" : "chNFe") : "Numero",0);
   if (namAt!="") namAt += ".xml"; else return(sret); // OK
   num = Xml2.GetTag2(Xmldoc1,cmd1.tpNF==0 ? (cmd1.mod==m58 ? "nMDF" : "nNF") : "Numero",0);

   // Xmldoc1 is reloaded with just the emitter fragment to read its name, and later with the
   // recipient fragment, so lookups are limited to that block.
   tag = Xml2.GetTag1(Xmldoc1,cmd1.tpNF==0 ? "emit" : "PrestadorServico",0);
   Xmldoc1.LoadXml(tag);
   emit = Xml2.GetTag2(Xmldoc1,cmd1.tpNF==0 ? "xNome" : "RazaoSocial",0);

   // MDF-e has no recipient, so no recipient name or address is used.
   if (cmd1.mod==m58) tag = "";
   else              {Xmldoc1.Load(fn3); tag = Xml2.GetTag1(Xmldoc1,cmd1.tpNF==0 ? "dest" : "Tomador",0);}

   if (tag == "") dest="";
   else        {Xmldoc1.LoadXml(tag); dest = Xml2.GetTag2(Xmldoc1,cmd1.tpNF==0 ? "xNome" : "RazaoSocial",0);}

   if (tag == "") mail = "";
   else        {mail = Xml2.GetTag2(Xmldoc1,cmd1.tpNF==0 ? "email" : "Email",0);}

   subj = (cmd1.mod==m58 ? "MDF " : "NF ")+num;
   body = "Segue o arquivo XML "+(cmd1.mod==m58 ? "do MDF " : "da NF ")+
        num+
        ".\n\nEmitente: "+emit+(dest=="" ? "" : "\nDestinatário: "+dest);

   // Mail1 is a fixed extra address; the recipient's own address is used only when Mail2 is 1 and
   // the document has one.
   if (cmd1.mail1!="")
   {
    BD1.SetStatus(DiaL,"Enviando e-mail");
    if (Mail.SendMail(1,cmd1.mail1,subj,body,fn3,namAt)==0) sret = sret+"\nErro ao enviar e-mail para "+cmd1.mail1;
   }

   if (cmd1.mail2==1 && mail!="")
   {
    BD1.SetStatus(DiaL,"Enviando e-mail");
    if (Mail.SendMail(1,mail,subj,body,fn3,namAt)==0) sret = sret+"\nErro ao enviar e-mail para "+mail;
   }

  }
  catch(Exception e1) {sret = "\nErro ao enviar e-mail:\n"+e1.Message;}

  // Holds only error lines, each starting with a newline, so callers can append it to their
  // message.
  return sret;
 }  

 ////////////////////////////////////////////////////////////////////////////////////////////////////

 public string EnviaNFeWS(Cmd1 cmd1,int ctr,X509Certificate2 x509c2,System.Xml.XmlDocument Xmldoc1)
 {
  // a records the layout: 0 NF-e, 1 MDF-e, and 9 left for service notes, which makes every NF-e
  // and MDF-e branch below skip them.
  int a = 9;

  // e is passed to the URL lookup as 1 only for the normal state service key.
  int e = 0;
  int i,n,s;
  int aa = 0;

  string ab = "";
  string muf,url;

  XmlNode Xmlnode1;

      ////////////// NF-e WEB SERVICES **** NF-e WEB SERVICES **** NF-e WEB SERVICES //////////////

  try
  {
   if (cmd1.tpNF==0)
   {

    i  = ctr;                              // NF-e
    s  = TpEmi9(cmd1.tpEmis);
    // Events of tpEvento 1 go to the national environment under action 214, while other events
    // stay at 204.
    n  = ctr==204 && tpEvento(Xmldoc1,0)==1 ? 214 : ctr;    // Evento Reg/Cfs
    a  = cmd1.mod==m58 ? 1 : 0;
    // Service key order: MDF-e always SVRS; national events and distribution (208) use "AN00000";
    // otherwise tpEmis 1 (or 9) uses the state key, 6 uses "SVCAN"+mod and any other value uses
    // "SVCRS"+mod.
    if      (cmd1.mod==m58)                muf = "SVRS0"+cmd1.mod;
    else if (n==214 || ctr==208)           muf = "AN00000";
    else if (s==1)
                     {muf     = cmd1.sUF+"000"+cmd1.mod; e = 1;}
    else if (s==6)                          muf = "SVCAN"+cmd1.mod;
    else                                    muf = "SVCRS"+cmd1.mod;
   }
   else
   {
    // Service notes are always looked up as action 201 by municipality code; the real action is
    // picked below from ctr.
    i = 201;                               // NFs
    s = cmd1.tpEmis;
    n = ctr;
    muf= cmd1.cMun;
   }

   url = BD1.FindUrlWebServ(i,muf,cmd1.verW,s,cmd1.tpAmb,e);
   if (url=="" && cmd1.tpNF==0)
   {
    BD1.MsgBoxStop1("Endereço web service não encontrado para:\n\nUF "+cmd1.sUF+", mod "+cmd1.mod+", tpEmis "+cmd1.tpEmis+", tpAmb "+cmd1.tpAmb+", versão "+cmd1.verW+" e ação "+i+".",NamAct(ctr));
    aa = 1;
   }
   else
   if (url=="" && cmd1.tpNF==1)
   {
    BD1.MsgBoxStop1("Endereço web service não encontrado para:\n\ncMun "+cmd1.cMun+", tpAmb "+cmd1.tpAmb+", versão "+cmd1.verW+" e ação "+i+".",NamAct(ctr));
    aa = 1;
   }
   else
   {
   if (a==0 && ctr==201)
   {
    try
    {NFe1SP400P.NFeAutorizacao4               Auto1 = new NFe1SP400P.NFeAutorizacao4();              // NFeAutorizacao4.cs
     Auto1.Url = url;
     Auto1.ClientCertificates.Add(x509c2);
     Xmlnode1 = Auto1.nfeAutorizacaoLote(Xmldoc1.DocumentElement);
     ab = Xmlnode1.OuterXml;}
    catch(Exception e1) {aa = 1; ab = e1.Message;}
   }
   else
   if (a==0 && ctr==202)
   {
    try
    {NFe2SP400P.NFeRetAutorizacao4            Ret1 = new NFe2SP400P.NFeRetAutorizacao4();            // NFeRetAutorizacao4.cs
     Ret1.Url = url;
     Ret1.ClientCertificates.Add(x509c2);
     Xmlnode1 = Ret1.nfeRetAutorizacaoLote(Xmldoc1.DocumentElement);
     ab = Xmlnode1.OuterXml;}
    catch(Exception e1) {aa = 1; ab = e1.Message;}
   }
   else
   if (a==0 && ctr==203)
   {
    try
    {NFe3SP400P.NFeConsultaProtocolo4         Prot1 = new NFe3SP400P.NFeConsultaProtocolo4();        // NFeConsultaProtocolo4.cs
     Prot1.Url = url;
     Prot1.ClientCertificates.Add(x509c2);
     Xmlnode1 = Prot1.nfeConsultaNF(Xmldoc1.DocumentElement);
     ab = Xmlnode1.OuterXml;}
    catch(Exception e1) {aa = 1; ab = e1.Message;}
   }
   else
   if (a==0 && n==204)
   {
    try
    {NFe4SP400P.NFeRecepcaoEvento4            Evento1 = new NFe4SP400P.NFeRecepcaoEvento4();         // NFeRecepcaoEvento4.cs
     Evento1.Url = url;
     Evento1.ClientCertificates.Add(x509c2);
     Xmlnode1 = Evento1.nfeRecepcaoEvento(Xmldoc1.DocumentElement);
     ab = Xmlnode1.OuterXml;}
    catch(Exception e1) {aa = 1; ab = e1.Message;}
   }
   else
   if (a==0 && n==214)
   {
    try
    {NFe4AN400P.NFeRecepcaoEvento4            Evento1 = new NFe4AN400P.NFeRecepcaoEvento4();         // NFeRecepcaoEvento4.cs
     Evento1.Url = url;
     Evento1.ClientCertificates.Add(x509c2);
     Xmlnode1 = Evento1.nfeRecepcaoEventoNF(Xmldoc1.DocumentElement);
     ab = Xmlnode1.OuterXml;}
    catch(Exception e1) {aa = 1; ab = e1.Message;}
   }
   else
   if (a==0 && ctr==205)
   {
    try
    {NFe5SP400P.NFeInutilizacao4              Inut1 = new NFe5SP400P.NFeInutilizacao4();             // NFeInutilizacao4.cs
     Inut1.Url = url;
     Inut1.ClientCertificates.Add(x509c2);
     Xmlnode1 = Inut1.nfeInutilizacaoNF(Xmldoc1.DocumentElement);
     ab = Xmlnode1.OuterXml;}
    catch(Exception e1) {aa = 1; ab = e1.Message;}
   }
   else
   if (a==0 && ctr==206)
   {
    try
    {NFe6SP400P.NFeStatusServico4             Stat1 = new NFe6SP400P.NFeStatusServico4();            // NFeStatusServico4.cs
     Stat1.Url = url;
     Stat1.ClientCertificates.Add(x509c2);
     Xmlnode1 = Stat1.nfeStatusServicoNF(Xmldoc1.DocumentElement);
     ab = Xmlnode1.OuterXml;}
    catch(Exception e1) {aa = 1; ab = e1.Message;}
   }
   else
   if (a==0 && ctr==208)
   {
    try
    {NFe8AN100P.NFeDistribuicaoDFe            Dist1 = new NFe8AN100P.NFeDistribuicaoDFe();           // NFeDistribuicaoDFe.cs
     Dist1.Url = url;
     Dist1.ClientCertificates.Add(x509c2);
     Xmlnode1 = Dist1.nfeDistDFeInteresse(Xmldoc1.DocumentElement);
     ab = Xmlnode1.OuterXml;}
    catch(Exception e1) {aa = 1; ab = e1.Message;}
   }
   else
   if (a==1 && ctr==201)
   {
    try
    {MDFe1SVRS300P.MDFeRecepcaoSinc           Auto1 = new MDFe1SVRS300P.MDFeRecepcaoSinc();          // MDFeRecepcaoSinc.cs
     Auto1.Url = url;
     Auto1.ClientCertificates.Add(x509c2);
     // The MDF-e send passes the document serialized and run through CompactZipStr64, not as an
     // XML node.
     Xmlnode1 = Auto1.mdfeRecepcao(BD1.CompactZipStr64(Xmldoc1.OuterXml));
     ab = Xmlnode1.OuterXml;}
    catch(Exception e1) {aa = 1; ab = e1.Message;}
   }
   else
   if (a==1 && ctr==203)
   {
    try
    {MDFe3SVRS300P.MDFeConsulta               Cons1 = new MDFe3SVRS300P.MDFeConsulta();              // MDFeConsulta.cs
     MDFe3SVRS300P.mdfeCabecMsg Stat2         = new MDFe3SVRS300P.mdfeCabecMsg();
     // MDF-e consult, event and status calls carry a SOAP header with cUF and versaoDados; the
     // NF-e calls set none.
     Stat2.cUF                                = cmd1.cUF;
     Stat2.versaoDados                        = cmd1.verW;
     Cons1.mdfeCabecMsgValue                  = Stat2;
     Cons1.Url = url;
     Cons1.ClientCertificates.Add(x509c2);
     Xmlnode1 = Cons1.mdfeConsultaMDF(Xmldoc1.DocumentElement);
     ab = Xmlnode1.OuterXml;}
    catch(Exception e1) {aa = 1; ab = e1.Message;}
   }
   else
   if (a==1 && n==204)
   {
    try
    {MDFe4SVRS300P.MDFeRecepcaoEvento         Event1 = new MDFe4SVRS300P.MDFeRecepcaoEvento();       // MDFeRecepcaoEvento.cs
     MDFe4SVRS300P.mdfeCabecMsg Stat2         = new MDFe4SVRS300P.mdfeCabecMsg();
     Stat2.cUF                                = cmd1.cUF;
     Stat2.versaoDados                        = cmd1.verW;
     Event1.mdfeCabecMsgValue                 = Stat2;
     Event1.Url = url;
     Event1.ClientCertificates.Add(x509c2);
     Xmlnode1 = Event1.mdfeRecepcaoEvento(Xmldoc1.DocumentElement);
     ab = Xmlnode1.OuterXml;}
    catch(Exception e1) {aa = 1; ab = e1.Message;}
   }
   else
   if (a==1 && ctr==206)
   {
    try
    {MDFe6SVRS300P.MDFeStatusServico          Stat1 = new MDFe6SVRS300P.MDFeStatusServico();         // MDFeStatusServico.cs
     MDFe6SVRS300P.mdfeCabecMsg Stat2         = new MDFe6SVRS300P.mdfeCabecMsg();
     Stat2.cUF                                = cmd1.cUF;
     Stat2.versaoDados                        = cmd1.verW;
     Stat1.mdfeCabecMsgValue                  = Stat2;
     Stat1.Url = url;
     Stat1.ClientCertificates.Add(x509c2);
     Xmlnode1 = Stat1.mdfeStatusServicoMDF(Xmldoc1.DocumentElement);
     ab = Xmlnode1.OuterXml;}
    catch(Exception e1) {aa = 1; ab = e1.Message;}
   }
   else
   if (cmd1.tpNF==1 && ctr==201)
   {
    try
    {NFs1Go202P.BasicHttpBinding_INFSEGeracao Geracao = new NFs1Go202P.BasicHttpBinding_INFSEGeracao();     // Reference.cs
     NFs1Go202P.Cabecalho Cabec               = new NFs1Go202P.Cabecalho();
     Cabec.versao                             = cmd1.verW;
     Cabec.versaoDados                        = cmd1.verW;
     Geracao.cabecalho                        = Cabec;
     Geracao.Url = url;
     Geracao.ClientCertificates.Add(x509c2);
     // Service-note calls pass the document as text and receive the reply as text, with verW used
     // for both header version fields.
     ab = Geracao.EnviarLoteRpsSincrono(Xmldoc1.OuterXml);}
    catch(Exception e1) {aa = 1; ab = e1.Message;}
   }
   else
   if (cmd1.tpNF==1 && ctr==203)
   {
    try
    {NFs1Go202P.BasicHttpBinding_INFSEConsultas Geracao = new NFs1Go202P.BasicHttpBinding_INFSEConsultas(); // Reference.cs
     NFs1Go202P.Cabecalho Cabec               = new NFs1Go202P.Cabecalho();
     Cabec.versao                             = cmd1.verW;
     Cabec.versaoDados                        = cmd1.verW;
     Geracao.cabecalho                        = Cabec;
     Geracao.Url = url;
     Geracao.ClientCertificates.Add(x509c2);
     ab = Geracao.ConsultarNfsePorRps(Xmldoc1.OuterXml);}
    catch(Exception e1) {aa = 1; ab = e1.Message;}
   }
   else
   if (cmd1.tpNF==1 && ctr==204)
   {
    try
    {NFs1Go202P.BasicHttpBinding_INFSEGeracao Geracao = new NFs1Go202P.BasicHttpBinding_INFSEGeracao(); // Reference.cs
     NFs1Go202P.Cabecalho Cabec               = new NFs1Go202P.Cabecalho();
     Cabec.versao                             = cmd1.verW;
     Cabec.versaoDados                        = cmd1.verW;
     Geracao.cabecalho                        = Cabec;
     Geracao.Url = url;
     Geracao.ClientCertificates.Add(x509c2);
     ab = Geracao.CancelarNfse(Xmldoc1.OuterXml);}
    catch(Exception e1) {aa = 1; ab = e1.Message;}
   }
   else aa = 2;

   // aa 1 covers a missing URL or a failed call, with the error, certificate validity and URL
   // shown; aa 2 means no branch matched ctr and the layout.
   if (aa==1) {BD1.MsgBoxStop1("Erro na conexão.\n"+ab+CerD.ValCert(x509c2,1)+
             (ctr==206 ? Mail.ProtST2() : "")+
              "\n\nURL:"+url,NamAct(ctr)+" (Catch)");}  
   else
   if (aa==2) {BD1.MsgBoxStop1("A ação "+ctr+" não está programada.",NamAct(ctr));}  
   }
  }
  catch(Exception e1)
  {BD1.MsgBoxStop1("Erro em EnviaNFeWS:\n"+e1,NamAct(ctr)+" (Catch)"); aa = 1;}

  // Callers treat the empty string as "already reported, stop".
  return aa==0 ? ab : "";
 }

 ////////////////////////////////////////////////////////////////////////////////////////////////////

 public string EnviaNFeWSimulaRetorno(Cmd1 cmd1,int ctr) // NF-e
 {
  // Builds a canned reply file name per action from a fixed folder, e.g. ctr 205 reads
  // 5retInutNFe.xml; actions without a case read ".xml" alone and end at the empty-file message.
  string s = "C:\\Elrivik2\\Layout\\NF\\Exemplos\\";

  if (cmd1.tpNF==0)
                   switch(ctr)
  {
  case  201: s += cmd1.mod==m58 ? "1retEnviMDFe"     : "1retEnviNFe";     break;
  case  202: s += cmd1.mod==m58 ? "retConsReciMDFe"  : "2retConsReciNFe"; break;
  case  203: s += cmd1.mod==m58 ? "3retConsSitMDFe"  : "3retConsSitNFe";  break;
  case  204: s += "4retEnvEvento";     break;
  case  205: s += "5retInutNFe";       break;
  case  206: s += "6retConsStatServ";  break;
  case  208: s += "8retDistDFeInt";    break;
  default:                             break;
  }
  else
                   switch(ctr)
  {
  case  201: s += "1retGerarNfse";   break;
  default:                           break;
  }

  s = s+".xml";
  s = BD1.ReadFile1(s);
  if (s=="") BD1.MsgBoxStop1("Arquivo retorno não encontrado ou vazio.",NamAct(ctr));

  return s;
 }

////////////////////////////////////////////////////////////////////////////////////////////////////
} // ClassNFe

/////////////////////////////////// FIM DOS FONTES NF-e /////////////////////////////////////////////
