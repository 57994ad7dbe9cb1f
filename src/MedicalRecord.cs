/// <summary>
/// Holds one hospitalised human with start and exit ticks and the optional scheduler id of its exit
/// check. Values are set only through the constructor.
/// </summary>
public class MedicalRecord
{
	public uint? ScheduleId { get; private set; }

	public IHuman Human { get; private set; }

	public long StartTime { get; private set; }

	public long ExitTime { get; private set; }

	public MedicalRecord()
	{
	}

	public MedicalRecord(IHuman human, long startTime, long exitTime, uint? scheduleId)
	{
		this.Human = human;
		this.StartTime = startTime;
		this.ExitTime = exitTime;
		this.ScheduleId = scheduleId;
	}
}
