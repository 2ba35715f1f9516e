/// <summary>
/// Toggle bound to the music flag on GameManager's instance.
/// </summary>
public class MusicSwitcher : BaseSwitcher
{
	protected override bool Value
	{
		get
		{
			return GameManager.Instance.MusicEnabled;
		}
		set
		{
			GameManager.Instance.MusicEnabled = value;
		}
	}
}
