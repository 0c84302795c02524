using System;

/// <summary>
/// Prices in numbered slots under one promotion (the mystery box's, unless set otherwise): a slot
/// gives its price after the promotion while it runs, and shows it in its price text.
/// </summary>
[Serializable]
public class Promotion
{
	public string _promotionId = PromotionManager.MBOX;

	public SpriteText[] _priceTexts = new SpriteText[0];

	int[] _original = new int[2];

	public void setOriginalInt(int value, int slot)
	{
		if (slot >= _original.Length)
		{
			Array.Resize(ref _original, slot + 1);
		}
		_original[slot] = value;
		if (slot < _priceTexts.Length && _priceTexts[slot] != null)
		{
			_priceTexts[slot].Text = getCurrentInt(slot).ToString();
		}
	}

	public int getCurrentInt(int slot)
	{
		PromotionData data = PromotionManager.Instance.getPromotionData(_promotionId);
		return data.isInTime() ? data.scaleInt(_original[slot]) : _original[slot];
	}
}
