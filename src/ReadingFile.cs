/*
 * Fetches this device's login record through RobotData.GetRobotLogin when the scene starts and
 * copies it into static fields shared by the rest of the program. It picks the API route from
 * iplocal and sets canGo only when a record arrived, which MenuController polls before starting
 * its requests. It also keeps the micro value, writes it to a text file and loads PNG files into
 * textures.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Net.Http;
using UnityEngine.UI;
using static UnityEngine.Application;
using UnityEngine.Experimental.Rendering;
using UnityEngine.Networking;
using Newtonsoft.Json;

public class ReadingFile : MonoBehaviour
{
    public static List<UserType> StudentUsers = new List<UserType>()
        {UserType.ZoeStudent, UserType.PrivaLorStudent};
    public static List<UserType> AllClassesUsers = new List<UserType>()
        {UserType.Admin, UserType.Teacher};

    public bool developing = false;
    public bool iplocal = false;


    /// <summary>
    /// The numeric values line up with idusertype in the login record, which is cast directly. A
    /// number outside 1 to 5 still casts without error.
    /// </summary>
    public enum UserType
    {
        Admin = 1,
        Teacher = 2,
        Demo = 3,
        PrivaLorStudent = 4,
        ZoeStudent = 5
    }
    public UserType userType = UserType.Demo;

    public static string idmatricula;
    public static string senha;
    public static string iploc;
    public static string banco;
    public static string idUnit;
    public static string route;
    public static int micro = 0;
    private string path = "";
    public bool canGo = false;
    public static ReadingFile instance;

    string GetAndroidID()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            using (AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            using (AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
            using (AndroidJavaObject contentResolver = currentActivity.Call<AndroidJavaObject>("getContentResolver"))
            using (AndroidJavaClass secure = new AndroidJavaClass("android.provider.Settings$Secure"))
            {
                // Obter o Android ID
                return secure.CallStatic<string>("getString", contentResolver, "android_id");
            }
        }
        return "Unsupported Platform";
    }

    private void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// async void lets Start await the request; Unity resumes the continuation on the main thread,
    /// so the static fields are assigned there.
    /// </summary>
    private async void Start()
    {
        canGo = false;
        // The product name inside persistentDataPath is replaced by a fixed folder name, and the
        // micro file is written relative to that.
        path = Application.persistentDataPath.Replace(Application.productName, "RobotIngles");

        RobotData.RobotLoginData loginData = await RobotData.GetRobotLogin();
        // GetRobotLogin returns null on any failure, in which case canGo stays false and the menu
        // never proceeds.
        if (loginData != null)
        {
            banco = loginData.db;
            idmatricula = loginData.idusers.ToString();
            senha = loginData.password;
            iploc = "203.0.113.10";
            idUnit = loginData.idunits.ToString();
            micro = loginData.micro;
            userType = (UserType)loginData.idusertype;

            if (iplocal)
            {
                route = "http://localhost:3337";
            }
            else
            {
                route = "https://lessons-portal.example";
            }

            canGo = true;
        }
    }


    public int CheckMicro()
    {
        return micro;
    }

    public void UpdateMicro(int newMic)
    {
        // The value is stored as decimal text, so 3 is written as "3".
        string path2 = path + "micro.txt";
        if (System.IO.File.Exists(path2))
        {
            System.IO.File.Delete(path2);
        }
        System.IO.File.WriteAllText(path2, newMic.ToString());
    }

    /// <summary>
    /// Returns null when no file exists at filePath. Otherwise the 2×2 size is only a starting size
    /// that the decoded image replaces.
    /// </summary>
    public static Texture2D LoadPNG(string filePath)
    {

        Texture2D tex = null;
        if (System.IO.File.Exists(filePath))
        {
            byte[] fileData = System.IO.File.ReadAllBytes(filePath);
            tex = new Texture2D(2, 2);
            tex.LoadImage(fileData); //..this will auto-resize the texture dimensions.
        }
        return tex;
    }
}
