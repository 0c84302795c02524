/*
 * Builds a JSON push-notification registration payload. GenPushData fills every field from build
 * settings, device data and system language, then toJsonString puts them in a Hashtable and
 * encodes it with MiniJSON, so fields are only meaningful after GenPushData runs.
 */
using System;
using System.Collections;

class PushData {
	
	private string app_id;
	
	private string Mac_id;
	
	private string token;
	
	private string game;
	
	private string[] tags;
	
	private long time;
	
	public PushData(){
	}
	public string GenPushData(){
		// Stage builds get the "sandbox:" prefix; all other builds get "production:".
		if(AppManager._isStageBuild)
		{
			app_id = "sandbox:"+EW_CONST.PRODUCT_ID;
		}
		else
		{
			app_id = "production:"+EW_CONST.PRODUCT_ID;
		}
		Mac_id = GetUserInfo.GetMacaddress();
		token = PushNotifications.GetInstance().GetDeviceToken();
		game = EW_CONST.PRODUCT_ID;
		tags = new string[]{LanguageTextManager.CurSystemLang};
		DateTime dateStart = new DateTime(1970,1,1,0,0,0);
		// Whole seconds since the Unix epoch, truncated by integer division: 25,000,000 ticks
		// gives 2.
		time = (DateTime.UtcNow - dateStart).Ticks/TimeSpan.TicksPerSecond;
		return toJsonString();
	}
	private string toJsonString()
	{
		Hashtable hashTable = new Hashtable();
		hashTable.Add("app_id",app_id);
		hashTable.Add("mac_id",Mac_id);
		hashTable.Add("token",token);
		hashTable.Add("game",game);
		ArrayList list = new ArrayList();
		foreach(string str in tags)
		{
			list.Add(str);
		}
		hashTable.Add("tags",list);
		hashTable.Add("time",time);
		return MiniJSON.jsonEncode(hashTable);
	}
}
