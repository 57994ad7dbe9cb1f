/// <summary>
/// Holds three boolean recon flags, each starting as false.
/// </summary>
public class ReconState
{
	public bool WasMeetCopsGangs = false;

	public bool WasFirstTimeFinishRecon = false;
	
	public bool IsCheatReconProbability = false;
}
