/*
 * Drives promotion timing, price scaling and controller navigation through live objects:
 * PromotionData is checked alone, the manager's countdown updates an attached PromotionUI, and
 * HandControl walks and clicks a wired grid of ButtonLinks.
 */
using System;
using UnityEngine;
using Xunit;

/// <summary>Promotions and controller navigation (job 29), through the objects the program creates.</summary>
public class UiTests
{
	/// <summary>
	/// The button names Confirm by string, so Calls counts how often a press reaches this receiver.
	/// </summary>
	public class Receiver : MonoBehaviour
	{
		public int Calls;

		void Confirm()
		{
			Calls++;
		}
	}

	static Receiver NewReceiver()
	{
		return new GameObject("receiver").AddComponent<Receiver>();
	}

	[Fact]
	public void APromotionIsInTimeBetweenItsStartAndEndAndScalesPricesDownToAtLeastOne()
	{
		// Both bounds lie in 2013, in the past, so the countdown reports -1.
		PromotionData ended = new PromotionData { _start = "2013,1,1,0,0,0", _end = "2013,2,1,0,0,0", _ratio = 0.2f };
		ended.init();
		Assert.Equal(-1, ended.getCountDownSeconds());
		Assert.False(ended.isInTime());

		PromotionData later = new PromotionData { _start = (DateTime.UtcNow.Year + 1) + ",1,1,0,0,0", _end = "0", _ratio = 0.2f };
		later.init();
		Assert.True(later.getCountDownSeconds() < 0);
		Assert.False(later.isInTime());
		Assert.True(later.shouldSub());

		PromotionData now = new PromotionData { _start = "0", _end = (DateTime.UtcNow.Year + 1) + ",1,1,0,0,0", _ratio = 0.2f };
		now.init();
		Assert.True(now.getCountDownSeconds() > 0);
		Assert.True(now.isInTime());
		// With ratio 0.2, 3 gives 0.6, which is raised to the floor of 1, and 10 gives exactly 2.
		Assert.Equal(1, now.scaleInt(3));
		Assert.Equal(2, now.scaleInt(10));
	}

	[Fact]
	public void TheManagersCountdownReachesAnAttachedPromotionUiAndEndsItsSale()
	{
		GameRun.Boot();
		PromotionData buff = PromotionManager.Instance.getPromotionData(PromotionManager.BUFF_POITION);
		SpriteText price = new GameObject("price").AddComponent<SpriteText>();
		PackedSprite flag = new GameObject("flag").AddComponent<PackedSprite>();
		PromotionUI ui = new PromotionUI(5, 0f, false, price);
		ui._addtionStr = "# ";
		ui.addFlag(flag);

		// A 2-second timer followed by a 3.5-second wait ensures the sale has expired. Until then
		// the UI shows the base price of 5 scaled down to 4.
		buff.Timer = 2;
		buff.addUI(ui);
		Assert.Equal("# 4", price.Text);
		Assert.False(flag.IsHidden());

		Engine.Wait(3.5f);
		Assert.False(buff.isInTime());
		Assert.Equal("# 5", price.Text);
		Assert.True(flag.IsHidden());
	}

	[Fact]
	public void HandControlMovesOnlyOntoShownEnabledNeighboursAndPressesTheHighlightedButton()
	{
		GameRun.Boot();
		Receiver receiver = NewReceiver();
		ButtonLink[] links = new ButtonLink[3];
		for (int i = 0; i < links.Length; i++)
		{
			links[i] = new GameObject("link" + i).AddComponent<ButtonLink>();
			links[i]._button = links[i].gameObject.AddComponent<UIButton>();
		}
		links[0]._right = links[1];
		links[1]._left = links[0];
		links[1]._down = links[2];
		links[1]._button.scriptWithMethodToInvoke = receiver;
		links[1]._button.methodToInvoke = "Confirm";
		links[2]._button.controlIsEnabled = false;

		HandControl hand = new GameObject("hand").AddComponent<HandControl>();
		hand.setDefaultButton(links[0]);
		// Link 0 has only a right neighbour, so this move leaves the selection in place.
		hand.onMoveH(true);
		Assert.Same(links[0], hand.SelectedButton);
		hand.onMoveH(false);
		// Link 1's down neighbour has a disabled button, so the selection stays on link 1.
		hand.onMoveV(false);
		Assert.Same(links[1], hand.SelectedButton);
		Assert.Equal(UIButton.CONTROL_STATE.OVER, links[1]._button.controlState);
		Assert.Equal(UIButton.CONTROL_STATE.NORMAL, links[0]._button.controlState);

		hand.onClick();
		// The count is checked only after a frame step, by which point the test expects the named
		// method to have run.
		Engine.Frame();
		Assert.Equal(1, receiver.Calls);
	}
}
