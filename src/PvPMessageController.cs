/*
 * Singleton panel for PvP between-round messages that tracks whether it is shown. Either the PvP
 * timer running out or _nextTime counting down to zero through onSubTime hides the panel and asks
 * the combat controller for the next round.
 */
using UnityEngine;

public class PvPMessageController : MonoBehaviour , CountDownCallBack{

	public SpriteText _roundText;

	public SpriteText _nextText;
	
	public SpriteText _resultText;
	
	public UIPanel _panel;
	
	static PvPMessageController _instance;
	
	bool _isShow = false;
	
	public static PvPMessageController Instance {
		get{
			return _instance;
		}
	}
	
	void Awake()
	{
		// Instance is set here and cleared in OnDestroy, with no scene search, so it is null
		// before Awake and after destruction.
		_instance = this;
	}
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public bool isShow()
	{
		return _isShow;
	}
	
	int _nextTime;
	void setNextText()
	{
        _nextText.Text = string.Format(LanguageTextManager.GetString("next round: {0:D}"), _nextTime);
	}
	void OnDestroy()
	{
		_instance = null;
	}
	
	public void show(int round ,int result)
	{
		_isShow = true;
	}
	public void onCountDownTimeUp( TimerController  sender,  int passTime)
	{
		if(sender == PvPManager.Instance.timerPVP)
		{
			hide();
			nextRound();
		}
	}
	
	public void onSubTime()
	{	
		_nextTime--;
		setNextText();
		
		if( _nextTime <= 0 )
		{
			hide();
			nextRound();
		}
	}
	
	public void hide()
	{	
		_isShow = false;
		_panel.Dismiss();
	}
	
	public void nextRound()
	{
		CombatController.Instance.onNextRound();
	}
	
}
