/// <summary>
/// Update state of one file in a version list, compared with the local copy.
/// </summary>
public enum VersionState
{
    None,//没有变化
    Add,//新增
    Update,//需要更新
    Delete,//需要删除
}
