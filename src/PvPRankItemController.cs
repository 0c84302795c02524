/*
 * Draws one leaderboard row. PvPRankController places rows with setPosition, stacks them using
 * getHeight (the background height) and fills them through setScore and setRank.
 */
using UnityEngine;
public class PvPRankItemController : MonoBehaviour
{

    private Transform _trans;
    public SpriteBase _bg;
    public SpriteText _score;
    public SpriteText _rank;
    public GameObject _name;
    public SpriteText _failText;

    void Awake()
    {
        _trans = transform;
    }

    public void setPosition(Vector3 position)
    {
        _trans.localPosition = new Vector3(position.x, position.y, position.z);
    }

    void Start()
    {

    }

    void Update()
    {

    }

    public float getHeight()
    {
        return _bg.height;
    }

    public void setScore(int score)
    {
        _score.Text = "" + score + "";
    }

    public void setMaterial(Material mat)
    {
        _name.renderer.material = mat;
    }

    /// <summary>
    /// With fillName, the row matching the player's zero-based PvPManager.Rank shows the signed-in
    /// display name if it is not empty; every other row, and the player's row without a name, shows
    /// a localized placeholder followed by the rank, e.g. rank 7 ends in "7".
    /// </summary>
    public void setRank(int rank, bool fillName = false)
    {
        _rank.Text = "#" + rank;
        if (fillName)
        {
            if (rank - 1 != PvPManager.Instance.Rank)
            {
                _failText.Text = LanguageTextManager.GetString("IDS_PLAYER_ANDROID") + rank;
            }
            else
            {
                if (!string.IsNullOrEmpty(Zenmetor.Plugins.ASocial.PlayGameServices.GetDisplayName()))
                {
                    _failText.Text = Zenmetor.Plugins.ASocial.PlayGameServices.GetDisplayName();
                }
                else
                {
                    _failText.Text = LanguageTextManager.GetString("IDS_PLAYER_ANDROID") + rank;
                }
            }
        }
    }
}
