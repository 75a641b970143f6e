// Stand-in for Windows' certificate selection dialog (System.Security's X509Certificate2UI), which Mono has but
// throws NotImplementedException: a modal Windows Forms dialog listing the certificates (subject and serial), the
// first one selected, OK and Cancel. EnviaWS.csproj compiles it only off Windows; on Windows the real dialog stays.
using System.Windows.Forms;

namespace System.Security.Cryptography.X509Certificates
{
 public static class X509Certificate2UI
 {
  public static X509Certificate2Collection SelectFromCollection(X509Certificate2Collection certificates, string title, string message, X509SelectionFlag selectionFlag)
  {
   var r = new X509Certificate2Collection();
   var f = new Form { Text = title, FormBorderStyle = FormBorderStyle.FixedDialog, StartPosition = FormStartPosition.CenterScreen, MinimizeBox = false, MaximizeBox = false };
   var l = new ListBox();
   var m = new Label { Text = message };
   var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
   var no = new Button { Text = "Cancelar", DialogResult = DialogResult.Cancel };

   f.SetBounds(0, 0, 520, 300);
   m.SetBounds(10, 10, 490, 20);
   l.SetBounds(10, 35, 490, 180);
   ok.SetBounds(340, 225, 75, 25);
   no.SetBounds(425, 225, 75, 25);
   foreach (X509Certificate2 x in certificates) l.Items.Add(x.Subject + "    " + x.GetSerialNumberString());
   if (l.Items.Count > 0) l.SelectedIndex = 0;
   f.Controls.AddRange(new Control[] { l, m, ok, no });
   f.AcceptButton = ok;
   f.CancelButton = no;
   if (f.ShowDialog() == DialogResult.OK && l.SelectedIndex >= 0) r.Add(certificates[l.SelectedIndex]);
   f.Dispose();
   return r;
  }
 }
}
