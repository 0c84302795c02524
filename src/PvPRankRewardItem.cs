/*
 * Draws one entry of the reward list. setRewardData loads a rank band from PvPManager and the
 * "rank_pack_hc_sc_" store packs for the band's low and high rank, then setup prints the band and
 * the pack amounts.
 */
using UnityEngine;

public class PvPRankRewardItem : MonoBehaviour
{

    public SpriteText _rank;
    public SpriteText _hc;
    public SpriteText _sc;

    private PvPRewardData _data;

    private StoreData _lowStoreData;
    private StoreData _hightStoreData;

    void Start()
    {

    }

    void Update()
    {

    }

    public void setRewardData(int index)
    {
        _data = PvPManager.Instance.getPvPRewardData(index);

        _lowStoreData = StoreDataManager.Instance.GetStoreData("rank_pack_hc_sc_" + _data._rankLow);
        _hightStoreData = StoreDataManager.Instance.GetStoreData("rank_pack_hc_sc_" + _data._rankHight);

        setup();
    }

    void setup()
    {
        // If either pack is missing, the labels keep their previous text.
        if (_lowStoreData == null || _hightStoreData == null)
        {
            return;
        }

        // Equal values print once and differing ones print as a range; e.g. ranks 4 and 10 give "#
        // 4 - 10".
        if (_data._rankLow == _data._rankHight)
        {
            _rank.Text = "# " + _data._rankLow;
        }
        else
        {
            _rank.Text = "# " + _data._rankLow + " - " + _data._rankHight;
        }

        if (_lowStoreData.IapCost._hcCount == _hightStoreData.IapCost._hcCount)
        {
            _hc.Text = _lowStoreData.IapCost._hcCount.ToString();
        }
        else
        {
            _hc.Text = _lowStoreData.IapCost._hcCount + " - " + _hightStoreData.IapCost._hcCount;
        }

        if (_lowStoreData.IapCost._scCount == _hightStoreData.IapCost._scCount)
        {
            _sc.Text = _lowStoreData.IapCost._scCount.ToString();
        }
        else
        {
            _sc.Text = _lowStoreData.IapCost._scCount + " - " + _hightStoreData.IapCost._scCount;
        }
    }
}
