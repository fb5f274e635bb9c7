/*
 * Saves and reads lists of ClassContents as JSON files under Application.persistentDataPath. A
 * certificate handler in the same file checks server certificates. CacheController sets its static
 * instance and its path in Start, so HasFile, SaveCache and LoadCache depend on Start having run;
 * before that, path holds only its serialized inspector value. File names are joined to path with
 * a forward slash.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Accepts a server certificate only if a chain can be built for it with default X509Chain
/// settings and it is issued for host; any parsing error rejects it.
/// </summary>
public class BypassCertificateHandler : CertificateHandler
{
  public string host;
  protected override bool ValidateCertificate(byte[] certificateData) 
  {
    try
    {
      X509Certificate2 certificate = new X509Certificate2(certificateData);
      X509Chain chain = new X509Chain();
      return chain.Build(certificate) && certificate.MatchesHostname(host);
    }
    catch (Exception)
    {
      return false;
    }
  }
}
public partial class ClassContents 
{
    public string nome_ID;
    /// <summary>
    /// Newtonsoft writes this byte array into the JSON as a base64 string.
    /// </summary>
    public byte[] gameCache;
}
public class CacheController : MonoBehaviour
{
    public static CacheController instance;
    public string path;
    void Start()
    {
        instance = this;
        path = Application.persistentDataPath;
    }

    public bool HasFile(string file)
    {
        if (File.Exists(path+"/"+file))
        {
            return true;
        }
        else
        {
            return false;
        }

    }
    public void SaveCache(List<ClassContents> info, string filePath)
    {
        // File.Create truncates any existing file with that name, so each save replaces the whole
        // stored list.
        FileStream file = File.Create(path + "/" + filePath);

        StreamWriter writer = new StreamWriter(file);
        writer.Write(JsonConvert.SerializeObject(info));
        writer.Flush();

        file.Close();

    }
    public List<ClassContents> LoadCache(string filePath)
    {
        using FileStream file = File.Open(path + "/" +  filePath, FileMode.Open);

        StreamReader reader = new StreamReader(file);
        // A missing file throws from File.Open, and a file containing only JSON null returns null.
        List<ClassContents> info = JsonConvert.DeserializeObject<List<ClassContents>>(reader.ReadToEnd());

        return info;
    }

}
