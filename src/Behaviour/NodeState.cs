/*
 * Results a behaviour tree node reports from a tick or from an ended run.
 */
namespace Behaviour
{
	public enum NodeState
	{
		Running,
		Succeed,
		Failed,
		Stopped
	}
}
