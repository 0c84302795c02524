using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays effects by id: InitPlayer places a copy of the effect, PlayDirectly starts it,
/// StopParticle ends it.
/// </summary>
public class ParticleManager : MonoBehaviour
{
	static ParticleManager _instance;

	Dictionary<int, ParticlePlayer> _players = new Dictionary<int, ParticlePlayer>();

	int _nextId = 1;

	public static ParticleManager Instance
	{
		get { return _instance; }
	}

	void Awake()
	{
		_instance = this;
	}

	public void InitPlayer(GameObject effect, float life, ref Vector3 position, out int id, ref GameObject effectObject)
	{
		ParticlePlayer player;
		InitPlayer(effect, life, ref position, out player, null, out id, null);
		effectObject = player.gameObject;
	}

	/// <summary>
	/// A copy of the effect at position (under parent when one is given); onOver runs when its life
	/// ends.
	/// </summary>
	public void InitPlayer(GameObject effect, float life, ref Vector3 position, out ParticlePlayer player, Action onOver, out int id, Transform parent)
	{
		GameObject go = effect != null ? (GameObject)Instantiate(effect, position, Quaternion.identity) : new GameObject("particle");
		go.transform.position = position;
		if (parent != null)
		{
			go.transform.parent = parent;
		}
		player = go.GetComponent<ParticlePlayer>();
		if (player == null)
		{
			player = go.AddComponent<ParticlePlayer>();
		}
		id = _nextId++;
		player.Init(id, life, onOver);
		_players[id] = player;
	}

	public void PlayDirectly(int id)
	{
		ParticlePlayer player;
		if (_players.TryGetValue(id, out player))
		{
			player.Play();
		}
	}

	public void StopParticle(int id, float delay)
	{
		ParticlePlayer player;
		if (_players.TryGetValue(id, out player))
		{
			player.Stop(delay);
		}
	}

	public void Remove(int id)
	{
		_players.Remove(id);
	}
}
