// Stand-in for the Photon client library's connection: one TCP link to the room server, one JSON object a line,
// read on a background thread into PhotonNetwork's queue; and how values travel in those lines.
using System;
using System.Collections;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using LitJson;
using UnityEngine;

internal sealed class PhotonLink
{
	readonly TcpClient _tcp = new TcpClient();
	StreamWriter _writer;

	/// <summary>Connects on a background thread, sends the first message, then queues each message the server sends.</summary>
	internal PhotonLink(string host, int port, JsonData hello)
	{
		new Thread(() => Run(host, port, hello)) { IsBackground = true, Name = "Photon link" }.Start();
	}

	void Run(string host, int port, JsonData hello)
	{
		bool opened = false;
		try
		{
			_tcp.Connect(host, port);
			NetworkStream stream = _tcp.GetStream();
			_writer = new StreamWriter(stream, new UTF8Encoding(false)) { AutoFlush = true, NewLine = "\n" };
			Send(hello);
			opened = true;
			PhotonNetwork.Post(() => PhotonNetwork.Opened(this));
			StreamReader reader = new StreamReader(stream, Encoding.UTF8);
			for (string line; (line = reader.ReadLine()) != null; )
			{
				JsonData message = JsonMapper.ToObject(line);
				PhotonNetwork.Post(() => PhotonNetwork.Received(this, message));
			}
		}
		catch (Exception e) when (e is SocketException || e is IOException || e is ObjectDisposedException)
		{
		}
		PhotonNetwork.Post(() => PhotonNetwork.Closed(this, opened));
	}

	internal void Send(JsonData message)
	{
		lock (_tcp)
		{
			try
			{
				_writer.WriteLine(message.ToJson());
			}
			catch (Exception e) when (e is IOException || e is ObjectDisposedException)
			{
				// The reading thread sees the link close and reports it.
			}
		}
	}

	internal void Close() { _tcp.Close(); }

	// ---- values: JSON's own for null, bool, numbers and strings; Vector3 {"v":[x,y,z]}, Quaternion {"q":[euler]},
	// PhotonViewID {"view":id,"owner":actor} ----

	internal static JsonData NewObject()
	{
		JsonData d = new JsonData();
		d.SetJsonType(JsonType.Object);
		return d;
	}

	internal static JsonData NewArray()
	{
		JsonData d = new JsonData();
		d.SetJsonType(JsonType.Array);
		return d;
	}

	static JsonData Floats(params float[] values)
	{
		JsonData d = NewArray();
		foreach (float f in values)
			d.Add((double)f);
		return d;
	}

	internal static JsonData Encode(object value)
	{
		switch (value)
		{
			case null: return null;
			case bool b: return new JsonData(b);
			case int i: return new JsonData(i);
			case long l: return new JsonData(l);
			// A float goes out as a double and Decode returns a double, unlike Photon, which keeps
			// the value a float, so casting a received value to float fails here.
			case float f: return new JsonData((double)f);
			case double d: return new JsonData(d);
			case string s: return new JsonData(s);
			case Vector3 v:
				JsonData vector = NewObject();
				vector["v"] = Floats(v.x, v.y, v.z);
				return vector;
			case Quaternion q:
				JsonData rotation = NewObject();
				rotation["q"] = Floats(q.eulerAngles.x, q.eulerAngles.y, q.eulerAngles.z);
				return rotation;
			case PhotonViewID id:
				JsonData view = NewObject();
				view["view"] = id.ID;
				view["owner"] = id.owner == null ? 0 : id.owner.ID;
				return view;
			default:
				throw new ArgumentException("The Photon stand-in cannot send a " + value.GetType().Name);
		}
	}

	internal static object Decode(JsonData d)
	{
		if (d == null)
			return null;
		if (d.IsBoolean)
			return (bool)d;
		if (d.IsInt)
			return (int)d;
		if (d.IsLong)
			return (long)d;
		if (d.IsDouble)
			return (double)d;
		if (d.IsString)
			return (string)d;
		if (d.ContainsKey("view"))
			return new PhotonViewID((int)d["view"], (int)d["owner"] == 0 ? null : PhotonNetwork.PlayerOf((int)d["owner"]));
		JsonData f = d.ContainsKey("v") ? d["v"] : d["q"];
		Vector3 v = new Vector3((float)(double)f[0], (float)(double)f[1], (float)(double)f[2]);
		return d.ContainsKey("v") ? (object)v : Quaternion.Euler(v);
	}

	internal static JsonData EncodeAll(object[] values)
	{
		JsonData d = NewArray();
		foreach (object value in values)
			d.Add(Encode(value));
		return d;
	}

	internal static object[] DecodeAll(JsonData d)
	{
		object[] values = new object[d.Count];
		for (int i = 0; i < values.Length; i++)
			values[i] = Decode(d[i]);
		return values;
	}

	internal static JsonData EncodeTable(Hashtable table)
	{
		JsonData d = NewObject();
		if (table != null)
			foreach (DictionaryEntry e in table)
				d[e.Key.ToString()] = Encode(e.Value);
		return d;
	}

	internal static Hashtable DecodeTable(JsonData d)
	{
		Hashtable table = new Hashtable();
		foreach (string key in d.Keys)
			table[key] = Decode(d[key]);
		return table;
	}
}
