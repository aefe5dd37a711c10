/// <summary>Car property columns of the car config tables, looked up by name.</summary>
public enum CarPropType {
    hp,
    init_v,
    v,
    max_v,
    a,
    g,
    sp,
    re_sp,
    说明
}
