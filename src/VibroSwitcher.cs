/// <summary>
/// Binds the inherited switcher value to GameManager's vibration setting.
/// </summary>
public class VibroSwitcher : BaseSwitcher
{
    protected override bool Value
    {
        get => GameManager.Instance.VibroEnabled;
        set => GameManager.Instance.VibroEnabled = value;
    }
}
