/// <summary>
/// iOS variant that keeps every base hook, so session checks always fail.
/// </summary>
public class FacebookBehaviourIos : FacebookBehaviour
{
	public FacebookBehaviourIos ()
	{
	}
}
