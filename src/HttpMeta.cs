/*
 * Carries one PvP request or reply. An outgoing meta holds its parameters in _param, starting with
 * method, and encode turns them into JSON, then UTF-8 Base64, then swaps each char through
 * HttpManager's encode map; the receiving constructor runs those steps in reverse into _recTable.
 * Reply getters record a missing or mistyped field in _error and return a default, and reportError
 * passes it to HttpManager.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using System.Collections;
using ACEFrameworkWeb.Utils;

public class HttpMeta
{
    string _op;
    Dictionary<string, string> _param;
    Hashtable _recTable;
    HttpManager.HttpError _error = HttpManager.HttpError.none;

    /// <summary>
    /// -1 means no resend; HttpManager treats any ResendID of zero or less as no retry.
    /// </summary>
    int _resendID = -1;
    int _resendTime = -1;

    /// <summary>
    /// isReceive picks the mode: a reply meta has only _recTable and a request meta only _param, so
    /// each side's accessors throw on the other kind.
    /// </summary>
    public HttpMeta(string input, bool isReceive)
    {
        if (isReceive == true)
        {
            decode(input);
        }
        else
        {
            _op = input;
            _param = new Dictionary<string, string>();
            _param.Add("method", input);
        }
    }
    /// <summary>
    /// 重送ID
    /// </summary>
    /// <value>The resend I.</value>
    public int ResendID
    {
        get { return _resendID; }
        set { _resendID = value; }
    }

    /// <summary>
    /// 重送時間
    /// </summary>
    /// <value>The resend time.</value>
    public int ResendTime
    {
        get { return _resendTime; }
        set { _resendTime = value; }
    }

    /// <summary>
    /// 網路運作過程的HTTP 錯誤回報
    /// </summary>
    /// <value>The error.</value>
    public HttpManager.HttpError Error
    {
        get { return _error; }
    }

    /// <summary>
    /// 所作方法
    /// </summary>
    /// <value>The O.</value>
    public string OP
    {
        get { return _op; }
    }

    /// <summary>
    /// 設定發送的參數
    /// </summary>
    /// <param name="key"></param>
    /// <param name="value"></param>
    public void addParam(string key, string value)
    {
        // Dictionary.Add throws on a duplicate key, so method or any other key can be set once
        // only.
        _param.Add(key, value);
    }

    /// <summary>
    /// 取得發送參數
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
    public string getParam(string key)
    {
        // Throws if the key was never added.
        return _param[key];
    }

    /// <summary>
    /// 檢查接收的陣列项有無key
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
    public bool hasKey(string key)
    {
        return _recTable.ContainsKey(key);
    }

    /// <summary>
    /// 取得接收的ArrayList
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
    public ArrayList getArray(string key)
    {
        return getArray(key, _recTable);
    }

    /// <summary>
    /// Like the other reply getters, a missing key or a wrong type sets server_error and returns a
    /// default, so a handler reads on and the error comes out after it.
    /// </summary>
    public ArrayList getArray(string key, Hashtable ht)
    {
        if (ht.Contains(key) == false)
        {
            _error = HttpManager.HttpError.server_error;
            return null;
        }

        // GetType must match exactly, so only an ArrayList value passes.
        if (ht[key].GetType() != typeof(ArrayList))
        {
            _error = HttpManager.HttpError.server_error;
            return null;
        }

        return (ArrayList)ht[key];
    }

    /// <summary>
    /// 取得雙精度浮點數
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
    public double getDouble(string key)
    {
        return getDouble(key, _recTable);
    }

    /// <summary>
    /// A missing key and a parse failure both give 0, so a 0 read alone cannot tell them apart.
    /// </summary>
    public double getDouble(string key, Hashtable ht)
    {
        if (ht.Contains(key) == false)
        {
            _error = HttpManager.HttpError.server_error;
            return 0;
        }

        try
        {
            // Reads through ToString, so a JSON number and a numeric string both work.
            return Convert.ToDouble(ht[key].ToString());
        }
        catch (Exception e)
        {
            _error = HttpManager.HttpError.server_error;
            Debug.Log("Exception : " + e);
            return 0;
        }
    }

    /// <summary>
    /// 取得整數
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
    public int getInt(string key)
    {
        return getInt(key, _recTable);
    }

    public int getInt(string key, Hashtable ht)
    {
        if (ht.Contains(key) == false)
        {
            _error = HttpManager.HttpError.server_error;
            return 0;
        }

        try
        {
            // As in getDouble, but "12" gives 12 while "12.5" fails ToInt32 and becomes
            // server_error.
            return Convert.ToInt32(ht[key].ToString());
        }
        catch (Exception e)
        {
            _error = HttpManager.HttpError.server_error;
            Debug.Log("Exception : " + e);
            return 0;
        }
    }

    /// <summary>
    /// 取得String
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
    public string getString(string key)
    {
        return getString(key, _recTable);
    }

    /// <summary>
    /// A missing key gives an empty string, which a handler cannot tell from an empty value without
    /// checking isError.
    /// </summary>
    public string getString(string key, Hashtable ht)
    {
        if (ht.Contains(key) == false)
        {
            _error = HttpManager.HttpError.server_error;
            return "";
        }

        return ht[key].ToString();
    }

    /// <summary>
    /// 取得Hashtable
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
    public Hashtable getHashTable(string key)
    {
        return getHashTable(key, _recTable);
    }

    public Hashtable getHashTable(string key, Hashtable ht)
    {
        if (ht.Contains(key) == false)
        {
            _error = HttpManager.HttpError.server_error;
            return null;
        }

        if (ht[key].GetType() != typeof(Hashtable))
        {
            _error = HttpManager.HttpError.server_error;
            return null;
        }

        return (Hashtable)ht[key];
    }

    #region Encodeing & Decodeing

    /// <summary>
    /// 字串字碼轉換
    /// </summary>
    /// <returns></returns>
    public string encode()
    {
        // Order matters: decode undoes these three steps in reverse.
        string body = MiniJSON.jsonEncode(_param);
        body = Utils.EncodeBase64("utf-8", body);

        string encoded = string.Empty;
        for (int i = 0; i < body.Length; ++i)
        {
            // Chars with no map entry are copied unchanged.
            if (HttpManager._encodeMap.ContainsKey(body[i]))
            {
                encoded += HttpManager._encodeMap[body[i]];
            }
            else
            {
                encoded += body[i];
            }
        }

        return encoded;
    }

    /// <summary>
    /// 字串解碼
    /// </summary>
    /// <param name="input"></param>
    void decode(string input)
    {
        string decoded = string.Empty;
        for (int i = 0; i < input.Length; ++i)
        {
            if (HttpManager._decodeMap.ContainsKey(input[i]))
            {
                decoded += HttpManager._decodeMap[input[i]];
            }
            else
            {
                decoded += input[i];
            }
        }

        decoded = Utils.DecodeBase64("utf-8", decoded);
        // A body that is not a JSON object becomes null here; that, or a missing method, sets
        // server_error and leaves OP null.
        _recTable = MiniJSON.jsonDecode(decoded) as Hashtable;
        
        
        if (_recTable == null || _recTable.Contains("method") == false)
        {
            _error = HttpManager.HttpError.server_error;
            return;
        }
        // OP comes from the reply's own method value, which HttpManager routes on.
        _op = _recTable["method"].ToString();
    }

    /// <summary>
    /// 檢查是否有錯誤
    /// </summary>
    /// <returns></returns>
    public bool isError()
    {
        return _error != HttpManager.HttpError.none;
    }

    /// <summary>
    /// Reports the error.
    /// </summary>
    /// <returns><c>true</c>, if error was reported, <c>false</c> otherwise.</returns>
    public bool reportError()
    {
        // Returns false with nothing reported when no getter or decode step flagged an error.
        if (_error == HttpManager.HttpError.none)
            return false;
        Debug.Log(_op);
        // HttpManager keeps only the first error reported in a frame.
        HttpManager.Instance.reportError(_error);
        return true;
    }
    #endregion
}
