using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A list that shows a page of rows over many more items: the rows are made once from a prefab
/// and, as the list scrolls, filled again with the items now in view (EventFreeData for the item
/// a row leaves, EventFillData for the one it shows). A swipe over it turns a page.
/// </summary>
public class UIPageScrollList : MonoBehaviour
{
	public int _visibleCount = 5;

	public UISlider slider;

	public bool _isAutoScrollOffset;

	public Action<IUIListObject, int> EventFillData;

	public Action<IUIListObject, int> EventFreeData;

	public Action EventPlaySound;

	List<IUIListObject> _rows = new List<IUIListObject>();

	GameObject _prefab;

	int _itemCount;

	int _top;

	/// <summary>Set by a caller that has scrolled the list back to its head; cleared once the rows stand
	/// there, on the list's next frame, when the caller fills them again.</summary>
	bool _isReachHead;

	bool _isUseSound = true;

	Vector2 _swipeStart;

	/// <summary>The rows in use: a page, or fewer when there are fewer items.</summary>
	public int Count
	{
		get { return Mathf.Min(_rows.Count, _itemCount); }
	}

	public bool IsReachHead
	{
		get { return _isReachHead; }
		set { _isReachHead = value; }
	}

	public bool IsUseSound
	{
		get { return _isUseSound; }
		set { _isUseSound = value; }
	}

	public IUIListObject GetItem(int index)
	{
		return _rows[index];
	}

	/// <summary>
	/// Makes a page of rows from the prefab for itemCount items.
	/// </summary>
	public void Init(int itemCount, GameObject prefab)
	{
		ClearList(true);
		_prefab = prefab;
		for (int i = 0; i < _visibleCount; i++)
		{
			GameObject row = (GameObject)Instantiate(prefab);
			row.name = prefab.name + i;
			row.transform.parent = transform;
			IUIListObject item = row.GetComponent<IUIListObject>();
			_rows.Add(item != null ? item : row.AddComponent<UIListItem>());
		}
		_itemCount = itemCount;
		_top = 0;
		ShowRows();
	}

	/// <summary>
	/// After ClearList(true) the rows are made again from the Init prefab.
	/// </summary>
	public void ResetListCount(int itemCount)
	{
		if (_rows.Count == 0 && _prefab != null)
		{
			Init(itemCount, _prefab);
			return;
		}
		_itemCount = itemCount;
		_top = Mathf.Clamp(_top, 0, Mathf.Max(0, itemCount - _visibleCount));
		RefreshListItems();
	}

	/// <summary>
	/// Frees and fills each row again with the item it shows.
	/// </summary>
	public void RefreshListItems()
	{
		for (int i = 0; i < _rows.Count; i++)
		{
			if (_top + i < _itemCount && EventFreeData != null)
			{
				EventFreeData(_rows[i], _top + i);
			}
		}
		ShowRows();
	}

	void ShowRows()
	{
		for (int i = 0; i < _rows.Count; i++)
		{
			bool shown = _top + i < _itemCount;
			_rows[i].gameObject.SetActive(shown);
			if (shown && EventFillData != null)
			{
				EventFillData(_rows[i], _top + i);
			}
		}
	}

	void Update()
	{
		if (_isReachHead && _top == 0)
		{
			_isReachHead = false;
		}
		// A steep swipe turns a page: upward to the items after, downward to those before. While
		// the list's touch area is off (the screens' tutorial locks it) it stays where it is.
		if (Input.touchCount == 1 && collider.enabled)
		{
			Touch touch = Input.GetTouch(0);
			if (touch.phase == TouchPhase.Began)
			{
				_swipeStart = touch.position;
			}
			else if (touch.phase == TouchPhase.Ended && Mathf.Abs(touch.position.y - _swipeStart.y) > Mathf.Abs(touch.position.x - _swipeStart.x))
			{
				ScrollToItemIndex(_top + (touch.position.y > _swipeStart.y ? _visibleCount : -_visibleCount), 0f);
			}
		}
	}

	/// <summary>
	/// Scrolls so that the item is the first row, one item at a time over the given seconds.
	/// </summary>
	public void ScrollToItemIndex(int index, float time)
	{
		StopCoroutine("Scroll");
		int target = Mathf.Clamp(index, 0, Mathf.Max(0, _itemCount - _visibleCount));
		if (time <= 0f || target == _top)
		{
			MoveTo(target);
			return;
		}
		StartCoroutine(Scroll(target, time));
	}

	IEnumerator Scroll(int target, float time)
	{
		float step = time / Mathf.Abs(target - _top);
		while (_top != target)
		{
			yield return new WaitForSeconds(step);
			MoveTo(_top + (target > _top ? 1 : -1));
			if (_isUseSound && EventPlaySound != null)
			{
				EventPlaySound();
			}
		}
	}

	void MoveTo(int top)
	{
		for (int i = 0; i < _rows.Count; i++)
		{
			if (_top + i < _itemCount && EventFreeData != null)
			{
				EventFreeData(_rows[i], _top + i);
			}
		}
		_top = top;
		ShowRows();
	}

	public void ClearList(bool destroy)
	{
		foreach (IUIListObject row in _rows)
		{
			if (destroy)
			{
				Destroy(row.gameObject);
			}
		}
		_rows.Clear();
		_itemCount = 0;
		_top = 0;
	}
}
