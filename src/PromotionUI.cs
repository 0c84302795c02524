using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// What a screen shows of one promotion. While it runs the flags and texts are shown, the price
/// text holds the discounted price and the off text the discount; otherwise they are hidden and
/// the price is the full one. PromotionData calls onAttch and onChange.
/// </summary>
public class PromotionUI
{
	public string _addtionStr = string.Empty;

	public SpriteText _offText;

	int _price;

	float _ratio;

	bool _isOn;

	SpriteText _priceText;

	List<SpriteBase> _flags = new List<SpriteBase>();

	List<SpriteText> _texts = new List<SpriteText>();

	public PromotionUI() : this(0, 0f, false, null)
	{
	}

	public PromotionUI(int price, float ratio, bool isOn, SpriteText priceText)
	{
		_price = price;
		_ratio = ratio;
		_isOn = isOn;
		_priceText = priceText;
	}

	public void addFlag(SpriteBase flag)
	{
		_flags.Add(flag);
		flag.Hide(!_isOn);
	}

	public void addText(SpriteText text)
	{
		_texts.Add(text);
		text.Hide(!_isOn);
	}

	public void onAttch(int timer, float ratio)
	{
		_ratio = ratio;
		onChange(timer);
	}

	/// <summary>
	/// A timer of zero or more means the promotion runs.
	/// </summary>
	public void onChange(int timer)
	{
		_isOn = timer >= 0;
		foreach (SpriteBase flag in _flags)
		{
			flag.Hide(!_isOn);
		}
		foreach (SpriteText text in _texts)
		{
			text.Hide(!_isOn);
		}
		if (_offText != null)
		{
			_offText.Hide(!_isOn);
			_offText.Text = "-" + (int)((1f - _ratio) * 100 + 0.1f) + "%";
		}
		if (_priceText != null)
		{
			int price = _price;
			if (_isOn)
			{
				// As PromotionData.scaleInt: truncated, and never below 1.
				price = Mathf.Max(1, (int)(_price * _ratio));
			}
			_priceText.Text = _addtionStr + price;
		}
	}
}
