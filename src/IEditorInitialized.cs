/// <summary>
/// Implemented by components that Scenes.BuildJust2D calls once, after the whole scene is wired.
/// </summary>
public interface IEditorInitialized
{
	void EditorInitialize();
}
