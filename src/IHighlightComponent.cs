/// <summary>
/// The outline shown around a selected object.
/// </summary>
public interface IHighlightComponent
{
	void Highlight();
	void DeHighlight();
}
