/// <summary>
/// Signs and sends batches of XML event files to the eSocial service (action 301) or the EFD-Reinf
/// service (action 311) with a client certificate. It then queries the submitted batches (302 or
/// 312) and appends the outcomes as fixed-width lines to two work files. EsocialWeb drives the run:
/// it reads its parameters, clears both work files, signs and sends each XML file in the folder
/// through EnviaEsoc1, and then replays each protocol stored in the Tr9 file as a query. EnviaEsoc1
/// uses EnviaEsocWS for the SOAP exchange, parses the reply, polls while a batch is pending and
/// writes records through SaveTr4Lot, SaveTr4Msg and SaveTr9Lot. The second class holds two SOAP
/// 1.2 client proxies that invoke a wrapped method and return its first result as an XmlElement.
/// </summary>
public class ClassEsocial
{
   private ClassConio Conio = new ClassConio();
   private ClassBD1 BD1 = new ClassBD1();
   private ClassCertDig CerD = new ClassCertDig();
   private ClassXml Xml2 = new ClassXml();
   private ClassMail Mail = new ClassMail();

   /// <summary>
   /// Returns 1 only when at least one file was sent and no signing, sending or query step failed.
   /// It returns 0 when ctr, tpAmb or Dir1 is empty, when the folder cannot be listed, or when an
   /// exception is caught.
   /// </summary>
   public int EsocialWeb()
   {
      int ctr, k, cpr1;
      int n1 = 0, ok1 = 0, ok2 = 0;
      string s1, ctpamb, recLot, tpi, nri, id1, pth1;
      string xNam, xSer, xPin, fn2;
      string nl1;
      System.IO.StreamReader sR;
      System.IO.DirectoryInfo dIr1;
      System.IO.FileInfo[] fIA;
      System.Security.Cryptography.X509Certificates.X509Certificate2 x509c2 = new System.Security.Cryptography.X509Certificates.X509Certificate2();
      DialogBox1 DiaL = new DialogBox1("eSocial",300,80);

      try
      {
         // ctr selects the flow. 301 signs for eSocial and 311 signs for Reinf. Any other value
         // skips signing, only sets the certificate PIN, and then sends.
         if((s1 = Conio.GetCmdItem2("ctr")) == "") return ok1;

         ctr = Conio.atoi(s1);
         if((ctpamb = Conio.GetCmdItem2("tpAmb")) == "") return ok1;

         if((pth1 = Conio.GetCmdItem2("Dir1")) == "") return ok1;

         try
         {
            dIr1 = new System.IO.DirectoryInfo(pth1);
            // Only files matching the NameXmlDir pattern are processed. An error opening the
            // folder is shown and ends the run with 0.
            fIA = dIr1.GetFiles(NameXmlDir());
         }
         catch(System.Exception e1)
         {
            BD1.MsgBoxStop1("Erro ao inicializar a pasta 1.\n"+pth1+"\n"+e1.Message,"EsocialWeb (Catch)");
            return ok1;
         }

         // Unlike the three items above, these are not checked for empty; name and serial go to
         // SelCert1 as read.
         xNam = Conio.GetCmdItem1("CertN");
         xSer = Conio.GetCmdItem1("CertS");
         xPin = Conio.GetCmdItem1("CertP");
         if((s1 = Conio.GetCmdItem1("Prot")) != "") Mail.ProtST1(s1);

         BD1.SetStatus(DiaL, "Selecionando certificado");
         x509c2 = CerD.SelCert1(xNam,xSer,1);
         // Both work files are removed before any file is processed, because every Save method
         // appends. This way Tr4 and Tr9 hold only this run's lots.
         BD1.remove2(BD1.NameTr4());
         BD1.remove2(BD1.NameTr9());

         foreach(System.IO.FileInfo fI in fIA)
         {
            // The lot id is the file name up to its first dot, so lote7.xml gives lote7. It labels
            // every record written for this file.
            id1 = NameXml100(fI.Name);
            fn2 = pth1 + @"\" + fI.Name;

            // Once ok2 is set, later files are neither signed nor sent, and with no certificate
            // nothing is sent at all. The deletion below still removes these files.
            if(x509c2 != null && ok2 == 0)
            {
               if(ctr == 301 || ctr == 311)
               {
                  BD1.SetStatus(DiaL, "Assinando");
                  if(ctr == 301)
                  {
                     // Input and output paths are equal, so the file is signed in place and the
                     // signed version is what gets sent. A return of 0 is treated as failure.
                     if(CerD.SignFileXml(DiaL, fn2, fn2, x509c2, xPin, 256, 1, "eSocial", 1, "eSocial", 1, "", "", 0, 99) == 0)
                     {
                        ok2 = 1;
                     }
                  }
                  else
                  {
                     // The Reinf call differs from the eSocial one only in its tag arguments, the
                     // evento/id pair and the last number.
                     if(CerD.SignFileXml(DiaL, fn2, fn2, x509c2, xPin, 256, 1, "Reinf", 1, "Reinf", 1, "evento", "id", 0, 199) == 0)
                     {
                        ok2 = 1;
                     }
                  }
               }
               else CerD.SetPassCert(x509c2, xPin);

               if(ok2 == 0)
               {
                  // i1 = 0 tells EnviaEsoc1 that fn2 is a file path and that this is a send, not a
                  // query. A return of 1 counts the file as sent.
                  if(EnviaEsoc1(DiaL, ctr, 0, ctpamb, x509c2, fn2, id1, "") == 1) n1++;
                  else ok2 = 1;
               }
            }

            // The source file is deleted whether it was sent, skipped or failed.
            BD1.remove2(fn2);
         }

         //Consulta dos lotes enviados.
         if((ctr == 301 || ctr == 311) && x509c2 != null && n1 > 0)
         {
            // Tr9 exists only if some send reply carried a protocol, written there by SaveTr9Lot.
            if(System.IO.File.Exists(BD1.NameTr9()))
            {
               // The query action follows the send action: 301 gives 302 and 311 gives 312.
               cpr1 = ctr == 301 ? 302 : 312;
               // k numbers the queries from 1. Only the first query gets the long polling
               // allowance inside EnviaEsoc1.
               k = 0;
               for(sR=BD1.fopenR3(BD1.NameTr9()); ((s1=sR.ReadLine())!=null); )
               {
                  // Offsets 0, 10, 11 and 26 with widths 10, 1, 15 and 40 match the field widths
                  // written by SaveTr9Lot.
                  nl1 = Conio.Substring2(s1,  0, 10).TrimEnd();
                  tpi = Conio.Substring2(s1, 10,  1).TrimEnd();
                  nri = Conio.Substring2(s1, 11, 15).TrimEnd();
                  recLot = Conio.Substring2(s1, 26, 40).TrimEnd();
                  if(ctr <= 309)
                  {
                     // For eSocial the query is built in memory as XML text that carries only the
                     // protocol.
                     fn2=Xml2.CabXml1Utf(0)+Xml2.CabXml2Es3("v1_0_0")+Xml2.fpXmlt1("consultaLoteEventos")+Xml2.fpXmlsa("protocoloEnvio",recLot)+Xml2.fpXmlt2("consultaLoteEventos")+Xml2.fpXmlt2("eSocial");
                  }
                  else //Reinf
                  {
                     // Reinf also needs the inscription type and number. EnviaEsocWS reads these
                     // three tags back out as call parameters for 312.
                     fn2=Xml2.CabXml1Utf(0)+Xml2.fpXmlt1("Reinf")+Xml2.fpXmlsa("tpInsc",tpi)+Xml2.fpXmlsa("nrInsc",nri)+Xml2.fpXmlsa("nrProtEntr",recLot)+Xml2.fpXmlt2("Reinf");
                  }

                  // A failed query stops the remaining ones. The reader is still closed and Tr9
                  // removed.
                  if(EnviaEsoc1(DiaL, cpr1, ++k, ctpamb, x509c2, fn2, nl1, recLot) == 0)
                  {
                     ok2 = 1;
                     break;
                  }
               }
               sR.Close();
               BD1.remove2(BD1.NameTr9());
            }
         }

         //Validade do certificado.
         if((s1 = CerD.ValCert(x509c2,0)) != "") SaveTr4Msg(5,"","","","",s1);

         // Any failure recorded in ok2 makes the run return 0 even if some files were sent.
         if(n1 > 0 && ok2 == 0) ok1 = 1;
      }

      catch(System.Exception e1)
      {
         BD1.MsgBoxStop1("Erro em EsocialWeb:\n"+e1.Message,"EsocialWeb (Catch)");
      }

      return ok1;
   }

   /// <summary>
   /// Sends one request and records the reply, returning 1 on success and 0 otherwise. With i1 = 0
   /// it is a send and fn12 is a file path. Any other i1 is a query number and fn12 is the XML text
   /// itself. recLot is empty on a send and holds the known protocol on a query.
   /// </summary>
   public int EnviaEsoc1(DialogBox1 DiaL, int ctr, int i1, string tpAmb, System.Security.Cryptography.X509Certificates.X509Certificate2 x509c2, string fn12, string nl1, string recLot)
   {
      int retr, i, z, k;
      int i2 = 0, ok2 = 0;
      string s1="", cod, des, rec, tpi, nri, dah, tmp;
      System.Xml.XmlDocument Xmldoc1 = new System.Xml.XmlDocument();
      System.Xml.XmlDocument Xmldoc2 = new System.Xml.XmlDocument();
      System.Xml.XmlNodeList XmlL1;
      
      try
      {
         // i marks query mode. k is the polling budget: 15 for the first query, 0 for sends and
         // later queries.
         i = i1 == 0 ? 0 : 1;
         k = i1 == 1 ? 15 : 0;

         BD1.SetStatus(DiaL, "Transmitindo");

         // The loop normally runs once and breaks at its end. Only the pending-batch branch uses
         // continue to poll again.
         for(;;)
         {
            if(i == 1)
            {
               i2++;
               BD1.SetStatus(DiaL, "Aguardando retorno "+i2);
               // From the second pass on, each pass waits one second before resending.
               if(i2 >= 2) System.Threading.Thread.Sleep(1000);
            }

            Xmldoc1.PreserveWhitespace = false;
            // The request is reloaded every pass because Xmldoc1 is overwritten with the reply
            // below.
            if(i == 0) Xmldoc1.Load(fn12); else Xmldoc1.LoadXml(fn12);

            // Only eSocial actions are checked, and the check counts characters of the serialized
            // document, not bytes on disk.
            if(ctr <= 309 && Xmldoc1.OuterXml.Length > 750000)
            {
               //Para o eSocial temos um limite de 750 kB.
               BD1.MsgBoxStop1("Arquivo maior que 750 kB não pode ser enviado.",NamAct(ctr));
               return(ok2);
            }

            //Código eSocial.
            s1 = EnviaEsocWS(ctr,tpAmb,x509c2,Xmldoc1);

            // An empty result means EnviaEsocWS has already shown its error.
            if(s1 == "") return(ok2);
            //Fim eSocial

            BD1.SaveFileW1(BD1.NameLog(ctr == 302 || ctr == 312 ? 1 : 0),s1+"\r\n");

            try { Xmldoc1.LoadXml(s1); }
            catch(System.Exception e1)
            {
               BD1.MsgBoxStop1("Erro ao carregar o retorno do web service.\n\n"+e1.Message,NamAct(ctr)+" (Catch)");
               return(ok2);
            }

            BD1.SetStatus(DiaL, "Processando retorno");

            // A test-environment notice is recorded only on a send when tpAmb is not "1".
            if(i == 0 && tpAmb != "1") SaveTr4Msg(3, nl1, "", "", tpAmb, "Ambiente de teste.");

            // The format puts the hour directly after the year with no separator, giving 15
            // characters for a 22-wide field.
            dah = System.DateTime.Now.ToString("dd/MM/yyyyHH:mm");
            // Batch status comes from the status element for 301, 302 and 311. A 312 reply uses
            // evtTotalContrib, or evtTotal when that is absent.
            XmlL1 = Xmldoc1.GetElementsByTagName(ctr <= 311 ? "status" : "evtTotalContrib");
            if(ctr == 312 && XmlL1.Count <= 0) XmlL1 = Xmldoc1.GetElementsByTagName("evtTotal");

            if(XmlL1.Count >= 1)
            {  
               s1 = XmlL1.Item(0).OuterXml;
               Xmldoc2.LoadXml(s1);

               // The status-code tag depends on the service: cdResposta for eSocial, cdStatus for
               // the Reinf send and cdRetorno for the Reinf query.
               cod = Xml2.GetTag2(Xmldoc2, ctr <= 309 ? "cdResposta" : ctr == 311 ? "cdStatus" : "cdRetorno",0);
               s1  = Xml2.GetTag2(Xmldoc1, ctr <= 309 ? "protocoloEnvio" : "nrProtEntr", 0);
               // On a send, recLot takes the protocol from the reply. On a query, the protocol
               // read from Tr9 is kept.
               if(recLot == "") recLot = s1;
               tmp = "";

               // A send that got a protocol is queued in Tr9 for the query phase. A Reinf send
               // without one is recorded as a lot at once.
               if((ctr == 301 || ctr == 311) && recLot != "")
               {
                  tpi = Xml2.GetTag2(Xmldoc1, "tpInsc", 0);
                  nri = Xml2.GetTag2(Xmldoc1, "nrInsc", 0);
                  SaveTr9Lot(nl1, tpi, nri, recLot);
               }
               else if(ctr == 311 && recLot == "") //Receber lote.
               {
                  SaveTr4Lot(0, nl1, "", dah, cod, recLot);
               }
               else if(ctr == 302 || ctr == 312) //Consultar o lote.
               {
                  // Codes 101 (eSocial) and 2 (Reinf) are treated as a batch still in progress.
                  if(ctr == 302 && cod == "101" || ctr == 312 && cod == "2")
                  {
                     tmp = Xml2.GetTag2(Xmldoc2, "tempoEstimadoConclusao",0);
                     // Polling runs only while i2 < k. With an estimate of 3, the code sleeps 3 s
                     // and sets k to 1. On the next pass i2 is at least 2, so that reply is
                     // recorded whatever it says. An empty estimate repeats the pass, for at most
                     // 15 passes in all.
                     if(i2 < k && i == 1)
                     {
                        if(tmp == "") continue;

                        z = Conio.atoi(tmp);
                        // An estimate above 5 seconds is not waited for; the pending state is
                        // recorded and reported.
                        if(z <= 5)
                        {
                           if(z > 0) System.Threading.Thread.Sleep(1000 * z);
                           k = 1; //Resulta em mais uma execução do for.
                           continue;
                        }
                     }
                  }
                  SaveTr4Lot(0, nl1, "", dah, cod, recLot);
               }
               des = Xml2.GetTag2(Xmldoc2, ctr <= 309 ? "descResposta" : "descRetorno",0);
               SaveTr4Msg(3, nl1, "", "", cod, des);

               // Reads codigo/descricao pairs by index until GetTag2 returns an empty string.
               for(z=-1; (s1=Xml2.GetTag2(Xmldoc2, "codigo", ++z))!=""; )
               {
                  des = Xml2.GetTag2(Xmldoc2, "descricao", z);
                  SaveTr4Msg(3, nl1, "", "", s1, des);
               }

               // tmp is non-empty only when the pending branch read an estimate.
               if(tmp != "") SaveTr4Msg(3, nl1, "", "", "", "O tempo estimado para a conclusão do lote é de "+tmp+" segundos.");

               if(ctr == 302 && cod == "101")
                  SaveTr4Msg(3, nl1, "", "", "", "Utilize o relatório de lotes enviados para consultar o resultado.");

               if(ctr == 312 && cod == "2")
                  SaveTr4Msg(3, nl1, "", "", "", "Utilize o relatório de lotes enviados para consultar o resultado.");
            }

            // Per-event results are read for both queries and for the Reinf send. An eSocial send
            // records only the batch status.
            if(ctr == 302 || ctr == 311 || ctr == 312)
            {
               XmlL1 = Xmldoc1.GetElementsByTagName(ctr <= 311 ? "evento" : "evtTotalContrib");
               if(ctr == 312 && XmlL1.Count <= 0) XmlL1 = Xmldoc1.GetElementsByTagName("evtTotal");
               for(retr=0; retr+1<=XmlL1.Count; retr++)
               {
                 //Código eSocial.
                 s1 = XmlL1.Item(retr).OuterXml;
                 Xmldoc2.LoadXml(s1);

                 // The event id is the Id attribute for eSocial, the lowercase id attribute for
                 // the Reinf send, or the idEv tag for the Reinf query.
                 s1   =                       ctr <= 311 ? Xml2.GetAtt1(Xmldoc2, "evento", ctr <= 309 ? "Id" : "id", 0) : Xml2.GetTag2(Xmldoc2 , "idEv", 0);
                 cod  = Xml2.GetTag2(Xmldoc2, ctr <= 309 ? "cdResposta" : "cdRetorno",0);
                 rec  = Xml2.GetTag2(Xmldoc2, ctr <= 309 ? "nrRecibo" : "nrRecArqBase",0);

                 // Reinf send events with code 2 and no receipt produce no records.
                 if(ctr == 311 && rec == "" && cod == "2") continue;

                 SaveTr4Lot(1, nl1, s1, dah, cod, rec);
                 // Event messages carry the event's 1-based position in the reply.
                 SaveTr4Msg(4, nl1, s1, Conio.itoa3(retr+1), cod, Xml2.GetTag2(Xmldoc2, ctr <= 309 ? "descResposta" : "descRetorno",0));
                 // Reinf replies list their occurrences as codResp/dscResp instead of
                 // codigo/descricao.
                 for(z=-1; (cod=Xml2.GetTag2(Xmldoc2, ctr <= 309 ? "codigo" : "codResp", ++z))!=""; )
                 {
                    des = Xml2.GetTag2(Xmldoc2, ctr <= 309 ? "descricao" : "dscResp", z);
                    SaveTr4Msg(4, nl1, s1, Conio.itoa3(retr+1), cod, des);
                 }
               }
            }
            break;
         }

         BD1.SetStatus(DiaL, "Fim");
         // ok2 becomes 1 only when no early return or exception occurred.
         ok2 = 1;
      }

      catch(System.Exception e1)
      {
         // Converting the exception to a string shows its type and stack trace, not just the
         // message.
         s1 = "Erro em EnviaEsoc1:\n"+e1;
         BD1.MsgBoxStop1(s1,NamAct(ctr)+" (Catch)");
      }

      return(ok2);
   }

   /// <summary>
   /// EnvL writes "0" for 0 and "1" for any other value. EnvM keeps 2, 3 and 4 and maps anything
   /// else to "5", which the certificate-validity message uses.
   /// </summary>
   public string EnvL(int i) => i == 0 ? "0" : "1";
   public string EnvM(int i) => i == 2 ? "2" : i == 3 ? "3" : i == 4 ? "4" : "5";
   /// <summary>
   /// Requested widths are 1 + 10 + 60 + 22 + 8 + 40 = 141. The line is appended to Tr4 after
   /// chkstr and a 450-character cap.
   /// </summary>
   public int SaveTr4Lot(int i, string nl1, string cha, string dah, string cdr1, string rec)
   {
      string s1;
      s1 = EnvL(i) + Conio.PutStr(nl1, 10) + Conio.PutStr(cha, 60) + Conio.PutStr(dah, 22) + Conio.PutStr(cdr1, 8) + Conio.PutStr(rec, 40);
      s1 = Conio.Substring2(Conio.chkstr(s1), 0, 450);
      return BD1.SaveFileA1(BD1.NameTr4(), s1+"\r\n");
   }

   public int SaveTr4Msg(int i, string nl1, string cha, string num, string cod, string des)
   {
      string s1;
      // The description follows the fixed fields and a space, so only a long description reaches
      // the 450-character cap.
      s1 = EnvM(i) + Conio.PutStr(nl1, 10) + Conio.PutStr(cha, 60) + Conio.PutStr(num, 4) + Conio.PutStr2(cod,4) + " " + des;
      s1 = Conio.Substring2(Conio.chkstr(s1), 0, 450);
      return BD1.SaveFileA1(BD1.NameTr4(), s1+"\r\n");
   }

   public int SaveTr9Lot(string nl1, string tpi, string nri, string rec)
   {
      string s1;
      // Requested widths are 10 + 1 + 15 + 40 = 66, equal to the cap, and EsocialWeb reads the
      // line back at those offsets.
      s1 = Conio.PutStr(nl1, 10) + Conio.PutStr(tpi, 1) + Conio.PutStr(nri, 15) + Conio.PutStr(rec, 40);
      s1 = Conio.Substring2(Conio.chkstr(s1), 0, 66);
      return BD1.SaveFileA1(BD1.NameTr9(), s1+"\r\n");
   }

   /// <summary>
   /// Supplies the title for message boxes: Envio for sends, Consulta for queries, eSocial
   /// otherwise.
   /// </summary>
   public string NamAct(int a) => a == 301 || a == 311 ? "Envio" : a == 302 || a == 312 ? "Consulta" : "eSocial";
   /// <summary>
   /// Cuts at the first dot, so a.b.xml gives a. A name without a dot is returned unchanged, and
   /// one starting with a dot gives an empty string.
   /// </summary>
   public string NameXml100(string s1)
   {
      string s2 = s1;

      for(int i=0; i<s1.Length; i++)
      {
         if(s1[i] == '.')
         {
            s2 = s1.Substring(0,i);
            break;
         }
      }
      return s2;
   }
   public string NameXmlDir()
   {
      return "*.xml";
   }

   #region codigo_real
   /// <summary>
   /// Makes the SOAP call for one action and returns the raw reply XML. It returns an empty string
   /// after showing a message when no URL is found, the action is not 301, 302, 311 or 312, or the
   /// call or setup throws.
   /// </summary>
   public string EnviaEsocWS(int ctr, string tpAmb, System.Security.Cryptography.X509Certificates.X509Certificate2 x509c2, System.Xml.XmlDocument Xmldoc1)
   {
      int etr = 0;
      string s1="", tpi="", nri="", rec="", versao="1.00";
      string url;
      byte tpi_int = 0;
      System.Xml.XmlNode XmlN1;

      eSo1v110.ServicoEnviarLoteEventos   EndPoint1;
      eSo2v110.ServicoConsultarLoteEventos EndPoint2;
      Rei1v132.RecepcaoLoteReinf          EndPoint3;
      Rei2v13b.ConsultasReinf             EndPoint4;

      try
      {
         // The URL is looked up by action, tpAmb and the fixed version 1.00.
         if((url = BD1.FindUrlWebServ(ctr, "0000000", versao, 1, tpAmb, 0)) == "")
         {
            BD1.MsgBoxStop1("Endereço web service não encontrado para:\n\ntpAmb "+tpAmb+", ação "+ctr+" e versão "+versao+".",NamAct(ctr));
            return "";
         }

         // Only the Reinf query passes separate parameters instead of the document. An empty
         // tpInsc leaves tpi_int at 0, and a non-byte value throws into the outer catch.
         if(ctr == 312) //ConsultaResultadoFechamento2099 - consulta conciliação.
         {
            tpi = Xml2.GetTag2(Xmldoc1, "tpInsc", 0);
            if(tpi != "") tpi_int = System.Convert.ToByte(tpi);
            nri = Xml2.GetTag2(Xmldoc1, "nrInsc", 0);
            rec = Xml2.GetTag2(Xmldoc1, "nrProtEntr", 0);
         }
          
         if(ctr == 301)
         {
             try
             {
                 EndPoint1 = new eSo1v110.ServicoEnviarLoteEventos();
                 EndPoint1.Url = url;
                 // The selected certificate is attached to the proxy's requests as the client
                 // certificate.
                 EndPoint1.ClientCertificates.Add(x509c2);
                 // The whole signed document element is posted, and the reply element is
                 // serialized back to text.
                 XmlN1 = EndPoint1.EnviarLoteEventos(Xmldoc1.DocumentElement);
                 s1 = XmlN1.OuterXml;
             }
             catch(System.Exception e1)
             {
                 // etr 1 marks a failed call. The message is kept for the error box, and the
                 // method returns empty.
                 etr = 1;
                 s1 = e1.Message;
             }
         }

         else if(ctr == 302)
         {
             try
             {
                 EndPoint2 = new eSo2v110.ServicoConsultarLoteEventos();
                 EndPoint2.Url = url;
                 EndPoint2.ClientCertificates.Add(x509c2);
                 XmlN1 = EndPoint2.ConsultarLoteEventos(Xmldoc1.DocumentElement);
                 s1 = XmlN1.OuterXml;
             }
             catch(System.Exception e1)
             {
                 etr = 1;
                 s1 = e1.Message;
             }
         }

         else if(ctr == 311)
         {
             try
             {
                 EndPoint3 = new Rei1v132.RecepcaoLoteReinf();
                 EndPoint3.Url = url;
                 EndPoint3.ClientCertificates.Add(x509c2);
                 XmlN1 = EndPoint3.ReceberLoteEventos(Xmldoc1.DocumentElement);
                 s1 = XmlN1.OuterXml;
             }
             catch(System.Exception e1)
             {
                 etr = 1;
                 s1 = e1.Message;
             }
         }

         else if(ctr == 312)
         {
             try
             {
                 EndPoint4 = new Rei2v13b.ConsultasReinf();
                 EndPoint4.Url = url;
                 EndPoint4.ClientCertificates.Add(x509c2);
                 XmlN1 = EndPoint4.ConsultaResultadoFechamento2099(tpi_int, nri, rec);
                 s1 = XmlN1.OuterXml;
             }
             catch(System.Exception e1)
             {
                 etr = 1;
                 s1 = e1.Message;
             }
         }
         else
            etr = 2;

         if(etr == 1)
         {
            // Connection errors also show certificate validity details and the URL used.
            BD1.MsgBoxStop1("Erro na conexão.\n"+s1+CerD.ValCert(x509c2,1)+"\n\n"+"URL:"+url,NamAct(ctr)+" (Catch)");
         }
         else if(etr == 2)
            BD1.MsgBoxStop1("A ação "+ctr+" não está programada.",NamAct(ctr));
      }
      catch(System.Exception e1)
      {
         BD1.MsgBoxStop1("Erro em EnviaEsocWS:\n"+e1,NamAct(ctr)+" (Catch)");
         etr = 1;
      }

      return etr == 0 ? s1 : "";
   }

   #endregion
   #region codigo_teste
   /// <summary>
   /// Reads a stored example reply for the given action instead of calling the service, in the same
   /// raw-XML form EnviaEsocWS returns. Unknown actions yield a file name that is only the
   /// extension.
   /// </summary>
   public string EnviaEsocWSimulaRetorno(int ctr)
   {
      string s1;
      s1 = "C:\\Elrivik2\\Layout\\Sped\\"+(ctr <= 309 ? "eSocial" : "EFD-Reinf")+"\\Exemplos\\" +
      (ctr==301 ? "1EnviarLoteEventos"           :
       ctr==302 ? "2ConsultarLoteEventos"        :
       ctr==311 ? "1ReceberLoteEventos"          :
       ctr==312 ? "2ConsultaInformacoesConsolidadas"      : "")+".xml";

      s1 = BD1.ReadFile1(s1);
      if(s1 == "") BD1.MsgBoxStop1("Arquivo retorno não encontrado ou vazio.",NamAct(ctr));
      return s1;
   }
   #endregion  
}

public class Elrivik100
{  
   #region codigo_examplo
   [System.Web.Services.WebServiceBindingAttribute(Name = "AutClientA", Namespace = "http://www.servidor.example/cliente/server1.php")]
   public class AutClientA : System.Web.Services.Protocols.SoapHttpClientProtocol
   {
      /// <summary>
      /// Sets a default Url, SOAP 1.2 and UTF-8 request encoding. Callers may replace Url
      /// afterwards.
      /// </summary>
      public AutClientA()
      {
         this.Url = "http://www.servidor.example/cliente/server1.php";
         SoapVersion = System.Web.Services.Protocols.SoapProtocolVersion.Soap12;
         this.RequestEncoding = System.Text.Encoding.UTF8;
      }

      [System.Web.Services.Protocols.SoapDocumentMethodAttribute(ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
      public System.Xml.XmlElement AutClient1(string Lay, string pNum, string pVer, string Code, string Obs1)
      {
         // The five strings are sent as a wrapped document-style call. The first return value is
         // cast to XmlElement, which throws if it is another type.
         object[] results = this.Invoke("AutClient1", new object[] {
                     Lay,
                     pNum,
                     pVer,
                     Code,
                     Obs1});
         return ((System.Xml.XmlElement)(results[0]));
      }
   }
   [System.Web.Services.WebServiceBindingAttribute(Name = "AreaClientA", Namespace = "http://www.servidor.example/cliente/server1.php")]
   public class AreaClientA : System.Web.Services.Protocols.SoapHttpClientProtocol
   {

      /// <summary>
      /// Same setup as AutClientA: default Url, SOAP 1.2 and UTF-8.
      /// </summary>
      public AreaClientA()
      {
         this.Url = "http://www.servidor.example/cliente/server1.php";
         SoapVersion = System.Web.Services.Protocols.SoapProtocolVersion.Soap12;
         this.RequestEncoding = System.Text.Encoding.UTF8;
      }
      
      [System.Web.Services.Protocols.SoapDocumentMethodAttribute(ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
      public System.Xml.XmlElement AreaClient1(string Lay, string Pass, string Code, string Corp, string Fn2, string Dat)
      {
         // Sends the six strings as a wrapped call and returns the first result as an XmlElement.
         object[] results = this.Invoke("AreaClient1", new object[] {
                     Lay,
                     Pass,
                     Code,
                     Corp,
                     Fn2,
                     Dat});
         return ((System.Xml.XmlElement)(results[0]));
      }
   }
   #endregion
}
