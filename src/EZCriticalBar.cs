/*
 * Pops up a critical-hit panel that starts at one scale, grows each frame toward a final scale and
 * hides after a lifetime, while the whole bar follows an anchor on screen. Show(true) only arms
 * the timer and a flag; LateUpdate does the display, countdown, growth and placement.
 */
using UnityEngine;

public class EZCriticalBar : MonoBehaviour
{
    public PackedSprite _criticalPanel;
    Transform _criticalPanelTransform;

    Camera _mainCamera;
    Camera _uiCamera;
    Transform _transform;
    Transform _anchor;
    
    public float _UIShowLife;
    float _currUIShowLife;
    public float _startScale;
    public float _finaleScale;
    
    public float _depth = 1000f;

    bool _showUI;


    static EZCriticalBar _instance = null;

    public Transform Anchor
    {
        set
        {
            _anchor = value;
        }

        get
        {
            return _anchor;
        }
    }

    public static EZCriticalBar Instance
    {
        get
        {
            // Unity's overloaded bool also treats a destroyed component as false, so a stale
            // reference triggers a new scene search.
            if (_instance == null || !_instance)
            {
                _instance = FindObjectOfType(typeof(EZCriticalBar)) as EZCriticalBar;
            }
            return _instance;
        }
    }


    void OnDestroy()
    {
        _instance = null;
    }

    void Awake()
    {
        _transform = transform;
        _criticalPanelTransform = _criticalPanel.transform;
        _mainCamera = Camera.mainCamera;
        _uiCamera = UIManager.mainCamera;
    }

    void ShowUI(bool show)
    {
        if(show)
        {
            _criticalPanel.Hide(false);
            _criticalPanelTransform.localScale = new Vector3(_startScale, _startScale, 1f);
            _criticalPanel.PlayAnim(ComboCounter.Instance.CurrentCriLevel);
        }
        else
        {
            _criticalPanel.Hide(true);
        }
    }
    public void Show(bool isShow)
    {
        if(isShow)
        {
            _currUIShowLife = _UIShowLife;
            _showUI = true;
        }
        else
        {
            _currUIShowLife = 0f;
            _showUI = false;
            ShowUI(false);
        }
    }

    void LateUpdate()
    {
        if(_criticalPanelTransform == null)
            return;

        if(_currUIShowLife > 0)
        {
            // _showUI is cleared at the end of every LateUpdate, so ShowUI(true) resets the scale
            // and restarts the animation once per Show call, not every frame.
            if(_showUI)
                ShowUI(true);

            _currUIShowLife -= Time.deltaTime;
            if(_currUIShowLife <= 0f)
            {
                ShowUI(false);
            }
        }

        // Grows by 0.1 per frame regardless of frame time, and even while the panel is hidden;
        // from a start of 0.5 to a final 1.0 takes about five frames.
        if ( _criticalPanelTransform.localScale.x < _finaleScale )
        {
            _criticalPanelTransform.localScale += new Vector3(0.1f, 0.1f, 0.0f);

            Vector3 cPos = Vector3.zero;
            cPos.x = -_criticalPanel.width/2 * _criticalPanelTransform.localScale.x;
            cPos.y = _criticalPanel.height * _criticalPanelTransform.localScale.y;
            _criticalPanelTransform.localPosition = cPos;
        }

        _showUI = false;

        if(_mainCamera != null && _uiCamera != null && _anchor != null)
        {
            // Projects the anchor through the game camera into viewport space, swaps in _depth,
            // then unprojects through the UI camera, so the bar sits over the anchor's screen
            // spot.
            Vector3 v = _mainCamera.WorldToViewportPoint(_anchor.position);
            v.z = _depth;
            _transform.position = _uiCamera.ViewportToWorldPoint(v);
        }
    }
}
