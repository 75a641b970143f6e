using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Xunit;

public class NFeTests
{
 const string NS = "xmlns=\"http://www.portalfiscal.inf.br/nfe\"";

 /// <summary>
 /// 20 fixed digits, the 2-digit model, series 001, the number padded to 9 digits and 10 fixed
 /// digits make 44. For example, Key("55", 7) has 000000007 right after 55001.
 /// </summary>
 public static string Key(string mod, int n) => "35261212345678000195" + mod + "001" + n.ToString("D9") + "1000000015";

 static string NFe(string mod, int n) =>
  "<NFe " + NS + "><infNFe Id=\"NFe" + Key(mod, n) + "\" versao=\"4.00\"><ide><cUF>35</cUF><mod>" + mod + "</mod><serie>1</serie><nNF>" + n +
  "</nNF><dhEmi>2026-12-10T10:00:00-03:00</dhEmi><tpAmb>2</tpAmb></ide><emit><CNPJ>12345678000195</CNPJ><xNome>EMPRESA TESTE</xNome></emit>" +
  "<dest><xNome>CLIENTE TESTE</xNome></dest><total><ICMSTot><vNF>10.00</vNF></ICMSTot></total></infNFe></NFe>";

 /// <summary>
 /// sinc goes into indSinc; only the NFC-e test passes 1.
 /// </summary>
 static string EnviNFe(string mod, int n, int sinc = 0) => "<enviNFe " + NS + " versao=\"4.00\"><idLote>1</idLote><indSinc>" + sinc + "</indSinc>" + NFe(mod, n) + "</enviNFe>";

 static string Evento(string tp, string key, string org) =>
  "<envEvento " + NS + " versao=\"1.00\"><idLote>1</idLote><evento " + NS + " versao=\"1.00\"><infEvento Id=\"ID" + tp + key + "01\"><cOrgao>" + org +
  "</cOrgao><tpAmb>2</tpAmb><CNPJ>12345678000195</CNPJ><chNFe>" + key + "</chNFe><dhEvento>2026-12-10T11:00:00-03:00</dhEvento><tpEvento>" + tp +
  "</tpEvento><nSeqEvento>1</nSeqEvento><verEvento>1.00</verEvento><detEvento versao=\"1.00\"><descEvento>Evento</descEvento></detEvento></infEvento></evento></envEvento>";

 // Action ctr over the files in Dir1 (in), Dir2 (d2), Dir3 (d3)
 public static int Nf(Run r, int ctr, string mod, params string[] more) =>
  r.Go(new[] { "1.04" + ctr, "ctr" + ctr, "sUFSP", "cUF35", mod == "58" ? "verW3.00" : "verW4.00", "mod" + mod, "tpNF0", "tpAmb2",
               "Dir1" + r.P("in"), "Dir2" + r.P("d2"), "Dir3" + r.P("d3") }.Concat(more.Any(m => m.StartsWith("tpEmis")) ? more : more.Concat(new[] { "tpEmis1" })).ToArray());

 /// <summary>
 /// Writes an enviNFe for model 55 as nf&lt;n&gt;.xml and requires action 201 to succeed, which
 /// leaves the processed note in d3.
 /// </summary>
 static void Authorise(Run r, int n)
 {
  r.Write("in/nf" + n + ".xml", EnviNFe("55", n));
  Assert.Equal(1, Nf(r, 201, "55"));
 }

 /// <summary>
 /// Upper-case hex SHA-1 of the ASCII bytes, without the dashes BitConverter puts between bytes, as
 /// compared inside qrCode.
 /// </summary>
 static string Sha1(string s) => BitConverter.ToString(SHA1.Create().ComputeHash(Encoding.ASCII.GetBytes(s))).Replace("-", "");

 [Fact]
 public void Send201NFe()
 {
  using (var r = new Run())
  {
   r.Ws();
   Authorise(r, 7);
   string proc = r.Read("d3/nf7.xml");
   Assert.Contains("<nfeProc", proc);
   Assert.Contains("<Signature", proc);
   Assert.Contains("<chNFe>" + Key("55", 7) + "</chNFe>", proc);
   Assert.Contains("<cStat>100</cStat>", proc);
   Assert.Equal("Ambiente de teste 2.\nNF 7\n100 - Autorizado o uso da NF-e", r.E(1));
   // A successful send leaves no file in Dir1.
   Assert.Empty(Directory.GetFiles(r.P("in")));
  }
 }

 [Fact]
 public void Send201NFCeWithQrCode()
 {
  using (var r = new Run())
  {
   r.Ws();
   r.Write("in/c1.xml", EnviNFe("65", 3, 1));
   // CscId and CscCo supply the values appended to the hashed text, as in key|2|2|000001SEGREDO
   // for note 3.
   Assert.Equal(1, Nf(r, 201, "65", "CscId000001", "CscCoSEGREDO"));
   string proc = r.Read("d3/c1.xml");
   Assert.Contains("<protNFe", proc);
   Assert.Contains("|" + Sha1(Key("65", 3) + "|2|2|000001SEGREDO") + "]]></qrCode><urlChave>", proc);
  }
 }

 [Fact]
 public void Send201MDFe()
 {
  using (var r = new Run())
  {
   r.Ws();
   r.Write("in/m1.xml", "<MDFe xmlns=\"http://www.portalfiscal.inf.br/mdfe\"><infMDFe Id=\"MDFe" + Key("58", 4) + "\" versao=\"3.00\"><ide><cUF>35</cUF><tpAmb>2</tpAmb>" +
           "<mod>58</mod><serie>1</serie><nMDF>4</nMDF></ide><emit><CNPJ>12345678000195</CNPJ><xNome>EMPRESA TESTE</xNome></emit></infMDFe></MDFe>");
   File.WriteAllText(r.P("D13.DEN"), "\r\n" + File.ReadAllText(r.P("D13.DEN")));  // a blank line, read where the MDF-e addresses are found by muf alone
   Assert.Equal(1, Nf(r, 201, "58"));
   string proc = r.Read("d3/m1.xml");
   Assert.Contains("<mdfeProc", proc);
   Assert.Contains("<qrCodMDFe><![CDATA[", proc);
   Assert.Contains("<chMDFe>" + Key("58", 4) + "</chMDFe>", proc);
   Assert.Contains("MDF 4", r.E(1));
  }
 }

 [Fact]
 public void Consult203()
 {
  using (var r = new Run())
  {
   r.Ws();
   Authorise(r, 1);
   foreach (int n in new[] { 1, 2 })
   {
    r.Write("in/q" + n + ".xml", "<consSitNFe " + NS + " versao=\"4.00\"><tpAmb>2</tpAmb><xServ>CONSULTAR</xServ><chNFe>" + Key("55", n) + "</chNFe></consSitNFe>");
    r.Write("in/q" + n + ".tmp", EnviNFe("55", n));
    // Note 1 was authorised, so its consult exits with 2 - 1 = 1. Note 2 never was, so it exits
    // with 0 and E01 holds the 217 rejection. Each query has a .tmp beside it that holds the note
    // itself.
    Assert.Equal(2 - n, Nf(r, 203, "55"));
   }
   Assert.Contains("<protNFe", r.Read("d3/q1.xml"));
   Assert.False(File.Exists(r.P("d3/q2.xml")));
   Assert.Contains("217 - Rejeição: NF-e não consta na base de dados da SEFAZ", r.E(1));
  }
 }

 [Fact]
 public void Events204()
 {
  using (var r = new Run())
  {
   r.Ws();
   Authorise(r, 1);
   r.Write("in/canc.xml", Evento("110111", Key("55", 1), "35"));
   Assert.Equal(1, Nf(r, 204, "55"));
   Assert.Contains("<procEventoNFe", r.Read("d3/canc.xml"));
   Assert.Contains("<cStat>135</cStat>", r.Read("d3/canc.xml"));

   // Drops the D13.DEN lines starting with 1.SP00055.2.204 before the second event, whose cOrgao
   // is 91. The action must still succeed, and E04 must start with the key and status 135.
   File.WriteAllLines(r.P("D13.DEN"), File.ReadAllLines(r.P("D13.DEN")).Where(l => !l.StartsWith("1.SP00055.2.204")));
   r.Write("in/man.xml", Evento("210200", Key("55", 1), "91"));
   Assert.Equal(1, Nf(r, 204, "55"));
   Assert.StartsWith(Key("55", 1) + " 135 Evento registrado e vinculado a NF-e", r.E(4));
  }
 }

 [Fact]
 public void VoidStatusDistribution205To208()
 {
  using (var r = new Run())
  {
   r.Ws();
   r.Write("in/inut.xml", "<inutNFe " + NS + " versao=\"4.00\"><infInut Id=\"ID352612345678000195550010000000100000000010\"><tpAmb>2</tpAmb><xServ>INUTILIZAR</xServ>" +
           "<cUF>35</cUF><ano>26</ano><CNPJ>12345678000195</CNPJ><mod>55</mod><serie>1</serie><nNFIni>10</nNFIni><nNFFin>10</nNFFin><xJust>Numero pulado</xJust></infInut></inutNFe>");
   Assert.Equal(1, Nf(r, 205, "55"));
   Assert.Contains("<retInutNFe", r.Read("d3/inut.xml"));
   Assert.Contains("<cStat>102</cStat>", r.Read("d3/inut.xml"));

   r.Write("in/st.xml", "<consStatServ " + NS + " versao=\"4.00\"><tpAmb>2</tpAmb><cUF>35</cUF><xServ>STATUS</xServ></consStatServ>");
   Assert.Equal(1, Nf(r, 206, "55"));
   Assert.Contains("107 - Serviço em Operação", r.E(1));

   Authorise(r, 5);
   r.Write("in/dist.xml", "<distDFeInt " + NS + " versao=\"1.01\"><tpAmb>2</tpAmb><cUFAutor>35</cUFAutor><CNPJ>12345678000195</CNPJ><distNSU><ultNSU>000000000000000</ultNSU></distNSU></distDFeInt>");
   // Distribution files each returned document by type, year and month under d3, here
   // NF/2026/12/<key>.xml for note 5, authorised just before.
   Assert.Equal(1, Nf(r, 208, "55"));
   Assert.Contains("<protNFe", r.Read("d3/NF/2026/12/" + Key("55", 5) + ".xml"));
   Assert.Contains(Key("55", 5), r.E(4));
  }
 }

 [Fact]
 public void SignOffline209AndSign210()
 {
  using (var r = new Run())
  {
   File.Copy(Run.Top + "/stubs/D13.DEN", r.P("D13.DEN"));
   r.Write("in/off.xml", NFe("65", 8));
   Assert.Equal(1, Nf(r, 209, "65", "tpEmis9", "CscId000001", "CscCoSEGREDO"));
   string xml = r.Read("d2/off.xml");
   // The expected QR text is built from the signed DigestValue, with each character written as the
   // two hex digits of its code, so 'A' becomes 41. p joins the key, the fixed fields 2, 2 and 10,
   // the total 10.00 and that hex. The CSC id and the SHA-1 of p plus id and code follow.
   string dig = xml.Split(new[] { "<DigestValue>", "</DigestValue>" }, StringSplitOptions.None)[1];
   string hex = string.Concat(dig.Select(c => ((int)c).ToString("X2")));
   string p = Key("65", 8) + "|2|2|10|10.00|" + hex + "|";
   Assert.Contains("?p=" + p + "000001|" + Sha1(p + "000001SEGREDO") + "]]></qrCode>", xml);

   r.Write("in/a.xml", NFe("55", 9));
   Assert.Equal(1, Nf(r, 210, "55"));
   Assert.Contains("<Signature", r.Read("d2/a.xml"));
   Assert.Equal("Assinado com sucesso.", r.E(1));
  }
 }

 [Fact]
 public void MissingAddress()
 {
  using (var r = new Run())
  {
   r.Ws();
   r.Write("in/nf.xml", EnviNFe("55", 1));
   // Uses the same items as Nf, but with sUFRJ and cUF33, for which no address is found, so the
   // run fails with exit code 0.
   Assert.Equal(0, r.Go("1.04201", "ctr201", "sUFRJ", "cUF33", "verW4.00", "mod55", "tpNF0", "tpAmb2", "tpEmis1", "Dir1" + r.P("in"), "Dir2" + r.P("d2"), "Dir3" + r.P("d3")));
   Assert.StartsWith("Endereço web service não encontrado para:\n\nUF RJ, mod 55", r.E(1));
   Assert.Contains("e ação 201.", r.E(1));
   Assert.True(File.Exists(r.P("d2/nf.xml")));  // nothing was sent: the signed file stays
  }
 }
}
