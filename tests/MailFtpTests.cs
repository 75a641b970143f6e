/*
 * Checks action 130, e-mail through a local aiosmtpd into the Maildir "mail", and action 911, FTP
 * against a local pyftpdlib server. Both use Run(false), so no certificates are copied. For
 * e-mail, Mail builds the items from the action code, the SMTP items from Run.Smtp and the message
 * items. Each FTP call passes a URL, user, password, an optional file name and a Typ item that
 * picks the operation. Both tests also check the E01 text for bad input.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

public class MailFtpTests
{
 /// <summary>
 /// The order is action, SMTP items, then message items, each a prefix such as Dest or Subj
 /// followed by its value.
 /// </summary>
 static string[] Mail(string[] smtp, params string[] items) => new[] { "1.04130" }.Concat(smtp).Concat(items).ToArray();

 [Fact]
 public void Mail130()
 {
  using (var r = new Run(false))
  {
   var smtp = r.Smtp();
   r.Write("anexo.txt", "conteudo do anexo");
   // Two recipients in one Dest item, separated by ';', must both reach the message, and the
   // unsplit list must be logged in E01.log.
   Assert.Equal(1, r.Go(Mail(smtp, "Destum@cliente.example;dois@cliente.example", "SubjAssunto do teste", "BodyCorpo simples", "Atta" + r.P("anexo.txt"))));
   string m = File.ReadAllText(Directory.GetFiles(r.P("mail/new")).Single());
   Assert.Contains("um@cliente.example", m);
   Assert.Contains("dois@cliente.example", m);
   Assert.Contains("Subject: Assunto do teste", m);
   Assert.Contains("Corpo simples", m);
   Assert.Contains("text/plain", m);
   Assert.Contains("anexo.txt", m);
   // The 17-byte attachment encodes to 24 base64 characters, short of MIME's 76-character line
   // wrap, so the whole encoding can be found as one substring.
   Assert.Contains(Convert.ToBase64String(File.ReadAllBytes(r.P("anexo.txt"))), m);
   Assert.Contains("um@cliente.example;dois@cliente.example", r.Read("E01.log"));

   // A body starting with <html> is sent as text/html. The check scans every stored message,
   // because the first one is still in the Maildir.
   Assert.Equal(1, r.Go(Mail(smtp, "Destum@cliente.example", "SubjHtml", "Body<html><b>negrito</b></html>")));
   Assert.Contains(Directory.GetFiles(r.P("mail/new")).Select(File.ReadAllText), t => t.Contains("Subject: Html") && t.Contains("text/html"));

   // Leaving out Subj fails with exit code 0 before anything is sent.
   Assert.Equal(0, r.Go(Mail(smtp, "Destum@cliente.example", "BodyCorpo")));
   Assert.Equal("O assunto do e-mail não foi informado.", r.E(1));

   Assert.Equal(0, r.Go(Mail(smtp, "Destum@cliente.example", "SubjA", "BodyB", "Atta" + r.P("falta.txt"))));
   Assert.Equal("O arquivo anexo do e-mail não foi encontrado.\n" + r.P("falta.txt"), r.E(1));
   // Only the two successful sends reached the Maildir; neither failed call stored a message.
   Assert.Equal(2, Directory.GetFiles(r.P("mail/new")).Length);
  }
 }

 [Fact]
 public void Ftp911()
 {
  using (var r = new Run(false))
  {
   int port = Run.FreePort();
   Directory.CreateDirectory(r.P("ftp"));
   // -w allows writes and -d roots the server in the ftp folder, so remote paths map onto
   // r.P("ftp/...").
   r.Serve("/usr/bin/python3 -m pyftpdlib -i 127.0.0.1 -p " + port + " -w -u usu -P senha -d " + r.P("ftp"), port);
   string url = "Urlftp://127.0.0.1:" + port + "/";
   r.Write("local.txt", "dados do arquivo\r\n");
   // As the checks show, Typ 0 uploads the Fna1 file to the URL, 1 downloads to it, 2 renames the
   // remote file to the Fna1 name, 11 creates a directory, 13 removes it and 3 deletes a file.
   Assert.Equal(1, r.Go("1.04911", url + "a.txt", "Usuusu", "Passsenha", "Fna1" + r.P("local.txt"), "Typ0"));
   Assert.Equal(File.ReadAllBytes(r.P("local.txt")), File.ReadAllBytes(r.P("ftp/a.txt")));
   Assert.Equal(1, r.Go("1.04911", url + "a.txt", "Usuusu", "Passsenha", "Fna1" + r.P("baixado.txt"), "Typ1"));
   Assert.Equal(File.ReadAllBytes(r.P("local.txt")), File.ReadAllBytes(r.P("baixado.txt")));
   Assert.Equal(1, r.Go("1.04911", url + "a.txt", "Usuusu", "Passsenha", "Fna1b.txt", "Typ2"));
   Assert.True(File.Exists(r.P("ftp/b.txt")) && !File.Exists(r.P("ftp/a.txt")));
   Assert.Equal(1, r.Go("1.04911", url + "pasta", "Usuusu", "Passsenha", "Typ11"));
   Assert.True(Directory.Exists(r.P("ftp/pasta")));
   Assert.Equal(1, r.Go("1.04911", url + "pasta", "Usuusu", "Passsenha", "Typ13"));
   Assert.False(Directory.Exists(r.P("ftp/pasta")));
   Assert.Equal(1, r.Go("1.04911", url + "b.txt", "Usuusu", "Passsenha", "Typ3"));
   Assert.False(File.Exists(r.P("ftp/b.txt")));

   // An unknown Typ fails with exit code 0, and so does a call without a Pass item.
   Assert.Equal(0, r.Go("1.04911", url + "b.txt", "Usuusu", "Passsenha", "Typ7"));
   Assert.Equal("Tipo de FTP inválido.", r.E(1));
   Assert.Equal(0, r.Go("1.04911", url + "b.txt", "Usuusu", "Typ0"));
   Assert.Equal("A senha não foi informada.", r.E(1));
  }
 }
}
