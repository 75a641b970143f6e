/*
 * xUnit tests that call EnviaWS operations by code, such as 1.04880, with items made of a tag
 * followed by its value, and check the number each r.Go call returns, 1 or 0, together with the
 * texts in r.E(1) and r.E(4). They cover hashing, P7S and XML signatures with their checks, and
 * choosing a certificate.
 */
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using Xunit;

public class CoreTests
{
 [Fact]
 public void Hash880()
 {
  using (var r = new Run(false))
  {
   // Sha256 with Base64 yields the SHA-256 digest of abc in Base64; Sha1 with Base16 gives the
   // SHA-1 digest as uppercase hex.
   Assert.Equal(1, r.Go("1.04880", "Hashabc", "Sha256", "Base64"));
   Assert.Equal("ungWv48Bz+pBQUDeXa4iI7ADYaOWF3qctBD/YfIAFa0=", r.E(1));
   Assert.Equal(1, r.Go("1.04880", "Hashabc", "Sha1", "Base16"));
   Assert.Equal("A9993E364706816ABA3E25717850C26C9CD0D89D", r.E(1));
   // Without the Base item the call returns 0 with a message naming that parameter.
   Assert.Equal(0, r.Go("1.04880", "Hashabc", "Sha256"));
   Assert.Equal("O parâmetro Base não foi encontrado.", r.E(1));
  }
 }

 [Fact]
 public void SignCheckP7S()
 {
  using (var r = new Run())
  {
   r.Write("a.txt", "Conteúdo assinado\r\n");
   // After the TypAs1 check below, b.txt must equal a.txt byte for byte, so the content signed
   // with TypAs0 is carried inside a.p7s.
   Assert.Equal(1, r.Go("1.04890", "File1" + r.P("a.txt"), "File2" + r.P("a.p7s"), "TypAs0", "Attri1"));
   Assert.Equal(1, r.Go("1.04891", "File1" + r.P("a.p7s"), "File2" + r.P("b.txt"), "TypAs1", "Attri0"));
   Assert.Equal("Assinatura P7S correta.", r.E(1));
   Assert.Contains("Certificado: CN=EMPRESA TESTE:12345678000195", r.E(4));
   Assert.Equal(File.ReadAllBytes(r.P("a.txt")), File.ReadAllBytes(r.P("b.txt")));

   // This check gets a.txt as File2 beside d.p7s; once a.txt is rewritten the same check returns
   // 0.
   Assert.Equal(1, r.Go("1.04890", "File1" + r.P("a.txt"), "File2" + r.P("d.p7s"), "TypAs1", "Attri0"));
   Assert.Equal(1, r.Go("1.04891", "File1" + r.P("d.p7s"), "File2" + r.P("a.txt"), "TypAs2", "Attri0"));
   Assert.Equal("Assinatura P7S correta.", r.E(1));
   r.Write("a.txt", "outro");
   Assert.Equal(0, r.Go("1.04891", "File1" + r.P("d.p7s"), "File2" + r.P("a.txt"), "TypAs2", "Attri0"));
   Assert.StartsWith("Assinatura P7S inválida.", r.E(1));
  }
 }

 [Fact]
 public void SignCheckXml()
 {
  using (var r = new Run())
  {
   r.Write("a.xml", "<doc><dados>Ola</dados></doc>");
   foreach (var t in new[] { new[] { "2", "2000/09/xmldsig#rsa-sha1" }, new[] { "3", "2001/04/xmldsig-more#rsa-sha256" } })  // TypAs 2 SHA-1, 3 SHA-256
   {
    // Signs with TypAs 2 or 3, then checks with TypAs3 in both cases; r.E(4) must report the
    // matching method URI followed by CRLF.
    Assert.Equal(1, r.Go("1.04890", "File1" + r.P("a.xml"), "File2" + r.P("s.xml"), "TypAs" + t[0], "Attri0", "Tag1doc", "Tag2doc"));
    Assert.Equal("Arquivo XML assinado com sucesso.", r.E(1));
    Assert.Equal(1, r.Go("1.04891", "File1" + r.P("s.xml"), "File2" + r.P("x"), "TypAs3", "Attri0"));
    Assert.Equal("Assinatura XML correta.", r.E(1));
    Assert.Contains("Método: http://www.w3.org/" + t[1] + "\r\n", r.E(4));
   }
   // Changing Ola to Olb in the signed file must make the check return 0.
   File.WriteAllText(r.P("s.xml"), r.Read("s.xml").Replace("Ola", "Olb"));
   Assert.Equal(0, r.Go("1.04891", "File1" + r.P("s.xml"), "File2" + r.P("x"), "TypAs3", "Attri0"));
   Assert.Equal("Assinatura XML inválida.", r.E(1));
  }
 }

 // An empty store stops; with two certificates the dialog lists them as the store does: Return takes the first, Down Return the second
 [Fact]
 public void SelectCert153()
 {
  using (var r = new Run(false))
  {
   Assert.Equal(0, r.Go("1.04153"));
   Assert.Equal("Não há certificado digital instalado.", r.E(1));
  }
  using (var r = new Run())
  {
   Run.Sh(Run.Top + "/stubs/cert.sh " + r.P("cfg"));
   // Reads the serials of the .cer files under cfg/.mono/certs/My after stubs/cert.sh, in GetFiles
   // order.
   var serials = Directory.GetFiles(r.P("cfg/.mono/certs/My"), "*.cer").Select(f => new X509Certificate2(f).GetSerialNumberString()).ToList();
   Assert.Equal(2, serials.Count);
   foreach (int i in new[] { 0, 1 })
   {
    r.Keys = i == 0 ? "Return" : "Down Return";
    Assert.Equal(1, r.Go("1.04153"));
    // The expected text is the company part of the subject, a semicolon and the chosen
    // certificate's serial.
    Assert.Equal("EMPRESA TESTE:12345678000195;" + serials[i], r.E(1));
   }
  }
 }
}
