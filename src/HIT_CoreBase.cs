/*
 * Default hit core: Awake tags the object as a hit core, and each virtual member does nothing or
 * returns false, zero or physical, so a subclass overrides only the behaviour it supplies.
 */
using UnityEngine;

public class HIT_CoreBase : IObjectEW {
    #region Game_Methods
    public HIT_CoreBase() {
    }
    protected override void Awake() {
        base.Awake();
        ObjectType = EW_OBJECT_TYPE.OBJ_HIT_CORE;
    }
    public virtual bool BeBaseDamage() {
        return false;
    }
    public virtual void CountHit() {
    }
    public virtual void SetValue(float pValue) {
    }
    public virtual float GetDamage() {
        return 0;
    }
    /// <summary>
    /// Returns zero regardless of hds, so a caller summing these results gets nothing from a core
    /// that does not override this.
    /// </summary>
    public virtual float GetDot(HIT_DotSys[] hds) {
        return 0;
    }
    public virtual void GetDot(ref HIT_DotSys hds) {
    }
    public virtual void RefreshState(float[] hps, HIT_DotSys[] hdsToSelf, HIT_DotSys[] hdsToTarget, float baseDamage, EW_HIT_DAMAGE_TYPE edt, float baseDefnece, EW_HIT_DEFENCE_TYPE eddt) {
    }
    public virtual bool HasHitEffect() {
        return false;
    }
    public virtual void PlayHitEffect(int idx, ref Vector3 point) {
    }
    /// <summary>
    /// Physical is the fallback type for any core that does not override this.
    /// </summary>
    public virtual EW_HIT_DAMAGE_TYPE GetDamageType() {
        return EW_HIT_DAMAGE_TYPE.PHYSICAL;
    }
    #endregion
}
