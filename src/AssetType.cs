/// <summary>
/// The kind of asset ResourcesManager loads from a bundle; the bundles hold prefabs.
/// </summary>
public enum AssetType
{
    GameObjct,
}
