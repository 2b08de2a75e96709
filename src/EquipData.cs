/// <summary>
/// Master model equipment sets; HumanType picks the body the parts fit.
/// </summary>
public class EquipData
{
    public enum HumanType
    {
        MALE,
    }
}
