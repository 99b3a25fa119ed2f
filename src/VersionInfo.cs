/*
 * Holds one file's relative path, size, MD5 hash and version state.
 */
using UnityEngine;

public class VersionInfo
{
    public string RelaPath = string.Empty;

    public long FileSize;
    public string FileMd5 = string.Empty;

    public VersionState VerState;
}
