/*
 * Sends one request to a web endpoint, passes the parsed reply to a callback, then destroys its
 * own GameObject. SendRequest turns the request's hashtable into JSON tagged with an api name and
 * version. It optionally AES-encrypts that JSON into a form field and starts AsyncProtocol. The
 * coroutine polls the download each frame until it finishes, fails or times out.
 * PreProcessResponse then fills a Response built by the request, and the stored delegate receives
 * it.
 */
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

public class WebProtocolManager : MonoBehaviour
{
    public delegate void ResponseDelegate(WebProtocol.Response response);

    private const float _timeout = 10.0f;

    /// <summary>
    /// Kept so the coroutine, which finishes later, can reach the callback and the request that
    /// creates the response object.
    /// </summary>
    private WebProtocolManager.ResponseDelegate _responseDelegate;
    private WebProtocol.Request _request;

    private bool _isLog = true;
    private bool _isEncrypt = true;

    private string _hostname = string.Empty;

    /// <summary>
    /// Every call makes a new GameObject, and Close destroys it after one request, so each request
    /// needs a fresh instance.
    /// </summary>
    public static WebProtocolManager Instance()
    {
        GameObject gameObject = new GameObject();
        gameObject.name = "WebProtocolManager";


        return gameObject.AddComponent<WebProtocolManager>();
    }

    private void Log(string log)
    {
        if (!_isLog)
        {
            return;
        }

        string header = "[" + DateTime.Now + "] ";
        Debug.Log(header + log);
    }

    private void Close()
    {
        Destroy(this.gameObject);
    }

    /// <summary>
    /// example http://server.example:8080/index.php
    /// </summary>
    /// <param name="hostname"></param>
    public void SetHostname(string hostname)
    {
        _hostname = hostname;
    }

    /// <summary>
    /// With no hostname set, this returns false without sending or closing, and the object stays
    /// alive.
    /// </summary>
    public bool SendRequest(WebProtocol.Request request, WebProtocolManager.ResponseDelegate responseDelegate)
    {
        if (_hostname == string.Empty)
        {
            return false;
        }

        return SendRequest(_hostname, request, responseDelegate);
    }

    public bool SendRequest(string hostname, WebProtocol.Request request, WebProtocolManager.ResponseDelegate responseDelegate)
    {
        _hostname = hostname;
        _request = request;
        _responseDelegate = responseDelegate;

        Hashtable requestData = request.GetRequestData();
        if (requestData == null)
        {
            Log("[[SendRequest]] ERROR ( " + request.ToString() + " ) require datas are null or empty");
            Close();
            return false;
        }

        if (requestData.ContainsKey(""))
        {
            requestData.Remove("");
        }

        /////////////////////// WebProtocol delegation api 지정
        

        /// XXv1 -> XX
        string apiName = request.ToString().ToLower();

        // Keeps only the text after the last dot; with no dot, the index becomes 0 and the whole
        // name stays. Example: "proto.loginv1" becomes "loginv1", then the 'v' at index 5 cuts it
        // to "login".
        int apiTerm = apiName.LastIndexOf('.') + 1;
        apiName = apiName.Substring(apiTerm);
        
        apiTerm = apiName.LastIndexOf('v');
        if (apiTerm > 0)
        {
            apiName = apiName.Substring(0, apiTerm);
        }

        requestData.Add("api", apiName);
        requestData.Add("api_version", request.api_version);

        string requestJsonString = Encoder.JsonEncode(requestData);

        Log("[[SendRequest]] ( " + _request.ToString() + " ) send! : " + requestJsonString);

        WWWForm wwwForm = new WWWForm();
        if (false == _isEncrypt)
        {            
            wwwForm.AddField("request", requestJsonString);
        }
        else
        {
            wwwForm.AddField("request", Encoder.AES_encrypt(requestJsonString));
        }

        StartCoroutine(AsyncProtocol(_hostname, wwwForm));

        return true;
    }


    private IEnumerator AsyncProtocol(string connectUrl, WWWForm addingForm)
    {
        // When cookie headers are stored, the raw form bytes are posted with them; otherwise the
        // form supplies its own headers.
        Dictionary<string, string> header = Cookie.GetSharedInstance().GetCookie();
		WWW www = null;

        if (header != null)
        {            
			www = new WWW(connectUrl, addingForm.data, header);
        }
        else
        {
			www = new WWW(connectUrl, addingForm);
        }

        float progressTime = 0.0f;
        // Summing Time.deltaTime each frame measures the timeout in frame time.
        while (false == www.isDone && www.error == null && progressTime < _timeout)
        {
            progressTime += Time.deltaTime;
            yield return 0;
        }

        if (www.error != null)
        {
            Log("[[AsyncRequest]] ERROR " + www.error);
        }
        else if (progressTime >= _timeout)
        {
            Log("[[AsyncRequest]] TIMEOUT " + progressTime);
        }
        else
        {
            Log("[[AsyncRequest]] " + connectUrl + " Request success! duration : " + progressTime + " ( " + www.size + " )");
        }

        // The callback runs after success, error or timeout alike, and only then is the object
        // destroyed.
        _responseDelegate(PreProcessResponse(www));

        Close();
    }
    
    private WebProtocol.Response PreProcessResponse(WWW www)
    {            
        WebProtocol.Response response = _request.GetResponseInstance();    

        // An unfinished download here means the timeout ended polling; an error string, when
        // present, replaces the default message.
        if ((www == null) || (www.error != null) || (false == www.isDone))
        {
            response.code = -1;
            response.message = "request time out";

            if(www != null && www.error != null)
            {
                response.message = www.error;
            }
            return response;
        }

        String text = www.text;

        if (_isEncrypt)
        {
            text = Encoder.AES_decrypt(text);
        }
        
        JSONNode node = JSON.Parse(text);

        Log("[[ProcessResponse]] ( " + response.ToString() + " ) received! : " + text);

        // The reply must parse as JSON with both "code" and "data" keys.
        if (null == node
            || null == node["code"]
            || null == node["data"])
        {
            response.code = -1;
            response.message = "invalid response data";
            return response;
        }

        response.code = node["code"].AsInt;

        // Code 0 lets the response read the WWW object and the re-serialised data node; any other
        // code is only logged.
        if (response.code == 0)
        {
            response.ProcessWWW(www);
            response.ProcessResponse(node["data"].ToString());
        }
        else
        {
            Log("[[ProcessResponse]] protocol error message : " + node["data"].AsString);
        }



        return response;
    }
}
