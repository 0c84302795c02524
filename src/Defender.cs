/// <summary>
/// Equips armor: Awake tags the object as armor, and each AddToTarget call reruns Init, which
/// allocates a fresh hit-parameter array, takes the base value from the first equipment attribute,
/// and fills the array through CountEquipParams. Each parameter is then added into target by index,
/// and BaseValue is added to baseDefence.
/// </summary>
public class Defender : EquipBase {
    #region Game_Methods
    public Defender() {
    }
    protected override void Awake() {
        base.Awake();
        ObjectType = EW_OBJECT_TYPE.OBJ_ARMOR;
    }
    public override void Init() {
        _hit_Params = new float[HIT_PARAMS_COUNT];
        _baseValue = _attributeList._equipAttributes[0].HitValues;
        CountEquipParams();
    }
    public override void AddToTarget(ref float[] target, ref float baseDefence) {
        Init();
        for (int i = 0; i < HIT_PARAMS_COUNT; i++) {
            target[i] += _hit_Params[i];
        }
        baseDefence = baseDefence + BaseValue;
    }
    #endregion
}
