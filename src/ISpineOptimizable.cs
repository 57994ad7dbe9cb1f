/// <summary>
/// A part of a Spine figure that can be switched off while it is out of the camera's view.
/// </summary>
public interface ISpineOptimizable
{
	bool Enabled { get; set; }
}
