/*
 * Static helpers that talk to the lessons API, identifying the device by its Android ID. Two
 * coroutines post form data with UnityWebRequest to record a login or a micro value and only log
 * the outcome. GetRobotLogin posts the id through a shared HttpClient and returns the first record
 * of the JSON array it gets back, or null. On other platforms, the id sent is the literal text
 * "Unsupported Platform".
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine;
using static UnityEngine.Networking.UnityWebRequest;
using System;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Linq;
using static ReadingFile;
using System.Threading.Tasks;
using Newtonsoft.Json;

public class RobotData : MonoBehaviour
{
    void Start()
    {

    }

    void Update()
    {
        
    }

    /// <summary>
    /// Walks the JNI chain from UnityPlayer.currentActivity to its content resolver and then
    /// Settings.Secure.getString for "android_id". The using blocks release each Java reference.
    /// </summary>
    public static string GetAndroidID()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            using (AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            using (AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
            using (AndroidJavaObject contentResolver = currentActivity.Call<AndroidJavaObject>("getContentResolver"))
            using (AndroidJavaClass secure = new AndroidJavaClass("android.provider.Settings$Secure"))
            {
                return secure.CallStatic<string>("getString", contentResolver, "android_id");
            }
        }
        return "Unsupported Platform";
    }

    /// <summary>
    /// One instance shared by all calls, the usual pattern for HttpClient, so connections are
    /// reused instead of opened per request.
    /// </summary>
    private static readonly System.Net.Http.HttpClient httpClient = new System.Net.Http.HttpClient();

    /// <summary>
    /// Only status 200 counts as success. Any other code, including other 2xx codes, is logged as
    /// an error.
    /// </summary>
    public static IEnumerator RegisterRobotLogin(int idUsers, int idUnits, int idUserType, string password, string db, int micro)
    {
        string apiUrl = "https://lessons-portal.example/api/users/loginzoerobot";

        WWWForm form = new WWWForm();
        form.AddField("robot_id", GetAndroidID()); // ID único do robô (Android ID)
        form.AddField("idusers", idUsers);
        form.AddField("idunits", idUnits);
        form.AddField("idusertype", idUserType);
        form.AddField("password", password);
        form.AddField("db", db);
        // micro goes through the string overload, while the other ints use the int overload of
        // AddField.
        form.AddField("micro", micro.ToString());

        using (UnityWebRequest request = UnityWebRequest.Post(apiUrl, form))
        {
            request.SetRequestHeader("Content-Type", "application/x-www-form-urlencoded");
            yield return request.SendWebRequest();

            if (request.responseCode == 200)
            {
                Debug.Log("Login registrado com sucesso!");
            }
            else
            {
                Debug.LogError("Erro ao registrar login: " + request.error);
            }
        }
    }

    /// <summary>
    /// Sends only the device id and the new micro value, and judges success by status 200 like the
    /// login call.
    /// </summary>
    public static IEnumerator RegisterRobotMicro(string micro)
    {
        string apiUrl = "https://lessons-portal.example/api/users/updatezoerobotmicro";

        WWWForm form = new WWWForm();
        form.AddField("robot_id", GetAndroidID()); // ID único do robô (Android ID)
        form.AddField("micro", micro);

        using (UnityWebRequest request = UnityWebRequest.Post(apiUrl, form))
        {
            request.SetRequestHeader("Content-Type", "application/x-www-form-urlencoded");
            yield return request.SendWebRequest();

            if (request.responseCode == 200)
            {
                Debug.Log("Microfone atualizado com sucesso!");
            }
            else
            {
                Debug.LogError("Erro ao atualizar microfone: " + request.error);
            }
        }
    }

    /// <summary>
    /// Property names match the JSON keys, which Newtonsoft.Json maps by name.
    /// </summary>
    public class RobotLoginData
    {
        public string robot_id { get; set; }
        public int idunits { get; set; }
        public string db { get; set; }
        public int idusers { get; set; }
        public string password { get; set; }
        public int idusertype { get; set; }
        public int micro { get; set; }
    }




    /// <summary>
    /// Every exception, whether from the network, reading or parsing, is caught and turns into a
    /// null result. A body of "[]" gives an empty list, a warning and null. A body of "null" makes
    /// ToList throw, which is caught, so the result is null as well.
    /// </summary>
    public static async Task<RobotLoginData> GetRobotLogin()
    {
        string apiUrl = "https://lessons-portal.example/api/users/getloginzoerobot";
        string robotId = GetAndroidID(); // Obtém o ID do robô

        var formData = new Dictionary<string, string>
    {
        { "robot_id", robotId }
    };

        using (var content = new FormUrlEncodedContent(formData))
        {
            try
            {
                var response = await httpClient.PostAsync(apiUrl, content);
                string jsonResponse = await response.Content.ReadAsStringAsync();

                // The status is logged before it is checked, so failed calls also show their code.
                Debug.Log("📩 Resposta: " + (int)response.StatusCode);

                if (response.IsSuccessStatusCode)
                {
                    // Garantindo que a resposta seja processada corretamente
                    var parsedResponse = JsonConvert.DeserializeObject<RobotLoginData[]>(jsonResponse).ToList();

                    if (parsedResponse != null && parsedResponse.Count > 0)
                    {
                        var loginData = parsedResponse[0];

                        Debug.Log($"✅ Robot ID: {loginData.robot_id}");
                        Debug.Log($"✅ Usuário ID: {loginData.idusers}");
                        Debug.Log($"✅ Unidade ID: {loginData.idunits}");
                        Debug.Log($"✅ Banco: {loginData.db}");
                        Debug.Log($"✅ Tipo de Usuário: {loginData.idusertype}");

                        return loginData; // Retorna os dados obtidos
                    }
                    else
                    {
                        Debug.LogWarning("⚠️ Nenhum dado encontrado para este robô.");
                    }
                }
                else
                {
                    Debug.LogError($"❌ Erro ao buscar login: {response.ReasonPhrase}");
                }
            }
            catch (System.Exception e)
            {
                Debug.LogError("🚨 Exceção ao buscar login: " + e.Message);
            }
        }

        return null; // Retorna null em caso de erro
    }

}
