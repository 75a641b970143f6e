using System.IO;
using System.Linq;
using Xunit;

public class NFSeTests
{
 const string NS = "xmlns=\"http://www.abrasf.org.br/nfse.xsd\"";
 const string Prestador = "<Prestador><CpfCnpj><Cnpj>12345678000195</Cnpj></CpfCnpj><InscricaoMunicipal>123</InscricaoMunicipal></Prestador>";

 /// <summary>
 /// prestador replaces the whole Prestador block, so a test can drop its CpfCnpj. RPS 15 gives the
 /// ids L15 and R15.
 /// </summary>
 static string Lote(int rps, string prestador = Prestador) =>
  "<EnviarLoteRpsSincronoEnvio " + NS + "><LoteRps Id=\"L" + rps + "\" versao=\"2.02\"><NumeroLote>" + rps + "</NumeroLote><CpfCnpj><Cnpj>12345678000195</Cnpj></CpfCnpj>" +
  "<InscricaoMunicipal>123</InscricaoMunicipal><QuantidadeRps>1</QuantidadeRps><ListaRps><Rps><InfDeclaracaoPrestacaoServico Id=\"R" + rps + "\"><Rps>" +
  "<IdentificacaoRps><Numero>" + rps + "</Numero><Serie>A</Serie><Tipo>1</Tipo></IdentificacaoRps><DataEmissao>2026-12-10</DataEmissao><Status>1</Status></Rps>" +
  "<Competencia>2026-12-10</Competencia><Servico><Valores><ValorServicos>100.00</ValorServicos></Valores><ItemListaServico>0107</ItemListaServico>" +
  "<Discriminacao>Suporte</Discriminacao><CodigoMunicipio>5208707</CodigoMunicipio></Servico>" + prestador + "<Tomador><IdentificacaoTomador><CpfCnpj><Cpf>12345678909</Cpf>" +
  "</CpfCnpj></IdentificacaoTomador><RazaoSocial>TOMADOR TESTE</RazaoSocial><Contato><Email>tomador@cliente.example</Email></Contato></Tomador>" +
  "</InfDeclaracaoPrestacaoServico></Rps></ListaRps></LoteRps></EnviarLoteRpsSincronoEnvio>";

 static string Consulta(int rps) => "<ConsultarNfseRpsEnvio " + NS + "><IdentificacaoRps><Numero>" + rps + "</Numero><Serie>A</Serie><Tipo>1</Tipo></IdentificacaoRps>" + Prestador + "</ConsultarNfseRpsEnvio>";

 /// <summary>
 /// Input files are taken from Dir1, and returned documents land in Dir3 under the input's file
 /// name. Extra items, such as SMTP settings, come after the fixed ones.
 /// </summary>
 static int Nfs(Run r, int ctr, params string[] more) =>
  r.Go(new[] { "1.04" + ctr, "ctr" + ctr, "sUFGO", "cUF52", "verW2.02", "tpNF1", "tpEmis1", "tpAmb2", "cMun5208707",
               "Dir1" + r.P("in"), "Dir2" + r.P("d2"), "Dir3" + r.P("d3") }.Concat(more).ToArray());

 [Fact]
 public void SendConsultCancel()
 {
  using (var r = new Run())
  {
   r.Ws();
   var smtp = r.Smtp();
   r.Write("in/rps15.xml", Lote(15));
   // The SMTP items and Mail21 are appended. The send then mails the tomador address from the RPS
   // with an attachment named 1.xml.
   Assert.Equal(1, Nfs(r, 201, smtp.Concat(new[] { "Mail21" }).ToArray()));
   string comp = r.Read("d3/rps15.xml");
   Assert.Contains("<CompNfse", comp);
   Assert.Equal(2, comp.Split(new[] { "<Signature xmlns" }, System.StringSplitOptions.None).Length);  // the RPS's, checked by the service with the lot's
   Assert.StartsWith("Ambiente de teste 2.\nRPS 15\nNF 1\nAutorizado o uso da NF.", r.E(1));
   string mail = File.ReadAllText(Directory.GetFiles(r.P("mail/new")).Single());
   Assert.Contains("tomador@cliente.example", mail);
   Assert.Contains("1.xml", mail);

   r.Write("in/c15.xml", Consulta(15));
   Assert.Equal(1, Nfs(r, 203));
   Assert.Contains("<CompNfse", r.Read("d3/c15.xml"));
   r.Write("in/c99.xml", Consulta(99));
   // An unknown RPS number ends with exit code 0, puts the service's E92 text in E01 and writes
   // nothing to Dir3.
   Assert.Equal(0, Nfs(r, 203));
   Assert.Contains("E92 - RPS 99 série A não encontrado", r.E(1));
   Assert.False(File.Exists(r.P("d3/c99.xml")));

   r.Write("in/canc.xml", "<CancelarNfseEnvio " + NS + "><Pedido><InfPedidoCancelamento Id=\"C1\"><IdentificacaoNfse><Numero>1</Numero><CpfCnpj><Cnpj>12345678000195</Cnpj>" +
           "</CpfCnpj><InscricaoMunicipal>123</InscricaoMunicipal><CodigoMunicipio>5208707</CodigoMunicipio></IdentificacaoNfse><CodigoCancelamento>1</CodigoCancelamento>" +
           "</InfPedidoCancelamento></Pedido></CancelarNfseEnvio>");
   // The cancel names NFS-e 1, the number E01 reported for RPS 15 in the send above.
   Assert.Equal(1, Nfs(r, 204));
   Assert.Contains("<RetCancelamento", r.Read("d3/canc.xml"));
   Assert.Contains("Cancelamento autorizado.", r.E(1));
  }
 }

 [Fact]
 public void RpsWithoutPrestadorCnpj()
 {
  using (var r = new Run())
  {
   r.Ws();
   r.Write("in/rps16.xml", Lote(16, "<Prestador><InscricaoMunicipal>123</InscricaoMunicipal></Prestador>"));
   // Without Prestador/CpfCnpj the run stops with E46 and writes nothing to Dir3.
   Assert.Equal(0, Nfs(r, 201));
   Assert.Contains("E46 - CPF/CNPJ do prestador não informado.\nInforme o CPF/CNPJ do prestador em Prestador/CpfCnpj.", r.E(1));
   Assert.Empty(Directory.GetFiles(r.P("d3")));
  }
 }
}
