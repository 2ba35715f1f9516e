/// <summary>
/// Toggle bound to the sound flag on GameManager's instance.
/// </summary>
public class SoundSwitcher : BaseSwitcher
{
	protected override bool Value
	{
		get
		{
			return GameManager.Instance.SoundEnabled;
		}
		set
		{
			GameManager.Instance.SoundEnabled = value;
		}
	}
}
