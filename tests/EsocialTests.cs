using System.IO;
using System.Linq;
using Xunit;

public class EsocialTests
{
 /// <summary>
 /// pad goes into obs, so one event can be inflated to any size. The same id is written on the
 /// outer evento and on evtInfoEmpregador.
 /// </summary>
 static string Evento(string id, string pad = "") =>
  "<evento Id=\"" + id + "\"><eSocial xmlns=\"http://www.esocial.gov.br/schema/evt/evtInfoEmpregador/v_S_01_02_00\"><evtInfoEmpregador Id=\"" + id +
  "\"><ideEvento><tpAmb>2</tpAmb><procEmi>1</procEmi><verProc>1.0</verProc></ideEvento><ideEmpregador><tpInsc>1</tpInsc><nrInsc>12345678</nrInsc></ideEmpregador>" +
  "<infoEmpregador><inclusao><idePeriodo><iniValid>2026-12</iniValid></idePeriodo><infoCadastro><classTrib>99</classTrib><obs>" + pad + "</obs></infoCadastro></inclusao>" +
  "</infoEmpregador></evtInfoEmpregador></eSocial></evento>";

 static string Lote(params string[] eventos) =>
  "<eSocial xmlns=\"http://www.esocial.gov.br/schema/lote/eventos/envio/v1_1_1\"><envioLoteEventos grupo=\"1\"><ideEmpregador><tpInsc>1</tpInsc><nrInsc>12345678</nrInsc>" +
  "</ideEmpregador><ideTransmissor><tpInsc>1</tpInsc><nrInsc>12345678000195</nrInsc></ideTransmissor><eventos>" + string.Concat(eventos) + "</eventos></envioLoteEventos></eSocial>";

 /// <summary>
 /// Splits on '\n' alone. Lots and the asserts then pick lines by their first character or by
 /// substrings.
 /// </summary>
 static string[] E04Lines(Run r) => r.E(4).Split('\n');

 // Lot (0) and event (1) lines of E04, without their date and time
 static string[] Lots(Run r) => E04Lines(r).Where(x => x.StartsWith("0") || x.StartsWith("1")).Select(x => x.Remove(71, 22)).ToArray();

 // A second consult of the sent lot (302, 312 on its own, from a file in Dir1) writes the lot's line with its protocol
 // and the receipts that the send's own consult got
 static void ConsultAgain(Run r, int ctr, string name, string open, string close)
 {
  // The lines come after Lots has cut 22 characters at column 71, so columns past 71 sit 22 places
  // left of where they are in the raw E04 line.
  var sent = Lots(r);
  // The protocol is everything from column 79 of the cut lot line, trimmed.
  string prot = sent.First(x => x.StartsWith("0")).Substring(79).Trim();
  r.Write("in/" + name + ".xml", open + prot + close);
  // Dir1 makes the consult read the file just written; exit code 1 is the success code all these
  // tests expect.
  Assert.Equal(1, r.Go("1.04" + ctr, "ctr" + ctr, "tpAmb2", "Dir1" + r.P("in")));
  var again = Lots(r);
  Assert.Contains(prot, again[0]);
  // The consult may write fewer lines than the send, so only the send's last again.Length lines
  // are compared. For example, a lot line and two event lines from the send against 3 consult
  // lines compares all 3, in order. Date and time are already cut, so they may differ.
  Assert.Equal(sent.Skip(sent.Length - again.Length), again);
 }

 [Fact]
 public void SendAndConsult301()
 {
  using (var r = new Run())
  {
   r.Ws();
   r.Write("in/lote1.xml", Lote(Evento("ID1123456780000002026121010000000001"), Evento("ID1123456780000002026121010000000002")));
   // The lot holds two events, so E04 should get one lot line and two event lines.
   Assert.Equal(1, r.Go("1.04301", "ctr301", "tpAmb2", "Dir1" + r.P("in")));
   // After the send, no file remains in Dir1.
   Assert.Empty(Directory.GetFiles(r.P("in")));
   var l = E04Lines(r);
   Assert.Contains(l, x => x.StartsWith("0lote1") && x.Contains(" 201 ") && x.Contains("1.2.000000000"));
   foreach (string id in new[] { "ID1123456780000002026121010000000001", "ID1123456780000002026121010000000002" })
    Assert.Contains(l, x => x.StartsWith("1lote1     " + id) && x.Contains("1.1.000000000"));
   // The E09 temporary file must not outlive the run.
   Assert.False(File.Exists(r.P("E09" + System.Environment.MachineName + ".tmp")));
   ConsultAgain(r, 302, "lote1", "<eSocial xmlns=\"http://www.esocial.gov.br/schema/lote/eventos/envio/consulta/retornoProcessamento/v1_0_0\">" +
                "<consultaLoteEventos><protocoloEnvio>", "</protocoloEnvio></consultaLoteEventos></eSocial>");
  }
 }

 [Fact]
 public void SendAndConsultReinf311()
 {
  using (var r = new Run())
  {
   r.Ws();
   const string id = "ID1123456780000002026121010000000001";
   r.Write("in/reinf.xml", "<Reinf xmlns=\"http://www.reinf.esocial.gov.br/schemas/envioLoteEventos/v1_05_01\"><loteEventos><evento id=\"" + id + "\">" +
           "<Reinf xmlns=\"http://www.reinf.esocial.gov.br/schemas/evtTomadorServicos/v1_05_01\"><evtServTom id=\"" + id + "\"><ideEvento><indRetif>1</indRetif>" +
           "<perApur>2026-11</perApur><tpAmb>2</tpAmb></ideEvento><ideContri><tpInsc>1</tpInsc><nrInsc>12345678</nrInsc></ideContri></evtServTom></Reinf></evento></loteEventos></Reinf>");
   Assert.Equal(1, r.Go("1.04311", "ctr311", "tpAmb2", "Dir1" + r.P("in")));
   var l = E04Lines(r);
   Assert.Contains(l, x => x.StartsWith("1reinf     " + id) && x.Contains("1-000000000"));
   Assert.Contains(l, x => x.StartsWith("0reinf") && x.Contains("1.8.000000000"));
   ConsultAgain(r, 312, "reinf", "<Reinf><tpInsc>1</tpInsc><nrInsc>12345678</nrInsc><nrProtEntr>", "</nrProtEntr></Reinf>");
  }
 }

 [Fact]
 public void LotOver750kB()
 {
  using (var r = new Run())
  {
   r.Ws();
   // 760000 'x' characters in obs alone make the file larger than the limit.
   r.Write("in/grande.xml", Lote(Evento("ID1123456780000002026121010000000001", new string('x', 760000))));
   // The oversized lot fails with exit code 0, and E01 holds exactly the refusal message.
   Assert.Equal(0, r.Go("1.04301", "ctr301", "tpAmb2", "Dir1" + r.P("in")));
   Assert.Equal("Arquivo maior que 750 kB não pode ser enviado.", r.E(1));
  }
 }
}
