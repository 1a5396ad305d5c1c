/// <summary>
/// Seven states numbered 0 to 6; IDLE, 0, is a new field's default.
/// </summary>
public enum PUMP_STATE
{
	IDLE = 0,
	MATCH,
	CLOUD,
	SPIKE,
	END,
	CLEAR,
	FAIL
}
