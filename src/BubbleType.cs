/// <summary>
/// Type of a bubble; the value is the level file's t code as the editor writes it
/// (EditSceneHandler). The play code and BubbleHandler name the same types differently, so those
/// names share a value. Four, Squirrel, LeadTheDove and Rotation_Cw are not placed by any level.
/// </summary>
public enum BubbleType
{
	Normal = 0,
	Melee = Normal,
	Metal = 1,
	Ice = 2,
	Spike = 3,
	Morph = 4,
	MorphNormal = Morph,
	Lightning = 5,
	Beam = 6,
	Fire = 7,
	Rainbow = 8,
	Cloud = 9,
	Wood = 10,
	Stone = Wood,
	Duo = 11,
	Chain = 13,
	// The ghost is solid and matchable when enabled (20), see-through when disabled (21).
	GhostRed = 20,
	Ghost_Normal = GhostRed,
	GhostBlue = 21,
	Ghost = GhostBlue,
	// The switch black hole swallows only while enabled.
	SpikeEnable = 30,
	SpikeChange = SpikeEnable,
	SpikeDisable = 31,
	Plus = 60,
	PlusSpike = Plus,
	Minus = 61,
	MinusSpike = Minus,
	Paint = 62,
	Four = 100,
	Squirrel = 101,
	LeadTheDove = 102,
	Rotation_Cw = 103,
	Carrot = 1200
}
