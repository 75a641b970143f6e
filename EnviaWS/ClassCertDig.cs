/*
 * Picks a certificate from the current user's personal store and uses it to sign XML (enveloped
 * XML signatures) or PKCS#7 files, or to verify such files. SignFile1 reads the job from command
 * items and passes it to SignFilePKCS. SignFilePKCS either hands XML signing to SignFileXml or
 * builds the CMS signature itself. Both signing paths get the certificate through SelCert1 and
 * call SetPassCert with the PIN first. Verification details are appended line by line to the file
 * named by BD1.NameTr4, and every entry point returns 1 for success and 0 otherwise, showing
 * errors through BD1 message boxes.
 */
using System;
using System.IO;
using System.Security;
using System.Xml;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Security.Cryptography.Pkcs;
using System.Collections;

public class ClassCertDig
{
    private ClassBD1     BD1  = new ClassBD1();

    //-------------------------------------------------------
    //Seleciona um certificado pelo número de série ou pelo nome
    //-------------------------------------------------------
    public X509Certificate2 SelCert1(string xNam, string xSer, int typ)
    {
        // e becomes 1 only once a certificate has been taken from the collection; the return maps
        // any other outcome, including a cancelled dialog or an exception, to null.
        int e = 0;
        int n = (string.Compare (xNam.ToLower (), "todos") == 0 ? 0 : 1);
        X509Store s = new X509Store("MY", StoreLocation.CurrentUser);
        X509Certificate2 x = new X509Certificate2();
            
        try {
            s.Open(OpenFlags.OpenExistingOnly);
            X509Certificate2Collection xC509 = s.Certificates;
            X509Certificate2Collection xC509c;
            // Both filters run on the collection already narrowed, so the key-usage filter below
            // sees only the time-valid certificates when n is 1.
            if (n == 1) xC509 = xC509.Find(X509FindType.FindByTimeValid, DateTime.Now, false);
            xC509 = xC509.Find(X509FindType.FindByKeyUsage, X509KeyUsageFlags.DigitalSignature, false);
            if (xC509.Count == 0) {
                BD1.MsgBoxStop1 ("Não há certificado digital instalado.", "SelCert1");
            } else {
                // With typ 1 the method tries to choose without asking: a single candidate is
                // taken at once, then a unique serial match, then a unique subject-name match.
                // With typ 0, or when no rule gives exactly one certificate, the user picks from
                // the dialog.
                if ((typ == 1) && (xC509.Count == 1)) goto L1;
                if ((typ == 1) && (xSer != "")) {
                    xC509c = xC509.Find (X509FindType.FindBySerialNumber, xSer, false);
                    // A search that finds two or more certificates is ignored, so an ambiguous
                    // name or serial falls through to the next rule or to the dialog.
                    if (xC509c.Count == 1) { xC509 = xC509c; goto L1; }
                }
                if ((typ == 1) && (xNam != "")) {
                    xC509c = xC509.Find (X509FindType.FindBySubjectName, xNam, false);
                    if (xC509c.Count == 1) { xC509 = xC509c; goto L1; }
                }
                xC509 = X509Certificate2UI.SelectFromCollection(xC509, "Certificado Digital", "Selecione o certificado digital.", X509SelectionFlag.SingleSelection);
            }
            // A dialog cancelled by the user returns an empty collection, so the else branch
            // resets x and the method returns null.
            L1:
            if (xC509.Count != 0) {
                x = xC509[0];
                e = 1;
            } else x.Reset();
            s.Close();
        } catch (Exception excpt) {
            e = 0;
            BD1.MsgBoxStop1 ("Erro ao selecionar o certificado." + "\n" + excpt.Message, "SelCert1 (Catch)");
        }
        return (e == 1 ? x : null);
    }

    //-------------------------------------------------------
    //Obtém o nome do certificado
    //-------------------------------------------------------
    public int SelCert2() {
        // Returns 1 only when a certificate was chosen and the "name;serial" line was saved to the
        // file named by BD1.NameRet.
        int    e = 0;
        int    i, j;
        string n;
        string s;
        X509Certificate2 x509c2;
        ClassConio Conio = new ClassConio();
            
        try {
            // typ 0 always opens the selection dialog, and the empty name keeps only time-valid
            // certificates.
            if ((x509c2 = SelCert1 ("", "", 0)) == null) goto L2;
            n = x509c2.FriendlyName;
            // When the certificate has no friendly name, the name is taken from a subject that
            // starts with "CN=". It is the text between "CN=" and the first ", OU=". For example,
            // "CN=ABC, OU=X" finds the separator at j = 6, so 3 characters are taken from position
            // 3, giving "ABC". A subject without ", OU=" leaves the name empty.
            if (n == "") {
                s = x509c2.Subject;
                if (Conio.Substring2 (s, 0, 3) == "CN=") {
                    for (i = s.Length, j = 0; j < i; j++) 
                        if (Conio.Substring2 (s, j, 5) == ", OU=")
                            { n = Conio.Substring2 (s, 3, j - 3); break; }
                }
            }
            if (BD1.SaveFileW1 (BD1.NameRet(), n + ";" + x509c2.GetSerialNumberString()) == 1) e = 1;
            L2:;
        } catch (Exception excpt) {
           e = 0;
           BD1.MsgBoxStop1 ("Erro em SelCert2:" + "\n" + excpt.Message, "SelCert2 (Catch)");
        }
        return e;
    }

    //-------------------------------------------------------
    //Valida o Certificado
    //-------------------------------------------------------
    public string ValCert(X509Certificate2 x509c2, int typ)
    {
        // Returns an empty string for a null certificate or when expiry is more than 30 days away;
        // otherwise it returns a Portuguese warning.
        int    i;
        string e = "";
        DateTime x, y;
        if (x509c2 == null) goto L1;
        x = Convert.ToDateTime(x509c2.GetExpirationDateString());
        y = DateTime.Now;
        // The loop stops at the first whole day i for which now plus i days passes the expiry. For
        // example, expiry 10.5 days ahead fails for i = 10 and matches at i = 11, giving "(11
        // dias)". i = 0 means the certificate has already expired.
        for (i = 0; i <= 30; i++) {
            if (DateTime.Compare (x, y.AddDays (i)) < 0) { 
                 // A nonzero typ puts two blank lines before the text so it can be appended to
                 // another message.
                 e = (typ == 0 ? "" : "\n\n") + "O certificado digital " + (i == 0 ? "venceu" : "vencerá")
                            + " em " + x + (i == 0 ? "." : " (" + i + " dias)."); break; 
            }
        }
        L1:;
        return (e);
    }

    //-----------------------------------------------------
    //Checa a senha e a grava no cert.
    //-----------------------------------------------------
    public RSACryptoServiceProvider SetPassCert(X509Certificate2 x509c2, string xPin)
    {
        // Returns null for an empty PIN or on any failure. This includes a private key that is not
        // an RSACryptoServiceProvider, where the cast throws.
        RSACryptoServiceProvider y = null;
        CspParameters cspParam = new CspParameters();
        SecureString xPin2 = new SecureString();
        try {
            if (xPin == "") goto L1;
            foreach (char c1 in xPin) {
                xPin2.AppendChar (c1);
            }
            // The new provider reopens the same key container (provider name, type, container and
            // key number) as the certificate's private key. KeyPassword carries the PIN so the
            // provider can be given it.
            y = (RSACryptoServiceProvider)x509c2.PrivateKey;
            cspParam.ProviderName    = y.CspKeyContainerInfo.ProviderName;
            cspParam.ProviderType    = y.CspKeyContainerInfo.ProviderType;
            cspParam.KeyContainerName= y.CspKeyContainerInfo.KeyContainerName;
            cspParam.KeyNumber       = (int)y.CspKeyContainerInfo.KeyNumber;
            cspParam.KeyPassword     = xPin2;
            cspParam.Flags           = CspProviderFlags.UseDefaultKeyContainer;
            y = new RSACryptoServiceProvider (cspParam);
        } catch (Exception) {
            y = null;
        }
        L1:;
        return (y);
    }

    //-------------------------------------------------------
    //Assinatura de arquivo XML de acordo com as Tags informadas
    //-------------------------------------------------------
    public int SignFileXml(DialogBox1 DiaL, string fn1, string fn2, X509Certificate2 x509c2, string xPin, int sha,
                           int ta1, string xTag1, int ind1, string xTag2, int ind2,
                           string refUr, string refId, int ind3, int max)
    {
        // i counts the signatures made, starting at 1. It drives both the progress text and the
        // rule that transforms and the key-info clause are added only on the first pass.
        int    i = 1;
        int    e;
        int    e0 = 0;
        // cIn is never changed, so the signing key is always set and sha 1 always selects
        // RSA-SHA1. Any sha value other than 1, 256, 384 or 512 leaves the SignedXml and Reference
        // defaults.
        int    cIn = 3;
        string s;
        XmlDocument doc1 = new XmlDocument();
        XmlDocument doc2 = new XmlDocument();
        XmlElement signature;
        XmlNode newNode;
        XmlNodeList nodes1;
        XmlNodeList nodes2;
        XmlNodeList nodes3;
        XmlDsigEnvelopedSignatureTransform env = new XmlDsigEnvelopedSignatureTransform();
        XmlDsigC14NTransform canMethod = new XmlDsigC14NTransform();
        SignedXml signedXml;
        Reference reference = new Reference();
            // An empty Uri makes the reference cover the whole document being signed, unless refId
            // later replaces it with a "#id" fragment.
            reference.Uri = "";
        KeyInfo keyInfo = new KeyInfo();

        ClassXml Xml1 = new ClassXml();

        try {
            SetPassCert(x509c2, xPin);
            doc1.PreserveWhitespace = false;
            doc1.Load (fn1);
            nodes1 = doc1.GetElementsByTagName (xTag1);
            nodes2 = doc1.GetElementsByTagName (xTag2);
            if ((nodes1.Count < ind1 + 1) && (i == 1)) {
                BD1.MsgBoxStop1 ("A tag onde a assinatura será inserida (" + xTag1 + ") não existe.", "SignFileXml"); 
                goto L0; 
            }
            if ((nodes2.Count < ind2 + 1) && (i == 1)) {
                BD1.MsgBoxStop1 ("A tag a ser assinada (" + xTag2 + ") não existe.", "SignFileXml"); 
                goto L0; 
            }
            // e is only the total shown in the status text. For example, 3 xTag1 elements with
            // ind1 0 gives "Assinando 1 / 3" to "3 / 3".
            e = nodes1.Count - ind1;
            // Each pass signs the ind2-th xTag2 element and appends the signature under the
            // ind1-th xTag1 element, then moves all three indexes forward. The loop ends after max
            // signatures or when either tag list runs out.
            while (true) {
                if (nodes1.Count < ind1 + 1) break; 
                if (nodes2.Count < ind2 + 1) break;
                if (max > 1) BD1.SetStatus (DiaL, "Assinando " + i + " / " + e);
                // With ta1 0 the signature is computed over doc1 itself. Otherwise the target
                // element's XML is copied into doc2 and signed there, while the result is still
                // inserted into doc1.
                if (ta1 == 0) signedXml = new SignedXml (doc1);
                else {
                    s = nodes2.Item (ind2).OuterXml;
                    doc2.LoadXml (s);
                    signedXml = new SignedXml (doc2);
                }
                if (cIn == 3) signedXml.SigningKey = x509c2.PrivateKey;
                if ((sha == 1) && (cIn >= 3)) {
                    //default SHA1
                    signedXml.SignedInfo.SignatureMethod = @"http://www.w3.org/2000/09/xmldsig#rsa-sha1";
                    reference.DigestMethod = @"http://www.w3.org/2000/09/xmldsig#sha1";
                } else if (sha == 256) {
                    signedXml.SignedInfo.SignatureMethod = @"http://www.w3.org/2001/04/xmldsig-more#rsa-sha256";
                    reference.DigestMethod = @"http://www.w3.org/2001/04/xmlenc#sha256";
                } else if (sha == 384) {
                    signedXml.SignedInfo.SignatureMethod = @"http://www.w3.org/2001/04/xmldsig-more#rsa-sha384";
                    reference.DigestMethod = @"http://www.w3.org/2001/04/xmldsig-more#sha384";
                } else if (sha == 512) {
                    signedXml.SignedInfo.SignatureMethod = @"http://www.w3.org/2001/04/xmldsig-more#rsa-sha512";
                    reference.DigestMethod = @"http://www.w3.org/2001/04/xmlenc#sha512";
                } 
                
                // When refId is given, the reference points to the value of that attribute on the
                // ind3-th refUr element. A missing attribute aborts without saving the file.
                if (refId != "") {
                    nodes3 = doc1.GetElementsByTagName (refUr);
                    s = Xml1.GetAtt2 (nodes3, refId, ind3);
                    if (s != "") reference.Uri = "#" + s;
                    else { BD1.MsgBoxStop1 ("O atributo " + refId + " não foi encontrado.", "SignFileXml"); goto L0; }
                }
                // The same Reference and KeyInfo objects are reused on every pass, so the
                // transforms and the certificate clause are added only once.
                if (i == 1) reference.AddTransform (env);
                if (i == 1) reference.AddTransform (canMethod);
                signedXml.AddReference (reference);
                if (i == 1) keyInfo.AddClause (new KeyInfoX509Data (x509c2));
                signedXml.KeyInfo = keyInfo;
                signedXml.ComputeSignature ();
                signature = signedXml.GetXml ();
                newNode = doc1.ImportNode (signature, true);
                nodes1.Item (ind1).AppendChild (newNode);

                if (++i > max) break;
                ind1++;
                ind2++;
                ind3++;
            }
            // The file is written only after all signatures are in place, so an early abort leaves
            // fn2 untouched.
            if (BD1.SaveFileW1 (fn2, doc1.OuterXml) == 0) { 
                BD1.MsgBoxStop1 ("Erro ao gravar o arquivo assinado." + "\n" + fn2, "SignFileXml"); 
                goto L0; 
            }
            e0 = 1;
        } catch (Exception excpt) {
            e0 = 0;
            BD1.MsgBoxStop1 ("Erro ao assinar o arquivo." + "\n" + excpt.Message, "SignFileXml (Catch)");
        }
        L0:;
        return e0;
    }

    //-------------------------------------------------------
    //Assinatura ou checagem de arquivo PKCS7
    //-------------------------------------------------------
    public int SignFilePKCS(DialogBox1 DiaL, string fn1, string fn2, string xNam, string xSer, string xPin, 
                              int ctr, int ty1, int ty2, string tag1, string tag2)
    {
        // Returns 1 for a successful signature or a passing check; user-facing outcomes are shown
        // as message boxes.
        int e0 = 0;
        int i, e;
        string s;
        byte[] bytes;
        X509Certificate2 x509C2 = new X509Certificate2();
        ContentInfo ci;
        SignedCms cms;
        CmsSigner cmss;

        SignerInfoCollection signerInfos;
        XmlDocument doc1 = new XmlDocument();
        XmlNodeList nodeList;
        SignedXml signedXml;
        ClassConio Conio = new ClassConio();

        try {
            // Signing (ctr 0) with ty1 2 or 3 is an XML job. It makes a single enveloped signature
            // with SHA-1 for 2 or SHA-256 for 3, placed inside the first tag1 element and covering
            // the document.
            if ((ctr == 0) && ((ty1 == 2) || (ty1 == 3))) {
                x509C2 = SelCert1 (xNam, xSer, 1);
                if (x509C2 == null) goto L10;
                i = SignFileXml (DiaL, fn1, fn2, x509C2, xPin, (ty1 == 2 ? 1 : 256), 0, tag1, 0, tag2, 0, "", "", 0, 1);
                if (i == 1) BD1.MsgBoxInfo1 ("Arquivo XML assinado com sucesso.", "SignFileXml");
                e0 = i;
                goto L10;
            }
            if (ctr == 0) {
                if (!File.Exists (fn1)) 
                    { BD1.MsgBoxStop1 ("O arquivo não existe." + "\n\n" + fn1, "SignFilePKCS"); goto L10; }
                bytes = BD1.ReadFile3 (fn1);
                ci = new ContentInfo (bytes);
                cms = new SignedCms ();
                // This trial decode tells whether the input is already a CMS signature. If it is,
                // the file is co-signed instead of wrapped as new content.
                try {
                    cms.Decode (bytes); 
                    e = 1;
                } catch { 
                    e = 0;
                }
                // ty1 other than 0 makes a detached signature. Decoding the existing bytes into
                // the new object keeps the earlier signers, so ComputeSignature adds one more
                // signer.
                cms = new SignedCms (ci, ty1 != 0);
                if (e == 1) cms.Decode (bytes);
                x509C2 = SelCert1 (xNam, xSer, 1);
                if (x509C2 == null) goto L10;
                SetPassCert (x509C2, xPin);
                cmss = new CmsSigner (x509C2);
                // ty2 1 adds the signing time as a signed attribute; WholeChain embeds the
                // certificate chain with the signature.
                if (ty2 == 1) cmss.SignedAttributes.Add (new Pkcs9SigningTime ());
                cmss.IncludeOption = X509IncludeOption.WholeChain;
                cms.ComputeSignature (cmss);
                s = Conio.bytetostr (cms.Encode ());
                if (BD1.SaveFileW1 (fn2, s) == 0) 
                    { BD1.MsgBoxStop1 ("Erro ao gravar o arquivo assinado." + "\n" + fn2, "SignFilePKCS"); goto L10; }
                BD1.MsgBoxInfo1 ("Arquivo " + (e == 0 ? "" : "co-") + "assinado com sucesso.", "SignFilePKCS");
                e0 = 1;
            } else {
                // The report file is cleared first because SaveTr4Sig only appends to it.
                BD1.remove2 (BD1.NameTr4());
                if (!File.Exists (fn1)) 
                    { BD1.MsgBoxStop1 ("O arquivo não existe." + "\n\n" + fn1, "SignFilePKCS"); goto L10; }
                //Check PKCS
                if (ty1 <= 2) {
                    if (ty1 <= 1) cms = new SignedCms ();
                    else {
                        if (!File.Exists (fn2)) 
                          { BD1.MsgBoxStop1 ("O arquivo origem (desanexo) não existe." + "\n\n" + fn2, "SignFilePKCS"); goto L10; }
                        bytes = BD1.ReadFile3 (fn2);
                        ci = new ContentInfo (bytes);
                        cms = new SignedCms (ci, true);
                    }
                    bytes = BD1.ReadFile3 (fn1);
                    try {
                        cms.Decode (bytes); 
                    } catch (Exception excpt) {
                       BD1.MsgBoxStop1 ("Erro ao decodificar o arquivo." + "\n\n" + excpt.Message, "SignFilePKCS"); 
                       goto L10;
                    }
                    try {                        
                        // ty2 0 checks only the signatures; any other value also validates the
                        // signer certificates, which can fail on an untrusted or expired chain.
                        cms.CheckSignature (ty2 == 0);
                    } catch (Exception excpt) {
                       BD1.MsgBoxStop1 ((ty2 == 0 ? "Assinatura P7S inválida." : "Assinatura P7S com verificação de certificado inválida.") + "\n\n" + excpt.Message, "SignFilePKCS"); 
                       goto L10;
                    }
                    // For ty1 1 the embedded content is extracted into fn2 after a successful
                    // check.
                    if (ty1 == 1) {
                        s = Conio.bytetostr (cms.ContentInfo.Content);
                        if (BD1.SaveFileW1 (fn2, s) == 0) 
                           { BD1.MsgBoxStop1 ("Erro ao gravar o arquivo decodificado." + "\n" + fn2, "SignFilePKCS"); goto L10; }
                    }
                    signerInfos = cms.SignerInfos;
                    for (i = 0; i < signerInfos.Count; i++) {
                        x509C2 = signerInfos [i].Certificate;
                        SaveTr4Sig ("Certificado: " + x509C2.Subject);
                        SaveTr4Sig ("Validade: " + x509C2.NotBefore + " a " + Convert.ToDateTime (x509C2.GetExpirationDateString()));
                    }
                    BD1.MsgBoxInfo1 ("Assinatura P7S correta.", "SignFilePKCS");
                    e0 = 1;
                //Check XML
                } else if (ty1 == 3) {
                    doc1.PreserveWhitespace = false;
                    doc1.Load (fn1);
                    nodeList = doc1.GetElementsByTagName ("Signature");
                    // e is 0 while no signature is found, 1 while every signature so far is valid,
                    // and becomes 2 for good once any fails, so only an all-valid file returns 1.
                    e = 0;
                    for (i = 0; i < nodeList.Count; i++) {
                        signedXml = new SignedXml(doc1);
                        signedXml.LoadXml ((XmlElement)nodeList[i]);
                        if (signedXml.CheckSignature ()) { s = "OK"; if (e == 0) e = 1; }
                        else { s = "Erro"; e = 2; }
                        SaveTr4Sig ("Assinatura XML " + (i + 1) + ": " + s);
                        SaveTr4Sig ("Método: " + signedXml.SignatureMethod);
                        // Only the first KeyInfo clause is read, and it is cast to X509 data, so a
                        // signature whose key info starts with another clause type throws into the
                        // outer catch.
                        IEnumerator enumerator = signedXml.KeyInfo.GetEnumerator ();
                        enumerator.MoveNext();
                        KeyInfoX509Data x = (KeyInfoX509Data) enumerator.Current;
                        x509C2 = (X509Certificate2) x.Certificates[0];
                        SaveTr4Sig ("Certificado: " + x509C2.Subject);
                        SaveTr4Sig ("Validade: " + x509C2.NotBefore + " a " + Convert.ToDateTime (x509C2.GetExpirationDateString()));
                        // A line of 14 dashes separates the entries of consecutive signatures in
                        // the report.
                        if (i < nodeList.Count - 1) { 
                            s = ""; for (int k = 1; k <= 14; k++) s += "-"; //Quadro de 14 caract
                            SaveTr4Sig (s);
                        }
                    }
                    BD1.MsgBoxInfo1 ("Assinatura XML " + (e == 0 ? "inexistente." : e == 1 ? "correta." : "inválida."), "SignFilePKCS");
                    e0 = (e == 1 ? 1 : 0);
                } else { 
                    BD1.MsgBoxStop1 ( "Formato não informado.", "SignFilePKCS");
                    goto L10;
                }
            }
        } catch (Exception excpt) {
           e0 = 0;
           BD1.MsgBoxStop1 ("Erro ao " + (ctr == 0 ? "assinar" : "checar") +" o arquivo." + "\n\n" + excpt.Message, "SignFilePKCS (Catch)");
        }
        L10:;
        return e0;
    }

    /// <summary>
    /// Appends one CRLF-terminated line to the verification report named by BD1.NameTr4.
    /// </summary>
    private void SaveTr4Sig (string s) {
        BD1.SaveFileA1 (BD1.NameTr4(), s + "\r\n");
    }

    //-------------------------------------------------------
    //Assinar ou checar arquivos XML e PKCS7
    //-------------------------------------------------------
    public int SignFile1 (int ctr)
    {
        // Reads the job from command items and returns 1 only if SignFilePKCS succeeds. An empty
        // File1, File2, TypAs or Attri ends it with 0 and no message.
        int     e0 = 0;
        int     ty1, ty2;
        string  s, s1, s2, s3, file1, file2, tag1, tag2;
        DialogBox1 DiaL = new DialogBox1 ("Assinador de arquivo", 300, 80);
        ClassConio Conio = new ClassConio();

        try {
            if ((file1 = Conio.GetCmdItem2 ("File1")) == "") goto L0;
            if ((file2 = Conio.GetCmdItem2 ("File2")) == "") goto L0;
            if ((s     = Conio.GetCmdItem2 ("TypAs")) == "") goto L0; ty1 = Conio.atoi (s);
            if ((s     = Conio.GetCmdItem2 ("Attri")) == "") goto L0; ty2 = Conio.atoi (s);
            tag1 =       Conio.GetCmdItem1 ("Tag1");
            tag2 =       Conio.GetCmdItem1 ("Tag2");
            s1   =       Conio.GetCmdItem1 ("CertN");
            s2   =       Conio.GetCmdItem1 ("CertS");
            s3   =       Conio.GetCmdItem1 ("CertP");
            BD1.SetStatus (DiaL, (ctr == 890 ? "Assinando" : "Checando"));
            // ctr 890 means sign (passed as 0); every other value means check (passed as 1).
            if (SignFilePKCS (DiaL, file1, file2, s1, s2, s3, (ctr == 890 ? 0 : 1), ty1, ty2, tag1, tag2) == 1) e0 = 1;
            L0:;
        } catch (Exception excpt) {
            BD1.MsgBoxStop1 ("Erro em SignFile1:" + "\n" + excpt.Message, "SignFile1 (Catch)"); 
        }
        return e0;
    }
}
