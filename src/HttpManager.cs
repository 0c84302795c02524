/*
 * Queues PvP server requests and sends them one at a time as encoded HTTP form posts, handing each
 * decoded reply to PvPManager by its method name. Request methods append an HttpMeta to _queue;
 * Update starts send for the head only when nothing is in flight, and send waits for a reply, a
 * timeout or a cancel. Network, decode and field errors collect in _error, which LateUpdate turns
 * into a popup or a timed resend plus the onError callback.
 */
using ACEFrameworkWeb.Utils;
using ACEFrameworkWeb;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

public class HttpManager : MonoBehaviour, TimerCallBack
{
    #region URL
    const string URL_TEST = "http://203.0.113.10:9999/v1/private/pvp";
    /// <summary>
    /// Stage builds use the test address only while the cheat flag is set, and the stage address
    /// otherwise; other builds use the live address. It is read once per send, when the WWW is
    /// created.
    /// </summary>
    string URL
    {
        get
        {
            if (AppManager._isStageBuild)
            {
                if (CheatManager._useURLTest)
                    return URL_TEST;
                else
                    return GameManager.Instance.LateGameConst.PVPServerAddrStage;
            }
            else
                return GameManager.Instance.LateGameConst.PVPServerAddrLive;
        }
    }
    #endregion
    #region static map
    /// <summary>
    /// Built in Awake and read by HttpMeta.encode and decode, so Awake must run before any request
    /// is encoded.
    /// </summary>
    public static Dictionary<char, char> _encodeMap;
    public static Dictionary<char, char> _decodeMap;
    # endregion
    #region Define enum

    public enum HttpError
    {
        server_error = 0,
        connect_error = 1,
        time_out = 2,
        none = 3,
    }
    #endregion
    #region Member variables

    LinkedList<HttpMeta> _queue = new LinkedList<HttpMeta>();
    /// <summary>
    /// Failed metas waiting on a resend timer, keyed by ResendID, so each ID has at most one
    /// pending resend.
    /// </summary>
    Dictionary<int, HttpMeta> _resendDict = new Dictionary<int, HttpMeta>();
    HttpError _error = HttpError.none;
    string _gcID = string.Empty;
    public Action<string, HttpError> onError;
    WWW _currentWWW;
    const int TIME_OUT_TIME = 20;
    /// <summary>
    /// Used as a resend ID, not a time: the get_pvp_time meta retries under timer id 10.
    /// </summary>
    const int RESEND_RANK_TIME = 10;
    static HttpManager _instance;
    string _macAddr;
    /// <summary>
    /// True from the start of a send until it ends, times out or cancel clears it; send's wait loop
    /// stops once it is false.
    /// </summary>
    bool _isSending;
    bool _isTimeOut;
    float _timeOutTimer;
    #endregion
    #region public
    public static HttpManager Instance
    {
        get
        {
            return _instance;
        }
    }

    public string MacAddr
    {
        get { return _macAddr; }
    }

    public string GCID
    {
        get
        {
            // Fetched lazily; a null result is stored as empty, so the next read asks the service
            // again.
            if (_gcID == string.Empty)
            {
                _gcID = Glu.Plugins.ASocial.PlayGameServices.GetPlayerID();
                if (string.IsNullOrEmpty(_gcID))
                    _gcID = string.Empty;
            }
            return _gcID;
        }
        set
        {
            _gcID = value;
        }

    }
    #endregion
    #region MonoBehaviour
    // Use this for initialization
    void Awake()
    {
        _instance = this;
        _encodeMap = new Dictionary<char, char>();
        _decodeMap = new Dictionary<char, char>();
        // Pairs the two equal-length strings by index: _encodeMap maps each char of the first to
        // the char at the same index in the second, and _decodeMap holds the reverse pairs, so
        // decoding undoes encoding char by char.
        for (int i = 0; i < "+/ACBEDGFIHKJMLONQPSRUTWVYXZacbedgfihkjmlonqpsrutwvyxz".Length; ++i)
        {
            _encodeMap["+/ACBEDGFIHKJMLONQPSRUTWVYXZacbedgfihkjmlonqpsrutwvyxz"[i]] = "._LydeYoXAuspvwxkOhTZMHCDmfNPVJBtEGUaqIgQzlRFcbijnWSrK"[i];
            _decodeMap["._LydeYoXAuspvwxkOhTZMHCDmfNPVJBtEGUaqIgQzlRFcbijnWSrK"[i]] = "+/ACBEDGFIHKJMLONQPSRUTWVYXZacbedgfihkjmlonqpsrutwvyxz"[i];
        }
    }

    void OnDestroy()
    {
        _instance = null;
    }

    void Start()
    {
        // Only exposed here; requestPvP sends mac_id from the profile's OpenUDID instead.
        _macAddr = GetUserInfo.GetMacaddress();
        _gcID = Glu.Plugins.ASocial.PlayGameServices.GetPlayerID();
        if (string.IsNullOrEmpty(_gcID))
            _gcID = string.Empty;
    }


    void Update()
    {
        // Only one request is in flight at a time: the next starts once the last send has ended
        // and released its WWW. The flags are reset before the coroutine starts so that an earlier
        // timeout or cancel does not end the new send at once.
        if (_queue.Count != 0 && _isSending == false && _currentWWW == null)
        {
            LinkedListNode<HttpMeta> next = _queue.First;
            _isSending = true;
            _isTimeOut = false;
            StartCoroutine(send(next.Value));
            _queue.RemoveFirst();
        }
    }

    HttpMeta _lastMeta;
    /// <summary>
    /// Runs after Update and the frame's coroutines, so an error set by send, onTimeUp or
    /// reportError this frame is handled once here and then cleared.
    /// </summary>
    void LateUpdate()
    {
        if (_error != HttpError.none)
        {
            // The error is charged to _lastMeta, the one request in flight; a ResendID of zero or
            // less means no retry, so the user is told instead.
            if (_lastMeta.ResendID <= 0)
            {
                // 如果沒有重連設置，且不在戰鬥狀態中，跳出Dialog
                // Tips: 如果戰鬥狀態也跳會造成資源遺留等錯誤
                if (GameManager.Instance.CurrentState != GameManager.State.COMBAT)
                {
                    string errorTag = string.Empty;
                    switch (_error)
                    {
                        case HttpError.connect_error:
                            errorTag = "IDS_PVP_SERVER_UNABLE";
                            break;
                        case HttpError.server_error:
                            errorTag = "IDS_PVP_SERVER_DOWN";
                            break;
                        case HttpError.time_out:
                            errorTag = "IDS_CONNECTING_TIME_OUT";
                            break;
                        default:
                            break;
                    }

                    Debug.Log(_error + "  " + _lastMeta.getParam("method"));

                    ButtonConfig btn = new ButtonConfig();
                    btn._text = LanguageTextManager.GetString("IDS_BUTTON_OK");
                    btn.script = this;
                    // The popup calls back by method name, so renaming onClosePopup breaks the
                    // button.
                    btn._method = "onClosePopup";
                    PopupManager.Instance.ShowPopup(string.Empty, LanguageTextManager.GetString(errorTag),
                        string.Empty, string.Empty, null, null, btn, null, null);
                }
            }
            else if (_resendDict.ContainsKey(_lastMeta.ResendID) == false)
            {
                // Retries after ResendTime seconds of real time with ResendID as the timer id, for
                // get_pvp_time 30 seconds under id 10; the dict check keeps a second failure from
                // adding a duplicate.
                TimerManager.Instance.registerReal(_lastMeta.ResendTime, this, _lastMeta.ResendID, false);
                _resendDict.Add(_lastMeta.ResendID, _lastMeta);
            }

            // onError runs for retried requests and during combat too.
            if (onError != null)
            {
                onError(_lastMeta.getParam("method"), _error);
            }
        }
        _error = HttpError.none;
    }

    void onClosePopup()
    {
        PopupManager.Instance.Close();
    }
    #endregion
    #region function
    public void cheatClearServer()
    {
        requestPvP(new HttpMeta("clear", false));
    }

    public void requestIsBindID()
    {
        requestPvP(new HttpMeta("get_info", false));
    }

    public void requestBindID()
    {
        requestPvP(new HttpMeta("bind_mac", false));
    }

    public void requestToken(bool isPower, int score)
    {
        HttpMeta meta = new HttpMeta("get_token", false);
        if (isPower)
        {
            meta.addParam("power", "1");
        }
        else
        {
            meta.addParam("scores", score.ToString());
        }
        requestPvP(meta);
    }

    public void requestSettle(int result, int score, string token)
    {
        HttpMeta meta = new HttpMeta("settle", false);
        meta.addParam("result", result.ToString());
        meta.addParam("scores", score.ToString());
        meta.addParam("token", token);
        meta.addParam("t", PvPManager.Instance.TokenInRank);
        requestPvP(meta);
    }

    public void requestEnergyInfo()
    {
        requestPvP(new HttpMeta("get_power_info", false));
    }

    public void requestRank()
    {
        HttpMeta meta = new HttpMeta("rank", false);
        meta.addParam("num", "100");
        requestPvP(meta);
    }

    public void requestAddPower(string token)
    {
        HttpMeta meta = new HttpMeta("add_power", false);
        meta.addParam("token", token);
        requestPvP(meta);
    }

    public void requestUnbind()
    {
        requestPvP(new HttpMeta("unbind", false));
    }

    public void requestRecevieScore()
    {
        requestPvP(new HttpMeta("receive_scores", false));
    }

    // 拉PVP的時間
    public void requestRankTime()
    {
        HttpMeta meta = new HttpMeta("get_pvp_time", false);
        // 30秒後沒有回應時，會試就重新呼叫
        meta.ResendID = RESEND_RANK_TIME;
        meta.ResendTime = 30;
        // Uses request, not requestPvP, so get_pvp_time carries no gc_id or mac_id.
        request(meta);
    }

    // 請求獲得PVP次數獎勵
    public void requestPvPTimesReward()
    {
        HttpMeta meta = new HttpMeta("verify_battle_times", false);
        meta.addParam("times", PvPManager.Instance.PvPTimes + string.Empty);
        requestPvP(meta);
    }

    void requestPvP(HttpMeta hm)
    {
        Debug.Log("qlin: gc_id " + _gcID);
        // Reads the cached _gcID field, not GCID, so an ID still empty here is sent empty.
        hm.addParam("gc_id", _gcID);

        Debug.Log("qlin: mac_id " + GameManager.Instance.PlayerProfile.OpenUDID);
        hm.addParam("mac_id", GameManager.Instance.PlayerProfile.OpenUDID);

        request(hm);
    }

    void request(HttpMeta hm)
    {
        _queue.AddLast(hm);
    }
    #endregion
    #region TimerCallback

    public void onTimeUp(int id, float passTime)
    {
        // 做Http 最大連線時間到了
        if (id == 0)
        {
            // 沒在送就return
            if (_isSending == false)
                return;

            _error = HttpError.time_out;
            _isSending = false;
            _isTimeOut = true;
            return;
        }

        // Re-queues the stored meta and drops its entry, so a failure of the resend registers
        // the next resend.
        if (_resendDict.ContainsKey(id) == true)
        {
            request(_resendDict[id]);
            _resendDict.Remove(id);
        }
    }
    #endregion
    /// <summary>
    /// Ends the send in flight with no error: send disposes the WWW, no popup or onError follows,
    /// and the request is not re-queued.
    /// </summary>
    public void cancel()
    {
        _isSending = false;
    }

    #region Http - SEND
    IEnumerator send(HttpMeta hm)
    {
        _lastMeta = hm;
        // removeAllOfOne drops this timer once the wait loop ends, whatever ended it.
        TimerManager.Instance.register(TIME_OUT_TIME, this, false);

        string toSend = hm.encode();

        WWWForm form = new WWWForm();
        form.AddField("data", toSend);

        _currentWWW = new WWW(URL, form);

        if (_currentWWW != null)
        {
            while (_currentWWW.isDone == false && _isTimeOut == false && _isSending == true)
            {
                yield return null;
            }

            TimerManager.Instance.removeAllOfOne(this);

            // 如果被呼叫了Cancle 或戰鬥開始或 且 http還沒回來，就中斷!
            if (_isTimeOut == true || _isSending == false)
            {
                _currentWWW.Dispose();
                _currentWWW = null;
                yield break;
            }

            // Cleared before the result is handled; Update starts the next request once
            // _currentWWW is released below.
            _isSending = false;

            if (_currentWWW.error != null)
            {
                _error = HttpError.connect_error;
                Debug.Log(_currentWWW.error);
            }
            else
            {
                // A success drops any pending resend timer and entry for this ID, such as one left
                // by an earlier failed get_pvp_time, so no stale retry follows.
                if (hm.ResendID > 0)
                {
                    TimerManager.Instance.removeEventReal(this, hm.ResendID);
                    if (_resendDict.ContainsKey(hm.ResendID) == true)
                    {
                        _resendDict.Remove(hm.ResendID);
                    }
                }
                onReceive(new HttpMeta(_currentWWW.text, true));
            }
            _currentWWW.Dispose();
            _currentWWW = null;
        }
    }

    void onReceive(HttpMeta hm)
    {
        if (hm.Error != HttpError.none)
        {
            _error = hm.Error;
            return;
        }

        // Routed by the method echoed in the reply, not by the request sent; an unknown method is
        // dropped.
        switch (hm.OP)
        {
            case "get_info":
                PvPManager.Instance.onRevIsBind(hm);
                break;
            case "bind_mac":
                PvPManager.Instance.onRevBindMac(hm);
                break;
            case "get_token":
                PvPManager.Instance.onRevToken(hm);
                break;
            case "settle":
                PvPManager.Instance.onRevSettle(hm);
                break;
            case "unbind":
                PvPManager.Instance.onRevUnbind(hm);
                break;
            case "rank":
                PvPManager.Instance.onRevRank(hm);
                break;
            case "receive_scores":
                PvPManager.Instance.onReciveScore(hm);
                break;
            case "add_power":
                PvPManager.Instance.onRevRequestAddPower(hm);
                break;
            case "verify_battle_times":
                PvPManager.Instance.onRevGetPvPTimesReward(hm);
                break;
            case "get_power_info":
                PvPManager.Instance.onRecGetEnergyInfo(hm);
                break;
            case "get_pvp_time":
                PvPManager.Instance.onRevRankTime(hm);
                break;
            default:
                break;
        }

        // Handler reads of missing or mistyped fields are recorded on the meta by its getters;
        // this passes that error on after the handler runs.
        hm.reportError();
    }

    #endregion

    /// <summary>
    /// Keeps the first error of the frame; later reports are ignored until LateUpdate clears
    /// _error.
    /// </summary>
    public void reportError(HttpError error)
    {
        if (_error == HttpError.none)
        {
            _error = error;
        }
    }
}
