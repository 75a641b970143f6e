/*
 * Sends one HTTPS request authenticated with a client certificate and hands the reply text back
 * through msgRet. The code ctr picks the URL suffix, the method and the body: 201 posts a JSON
 * wrapper around the compressed document, 311 posts the raw XML, and 203 and 1203 send GETs with a
 * key read from the document appended to the path. Replies for 201, 203 and 1203 pass through
 * ConvJsonXml. The return value is 1 when a reply body was obtained and 0 otherwise, with the
 * exception message in msgRet.
 */
using System;
using System.IO;
using System.Net;
using System.Web.Services.Protocols;
using System.Xml.Schema;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using System.Text;
using System.Xml;

				
				
public class NFSev100
{
public int Envio(int ctr, string url, X509Certificate2 x509c2, XmlDocument Xmldoc1, ref string msgRet)
  {
    string sBuffer; StreamReader strReader1;
    Stream objStream1; StreamWriter objStreamWriter1;
    HttpWebRequest objHttpWebRequest1;
    HttpWebResponse objHttpWebResponse1;
    ClassConio clConio = new ClassConio();
    ClassBD1 clBD1 = new ClassBD1();
    ClassXml clXml = new ClassXml();

    try
    {
        if (ctr == 201)
        {
            url = url + @"/nfse";
        }
        else
        if (ctr == 203)
        {
            sBuffer = clXml.GetTag2(Xmldoc1, "chDPS", 0);
            url = url + @"/dps/" + sBuffer;
        }
        else
        if (ctr == 1203)
        {
            sBuffer = clXml.GetTag2(Xmldoc1, "chNFSe", 0);
            url = url + @"/nfse/" + sBuffer;
        }

        objHttpWebRequest1 = (HttpWebRequest)WebRequest.Create(url);
        if (ctr == 201)
            objHttpWebRequest1.ContentType = "application/json";
        // Only 201 and 311 post; 203, 1203 and any unlisted code send a GET.
        objHttpWebRequest1.Method =(ctr == 201 || ctr == 311) ? "POST" : "GET";
        objHttpWebRequest1.ClientCertificates.Add(x509c2);

        if ((ctr == 201) || (ctr == 311))
        {
            if (ctr == 201)
                sBuffer = "{\"dpsXmlGZipB64\": \"" + clBD1.CompactZipStr64(Xmldoc1.OuterXml) + "\"}";
            else
                sBuffer = Xmldoc1.OuterXml;

            // ContentLength must be set before GetRequestStream, and it counts UTF-8 bytes to
            // match the StreamWriter's default encoding without a byte order mark.
            objHttpWebRequest1.ContentLength = new UTF8Encoding(false).GetByteCount(sBuffer);

            using (objStreamWriter1 =
                new StreamWriter(objHttpWebRequest1.GetRequestStream()))
            {
            objStreamWriter1.Write(sBuffer);
            objStreamWriter1.Close();
            }
        }
        
        using (objHttpWebResponse1 =
            (HttpWebResponse)objHttpWebRequest1.GetResponse())
        {
        objStream1 = objHttpWebResponse1.GetResponseStream();

        strReader1 = new StreamReader(objStream1);
        sBuffer = strReader1.ReadToEnd();
        strReader1.Close();

        objHttpWebResponse1.Close();
        }
        
        if ((ctr == 201) || (ctr == 203) || (ctr == 1203))
        {
            sBuffer = clXml.ConvJsonXml(sBuffer);
        }
        
        msgRet = sBuffer;
        return 1;
    }
    catch (WebException webEx1)
    {
       // An error status that carries a body still returns 1, so the caller gets the server's
       // message, converted as on success.
       if (webEx1.Response != null)
        {
            objStream1 = webEx1.Response.GetResponseStream();

            strReader1 = new StreamReader(objStream1);
            sBuffer = strReader1.ReadToEnd();
            strReader1.Close();
            if (sBuffer != "")
            {
                if ((ctr == 201) || (ctr == 203) || (ctr == 1203))
                    msgRet = clXml.ConvJsonXml(sBuffer);
                else msgRet = sBuffer;
                return 1;
            }
        }
        // Reached when there is no response or its body is empty.
        msgRet = webEx1.Message;
        return 0;
    }
    catch (Exception exGer1)
    {
        msgRet = exGer1.Message;
        return 0;
    }
  }
}
