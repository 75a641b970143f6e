/*
 * Runs as a one-shot command-line tool that reads a version prefix and a three-digit action code,
 * dispatches to a worker class, and returns that worker's integer result (1 for success, 0
 * otherwise in the shown workers) as the process exit code. Workers read their named parameters
 * from the same command line through ClassConio.GetCmdItem, where items are separated by the
 * character '\x1'. ClassBD1 supplies file helpers and fixed file names built from the machine
 * name. Messages for the caller are usually written to the return file NameRet() instead of being
 * shown, and a message box appears only when that write fails.
 */
using System;
using System.Windows.Forms;

namespace EnviaWS
{
  class Program
  {
   /// <summary>
   /// The exit code is j, which stays 0 unless a worker sets it, so every rejected or unrecognised
   /// input exits with 0.
   /// </summary>
   static int Main()
   {
    int i, j = 0;

   try
   {
    // The tests below treat the command line itself as starting with the version, e.g.
    // "1.04911..." passes the version check and yields action code 911.
    if(Environment.CommandLine == null) return(j);
    // A line of 7 characters or fewer, or one not starting with '1', does nothing and exits 0
    // without any message; only a line that starts with '1' but not "1.04" gets the version error.
    if(Environment.CommandLine.Length <= 7) ;
    else
    if(Environment.CommandLine.Substring(0, 1) != "1");
    else
    if(Environment.CommandLine.Substring(0, 4) != "1.04")
    {
     MessageBox.Show("Versão incorreta.", "Main", MessageBoxButtons.OK, MessageBoxIcon.Error);
    }
    else
    {
     // Characters 4 to 6 are the action code; if they are not digits, Convert.ToInt32 throws and
     // the catch below reports it.
     i = Convert.ToInt32(Environment.CommandLine.Substring(4, 3));

     // Code 130 calls SendMail with typ 0 and empty strings, so SendMail reads recipient, subject,
     // body and attachment from the command line itself.
     if(i == 130)
     {
      ClassMail Mail = new ClassMail();

      j = Mail.SendMail(0, "", "", "", "", "");
     }
     else
     if(i == 153)
     {
      ClassCertDig CDig = new ClassCertDig();

      j = CDig.SelCert2();
     }
     else
     if(i >= 201 && i <= 210)
     {
      ClassNFe NFe = new ClassNFe();

      j = NFe.NFeWeb();
     }
     else
     if(i >= 301 && i <= 312)
     {
      ClassEsocial Esoc = new ClassEsocial();

      j = Esoc.EsocialWeb();
     }
     else
     if(i == 880)
     {
      ClassBank Bank = new ClassBank();

      j = Bank.HashCode2();
     }
     else
     if(i == 890 || i == 891)
     {
      ClassCertDig CDig = new ClassCertDig();

      j = CDig.SignFile1(i);
     }
     else
     if(i == 900)
     {
      ClassElrivik Elrivik = new ClassElrivik();

      j = Elrivik.AutClient();
     }
     else
     if(i == 910)
     {
      ClassElrivik Elrivik = new ClassElrivik();

      j = Elrivik.AreaClient();
     }
     else
     if(i == 911)
     {
      ClassFTP FTP = new ClassFTP();

      j = FTP.SendFTP();
     }
     else
     {
      MessageBox.Show("Ação não reconhecida.", "Main", MessageBoxButtons.OK, MessageBoxIcon.Error);
     }
    }
   }
   
   catch(Exception e)
   {
    // Any exception escaping a worker is shown in a box and ends with exit code 0.
    j = 0;

    MessageBox.Show("Erro em Main:\n" + e.Message, "Main (Catch)", MessageBoxButtons.OK, MessageBoxIcon.Error);
   }

   return(j);
   }
  }
}

/// <summary>
/// Small fixed-size wait dialog whose label fills the client area minus margins; it starts with the
/// text "Aguarde" and is centred on screen without minimize or maximize buttons.
/// </summary>
public class DialogBox1 : Form
{
 public Label L01 = new Label();

 public DialogBox1(string tit, int wid, int hei)
 {
  L01.SetBounds(10, 20, wid - 17, hei - 50);
  L01.Text = "Aguarde";
  Controls.Add(L01);

  Text = tit;
  SetBounds(0, 0, wid, hei);
  StartPosition = FormStartPosition.CenterScreen;
  FormBorderStyle = FormBorderStyle.FixedDialog;
  MinimizeBox = false;
  MaximizeBox = false;
 }

 /// <summary>
 /// Acts on the passed dialog, not on this instance; it makes the dialog visible and changes the
 /// label text.
 /// </summary>
 public void SetText(DialogBox1 DiaL, string s1)
 {
  DiaL.Visible = true;
  DiaL.L01.Text = s1;
  // Update repaints at once, so the new text shows even while the caller is busy and no message
  // loop runs.
  DiaL.Update();
 }
}

/*--------------------------------------------------------Classe Conio*/
public class ClassConio
{
 /// <summary>
 /// Scans the command line for items ended by '\x1' or by the end of the line, and returns the rest
 /// of the first item that begins with tag. For example, with "X\x1Sha256\x1Base64" and tag "Sha",
 /// the scan reaches the '\x1' at index 8, finds "Sha" at j=2, and returns Substring(5, 3) = "256".
 /// The first item runs from index 0 and also holds the version and action code. The match is only
 /// a prefix test, so tag "Pass" also matches an item "Password...". If the tag is not found, or a
 /// Substring runs past the end of the line, the result is "".
 /// </summary>
 public string GetCmdItem(string tag)
 {
 int i, j, n, len;

 string Str = "";
 n = tag.Length;
  try
  {
  if(Environment.CommandLine != null)
  {
  len = Environment.CommandLine.Length;

  for(i = j = 0; i < len; i++)
  if(Environment.CommandLine[i] == '\x1' || i == len - 1)  //fim ou ini
  if(Environment.CommandLine.Substring(j, n) == tag)
  {
  // The +1 applies only when the item ends at the last character rather than at a separator, so
  // the last character of the final item is kept.
  Str = Environment.CommandLine.Substring(j + n, i - (j + n) + (Environment.CommandLine[i] == '\x1' ? 0 : 1));
  break;
  }
  else j = i + 1;
  }
  }

  catch(Exception)
  {
  Str = "";
  }

 return(Str);
 }

 public string GetCmdItem1(string tag)
 {
 return(GetCmdItem(tag));
 }

 /// <summary>
 /// Same as GetCmdItem, but a missing item also writes an error message to the return file (or
 /// shows it if that write fails); callers still have to test for "".
 /// </summary>
 public string GetCmdItem2(string tag)  //stop
 {
 string Str;
 ClassBD1 BD1 = new ClassBD1();

 Str = GetCmdItem(tag);

 if(Str == "") BD1.MsgBoxStop1("O parâmetro " + tag + " não foi encontrado.", "GetCmdItem");

 return(Str);
 }

 public byte[] strtobyte(string s1)
 {
 return(System.Text.Encoding.Default.GetBytes(s1));
 }

 public string bytetostr(byte[] s1)
 {
 return(System.Text.Encoding.Default.GetString(s1));
 }

 /// <summary>
 /// Writes each character code as at least two upper-case hex digits, e.g. "A" gives "41"; codes
 /// above 0xFF give more digits.
 /// </summary>
 public string atohexa(string s1)
 {
 string Str = "";

 foreach(char ch in s1)
 Str += ((int)ch).ToString("X2");

 return(Str);
 }

 /// <summary>
 /// Writes two upper-case hex digits per byte, e.g. {0x0A, 0xFF} gives "0AFF".
 /// </summary>
 public string btohexa(byte[] b1)
 {
 int i, n;
 System.Text.StringBuilder sb = new System.Text.StringBuilder();
 n = b1.Length;

 for(i = 0; i < n; i++) sb.Append(b1[i].ToString("X2"));

 return(sb.ToString());
 }

 /// <summary>
 /// Replaces each two-character pair whose lead is '\xc2' or '\xc3' and whose second character lies
 /// in '\x80'..'\xbf' with one character from a lookup table. Every other character is copied
 /// unchanged.
 /// </summary>
 public string ConvUtf8Ansi(string s1)
 {
 int i, a;
 int j = s1.Length; int ls;
 string Str = "";
 const string ic = "                                 \xa1\xa2\xa3\xa4\xa5\xa6\xa7\xa8\xa9\xaa\xab\xac\xad\xae\xaf\xb0\xb1\xb2\xb3\xb4\xb5\xb6\xb7\xb8\xb9\xba\xbb\xbc\xbd\xbe\xbf";
 const string id = "\xc0\xc1\xc2\xc3\xc4\xc5\xc6\xc7\xc8\xc9\xca\xcb\xcc\xcd\xce\xcf\xd0\xd1\xd2\xd3\xd4\xd5\xd6\xd7\xd8\xd9\xda\xdb\xdc\xdd\xde\xdf\xe0\xe1\xe2\xe3\xe4\xe5\xe6\xe7\xe8\xe9\xea\xeb\xec\xed\xee\xef\xf0\xf1\xf2\xf3\xf4\xf5\xf6\xf7\xf8\xf9\xfa\xfb\xfc\xfd\xfe\xff";
 // Both tables hold 64 entries, and a stays in 0..63, so the bounds test cannot skip a pair.
 ls = id.Length;

/*2A+b=N2; 2B+b=N3*/
 for(i = 0; i < j; i++)
 if((s1[i] == '\xc2' || s1[i] == '\xc3') && i + 1 < j && s1[i + 1] >= '\x80' && s1[i + 1] <= '\xbf')  //UTF
 {
  // e.g. the pair '\xc3','\xa9' gives a = 0x29 = 41, and id[41] is appended; lead '\xc2' would use
  // ic[41] instead.
  a = s1[i + 1] - '\x80';
  if(a >= 0 && a < ls) Str += (s1[i] == '\xc2' ? ic[a] : id[a]);
  i++;
 }
 else Str += s1[i];  //ASCII

 return(Str);
 }

 /// <summary>
 /// Returns 1 as soon as a pair of the kind ConvUtf8Ansi converts is found. Otherwise it returns 2
 /// if any character above 0x7F was seen, and 0 otherwise; an empty string returns 0.
 /// </summary>
 public int DetectaUtf(string s1)  //return 1=utf; 2=invalido
 {
 int i;
 int j = s1.Length;
 int ret = 0;

 for(i = 0; i < j; i++)
 if((s1[i] == '\xc2' || s1[i] == '\xc3') && i + 1 < j && s1[i + 1] >= '\x80' && s1[i + 1] <= '\xbf')  //UTF
 {
  ret = 1;  //utf
  break;
 }
 else
 if(s1[0] < '\x0' || s1[i] > '\x7f') ret = 2;  //invalido

 return(ret);
 }

 //retorna sempre nos limites da String
 public string Substring2(string s, int i, int n)
 {
 // The length is cut to what remains after i, e.g. ("abc", 1, 5) gives "bc"; i greater than
 // s.Length or a negative n still throws.
 int t = s.Length - i;
 return(s.Substring(i, n < t ? n : t));
 }

 /// <summary>
 /// Replaces every character at or below the space, including tabs and line breaks, with a space,
 /// so the length stays the same.
 /// </summary>
 public string chkstr(string s)
 {
 string Str = ""; int i;
 int j = s.Length;

 for(i = 0; i < j; i++) Str += (s[i] <= ' ' ? ' ' : s[i]);

 return(Str);
 }

 /// <summary>
 /// Returns exactly n characters: ("ab", 4) gives "ab  " and ("abcdef", 4) gives "abcd".
 /// </summary>
 public string PutStr(string s, int n)
 {
 return(Substring2(s.PadRight(n, ' '), 0, n));
 }

 /// <summary>
 /// Pads to at least n characters but never cuts, so ("abcdef", 4) returns "abcdef".
 /// </summary>
 public string PutStr2(string s, int n)
 {
 int tam = s.Length;
 return(PutStr(s, tam < n ? n : tam));
 }

 /// <summary>
 /// Returns the characters at index 8 and 9, which is the day field in a "yyyy-MM-dd..." text.
 /// </summary>
 public string utctodat1(string s)
 {
 return(Substring2(s, 8, 2));
 }

 /// <summary>
 /// Empty, non-numeric or out-of-range text gives 0, so 0 cannot be told apart from a failed parse;
 /// atol below does the same for long.
 /// </summary>
 public int atoi(string s)
 {
 int i;
 try
 {
  i = s == "" ? 0 : Convert.ToInt32(s);
 }
 
 catch(Exception)
 {
  i = 0;
 }

 return(i);
 }

 public long atol(string s)
 {
 long l;
 try
 {
  l = s == "" ? 0 : Convert.ToInt64(s);
 }
 
 catch(Exception)
 {
  l = 0;
 }

 return(l);
 }

 /// <summary>
 /// Values up to 9 get one leading zero, e.g. 5 gives "05"; itoa3 pads to three digits the same
 /// way.
 /// </summary>
 public string itoa2(int n)
 {
 return((n <= 9 ? "0" : "") + n);
 }

 public string itoa3(int n)
 {
 return((n <= 9 ? "00" : (n <= 99 ? "0" : "")) + n);
 }

 public string ltoa(long n)
 {
 return(""+n);
 }
}

/*-------------------------------------------------------Classe BD1*/
public class ClassBD1
{
 public string GetTmpWinDir()
 {
 return(System.IO.Path.GetTempPath());
 }

 public string NameLog(int i)
 {
 return(i == 0 ? "E01.log" : "E01b.log");  //log (addlog usar E99L)
 }

 /// <summary>
 /// These names are relative, so the files are created in the current working directory, not in
 /// GetTmpWinDir; the machine name keeps callers on different machines apart when they share a
 /// directory.
 /// </summary>
 public string NameRet()
 {
 return("E01" + Environment.MachineName + ".tmp");  //retorno (addstg usar E99)
 }

 public string NameSta()
 {
 return("E02" + Environment.MachineName + ".tmp");  //status
 }

 public string NameTr4()
 {
 return("E04" + Environment.MachineName + ".tmp");  //addtmp
 }

 public string NameTr9()
 {
 return("E09" + Environment.MachineName + ".tmp");  //addtmp
 }

 public System.IO.FileStream fopenR1(string fn)  //Read
 {
 return(System.IO.File.OpenRead(fn));
 }

 public System.IO.FileStream fopenR2(string fn)  //Read
 {
 return(new System.IO.FileStream(fn, System.IO.FileMode.Open));
 }

 public System.IO.StreamReader fopenR3(string fn)  //Read
 {
 return(new System.IO.StreamReader(fn, System.Text.Encoding.Default));
 }

 public System.IO.Stream fopenR4(System.Net.FtpWebResponse ftp)  //Read
 {
 return(ftp.GetResponseStream());
 }

 public System.IO.FileStream fopenW1(string fn)  //Write, erase
 {
 // Clearing the attributes first lets File.Create overwrite a file that was marked read-only.
 chmod2(fn);
 return(System.IO.File.Create(fn));  //sempre primeira escrita
 }

 public System.IO.FileStream fopenW2(string fn)  //Write, erase
 {
 chmod2(fn);
 return(new System.IO.FileStream(fn, System.IO.FileMode.Create));
 }

 public System.IO.StreamWriter fopenW3(string fn)  //Write, erase
 {
 chmod2(fn);
 return(new System.IO.StreamWriter(fn, false, System.Text.Encoding.Default));
 }

 public System.IO.Stream fopenW4(System.Net.FtpWebRequest ftp)  //Write, erase
 {
 return(ftp.GetRequestStream());
 }

 public System.IO.StreamWriter fopenA3(string fn)  //Write, append
 {
 chmod2(fn);
 return(new System.IO.StreamWriter(fn, true, System.Text.Encoding.Default));
 }

 /// <summary>
 /// Any failure gives "", so a missing file and an empty file look the same to callers.
 /// </summary>
 public string ReadFile1(string fn)
 {
 string Buf;

 try
 {
  System.IO.StreamReader SR = fopenR3(fn);
  Buf = SR.ReadToEnd();
  SR.Close();
 }
 
 catch(Exception)
 {
  Buf = "";
 }

 return(Buf);
 }

 /// <summary>
 /// Returns null when the file cannot be opened or read.
 /// </summary>
 public byte[] ReadFile3(string fn)  //byte
 {
 int i;
 byte[] by;
 try
 {
  System.IO.FileStream FS = fopenR2(fn);
  by = new byte[FS.Length];
  i = FS.Read(by, 0, by.Length);
  FS.Close();
 }
 
 catch(Exception)
 {
  by = null;
 }

 return(by);
 }

/*------------------------------------------------Grava arquivo Seguro*/
 public int SaveFileW1(string fn, string s)
 {
 // Overwrites the file and returns 1 on success; on failure it returns 0 and shows a message box.
 // SaveFileW2 below does the same silently, and SaveFileA1 appends instead of overwriting.
 int i = 1;
 try
 {
  System.IO.StreamWriter SW = fopenW3(fn);
  SW.Write(s);
  SW.Close();
 }
 
 catch(Exception)
 {
  i = 0;
  MessageBox.Show("Erro ao gravar arquivo.", "SaveFileW1", MessageBoxButtons.OK, MessageBoxIcon.Error);
 }

 return(i);
 }

 public int SaveFileW2(string fn, string s)
 {
 int i = 1;
 try
 {
  System.IO.StreamWriter SW = fopenW3(fn);
  SW.Write(s);
  SW.Close();
 }
 
 catch(Exception)
 {
  i = 0;
 }

 return(i);
 }

 public int SaveFileA1(string fn, string s)
 {
 int i = 1;
 try
 {
  System.IO.StreamWriter SW = fopenA3(fn);
  SW.Write(s);
  SW.Close();
 }
 
 catch(Exception)
 {
  i = 0;
  MessageBox.Show("Erro ao gravar arquivo.", "SaveFileA1", MessageBoxButtons.OK, MessageBoxIcon.Error);
 }

 return(i);
 }

/*---------------------------------------------------Outras utilidades*/
 public int chmod2(string s1) /* Mudar para Mode 0x644 se o arquivo existir */
 {
 // Returns 1 only if the file existed and its attributes were reset to Normal; errors are
 // swallowed and give 0.
 int i = 0;
 try
 {
  if(System.IO.File.Exists(s1))
  {
   System.IO.File.SetAttributes(s1, System.IO.FileAttributes.Normal);
   i = 1;
  }
 }

 catch {}

 return(i);
 }

 /// <summary>
 /// Returns 0 when the source is missing or the copy fails; an existing target is overwritten after
 /// its attributes are cleared.
 /// </summary>
 public int CopyFile2(string s1, string s2)
 {
 int i = 0;
 try
 {
  if(System.IO.File.Exists(s1))
  {
   chmod2(s2);
   System.IO.File.Copy(s1, s2, true);
   i = 1;
  }
 }

 catch {}

 return(i);
 }

 /// <summary>
 /// An empty name returns 0 without touching the disk; File.Delete does not throw for a file that
 /// is already gone, so that case returns 1.
 /// </summary>
 public int remove2(string s1)
 {
 int i = 0;
 try
 {
  if(s1 != "")
  {
   chmod2(s1);
   System.IO.File.Delete(s1);
   i = 1;
  }
 }

 catch {}

 return(i);
 }

 public void mkdir(string dir)
 {
 if(!System.IO.Directory.Exists(dir)) System.IO.Directory.CreateDirectory(dir);
 }

 public void deltree(string dir)
 {
 if(System.IO.Directory.Exists(dir)) System.IO.Directory.Delete(dir, true);
 }

 /// <summary>
 /// The message goes to the return file for the calling program; the box appears only when that
 /// write fails. MsgBoxStop1 does the same with an error icon.
 /// </summary>
 public void MsgBoxInfo1(string s1, string tit)
 {
 if(SaveFileW1(NameRet(), s1) == 0) MessageBox.Show(s1, tit, MessageBoxButtons.OK, MessageBoxIcon.Information);
 }

 public void MsgBoxStop1(string s1, string tit)
 {
 if(SaveFileW1(NameRet(), s1) == 0) MessageBox.Show(s1, tit, MessageBoxButtons.OK, MessageBoxIcon.Error);
 }

 /// <summary>
 /// Writes the status file silently; only when that fails does the text go to the on-screen dialog.
 /// </summary>
 public void SetStatus(DialogBox1 DiaL, string s1)
 {
 if(SaveFileW2(NameSta(), s1) == 0) DiaL.SetText(DiaL, s1);
 }

 public string CompactZipStr64(string s1)  //bas64
 {
 string Buf;

 byte[] inb = System.Text.Encoding.UTF8.GetBytes(s1);
 System.IO.MemoryStream inm = new System.IO.MemoryStream();

 // leaveOpen is true so the memory stream stays readable after the GZipStream is disposed; the
 // dispose must come first because it writes the last compressed block.
 using(System.IO.Compression.GZipStream gz = new System.IO.Compression.GZipStream(inm, System.IO.Compression.CompressionMode.Compress, true))
 {
  gz.Write(inb, 0, inb.Length);
 }

 // The whole compressed buffer is read back from position 0 and encoded as Base64 text.
 byte[] bufb = new byte[inm.Length];
 inm.Position = 0;
 inm.Read(bufb, 0, bufb.Length);
 Buf = Convert.ToBase64String(bufb);

 return(Buf);
 }

 /// <summary>
 /// Decompresses gzip file fn1 into fn2 in 4096-byte blocks; it returns 1 on success and 0 on any
 /// failure, and fn2 may already have been created by then.
 /// </summary>
 public int ExtractZipFile(string fn1, string fn2)  //gz compressao
 {
 int i, n = 1;
  try
  {
  using(System.IO.FileStream FSn = fopenR1(fn1))  //zip
  using(System.IO.FileStream FS = fopenW1(fn2))   //original
  using(System.IO.Compression.GZipStream GZS = new System.IO.Compression.GZipStream(FSn, System.IO.Compression.CompressionMode.Decompress, false))
  {
  byte[] BS = new byte[4096];

  do
  {
   i = GZS.Read(BS, 0, BS.Length);
   if(i > 0) FS.Write(BS, 0, i);
  }
  while(i > 0);

  FSn.Close();
  FS.Close();
  }
  }

 catch(Exception)
 {
  n = 0;
 }

 return(n);
 }

 public string GetUrlWebServ(int ctr, string muf, string verW, int tpEmis, string tpAmb)
 {
 ClassConio Conio = new ClassConio();

 // Builds the 20-character lookup key, e.g. (201, "AB", "4.00", 1, "2") gives "1.AB
 // .2.201.4.00".
 return(tpEmis + "." + Conio.PutStr(muf, 7) + "." + tpAmb + "." + ctr + "." + verW);
 }

 /// <summary>
 /// Returns the text stored after the key in the table file D13.DEN, or "" if the file or key is
 /// missing.
 /// </summary>
 public string FindUrlWebServ(int ctr, string muf, string verW, int tpEmis, string tpAmb, int typ)  //return muf
 {
 int i;
 string Str, s1, s2, s3, muf2;
 string urlb = "";
 string path = "D13.DEN";
 System.IO.StreamReader SR = null;

 ClassConio Conio = new ClassConio();

 s1 = GetUrlWebServ(ctr, muf, verW, tpEmis, tpAmb);
 // s2 is the fallback key with ctr 200 and environment "0"; with typ 0 it is cleared, so only the
 // exact key can match.
 s2 = GetUrlWebServ(200, muf, verW, tpEmis, "0");
 if(typ == 0) s2 = "";  //por muf>

 if(System.IO.File.Exists(path))
 {
  using(SR = fopenR3(path))
  while((Str = SR.ReadLine()) != null)
  {
   // Each line holds the 20-character key at index 0 to 19, a separator at index 20, and the value
   // from index 21 on.
   s3 = Conio.Substring2(Str, 0, 20);
   if(s3 == s1 || (typ != 0 && s3 == s2))
   {
    i = Str.Length;
    muf2 = Conio.Substring2(Str, 21, i - 21);

    if(s3 == s1)
    {
     urlb = muf2;
     break;
    }

    // A fallback line's value is used as a new muf and the exact key is rebuilt with it, so only
    // lines further down the file can still match.
    s1 = GetUrlWebServ(ctr, muf2, verW, tpEmis, tpAmb);
   }
  }
  SR.Close();
 }

 return(urlb);
 }
}

public class ClassBank
{
 ClassConio Conio = new ClassConio();
 ClassBD1 BD1 = new ClassBD1();

 /// <summary>
 /// Hashes the Default-encoded bytes of cod. sha 256 selects SHA-256, and any other value uses the
 /// algorithm from HashAlgorithm.Create(). bas 64 gives Base64 output, and any other value gives
 /// upper-case hex. An empty cod or any exception returns "".
 /// </summary>
 public string HashCode1(string cod, int sha, int bas)
 {
 string Buf = "";
 byte[] b1;
 System.Security.Cryptography.HashAlgorithm HA = System.Security.Cryptography.HashAlgorithm.Create();
 System.Security.Cryptography.SHA256 SA = System.Security.Cryptography.SHA256.Create();
 try
 {
  if(cod != "")
  {
  b1 = Conio.strtobyte(cod);

  if(sha == 256) b1 = SA.ComputeHash(b1);  //sha1
  else b1 = HA.ComputeHash(b1);

  if(bas == 64) Buf = Convert.ToBase64String(b1);  //hexa
  else Buf = Conio.btohexa(b1);
  }
 }
 catch(Exception)
 {
  Buf = "";
 }

 return(Buf);
 }

 /// <summary>
 /// Needs the items Hash, Sha and Base; if any is missing, GetCmdItem2 has already written the
 /// error and 0 is returned.
 /// </summary>
 public int HashCode2()
 {
 int i, j, sha, bas;
 int n = 0;
 string str;

 try
 {
 string cod = Conio.GetCmdItem2("Hash");
 if(cod == "") return(n);
 if((str = Conio.GetCmdItem2("Sha")) == "") return(n);  //256
 sha = Conio.atoi(str);
 if((str = Conio.GetCmdItem2("Base")) == "") return(n);  //64
 bas = Conio.atoi(str);
 
 // The hash text is written even when it is "", and 1 means only that the write succeeded.
 if(BD1.SaveFileW1(BD1.NameRet(), HashCode1(cod, sha, bas)) == 1) n = 1;
 }

 catch(Exception e)
 {
  BD1.MsgBoxStop1("Erro em HashCode2:\n" + e.Message, "HashCode2 (Catch)");
  n = 0;
 }

 return(n);
 }
}

/*---------------------------------------------Classe Xml-*/
public class ClassXml  //Lê xml, arquivo e variável, tratar "erro"
{
 /// <summary>
 /// Picks the ind-th element named tag in document order. typ 0 returns its OuterXml and any other
 /// value returns its InnerText. A negative ind reads element 0 but returns "" when more than one
 /// element exists, so it acts as a "must be unique" lookup. For example, with three &lt;x&gt;
 /// elements and ind -1 the result is "".
 /// </summary>
 public string GetTag0(System.Xml.XmlDocument Xmldoc, string tag, int ind, int typ)
 {
 int i = ind < 0 ? 0 : ind;
 string Str = "";
 try
 {
 if(tag != "")
 {
 System.Xml.XmlNodeList NoL = Xmldoc.GetElementsByTagName(tag);
 if(NoL.Count >= i + 1) Str = typ == 0 ? NoL.Item(i).OuterXml : NoL.Item(i).InnerText;
 if(ind < 0 && NoL.Count > 1) Str = "";
 }
 }
 catch(Exception)
 {
  Str = "";
 }

 return(Str);
 }

 public string GetTag1(System.Xml.XmlDocument Xmldoc, string tag, int ind)
 {
 return(GetTag0(Xmldoc, tag, ind, 0));
 }

 public string GetTag2(System.Xml.XmlDocument Xmldoc, string tag, int ind)
 {
 return(GetTag0(Xmldoc, tag, ind, 1));
 }

 /// <summary>
 /// Returns the value of attribute Id on the ind-th element named tag, or "" when the element or
 /// attribute is missing.
 /// </summary>
 public string GetAtt1(System.Xml.XmlDocument Xmldoc, string tag, string Id, int ind)
 {
 string Str = "";
 try
 {
 System.Xml.XmlNodeList NoL = Xmldoc.GetElementsByTagName(tag);
 if(NoL.Count >= ind + 1) Str = GetAtt2(NoL, Id, ind);
 }
 catch(Exception)
 {
  Str = "";
 }

 return(Str);
 }

 public string GetAtt2(System.Xml.XmlNodeList NoL, string Id, int ind)
 {
 string Str = "";
 try
 {
 System.Xml.XmlAttributeCollection ArC = NoL.Item(ind).Attributes;

 foreach(System.Xml.XmlAttribute Att in ArC)
 if(Att.Name == Id)
 {
  Str = Att.InnerText;
  break;
 }
 }
 catch(Exception)
 {
  Str = "";
 }

 return(Str);
 }

/*------------------------------------------------------Cria Xml*/
 public string CabXml1Utf(int cod)
 {
 // cod 0 declares UTF-8, and any other value declares ISO-8859-1.
 return("<?xml version=\"1.0\" encoding=\"" + (cod == 0 ? "UTF-8" : "ISO-8859-1") + "\"?>");
 }

 public string CabXml2NF1(string tag, int i, string ver)
 {
 return("<" + tag + " xmlns=\"http://www.portalfiscal.inf.br/" + (i == 0 ? "nfe" : "mdfe") + "\" versao=\"" + ver + "\">");
 }

 public string CabXml2Es3(string ver)
 {
 return("<eSocial xmlns=\"http://www.esocial.gov.br/schema/lote/eventos/envio/consulta/retornoProcessamento/" + ver + "\">");
 }

 public string fpXmlt1(string tag)
 {
 return("<" + tag + ">");
 }

 public string fpXmlt2(string tag)
 {
 return("</" + tag + ">");
 }

 /// <summary>
 /// con is inserted as it is, so any markup characters in it must already be escaped.
 /// </summary>
 public string fpXmlsa(string tag, string con)
 {
 return("<" + tag + ">" + con + "</" + tag + ">");
 }

 /// <summary>
 /// The CDATA section ends at the first "]]&gt;", so con must not contain that sequence.
 /// </summary>
 public string fpXmlsC(string tag, string con)
 {
 return("<" + tag + "><![CDATA[" + con + "]]></" + tag + ">");
 }
}

public class ClassFTP
{
 /// <summary>
 /// Runs one FTP command on the Url item with the Usu and Pass credentials, as chosen by Typ: 0
 /// upload Fna1, 1 download into Fna1, 2 rename to Fna1, 3 delete, 11 create directory, 13 remove
 /// directory. A missing Typ parses as 0, which means upload.
 /// </summary>
 public int SendFTP()
 {
 int i, j, n;
 int res = 0;
 string Url, Usu, Pass, Fna1, Str;
 string Buf = "";
 byte[] by;
 System.IO.FileStream FS;
 System.IO.Stream ST;
 System.IO.FileInfo FI;
 System.Net.FtpWebRequest FWR;
 System.Net.FtpWebResponse FWE;

 ClassConio Conio = new ClassConio();
 ClassBD1 BD1 = new ClassBD1();
 try
 {
  if((Url = Conio.GetCmdItem1("Url")) == "") Buf = "O domínio não foi informado.";
  else
  if((Usu = Conio.GetCmdItem1("Usu")) == "") Buf = "O usuário não foi informado.";
  else
  if((Pass = Conio.GetCmdItem1("Pass")) == "") Buf = "A senha não foi informada.";
  else
  {
  Fna1 = Conio.GetCmdItem1("Fna1");

  Str = Conio.GetCmdItem1("Typ");
  n = Conio.atoi(Str);

  // A Url that is not an ftp address makes the cast throw, and the catch turns that into the error
  // text.
  FWR = (System.Net.FtpWebRequest)System.Net.WebRequest.Create(Url);
  FWR.Credentials = new System.Net.NetworkCredential(Usu, Pass);

  if(n == 0)  //sent
  {
   if(Fna1 == "") Buf = "O arquivo local não foi informado.";
   else
   {
   FWR.Method = "STOR";
   FI = new System.IO.FileInfo(Fna1);
   // ContentLength is taken from the local file before the data is streamed in 2048-byte blocks.
   FWR.ContentLength = FI.Length;

   using(FS = BD1.fopenR2(Fna1))
   using(ST = BD1.fopenW4(FWR))
   {
   by = new byte[2048];
   do
   {
    i = FS.Read(by, 0, by.Length);
    if(i > 0) ST.Write(by, 0, i);
   }
   while(i > 0);

   FS.Close();
   ST.Close();
   }
   }
  }
  else
  if(n == 1)  //download
  {
   if(Fna1 == "") Buf = "O arquivo local não foi informado.";
   else
   {
   FWR.Method = "RETR";
   using(FWE = (System.Net.FtpWebResponse)FWR.GetResponse())
   using(ST = BD1.fopenR4(FWE))
   using(FS = BD1.fopenW2(Fna1))
   {
   by = new byte[2048];
   do
   {
    i = ST.Read(by, 0, by.Length);
    if(i > 0) FS.Write(by, 0, i);
   }
   while(i > 0);

   FS.Close();
   ST.Close();
   }
   }
  }
  else
  if(n == 2)  //renomear
  {
   if(Fna1 == "") Buf = "O novo nome não foi informado.";
   else
   {
   FWR.Method = "RENAME";
   FWR.RenameTo = Fna1;
   // For rename, delete and the directory commands, GetResponse is what sends the command to the
   // server; failures surface here as exceptions.
   FWE = (System.Net.FtpWebResponse)FWR.GetResponse();
   FWE.Close();
   }
  }
  else
  if(n == 3)  //deletar
  {
   FWR.Method = "DELE";
   FWE = (System.Net.FtpWebResponse)FWR.GetResponse();
   FWE.Close();  //erro se não conectar
  }
  else
  if(n == 11)  //criar diretorio
  {
   FWR.Method = "MKD";
   FWE = (System.Net.FtpWebResponse)FWR.GetResponse();
   FWE.Close();
  }
  else
  if(n == 13)  //remover diretorio
  {
   FWR.Method = "RMD";
   FWE = (System.Net.FtpWebResponse)FWR.GetResponse();
   FWE.Close();
  }
  else Buf = "Tipo de FTP inválido.";

  // Success means no error text was set on any path.
  if(Buf == "") res = 1;
  }
 }

 catch(Exception e)
 {
  Buf = "Erro no FTP:\n\n" + e.Message;
 }

 // Only failures write the return file, so on success the return file is left as it was.
 if(res == 0) BD1.SaveFileW1(BD1.NameRet(), Buf);

 return(res);
 }
}

public class ClassMail
{
 /// <summary>
 /// With typ 0, recipients, subject, body and attachment come from the command-line items Dest,
 /// Subj, Body and Atta, and the arguments are ignored; any other typ uses the arguments as given.
 /// From, Pass, Smtp and Port are always required, while Name and Ssl are optional.
 /// </summary>
 public int SendMail(int typ, string Dest, string Subj, string Body, string fnAt, string namAt)
 {
 bool ssl = false;
 int i, n, j;
 int res = 0, pt = 0;
 string Str, From, Name, Pass, Smtp; string Buf = "";
 System.Net.Mail.MailMessage MM = new System.Net.Mail.MailMessage();
 System.Net.Mail.SmtpClient SC = new System.Net.Mail.SmtpClient();
 System.IO.FileStream FSa = null;

 ClassConio Conio = new ClassConio();
 ClassBD1 BD1 = new ClassBD1();

 try
 {
  Name = Conio.GetCmdItem1("Name");

  if((From = Conio.GetCmdItem1("From")) == "") Buf = "O e-mail do remetente não foi informado.";
  else
  if((Pass = Conio.GetCmdItem1("Pass")) == "") Buf = "A senha do e-mail não foi informada.";
  else
  if((Smtp = Conio.GetCmdItem1("Smtp")) == "") Buf = "O smtp não foi informado.";
  else
  if((Str = Conio.GetCmdItem1("Port")) == "") Buf = "A porta não foi informada.";
  else
  {
  pt = Conio.atoi(Str);
  // Only a value starting with '1' turns on SSL.
  if((Str = Conio.GetCmdItem1("Ssl")) != "") ssl = (Str[0] == '1');

  if(typ == 0)
  {
  if((Dest = Conio.GetCmdItem1("Dest")) == "") Buf = "O e-mail do destinatário não foi informado.";
  else
  if((Subj = Conio.GetCmdItem1("Subj")) == "") Buf = "O assunto do e-mail não foi informado.";
  else
  if((Body = Conio.GetCmdItem1("Body")) == "") Buf = "O corpo do e-mail não foi informado.";
  else
  fnAt = Conio.GetCmdItem1("Atta");
  }

  if(Buf == "")
  {
  MM.From = new System.Net.Mail.MailAddress(From, Name);

  n = Dest.Length;
  // Dest is split on ';' or ',' and each part is trimmed, e.g. "a@x; b@y" adds two recipients. An
  // empty part between two separators makes MailAddress throw, which ends in the catch.
  for(i = j = 0; i < n; i++)
  if(Dest[i] == ';' || Dest[i] == ',' || i == n - 1)
  {
   Str = (Dest.Substring(j, i - j + (Dest[i] == ';' || Dest[i] == ',' ? 0 : 1))).Trim();  //strtotrim
   MM.To.Add(new System.Net.Mail.MailAddress(Str));
   j = i + 1;
  }

  MM.Subject = Subj;
  MM.Body = Body;
  MM.IsBodyHtml = false;

  n = Body.Length;
  // The body is marked as HTML if "<html", "<body" or "<table" appears anywhere in it, with case
  // ignored.
  for(i = 0; i < n; i++)
  if(Body[i] == '<')
  if(String.Compare(Body, i, "<html", 0, 5, true) == 0 ||
  String.Compare(Body, i, "<body", 0, 5, true) == 0 || String.Compare(Body, i, "<table", 0, 6, true) == 0)  //porem <table preposicao
  {
   MM.IsBodyHtml = true;
   break;
  }

  // Without namAt the attachment is built from the path itself; with namAt it is built from an
  // open stream and shown under that name.
  if(fnAt != "")
  {
  if(!System.IO.File.Exists(fnAt)) Buf = "O arquivo anexo do e-mail não foi encontrado.\n" + fnAt;
  else
  if(namAt == "")
  {
   System.Net.Mail.Attachment MA = new System.Net.Mail.Attachment(fnAt);
   MM.Attachments.Add(MA);
  }
  else
  {
   FSa = BD1.fopenR1(fnAt);
   System.Net.Mail.Attachment MA = new System.Net.Mail.Attachment(FSa, namAt);
   MM.Attachments.Add(MA);
  }
  }

  if(Buf == "")
  {
  SC.Credentials = new System.Net.NetworkCredential(From, Pass);
  SC.Host = Smtp;
  SC.Port = pt;
  SC.EnableSsl = ssl;
  SC.Send(MM);

  // The attachment stream is closed only after Send has used it.
  if(FSa != null) FSa.Close();

  // The recipient list overwrites the log file on each successful command-line send.
  if(typ == 0) BD1.SaveFileW1(BD1.NameLog(0), Dest + "\r\n");

  res = 1;
  }
  }
  }
 }

 catch(Exception e)
 {
  Buf = "Erro ao enviar e-mail para:\n\n" + Dest + "\n\n" + e.Message;
 }

 MM.Dispose();

 // Error text goes to the return file only for command-line sends; other callers get just the 0
 // result.
 if(typ == 0 && res == 0) BD1.SaveFileW1(BD1.NameRet(), Buf);

 return(res);
 }

 /// <summary>
 /// Changes the protocol setting for the whole process; "Ssl3" and "Tls10" are the only values
 /// acted on, and any other value leaves it unchanged.
 /// </summary>
 public void ProtST1(string s1)
 {
 if(s1 == "Ssl3") System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Ssl3;
 else
 if(s1 == "Tls10") System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls;  //Tls11, Tls12
 }

 public string ProtST2()
 {
 return("\n\nProtocolo: " + System.Net.ServicePointManager.SecurityProtocol);
 }
}
