// A plain stand-in for the game's PvP ranking server: the methods HttpManager sends, over HTTP on 127.0.0.1, in the body
// encoding of the game's own HttpMeta/HttpManager (reused from the Game assembly), from state kept in memory.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using UnityEngine;

/// <summary>
/// Players are kept by gc_id (the sign-in id), each device (mac_id) bound to one. A request is the form field "data":
/// HttpMeta's encoding of the method and its params; the reply is the same encoding of a table that names the method.
/// Clocks (UTC, from Clock): a day ends at midnight; a tournament lasts a week from Monday 00:00 and closes for its
/// last hour, when its standings become last week's ranking and the ranks in the reward brackets (PvPDataList, amounts
/// from the store's rank packs) get a pending award, handed over with the next get_info or bind_mac. Scores start again
/// with the next tournament. Energy (PvPDataList._maxPower) comes back one point each _powerRecoverTime seconds.
/// </summary>
public class PvpServer : IDisposable
{
	/// <summary>A player as the server keeps it.</summary>
	public class Player
	{
		public string GcId, Mac, Uid;
		public int Win, Lose, Draw, Score, Power;
		public DateTime PowerSince;
		public DateTime ReceivedDay = DateTime.MinValue;
		public string BattleToken, BattleSeason, PowerToken;
		public Hashtable Award;
		internal int Seen;
	}

	/// <summary>The item the first of a tournament gets beside its rank pack (an item and a store entry of that id).</summary>
	public const string TopRewardItem = "weapon_sword_03";

	/// <summary>The daily score a player can receive once a day.</summary>
	public const int DailyScore = 50;

	static readonly DateTime Epoch = new DateTime(2024, 1, 1, 0, 0, 0, DateTimeKind.Utc);
	static readonly TimeSpan SeasonLength = TimeSpan.FromDays(7);
	static readonly TimeSpan CloseLength = TimeSpan.FromHours(1);

	readonly int _port;
	readonly object _lock = new object();
	readonly Dictionary<string, Player> _players = new Dictionary<string, Player>();
	readonly Dictionary<string, string> _macs = new Dictionary<string, string>();
	readonly Dictionary<char, char> _encodeMap;
	readonly PvPDataList _data;
	readonly StoreDataList _store;
	HttpListener _listener;
	ArrayList _lastRank = new ArrayList();
	long _season = long.MinValue;
	bool _finalized;
	int _seen;

	/// <summary>The server's time; a test may move it.</summary>
	public Func<DateTime> Clock = () => DateTime.UtcNow;

	public PvpServer(int port)
	{
		_port = port;
		// HttpManager builds its character tables in Awake; a program without one (the server's own) makes one.
		if (HttpManager._encodeMap == null)
		{
			new GameObject("HttpManager").AddComponent<HttpManager>();
		}
		_encodeMap = new Dictionary<char, char>(HttpManager._encodeMap);
		_data = Resources.Load<PvPDataList>("PvPDataList");
		_store = Resources.Load<StoreDataList>("StoreDataList");
	}

	/// <summary>Listens on 127.0.0.1 and answers one request at a time on a thread of its own.</summary>
	public void Start()
	{
		_listener = new HttpListener();
		_listener.Prefixes.Add("http://127.0.0.1:" + _port + "/");
		_listener.Start();
		new Thread(Serve) { IsBackground = true, Name = "PvP server" }.Start();
	}

	public void Dispose()
	{
		if (_listener != null)
		{
			_listener.Close();
		}
	}

	/// <summary>The player of that sign-in id, or null.</summary>
	public Player Find(string gcId)
	{
		lock (_lock)
		{
			Player p;
			return _players.TryGetValue(gcId, out p) ? p : null;
		}
	}

	void Serve()
	{
		while (true)
		{
			HttpListenerContext context;
			try
			{
				context = _listener.GetContext();
			}
			catch (Exception)
			{
				return;
			}
			try
			{
				try
				{
					string body;
					using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
					{
						body = reader.ReadToEnd();
					}
					string reply;
					lock (_lock)
					{
						reply = Answer(FormField(body, "data"));
					}
					byte[] bytes = Encoding.UTF8.GetBytes(reply);
					context.Response.ContentType = "text/plain";
					context.Response.OutputStream.Write(bytes, 0, bytes.Length);
				}
				catch (Exception e) when (!Gone(e))
				{
					Console.WriteLine("PvP server: " + e.Message);
					context.Response.StatusCode = 500;
				}
				context.Response.Close();
			}
			catch (Exception e) when (Gone(e))
			{
				// The caller went away, or the server was stopped, while it was answered: that request alone ends.
				context.Response.Abort();
			}
		}
	}

	/// <summary>Whether the failure is the connection's: its caller gone, or the server stopped.</summary>
	static bool Gone(Exception e)
	{
		return e is HttpListenerException || e is IOException || e is ObjectDisposedException;
	}

	static string FormField(string body, string name)
	{
		foreach (string pair in body.Split('&'))
		{
			int eq = pair.IndexOf('=');
			if (eq > 0 && WebUtility.UrlDecode(pair.Substring(0, eq)) == name)
			{
				return WebUtility.UrlDecode(pair.Substring(eq + 1));
			}
		}
		return string.Empty;
	}

	/// <summary>The encoded reply to an encoded request, as HttpMeta.encode writes it (JSON, Base64, the character table).</summary>
	string Answer(string data)
	{
		HttpMeta request = new HttpMeta(data, true);
		Hashtable reply = new Hashtable();
		reply["method"] = request.OP ?? string.Empty;
		if (!request.isError())
		{
			Handle(request, reply, Clock());
		}
		string text = Utils.EncodeBase64("utf-8", MiniJSON.jsonEncode(reply));
		StringBuilder encoded = new StringBuilder(text.Length);
		foreach (char c in text)
		{
			char to;
			encoded.Append(_encodeMap.TryGetValue(c, out to) ? to : c);
		}
		return encoded.ToString();
	}

	static string Param(HttpMeta request, string key)
	{
		return request.hasKey(key) ? request.getString(key) : string.Empty;
	}

	static int IntParam(HttpMeta request, string key)
	{
		int n;
		return int.TryParse(Param(request, key), out n) ? n : 0;
	}

	void Handle(HttpMeta request, Hashtable reply, DateTime now)
	{
		Tick(now);
		string gcId = Param(request, "gc_id");
		string mac = Param(request, "mac_id");
		Player p = ByGcId(gcId) ?? ByMac(mac);
		switch (request.OP)
		{
			case "get_info":
				p = ByMac(mac);
				if (p == null)
				{
					reply["bind"] = 0;
				}
				else
				{
					Info(p, reply, now);
				}
				break;
			case "bind_mac":
				p = ByGcId(gcId);
				if (p != null && p.Mac != null && p.Mac != mac)
				{
					reply["bind"] = 1;
					break;
				}
				if (gcId == string.Empty)
				{
					reply["rc"] = "0";
					break;
				}
				if (p == null)
				{
					p = NewPlayer(gcId, now);
				}
				p.Mac = mac;
				_macs[mac] = gcId;
				Info(p, reply, now);
				break;
			case "unbind":
				if (p != null && p.GcId == gcId && p.Mac == mac)
				{
					_macs.Remove(mac);
					p.Mac = null;
					reply["rc"] = "1";
				}
				else
				{
					reply["rc"] = "0";
				}
				break;
			case "get_token":
				if (p == null)
				{
					break;
				}
				Recover(p, now);
				if (Param(request, "power") == "1")
				{
					p.PowerToken = NewToken();
					reply["hash_key"] = p.PowerToken;
					reply["power"] = "1";
				}
				else
				{
					// A battle starts: its token, and the score it would lose taken now (settle sends the rest),
					// counted only while the tournament is open.
					p.BattleToken = NewToken();
					p.BattleSeason = IsOpen(now) ? _season.ToString() : string.Empty;
					if (p.BattleSeason != string.Empty)
					{
						p.Score += IntParam(request, "scores");
					}
					reply["hash_key"] = p.BattleToken;
					reply["power"] = "0";
					reply["energy"] = p.Power;
					reply["t"] = p.BattleSeason;
				}
				break;
			case "settle":
				if (p == null || p.BattleToken == null || Param(request, "token") != p.BattleToken)
				{
					reply["rc"] = "0";
					break;
				}
				p.BattleToken = null;
				switch (IntParam(request, "result"))
				{
					case (int)PvPManager.Result.E_WIN:
						p.Win++;
						break;
					case (int)PvPManager.Result.E_DRAW:
						p.Draw++;
						break;
					default:
						p.Lose++;
						break;
				}
				if (IsOpen(now) && Param(request, "t") == _season.ToString() && p.BattleSeason == _season.ToString())
				{
					p.Score += IntParam(request, "scores");
				}
				p.Score = Math.Max(0, p.Score);
				Recover(p, now);
				p.Power = Math.Max(0, p.Power - 1);
				reply["rc"] = "2";
				reply["power"] = p.Power;
				reply["scores"] = p.Score;
				break;
			case "add_power":
				if (p == null || p.PowerToken == null || Param(request, "token") != p.PowerToken)
				{
					reply["rc"] = "0";
					break;
				}
				p.PowerToken = null;
				p.Power = _data._maxPower;
				p.PowerSince = now;
				reply["rc"] = "1";
				break;
			case "get_power_info":
				if (p == null)
				{
					reply["rc"] = "0";
					break;
				}
				Recover(p, now);
				reply["rc"] = "1";
				reply["power"] = p.Power;
				// PvPManager.onRecGetEnergyInfo reads the energy's recovery time under this name.
				reply["remain_receive_time"] = RecoverLeft(p, now);
				reply["pvp_remain_time"] = SeasonLeft(now);
				break;
			case "receive_scores":
				if (p == null || !IsOpen(now))
				{
					reply["rc"] = "3";
				}
				else if (p.ReceivedDay == now.Date)
				{
					reply["rc"] = "2";
					reply["remain_receive_time"] = DayLeft(now);
				}
				else
				{
					p.ReceivedDay = now.Date;
					p.Score += DailyScore;
					reply["rc"] = "1";
				}
				break;
			case "verify_battle_times":
				if (p != null && IntParam(request, "times") <= p.Win + p.Lose + p.Draw)
				{
					reply["rc"] = "1";
					reply["win"] = p.Win;
					reply["lose"] = p.Lose;
					reply["draw"] = p.Draw;
				}
				else
				{
					reply["rc"] = "0";
				}
				break;
			case "rank":
				// A closed tournament answers without "rank": the game tells it has ended.
				if (!IsOpen(now))
				{
					break;
				}
				List<Player> standings = Standings();
				int num = Math.Max(1, IntParam(request, "num"));
				reply["rank"] = RankList(standings.Take(num));
				reply["last_rank"] = _lastRank;
				Hashtable own = new Hashtable();
				own["scores"] = p == null ? 0 : p.Score;
				own["rank"] = p == null ? -1 : standings.IndexOf(p);
				reply["own"] = own;
				int awardRank = (int)_data._rewardData[_data._rewardData.Length - 1]._rankHight;
				Hashtable award = new Hashtable();
				award["max_award"] = AwardOf(1)[0];
				award["min_award"] = AwardOf(awardRank)[0];
				award["equipment_id"] = TopRewardItem;
				award["award_rank"] = awardRank;
				reply["award"] = award;
				reply["total_user"] = standings.Count;
				break;
			case "get_pvp_time":
				reply["pvp_remain_time"] = SeasonLeft(now);
				reply["next_cycle_remain_time"] = Seconds(SeasonStart(now) + SeasonLength - now);
				break;
			case "clear":
				_players.Clear();
				_macs.Clear();
				_lastRank = new ArrayList();
				reply["rc"] = "1";
				break;
		}
	}

	/// <summary>What get_info and bind_mac tell of a player; a pending award goes with it once.</summary>
	void Info(Player p, Hashtable reply, DateTime now)
	{
		Recover(p, now);
		reply["win"] = p.Win;
		reply["lose"] = p.Lose;
		reply["draw"] = p.Draw;
		reply["scores"] = p.Score;
		reply["rank"] = Standings().IndexOf(p);
		reply["power"] = p.Power;
		reply["uid"] = p.Uid;
		reply["gc_id"] = p.GcId;
		reply["award"] = p.Award ?? new Hashtable();
		p.Award = null;
		reply["today_remain_time"] = DayLeft(now);
		reply["daily_time"] = (int)(now.Date.AddDays(1) - DateTime.UnixEpoch).TotalSeconds;
		reply["pvp_remain_time"] = SeasonLeft(now);
		reply["remain_recover_time"] = RecoverLeft(p, now);
		if (p.ReceivedDay == now.Date)
		{
			reply["remain_receive_time"] = DayLeft(now);
		}
	}

	Player NewPlayer(string gcId, DateTime now)
	{
		Player p = new Player();
		p.GcId = gcId;
		p.Uid = (100001 + _players.Count).ToString();
		p.Power = _data._maxPower;
		p.PowerSince = now;
		p.Seen = _seen++;
		_players[gcId] = p;
		return p;
	}

	Player ByGcId(string gcId)
	{
		Player p;
		return gcId != null && _players.TryGetValue(gcId, out p) ? p : null;
	}

	Player ByMac(string mac)
	{
		string gcId;
		return mac != null && _macs.TryGetValue(mac, out gcId) ? ByGcId(gcId) : null;
	}

	static string NewToken()
	{
		return Guid.NewGuid().ToString("N");
	}

	/// <summary>Highest score first; on a tie, who came first.</summary>
	List<Player> Standings()
	{
		return _players.Values.OrderByDescending(p => p.Score).ThenBy(p => p.Seen).ToList();
	}

	static ArrayList RankList(IEnumerable<Player> players)
	{
		ArrayList list = new ArrayList();
		foreach (Player p in players)
		{
			list.Add(new ArrayList { p.GcId, p.Score });
		}
		return list;
	}

	// ---- energy ----

	void Recover(Player p, DateTime now)
	{
		int period = _data._powerRecoverTime;
		if (p.Power >= _data._maxPower)
		{
			p.PowerSince = now;
			return;
		}
		int points = (int)((now - p.PowerSince).TotalSeconds / period);
		p.Power = Math.Min(_data._maxPower, p.Power + points);
		p.PowerSince = p.Power >= _data._maxPower ? now : p.PowerSince.AddSeconds(points * period);
	}

	int RecoverLeft(Player p, DateTime now)
	{
		return p.Power >= _data._maxPower ? 0 : Math.Max(1, Seconds(p.PowerSince.AddSeconds(_data._powerRecoverTime) - now));
	}

	// ---- clocks ----

	static int Seconds(TimeSpan span)
	{
		return (int)Math.Ceiling(Math.Max(0, span.TotalSeconds));
	}

	static int DayLeft(DateTime now)
	{
		return Math.Max(1, Seconds(now.Date.AddDays(1) - now));
	}

	static long SeasonOf(DateTime now)
	{
		return (long)Math.Floor((now - Epoch).TotalSeconds / SeasonLength.TotalSeconds);
	}

	static DateTime SeasonStart(DateTime now)
	{
		return Epoch.AddSeconds(SeasonOf(now) * SeasonLength.TotalSeconds);
	}

	static bool IsOpen(DateTime now)
	{
		return now < SeasonStart(now) + SeasonLength - CloseLength;
	}

	/// <summary>Seconds until the tournament closes; 0 while it is closed.</summary>
	static int SeasonLeft(DateTime now)
	{
		return IsOpen(now) ? Math.Max(1, Seconds(SeasonStart(now) + SeasonLength - CloseLength - now)) : 0;
	}

	/// <summary>Closes the tournament when its last hour begins and starts the next one when its week is over.</summary>
	void Tick(DateTime now)
	{
		long season = SeasonOf(now);
		if (_season == long.MinValue)
		{
			_season = season;
		}
		if (season != _season)
		{
			if (!_finalized)
			{
				Close();
			}
			foreach (Player p in _players.Values)
			{
				p.Score = 0;
			}
			_season = season;
			_finalized = false;
		}
		if (!IsOpen(now) && !_finalized)
		{
			Close();
		}
	}

	/// <summary>The standings become last week's ranking, and each rank in a reward bracket gets its award.</summary>
	void Close()
	{
		_finalized = true;
		List<Player> standings = Standings();
		_lastRank = RankList(standings.Take(100));
		for (int i = 0; i < standings.Count; i++)
		{
			int[] amounts = AwardOf(i + 1);
			if (amounts[0] == 0 && amounts[1] == 0)
			{
				continue;
			}
			Hashtable award = new Hashtable();
			award["hc_num"] = amounts[0];
			award["sc_num"] = amounts[1];
			if (i == 0)
			{
				award["equipment_id"] = TopRewardItem;
			}
			standings[i].Award = award;
		}
	}

	/// <summary>
	/// Hard and soft currency of a rank (from 1): the store's rank packs at the ends of its bracket, in a straight line
	/// between them; none outside the brackets.
	/// </summary>
	int[] AwardOf(int rank)
	{
		foreach (PvPRewardData bracket in _data._rewardData)
		{
			int high = (int)bracket._rankHight;
			if (rank < bracket._rankLow || rank > high)
			{
				continue;
			}
			StoreData low = Pack(bracket._rankLow.ToString());
			StoreData top = Pack(bracket._rankHight.ToString());
			if (high == bracket._rankLow)
			{
				return new int[] { low.IapCost._hcCount, low.IapCost._scCount };
			}
			int step = rank - bracket._rankLow, steps = high - bracket._rankLow;
			return new int[]
			{
				low.IapCost._hcCount + (top.IapCost._hcCount - low.IapCost._hcCount) * step / steps,
				low.IapCost._scCount + (top.IapCost._scCount - low.IapCost._scCount) * step / steps,
			};
		}
		return new int[] { 0, 0 };
	}

	StoreData Pack(string rank)
	{
		string id = "rank_pack_hc_sc_" + rank;
		return _store._dataTable.First(d => d._id == id);
	}
}
