/// <summary>
/// State of a bubble in a turn. A resting bubble is set as Stay and tested as None: one state.
/// </summary>
public enum BubbleState
{
	Stay = 0,
	None = Stay,
	Match,
	Drop,
	Ice,
	Wood,
	Cloud,
	Spike,
	Fire,
	FireMatch,
	Beam,
	BeamMatch,
	Lightning,
	LightningMatch,
	Rainbow,
	RainbowMatch
}
