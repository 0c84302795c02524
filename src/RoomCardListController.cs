/*
 * Keeps a paged lobby list of room cards in step with Photon's room list. StartUpdateRoomList
 * rebuilds the UIPageScrollList, creates a hidden card instance and runs a coroutine that
 * refreshes the list every LOBBY_REFEASH_INTERVAL seconds, and room-list events trigger one extra
 * refresh. Each refresh keeps only rooms with an unlocked level and free slots, shuffled and
 * capped at GET_RANDOM_ROOMS_COUNT when that count is positive. The scroll list then pulls card
 * data through FillCardData, by index into RoomsInfo. The static AsRandom extension supplies the
 * shuffle.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;

public static class MyExtensions
{
	/// <summary>
	/// Yields every element exactly once in random order, lazily. Step i picks an index from
	/// positions i..Count-1 and then moves the index at i into the picked slot. Example with three
	/// items and indices [0,1,2]: picking position 2 yields item 2 and leaves [0,1,0], and step 1
	/// then chooses between items 1 and 0. The source list itself is not changed.
	/// </summary>
	public static IEnumerable<T> AsRandom<T>(this IList<T> list) {
	    int[] indices = Enumerable.Range(0, list.Count).ToArray();
	    for (int i = 0; i < list.Count; i++) {
	        int position = UnityEngine.Random.Range(i, list.Count);
	        yield return list[indices[position]];
	        indices[position] = indices[i];
	    }
	}
	
}

/// <summary>
/// 定义一个具体的数据列表类
/// </summary>
public class RoomCardListController : MonoBehaviour {
	
	public int _roomCountPerPage = 9;	//每一页的名片数量
	public GameObject _roomCardBoxPrefab;	//房间名片Prefab
	
	/// <summary>
	/// Above zero, rooms are shuffled and at most this many slots are shown. At zero or below,
	/// Photon's order is kept and every eligible room is shown.
	/// </summary>
	private int _randomRoomCount = 0;	//随机房间的数量
	
	private bool _isLocked = false;	//是否处于锁定状态
	/// <summary>
	/// 也许还有获取是否处于锁定状态之外的处理行为(不仅仅返回一个值)
	/// </summary>
	public bool IsLocked
	{
		get{ return _isLocked;}
		set{ _isLocked = value;}
	}
	
	/// <summary>
	/// Seconds between refreshes; at zero or below, the coroutine refreshes once and stops.
	/// </summary>
	private float _refreshTimeInterval;	//更新列表的时间间隔
	
	private UIPageScrollList _roomlist;
	private IList<RoomInfo> _roomsInfo;

	public IList<RoomInfo> RoomsInfo
	{
		get{ return _roomsInfo;}
	}

	/// <summary>
	/// Hidden card instance. UpdateRoomCard reads the Photon list only while this exists, which is
	/// between StartUpdateRoomList and StopUpdateRoomList.
	/// </summary>
	private GameObject _roomCardBox;
	
	private void Awake()
	{
		_roomlist = this.gameObject.GetComponent<UIPageScrollList>();
		_roomsInfo = new List<RoomInfo>();
		_refreshTimeInterval = GameManager.Instance.LateGameConst.LOBBY_REFEASH_INTERVAL;
		_randomRoomCount = GameManager.Instance.LateGameConst.GET_RANDOM_ROOMS_COUNT;
	}
	
	private void OnDestroy()
	{
		if(_roomCardBox)
		{
			GameManager.Instance.DestoryObject( _roomCardBox );
			_roomCardBox = null;
		}
		_roomsInfo.Clear();
		// The scroll list's fill and free callbacks are detached here, so the list holds no
		// delegates to this component after it is destroyed.
		_roomlist.EventFillData = null;
		_roomlist.EventFreeData = null;
		_roomlist.ClearList(true);
		_roomsInfo = null;
		// This call only stops the coroutine and clears the list again; it does not use
		// _roomsInfo, which is already null at this point.
		StopUpdateRoomList();
	}
	/// <summary>
	/// 启动更新房间列表的携程
	/// </summary>
	public void StartUpdateRoomList()
	{
		//防止之前已经创建过SLIST，这样导致再创建一个SLIST
		if(_roomCardBox != null)
		{
			Destroy(_roomCardBox);
		}
		_roomlist.ClearList(true);
		// Init runs with the current item count and the card prefab, and then the fill and free
		// callbacks are hooked.
		CreateRoomList();
		//一个多余的控制出现在房间内的名片
		_roomCardBox = Instantiate(_roomCardBoxPrefab) as GameObject;
		_roomCardBox.SetActive(false);
		//先调用停止以便初始化，保证不出现同一携程同时开启两次
		StopCoroutine("UpdateRoomCardList");
		// The coroutine is started by name so the StopCoroutine(string) calls here and in
		// StopUpdateRoomList can stop it; Unity stops a coroutine by name only if it was started
		// by name.
		StartCoroutine("UpdateRoomCardList");
	}
	/// <summary>
	/// 停止更新房间列表的携程
	/// </summary>
	public void StopUpdateRoomList()
	{
		StopCoroutine("UpdateRoomCardList");
		_roomlist.ClearList(true);
		if(_roomCardBox)
		{
			GameManager.Instance.DestoryObject( _roomCardBox );
			_roomCardBox = null;
		}
		_roomlist.ClearList(true);
	}
	/// <summary>
	/// 仅仅更新一次列表
	/// </summary>
	/// <returns></returns>
	IEnumerator UpdateRoomCardListOnce()
	{
		UpdateRoomCard();
		yield break;
	}
	/// <summary>
	/// 更新房间列表的携程
	/// </summary>
	/// <returns></returns>
	IEnumerator UpdateRoomCardList()
	{
		while(true)
		{
			// The first refresh waits one frame after the coroutine starts.
			yield return null;
			UpdateRoomCard();
			if(_refreshTimeInterval <= 0)
			{
				yield break;
			}
			else
				yield return new WaitForSeconds(_refreshTimeInterval);
		}
	}

	/// <summary>
	/// Resolves the room's LevelID property to level data and checks that both its tower and its
	/// level are unlocked in the player profile, the same check SetupRoomCard makes.
	/// </summary>
	private bool IsLevelUnlocked( RoomInfo roomInfo )
	{
		string key = NetworkManager.RoomCustomPropertiesType.LevelID.ToString();
		
		string levelName = roomInfo.customProperties[key].ToString();
		
		LevelData levelData = null;
		
		if(!GameManager.Instance.ResolveLevelData(levelName, out levelData))
		{
			return false;
		}
		
		bool towerIsUnLocked = GameManager.Instance.PlayerProfile.IsTowerUnLocked(levelData._towerId);
		bool levelIsUnLocked = GameManager.Instance.PlayerProfile.IsLevelUnLocked(levelData._levelId);
		
		if(!towerIsUnLocked || !levelIsUnLocked)
		{
			return false;
		}
		
		return true;
	}

	public void UpdateRoomCard()
	{
		// The filtered list is rebuilt from scratch on each call. With no card instance it stays
		// empty, and the scroll list is cleared below.
		_roomsInfo.Clear();
		//房间名片重置
		if(_roomCardBox != null)
		{		
			//安照关卡解锁进度返回房间信息列表
			RoomInfo[] roomList = PhotonNetwork.GetRoomList();
			
			//对列表进行乱序处理
			if(_randomRoomCount > 0)
			{
				
			
				//对列表进行重排
				foreach(RoomInfo item in roomList.AsRandom())
				{
					// A room is kept only if its level is unlocked and playerCount < maxPlayers,
					// so a room at 3/4 is kept and one at 4/4 is dropped.
					if(IsLevelUnlocked(item) && (item.playerCount < item.maxPlayers))
					{
						_roomsInfo.Add(item);
					}
					else

					{
						continue;
					}
					
				}
				
			}
			else
			{
				foreach( RoomInfo item in roomList)
				{

					if(IsLevelUnlocked(item) && (item.playerCount < item.maxPlayers))
					{
						_roomsInfo.Add(item);
					}
					else
					{
						continue;
					}
					
				}	
				
			}
			
		}
		
		//更新数据
		if(_roomsInfo.Count > 0)
		{
			//标注:两者的处理的方式会有一点不一样
			if( _roomsInfo.Count != _roomlist.Count )	//如果不同，那么重新启动列表，根据数据条数
			{
				// Example with a cap of 9: 12 eligible rooms give 9 slots, while 5 rooms give 5.
				int targetCountNum = 0;
				if(_randomRoomCount > 0)
				{
					targetCountNum =  _roomsInfo.Count < _randomRoomCount 
						? _roomsInfo.Count : _randomRoomCount;
				}
				else

				{
					targetCountNum = _roomsInfo.Count;
				}

				_roomlist.ResetListCount(targetCountNum);
				
			}
			// Runs even when the count is unchanged, so existing cards are refilled from the new
			// order of _roomsInfo.
			_roomlist.RefreshListItems();
		}
		else
		{
			_roomlist.ClearList(true);
		}
		
		//如果房间数量为零，那么就显示信息
		if(_roomsInfo.Count <= 0)
		{
			LobbyController.Instance._message.Text = LanguageTextManager.GetString("IDS_MASSAGE_NO_ROOM_LIST");
		}
		else
		{
			LobbyController.Instance._message.Text = string.Empty;
		}	
		
	}
	/// <summary>
	/// 网络控制器收到信息后请求更新列表一次，该事件由外部控制器触发
	/// </summary>
	void OnReceivedRoomListUpdate()
	{
		// Runs a single refresh in a separate coroutine that isn't started by name, so
		// StopCoroutine("UpdateRoomCardList") does not reach it.
		StartCoroutine(UpdateRoomCardListOnce());
	}
	/// <summary>
	/// 接收到房间列表后的事件
	/// </summary>
	void OnReceivedRoomList()
	{
		StartCoroutine(UpdateRoomCardListOnce());
	}
	/// <summary>
	/// 创建名片列表
	/// </summary>
	private void CreateRoomList()
	{
		_roomlist.Init(_roomsInfo.Count, _roomCardBoxPrefab);
		_roomlist.EventFillData = FillCardData;
		_roomlist.EventFreeData = FreeCardData;
	}
	/// <summary>
	/// 填充名片数据
	/// </summary>
	/// <param name="itemObject"></param>
	/// <param name="itemIndex"></param>
	private void FillCardData(IUIListObject itemObject, int itemIndex)
	{
		// Cards are filled only for indices inside _roomsInfo, and the card's bool result is not
		// used here.
		RoomCardBoxController roomCardCtr = itemObject.gameObject.GetComponent<RoomCardBoxController>();
		if(roomCardCtr != null)
		{
			//这里可以再做一些判断，如果判断该名片不可用，那么不继续操作
			if(_roomsInfo.Count > 0 && itemIndex < _roomsInfo.Count)
				roomCardCtr.SetupRoomCard(_roomsInfo[itemIndex]);
		}
	}
	//无数据需要释放
	private void FreeCardData(IUIListObject itemObject, int itemIndex)
	{

	}

	//同于数据随机化(简易的)
	void swap(ref int[] arr, int i, int j) { 
		// Exchanges the two entries in place.
		int temp = arr[i] ; 
		arr[i] = arr[j] ; 
		arr[j] = temp ; 
    } 

	void shuffle (ref int[] arr , int len) { 
		for( int i = 0 ; i < len ; ++i ) { 
				swap(ref arr, i, UnityEngine.Random.Range(i, len - 1)) ; 
		} 
	} 
}
