/// <summary>
/// Three animation states, Idle, Fly and Boom, numbered 0–2 in declaration order.
/// </summary>
public enum CabbageButterflyAnimationState
{
	Idle,
	Fly,
	Boom
}
