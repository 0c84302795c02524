/*
 * Shows a popup with two amounts and an item picture. Callers set its content through setHC,
 * setSC, setIcon and setRank, then call show; the OK button dismisses it.
 */
using UnityEngine;

public class PvPRewardPanelControl : MonoBehaviour
{

    private static PvPRewardPanelControl _instance = null;
    public static PvPRewardPanelControl Instance
    {
        get
        {
            return _instance;
        }
    }

    public SpriteText _hc;
    public SpriteText _sc;
    public UIButton _okButton;
    public Transform _icon;
    public UIPanel _panel;
    public SpriteText _des;
    void Awake()
    {
        _instance = this;
        _okButton.scriptWithMethodToInvoke = this;
        _okButton.methodToInvoke = "hide";
    }

    void Start()
    {

    }

    void Update()
    {

    }

    public void show()
    {
        _panel.BringIn();
    }

    public void hide()
    {
        _panel.Dismiss();
    }

    /// <summary>
    /// rank is not read; the description is only cleared.
    /// </summary>
    public void setRank(int rank)
    {
        if (_des != null)
        {
            _des.Text = "";
        }
    }

    public void setHC(int hc)
    {
        _hc.Text = "" + hc;
    }

    public void setSC(int sc)
    {
        _sc.Text = "" + sc;
    }

    /// <summary>
    /// Replaces any existing "icon" child; an empty id leaves the anchor without a picture.
    /// </summary>
    public void setIcon(string id)
    {
        Transform icon = _icon.FindChild("icon");
        if (icon != null)
        {
            Destroy(icon.gameObject);
        }

        if (id != string.Empty)
        {
            ItemData data = GameManager.Instance.ItemDatabase[id];
            GameObject go = Instantiate(data.PicPrefab) as GameObject;
            go.name = "icon";
            go.transform.parent = _icon;
            go.transform.localPosition = Vector3.zero;
        }
    }
}
