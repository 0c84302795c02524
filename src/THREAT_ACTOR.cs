/*
 * Keeps a running threat total per attacker for one enemy and picks which attacker it targets.
 * SetThreat adds damage to an attacker's entry and switches the current target only when that
 * entry clearly outscores it. RemoveThreatTarget drops an attacker and re-picks the target when
 * the one removed was being targeted. CurrentTarget and CurrentActor read the pick and return null
 * when there is none.
 */
using System.Collections.Generic;
using UnityEngine;

public class THREAT
{
    public ActionController Target;
    public int Threat;

    public THREAT (int threat, ActionController target) {
        Target = target;
        Threat = threat;
    }
}

/// <summary>
/// Tracks how much damage each attacker has dealt and picks the one the enemy targets.
/// </summary>
public class THREAT_ACTOR {
    private THREAT _currentThreatTarget;
    public List<THREAT> _threatList = new List<THREAT>();    

    public THREAT_ACTOR(){
    }    

    public void SetThreat(float damage, ActionController targ)
    {
        // Damage is truncated, and zero or negative damage counts as 1. Every hit registers, and
        // every threat stays at least 1.
        int dmg = (int)damage;
        if (dmg <= 0) {
            dmg = 1;
        }

        int index = _threatList.FindIndex((THREAT threat) => {
            return threat.Target == targ;
        });
        if (index >= 0) {
            _threatList[index].Threat += dmg;
        }
        else {
            THREAT newThreat = new THREAT(dmg, targ);
            index = _threatList.Count;
            _threatList.Add(newThreat);
        }
        // A single entry is always the target, so the first attacker is picked at once.
        if (_threatList.Count == 1) {
            _currentThreatTarget = _threatList[0];
        } else if (_threatList[index].Threat > _currentThreatTarget.Threat + _currentThreatTarget.Threat*0.1) {
            _currentThreatTarget = _threatList[index];
        }
    }

    public void Clear()
    {
        _threatList.Clear();
        _currentThreatTarget = null;
    }

    public void RemoveThreatTarget(ActionController targ)
    {
        if (_threatList.Count == 0) {
            _currentThreatTarget = null;
            return;
        }

        int index = _threatList.FindIndex((THREAT threat) => {
            return threat.Target == targ;
        });
        if (index >= 0) {
            _threatList.RemoveAt(index);
        }

        if (_threatList.Count == 0) {
            _currentThreatTarget = null;
        } else if (_threatList.Count == 1) {
            _currentThreatTarget = _threatList[0];
        } else if (targ == _currentThreatTarget.Target) {
            // Picks the highest remaining total, and on a tie the earliest entry wins. Starting at
            // 0 means any entry with a positive threat can be chosen.
            int maxThreat = 0;
            index = -1;
            for (int i = 0; i < _threatList.Count; i++) {
                if (_threatList[i].Threat > maxThreat) {
                    maxThreat = _threatList[i].Threat;
                    index = i;
                }
            }
            if (index >= 0) {
                _currentThreatTarget = _threatList[index];   
            } else {
                _currentThreatTarget = _threatList[0];
            }
        }
    }

    public Transform CurrentTarget {
        get {
            if (_currentThreatTarget != null) {
                return _currentThreatTarget.Target.thisTransform;
            }
            return null;
        }
    }

    public ActionController CurrentActor {
        get {
            if (_currentThreatTarget != null) {
                return _currentThreatTarget.Target;
            }
            return null;
        }
    }
}
