/*
 * Calls two web-service clients from command-item parameters and reports the outcome through the
 * file named by BD1.NameRet. AutClient turns the XML reply into "1-Ok" followed by one "Key.value"
 * line for each tag found, and writes "0-Err" on any failure. AreaClient uploads a local file's
 * contents and writes an error message only when the call does not report success.
 */
using System;
using System.Xml;

public class ClassElrivik
{
    private ClassConio Conio  = new ClassConio();
    private ClassBD1 BD1  = new ClassBD1();
    private ClassXml   Xml2 = new ClassXml();

    public int AutClient()
    {
        int    e = 0;
        int    i;
        string s, s0, s1, s2, s3, s4;
        XmlNode resp;
        XmlDocument doc = new XmlDocument();
        Elrivik100.AutClientA w;

        try {
            // Layout, pNum, pVer and Code are required; any empty one skips the call and leads to
            // "0-Err".
            if ((s  = Conio.GetCmdItem1 ("Layout")) == "") goto L0;
            if ((s1 = Conio.GetCmdItem1 ("pNum")) == "") goto L0;
            if ((s2 = Conio.GetCmdItem1 ("pVer")) == "") goto L0;
            if ((s3 = Conio.GetCmdItem1 ("Code")) == "") goto L0;
            s4 = Conio.GetCmdItem1 ("Obs1");
            w = new Elrivik100.AutClientA();
            // The same four values are also passed as query parameters on the service address.
            w.Url = "http://www.license-server.example/cliente/server1.php?a=" + s + "&b=" + s1 + "&c=" + s2 + "&d=" + s3;
            w.Timeout = 15000;
            resp = w.AutClient1 (s, s1, s2, s3, s4);
            s = resp.OuterXml;
            doc.LoadXml (s);
            s = "1-Ok\r\n";
            s0 = Xml2.GetTag2 (doc, "Dat", 0);
            if (s0 != "") s += "Dat." + s0 + "\r\n";
            s0 = Xml2.GetTag2 (doc, "Val", 0);
            if (s0 != "") s += "Val." + s0 + "\r\n";
            s0 = Xml2.GetTag2 (doc, "Ace", 0);
            if (s0 != "") s += "Ace." + s0 + "\r\n";
            s0 = Xml2.GetTag2 (doc, "Pri", 0);
            if (s0 != "") s += "Pri." + s0 + "\r\n";
            s0 = Xml2.GetTag2 (doc, "Web", 0);
            if (s0 != "") s += "Web." + s0 + "\r\n";
            s0 = Xml2.GetTag2 (doc, "Ver", 0);
            if (s0 != "") s += "Ver." + s0 + "\r\n";
            // Msg and Ms2 may repeat. Indexes are read from 0 upward until the first empty result,
            // so an empty tag in the middle also ends the list.
            i = -1;
            do {
                s0 = Xml2.GetTag2 (doc, "Msg", (i = i + 1));
                if (s0 != "") s += "Msg." + s0 + "\r\n";
            } while (s0 != "");
            i = -1;
            do {
                s0 = Xml2.GetTag2 (doc, "Ms2", (i = i + 1));
                if (s0 != "") s += "Ms2." + s0 + "\r\n";
            } while (s0 != "");
            // e stays 0 if this write fails or any earlier step throws, and the catch swallows the
            // exception so that "0-Err" is written below.
            if (BD1.SaveFileW1 (BD1.NameRet(), s) == 1) e = 1;
        } catch (Exception) {
        }
        L0:;
        if (e == 0) BD1.SaveFileW1 (BD1.NameRet(), "0-Err");
        return e;
    }

    public int AreaClient()
    {
        int  e = 0;
        string s, s0;
        string Pass = "aClient1";
        string Code, Corp, Fna1, Fna2;
        string msg = "";
        XmlNode resp;
        XmlDocument doc = new XmlDocument();
        Elrivik100.AreaClientA w;

        try {
            if ((s  = Conio.GetCmdItem1 ("Layout")) == "") { msg = "Layout não informado."; goto L0; }
            if ((Code = Conio.GetCmdItem1 ("Code")) == "") { msg = "Código do usuário não informado."; goto L0; }
            Corp = Conio.GetCmdItem1 ("Corp");
            if ((Fna1 = Conio.GetCmdItem1 ("Fna1")) == "") { msg = "Arquivo local não informado."; goto L0; }
            if ((Fna2 = Conio.GetCmdItem1 ("Fna2")) == "") { msg = "Arquivo internet não informado."; goto L0; }
            w = new Elrivik100.AreaClientA();
            w.Timeout = 15000;
            s0 = BD1.ReadFile1 (Fna1);
            resp = w.AreaClient1 (s, Pass, Code, Corp, Fna2, s0);
            s0 = resp.OuterXml;
            doc.LoadXml (s0);
            // A Ret value of "1" is success and nothing is written. Otherwise the reply's Msg
            // text, a validation message or the catch message goes to the return file.
            if (Xml2.GetTag2 (doc, "Ret", 0) == "1") e = 1;
            else msg = Xml2.GetTag2 (doc, "Msg", 0);
        } catch (Exception) {
            msg = "Erro em Cliente";
        }
        L0:;
        if (e == 0) BD1.SaveFileW1 (BD1.NameRet(), msg);
        return e;
    }

}
