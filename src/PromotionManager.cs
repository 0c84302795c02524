/*
 * Acts as a scene singleton that loads the promotion list, keys each entry by id and ticks every
 * promotion's timer once per real-time second. Awake stores the instance, initializes each
 * PromotionData, seeds its countdown, and caches the XP and coin promotions. Update turns elapsed
 * real time into whole-second ticks and applies either a cheat override or the normal countdown to
 * each promotion.
 */
using UnityEngine;
using System.Collections.Generic;

public class PromotionManager : MonoBehaviour
{
	public const string RECOMMOND_WEAPON="Recommended_weapon_discount";
	public const string BUFF_POITION="Buff_potions_discount";
	public const string UPGRADE_SKILL_HC="Upgrade_skill_discount_hc";
	public const string UPGRADE_SKILL_SC="Upgrade_skill_discount_sc";
	
	public const string XP="Multiple_exp";
	public const string BOSS_RUSH="Multiple_boss_rush_reward";
	public const string UPGRADE_HC="Upgrade_equipment_discount_hc";
	public const string UPGRADE_SC="Upgrade_equipment_discount_sc";
	
	public const string COIN="Multiple_coins";
	public const string MBOX="Mbox_dicount_hc";
	
	Dictionary<string,PromotionData> _map=new Dictionary<string, PromotionData>();
	
	static PromotionManager _instance=null;
	public static PromotionManager Instance
	{
		get{return _instance;}
	}
	
	public PromotionDataList _dataList;
	
	PromotionData _xpPromotionData;
	PromotionData _coinPromotionData;
	
	public PromotionData XPPromotion
	{
		get{return _xpPromotionData;}
	}
	public PromotionData CoinPromotion
	{
		get{return _coinPromotionData;}
	}
	
	float _timeCounter = 1;
	float _lastTime;
	
	
	void Awake()
	{
		_instance=this;
		
		_lastTime = Time.realtimeSinceStartup;
		foreach (PromotionData data in _dataList._list)
		{
			data.init();
			data.getCountDownSeconds();
			// Dictionary.Add throws on a repeated key, so promotion ids in the list must be
			// unique.
			_map.Add(data._id,data);
			if(data._id == XP)
			{
				_xpPromotionData = data;
			}
			else if(data._id==COIN)
			{
				_coinPromotionData=data;
			}
		}
	}
	
	// Use this for initialization
	void Start ()
	{	
	}
	
	// Update is called once per frame
	void Update ()
	{
		float elapsed = Time.realtimeSinceStartup - _lastTime;
		_lastTime = Time.realtimeSinceStartup;
		// realtimeSinceStartup ignores Time.timeScale, so the countdown keeps pace with the wall
		// clock.
		_timeCounter -= elapsed;

        if (_timeCounter <= 0)
        {
			int count = 0;
            // Turns overdue time into whole ticks. For example, a counter at -2.3 loops three
            // times, giving count 3 and a counter of 0.7.
            while (_timeCounter <= 0)
            {
                _timeCounter += 1;
                count++;
            }

            foreach (PromotionData data in _dataList._list)
            {
				if(CheatManager._forcePromotionState==-1)
				{
					// Forced states pin the timer at -1 or 10 and tick once, so attached UIs are
					// refreshed each second.
					data.Timer=-1;
					data.subTimer(1);
				}
				else if(CheatManager._forcePromotionState==1)
				{
					data.Timer=10;
					data.subTimer(1);
				}
				else if(data.shouldSub())
				{
					data.subTimer(count);
				}
            }
        }
	}
	
	public PromotionData getPromotionData(string id)
	{
		// An unknown id throws KeyNotFoundException.
		return _map[id];
	}
}
