/// <summary>
/// Id of each screen UIManager registers.
/// </summary>
public enum UIID
{
    None,
    EditorUI,//prefab/ui/editorui : editorui
}
