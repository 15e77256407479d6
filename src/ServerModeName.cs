/// <summary>
/// Byte-backed enum of four server mode names, LOAD to SOC_LOAD.
/// </summary>
public enum ServerModeName : byte
{
	LOAD,
	SAVE,
	DROP,
	SOC_LOAD
}
