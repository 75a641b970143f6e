/*
 * Reads named command items, calls a remote service through Elrivik100 objects, and reports the
 * outcome by writing text to the file named by BD1.NameRet(). AutClient turns selected tags of the
 * XML reply into prefixed lines after a "1-Ok" header. AreaClient sends a local file's contents
 * and keeps only the reply's status. Both return 1 on success and 0 otherwise, and on 0 they write
 * a failure text to the same result file. Both methods share the Conio, BD1 and Xml2 fields.
 */
using System;

public class ClassElrivik 
{
    ClassConio Conio = new ClassConio();
    ClassBD1 BD1 = new ClassBD1();
    ClassXml Xml2 = new ClassXml();
    
    /// <summary>
    /// Returns 1 only when all four required items are present, the call and parse succeed, and
    /// SaveFileW1 reports 1; otherwise the result file receives "0-Err".
    /// </summary>
    public int AutClient()
    {
        int Ret = 0;
        string Rsp, TagObs;
        string HttpServer, Lay, Cod, NumPbase, V;
        System.Xml.XmlNode Xsource;
        System.Xml.XmlDocument Xdoc = new System.Xml.XmlDocument();

        Elrivik100.AutClientA Esofautclient;

        try
        {
            // Nested checks stop at the first missing required item, with no message. Obs1 is
            // optional and is passed even when empty.
            if ((Lay = Conio.GetCmdItem1("Layout")) != "")
                if ((NumPbase = Conio.GetCmdItem1("pNum")) != "") 
                    if ((V = Conio.GetCmdItem1("pVer")) != "") 
                        if ((Cod = Conio.GetCmdItem1("Code")) != "")
                            {
                                TagObs = Conio.GetCmdItem1("Obs1");

                                Esofautclient = new Elrivik100.AutClientA();
                                // The endpoint address carries the same four required values as
                                // query parameters a to d, in that order.
                                Esofautclient.Url = "http://www.servico-cliente.example/cliente/server1.php?a=" + Lay + "&b=" + NumPbase + "&c=" + V + "&d=" + Cod;
                                Esofautclient.Timeout = 15000;

                                Xsource = Esofautclient.AutClient1(Lay, NumPbase, V, Cod, TagObs);

                                Rsp = Xsource.OuterXml;
                                // The reply node is parsed again into Xdoc so GetTag2 can search
                                // it; a malformed reply throws and falls to the catch.
                                Xdoc.LoadXml(Rsp);

                                // Rsp is reused from here as the result text: the success marker
                                // first, then one CRLF-terminated line per entry.
                                Rsp = "1-Ok" + "\r\n";

                                // Each single tag is read at index 0 and written as Prefix.value
                                // only when non-empty; for example, a Ver of 2 adds the line
                                // "Ver.2".
                                HttpServer = Xml2.GetTag2(Xdoc, "Dat", 0);
                                if (HttpServer != "")
                                    Rsp = Rsp + "Dat." + HttpServer + "\r\n";

                                HttpServer = Xml2.GetTag2(Xdoc, "Val", 0);
                                if (HttpServer != "")
                                    Rsp = Rsp + "Val." + HttpServer + "\r\n";

                                HttpServer = Xml2.GetTag2(Xdoc, "Ace", 0);
                                if (HttpServer != "")
                                    Rsp = Rsp + "Ace." + HttpServer + "\r\n";

                                HttpServer = Xml2.GetTag2(Xdoc, "Pri", 0);
                                if (HttpServer != "")
                                    Rsp = Rsp + "Pri." + HttpServer + "\r\n";

                                HttpServer = Xml2.GetTag2(Xdoc, "Web", 0);
                                if (HttpServer != "")
                                    Rsp = Rsp + "Web." + HttpServer + "\r\n";

                                HttpServer = Xml2.GetTag2(Xdoc, "Ver", 0);
                                if (HttpServer != "")
                                    Rsp = Rsp + "Ver." + HttpServer + "\r\n";

                                // Ind starts at -1 so the pre-increment reads index 0 first. Msg
                                // entries are collected until the first empty value, so Msg values
                                // A, B and then an empty one give the lines Msg.A and Msg.B.
                                int Ind = -1;


                                while (true)
                                {
                                    HttpServer = Xml2.GetTag2(Xdoc, "Msg", ++Ind);
                                    if (HttpServer != "")
                                        Rsp = Rsp + "Msg." + HttpServer + "\r\n";
                                    else
                                        break;
                                }

                                // Reset so the Ms2 list is also read from index 0, in the same
                                // way.
                                Ind = -1;

                                while (true)
                                {
                                    HttpServer = Xml2.GetTag2(Xdoc, "Ms2", ++Ind);
                                    if (HttpServer != "")
                                        Rsp = Rsp + "Ms2." + HttpServer + "\r\n";
                                    else
                                        break;
                                }
                                
                                // Ret becomes 1 only if the success text was saved; a failed save
                                // leaves 0, so "0-Err" overwrites it below.
                                if (BD1.SaveFileW1(BD1.NameRet(), Rsp) == 1) Ret = 1;
                            }
            
        }
        catch (Exception)
        { }

        // Runs after a missing item, a failed save or an exception, since the catch swallows
        // everything.
        if (Ret == 0) BD1.SaveFileW1(BD1.NameRet(), "0-Err");

        return Ret;
    }

    /// <summary>
    /// Returns 1 only when the reply's Ret tag is "1" and writes nothing in that case. Otherwise it
    /// writes a message naming the first missing item, the reply's Msg, or a generic error.
    /// </summary>
    public int AreaClient()
    {
        int Ret = 0;
        string Pass = "aClient1";
        string UCode,LayOut,FaLoc,FaInter1,XmlSource,Corp;
        string Msg = "";
        System.Xml.XmlNode Xsource;
        System.Xml.XmlDocument Xdoc = new System.Xml.XmlDocument();

        Elrivik100.AreaClientA ElrivikEsend;

        try
        {
            if ((LayOut = Conio.GetCmdItem1("Layout")) != "") 
            {
                if ((UCode = Conio.GetCmdItem1("Code")) != "")
                    {
                    // Corp is optional and is passed even when empty.
                    Corp = Conio.GetCmdItem1("Corp");
                    if ((FaLoc = Conio.GetCmdItem1("Fna1")) != "")
                    {
                        if ((FaInter1 = Conio.GetCmdItem1("Fna2")) != "") 
                        {
                            // pega corpo do XML

                            ElrivikEsend = new Elrivik100.AreaClientA();
                            ElrivikEsend.Timeout = 15000;

                            // Fna1 names the local file whose contents are sent; Fna2 goes to the
                            // service unchanged.
                            XmlSource = BD1.ReadFile1(FaLoc);

                            Xsource = ElrivikEsend.AreaClient1(LayOut,Pass, UCode, Corp, FaInter1, XmlSource);

                            XmlSource = Xsource.OuterXml;
                            Xdoc.LoadXml(XmlSource);

                            // Any Ret other than "1", including a missing tag, counts as failure;
                            // Msg may then be empty, so an empty text is written.
                            if (Xml2.GetTag2(Xdoc, "Ret", 0) == "1") Ret = 1;
                            else
                            Msg = Xml2.GetTag2(Xdoc, "Msg", 0);
                        
                        }
                        else
                            Msg = "Arquivo internet não informado.";
                    }
                    else
                        Msg = "Arquivo local não informado.";
                }
                else
                    Msg = "Código do usuário não informado.";
            }
            else
                Msg = "Layout não informado.";

        }
        catch (Exception)
        {
             // Covers read, service and parse failures, replacing any earlier message.
             Msg = "Erro em Cliente";
        }

        if (Ret == 0) BD1.SaveFileW1(BD1.NameRet(),Msg);

        return Ret;
    }
}
