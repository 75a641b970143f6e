using System.IO;
using Xunit;

public class ElrivikTests
{
 [Fact]
 public void AutClient900Refused()
 {
  using (var r = new Run(false))
  {
   r.Proxy = "http://127.0.0.1:" + r.Ws();
   // With CodeC0042 the reply starts with 1-Ok and refuses C0042 without a Val. line; without Code
   // the result is 0-Err.
   Assert.Equal(1, r.Go("1.04900", "LayoutNF", "pNum123", "pVer1.04", "CodeC0042", "Obs1teste"));
   Assert.StartsWith("1-Ok\r\n", r.E(1));
   Assert.Contains("Msg.Cliente C0042 não autorizado.\r\n", r.E(1));
   Assert.DoesNotContain("Val.", r.E(1));
   Assert.Equal(0, r.Go("1.04900", "LayoutNF", "pNum123", "pVer1.04"));
   Assert.Equal("0-Err", r.E(1));
  }
 }

 [Fact]
 public void AreaClient910()
 {
  using (var r = new Run(false))
  {
   r.Proxy = "http://127.0.0.1:" + r.Ws();
   r.Write("local.txt", "linha 1\r\nlinha 2\r\n");
   // Fna1 names the local file and Fna2 the remote name, which ends up under area/C0042.
   Assert.Equal(1, r.Go("1.04910", "LayoutNF", "CodeC0042", "CorpEmpresa", "Fna1" + r.P("local.txt"), "Fna2remoto.txt"));
   Assert.Equal(r.Read("local.txt"), r.Read("area/C0042/remoto.txt"));
   Assert.Equal(0, r.Go("1.04910", "LayoutNF", "CodeC0042", "Fna1" + r.P("local.txt")));
   Assert.Equal("Arquivo internet não informado.", r.E(1));
  }
 }
}
